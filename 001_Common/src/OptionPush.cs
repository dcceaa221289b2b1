/*
 * Turns a slider holding 0 or 1 into a toggle that flips on a tap or a horizontal swipe, and keeps
 * this object pinned to Posbtn's position every frame. A drag records its start and end x. A move
 * of at least 10 pixels sets a direction, and PushButton applies only the flip that matches it. A
 * plain click flips the value either way.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OptionPush : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerClickHandler
{
    [SerializeField]
    private Slider slider;

    [SerializeField]
    private Transform Posbtn;    //プッシュ位置用

    /// <summary>
    /// Set by a swipe: 1 when the pointer ended to the right of where it started, 2 when it ended
    /// to the left, and 0 for a tap.
    /// </summary>
    private short State; //1左　2右

    private float _startPos;
    private float _endPos;

    // Use this for initialization
    private void Start()
    {
        this.transform.position = Posbtn.position;
    }

    // Update is called once per frame
    private void Update()
    {
        if (this.transform.position != Posbtn.position)
        {
            this.transform.position = Posbtn.position;
        }
    }

    private void PushButton(Slider _slider)
    {
        if(State != 0)
        {
            // A swipe right only turns 0 into 1, and a swipe left only turns 1 into 0. A swipe
            // toward the current side does nothing, and values other than 0 or 1 are never
            // changed.
            if (_slider.value == 0 && State == 1)
            {
                _slider.value = 1;
            }
            else if (_slider.value == 1 && State == 2)
            {
                _slider.value = 0;
            }
        }
        else
        {
            if (_slider.value == 0)
            {
                _slider.value = 1;
            }
            else if (_slider.value == 1)
            {
                _slider.value = 0;
            }
        }

        this.transform.position = Posbtn.position;
        // Reset so that the next click acts as a plain toggle.
        State = 0;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        _startPos = eventData.position.x;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        _endPos = eventData.position.x;

        // Example: start 100, end 115 gives a difference of 15, which is at least 10, and start
        // minus end is -15 < 0, so State becomes 1 and a slider at 0 goes to 1. A 5-pixel drag is
        // ignored.
        if(System.Math.Abs(_startPos - _endPos) >= 10)
        {
            if(_startPos - _endPos < 0)
            {
                State = 1;
            }
            else
            {
                State = 2;
            }

            PushButton(slider);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        PushButton(slider);
    }

    public void OnDrag(PointerEventData eventData)
    {
    }

    private void OnDestroy()
    {
        slider = null;
        Posbtn = null;
    }
}
