/*
 * Drives a picture-book screen for oyaji entries. Start loads the master CSV data and the sprite
 * pools, LoadCheck waits for asset bundle downloads, then home_data is requested and
 * OyajiFirstPutSetting builds a sortable thumbnail list from the response. Tapping a thumbnail or
 * swiping selects an entry, and SetOyajiDetail fills the detail popup from the master row and the
 * user's row: favorites, rarity, voice lines and a set/remove button. Placing, moving or removing
 * an entry posts ARRANGE_OUT_OYAJI, and its callback requests home_data again so the user data and
 * detail page refresh. The selected id, the zero-based floor index, the user data list and _isSet
 * are state shared across these paths.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using Common.DataAccess;
using Common;
using ApiAccess;

namespace Scene
{
    /// <summary>
    /// おやじ図鑑制御クラス
    /// </summary>
    public class PictureBookManager : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        ///<summary>
        /// ソートの種類
        ///</summary>
        enum SORT_CATEGORY
        {
            /// <summary>
            /// Member order matters: SortCategorySelect maps button index 0–3 to these members in
            /// this order, and each member's integer value indexes _sortCategory to pick the
            /// highlighted button.
            /// </summary>
            ID,
            SKILL,
            RARE_HIGHT,
            RARE_LOW
        }

        /// <summary>
        /// Static, so any class can set it. OnEndDrag ignores swipes while it is true, and the
        /// first home_data response resets it to false.
        /// </summary>
        public static bool _dragBan = false;

        #region UserOyajiData
        /// <summary>
        /// One value per element of put_oyaji_data. For hierarchy, 0 means not owned, and it is
        /// also the value when no row exists. -1 is what CallOyajiRemove sends and counts as owned
        /// but not placed. Other values are floor numbers. A favorite flag of 1 shows its stamp,
        /// and any non-zero flag shows the matching voice button.
        /// </summary>
        public struct UserOyajiData

        {
            /// <summary>
            /// おやじid
            /// </summary>
            public int oyajiId;

            /// <summary>
            /// お気に入り1
            /// </summary>
            public int favorite1Flag;

            /// <summary>
            /// お気に入り2
            /// </summary>
            public int favorite2Flag;

            /// <summary>
            /// お気に入り3
            /// </summary>
            public int favorite3Flag;

            /// <summary>
            /// お気に入り4
            /// </summary>
            public int favorite4Flag;

            /// <summary>
            /// お気に入り5
            /// </summary>
            public int favorite5Flag;

            /// <summary>
            /// 新規フラグ
            /// </summary>
            public int newFlag;

            /// <summary>
            /// 階層
            /// </summary>
            public int hierarchy;
        }
        #endregion 

        /// <summary>
        /// 今選択しているおやじ
        /// </summary>
        private int _nowSelectOyaji = 0;

        /// <summary>
        /// マスタデータ
        /// </summary>        
        private List<OyajiParam> _oyajiDataList = new List<OyajiParam>();

        /// <summary>
        /// 図鑑を開いたときにソートする
        /// </summary>
        private SORT_CATEGORY _selectSortCategory = SORT_CATEGORY.ID;

        /// <summary>
        /// 進化アイテムマスタデータ
        /// </summary>
        private List<Common.DataAccess.EvolveMaster> _evolItemDataList = new List<Common.DataAccess.EvolveMaster>();

        /// <summary>
        /// おやじ画像格納の変数
        /// </summary>
        public Dictionary<string, Sprite> _oyajiImgPool = new Dictionary<string, Sprite>();

        /// <summary>
        /// 進化アイテム画像格納の変数
        /// </summary>
        public Dictionary<string, Sprite> _evolItemiImgPool = new Dictionary<string, Sprite>();

        /// <summary>
        /// 選ばれたおやじ音声判定に使う
        /// </summary>
        private int _beforeSelectOyaji = -1;

        /// <summary>
        /// おやじ保持データ
        /// </summary>
        private List<UserOyajiData> _userOyajiDataLst = new List<UserOyajiData>();

        /// <summary>
        /// ボタンスライドの始まりのポジション
        /// </summary>
        private float _startPos;

        /// <summary>
        /// ボタンスライドの終わりのポジション
        /// </summary>
        private float _endPos;

        /// <summary>
        /// 招待ボタンのコールバック
        /// </summary>
        private UnityAction _callback = () => { };

        /// <summary>
        /// 最大階層
        /// </summary>
        private int _maxFloor = 2;

        /// <summary>
        /// 初回生成判定
        /// </summary>
        private bool _isFirstCreate = true;

        /// <summary>
        /// ソートボタン
        /// </summary>
        [SerializeField]
        private Button _sortBtn = null;

        /// <summary>
        /// ソート決定ボタン
        /// </summary>
        [SerializeField]
        private Button _sortSubmitBtn = null;

        /// <summary>
        /// ソートポップアップ
        /// </summary>
        [SerializeField]
        private GameObject _sortPopUp = null;

        /// <summary>
        /// ソートカテゴリ
        /// </summary>
        [SerializeField]
        private Button[] _sortCategory = null;

        /// <summary>
        /// ソートクローズボタン
        /// </summary>
        [SerializeField]
        private Button _sortCloseBtn = null;

        /// <summary>
        /// おやじ一覧リスト
        /// </summary>
        [SerializeField]
        private GameObject _oyajiListContents = null;

        /// <summary>
        /// おやじ一覧リストノード
        /// </summary>
        [SerializeField]
        private GameObject _oyajiListNode = null;

        /// <summary>
        /// ロック時のサムネイル画像
        /// </summary>
        [SerializeField]
        private Sprite _lockSamneImg = null;

        /// <summary>
        /// 詳細画面を閉じるボタン
        /// </summary>
        [SerializeField]
        private Button _closeBtn = null;

        /// <summary>
        /// おやじの詳細
        /// </summary>
        [SerializeField]
        private GameObject _oyajiDetail = null;

        /// <summary>
        /// 名前文字表示
        /// </summary>
        [SerializeField]
        private Text _name = null;

        /// <summary>
        /// おやじの画像
        /// </summary>
        [SerializeField]
        private Image _oyajiImage = null;

        /// <summary>
        /// バルーンの画像
        /// </summary>
        [SerializeField]
        private Image _baloonImage = null;

        /// <summary>
        /// バルーンのテキスト
        /// </summary>
        [SerializeField]
        private Text _baloonText = null;

        /// <summary>
        /// レア度生成先
        /// </summary>
        [SerializeField]
        private GameObject _rareGrid = null;

        /// <summary>
        /// お好みグリッド
        /// </summary>
        [SerializeField]
        private GameObject _favoritGrid = null;

        /// <summary>
        /// お好みスタンプグリッド
        /// </summary>
        [SerializeField]
        private GameObject _favoritStampGrid = null;

        /// <summary>
        /// お好みボタングリッド
        /// </summary>
        [SerializeField]
        private Button[] _favoritBtnGrid = new Button[5];

        /// <summary>
        /// 詳細テキスト
        /// </summary>
        [SerializeField]
        private Text _detail = null;

        /// <summary>
        /// 音声ボタン
        /// </summary>
        [SerializeField]
        private Button _voiceBtn = null;

        /// <summary>
        /// 音声ボタンテキスト
        /// </summary>
        [SerializeField]
        private Text _voiceBtnTxt = null;

        /// <summary>
        /// 音声リスト
        /// </summary>
        [SerializeField]
        private GameObject _voiceList = null;

        /// <summary>
        ///  ボタン配列
        /// </summary>
        [SerializeField]
        private Button[] _voiceBtnArry = new Button[5];

        /// <summary>
        /// フロア指定フィード
        /// </summary>
        [SerializeField]
        private Dropdown _inputFloor = null;

        /// <summary>
        /// フロアテキスト
        /// </summary>
        private Text _floorText;

        /// <summary>
        ///ページフィード
        /// </summary>
        [SerializeField]
        private Text _showPage = null;

        /// <summary>
        /// 招待ボタン
        /// </summary>
        [SerializeField]
        private Button _submitBtn = null;

        /// <summary>
        /// 招待ボタンアウトライン
        /// </summary>
        [SerializeField]
        private Outline _submitOutLine = null;

        /// <summary>
        /// おやじを招待ボタンの画像
        /// </summary>
        [SerializeField]
        private Sprite _subMitBtnOkImg = null;

        /// <summary>
        /// おやじを戻す画像
        /// </summary>
        [SerializeField]
        private Sprite _subMitBtnCancelImg = null;

        /// <summary>
        /// 招待ボタンのテキスト
        /// </summary>
        [SerializeField]
        private Text _submitBtnTxt = null;

        /// <summary>
        /// 完成度バー
        /// </summary>
        [SerializeField]
        private Image _perfectionBar = null;

        /// <summary>
        /// 完成度テキスト
        /// </summary>
        [SerializeField]
        private Text _perfectionRate = null;

        /// <summary>
        /// NUllの画像
        /// </summary>
        [SerializeField]
        private Sprite _nullImg = null;

        /// <summary>
        /// おやじ一覧取得CSV
        /// </summary>
        private string CSV_OYAJI_MST = "oyaji_master";

        /// <summary>
        /// 進化アイテム取得CSV
        /// </summary>
        private string CSV_EVOLVE_MST = "evolve_master";

        /// <summary>
        /// 保持おやじ取得のAPIのkeyワード
        /// </summary>
        private string PUT_OYAJI_DATA = "put_oyaji_data";

        /// <summary>
        /// おやじ階層取得のAPIのkeyワード
        /// </summary>
        private string HOME_DATA = "home_data";

        /// <summary>
        /// ユーザーidのkeyワード
        /// </summary>
        private string USER_ID = "user_id";

        /// <summary>
        /// おやじidのkeyワード
        /// </summary>
        private string OYAJI_ID = "oyaji_id";

        /// <summary>
        /// お気に入り1のkeyワード
        /// </summary>
        private string FAVORIT_1 = "favorite1_flag";

        /// <summary>
        /// お気に入り2のkeyワード
        /// </summary>
        private string FAVORIT_2 = "favorite2_flag";

        /// <summary>
        /// お気に入り3のkeyワード
        /// </summary>
        private string FAVORIT_3 = "favorite3_flag";

        /// <summary>
        /// お気に入り4のkeyワード
        /// </summary>
        private string FAVORIT_4 = "favorite4_flag";

        /// <summary>
        /// お気に入り5のkeyワード
        /// </summary>
        private string FAVORIT_5 = "favorite5_flag";

        /// <summary>
        /// NEWマークのkeyワード
        /// </summary>
        private string NEW_FLG = "new_flag";

        /// <summary>
        /// 役職のkeyワード
        /// </summary>
        private string HIERARCHY = "hierarchy";

        /// <summary>
        /// 招待ボタンに表示する文字
        /// </summary>
        private string OYAJI_BTN_MSG_SET = "招 待";

        /// <summary>
        /// リムーブボタンに表示する文字
        /// </summary>
        private string OYAJI_BTN_MSG_REMOVE = "戻 す";

        /// <summary>
        /// ボイスボタンのOFFの文字
        /// </summary>
        private string VOICE_BTN_MSG_OFF = "Voice ▼";

        /// <summary>
        /// ボイスボタンのONの文字
        /// </summary>
        private string VOICE_BTN_MSG_ON = "Voice ▲";

        /// <summary>
        /// 招待ボタンのSE
        /// </summary>
        private string SE_OK_BTN = "SE_ok_button";

        /// <summary>
        /// 選択中のフロア値
        /// </summary>
        private int _nowSelectValue = 1;

        /// <summary>
        /// Registers Destoracter with FadeBase so this screen removes itself before the next scene
        /// transition.
        /// </summary>
        private void Awake()
        {
            FadeBase.Instance.SetBeforeTransitionAction(this.Destoracter);
        }

        private void Start()
        {
            // ローディングを表示する。
            FadeBase.Instance.LoadingOn = true;

            // おやじの画像リストをアセットから読み込む。
            CommonUtil.Instance.GetAssetSprite(CommonConst.ASSET_BUNDLE_NAMES["OYAJI_EVOLVE"], _oyajiImgPool);
            // Both pools map sprite names to sprites. Later lookups by graphicsEvolve and graphics
            // use the dictionary indexer, so a missing name throws KeyNotFoundException.
            CommonUtil.Instance.GetAssetSprite(CommonConst.ASSET_BUNDLE_NAMES["EVOLVE_ITEM"], _evolItemiImgPool);

            // The master list's Count drives the page label, the page wraparound in PageFeed and
            // the completion rate.
            _oyajiDataList = GameDataModule.GetData<OyajiParam>(CSV_OYAJI_MST);
            _evolItemDataList = GameDataModule.GetData<Common.DataAccess.EvolveMaster>(CSV_EVOLVE_MST);

            // 詳細ページのクローズ
            _closeBtn.onClick.AddListener(() =>
            {
                // Closing plays the window's delete animation and deactivates the detail popup
                // only when it finishes.
                WindowBase.WindowDeleteAnim(_oyajiDetail, () =>
                {
                    _oyajiDetail.SetActive(false);
                });
            });

            //カテゴリのソート
            for (int i = 0; i < _sortCategory.Length; i++)
            {
                // The loop variable is copied so each listener captures its own index; otherwise
                // every button could report the same value.
                int categoryIndex = i;
                _sortCategory[i].onClick.AddListener(() =>
                {
                    SortCategorySelect(categoryIndex);
                });
            }

            // ソートボタン表示
            _sortBtn.onClick.AddListener(() =>
            {
                _sortPopUp.gameObject.SetActive(true);
                // ポップアップ開く前に呼んでください
                WindowBase.WindowAppearanceAnim(_sortPopUp);
            });

            // ソート
            _sortCategory[0].image.color = Color.gray;    // 初期カテゴリはID
            // SortCategorySelect only records the choice and moves the highlight; the list is
            // rebuilt only when this submit button is pressed.
            _sortSubmitBtn.onClick.AddListener(() =>
            {
                // The list is rebuilt from the current sort, and new nodes are added under the
                // same parent as the old ones; existing nodes are removed first.
                StopCoroutine("CreateOyajiList");
                // Destroy is deferred to the end of the frame, so enumerating the children while
                // destroying them does not change this loop.
                foreach (Transform child in _oyajiListContents.transform)
                {
                    // The template node is kept so CreateOyajiList can clone it again.
                    if (child != _oyajiListNode.transform) Destroy(child.gameObject);
                }
                // Started by name so the StopCoroutine("CreateOyajiList") call above can interrupt
                // a build that is still running.
                StartCoroutine("CreateOyajiList");
                WindowBase.WindowDeleteAnim(_sortPopUp, () =>
                {
                    _sortPopUp.gameObject.SetActive(false);
                });
            });

            // ソートポップアップクローズ
            _sortCloseBtn.onClick.AddListener(() =>
            {
                // Closing without submitting keeps the newly highlighted category, and it takes
                // effect on the next submit.
                WindowBase.WindowDeleteAnim(_sortPopUp, () =>
                {
                    _sortPopUp.SetActive(false);
                });
            });

            // フロア変更用のラベル
            _floorText = _inputFloor.transform.FindChild("Label").GetComponent<Text>();

            // The home_data request waits until the sprites' asset bundles are loaded, because the
            // list reads from the image pools.
            StartCoroutine(LoadCheck());
        }

        /// <summary>
        /// ダウンロードチェック
        /// </summary>
        private IEnumerator LoadCheck()
        {
            // Polls once per frame until the shared count of files still loading reaches zero.
            while (LoadAssetBundle._accessLoadingFiles.Count > 0)
            {
                yield return null;
            }

            IDictionary post = new Dictionary<string, object>();
            // The user id comes from PlayerPrefs under "user_id" and is posted with the USER_ID
            // key.
            post[USER_ID] = PlayerPrefs.GetString("user_id");

            // The response goes to OyajiFirstPutSetting, which also handles every later reload.
            ApiRequest request = new ApiRequest(ApiConfig.HOME_DATA, post, this.OyajiFirstPutSetting);
            ApiModule.ModuleInstance.SetApiRequest(request);
            ApiModule.ModuleInstance.AccessStart();
        }

        /// <summary>
        /// 最初にセットするおやじ
        /// </summary>
        /// <param name="receiveData">おやじ情報</param>
        public IEnumerator OyajiFirstPutSetting(IDictionary receiveData)
        {
            // Counts rows whose hierarchy is non-zero, so entries sent back with -1 still count
            // toward the completion rate.
            int haveOyajiCnt = 0;

            // おやじリスト
            if (!CommonUtil.IsEmpty(receiveData, PUT_OYAJI_DATA))
            {
                // Cleared first so a reload replaces the rows instead of appending duplicates that
                // Find would match first.
                _userOyajiDataLst.Clear();
                IList userOyajiDataLst = receiveData[PUT_OYAJI_DATA] as IList;

                for (int dataCnt = 0; dataCnt < userOyajiDataLst.Count; dataCnt++)
                {
                    IDictionary data = userOyajiDataLst[dataCnt] as IDictionary;

                    UserOyajiData userData = new UserOyajiData();
                    // Each field is converted with Convert.ToInt32, so numeric or numeric-string
                    // values from the parsed response both become ints.
                    userData.oyajiId = System.Convert.ToInt32(data[OYAJI_ID]);
                    userData.favorite1Flag = System.Convert.ToInt32(data[FAVORIT_1]);
                    userData.favorite2Flag = System.Convert.ToInt32(data[FAVORIT_2]);
                    userData.favorite3Flag = System.Convert.ToInt32(data[FAVORIT_3]);
                    userData.favorite4Flag = System.Convert.ToInt32(data[FAVORIT_4]);
                    userData.favorite5Flag = System.Convert.ToInt32(data[FAVORIT_5]);
                    userData.newFlag = System.Convert.ToInt32(data[NEW_FLG]);
                    userData.hierarchy = System.Convert.ToInt32(data[HIERARCHY]);

                    _userOyajiDataLst.Add(userData);
                    if (userData.hierarchy != 0) haveOyajiCnt++;
                }
            }

            // 初起動時のみ
            if (_isFirstCreate)
            {
                // Cleared so every later response, after a set, move or remove, takes the else
                // branch. That branch only refreshes the detail page and leaves the list nodes
                // built earlier as they are.
                _isFirstCreate = false;

                // ヘッダーの階層
                if (!CommonUtil.IsEmpty(receiveData, HOME_DATA))
                {
                    IList userHierarchyData = receiveData[HOME_DATA] as IList;
                    // Only the first element of home_data is read. Its hierarchy becomes the floor
                    // count, and without home_data _maxFloor stays at its default of 2.
                    IDictionary homeData = userHierarchyData[0] as IDictionary;

                    _maxFloor = System.Convert.ToInt32(homeData[HIERARCHY]);

                    _inputFloor.options.Clear();

                    // Option i holds the text of floor i+1, so the dropdown value is always floor
                    // minus one. For example, _maxFloor 3 gives options "1", "2" and "3".
                    for (int cnt = 1; cnt <= _maxFloor; cnt++)
                    {
                        _inputFloor.options.Add(new Dropdown.OptionData(cnt.ToString()));
                    }
                }

                // 保持している人数
                float perfectionRate = (float)haveOyajiCnt / (float)_oyajiDataList.Count > 1 ? 1 : (float)haveOyajiCnt / (float)_oyajiDataList.Count;
                // perfectionRate is the owned share capped at 1. For example, 3 owned out of 12
                // gives 0.25, which sets a fill of 0.25 and the text "25%".
                _perfectionBar.GetComponent<Image>().fillAmount = perfectionRate;
                // Math.Round with no mode rounds halves to even, so 12.5 percent shows as "12%"
                // and 13.5 percent as "14%".
                _perfectionRate.text = Math.Round((double)(perfectionRate * 100)) + "%";

                // The list is built only here, on the first response. The sort submit button
                // rebuilds it later.
                StartCoroutine("CreateOyajiList");

                // チュートリアル処理: the list makes its first thumbnail before its first wait, so step 1 finds it.
                // A ban a finished chapter left on swipes (chapter 12's last step) ends with the scene it was set in.
                _dragBan = false;
                PictureBookTutorialManager.Instance.TutorialSelecter(PlayerPrefs.GetInt("user_tutorial"));
            }
            else
            {
                // Reloads after ARRANGE_OUT_OYAJI end here, redrawing the open detail page from
                // the refreshed user rows.
                SetOyajiDetail();
            }

            yield break;
        }

        /// <summary>
        /// おやじ一覧生成
        /// </summary>
        private IEnumerator CreateOyajiList()
        {
            // ソートの判定で分ける
            List<Common.DataAccess.OyajiParam> sortedList;
            // Each ordering breaks ties by id, so entries with the same type or rarity keep a
            // predictable order.
            switch (_selectSortCategory)
            {
                case SORT_CATEGORY.ID:
                default:
                    // Unknown values fall back to the id ordering through the shared default
                    // label.
                    sortedList = _oyajiDataList.OrderBy(local => local.id).ToList();
                    break;
                case SORT_CATEGORY.SKILL:
                    sortedList = _oyajiDataList.OrderBy(local => local.typeId).ThenBy(local => local.id).ToList();
                    break;
                case SORT_CATEGORY.RARE_HIGHT:
                    sortedList = _oyajiDataList.OrderByDescending(local => local.rare).ThenBy(local => local.id).ToList();
                    break;
                case SORT_CATEGORY.RARE_LOW:
                    sortedList = _oyajiDataList.OrderBy(local => local.rare).ThenBy(local => local.id).ToList();
                    break;
            }

            foreach (Common.DataAccess.OyajiParam oyajiData in sortedList)
            {
                // List<T>.Find returns default(UserOyajiData) when no row matches, so the
                // hierarchy is 0 and the entry is drawn as locked.
                UserOyajiData oyajiLocalData = this._userOyajiDataLst.Find(localData => localData.oyajiId == oyajiData.id);
                // Only 0 counts as not owned here, matching the detail page; a character removed
                // from the building (sent with hierarchy -1) is still shown as owned.
                bool isHave = oyajiLocalData.hierarchy == 0 ? false : true;

                GameObject oyajiNode = Instantiate(_oyajiListNode, _oyajiListNode.transform.localPosition, Quaternion.identity) as GameObject;
                // SetParent keeps the world transform by default, which can change local scale
                // under a scaled parent, so the scale is reset to 1 next.
                oyajiNode.transform.SetParent(_oyajiListContents.transform);
                oyajiNode.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

                Text name = oyajiNode.transform.FindChild("OyajiDetail").FindChild("Name").GetComponent<Text>();
                name.text = isHave ? oyajiData.name : "???";

                // サムネイル
                Image oyajiThumbnail = oyajiNode.transform.FindChild("OyajiThumbnail").GetComponent<Image>();
                // Locked entries still use their real sprite, and the color below turns it into a
                // black silhouette.
                oyajiThumbnail.sprite = _oyajiImgPool[oyajiData.graphicsEvolve];
                oyajiThumbnail.color = isHave ? CommonConst.ColorCodes.white : CommonConst.ColorCodes.black;

                // The listener captures this entry's id, which becomes the selection when the
                // thumbnail is tapped.
                SamneEventAdd(oyajiNode.GetComponent<Button>(), oyajiData.id);

                // One node per 0.01 seconds spreads the cloning over frames. It also gives
                // StopCoroutine a point at which to interrupt a rebuild between nodes.
                yield return new WaitForSeconds(0.01f);
            }
        }

        /// <summary>
        /// イベント付与
        /// </summary>
        /// <param name="btn">ボタンスクリプト</param>
        /// <param name="oyajiId">おやじID</param>
        private void SamneEventAdd(Button btn, int oyajiId)
        {
            // Opens the detail popup and makes this id the selection before filling the page, so
            // SetOyajiDetail reads the tapped entry.
            btn.onClick.AddListener(() =>
            {
                // ジングルの再生
                AudioManager.Instance.Play("SE_ok_button");
                _oyajiDetail.SetActive(true);
                // ポップアップ開く前に呼んでください
                WindowBase.WindowAppearanceAnim(_oyajiDetail);

                this._nowSelectOyaji = oyajiId;
                this.SetOyajiDetail();
            });
        }

        /// <summary>
        /// ソートカテゴリ選択
        /// </summary>
        /// <param name="index">選ばれたボタン</param>
        private void SortCategorySelect(int index)
        {
            // Clears the previous highlight before changing the category; an index outside 0–3
            // leaves the category unchanged and re-grays the same button.
            _sortCategory[(int)this._selectSortCategory].image.color = Color.white; // 前回選ばれていたボタンを白色に戻す。

            switch (index)
            {
                case 0:
                    this._selectSortCategory = SORT_CATEGORY.ID;
                    break;
                case 1:
                    this._selectSortCategory = SORT_CATEGORY.SKILL;
                    break;
                case 2:
                    this._selectSortCategory = SORT_CATEGORY.RARE_HIGHT;
                    break;
                case 3:
                    this._selectSortCategory = SORT_CATEGORY.RARE_LOW;
                    break;
            }

            _sortCategory[(int)this._selectSortCategory].image.color = Color.gray;
        }

        /// <summary>
        /// おやじのデータを埋める
        /// </summary>
        public void SetOyajiDetail()
        {
            // ジングルの再生
            AudioManager.Instance.Play("SE_slotselect");

            // ページ数の表示
            _showPage.text = (this._nowSelectOyaji + 1) + " / " + this._oyajiDataList.Count;

            // 配列用データ
            OyajiParam selectOyajiData = GameDataModule.Find<OyajiParam>(this.CSV_OYAJI_MST, localData => localData.id == this._nowSelectOyaji);

            // 書き換える用データ
            UserOyajiData userData = this._userOyajiDataLst.Find(localData => localData.oyajiId == selectOyajiData.id);

            // The master row is the one whose id equals _nowSelectOyaji, and the page label shows
            // that value plus one over the master count, e.g. 4 of 30 gives "5 / 30". A missing
            // user row counts as not owned.
            bool isHave = userData.hierarchy == 0 ? false : true;

            // 名前
            _name.text = isHave ? selectOyajiData.name : "???";

            // おやじの画像
            _oyajiImage.sprite = _oyajiImgPool[selectOyajiData.graphicsEvolve];
            _oyajiImage.color = isHave ? CommonConst.ColorCodes.white : CommonConst.ColorCodes.black;

            // お好みフラグ取得
            int[,] favoritFlgArry = { { selectOyajiData.favoriteId1, userData.favorite1Flag }, 
                                     { selectOyajiData.favoriteId2, userData.favorite2Flag }, 
                                     { selectOyajiData.favoriteId3, userData.favorite3Flag }, 
                                     { selectOyajiData.favoriteId4, userData.favorite4Flag }, 
                                     { selectOyajiData.favoriteId5, userData.favorite5Flag } };

            // ボイスボタン
            _voiceBtn.onClick.RemoveAllListeners();
            // Listeners are removed first so repeated page changes leave exactly one voice
            // handler.
            _voiceBtn.onClick.AddListener(() =>
            {
                VoicePlay();
            });

            // お気に入り
            int favoritCnt = 0;

            // Grid children are paired by position with the five rows of favoritFlgArry, so the
            // grid must have no more than five children.
            foreach (Transform trans in _favoritGrid.transform)
            {
                //お気に入りのリストをイメージに挿入
                Image favoritImg = trans.GetComponent<Image>();
                // Looks up the evolve item whose id equals this slot's master favorite id. That
                // item supplies the icon and the balloon name.
                Common.DataAccess.EvolveMaster evolItem = GameDataModule.Find<Common.DataAccess.EvolveMaster>(this.CSV_EVOLVE_MST, local => local.id == favoritFlgArry[favoritCnt, 0]);

                // お気に入りの文字をボタンタップ時に表示させる
                if (favoritFlgArry[favoritCnt, 0] != -1)
                {
                    // When the slot has an id other than -1, tapping its button shows a one-second
                    // balloon naming the item.
                    favoritImg.sprite = _evolItemiImgPool[evolItem.graphics];
                    _favoritBtnGrid[favoritCnt].onClick.RemoveAllListeners();
                    _favoritBtnGrid[favoritCnt].onClick.AddListener(() =>
                    {
                        StartCoroutine(ShowBaloon(evolItem.name + "\nが好きです。"));
                    });
                }
                else
                {
                    // An id of -1 marks an empty slot: it gets the placeholder sprite and a button
                    // with no listener.
                    favoritImg.sprite = _nullImg;
                    _favoritBtnGrid[favoritCnt].onClick.RemoveAllListeners();
                }

                // The stamp is the child of the stamp grid with the same name as this slot's
                // child, and it shows only when the user's flag is 1.
                _favoritStampGrid.transform.FindChild(trans.name).gameObject.SetActive(favoritFlgArry[favoritCnt, 1] == 1);
                favoritCnt++;
            }

            // レア
            int cnt = 1;
            foreach (Transform node in _rareGrid.transform)
            {
                // Shows the first rare nodes and hides the rest; for example, rare 3 with five
                // nodes shows three stars.
                node.gameObject.SetActive(cnt <= selectOyajiData.rare);

                cnt++;
            }

            // テキスト
            _detail.text = isHave ? selectOyajiData.description : "?????";

            // ボタン変更処理
            _submitBtn.onClick.RemoveListener(this._callback);
            // Placed means owned and on a floor, so neither 0 nor -1.
            _isSet = userData.hierarchy != -1 && userData.hierarchy != 0 ? true : false;

            // おやじを持っていない場合はボタンを消す
            if (isHave)
            {
                _submitBtn.interactable = true;
                // Stores the zero-based floor before the dropdown value. ChangeFloor acts only
                // when the two differ, so this update does not look like a user change.
                _nowSelectValue = userData.hierarchy - 1;
                _inputFloor.value = this._nowSelectValue;
                _floorText.text = userData.hierarchy.ToString();

                if (_isSet)
                {
                    _submitBtnTxt.text = this.OYAJI_BTN_MSG_REMOVE;
                    _submitBtn.image.sprite = _subMitBtnCancelImg;
                    _submitOutLine.effectColor = CommonConst.ColorCodes.skyBlue;
                    // The closure resets the selection to this entry's id before removing, so the
                    // request names the entry that was shown when the button was wired.
                    _callback = () =>
                    {
                        _nowSelectOyaji = selectOyajiData.id;
                        this.CallOyajiRemove();
                    };
                    // The previous _callback was removed above, so the button keeps only one
                    // submit handler after each refresh.
                    _submitBtn.onClick.AddListener(this._callback);
                }
                else
                {
                    // An owned but unplaced entry defaults to floor 1, index 0, and the label is
                    // set by hand to match.
                    _nowSelectValue = _inputFloor.value = 0;
                    _inputFloor.value = this._nowSelectValue;

                    _floorText.text = "1";
                    _submitBtnTxt.text = this.OYAJI_BTN_MSG_SET;
                    _submitBtn.image.sprite = _subMitBtnOkImg;
                    _submitOutLine.effectColor = CommonConst.ColorCodes.pink;
                    // CallOyajiSet later uses whatever floor index the dropdown holds, after any
                    // ChangeFloor has updated it.
                    _callback = this.CallOyajiSet;
                    _submitBtn.onClick.AddListener(this._callback);
                }
            }
            else
            {
                // A locked entry gets the set layout with the button disabled. No listener is
                // added, since the old one was removed above.
                _nowSelectValue = _inputFloor.value = 0;
                _inputFloor.value = this._nowSelectValue;

                _floorText.text = "1";
                this._submitBtnTxt.text = this.OYAJI_BTN_MSG_SET;
                this._submitBtn.image.sprite = this._subMitBtnOkImg;
                this._submitOutLine.effectColor = CommonConst.ColorCodes.pink;
                this._submitBtn.interactable = false;
            }
        }

        /// <summary>
        /// 選択中のおやじボイス再生
        /// </summary>
        private void VoicePlay()
        {
            // The user row comes from List.Find, so a missing row gives zero flags and hierarchy
            // 0.
            OyajiParam oyajiData = GameDataModule.Find<OyajiParam>(CSV_OYAJI_MST, localData => localData.id == this._nowSelectOyaji);
            UserOyajiData userData = this._userOyajiDataLst.Find(local => local.oyajiId == _nowSelectOyaji);

            // ボイスボタンのテキスト変更
            this._voiceBtnTxt.text = VOICE_BTN_MSG_OFF == this._voiceBtnTxt.text ? VOICE_BTN_MSG_ON : VOICE_BTN_MSG_OFF;
            // Each press toggles both the label arrow and the list's visibility. PageFeed resets
            // both so a new page starts closed.
            this._voiceList.SetActive(!this._voiceList.activeSelf);

            // 前回と同じおやじを選んだ場合は更新しない
            if (this._beforeSelectOyaji != oyajiData.id && oyajiData.voice != null && oyajiData.voice != string.Empty)
            {
                // Audio is reloaded only for a new selection that has a voice name. Pressing again
                // on the same entry just toggles the list.
                this._beforeSelectOyaji = this._nowSelectOyaji;

                // 既存のAudioSourceを破棄する
                if (this.gameObject.GetComponent<AudioSource>()) Destroy(this.gameObject.GetComponent<AudioSource>());

                AudioManager.Instance.AudioReset();

                // 再生する音声
                string[] soundLst = { oyajiData.voice };

                AudioManager.Instance.VoiceListLoading(soundLst);

                StartCoroutine(AudioManager.Instance.VoiceSet(CommonConst.ASSET_BUNDLE_NAMES["OYAJI_VOICE"], oyajiData.voice, this.gameObject));
            }

            // A sum of -5, as when all five favorite ids are -1, marks an entry with no favorites.
            // Owned entries of that kind get every voice button.
            int oyajiEvolArryCheck = oyajiData.favoriteId1 + oyajiData.favoriteId2 + oyajiData.favoriteId3 + oyajiData.favoriteId4 + oyajiData.favoriteId5;

            // VOICEボタンの初期化処理
            int[] favoritFlgArry = { userData.favorite1Flag, userData.favorite2Flag, userData.favorite3Flag, userData.favorite4Flag, userData.favorite5Flag };
            string[] wordArry = { oyajiData.word1, oyajiData.word2, oyajiData.word3, oyajiData.word4, oyajiData.word5 };
            int setBtnCnt = 0;

            // Button i is tied to favorite flag i and word i, so _voiceBtnArry must not be longer
            // than five.
            for (int i = 0; i < _voiceBtnArry.Length; i++)
            {
                _voiceBtnArry[i].onClick.RemoveAllListeners();

                // お気に入りフラグが立っている、またはお好みの無い保持おやじ
                if ((favoritFlgArry[i] != 0) || (oyajiEvolArryCheck == -5 && userData.hierarchy != 0))
                {
                    // The index is copied so each listener plays and shows its own line, not the
                    // loop's final value.
                    int voiceType = i;
                    _voiceBtnArry[i].gameObject.SetActive(true);

                    // ボイスが存在する場合のみイベント付与
                    if (oyajiData.voice != null && oyajiData.voice != string.Empty)
                    {
                        // ボイスボタン
                        _voiceBtnArry[i].onClick.AddListener(() =>
                        {
                            // The button index is passed as the voice type, so button i plays line
                            // i of this entry's voice.
                            StartCoroutine(AudioManager.Instance.PlayCharaSE(oyajiData.voice, this.gameObject, voiceType));
                        });
                    }

                    // バルーン表示
                    _voiceBtnArry[i].onClick.AddListener(() =>
                    {
                        StartCoroutine(ShowBaloon(wordArry[voiceType]));
                    });

                    // setBtnCnt counts only the visible buttons and sets the list size below.
                    setBtnCnt++;
                }
                else
                {
                    _voiceBtnArry[i].gameObject.SetActive(false);
                }
            }

            RectTransform contentLst = _voiceList.transform.GetComponent<RectTransform>();
            // For example, three visible buttons give a height of 180 and a y position of
            // -(3*30+30) = -120.
            contentLst.sizeDelta = new Vector2(contentLst.sizeDelta.x, setBtnCnt * 60); // 60 はボタンのサイズ
            _voiceList.transform.localPosition = new Vector3(0, (setBtnCnt * 30 + 30) * -1, 0);
        }

        /// <summary>
        /// バルーン表示メソッド
        /// </summary>
        /// <param name="msg">表示文字</param>
        /// <returns></returns>
        private IEnumerator ShowBaloon(string msg)
        {
            _baloonImage.gameObject.SetActive(true);
            _baloonText.text = msg;

            // The balloon stays for one second and then hides, and its text is cleared.
            yield return new WaitForSeconds(1.0f);

            _baloonImage.gameObject.SetActive(false);
            _baloonText.text = string.Empty;

            yield break;
        }

        /// <summary>
        /// Set by SetOyajiDetail. ChangeFloor asks for a move only when this is true; otherwise a
        /// floor change just records the index for the set button.
        /// </summary>
        private bool _isSet = false;

        /// <summary>
        /// フロア変更処理
        /// </summary>
        public void ChangeFloor()
        {
            // ポップアップで確認
            int selectVal = _inputFloor.value;
            // Fires only on a real change, so SetOyajiDetail, which sets _nowSelectValue before
            // the dropdown value, never triggers a move prompt.
            if (this._nowSelectValue != selectVal)
            {
                this._nowSelectValue = selectVal;

                if (_isSet)
                {
                    OyajiParam _oyajiData = GameDataModule.Find<OyajiParam>(CSV_OYAJI_MST, local => local.id == this._nowSelectOyaji);
                    // The prompt shows the floor as index plus one. Confirming calls CallOyajiSet
                    // with the index already stored above.
                    CommonUtil.Instance.ShowMsgPop(_oyajiData.name + "を" + (selectVal + 1) + "階に移動しますか？", 35, true, () => this.CallOyajiSet(), null, TextAnchor.MiddleLeft);
                }
            }
        }

        /// <summary>
        /// 招待ボタン処理
        /// </summary>
        public void CallOyajiSet()
        {
            // ジングルの再生
            AudioManager.Instance.Play(SE_OK_BTN);

            // The floor, index plus one, must lie between 1 and _maxFloor. For example, index 2
            // with _maxFloor 2 is floor 3 and is rejected.
            if (_nowSelectValue + 1 < 1 || _maxFloor < _nowSelectValue + 1)
            {
                CommonUtil.Instance.ShowMsgPop(MsgConst.CAUTION_MSG[4], 35, false, null, null, TextAnchor.MiddleLeft);
            }
            else
            {
                // Counts the user rows already on the target floor, and the request goes ahead
                // only while fewer than two are there.
                int hierarchyCnt = this._userOyajiDataLst.FindAll(localData => localData.hierarchy == this._nowSelectValue + 1).Count;

                if (hierarchyCnt < 2)
                {
                    IDictionary post = new Dictionary<string, object>();
                    post[USER_ID] = PlayerPrefs.GetString("user_id");
                    post[OYAJI_ID] = _nowSelectOyaji;
                    post[HIERARCHY] = _nowSelectValue + 1;

                    // Both this request and the remove request call ReLoadOyajiData, which
                    // re-fetches home_data so the local rows match the server.
                    ApiRequest request = new ApiRequest(ApiConfig.ARRANGE_OUT_OYAJI, post, ReLoadOyajiData);
                    ApiModule.ModuleInstance.SetApiRequest(request);
                    ApiModule.ModuleInstance.AccessStart();
                }
                else
                {
                    CommonUtil.Instance.ShowMsgPop(MsgConst.CAUTION_MSG[0], 35, false, null, null, TextAnchor.MiddleLeft);
                }
            }
        }

        /// <summary>
        /// おやじを戻すリクエスト
        /// </summary>
        public void CallOyajiRemove()
        {
            // ジングルの再生
            AudioManager.Instance.Play(SE_OK_BTN);

            IDictionary post = new Dictionary<string, object>();
            post[USER_ID] = PlayerPrefs.GetString("user_id");
            post[OYAJI_ID] = _nowSelectOyaji;
            // Hierarchy -1 takes the entry off its floor. The refreshed page then shows it as
            // owned but unplaced, with the set button.
            post[HIERARCHY] = -1;

            ApiRequest request = new ApiRequest(ApiConfig.ARRANGE_OUT_OYAJI, post, ReLoadOyajiData);
            ApiModule.ModuleInstance.SetApiRequest(request);
            ApiModule.ModuleInstance.AccessStart();
        }

        /// <summary>
        /// おやじをリロードする
        /// </summary>
        public IEnumerator ReLoadOyajiData(IDictionary receiveData)
        {
            // The arrange response itself is not read; a fresh home_data request supplies the
            // updated rows to OyajiFirstPutSetting.
            IDictionary post = new Dictionary<string, object>();
            post[USER_ID] = PlayerPrefs.GetString("user_id");

            ApiRequest request = new ApiRequest(ApiConfig.HOME_DATA, post, OyajiFirstPutSetting);
            ApiModule.ModuleInstance.SetApiRequest(request);
            ApiModule.ModuleInstance.AccessStart();

            yield break;
        }

        /// <summary>
        /// ドラッグスタート
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            // Only the x coordinate is kept; the swipe is judged horizontally in OnEndDrag.
            this._startPos = eventData.position.x;
        }

        /// <summary>
        /// ドラッグストップ
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            // The start position is still recorded while banned, but no page change happens.
            if (_dragBan) return;

            this._endPos = eventData.position.x;
            // A swipe counts at 150 or more units. Leftward (start ≥ end) goes forward, so start
            // 500 and end 300 gives +1.
            if (Math.Abs(this._startPos - this._endPos) >= 150)
            {
                PageFeed(this._startPos >= this._endPos ? 1 : -1);
            }
        }

        /// <summary>
        /// ドラッグ中
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
        }

        /// <summary>
        /// ページフィード
        /// </summary>
        /// <param name="pageFeedNum">変更値</param>
        public void PageFeed(int pageFeedNum)
        {
            this._voiceBtnTxt.text = this.VOICE_BTN_MSG_OFF;

            // Wraps at both ends: with 30 entries, going back from 0 selects 29, and going forward
            // from 29 selects 0.
            if (this._nowSelectOyaji + pageFeedNum < 0)
            {
                _nowSelectOyaji = this._oyajiDataList.Count - 1;
            }
            else if (this._nowSelectOyaji + pageFeedNum >= this._oyajiDataList.Count)
            {
                this._nowSelectOyaji = 0;
            }
            else
            {
                // The value is used as a master id by SetOyajiDetail, so paging assumes ids run
                // from 0 to Count-1.
                this._nowSelectOyaji += pageFeedNum;
            }

            this._voiceList.SetActive(false);

            this.SetOyajiDetail();
        }

        private void Destoracter()
        {
            // Deactivating first hides the screen at once, since Destroy only takes effect at the
            // end of the frame.
            this.gameObject.SetActive(false);
            Destroy(this.gameObject);
        }

        private void OnDestroy()
        {
            // Frees assets that nothing references anymore. The lists and pools are then emptied,
            // and the serialized references are set to null.
            Resources.UnloadUnusedAssets();

            _oyajiDataList.Clear();
            _evolItemDataList.Clear();

            this._oyajiImgPool.Clear();
            this._evolItemiImgPool.Clear();

            this._userOyajiDataLst.Clear();

            this._name = null;
            this._oyajiImage = null;

            _baloonImage = null;
            _baloonText = null;
            _rareGrid = null;
            _favoritGrid = null;
            _favoritStampGrid = null;
            _favoritBtnGrid = null;
            _detail = null;
            _voiceBtn = null;
            _voiceBtnTxt = null;
            _voiceList = null;
            _voiceBtnArry = null;
            _inputFloor = null;
            _showPage = null;
            _submitBtn = null;
            _submitBtnTxt = null;
            _perfectionBar = null;
            _perfectionRate = null;
            _nullImg = null;
            _floorText = null;
            _subMitBtnOkImg = null;
            _subMitBtnCancelImg = null;
            _submitOutLine = null;
        }
    }
}
