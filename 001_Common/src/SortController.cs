/*
 * Runs a sort-filter popup whose selection is a bit set. A button's flagNumber n stands for bit 1
 * << n in flagSelect, and zero means nothing is selected, which the All button shows.
 * OpenSortPopUp plays the window animation and calls Init, which colors and enables each button
 * from the starting flags and registers SetFlag with it. SetFlag toggles one bit, and in
 * single-select mode it clears the other bits. OnOkButton and OnClose close the window and
 * SendMessage the final flags to their callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using Common;

public class SortController : MonoBehaviour
{
    //sendMassage用 定数
    const string FUNCTION_NAME = "SetFlag";
    const string KEY_FLAG_NUMBER = "flag_number";

    /// <summary>
    /// XOR with -1 flips every bit, so -1 ^ flag is a mask with only that flag's bit cleared; for
    /// example, flag 8 gives ...11110111.
    /// </summary>
    const int FLAG_REVERSE_FILTER = -1;

    /// <summary>
    /// ショップのソートボタンのフラグ(1 << ShopManager.SortType)
    /// </summary>
    public enum ID
    {
        ALL = 1,
        EVOLVE = 1 << 1,
        ITEM = 1 << 2,
        NET_MISSILE = 1 << 3,
        FURNITURE = 1 << 4,
        GIRLY_PRODUCT = 1 << 5
    }

    /// <summary>
    /// Pairs a button with the bit index, from 0 to 31, that it toggles.
    /// </summary>
    [Serializable]
    public class SortButtonParameter
    {
        public CallBackButtonController button;
        public uint flagNumber;
    }

    [Serializable]
    public class CallBack
    {
        public GameObject target;
        public string functionName;

        public CallBack() : this(null, null) { }

        public CallBack(GameObject setTarget, string setFunc)
        {
            target = setTarget;
            functionName = setFunc;
        }

        ~CallBack()
        {
            target = null;
            functionName = null;
        }
    }

    [SerializeField]
    VerticalLayoutGroup content;

    public List<SortButtonParameter> buttonList = new List<SortButtonParameter>();

    public SortButtonParameter allButton;

    public CallBack okCallback = new CallBack();
    public CallBack closeCallback = new CallBack();


    private readonly Color COLOR_DEFAULT = new Color(1f, 1f, 1f, 1f);
    public Color onColor = new Color();

    /// <summary>
    /// When false, a selected button is disabled, and SetFlag clears the other buttons whenever one
    /// is pressed.
    /// </summary>
    public bool isMultiple;

    /// <summary>
    /// Bit set of the selected buttons; 0 means none is selected and the All button is shown on.
    /// </summary>
    private int flagSelect;
    public int FlagSelect
    {
        get { return flagSelect; }
    }

    void OnDestroy()
    {
        allButton = null;

        buttonList.Clear();
        buttonList = null;

        okCallback = null;
        closeCallback = null;

        content = null;
    }

    public void OpenSortPopUp()
    {
        // Zero opens the popup with nothing selected, so the All button starts on.
        OpenSortPopUp(0);
    }

    public void OpenSortPopUp(int setFlag)
    {
        // The layout group stays off during the scale-in and is turned back on by
        // CallBackAppearanceAnim when the animation completes.
        content.enabled = false;
        WindowBase.WindowAppearanceAnim(this.gameObject, CallBackAppearanceAnim);

        Init(setFlag);
    }

    public void CallBackAppearanceAnim()
    {
        content.enabled = true;
    }

    public void Init(int setFlag)
    {
        flagSelect = setFlag;

        if (null != buttonList && 0< buttonList.Count)
        {
            IDictionary sendData = null;

            foreach (SortButtonParameter p in buttonList)
            {
                // The limit keeps the shift within a 32-bit int. For example, flagNumber 3 gives
                // flag 8, and 31 gives the sign bit.
                if (null != p && null != p.button && 32 > p.flagNumber)
                {
                    int flag = (1 << (byte)p.flagNumber);

                    sendData = new Dictionary<string, object>
                            {
                                {KEY_FLAG_NUMBER, flag }
                            };

                    // A set bit colors the button on, and in single-select mode also disables it;
                    // unset buttons are reset to the default color and enabled.
                    if (0 < (flagSelect & flag))
                    {
                        p.button.GetComponent<Image>().color = onColor;
                        if (!isMultiple)
                        {
                            p.button.GetComponent<Button>().enabled = false;
                        }
                    }
                    else
                    {
                        p.button.GetComponent<Image>().color = COLOR_DEFAULT;
                        p.button.GetComponent<Button>().enabled = true;
                    }

                    // Registers this object, the SetFlag method name and a dictionary holding the
                    // button's flag with the button.
                    p.button.Set(this.gameObject, FUNCTION_NAME, sendData);
                }
                else
                {
                    Debug.Log("Init Error flagNum:" + p.flagNumber);
                    if (32 <= p.flagNumber)
                    {
                        Debug.Log("flagNumverは0～31までです");
                    }
                }
            }
        }

        // The All button shows on and disabled when nothing is selected; otherwise it shows off
        // and can be pressed.
        if (null != allButton
            && null != allButton.button)
        {
            // The All button carries flag 0 and targets OnAllTypeButton instead of SetFlag.
            allButton.button.Set(this.gameObject, "OnAllTypeButton", new Dictionary<string, object> { { KEY_FLAG_NUMBER, 0 } });
            ShowAllButton();
        }
    }

    public void SetFlag(IDictionary recieveData)
    {
        if (!CommonUtil.IsEmpty(recieveData, KEY_FLAG_NUMBER))
        {
            // The value is unboxed as int, so it must have been stored as an int, as Init does.
            int recieveFlagNUmber = (int)recieveData[KEY_FLAG_NUMBER];

            //中をぜんぶ検索
            foreach (SortButtonParameter p in buttonList)
            {
                // Finds the pressed button by comparing its bit with the received flag.
                if (1 << (byte)p.flagNumber == recieveFlagNUmber)
                {
                    //OFFのフラグが被っている
                    if (0 < (flagSelect & recieveFlagNUmber))
                    {
                        p.button.GetComponent<Image>().color = COLOR_DEFAULT;

                        // Example: with flagSelect 12 and flag 4, the mask -1 ^ 4 clears bit 2 and
                        // leaves 8.
                        int reverseFlag = FLAG_REVERSE_FILTER ^ recieveFlagNUmber;
                        //&=すると反転フラグに引っかかるものだけ置き換わる。
                        //なのでビットフレグから外れる
                        flagSelect &= reverseFlag;
                    }
                    //ONのフラグが被っている
                    else
                    {
                        p.button.GetComponent<Image>().color = onColor;

                        flagSelect |= recieveFlagNUmber;

                        //単数選択なら
                        if (!isMultiple)
                        {
                            p.button.GetComponent<Button>().enabled = false;
                        }
                    }
                }
                //複数選択が不能 かつ ほかにONのものがあるので
                //全部OFFに
                else if (!isMultiple
                        && 0 < (flagSelect | recieveFlagNUmber))
                {
                    // When the received flag is positive (a bit below 31), this branch runs for
                    // every other button in single-select mode, resetting its color, re-enabling
                    // it and clearing its bit.
                    p.button.GetComponent<Image>().color = COLOR_DEFAULT;

                    // Shift binds tighter than XOR, so this is -1 ^ (1 << flagNumber), a mask that
                    // clears only this button's bit.
                    int reverseFlag = FLAG_REVERSE_FILTER ^ 1<<(byte)p.flagNumber;
                    flagSelect &= reverseFlag;

                    p.button.GetComponent<Button>().enabled = true;
                }
            }

            //ALLボタンがonかoffして処理
            if (null != allButton && null != allButton.button)
            {
                ShowAllButton();
            }
        }
    }

    private void ShowAllButton()
    {
        if (0 == flagSelect)
        {
            allButton.button.GetComponent<Image>().color = onColor;
            allButton.button.GetComponent<Button>().enabled = false;
        }
        else
        {
            allButton.button.GetComponent<Image>().color = COLOR_DEFAULT;
            allButton.button.GetComponent<Button>().enabled = true;
        }
    }

    public void OnOkButton()
    {
        WindowBase.WindowDeleteAnim(this.gameObject);

        if (null != okCallback.target
            && !string.IsNullOrEmpty(okCallback.functionName))
        {
            // The close animation starts first, and the callback then receives flagSelect as the
            // single SendMessage argument.
            okCallback.target.SendMessage(okCallback.functionName, flagSelect);
        }
    }

    public void OnClose()
    {
        WindowBase.WindowDeleteAnim(this.gameObject);

        if (null != closeCallback.target
            && !string.IsNullOrEmpty(closeCallback.functionName))
        {
            // Passes flagSelect as well, with whatever selection is current at the moment of
            // closing.
            closeCallback.target.SendMessage(closeCallback.functionName, flagSelect);
        }
    }

    public void OnAllTypeButton()
    {
        AllOff();

        if (null != allButton && null != allButton.button)
        {
            allButton.button.GetComponent<Image>().color = onColor;
            allButton.button.GetComponent<Button>().enabled = false;
        }
    }

    private void AllOff()
    {
        // Clears flagSelect and re-enables every listed button; OnAllTypeButton then sets the All
        // button's look afterwards.
        flagSelect = 0;

        foreach (SortButtonParameter button in buttonList)
        {
            button.button.GetComponent<Image>().color = COLOR_DEFAULT;
            button.button.GetComponent<Button>().enabled = true;
        }
    }
}
