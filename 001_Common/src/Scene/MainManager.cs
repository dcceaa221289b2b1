/*
 * Runs one capture session: it loads mission or map settings, spawns characters from server data,
 * drives the timer, HP hearts, cursor scrolling and minimap, then reports captures to the server
 * and moves to the result scene. Control passes through a chain of API callbacks: Start requests
 * the deck, CallBackDeckData fills the slots and requests game data, CallBackMainGameData spawns
 * characters and starts WaitGame, and WaitGame leads through the stamina, user data and tutorial
 * callbacks to GameStart. Most session state is static so other scripts can reach it through the
 * static accessors, and OnDestroy puts it back to its starting values for the next session. Update
 * advances play only after _gameStopFlg is false and the countdown reports completion.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System;
using Common.DataAccess;
using ApiAccess;
using Common;
using System.Linq;

namespace Scene
{

    /// <summary>
    /// Mixes per-instance UI references with static session state (timer, HP, capture lists,
    /// resultData, flags); the static parts outlive the instance until OnDestroy resets them, and
    /// Awake stores the instance in _manager for GetMainManager.
    /// </summary>
    public class MainManager : MonoBehaviour
    {

        //---------------------------------------
        //  定数宣言
        //---------------------------------------

        //  ユーザ初期値最大HP
        public const int _MAX_USER_HP = 10;
        //  ゲームタイマーの初期値
        public const float _MAX_TIMER = 3;

        //  ミッションフラグ[ ミッション失敗⇒false , ミッション成功⇒true ]
        private const bool _MISSION_FAILED = false;         //  ミッション失敗
        /// <summary>
        /// showResult uses the same convention, true for the clear flow and false for the failure
        /// flow; the _MISSION_TYPE values 0, 1 and 2 are compared with _missionData.category in
        /// CallBackMainGameData.
        /// </summary>
        private const bool _MISSION_SUCCESSED = true;       //  ミッション成功

        //  遷移先を決定するフラグ
        public enum _MISSION_TYPE { OYAJI_CAPTURE, MOB_CAPTURE, OBJ_BREAK, };

        //  リトライ用ショップID
        private const int _SHOP_ID_KIND_RETRY = 200;

        //---------------------------------------
        //  シリアライズ変数section
        //---------------------------------------

        //-------------------------------
        //  シリアライズ
        [SerializeField]
        List<GameObject> items = default(List<GameObject>);
        //-------------------------------

        //-------------------------------
        //  シリアライズ
        [SerializeField]
        List<Image> _maxHPList = default(List<Image>);
        //-------------------------------

        //-------------------------------
        //  シリアライズ : アイテム1 [shieldItem] 
        [SerializeField]
        GameObject _shield = default(GameObject);
        //-------------------------------
        //  シリアライズ : タイムストップ用カウントダウン          
        [SerializeField]
        private CountDownScript _countDown = default(CountDownScript);
        //-------------------------------
        //  シリアライズ : マップそのもの  
        [SerializeField]
        private Transform _map = default(Transform);
        //  シリアライズ : ミニマップ  
        [SerializeField]
        private RectTransform _miniMap = default(RectTransform);
        //-------------------------------
        //  シリアライズ : キャプチャ対象ストレージ
        [SerializeField]
        private GameObject _storage = default(GameObject);
        //  シリアライズ : オブジェクト壊す時用パーティクル
        [SerializeField]
        private ParticleSystem _breakEffect = default(ParticleSystem);
        //-------------------------------
        //  シリアライズ : ペイント用ストレージ
        [SerializeField]
        private GameObject _paintBallStorage = default(GameObject);
        //-------------------------------
        //  シリアライズ : カーソルの実態
        [SerializeField]
        private Transform _corsor = default(Transform);
        //-------------------------------
        //  シリアライズ : スコア表示用
        [SerializeField]
        private Text _scoreText = default(Text);
        //-------------------------------
        //  投網発射ボタンに設定されているViewImage取得用
        [SerializeField]
        private Image _NetShootBtnImage = default(Image);
        //-------------------------------
        //  スタンプ発射ボタン
        public EventTrigger _getObjBreakBtn { get { return _btnObjBreak; } }
        /// <summary>
        /// Exposed read-only through _getObjBreakBtn; swichShield disables it and greys its Image
        /// while the shield is shown, and OnDestroy sets it to null.
        /// </summary>
        [SerializeField]
        private EventTrigger _btnObjBreak;
        //-------------------------------
        //  シリアライズ : ゲーム残り時間の描画用Text
        [SerializeField]
        private Text _timerText = default(Text);
        //  ゲーム残り時間
        private static float timer = _MAX_TIMER;
        //-------------------------------
        //  シリアライズ : キャプチャ数コンテナ
        [SerializeField]
        private Transform _captureCntObj = default(Transform);
        //-------------------------------
        //  シリアライズ : ゲーム設定ボタン
        [SerializeField]
        private Button _btnOption = default(Button);
        //  シリアライズ : ゲーム設定ウィンドウ
        [SerializeField]
        private MainOptionManager _optionWin = default(MainOptionManager);
        //-------------------------------
        //  シリアライズ : ゲーム終了ボタン
        [SerializeField]
        private Button _btnGameEnd = default(Button);
        //-------------------------------
        //  シリアライズ : 照準のプレファブ  
        [SerializeField]
        private GameObject _previewCursorPrefab = default(GameObject);
        //  照準のプレファブ取得用
        public GameObject _getPreviewCursor { get { return _previewCursorPrefab; } }
        //-------------------------------
        //  シリアライズ : 探索オヤジのプレファブ
        [SerializeField]
        private GameObject oyajiPrefab = default(GameObject);
        //-------------------------------
        //  シリアライズ : 探索モブのプレファブ
        [SerializeField]
        private GameObject mobPrefab = default(GameObject);
        //-------------------------------
        //  シリアライズ : 探索対象オブジェクトのプレファブ
        [SerializeField]
        private GameObject objPrefab = default(GameObject);
        //-------------------------------
        //  探索対象オブジェクトの破壊発見用のペイントボールプレファブ
        public GameObject _getPaintBallPrefab { get { return paintBallPrefab; } }
        //-------------------------------
        //  シリアライズ : ユーザへの被弾時用のペイントプレファブ
        [SerializeField]
        private GameObject paintBallPrefab = default(GameObject);
        //-------------------------------
        //  シリアライズ : ユーザが被弾したペイントを保持するためのUI
        [SerializeField]
        private GameObject damageView = default(GameObject);
        //-------------------------------
        //  シリアライズ : 変身演出用ゲージ
        [SerializeField]
        private Image _gaugeImg = default(Image);
        //-------------------------------
        //  シリアライズ : overlayのUI
        [SerializeField]
        private GameObject _overlayObj = default(GameObject);
        //-------------------------------
        //  シリアライズ : 探索キャプチャー情報
        [SerializeField]
        private Image _captureInfo = default(Image);
        //-------------------------------
        //  シリアライズ : 探索目標数
        [SerializeField]
        private Image _captureNum_1 = default(Image);
        //-------------------------------
        //  シリアライズ : 探索目標数
        [SerializeField]
        private Image _captureNum_2 = default(Image);
        //-------------------------------
        //  シリアライズ : ミッション情報の１つ目の画像
        [SerializeField]
        private Image _missionDetailTargetImage = default(Image);
        //-------------------------------
        //  シリアライズ : ミッションの目標
        [SerializeField]
        private Text _missionDetailText = default(Text);
        //-------------------------------
        //  チュートリアルスクリプト
        [SerializeField]
        private MainTutorialManager _mainTutorial = default(MainTutorialManager);
        //-------------------------------
        //  ミニマップ上の赤カーソル               
        [SerializeField]
        private Transform _miniMapCursor = default(Transform);
        //-------------------------------
        //  ミニマップ上の白枠
        [SerializeField]
        private Transform _miniMapFrame = default(Transform);
        //-------------------------------
        //  ユーザーのペイントを表示するグリッド
        [SerializeField]
        private GameObject _damageView = default(GameObject);
        //-------------------------------
        //  ゲームpose、ウインドウ開いた時にボタンを押せないようにするマスク
        [SerializeField]
        private GameObject _overlayMask = default(GameObject);
        //-------------------------------
        //  タッチ操作禁止マスク
        [SerializeField]
        private GameObject _joyStickMask = default(GameObject);
        //-------------------------------
        //  ポーズボタン押した時に開くウィンドウ
        [SerializeField]
        private GameObject _pauseWindow = default(GameObject);
        //-------------------------------

        /// <summary>
        /// キャプチャー画面のオーバーレイオブジェクトを取得
        /// </summary>
        /// <returns></returns>
        public GameObject _getOverlayObj
        {
            get
            {
                // Falls back to a scene search by name when the serialized reference is missing;
                // the result is cached in _overlayObj, so the search runs again only while the
                // field is still null.
                if (_overlayObj == null)
                {
                    _overlayObj = GameObject.Find("OverlayUI");
                }
                return _overlayObj;
            }
        }

        /// <summary>
        /// ユーザーのHP
        /// </summary>
        private static int _userHp = _MAX_USER_HP;

        /// <summary>
        /// HPハートのリスト
        /// </summary>
        private List<Image> _HpList = default(List<Image>);

        /// <summary>
        /// キャプチャー数
        /// </summary>
        private static int _captureCnt = 0;

        /// <summary>
        /// ゲームを止めてるかのフラグ
        /// true : 停止, false : 稼働中
        /// </summary>
        private static bool _gameStopFlg = true;

        /// <summary>
        /// ゲームを止めてるかのフラグを設定するアクセッサ
        /// </summary>
        public static bool _isGameStop
        {
            // Starts as true, and Update returns early while it is true; GameStart, ReTry and
            // GamePause(false) clear it, and showResult and OnDestroy set it again.
            get { return _gameStopFlg; }
            set
            {
                // The type comparison matches for every bool, so each written value is stored.
                if (_gameStopFlg.GetType() == value.GetType()) _gameStopFlg = value;
            }
        }

        /// <summary>
        /// 残り時間を加算する
        /// </summary>
        public static float _incrementTimer
        {
            set
            {
                // Adds the given seconds to the running timer, so a negative value shortens the
                // round; e.g. timer 42.6 plus 10 gives 52.6, and the next Update shows 52.
                if (value.GetType() == typeof(float)) timer += value;
            }
        }

        /// <summary>
        /// キャプチャー数を加算する
        /// </summary>
        public static int _addCaptureCnt
        {
            set
            {
                // Adds to the count that Update compares with _missionData.targetValue in mission
                // mode and that SetCaptureNum turns into the remaining number; the on-screen
                // counter is not refreshed here.
                if (value.GetType() == typeof(int)) _captureCnt += value;
            }
        }

        /// <summary>
        /// オヤジの進化後IDを追加する
        /// </summary>
        public string _setOyajiEvolveId
        {
            set
            {
                // Null ids are ignored and the HashSet drops duplicates, so each evolved id
                // appears once in the sprite request made by CallBackDeckData; ids added after
                // that request are not part of it.
                if (value != null) _OyajiEvolveIds.Add(value);
            }
        }

        /// <summary>
        /// シールド取得
        /// </summary>
        public GameObject _getShield { get { return _shield; } }
        /// <summary>
        /// オブジェクト破壊時パーティクル
        /// </summary>
        public ParticleSystem _getBreakEffect { get { return _breakEffect; } }
        /// <summary>
        /// 変身演出用ゲージ取得
        /// </summary>
        public Image _getGauge { get { return _gaugeImg; } }
        /// <summary>
        /// ペイント用ストレージ取得
        /// </summary>
        public GameObject _getPaintBallStorage { get { return _paintBallStorage; } }
        /// <summary>
        /// キャプチャ対象ストレージ取得
        /// </summary>
        public GameObject _getTargetStorage { get { return _storage; } }
        /// <summary>
        /// カーソル取得
        /// </summary>
        public Transform _getCursorObj { get { return _corsor; } }
        /// <summary>
        /// チュートリアルスクリプト取得
        /// </summary>
        public MainTutorialManager _getTutorialManager { get { return _mainTutorial; } }
        /// <summary>
        /// ユーザーのペイントを表示するグリッド取得
        /// </summary>
        public GameObject _getDamageView { get { return _damageView; } }

        /// <summary>
        /// ゲージマックスフラグ
        /// </summary>
        private static bool _gaugeMaxFlg = false;
        /// <summary>
        /// ゲージマックスフラグのアクセッサ
        /// </summary>
        public static bool _accessGaugeMaxFlg
        {
            get { return _gaugeMaxFlg; }
            set
            {
                // As with _isGameStop, the comparison matches every bool, so each written value is
                // stored; OnDestroy sets the flag back to false.
                if (_gaugeMaxFlg.GetType() == value.GetType()) _gaugeMaxFlg = value;
            }
        }

        /// <summary>
        /// マップのRectTransform
        /// </summary>
        private RectTransform _mapSize;

        /// <summary>
        /// オヤジキャプチャエリア
        /// </summary>
        public Transform _getMapView { get { return _map; } }

        /// <summary>
        /// 投網ボタンのイメージを取得
        /// </summary>
        public Image _getBtnNetShootImage { get { return _NetShootBtnImage; } }
        /// <summary>
        /// スコアのテキストを取得
        /// </summary>
        public Text _getScoreText { get { return _scoreText; } }

        /// <summary>
        /// ボーナスを取得
        /// </summary>
        public static float _setBounusExpPercent
        {
            set
            {
                if (value.GetType() == typeof(float))
                {
                    // Bonus values accumulate: the first write stores the value and later writes
                    // add to it, e.g. 0.1 then 0.15 leaves 0.25; showResult applies the exp bonus
                    // as exp + exp × bonus.
                    if (!CommonUtil.IsEmpty(resultData, "bonusExpPercent"))
                    {
                        resultData["bonusExpPercent"] = Convert.ToSingle(resultData["bonusExpPercent"]) + value;
                    }
                    else
                    {
                        resultData["bonusExpPercent"] = value;
                    }
                }
            }
        }
        public static float _setBounusGoldPercent
        {
            set
            {
                if (value.GetType() == typeof(float))
                {
                    // The gold bonus accumulates the same way but is not applied to the post in
                    // showResult; it reaches ResultManager only inside resultData.
                    if (!CommonUtil.IsEmpty(resultData, "bonusGoldPercent"))
                    {
                        resultData["bonusGoldPercent"] = Convert.ToSingle(resultData["bonusGoldPercent"]) + value;
                    }
                    else
                    {
                        resultData["bonusGoldPercent"] = value;
                    }
                }
            }
        }

        //-------------------------------
        /// <summary>
        /// 探索フラグ
        /// 強制⇒0, レジェンド⇒1
        /// </summary>
        private static int _advFlg = -1;
        /// <summary>
        /// 使用アイテムＩＤ
        /// </summary>
        private static int _usedItemId = -1;
        /// <summary>
        /// 使用アイテムＩＤのアクセッサ
        /// </summary>
        public static int _setUsedItemId
        {
            // Holds -1 until an item is used; showResult posts it as item_id and OnDestroy puts it
            // back to -1.
            get { return _usedItemId; }
            set { _usedItemId = value; }
        }

        /// <summary>
        /// リザルトに表示する情報
        /// </summary>
        private static Dictionary<string, System.Object> resultData = new Dictionary<string, System.Object> { };

        /// <summary>
        /// キャプチャしたオヤジ情報
        /// </summary>
        private static List<OyajiParam> _oyajiCaptureInfos = new List<OyajiParam> { };
        /// <summary>
        /// キャプチャしたモブ情報
        /// </summary>
        private static List<MobuParam> _mobCaptureInfos = new List<MobuParam> { };
        /// <summary>
        /// キャプチャした置物情報
        /// </summary>
        private static List<ObjectMaster> _objBreakInfos = new List<ObjectMaster> { };
        /// <summary>
        /// ミッションのデータ
        /// </summary>
        private static MissionMaster _missionData = new MissionMaster();

        /// <summary>
        /// 探索中にオヤジを押したかのフラグ
        /// </summary>
        private static bool _isOyajiGet = false;
        /// <summary>
        /// 押したオヤジのＩＤ
        /// </summary>
        private static int _getOyajiId = -1;
        /// <summary>
        /// オヤジを押したかのフラグ取得
        /// </summary>
        public static bool _isOyajiGetAccess { get { return _isOyajiGet; } }
        /// <summary>
        /// 押したオヤジのＩＤ取得
        /// </summary>
        public static int _getOyajiIdAccess { get { return _getOyajiId; } }
        /// <summary>
        /// シールドチュートリアルのコールバック
        /// </summary>
        private static UnityEngine.Events.UnityAction _shieldTutorialCallback = null;
        /// <summary>
        /// シールドチュートリアルのコールバック設定
        /// </summary>
        public static UnityEngine.Events.UnityAction _tutorialCallBackShield
        {
            // The stored callback runs on every swichShield call while set; Awake clears it so a
            // callback from an earlier session does not fire.
            set { _shieldTutorialCallback = value; }
        }
        //  アクセッサ
        /// <summary>
        /// オヤジのキャプチャ情報
        /// </summary>
        public static OyajiParam _setOyajiCaptureInfo
        {
            set
            {
                // Every captured oyaji is appended, duplicates included; showResult groups the
                // list by id for the counts and, in map mode, sums each entry's exp.
                if (value.GetType() == typeof(OyajiParam)) _oyajiCaptureInfos.Add(value);
            }
        }
        /// <summary>
        /// モブのキャプチャ情報
        /// </summary>
        public static MobuParam _setMobCaptureInfo
        {
            set
            {
                // Mob captures are kept one entry per capture, like the oyaji list, and are
                // grouped and summed the same way in showResult.
                if (value.GetType() == typeof(MobuParam)) _mobCaptureInfos.Add(value);
            }
        }
        /// <summary>
        /// オブジェクトのキャプチャ情報
        /// </summary>
        public static ObjectMaster _setObjBreakInfo
        {
            set
            {
                // One entry per broken object; besides the grouping in showResult, the raw entry
                // count is stored in resultData as objBrekenCnt.
                if (value.GetType() == typeof(ObjectMaster)) _objBreakInfos.Add(value);
            }
        }
        /// <summary>
        /// 探索が強制かどうか取得
        /// </summary>
        public static int _getAdvFlg { get { return _advFlg; } }
        //-------------------------------
        /// <summary>
        /// ミッションデータ取得
        /// </summary>
        public static MissionMaster _getMissionData { get { return _missionData; } }

        //-------------------------------
        /// <summary>
        /// ピクセルあたりのスクロールスピード
        /// </summary>
		private float _scrollSpeed = 15;
        //-------------------------------

        //-------------------------------
        /// <summary>
        /// オヤジ画像取得
        /// </summary>
        private Dictionary<string, Sprite> _oyajiImgPool = new Dictionary<string, Sprite>();
        /// <summary>
        /// オヤジ画像情報のアクセッサ
        /// </summary>
        public Dictionary<string, Sprite> _getOyajiImgPool { get { return _oyajiImgPool; } }
        //-------------------------------

        /// <summary>
        /// マップマスタ情報格納用
        /// </summary>
        private MapMaster mapData = new MapMaster();
        /// <summary>
        /// リトライ確認ポップアップ
        /// </summary>
        private Transform _retryConfirmPopup;
        /// <summary>
        /// ゲームオーバー時に使用するオブジェクト
        /// </summary>
        private GameObject _gameOverPopup;

        /// <summary>
        /// ユーザーIＤを格納する変数
        /// </summary>
        private Dictionary<string, string> userIdPost;

        /// <summary>
        /// 購入画面
        /// </summary>
        private GameObject productPopUp;

        //-------------------------------
        /// <summary>
        /// 親→子シーン参照用メインカメラ
        /// </summary>
        private Camera _mainCamera;
        //-------------------------------

        /// <summary>
        /// オーバーレイとタイマーの画面サイズ格納用変数
        /// </summary>
        Vector2 _canvasHalfSize = Vector2.zero;
        /// <summary>
        /// カーソルの画面サイズ格納用
        /// </summary>
        Vector2 _cursorHalfSize = Vector2.zero;
        //-------------------------------
        /// <summary>
        /// マップ画面サイズ格納用
        /// </summary>
        Vector2 _mapHalfSize = Vector2.zero;
        //-------------------------------
        /// <summary>
        /// マップ画面スケール格納用
        /// </summary>
        Vector2 _mapViewscale = Vector2.zero;
        //-------------------------------
        /// <summary>
        /// オヤジを進化させるIDをストックするリスト
        /// </summary>
        HashSet<string> _OyajiEvolveIds = new HashSet<string> { };
        //-------------------------------

        private static MainManager _manager = null;

        /// <summary>
        /// Prepares scene-wide references and size caches before Start. On tall screens whose
        /// height/16 differs from width/9 in integer division, the minimap frame is set to 15% of
        /// the screen, e.g. 2960×1440 gives 185 versus 160, so the frame becomes 216×444.
        /// </summary>
        private void Awake()
        {
            //-------------------------------
            //  シールドチュートリアルのコールバック初期化
            _shieldTutorialCallback = null;
            //-------------------------------
            //  ps vita画面対応
            if (Screen.height > 1920 && Screen.height / 16 != Screen.width / 9)
                _miniMapFrame.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width * 0.15f, Screen.height * 0.15f);
            //-------------------------------
            _mainCamera = UnityEngine.Object.FindObjectOfType<Camera>();
            // Publishing the instance lets GetMainManager return it without a scene search;
            // OnDestroy clears it again.
            _manager = this;
            // Registers Destoracter with the fade, so this object is destroyed, and OnDestroy runs
            // its resets, before the next scene is loaded.
            FadeBase.Instance.SetBeforeTransitionAction(Destoracter);
            // Mission data and the mode flag are reset here and decided again in Start from the
            // previous scene name.
            _missionData = new MissionMaster();
            _advFlg = -1;
            // Half the overlay canvas size is one of the bounds ScrollControl uses to clamp the
            // map so it keeps covering the visible canvas.
            _canvasHalfSize = GameObject.Find("OverlayUI").GetComponent<RectTransform>().sizeDelta / 2;
            // Half the cursor size keeps the cursor's whole rect inside the map when ScrollControl
            // clamps it.
            _cursorHalfSize = _getCursorObj.GetComponent<RectTransform>().sizeDelta / 2;
            _mapSize = _map.GetComponent<RectTransform>();
            // Ratio of minimap to map size per axis; e.g. a 200-wide minimap for a 4000-wide map
            // gives 0.05, which ScrollControl uses to place the minimap cursor and frame.
            _mapViewscale = new Vector2(_miniMap.sizeDelta.x / _mapSize.sizeDelta.x, _miniMap.sizeDelta.y / _mapSize.sizeDelta.y);
            // Both masks are stretched to the screen size from GameManager so they block input
            // over the whole screen.
            _overlayMask.GetComponent<RectTransform>().sizeDelta = new Vector2(GameManager.Instance.sizeWidth, GameManager.Instance.sizeHeight);
            _countDown.transform.FindChild("CountDownMask").GetComponent<RectTransform>().sizeDelta = new Vector2(GameManager.Instance.sizeWidth, GameManager.Instance.sizeHeight);
            // Half the map size is the basis for both the map and the cursor clamp ranges in
            // ScrollControl.
            _mapHalfSize = _mapSize.sizeDelta / 2f;

            //  ゲーム終了ボタン
            _btnGameEnd.onClick.AddListener(GameEnd);

            //  ポーズボタン
            GameObject.Find("MenuBtn").GetComponent<Button>().onClick.AddListener(delegate
            {
                // The pause button only shows the mask and window; it does not call
                // GamePause(true), so Time.timeScale and _gameStopFlg keep their values.
                _overlayMask.SetActive(true);
                _pauseWindow.gameObject.SetActive(true);
            });

            _pauseWindow.transform.FindChild("BtnBackGame").GetComponent<Button>().onClick.AddListener(delegate {
                // Returning calls GamePause(false), which hides the mask and window, restores
                // Time.timeScale to 1 and clears _gameStopFlg.
                GamePause(false);
            });

            //-------------------------------
            CharaManager.GetIsAllStop = true;
            // These capture-reward values are reset here but not in OnDestroy, so what
            // MissionRewardCallBack stores stays readable after the move to the result scene.
            _isOyajiGet = false;
            _getOyajiId = -1;
        }

        private void Start()
        {
            // The same user id dictionary is reused for the user data, tutorial and retry lookups
            // later in the session.
            userIdPost = new Dictionary<string, string> { { "user_id", PlayerPrefs.GetString("user_id") } };
            //-------------------
            //  ユーザ最大HPの再設定
            _userHp = _MAX_USER_HP;
            //  ゲームタイマーの再設定
            timer = 180.0f;

            //  HPリストに、HPのハートの参照を突っ込む
            _HpList = new List<Image>(_maxHPList);

            // Start sets the timer to 180 seconds and shows it rounded down, so the first frame
            // displays 180.
            _timerText.text = Mathf.FloorToInt(timer).ToString();

            //  ピクセル移動ごとの、カーソル移動速度を1にした場合のスピードを取得（default)
            if (!PlayerPrefs.HasKey("SensitivityScrSpeed"))
            {
                //  初期値をセット
                PlayerPrefs.SetFloat("SensitivityScrSpeed", 10);
                // The default sensitivity of 10 is saved on first run, so the read below always
                // finds a stored value.
                PlayerPrefs.Save();
            }
            //  セーブデータから引き当てる
            _scrollSpeed = PlayerPrefs.GetFloat("SensitivityScrSpeed");

            // missionId stays -1 unless the previous scene was the mission or the map screen, and
            // that value sends control to the error path below.
            int missionId = -1;

            //  探索フラグ取得
            if (CommonUtil.Instance.accessPreViewName == CommonConst.SCENE_MST[(int)CommonConst.SCENE_NAMES.MISSIONMAIN])
            {
                // Mode 0 is the mission flow: the id comes from the selected mission and Update
                // ends the round as soon as enough captures are made.
                _advFlg = 0;
                missionId = MissionManager._selectMission;
            }
            else if (CommonUtil.Instance.accessPreViewName == CommonConst.SCENE_MST[(int)CommonConst.SCENE_NAMES.MAPMAIN])
            {
                // Mode 1 is the map flow: the id comes from the selected map, a timeout counts as
                // a clear, and the capture target is not checked.
                _advFlg = 1;
                missionId = MapManager._selectMapId;
            }
            // Without a mission id the session cannot be set up, so a message pops up and its
            // button fades back to the previous scene.
            if (missionId == -1)
            {
                CommonUtil.Instance.ShowMsgPop(MsgConst.CAUTION_MSG[20], 35, false, delegate
                {
                    FadeBase.Instance.FadeInLoadLevel(CommonUtil.Instance.accessPreViewName, 1f);
                    FadeBase.Instance.FadeMake();
                    FadeBase.Instance.LoadingOn = true;
                }, _getOverlayObj).transform.SetAsLastSibling();
                // The stop flag stays true and Start returns before any request is made, so Update
                // only runs ScrollControl.
                _gameStopFlg = true;
                return;
            }
            // The end button label depends on the mode, matching the two messages GameEnd shows.
            _btnGameEnd.transform.FindChild("Text").GetComponent<Text>().text = _advFlg == 1 ? "探索終了" : "リタイア";
            //---------------------------
            //  ミッションデータ取得

            if (MissionManager._isEvent)
            {
                //  ミッション情報の取得
                EventMissionMaster eventData = GameDataModule.Find<EventMissionMaster>(GameDataModule.GetData<EventMissionMaster>(CommonConst.MASTER_RES_DATA[(int)CommonConst.MASTER_RES_LIST.EVENT_MISSION_DATA]), rowData => rowData.id == missionId);
                //  ミッション情報格納
                _missionData.id = eventData.id;                //  id
                // Event missions keep the MissionMaster instance from Awake and copy each field
                // across, with the event name placed in title, so later code reads the same shape
                // as in the normal branch.
                _missionData.mapId = eventData.mapId;       //  map_id
                _missionData.maxOyaji = eventData.maxOyaji;       //  oyaji_sum
                _missionData.maxObj = eventData.maxObj;      //  object_sum
                _missionData.maxMob = eventData.maxMob;       //  mob_sum
                _missionData.targetId = eventData.targetId;     //  target_id
                _missionData.targetValue = eventData.targetValue;    //  target_value
                _missionData.exp = eventData.exp;               //  exp
                _missionData.category = eventData.category;        //  type
                _missionData.title = eventData.name;            //  title
                _missionData.mobAttack = eventData.mob_attack;              //  モブの攻撃力
            }
            else
            {
                //  データベースよりミッション情報を取得
                _missionData = GameDataModule.Find<MissionMaster>(GameDataModule.GetData<MissionMaster>(CommonConst.MASTER_RES_DATA[(int)CommonConst.MASTER_RES_LIST.MISSION_DATA]), rowData => rowData.id == missionId);
            }

            //  マップ情報取得
            mapData = GameDataModule.Find<MapMaster>(GameDataModule.GetData<MapMaster>(CommonConst.MASTER_RES_DATA[(int)CommonConst.MASTER_RES_LIST.MAP_DATA]), rowData => rowData.id == _missionData.mapId);
            //  マップ画像設定
            if (mapData.graphics != null)
            {
                // The full map sprite and the minimap image load from asset bundles under the same
                // graphics name; WaitGame later polls the loading list before the game is allowed
                // to start.
                StartCoroutine(new LoadAssetBundle().LoadResources(mapData.graphics, mapData.graphics, GameObject.Find("Map").GetComponent<SpriteRenderer>()));
                StartCoroutine(new LoadAssetBundle().LoadResources(CommonConst.ASSET_BUNDLE_NAMES["MINI_MAP"], mapData.graphics, _miniMap.GetComponent<Image>()));
            }

            //  マップオブジェクト設定
            if(mapData.graphicsObj != null && mapData.graphicsObj != string.Empty)
            {
                // The extra map object image is created as a child of the map only when
                // graphicsObj is non-empty.
                Image ret = CommonUtil.Instance.SetChild(_map.gameObject, Resources.Load<GameObject>("Prefab/UI/Main/map/MapObjImg"), null, true).GetComponent<Image>();
                StartCoroutine(new LoadAssetBundle().LoadResources(CommonConst.ASSET_BUNDLE_NAMES["MAP_OBJECT"], mapData.graphicsObj, ret));
            }

            //  オーディオ設定
            AudioManager.Instance.AudioSet(mapData.bgm, 1, 0.5f);
            //  オーディオ再生
            AudioManager.Instance.Play(mapData.bgm, true);

            //  キャプチャ数の設定
            SetCaptureNum();

            //  ゲーム設定ボタン押した時のコールバック
            _btnOption.onClick.AddListener(delegate
            {
                // The option window receives the current map bgm name each time the button is
                // pressed.
                _optionWin.SetValue(mapData.bgm);
            });
            _optionWin.transform.FindChild("Sound/SENSITIVITY/SENSITIVITYSlider").GetComponent<Slider>().onValueChanged.AddListener(delegate(float value)
            {
                // Slider changes go through changeScrSpeed, which saves the value and updates the
                // live scroll speed.
                changeScrSpeed(value);
            });
            // The deck request carries deck_flag 1; its reply is handled by CallBackDeckData, the
            // next step of the setup chain.
            System.Collections.IDictionary mainPost = new Dictionary<string, object>
                {
                    { "user_id", PlayerPrefs.GetString("user_id") },
                    { "mission_id", _missionData.id },
                    { "deck_flag",  1 }
                };
            //	通信
            ApiModule.ModuleInstance.AccessStart(new ApiRequest(ApiConfig.MISSION_DECK_DATA, mainPost, CallBackDeckData));
        }

        /// <summary>
        /// Runs every frame. ScrollControl comes before the stop check, so the cursor can still be
        /// moved while the game is stopped unless a mask is active.
        /// </summary>
        private void Update()
        {
            //stop画面制御
            ScrollControl();
            //	ゲーム停止と爆発演出
            if (_gameStopFlg)
            {
                // Until GameStart or ReTry clears the flag, nothing below runs: no timer, no HP
                // check and no result.
                return;
            }

            //  ユーザのHPが０になったら
            if (_userHp <= 0)
            {
                // showResult sets _gameStopFlg before its first yield, so this branch starts the
                // coroutine in one frame only.
                StartCoroutine(showResult(false));
                return;
            }

            // The countdown started by GameStart or ReTry has to finish before paint attacks are
            // enabled and the timer runs.
            if (!_countDown.GetCompleteFlg)
            {
                return;
            }

            //ペイント攻撃可能フラグ起動
            PaintBallController._setAttackEnableFlg = true;

            //  ゲーム開始から一定時間たったら
            timer -= Time.deltaTime;
            // The timer counts down in scaled time, so it stops while Time.timeScale is 0.
            _timerText.text = Mathf.FloorToInt(timer).ToString();
            // A timeout is a clear in map mode and a failure in mission mode.
            if (timer <= 0)
            {
                _timerText.text = 0.ToString();
                StartCoroutine(showResult(_advFlg == 1));
                return;
            }
            else if (Mathf.Approximately(Mathf.FloorToInt(timer), 30))
            {
                // The text turns yellow while the floored timer is 30 and red once it reaches 10;
                // it stays red until ReTry sets the starting colour again.
                _timerText.color = new Color(1f, 1f, 0f, 1f);
            }
            else if (Mathf.Approximately(Mathf.FloorToInt(timer), 10))
            {
                _timerText.color = new Color(1f, 0f, 0f, 1f);
            }

            //  ミッション遷移時、指定数のキャプチャをしたら結果結果画面へ
            if (_captureCnt >= _missionData.targetValue && _advFlg == 0)
            {
                // Mission mode only: e.g. targetValue 5 ends the round on the frame _captureCnt
                // reaches 5; showResult stops the game so this does not fire again.
                StartCoroutine(showResult(true));
            }
        }

        private void Destoracter()
        {
            // The object is hidden right away because Destroy takes effect only at the end of the
            // frame.
            gameObject.SetActive(false);
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            // Stops coroutines such as WaitGame and showResult so they cannot touch the cleared
            // fields below.
            StopAllCoroutines();

            // With _manager cleared, GetMainManager falls back to searching the scene.
            _manager = null;

            _shield = null;
            _countDown = null;
            _map = null;
            _miniMap = null;
            _storage = null;
            _paintBallStorage = null;
            _corsor = null;
            _scoreText = null;
            _btnOption = null;

            // The timer goes back to _MAX_TIMER; Start sets it to 180 for the next session.
            timer = _MAX_TIMER;
            // The static HP, item, capture and flag values are reset here because they would
            // otherwise carry into the next session.
            _userHp = _MAX_USER_HP;
            _usedItemId = -1;
            _captureCnt = 0;
            _gameStopFlg = true;
            _gaugeMaxFlg = false;
            _HpList.Clear();
            // Clears the contents of the serialized heart list, not only the working copy in
            // _HpList.
            _maxHPList.Clear();
            _btnObjBreak = null;

            // Removes the bonus values and result fields collected during the session.
            resultData.Clear();

            // The sprite pool and the three capture lists are emptied so the next session starts
            // without entries.
            _oyajiImgPool.Clear();
            _oyajiCaptureInfos.Clear();
            _mobCaptureInfos.Clear();
            _objBreakInfos.Clear();

            // The evolved-id set is cleared so the next deck load requests only its own sprites.
            _OyajiEvolveIds.Clear();

            // Static state held by the other controllers is reset alongside this class's own
            // state.
            ObjectManager.Reset();
            CorsorCntroller.Reset();
            CharaManager.imgReset();
            NetController.Reset();
            PaintBallController.Reset();
            CharaManager.Reset();
            CaptureActionController.Reset();

            // Serialized references are set to null once the scene is being torn down.
            items = null;
            _NetShootBtnImage = null;
            _timerText = null;
            _captureCntObj = null;
            _optionWin = null;
            _btnGameEnd = null;
            _previewCursorPrefab = null;
            oyajiPrefab = null;
            mobPrefab = null;
            objPrefab = null;
            damageView = null;
            _gaugeImg = null;
            _overlayObj = null;
            _captureInfo = null;
            _captureNum_1 = null;
            _captureNum_2 = null;
            _missionDetailTargetImage = null;
            _missionDetailText = null;
            _mainTutorial = null;
            _miniMapCursor = null;
            _miniMapFrame = null;
            _damageView = null;
            _overlayMask = null;
            _joyStickMask = null;
            _pauseWindow = null;
            // Audio state is reset last, after the other cleanup.
            AudioManager.Instance.AudioReset();
        }

        /// <summary>
        /// マネージャーオブジェクト取得
        /// </summary>
        /// <returns></returns>
        public static MainManager GetMainManager()
        {
            // Uses the stored instance when Awake has run; otherwise it searches for the object
            // named scrMapBG and reads its MainManager.
            return _manager == null ? GameObject.Find("scrMapBG").GetComponent<MainManager>() : _manager;
        }

        /// <summary>
        /// デッキを設定
        /// </summary>
        private IEnumerator CallBackDeckData(System.Collections.IDictionary receiveData)
        {
            // Ends quietly when deck_data is missing or empty, so the setup chain stops here and
            // no game data is requested.
            if (CommonUtil.IsEmpty(receiveData, "deck_data") || ((List<System.Object>)receiveData["deck_data"]).Count <= 0) yield break;

            // Only the first deck row is used.
            System.Collections.IDictionary data = ((List<System.Object>)receiveData["deck_data"])[0] as System.Collections.IDictionary;

            // Maps each deck key to a slot type for setSlot: 0 is the net skin, 1 an oyaji slot, 2
            // the item slot.
            Dictionary<string, int> slot = new Dictionary<string, int> { { "net_skin", 0 }, { "oyaji1", 1 }, { "oyaji2", 1 }, { "oyaji3", 1 }, { "item_id", 2 } };
            // keyList has five entries and is indexed by i below, so items must hold at most five
            // slot objects.
            List<string> keyList = new List<string>(slot.Keys);

            int slotCnt = 0;
            // Filled keys are packed to the front: e.g. with five items, oyaji2 = -1 and item_id =
            // -1, slots 0 to 2 get net, oyaji1 and oyaji3, so slotCnt ends at 3.
            for (int i = 0; i < items.Count; i++)
            {
                if (setSlot(items[slotCnt], data, keyList[i], slot[keyList[i]]))
                    slotCnt++;
            }
            // Each pass hides and removes items[slotCnt] until the list length equals slotCnt; in
            // the example above, items 3 and 4 are removed, leaving three slots.
            for (int i = slotCnt; slotCnt < items.Count; i++)
            {
                items[slotCnt].SetActive(false);
                items.Remove(items[slotCnt]);
            }

            //	オヤジスロットのアイコン（進化後画像）読み込み
            CommonUtil.Instance.GetAssetSprite(CommonConst.ASSET_BUNDLE_NAMES["OYAJI_EVOLVE"], new List<string>(_OyajiEvolveIds), sprites =>
            {
                // Evolve sprites are stored under their own names in _oyajiImgPool, the same pool
                // CreateOyaji adds to; null results are skipped.
                foreach (Sprite sprite in sprites) if (sprite != null) _oyajiImgPool[sprite.name] = sprite;
            });

            slot = null;
            // After the slots are filled, the main game data is requested from the event or normal
            // endpoint, and its reply goes to CallBackMainGameData.
            keyList = null;

            //	ユーザーIＤ、ミッションＩＤが格納されたみでディクショナリ
            System.Collections.IDictionary mainPost = new Dictionary<string, object>
                {
                    { "user_id", PlayerPrefs.GetString("user_id") },
                    { "mission_id", _missionData.id }
                };
            //	通信
            if (MissionManager._isEvent)
                ApiModule.ModuleInstance.SetApiRequest(new ApiRequest(ApiConfig.MAIN_EVENT_MAIN_GAME_DATA, mainPost, CallBackMainGameData));
            else
                ApiModule.ModuleInstance.SetApiRequest(new ApiRequest(ApiConfig.MAIN_MAIN_GAME_DATA, mainPost, CallBackMainGameData));
        }

        /// <summary>
        /// リザルト情報として、レベルアップ前後のレベルと、獲得した経験値、および獲得したゴールドを計算して渡してから、リザルトシーンを読み込む
        /// </summary>
        private IEnumerator CallBackResultData(System.Collections.IDictionary receiveData)
        {
            // Continues only when complete_result is present and equals "0"; otherwise the
            // coroutine ends without leaving the screen.
            if (CommonUtil.IsEmpty(receiveData, "complete_result") || !receiveData["complete_result"].ToString().Equals("0")) yield break;
            //  返却値格納
            resultData["exp"] = receiveData["get_exp"];                 // 獲得した経験値
            // Server values are copied into resultData under the keys the result screen reads.
            resultData["gold"] = receiveData["get_money"];              // 獲得した銭
            resultData["old_rank"] = receiveData["old_rank"];            // 元レベル
            resultData["new_rank"] = receiveData["new_rank"];            // 新レベル
            resultData["total_exp"] = receiveData["total_exp"];           // 次のレベルまでに必要な経験値
            resultData["total_money"] = receiveData["total_money"];         // 所持金
            resultData["ranking_pt"] = receiveData["ranking_pt"];          // ランキングポイント(獲得ランキングポイント)
            resultData["eranking_pt"] = receiveData["eranking_pt"];         // イベントランキングポイント(獲得イベントポイント)
            resultData["reward"] = receiveData["reward"];               // イベント報酬獲得フラグ(0：なし、1：あり)
            // The raw number of break entries is used, duplicates included, not the grouped count
            // sent in obj_info.
            resultData["objBrekenCnt"] = _objBreakInfos.Count;          // キャプチャした数

            // Hands resultData, including any accumulated bonus keys, to ResultManager before the
            // scene change.
            ResultManager.SetResult(resultData);

            //	探索フラグにより、強制か任意で通信先が変化
            if (_advFlg == 0)
            {
                //  通信用ディクショナリ作成
                Dictionary<string, System.Object> post = new Dictionary<string, System.Object> { { "user_id", PlayerPrefs.GetString("user_id") }, { "mission_id", _missionData.id } };
                //  通信処理
                if (MissionManager._isEvent)
                    ApiModule.ModuleInstance.AccessStart(new ApiRequest(ApiConfig.MISSION_EVENT_MISSION_REWARD, post, MissionRewardCallBack));
                else
                    ApiModule.ModuleInstance.AccessStart(new ApiRequest(ApiConfig.MISSION_NEW_MISSION_REWARD, post, MissionRewardCallBack));
            }
            else
            {
                //  リザルトシーンへ
                FadeBase.Instance.FadeInLoadLevel(CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.RESULT], 1f);
                // In map mode no reward request is made and the result scene loads at once.
                FadeBase.Instance.FadeMake();
                FadeBase.Instance.LoadingOn = true;
            }
        }

        /// <summary>
        /// Handles the mission reward reply, then moves on to the result scene.
        /// </summary>
        private IEnumerator MissionRewardCallBack(System.Collections.IDictionary receiveData)
        {
            //  オヤジ取得状態を格納
            _isOyajiGet = System.Convert.ToBoolean(receiveData["GetOyajiFlag"]);
            // Both values are read without checks, so the reply must contain GetOyajiFlag and
            // GetOyajiID; they remain in the static fields for the result scene.
            _getOyajiId = System.Convert.ToInt32(receiveData["GetOyajiID"]);
            //  リザルトへ
            FadeBase.Instance.FadeInLoadLevel(CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.RESULT], 1f);
            // Turns on the loading display for the fade into the result scene.
            FadeBase.Instance.FadeMake();
            FadeBase.Instance.LoadingOn = true;
            // Nothing remains after the scene change has been requested.
            yield break;
        }

        /// <summary>
        /// マスターデータと、ユーザカスタマイズデータとの取得が完了したので、探索画面に表示する内容の初期化処理を行う
        /// </summary>
        /// <param name="receiveData"></param>
        /// <returns></returns>
        private IEnumerator CallBackMainGameData(System.Collections.IDictionary receiveData)
        {
            // A missing maingame_result passes through; any value other than "0" shows a message
            // whose button fades to the title scene.
            if (!CommonUtil.IsEmpty(receiveData, "maingame_result") && !receiveData["maingame_result"].ToString().Equals("0"))
            {
                GameObject msgPopup = CommonUtil.Instance.ShowMsgPop(MsgConst.CAUTION_MSG[22], 35, false, delegate
                {
                    FadeBase.Instance.FadeInLoadLevel(CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.TITLE], 1f);
                    FadeBase.Instance.FadeMake();
                }, _getOverlayObj);
                // Moving the popup to the last sibling draws it above the other overlay children.
                msgPopup.transform.SetAsLastSibling();
                yield break;
            }

            //  モードごとの指定数表示
            if (_getMissionData.category == (int)_MISSION_TYPE.OBJ_BREAK && _getMissionData.targetId == -1)
            {
                // Breaking objects with targetId -1 shows the break target text and the object
                // image from Resources.
                _missionDetailText.text = "置物を" + _missionData.targetValue + "個破壊しよう！";
                _missionDetailTargetImage.gameObject.SetActive(true);
                CommonUtil.Instance.SetTexture(_missionDetailTargetImage, "Texture/Scene/mission_object");
                // The capture info icon takes the sprite just set on the target image.
                _captureInfo.sprite = _missionDetailTargetImage.sprite;

            }
            else if (_getMissionData.category == (int)_MISSION_TYPE.MOB_CAPTURE && _getMissionData.targetId == -1)
            {
                // Mob capture missions with targetId -1 show the mob target text and image in the
                // same way.
                _missionDetailText.text = "オヤジノ人気ヲ阻止シ隊を" + _missionData.targetValue + "人撃退しよう！";
                _missionDetailTargetImage.gameObject.SetActive(true);
                CommonUtil.Instance.SetTexture(_missionDetailTargetImage, "Texture/Scene/mission_mob");
                _captureInfo.sprite = _missionDetailTargetImage.sprite;
            }
            else if (_advFlg == 1)
            {
                //  マップ探索の場合
                _captureInfo.transform.parent.gameObject.SetActive(false);
                // In map mode the capture info panel is hidden and the text names the map instead.
                _missionDetailTargetImage.gameObject.SetActive(false);
                _missionDetailText.text = "『" + mapData.name + "』を探索しよう！";
            }

            //  ここからオヤジの生成
            if (!CommonUtil.IsEmpty(receiveData, "oyaji_data"))
            {
                // Each spawn coroutine is awaited, so oyaji, mobs and objects are created in that
                // order before WaitGame starts.
                yield return StartCoroutine(CreateOyaji(receiveData["oyaji_data"] as System.Collections.IList));
            }

            //  モブキャラ生成
            if (!CommonUtil.IsEmpty(receiveData, "mob_data"))
            {
                yield return StartCoroutine(CreateMob(receiveData["mob_data"] as System.Collections.IList));
            }

            //  オブジェクト生成
            if (!CommonUtil.IsEmpty(receiveData, "obj_data"))
            {
                yield return StartCoroutine(CreateObj(receiveData["obj_data"] as System.Collections.IList));
            }

            //  ゲーム開始
            StartCoroutine(WaitGame());
            // WaitGame runs on its own; this coroutine ends without waiting for it.
            yield break;
        }

        /// <summary>
        /// ゲーム再挑戦の通信が完了した時の通信
        /// </summary>
        /// <param name="receiveData">返却されたデータ</param>
        /// <returns></returns>
        private IEnumerator CallBackRetryData(System.Collections.IDictionary receiveData)
        {
            // Reached after the retry purchase; a reply without buy_result is ignored.
            if (CommonUtil.IsEmpty(receiveData, "buy_result")) yield break;

            // buy_result must be a boxed bool; true restarts the round through ReTry.
            if ((bool)receiveData["buy_result"])
            {
                //  再挑戦処理開始
                ReTry();
            }
            else
            {
                // When the purchase fails, a message offers the buy flow; its button closes the
                // retry popup and opens the purchase popup.
                GameObject msgPopup = CommonUtil.Instance.ShowMsgPop(MsgConst.CAUTION_MSG[21], 40, true, delegate
                {  //   リトライキャンセルボタン
                    WindowBase.WindowDeleteAnim(_retryConfirmPopup.gameObject, null);
                    // The purchase popup is placed under the overlay with unit scale at the
                    // centre.
                    productPopUp = Instantiate(Resources.Load("Prefab/UI/Main/ProductPopUp")) as GameObject;
                    productPopUp.transform.SetParent(_overlayObj.transform);
                    productPopUp.transform.localScale = Vector3.one;
                    productPopUp.transform.localPosition = Vector3.zero;
                    productPopUp.GetComponent<PurchasePopUpController>().OpenPurchasePopUp(delegate
                    {
                        // When the purchase popup closes, the ticket count is fetched again, which
                        // reopens the retry confirmation with the new total.
                        showNowGirly();
                        Destroy(productPopUp);
                    });
                }, _overlayObj);
                // The failure message is drawn on top and shown with the window animation.
                msgPopup.transform.SetAsLastSibling();
                WindowBase.WindowAppearanceAnim(msgPopup);
            }
        }

        /// <summary>
        /// Builds or reopens the retry confirmation from a user data reply.
        /// </summary>
        private IEnumerator GetUserDataCallback(System.Collections.IDictionary receiveData)
        {
            //  所持しているあたチケ情報を取得
            if (CommonUtil.IsEmpty(receiveData, "user_data"))
                yield break;

            // The popup is created once and cached; later calls reactivate it and bring it to the
            // front, so its BtnOk listener is added only once.
            if (_retryConfirmPopup == null)
            {
                _retryConfirmPopup = CommonUtil.Instance.SetChild(_overlayObj, Resources.Load("Prefab/UI/Main/ConfirmPopupWindow") as GameObject, null, true);
                // Confirming starts the purchase of one retry ticket in ConsumeGirly.
                _retryConfirmPopup.FindChild("BtnOk").GetComponent<Button>().onClick.AddListener(ConsumeGirly);
            }
            else
            {
                _retryConfirmPopup.gameObject.SetActive(true);
                _retryConfirmPopup.SetAsLastSibling();
            }
            WindowBase.WindowAppearanceAnim(_retryConfirmPopup.gameObject);

            // The first user row supplies the counts; toll_girly and free_girly are summed, e.g. 3
            // and 2 fill the message with 5.
            System.Collections.IDictionary userData = (receiveData["user_data"] as System.Collections.IList)[0] as System.Collections.IDictionary;
            _retryConfirmPopup.FindChild("Text").GetComponent<Text>().text = string.Format(MsgConst.CAUTION_MSG[19], (Convert.ToInt32(userData["toll_girly"]) + Convert.ToInt32(userData["free_girly"])).ToString());
            yield break;
        }

        /// <summary>
        /// チュートリアルシーンへ
        /// </summary>
        public IEnumerator GetTutorialCallback(System.Collections.IDictionary receiveData)
        {
            //  トランザクションができていなかったら何もしない
            if (CommonUtil.IsEmpty(receiveData, "tutorial"))
                yield break;


            // Hides the loading display and yields FadeBase.Instance.IsFadeOut before the tutorial
            // step is handled.
            FadeBase.Instance.LoadingOn = false;
            yield return FadeBase.Instance.IsFadeOut;

            // The server's tutorial step is saved locally before the branch below.
            PlayerPrefs.SetInt("user_tutorial", System.Convert.ToInt32(receiveData["tutorial"]));

            //  チュートリアルのテキスト表示
            switch (System.Convert.ToInt32(receiveData["tutorial"]))
            {
                // Steps 2, 5 and 8 open their tutorial only on missions 0, 1 and 2 respectively;
                // in these cases GameStart is not called here.
                case 2:
                    if (_missionData.id == 0)
                    {
                        _mainTutorial.enabled = true;
                        _mainTutorial.TutorialSelecter(System.Convert.ToInt32(receiveData["tutorial"]));
                    }
                    break;

                case 5:
                    if (_missionData.id == 1)
                    {
                        _mainTutorial.enabled = true;
                        _mainTutorial.TutorialSelecter(System.Convert.ToInt32(receiveData["tutorial"]));
                    }
                    break;
                case 8:
                    if (_missionData.id == 2)
                    {
                        _mainTutorial.enabled = true;
                        _mainTutorial.TutorialSelecter(System.Convert.ToInt32(receiveData["tutorial"]));
                    }
                    break;
                default:
                    // Outside those steps, the item tutorial runs when
                    // MainTutorialManager.isUseItem is set and user_item_tutorial is 4; otherwise
                    // play starts at once.
                    if (MainTutorialManager.isUseItem && PlayerPrefs.GetInt("user_item_tutorial") == 4)
                    {
                        _mainTutorial.enabled = true;
                        _mainTutorial.Tutorial_ItemUse();
                    }
                    else
                    {
                        GameStart();
                    }
                    break;
            }

            // Lets the characters move once the tutorial step has been handled.
            CharaManager.GetIsAllStop = false;
        }

        /// <summary>
        /// スタミナ回復通知処理
        /// </summary>
        /// <param name="receiveData"></param>
        /// <returns></returns>
        private IEnumerator LocalNotificationCallback(System.Collections.IDictionary receiveData)
        {
            //  trancationが作られていないなら何もしない
            if (CommonUtil.IsEmpty(receiveData, "user_data"))
            {
                // Without user_data, no notification is scheduled and the tutorial request is not
                // made.
                yield break;
            }

            // The first user row gives the rank, current stamina and recover_time, with the time
            // read as minutes:seconds.
            System.Collections.IDictionary userData = (receiveData["user_data"] as System.Collections.IList)[0] as System.Collections.IDictionary;

            //  次スタミナ回復まで残り
            string[] getTime = userData["recover_time"].ToString().Split(':');

            //  スタミナ全回復まであと何ポイント必要か
            int recoveryStamina = GameDataModule.Find<growthMaster>(GameDataModule.GetData<growthMaster>(CommonConst.MASTER_RES_DATA[(int)CommonConst.MASTER_RES_LIST.USER_DATA]), rowData => rowData.level == Convert.ToInt32(userData["rank"])).max_stamina - Convert.ToInt32(userData["now_stamina"]) - 1;
            //  次スタミナ回復まで残り時間
            int recoveryTime = Convert.ToInt32(getTime[0]) * 60 + Convert.ToInt32(getTime[1]);

            // E.g. max stamina 20, current 15 gives 20 - 15 - 1 = 4; with recover_time 02:30 the
            // delay passed is 4 × 3 × 60 + 150 = 870.
            if (recoveryStamina > 0)
            {
                // ローカルPush通知開始
                LocalNotificationController.addLocalPush("スタミナ全回復しました♪", recoveryStamina * 3 * 60 + recoveryTime, 0, 0);
            }

            //　チュートリアル情報取得
            ApiModule.ModuleInstance.AccessStart(new ApiRequest(ApiConfig.USER_DATA_TUTORIAL, userIdPost, GetTutorialCallback));
        }

        /// <summary>
        /// スタミナを消費した時のAPIをたたいた時のコールバック
        /// </summary>
        /// <param name="receiveData">返却値</param>
        /// <returns></returns>
        private IEnumerator ConsumeStaminaCallback(System.Collections.IDictionary receiveData)
        {
            // The stamina reply content is not read; it only triggers the user data request that
            // leads to the notification and tutorial steps.
            ApiModule.ModuleInstance.AccessStart(new ApiRequest(ApiConfig.USER_DATA, userIdPost, LocalNotificationCallback));
            yield break;
        }

        /// <summary>
        /// Waits for asset loading, then consumes stamina through the event or normal endpoint.
        /// </summary>
        private IEnumerator WaitGame()
        {
            //　画像系エラーでアプリが落ちるためロードが終わるまで待機
            while (LoadAssetBundle._accessLoadingFiles.Count != 0)
            {
                // Checks the asset loading list every 0.5 seconds until it is empty.
                yield return new WaitForSeconds(0.5f);
            }

            //	通信用ディクショナリ作成
            Dictionary<string, System.Object> post = new Dictionary<string, System.Object>
                {
                    { "user_id", PlayerPrefs.GetString("user_id") },
                    { "mission_id", _missionData.id }
                };

            //  通信処理
            if (MissionManager._isEvent)
                ApiModule.ModuleInstance.AccessStart(new ApiRequest(ApiConfig.MAIN_EVENT_MAIN_STAMINA, post, ConsumeStaminaCallback));
            else
                ApiModule.ModuleInstance.AccessStart(new ApiRequest(ApiConfig.MAIN_MAIN_STAMINA, post, ConsumeStaminaCallback));
        }

        /// <summary>
        /// ゲームスタートの設定
        /// </summary>
        public void GameStart()
        {
            //  カウントダウン開始
            _countDown.Run();

            //  ゲームスタート
            _gameStopFlg = false;
        }

        /// <summary>
        /// Asks for confirmation before ending the round: message 24 in mission mode, 25 in map
        /// mode.
        /// </summary>
        private void GameEnd()
        {
            GameObject msgPopUp = CommonUtil.Instance.ShowMsgPop(MsgConst.CAUTION_MSG[_advFlg == 0 ? 24 : 25], 50, true, delegate
            {
                // Ending early is a clear in map mode and a failure in mission mode.
                StartCoroutine(showResult(_advFlg == 1));
                // Hides the end button's parent so the round cannot be ended twice.
                _btnGameEnd.transform.parent.gameObject.SetActive(false);
            }, _overlayObj, TextAnchor.MiddleCenter);
            msgPopUp.transform.SetAsLastSibling();
            WindowBase.WindowAppearanceAnim(msgPopUp.gameObject);
        }

        /// <summary>
        /// キャプチャ用のボタンに各情報のセット
        /// </summary>
        /// <param name="slotObj">セットするアイテムスロットオブジェクト</param>
        /// <param name="receiveData">返却された値</param>
        /// <param name="key">呼び出すキー</param>
        private bool setSlot(GameObject slotObj, System.Collections.IDictionary receiveData, string key, int type)
        {
            //	オヤジ画像情報、アイテム情報をセット
            if (type == 0)
            {
                // The net slot is always filled and also receives the maximum net count from
                // net_num.
                slotObj.GetComponent<CaptureActionController>()._setMaxNetCnt = System.Convert.ToInt32(receiveData["net_num"]);
                slotObj.GetComponent<CaptureActionController>().itemInfoSetting(System.Convert.ToInt32(receiveData[key]), type);
            }
            else if (!CommonUtil.IsEmpty(receiveData, key) && System.Convert.ToInt32(receiveData[key]) != -1)
            {
                // Other slots are filled only when the key is present and not -1; returning false
                // tells CallBackDeckData to reuse the same slot object for the next key.
                slotObj.GetComponent<CaptureActionController>().itemInfoSetting(System.Convert.ToInt32(receiveData[key]), type);
            }
            else
                return false;
            return true;
        }

        /// <summary>
        /// Shows the clear or failure screen; on a clear it builds and sends the result post.
        /// </summary>
        private IEnumerator showResult(bool resultFlg)
        {
            // GamePause(false) restores Time.timeScale and hides the pause window, then the stop
            // flag is set again because GamePause(false) cleared it.
            GamePause(false);
            _gameStopFlg = true;
            // The overlay mask blocks the play buttons and also makes ScrollControl return early.
            _overlayMask.SetActive(true);
            if (resultFlg)
            {
                // The clear screen is created under the overlay and the bgm is swapped for the
                // clear jingle.
                Transform clear = CommonUtil.Instance.SetChild(_overlayObj, Resources.Load("Prefab/UI/Main/GameClear") as GameObject, null, true);
                AudioManager.Instance.Stop(mapData.bgm);
                AudioManager.Instance.Play("JINGLE_mission_clear", false);
                Transform oyaji = clear.FindChild("Oyaji");
                // Places the Oyaji just past the right screen edge: e.g. width 1080 and sprite
                // width 400 give x = 540 + 200 = 740.
                oyaji.localPosition = new Vector2(GameManager.Instance.sizeWidth / 2f + oyaji.GetComponent<RectTransform>().sizeDelta.x / 2, oyaji.localPosition.y);
                // The clear prefab must carry at least four SimpleAnimation components, all
                // started here.
                clear.GetComponents<SimpleAnimation>()[0].Play();
                clear.GetComponents<SimpleAnimation>()[1].Play();
                clear.GetComponents<SimpleAnimation>()[2].Play();
                clear.GetComponents<SimpleAnimation>()[3].Play();

                //	探索フラグにより、強制か任意で獲得経験値が変化
                System.Collections.IDictionary post = new Dictionary<string, System.Object>
                {
                    { "user_id", PlayerPrefs.GetString("user_id") },
                    { "mission_id", _missionData.id }
                };

                // Mission mode posts the fixed mission exp; map mode starts at 0 and adds the exp
                // of each capture below.
                if (_advFlg == 0)
                {
                    post["exp"] = _missionData.exp;
                }
                else
                {
                    post["exp"] = 0;
                }
                // Each list becomes an array of id/count pairs for the request.
                List<Dictionary<string, int>> oyajiPost = new List<Dictionary<string, int>>();
                List<Dictionary<string, int>> mobPost = new List<Dictionary<string, int>>();
                List<Dictionary<string, int>> objPost = new List<Dictionary<string, int>>();
                Dictionary<int, int> captureOyajiData = new Dictionary<int, int> { };
                // Counts captures per id: e.g. oyaji ids 3, 3 and 5 give {3: 2, 5: 1}, posted as
                // two entries.
                foreach (OyajiParam oyajiData in _oyajiCaptureInfos)
                {
                    if (!captureOyajiData.ContainsKey(oyajiData.id))
                    {
                        //	ログに残す情報を格納
                        captureOyajiData[oyajiData.id] = 1;
                    }
                    else captureOyajiData[oyajiData.id]++;

                    // In map mode each entry adds its exp, so two captures of exp 10 and one of 20
                    // give 40.
                    if (_advFlg == 1)
                        //	獲得経験値を加算
                        post["exp"] = Convert.ToInt32(post["exp"]) + oyajiData.exp;
                }
                // Turns the per-id counts into oyaji_id/oyaji_num pairs.
                foreach (KeyValuePair<int, int> data in captureOyajiData)
                {
                    Dictionary<string, int> oyajiPostData = new Dictionary<string, int>();
                    oyajiPostData["oyaji_id"] = data.Key;
                    oyajiPostData["oyaji_num"] = data.Value;
                    oyajiPost.Add(oyajiPostData);
                }

                Dictionary<int, int> captureMobData = new Dictionary<int, int> { };
                // Mobs are counted by id and, in map mode, add their exp in the same way.
                foreach (MobuParam mobData in _mobCaptureInfos)
                {
                    if (!captureMobData.ContainsKey(mobData.id))
                    {
                        //	ログに残す情報を格納
                        captureMobData[mobData.id] = 1;
                    }
                    else captureMobData[mobData.id]++;

                    if (_advFlg == 1)
                        //	獲得経験値を加算
                        post["exp"] = Convert.ToInt32(post["exp"]) + mobData.exp;
                }
                // Turns the mob counts into mob_id/mob_num pairs.
                foreach (KeyValuePair<int, int> data in captureMobData)
                {
                    Dictionary<string, int> mobPostData = new Dictionary<string, int>();
                    mobPostData["mob_id"] = data.Key;
                    mobPostData["mob_num"] = data.Value;
                    mobPost.Add(mobPostData);
                }

                Dictionary<int, int> breakObjData = new Dictionary<int, int> { };
                // Broken objects are counted by id and, in map mode, add their exp in the same
                // way.
                foreach (ObjectMaster objData in _objBreakInfos)
                {
                    if (!breakObjData.ContainsKey(objData.id))
                    {
                        //	ログに残す情報を格納
                        breakObjData[objData.id] = 1;
                    }
                    else breakObjData[objData.id]++;

                    if (_advFlg == 1)
                        //	獲得経験値を加算
                        post["exp"] = Convert.ToInt32(post["exp"]) + objData.exp;
                }
                // Turns the object counts into obj_id/obj_num pairs.
                foreach (KeyValuePair<int, int> data in breakObjData)
                {
                    Dictionary<string, int> objPostData = new Dictionary<string, int>();
                    objPostData["obj_id"] = data.Key;
                    objPostData["obj_num"] = data.Value;

                    objPost.Add(objPostData);
                }

                // The grouped lists are stored as arrays under the keys the result endpoint reads.
                post["oyaji_info"] = oyajiPost.ToArray();
                post["mob_info"] = mobPost.ToArray();
                post["obj_info"] = objPost.ToArray();

                if (!CommonUtil.IsEmpty(resultData, "bonusExpPercent"))
                {
                    // Applies the accumulated bonus and rounds down: e.g. exp 40 with bonus 0.25
                    // gives floor(40 + 10) = 50.
                    post["exp"] = Mathf.FloorToInt((Convert.ToInt32(post["exp"])) + ((Convert.ToInt32(post["exp"]) * Convert.ToSingle(resultData["bonusExpPercent"]))));
                }

                // The used item id goes into the post, -1 when no item was used.
                post["item_id"] = _setUsedItemId;

                while (AudioManager.Instance.EndCheck("JINGLE_mission_clear")) yield return null;
                //  通信処理
                if (MissionManager._isEvent)
                    ApiModule.ModuleInstance.AccessStart(new ApiRequest(ApiConfig.RESULT_EVENT_RESULT_DATA, post, CallBackResultData));
                else
                    ApiModule.ModuleInstance.AccessStart(new ApiRequest(ApiConfig.RESULT_RESULT_DATA, post, CallBackResultData));
            }
            //  クリアしていない
            else
            {
                // The reference is cleared first, so the failure popup is created anew under the
                // overlay.
                _gameOverPopup = null;
                // Mission mode uses the MissionFailed prefab, map mode the GameOver prefab; both
                // wire BtnRetry to the ticket check in showNowGirly.
                if (CommonUtil.Instance.accessPreViewName == CommonConst.SCENE_MST[(int)CommonConst.SCENE_NAMES.MISSIONMAIN])
                {
                    if (_gameOverPopup == null)
                    {
                        // Creates the mission failure popup and plays its first animation.
                        _gameOverPopup = CommonUtil.Instance.SetChild(_overlayObj, Resources.Load("Prefab/UI/Main/MissionFailed") as GameObject, null, true).gameObject;
                        _gameOverPopup.GetComponents<SimpleAnimation>()[0].Play();
                        _gameOverPopup.transform.FindChild("BtnRetry").GetComponent<Button>().onClick.AddListener(showNowGirly);
                    }
                    else
                    {
                        _gameOverPopup.SetActive(true);
                        _gameOverPopup.GetComponents<SimpleAnimation>()[0].Play();
                    }
                }
                else if (CommonUtil.Instance.accessPreViewName == CommonConst.SCENE_MST[(int)CommonConst.SCENE_NAMES.MAPMAIN])
                {
                    if (_gameOverPopup == null)
                    {
                        // Creates the map failure popup and plays its first animation.
                        _gameOverPopup = CommonUtil.Instance.SetChild(_overlayObj, Resources.Load("Prefab/UI/Main/GameOver") as GameObject, null, true).gameObject;
                        _gameOverPopup.GetComponents<SimpleAnimation>()[0].Play();
                        _gameOverPopup.transform.FindChild("BtnRetry").GetComponent<Button>().onClick.AddListener(showNowGirly);
                        // The two Oyaji start just outside opposite edges: x = -(width/2 + size/2)
                        // on the left and width/2 + size/2 on the right.
                        Transform oyaji_1 = _gameOverPopup.transform.FindChild("Oyaji_1");
                        oyaji_1.localPosition = new Vector2(-(GameManager.Instance.sizeWidth / 2f + oyaji_1.GetComponent<RectTransform>().sizeDelta.x / 2), oyaji_1.localPosition.y);
                        Transform oyaji_2 = _gameOverPopup.transform.FindChild("Oyaji_2");
                        oyaji_2.localPosition = new Vector2(GameManager.Instance.sizeWidth / 2f + oyaji_2.GetComponent<RectTransform>().sizeDelta.x / 2, oyaji_2.localPosition.y);
                    }
                    else
                    {
                        // When the popup is reused, both Oyaji are placed past the right edge.
                        _gameOverPopup.SetActive(true);
                        _gameOverPopup.GetComponents<SimpleAnimation>()[0].Play();
                        Transform oyaji_1 = _gameOverPopup.transform.FindChild("Oyaji_1");
                        oyaji_1.localPosition = new Vector2(GameManager.Instance.sizeWidth / 2f + oyaji_1.GetComponent<RectTransform>().sizeDelta.x / 2, oyaji_1.localPosition.y);
                        Transform oyaji_2 = _gameOverPopup.transform.FindChild("Oyaji_2");
                        oyaji_2.localPosition = new Vector2(GameManager.Instance.sizeWidth / 2f + oyaji_2.GetComponent<RectTransform>().sizeDelta.x / 2, oyaji_2.localPosition.y);
                    }
                }

                // The bgm is paused rather than stopped while the failure jingle plays.
                AudioManager.Instance.Pouse(mapData.bgm);
                AudioManager.Instance.Play("JINGLE_mission_faild", false);

                while (AudioManager.Instance.EndCheck("JINGLE_mission_faild")) yield return null;
                // After the jingle wait, the seventh SimpleAnimation runs, so the failure prefabs
                // must carry at least seven.
                _gameOverPopup.GetComponents<SimpleAnimation>()[6].Play();
            }
            // Keeps the fade object drawn above the popups created here.
            GameObject.Find("Fade").transform.SetAsLastSibling();
        }

        /// <summary>
        /// ゲーム一時停止の設定
        /// </summary>
        public void GamePause(bool isPause)
        {
            // A paused game drops to 20 fps and time scale 0; resuming sets 50 fps and time scale
            // 1.
            Application.targetFrameRate = isPause ? 20 : 50;
            _gameStopFlg = isPause;
            Time.timeScale = isPause ? 0 : 1;
            _overlayMask.SetActive(isPause);
            _pauseWindow.SetActive(isPause);
        }

        /// <summary>
        /// ダメージを算出しモデファイ呼び出す
        /// </summary>
        public void Damaged(int damage)
        {
            // The compound assignment lowers _userHp first, then ModifyHP stores the same value
            // and updates the hearts.
            ModifyHP(_userHp -= damage);
		}

        /// <summary>
        /// ダメージをダメージリストに反映
        /// </summary>
        public void ModifyHP(int value)
        {
            // Each call removes half a heart no matter how large the damage is; _userHp alone
            // decides game over in Update.
            _userHp = value;
            // Needs at least one heart left in _HpList, since the last heart is read by index.
            _HpList[_HpList.Count - 1].fillAmount -= .5f;
            _HpList[_HpList.Count - 1].transform.parent.GetComponent<Animator>().Rebind();
            // A heart hit twice goes from 1 to 0.5 to 0 and is then dropped from the working list,
            // e.g. 10 HP and damage 1 per hit leaves 8 HP after two hits and one heart fewer.
            if (Mathf.Approximately(_HpList[_HpList.Count - 1].fillAmount, 0))
            {
                _HpList.Remove(_HpList[_HpList.Count - 1]);
            }
        }

        /// <summary>
        /// 再挑戦の設定
        /// </summary>
        private void ReTry()
        {
            //  再開準備
            _gameStopFlg = false;
            // Clears the stop flag and restarts the bgm before the windows are hidden.
            AudioManager.Instance.Play(mapData.bgm, true);

            //  ウィンドウとマスクを隠す
            _retryConfirmPopup.gameObject.SetActive(false);
            // Both popups must already exist here, since ReTry is reached only after the retry
            // confirmation and the failure popup have been shown.
            _gameOverPopup.SetActive(false);
            _overlayMask.SetActive(false);

            //  ユーザのHPリセット
            _userHp = _MAX_USER_HP;
            //  タイマーリセット
            timer = 180f;
            // Resets the timer to 180 and its colour to the starting shade, undoing the yellow and
            // red warnings.
            _timerText.text = Mathf.FloorToInt(timer).ToString();
            _timerText.color = new Color(1f, 0.87f, 0f, 1f);
            // InitHp rebuilds the hearts from _maxHPList and ClearPaint removes the hit marks.
            InitHp();
            ClearPaint();

            //初期化がおわるまで攻撃を無効
            PaintBallController._setAttackEnableFlg = false;
            // Paint attacks stay off until Update sees the countdown finish; the countdown is
            // restarted here.
            GamePause(false);
            _countDown.Run();
        }

        /// <summary>
        /// Fetches user data so GetUserDataCallback can show the retry confirmation with the
        /// current ticket count.
        /// </summary>
        private void showNowGirly()
        {
            ApiModule.ModuleInstance.AccessStart(new ApiRequest(ApiConfig.USER_DATA, userIdPost, GetUserDataCallback));
        }
        private void ConsumeGirly()
        {
            // Buys one item of the retry shop kind; CallBackRetryData reads the result.
            System.Collections.IDictionary buyData = new Dictionary<string, object>
            {
                { "user_id", PlayerPrefs.GetString("user_id") },
                { "shop_id", _SHOP_ID_KIND_RETRY},
                { "num", 1 }
            };
            ApiModule.ModuleInstance.AccessStart(new ApiRequest(ApiConfig.SHOP_BUY_DATA, buyData, CallBackRetryData));
        }
        /// <summary>
        /// Moves the cursor by stick input and scrolls the map when the cursor nears the screen
        /// edge, then updates the minimap.
        /// </summary>
        private void ScrollControl()
        {
            //カーソルのワールド座標から、ビューポート座標に変換
            Vector2 beforeCorsorPos = _getCursorObj.localPosition;
            // The viewport position runs from 0 to 1 across the screen and is used for the edge
            // test below.
            Vector3 corsorViewPos = _mainCamera.WorldToViewportPoint(_getCursorObj.position);
            // Both map positions start as the current map position.
            Vector2 beforePos = _map.localPosition;
            Vector2 afterPos = _map.localPosition;
            //	４方向何でも
            Vector2 Direction = new Vector2(UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxisRaw("Horizontal"), UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxisRaw("Vertical")) * _scrollSpeed;

            //	操作不能なら飛ばす
            if (_overlayMask.activeInHierarchy || _joyStickMask.activeInHierarchy)
                return;

            // ちょっとでも移動していないなら飛ばす
            if (Direction == Vector2.zero) return;

            //  カーソル座標をビューポートから数値に直し処理
            if (corsorViewPos.x >= 0.85f && corsorViewPos.x + Direction.x > 0.85f || corsorViewPos.x <= 0.15f && corsorViewPos.x + Direction.x < 0.15f || corsorViewPos.y >= 0.85f && corsorViewPos.y + Direction.y > 0.85f || corsorViewPos.y <= 0.15f && corsorViewPos.y + Direction.y < 0.15f)
            {
                //  移動前のマップの座標 - 方向
                _map.localPosition = beforePos - Direction;

                //  マップの現在地を格納
                afterPos = _map.localPosition;
                //  位置(座標)の更新
                _map.localPosition = new Vector2(
                    //  地理数Ｘ、延長長さXMIN、延長長さXMAX
                    Mathf.Clamp(afterPos.x, -(_mapHalfSize.x - _canvasHalfSize.x), _mapHalfSize.x - _canvasHalfSize.x),
                    //  地理数Ｙ、延長長さYMIN、 延長長さYMAX
                    Mathf.Clamp(afterPos.y, -(_mapHalfSize.y - _canvasHalfSize.y), _mapHalfSize.y - _canvasHalfSize.y)

                    );

            }
            //  カーソル座標をローカルから数値に直し処理
            _getCursorObj.localPosition = beforeCorsorPos + Direction;

            // After the move the cursor is clamped so its rect stays inside the map, using half
            // the map size minus half the cursor size.
            beforeCorsorPos = _getCursorObj.localPosition;
            // E.g. map half width 2000 and cursor half width 50 limit x to [-1950, 1950].
            _getCursorObj.localPosition = new Vector2(
                Mathf.Clamp(beforeCorsorPos.x, -(_mapHalfSize.x - _cursorHalfSize.x), _mapHalfSize.x - _cursorHalfSize.x),
                Mathf.Clamp(beforeCorsorPos.y, -_mapHalfSize.y + _cursorHalfSize.y, _mapHalfSize.y - _cursorHalfSize.y)
                );

            // The cursor is scaled by _mapViewscale and offset by half the minimap size, e.g. x
            // 1000 at scale 0.05 on a 200-wide minimap gives 50 + 100 = 150.
            _miniMapCursor.localPosition = new Vector2((_getCursorObj.localPosition.x * _mapViewscale.x) + _miniMap.sizeDelta.x / 2, _getCursorObj.localPosition.y * _mapViewscale.y - _miniMap.sizeDelta.y / 2);
            // The frame follows the negated map position with the same scale and offsets, so
            // scrolling the map right moves the frame left.
            _miniMapFrame.localPosition = new Vector2((-_map.localPosition.x * _mapViewscale.x) + _miniMap.sizeDelta.x / 2, (-_map.localPosition.y * _mapViewscale.y) - _miniMap.sizeDelta.y / 2);
        }

        /// <summary>
        /// シールド展開
        /// </summary>
        public void swichShield()
        {
            // Plays the shield sound and runs the tutorial callback, if set, before the shield
            // toggles.
            AudioManager.Instance.Play("SE_shield", false);
            if (_shieldTutorialCallback != null) _shieldTutorialCallback();
            // Toggles the shield; the break button is disabled and greyed while it is shown.
            _shield.SetActive(!_shield.activeInHierarchy);
            _btnObjBreak.enabled = !_shield.activeInHierarchy;
            _btnObjBreak.GetComponent<Image>().color = _shield.activeSelf ? Color.gray : Color.white;
            // Slot buttons follow the shield state only when their cool time display is hidden, so
            // slots still cooling down are left as they are.
            foreach (GameObject item in items)
            {
                if (!item.GetComponent<CaptureActionController>()._getCoolTime.gameObject.activeInHierarchy)
                    item.GetComponent<Button>().interactable = !_shield.activeInHierarchy;
            }
        }

        /// <summary>
        /// ペイントを除去
        /// </summary>
        public void ClearPaint()
        {
            // 表示中のペイントを全て除去
            foreach (Transform paintPos in damageView.transform)
            {
                // Each mark is hidden at once, since Destroy takes effect only at the end of the
                // frame.
                paintPos.gameObject.SetActive(false);
                Destroy(paintPos.gameObject);
            }
        }

        /// <summary>
        /// キャプチャ数の設定
        /// </summary>
        public void SetCaptureNum()
        {
            // A negative target hides the capture counter.
            if (_missionData.targetValue < 0)
            {
                _captureCntObj.gameObject.SetActive(false);
                return;
            }
            // Once captures pass the target, the display keeps its last value.
            if (_missionData.targetValue - _captureCnt < 0)
            {
                return;
            }

            // Shows the remaining count with two digit images, e.g. target 10 with 3 captures
            // shows 7.
            CommonUtil.Instance.SetNumTexture(_captureNum_1, _captureNum_2, _missionData.targetValue - _captureCnt);
        }

        /// <summary>
        /// HPの画像を白に戻す関数
        /// </summary>
        public void InitHp()
        {
            // A fresh copy of _maxHPList is made so ModifyHP can remove hearts without changing
            // the master list.
            _HpList = new List<Image>(_maxHPList);
            foreach (Image img in _HpList)
            {
                // Every heart is refilled before HP goes back to the maximum.
                img.fillAmount = 1;
            }
            _userHp = _MAX_USER_HP;
        }

        /// <summary>
        /// カーソルのスクロールスピードを変更
        /// </summary>
        /// <param name="value">スピード更新値</param>
        public void changeScrSpeed(float value)
        {
            // The sensitivity is saved at once, so Start reads it in the next session.
            PlayerPrefs.SetFloat("SensitivityScrSpeed", value);
            PlayerPrefs.Save();
            //  スピード更新
            _scrollSpeed = value;
        }

        /// <summary>
        /// オヤジキャラクター生成
        /// </summary>
        /// <param name="oyajiList">オヤジのデータリスト</param>
        /// <returns></returns>
        private IEnumerator CreateOyaji(System.Collections.IList oyajiList)
        {
            // Collects the oyaji ids from the entries that have one, so their images can be loaded
            // together.
            List<string> oyajiIds = new List<string>();
            foreach (System.Collections.IDictionary oyajiData in oyajiList)
            {
                if (!CommonUtil.IsEmpty(oyajiData, "oyaji_id"))
                {
                    oyajiIds.Add(oyajiData["oyaji_id"].ToString());
                }
            }

            OyajiController.OyajiImgLoad(oyajiIds.ToArray());

            // Spawns one oyaji for every entry, reading oyaji_id from each one to find its master
            // row.
            for (int i = 0; i < oyajiList.Count; i++)
            {
                System.Collections.IDictionary oyajiData = oyajiList[i] as System.Collections.IDictionary;
                //	対象オヤジ情報
                OyajiParam targetOyajiData = GameDataModule.Find<OyajiParam>(GameDataModule.GetData<OyajiParam>(CommonConst.MASTER_RES_DATA[(int)CommonConst.MASTER_RES_LIST.OYAJI_DATA]), local => local.id == Convert.ToInt32(oyajiData["oyaji_id"]));
                // Joins the pooled sprites with seven animation sprites from Resources, named by
                // oyaji id and pose.
                List<Sprite> sprites = CommonUtil.Instance.UniqueList(
                    new List<Sprite>(_oyajiImgPool.Values),
                    new List<Sprite> { 	
                        Resources.Load<Sprite>("Texture/Char/oyaji" + targetOyajiData.id + "_Spawn_cpt"),
                        Resources.Load<Sprite>("Texture/Char/oyaji" + targetOyajiData.id + "_Run_cpt"),
                        Resources.Load<Sprite>("Texture/Char/oyaji" + targetOyajiData.id + "_CW0_cpt"),
                        Resources.Load<Sprite>("Texture/Char/oyaji" + targetOyajiData.id + "_CW45_cpt"),    
                        Resources.Load<Sprite>("Texture/Char/oyaji" + targetOyajiData.id + "_CW90_cpt"),
                        Resources.Load<Sprite>("Texture/Char/oyaji" + targetOyajiData.id + "_CW135_cpt"),
                        Resources.Load<Sprite>("Texture/Char/oyaji" + targetOyajiData.id + "_CW180_cpt") }
                );

                // Sprites that failed to load are null and are skipped; the rest are added to the
                // pool under their names.
                foreach (Sprite sprite in sprites)
                {
                    if (sprite != null)
                        _oyajiImgPool.Add(sprite.name, sprite);
                }

                //	生成
                Transform newOyajiObj = CommonUtil.Instance.SetChild(_storage, oyajiPrefab, null, true);

                // Settings for the spawned oyaji are nested under params and param, with the map
                // rect for its movement bounds.
                System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, object>>> param = new Dictionary<string, Dictionary<string, Dictionary<string, object>>> { 
                                                { "params" , new Dictionary<string, Dictionary<string, object>> { 
                                                    { "param", new Dictionary<string, object> { 
                                                        { "mapsize", _mapSize }, 
                                                        { "speed", targetOyajiData.speed }, 
                                                        { "size", targetOyajiData.size }, 
                                                        { "oyaji_id", targetOyajiData.id }, 
                                                        { "evolution_id", targetOyajiData.evolution }, 
                                                        { "capture_exp", targetOyajiData.exp } ,
                                                        { "obstacle_coll", targetOyajiData.obstacle_coll },
                                                        { "already_captured", (oyajiData["get_flag"] as bool? == true) }
                                                    } 
                                                    }
                                                } 
                    } 
                                            };
                // already_captured is true only when get_flag is a boxed bool true; any other type
                // or value gives false.
                newOyajiObj.GetComponent<OyajiAIController>().CharaSetting(param);
                // The per-entry references are cleared at the end of each pass.
                newOyajiObj = null;
                targetOyajiData = default(OyajiParam);
                sprites = null;
                param = null;
            }

            // All spawning here is synchronous; the coroutine ends without waiting a frame.
            yield break;
        }

        /// <summary>
        /// モブキャラクター生成
        /// </summary>
        /// <param name="mobList">モブキャラクター情報</param>
        /// <returns></returns>
        private IEnumerator CreateMob(System.Collections.IList mobList)
        {
            // An empty or null list spawns no mobs.
            if (mobList == null || mobList.Count <= 0) yield break;

            // Collects the mob ids from the entries that have one, so their images can be loaded
            // together.
            List<string> mobIds = new List<string>();
            foreach (System.Collections.IDictionary mobData in mobList)
            {
                if (!CommonUtil.IsEmpty(mobData, "mob_id"))
                {
                    mobIds.Add(mobData["mob_id"].ToString());
                }
            }

            MobController.MobImgLoad(mobIds.ToArray());

            // The mob count comes from the mission's maxMob, not from the list length, e.g. maxMob
            // 8 with three ids spawns eight mobs.
            for (int i = 0; i < _missionData.maxMob; i++)
            {

                //	生成
                MobController newObj = CommonUtil.Instance.SetChild(_storage, mobPrefab, null, true).GetComponent<MobController>();
                // Each mob picks one of the ids at random with the upper bound excluded, so at
                // least one entry must carry mob_id.
                newObj.CharaSetting(Convert.ToInt32(mobIds[UnityEngine.Random.Range(0, mobIds.Count)]), _mapSize);
            }

            yield break;
        }

        /// <summary>
        /// オブジェクト生成
        /// </summary>
        /// <param name="objList">オブジェクト情報</param>
        /// <returns></returns>
        private IEnumerator CreateObj(System.Collections.IList objList)
        {
            // An empty or null list spawns no objects.
            if (objList == null || objList.Count <= 0) yield break;

            // Collects the object ids from the entries that have one, so their images can be
            // loaded together.
            List<string> objIds = new List<string>();
            foreach (System.Collections.IDictionary objData in objList)
            {
                if (!CommonUtil.IsEmpty(objData, "obj_id"))
                {
                    objIds.Add(objData["obj_id"].ToString());
                }
            }

            ObjectManager.ObjectImgLoad(objIds.ToArray());

            // The object count comes from the mission's maxObj, with each object's id picked at
            // random from the list.
            for (int i = 0; i < _missionData.maxObj; i++)
            {
                //	生成
                ObjectManager newObj = CommonUtil.Instance.SetChild(_storage, objPrefab, null, true).GetComponent<ObjectManager>();
                // Random.Range with integer bounds excludes the upper bound, so every index is
                // valid as long as objIds is non-empty.
                newObj.ObjectSetting(Convert.ToInt32(objIds[UnityEngine.Random.Range(0, objIds.Count)]), _mapSize);
            }

            // All objects are created synchronously before the coroutine ends.
            yield break;
        }
    }
}
