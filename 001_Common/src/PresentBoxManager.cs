/*
 * Drives a paged present box screen: it fetches the user's presents from the server, shows them
 * ten per page as cloned row objects, and sends receive requests when a row's button is pressed.
 * Awake loads the master tables and popup prefabs. Start caches child widgets of the two row
 * templates and requests the list. CallBackPresentBoxList gathers sprite names per category, waits
 * while CategoryName loads them into the SpriteList cache, then counts pages and builds the
 * current page. Each row's button calls OnReceiveButton with that row's dictionary, which is
 * stored in onReceiveData before a receive request. The receive callbacks remove that entry from
 * userPresentList and rebuild from page 1.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Shared state is userPresentList, pageNumber and maxPage, and the SpriteList cache, read and
/// written by the API callbacks and the page buttons.
/// </summary>
public class PresentBoxManager : MonoBehaviour
{
	/// <summary>
	/// Snapshot of one present entry, so the entries of a page can be split into message and
	/// present groups and reordered before their row dictionaries are rebuilt.
	/// </summary>
	public struct RecievePresentData
	{
		public int	id;
		public int	category;
		public int	item_id;
		public int	num;
		public string	text;
		/// <summary>
		/// Kept as an untyped object and copied back unchanged into the row dictionary; for LINK
		/// rows OnReceiveButton appends it after "#" to the master url.
		/// </summary>
		public object	code;
	};

	/// <summary>
	/// 進むボタンのGameObject
	/// </summary>
	[SerializeField]
	private GameObject		nextButton		= null;

	/// <summary>
	/// 戻るボタンのGameObject
	/// </summary>
	[SerializeField]
	private GameObject		previusButton	= null;

	/// <summary>
	/// Optional; Start wires PressReturnBtn only when a button is assigned.
	/// </summary>
	[SerializeField]
	private Button			ReturnBtn		= null;

	//プレゼントの説明用のコンテナ
	[SerializeField]
	private GameObject		Content			= null;
	/// <summary>
	/// Content and msgContent act as templates: CreateDisplayList writes text and icon into the
	/// template's children and then instantiates it, so each clone carries the values written just
	/// before it.
	/// </summary>
	[SerializeField]
	private GameObject		msgContent		= null;

	/// <summary>
	/// Found by child name under Content's PresentContainer in Start rather than serialized, so
	/// renaming those children in the prefab breaks the lookups there.
	/// </summary>
	private Text			txtMsgText		= null;
	[SerializeField]
	private Text			txtPresentCnt	= null;
	private Text			txtPresentName	= null;
	private Image			PresentIcon		= null;
	private GameObject		PresentImage	= null;
	/// <summary>
	/// These two belong to the msgContent template and receive the name and text of the MESSAGE to
	/// RECEPTION categories.
	/// </summary>
	private Text			txtMsgName		= null;
	private Text			txtMsgDetailText= null;

	/// <summary>
	/// スクロールView
	/// </summary>
	[SerializeField]
	public GameObject							scrview_PresentList = null;
	[SerializeField]
	public GameObject							scrview = null;
	[SerializeField]
	public Button								btnAllReceive	= null;
	/// <summary>
	/// Pixel sizes the icon is scaled to by SetTexture; GIRLY and GOLD rows use the smaller one.
	/// </summary>
	private readonly Vector2					SCALE_ITEM_ICON		= new Vector2(140, 140);
	private readonly Vector2					SCALE_GIRLY_ICON	= new Vector2(90, 90);

	private UnityEngine.UI.ScrollRect			scrRect				= null;
	private RectTransform						rectTransform		= null;

	/// <summary>
	/// Keys shared by the server's present entries and the dictionaries built by GetMasterData,
	/// which names its entries after the master class's public fields, so a master lookup with
	/// these keys finds a value only when the class has a field of exactly that name.
	/// </summary>
	private readonly string KEY_NAME					= "name";
	private readonly string KEY_DESCRIPTION				= "description";
	private readonly string KEY_GRAPHIC					= "graphic";
	private readonly string KEY_GRAPHICS				= "graphics";
	/// <summary>
	/// Read only for OYAJI_ITEM rows, in place of "graphics".
	/// </summary>
	private readonly string KEY_GRAPHICS_OYJ			= "graphicsEvolve";
	private readonly string KEY_MASTER					= "master";
	private readonly string KEY_ID						= "id";
	private readonly string KEY_ITEM_ID					= "item_id";
	private readonly string KEY_CATEGORY				= "category";
	private readonly string KEY_NUM						= "num";
	private readonly string KEY_TEXT					= "text";
	private readonly string KEY_CODE					= "code";

	/// <summary>
	/// Resources paths loaded once in Awake; the EventPopup prefab serves MESSAGE and LINK rows,
	/// the Yes prefab RECEPTION rows.
	/// </summary>
	private readonly string RESOURCE_EVENT_POP_UP		= "Prefab/UI/PresentBox/EventPopup";
	private readonly string YES_EVENT_POP_UP			= "Prefab/UI/PresentBox/EventYesPopupWindow";

	/// <summary>
	/// Rows per page; pageNumber counts from 1 and maxPage is 0 when there is no list.
	/// </summary>
	private const int							DISPLAY_LIMIT	= 10;
	private int									pageNumber		= 0;
	private int									maxPage			= 0;

	/// <summary>
	/// Raw present_list from the server, each element an IDictionary; single receives remove
	/// entries from it locally instead of fetching again.
	/// </summary>
	private IList								userPresentList	= null;
	/// <summary>
	/// The row dictionary of the last present sent to the receive API; the receive callbacks use
	/// its id to find the entry and its master data for the popup text.
	/// </summary>
	private IDictionary							onReceiveData	= null;

	/// <summary>
	/// Sprite cache keyed by sprite name, filled by LoadSingeSpriteCallBack and read by SetTexture.
	/// </summary>
	private IDictionary							SpriteList		= new Dictionary<string, object>();

	/// <summary>
	/// Popup prefabs instantiated by OnReceiveButton.
	/// </summary>
	private GameObject							assetbundlePopUp	= null;
	private GameObject							YesEventPopUp		= null;
	
	/// <summary>
	/// 読み込み時に呼ばれます
	/// </summary>
	private void Awake()
	{
		//プレゼントのマスター読み込み
		Common.DataAccess.GameDataModule.LoadData<Common.DataAccess.ItemMaster>(		"item_master");			//アイテム
		// Each table name given here is the same name GetMasterData passes to GameDataModule.Find
		// for that category, so the two places must change together; Awake requests them ahead of
		// Start's list request.
		Common.DataAccess.GameDataModule.LoadData<Common.DataAccess.EvolveMaster>(		"evolve_master");		//ガチャチケット
		Common.DataAccess.GameDataModule.LoadData<Common.DataAccess.netMaster>(			"net_master");			//ゲーム通貨
		Common.DataAccess.GameDataModule.LoadData<Common.DataAccess.InteriorMaster>(	"interior_master");		//部屋
		Common.DataAccess.GameDataModule.LoadData<Common.DataAccess.MessageMaster>(		"message_master");		//メッセージ
		Common.DataAccess.GameDataModule.LoadData<Common.DataAccess.LinqMaster>(		"link_master");			//リンク?
		Common.DataAccess.GameDataModule.LoadData<Common.DataAccess.ReceptionMaster>(	"reception_message");	//受付
		Common.DataAccess.GameDataModule.LoadData<Common.DataAccess.PuzzleItemMaster>(	"Puzzle_ItemMaster");	//パズルアイテム
		Common.DataAccess.GameDataModule.LoadData<Common.DataAccess.PuzzleTicketMaster>("Puzzle_TicketMaster");	//パズルチケット
		Common.DataAccess.GameDataModule.LoadData<Common.DataAccess.PuzzleOrbMaster>(	"Puzzle_OrbMaster");	//オーブ
		Common.DataAccess.GameDataModule.LoadData<Common.DataAccess.OyajiParam>(		"oyaji_master");		//親父アイテム（GraphicsEvolveを取得するのに使用）

		//prefabの読み込み
		this.assetbundlePopUp	= Resources.Load<GameObject>(RESOURCE_EVENT_POP_UP);
		// Loaded as prefabs only; OnReceiveButton instantiates a new copy per press.
		this.YesEventPopUp		= Resources.Load<GameObject>(YES_EVENT_POP_UP);
	}
	
	/// <summary>
	/// Wires the return button, caches the template widgets, and starts the list request, whose
	/// response arrives in CallBackPresentBoxList.
	/// </summary>
	private void Start()
	{
		if (ReturnBtn!=null)
		{
			ReturnBtn.onClick.AddListener(PressReturnBtn);
		}

		// Both are used after each rebuild to stop scrolling and put the list content back at its
		// origin.
		rectTransform = scrview_PresentList.GetComponent<RectTransform>();
		scrRect = scrview.gameObject.GetComponent<UnityEngine.UI.ScrollRect>();

		Transform contents = Content.transform;

		//プレゼントネーム
		Transform presentContainer	= contents.FindChild("PresentContainer");
		// Each lookup is by exact child name; if FindChild finds nothing, the chained GetComponent
		// call throws.
		txtMsgText					= presentContainer.FindChild("MsgText").GetComponent<Text>();
		txtPresentName				= presentContainer.FindChild("PresentName").GetComponent<Text>();
		PresentImage				= presentContainer.FindChild("PresentIconBackground").gameObject;
		PresentIcon					= PresentImage.transform.FindChild("PresentIcon").GetComponent<Image>();

		//メッセージ用のタグ
		Transform messageContainer	= msgContent.transform.FindChild("PresentContainer");
		txtMsgName					= messageContainer.FindChild("PresentName"	).GetComponent<Text>();
		txtMsgDetailText			= messageContainer.FindChild("MsgText"		).GetComponent<Text>();
	

		// Set before the request so the callback builds the first page.
		pageNumber = 1;
		IDictionary postData		= new Dictionary<string, object>();
		postData["user_id"]			= PlayerPrefs.GetString("user_id");

		// The same request with the same callback is sent again from CallBackAllReceiveAPI to
		// refresh the list.
		ApiAccess.ApiRequest request = new ApiAccess.ApiRequest(ApiAccess.ApiConfig.PRESENT_PRESENT_LIST, postData, CallBackPresentBoxList);
		ApiAccess.ApiModule.ModuleInstance.SetApiRequest(request);
		ApiAccess.ApiModule.ModuleInstance.AccessStart();

		//シーン遷移前にここのオブジェクトを削除する
		FadeBase.Instance.SetBeforeTransitionAction(PresentDestroy);
    }

	/// <summary>
	/// PresentDestroy deactivates the object before destroying it, which makes Unity call this
	/// first, so the list, pending receive data and cached sprites are dropped then.
	/// </summary>
	private void OnDisable()
	{
		//明示的に開放しておく
		if(SpriteList != null)
		{
			SpriteList.Clear();
			SpriteList = null;
		}
		if(onReceiveData != null)
		{
			onReceiveData.Clear();
			onReceiveData = null;
		}
		if(userPresentList != null)
		{
			userPresentList.Clear();
			userPresentList = null;
		}
	}

	//シーン遷移前にオブジェクト削除を行うやつ
	private void PresentDestroy()
	{
		//オブジェクトの開放
		btnAllReceive   = null;
		// Drops the serialized references along with the template widgets.
		scrview_PresentList = null;
		scrview         = null;
		txtPresentCnt   = null;
		nextButton      = null;
		previusButton   = null;
		ReturnBtn       = null;
		Content         = null;
		msgContent      = null;
		txtMsgName      = null;
		txtMsgDetailText = null;

		//これ自身を消す
		this.gameObject.SetActive(false);
		// SetActive(false) runs OnDisable at once; Destroy itself takes effect later in the frame.
		Destroy(this.gameObject);
	}

	/// <summary>
	/// Response handler for the list request. When present_list is missing or empty,
	/// userPresentList keeps its previous value, which is null after CallBackAllReceiveAPI.
	/// </summary>
	public IEnumerator CallBackPresentBoxList(IDictionary receiveData)
	{
		if(!Common.CommonUtil.IsEmpty(receiveData, "present_list"))
		{
			userPresentList = receiveData["present_list"] as IList;
		}

		// tmpDictionary maps a category number written as a string to the sprite names its entries
		// need; roadDictionary holds the deduplicated copy passed to CategoryName.
		Dictionary<string, List<string>> tmpDictionary	= new Dictionary<string, List<string>>();
		Dictionary<string, List<string>> roadDictionary	= new Dictionary<string, List<string>>();

		// Entries lacking category or item_id are skipped here and need no sprite.
		for(short i = 0; userPresentList != null && i < userPresentList.Count; i++)
		{
			IDictionary PresentDictionary = (IDictionary)userPresentList[i];
			if(	!Common.CommonUtil.IsEmpty(PresentDictionary, KEY_CATEGORY	) &&
				!Common.CommonUtil.IsEmpty(PresentDictionary, KEY_ITEM_ID	))
			{
				//プレゼントのカテゴリーが、MASTER定数よりCategory数字を取得しそれを比較する
				int					category		= System.Convert.ToInt32(PresentDictionary[KEY_CATEGORY]);
				//アイテムのマスターデータを取得
				IDictionary			masterData		= GetMasterData(category, System.Convert.ToInt32(PresentDictionary[KEY_ITEM_ID]));

				//Dictionary runtime検査
				if(!tmpDictionary.ContainsKey(category.ToString()))
				{
					// A list is created for every category seen, including message categories that
					// add no names, so CategoryName also runs for them with an empty list.
					tmpDictionary[category.ToString()] = new List<string>();
				}

				switch (category)
				{
					// Every category reaching this branch must have a "graphics" entry in its
					// master data, otherwise ToString is called on null and throws.
					default:
						if(!tmpDictionary[category.ToString()].Contains(masterData[KEY_GRAPHICS].ToString()))
						{
							tmpDictionary[category.ToString()].Add(masterData[KEY_GRAPHICS].ToString());
						}
						break;
					// The MESSAGE, LINK and RECEPTION masters carry no image, so nothing is
					// collected for them.
					case (int)Common.CommonConst.MasterCategory.MESSAGE:
					case (int)Common.CommonConst.MasterCategory.LINK:
					case (int)Common.CommonConst.MasterCategory.RECEPTION:
						//メッセージ系は画像が取得できないので、checkを行わない
						break;
					// The puzzle item and ticket masters name their image "graphic" instead of
					// "graphics".
					case (int)Common.CommonConst.MasterCategory.PUZZLE_ITEM:
						if(!tmpDictionary[category.ToString()].Contains(masterData[KEY_GRAPHIC].ToString()))
						{
							tmpDictionary[category.ToString()].Add(masterData[KEY_GRAPHIC].ToString());
						}
						break;
					case (int)Common.CommonConst.MasterCategory.PUZZLE_TICKET:
						if(!tmpDictionary[category.ToString()].Contains(masterData[KEY_GRAPHIC].ToString()))
						{
							tmpDictionary[category.ToString()].Add(masterData[KEY_GRAPHIC].ToString());
						}
						break;
					// OYAJI_ITEM takes its image name from the graphicsEvolve field of
					// oyaji_master.
					case (int)Common.CommonConst.MasterCategory.OYAJI_ITEM:
						if(!tmpDictionary[category.ToString()].Contains(masterData[KEY_GRAPHICS_OYJ].ToString()))
						{
							tmpDictionary[category.ToString()].Add(masterData[KEY_GRAPHICS_OYJ].ToString());
						}
						break;
				}
			}
		}
		List<string> keys = tmpDictionary.Keys.ToList();

		// Categories load one after another; each yield waits for CategoryName, so all sprites are
		// in SpriteList before the pages are built below.
		foreach(var key in keys)
		{
			roadDictionary[key] = tmpDictionary[key].Distinct().ToList();

			var sStr = roadDictionary[key];

			// The string key is converted back to the category number that GetAssetBundleName
			// expects.
			yield return StartCoroutine(CategoryName(System.Convert.ToInt32(key), sStr));
		}

		///受け取ったデータからどれぐらいの人数がいるかどうかのチェック
		if(userPresentList != null)
		{
			// Ceiling division by DISPLAY_LIMIT: 25 entries give 2 + 1 = 3 pages, 20 give exactly
			// 2, and 0 gives 0.
			maxPage = userPresentList.Count % DISPLAY_LIMIT == 0 ? userPresentList.Count / DISPLAY_LIMIT : userPresentList.Count / DISPLAY_LIMIT + 1;
		}
		else
		{
			maxPage = 0;
		}

		//ページ数設定
		SetDisplayPageNumber(pageNumber);

		//表示リストを作成
		CreateDisplayList(userPresentList, pageNumber);

		//すべて受け取るのチェック
		checkAllPresents(userPresentList != null ? (int)userPresentList.Count : 0);
	}

	/// <summary>
	/// Response handler for receive all: it resets paging, clears the rows, shows how many presents
	/// were received plus an itemized history, refreshes the header, and fetches the list again.
	/// </summary>
	public IEnumerator CallBackAllReceiveAPI(IDictionary receiveData)
	{
		// Treated as 0 when the response has no "get" value.
		int receiveCount = (!Common.CommonUtil.IsEmpty(receiveData, "get")) ? System.Convert.ToInt32(receiveData["get"]) : 0;

		///データ全飛ばし
		userPresentList = null;
		// All paging state is reset at once, because the list below comes from a fresh fetch.
		maxPage         = 0;
		pageNumber      = 1;

		///ページを初期化
		SetDisplayPageNumber(pageNumber);

		///子を全部消す
		Common.CommonUtil.Instance.DelChild(scrview_PresentList);

		///スクロールを止める
		scrRect.StopMovement();
		// Puts the emptied list back at its origin so the refreshed list starts there.
		rectTransform.anchoredPosition = new Vector2(0, 0);

		string receiveItemDataTxt = string.Empty;
		// Each element of presentArray must be a dictionary with category and num.
		IList receiveItemData = (receiveData["presentArray"] as IList);
		for(int i = 0;i < receiveItemData.Count;i++)
		{
			System.Collections.IDictionary itemData = (receiveItemData[i] as System.Collections.IDictionary);

			//アイテムの説明を取ってくる
			string itemCategoryName = string.Empty;
			string unit				= string.Empty;
			// Literal category numbers 0 to 4 pick the label and counter word; any other value
			// leaves both empty, giving a line like ":5". Category 3 with num 2 appends
			// "ガチャチケット:2枚".
			switch(System.Convert.ToInt16(itemData[KEY_CATEGORY]))
			{
				case 0:
					itemCategoryName	= "ゴールド";
					unit				= string.Empty;
					break;
				case 1:
					itemCategoryName	= "ガーリー";
					unit				= "個";
					break;
				case 2:
					itemCategoryName	= "アイテム";
					unit				= "個";
					break;
				case 3:
					itemCategoryName	= "ガチャチケット";
					unit				= "枚";
					break;
				case 4:
					itemCategoryName	= "オーブ";
					unit				= "個";
					break;
			}
			receiveItemDataTxt = receiveItemDataTxt + itemCategoryName + ":" + itemData[KEY_NUM] + unit+ "\n";
		}

		//ポップアップを出す
		Common.CommonUtil.Instance.ShowMsgPop(
			"プレゼントを" + receiveCount + "個受け取りました。",
			35, false,
			new System.Action(() =>
			{
				// The itemized history popup is opened from the Action handed to the first popup,
				// so it appears whenever ShowMsgPop invokes that Action.
				Common.CommonUtil.Instance.ShowMsgPop( 
					receiveItemDataTxt,
					43, false, null, null, TextAnchor.MiddleLeft, null, true, "受け取り履歴", null
					);
			}),
			null, TextAnchor.MiddleCenter, null, true, string.Empty, null
			);

		//コインやガーリーをヘッダーに通知データを飛ばす
		Scene.HeaderManager.ReLoadUserData();

		//Accessがトラブってるのでこっちで数を調節しときます
		IDictionary post = new Dictionary<string, object>();
		// Fetching the list again through CallBackPresentBoxList recomputes maxPage and rebuilds
		// page 1 from the server's remaining entries.
		post["user_id"] = PlayerPrefs.GetString("user_id");

		ApiAccess.ApiRequest request = new ApiAccess.ApiRequest(ApiAccess.ApiConfig.PRESENT_PRESENT_LIST, post, CallBackPresentBoxList);
		ApiAccess.ApiModule.ModuleInstance.SetApiRequest(request);
		ApiAccess.ApiModule.ModuleInstance.AccessStart();

		// Nothing here waits; yield break only lets the method match the IEnumerator callback
		// signature.
		yield break;
	}

	/// <summary>
	/// Receive handler for ordinary presents. The response itself is not read: the entry with
	/// onReceiveData's id is removed from the local list, the first page is rebuilt, and a popup
	/// shows what was received.
	/// </summary>
	public IEnumerator CallBackReveivePresent(IDictionary receiveData)
	{
		// With no pending receive data, nothing is removed and the list is only redrawn.
		if (onReceiveData != null)
		{
			//進められた配列の番号
			int index = 0;
			IDictionary tmpData = null;
			foreach (object element in userPresentList)
			{
				tmpData = element as IDictionary;

				if (!Common.CommonUtil.IsEmpty(tmpData, KEY_ID))
				{
    				// Entries without an id are counted in index but never match.
    				if (System.Convert.ToInt32(tmpData[KEY_ID]) == System.Convert.ToInt32(onReceiveData[KEY_ID]))
    				{
    					break;
    				}
				}
				index = index + 1;
			}
			userPresentList.RemoveAt(index);
		}

		// When the list has just become empty, the rows are cleared directly.
		if(userPresentList.Count == 0)
		{
			//全部子を消す
			Common.CommonUtil.Instance.DelChild(scrview_PresentList);
		}
		else if( userPresentList != null )
		{
			// Same ceiling division as the initial load, e.g. 11 remaining entries give 2 pages.
			maxPage = userPresentList.Count % DISPLAY_LIMIT == 0 ? userPresentList.Count / DISPLAY_LIMIT : userPresentList.Count / DISPLAY_LIMIT + 1;
		}
		else
		{
			//全部子を消す
			Common.CommonUtil.Instance.DelChild(scrview_PresentList);
			maxPage = 0;
		}

		///ページ番号を初期化
		pageNumber = 1;
		// After every receive the view returns to page 1, whichever page the button was on.
		SetDisplayPageNumber(pageNumber);

		//表示リストを作成
		CreateDisplayList(userPresentList, pageNumber);

		//すべて受け取るのチェック
		checkAllPresents(userPresentList != null ? (int)userPresentList.Count : 0);

		//受け取りができたのでポップアップを出す
		IDictionary masterData	= onReceiveData[KEY_MASTER] as IDictionary;
		// The name comes from the master data CreateDisplayList stored in the row; a count above 1
		// adds a suffix, e.g. num 3 turns "X" into "X ×3".
		string itemName			= System.Convert.ToString(masterData[KEY_NAME]);
		if(!Common.CommonUtil.IsEmpty(onReceiveData, KEY_NUM) && System.Convert.ToInt32(onReceiveData[KEY_NUM]) > 1)
		{
			itemName = itemName + " ×" + System.Convert.ToString(onReceiveData[KEY_NUM]);
		}
		Common.CommonUtil.Instance.ShowMsgPop(itemName + "\nプレゼントを１つ受け取りました。", 35, false, null, null, TextAnchor.MiddleCenter, null, true, string.Empty);

		//コインやガーリーをヘッダーに通知データを飛ばす
		Scene.HeaderManager.ReLoadUserData();

		yield break;
	}

	/// <summary>
	/// メッセージ系のコールバック
	/// </summary>
	/// <returns>The reception completion.</returns>
	/// <param name="receiveData">Receive data.</param>
	private IEnumerator CallBackReceptionCompletion(IDictionary receiveData)
	{
		// Mirrors CallBackReveivePresent for RECEPTION rows but shows no popup, since
		// OnReceiveButton already opened the reception popup when it sent the request.
		if (onReceiveData != null)
		{
			//進められた配列の番号
			int index = 0;
			IDictionary tmpData = null;
			foreach (object element in userPresentList)
			{
				tmpData = element as IDictionary;

				if (!Common.CommonUtil.IsEmpty(tmpData, KEY_ID))
				{
					if (System.Convert.ToInt32(tmpData[KEY_ID]) == System.Convert.ToInt32(onReceiveData[KEY_ID]))
					{
						break;
					}
				}
				index = index + 1;
			}
			userPresentList.RemoveAt(index);
		}

		if(userPresentList.Count == 0)
		{
			//全部子を消す
			Common.CommonUtil.Instance.DelChild(scrview_PresentList);
		}
		else if( userPresentList != null )
		{
			maxPage = userPresentList.Count % DISPLAY_LIMIT == 0 ? userPresentList.Count / DISPLAY_LIMIT : userPresentList.Count / DISPLAY_LIMIT + 1;
		}
		else
		{
			//全部子を消す
			Common.CommonUtil.Instance.DelChild(scrview_PresentList);
			maxPage = 0;
		}

		///ページ番号を初期化
		pageNumber = 1;
		SetDisplayPageNumber(pageNumber);

		//表示リストを作成
		CreateDisplayList(userPresentList, pageNumber);

		//すべて受け取るのチェック
		checkAllPresents(userPresentList != null ? (int)userPresentList.Count : 0);

		// Name and count are built as in CallBackReveivePresent but are not shown by this method.
		IDictionary masterData	= onReceiveData[KEY_MASTER] as IDictionary;
		string itemName			= System.Convert.ToString(masterData[KEY_NAME]);
		if(!Common.CommonUtil.IsEmpty(onReceiveData, KEY_NUM) && System.Convert.ToInt32(onReceiveData[KEY_NUM]) > 1)
		{
			itemName = itemName + " ×" + System.Convert.ToString(onReceiveData[KEY_NUM]);
		}

		//コインやガーリーをヘッダーに通知データを飛ばす
		Scene.HeaderManager.ReLoadUserData();

		yield break;
	}

	/// <summary>
	/// 表示リスト作成(ここも重要だよ！)
	/// </summary>
	/// <param name="presentList">Present list.</param>
	/// <param name="page">Page.</param>
	private void CreateDisplayList(IList presentList, int page)
	{
		///ページが最大ページ以上で0以下でページのリストがnullなら終了
		if (page <= 0 || page > maxPage || presentList == null)
		{
			// Returning here leaves the old rows on screen; with maxPage 0 or a null list nothing
			// is cleared.
			return;
		}
		// Removes the previous page's rows before new clones are added.
		Common.CommonUtil.Instance.DelChild(scrview_PresentList);

		// Index of the page's first entry, e.g. page 2 starts at 10.
		int firstIndex		= (page - 1) * DISPLAY_LIMIT;
		int displayCount	= 0;

		IDictionary tmpData			= null;
		IDictionary masterData		= null;
		Common.CallBackButtonController	buttonController		= null;
		string itemName				= null;
		Vector2 resetSize;

		// messageDataList holds rows of the MESSAGE to RECEPTION categories, okuriDataList every
		// other category.
		List<RecievePresentData> messageDataList	= new List<RecievePresentData>();
		List<RecievePresentData> okuriDataList		= new List<RecievePresentData>();

		List<RecievePresentData> receiveDataList	= new List<RecievePresentData>();

		// Starts at the first row of the page, e.g. page 3 starts at index 20. The loop visits
		// at most DISPLAY_LIMIT rows of this page, and the display loop below also stops after
		// DISPLAY_LIMIT rows are built.
		for (int i = firstIndex; i < presentList.Count && i < firstIndex + DISPLAY_LIMIT; i++)
		{
			tmpData = presentList[i] as IDictionary;

			RecievePresentData recievePresentData;
			recievePresentData = new RecievePresentData();
			// Every entry must carry a text value, since ToString is called on it directly;
			// Convert.ToInt32 turns a missing numeric value into 0.
			recievePresentData.id			= System.Convert.ToInt32(tmpData[KEY_ID]);
			recievePresentData.category		= System.Convert.ToInt32(tmpData[KEY_CATEGORY]);
			recievePresentData.item_id		= System.Convert.ToInt32(tmpData[KEY_ITEM_ID]);
			recievePresentData.num			= System.Convert.ToInt32(tmpData[KEY_NUM]);
			recievePresentData.text			= tmpData[KEY_TEXT].ToString();
			recievePresentData.code			= tmpData[KEY_CODE];

			/// カテゴリー番号7~9はメッセージの表示識別子なので、
			/// カテゴリー番号が7~9ならメッセージリストに詰め、
			/// それ以外ならプレゼントリストに詰めてください
			if(recievePresentData.category >= (int)Common.CommonConst.MasterCategory.MESSAGE 	&& 
			   recievePresentData.category <= (int)Common.CommonConst.MasterCategory.RECEPTION	){
				// Any category whose value lies between MESSAGE and RECEPTION inclusive counts as
				// a message.
				messageDataList.Add(recievePresentData);
			}
			else{
				okuriDataList	.Add(recievePresentData);
			}
		}

		//メッセージ系のIDを小さい順序に変更する
		messageDataList.Sort(CompareByID);

		//messageDataListを上に、okuriDataListを下に表現するために結合する
		receiveDataList.AddRange(messageDataList);
		// Message rows come first on the page, sorted by CompareByID; the other presents follow in
		// server order.
		receiveDataList.AddRange(okuriDataList);

		for (int i = 0; i < receiveDataList.Count; i++)
		{
			// A fresh dictionary per row is needed because it becomes that row's button payload
			// and later onReceiveData, so each row keeps its own master data.
			tmpData = new Dictionary<string, object>();

			tmpData[KEY_ID			]	= receiveDataList[i].id;
			tmpData[KEY_CATEGORY	]	= receiveDataList[i].category;
			tmpData[KEY_ITEM_ID		]	= receiveDataList[i].item_id;
			tmpData[KEY_NUM			]	= receiveDataList[i].num;	
			tmpData[KEY_TEXT		]	= receiveDataList[i].text;
			tmpData[KEY_CODE		]	= receiveDataList[i].code;

			int tmpCategory = 0;
			if (!Common.CommonUtil.IsEmpty(tmpData, KEY_CATEGORY) && !Common.CommonUtil.IsEmpty(tmpData, KEY_ITEM_ID))
			{
				// カテゴリによってアイコンの大きさを取る
				tmpCategory			= System.Convert.ToInt32(tmpData[KEY_CATEGORY]);
				// Stored under "master" so OnReceiveButton and the receive callbacks can read the
				// name, detail and url without another lookup.
				masterData			= this.GetMasterData(tmpCategory, System.Convert.ToInt32(tmpData[KEY_ITEM_ID]));
				tmpData[KEY_MASTER]	= masterData;
				
				itemName = System.Convert.ToString(masterData[KEY_NAME]);
				if (!Common.CommonUtil.IsEmpty(tmpData, KEY_NUM) && System.Convert.ToInt32(tmpData[KEY_NUM]) > 1)
				{
					// The format adds thousands separators for the current culture, e.g. num 12000
					// gives "name ×12,000".
					itemName = itemName + " ×" + string.Format("{0:#,0}",tmpData[KEY_NUM]);
				}

				if(tmpCategory >= (int)Common.CommonConst.MasterCategory.MESSAGE 	&& 
				   tmpCategory <= (int)Common.CommonConst.MasterCategory.RECEPTION	){
					// Written into the msgContent template, which is cloned further down for this
					// row.
					txtMsgName.text = itemName;
					// Server text holds a literal backslash followed by n; it is turned into a
					// real line break.
					txtMsgDetailText.text = (!Common.CommonUtil.IsEmpty(tmpData, KEY_TEXT)) ? tmpData[KEY_TEXT].ToString().Replace("\\n", "\n") : string.Empty;
				}
				else
				{
					txtPresentName.text		 = itemName;
					txtMsgText.text			 = (!Common.CommonUtil.IsEmpty(tmpData, KEY_TEXT)) ? tmpData[KEY_TEXT].ToString().Replace("\\n", "\n") : string.Empty;
				}
			}
			else
			{
				// Without a category or item_id, all four template texts are blanked and no master
				// data is attached.
				txtMsgName		.text	= string.Empty;
				txtPresentName	.text	= string.Empty;
				txtMsgText		.text	= string.Empty;
				txtMsgDetailText.text	= string.Empty;
				masterData		= null;
			}


			// リソースの取得とセット
			if (!Common.CommonUtil.IsEmpty(masterData, KEY_GRAPHIC) || !Common.CommonUtil.IsEmpty(masterData, KEY_GRAPHICS))
			{
				// GIRLY and GOLD take SCALE_GIRLY_ICON; every other category takes
				// SCALE_ITEM_ICON.
				if (tmpCategory == (int)Common.CommonConst.MasterCategory.GIRLY || 
					tmpCategory == (int)Common.CommonConst.MasterCategory.GOLD	)
				{
					resetSize = SCALE_GIRLY_ICON;
				}
				else
				{
					resetSize = SCALE_ITEM_ICON;
				}

				// Sprite name follows the same per-category field choice as
				// CallBackPresentBoxList, so the name matches what was cached.
				switch (tmpCategory)
				{
					case (int)Common.CommonConst.MasterCategory.OYAJI_ITEM:
						SetTexture(PresentIcon, resetSize, System.Convert.ToString(masterData[KEY_GRAPHICS_OYJ]));
						break;
					case (int)Common.CommonConst.MasterCategory.PUZZLE_ITEM:
						SetTexture(PresentIcon, resetSize, System.Convert.ToString(masterData[KEY_GRAPHIC]));
						break;
					case (int)Common.CommonConst.MasterCategory.PUZZLE_TICKET:
						SetTexture(PresentIcon, resetSize, System.Convert.ToString(masterData[KEY_GRAPHIC]));
						break;
					default:
						SetTexture(PresentIcon, resetSize, System.Convert.ToString(masterData[KEY_GRAPHICS]));
						break;
				}

			}
			//カテゴリ―が7ならピンク
			Image backGroundImage = Content.transform.FindChild("PresentContainer").GetComponent<Image>();
			// Tint and icon visibility are changed on the Content template; the else branch resets
			// both for each later non-message row so earlier settings do not carry over.
			if(backGroundImage != null)
			{
				if(tmpCategory == (int)Common.CommonConst.MasterCategory.MESSAGE)
				{
					PresentImage.SetActive (false);
					backGroundImage.color = new Color (1.0f, 0.8f, 0.8f);
				}
				else if(tmpCategory == (int)Common.CommonConst.MasterCategory.LINK)
				{
					PresentImage.SetActive (false);
					backGroundImage.color = new Color (0.8f, 0.9254902f, 1);
				}
				else if(tmpCategory == (int)Common.CommonConst.MasterCategory.RECEPTION)
				{
					PresentImage.SetActive (false);
					backGroundImage.color = new Color (0.8509804f, 0.99607843f, 1.0f);
				}else
				{
					if(!PresentImage.activeSelf)
					{
						PresentImage.SetActive (true);
					}
					if(backGroundImage.color != Color.white)
					{
						backGroundImage.color = Color.white;
					}
				}
			}

			//プレゼントのプレファブ作成
			Transform contents = ((tmpCategory >= (int)Common.CommonConst.MasterCategory.MESSAGE)&&(tmpCategory <= (int)Common.CommonConst.MasterCategory.RECEPTION))
				? Instantiate(msgContent).transform
				: Instantiate(Content).transform;
				
			//作ったプレゼントのプレファブはScrollListの子へ強制送還
			contents.SetParent(scrview_PresentList.transform, false);
			
			//サイズ調整
			contents.transform.localScale		= Vector3.one;
			// SetParent with false keeps local values; scale and position are then reset so the
			// clone sits at the parent's origin.
			contents.transform.localPosition	= Vector3.zero;

			// Every template needs a ReceiveButton child with a CallBackButtonController; the
			// method name string must match the public OnReceiveButton, which receives tmpData.
			buttonController = contents.transform.FindChild("ReceiveButton").GetComponent<Common.CallBackButtonController>();
			buttonController.Set(this.gameObject, "OnReceiveButton", tmpData);

			displayCount++;
			if (displayCount >= DISPLAY_LIMIT)
			{
				break;
			}
		}
		
		///スクロールを止める
		scrRect.StopMovement();
		// Stops any scrolling that was in progress so the new page is shown from its origin.
		rectTransform.anchoredPosition = new Vector2(0, 0);
	}
	
	//IDの番号を昇降で並び替えるメソッド
	private int CompareByID(RecievePresentData front, RecievePresentData back)
	{
		// Sorts by category in descending order, then by id in ascending order; (7,id 2), (9,id
		// 5), (7,id 1) become (9,5), (7,1), (7,2).
		if (back.category - front.category == 0)
		{
			return front.id - back.id ;
		}
		else
		{
			return back.category - front.category;
		}		
    }

	/// <summary>
	/// バンドルから取得したスプライトを取得
	/// </summary>
	/// <param name="target">Target.</param>
	/// <param name="setSize">Set size.</param>
	/// <param name="spriteName">Sprite name.</param>
	private void SetTexture(Image target, Vector2 setSize, string spriteName)
	{
		// A missing target image is ignored.
		if (null == target)
		{
			return;
		}

		// A sprite is shown only if it was loaded into SpriteList during CallBackPresentBoxList.
		if(!string.IsNullOrEmpty(spriteName) && !Common.CommonUtil.IsEmpty(SpriteList, spriteName))
		{
			//スプライトの設定
			target.gameObject.SetActive(true);
			target.sprite = SpriteList[spriteName] as Sprite;
			
			//大きさ調整
			target.SetNativeSize();
			// SetNativeSize sizes the rect to the sprite, and the scale maps it to setSize: a
			// 280×280 sprite with SCALE_ITEM_ICON gets scale 0.5, so it shows at 140×140.
			target.transform.localScale = new Vector3(setSize.x / target.sprite.rect.size.x, setSize.y / target.sprite.rect.size.y, 1);
		}
		else
		{
			// A missing sprite hides the icon object; the branch above shows it again for the next
			// row whose sprite is cached.
			target.sprite = null;
			target.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// カテゴリーとアイテムのIDから、マスターデータを引っ張る
	/// </summary>
	/// <returns>The master data.</returns>
	/// <param name="category">Category.</param>
	/// <param name="itemId">Item identifier.</param>
	private IDictionary GetMasterData(int category, int itemId)
	{
		//リフレクションで値を取得する
		object masterInstance				= (object)null;
		// GOLD and GIRLY have no master table and get only a fixed name and graphics name; the
		// other known categories are filled from a master row below.
		IDictionary itemParam				= new Dictionary<string, object>();

		switch (category)
		{
			case (int)Common.CommonConst.MasterCategory.GOLD:
				itemParam[KEY_NAME]			= "ゴールド";
				itemParam[KEY_GRAPHICS]		= "gold";
				break;
			case (int)Common.CommonConst.MasterCategory.GIRLY:
				itemParam[KEY_NAME]			= "ガーリー";
				itemParam[KEY_GRAPHICS]		= "girly";
				break;
			case (int)Common.CommonConst.MasterCategory.CAPSULE:
				// Each lookup matches on the row's id field in the table Awake loaded under the
				// same name.
				Common.DataAccess.EvolveMaster evolveMasterData	= Common.DataAccess.GameDataModule.Find<Common.DataAccess.EvolveMaster>(
																	"evolve_master", (Common.DataAccess.EvolveMaster element) => { return element.id == itemId; });
				masterInstance	= evolveMasterData;
				break;
			case (int)Common.CommonConst.MasterCategory.ITEM:
				Common.DataAccess.ItemMaster itemMasterData		= Common.DataAccess.GameDataModule.Find<Common.DataAccess.ItemMaster>(
																	"item_master", (Common.DataAccess.ItemMaster element) => { return element.id == itemId; });
				masterInstance	= itemMasterData;
				break;
			case (int)Common.CommonConst.MasterCategory.INTERIOR:
				Common.DataAccess.InteriorMaster interiorMasterData	= Common.DataAccess.GameDataModule.Find<Common.DataAccess.InteriorMaster>(
																	  "interior_master", (Common.DataAccess.InteriorMaster element) => { return element.id == itemId; });
				masterInstance	= interiorMasterData;
				break;
			case (int)Common.CommonConst.MasterCategory.NET_VALUTE:
				Common.DataAccess.netMaster netMasterData		= Common.DataAccess.GameDataModule.Find<Common.DataAccess.netMaster>(
																  "net_master", (Common.DataAccess.netMaster element) => { return element.id == itemId; });
				masterInstance	= netMasterData;
				break;
			case (int)Common.CommonConst.MasterCategory.MESSAGE:
				Common.DataAccess.MessageMaster messageMasterData	= Common.DataAccess.GameDataModule.Find<Common.DataAccess.MessageMaster>(
																	  "message_master", (Common.DataAccess.MessageMaster element) => { return element.id == itemId; });

				masterInstance	= messageMasterData;
				break;
			case (int)Common.CommonConst.MasterCategory.LINK:
				Common.DataAccess.LinqMaster linkMasterData			= Common.DataAccess.GameDataModule.Find<Common.DataAccess.LinqMaster>(
																	  "link_master", (Common.DataAccess.LinqMaster element) => { return element.id == itemId; });
				masterInstance	= linkMasterData;
				break;
			
			case (int)Common.CommonConst.MasterCategory.RECEPTION:
				Common.DataAccess.ReceptionMaster  receptionMasterData= Common.DataAccess.GameDataModule.Find<Common.DataAccess.ReceptionMaster>(
																	  "reception_message", (Common.DataAccess.ReceptionMaster element) => { return element.id == itemId; });
				masterInstance	= receptionMasterData;
				break;
			
			case (int)Common.CommonConst.MasterCategory.PUZZLE_ITEM:
				Common.DataAccess.PuzzleItemMaster puzzleItemMasterData = Common.DataAccess.GameDataModule.Find<Common.DataAccess.PuzzleItemMaster>(
																	  "Puzzle_ItemMaster", (Common.DataAccess.PuzzleItemMaster element) => { return element.id == itemId; });
				masterInstance	= puzzleItemMasterData;
				break;
			case (int)Common.CommonConst.MasterCategory.PUZZLE_TICKET:
				Common.DataAccess.PuzzleTicketMaster puzzleTicketMasterData
																	= Common.DataAccess.GameDataModule.Find<Common.DataAccess.PuzzleTicketMaster>(
																	  "Puzzle_TicketMaster", (Common.DataAccess.PuzzleTicketMaster element) => { return element.id == itemId; });
				masterInstance	= puzzleTicketMasterData;
				break;
			case (int)Common.CommonConst.MasterCategory.PUZZLE_ORB:
				Common.DataAccess.PuzzleOrbMaster puzzleOrbMasterData
																	= Common.DataAccess.GameDataModule.Find<Common.DataAccess.PuzzleOrbMaster>(
																	  "Puzzle_OrbMaster", (Common.DataAccess.PuzzleOrbMaster element) => { return element.id == itemId; });
				masterInstance	= puzzleOrbMasterData;
				break;

			case (int)Common.CommonConst.MasterCategory.OYAJI_ITEM:
				Common.DataAccess.OyajiParam oyajiParamData
																	= Common.DataAccess.GameDataModule.Find<Common.DataAccess.OyajiParam>(
																	  "oyaji_master", (Common.DataAccess.OyajiParam element) => { return element.id == itemId; });
				masterInstance	= oyajiParamData;
				break;

			// An unknown category leaves masterInstance null, so an empty dictionary is returned;
			// Convert.ToString of its missing name then yields an empty string.
			default:
				masterInstance	= null;
				break;
		}

		//リフレクション
		if (masterInstance != null)
		{
			// GetFields without arguments returns public fields only, so properties and private
			// fields of a master class never reach the dictionary.
			System.Reflection.FieldInfo[] infos = masterInstance.GetType().GetFields();
			for (int i = 0; i < infos.Length; i++)
			{
				itemParam[infos[i].Name] = infos[i].GetValue(masterInstance);
			}
		}

		return itemParam;
	}

	//すべて受け取るボタン
	public void OnAllReceiveButton()
	{
		// Sends the receive-all request; CallBackAllReceiveAPI handles the response.
		IDictionary post = new Dictionary<string, object>();
		post["user_id"] = PlayerPrefs.GetString("user_id");

		ApiAccess.ApiRequest request = new ApiAccess.ApiRequest(ApiAccess.ApiConfig.PRESENT_PRESENT_ALL_RECEIVE, post, CallBackAllReceiveAPI);
		ApiAccess.ApiModule.ModuleInstance.AccessStart(request);
	}
	
	//貰ったデータ（メッセージボタンか受け取り出来るボタンかどちらか）
	public void OnReceiveButton(IDictionary receiveData)
	{
		// Rows without an id are ignored.
		if (Common.CommonUtil.IsEmpty(receiveData, KEY_ID))
		{
			return;
		}

		// MESSAGE rows only open a popup with the master detail; no request is sent, so the row
		// stays in the list.
		if (System.Convert.ToInt32(receiveData[KEY_CATEGORY]) == (int)Common.CommonConst.MasterCategory.MESSAGE)
		{								
			var ob_pos = Instantiate(this.assetbundlePopUp, Vector3.zero, new Quaternion()) as GameObject;
			// The popup is parented to this object's parent, outside the scrolling list.
			ob_pos.transform.SetParent(this.gameObject.transform.parent.gameObject.transform, false);

			//Ｚ座標が０になっているので高さを１に設定し直す
			ob_pos.transform.localScale = new Vector3(1, 1, 1);
			
			//EventPopUpというスクリプトが動くことで、ボタンが１個ふえる
			EventPopUp eventScript = ob_pos.GetComponent<EventPopUp> ();
			if(eventScript != null)
			{
				IDictionary masterData     = receiveData[KEY_MASTER] as IDictionary; 
				string messageDetail       = masterData["detail"].ToString();
				//EventPopUpについているメソッドにセットする

				eventScript.InitPopUp(messageDetail, string.Empty, false);
			}	
		}
		else if(System.Convert.ToInt32(receiveData[KEY_CATEGORY]) == (int)Common.CommonConst.MasterCategory.LINK)
		{
			var ob_pos = Instantiate(this.assetbundlePopUp, Vector3.zero, new Quaternion()) as GameObject;
			ob_pos.transform.SetParent(this.gameObject.transform.parent.gameObject.transform, false);

			//Ｚ座標が０になっているので高さを１に設定し直す
			ob_pos.transform.localScale = new Vector3(1, 1, 1);

			EventPopUp eventScript = ob_pos.GetComponent<EventPopUp> ();
			if(eventScript != null)
			{
				IDictionary masterData     = receiveData[KEY_MASTER] as IDictionary; 
				string messageDetail       = masterData["detail"].ToString();
				// The link is the master url, then "#", then the row's code; a url U and code 12
				// give "U#12".
				string messageURL          = masterData["url"].ToString() + "#" + receiveData[KEY_CODE].ToString();
				eventScript.InitPopUp(messageDetail, messageURL, true);
			}	
		}
		else if(System.Convert.ToInt32(receiveData[KEY_CATEGORY]) == (int)Common.CommonConst.MasterCategory.RECEPTION)
		{
			//1回表示すると1つのデータが消えるように、お受け取りデータを送る
			onReceiveData		   = receiveData;
			// onReceiveData is set before the request so CallBackReceptionCompletion can find the
			// entry; a second press before the response replaces it.
			IDictionary postData   = new Dictionary<string, object>();
			
			postData[KEY_ID]	   = receiveData[KEY_ID];
			postData["user_id"]	   = PlayerPrefs.GetString("user_id");

			// The reception popup below opens at once, without waiting for this response.
			ApiAccess.ApiRequest request = new ApiAccess.ApiRequest(ApiAccess.ApiConfig.PRESENT_PRESENT_RECEIVE, postData, CallBackReceptionCompletion);
			ApiAccess.ApiModule.ModuleInstance.AccessStart(request);
			
			//アセットバンドルに受付完了のポップアップを表示する
			var ob_pos = Instantiate(this.YesEventPopUp, Vector3.zero, new Quaternion()) as GameObject;
			ob_pos.transform.SetParent(this.gameObject.transform.parent.gameObject.transform, false);
			
			ob_pos.transform.localScale = new Vector3(1, 1, 1);
			
			ReceptionCompletion receptionScript = ob_pos.GetComponent<ReceptionCompletion> ();

			Debug.Log("reception" + receptionScript != null);
			if(receptionScript != null)
			{
				IDictionary masterData     = receiveData[KEY_MASTER] as IDictionary; 
				string messageDetail       = masterData["detail"].ToString();
				receptionScript.ReceptionInit(messageDetail);
			}	
		}
		else
		{
			//1回表示すると1つのデータが消えるように、お受け取りデータを送る
			onReceiveData		   = receiveData;
			// Any other category is received through CallBackReveivePresent.
			IDictionary postData   = new Dictionary<string, object>();
			
			postData[KEY_ID]	   = receiveData[KEY_ID];
			postData["user_id"]	   = PlayerPrefs.GetString("user_id");
			
			ApiAccess.ApiRequest request = new ApiAccess.ApiRequest(ApiAccess.ApiConfig.PRESENT_PRESENT_RECEIVE, postData, CallBackReveivePresent);
			ApiAccess.ApiModule.ModuleInstance.AccessStart(request);
		}
	}

	/// <summary>
	/// すべて受け取るボタンのオンオフ
	/// </summary>
	/// <param name="cnt">Cnt.</param>
	public void checkAllPresents(int cnt)
	{
		// Receive all is enabled only for two or more presents; with exactly one, the row's own
		// button is the way to receive it.
		btnAllReceive.interactable = (cnt > 1) ? true : false;
	}

	//戻るボタン
	private void PressReturnBtn()
	{
		// Plays the button sound, then fades to the scene name held in CommonUtil's
		// accessPreViewName.
		Common.AudioManager.Instance.Play("SE_ok_button");

		//遷移
		FadeBase.Instance.FadeInLoadLevel(Common.CommonUtil.Instance.accessPreViewName, 1.8f);
	}

	/// <summary>
	/// ページ数のテキスト設定
	/// </summary>
	/// <param name="setPage">Set page.</param>
	private void SetDisplayPageNumber(int setPage)
	{
		//ページ数を設定
		pageNumber = setPage;
		// Page 2 of 3 reads "2/3"; with maxPage 0 the text reads "1/1".
		txtPresentCnt.text = pageNumber.ToString() + "/" + ((maxPage > 0) ? maxPage.ToString() : "1");
		
		// The previous button is hidden on page 1; next is hidden when pageNumber reaches maxPage,
		// which also covers maxPage 0.
		if (pageNumber <= 1)
		{
			previusButton.SetActive(false);
		} else if (!previusButton.activeSelf)
		{
			previusButton.SetActive(true);
		}
		
		if (pageNumber >= maxPage)
		{
			nextButton.SetActive(false);
		} else if (!nextButton.activeSelf)
		{
			nextButton.SetActive(true);
		}
	}

	/// <summary>
	/// 次のページへ ボタンから
	/// </summary>
	public void OnNextPage()
	{
		// Past the last page nothing changes, so the button cannot move beyond maxPage.
		if (pageNumber + 1 > maxPage)
		{
			return;
		}
		
		pageNumber ++;
		SetDisplayPageNumber(pageNumber);
		CreateDisplayList(userPresentList, pageNumber);
	}
	
	/// <summary>
	/// 前のページへ ボタンから
	/// </summary>
	public void OnPreviusPage()
	{
		// Page 1 has no previous page.
		if (pageNumber - 1 <= 0)
		{
			return;
		}
		
		pageNumber --;
		SetDisplayPageNumber(pageNumber);
		CreateDisplayList(userPresentList, pageNumber);
	}

	/// <summary>
	/// カテゴリ名を取ってくる
	/// </summary>
	/// <returns>The name.</returns>
	/// <param name="category">Category.</param>
	/// <param name="_spriteNames">The sprite names.</param>
	private IEnumerator CategoryName(int category, List<string> _spriteNames)
	{
		//資源の入ってそうなアセットバンドルが入ったパス
		string bundleName = Common.CommonUtil.Instance.GetAssetBundleName(category, true);

		//フォルダー非同期で取ってくる
		LoadAssetBundle	lab				= new LoadAssetBundle();
		// A new LoadAssetBundle is created per category; the sprites it loads from that category's
		// bundle arrive in LoadSingeSpriteCallBack.
		yield return StartCoroutine(lab.LoadSetSingleSprite(bundleName, _spriteNames, LoadSingeSpriteCallBack));
	}

	/// <summary>
	/// スプライト全部取ってくる
	/// </summary>
	/// <param name="sprite">Sprite.</param>
	private void LoadSingeSpriteCallBack(List<Sprite> sprite)
	{
		// Null sprites are skipped, and for a name already cached the first loaded sprite is kept,
		// even across categories.
		for(short i = 0; i < sprite.Count; i++)
		{
			//空だったら次に移る
			if(sprite[i] == null || SpriteList.Contains(sprite[i].name))
			{
				continue;
			}

			SpriteList.Add(sprite[i].name, sprite[i]);
		}
	}
}
