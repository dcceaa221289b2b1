/*
 * Drives a deck editing screen where the player fills five slots (three oyaji, one item, one net
 * skin) from paged lists of owned entries, showing four entries per page. Start loads the master
 * tables, wires the tabs and arrow buttons, and queues three server requests whose callbacks fill
 * the owned lists and the current deck. The arrays _slotData and _slotSetObj, indexed by
 * SLOT_CATEGORY, are shared by the slot setters, the list redraw methods and EmptySlot. The three
 * oyaji slots add their rarity to _nowCost. UpDateDeckData checks that total against the deck's
 * cost limit before posting the deck, and TransScene then leaves for the main scene.
 */
namespace Scene {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;
	using UnityEngine.SceneManagement;
	using Common;
	using Common.DataAccess;
	using ApiAccess;

	/// <summary>
	/// Works in either the "Mission" scene or another scene. _isMission decides whether oyaji and
	/// net images and the back button come from MissionManager or from MapManager.
	/// </summary>
	public class DeckEditManager : MonoBehaviour {

		/// <summary>オヤジのスロットカテゴリー</summary>
		public enum SLOT_CATEGORY {
			/// <summary>
			/// These values double as indexes into _slotData, _deckSlot and _slotSetObj, so this
			/// order (0–2 oyaji, 3 item, 4 skin) must match those five-element arrays.
			/// </summary>
			OYAJI_1,
			OYAJI_2,
			OYAJI_3,
			ITEM,
			SKIN,
		}

		/// <summary>ソート種別</summary>
		public enum SORT_CATEGORY {
			/// <summary>
			/// CompareByID casts _selectSortCategory to this enum, and SortCategorySelect
			/// highlights _sortCategoryBtn[i] when i equals that number, so the buttons must follow
			/// this order.
			/// </summary>
			DEFAULT,
			COST_UP,
			COST_DOWN,
			SKIL_UP,
		}

		/// <summary>所持オヤジデータ</summary>
		public class UserOyajiData {
			/// <summary>オヤジ基本データ</summary>
			public int oyajiID = -1;     // オヤジID
			public string name;     // オヤジ名
			public int rare = 1;        // オヤジレアリティ
			public int typeID = -1;      // タイプID
			public string graphics; // グラフィックス
			/// <summary>
			/// Copied from the server's new_flag. The NewIcon shows only while this is 1 and the id
			/// is not in _newIconList.
			/// </summary>
			public int newFlg = 1;      // 新規取得フラグ
			/// <summary>
			/// Set by SortOyajiList to index / 4 + 1 and compared by SetOyajiList to pick the
			/// entries of the shown page; stays -1 until sorted.
			/// </summary>
			public int oyajiPage = -1;   // ページ番号
		}

		private const string TITLE_MSG = "～説明～";
		private string OK_BTN = "SE_ok_button";
		private string SE_SLOT_SELECT = "SE_slotselect";

		/// <summary>
		/// The same keys are used both to read server responses and to build post data, so they
		/// must match the server's field names.
		/// </summary>
		private string PUT_OYAJI_DATA = "put_oyaji_data";
		private string ITEM_LST_DATA = "item_list_data";
		private string NET_LST_DATA = "net_list_data";
		private string DECK_DATA = "deck_data";
		private string USER_ID = "user_id";
		private string OYAJI_ID = "oyaji_id";
		private string MISSION_ID = "mission_id";
		private string ITEM_NUM = "item_num";
		private string NET_NUM = "net_num";
		private string NEW_FLG = "new_flag";
		private string OYAJI = "oyaji";
		private string OYAJI_1 = "oyaji1";
		private string OYAJI_2 = "oyaji2";
		private string OYAJI_3 = "oyaji3";
		private string ITEM = "item_id";
		private string SKIN = "net_skin";
		private string COST = "cost";
		private string DECK_FLG = "deck_flag";

		/// <summary>
		/// The active tab's background is tinted WHITE and the other two BLACK.
		/// </summary>
		private Color BLACK = new Color(0.2f, 0.2f, 0.2f, 1);
		private Color WHITE = new Color(1, 1, 1, 1);

		[SerializeField]
		private RectTransform _bgRect;

		private List<ItemMaster> _itemDataLst;		                       // マスターアイテムデータ
		private List<OyajiParam> _oyajiMstLst;                             // オヤジパラメータマスターデータ
		private List<netMaster> _netMasterLst;		                       // マスターネットデータ
		private List<typeMaster> _typeMasterLst;                           // オヤジタイプマスターデータ
		private IDictionary _deckData;	                                   // マイデッキデータ
		private IList _userItemDataList;                                   // ユーザーアイテムデータリスト
		private IList _userSkinDataList;				                   // ユーザースキンデータリスト
		/// <summary>
		/// Filled by GetUserOyajiData, then reordered and paged by SortOyajiList.
		/// </summary>
		private List<UserOyajiData> _userOyajiDataList = new List<UserOyajiData>(); // 所持オヤジデータ
		public Dictionary<string, Sprite> _itemImgPool = new Dictionary<string, Sprite>();		// アイテム画像プール
		/// <summary>
		/// Each key is a two-element array {item id, owned count}, and each value is the 1-based
		/// page number. The pool is only iterated in this class, never looked up by key.
		/// </summary>
		private Dictionary<int[], int> _userItemDataPool = new Dictionary<int[], int>();		// ユーザーアイテムデータプール
		/// <summary>
		/// Maps a net id to its 1-based page number, computed the same way as for items.
		/// </summary>
		private Dictionary<int, int> _userNetDataPool = new Dictionary<int, int>();  			// ユーザーネットデータプール

		/// <summary>
		/// Each page counter is moved by PageFeed and wrapped back into range by the matching
		/// Set*List method.
		/// </summary>
		private int _showOyajiPage = 1;                                    // オヤジページ数（デフォルト1）
		private int _showItemPage = 1;                                     // アイテムページ数（デフォルト1）
		private int _showNetPage = 1;					                   // ネットページ数（デフォルト1）
		/// <summary>
		/// Holds one id per SLOT_CATEGORY index; -1 marks an empty slot, which is also the value
		/// posted for it.
		/// </summary>
		private int[] _slotData = { -1, -1, -1, -1, -1 };	               // 入力データを渡す配列
		/// <summary>
		/// Starts at 0, is raised by SetDeck and OyajiSlotSet and lowered by EmptySlot, so it
		/// always tracks the rarity sum of the filled oyaji slots.
		/// </summary>
		private int _nowCost;                                              // 現在のコスト
		private Button _goToMainBtn;                                       // マップページに戻る（OKボタン)を押した時のボタン
		/// <summary>
		/// Holds the lit SelectFrame for each slot, so it can be switched off when the slot is
		/// replaced or emptied.
		/// </summary>
		private GameObject[] _slotSetObj = new GameObject[5];              // スロットにセットするゲームオブジェ

		[SerializeField]
		private Sprite _nullImg;					                       // 空のスロット画像
		[SerializeField]
		private GameObject[] _oyajiListNodes;				               // オヤジのノード
		[SerializeField]
		private GameObject[] _itemListNodes;				               // アイテムのノード
		[SerializeField]
		private GameObject[] _skinListNodes;				               // ネットノード
		[SerializeField]
		private Image[] _deckSlot = new Image[5];			               // マイデッキのスロット画像
		[SerializeField]
		private Button _oyajiListTab;                                      // オヤジ一覧のタブ
		[SerializeField]
		private Button _itemListTab;					                   // アイテム一覧のタブ
		[SerializeField]
		private Button _skinListTab;					                   // ネット一覧のタブ
		[SerializeField]
		private Image _oyajiListBg;  					                   // オヤジのタブ背景
		[SerializeField]
		private Image _itemListBg;                                         // アイテムのタブ背景
		[SerializeField]
		private Image _skinListBg;										   // ネットのタブ背景
		[SerializeField]
		private GameObject _oyajiList;					    			   // オヤジ一覧　ラッパー
		[SerializeField]
		private GameObject _itemList;						               // アイテム一覧　ラッパー
		[SerializeField]
		private GameObject _skinList;					    			   // ネット　ラッパー
		[SerializeField]
		private GameObject[] _arrowBtns;				                       // ページを捲る唯の矢印
		[SerializeField]
		private GameObject _GoToMapPopup;			                       // マップページに戻る確認のポップアップ
		[SerializeField]
		private GameObject _oyajiSlotMask;				                   // オヤジカテゴリータブのマスク
		[SerializeField]
		private GameObject _itemSlotMask;					               // アイテムカテゴリータブのマスク
		private Text _costLabel;                                           // コスト表示
		[SerializeField]
		private GameObject _showPopupBtn;                                  // 表示するポップアップ
		[SerializeField]
		private GameObject _sortPopup;                                     // ソートポップアップ
		[SerializeField]
		private Button[] _sortCategoryBtn;                                 // ソートカテゴリーボタン
		/// <summary>
		/// Set by SortCategorySelect on every button press but not used for the list order until
		/// SortOyajiList runs.
		/// </summary>
		private int _selectSortCategory;                                   // 選択中のソートカテゴリー番号
		/// <summary>
		/// Updated only by SortOyajiList; ShowSortPopup restores the highlight from this value.
		/// </summary>
		private int _submitSortCategory;                                   // 適用済みソートカテゴリー番号
        /// <summary>
        /// Lists oyaji ids whose NewIcon was hidden by placing them in a slot. This keeps the icon
        /// hidden across redraws, and TransScene sends the ids to the server.
        /// </summary>
        private List<int> _newIconList = new List<int>();                  // 新規取得リスト

        private Button _backButton;
		private bool _isMission;
		/// <summary>確認用</summary>
		[SerializeField]
		private Button _okBtn;
		[SerializeField]
		private Button _cancelBtn;
		private GameObject _msgPop;

		/// <summary>ゲームオブジェVoid Awake</summary>
		void Awake () {
			// Registers Destoracter with the fade controller so this object is torn down before a
			// scene transition.
			FadeBase.Instance.SetBeforeTransitionAction(Destoracter);
		}

		/// <summary>引数なしコールバック</summary>
		static Action ra;
		/// <summary>
		/// Static, so the lambda stored in it during tutorial step 2 can refer to itself and remove
		/// itself from the button.
		/// </summary>
		static UnityAction _callback = null;

		void Start () {
			CommonUtil.Instance.GetAssetSprite(CommonConst.ASSET_BUNDLE_NAMES["SUPPORT_ITEM_SINGLE"], _itemImgPool);  // アイテム画像データ
			// Only a scene named exactly "Mission" counts as mission mode.
			_isMission = SceneManager.GetActiveScene().name == "Mission";
			// マスターデータ呼び出し
			this._oyajiMstLst = GameDataModule.GetData<OyajiParam>(CommonConst.MASTER_RES_DATA[6]);         // オヤジパラメータマスターデータ
			this._itemDataLst = GameDataModule.GetData<ItemMaster>("item_master");                          // マスターアイテムデータ
			this._netMasterLst = GameDataModule.GetData<netMaster>("net_master");                           // マスターネットデータ
			this._typeMasterLst = GameDataModule.GetData<typeMaster>("type_master");                        // オヤジタイプマスターデータ

			// マスター化していないものをコンポーネント化
			this._goToMainBtn = this._GoToMapPopup.transform.FindChild("OKButton").GetComponent<Button>();  // ページに戻るボタン
			// FindChild needs children named exactly "OKButton" under the popup and "Cost" under
			// this object, or GetComponent is called on null.
			this._costLabel = transform.FindChild("Cost").GetComponent<Text>();								// 払うKP表示

			// ページ送り用の矢印ボタンにアクション登録
			for (int cnt = 0; cnt < this._arrowBtns.Length; cnt++) {
				// Copies the loop counter so that each pair of listeners keeps its own list index
				// instead of sharing the loop variable.
				int category = cnt;
				// Arrow index 0 pages the oyaji list, 1 the item list and 2 the net list, matching
				// the switch in PageFeed.
				this._arrowBtns[category].transform.FindChild("RightBtn").GetComponent<Button>().onClick.AddListener(() => { PageFeed(category, 1); });
				this._arrowBtns[category].transform.FindChild("LeftBtn").GetComponent<Button>().onClick.AddListener(() => { PageFeed(category, -1); });
			}

			// 切り替えボタンの背景を調整
			this._skinListBg.color = BLACK;
			this._oyajiListBg.color = WHITE;
			this._itemListBg.color = BLACK;

			// チュートリアル状態なら禁止
			if(PlayerPrefs.GetInt("user_tutorial") != 13) this._itemListTab.interactable = false;
			
			// 各ボタンにアクションを登録
			this._oyajiListTab.onClick.AddListener(() => {
				// Each tab handler shows its own list, hides the other two, brings its background
				// to the front and lights it WHITE. The oyaji tab hides _oyajiSlotMask and shows
				// _itemSlotMask, while the item and skin tabs do the reverse. The sort popup
				// button is shown only on the oyaji tab.
				Common.AudioManager.Instance.Play(OK_BTN, false);
				this._skinList.SetActive(false);
				this._itemList.SetActive(false);
				this._oyajiList.SetActive(true);
				this._showPopupBtn.SetActive(true);
				this._oyajiListBg.transform.SetAsLastSibling();
				this._skinListBg.color = BLACK;
				this._oyajiListBg.color = WHITE;
				this._itemListBg.color = BLACK;
				this._oyajiSlotMask.SetActive(false);
				this._itemSlotMask.SetActive(true);
			});
			this._itemListTab.onClick.AddListener(() => { 
				Common.AudioManager.Instance.Play(OK_BTN, false);
				this._oyajiList.SetActive(false);
                this._skinList.SetActive(false);
				this._itemList.SetActive(true);
				this._showPopupBtn.SetActive(false);
				this._itemListBg.transform.SetAsLastSibling();
				this._skinListBg.color = BLACK;
				this._oyajiListBg.color = BLACK;
				this._itemListBg.color = WHITE;
				this._oyajiSlotMask.SetActive(true);
				this._itemSlotMask.SetActive(false);
                // Runs the item tutorial while the stored step is below 5; MissionSet_Tutorial
                // itself acts only on steps 0 to 3.
                if (PlayerPrefs.GetInt("user_item_tutorial") < 5) this.MissionSet_Tutorial();
			});
            this._skinListTab.onClick.AddListener(() => { 
				Common.AudioManager.Instance.Play(OK_BTN, false);
				this._oyajiList.SetActive(false);
				this._itemList.SetActive(false);
                this._skinList.SetActive(true);
                this._showPopupBtn.SetActive(false);
                this._skinListBg.transform.SetAsLastSibling();
                this._skinListBg.color = WHITE;
                this._oyajiListBg.color = BLACK;
				this._itemListBg.color = BLACK;
				this._oyajiSlotMask.SetActive(true);
				this._itemSlotMask.SetActive(false);
            });

			// バックボタンにアクションを登録
			this._backButton = transform.FindChild("NGButton").GetComponent<Button>();
			this._backButton.onClick.AddListener(() => {
				// Cancelling re-shows the back button owned by the scene manager for the current
				// mode.
				if (_isMission) MissionManager._backBtn.gameObject.SetActive(true);
				else MapManager._backBtn.gameObject.SetActive(true);
			});

			// 背景リサイズ合わせ
			this._bgRect.sizeDelta = GameObject.Find("BackGround/Image").GetComponent<RectTransform>().sizeDelta;
			
			//===============================================================//
			// サーバーに問い合わせ
			IDictionary deckSendPostDataList = new Dictionary<string, object>();
			// The three requests are queued and then started with one AccessStart call. Their
			// responses are handled by GetDeckData, GetUserOyajiData and GetUserData. The deck is
			// requested for the selected mission or map id, with deck_flag 0.
			deckSendPostDataList[USER_ID] = PlayerPrefs.GetString("user_id");
			deckSendPostDataList[MISSION_ID] = _isMission ? MissionManager._selectMission : MapManager._selectMapId;
			deckSendPostDataList[DECK_FLG] = 0;
			ApiRequest deckDataRequest = new ApiRequest(
				ApiConfig.MISSION_DECK_DATA,
				deckSendPostDataList, GetDeckData);
			ApiAccess.ApiModule.ModuleInstance.SetApiRequest(deckDataRequest);
			IDictionary userOyajiDataPost = new Dictionary<string, object>();
			userOyajiDataPost[USER_ID] = PlayerPrefs.GetString("user_id");
			ApiRequest userOyajiDataRequest = new ApiRequest(
				ApiConfig.HOME_DATA,
				userOyajiDataPost, GetUserOyajiData);
			ApiAccess.ApiModule.ModuleInstance.SetApiRequest(userOyajiDataRequest);
			IDictionary userDataPost = new Dictionary<string, object>();
			userDataPost[USER_ID] = PlayerPrefs.GetString("user_id");
			ApiRequest userDataRequest = new ApiRequest(
				ApiConfig.USER_DATA, userDataPost, GetUserData);
			ApiAccess.ApiModule.ModuleInstance.SetApiRequest(userDataRequest);
			ApiAccess.ApiModule.ModuleInstance.AccessStart();
		}

		private void Destoracter(){
			// Deactivates first, then destroys the object, so it is hidden at once even though
			// Destroy takes effect later in the frame.
			this.gameObject.SetActive(false);
			GameObject.Destroy(this.gameObject);
		}

		void OnDestroy () {
			// Clears the master lists and pools and drops the serialized references when the
			// object is destroyed.
			AudioManager.Instance.AudioReset();
			Resources.UnloadUnusedAssets();
			_itemDataLst.Clear();
			_oyajiMstLst.Clear();
			_netMasterLst.Clear();
			_typeMasterLst.Clear();
			_userOyajiDataList.Clear();
			_itemImgPool.Clear();
			_userItemDataPool.Clear();
			_userNetDataPool.Clear();

			this._nullImg = null;
			this._oyajiListNodes = null;
			this._itemListNodes = null;
			this._skinListNodes = null;
			this._oyajiListTab = null;
			this._itemListTab = null;
			this._skinListTab = null;
			this._oyajiListBg = null;
			this._itemListBg = null;
			this._skinListBg = null;
			this._oyajiList = null;
			this._itemList = null;
			this._skinList = null;
			this._arrowBtns = null;
			this._deckSlot = null;
			this._GoToMapPopup = null;
			this._goToMainBtn = null;
			this._oyajiSlotMask = null;
			this._itemSlotMask = null;
			this._costLabel = null;
			this._showPopupBtn = null;
			this._sortPopup = null;
			this._sortCategoryBtn = null;
			this._backButton = null;
			this._msgPop = null;
			this._slotSetObj = null;
			this._okBtn = null;
			this._cancelBtn = null;
		}

		// マイデッキデータをセット
		public IEnumerator GetDeckData(IDictionary receiveData) {

			// マイデッキデータ設定
			if (CommonUtil.IsEmpty(receiveData, DECK_DATA) == false) {
				// Only the first element of the deck_data list is used as the deck.
				IList deckDataList = receiveData[DECK_DATA] as IList;
				this._deckData = deckDataList[0] as IDictionary;
				SetDeck();
			}

			yield break;
		}

		// ユーザー所持オヤジデータをセット
		public IEnumerator GetUserOyajiData(IDictionary receiveData) {

			// ユーザー所持オヤジデータ設定
			if (CommonUtil.IsEmpty(receiveData, PUT_OYAJI_DATA) == false) {
				IList _oyajiDataList = receiveData[PUT_OYAJI_DATA] as IList;
				int nodeCnt = 0;

				// Each owned entry is matched to its master row by oyaji_id. The display fields
				// are copied from the master, and only the new flag is taken from the response.
				while(nodeCnt < _oyajiDataList.Count) {
					IDictionary oyajiReceiveData = _oyajiDataList[nodeCnt] as IDictionary;
					OyajiParam oyajiData = GameDataModule.Find(this._oyajiMstLst, delegate (OyajiParam local) {
						return local.id == System.Convert.ToInt32(oyajiReceiveData[OYAJI_ID]);
					});
					UserOyajiData userOyajiData = new UserOyajiData();
					userOyajiData.oyajiID = oyajiData.id;
					userOyajiData.name = oyajiData.name;
					userOyajiData.rare = oyajiData.rare;
					userOyajiData.typeID = oyajiData.typeId;
					userOyajiData.graphics = oyajiData.graphicsEvolve;
					userOyajiData.newFlg = System.Convert.ToInt32(oyajiReceiveData[NEW_FLG]);
					this._userOyajiDataList.Add(userOyajiData);
					nodeCnt++;
				}

				// Sorting also assigns page numbers and draws page 1, so the list appears once
				// this response has been handled.
				SortOyajiList();
			}

			yield break;
		}

		// ユーザーデータをセット
		public IEnumerator GetUserData(IDictionary receiveData) {

			// ユーザーアイテムデータ設定
			if (CommonUtil.IsEmpty(receiveData, ITEM_LST_DATA) == false) {
				_userItemDataList = receiveData[ITEM_LST_DATA] as IList;
				int nodeCnt = 0;

				while (nodeCnt < this._userItemDataList.Count) {
					IDictionary userItemData = this._userItemDataList[nodeCnt] as IDictionary;
					// Four entries per page: index 5 gives 5 / 4 + 1 = 2, so it goes on page 2.
					int setPageNum = (nodeCnt / 4) + 1;
					int[] itemDataSet = { System.Convert.ToInt32(userItemData[ITEM]), System.Convert.ToInt32(userItemData[ITEM_NUM]) };
					// Each call creates a new array, so two entries with the same item id still
					// become separate keys.
					this._userItemDataPool.Add(itemDataSet, setPageNum);
					nodeCnt++;
				}

				// Draws the first page of items as soon as they arrive.
				SetItemList(1);
			}

			// ユーザースキンデータ設定
			if (CommonUtil.IsEmpty(receiveData, NET_LST_DATA) == false) {
				_userSkinDataList = receiveData[NET_LST_DATA] as IList;
				int nodeCnt = 0;

				while (nodeCnt < this._userSkinDataList.Count) {
					IDictionary userNetData = this._userSkinDataList[nodeCnt] as IDictionary;
					int setPageNum = (nodeCnt / 4) + 1;
					// Net entries take their id from the "item_id" field of each response row.
					this._userNetDataPool.Add(System.Convert.ToInt32(userNetData[ITEM]), setPageNum);
					nodeCnt++;
				}

				SetNetList(1);
			}

			yield break;
		}

		// 起動時のデッキ情報を当て込み。
		private void SetDeck() {

			// 入力データを配列に格納
			this._slotData[0] = System.Convert.ToInt32(_deckData[OYAJI_1]);
			this._slotData[1] = System.Convert.ToInt32(_deckData[OYAJI_2]);
			this._slotData[2] = System.Convert.ToInt32(_deckData[OYAJI_3]);
			this._slotData[3] = System.Convert.ToInt32(_deckData[ITEM]);
			this._slotData[4] = System.Convert.ToInt32(_deckData[SKIN]);

			// UIにデータを実装
			for (int editCnt = 0; editCnt < this._deckSlot.Length; editCnt++) {
				string imgPath = null;

				// An id of -1 shows _nullImg; any other id is looked up in the master table for
				// its slot type.
				if (this._slotData[editCnt] != -1) {
					switch ((SLOT_CATEGORY)editCnt) {
						case SLOT_CATEGORY.OYAJI_1:
						case SLOT_CATEGORY.OYAJI_2:
						case SLOT_CATEGORY.OYAJI_3:
							OyajiParam oyajiData = this._oyajiMstLst.Find(localData => localData.id == (this._slotData[editCnt]));
							this._deckSlot[editCnt].sprite = this._isMission ? MissionManager.Instance._oyajiImgPool[oyajiData.graphicsEvolve] : MapManager.Instance._oyajiImgPool[oyajiData.graphicsEvolve];
							// Only the oyaji slots add to the cost. With rarities 1, 2 and 3 in
							// the three slots, _nowCost becomes 6 and the label reads "6 / "
							// followed by the deck's cost field.
							this._nowCost += oyajiData.rare;
							break;
						case SLOT_CATEGORY.ITEM:
							imgPath = this._itemDataLst.Find(localData => localData.id == (this._slotData[editCnt])).graphics;
							this._deckSlot[3].sprite = this._itemImgPool[imgPath];
							break;
						case SLOT_CATEGORY.SKIN:
							imgPath = this._netMasterLst.Find(localData => localData.id == (this._slotData[editCnt])).graphics;
							this._deckSlot[4].sprite = this._isMission ? MissionManager.Instance._netImgPool[imgPath] : MapManager.Instance._netImgPool[imgPath];
							break;
					}
				} else {
					this._deckSlot[editCnt].sprite = this._nullImg;
				}
			}

			// 現在のコスト表示
			this._costLabel.text = this._nowCost + " / " + this._deckData[COST].ToString();
		}

		// オヤジスロットをセット
		private void OyajiSlotSet(OyajiParam oyajiData, Transform node) {

			// 音を鳴らす
			AudioManager.Instance.Play(OK_BTN, false);

			// すでにスロットにセットされていたら処理をスキップ
			for (int cnt = 0; cnt < 3; cnt++) {
				if (this._slotData[cnt] == oyajiData.id) return;
			}

			// 空いているスロットにデータを当て込む
			for (int searchSlot = 0; searchSlot < 3; searchSlot++) {
				// A slot counts as free when its sprite is missing or is named "UIMask". The first
				// free slot from index 0 is filled; if all three are taken, nothing changes.
				if (this._deckSlot[searchSlot].sprite == null || this._deckSlot[searchSlot].sprite.name == "UIMask") {

                    // データ反映
                    this._deckSlot[searchSlot].sprite = this._isMission ? MissionManager.Instance._oyajiImgPool[oyajiData.graphicsEvolve] : MapManager.Instance._oyajiImgPool[oyajiData.graphicsEvolve];
					GameObject selectMask = node.FindChild("SelectFrame").gameObject;
					selectMask.SetActive(true);
					GameObject newIcon = node.transform.FindChild("NewIcon").gameObject;
					// Hides the new mark on first use and records the id, so SetOyajiList keeps it
					// hidden on later redraws.
					if(newIcon.activeSelf) {
						newIcon.SetActive(false);
						_newIconList.Add(oyajiData.id);
					}
					this._slotData[searchSlot] = oyajiData.id;
					this._slotSetObj[searchSlot] = selectMask;

					// コスト表記変更
					this._nowCost += oyajiData.rare;
					this._costLabel.text = this._nowCost + " / " + this._deckData[COST].ToString();

					// コストが変更されたら赤く反応
					this._costLabel.color = (this._nowCost <= System.Convert.ToInt32(this._deckData[COST])) ? new Color(0, 0, 0) : new Color(1, 0, 0);
					break;
				}
			}
		}

		// アイテムスロットにセット
		private void ItemSlotSet(int itemId, string imgKey, Transform node) {

			// 音を鳴らす
			AudioManager.Instance.Play(OK_BTN, false);

			// すでにスロットにセットされていたら処理をスキップ
			if (this._slotData[3] == itemId) return;

			// データ反映
			this._deckSlot[3].sprite = this._itemImgPool[imgKey];
			GameObject selectMask = node.FindChild("SelectFrame").gameObject;
			selectMask.SetActive(true);
			this._slotData[3] = itemId;
			// Switches off the previously lit frame unless it is the same object that was just
			// lit.
			if (this._slotSetObj[3] != null && selectMask != this._slotSetObj[3]) this._slotSetObj[3].SetActive(false);
			this._slotSetObj[3] = selectMask;
			return;
		}

		// スキンスロットにセット
		private void SkinSlotSet(int skinId, string imgKey , Transform setTransform) {

			// 音を鳴らす
			AudioManager.Instance.Play(OK_BTN, false);

			// すでにスロットにセットされていたら処理をスキップ
			if (this._slotData[4] == skinId) return;

			// データ反映
			this._deckSlot[4].sprite = this._isMission ? MissionManager.Instance._netImgPool[imgKey] : MapManager.Instance._netImgPool[imgKey];
			GameObject selectMask = setTransform.FindChild("SelectFrame").gameObject;
			selectMask.SetActive(true);
			this._slotData[4] = skinId;
			// Same replace-and-unlight logic as the item slot, applied to slot index 4.
			if (this._slotSetObj[4] != null && selectMask != (this._slotSetObj[4])) this._slotSetObj[4].SetActive(false);
			this._slotSetObj[4] = selectMask;
			return;
		}

		// スロットをリセットするボタン
		public void EmptySlot(Button selectButton) {

			// 音を鳴らす
			AudioManager.Instance.Play(OK_BTN, false);

			// コストを表記に反映
			if (System.Convert.ToInt32(selectButton.name) < 3 && this._slotData[int.Parse(selectButton.name)] != -1) {
				OyajiParam orgData = this._oyajiMstLst.Find(localData => localData.id == (this._slotData[int.Parse(selectButton.name)]));
				this._nowCost -= orgData.rare;
				this._costLabel.text = this._nowCost + " / " + this._deckData[COST].ToString();

				// コストが変更されたら赤く反応
				this._costLabel.color = (this._nowCost <= System.Convert.ToInt32(this._deckData[COST])) ? new Color(0, 0, 0) : new Color(1, 0, 0);
			}

			// セットオブジェを初期化
			if (this._slotSetObj[int.Parse(selectButton.name)] != null && this._slotSetObj[int.Parse(selectButton.name)].transform.parent.name == this._slotData[int.Parse(selectButton.name)].ToString()) {
				this._slotSetObj[int.Parse(selectButton.name)].SetActive(false);
				this._slotSetObj[int.Parse(selectButton.name)] = null;
			}
			
			// データを初期化
			this._slotData[int.Parse(selectButton.name)] = -1;
			// The slot's image is expected on the button's first child.
			Image deckImg = selectButton.transform.GetChild(0).GetComponent<Image>();
			deckImg.sprite = this._nullImg;
		}

		// デッキ変更ボタン
		public void UpDateDeckData() {

			// 音を鳴らす
			AudioManager.Instance.Play(OK_BTN, false);

			// The deck is posted only when the cost is within the limit; otherwise a caution
			// message is shown and nothing is sent.
			if (this._nowCost <= System.Convert.ToInt32(this._deckData[COST])) {

				// 必要に応じて確認ポップアップを表示
				this._GoToMapPopup.SetActive(true);
				WindowBase.WindowAppearanceAnim(this._GoToMapPopup);
				// Clears earlier listeners, so pressing the deck button several times still leaves
				// a single update action on the OK button.
				this._goToMainBtn.onClick.RemoveAllListeners();
				this._goToMainBtn.onClick.AddListener(() =>
				{

					// デッキデータを更新
					IDictionary deckPostData = new Dictionary<string, object>();
					deckPostData[USER_ID] = PlayerPrefs.GetString("user_id");
					deckPostData[COST] = this._nowCost;
					// The net count is passed through unchanged from the deck loaded at start.
					deckPostData[NET_NUM] = this._deckData[NET_NUM];
					deckPostData[OYAJI_1] = this._slotData[(int)SLOT_CATEGORY.OYAJI_1];
					deckPostData[OYAJI_2] = this._slotData[(int)SLOT_CATEGORY.OYAJI_2];
					deckPostData[OYAJI_3] = this._slotData[(int)SLOT_CATEGORY.OYAJI_3];
					deckPostData[ITEM] = this._slotData[(int)SLOT_CATEGORY.ITEM];
					deckPostData[SKIN] = this._slotData[(int)SLOT_CATEGORY.SKIN];
					ApiRequest deckUpdateRequest = new ApiRequest(
						ApiConfig.MISSION_DECK_UPDATE,
						deckPostData, TransScene);
					ApiAccess.ApiModule.ModuleInstance.SetApiRequest(deckUpdateRequest);
					ApiAccess.ApiModule.ModuleInstance.AccessStart();
				});

			} else {

				// 予算オーバー
				CommonUtil.Instance.ShowMsgPop(
					MsgConst.CAUTION_MSG[12], 35, false, null, null
					, UnityEngine.TextAnchor.MiddleLeft, null, true, string.Empty);
			}
		}

		// デッキ変更時に問い合わせデータを渡し、ページ遷移する
		public IEnumerator TransScene(IDictionary receiveData) {

			// 音を鳴らす
			AudioManager.Instance.Play(OK_BTN, false);

			// マスター＆ユーザーデータをクリア
			_itemDataLst.Clear();
			_oyajiMstLst.Clear();
			_netMasterLst.Clear();
			_typeMasterLst.Clear();
			_userOyajiDataList.Clear();
			_itemImgPool.Clear();
			_userItemDataPool.Clear();
			_userNetDataPool.Clear();
            // When any new marks were hidden, posts them as a list of {oyaji_id: id} entries so
            // the server can clear their new flags; the response is handed to GetUserData.
            if (_newIconList.Count > 0)
            {
                List<Dictionary<string, int>> _oyajiIdPost = new List<Dictionary<string, int>>();
                for (int cnt = 0; cnt < _newIconList.Count; cnt++)
                {
                    _oyajiIdPost.Add(new Dictionary<string, int> { { OYAJI_ID, _newIconList[cnt] } });
                }
                // 所持オヤジの新規取得フラグをサーバーに送る
                IDictionary downNewFlgPost = new Dictionary<string, object>();
                downNewFlgPost[USER_ID] = PlayerPrefs.GetString("user_id");
                downNewFlgPost[OYAJI] = _oyajiIdPost.ToArray();
                ApiRequest userDataRequest = new ApiRequest(
                    ApiConfig.MISSION_DOWN_NEW_FLAG, downNewFlgPost, GetUserData);
                ApiAccess.ApiModule.ModuleInstance.SetApiRequest(userDataRequest);
                ApiAccess.ApiModule.ModuleInstance.AccessStart();
            }
            WindowBase.WindowDeleteAnim(_GoToMapPopup);

            // Stores MAIN as the next scene, saves PlayerPrefs, and starts a one-second fade into
            // it with the loading display on.
            PlayerPrefs.SetInt("next_scene", (int)BaseBtnController.SCENES.MAIN);
			PlayerPrefs.Save();
			FadeBase.Instance.FadeInLoadLevel(CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.MAIN], 1f);
			FadeBase.Instance.FadeMake();
			FadeBase.Instance.LoadingOn = true;

			yield break;
		}

		// ソートボタン
		public void ShowSortPopup() {
			// Reopening the popup highlights the committed category and resets the pending
			// selection to it, so an unapplied choice is dropped.
			WindowBase.WindowAppearanceAnim(_sortPopup);
			// 現在のソートを反映して、ウィンドウを表示
			SortCategorySelect(_submitSortCategory);
		}

		// カテゴリー選択
		public void SortCategorySelect(int btnId) {

			// 一旦全てリセットして、選択されたボタンだけ発光させる
			for (int i = 0; i < _sortCategoryBtn.Length; i++) {
				_sortCategoryBtn[i].GetComponent<Image>()
					.color = (btnId == i) ? new Color(0.3f, 0.3f, 0.3f) : new Color(1, 1, 1);
			}
			_selectSortCategory = btnId;
		}

		// 所持オヤジリストをソート
		public void SortOyajiList() {

			// 以下複雑に思われるが、ページ送りに合わせて格納
			this._userOyajiDataList.Sort(CompareByID);
			_submitSortCategory = _selectSortCategory;
			for (int page = 0; page < _userOyajiDataList.Count; page++) {
				// With 9 entries, indexes 0–3 get page 1, 4–7 page 2, and index 8 page 3.
				int showPageNum = (page / 4) + 1;
				UserOyajiData newUserOyajiData = new UserOyajiData();
				newUserOyajiData = _userOyajiDataList[page];
				newUserOyajiData.oyajiPage = showPageNum;
				_userOyajiDataList[page] = newUserOyajiData;
			}
			WindowBase.WindowDeleteAnim(_sortPopup);
			SetOyajiList(1);
		}

		// ソート判定
		int CompareByID(UserOyajiData front, UserOyajiData back) {

			// A negative result puts front first. Every order after DEFAULT breaks ties by
			// ascending id. For COST_DOWN with front rarity 3 and back rarity 1, back − front =
			// −2, so the rarer entry comes first.
			int result = 0;
			switch ((SORT_CATEGORY)_selectSortCategory) {
			case SORT_CATEGORY.DEFAULT:
				result = front.oyajiID - back.oyajiID;
				break;
			case SORT_CATEGORY.COST_UP:
				result = (front.rare - back.rare) == 0 ? (front.oyajiID - back.oyajiID) : (front.rare - back.rare);
				break;
			case SORT_CATEGORY.COST_DOWN:
				result = (back.rare - front.rare) == 0 ? (front.oyajiID - back.oyajiID) : (back.rare - front.rare);
				break;
			case SORT_CATEGORY.SKIL_UP:
				result = (front.typeID - back.typeID) == 0 ? (front.oyajiID - back.oyajiID) : (front.typeID - back.typeID);
				break;
			}

			return result;
		}

		// オヤジリストを更新
		private void SetOyajiList(int showPage) {

			// ページ数設定
			int allShowPage = ((_userOyajiDataList.Count % 4) != 0) ? (_userOyajiDataList.Count / 4) + 1 : (_userOyajiDataList.Count / 4);
			if (allShowPage == 0) allShowPage = 1;
			if (showPage < 1) showPage = allShowPage;
			if (showPage > allShowPage) showPage = 1;

			// ノードを初期化
			for (int cnt = 0; cnt < 4; cnt++) {
				this._oyajiListNodes[cnt].SetActive(false);
				this._oyajiListNodes[cnt].transform.FindChild("SelectFrame").gameObject.SetActive(false);
				this._oyajiListNodes[cnt].transform.FindChild("NewIcon").gameObject.SetActive(true);
			}

			// 表示ノードに持っているオヤジをセット
			int setCount = 0;            // 4つの表示ノードのどこに表示するか判定するための変数
			// setCount picks the next of the four nodes; SortOyajiList puts at most four entries
			// on any page.
			for (int searchData = 0; searchData < _userOyajiDataList.Count; searchData++) {
				UserOyajiData userOyajiData = _userOyajiDataList[searchData];
				if (userOyajiData.oyajiPage == showPage) {

					// データ取得
					OyajiParam oyajiData = this._oyajiMstLst.Find(localData => localData.id == userOyajiData.oyajiID);

					// カレントオヤジ表示
					Transform nodeBtn = this._oyajiListNodes[setCount].transform;
					nodeBtn.gameObject.SetActive(true);
					// The node is renamed to the oyaji id; EmptySlot compares its frame's parent
					// name with this.
					nodeBtn.name = oyajiData.id.ToString();                 // もしかしたら入らないかも
					if (oyajiData.typeId != -1) {
						typeMaster typeMaster = this._typeMasterLst.Find(localData => localData.id == oyajiData.typeId);
						nodeBtn.FindChild("Detail").GetComponent<Text>().text = typeMaster.name;
					} else {
						nodeBtn.FindChild("Detail").GetComponent<Text>().text = "スキル無し。";
					}
					nodeBtn.transform.FindChild("Image").GetComponent<Image>().sprite = this._isMission ? MissionManager.Instance._oyajiImgPool[oyajiData.graphicsEvolve] : MapManager.Instance._oyajiImgPool[oyajiData.graphicsEvolve];
					nodeBtn.transform.FindChild("Name").GetComponent<Text>().text = oyajiData.name;
					SetNum(nodeBtn, oyajiData.rare, false);
					// The new mark shows only for entries flagged new that have not yet been
					// placed in a slot on this screen.
					nodeBtn.transform.FindChild("NewIcon").gameObject.SetActive(!this._newIconList.Contains(oyajiData.id) && userOyajiData.newFlg == 1);           

					// Relights the frame and rebinds _slotSetObj when this oyaji sits in any of
					// the three slots, so the selection survives paging.
					for (int dataCount = 0; dataCount < 3; dataCount++) {
						GameObject selectMask = nodeBtn.FindChild("SelectFrame").gameObject;
						if (this._slotData[dataCount] == oyajiData.id) {
							selectMask.SetActive(true);
							this._slotSetObj[dataCount] = selectMask;
						}
					}

					// ボタンアクションの登録
					OyajiParam selectOyajiData = oyajiData;
					Button nodeButton = nodeBtn.GetComponent<Button>();
					// Clears earlier listeners, because nodes are reused for other entries on
					// every redraw.
					nodeButton.onClick.RemoveAllListeners();
					nodeButton.onClick.AddListener(() => {
						OyajiSlotSet(selectOyajiData, nodeBtn);
					});
					setCount++;
				}
				this._showOyajiPage = showPage;
			}
		}

		// アイテムリストを更新
		private void SetItemList(int showPage) {

			// ページ数設定
			if (this._userItemDataList == null) return;
			int allShowPage = ((this._userItemDataList.Count % 4) != 0) ? (this._userItemDataList.Count / 4) + 1 : (this._userItemDataList.Count / 4);
			if (allShowPage == 0) allShowPage = 1;
			if (showPage < 1) showPage = allShowPage;
			if (showPage > allShowPage) showPage = 1;

			// ノードを初期化
			for (int cnt = 0; cnt < 4; cnt++) {
				_itemListNodes[cnt].SetActive(false);
				GameObject selectMask = _itemListNodes[cnt].transform.FindChild("SelectFrame").gameObject;
				selectMask.SetActive(false);
			}

			// 表示ノードに持っているアイテムをセット
			int setCount = 0;            // 4つの表示ノードのどこに表示するか判定するための変数
			// Draws only the pool entries whose stored page equals the requested page.
			foreach (KeyValuePair<int[], int> pair in this._userItemDataPool) {
				if (pair.Value == showPage) {

					// データ取得
					ItemMaster itemData = this._itemDataLst.Find(localData => localData.id == (pair.Key[0]));

					// カレントアイテム表示
					Transform nodeBtn = _itemListNodes[setCount].transform;
					nodeBtn.gameObject.SetActive(true);
					nodeBtn.name = itemData.id.ToString();                 // もしかしたら入らないかも
					nodeBtn.transform.FindChild("Name").GetComponent<Text>().text = itemData.name;
					nodeBtn.FindChild("Detail").GetComponent<Text>().text = itemData.description;
					nodeBtn.transform.FindChild("Image").GetComponent<Image>().sprite = _itemImgPool[itemData.graphics];
					// Item nodes show the owned count (Key[1]) instead of a rarity.
					SetNum(nodeBtn, pair.Key[1], true);

					// Relights the frame when this item is the one in the item slot.
					if (this._slotData[3] == itemData.id) {
						this._slotSetObj[3] = nodeBtn.FindChild("SelectFrame").gameObject;
						this._slotSetObj[3].SetActive(true);
					}
					// ボタンアクションの登録
					int itemId = itemData.id;
					string imgKey = itemData.graphics;
					Button nodeButton = nodeBtn.GetComponent<Button>();
					nodeButton.onClick.RemoveAllListeners();
					nodeButton.GetComponent<Button>().onClick.AddListener(() =>
					{
						ItemSlotSet(itemId, imgKey, nodeBtn);
					});
					setCount++;
				}
			}
			this._showItemPage = showPage;
		}

		// スキンリストを更新
		private void SetNetList(int showPage) {

			// ページ数設定
			int allShowPage = ((this._userSkinDataList.Count % 4) != 0) ? (this._userSkinDataList.Count / 4) + 1 : (this._userSkinDataList.Count / 4);
			if (allShowPage == 0) allShowPage = 1;
			if (showPage < 1) showPage = allShowPage;
			if (showPage > allShowPage) showPage = 1;

			// ノードを初期化
			for (int cnt = 0; cnt < 4; cnt++) {
				this._skinListNodes[cnt].SetActive(false);
				GameObject selectMask = this._skinListNodes[cnt].transform.FindChild("SelectFrame").gameObject;
				selectMask.SetActive(false);
			}

			// 表示ノードに持っているスキンをセット
			int setCount = 0;            // 4つの表示ノードのどこに表示するか判定するための変数
			// Draws only the net entries whose stored page equals the requested page.
			foreach (KeyValuePair<int, int> pair in this._userNetDataPool) {
				if (pair.Value == showPage) {

					// データ取得
					netMaster netData = this._netMasterLst.Find(localData => localData.id == (pair.Key));

					// カレントスキン表示
					Transform nodeBtn = this._skinListNodes[setCount].transform;
					nodeBtn.gameObject.SetActive(true);
					nodeBtn.name = netData.id.ToString();                 // もしかしたら入らないかも
					nodeBtn.FindChild("Name").GetComponent<Text>().text = netData.name;
					nodeBtn.FindChild("Detail").GetComponent<Text>().text = netData.description;
					// Net images come from the scene manager's pool, not from _itemImgPool.
					nodeBtn.transform.FindChild("Image").GetComponent<Image>().sprite = this._isMission ? MissionManager.Instance._netImgPool[netData.graphics] : MapManager.Instance._netImgPool[netData.graphics];

					if (this._slotData[4] == netData.id) {
						this._slotSetObj[4] = nodeBtn.FindChild("SelectFrame").gameObject;
						this._slotSetObj[4].SetActive(true);			
					}
					// ボタンアクションの登録
					int skinId = netData.id;
					string imgKey = netData.graphics;
					Button nodeButton = nodeBtn.GetComponent<Button>();
					nodeButton.onClick.RemoveAllListeners();
					nodeButton.GetComponent<Button>().onClick.AddListener(() => {
						SkinSlotSet(skinId, imgKey, nodeBtn);
					});
					setCount++;
				}
			}
			this._showNetPage = showPage;
		}

		// ページ送り
		public void PageFeed(int category, int pageFeedNum) {

			// 音を鳴らす
			AudioManager.Instance.Play(SE_SLOT_SELECT, false);

			// どのリストボタンなのか判定
			switch (category) {
				// The category number matches the arrow button index wired in Start. The page is
				// moved first and then wrapped by the redraw.
				case 0:
					this._showOyajiPage += pageFeedNum;
					SetOyajiList(this._showOyajiPage);
					break;
				case 1:
					this._showItemPage += pageFeedNum;
					SetItemList(this._showItemPage);
					break;
				case 2:
					this._showNetPage += pageFeedNum;
					SetNetList(this._showNetPage);
					break;
			}
		}

		// レアリティor個数をセットする
		private void SetNum(Transform obj, int Cnt, bool isItem) {
			
			// 必要なパーツを表示
			obj.transform.FindChild("1").gameObject.SetActive(true);
			if (isItem) {
				obj.transform.FindChild("*").gameObject.SetActive(true);
				obj.transform.FindChild("10").gameObject.SetActive(true);
				obj.transform.FindChild("100").gameObject.SetActive(true);
				obj.transform.FindChild("1000").gameObject.SetActive(true);
			} else {
				obj.transform.FindChild("Cost").gameObject.SetActive(true);
			}

			// 数値をセットする
			Image[] _countImage = null;
			// Items pass four digit images and oyaji pass one to SetNumTexture together with the
			// value.
			if (isItem) {
				_countImage = new Image[4];
				_countImage[0] = obj.transform.FindChild("1").GetComponent<Image>();
				_countImage[1] = obj.transform.FindChild("10").GetComponent<Image>();
				_countImage[2] = obj.transform.FindChild("100").GetComponent<Image>();
				_countImage[3] = obj.transform.FindChild("1000").GetComponent<Image>();
			} else {
				_countImage = new Image[1];
				_countImage[0] = obj.transform.FindChild("1").GetComponent<Image>();
			}
			// 画像登録まで
			CommonUtil.Instance.SetNumTexture(Cnt, _countImage);
		}

		// チュートリアル用突っ込みイベント
		private void MissionSet_Tutorial() {

			// マイデッキ編集のみ設定
			if (this._userItemDataList == null || this._userItemDataList.Count <= 0) return;

			int tutorialSetNum = PlayerPrefs.GetInt("user_item_tutorial");
			// The stored step moves forward in order. Step 0 shows a message and moves to 1. Step
			// 1 shows a message and moves to 2. Step 2 points at the first item node and then at
			// the item slot, moving to 3. Step 3 shows a final message and stores 4. Each step
			// calls this method again to continue.
			switch (tutorialSetNum) {
				case 0:

					this._okBtn.interactable = false;
					this._cancelBtn.interactable = false;
					LauncherManager.ActiveInactiveSetting(false, LauncherManager.BTN_CATEGPRY.NONE);
					this._msgPop = CommonUtil.Instance.ShowMsgPop(MsgConst.TUTORIAL_MSG[0]
					, 35, false, () =>
					{
						// 次の処理に移行
						PlayerPrefs.SetInt("user_item_tutorial", 1);
						PlayerPrefs.Save();
						MissionSet_Tutorial();
					}, this.gameObject, UnityEngine.TextAnchor.MiddleLeft, null, true, TITLE_MSG);
					// Skipping hides the message and turns the OK, cancel and launcher buttons
					// back on.
					CommonUtil.Instance.ShowTutorialSkip(CommonConst._TUTORIAL.TUTORIAL_CHAP_END, this.gameObject, () =>
					{
						this._msgPop.SetActive(false);
						this._okBtn.interactable = true;
						this._cancelBtn.interactable = true;
						LauncherManager.ActiveInactiveSetting(true, LauncherManager.BTN_CATEGPRY.NONE);
					}
					, 4);                            
					break;

				case 1:

					this._okBtn.interactable = false;
					this._cancelBtn.interactable = false;
					LauncherManager.ActiveInactiveSetting(false, LauncherManager.BTN_CATEGPRY.NONE);
					this._msgPop = CommonUtil.Instance.ShowMsgPop(MsgConst.TUTORIAL_MSG[1]
					, 35, false, () =>
					{
						// スキップボタンを非表示にし、ボタンを有効化
						CommonUtil.Instance._skipBtn.gameObject.SetActive(false);
						this._okBtn.interactable = true;
						this._cancelBtn.interactable = true;

						// 次の処理に移行
						PlayerPrefs.SetInt("user_item_tutorial", 2);
						PlayerPrefs.Save();
						MissionSet_Tutorial();
					}, this.gameObject, UnityEngine.TextAnchor.MiddleLeft, null, true, TITLE_MSG);
					CommonUtil.Instance.ShowTutorialSkip(CommonConst._TUTORIAL.TUTORIAL_CHAP_END, this.gameObject, () =>
					{
						this._msgPop.SetActive(false);
						this._okBtn.interactable = true;
						this._cancelBtn.interactable = true;
						LauncherManager.ActiveInactiveSetting(true, LauncherManager.BTN_CATEGPRY.NONE);
					}
					, 4);
					break;

				case 2:

					this._okBtn.interactable = false;
					this._cancelBtn.interactable = false;
					CommonUtil.PointerOption pointerOpt = new CommonUtil.PointerOption();
					pointerOpt.parent = _itemListNodes[0];
					pointerOpt.angle = 0;
					pointerOpt.pos = new Vector3(155, -110, 0);
					StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOpt));
					// After the first click, the listener removes itself, stops the first pointer
					// and shows a second pointer over the item slot.
					_callback = () => {
						this._itemListNodes[0].GetComponent<Button>().onClick.RemoveListener(_callback);
						pointerOpt.run = false;

						CommonUtil.PointerOption pointerOpt2 = new CommonUtil.PointerOption();
						pointerOpt2.parent = _deckSlot[3].gameObject;
						pointerOpt2.angle = 125;
						pointerOpt2.pos = new Vector3(90, 145, 0);
						pointerOpt2.animeTimes = 2;
						// Runs when the second pointer finishes its animation, moving the tutorial
						// to step 3.
						pointerOpt2.callBack = () => {
							PlayerPrefs.SetInt("user_item_tutorial", 3);
							PlayerPrefs.Save();
							MissionSet_Tutorial();
						};
						StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOpt2));
					};
					this._itemListNodes[0].GetComponent<Button>().onClick.AddListener(_callback);
					LauncherManager.ActiveInactiveSetting(false, LauncherManager.BTN_CATEGPRY.NONE);
					break;

				case 3:
					this._msgPop = CommonUtil.Instance.ShowMsgPop(MsgConst.TUTORIAL_MSG[2]
					, 35, false, () =>
					{                        
						LauncherManager.ActiveInactiveSetting(true, LauncherManager.BTN_CATEGPRY.ADV_BTN);
						PlayerPrefs.SetInt("user_item_tutorial", 4);
						PlayerPrefs.Save();
					}, this.gameObject, UnityEngine.TextAnchor.MiddleLeft, null, true, TITLE_MSG);
					// OK and cancel are enabled at once here, but the launcher buttons are turned
					// back on only when the message closes, with ADV_BTN passed.
					this._okBtn.interactable = true;
					this._cancelBtn.interactable = true;
					LauncherManager.ActiveInactiveSetting(false, LauncherManager.BTN_CATEGPRY.NONE);
					break;
			}
		}
	}
}
