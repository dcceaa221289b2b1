/*
 * Drives the mission list screen: at Start it loads two sprite pools and several master tables,
 * then asks the server for the player's mission states and, when an event is running, sends a
 * second request for the event mission states. Each response is stored, and LoadCheck waits for
 * pending asset-bundle loads before SelectMissionData sorts the masters into NEW, uncleared,
 * cleared and locked groups in _userMissionDataLst. PageFeed and CreateMissionList then show that
 * list eight rows per page on a fixed set of reused node objects. A row's start button leads to
 * SetSelectMission, which opens the deck editor or offers a stamina purchase. ChangeList and the
 * state dropdown only re-run the sort and rebuild from data already received, without sending a
 * new request; static fields such as _isEvent, _selectMission and _backBtn are readable without an
 * instance.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Common;
using Common.DataAccess;
using ApiAccess;

namespace Scene
{
    /// <summary>
    /// ミッション画面の大本
    /// </summary>
    public class MissionManager : MonoBehaviour
    {
        /// <summary>表示最大数</summary>
        private const int SHOW_NODE_LIMIT = 8;

        /// <summary>プルダウンのすべてを表示のvalue</summary>
        private const int ALL_MAP_SELECT = 999;

        /// <summary>ミッションクリアフラグ</summary>
        private const int _CLEARED = 1;

        /// <summary>ミッション未クリアフラグ</summary>
        private const int _UN_CLEARED = 0;

        /// <summary>
        /// 画面上部ミッション状態セレクター
        /// </summary>
        [SerializeField]
        private Dropdown _stateSelect;

        /// <summary>
        /// 選択マップのNAME
        /// </summary>
        [SerializeField]
        private Text _selectMapName;

        /// <summary>
        /// 選択マップの画像
        /// </summary>
        [SerializeField]
        private Image _selectMapImage;

        /// <summary>
        /// ハーフ日付
        /// </summary>
        [SerializeField]
        private Text _halfDateTxt;

        /// <summary>
        /// リストチェンジボタン
        /// </summary>
        [SerializeField]
        private Button _listChangeBtn;

        /// <summary>
        /// 戻るボタン
        /// </summary>
        public static Button _backBtn;

        /// <summary>
        /// 現在ページ　割る　全体ページ
        /// </summary>
        [SerializeField]
        private Text _pageLabel;

        /// <summary>
        /// 左矢印ボタン
        /// </summary>
        [SerializeField]
        public GameObject _leftBtn;

        /// <summary>
        /// 右矢印ボタン
        /// </summary>
        [SerializeField]
        public GameObject _rightBtn;

        /// <summary>
        /// ミッションノードのルートオブジェクト
        /// </summary>
        [SerializeField]
        private GameObject[] _missionNode;

        /// <summary>
        /// デッキ編集覧
        /// </summary>
        [SerializeField]
        private GameObject _deckEditPopUp;

        /// <summary>
        /// スクロールマネージャー
        /// </summary>
        [SerializeField]
        private ScrollManager _scrollMng;

        /// <summary>
        /// イベント終了日付
        /// </summary>
        [SerializeField]
        private Text _eventEndTxt;

        /// <summary>
        /// Sprite that ChangeList puts on the list change button while the event list is shown;
        /// _ButtonImgYellow below is used for the normal list.
        /// </summary>
        [SerializeField]
        private UnityEngine.Sprite _ButtonImgPink;

        [SerializeField]
        private UnityEngine.Sprite _ButtonImgYellow;

        /// <summary>
        /// 検索項目なしテキスト
        /// </summary>
        [SerializeField]
        private GameObject _noContentsTxt;

        /// <summary>自クラス</summary>
        private static MissionManager _mInstance;

        /// <summary>
        /// マップマスター
        /// </summary>
        private List<MapMaster> _mapMasterDataLst;

        /// <summary>
        /// ミッションマスター
        /// </summary>
        public List<MissionMaster> _missionDataLst;

        /// <summary>
        /// イベントミッションマスター
        /// </summary>
        public List<EventMissionMaster> _eventMissionDataLst;

        /// <summary>
        /// アイテムマスター
        /// </summary>
        private List<ItemMaster> _itemDataLst;

        /// <summary>
        /// 親父マスター
        /// </summary>
        private List<OyajiParam> _oyajiDataLst;

        /// <summary>ソート後あユーザーのミッションデータ</summary>
        private List<USER_MISSION_DATA> _userMissionDataLst = new List<USER_MISSION_DATA>();

        /// <summary>
        /// 親父画像プール
        /// </summary>
        public Dictionary<string, Sprite> _oyajiImgPool = new Dictionary<string, Sprite>();

        /// <summary>
        /// ネット画像プール
        /// </summary>
        public Dictionary<string, Sprite> _netImgPool = new Dictionary<string, Sprite>();

        /// <summary>
        /// ユーザーのミッションのクリア有無
        /// </summary>
        private Dictionary<int, int> _missionData = new Dictionary<int, int>();

        /// <summary>
        /// デッキ編集状態の選択中MissionId
        /// </summary>
        public static int _selectMission = -1;

        /// <summary>
        /// リスト内容
        /// </summary>
        private IList _dataList;

        /// <summary>
        /// イベントリスト内容
        /// </summary>
        private IList _eventDataList;

        /// <summary>
        /// 選択中マップ用画像データをデッキ編集に渡す用
        /// </summary>
        public static Sprite _selectMapSprite;

        /// <summary>ハーフステータスかどうか</summary>
        private bool _isHalf;

        /// <summary>
        /// True while the event mission list is shown; ChangeList flips it, and SelectMissionData
        /// uses it to choose SortEventMissionList over SortMissionList. Being static, it keeps its
        /// value beyond this object, so Start resets it on every visit.
        /// </summary>
        public static bool _isEvent;

        /// <summary>ミッションの状態</summary>
        private enum MISSION_STATE : int
        {
            /// <summary>
            /// Values run from 0 to 3 in this order. Start adds one dropdown option per value in
            /// the same order, so a dropdown index can be cast straight to MISSION_STATE.
            /// </summary>
            ALL,
            NEW,
            UN_CLEAR,
            CLEAR
        }

        /// <summary>ソート後のデータ</summary>
        public struct USER_MISSION_DATA
        {
            /// <summary>ミッションID</summary>
            public int id;

            /// <summary>タイトル</summary>
            public string title;

            /// <summary>詳細</summary>
            public string detail;

            /// <summary>スタミナ</summary>
            public int stamina;

            /// <summary>クリアターゲットID</summary>
            public int targetId;

            /// <summary>クリアターゲットバリュー</summary>
            public int targetValue;

            /// <summary>マップID</summary>
            public int mapId;

            /// <summary>AdvフラグID</summary>
            public int advFlag;

            /// <summary>カテゴリーフラグ</summary>
            public int category;

            /// <summary>クリアフラグ</summary>
            public bool isClear;

            /// <summary>新規フラグ</summary>
            public bool isNew;

            /// <summary>開放フラグ</summary>
            public bool isLock;

            /// <summary>ハーフ時スタミナ</summary>
            public int staminaHalf;
        }

        /// <summary>
        /// インスタンス
        /// </summary>
        /// <value>The instance.</value>
        public static MissionManager Instance
        {
            get 
            {
                // The instance is looked up once by object name and then cached; OnDestroy nulls
                // _mInstance, so a later access searches the scene again.
                if (_mInstance == null)
                {
                    _mInstance = GameObject.Find("MotherObjct_Mission").GetComponent<MissionManager>();
                }
                return _mInstance; 
            }
        }

        /// <summary>
        /// 戦闘中などの中断処理
        /// </summary>
        private void Awake()
        {
            // Turns the loading indicator on; CreateMissionList, or a callback that has no further
            // list to build, turns it off again.
            FadeBase.Instance.LoadingOn = true;
            // Hands Destoracter to FadeBase as the before-transition action, so this screen is
            // deactivated and destroyed when FadeBase runs that action.
            FadeBase.Instance.SetBeforeTransitionAction(Destoracter);
        }

        /// <summary>
        /// 初期起動
        /// </summary>
        private IEnumerator Start()
        {
            // Because the field is static, a value left from an earlier visit would otherwise
            // survive; after this reset each visit opens on the normal list, and the first request
            // below always carries adv_flag and map_id.
            _isEvent = false;

            // AssetBundleのロードと画像取り込み
            CommonUtil.Instance.GetAssetSprite(CommonConst.ASSET_BUNDLE_NAMES["OYAJI_EVOLVE"], _oyajiImgPool);
            // Start resumes past the waits below only once each pool holds at least one sprite;
            // the oyaji pool is read by CreateMissionList for target images.
            CommonUtil.Instance.GetAssetSprite(CommonConst.ASSET_BUNDLE_NAMES["NET_SINGLE"], _netImgPool);

            // リソース取り込み待ち
            yield return new WaitWhile(() => _oyajiImgPool.Count == 0);
            yield return new WaitWhile(() => _netImgPool.Count == 0);

            // マスタデータ取り込み
            _mapMasterDataLst = GameDataModule.GetData<MapMaster>("new_map_master");
            // Unity calls OnEnable before Start, so these tables were already read once there.
            // They are read again here, together with the event mission table, which OnEnable does
            // not load.
            _missionDataLst = GameDataModule.GetData<MissionMaster>("mission_master");
            _eventMissionDataLst = GameDataModule.GetData<EventMissionMaster>("EventMissionMaster");
            _itemDataLst = GameDataModule.GetData<ItemMaster>("item_master");
            _oyajiDataLst = GameDataModule.GetData<OyajiParam>("oyaji_master");

            // チュートリアル処理
            MissionTutorialManager.Instance.TutorialSelecter(PlayerPrefs.GetInt("user_tutorial"));

            // 戻るボタン
            _backBtn = transform.FindChild("BackButton").GetComponent<Button> ();
            // Tapping back plays the OK sound and hands control to the launcher's adventure mask
            // instead of destroying this screen.
            _backBtn.onClick.AddListener (() => {
                AudioManager.Instance.Play("SE_ok_button");

                // The mask is found by path under this object's parent, activated, and shown with
                // the common window animation.
                var adventureMaskObj = transform.parent.FindChild("Launcher/AdventureMask").gameObject;
                adventureMaskObj.SetActive(true);
                WindowBase.WindowAppearanceAnim(adventureMaskObj);

                // Unless the stored tutorial step equals 13, the launcher's static search button
                // is made non-interactable.
                if (PlayerPrefs.GetInt("user_tutorial") != 13)
                {
                    LauncherManager._staticSearchBtn.interactable = false;
                }
            });

            // ステート選択
            _stateSelect.value = (int)MISSION_STATE.ALL;

            // Enum.GetValues returns the values sorted by value, so the options are appended as
            // ALL, NEW, UN_CLEAR, CLEAR. On an empty option list this keeps each option index
            // equal to its enum value.
            foreach (MISSION_STATE misisonState in System.Enum.GetValues(typeof(MISSION_STATE)))
            {
                Dropdown.OptionData missionStateData = new Dropdown.OptionData();

                switch (misisonState)
                {
                    case MISSION_STATE.ALL:
                        missionStateData.text = "全て";
                        break;
                    case MISSION_STATE.NEW:
                        missionStateData.text = "NEW";
                        break;
                    case MISSION_STATE.CLEAR:
                        missionStateData.text = "クリア済み";
                        break;
                    case MISSION_STATE.UN_CLEAR:
                        missionStateData.text = "未クリア";
                        break;
                }
                _stateSelect.options.Add(missionStateData);
            }

            // The event icon on the list change button is shown only while an event is running;
            // ChangeList toggles it later.
            _listChangeBtn.transform.FindChild("EventIcon").gameObject.SetActive(HeaderManager._isMissionEvent);

            // ユーザーのミッションデータを取得する
            IDictionary missionPost = new Dictionary<string, object>()
            {
                {"user_id", PlayerPrefs.GetString("user_id")},
            };

            // This is always true here because of the reset at the top of Start. The first request
            // therefore asks for all maps with adv_flag 0, and the caption shows the option
            // selected above.
            if (!_isEvent)
            {
                missionPost["adv_flag"] = 0;
                missionPost["map_id"] = ALL_MAP_SELECT;

                // The caption reads from the options just added and uses the same prefix that
                // SelectMap writes.
                _stateSelect.captionText.text = "選択状態:" + _stateSelect.options[_stateSelect.value].text;
            }

            // The response arrives in GetMissionDataCallBack, which stores the states and may
            // chain the event request.
            ApiRequest missionRequest = new ApiRequest(ApiConfig.MISSION_NEW_MISSION_DATA, missionPost, GetMissionDataCallBack);
            ApiModule.ModuleInstance.SetApiRequest(missionRequest);
            ApiModule.ModuleInstance.AccessStart();
        }

        /// <summary>
        /// エンティティ破棄
        /// </summary>
        private void Destoracter()
        {
            // Deactivating first hides the screen at once, because Destroy only takes effect at
            // the end of the frame.
            gameObject.SetActive(false);
            Destroy(gameObject);
        }

        /// <summary>
        /// データ再反映
        /// </summary>
        void OnEnable()
        {
            // This runs on every activation, including before the first Start, so the master lists
            // are set once the object has been enabled. The event mission table is loaded only in
            // Start.
            _mapMasterDataLst = GameDataModule.GetData<MapMaster>("new_map_master");
            _missionDataLst = GameDataModule.GetData<MissionMaster>("mission_master");
            _itemDataLst = GameDataModule.GetData<ItemMaster>("item_master");
            _oyajiDataLst = GameDataModule.GetData<OyajiParam>("oyaji_master");
        }

        /// <summary>
        /// クリーンナップ
        /// </summary>
        void OnDestroy()
        {
            // SEのフェードでの破棄の問題があるのでリセット
            AudioManager.Instance.AudioReset();

            // Clearing the cached instance makes Instance search the scene again instead of
            // returning this destroyed object.
            _mInstance = null;

            // Static fields outlive the object, so they are released here; the serialized
            // references are nulled along with them.
            _selectMapSprite = null;
            _backBtn = null;
            _pageLabel = null;
            _leftBtn = null;
            _rightBtn = null;
            _stateSelect = null;
            _selectMapName = null;
            _selectMapImage = null;
            _halfDateTxt = null;
            _listChangeBtn = null;
            _scrollMng = null;
            _missionNode = null;
            _deckEditPopUp = null;
            _eventEndTxt = null;

            // These lists are filled by Start or OnEnable, and _dataList only by a mission-data
            // response, so _dataList may still be null here.
            _mapMasterDataLst.Clear();
            _missionDataLst.Clear();
            _itemDataLst.Clear();
            _oyajiDataLst.Clear();
            _oyajiImgPool.Clear();
            _missionData.Clear();
            _netImgPool.Clear();
            if (_dataList != null) _dataList.Clear();
        }

        /// <summary>
        /// リソース読み込みのチェック
        /// </summary>
        /// <returns>The check.</returns>
        private IEnumerator LoadCheck()
        {
            // Waits frame by frame while LoadAssetBundle still lists files being loaded, so the
            // list is built only after pending bundle loads finish. With nothing pending, the loop
            // is skipped and SelectMissionData runs in the same frame the coroutine starts.
            while (LoadAssetBundle._accessLoadingFiles.Count > 0)
            {
                yield return null;
            }

            // When an event is running, both callbacks start this coroutine, so the list is sorted
            // and built once per response.
            SelectMissionData();
        }

        /// <summary>
        /// リスト切替
        /// </summary>
        public void ChangeList()
        {
            // HeaderManager._isMissionEvent decides whether switching is possible at all; without
            // an event only a message is shown and the list stays as it is.
            if (HeaderManager._isMissionEvent)
            {
                // This uses the value from before the toggle: leaving the event list shows the
                // icon again, and entering it hides the icon.
                _listChangeBtn.transform.FindChild("EventIcon").gameObject.SetActive(_isEvent);
                _isEvent = !_isEvent;

                if (_isEvent)
                {
                    // In event mode the button label offers the way back to the normal list, and
                    // the state dropdown is hidden because SortEventMissionList never reads it.
                    // The end-date panel is shown instead.
                    _listChangeBtn.image.sprite = _ButtonImgPink;
                    _listChangeBtn.transform.FindChild("Text").GetComponent<Text>().text = "通常";

                    _listChangeBtn.gameObject.SetActive(true);
                    _stateSelect.gameObject.SetActive(false);
                    _eventEndTxt.transform.parent.gameObject.SetActive(true);
                }
                else
                {
                    // Back in normal mode, the yellow sprite and the event label return, the state
                    // dropdown reappears, and the end-date panel is hidden.
                    _listChangeBtn.image.sprite = _ButtonImgYellow;
                    _listChangeBtn.transform.FindChild("Text").GetComponent<Text>().text = "イベント";

                    _stateSelect.gameObject.SetActive(true);
                    _eventEndTxt.transform.parent.gameObject.SetActive(false);
                }

                // 再ソートする
                SelectMap();
            }
            else
            {
                CommonUtil.Instance.ShowMsgPop("現在イベントが行われていません。");
            }
        }

        /// <summary>
        /// プルダウンステート選択時呼び出される
        /// </summary>
        public void SelectMap()
        {
            // Rewrites the caption from the selected option and rebuilds from the lists already
            // received; no request is sent.
            _stateSelect.captionText.text = "選択状態:" + _stateSelect.options[_stateSelect.value].text;
            SelectMissionData();
        }

        /// <summary>
        /// ミッションデータ抽出
        /// </summary>
        private void SelectMissionData()
        {
            // クリアリスト
            _userMissionDataLst.Clear();

            // チュートリアル進行状態がミッション関連ならミッションIDで抽出
            int needMissionId = -1;

            // Maps each mission-related tutorial step to the single mission the player may see:
            // the first group of steps to mission id 0, the second to 1 and the third to 2. Any
            // other step leaves -1, which means the full list.
            switch (PlayerPrefs.GetInt("user_tutorial"))
            {
                case (int)TutorialManager.NEW_TUTORIAL_STATUS.MISSION_SELECT:
                case (int)TutorialManager.NEW_TUTORIAL_STATUS.MISSION_OYAJI_1:
                case (int)TutorialManager.NEW_TUTORIAL_STATUS.MISSION_OYAJI_2:
                    needMissionId = 0;
                    break;
                case (int)TutorialManager.NEW_TUTORIAL_STATUS.MISSION_THIEF_1:
                case (int)TutorialManager.NEW_TUTORIAL_STATUS.MISSION_THIEF_2:
                case (int)TutorialManager.NEW_TUTORIAL_STATUS.MISSION_THIEF_3:
                    needMissionId = 1;
                    break;
                case (int)TutorialManager.NEW_TUTORIAL_STATUS.MISSION_RAG_1:
                case (int)TutorialManager.NEW_TUTORIAL_STATUS.MISSION_RAG_2:
                case (int)TutorialManager.NEW_TUTORIAL_STATUS.MISSION_RAG_3:
                    needMissionId = 2;
                    break;
            }

            // During those tutorial steps the state dropdown and the list change button are
            // locked, so the filtered view cannot be left.
            _stateSelect.interactable = needMissionId == -1;
            _listChangeBtn.interactable = needMissionId == -1;

            // _isEvent selects which master table and server list get sorted; either way the
            // result goes into _userMissionDataLst, which was cleared above.
            if (!_isEvent)
            {
                SortMissionList(needMissionId);
            }
            else
            {
                SortEventMissionList(needMissionId);
            }

            // A feed of 0 leaves _showPage as the sort left it and only rebuilds the nodes through
            // the scroll callbacks.
            PageFeed(0);
        }

        /// <summary>
        /// コールバック　戻り値を受け取った後の処理
        /// </summary>
        /// <param name="receiveData">受信データ</param>
        /// <returns>コルーチン</returns>
        public IEnumerator GetMissionDataCallBack(IDictionary receiveData)
        {
            // Only a half_flag of exactly 1 turns on half stamina. That flag decides both the cost
            // shown on each row and the cost charged in SetSelectMission.
            _isHalf = Convert.ToInt32(receiveData["half_flag"]) == 1;
            _halfDateTxt.transform.parent.gameObject.SetActive(_isHalf);
            // half_date is read even when half mode is off, so the response has to carry that key.
            _halfDateTxt.text = receiveData["half_date"].ToString() + "まで";

            // Without missiondata, _dataList keeps its earlier value and this response starts no
            // rebuild.
            if (!CommonUtil.IsEmpty(receiveData, "missiondata"))
            {
                _dataList = receiveData["missiondata"] as IList;
                StartCoroutine("LoadCheck");
            }

            // イベント対応
            if (HeaderManager._isMissionEvent)
            {
                // ユーザーのミッションデータを取得する
                IDictionary missionPost = new Dictionary<string, object>()
                {
                    {"user_id", PlayerPrefs.GetString("user_id")},
                };

                // イベントリストは仕様上すべてを表示
                if (!_isEvent)
                {
                    missionPost["adv_flag"] = 0;
                    missionPost["map_id"] = ALL_MAP_SELECT;
                }

                // The event request is sent only from here, after the regular response has
                // arrived, so GetEventMissionDataCallBack runs after this callback.
                ApiRequest missionRequest = new ApiRequest(ApiConfig.MISSION_EVENT_MISSION_DATA, missionPost, GetEventMissionDataCallBack);
                ApiModule.ModuleInstance.SetApiRequest(missionRequest);
                ApiModule.ModuleInstance.AccessStart();
            }
            else
            {
                // No second response will come, so the loading indicator is switched off here; if
                // missiondata was present, CreateMissionList also switches it off.
                FadeBase.Instance.LoadingOn = false;
            }

            yield break;
        }

        /// <summary>
        /// ミッションリストのソート
        /// </summary>
        /// <param name="needMissionId">受信データ</param>
        private void SortMissionList(int needMissionId)
        {
            // A regular sort always restarts at page 1, whereas SortEventMissionList keeps the
            // current page and leaves clamping to CreateMissionList.
            _showPage = 1;

            // 見つかったリストのデータ配列
            List<USER_MISSION_DATA> lockList = new List<USER_MISSION_DATA>();
            List<USER_MISSION_DATA> newList = new List<USER_MISSION_DATA>();
            List<USER_MISSION_DATA> unClearList = new List<USER_MISSION_DATA>();
            List<USER_MISSION_DATA> clearList = new List<USER_MISSION_DATA>();

            for (int i = 0; i < _missionDataLst.Count; i++)
            {
                // 1つのマスターミッション取り出し
                MissionMaster missionMaster = (MissionMaster)_missionDataLst[i];

                // Masters with advFlag 1 are never listed on this screen.
                if (missionMaster.advFlag == 1)
                {
                    continue;
                }

                // ユーザーミッションデータ
                USER_MISSION_DATA userMissionData = new USER_MISSION_DATA();

                // ユーザーのミッションデータがあれば検索
                IDictionary missionData = null;

                // For each master, the server rows are searched linearly by mission_id and the
                // first match wins. A null _dataList leaves missionData null, which makes every
                // mission locked.
                for (int n = 0; _dataList != null && n < _dataList.Count; n++)
                {
                    if (Convert.ToInt32((_dataList[n] as IDictionary)["mission_id"]) == missionMaster.id)
                    {
                        missionData = _dataList[n] as IDictionary;
                        break;
                    }
                }

                userMissionData.id = missionMaster.id;
                userMissionData.title = missionMaster.title;
                userMissionData.detail = missionMaster.detail;
                userMissionData.stamina = missionMaster.stamina;
                userMissionData.targetId = missionMaster.targetId;
                userMissionData.targetValue = missionMaster.targetValue;
                userMissionData.mapId = missionMaster.mapId;
                userMissionData.advFlag = missionMaster.advFlag;
                userMissionData.category = missionMaster.category;
                userMissionData.staminaHalf = missionMaster.staminaHalf;
                userMissionData.isLock = false;
                // チェックが無ければ未受信でクリアはしていない
                if (needMissionId == -1)
                {
                    // A master with no server row is locked: it is greyed out in CreateMissionList
                    // and appears only under the ALL state.
                    if (missionData == null)
                    {
                        userMissionData.isClear = false;
                        userMissionData.isNew = false;
                        userMissionData.isLock = true;
                        lockList.Add(userMissionData);
                    }
                    // あれば「NEW」が優先　クリア、まだの場合に分岐
                    else if (Convert.ToBoolean(missionData["new_flag"]))
                    {
                        // new_flag outranks clear_flag, so a mission that is both new and cleared
                        // goes to the NEW group and keeps its clear value.
                        userMissionData.isNew = true;
                        userMissionData.isClear = Convert.ToBoolean(missionData["clear_flag"]);
                        newList.Add(userMissionData);

                    }
                    else if (!Convert.ToBoolean(missionData["clear_flag"]))
                    {
                        // On this branch new_flag is already known to be false.
                        userMissionData.isNew = Convert.ToBoolean(missionData["new_flag"]);
                        userMissionData.isClear = false;
                        unClearList.Add(userMissionData);
                    }
                    else
                    {
                        userMissionData.isNew = false;
                        userMissionData.isClear = true;
                        clearList.Add(userMissionData);
                    }
                }
                // チュートリアル用で見つかれば即新規ミッションをユーザーデータに追加して終了
                else if (needMissionId == userMissionData.id)
                {
                    // In a tutorial step only the matching master is added, always as NEW, and the
                    // loop stops there. If no master has that id, the list stays empty and the
                    // no-contents text appears.
                    userMissionData.isNew = true;
                    // A missing server row counts as not cleared here; it does not lock the
                    // mission.
                    userMissionData.isClear = missionData != null && Convert.ToBoolean(missionData["clear_flag"]);
                    newList.Add(userMissionData);

                    break;
                }
            }

            // ステート選択に応じたソートを行い、新規のリストにAddしていく
            switch ((MISSION_STATE)_stateSelect.value)
            {
                // ALL joins NEW, uncleared, cleared and then locked missions, each group in
                // master-table order. Example: masters A (no row), B (cleared) and C (new) come
                // out as C, B, A.
                case MISSION_STATE.ALL:
                    _userMissionDataLst.AddRange(newList);
                    _userMissionDataLst.AddRange(unClearList);
                    _userMissionDataLst.AddRange(clearList);
                    _userMissionDataLst.AddRange(lockList);
                    break;
                // The other states show only their own group, so locked missions never appear
                // outside ALL.
                case MISSION_STATE.CLEAR:
                    _userMissionDataLst.AddRange(clearList);
                    break;
                case MISSION_STATE.NEW:
                    _userMissionDataLst.AddRange(newList);
                    break;
                case MISSION_STATE.UN_CLEAR:
                    _userMissionDataLst.AddRange(unClearList);
                    break;
            }

            // AddRange has already copied the struct values, so clearing these temporary lists
            // leaves _userMissionDataLst untouched.
            newList.Clear();
            unClearList.Clear();
            clearList.Clear();
            lockList.Clear();
        }

        /// <summary>
        /// コールバック　戻り値を受け取った後の処理
        /// </summary>
        /// <param name="receiveData">受信データ</param>
        /// <returns>コルーチン</returns>
        public IEnumerator GetEventMissionDataCallBack(IDictionary receiveData)
        {
            // The end date is written only while the event list is shown; a response that arrives
            // in normal mode leaves the text as it was.
            if (_isEvent)
            {
                _eventEndTxt.text = receiveData["end_date"].ToString() + "まで";
            }

            // As in the regular callback, an empty missiondata starts no rebuild. Because no
            // further response follows, the loading indicator is switched off here.
            if (!CommonUtil.IsEmpty(receiveData, "missiondata"))
            {
                _eventDataList = receiveData["missiondata"] as IList;
                StartCoroutine("LoadCheck");
            }
            else
            {
                FadeBase.Instance.LoadingOn = false;
            }

            yield break;
        }

        /// <summary>
        /// ミッションリストのソート
        /// </summary>
        /// <param name="needMissionId">受信データ</param>
        private void SortEventMissionList(int needMissionId)
        {
            // 見つかったリストのデータ配列
            List<USER_MISSION_DATA> lockList = new List<USER_MISSION_DATA>();
            List<USER_MISSION_DATA> newList = new List<USER_MISSION_DATA>();
            List<USER_MISSION_DATA> unClearList = new List<USER_MISSION_DATA>();
            List<USER_MISSION_DATA> clearList = new List<USER_MISSION_DATA>();

            int cnt = 0;

            // Every event master is considered: unlike SortMissionList there is no advFlag filter,
            // and advFlag is set to 0 on each row.
            for (int i = 0; i < _eventMissionDataLst.Count; i++)
            {
                // 1つのマスターミッション取り出し
                EventMissionMaster missionMaster = (EventMissionMaster)_eventMissionDataLst[i];

                // ユーザーミッションデータ
                USER_MISSION_DATA userMissionData = new USER_MISSION_DATA();

                // ユーザーのミッションデータがあれば検索
                IDictionary missionData = null;

                // This is the same first-match search over _eventDataList; while it is null, every
                // event mission is locked.
                for (int n = 0; _eventDataList != null && n < _eventDataList.Count; n++)
                {
                    if (Convert.ToInt32((_eventDataList[n] as IDictionary)["mission_id"]) == missionMaster.id)
                    {
                        missionData = _eventDataList[n] as IDictionary;
                        break;
                    }
                }

                userMissionData.id = missionMaster.id;
                // Event masters supply name where regular masters supply title, and halfStamina
                // where they supply staminaHalf.
                userMissionData.title = missionMaster.name;
                userMissionData.detail = missionMaster.detail;
                userMissionData.stamina = missionMaster.stamina;
                userMissionData.staminaHalf = missionMaster.halfStamina;
                userMissionData.targetId = missionMaster.targetId;
                userMissionData.targetValue = missionMaster.targetValue;
                userMissionData.mapId = missionMaster.mapId;
                userMissionData.advFlag = 0;
                userMissionData.category = missionMaster.category;
                userMissionData.isLock = false;
                // チェックが無ければ未受信でクリアはしていない
                if (needMissionId == -1)
                {
                    // Classification matches SortMissionList: a missing server row means locked,
                    // and otherwise new_flag and then clear_flag decide the group.
                    if (missionData == null)
                    {
                        userMissionData.isClear = false;
                        userMissionData.isNew = false;
                        userMissionData.isLock = true;
                        lockList.Add(userMissionData);
                    }
                    // あれば「NEW」が優先　クリア、まだの場合に分岐
                    else if (Convert.ToBoolean(missionData["new_flag"]))
                    {
                        userMissionData.isNew = true;
                        userMissionData.isClear = Convert.ToBoolean(missionData["clear_flag"]);
                        newList.Add(userMissionData);

                    }
                    else if (!Convert.ToBoolean(missionData["clear_flag"]))
                    {
                        userMissionData.isNew = Convert.ToBoolean(missionData["new_flag"]);
                        userMissionData.isClear = false;
                        unClearList.Add(userMissionData);
                    }
                    else
                    {
                        userMissionData.isNew = false;
                        userMissionData.isClear = true;
                        clearList.Add(userMissionData);
                    }
                }
                // チュートリアル用で見つかれば即新規ミッションをユーザーデータに追加して終了
                else if (needMissionId == userMissionData.id)
                {
                    // Tutorial steps filter the event list in the same way, down to the one
                    // mission with the matching id, marked NEW.
                    userMissionData.isNew = true;
                    userMissionData.isClear = missionData != null && Convert.ToBoolean(missionData["clear_flag"]);
                    newList.Add(userMissionData);

                    break;
                }

                ++cnt;
            }

            // イベントはかならずクリア優先
            _userMissionDataLst.AddRange(newList);
            // The order is fixed at NEW, uncleared, cleared, locked whatever the dropdown says.
            // _showPage is not reset, so the page from the previous view is kept and clamped by
            // CreateMissionList.
            _userMissionDataLst.AddRange(unClearList);
            _userMissionDataLst.AddRange(clearList);
            _userMissionDataLst.AddRange(lockList);

            newList.Clear();
            unClearList.Clear();
            clearList.Clear();
            lockList.Clear();
        }

        /// <summary>
        /// ページ送り
        /// </summary>
        /// <param name="pageFeedNum">ページ送り数　左矢印の時は-1,右矢印の時は+1</param>
        public void PageFeed(int pageFeedNum)
        {
            // The first argument is true only for a forward feed of 1; both -1 and 0 pass false.
            // The first callback hides the target parts and resizes each active node, and the
            // second moves _showPage by the feed and rebuilds the nodes.
            _scrollMng.RunScroll(pageFeedNum == 1, _missionNode, 100f,
                () =>
                {
                    AudioManager.Instance.Play("SE_slotselect");

                    for (int i = 0; i < _missionNode.Length; i++)
                    {
                        // 端末が半端なスレ方
                        var tmpTransform = _missionNode[i].transform;
                        // Target image and count are hidden here and shown again by
                        // CreateMissionList for each node that is filled.
                        tmpTransform.FindChild("Content/TargetGrid/TargetOyaji").gameObject.SetActive(false);
                        tmpTransform.FindChild("Content/TargetGrid/TargetNum").gameObject.SetActive(false);

                        // ミッション概要の端末依存を解消
                        if (tmpTransform.gameObject.activeSelf)
                        {
                            // Only active nodes are resized through FlexibilityPanel.
                            tmpTransform.GetComponent<FlexibilityPanel>().ReSetSize();
                        }
                    }

                    // 端末が半端なスレ方２　戦闘関連へWF
                    Canvas.ForceUpdateCanvases();
                },
                () =>
                {
                    // ページ番号更新
                    _showPage += pageFeedNum;
                    // ページ送り完了後、ミッションリストの再作成を行う
                    CreateMissionList();
                }
            );
        }

        /// <summary>現在のページ数</summary>
        private int _showPage = 1;

        /// <summary>
        /// ミッションリストの作成
        /// </summary>
        public void CreateMissionList()
        {
            // The no-contents text shows exactly when the sorted list is empty, for example when a
            // state filter matches nothing.
            _noContentsTxt.SetActive(_userMissionDataLst.Count == 0);

            // ページ送りボタンのON OFF制御
            var maxPage = _userMissionDataLst.Count == 0 ? 1 : (int)Math.Ceiling((float)_userMissionDataLst.Count / SHOW_NODE_LIMIT);

            // _showPage wraps around: going past the last page lands on page 1, and 0 or below
            // lands on the last page. Example: 17 rows give ceil(17 / 8) = 3 pages, and pressing
            // left on page 1 shows page 3.
            if (maxPage < _showPage)
            {
                _showPage = 1;
            }
            else if (_showPage <= 0)
            {
                _showPage = maxPage;
            }

            _pageLabel.text = _showPage + "/" + maxPage;

            // The arrows appear only when there is more than one page, which means more than 8
            // rows.
            _leftBtn.SetActive(_userMissionDataLst.Count > SHOW_NODE_LIMIT);
            _rightBtn.SetActive(_userMissionDataLst.Count > SHOW_NODE_LIMIT);

            // 既存のミッション ノードをｵﾌ
            for (var i = 0; i < _missionNode.Length; i++)
            {
                // All nodes are hidden first, so on a short page the nodes past the last row stay
                // hidden.
                _missionNode[i].SetActive(false);
            }

            // スクロールビューをリセットしたいので
            var missionScrollView = _missionNode[0].transform.parent;
            // Moves the first node's parent back to y = 0; that parent is treated as the scroll
            // content holding every node.
            missionScrollView.localPosition = new Vector3(missionScrollView.localPosition.x, 0f, missionScrollView.localPosition.z);

            // ミッションノートの作成処理
            // ミッション数　-　((1以上フルページ数 * なので0ページ目の時にフル処理以下であれば除算できるように分岐) or 0ページ目))
            var num = _userMissionDataLst.Count - (SHOW_NODE_LIMIT * _showPage) >= 0 
                      ? SHOW_NODE_LIMIT : _userMissionDataLst.Count - SHOW_NODE_LIMIT * (_showPage - 1);

            // num is 8 on every page except the last, where it is the remainder. Example: with 17
            // rows, page 3 gives 17 - 24 < 0, so num = 17 - 16 = 1, and that row has index 16;
            // page 2 gives 17 - 16 >= 0, a full 8 rows starting at index 8.
            for (var i = 0; i < num; i++)
            {
                // Both branches compute i + 8 * (page - 1); page 1 is simply written out. For a
                // full page _missionNode must hold at least SHOW_NODE_LIMIT nodes.
                var missionData = _showPage == 1 ? _userMissionDataLst[0 + i] : _userMissionDataLst[i + SHOW_NODE_LIMIT * (_showPage - 1)];

                // ミッションノードの取得
                var tmpTransform = _missionNode[i].transform;
                // Nodes are reused across pages and rebuilds, so the parts below are set
                // explicitly for each row and not assumed from an earlier state.
                _missionNode[i].SetActive(true);

                // タイトル
                tmpTransform.transform.FindChild("Header/MissionTitle").gameObject.GetComponent<Text>().text = missionData.title;

                // 詳細
                tmpTransform.transform.FindChild("Content/Detil").gameObject.GetComponent<Text>().text = missionData.detail.ToString();

                // スタミナコスト
                var stamina = tmpTransform.transform.FindChild("Header/StaminaCost").gameObject.GetComponent<Text>();
                // Half stamina applies only to unlocked missions in half mode, and the orange
                // color marks the reduced cost. SetSelectMission makes the same half-or-full
                // choice when it charges.
                stamina.text = _isHalf && !missionData.isLock ? missionData.staminaHalf.ToString() : missionData.stamina.ToString();
                stamina.color = (_isHalf && !missionData.isLock ? CommonConst.ColorCodes.deepOrange : CommonConst.ColorCodes.black);

                // NEW Or CLEAR
                if (missionData.isNew)
                {
                    // NEW takes precedence over CLEAR, matching the sort, where new_flag wins.
                    tmpTransform.transform.FindChild("Header/NewFlg").gameObject.SetActive(true);
                    tmpTransform.transform.FindChild("Header/ClearFlg").gameObject.SetActive(false);
                }
                else if (missionData.isClear)
                {
                    tmpTransform.transform.FindChild("Header/NewFlg").gameObject.SetActive(false);
                    tmpTransform.transform.FindChild("Header/ClearFlg").gameObject.SetActive(true);
                }
                else
                {
                    tmpTransform.transform.FindChild("Header/NewFlg").gameObject.SetActive(false);
                    tmpTransform.transform.FindChild("Header/ClearFlg").gameObject.SetActive(false);
                }

                // The sprite is cleared and all rarity stars are hidden before the category sets
                // them, so nothing carries over from the row this node showed before.
                var image = tmpTransform.FindChild("Content/TargetGrid/TargetOyaji").gameObject.GetComponent<Image>();
                image.gameObject.SetActive(true);
                image.sprite = null;

                var rare = tmpTransform.transform.FindChild("Content/TargetGrid/Rare").gameObject;

                foreach (Transform star in rare.transform)
                {
                    star.gameObject.SetActive(false);
                }

                // 現在の選択中のクリア条件確認でターゲット表示処理
                switch (missionData.category)
                {
                    // オヤジの場合
                    case 0:
                        // Category 0 looks up the oyaji master by targetId and takes its sprite
                        // from _oyajiImgPool by graphicsEvolve, so the row needs a matching master
                        // and a matching pool entry. The first rare star children are then turned
                        // on; for example, rare 3 shows stars 0 to 2.
                        var oyaji = _oyajiDataLst.Find(local => local.id == missionData.targetId);
                        image.sprite = _oyajiImgPool[oyaji.graphicsEvolve];
                        tmpTransform.transform.FindChild("Content/TargetGrid/RareText").gameObject.SetActive(true);

                        for (int x = 0; x < oyaji.rare; x++)
                        {
                            rare.transform.GetChild(x).gameObject.SetActive(true);
                        }

                        break;

                    // ネット
                    case 1:
                        // Categories 1 and 2 load a fixed texture and hide the rarity label; any
                        // other category leaves the image active with no sprite.
                        CommonUtil.Instance.SetTexture(image, "Texture/Scene/mission_mob", Vector2.zero);
                        tmpTransform.transform.FindChild("Content/TargetGrid/RareText").gameObject.SetActive(false);
                        break;

                    // ゴミの場合
                    case 2:
                        CommonUtil.Instance.SetTexture(image, "Texture/Scene/mission_object", Vector2.zero);
                        tmpTransform.transform.FindChild("Content/TargetGrid/RareText").gameObject.SetActive(false);
                        break;
                }

                // ×（ターゲット量）
                var total = tmpTransform.FindChild("Content/TargetGrid/TargetNum").GetComponent<Text>();
                total.gameObject.SetActive(true);
                // The target count is always shown, prefixed with a multiplication sign.
                total.text = "× " + missionData.targetValue;

                // 開くボタン
                var openBtn = tmpTransform.transform.FindChild("Header/OpenBtn").gameObject.GetComponent<Button>();

                // 未開放状態
                if (missionData.isLock)
                {
                    // Locked rows cannot be opened and are tinted dark gray.
                    openBtn.interactable = false;
                    tmpTransform.GetComponent<Image>().color = CommonConst.ColorCodes.darkGray;
                }
                else
                {
                    // Unlocked rows get a white tint, an interactable open button, and a start
                    // handler wired below.
                    openBtn.interactable = true;
                    tmpTransform.GetComponent<Image>().color = CommonConst.ColorCodes.white;

                    // ミッション開始ボタンクリック時のイベント処理
                    var tmpButton = tmpTransform.FindChild("Content/Receipt/Button").gameObject.GetComponent<Button>();
                    // Nodes are reused, so earlier listeners are removed first; otherwise one
                    // click would start every mission this node has shown.
                    tmpButton.onClick.RemoveAllListeners();
                    // Copies this row's struct so the click handler passes the mission shown now.
                    var tmpMissionData = missionData;
                    tmpButton.onClick.AddListener(
                        () =>
                        {
                            SetSelectMission(tmpMissionData);
                        }
                    );
                }
            }

            // リソースロードバーの停止
            FadeBase.Instance.LoadingOn = false;

            // 端末依存問題のアップデート２
            Canvas.ForceUpdateCanvases();
        }

        /// <summary>
        /// 戦闘編集画面に遷移する処理
        /// </summary>
        /// <param name="missionData">SET対象のMissionNode</param>
        public void SetSelectMission(USER_MISSION_DATA missionData)
        {
            AudioManager.Instance.Play("SE_ok_button");

            // now_stamina and total_stamina come from the header's user state and are compared
            // against the same half-or-full cost shown on the row.
            var userData = HeaderManager.GetUserState();

            int staminaCost = _isHalf ? missionData.staminaHalf : missionData.stamina;
            // Being left with zero stamina after paying still passes. Example: now 10 and cost 10
            // give 0, so the deck editor opens.
            if (Convert.ToInt32(userData["now_stamina"]) - staminaCost >= 0)
            {
                // The back button stays hidden while the deck editor is open.
                _backBtn.gameObject.SetActive(false);
                // Opening the editor stores the mission id in the static _selectMission and fills
                // the map name and image from the map master whose id matches the mission's mapId.
                _deckEditPopUp.SetActive (true);
                WindowBase.WindowAppearanceAnim(_deckEditPopUp);

                // 開くをクリックされたミッションのID格納
                _selectMission = missionData.id;

                // 選択状態で渡すマップ情報を取得
                var mapMasterData = _mapMasterDataLst.Find(localData => localData.id == missionData.mapId);

                // 選択中マップ情報のセット
                _selectMapName.text = mapMasterData.name;

                // マップ画像は普通にリソースDLからの格納
                StartCoroutine(new LoadAssetBundle().LoadResources(CommonConst.ASSET_BUNDLE_NAMES["MAP_SS"], mapMasterData.selectGraphics, _selectMapImage));
            }
            else
            {
                // Current stamina is too low. If even the total is below the cost, only a caution
                // is shown; otherwise the player is offered a stamina purchase.
                if (Convert.ToInt32(userData["total_stamina"]) < staminaCost)
                {
                    CommonUtil.Instance.ShowMsgPop(MsgConst.CAUTION_MSG[15]);
                }
                else
                {
                    // スタミナを何が何でも回復させる処理
                    GameObject msgPop = null;

                    // msgPop is declared before the call so the confirm handler can destroy the
                    // popup it belongs to. The message has the player's current girly value
                    // appended.
                    msgPop = CommonUtil.Instance.ShowMsgPop(MsgConst.CAUTION_MSG[(int)CommonConst.CAUTION_MSG_TYPE.STAMINA_MSG] + HeaderManager.GetUserState()["girly"], 35, true,
                        new Action(
                        () =>
                        {
                            Destroy(msgPop);

                            // スタミナ回復の購入を行う
                            IDictionary missionPost = new Dictionary<string, object>() {
                                {"user_id", PlayerPrefs.GetString("user_id")},
                                {"shop_id", 300},
                                {"num", 1},
                            };

                            // Buys one unit of shop item 300; the result is handled in
                            // CallBackRetryData.
                            ApiModule.ModuleInstance.AccessStart(new ApiRequest(ApiConfig.SHOP_BUY_DATA, missionPost, CallBackRetryData));
                        }));

                }
            }

            // Clears the dictionary that GetUserState returned, once its stamina values have been
            // read.
            userData.Clear();
        }

        /// <summary>ガーリーボタンを回復させるリトライ</summary>
        public IEnumerator CallBackRetryData(IDictionary receiveData)
        {
            // A response without buy_result is ignored.
            if (CommonUtil.IsEmpty(receiveData, "buy_result"))
            {
                yield break;
            }

            // buy_result is cast directly to bool, so it must arrive as a boolean. On success the
            // header data is reloaded and local push 0 is cancelled; nothing here reopens the deck
            // editor.
            if ((bool)receiveData["buy_result"])
            {
               HeaderManager.ReLoadUserData();
                
                // 購入が成功したらローカルプッシュをキャンセルする
                System.LocalNotificationController.cancelLocalPush(0);
            }
            else
            {
                // A failed purchase only shows the not-enough-girly caution.
                CommonUtil.Instance.ShowMsgPop(MsgConst.CAUTION_MSG[(int)CommonConst.CAUTION_MSG_TYPE.NOT_ENOUGH_GIRLY]);
            }
        }
    }
}
