/*
 * Shows an interstitial video ad. Start initializes the SDK, and LoadStart stores a callback and
 * starts a coroutine that loads an ad and polls its state each frame. PlayFiveAd then shows the
 * ad, retries after a failed load, or gives up by fading to the home scene. The Listener runs the
 * callback when the ad closes. Static fields let the Listener and the static wait and restart
 * helpers reach the current ad and callback.
 */
using UnityEngine;
using Common;
using System.Collections;

public class FiveCTR : MonoBehaviour {
	
	//広告ID
	private const string APP_ID = "YOUR_APP_ID";
	private const string SLOT_ID = "YOUR_SLOT_ID";
	
	internal static FiveAdInterstitial _interstitial = null;
	
    [SerializeField]
    private GameObject FiveAdObject;
	
    private static bool _IsWaiting;

	// 広告表示可能フラグ
	private short _LimitNum;
	/// <summary>
	/// With one first load plus up to five retries, six failed loads in a row end on the home
	/// scene.
	/// </summary>
	private const short LIMIT = 5;

	//コールバック待機用
	private static System.Action callbackAction;

	void Awake () {
    }
    
	void Start () {
        InitFiveAd();
    }
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
    /// FiveAdを作成
    /// </summary>
    /// <returns></returns>
    public static GameObject MakeFiveAd()
    {
        return (GameObject)Object.Instantiate(Resources.Load<GameObject>("Prefab/UI/Common/FiveAdObject"));
    }

	private void InitFiveAd() {

        _LimitNum = 0;

        FiveAdConfig config = new FiveAdConfig(APP_ID);
        config.formats.Add(FiveAdFormat.Interstitial);
        // Nothing is initialized when FiveAdObject isn't assigned, and sound is on only when the
        // BGM volume is above 0.
        config.isTest = ApiAccess.ApiConfig.IsTest;
		
        if (FiveAdObject != null)
        {
            FiveAd.Initialize(config, FiveAdObject);
            //通知がネイティブ描画されるのを防ぐ
            FiveAd.EnableLoading(true);
            FiveAd.EnableSound(Common.AudioManager._VolumeBGM > 0 ? true : false);
        }

	}

    public void LoadStart(System.Action callback)
    {
        // Only one callback is kept, so a second LoadStart before the ad closes replaces the
        // first.
        callbackAction = callback;
        StartCoroutine(LoadFiveAd());
    }

    private IEnumerator LoadFiveAd(){

        FiveAdInterstitial interstitial = null;

        interstitial = new FiveAdInterstitial(SLOT_ID);
        interstitial.SetListener(new Listener());
        _interstitial = interstitial;

        // 動画広告がキャッシュされるまで待機してから再生
        interstitial.LoadAd();

        // Yielding a plain object waits one frame before polling starts.
        yield return interstitial;

        // Exits only on PLAY_READY or LOAD_FAILED, so PlayFiveAd sees one of those two states.
        while (interstitial.GetState() != FiveAdState.PLAY_READY)
        {
            if (interstitial.GetState() == FiveAdState.LOAD_FAILED)
            {
                print("動画広告ロード失敗");
                break;
            }
            yield return null;
        }

        _interstitial = interstitial;
        interstitial = null;

        PlayFiveAd();

        yield return null;
    }

	private void PlayFiveAd()
    {

        if (_interstitial == null) return;

        // The retry limit is checked before the failure state, so once _LimitNum reaches 5 a
        // failed load goes home instead of retrying, and the stored callback never runs on that
        // path.
        if (_interstitial.GetState () == FiveAdState.PLAY_READY)
        {
            if (_interstitial.Show())
            {
                Debug.Log("広告の表示に成功しました");
            }
        }
        else if(_LimitNum >= LIMIT)
        {
            // 何か取得失敗した時はここで画面遷移行わないと永遠においてけぼりになる
            // FiveOSがあるとなぜか静的データの取得が出来ない
            FadeBase.Instance.FadeInLoadLevel(CommonConst.SCENE_MST[System.Convert.ToInt32(BaseBtnController.SCENES.HOME)], 1.0f);
            FadeBase.Instance.FadeMake();
            // Clearing the loading flag lets FadeBase's fade-out after the scene change go ahead,
            // since it waits on this flag.
            FadeBase.Instance.LoadingOn = false;
            DeleateFiveAd();


        }
        else if (_interstitial.GetState() == FiveAdState.LOAD_FAILED)
        {
            _interstitial = null;
            _interstitial = null;

            // Example: failures one to five raise _LimitNum from 0 to 5, and each one starts a new
            // load.
            _LimitNum++;
            StartCoroutine(LoadFiveAd());
        }

    }

	/// <summary>
    /// 動画広告の取得遅延の待機処理
    /// </summary>
    public static void FiveAdLoadingWait()
    {
        // Pairs with FiveAdRestart: loading is disabled only while the ad is still LOADING, and
        // the flag makes the restart re-enable it once.
        if (_interstitial != null && _interstitial.GetState() == FiveAdState.LOADING)
        {
            FiveAd.EnableLoading(false);
            _IsWaiting = true;
        }
    }

    /// <summary>
    /// 動画広告画面から戻ってきた際、途中終了してしまう症状の復帰
    /// </summary>
    public static void FiveAdRestart()
    {
        if (_IsWaiting)
        {
            FiveAd.EnableLoading(true);
            _IsWaiting = false;
        }
    }

    private void DeleateFiveAd()
    {
        Destroy(FiveAdObject);
        FiveAdObject = null;
        _interstitial = null;
    }

	public class Listener : FiveAdListener {

		public void OnFiveAdLoad(FiveAdInterface f) {
			Debug.Log("OnFiveAdLoad: " + f.GetSlotId());
		}

		public void OnFiveAdError(FiveAdInterface f, FiveAdErrorCode errorCode) {
			Debug.Log("____OnFiveAdError: " + f.GetSlotId() + ", errorCode = " + errorCode.ToString());
		}

		public void OnFiveAdClick(FiveAdInterface f) {
			Debug.Log("OnFiveAdClick: " + f.GetSlotId());

		}

		/// <summary>
		/// The only listener method with an effect: it runs the stored callback once and clears it
		/// so a later close won't repeat it.
		/// </summary>
		public void OnFiveAdClose(FiveAdInterface f) {


            // コールバック処理
            if(callbackAction != null)
            {
                callbackAction.Invoke();
                callbackAction = null;
            }

			Debug.Log("OnFiveAdClose: " + f.GetSlotId());
		}

		public void OnFiveAdStart(FiveAdInterface f) {
			Debug.Log("OnFiveAdStart: " + f.GetSlotId());
			
		}

		public void OnFiveAdPause(FiveAdInterface f) {
			Debug.Log("OnFiveAdPause: " + f.GetSlotId());
		}

		public void OnFiveAdResume(FiveAdInterface f) {
			Debug.Log("OnFiveAdResume: " + f.GetSlotId());
		}

		public void OnFiveAdViewThrough(FiveAdInterface f) {
			Debug.Log("OnFiveAdViewThrough: " + f.GetSlotId());

		}

		public void OnFiveAdReplay(FiveAdInterface f) {
			Debug.Log("OnFiveAdReplay: " + f.GetSlotId());
			
		}
	}
}
