/*
 * Shows an event pop-up whose OK button either opens a web page or registers the user for the
 * event ranking. InitPopUp fills in the text, stores the hash and mode, and wires the buttons. On
 * registration, the API reply's "regist_str" is shown in a nested confirmation panel whose OK
 * button closes the window, while Cancel closes it directly.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using ApiAccess;

public class EventPopUp : PopUpWindowBase { 

    [SerializeField] Text Explanation;
    [SerializeField] Button      Ok_butoon;
    [SerializeField] Button      Cancel_button;
    [SerializeField] GameObject  YesPopUp;
    [SerializeField] Text OkPopupText;

    /// <summary>
    /// Sets the OK button's role: true opens HashCode as a web address, false sends the
    /// registration request.
    /// </summary>
    bool IsGotoWebPage = false;

    /// <summary>
    /// Holds the hash passed to InitPopUp; in web mode it is used unchanged as the URL.
    /// </summary>
    string HashCode = string.Empty;

    // Use this for initialization
    void Start (){
    }

    // Update is called once per frame
    void Update () {
	}

    /// <summary>
    /// Must run before the buttons are pressed, since it stores the mode and hash and attaches the
    /// click listeners.
    /// </summary>
    public void InitPopUp( string text, string hash , bool isGotoWebPage = false )
    {

        WindowBase.WindowAppearanceAnim(this.gameObject);

        if( Explanation != null ){
            Explanation.text = text;
        }
      
        this.HashCode = hash;

        this.IsGotoWebPage = isGotoWebPage;

        if (Ok_butoon != null) {
            Ok_butoon.onClick.AddListener(PressOkButton);
        }

        if ( Cancel_button != null) {
            Cancel_button.onClick.AddListener(PressCancelButton);
        }

        // The OK label follows the same flag that PressOkButton checks.
        if (isGotoWebPage == false) {
            Text okButtonText = Ok_butoon.transform.FindChild("Text_Ok").GetComponent<Text>();
            okButtonText.text = "応募";
        } else {
            Text okButtonText = Ok_butoon.transform.FindChild("Text_Ok").GetComponent<Text>();
            okButtonText.text = "HPへ";
        }


    }

    void PressOkButton(){
        if (IsGotoWebPage) {
            string url = HashCode;
            Application.OpenURL(url);

            WindowBase.WindowDeleteAnim(this.gameObject);

        } else {

            IDictionary packet = new Dictionary<string, object> ();
            packet ["user_id"] = PlayerPrefs.GetString ("user_id");

            // The window stays open until the API module answers and PopUupCallback runs.
            ApiRequest req = new ApiRequest(ApiConfig.ETC_REGISTEVENTRANKING, packet, PopUupCallback);
            ApiModule.ModuleInstance.AccessStart(req);

        }
    }	

    IEnumerator PopUupCallback( IDictionary dic ){
        string str  = dic ["regist_str"].ToString ();

        YesPopUp.SetActive (true);

        yield return new WaitForEndOfFrame ();

        OkPopupText.text = str;
        // This button closes the whole pop-up, not only YesPopUp.
        Button btn = YesPopUp.transform.FindChild ("PopupBG/OKButton").GetComponent<Button> ();
        btn.onClick.AddListener (PressCancelButton);
        yield return null;

    }
		
    void PressCancelButton(){
        WindowBase.WindowDeleteAnim( this.gameObject);
    }

    void OnDestroy(){
        Explanation   = null;
        Ok_butoon     = null;
        Cancel_button = null;
        YesPopUp      = null;
        OkPopupText   = null;
    }

}
