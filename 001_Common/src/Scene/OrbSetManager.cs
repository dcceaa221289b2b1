/*
 * Drives the screen for choosing five orbs, one per slot, from the orbs a user owns. Start
 * requests the owned-orb list, and its callback requests the saved slot layout. That second
 * callback loads sprites, fills the slots through SetOrb(List, List) and builds the first list
 * with SortOrbList. Tab, sort, set and reset actions all run SortOrbList again, which rebuilds
 * _userOrbList from the stored response. It loads missing sprites through LoadOrbAsset and then
 * recreates the scroll list in the ListCreate coroutine. SubmitOrbOrganization sends the five slot
 * ids to the server, and its callback either moves to the puzzle start scene or shows an error
 * popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Common;
using Common.DataAccess;

namespace Scene
{
    /// <summary>
    /// Keeps all screen state in fields that many handlers share. _selectElement is both the open
    /// tab and the slot that SetOrb(USER_ORB_DATA) and ResetOrb write to. _orbImgPool must already
    /// hold a sprite before ListCreate, ShowOrbDetail or either SetOrb overload looks it up,
    /// because the Dictionary indexer throws on a missing key.
    /// </summary>
    public class OrbSetManager : MonoBehaviour
    {
        /// <summary>
        /// Keys under which GameDataModule loads and returns the two master tables. Start loads
        /// both before any data arrives.
        /// </summary>
        private const string CSV_KEY_PUZZLE_ORB_MASTER = "Puzzle_OrbMaster";
        private const string CSV_KEY_PUZZLE_GROWTH_LIST = "Puzzle_OrbGrowthList";
        private const string SE_KEY_OK = "SE_ok_button";
        private const string SE_KEY_CANCEL = "SE_cancel";
        private const string SE_KEY_ORB_SET = "SE_puzzle_orbset";
        /// <summary>
        /// Field names read from and written to API payloads. user_id is also the PlayerPrefs key
        /// that holds the id sent with every request.
        /// </summary>
        private const string API_KEY_USER_ID = "user_id";
        private const string API_KEY_ORB_ID = "orb_id";
        private const string API_KEY_SHOP_ID = "shop_id";
        private const string API_KEY_NUM = "num";
        private const string API_KEY_SCORE = "score";
        private const string API_KEY_PLUS_SCORE = "plus_score";
        private const string API_KEY_LEVEL = "level";
        private const string API_KEY_PLUS = "plus";
        private const string API_KEY_EXP = "exp";
        private const string API_KEY_REQUIRED_EXP = "required_exp";
        private const string API_KEY_SET_FLG = "set_flg";
        /// <summary>
        /// Key of the array in the organization response. OrbOrganizationCollback reads its first
        /// five entries, one per slot.
        /// </summary>
        private const string API_KEY_SLATE_LIST = "SlateList";
        private const string API_KEY_ORB_ARRAY = "orb_array";
        private const string API_KEY_CODE = "code";
        private const string API_KEY_BUY_RESULT = "buy_result";

        /// <summary>
        /// Values match the index of each button in _sortBtnAry, because SortCategorySelect stores
        /// the button index directly as the category that CompareByID switches on.
        /// </summary>
        public enum SORT_CATEGORY
        {
            NONE = 0
            , RARE_DOWN = 1
            , RARE_UP = 2
        }

        /// <summary>
        /// RareConvert produces these values from master rarity strings. S_RARE and above turn on
        /// plasma effects, and only U_RARE turns on the aura.
        /// </summary>
        public enum RARE_CATEGORY
        {
            NORMAL = 1
            , RARE = 2
            , S_RARE = 3
            , U_RARE = 4
        }

        /// <summary>
        /// One owned orb as built by SortOrbList. It is a struct, so List.Find returns a copy, and
        /// a failed Find returns the default with orbId 0 and null strings.
        /// </summary>
        public struct USER_ORB_DATA
        {
            public int orbId;                    // 球ID
            public string name;                  // 球名前
            public int score;                    // スコア
            public int plusScore;                // 追加スコア
            public int level;                    // 現在のレベル
            public int plus;                     // 強化値
            public int nowExp;                   // 現在のEXP
            public int maxExp;                   // 最大EXP
            /// <summary>
            /// _userOrbList fills this from the server set_flg. The "set" label on each list button
            /// uses _selectOrbData instead.
            /// </summary>
            public int setFlg;                   // 0:セットされていない 1:セットされている
            public int rare;                     // N,R,SR,UR
            public string element;               // element灯 赤/緑/黄/青/紫/虹
            public string graphics;              // graphics
        }

        /// <summary>
        /// One of the five slots, wired in the inspector. It is a class, so code that writes
        /// through _selectOrbData[i] changes the shared slot object. An id of -1 means the slot is
        /// empty.
        /// </summary>
        [System.Serializable]
        public class SELECT_ORB_DATA
        {
            public int id;           // 球ID
            public Image img;        // 球画像
            public Text scoreTxt;    // 球スコア
            public Outline outline;
            public int baseScore;    // 基礎点
            public int plus;         // 追加点
            public int lv;           // レベル
            public ParticleSystem bubble;         // シャボン
            public ParticleSystem aura;           // オーラ
            public ParticleSystem plasma;         // プラズマ
            /// <summary>
            /// Saved visibility of this slot's effects. ShowOrbDetail writes these flags before
            /// hiding the effects, and AuraInit reads them back.
            /// </summary>
            public bool isAuraShow;    // オーラ表示する？
            public bool isPlasmaShow;  // プラズマ表示する？
        }

        /// <summary>
        /// Empty-slot sprite names keyed by slot index 0–4. They are used for slots whose id is -1,
        /// and every SortOrbList load request appends all five of them.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, string> DEF_ORB_LIST = new System.Collections.Generic.Dictionary<int, string>()
        {
            { 0, "puzzle_00_D" }
            , { 1, "puzzle_01_D" }
            , { 2, "puzzle_02_D" }
            , { 3, "puzzle_03_D" }
            , { 4, "puzzle_04_D" }
        };
        /// <summary>
        /// Master rows, which Start fills from GameDataModule. The growth list's Count also serves
        /// as the maximum level.
        /// </summary>
        private List<PuzzleOrbMaster> _puzzleOrbMastLst = new List<PuzzleOrbMaster>();
        private List<PuzzleOrbGrowthMaster> _puzzleGrowthMastLst = new List<PuzzleOrbGrowthMaster>();
        /// <summary>
        /// Raw owned-orb response, keyed by the per-element array names that ElementKeySelect
        /// returns. SortOrbList reads it on every rebuild, so it must be set before any list or
        /// sort action runs.
        /// </summary>
        private IDictionary _userReciveOrbListData = null;
        /// <summary>
        /// Plasma objects of list buttons with rarity S_RARE or above. PlasmaListInit toggles them
        /// so they can be hidden behind popups.
        /// </summary>
        private List<GameObject> _plasmaList = new List<GameObject>();
        /// <summary>
        /// Sprites keyed by sprite name. Lookups use the graphics value from the master data, so
        /// bundle sprite names must equal those values.
        /// </summary>
        private Dictionary<string, Sprite> _orbImgPool = new Dictionary<string, Sprite>();
        /// <summary>
        /// Marks, per tab, whether sprites for that tab have been requested. Once it is set,
        /// LoadOrbAsset skips the bundle and calls back at once.
        /// </summary>
        private bool[] _tabLoadedFlg = new bool[5];
        private List<USER_ORB_DATA> _userOrbList = new List<USER_ORB_DATA>();
        /// <summary>
        /// Category picked in the sort popup. It is applied by CompareByID during the next rebuild,
        /// whatever path starts that rebuild.
        /// </summary>
        private int _selectSortCategory = 0;
        /// <summary>
        /// Five slots, indexed like the tabs. Several loops assume at least five entries.
        /// </summary>
        [SerializeField]
        private List<SELECT_ORB_DATA> _selectOrbData = new List<SELECT_ORB_DATA>();
        /// <summary>
        /// Open tab, 0–4. Element array 5 is always merged into the list as well, so it is never a
        /// tab of its own.
        /// </summary>
        private int _selectElement = 0;
        /// <summary>
        /// Category applied by the last finished rebuild. It is -1 until the first rebuild
        /// finishes, so a popup opened earlier highlights no button.
        /// </summary>
        private int _submitSortCategory = -1;
        private GameObject _indicator = null;
        /// <summary>
        /// Becomes true when chapter 2 of the tutorial starts, and nothing here sets it back. While
        /// true, SetOrb stops the pointer and the screen-load SetOrb skips the bubble effect.
        /// </summary>
        private bool _isTutorial = false;
        [SerializeField]
        private List<PuzzleTutorialPopManager.PUZZLE_TUTORIAL> _tutorialData2 = new List<PuzzleTutorialPopManager.PUZZLE_TUTORIAL>();
        /// <summary>
        /// Pointer settings shared with the ShowPointer coroutine. Setting run to false in SetOrb
        /// is what stops that pointer.
        /// </summary>
        private CommonUtil.PointerOption _option = new CommonUtil.PointerOption();
        [SerializeField]
        private Button[] _sortBtnAry;
        [SerializeField]
        private GameObject _sortPopup = null;
        [SerializeField]
        private Button[] _tabList = new Button[5];
        [SerializeField]
        private Image[] _tabBGList = new Image[5];
        [SerializeField]
        private Button _orbBtn = null;
        [SerializeField]
        private GameObject _orbScrollView = null;
        [SerializeField]
        private Sprite _nullImg = null;
        [SerializeField]
        private GameObject _orbSetPopup = null;
        [SerializeField]
        private Image _orbDetailImg = null;
        [SerializeField]
        private Text _orbName = null;
        [SerializeField]
        private Image[] _orbRareGrid = new Image[5];
        [SerializeField]
        private Text _orbLevel = null;
        [SerializeField]
        private Text _orbScore = null;
        [SerializeField]
        private Text _orbExp = null;
        [SerializeField]
        private Image _orbExpBar = null;
        [SerializeField]
        private Text _orbExpTxt = null;
        [SerializeField]
        private Button _setButton = null;
        [SerializeField]
        private GameObject _mask = null;
        [SerializeField]
        private PuzzleTutorialPopManager _tutorialPop = null;
        [SerializeField]
        private GameObject _shellMask = null;

        /// <summary>
        /// Loading is turned on here and turned off at the end of Start.
        /// </summary>
        private void Awake()
        {
            FadeBase.Instance.LoadingOn = true;
        }

        /// <summary>
        /// Use this for initialization
        /// </summary>
        void Start()
        {
            // Registers Destoracter to run before a scene transition, so this object deactivates
            // and destroys itself before the fade.
            FadeBase.Instance.SetBeforeTransitionAction(Destoracter);
            // Clears the per-tab load flags so that the first visit to each tab requests its
            // sprites.
            for (int i = 0; i < this._tabLoadedFlg.Length; ++i)
            {
                this._tabLoadedFlg[i] = false;
            }

            // マスタデータロード
            GameDataModule.LoadData<PuzzleOrbGrowthMaster>(CSV_KEY_PUZZLE_GROWTH_LIST);
            // Both tables are loaded before their lists are read. GetExp also queries the growth
            // table through GameDataModule.Find.
            GameDataModule.LoadData<PuzzleOrbMaster>(CSV_KEY_PUZZLE_ORB_MASTER);
            this._puzzleOrbMastLst = GameDataModule.GetData<PuzzleOrbMaster>(CSV_KEY_PUZZLE_ORB_MASTER);
            this._puzzleGrowthMastLst = GameDataModule.GetData<PuzzleOrbGrowthMaster>(CSV_KEY_PUZZLE_GROWTH_LIST);

            // The chain starts here. The owned-orb list comes first, and its callback then asks
            // for the slot layout, so the layout callback can rely on _userReciveOrbListData being
            // set.
            IDictionary sendData = new Dictionary<string, object>()
            {
                { API_KEY_USER_ID, PlayerPrefs.GetString(API_KEY_USER_ID) }
            };
            ApiAccess.ApiRequest request = new ApiAccess.ApiRequest(ApiAccess.ApiConfig.PUZZLE_ORB_LIST, sendData, GetOrbListCallback);
            ApiAccess.ApiModule.ModuleInstance.AccessStart(request);

            // Started by name so the text cycle runs for the lifetime of this object. It begins
            // with the inspector values of the slots until the layout arrives.
            StartCoroutine("ShowSetOrbDetail");

            // チュートリアル
            Tutorial();

            FadeBase.Instance.LoadingOn = false;
        }

        /// <summary>
        /// 球一覧取得コールバック
        /// </summary>
        /// <param name="receiveData"></param>
        private IEnumerator GetOrbListCallback(IDictionary receiveData)
        {
            // Keeps the whole response. Every later rebuild reads from it instead of asking the
            // server again.
            _userReciveOrbListData = receiveData;

            IDictionary post = new Dictionary<string, object>()
            {
                { API_KEY_USER_ID, PlayerPrefs.GetString(API_KEY_USER_ID) }
            };
            // The layout is requested only after the orb list is stored, because its callback runs
            // SortOrbList, which indexes _userReciveOrbListData.
            ApiAccess.ApiRequest request = new ApiAccess.ApiRequest(ApiAccess.ApiConfig.ORB_ORGANIZATION, post, OrbOrganizationCollback);
            ApiAccess.ApiModule.ModuleInstance.AccessStart(request);

            yield break;
        }

        #region SortPopup
        /// <summary>
        /// ソート表示処理
        /// </summary>
        public void ShowSortPopup()
        {
            // Hides list plasma, which otherwise shows above the popup.
            this.PlasmaListInit(false);
            this._sortPopup.SetActive(true);
            this._mask.SetActive(true);
            WindowBase.WindowAppearanceAnim(this._sortPopup, null);
            // Resets the highlight and the pending choice to the last applied category. A choice
            // the user made but never applied therefore does not carry over.
            this.SortCategorySelect(this._submitSortCategory);
        }

        /// <summary>
        /// ソート選択（ボタン）
        /// </summary>
        /// <param name="btnId"></param>
        public void SortCategorySelect(int btnId)
        {
            // Darkens only the button whose index equals btnId. A btnId of -1 leaves every button
            // at full brightness.
            for (int idx = 0; idx < this._sortBtnAry.Length; ++idx)
            {
                this._sortBtnAry[idx].image.color = (btnId == idx) ? new Color(0.3f, 0.3f, 0.3f) : new Color(1f, 1f, 1f);
            }
            // Stored as a pending choice only. SortOrbList applies it and then copies it to
            // _submitSortCategory.
            this._selectSortCategory = btnId;
        }

        /// <summary>
        /// ソート発動
        /// </summary>
        public void SortOrbList()
        {
            // 5つの稲妻セットされた球データ格納（もし手持ちにあったら置き換える）
            for (int i = 0; i < 5; ++i)
            {
                // Refreshes score, plus and level for slot i from element array i first. For
                // example, slot 2 is searched in "Element_2_OrbArray". Here plus takes the server
                // plus_score, not the plus field.
                IList slateList = this._userReciveOrbListData[ElementKeySelect(i)] as IList;
                for (int j = 0; j < slateList.Count; ++j)
                {
                    IDictionary slateData = slateList[j] as IDictionary;
                    if (this._selectOrbData[i].id == System.Convert.ToInt32(slateData[API_KEY_ORB_ID]))
                    {
                        this._selectOrbData[i].baseScore = System.Convert.ToInt32(slateData[API_KEY_SCORE]);
                        this._selectOrbData[i].plus = System.Convert.ToInt32(slateData[API_KEY_PLUS_SCORE]);
                        this._selectOrbData[i].lv = System.Convert.ToInt32(slateData[API_KEY_LEVEL]);
                        break;
                    }
                }
                // Runs even when the first search found a match, so a match in array 5 overwrites
                // the values from the element array.
                IList voidList = this._userReciveOrbListData[ElementKeySelect(5)] as IList;
                for (int j = 0; j < voidList.Count; ++j)
                {
                    IDictionary voidData = voidList[j] as IDictionary;
                    if (this._selectOrbData[i].id == System.Convert.ToInt32(voidData[API_KEY_ORB_ID]))
                    {
                        this._selectOrbData[i].baseScore = System.Convert.ToInt32(voidData[API_KEY_SCORE]);
                        this._selectOrbData[i].plus = System.Convert.ToInt32(voidData[API_KEY_PLUS_SCORE]);
                        this._selectOrbData[i].lv = System.Convert.ToInt32(voidData[API_KEY_LEVEL]);
                        break;
                    }
                }
            }

            // The list is rebuilt from scratch on every call, so slot changes made by SetOrb or
            // ResetOrb show up in the labels.
            this._userOrbList.Clear();

            // Merges the open tab's array with array 5. Orbs in array 5 therefore appear under
            // every tab, after the tab's own orbs and before sorting.
            IList targetElementOrbLst = this._userReciveOrbListData[ElementKeySelect(this._selectElement)] as IList;
            IList allElementOrbList = this._userReciveOrbListData[ElementKeySelect(5)] as IList;
            List<IList> orbLists = new List<IList>() { targetElementOrbLst, allElementOrbList };
            List<string> orbImgList = new List<string>();
            for (int idx = 0; idx < orbLists.Count; ++idx)
            {
                foreach (IDictionary data in orbLists[idx])
                {
                    // The orb must exist in the master list, because the name, rarity, element and
                    // graphics all come from the matching row.
                    PuzzleOrbMaster orbData = this._puzzleOrbMastLst.Find(local => local.id == System.Convert.ToInt32(data[API_KEY_ORB_ID]));
                    USER_ORB_DATA oDat = new USER_ORB_DATA();
                    oDat.orbId = System.Convert.ToInt32(data[API_KEY_ORB_ID]);
                    oDat.name = orbData.name;
                    oDat.score = System.Convert.ToInt32(data[API_KEY_SCORE]);
                    oDat.plusScore = System.Convert.ToInt32(data[API_KEY_PLUS_SCORE]);
                    oDat.level = System.Convert.ToInt32(data[API_KEY_LEVEL]);
                    oDat.plus = System.Convert.ToInt32(data[API_KEY_PLUS]);
                    // Server exp appears to be a running total. Subtracting the level's table
                    // value leaves progress within the level. For example, exp 1500 minus a table
                    // value of 1200 gives nowExp 300.
                    oDat.nowExp = System.Convert.ToInt32(data[API_KEY_EXP]) - this.GetExp(oDat.level, RareConvert(orbData.rare), false);
                    // Required exp for the current level. With nowExp 300 and maxExp 500, the
                    // detail popup shows 200 to next level and a bar at 0.6.
                    oDat.maxExp = this.GetExp(oDat.level, RareConvert(orbData.rare), true);
                    oDat.setFlg = System.Convert.ToInt32(data[API_KEY_SET_FLG]);
                    oDat.rare = RareConvert(orbData.rare);
                    oDat.element = this.ElementConvertToString(orbData.element);
                    oDat.graphics = orbData.graphics;

                    this._userOrbList.Add(oDat);

                    // 画像が未ロードだったらロード予定リストに追加
                    if (!orbImgList.Contains(oDat.graphics))
                    {
                        // Each graphics name is requested once, even when several orbs share it.
                        orbImgList.Add(oDat.graphics);
                    }
                }
            }
            // 空球画像もロードリスト追加
            for (int catIdx = 0; catIdx < DEF_ORB_LIST.Count; ++catIdx)
            {
                // The five empty-slot sprites are always added so that ResetOrb and the empty
                // slots have something to show. These names are not checked for duplicates.
                orbImgList.Add(DEF_ORB_LIST[catIdx]);
            }

            // Sorting and list creation wait for the sprites, because ListCreate reads every
            // graphics name from _orbImgPool.
            this.LoadOrbAsset(orbImgList, () =>
            {
                // List.Sort is not stable, but ties never reach it, because CompareByID breaks
                // every tie by orbId.
                this._userOrbList.Sort(CompareByID);
                // Applies the pending choice, so the next ShowSortPopup highlights this category.
                this._submitSortCategory = this._selectSortCategory;
                WindowBase.WindowDeleteAnim(this._sortPopup, null, false);
                CommonUtil.Instance.DelChild(this._orbScrollView);
                // ListCreate finishes by hiding the mask and removing the indicator that
                // ListChange showed.
                StartCoroutine("ListCreate");
                // Tab 0 is excluded here because OrbOrganizationCollback marks it, after its own
                // load request.
                if (this._selectElement != 0)
                {
                    this._tabLoadedFlg[this._selectElement] = true;
                }
            });
        }

        /// <summary>
        /// Maps 0–5 to response keys, and any other value to an empty string. Tabs use 0–4, and 5
        /// is the array shared by all tabs.
        /// </summary>
        private string ElementKeySelect(int element)
        {
            switch (element)
            {
                case 0: return "Element_0_OrbArray";
                case 1: return "Element_1_OrbArray";
                case 2: return "Element_2_OrbArray";
                case 3: return "Element_3_OrbArray";
                case 4: return "Element_4_OrbArray";
                case 5: return "Element_5_OrbArray";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Returns a negative, zero or positive value for List.Sort. Any category outside the enum
        /// returns 0 and leaves the order to Sort.
        /// </summary>
        private int CompareByID(USER_ORB_DATA front, USER_ORB_DATA back)
        {
            int result = 0;
            switch ((SORT_CATEGORY)this._selectSortCategory)
            {
                case SORT_CATEGORY.NONE:    // 指定なし（マスタ順）
                    result = front.orbId - back.orbId;
                    break;
                case SORT_CATEGORY.RARE_UP: // レアリティ：昇順
                    // Ascending by rarity. For example, rare 1 id 9 before rare 3 id 2. Equal
                    // rarity falls back to ascending orbId.
                    result = (front.rare - back.rare == 0) ? front.orbId - back.orbId : front.rare - back.rare;
                    break;
                case SORT_CATEGORY.RARE_DOWN:   // レアリティ：降順
                    // Descending by rarity. For front rare 3 id 10 and back rare 1 id 5, back.rare
                    // minus front.rare is -2, so id 10 comes first. Ties still go by ascending id.
                    result = (back.rare - front.rare == 0) ? front.orbId - back.orbId : back.rare - front.rare;
                    break;
            }

            return result;
        }
        #endregion

        #region OrbList
        /// <summary>
        /// 球リスト変更
        /// </summary>
        /// <param name="element"></param>
        public void ListChange(int element)
        {
            // The mask and indicator stay up until the ListCreate started by SortOrbList finishes.
            this._mask.SetActive(true);
            CreateIndicator();
            AudioManager.Instance.Play(SE_KEY_OK, false, 0f, 0f);

            this._selectElement = element;
            // The open tab is disabled and its background moved to the end of its siblings so it
            // draws on top. Every other tab becomes clickable again.
            for (int i = 0; i < this._tabList.Length; ++i)
            {
                if (i == this._selectElement)
                {
                    this._tabList[i].interactable = false;
                    this._tabBGList[i].transform.SetAsLastSibling();
                }
                else
                {
                    this._tabList[i].interactable = true;
                }
            }
            // Rebuilds for the new tab. LoadOrbAsset reaches the bundle only on the first visit to
            // that tab.
            this.SortOrbList();
        }

        /// <summary>
        /// 球リスト生成
        /// </summary>
        /// <returns></returns>
        private IEnumerator ListCreate()
        {
            // Old button objects were removed by DelChild before this ran, so only references are
            // dropped here.
            this._plasmaList.Clear();

            int createCnt = 0;
            for (int cnt = 0; cnt < this._userOrbList.Count; ++cnt)
            {
                Button orbBtn = CommonUtil.Instance.SetChild(this._orbScrollView, this._orbBtn.gameObject).GetComponent<Button>();

                // Throws if the graphics name is not in the pool. SortOrbList loads every listed
                // name before starting this coroutine.
                orbBtn.image.sprite = this._orbImgPool[this._userOrbList[cnt].graphics];
                // Shows the "set" label when any slot holds this orb id. The label does not depend
                // on the server set flag.
                orbBtn.transform.FindChild("SetTxt").gameObject.SetActive(this._selectOrbData.Find(local => local.id == this._userOrbList[cnt].orbId) != null);
                // The label shows the sum. For example, score 1200 and plusScore 300 give 1500.
                orbBtn.transform.FindChild("BaseNum").GetComponent<Text>().text = (this._userOrbList[cnt].score + this._userOrbList[cnt].plusScore).ToString();
                // S_RARE (3) and U_RARE (4) get plasma. Each plasma is recorded so PlasmaListInit
                // can hide it behind popups.
                if (this._userOrbList[cnt].rare >= (int)RARE_CATEGORY.S_RARE)
                {
                    GameObject plasma = orbBtn.transform.FindChild("Plasma").gameObject;
                    plasma.SetActive(true);
                    this._plasmaList.Add(plasma);
                }
                this.SetOrbEvent(this._userOrbList[cnt].orbId, orbBtn);

                // Yields one frame after every ten buttons. For example, 25 orbs build as 10, 10
                // and 5 across three frames, and the last 5 need no extra yield.
                if (++createCnt == 10)
                {   // 同時生成を制限 カッコ悪い処理にならないように毎フレーム10増やす
                    createCnt = 0;
                    yield return null;
                }
            }

            // Clears the input block and indicator only after the last button exists. ListChange
            // set both up.
            this._mask.SetActive(false);
            DeleteIndicator();
            yield break;
        }

        /// <summary>
        /// Clears runtime listeners before binding. orbId is a parameter, so each closure keeps its
        /// own id and not a shared loop variable.
        /// </summary>
        private void SetOrbEvent(int orbId, Button orb)
        {
            orb.onClick.RemoveAllListeners();
            orb.onClick.AddListener(() => { this.ShowOrbDetail(orbId); });
        }

        /// <summary>
        /// 球編成取得コールバック
        /// </summary>
        /// <param name="receiveData"></param>
        /// <returns></returns>
        private IEnumerator OrbOrganizationCollback(IDictionary receiveData)
        {
            // Does nothing when CommonUtil.IsEmpty reports no slate list. In that case the slots
            // and the list are never built.
            if (!CommonUtil.IsEmpty(receiveData, API_KEY_SLATE_LIST))
            {
                IList slateList = receiveData[API_KEY_SLATE_LIST] as IList;
                List<int> orbIdList = new List<int>();

                List<string> orbImgList = new List<string>();
                // Reads exactly five entries, one per slot, so the response must hold at least
                // five.
                for (int i = 0; i < 5; ++i)
                {
                    IDictionary data = slateList[i] as IDictionary;

                    // An id of -1 marks an empty slot. Those slots get the slot-indexed default
                    // image and keep -1 as their id.
                    if (System.Convert.ToInt32(data[API_KEY_ORB_ID]) != -1)
                    {
                        PuzzleOrbMaster orbData = this._puzzleOrbMastLst.Find(local => local.id == System.Convert.ToInt32(data[API_KEY_ORB_ID]));

                        orbIdList.Add(orbData.id);
                        orbImgList.Add(orbData.graphics);
                    }
                    else
                    {
                        orbIdList.Add(-1);
                        orbImgList.Add(DEF_ORB_LIST[i]);
                    }
                }

                // The slots are filled only after their sprites are pooled, because SetOrb looks
                // each one up. SortOrbList then builds the first list.
                this.LoadOrbAsset(orbImgList, () =>
                {
                    this.SetOrb(orbIdList, orbImgList);
                    this.SortOrbList();
                    // Set after SortOrbList has started its own load with the flag still false.
                    // Later rebuilds of tab 0 then skip the bundle.
                    this._tabLoadedFlg[0] = true;
                });
            }

            yield break;
        }
        #endregion

        #region OrbDetail
        /// <summary>
        /// 選択された球情報表示処理
        /// </summary>
        /// <param name="orbId"></param>
        private void ShowOrbDetail(int orbId)
        {
            // Hides list plasma and, further down, slot effects, so that nothing draws above the
            // popup. AuraInit and PlasmaListInit bring them back.
            this.PlasmaListInit(false);
            AudioManager.Instance.Play(SE_KEY_OK, false, 0f, 0f);
            this._orbSetPopup.SetActive(true);
            // The mask is enabled only when the opening animation calls back.
            WindowBase.WindowAppearanceAnim(this._orbSetPopup, () => { this._mask.SetActive(true); });

            // ポップアップの情報表示
            USER_ORB_DATA orbData = this._userOrbList.Find(local => local.orbId == orbId);
            // Appends the plus value when it is nonzero. For example, name "X" with plus 3 shows
            // "X+3".
            this._orbName.text = (orbData.plus != 0) ? (orbData.name + "+" + orbData.plus) : orbData.name;
            // Activates grid entries whose index is at most rare. For example, R (2) shows entries
            // 0, 1 and 2.
            for (int cnt = 0; cnt < this._orbRareGrid.Length; ++cnt)
            {
                this._orbRareGrid[cnt].gameObject.SetActive(cnt <= orbData.rare);
            }
            this._orbDetailImg.transform.FindChild("Plasma").gameObject.SetActive(orbData.rare >= (int)RARE_CATEGORY.S_RARE);
            this._orbDetailImg.sprite = this._orbImgPool[orbData.graphics];
            // "{0:#,0}" adds thousands separators. For example, 12345 becomes "12,345", and the
            // plus score follows in colored rich text.
            this._orbScore.text = ("基礎値：" + string.Format("{0:#,0}", orbData.score) + "<color=#F0f000FF> ( +" + string.Format("{0:#,0}", orbData.plusScore) + ")</color>").ToString();
            // Shows Max when the level equals the growth table's row count, which matches the
            // clamp in GetExp.
            this._orbLevel.text = (this._puzzleGrowthMastLst.Count != orbData.level) ? ("<color=#FF3C3CFF> レベル：" + orbData.level + "</color>") : "<color=#FF3C3CFF> レベル：Max</color>";
            this._orbExp.text = "次のレベルまで：" + string.Format("{0:#,0}", orbData.maxExp - orbData.nowExp);
            // The float cast keeps the division from being an integer division that would yield
            // only 0 or 1.
            this._orbExpBar.fillAmount = orbData.nowExp / (float)orbData.maxExp;
            this._orbExpTxt.text = string.Format("{0:#,0}", orbData.nowExp) + " / " + string.Format("{0:#,0}", orbData.maxExp);
            this._setButton.onClick.RemoveAllListeners();
            // Listeners are cleared first so that setting binds only the orb shown now. An orb
            // already in a slot leaves the button disabled with no listener.
            if (this._selectOrbData.Find(local => local.id == orbData.orbId) != null)
            {
                // 既にセットされている球
                this._setButton.interactable = false;
            }
            else
            {
                this._setButton.interactable = true;
                this._setButton.onClick.AddListener(() => { this.SetOrb(orbData); });
            }

            // オーラ・プラズマは一時的に非表示
            for (int cnt = 0; cnt < this._selectOrbData.Count; ++cnt)
            {
                // Saves each slot's effect visibility before hiding it, so AuraInit can restore
                // exactly what was showing.
                this._selectOrbData[cnt].isAuraShow = this._selectOrbData[cnt].aura.gameObject.activeSelf;
                this._selectOrbData[cnt].aura.gameObject.SetActive(false);
                this._selectOrbData[cnt].isPlasmaShow = this._selectOrbData[cnt].plasma.gameObject.activeSelf;
                this._selectOrbData[cnt].plasma.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Restores slot aura and plasma from the saved flags. It must follow a save, or it applies
        /// whatever the flags last held.
        /// </summary>
        public void AuraInit()
        {
            for (int cnt = 0; cnt < this._selectOrbData.Count; ++cnt)
            {
                this._selectOrbData[cnt].aura.gameObject.SetActive(this._selectOrbData[cnt].isAuraShow);
                this._selectOrbData[cnt].plasma.gameObject.SetActive(this._selectOrbData[cnt].isPlasmaShow);
            }
        }

        /// <summary>
        /// Shows or hides every plasma recorded by the last ListCreate.
        /// </summary>
        public void PlasmaListInit(bool show)
        {
            for (int cnt = 0; cnt < this._plasmaList.Count; ++cnt)
            {
                this._plasmaList[cnt].SetActive(show);
            }
        }

        /// <summary>
        /// ポップアップからの球をセット処理
        /// </summary>
        /// <param name="data"></param>
        private void SetOrb(USER_ORB_DATA data)
        {
            // During the tutorial, setting an orb ends the pointer coroutine through the shared
            // option and removes the shell mask.
            if (this._isTutorial)
            {
                _option.run = false;
                this._shellMask.SetActive(false);
            }

            // Restores the saved effects before this slot's effects are overwritten below.
            // Otherwise the other slots would stay hidden after the popup.
            this.AuraInit();
            AudioManager.Instance.Play(SE_KEY_ORB_SET, false, 0f, 0f);
            // Writes to the slot matching the open tab, so the tab decides which slot receives the
            // orb.
            this._selectOrbData[this._selectElement].id = data.orbId;
            this._selectOrbData[this._selectElement].img.sprite = this._orbImgPool[data.graphics];
            this._selectOrbData[this._selectElement].baseScore = data.score;
            this._selectOrbData[this._selectElement].plus = data.plus;
            this._selectOrbData[this._selectElement].lv = data.level;
            this._selectOrbData[this._selectElement].bubble.Play();

            // Rarity sets this slot's effects. SR and above show plasma, only UR shows the aura,
            // and the flags are saved together with the visibility.
            int rare = this._userOrbList.Find(local => local.orbId == data.orbId).rare;
            this._selectOrbData[this._selectElement].isPlasmaShow = rare >= (int)RARE_CATEGORY.S_RARE;
            this._selectOrbData[this._selectElement].plasma.gameObject.SetActive(rare >= (int)RARE_CATEGORY.S_RARE);

            this._selectOrbData[this._selectElement].isAuraShow = (int)RARE_CATEGORY.U_RARE == rare;
            this._selectOrbData[this._selectElement].aura.gameObject.SetActive((int)RARE_CATEGORY.U_RARE == rare);
            // Rebuilds the list so the "set" labels follow the new slot contents, and so the slot
            // scores are reread from the response.
            this.SortOrbList();

            // The popup is deactivated and the mask cleared only after the closing animation ends.
            WindowBase.WindowDeleteAnim(this._orbSetPopup, () =>
            {
                this._orbSetPopup.SetActive(false);
                this._mask.SetActive(false);
            }, false);

            AudioManager.Instance.Play(SE_KEY_OK, false, 0f, 0f);
        }

        /// <summary>
        /// 編成状況をセット（画面呼び出し時）
        /// </summary>
        /// <param name="id"></param>
        private void SetOrb(List<int> id, List<string> imgPath)
        {
            // Restores the saved effect states first. The loop below then sets each slot from its
            // rarity.
            this.AuraInit();
            for (int cnt = 0; cnt < id.Count; ++cnt)
            {
                this._selectOrbData[cnt].id = id[cnt];
                // Empty slots (-1) show _nullImg. Other slots need their sprite in the pool, which
                // OrbOrganizationCollback loaded.
                this._selectOrbData[cnt].img.sprite = (this._selectOrbData[cnt].id != -1) ? this._orbImgPool[imgPath[cnt]] : this._nullImg;
                // The bubble effect is skipped while the tutorial is active.
                if (!this._isTutorial)
                {
                    this._selectOrbData[cnt].bubble.Play();
                }

                int rare = this.RareConvert(this._puzzleOrbMastLst.Find(local => local.id == id[cnt]).rare);
                this._selectOrbData[cnt].isPlasmaShow = rare >= (int)RARE_CATEGORY.S_RARE;
                this._selectOrbData[cnt].isAuraShow = (int)RARE_CATEGORY.U_RARE == rare;
                this._selectOrbData[cnt].plasma.gameObject.SetActive(this._selectOrbData[cnt].isPlasmaShow);
                this._selectOrbData[cnt].aura.gameObject.SetActive(this._selectOrbData[cnt].isAuraShow);
            }
        }

        /// <summary>
        /// 球をリセット
        /// </summary>
        /// <param name="element"></param>
        public void ResetOrb(int element)
        {
            // Selecting the slot's tab comes first, so the list below and any later SetOrb target
            // this slot.
            AudioManager.Instance.Play(SE_KEY_CANCEL, false, 0f, 0f);
            this._selectElement = element;
            // An id of -1 marks the slot empty, which blanks its cycling text and is sent as-is on
            // submit.
            this._selectOrbData[element].id = -1;
            this._selectOrbData[element].img.sprite = this._nullImg;
            // baseScore is set to 100 and the aura is hidden. Plasma, plus and lv keep their
            // earlier values.
            this._selectOrbData[element].baseScore = 100;
            this._selectOrbData[element].aura.gameObject.SetActive(false);

            // Same tab switch as ListChange, but with no mask or indicator. ListCreate later still
            // hides the mask and calls DeleteIndicator.
            for (int i = 0; i < this._tabList.Length; ++i)
            {
                if (i == this._selectElement)
                {
                    this._tabList[i].interactable = false;
                    this._tabBGList[i].transform.SetAsLastSibling();
                }
                else
                {
                    this._tabList[i].interactable = true;
                }
            }
            // Rebuilds the list for the slot's tab, so the cleared orb's "set" label disappears.
            this.SortOrbList();
        }
        #endregion

        /// <summary>
        /// 球編成更新イベント
        /// </summary>
        /// <param name="scene"></param>
        public void SubmitOrbOrganization(int scene)
        {
            AudioManager.Instance.Play(SE_KEY_CANCEL, false, 0f, 0f);

            string cautionMsg = string.Empty;
            // Builds one warning line per slot whose id is below -1. For example, slot 2 with id
            // -2 adds message 203. Empty slots (-1) pass this check.
            for (int idx = 0; idx < this._selectOrbData.Count; ++idx)
            {
                if (this._selectOrbData[idx].id < -1)
                {
                    switch (idx)
                    {
                        case 0: cautionMsg += MsgConst.CAUTION_MSG[201] + "\n"; break;
                        case 1: cautionMsg += MsgConst.CAUTION_MSG[202] + "\n"; break;
                        case 2: cautionMsg += MsgConst.CAUTION_MSG[203] + "\n"; break;
                        case 3: cautionMsg += MsgConst.CAUTION_MSG[204] + "\n"; break;
                        case 4: cautionMsg += MsgConst.CAUTION_MSG[205] + "\n"; break;
                    }
                }
            }

            // Sends only when no slot failed. Each slot becomes one {orb_id: id} entry, in slot
            // order 0–4.
            if (cautionMsg.Equals(string.Empty))
            {
                IDictionary post = new Dictionary<string, object>()
                {
                    { API_KEY_USER_ID, PlayerPrefs.GetString(API_KEY_USER_ID) },
                    { 
                        API_KEY_ORB_ARRAY, new Dictionary<string, int>[] 
                        {
                            new Dictionary<string, int> { { API_KEY_ORB_ID, this._selectOrbData[0].id} },
                            new Dictionary<string, int> { { API_KEY_ORB_ID, this._selectOrbData[1].id} },
                            new Dictionary<string, int> { { API_KEY_ORB_ID, this._selectOrbData[2].id} },
                            new Dictionary<string, int> { { API_KEY_ORB_ID, this._selectOrbData[3].id} },
                            new Dictionary<string, int> { { API_KEY_ORB_ID, this._selectOrbData[4].id} }
                        }
                    }
                };
                ApiAccess.ApiModule.ModuleInstance.AccessStart(new ApiAccess.ApiRequest(ApiAccess.ApiConfig.ORB_ORGANIZATION_UPDATE, post, OrbOrganizationCallback));
            }
            else
            {
                // On a local failure, the slot messages are followed by message 206 and shown
                // under the failure title, and no request is sent.
                cautionMsg += MsgConst.CAUTION_MSG[206];
                CommonUtil.Instance.ShowMinigamePop(cautionMsg, "セット失敗");
            }
        }

        /// <summary>
        /// 球編成更新コールバック
        /// </summary>
        /// <param name="receiveData"></param>
        /// <returns></returns>
        private IEnumerator OrbOrganizationCallback(IDictionary receiveData)
        {
            string cautionMsg = string.Empty;
            // The server code picks the outcome. Codes 100–104 name the failing slot, since the
            // code minus 100 is the slot index, and map to messages 201–205.
            switch (System.Convert.ToInt32(receiveData[API_KEY_CODE]))
            {
                case 0:     // 成功
                    // Stops every slot effect and list plasma before the fade. PlasmaListInit runs
                    // once for each slot.
                    for (int cnt = 0; cnt < this._selectOrbData.Count; ++cnt)
                    {
                        this._selectOrbData[cnt].bubble.Stop();
                        this._selectOrbData[cnt].aura.gameObject.SetActive(false);
                        this._selectOrbData[cnt].plasma.gameObject.SetActive(false);
                        this.PlasmaListInit(false);
                    }
                    
                    // Stores the next scene in PlayerPrefs before fading into the puzzle start
                    // scene.
                    PlayerPrefs.SetInt("next_scene", (int)BaseBtnController.SCENES.PUZZLE_START);
                    PlayerPrefs.Save();
                    FadeBase.Instance.FadeInLoadLevel(Common.CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.PUZZLE_START], 1f);
                    FadeBase.Instance.FadeMake();
                    break;
                case 100:   // 穴セット不備
                    cautionMsg = Common.MsgConst.CAUTION_MSG[201];
                    break;
                case 101:   // 穴セット不備
                    cautionMsg = Common.MsgConst.CAUTION_MSG[202];
                    break;
                case 102:   // 穴セット不備
                    cautionMsg = Common.MsgConst.CAUTION_MSG[203];
                    break;
                case 103:   // 穴セット不備
                    cautionMsg = Common.MsgConst.CAUTION_MSG[204];
                    break;
                case 104:   // 穴セット不備
                    cautionMsg = Common.MsgConst.CAUTION_MSG[205];
                    break;
                // Code 105 shows message 207 without a title and returns early, so the 206 suffix
                // below is skipped. Any unlisted code shows nothing.
                case 105:   // 球所持不備
                    cautionMsg = Common.MsgConst.CAUTION_MSG[207];
                    CommonUtil.Instance.ShowMinigamePop(cautionMsg, string.Empty);
                    yield break;
            }

            // For codes 100–104 the slot message is followed by message 206 under the failure
            // title.
            if (!cautionMsg.Equals(string.Empty))
            {
                cautionMsg += "\n" + MsgConst.CAUTION_MSG[206];
                CommonUtil.Instance.ShowMinigamePop(cautionMsg, "セット失敗");
            }

            yield break;
        }

        /// <summary>
        /// セットされた球の情報表示を回します
        /// </summary>
        /// <returns></returns>
        private IEnumerator ShowSetOrbDetail()
        {
            // Endless loop: fade the slot labels out, switch the mode, fade in, then hold for one
            // second.
            int type = 0;   // 0: Score, 1: plus, 2:lv

            while (true)
            {
                // Fade-out steps alpha by 0.3 every 0.1 s: 1.0, 0.7, 0.4, about 0.1. The loop ends
                // once alpha drops below zero, near -0.2.
                float alpha = 1.0f; // 透明度
                while (alpha >= 0.0f)
                {
                    for (int idx = 0; idx < this._selectOrbData.Count; ++idx)
                    {
                        this._selectOrbData[idx].scoreTxt.color = new Color(this._selectOrbData[idx].scoreTxt.color.r, this._selectOrbData[idx].scoreTxt.color.g, this._selectOrbData[idx].scoreTxt.color.b, alpha);
                    }

                    alpha = (alpha == 0.0f) ? 1.0f : alpha - 0.3f;
                    yield return new WaitForSeconds(0.1f);
                }

                // Text changes while the labels are faded out. Empty slots (-1) get empty text in
                // every mode.
                for (int idx = 0; idx < this._selectOrbData.Count; ++idx)
                {
                    switch (type)
                    {
                        case 0:
                            // Mode 0 shows baseScore with a green outline. Mode 1 shows "(+plus)"
                            // in sky blue, and mode 2 shows "Lv." and the level in pink.
                            this._selectOrbData[idx].scoreTxt.text = (this._selectOrbData[idx].id != -1) ? this._selectOrbData[idx].baseScore.ToString() : string.Empty;
                            this._selectOrbData[idx].outline.effectColor = Common.CommonConst.ColorCodes.orbGreen;
                            break;
                        case 1:
                            this._selectOrbData[idx].scoreTxt.text = (this._selectOrbData[idx].id != -1) ? "(+" + this._selectOrbData[idx].plus.ToString() + ")" : string.Empty;
                            this._selectOrbData[idx].outline.effectColor = Common.CommonConst.ColorCodes.skyBlue;
                            break;
                        case 2:
                            this._selectOrbData[idx].scoreTxt.text = (this._selectOrbData[idx].id != -1) ? "Lv." + this._selectOrbData[idx].lv.ToString() : string.Empty;
                            this._selectOrbData[idx].outline.effectColor = Common.CommonConst.ColorCodes.pink;
                            break;
                    }
                }

                // Cycles 0, 1, 2, then back to 0.
                type = (type == 2) ? 0 : type + 1;

                // Fade-in starts from where fade-out stopped and climbs by 0.3 every 0.1 s until
                // alpha passes 1.0.
                while (alpha <= 1.0f)
                {
                    for (int idx = 0; idx < this._selectOrbData.Count; ++idx)
                    {
                        this._selectOrbData[idx].scoreTxt.color = new Color(this._selectOrbData[idx].scoreTxt.color.r, this._selectOrbData[idx].scoreTxt.color.g, this._selectOrbData[idx].scoreTxt.color.b, alpha);
                    }

                    alpha += 0.3f;
                    yield return new WaitForSeconds(0.1f);
                }

                yield return new WaitForSeconds(1.0f);
            }
        }

        #region Convert
        /// <summary>
        /// レベル毎の必須経験値を取得する
        /// </summary>
        /// <param name="level"></param>
        /// <param name="rare"></param>
        /// <returns></returns>
        private int GetExp(int level, int rare, bool isRequired)
        {
            // Returns 0 when rare matches no rarity, for example the -1 from RareConvert.
            int result = 0;
            // Caps level at the growth table's row count. For example, with 50 rows, level 60
            // reads row 50.
            level = (this._puzzleGrowthMastLst.Count <= level) ? this._puzzleGrowthMastLst.Count : level;
            PuzzleOrbGrowthMaster levelData = GameDataModule.Find<PuzzleOrbGrowthMaster>(CSV_KEY_PUZZLE_GROWTH_LIST, local => local.level == level);
            // isRequired picks the rarity's required-exp column. Otherwise it returns the table
            // column, which SortOrbList subtracts from total exp.
            switch (rare)
            {
                case (int)RARE_CATEGORY.NORMAL:
                    result = (isRequired) ? levelData.N_required_exp : levelData.N_table;
                    break;
                case (int)RARE_CATEGORY.RARE:
                    result = (isRequired) ? levelData.R_required_exp : levelData.R_table;
                    break;
                case (int)RARE_CATEGORY.S_RARE:
                    result = (isRequired) ? levelData.SR_required_exp : levelData.SR_table;
                    break;
                case (int)RARE_CATEGORY.U_RARE:
                    result = (isRequired) ? levelData.UR_required_exp : levelData.UR_table;
                    break;
            }

            return result;
        }

        /// <summary>
        /// 入力されたレア文字を変換して返却
        /// </summary>
        /// <param name="rareTxt"></param>
        /// <returns></returns>
        private int RareConvert(string rareTxt)
        {
            // N, R, SR and UR map to 1–4. Any other string gives -1, which GetExp treats as 0 exp
            // and which never triggers effects.
            int result = -1;
            switch (rareTxt)
            {
                case "N":
                    result = (int)RARE_CATEGORY.NORMAL;
                    break;
                case "R":
                    result = (int)RARE_CATEGORY.RARE;
                    break;
                case "SR":
                    result = (int)RARE_CATEGORY.S_RARE;
                    break;
                case "UR":
                    result = (int)RARE_CATEGORY.U_RARE;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Maps element codes 0–5 to one-character colour names. Code 1 maps to yellow and code 2
        /// to green, and any other code gives an empty string.
        /// </summary>
        private string ElementConvertToString(int element)
        {
            string result = string.Empty;
            switch (element)
            {
                case 0: result = "赤"; break;
                case 2: result = "緑"; break;
                case 1: result = "黄"; break;
                case 3: result = "青"; break;
                case 4: result = "紫"; break;
                case 5: result = "虹"; break;
            }
            return result;
        }
        #endregion

        /// <summary>
        /// 球画像をAssetBundleからロード
        /// </summary>
        /// <param name="nameList"></param>
        private void LoadOrbAsset(List<string> nameList, System.Action callback)
        {
            // The check is per open tab, not per name. Once a tab is marked, names passed for it
            // are not loaded again.
            if (!this._tabLoadedFlg[this._selectElement])
            {
                // Requests every name from the orb bundle. Only non-null sprites whose names are
                // not yet pooled are added, so duplicates in nameList are harmless.
                CommonUtil.Instance.GetAssetSprite(Common.CommonConst.ASSET_BUNDLE_NAMES["PUZZLE_ORB"], nameList, (sprites) =>
                {
                    foreach (Sprite sprite in sprites)
                    {
                        if (sprite != null && !this._orbImgPool.ContainsKey(sprite.name))
                        {
                            this._orbImgPool.Add(sprite.name, sprite);
                        }
                    }
                    callback();
                });
            }
            else
            {
                // Runs the callback at once, without waiting for the bundle.
                callback();
            }
        }

        #region チュートリアル
        /// <summary>
        /// チュートリアル表記イベント
        /// </summary>
        public void HelpBtn()
        {
            // Replays chapter 2 as a redisplay, which leaves the stored tutorial progress and the
            // pointer untouched.
            this.Tutorial(true, Common.CommonConst.PUZZLE_TUTORIAL.TUTORIAL_CHAP_2);
            this.PlasmaListInit(false);
        }

        /// <summary>
        /// チュートリアル遷移用
        /// </summary>
        private void Tutorial(bool isRedisplay = false, Common.CommonConst.PUZZLE_TUTORIAL chap = Common.CommonConst.PUZZLE_TUTORIAL.TUTORIAL_CHAP_NONE)
        {
            // Slot effects stay hidden while the tutorial popup is open. The popup's callback
            // restores them.
            for (int i = 0; i < this._selectOrbData.Count; ++i)
            {
                this._selectOrbData[i].aura.gameObject.SetActive(false);
                this._selectOrbData[i].plasma.gameObject.SetActive(false);
            }

            // A redisplay uses the chapter it was given. Otherwise the saved progress is read, and
            // a missing key reads as 0, which matches no case.
            int nowChapter = (isRedisplay) ? (int)chap : PlayerPrefs.GetInt("puzzle_tutorial");
            // 99 marks the tutorial as finished, so nothing opens.
            if (99 == nowChapter)
            {   // チュートリアル終了
                return;
            }

            switch (nowChapter)
            {
                // チュートリアル開始
                case (int)Common.CommonConst.PUZZLE_TUTORIAL.TUTORIAL_CHAP_2:
                    // Set before the popup opens, so SetOrb and the screen-load SetOrb act in
                    // tutorial mode from now on.
                    this._isTutorial = true;
                    this._tutorialPop.PuzzleTutorialInit(this._tutorialData2, () =>
                    {
                        // Runs when the tutorial popup finishes. It brings back slot effects and
                        // list plasma.
                        this.AuraInit();
                        this.PlasmaListInit(true);
                        // Only the first run shows the pointer at a fixed spot and the shell mask,
                        // and advances the saved chapter by one. HelpBtn replays skip this.
                        if (!isRedisplay)
                        {
                            this._option.parent = base.gameObject;
                            this._option.angle = 110;
                            this._option.pos = new Vector3(-330, 250, 0);
                            StartCoroutine(CommonUtil.Instance.ShowPointer(this._option));
                            this._shellMask.SetActive(true);

                            PlayerPrefs.SetInt("puzzle_tutorial", nowChapter + 1);
                        }
                    });
                    break;

                default: break;
            }
        }
        #endregion

        /// <summary>
        /// Deactivates before Destroy, so the screen disappears within the current frame, before
        /// the end-of-frame destruction.
        /// </summary>
        private void Destoracter()
        {
            base.gameObject.SetActive(false);
            Destroy(base.gameObject);
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        void OnDestroy()
        {
            // Resets audio, empties the lists and pools, and clears the response dictionary when
            // it exists.
            AudioManager.Instance.AudioReset();
            this._puzzleOrbMastLst.Clear();
            this._puzzleGrowthMastLst.Clear();
            this._orbImgPool.Clear();
            this._selectOrbData.Clear();
            if (this._userReciveOrbListData != null)
            {
                this._userReciveOrbListData.Clear();
            }
            this._userOrbList.Clear();

            // Drops the inspector references, and _plasmaList with them.
            this._orbBtn = null;
            this._sortBtnAry = null;
            this._sortPopup = null;
            this._orbScrollView = null;
            this._orbSetPopup = null;
            this._orbDetailImg = null;
            this._orbName = null;
            this._orbRareGrid = null;
            this._orbLevel = null;
            this._orbScore = null;
            this._orbExp = null;
            this._orbExpBar = null;
            this._setButton = null;
            this._mask = null;
            this._tabList = null;
            this._orbExpTxt = null;
            this._tabBGList = null;
            this._plasmaList = null;
            this._shellMask = null;
        }

        #region Indicator
        /// <summary>
        /// インディケータ生成
        /// </summary>
        private void CreateIndicator()
        {
            // Reuses an existing indicator by reactivating it. Otherwise it builds a new one from
            // Resources.
            if (null == this._indicator)
            {
                // The indicator goes under "OverlayUI" when that object exists, and under this
                // object otherwise.
                GameObject parent = GameObject.Find("OverlayUI");
                if (null == parent)
                {
                    parent = base.gameObject;
                }

                // Resets local position and scale after reparenting so that the indicator sits
                // centered at its normal size under the new parent.
                this._indicator = Instantiate(Resources.Load("Prefab/UI/Common/Indicator")) as GameObject;
                this._indicator.transform.SetParent(parent.transform);
                this._indicator.transform.localPosition = Vector3.zero;
                this._indicator.transform.localScale = Vector3.one;
            }
            else
            {
                this._indicator.SetActive(true);
            }

            // The animation restarts on every call, whether the indicator was reused or created.
            this._indicator.GetComponent<IndicatorController>().StartAnimation();
        }

        /// <summary>
        /// インディケータ削除
        /// </summary>
        private void DeleteIndicator()
        {
            // Destroys the indicator and clears the field, so the next CreateIndicator creates a
            // new one instead of reactivating this one.
            if (null != this._indicator)
            {
                Destroy(this._indicator);
                this._indicator = null;
            }
        }
        #endregion
    }
}
