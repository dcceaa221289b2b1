/*
 * Door knob the player turns by dragging vertically, between 0 and 30 degrees around Z, and only
 * while rotation is enabled through _setIsRotate. Releasing at 30 degrees plays the open sound and
 * starts the controller's Bloom coroutine. Any other angle springs back to 0 at 2 degrees per
 * frame through a chain of coroutines. Starting a new drag stops that spring-back.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using Common;

namespace Scene
{
    public class DoorKnobRotation : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        [SerializeField]
        public GachaController _controller;

        bool _isRotate;
        
        public bool _setIsRotate
        {
            set
            {
                // value is a bool, so this type check always matches and the value is always
                // stored.
                if (false.GetType() == value.GetType())
                {
                    _isRotate = value;
                }
            }
        }

        /// <summary>
        /// ドラック開始時
        /// </summary>
        /// <param name="e"></param>
        public void OnBeginDrag(PointerEventData e)
        {
            if (!_isRotate)
            {
                return;
            }

            AudioManager.Instance.Play("SE_doorknob_rotate");

            // Cancels a running spring-back so it doesn't fight the new drag.
            StopAllCoroutines();
        }

        /// <summary>
        /// ドラック中
        /// </summary>
        /// <param name="e"></param>
        public void OnDrag(PointerEventData e)
        {
            if (!_isRotate)
            {
                return;
            }

            //ドラックしている間、ドアノブを回転させる
            Vector3 rot = transform.eulerAngles;

            // Dragging up (positive delta.y) lowers the angle and dragging down raises it.
            // Example: at 10° with delta.y = -8, the knob goes to 18°. Clamp keeps the result
            // between 0 and 30.
            rot -= new Vector3(0, 0, e.delta.y);
            transform.eulerAngles = new Vector3(0, 0, Mathf.Clamp(rot.z, 0, 30));
        }

        /// <summary>
        /// ドラックし終わり
        /// </summary>
        /// <param name="e"></param>
        public void OnEndDrag(PointerEventData e)
        {
            if (!_isRotate)
            {
                return;
            }
            
            // Approximately tolerates float error in the clamped angle, so only a knob left at the
            // top opens the door.
            if (Mathf.Approximately(transform.eulerAngles.z, 30f))
            {
                AudioManager.Instance.Play("SE_door_open");

                StartCoroutine(_controller.Bloom());
            }
            else
            {
                //最小値まで戻す
                StartCoroutine(DecrementRotate(transform, 2f, 0f, null));
            }
        }

        /// <summary>
        /// Captures the current angle as the tracked value and hands off to the stepping overload.
        /// </summary>
        IEnumerator DecrementRotate(Transform t, float v, float MinV, UnityEngine.Events.UnityAction callback)
        {
            StartCoroutine(DecrementRotate(t, v, t.eulerAngles.z, MinV,callback));
            yield break;
        }

        /// <summary>
        /// Subtracts v each frame from both the transform and the tracked v2. v2 is tracked
        /// separately because eulerAngles wraps below 0 to near 360. Example: from 7° with v = 2,
        /// v2 goes 5, 3, 1, -1 and then snaps to MinV. Each step starts a new coroutine, so
        /// StopAllCoroutines ends the chain.
        /// </summary>
        IEnumerator DecrementRotate(Transform t, float v, float v2, float MinV, UnityEngine.Events.UnityAction callback)
        {
            t.eulerAngles -= new Vector3(0, 0, v);
            v2 -= v;

            if (v2 <= MinV)
            {
                t.eulerAngles = new Vector3(0, 0, MinV);

                if (callback != null)
                    callback();

                yield break;
            }
            yield return new WaitForEndOfFrame();
            StartCoroutine(DecrementRotate(t, v, v2, MinV, callback));
        }
    }
}
