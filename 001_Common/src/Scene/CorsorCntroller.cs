/*
 * Tracks which ObjectLayer objects overlap this cursor's 2D trigger, in a static list shared by
 * every instance. The break button is shown while that list is non-empty, and a press on it breaks
 * the first listed object with the configured increment. The static Reset clears the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Scene
{
    public class CorsorCntroller : MonoBehaviour
    {
        /// <summary>
        /// Because the list is static, it outlives any one instance until Reset or removeBreakObj
        /// removes entries; an object that enters twice is listed twice.
        /// </summary>
        private static List<GameObject> _breakObj = new List<GameObject>();
        private UnityEngine.EventSystems.EventTrigger _btnObjBreak;
        private int _breakIncrementCnt = 1;

        public int accessBreakIncrementCnt
        {
            set { _breakIncrementCnt = value; }
        }

        public static GameObject removeBreakObj { set { _breakObj.Remove(value); } }

        public static List<GameObject> getBreakObjList { get { return _breakObj; } }

        private void Start()
        {
            _btnObjBreak = MainManager.GetMainManager()._getObjBreakBtn;
            var entry
                = new UnityEngine.EventSystems.EventTrigger.Entry();

            entry.eventID = UnityEngine.EventSystems.EventTriggerType.PointerDown;
            // Each instance's Start adds its own entry, so one press runs one callback per live
            // instance.
            entry.callback.AddListener(data =>
                                        {
                                            // Only index 0 is broken per press, so the oldest
                                            // remaining overlap goes first.
                                            if(_breakObj.Count > 0)
                                                _breakObj[0].GetComponent<Common.ObjectManager>()
                                                            .BreakObject(_breakIncrementCnt);
                                        });

            _btnObjBreak.triggers.Add(entry);



        }

        #region トリガー

        private void OnTriggerEnter2D(Collider2D collider)
        {
            if(collider.gameObject.layer != LayerMask.NameToLayer("ObjectLayer"))
                return;

            _btnObjBreak.gameObject.SetActive(true);

            _breakObj.Add(collider.gameObject);
        }

        private void OnTriggerExit2D(Collider2D collider)
        {
            if(collider.gameObject.layer != LayerMask.NameToLayer("ObjectLayer"))
                return;

            _breakObj.Remove(collider.gameObject);

            if(_breakObj.Count <= 0)
                _btnObjBreak.gameObject.SetActive(false);
        }
        #endregion

        private void OnDestroy()
        {
            _btnObjBreak = null;
        }

        public static void Reset()
        {
            _breakObj.Clear();
        }
    }
}
