/*
 * Runs the map selection screen. Start waits until two sprite pools are filled and loads the map
 * and mission master data, keeping only missions whose advFlag is 1. It then asks the server for
 * the unlocked missions, with GetListData as the callback. GetListData stores that list and the
 * stamina-half state, then calls SetMapList, which shows up to four mission buttons per page and
 * enables only the missions found in the server list. A click on an enabled button runs
 * SetSelectMapData. That method opens the deck edit popup, shows a caution, or offers a recovery
 * item purchase whose result comes back through CallBackRetryData. PageFeed scrolls the buttons
 * and moves the page, wrapping past either end.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using ApiAccess;
using UnityEngine.UI;
using Common;
using Common.DataAccess;

namespace Scene
{
	/// <summary>
	/// お父さん冒険で使用するトップ画面の独自マネージャークラス。
	/// </summary>
	public class MapManager : MonoBehaviour
	{
		/// 表示される限界値
		private const int SHOW_NODE_LIMIT = 4;

		/// インスタンスを保持する変数を定義
		private static MapManager _mInstance = null;
		/// <summary>
		/// Button slots for one page; SetMapList uses indices 0 to 3 and the parent of slot 0, so
		/// at least four entries are needed.
		/// </summary>
		[SerializeField]
		private GameObject[] _mapNode;
		[SerializeField]
		private GameObject _deckEditPopUp;
		public static Button _backBtn;
		/// <summary>
		/// Holds the id of the mission chosen in SetSelectMapData, or -1 until one is chosen.
		/// </summary>
		public static int _selectMapId = -1;
		private List<MapMaster> _mapMasterDataLst;
		private List<MissionMaster> _missionDataLst;
		/// <summary>
		/// Server list of unlocked missions; it stays null until GetListData receives mission data,
		/// and SetMapList compares it against every shown mission.
		/// </summary>
		private IList _dataList;
		[SerializeField]
		private Image _selectMapImage;
		[SerializeField]
		private Text _pageLabel;
		[SerializeField]
		private ScrollManager _scrollMng;
		[SerializeField]
		private Text _MapNameText;
		[SerializeField]
		public GameObject _leftBtn;
		[SerializeField]
		public GameObject _rightBtn;
		[SerializeField]
		private Text _stainahalfTxt;
		/// <summary>
		/// True when the server sends half_flag 1; it switches both the displayed cost and the
		/// stamina checked in SetSelectMapData.
		/// </summary>
		private bool _halfFlg;
		public Dictionary<string, Sprite> _oyajiImgPool = new Dictionary<string, Sprite>();
		public Dictionary<string, Sprite> _netImgPool = new Dictionary<string, Sprite>();
		/// <summary>
		/// One-based page number, kept in range by SetMapList.
		/// </summary>
		private int _showPage = 1;

		/// <summary>
		/// 自クラスのインスタンスを保持する
		/// </summary>
		/// <value>The instance.</value>
		public static global::Scene.MapManager Instance {
			get
			{
				// Looked up by object name on first access; OnDestroy resets it so the next scene
				// finds its own object again.
				if (_mInstance == null)
				{
					// シーン上のMapManagerオブジェクトを取得する。
					_mInstance = GameObject.Find ("MotherObject_Map").GetComponent<MapManager> ();
				}

				// instanceに代入
				return _mInstance;
			}
		}

		//最初の1回だけ処理を行う。
		void Awake()
		{
			//ローディング画像を表示
			FadeBase.Instance.LoadingOn = true;
			//画面遷移実行前に行われる破棄処理デリゲートを登録
			FadeBase.Instance.SetBeforeTransitionAction(Destoracter);
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		IEnumerator Start()
		{
			//ゲーム起動時読み込みしているOYAJI_EVOLVEをAssetBundleから読み込む
			CommonUtil.Instance.GetAssetSprite (CommonConst.ASSET_BUNDLE_NAMES["OYAJI_EVOLVE"], _oyajiImgPool);

			//ゲーム起動時読み込みしているNET_SINGLEをAssetBundleから読み込む
			CommonUtil.Instance.GetAssetSprite (CommonConst.ASSET_BUNDLE_NAMES["NET_SINGLE"], _netImgPool);

			// Each wait ends only when its pool holds at least one sprite, so Start does not go on
			// while either pool stays empty.
			yield return new WaitWhile (() => {
				return this._oyajiImgPool.Count == 0;
			});

			yield return new WaitWhile (() => {
				return this._netImgPool.Count == 0;
			});

			//マップ情報を取得する
			this._mapMasterDataLst = GameDataModule.GetData<MapMaster>("new_map_master");
			//Scene遷移前に取得しておいたミッションデータをリストに受け取る。
			_missionDataLst = GameDataModule.GetData<MissionMaster>("mission_master");

			// Keeps only missions with advFlag 1, which are the ones paged and shown by
			// SetMapList.
			List<MissionMaster> missionDataLst = new List<MissionMaster> ();

			//ミッション情報を取得する
			for (int i = 0; i < this._missionDataLst.Count; i++) {
				if (this._missionDataLst [i].advFlag == 1) {
					missionDataLst.Add (this._missionDataLst [i]);
				}
			}

			this._missionDataLst = missionDataLst;

			IDictionary mapPost = new Dictionary<string, System.Object> ();
			mapPost ["user_id"] = PlayerPrefs.GetString ("user_id");
			mapPost ["adv_flag"] = 1;
			mapPost ["map_id"] = -1;

			//パラメーター設定
			ApiRequest missionRequest = new ApiRequest (ApiConfig.MISSION_NEW_MISSION_DATA, mapPost, GetListData);
			// GetListData runs when the response arrives; the button setup and hiding the loading
			// image below do not wait for it.
			ApiModule.ModuleInstance.SetApiRequest (missionRequest);
			ApiModule.ModuleInstance.AccessStart ();

			//ボタンを表示
			_backBtn = transform.FindChild ("BackButton").GetComponent<Button> ();
			// The back button plays a sound effect and opens the AdventureMask window under the
			// parent object.
			_backBtn.onClick.AddListener (() => {
				AudioManager.Instance.Play ("SE_ok_button");
				GameObject ojisanWindow = transform.parent.FindChild ("Launcher/AdventureMask").gameObject;
				ojisanWindow.SetActive (true);
				WindowBase.WindowAppearanceAnim (ojisanWindow);
			});

			//ローディング画像を非表示
			FadeBase.Instance.LoadingOn = false;
		}

		/// <summary>
		/// Registered in Awake, so it runs before a scene transition and deactivates and destroys
		/// this object, which triggers OnDestroy.
		/// </summary>
		void Destoracter()
		{
			this.gameObject.SetActive (false);
			GameObject.Destroy (this.gameObject);
		}

		void OnDestroy()
		{
			//AudioManagerの破棄処理
			AudioManager.Instance.AudioReset ();
			//未使用リソースの解放
			Resources.UnloadUnusedAssets ();
			//各種変数
			this._deckEditPopUp = null;
			this._mapNode = null;
			_backBtn = null;
			// Clearing the static instance makes the Instance property search the scene again the
			// next time it is read.
			_mInstance = null;
			_selectMapImage = null;
			this._pageLabel = null;
			this._scrollMng = null;
			this._MapNameText = null;
			this._stainahalfTxt = null;
			this._dataList.Clear ();
			this._oyajiImgPool.Clear ();
			this._mapMasterDataLst.Clear ();
			this._missionDataLst.Clear ();
			this._netImgPool.Clear ();
		}

		/// <summary>
		/// サバから取得したデータを展開する。
		/// あとは、解放されているマップのものを表示する。
		/// </summary>
		public IEnumerator GetListData (IDictionary receiveData)
		{
			//ミッションオブジェクトがあり、サーバから受信できていれば取得する
			if (!CommonUtil.IsEmpty (receiveData, "missiondata"))
			{
				// If missiondata is not a list, the cast yields null.
				this._dataList = receiveData ["missiondata"] as IList;
				//スタミナ半減有無を受け取る
				this._halfFlg = Convert.ToInt16 (receiveData ["half_flag"]) == 1;
				//スタミナ半減有無で制御
				this._stainahalfTxt.transform.parent.gameObject.SetActive (this._halfFlg);
				// The end date is shown exactly as the server sent it.
				this._stainahalfTxt.text = "スタミナ半減期間:" + receiveData ["half_date"] + "まで";

				// The page buttons stay in their scene state unless there are more than four missions.
				if (this._missionDataLst.Count > SHOW_NODE_LIMIT)
				{
					//ページ送りボタンの表示
					this._leftBtn.SetActive (true);
					this._rightBtn.SetActive (true);
				}
				//button表示
				SetMapList (this._showPage);
			}
			yield break;
		}

		/// <summary>
		/// ページ送りにも使える。1で次ページ。-1で前ページ
		/// </summary>
		/// <param name="pageFeedNum">Page feed number.</param>
		public void PageFeed(int pageFeedNum)
		{
			// The page changes only in the scroll's completion callback, and SetMapList then wraps
			// a page that is out of range.
			AudioManager.Instance.Play ("SE_slotselect");
			//スクロールアニメーションを入れました
			_scrollMng.RunScroll (pageFeedNum > 0, _mapNode, 120, null, () => {
				this._showPage += pageFeedNum;
				SetMapList (this._showPage);
			});
		}

		private void SetMapList (int showPage)
		{
			//表示可能なページだった場合は、指定ページの表示を行う。
			int maxPage = (int) Math.Ceiling(this._missionDataLst.Count / 4.0f);
			// Wraps around: with three pages, page 4 becomes 1 and page 0 becomes 3. With no
			// missions maxPage is 0, so the page becomes 1 and no slot is shown.
			if(maxPage < showPage)
			{
				showPage = 1;
			}
			else if (0 >= showPage)
			{
				showPage = maxPage;
			}
			
			//パネルのページ数表示用
			this._pageLabel.text = showPage + "/" + maxPage;
			this._showPage = showPage;
			
			//mapの表示、ボタンの作成を行う前にfalseチェック
			for (int i = 0; i < this._mapNode.Length; i++)
			{
				_mapNode [i].SetActive (false);
			}

			//画面上部にあるスクロールメニュー名以下にあるmapの親オブジェクト（0番)を代入する。
			Transform mapParent = _mapNode[0].transform.parent;

			//親オブジェクトの座標を改めて代入する。
			Transform mapParentTransform = mapParent;
			// Puts the slots' parent back at y = 0 before the new page is filled.
			mapParentTransform.localPosition = new Vector3 (mapParent.localPosition.x, 0, mapParent.localPosition.z);

			int buttonIndex = 0;
			// Full pages show four slots and the last page shows the remainder; for example, with
			// nine missions page 2 gives 9 - 8 >= 0, so four slots, and page 3 gives 9 - 8 = 1
			// slot.
			int mapNodeNum = _missionDataLst.Count - 4 * this._showPage >= 0 ? 4 : _missionDataLst.Count - 4 * (this._showPage - 1);
			for (int i = 0; i < mapNodeNum; i++)
			{
				//クエストのデータを取得
				var missionData = (this._showPage == 1) ?
					this._missionDataLst[i] : this._missionDataLst[i + 4 * (this._showPage - 1)];
				//アセット名に使用するため、マップデータを取得しておく
				MapMaster mapData = this._mapMasterDataLst.Find (
					(MapMaster localData) => {
						return localData.id == missionData.mapId;
					});

				//マップオブジェクトの表示
				_mapNode [buttonIndex].SetActive (true);

				Button button = _mapNode [buttonIndex].GetComponent<Button> ();

				button.transform.FindChild ("MapName").GetComponent<Text> ().text = missionData.title;

				Text costText = button.transform.FindChild ("Cost").GetComponent<Text> ();
				costText.text = this._halfFlg ? missionData.staminaHalf.ToString() : missionData.stamina.ToString();
				costText.color = this._halfFlg ? CommonConst.ColorCodes.deepOrange : CommonConst.ColorCodes.black;

				//ボタンのリスナーをリセット
				button.onClick.RemoveAllListeners ();
				// Buttons start disabled and are enabled only when the mission appears in the
				// server's unlocked list.
				button.interactable = false;

				//_dataListには解放されたマップのみのデータのリストが入っている。
				for (int getIndex = 0; getIndex < this._dataList.Count; getIndex++)
				{
					IDictionary miniData = this._dataList [getIndex] as IDictionary;
					if (Convert.ToInt32 (miniData ["mission_id"]) == missionData.id)
					{
						//マップボタンのリスナを作成
						button.onClick.AddListener (() => {
							SetSelectMapData (missionData);
						});
						button.interactable = true;
						break;
					}
				}
				//マップの画像を変更する。ボタンを構成するイメージの変更。
				Image mapImg = button.transform.FindChild ("MapImage").GetComponent<Image> ();
				// The map image is loaded asynchronously into the button's MapImage, once for each
				// shown slot.
				StartCoroutine (new LoadAssetBundle ().LoadResources (CommonConst.ASSET_BUNDLE_NAMES["MAP_SS"], mapData.selectGraphics, mapImg));
				//ボタン制御するindexをインクリメント
				buttonIndex++;
			}
		}

		/// <summary>
		/// マップボタンが押されてからのロジック
		/// </summary>
		/// <param name="missionData">Mission data.</param>
		private void SetSelectMapData (MissionMaster missionData)
		{
			//ユーザーデータ情報を取得
			Dictionary<string, string> userData = HeaderManager.GetUserState ();

			//スタミナ半減
			int stamina = this._halfFlg ? missionData.staminaHalf : missionData.stamina;

			// Three outcomes. Enough current stamina opens deck editing. A total stamina below the
			// cost shows a caution. Otherwise a recovery item is offered; for example, now 5, cost
			// 8 and total 20 reaches that last branch.
			if (Convert.ToInt32 (userData ["now_stamina"]) - stamina >= 0)
			{
				AudioManager.Instance.Play ("SE_ok_button");
				//冒険に行くボタンを非表示。
				_backBtn.gameObject.SetActive (false);
				//デッキセットWindowを表示
				this._deckEditPopUp.SetActive (true);
				WindowBase.WindowAppearanceAnim (this._deckEditPopUp);

				//カレントマップのidを更新する。
				_selectMapId = missionData.id;
				//マップの名前を変更
				MapMaster mapData = this._mapMasterDataLst.Find (
					(MapMaster localData) => {
						return localData.id == missionData.mapId;
					});
				this._MapNameText.text = mapData.name;
				//マップ画像
				StartCoroutine (new LoadAssetBundle ().LoadResources (CommonConst.ASSET_BUNDLE_NAMES["MAP_SS"], mapData.selectGraphics, this._selectMapImage));
			}
			else if (Convert.ToInt32 (userData ["total_stamina"]) < stamina)
			{
				//先に所持スタミナが半減後のスタミナより低いかをチェック
				CommonUtil.Instance.ShowMsgPop (MsgConst.CAUTION_MSG [15]);
			}
			else
			{
				//'今'スタミナが足りなければ、自動回復薬を使うかを聞く
				GameObject msgPop = null;
				// msgPop is declared before the call so the confirm callback can destroy the popup
				// it belongs to.
				msgPop = CommonUtil.Instance.ShowMsgPop (MsgConst.CAUTION_MSG [11] + HeaderManager.GetUserState () ["girly"],
					35,
					true,
					() => {
						// 自動回復薬を使用する処理
						GameObject.Destroy (msgPop);
						IDictionary post = new Dictionary<string, System.Object> {
							{ "user_id"	, PlayerPrefs.GetString ("user_id") },
							{ "shop_id"	, 300 },
							{ "num"		, 1 }
						};
						// CallBackRetryData handles the purchase result; the player must tap the
						// map again after it.
						ApiModule.ModuleInstance.AccessStart (new ApiRequest (ApiConfig.SHOP_BUY_DATA, post, this.CallBackRetryData));
					}
				);
			}
			userData.Clear ();
		}

		/// <summary>
		/// 回復アイテム使用確認時　使用するを選択時
		/// コールバック
		/// </summary>
		/// <param name="receiveData">Receive data.</param>
		public IEnumerator CallBackRetryData (IDictionary receiveData)
		{
			//購入失敗時はメッセージ表示して終了
			if (!Convert.ToBoolean (receiveData ["buy_result"]))
			{
				// 購入に失敗したらエラーを表示
				CommonUtil.Instance.ShowMsgPop (MsgConst.CAUTION_MSG [10]);
			}
			else
			{
				//回復アイテム使用成功時
				if ((bool)receiveData ["buy_result"])
				{
					//push通知をキャンセル
					LocalNotificationController.cancelLocalPush (0);
					//ユーザー情報を再読み込みして最新のスタミナに変化
					HeaderManager.ReLoadUserData();
				}
			}
			// On a successful purchase CallBackRetryData cancels local notification 0 and reloads
			// user data so the new stamina is used. On failure it shows caution message 10.
			yield break;
		}
	}
}
