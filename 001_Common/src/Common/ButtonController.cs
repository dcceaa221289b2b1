/*
 * Turns a held pointer into one long-press event. OnPointerDown arms a deadline; Update fires
 * onLongPress once the hold outlasts intervalAction, then calls LongPressUpdate every frame until
 * release. Leaving the button ends the hold, and entering it again after a long press re-arms the
 * deadline.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Common
{
    public class ButtonController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler
    {
        // 連続で実行して良いかのフラグ
        private bool callEventFirstPress;

        public UnityEvent onLongPress = new UnityEvent();

        /// <summary>
        /// Seconds the pointer must stay down, measured with Time.realtimeSinceStartup, which
        /// ignores Time.timeScale. With 0.5, a press at 10.0 s fires on the first frame after 10.5
        /// s.
        /// </summary>
        [SerializeField]
        protected float intervalAction = 0.5f;

        [SerializeField]
        private bool isPressOnce = true;
        protected float nextTime;

        private bool isLongPress;
        /// <summary>
        /// Unlike isLongPress, OnPointerExit keeps this flag set, so OnPointerEnter can restart the
        /// timer; only OnPointerUp clears it.
        /// </summary>
        private bool isPreviousLongPress;

        private bool pressed;

        // Update is called once per frame
        private void Update()
        {
            if (!this.isLongPress)
            {
                if (this.pressed)
                {
                    if (this.nextTime < Time.realtimeSinceStartup)
                    {
                        this.onLongPress.Invoke();
                        // From now on Update takes the else branch, so onLongPress fires at most
                        // once per hold.
                        this.isLongPress = true;
                        this.isPreviousLongPress = true;
                    }
                }
            }
            else
            {
                this.LongPressUpdate();
            }

        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            this.pressed = true;
            this.nextTime = Time.realtimeSinceStartup + this.intervalAction;
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            this.pressed = false;
            this.isLongPress = false;
            this.isPreviousLongPress = false;
        }

        // ボタン領域外に離したときも処理を止める
        public virtual void OnPointerExit(PointerEventData eventData)
        {
            this.pressed = false;
            this.isLongPress = false;
        }

        // ボタン領域外から押しても連続でくる処理変更(現在、アイテムとか家具を配置する処理でも使ってた・・・)
        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            if (this.isPreviousLongPress)
            {
                this.pressed = true;
                this.nextTime = Time.realtimeSinceStartup + this.intervalAction;
            }
        }

        public virtual void LongPress()
        {
            this.pressed = this.isPressOnce;
        }

        public virtual void LongPressUpdate()
        {
        }
    }
}
