/*
 * Shows a popup for one home character with its name, its five favorite items and which of them
 * have been given, and lets the player pick an owned item from a dropdown and give it. ShowPopup
 * stores the character and, when _reloadFlg is set, requests the user's items; GetUserHomeData
 * fills the dropdown and then draws the popup, otherwise the popup is drawn at once. Confirming
 * sends the give request, GiveItemCallback keeps the result and requests home data, and
 * LoadUserOyajiCallBack rebuilds HomeManager's character list, spawns the item on the character
 * and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

using Common;
using Common.DataAccess;
using ApiAccess;

namespace Scene
{
	/// <summary>自宅オヤジ情報ポップアップ設定</summary>
	public class DetailPopUpManager : MonoBehaviour
	{
		#region ** UI
		[SerializeField]
		private Sprite _noneImg;
		[SerializeField]
		private Text _oyajiName = null;
		[SerializeField]
		private Transform _favoritGrid = null;
		[SerializeField]
		private Transform _favoritStamp = null;
		[SerializeField]
		private Dropdown _itemLst = null;
		/// <summary>
		/// Found in Start as the "ItemImg" child of the dropdown.
		/// </summary>
		private Image _itemImg = null;
		/// <summary>
		/// Found in Start as the "Label" child of the dropdown.
		/// </summary>
		private Text _itemLabel = null;
		[SerializeField]
		private Button _okBtn = null;
		#endregion


		#region ** 変数
		private OyajiParam _oyajiData;
		private GameObject _oyajiObj;
		[SerializeField]
		private GameObject _itemObj = null;
		private List<ItemData> _userItemList = new List<ItemData>();
		private List<EvolveMaster> _evolveMstLst = new List<EvolveMaster>();
		/// <summary>
		/// Per-favorite given flags from the caller; a value of 1 shows the matching stamp child.
		/// </summary>
		private int[] _giveArry = new int[5];
		/// <summary>
		/// True makes the next ShowPopup fetch owned items; cleared when the fetch starts and set
		/// again after a give completes.
		/// </summary>
		private bool _reloadFlg = true;
		/// <summary>
		/// -1 means nothing is selected, in which case the OK button only shows a caution and
		/// closes.
		/// </summary>
		private int _selectItemId = -1;
		private HomeOyajiController _oyjController;
		/// <summary>
		/// True only during a ShowPopup call that started a fetch, so drawing is left to
		/// GetUserHomeData.
		/// </summary>
		private bool _popupSeting = false;
		[SerializeField]
		private ParticleSystem _favoriteEffect = null;
		/// <summary>
		/// Static, so it is shared by every instance; Awake sets it to the parent's "Mask" child.
		/// </summary>
		public static GameObject _mask = null;
		private string _selectItemPath;
		/// <summary>
		/// Holds the give response until LoadUserOyajiCallBack reads the evolve result and code
		/// from it.
		/// </summary>
		private IDictionary _receiveData;
		#endregion


		#region ** 定数
		/// <summary>
		/// Keys used both in request posts and in server response dictionaries.
		/// </summary>
		private string USER_ID = "user_id";
		private string ITEM_ID = "item_id";
		private string ITEM_NUM = "item_num";
		private string OYAJI_ID = "oyaji_id";
		private string EVOLVE_CODE = "evol_code";
		private string EVOLVE_RESULT = "evol_result";
		private string EVOLVE_LIST = "evolve_list_data";
		private string EVOLVE_MST = "evolve_master";
		private string PUT_OYAJI_DATA = "put_oyaji_data";
		private string FAVORITE_1 = "favorite1_flag";
		private string FAVORITE_2 = "favorite2_flag";
		private string FAVORITE_3 = "favorite3_flag";
		private string FAVORITE_4 = "favorite4_flag";
		private string FAVORITE_5 = "favorite5_flag";
		private string NEW_FLG = "new_flag";
		private string HIERARCHY = "hierarchy";
		#endregion


		#region ** 初期処理
		/// <summary>Awake</summary>
		void Awake()
		{
			// Runs Destoracter before a scene transition so the popup is removed with it.
			FadeBase.Instance.SetBeforeTransitionAction(new UnityEngine.Events.UnityAction(Destoracter));
			DetailPopUpManager._mask = this.transform.parent.FindChild("Mask").gameObject;
		}

		/// <summary>Start</summary>
		void Start()
		{
			_evolveMstLst = GameDataModule.GetData<EvolveMaster>(EVOLVE_MST);
			_itemLabel = _itemLst.transform.FindChild( "Label" ).GetComponent<Text>();
			_itemImg = _itemLst.transform.FindChild( "ItemImg" ).GetComponent<Image>();
			_okBtn.onClick.AddListener(
				() =>
				{
					// "好物なし" is the label CreateItemPopup sets for an empty item list.
					if( _selectItemId != -1 && _itemLabel.text != "好物なし" )
					{
						// Yes calls ShowItem; the last callback closes the window and hides the
						// mask.
						CommonUtil.Instance.ShowMsgPop(_oyajiName.text + "に" + _itemLabel.text + "を\n与えますか？",35,true,
						(  ) => { ShowItem(); },null,TextAnchor.MiddleCenter,
						(  ) => {WindowBase.WindowDeleteAnim (this.gameObject,null,false); _mask.SetActive(false);});
					}
					else
					{
						CommonUtil.Instance.ShowMsgPop(MsgConst.CAUTION_MSG[23],35,false,null,null,TextAnchor.MiddleCenter,null, true);
						WindowBase.WindowDeleteAnim (this.gameObject,null,false); _mask.SetActive(false);
					}
				}
			);
		}
		#endregion


		#region ** ポップアップ表示
		/// <summary>ポップアップ設定</summary>
		/// <param name="oyajiData">オヤジデータ</param>
		/// <param name="giveFavoArry">好物配列</param>
		/// <param name="oyaji">該当のオヤジ</param>
		public void ShowPopup(OyajiParam oyajiData,int[] giveFavoArry,GameObject oyaji)
		{
			_okBtn.interactable = true;
			_oyajiObj = oyaji;
			_oyajiData = oyajiData;
			_giveArry = giveFavoArry;
			_oyjController = oyaji.GetComponent<HomeOyajiController>();
			_mask.SetActive(true);
			// Only one fetch per open cycle; later calls reuse the cached dropdown until a give
			// resets the flag.
			if( _reloadFlg )
			{
				_popupSeting = true;
				_reloadFlg = false;
				IDictionary post = new Dictionary<string,object>();
				post[USER_ID] = PlayerPrefs.GetString("user_id");

				ApiRequest request = new ApiRequest( ApiConfig.USER_DATA, post,GetUserHomeData );
				ApiModule.ModuleInstance.SetApiRequest( request );
				ApiModule.ModuleInstance.AccessStart();
			}

			// When a fetch was started, DetailPopSetting runs from GetUserHomeData instead.
			if( !_popupSeting )
			{
				DetailPopSetting();
			}
			_popupSeting = false;
		}

		/// <summary>ユーザーの取得データ処理</summary>
		/// <param name="receiveData">受取データ</param>
		public IEnumerator GetUserHomeData( IDictionary receiveData )
		{
			// With no list, label and image are cleared and CreateItemPopup then shows the empty
			// text.
			if( !CommonUtil.IsEmpty(receiveData,EVOLVE_LIST) )
			{
				IList dataList = receiveData[EVOLVE_LIST] as IList;
				_userItemList.Clear();
				for( int itemCnt = 0;itemCnt < dataList.Count;itemCnt++ )
				{
					IDictionary data = dataList[itemCnt] as IDictionary;
					ItemData itemData = new ItemData();
					itemData.itemID = Convert.ToInt32(data[ITEM_ID]);
					itemData.itemNum = Convert.ToInt32(data[ITEM_NUM]);
					_userItemList.Add(itemData);
				}
				// Ascending by id, e.g. 12, 3, 7 becomes 3, 7, 12; the first one becomes the
				// default selection.
				_userItemList.Sort((a, b) => a.itemID - b.itemID);
				CreateItemPopup();
			}
			else
			{
				_itemLabel.text = null;
				_itemImg.sprite = null;
				_userItemList.Clear();
				CreateItemPopup();
			}

			// Runs after the dropdown is rebuilt in both branches.
			DetailPopSetting();
			yield break;
		}

		/// <summary>ポップアップの表示内容</summary>
		public void DetailPopSetting()
		{
			_oyajiName.text = _oyajiData.name;
			// Stamp children are matched to _giveArry by index.
			for (int i = 0; i < _favoritStamp.childCount; i++)
			{
				_favoritStamp.GetChild (i).gameObject.SetActive(_giveArry[i] == 1);
			}
		
			int[] favoritArry = new int[5]
			{
				_oyajiData.favoriteId1,_oyajiData.favoriteId2,_oyajiData.favoriteId3,
				_oyajiData.favoriteId4,_oyajiData.favoriteId5
			};
			for (int cnt = 0; cnt < _favoritGrid.childCount; cnt++)
			{
				// Grid child i shows favoriteId i+1's graphic from HomeManager's image pool, or
				// _noneImg when the graphic is null or empty.
				string graphic = GameDataModule.Find<EvolveMaster>( _evolveMstLst,local =>  local.id == favoritArry[cnt] ).graphics;
				_favoritGrid.GetChild(cnt).GetComponent<Image>().sprite = 
				graphic != null && graphic != string.Empty ? HomeManager.Instance._evolItemiImgPool[ graphic ] : _noneImg;
			}
		}

		/// <summary>ポップアップ生成</summary>
		private void CreateItemPopup()
		{
			// Options are rebuilt from scratch on each fetch.
			_itemLst.options.Clear();
			if( _userItemList.Count == 0 )
			{
				_itemLabel.text = "好物なし";
				_itemImg.sprite = null;
				return;
			}

			for(int dataCnt = 0; dataCnt < _userItemList.Count; dataCnt++ )
			{
				EvolveMaster data = HomeManager.Instance._evolItemDataList.Find( localData =>localData.id == _userItemList[dataCnt].itemID );
				// Option text is name, "×", count, e.g. a count of 3 gives "name×3"; SelectItem
				// splits on "×" to recover the name.
				_itemLst.options.Add(new Dropdown.OptionData(data.name+"×"+_userItemList[dataCnt].itemNum,HomeManager.Instance._evolItemiImgPool[data.graphics]));
				// The first sorted item is preselected, setting id, label, graphic path and image.
				if( dataCnt == 0 )
				{
					_itemImg.enabled = true;
					_selectItemId = data.id;
					_itemLabel.text = data.name;
					_selectItemPath = data.graphics;
					_itemImg.sprite = HomeManager.Instance._evolItemiImgPool[ data.graphics ];
				}
			}
		}
		#endregion


		#region ** アイテム選択
		/// <summary>アイテムを選択</summary>
		public void SelectItem()
		{
			// Strips the count suffix, e.g. "name×3" becomes "name", and takes id and graphic from
			// the master entry with that name.
			_itemLabel.text = _itemLabel.text.Split('×')[0];
			EvolveMaster data = GameDataModule.Find<EvolveMaster>(_evolveMstLst,local =>  local.name == _itemLabel.text);
			_selectItemId = data.id;
			_selectItemPath = data.graphics;

		}
		#endregion


		#region ** アイテム表示
		/// <summary>好物を与える</summary>
		private void ShowItem()
		{
			// Disabled so the item cannot be given again while the requests run; the character is
			// stopped.
			_okBtn.interactable = false;
			_oyjController.OyajiStateSet(CHARA_STATE.STOP);
			IDictionary post = new Dictionary<string,object>();
			post[USER_ID] = PlayerPrefs.GetString("user_id");
			post[ITEM_ID] = Convert.ToInt32(_selectItemId);
			// The character id is parsed from its GameObject name.
			post[OYAJI_ID] = Convert.ToInt32(_oyajiObj.name);

			ApiRequest request = new ApiRequest( ApiConfig.ARRANGE_ITEMGRANT, post,GiveItemCallback );
			ApiModule.ModuleInstance.SetApiRequest( request );
			ApiModule.ModuleInstance.AccessStart();
		}

		/// <summary>好物を与えるの処理</summary>
		/// <param name="receiveData">受取データ</param>
		private IEnumerator GiveItemCallback( IDictionary receiveData )
		{
			// Kept because the follow-up request's callback only receives the home data.
			_receiveData = receiveData;
			IDictionary post = new Dictionary<string,object>();
			post[USER_ID] = PlayerPrefs.GetString("user_id");

			// Home data is requested after the give so HomeManager's character list reflects it.
			ApiRequest request = new ApiRequest( ApiConfig.HOME_DATA, post,LoadUserOyajiCallBack );
			ApiModule.ModuleInstance.SetApiRequest( request );
			ApiModule.ModuleInstance.AccessStart();
			yield break;
		}

		/// アイテム表示
		private IEnumerator LoadUserOyajiCallBack( IDictionary receiveData )
		{
			if( !CommonUtil.IsEmpty(receiveData,PUT_OYAJI_DATA) )
			{
				IList userOyajiDataLst = receiveData[PUT_OYAJI_DATA] as IList;
				// Replaces the list; entries with hierarchy -1 are skipped.
				HomeManager.Instance._userOyajiDataList = new List<HomeManager.UserOyajiData>();
				for( int dataCnt = 0; dataCnt < userOyajiDataLst.Count;dataCnt++ )
				{
					IDictionary data = userOyajiDataLst[dataCnt] as IDictionary;
					HomeManager.UserOyajiData userData;
					userData = new HomeManager.UserOyajiData();
					userData.oyajiId = Convert.ToInt32(data[OYAJI_ID]);
					userData.favorite1Flag = Convert.ToInt32(data[FAVORITE_1]);
					userData.favorite2Flag = Convert.ToInt32(data[FAVORITE_2]);
					userData.favorite3Flag = Convert.ToInt32(data[FAVORITE_3]);
					userData.favorite4Flag = Convert.ToInt32(data[FAVORITE_4]);
					userData.favorite5Flag = Convert.ToInt32(data[FAVORITE_5]);
					userData.newFlag = Convert.ToInt32(data[NEW_FLG]);
					userData.hierarchy = Convert.ToInt32(data[HIERARCHY]);
					if( userData.hierarchy != -1 )
					{
						HomeManager.Instance._userOyajiDataList.Add(userData);
					}
				}
			}
			// Forces a refetch on the next popup; the path is saved before the selection is
			// cleared.
			_reloadFlg = true;
			string itemPath = _selectItemPath;
			_selectItemId = -1;
			_selectItemPath = null;
			_itemLst.value = -1;

			// Spawns the item as a child of the character and hands it the path, evolve result,
			// evolve code and effect.
			Transform item = CommonUtil.Instance.SetChild(_oyajiObj,_itemObj,_itemObj.name,true);

			item.GetComponent<ItemManager>().ItemSetting(itemPath,Convert.ToBoolean(_receiveData[EVOLVE_RESULT]),Convert.ToInt32(_receiveData[EVOLVE_CODE]),_favoriteEffect);

			WindowBase.WindowDeleteAnim (this.gameObject,null,false);
			yield break;
		}
		#endregion


		#region ** onDestroy
		/// <summary>onDestroy</summary>
		void OnDestroy()
		{
			// Also clears the static _mask, shared with any other instance.
			_noneImg = null;
			_oyajiName = null;
			_favoritGrid = null;
			_favoritStamp = null;
			_itemLst = null;
			_itemImg = null;
			_itemLabel = null;
			_okBtn = null;
			_mask = null;
			_oyajiObj = null;
			_itemObj = null;
			_userItemList.Clear();
			_evolveMstLst.Clear();
		}

		/// <summary>
		/// ポップアップを閉じる
		/// </summary>
		private void Destoracter()
		{
			// Deactivated first so it vanishes at once, since Destroy takes effect at the end of
			// the frame.
			this.gameObject.SetActive (false);
			Destroy (this.gameObject);
		}
		#endregion


		#region ** データクラス
		/// <summary>所持アイテムデータ</summary>
		private class ItemData
		{
			/// <summary>
			/// itemID starts at -1 until filled from the response.
			/// </summary>
			public int itemNum;
			public int itemID = -1;
		}
		#endregion
	}
}
