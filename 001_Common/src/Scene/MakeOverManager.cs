/*
 * Lets the player choose an interior from a paged scroll view and apply it to one floor of the
 * mansion. Start fills the floor dropdown and requests the user's data. GetUserHomeData stores the
 * returned interior list, and CreateMakeOverPopUp places one image per page. The scroll view calls
 * MakeOverPopUpSetting on each page change to record the shown item in _selectInteriorData.
 * RunMakeOver reads the chosen floor through SetFloor, which moves the mansion to that floor, and
 * then hands the selection and that floor's panel to the helper.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Common;
using ApiAccess;
using Common.DataAccess;

namespace Scene
{
	public class MakeOverManager : MonoBehaviour
	{
		[SerializeField]
		OnePageScrollView _makeOverPageScroll = null;
		[SerializeField]
		MakeOverHelper _makeOverHelper = null;
		[SerializeField]
		Button _makeOverBtn = null;
		[SerializeField]
		Dropdown _floorinput = null;
		/// <summary>
		/// Next page index to fill. It starts at 1, goes up by one per placed item and is never
		/// reset.
		/// </summary>
		int _setMakeOverPageCnt = 1;
		RectTransform _floor = null;
		Text _makeOverName = null;
		InteriorMaster _selectInteriorData = default(InteriorMaster);
		IList _dataList;
		/// <summary>
		/// Set by SetFloor and read right after it by RunMakeOver, so it only reflects the latest
		/// floor lookup.
		/// </summary>
		bool _isRun = false;

		/// <summary>
		/// [内部処理用] インスタンス生成時の処理
		/// </summary>
		void Awake()
		{
			FadeBase.Instance.SetBeforeTransitionAction(Destoracter);
		}
		// Use this for initialization
		void Start()
		{
			_makeOverName = transform.FindChild("RoomPartsName").GetComponent<Text>();
			// The dropdown gets one option per floor, from 1 to the static floor count held at the
			// moment Start runs; floors unlocked later are not added.
			for (int i = 1; i <= MansionController._acceMaxFloorCnt; i++)
			{
				_floorinput.options.Add(new Dropdown.OptionData(i.ToString()));
			}

			IDictionary sendData = new Dictionary<string, object>();
			sendData["user_id"] = PlayerPrefs.GetString("user_id");
			ApiRequest apiRequest = new ApiRequest(ApiConfig.USER_DATA, sendData, GetUserHomeData);
			ApiModule.ModuleInstance.SetApiRequest(apiRequest);
			ApiModule.ModuleInstance.AccessStart();
		}

		/// <summary>
		/// [API用] ユーザーのうちデータ情報を受け取って処理を行う
		/// </summary>
		/// <param name="receiveData">お部屋情報</param>
		public IEnumerator GetUserHomeData(IDictionary receiveData)
		{
			// Without an interior list no pages are built and _dataList stays null.
			if(!CommonUtil.IsEmpty(receiveData, "interior_list_data"))
			{
				_dataList = receiveData["interior_list_data"] as IList;
				CreateMakeOverPopUp();
			}
			yield break;
		}

		/// <summary>
		/// [作成用] 受け取ったデータからスクロールビューを生成する
		/// </summary>
		void CreateMakeOverPopUp()
		{
			// MakeOverPopUpSetting is registered here as the page-change callback, before any page
			// has content.
			_makeOverPageScroll.OnePageScrollViewSetting(_dataList.Count, MakeOverPopUpSetting);
			for (int i = 0; i < _dataList.Count; i++)
			{
				var data = _dataList[i] as IDictionary;
				var depoData = HomeManager.Instance._interiorItemDataList.Find((localData) => 
				{
					return localData.id == System.Convert.ToInt32(data["item_id"]);
				});
				// The clone is given the item id as a string, which MakeOverPopUpSetting later
				// parses back with int.Parse.
				var insItem = CommonUtil.Instance.SetChild(_makeOverPageScroll.GetPagePanel(_setMakeOverPageCnt++).gameObject, HomeManager.Instance._makeOverFloorImg.gameObject, depoData.id.ToString());
                insItem.gameObject.SetActive(true);
                insItem.GetComponent<Image>().sprite = HomeManager.Instance._interiorImgPool[depoData.graphics];
				// Fills the name label once the first image exists, since no page change has
				// happened yet.
				if (i == 0)
				{
					MakeOverPopUpSetting();
				}
			}
		}
		/// <summary>
		/// [内部処理用] スクロール部に移動した際の設定
		/// </summary>
		private void MakeOverPopUpSetting()
		{
			// Reads the first child of the current page, so every page has to hold exactly the
			// image placed by CreateMakeOverPopUp.
			Transform _selectImg = _makeOverPageScroll.GetNowPagePanel().GetChild(0);
			_selectInteriorData = HomeManager.Instance._interiorItemDataList.Find((localData) =>
			{
				return localData.id == int.Parse(_selectImg.name);
			});
			_makeOverName.text = _selectInteriorData.name + "に";
		}


        /// <summary>
        /// [ボタン用] ルームを着せ替える処理
        /// </summary>
		public void RunMakeOver()
		{
			// SetFloor sets _isRun and _floor, so it has to run before the check below.
			SetFloor();
			if (_isRun)
			{
                _makeOverBtn.interactable = false;
				AudioManager.Instance.Play("SE_ok_button");
                _makeOverHelper.SetFloorBG(_selectInteriorData, _floor);
            }
			else
			{
                // When the label is empty, SetFloor has already shown its own message, so two
                // messages appear.
                CommonUtil.Instance.ShowMsgPop(MsgConst.CAUTION_MSG[4]);
			}
		}
		/// <summary>
		/// [内部処理用] 設定するフロアの取得
		/// </summary>
		public void SetFloor()
		{
			Text _inputText = _floorinput.transform.FindChild("Label").GetComponent<Text>();

			if (string.IsNullOrEmpty(_inputText.text))
			{
				_isRun = false;
                CommonUtil.Instance.ShowMsgPop(MsgConst.CAUTION_MSG[1] + MsgConst.CAUTION_MSG[3]);
                return;
			}
			
			// Moves the mansion view to the chosen floor. Only on success is that floor's panel
			// taken as the target.
			if (HomeManager.Instance._mansionControll.SetFloor(int.Parse(_inputText.text)))
			{
				_isRun = true;
				_floor = HomeManager.Instance._mansionControll.GetNowPagePanel().GetComponent<RectTransform>();
			}
			else
			{
				_isRun = false;
			}
		}
		/// <summary>
		/// [内部処理用] インスタンス破棄時の処理
		/// </summary>
		void Destoracter()
		{

			// Registered in Awake with FadeBase, so this object is removed before a scene
			// transition.
			gameObject.SetActive(false);
			Destroy(gameObject);
		}

		void OnDestroy()
		{
			_makeOverBtn = null;

			_floorinput = null;

			_makeOverName = null;

		}
	}
}
