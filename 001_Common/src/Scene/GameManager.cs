/*
 * Keeps one persistent GameManager across scene loads and sets up each scene as it arrives. Awake
 * registers the shared button sounds and the title music, builds the background and marks the
 * object to survive loads. OnLevelWasLoaded then frees memory, records the previous and current
 * view names and sets the frame rate. Keyed on the active scene's name, it also loads master data,
 * switches music and adds the launcher and header through SetCommonObj. HeaderManager reads the
 * _isLauncherShow flag it leaves set, and Update keeps an unscaled frame time that HeaderManager
 * uses for its stamina countdown.
 */
using UnityEngine;
using Common;
using Common.DataAccess;
using DataAccess = Common.DataAccess;
using UnityEngine.UI;
using ApiAccess;

namespace Scene {
public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Read only in the Tutorial case of OnLevelWasLoaded, where it turns on the loading display
	/// before the fade out.
	/// </summary>
	public bool _isFirstTimeStart;
	public bool _isDownLoadStart;
	/// <summary>
	/// Zero means no frame has been timed yet, and CalcRealDeltaTime treats it as its first call.
	/// </summary>
	private float _lastRealTime;
	private float _realDeltaTime;

	/// <summary>
	/// Ratio between the screen height and a 1920-pixel height, set once by SetBackGround.
	/// </summary>
	private float _expandScale = 1.0f;
	private float _sizeWidth = Screen.width;
	private float _sizeHeight = Screen.height;
	/// <summary>
	/// Guards SetBackGround so the background size is worked out only on its first call and reused
	/// for every later scene.
	/// </summary>
	private bool _isCalculated;
	/// <summary>
	/// SetCommonObj sets this for each scene, and HeaderManager checks it to decide whether to wait
	/// for the launcher and look up its event marks.
	/// </summary>
	public bool _isLauncherShow = true;
	public bool _isHeaderShow = true;
	/// <summary>
	/// Each key is registered as both name and clip, in Awake and again on every scene load.
	/// </summary>
	private string SE_KEY_OK = "SE_ok_button";
	private string SE_KEY_CANCEL = "SE_cancel";

	static GameManager _mInstance = null;
	public float sizeWidth { get { return _sizeWidth; } }
	public float sizeHeight { get { return _sizeHeight; } }
	public float getRealDeltaTime { get { return _realDeltaTime; } }
	
	/// <summary>
	/// Found by object name, not by type, so the hosting object must be named GameManager; the
	/// result is cached after the first lookup.
	/// </summary>
	public static GameManager Instance {
		get {
			if (_mInstance == null) {
				_mInstance = GameObject.Find("GameManager").GetComponent<GameManager>();
			}
			return _mInstance;
		}
	}

	//callback（アプリケーションの特定のタイミングで実行してくれる関数）
	void Awake() {
		// Clears both creation flags so code waiting on them waits for the new header and launcher
		// instances.
		LauncherManager._isLauncherCreate = false;
		HeaderManager._isHeaderCreate = false;
		// A second GameManager in a later scene finds the first through Instance and destroys its
		// own object. Destroy takes effect at the end of the frame, so the rest of Awake still
		// runs for that copy.
		if (null != Instance) {
			if (!Instance.Equals(this)) {
				Destroy(gameObject);
			}
		}

		AudioManager.Instance.AudioSet(SE_KEY_OK, SE_KEY_OK, 0, 1.0f);
		AudioManager.Instance.AudioSet(SE_KEY_CANCEL, SE_KEY_CANCEL, 0, 1.0f);
		
		AudioManager.Instance.AudioSet(CommonConst.BGM_NAMES["TITLE"], CommonConst.BGM_NAMES["TITLE"], 1, 1.0f);
		AudioManager.Instance.Play(CommonConst.BGM_NAMES["TITLE"], true, 0.0f, 0.0f);

		//背景セット
		SetBackGround();

		// Keeps this object alive across scene loads so that OnLevelWasLoaded runs for every later
		// scene.
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Runs after each scene load, and memory is freed before the scene's own masters and sprites
	/// are loaded below.
	/// </summary>
	void OnLevelWasLoaded() {
		//メモリーを開放する
		RefreshMemory();

		//背景セット
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.MAIN]) {
			SetBackGround();
		}

		// The current view name becomes the previous one before it is updated. The Download scene
		// is never stored as current, so loading A, then Download, then B leaves previous = A and
		// current = B.
		CommonUtil.Instance.accessPreViewName = CommonUtil.Instance.accessNowViewName;
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.DOWNLOAD]) {
			CommonUtil.Instance.accessNowViewName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
		}

		// Empties LoadAssetBundle's shared list of files being loaded on each scene change.
		LoadAssetBundle._accessLoadingFiles.Clear();

        //実行速度を通常に戻す
        Time.timeScale = 1;
        //VSyncを無効にしておく
        QualitySettings.vSyncCount = 0;

		// Main and Puzzle run at 50 frames per second, every other scene at 30.
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Main" || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Puzzle")
            Application.targetFrameRate = 50;
		else
			Application.targetFrameRate = 30;
		
		// シーンごとにBGMを変更する
		AudioManager.Instance.AudioSet(SE_KEY_OK, SE_KEY_OK, 0, 1.0f);
		AudioManager.Instance.AudioSet(SE_KEY_CANCEL, SE_KEY_CANCEL, 0, 1.0f);
		
		// Scenes not named here get only the common steps above and no music change from this
		// method.
		switch (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name) {
			case "Title":
				AudioManager.Instance.AudioSet(CommonConst.BGM_NAMES["TITLE"], "BGM_title", 1, 1.0f);
				AudioManager.Instance.Play(CommonConst.BGM_NAMES["TITLE"], true, 0.0f, 0.0f);
				break;
			case "Home":
				// Home adds launcher and header, loads all audio assets and fills the shared
				// number sprite pool.
				SetCommonObj("UI/Parents/MotherObjct_Home", true, true);
				AudioManager.AudioAssetAllLoad();
				CommonUtil.Instance.GetAssetSprite(CommonConst.ASSET_BUNDLE_NAMES["NUMBER"], CommonUtil.Instance._numberPool);
				break;
			case "PictureBook":
				SetCommonObj("UI/CommonObj", true, true);
				DataAccess.GameDataModule.LoadData<OyajiParam>("oyaji_master");
				DataAccess.GameDataModule.LoadData<EvolveMaster>("evolve_master");
				AudioManager.Instance.AudioSet(CommonConst.BGM_NAMES["HOME"], 1, 0.3f);
				AudioManager.Instance.Play(CommonConst.BGM_NAMES["HOME"], true, 0.0f, 0.0f);
				break;
			case "Transform":
				SetCommonObj("UI/TransformScene", true, true);
				break;
			case "Mission":
				FadeBase.Instance.LoadingOn = true;
				SetCommonObj("UI/Parents", true, true);
				DataAccess.GameDataModule.LoadData<MissionMaster>("mission_master");
				// Mission and WorldMap load the same masters and music, except that only Mission
				// loads EventMissionMaster.
				DataAccess.GameDataModule.LoadData<EventMissionMaster>("EventMissionMaster");
				DataAccess.GameDataModule.LoadData<OyajiParam>("oyaji_master");
				//ミッション画面
				DataAccess.GameDataModule.LoadData<MapMaster>("new_map_master");
				DataAccess.GameDataModule.LoadData<ItemMaster>("item_master");
				DataAccess.GameDataModule.LoadData<netMaster>("net_master");
				DataAccess.GameDataModule.LoadData<typeMaster>("type_master");
				AudioManager.Instance.AudioSet(CommonConst.BGM_NAMES["MISSION"], 1, 0.3f);
				AudioManager.Instance.Play(CommonConst.BGM_NAMES["MISSION"], true, 0.0f, 0.0f);
				break;
			case "WorldMap":
				FadeBase.Instance.LoadingOn = true;
				SetCommonObj("UI/Parents", true, true);
				DataAccess.GameDataModule.LoadData<OyajiParam>("oyaji_master");
				DataAccess.GameDataModule.LoadData<MissionMaster>("mission_master");
				//ミッション画面
				DataAccess.GameDataModule.LoadData<MapMaster>("new_map_master");
				DataAccess.GameDataModule.LoadData<ItemMaster>("item_master");
				DataAccess.GameDataModule.LoadData<netMaster>("net_master");
				DataAccess.GameDataModule.LoadData<typeMaster>("type_master");
				AudioManager.Instance.AudioSet(CommonConst.BGM_NAMES["MISSION"], 1, 0.3f);
				AudioManager.Instance.Play(CommonConst.BGM_NAMES["MISSION"], true, 0.0f, 0.0f);
				break;

			case "Shop":
				FadeBase.Instance.LoadingOn = true;
				AudioManager.Instance.AudioSet(CommonConst.BGM_NAMES["SHOP"], 1, 0.3f);
				AudioManager.Instance.Play(CommonConst.BGM_NAMES["SHOP"], true, 0.0f, 0.0f);
				SetCommonObj("UI/Parents", true, true);
				break;
			case "Ranking":
				//BGMの変更
				AudioManager.Instance.AudioSet(CommonConst.BGM_NAMES["HOME"], 1, 0.3f);
				AudioManager.Instance.Play(CommonConst.BGM_NAMES["HOME"], true, 0.0f, 0.0f);
				SetCommonObj("UI/Parents", true, true);
				break;
			case "PresentBox":
				//BGMの変更
				AudioManager.Instance.AudioSet(CommonConst.BGM_NAMES["HOME"], 1, 0.3f);
				AudioManager.Instance.Play(CommonConst.BGM_NAMES["HOME"], true, 0.0f, 0.0f);
				SetCommonObj("UI/Parents", true, true);
				break;
			case "EtcMenu":
				//BGMの変更
				AudioManager.Instance.AudioSet(CommonConst.BGM_NAMES["HOME"], 1, 0.3f);
				AudioManager.Instance.Play(CommonConst.BGM_NAMES["HOME"], true, 0.0f, 0.0f);
				SetCommonObj("UI/Parent", true, true);
				break;
			case "Tutorial":
				//BGMの変更
				AudioManager.Instance.AudioSet(CommonConst.BGM_NAMES["HISTORY"], 1, 0.3f);
				AudioManager.Instance.Play(CommonConst.BGM_NAMES["HISTORY"], true, 0.0f, 0.0f);

				// 遷移先のロード画面表示に利用
				if (_isFirstTimeStart) FadeBase.Instance.LoadingOn = true;
				
				// The loading display is turned on only when _isFirstTimeStart is set; the fade
				// runs over 1.8 seconds either way.
				FadeBase.Instance.FadeOut(1.8f);
				break;
			case "Main":
				//Mainのみでしか使わないマスタ
				DataAccess.GameDataModule.LoadData<MapMaster>(CommonConst.MASTER_RES_DATA[0]);
				DataAccess.GameDataModule.LoadData<growthMaster>(CommonConst.MASTER_RES_DATA[1]);
				DataAccess.GameDataModule.LoadData<ItemMaster>(CommonConst.MASTER_RES_DATA[2]);
				DataAccess.GameDataModule.LoadData<MissionMaster>(CommonConst.MASTER_RES_DATA[3]);
				DataAccess.GameDataModule.LoadData<MobuParam>(CommonConst.MASTER_RES_DATA[4]);
				DataAccess.GameDataModule.LoadData<ObjectMaster>(CommonConst.MASTER_RES_DATA[5]);
				DataAccess.GameDataModule.LoadData<OyajiParam>(CommonConst.MASTER_RES_DATA[6]);
				DataAccess.GameDataModule.LoadData<typeMaster>(CommonConst.MASTER_RES_DATA[14]);
				DataAccess.GameDataModule.LoadData<netMaster>(CommonConst.MASTER_RES_DATA[15]);
				DataAccess.GameDataModule.LoadData<EvolveMaster>(CommonConst.MASTER_RES_DATA[16]);
				DataAccess.GameDataModule.LoadData<EventMissionMaster>(CommonConst.MASTER_RES_DATA[17]);

				break;
			case "Result":
				DataAccess.GameDataModule.LoadData<growthMaster>(CommonConst.MASTER_RES_DATA[1]);
				break;
			case "MiniGameSelect":
				AudioManager.Instance.AudioSet(CommonConst.BGM_NAMES["MINIGAME"], 1, 0.3f);
				AudioManager.Instance.Play(CommonConst.BGM_NAMES["MINIGAME"], true, 0.0f, 0.0f);
				SetCommonObj("CommonLayer", true, true);
				break;
			case "OrbSet":
				AudioManager.Instance.AudioSet(CommonConst.BGM_NAMES["MINIGAME"], 1, 0.3f);
				AudioManager.Instance.Play(CommonConst.BGM_NAMES["MINIGAME"], true, 0.0f, 0.0f);
				// Goes through Instance, which is this same object once the singleton is set.
				// Passing false skips the launcher, so HeaderManager neither waits for it nor
				// looks up its marks.
				Instance.SetCommonObj("UI", false, true);
				break;
			case "MiniGameShop":
				FadeBase.Instance.LoadingOn = true;
				SetCommonObj("UI/SceneUI", true, true);
				break;
			case "GachaList":
				AudioManager.Instance.AudioSet(CommonConst.BGM_NAMES["GACHA_RESULT"], 1, 0.3f);
				AudioManager.Instance.Play(CommonConst.BGM_NAMES["GACHA_RESULT"], true, 0.0f, 0.0f);
				FadeBase.Instance.LoadingOn = true;
				SetCommonObj("UI", true, true);
				break;
			case "PuzzleGameStart":
				AudioManager.Instance.AudioSet(CommonConst.BGM_NAMES["MINIGAME"], 1, 0.3f);
				AudioManager.Instance.Play(CommonConst.BGM_NAMES["MINIGAME"], true, 0.0f, 0.0f);
				SetCommonObj("UI/Parents", false, true);
				break;
			case "Puzzle":
				AudioManager.Instance.AudioSet(CommonConst.BGM_NAMES["PUZZLE"], 1, 0.3f);
				// Both puzzle tracks are registered, but only the normal one starts here.
				AudioManager.Instance.AudioSet(CommonConst.BGM_NAMES["PUZZLE_FEVER"], 1, 0.3f);
				AudioManager.Instance.Play(CommonConst.BGM_NAMES["PUZZLE"], true, 0.0f, 0.0f);
				break;
			case "PuzzleResult":
				AudioManager.Instance.AudioSet(CommonConst.BGM_NAMES["PUZZLE_RESULT"], 1, 0.3f);
				AudioManager.Instance.Play(CommonConst.BGM_NAMES["PUZZLE_RESULT"], true, 0.0f, 0.0f);
				SetCommonObj("UI/Parents", false, true);
				break;
		}
	}

    //アプリケーションがポーズされた時やポーズ状態から再開された時に呼ばれます
    void OnApplicationPause(bool isActive)
    {
    	//端末のバックグラウンド状態を伝える
        System.LocalNotificationController.setAppActivity(!isActive);

        // Unity passes true when the app goes to the background, so setAppActivity then receives
        // false. Local notifications are sorted only when the app is paused, not on resume.
        if (isActive)
            // ローカル通知を整理する
            System.LocalNotificationController.SortLocalNotification();
    }

    /**
	 * @method	SetCommonObj 共通オブジェクト（ヘッダ、ローンチャー）をセットする
	 * @param	string parentName 親オブジェクト名
	 * @param	bool showLauncher ローンチャー不要シーンの場合はfalseにする
	 * @param	bool showHeader ヘッダー不要シーンの場合はfalseにする
	 */
	public void SetCommonObj(string parentName, bool showLauncher = true, bool showHeader = true) {
		// Both flags are stored before any prefab is instantiated, so HeaderManager.Awake, which
		// reads _isLauncherShow, sees this scene's setting.
		_isLauncherShow = showLauncher;
		_isHeaderShow = showHeader;

		//ローンチャーセット
		if (showLauncher) {
			// The launcher is added before the header, so the "Launcher/..." paths that
			// HeaderManager.Awake finds with GameObject.Find already exist.
			CommonUtil.Instance.SetChild(GameObject.Find(parentName).gameObject, Resources.Load<GameObject>("Prefab/UI/Common/Launcher"), "Launcher", true);
		}
		//ヘッダセット
		if (showHeader) {
			CommonUtil.Instance.SetChild(GameObject.Find(parentName).gameObject, Resources.Load<GameObject>("Prefab/UI/Common/Header"), "Header", true);
		}
	}

	void Update () {
		// Runs every frame so getRealDeltaTime holds the duration of the last frame.
		CalcRealDeltaTime();
	}
	
	private void CalcRealDeltaTime()
	{
		// On the first call this makes the delta 0 instead of the whole time since startup.
		if (_lastRealTime == 0.0f)
		{
			_lastRealTime = Time.realtimeSinceStartup;
		}
		// Uses realtimeSinceStartup, so Time.timeScale has no effect; frames at 10.00 s and 10.02
		// s give 0.02.
		_realDeltaTime = (Time.realtimeSinceStartup - _lastRealTime);
		_lastRealTime = Time.realtimeSinceStartup;
	}

	// 背景生成
	public void SetBackGround() {
		// The background is placed under the object named "UI", and its child "Image" gets the
		// computed size.
		Transform bg = CommonUtil.Instance.SetChild(GameObject.Find("UI"), Resources.Load<GameObject>("Prefab/UI/Common/BackGround"), null, true);
		RectTransform bgRect = bg.FindChild("Image").GetComponent<RectTransform>();
		bg.SetAsFirstSibling();	//親の子を0に持って行ってHierarchy上の一番上に
		// On a 720×1280 screen the scale is 1920/1280 = 1.5, the width is 720×1.5 plus 1% = 1090.8
		// and the height is 1090.8/9×16 = 1939.2. A 2560-high screen gives 2560/1920 ≈ 1.33, so
		// both branches give a scale of 1 or more, and the height always follows the width at
		// 9:16.
		if (!_isCalculated)
		{
			// 解像度の高さと1920の比率から拡大率を求める
			if (Screen.height > 1920)
			{
				_expandScale = Screen.height / 1920.0f;
			} else {
				_expandScale = 1920.0f / Screen.height;
			}
			_sizeWidth = _sizeWidth * _expandScale + _sizeWidth * _expandScale * 0.01f;
			_sizeHeight = _sizeWidth / 9 * 16;
			_isCalculated = true;
		}
		//背景のRectTransform幅、高さをセット
		bgRect.sizeDelta = new Vector2(_sizeWidth, _sizeHeight);
	}

    //メモリーを開放する
    public void RefreshMemory() {
      //使用されなくなったアセットを解放する
	  Resources.UnloadUnusedAssets();
	  //不要なメモリを解放する
	  System.GC.Collect();
	}
}
}
