/*
 * Lets the player see their current name and submit a new one, using two API round trips.
 * ShowPlayerName clears the input field and requests the user's data, and its callback writes the
 * current name into BeforeName. The OK button, wired in Start, sends the typed text as a
 * name-change request, or shows a local error message when the field is empty. The change callback
 * reads a boolean result and reloads the header's user data on success. In either case it opens
 * the result pop-up with a message and the one button that fits the outcome.
 */
using ApiAccess;
using Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChangeNamePopUp : MonoBehaviour
{
    /// <summary>
    /// Shown when the input field is empty; in that case no request is sent.
    /// </summary>
    private const string NullSTRING = "文字の記入に不備があります。";
    private const string ERRORTEXT = "不適切な文字が含まれているため名前を変更できません。";
    private const string SUCCESTEXT = "名前を変更しました。";

    [SerializeField]
    private Text BeforeName;    //変更前の名前
    [SerializeField]
    private InputField AfterName;   //入力欄
    [SerializeField]
    private Button OK_button;

    [SerializeField]
    private GameObject MessageOKButton; //成功時ボタン
    [SerializeField]
    private GameObject MessageErroreButton;  //失敗時ボタン
    [SerializeField]
    private GameObject Message;     //成否結果ポップアップ
    [SerializeField]
    private Text MessageText;   //結果文言

    // Use this for initialization
    void Start()
    {
        // Without an assigned button, nothing in this class can start a name change.
        if (OK_button != null)
        {
            OK_button.onClick.AddListener(PressOkButton);
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    //名前初期化
    public void ShowPlayerName()
    {
        AfterName.text = string.Empty;
        // The stored user_id identifies the player, and ShowPlayerNameCallback handles the reply.
        IDictionary sendData = new Dictionary<string, object>()
        {
            {"user_id",  PlayerPrefs.GetString("user_id") }
        };

        ApiRequest request = new ApiRequest(ApiConfig.USER_DATA, sendData, ShowPlayerNameCallback);
        ApiModule.ModuleInstance.SetApiRequest(request);
        ApiModule.ModuleInstance.AccessStart();
    }

    private IEnumerator ShowPlayerNameCallback(IDictionary receiveData)
    {
        var resultData = receiveData;

        IDictionary userData = null;
        // Only the first entry of the user_data list is read. If the key is missing or empty,
        // BeforeName keeps its previous text.
        if (!CommonUtil.IsEmpty(resultData, "user_data"))
        {
            IList dataList = resultData["user_data"] as IList;
            userData = dataList[0] as IDictionary;

            if (userData["name"].ToString() != null)
            {
                if(BeforeName != null)
                {
                    BeforeName.text = userData["name"].ToString();

                    if(AfterName == null) { yield break; }

                    AfterName.text = string.Empty;
                }
            }
        }
    }

    //名前編集
    private void EditPlayerName()
    {
        string str = AfterName.text;
        // Both null and "" count as empty. A string of only spaces passes this check and is sent
        // unchanged.
        if (str != null && str != string.Empty)
        {
            IDictionary SendData = new Dictionary<string, object>()
            {
                {"user_id"  , PlayerPrefs.GetString("user_id")  },
                {"name"     ,str                                }
            };
            ApiRequest ApiRequest = new ApiRequest(ApiConfig.HOME_NAME_CHANGE, SendData, EditNameCallback);
            ApiModule.ModuleInstance.SetApiRequest(ApiRequest);
            ApiModule.ModuleInstance.AccessStart();
        }
        else
        {
            MessagePopUpMove(NullSTRING);
            ButtonSellect(false);
        }
    }

    private void PressOkButton()
    {
        EditPlayerName();
    }

    public IEnumerator EditNameCallback(IDictionary receiveData)
    {
        IDictionary resultDic = receiveData;
        // Convert.ToBoolean accepts a bool, a number (non-zero is true) or the text
        // "True"/"False"; any other text throws FormatException.
        var IsSuccess = System.Convert.ToBoolean(resultDic["name_result"]);
        if (IsSuccess)
        {
            // Reloads the header's copy of the user data after a successful change.
            Scene.HeaderManager.ReLoadUserData();

            MessagePopUpMove(SUCCESTEXT);
            ButtonSellect(true);
        }
        else
        {
            // On failure the reply's error_str is shown word for word as the message.
            MessagePopUpMove(resultDic["error_str"].ToString());
            ButtonSellect(false);
        }
        yield break;
    }

    private void MessagePopUpMove(string _message)
    {
        if (Message != null)
        {
            WindowBase.WindowAppearanceAnim(Message);
            if(MessageText != null)
            {
                MessageText.text = _message;
            }
        }
    }

    /// <summary>
    /// Activates exactly one of the two result buttons: the success button for true, the error
    /// button for false.
    /// </summary>
    private void ButtonSellect(bool _isSuccess)
    {
        if (_isSuccess)
        {
            MessageOKButton.SetActive(true);
            MessageErroreButton.SetActive(false);
        }
        else
        {
            MessageOKButton.SetActive(false);
            MessageErroreButton.SetActive(true);
        }
    }

    private void OnDestroy()
    {
        BeforeName = null;
        AfterName = null;
        OK_button = null;

        MessageOKButton = null;
        MessageErroreButton = null;
        Message = null;

        MessageText = null;
    }
}
