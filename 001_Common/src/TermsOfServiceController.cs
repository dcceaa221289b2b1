/*
 * Shows a terms-of-service popup depending on the agreement value stored in PlayerPrefs, and wires
 * its three buttons. showType 0 is first use: the popup appears only while the stored value is 0,
 * which is also what GetInt returns for an absent key, and agreeing stores 1. showType 1 shows the
 * popup only after agreement was stored, and it leaves the value unchanged. The method returns
 * false when it hides the popup and true otherwise, including for any other showType, in which
 * case the popup is not touched.
 */
using UnityEngine;
using UnityEngine.UI;

public class TermsOfServiceController : MonoBehaviour
{

    //--------------------------------------//
    //*：サーバ設定未接続時 URL格納変数
    //--------------------------------------//
    const string PLAYER_PREFS_TERMS_AGREE = "PlayerPrefsTermsAgree";
    const string URL = "https://terms.example/sp/terms/";

    public static bool ShowTermsOfServicePopup(GameObject popup, Button showTermsBtn, Button agreeBtn, Button noAgree, int showType, UnityEngine.Events.UnityAction agreeCallBack = null)
    {

        switch (showType)
        {
            // Agree当該端末 1回目のアプリ利用時
            case 0:
                if (PlayerPrefs.GetInt(PLAYER_PREFS_TERMS_AGREE) == 0)
                {
                    popup.SetActive(true);
                    // Listeners are added on each call that shows the popup, and existing
                    // listeners on these buttons are not removed.
                    showTermsBtn.onClick.AddListener(
                        () => Application.OpenURL(URL)
                    );

                    agreeBtn.onClick.AddListener(
                         () =>
                         {
                             PlayerPrefs.SetInt(PLAYER_PREFS_TERMS_AGREE, 1);
                             // Save writes the stored agreement to disk immediately rather than
                             // waiting for the application to quit.
                             PlayerPrefs.Save();
                             if (null != agreeCallBack)
                             {
                                 agreeCallBack();
                             }
                             popup.SetActive(false);
                         }
                     );

                    // Declining quits the application.
                    noAgree.onClick.AddListener(
                        () => Application.Quit()
                    );
                }
                else
                {
                    popup.SetActive(false);
                    return false;
                }
                break;
            // 2回目以降のアプリ利用時
            case 1:
                if (PlayerPrefs.GetInt(PLAYER_PREFS_TERMS_AGREE) == 1)
                {
                    popup.SetActive(true);
                    showTermsBtn.onClick.AddListener(
                        () => Application.OpenURL(URL)
                    );

                    agreeBtn.onClick.AddListener(
                        () =>
                        {
                            // Agreeing here adds one more show-terms listener, then runs the
                            // callback and hides the popup, with no change to PlayerPrefs.
                            showTermsBtn.onClick.AddListener(
                                () => Application.OpenURL(URL)
                            );
                            if (null != agreeCallBack)
                            {
                                agreeCallBack();
                            }
                            popup.SetActive(false);
                        }
                    );

                    noAgree.onClick.AddListener(
                        () => Application.Quit()
                    );
                }
                else
                {
                    popup.SetActive(false);
                    return false;
                }
                break;
        }

        return true;
    }
}
