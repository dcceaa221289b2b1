/*
 * Shares a fixed message to Twitter from a button, closing the menu bar first and posting from the
 * action handed to its Close.
 */
using UnityEngine;
using UnityEngine.UI;

public class GotoTwitter : MonoBehaviour {
    [SerializeField]
    private Button TwietterBtn;

    [SerializeField]
    private Scene.MenuBarController _menuBarCtr;

    private SocialConnectManager _SocialConnectManager;

	// Use this for initialization
	void Awake(){
        _SocialConnectManager = new SocialConnectManager();
    }
	void Start () {
	    if (TwietterBtn != null)
        {
            TwietterBtn.onClick.AddListener(PressTwietterBtn);
        }
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    private void PressTwietterBtn()
    {
            // Posting runs only if and when the menu bar's Close invokes this action.
            UnityEngine.Events.UnityAction action = () => {
                Gototwitter();
            };
            _menuBarCtr.Close(action);
    }

    private void Gototwitter()
    {
        _SocialConnectManager.InitScreanSize();

        // Unlike the LINE message, the newlines here are kept raw, and InitScreanSize is called
        // before the coroutine that posts the text.
        string twittertxt = ("おやじにハマり中✩" +
                                "\nMyおやじマンションを公開！" +
                                "\n" +
                                "\n#おやじガーリー" +
                                "\nAndroid: https://share.example/twitter-android" +
                                "\niOS: https://share.example/twitter-ios" +
                                "\n");
        StartCoroutine(_SocialConnectManager.GetSocialConnector(SocialConnector.ServiceType.TWITTER, twittertxt, string.Empty));
    }

}
