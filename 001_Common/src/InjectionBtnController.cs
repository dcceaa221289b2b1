/*
 * Drives a charge gauge for a held button. A press shows the gauge and arms a delay, and Update
 * turns the press into a long press once that delay has passed in unscaled time. From then on, the
 * gauge fill sweeps up and down every frame. Pointer exit pauses the long press but leaves a flag,
 * so pointer enter can resume it with a fresh delay. MainManager's global gauge-max flag blocks
 * starting, resetting and hiding the gauge.
 */
using Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InjectionBtnController : MonoBehaviour,
                                    IPointerDownHandler,
                                    IPointerExitHandler,
                                    IPointerUpHandler,
                                    IPointerEnterHandler
{

    /// <summary>
    /// Seconds of real time a press must last before the gauge moves; the same delay is re-armed
    /// after a re-enter.
    /// </summary>
    [SerializeField] private float intervalAction = 0.5f;
    private Image _gaugeImg;
    private GameObject _gaugeBase;
    private Button _btn;
    private float nextTime; //長押しした瞬間の時間
    private Scene.CaptureActionController _shootScript;
    private bool isLongPress;
    //前回の長押し
    private bool isPreviousLongPress;
    //長押し開始
    private bool pressed;
    /// <summary>
    /// Sweep direction: true fills and false drains; it is kept between presses.
    /// </summary>
    bool gaugeUp = true;


    // Use this for initialization
    void Start()
    {
	    _gaugeImg = Scene.MainManager.GetMainManager()._getGauge;
		_btn = gameObject.GetComponent<Button>();
		_gaugeBase = _gaugeImg.transform.parent.gameObject;
		_shootScript = gameObject.GetComponent<Scene.CaptureActionController>();
	}

    //長押し終了
    public void EndPress()
    {
        pressed = false;
        isLongPress = false;
        isPreviousLongPress = false;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        //長押し終了
        EndPress();

        if (Scene.MainManager._accessGaugeMaxFlg)
            return;

        _gaugeBase.SetActive(false);
    }

    public void LongPressUpdate()
    {
        // A paused game (timeScale 0) freezes the gauge where it is.
        if (Time.timeScale == 0)
            return;

        if (!_btn.interactable)
        {
            // A non-interactable button keeps the gauge empty.
            _gaugeImg.fillAmount = 0;
            nextTime = Time.realtimeSinceStartup + intervalAction;
            return;
        }

        if (Scene.MainManager._accessGaugeMaxFlg)
            return;

        // While AudioManager's EndCheck for the max sound returns true, the gauge does not move.
        if (Common.AudioManager.Instance.EndCheck("SE_shoot_max"))
            return;

        if (_gaugeImg.fillAmount >= 1.0f)
        {
            gaugeUp = false;
            Common.AudioManager.Instance.Play("SE_shoot_max", false,0,0);
		}
        else
        if (_gaugeImg.fillAmount <= 0.0f)
            gaugeUp = true;


        // At 0.5 fill per scaled second, a sweep from 0 to 1 takes 2 seconds; for example, 60
        // frames of 1/60 s add about 0.5.
        _gaugeImg.fillAmount += ((gaugeUp) ? Time.deltaTime : -Time.deltaTime) * 0.5f;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        //ゲージマックスなら長押し終了
        if (Scene.MainManager._accessGaugeMaxFlg)
            return;

        if (!_shootScript._isShoot)
            return;

        _gaugeBase.SetActive(true);

        pressed = true;
        nextTime = Time.realtimeSinceStartup + intervalAction;
        _gaugeImg.fillAmount = 0;


    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        //前回の長押しが、変数に残っていたら、再度長押し処理開始
        if (isPreviousLongPress)
        {
            pressed = true;
            //長押し開始時間から開始
            nextTime = Time.realtimeSinceStartup + intervalAction;
        }

        if (Scene.MainManager._accessGaugeMaxFlg)
            return;
        _gaugeImg.fillAmount = 0;

    }



    void Update()
    {
        if (isLongPress == false)
        {
            // realtimeSinceStartup makes the 0.5 s delay ignore timeScale.
            if (pressed && nextTime < Time.realtimeSinceStartup)
            {
                //長押し処理開始
                isLongPress = true;
                isPreviousLongPress = true;
            }
        }
        else
        {
            LongPressUpdate();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // isPreviousLongPress stays set, so OnPointerEnter can restart the long press.
        pressed = false;
        isLongPress = false;
    }

	private void OnDestroy()
	{
		_btn = null;
		_gaugeBase = null;
		_gaugeImg = null;
	}
}
