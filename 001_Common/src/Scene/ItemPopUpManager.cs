/*
 * Builds a paged item picker for placing an item on a mansion floor. Awake fills the floor
 * dropdown and requests the user's items. GetUserHomeData splits each count into stacks of at most
 * 999 and sorts them, and CreateItemPopup lays the stacks out ten per page, each with a selectable
 * frame. Choosing a node records its id, name and image path. setItem then places that item on the
 * chosen floor if the floor has an empty ItemSpawnPoint and an occupied OyajiSpawnPoint. OnEnable
 * rebuilds the list when HomeManager's refresh flag is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
namespace Scene{
	public class ItemPopUpManager : MonoBehaviour {
		[SerializeField]
		private Common.OnePageScrollView _itemSetPageScroll;        //>スクロール
		private int _pageCnt;                                       //>ページのカウント
		/// <summary>
		/// Static, so it is shared by every instance and kept across scene loads. This class only
		/// ever sets it to true, and once it is true setItem refuses any further placement.
		/// </summary>
		public static bool _itemSetFlg = false;              //>レイヤーと、アイテムが設定されているか
		private GameObject _beforSelectFrame;                       //>前回カーソルあたっていたフレーム
		[SerializeField]
		private Button _menuBtn;						            //>メニューボタン
		[SerializeField]
		private Dropdown _floorinput;						        //>ゲーム作成画面の階数入力
		
		private Camera _mainCamera;						            //>メインカメラ用
		private Transform _floor;							        //>どの階に設置するか
		private Text _setItemName; 	                                //>選択しているアイテムの名前
		private int? _selectItemId;				                    //>選択しているアイテムのID
		private string _selectItemPath;                             //>選択しているアイテムの画像パス
		
		[SerializeField]
		private GameObject _itemSetBtnFrame;                        //>アイテム設置ボタン光らせる用
		[SerializeField]
		private GameObject _itemSetCancelMask;                      //>キャンセルボタンを押せなくさせる
		[SerializeField]
		private GameObject _itemSetMaskUp;                          //>チュートリアルで操作できるアイテムを強制するためのマスク_項目集の操作不能用
		[SerializeField]
		private GameObject _itemSetMaskDown;                        //>チュートリアルで操作できるアイテムを強制するためのマスク_下ボタンの操作不能用
		[SerializeField]
		private GameObject _itemSetPageMask;                        //>ページ移動ボタンの操作不能調整用ボタン
		/// <summary>
		/// Slot number on the current page, from 1 to 10; reaching 10 moves _setItemPageCnt on to
		/// the next page.
		/// </summary>
		private int _setItemNodeCnt = 1;                            //>アイテムを設置する枠の数を数えたり予防線として使用
		private int _setItemPageCnt = 1;                            //>アイテムを設置するページ数を数えたり予防線として使用
		private List<ItemData> _userItemList = new List<ItemData>();//ユーザーの所有しているアイテムのリスト
		/*アイテムデータのクラス*/
		private class ItemData
		{
			public int itemID = -1; //アイテムのID
			public int itemNum;     //アイテムの個数
		}
		void Awake() {
			/*メインカメラ、アイテム名、階数設定用UIをセットする*/
			_setItemName = transform.FindChild("ItemName").GetComponent<Text>();
			_mainCamera = GameObject.Find("MainCamera").GetComponent<Camera>();
			// One option per floor, from 1 to MansionController._acceMaxFloorCnt; SetFloor later
			// parses the selected label back into that number.
			for (int _floorCnt = 1;		//>所持しているマンションの階数分、プルダウンを作成する
				_floorCnt <= Scene.MansionController._acceMaxFloorCnt;
				_floorCnt++)
			{
				_floorinput.options.Add(new Dropdown.OptionData(_floorCnt.ToString()));
			}
			// Tutorial step 5 shows the highlight and masks and locks the dropdown; setItem hides
			// them again once item 0 is placed.
			if (PlayerPrefs.GetInt("user_tutorial") == 5)		//>チュートリアルの場合
			{
				_itemSetBtnFrame.SetActive(true);
				_itemSetCancelMask.SetActive(true);
				_itemSetMaskUp.SetActive(true);
				_itemSetMaskDown.SetActive(true);
				_itemSetPageMask.SetActive(true);
				_floorinput.enabled = false;
			}
			LoadItemData();
		}

		#region configure
		/**
		 * 所持アイテム取得リクエスト送信用の関数			
		 * @return なし
		 * */
		private void LoadItemData() {
			Dictionary<string, object> _sendDic = new Dictionary<string, object>(); //>送る内容
			_sendDic["user_id"] = PlayerPrefs.GetString("user_id");

			/*開始日ユーザーが保持している進化素材を持ってくるAPIにアクセス*/
			ApiAccess.ApiRequest _apiReq = new ApiAccess.ApiRequest(ApiAccess.ApiConfig.USER_DATA,
				_sendDic, GetUserHomeData);
			ApiAccess.ApiModule.ModuleInstance.SetApiRequest(_apiReq);
			ApiAccess.ApiModule.ModuleInstance.AccessStart();
		}

		/**
		 * 所持している進化素材の情報を作成する
		 * 流れてきたデータ分生成する
		 * @param receiveData；送られてきた戻り値
		 * */
		public IEnumerator GetUserHomeData(IDictionary receiveData) {
			if (!Common.CommonUtil.IsEmpty(receiveData, "evolve_list_data")) {
				IList _dataList = receiveData["evolve_list_data"] as IList;
				for (int _itemCnt = 0; _itemCnt < _dataList.Count; _itemCnt++)
				{
					IDictionary _dataDic = _dataList[_itemCnt] as IDictionary;
					int _locItemNum = Convert.ToInt32(_dataDic["item_num"]);
					// Ceiling of count/999. For example, 2500 gives 2 remainder 502, so 3 stacks;
					// 1998 gives exactly 2; a count of 0 gives no stack.
					int _stack = _locItemNum % 999 == 0 ? _locItemNum / 999 : (_locItemNum / 999) + 1; //>作るスタック数
					for (int _cnt = 0; _cnt < _stack; _cnt++)
					{
						ItemData _locData = new ItemData();
						_locData.itemID = Convert.ToInt32(_dataDic["item_id"]);
						// Every stack but the last holds 999, and the last holds the remainder, or
						// 999 when the count divides evenly. Tracing 2500 gives 999, 999, 502.
						_locData.itemNum = (_stack == 1) ? _locItemNum : //>スタックが1ならば
							((_cnt != (_stack - 1)) ? 999 :				//>スタック分だけ作り、最後の以外は最大数999を格納
							(_locItemNum % 999 == 0 ? 999 : _locItemNum % 999));	//>最後は剰余を格納
						_userItemList.Add(_locData);
					}
				}
				_userItemList.Sort(this.CompareByID);	//>IDでソート
				CreateItemPopup();						//>アイテムポップ作成
			}
			yield break;
		}

		/**
		 * IDで比較を行います
		 * @param a;比較する値	根拠になる値
		 * @param b;比較する値	比較したい値
		 * @return int;比較した結果の値
		 * */
		private int CompareByID(ItemData a, ItemData b) {
			// Sorts ascending by ID; for equal IDs the larger stack comes first, so 999 precedes
			// 502.
			if (a.itemID - b.itemID != 0)		//>IDで比較
				return a.itemID - b.itemID;
			else			//>IDが一緒ならスタック数で比較(降順)
				return b.itemNum - a.itemNum;
		}

		/**
		 * 所持アイテム取得リクエストで取得したアイテム情報をもとに
		 * アイテムを選択する際の枠を作成します。
		 * @param なし;
		 * @return なし;
		 * */
		private void CreateItemPopup() {
			_beforSelectFrame = null;
			// Ceiling of Count/10: 23 stacks give 3 pages, 20 give 2, and an empty list gives 0.
			_pageCnt =												//>作成するページ数を格納
				(_userItemList.Count % 10 != 0) ?
				(_userItemList.Count / 10) + 1 : (_userItemList.Count) / 10; 
			_itemSetPageScroll.OnePageScrollViewSetting(_pageCnt);	//>ページングの初期化
			
			for (int _cnt = 0; _cnt < _userItemList.Count; _cnt++) {
				// The master entry is found by ID and supplies the sprite key, the name and the id
				// used on selection.
				Common.DataAccess.EvolveMaster _evolData =
					HomeManager.Instance._evolItemDataList.Find(localData => (localData.id == _userItemList[_cnt].itemID));   //>対象のアイテムデータを持ってくる
				GameObject _node = Common.CommonUtil.Instance.SetChild(_itemSetPageScroll.GetPagePanel(_setItemPageCnt).gameObject,		//>アイテム置くスクロールpage、アイテム本体
																  HomeManager.Instance._itemPanel.gameObject).GetComponent<RectTransform>().gameObject;
				_node.gameObject.SetActive(true);
				Button _nodeButton = _node.GetComponent<Button>();					//>コンポーネント取得
				Image _nodeImage = _nodeButton.GetComponent<Image>();				//>アイテムのスプライトを設定するため
				string imgPath = _evolData.graphics;								//>設定するスプライト用
				_nodeImage.sprite = HomeManager.Instance._evolItemiImgPool[imgPath];//>スプライトのセットを行います

				_nodeButton.onClick.RemoveAllListeners();							//>イベントデストロイ
				GameObject _nodeFrame = _node.transform.FindChild("Frame").gameObject;	

				int _evolItemNum = _userItemList[_cnt].itemNum;						//>アイテムの個数
				// Three digit images for the ones, tens and hundreds places, enough for counts up
				// to 999, the stack cap in GetUserHomeData.
				Image[] _nodeNumImg = new Image[3]{									//>アイテムの個数の1、10、100の桁数のイメージを取得                                    
					_node.transform.FindChild("1").GetComponent<Image>(),
					_node.transform.FindChild("10").GetComponent<Image>(),
					_node.transform.FindChild("100").GetComponent<Image>()
				};
				Common.CommonUtil.Instance.SetNumTexture(_evolItemNum, _nodeNumImg);	//>1、10、100がそれぞれどの数値か設定

				// The first node starts selected, so _beforSelectFrame is set before any click.
				// This call also plays the button sound, and it turns the same frame off and
				// straight back on.
				if (_cnt == 0) {													//>一番始めはフレームが光ってるやつを作成
					_beforSelectFrame = _nodeFrame;
					SetSelectItemData(_evolData, imgPath, _nodeFrame);
					if (PlayerPrefs.GetInt("user_tutorial") == 5) {					//>チュートリアル時に表示									
						_node.transform.FindChild("Frame").gameObject.SetActive(true);
					}
				}

				// _evolData, imgPath and _nodeFrame are declared inside the loop body, so each
				// listener keeps its own node's values.
				_nodeButton.onClick.AddListener(() => {								//>ボタンの押下イベント登録
					SetSelectItemData(_evolData, imgPath, _nodeFrame);
				});
				// Checked after the node is placed. Nodes 1 to 10 go to page 1; when the tenth is
				// placed the counter drops to 0, and the ++ below makes it 1 on page 2.
				if (_setItemNodeCnt == 10) {										//>符号数が10以上になったら、ページを変更
					_setItemPageCnt++;
					_setItemNodeCnt = 0;
				}
				_setItemNodeCnt++;
			}
		}

		/**
		 * アクティベートされたときに、
		 * 最新の情報を反映させます。
		 * */
		public void OnEnable() {
			// Runs on every activation but rebuilds only while
			// HomeManager.Instance._acceIsRefItemFlg is set; the flag is cleared at the end.
			if(HomeManager.Instance._acceIsRefItemFlg) {
				// Both branches end with null, so setItem reports no selection until the rebuilt
				// list selects its first node.
				_selectItemPath = _selectItemPath == null ?					//>ページ表示にイベントを発生させるためnullかどうか判定
					_selectItemPath : null;
				_selectItemId = _selectItemId = -1;							// >ボタンが配置された枠チェック用のため-1に初期化
				_setItemName.text = _setItemName.text = null;				//>名前を書くテキスト文字を初期化

				_userItemList.Clear();										//>前回分のアイテムリストを初期化
				_setItemNodeCnt = 1;										//>前回分の符号数を初期化
				_setItemPageCnt = 1;										//>前回分のページ数を初期化
				int _trCount;												//>ページ内のアイテム数え用
				// Destroy takes effect at the end of the frame, so removing children while looping
				// over them does not shift the indices. Every page except the one named 1 is
				// removed.
				foreach (Transform _trPages in _itemSetPageScroll.transform) {
					for (_trCount = 0; _trCount < _trPages.childCount; _trCount++) {
						Destroy(											//>ページ内のアイテムを削除
							_trPages.GetChild(_trCount).gameObject);
					}
					if (_trPages.name != "1")
						Destroy(_trPages.gameObject);						//>ページを削除(1枚目のページは削除しない)
				}
				LoadItemData();												//>最新のアイテムリストを所得
				HomeManager.Instance._acceIsRefItemFlg = false;				//>初期状態に戻しておく
			}
		}
		#endregion
		#region Event
		/**
		 * 
		 * @param data;選択したアイテムのデータ
		 * @param imgPath;
		 * @return なし;
		 * */
		private void SetSelectItemData(Common.DataAccess.EvolveMaster data, string imgPath ,GameObject nodeframe) {
			Common.AudioManager.Instance.Play("SE_ok_button");
			// _beforSelectFrame must already be set, which CreateItemPopup does for its first
			// node.
			_beforSelectFrame.SetActive(false);
			nodeframe.SetActive(true);
			_beforSelectFrame = nodeframe;
			_selectItemId = data.id;
			_setItemName.text = data.name;
			_selectItemPath = imgPath;
		}

		/**
		 * 選択されたアイテムを設置する際に呼ばれます
		 * 対象のアイテムを設置します。
		 * このとき、ボタンのイベントを削除して設置済みを表記します
		 * @return なし;
		 * */
		public void setItem() {
			SetFloor();
			// Placement needs both a floor found by SetFloor and a selected image path; otherwise
			// the else branch picks the message.
			if (_floor != null && _selectItemPath != null) {
				GameObject _itemSpawnPoint = _floor.transform.FindChild("ItemSpawnPoint").gameObject;
				GameObject _oyajiSpawnPoint = _floor.transform.FindChild("OyajiSpawnPoint").gameObject;
				if (_itemSetFlg) {
					_menuBtn.interactable = false;
					Common.CommonUtil.Instance.ShowMsgPop(Common.MsgConst.CAUTION_MSG[18], 35,
	                                                            false, null, null, TextAnchor.MiddleLeft);
					return;
				}
				// Placement needs an empty ItemSpawnPoint and at least one child under
				// OyajiSpawnPoint; the two else-if branches report which condition failed.
				if (_itemSpawnPoint.transform.childCount == 0 &&			//>アイテム置ける場所で、かつ配置下ににおやじがいること
					_oyajiSpawnPoint.transform.childCount > 0) {			//>配置するレイヤと、アイテムがあるか判定(ないならreturn)
					Transform _setItemObj = Common.CommonUtil.Instance.SetChild(_itemSpawnPoint,	//>設置したアイテムを持ってくる
						HomeManager.Instance._itemObj, _selectItemId.ToString());
					_setItemObj.GetComponent<Common.ItemManager>().ItemSetting(_selectItemPath, _floor.GetComponent<RectTransform>(),
						_mainCamera, HomeManager.Instance._dragHelper);					//>設置したアイテムの設定
					// Placing ID 0 during tutorial step 5 lifts the restrictions that Awake set
					// up.
					if (_selectItemId == 0 && _selectItemId.HasValue) {					//>回復アイテムの場合、IDが0なので、回復だと認識させる
						if (PlayerPrefs.GetInt("user_tutorial") == 5) {					//>チュートリアルならば
							_setItemObj.transform.FindChild("Frame").gameObject.SetActive(true);    //>スピーチの吹き出しを表示する
							_itemSetBtnFrame.SetActive(false);									    //>ボタンの光っている表示を非表示に
							_itemSetCancelMask.SetActive(false);									//>キャンセルボタンの光っている表示を非表示に
							_itemSetMaskUp.SetActive(false);									    //>操作できないアイテムがセットされないように、マスクの表示を非表示に
							_itemSetMaskDown.SetActive(false);									    //>下のボタンを押せないように実装したマスクを非表示に
							_itemSetPageMask.SetActive(false);                                      //>ページ移動ボタンに実装したマスクを非表示に							
							_floorinput.enabled = true;												//>ドロップダウンを再び捜査できるようにする
						}
					}
					_menuBtn.interactable = false;													//>アイテムがセットされたらメニューを操作できないように
					// Set only after a successful placement; from then on every call takes the
					// early return above.
					_itemSetFlg = true;
					HomeManager.Instance._mansionControll.SetGiveItem(true);
				} else if (_itemSpawnPoint.transform.childCount != 0) {		//>回復アイテムボタンの設置済み
					Common.CommonUtil.Instance.ShowMsgPop(Common.MsgConst.CAUTION_MSG[5], 35,
	                                                            false, null, null, TextAnchor.MiddleLeft);
					return;
				} else if (_oyajiSpawnPoint.transform.childCount == 0) {	//>おやじがセットされていない
					Common.CommonUtil.Instance.ShowMsgPop(Common.MsgConst.CAUTION_MSG[6], 35,
	                                                            false, null, null, TextAnchor.MiddleLeft);
					return;
				}
			} else {
				// A missing floor and a missing selection get different leading messages, both
				// followed by CAUTION_MSG[3].
				string errorMsg = (_floor == null) ?
					Common.MsgConst.CAUTION_MSG[1] : Common.MsgConst.CAUTION_MSG[7];              //>エラーメッセージを変化させる
				Common.CommonUtil.Instance.ShowMsgPop(errorMsg + Common.MsgConst.CAUTION_MSG[3], 35,
	                                                            false, null, null, TextAnchor.MiddleLeft);
			}
		}

		/**
		 * 回復アイテムを設置する階層を選択して、
		 * その階層を設置の対象としています
		 * @param なし
		 * @return なし
		 * */
		public void SetFloor() {
			
			// The dropdown's Label child shows the selected option text, one of the floor numbers
			// added in Awake; int.Parse throws if it holds anything else.
			Text _floorSupplyInput = _floorinput.transform.FindChild("Label").GetComponent<Text>(); //>文字を持ってくる
			HomeManager.Instance._mansionControll.SetFloor(int.Parse(_floorSupplyInput.text));
			_floor = HomeManager.Instance._mansionControll.GetNowPagePanel();        //>指定した階の座標を入れる
			// If the mansion's current page is not named after the requested floor, the floor
			// counts as not found, and setItem then shows its own missing-floor message as well.
			if (_floor.name != _floorSupplyInput.text) {
				_floor = null;
				Common.CommonUtil.Instance.ShowMsgPop(Common.MsgConst.CAUTION_MSG[4], 35,
	                                                                     false, null, null, TextAnchor.MiddleLeft);
			}
		}
		#endregion
	}
}
