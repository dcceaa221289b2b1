/*
 * Runs the gacha selection screen. Start requests the user's ticket holdings. The reply fills in
 * the ticket counts and wires the three gacha buttons to a confirmation popup. Confirming stores
 * the chosen ticket in static fields and calls the gacha API. The static callback turns the reply
 * into GachaObject entries, loads their orb and item sprites into static dictionaries, and fades
 * into the gacha scene. The static accessors still expose those results after this object is
 * destroyed. In test builds a simulator fires repeated gacha requests and tallies the results by
 * rarity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Common;
using ApiAccess;

using Common.DataAccess;

namespace Scene
{
	/// <summary>
	/// Must sit on a scene object with the serialized lists filled in. Index 0, 1 and 2 of every
	/// list stand for the gachas that use tickets 0, 1 and 11.
	/// </summary>
	public class GachaListManager : MonoBehaviour
	{
		[SerializeField]
		private List<Button>	_GachaBtnList;		//	ガチャボタン
		[SerializeField]
		private List<Image>		_GachaBtnImageList;	//	ガチャボタン画像
		[SerializeField]
		private List<Image>		_gachaTicketImages;		//	ガチャチケット画像リスト
		[SerializeField]
		private List<Text>		_gachaTicketCntTexts;	//	ガチャチケット所持枚数
		[SerializeField]
		private GameObject		_msgPopup;				//	メッセージポップアップ
		[SerializeField]
		private Image			_gachaProbabilityListImage;	//	確率表示画像
		[SerializeField]
		private Image			_gachaAgreementImage;	//	合意画像
		[SerializeField]
		private GameObject		_mask;						//	マスク

		/// <summary>
		/// Starts empty and is replaced by the loaded ticket sprites. The button handlers read it
		/// when clicked, not when they are wired.
		/// </summary>
		private List<Sprite>	_gathaTicketList = new List<Sprite>();	//	ガチャチケット画像格納用変数
		/// <summary>
		/// Held ticket counts by slot: slot 0 holds ticket 0, slot 1 holds ticket 1, slot 2 holds
		/// ticket 11.
		/// </summary>
		private int[]			_gachaTicketCntList = new int[3];		//	ガチャチケット所持枚数
		/// <summary>
		/// GachaAPICallback is static and cannot reach the instance _mask, so CallGachaAPI copies
		/// the mask here so the error popup can hide it.
		/// </summary>
		private static GameObject _staticMask = null;													//	マスク
		/// <summary>
		/// Filled by GachaAPICallback and emptied by GachaResultClear. It is static so it outlives
		/// this object when the scene changes.
		/// </summary>
		public static List<GachaObject> _gachaResult = new List<GachaObject>();							//	ガチャ結果格納用
		private static Dictionary<string, Sprite> _orbImageList = new Dictionary<string, Sprite>();		//	プレハブ挿入用オーブ画像
		private static Dictionary<string, Sprite> _itemImageList = new Dictionary<string, Sprite>();	//	プレハブ挿入用アイテム画像
		private static List<PuzzleOrbMaster> _orbMasterDataList = new List<PuzzleOrbMaster>();			//	マスターデータビュー関連プレハブ挿入用オーブマスタデータ
		private static List<PuzzleItemMaster> _itemMasterDataList = new List<PuzzleItemMaster>();		//	マスターデータビュー関連プレハブ挿入用アイテムマスタデータ
		/// <summary>
		/// Simulator buckets keyed by rare 0 to 3 for non-item results and by 100 for items
		/// (category 0). SumilatorClear creates them.
		/// </summary>
		private Dictionary<int, List<string>>	_totalResultList = new Dictionary<int, List<string>>();	//	ガチャシュミレーター用結果格納用変数
		/// <summary>
		/// Draws requested, counting each multi request as 11. This differs from the number of
		/// results actually received.
		/// </summary>
		private int	_totalGachaCnt;	//	ガチャシュミレーター用試行回数
		/// <summary>
		/// -1 means nothing chosen. A confirmed button sets 0, 1 or 11, which CallGachaAPI sends as
		/// ticket_id.
		/// </summary>
		private static int _selectGachaId = -1;						//	ガチャ種別ID	
		private static Sprite _selectTicketImage = null;				//	選択したガチャチケットの画像
		/// <summary>
		/// Held count at the moment of confirming. GachaAPICallback lowers it by _consumeTicketCnt
		/// once a result arrives.
		/// </summary>
		private static int _selectTicketCnt = -1;						//	選択したガチャチケットの所持枚数
		private static int _consumeTicketCnt = -1;					//	選択したガチャチケットの消費枚数

		//	得られるオーブ画像格納用変数アクセサ
		public static Dictionary<string, Sprite> _getOrbImageList
		{
			// Orb sprites keyed by sprite name, as stored by GachaAPICallback.
			get{ return _orbImageList; }
		}
		//	得られるアイテム画像格納用変数アクセサ
		public static Dictionary<string, Sprite> _getItemImageList
		{
			// Item sprites keyed by sprite name, as stored by GachaAPICallback.
			get{ return _itemImageList; }
		}
		//	得られるオーブマスタデータアクセサ
		public static List<PuzzleOrbMaster> _getOrbMasterDataList
		{
			// Returns the static list that GachaResultClear empties.
			get{ return _orbMasterDataList; }
		}
		//	得られるアイテムマスタデータアクセサ
		public static List<PuzzleItemMaster> _getItemMasterDataList
		{
			// Returns the static list that GachaResultClear empties.
			get{ return _itemMasterDataList; }
		}
		//	得られる選択したガチャチケット画像アクセサ
		public static Sprite _getSelectTicketImage
		{
			// Set only when a popup's OK button is pressed. It stays null after a scene load until
			// one is pressed.
			get{ return _selectTicketImage; }
		}
		//	得られる選択したガチャチケット所持枚数アクセサ
		public static int _getSelectTicketCnt
		{
			// Holds -1 until a ticket is confirmed. After a successful draw it is the count left
			// over.
			get{ return _selectTicketCnt; }
		}
		//	得られる選択したガチャチケット消費枚数アクセサ
		public static int _getSelectTicketConsumeCnt
		{
			// Either 1 or 3 once chosen, or -1 before any confirmation.
			get{ return _consumeTicketCnt; }
		}

		/// <summary>
		/// Awake
		/// </summary>
		void Awake()
		{
			//	ガチャチケットマスタデータロード
			GameDataModule.LoadData<PuzzleTicketMaster>( "Puzzle_TicketMaster" );
			//	アイテムマスタデータロード
			GameDataModule.LoadData<PuzzleItemMaster>( "Puzzle_ItemMaster" );
			//	オーブマスタデータロード
			GameDataModule.LoadData<PuzzleOrbMaster>( "Puzzle_OrbMaster" );

			//	フェード終了時、本シーン破棄処理追加	
			FadeBase.Instance.SetBeforeTransitionAction( this.Destoracter );
		}

		/// <summary>
		/// Start
		/// </summary>
		void Start()
		{
			//	フェード画面最前面へ移動
			GameObject.Find("Fade").transform.SetAsLastSibling();
			//	ガチャ結果をクリア
			_selectGachaId = -1;
			// Results from an earlier visit stay in the static collections until cleared here, so
			// a new draw never mixes with old entries.
			GachaResultClear();
			//	テスト処理
			if( ApiConfig.IsTest == true )
			{
				// The simulator callback writes into buckets 0 to 3 and 100, so they must exist
				// before any test request goes out.
				SumilatorClear();
				( GameObject.Find( "Parent" ).transform.FindChild( "GachaSumilator" ) ).gameObject.SetActive( true );
			}
			//	APIデータ通信開始
			Dictionary<string, object> post = new Dictionary<string, object>()
			{
				{ "user_id" , PlayerPrefs.GetString("user_id") },
			};
			// Holdings arrive through CallBackVariousItemListData. The gacha buttons do nothing
			// until that callback has added their listeners.
			ApiModule.ModuleInstance.AccessStart( new ApiRequest( ApiConfig.PUZZLE_VARIOUS_ITEM_LIST, post, CallBackVariousItemListData ) );
		}

		/// <summary>
		/// 当該シーン破棄
		/// </summary>
		private void Destoracter()
		{
			//	当該シーンのゲームオブジェクトの無効化
			gameObject.SetActive(false);
			//	当該シーンの破棄
			Destroy(gameObject);
		}

		/// <summary>
		/// このオブジェクトが自動的に解放される場合 (シーンの移行/ StandAlonePlayer の停止) に null で埋められるようにする
		/// </summary>
		void OnDestroy()
		{
			//	フィールド変数のnull挿入
			_GachaBtnList = null;
			// Releasing the references lets destroyed UI objects be collected. The static
			// collections with gacha results are left alone so the next scene can read them.
			_GachaBtnImageList = null;
			_gathaTicketList = null;
			_gachaTicketImages = null;
			_gachaTicketCntTexts = null;
			_msgPopup = null;
			_gachaProbabilityListImage = null;
			_gachaAgreementImage = null;
			_mask = null;
			// Also clears the static mask, so a late error popup from GachaAPICallback reaches a
			// null reference rather than a destroyed object.
			_staticMask = null;
			//	環境音の開放
			AudioManager.Instance.AudioReset();
		}

		/// <summary>
		/// 各所持アイテム通信コールバック
		/// </summary>
		/// <returns>The variouse item list data.</returns>
		/// <param name="receiveData">Receive data.</param>
		private IEnumerator CallBackVariousItemListData( IDictionary receiveData )
		{
			#region	受信データチェック
			//	受信データが不正ならそのまま処理終了
			if( CommonUtil.IsEmpty( receiveData, "UserTicketList" ) )
			{
				// Without a ticket list the method stops here, so no button listeners are added
				// and no ticket or probability images load.
				yield break;
			}
			#endregion

			//	得られたデータを格納
			List<System.Object>	data = (List<System.Object>)receiveData[ "UserTicketList" ];

			#region ガチャボタン押下時処理
			//	ガチャボタン押下時処理
			//	T1ガチャ
			_GachaBtnList[0].onClick.AddListener(
				()=>
				{
					//	イベント初期化処理
					( _msgPopup.transform.FindChild( "PopUp/OKButton" ) ).GetComponent<Button>().onClick.RemoveAllListeners();
					( _msgPopup.transform.FindChild( "PopUp/NGButton" ) ).GetComponent<Button>().onClick.RemoveAllListeners();
					//	ポップアップメッセージ表示
					_msgPopup.SetActive(true);
					// The OK and NG listeners were removed just above. Opening the popup again
					// replaces the handlers instead of stacking them, so one press sends one
					// request.
					WindowBase.WindowAppearanceAnim( _msgPopup, null );
					//	メッセージ挿入
					( _msgPopup.transform.FindChild( "PopUp/Msg" ) ).GetComponent<Text>().text = MsgConst.CAUTION_MSG[150];
					//	ガチャチケット画像挿入
					( _msgPopup.transform.FindChild( "PopUp/TicketImage" ) ).GetComponent<Image>().sprite = _gathaTicketList[0];
					//	消費ガチャチケット枚数
					(_msgPopup.transform.FindChild("PopUp/TicketConsumeText")).GetComponent<Text>().text = "1 枚消費";
					//	OKボタン押下時処理
					( _msgPopup.transform.FindChild( "PopUp/OKButton" ) ).GetComponent<Button>().onClick.AddListener(
						()=>
						{
							//	マスク表示
							_mask.SetActive(true);
							//	サウンド再生
							AudioManager.Instance.Play("SE_ok_button");
							//	ポップアップメッセージ消去
							WindowBase.WindowDeleteAnim( _msgPopup, null, false );
							//	ガチャ選択情報の格納
							_selectTicketImage = _gathaTicketList[0];
							// Both branches of the conditional give the stored count itself, so a
							// count of 0 is passed on as 0.
							_selectTicketCnt = _gachaTicketCntList[0] == 0 ? 0 : _gachaTicketCntList[0];
							_consumeTicketCnt = 1;
							// Button 0 sends ticket_id 0 and uses 1 ticket.
							_selectGachaId = 0;
							//	APIデータアクセス
							CallGachaAPI(_mask);
						}
					);
					//	NOボタン押下時処理
					( _msgPopup.transform.FindChild( "PopUp/NGButton" ) ).GetComponent<Button>().onClick.AddListener(
						()=>
						{
							//	マスク表示
							_mask.SetActive(true);
							//	サウンド再生
							AudioManager.Instance.Play("SE_cancel");
							//	ポップアップメッセージ消去
							WindowBase.WindowDeleteAnim( _msgPopup,
								()=>{
									//	マスク非表示
									_mask.SetActive(false);
								}, false
							);
						}
					);
				}
			);

			//	T2ガチャ
			_GachaBtnList[1].onClick.AddListener(
				()=>
				{
					//	イベント初期化処理
					( _msgPopup.transform.FindChild( "PopUp/OKButton" ) ).GetComponent<Button>().onClick.RemoveAllListeners();
					( _msgPopup.transform.FindChild( "PopUp/NGButton" ) ).GetComponent<Button>().onClick.RemoveAllListeners();
					//	ポップアップメッセージ表示
					_msgPopup.SetActive(true);
					// Same flow as button 0, but with message 152 and slot 1.
					WindowBase.WindowAppearanceAnim( _msgPopup, null );
					//	メッセージ挿入
					( _msgPopup.transform.FindChild( "PopUp/Msg" ) ).GetComponent<Text>().text = MsgConst.CAUTION_MSG[152];
					//	ガチャチケット挿入
					( _msgPopup.transform.FindChild( "PopUp/TicketImage" ) ).GetComponent<Image>().sprite = _gathaTicketList[1];
					//	消費ガチャチケット枚数
					(_msgPopup.transform.FindChild("PopUp/TicketConsumeText")).GetComponent<Text>().text = "1 枚消費";
					//	OKボタン押下時処理
					( _msgPopup.transform.FindChild( "PopUp/OKButton" ) ).GetComponent<Button>().onClick.AddListener(
						()=>
						{
							//	マスク表示
							_mask.SetActive(true);
							//	サウンド再生
							AudioManager.Instance.Play("SE_ok_button");
							//	ポップアップメッセージ消去
							WindowBase.WindowDeleteAnim( _msgPopup, null, false );
							//	ガチャ選択情報の格納
							_selectTicketImage = _gathaTicketList[1];
							// Slot 1 is filled from ticket_id 1 in the holdings loop below.
							_selectTicketCnt = _gachaTicketCntList[1] == 0 ? 0 : _gachaTicketCntList[1];
							_consumeTicketCnt = 1;
							// Button 1 sends ticket_id 1 and uses 1 ticket.
							_selectGachaId = 1;
							//	APIデータアクセス
							CallGachaAPI(_mask);
						}
					);
					//	NOボタン押下時処理
					( _msgPopup.transform.FindChild( "PopUp/NGButton" ) ).GetComponent<Button>().onClick.AddListener(
						()=>
						{
							//	マスク表示
							_mask.SetActive(true);
							//	サウンド再生
							AudioManager.Instance.Play("SE_cancel");
							//	ポップアップメッセージ消去
							WindowBase.WindowDeleteAnim( _msgPopup,
								()=>{
									//	マスク非表示
									_mask.SetActive(false);
								}, false
							);
						}
					);
				}
			);

			//	T11ガチャ
			_GachaBtnList[2].onClick.AddListener(
				()=>
				{
					//	イベント初期化処理
					( _msgPopup.transform.FindChild( "PopUp/OKButton" ) ).GetComponent<Button>().onClick.RemoveAllListeners();
					( _msgPopup.transform.FindChild( "PopUp/NGButton" ) ).GetComponent<Button>().onClick.RemoveAllListeners();
					//	ポップアップメッセージ表示
					_msgPopup.SetActive(true);
					// Same flow as the other buttons, but with message 151 and slot 2.
					WindowBase.WindowAppearanceAnim( _msgPopup, null );
					//	メッセージ挿入
					( _msgPopup.transform.FindChild( "PopUp/Msg" ) ).GetComponent<Text>().text = MsgConst.CAUTION_MSG[151];
					//	ガチャチケット挿入
					( _msgPopup.transform.FindChild( "PopUp/TicketImage" ) ).GetComponent<Image>().sprite = _gathaTicketList[2];
					//	消費ガチャチケット枚数
					(_msgPopup.transform.FindChild("PopUp/TicketConsumeText")).GetComponent<Text>().text = "3 枚消費";
					//	OKボタン押下時処理
					( _msgPopup.transform.FindChild( "PopUp/OKButton" ) ).GetComponent<Button>().onClick.AddListener(
						()=>
						{
							//	マスク表示
							_mask.SetActive(true);
							//	サウンド再生
							AudioManager.Instance.Play("SE_ok_button");
							//	ポップアップメッセージ消去
							WindowBase.WindowDeleteAnim( _msgPopup, null, false );
							//	ガチャ選択情報の格納
							_selectTicketImage = _gathaTicketList[2];
							// Slot 2 holds the count for ticket_id 11, so the ticket id and the
							// slot index differ here.
							_selectTicketCnt = _gachaTicketCntList[2] == 0 ? 0 : _gachaTicketCntList[2];
							// This gacha uses 3 tickets. GachaAPICallback subtracts this amount: a
							// held count of 5 becomes 2.
							_consumeTicketCnt = 3;
							// The gacha id is 11 rather than 2, matching the ticket id the server
							// uses.
							_selectGachaId = 11;
							//	APIデータアクセス
							CallGachaAPI(_mask);
						}
					);
					//	NOボタン押下時処理
					( _msgPopup.transform.FindChild( "PopUp/NGButton" ) ).GetComponent<Button>().onClick.AddListener(
						()=>
						{
							//	マスク表示
							_mask.SetActive(true);
							//	サウンド再生
							AudioManager.Instance.Play("SE_cancel");
							//	ポップアップメッセージ消去
							WindowBase.WindowDeleteAnim( _msgPopup,
								()=>{
									//	マスク非表示
									_mask.SetActive(false);
								}, false
							);
						}
					);
				}
			);
			#endregion
			
			#region 所持ガチャチケット表示
			//	アイコンIDリスト
			List<string> ticketIds = new List<string>();
			//	表示
			for(int i=0; i<data.Count; i++)
			{
				// Maps server ticket ids to UI slots: 0 to 0, 1 to 1, 11 to 2. Any other ticket_id
				// is skipped. A ticket missing from the reply keeps the count's initial 0 and the
				// text's editor default.
				switch( Convert.ToInt32( ( (IDictionary)data[ i ] )[ "ticket_id" ] ) )
				{
					//	T1ガチャ
					case 0:
						// The text shows the raw "num" value. The next line stores the same value
						// as an int for the confirmation step.
						_gachaTicketCntTexts[0].text = ( (IDictionary)data[ i ] )[ "num" ] + " 枚";
						_gachaTicketCntList[0] = Convert.ToInt32( ( (IDictionary)data[ i ] )[ "num" ] );
					break;
					//	T2ガチャ
					case 1:
						_gachaTicketCntTexts[1].text = ( (IDictionary)data[ i ] )[ "num" ] + " 枚";
						_gachaTicketCntList[1] = Convert.ToInt32( ( (IDictionary)data[ i ] )[ "num" ] );
					break;
					//	T11ガチャ
					case 11:
						_gachaTicketCntTexts[2].text = ( (IDictionary)data[ i ] )[ "num" ] + " 枚";
						_gachaTicketCntList[2] =  Convert.ToInt32( ( (IDictionary)data[ i ] )[ "num" ] );
					break;
				}
			}
			//	ガチャチケット画像のファイル名を取得
			ticketIds.Add( GameDataModule.Find<PuzzleTicketMaster>( "Puzzle_TicketMaster", ( element ) => element.id == 0 ).graphic );
			ticketIds.Add( GameDataModule.Find<PuzzleTicketMaster>( "Puzzle_TicketMaster", ( element ) => element.id == 1 ).graphic );
			ticketIds.Add( GameDataModule.Find<PuzzleTicketMaster>( "Puzzle_TicketMaster", ( element ) => element.id == 11 ).graphic );
			//	ガチャチケット画像を取得	
			CommonUtil.Instance.GetAssetSprite( 
				CommonConst.ASSET_BUNDLE_NAMES["GACHA_TICKET_MINI"], ticketIds,
				( list ) =>
				{
					//	挿入用格納変数に格納
					_gathaTicketList = list;
					//	画像描画
					for( int i = 0; i<list.Count; i++ )
					{
						// Each ticket sprite is shown both beside its count and on its gacha
						// button.
						_gachaTicketImages[i].sprite 	= _gathaTicketList[i];
						_GachaBtnImageList[i].sprite	= _gathaTicketList[i];
					} 
					//	ローディング終了
					FadeBase.Instance.LoadingOn = false;
				}
			);
			#endregion

			#region ガチャ画像確率表示処理
			// Neither image is named, so the callback expects list[0] to be the probability chart
			// and list[1] the agreement image.
			StartCoroutine(
				new LoadAssetBundle().LoadSetSingleSprite(
					CommonConst.ASSET_BUNDLE_NAMES["GACHA_PROBABILITY_LIST"],
					null,
					( list ) =>
					{
						// SetNativeSize resizes each Image to its sprite's pixel size, so the
						// layout follows the asset.
						_gachaProbabilityListImage.sprite = list[0];
						_gachaProbabilityListImage.SetNativeSize();
						_gachaAgreementImage.sprite = list[1];
						_gachaAgreementImage.SetNativeSize();
					}
				)
			);
			#endregion

		}

		/// <summary>
		///	ガチャAPI通信コールバック
		/// </summary>
		/// <returns>The ap icallback.</returns>
		/// <param name="receiveData">Receive data.</param>
		private static IEnumerator GachaAPICallback( IDictionary receiveData )
		{
			//	ローディング終了まで待機
			yield return new WaitForSeconds( 0.5f );

			#region	ガチャ実行エラー処理
			// A "code" in the reply marks a failed draw. The code selects the caution message, and
			// closing the popup hides the mask stored by CallGachaAPI.
			if( !CommonUtil.IsEmpty( receiveData, "code" ) )
			{
				//	ガチャ処理失敗で元画面へ戻る
				GameObject foreground = GameObject.Find( "Foreground" );
				// The popup goes under the "Foreground" object, which is looked up by name at this
				// moment.
				WindowBase.WindowAppearanceAnim( 
					CommonUtil.Instance.ShowMsgPop( 
						MsgConst.CAUTION_MSG[ Convert.ToInt32( receiveData[ "code" ] ) ], 35, false,
						()=>{
							_staticMask.SetActive( false );
						},
						foreground, TextAnchor.MiddleCenter, null, true, string.Empty, null
					), null
				);
				// On error, tickets are not deducted and no results are recorded.
				yield break;	
			}
			#endregion

			#region	受信データチェック
			//	受信データが不正ならそのまま処理終了
			if( CommonUtil.IsEmpty( receiveData, "GachaArray" ) || ( ( List<System.Object>)receiveData[ "GachaArray" ] ).Count <= 0  )
			{
				// An empty or missing GachaArray stops the method before tickets are deducted and
				// before the scene changes.
				yield break;
			}
			#endregion

			//	得られたデータを格納
			List<System.Object>	data = (List<System.Object>)receiveData[ "GachaArray" ];
			//	ガチャ当選結果
			_selectTicketCnt -= _consumeTicketCnt;
			//	アイコンパス格納用変数
			List<string> orbIds = new List<string>();
			// Item and orb paths are kept apart because they load from different asset bundles.
			List<string> itemIds = new List<string>();
			//	オーブ取得時専用フラグ
			bool orbGetFlg = false;
			//	最高レアリティ格納
			GachaController._setTopRare = Convert.ToInt32( receiveData[ "top_rare" ] );
			for(int i=0; i<data.Count;i++)
			{
				//	要素はすべてdictionary型としてLitJonがエンコードしている
				GachaObject obj = new GachaObject();
				// Each entry is decoded as a dictionary. Every field goes through Convert.ToInt32,
				// so a missing key fails at this step.
				obj.category	= Convert.ToInt32( ( (IDictionary)data[ i ] )[ "category" ] );
				obj.id			= Convert.ToInt32( ( (IDictionary)data[ i ] )[ "id" ] );
				obj.num			= Convert.ToInt32( ( (IDictionary)data[ i ] )[ "num" ] );
				obj.plus		= Convert.ToInt32( ( (IDictionary)data[ i ] )[ "plus"] );
				obj.rare		= Convert.ToInt32( ( (IDictionary)data[ i ] )[ "rare" ] );
				obj.element		= Convert.ToInt32( ( (IDictionary)data[ i ] )[ "element" ] );
				// Only categories 0 and 1 get a name and graphic. Any other category is still
				// stored, but with null graphic and name and no sprite request.
				switch(obj.category)
				{
					//	0: 各種アイテム
					case 0:
						//	該当するマスターデータを探索格納
						PuzzleItemMaster itemData = GameDataModule.Find<PuzzleItemMaster>("Puzzle_ItemMaster", (element)=>element.id == obj.id );
						//	画像パス格納
						obj.graphic 	= itemData.graphic;
						//	アイテム名格納
						obj.name		= itemData.name;
						//	アイコンパス挿入
						itemIds.Add( obj.graphic );
						// Item masters are matched on obj.id. The graphic path is both stored on
						// the result and queued for sprite loading.
						break;
					
					//	1: オーブ	
					case 1:
						//	該当するマスターデータを探索格納
						PuzzleOrbMaster orbData = GameDataModule.Find<PuzzleOrbMaster>("Puzzle_OrbMaster", (element)=>element.id == obj.id );
						//	画像パス格納
						obj.graphic 	= orbData.graphics;
						//	アイテム名格納
						obj.name		= orbData.name;
						//	アイコンパス挿入
						orbIds.Add( obj.graphic );
						// The orb master's field is "graphics", not "graphic". Its value still
						// ends up in obj.graphic.
						break;
				}
				//	ガチャ結果格納
				_gachaResult.Add( obj );
				
				//	オーブ取得判定
				if( !orbGetFlg )
				{
					// Once any entry is an orb the flag stays true. For results [item, orb, item]
					// it becomes true at the second entry.
					orbGetFlg = ( obj.category == 1 );
				}
			}
			//	演出連動変数格納
			GachaController._setorbGetFlg = orbGetFlg;

			//	ガチャ結果で出たオーブ画像の取得
			CommonUtil.Instance.GetAssetSprite( 
				CommonConst.ASSET_BUNDLE_NAMES["PUZZLE_ORB"], orbIds,
				(orbs)=> 
				{
					//	取得したスプライトを格納
					foreach( Sprite orb in orbs )
					{
						// Sprites are stored by name, so repeated orbs of one graphic share a
						// single entry.
						if( orb != null )
						{
							// Assigning by key overwrites an existing entry instead of throwing,
							// as Add would on a duplicate.
							_orbImageList[ orb.name ] = orb;
						}
					}
					//	ガチャ結果で出たアイテム画像の取得
					CommonUtil.Instance.GetAssetSprite( 
						CommonConst.ASSET_BUNDLE_NAMES["PUZZLE_ITEMS"], itemIds,
						(items)=> 
						{
							//	取得したスプライトを格納
							foreach( Sprite item in items )
							{
								// Null sprites are skipped, so the lookup has no entry for a
								// graphic that failed to load.
								if( item != null )
								{
									// Item sprites go into their own dictionary, separate from
									// orbs.
									_itemImageList[ item.name ] = item;
								}
							}
							//	発行したAPIの遷移先シーンを記述
							PlayerPrefs.SetInt( "next_scene", (int)BaseBtnController.SCENES.GACHA );
							// Save writes next_scene to disk before the fade starts.
							PlayerPrefs.Save();
							// Scene change runs last: the next scene reads next_scene and the
							// static results filled above.
							FadeBase.Instance.FadeInLoadLevel( CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.GACHA], 1.0f );
							FadeBase.Instance.FadeMake();
						}
					);
				}
			);
		}

		/// <summary>
		///	ガチャAPIコール処理
		/// </summary>
		public static void CallGachaAPI( GameObject mask )
		{
			//	マスクオブジェクト格納
			_staticMask = mask;
			//	ガチャに必要な変動マスタデータを取得	
			GameDataModule.LoadData<PuzzleItemMaster>( "Puzzle_ItemMaster" );
			// The masters are reloaded right before the request because GachaAPICallback looks up
			// each result id in them.
			GameDataModule.LoadData<PuzzleOrbMaster>( "Puzzle_OrbMaster" );
			//	APIデータ通信開始
			Dictionary<string, object> post = new Dictionary<string, object>()
			{
				{ "user_id" , PlayerPrefs.GetString("user_id") },
				{ "ticket_id" , _selectGachaId },
			};
			// The request sends ticket_id from _selectGachaId, so a button's OK handler must set
			// that field before this call.
			ApiModule.ModuleInstance.AccessStart( new ApiRequest( ApiConfig.PUZZLE_GACHA, post, GachaAPICallback ) );
		}

		#region ガチャシュミレーター
		/// <summary>
		/// 単発ガチャ開始メソッド
		/// </summary>
		public void SingleGacha()
		{
			// Reads the count from the input field's displayed Text. Single draws are counted once
			// each, so 5 requests add 5 to _totalGachaCnt.
			_totalGachaCnt += Convert.ToInt32( GameObject.Find ("InputField/Text").GetComponent<Text>().text )*1;
			// Uses ticket_id 0 regardless of what the button popup last selected.
			StartCoroutine (GachaAPI (0));
		}

		/// <summary>
		/// ガチャAPI連続呼び込みメソッド
		/// </summary>
		/// <returns>The AP.</returns>
		/// <param name="id">Identifier.</param>
		public IEnumerator GachaAPI( int id )
		{
			// Reads the input field again, so editing it between clicks changes the loop count.
			int cnt = Convert.ToInt32( GameObject.Find ("InputField/Text").GetComponent<Text>().text );
			// Requests go out every 0.1 seconds without waiting for replies. Results can come back
			// in any order and may still be arriving when showGachaResult runs.
			for(int i=0;i<cnt; i++)
			{
				//	APIデータ通信開始
				Dictionary<string, object> post = new Dictionary<string, object>()
				{
					{ "user_id" , PlayerPrefs.GetString("user_id") },
					{ "ticket_id" , id },
				};
				// Replies go to GachaTestAPICallback, which only tallies. No tickets are tracked
				// and the scene does not change.
				ApiModule.ModuleInstance.AccessStart( new ApiRequest( ApiConfig.PUZZLE_GACHA, post, GachaTestAPICallback ) );
				//	APIの取得量の加減に合わせて数値は調整
				yield return new WaitForSeconds( 0.1f );
			}
		}

		/// <summary>
		/// 多重ガチャ開始メソッド
		/// </summary>
		public void MultiGacha()
		{
			// Each request counts as 11 draws, so an input of 5 adds 55 to _totalGachaCnt.
			_totalGachaCnt += Convert.ToInt32( GameObject.Find ("InputField/Text").GetComponent<Text>().text )*11;
			// Sends ticket_id 11.
			StartCoroutine (GachaAPI (11));
		}

		/// <summary>
		/// ガチャAPIコールバック処理
		/// </summary>
		/// <returns>The test AP icallback.</returns>
		/// <param name="receiveData">Receive data.</param>
		private IEnumerator GachaTestAPICallback( IDictionary receiveData )
		{
			//	ローディング終了まで待機
			yield return new WaitForSeconds( 0.5f );

			#region	ガチャ実行エラー処理
			// On an error code only the message is shown. The popup has no close action because no
			// mask is involved.
			if( !CommonUtil.IsEmpty( receiveData, "code" ) )
			{
				//	エラーメッセージ表示
				GameObject foreground = GameObject.Find( "Foreground" );
				WindowBase.WindowAppearanceAnim( 
					CommonUtil.Instance.ShowMsgPop( 
						MsgConst.CAUTION_MSG[ Convert.ToInt32( receiveData[ "code" ] ) ], 35, false,
						null, foreground, TextAnchor.MiddleCenter, null, true, string.Empty, null
					), null
				);
				// A failed request adds nothing to the buckets but still counted toward
				// _totalGachaCnt.
				yield break;	
			}
			#endregion

			#region	受信データチェック
			//	受信データが不正ならそのまま処理終了
			if( CommonUtil.IsEmpty( receiveData, "GachaArray" ) || ( ( List<System.Object>)receiveData[ "GachaArray" ] ).Count <= 0  )
			{
				// An empty reply also leaves the buckets unchanged.
				yield break;
			}
			#endregion

			//	得られたデータを格納
			List<System.Object>	data = (List<System.Object>)receiveData[ "GachaArray" ];

			// Each returned entry lands in exactly one bucket.
			for(int i=0; i<data.Count;i++)
			{
				// Category 0 entries go to bucket 100 whatever their rarity.
				if(Convert.ToInt32 (((IDictionary)data[ i ])["category"])==0)
				{
					// Only the id string is stored. Counting is what the results screen uses.
					_totalResultList[100].Add(((IDictionary)data[ i ] )[ "id" ].ToString());
				}else{
					// Other entries are filed by rare. This depends on rare being 0 to 3, since
					// those are the only other buckets SumilatorClear creates.
					_totalResultList[ Convert.ToInt32( ( (IDictionary)data[ i ] )[ "rare" ] ) ].Add(((IDictionary)data[ i ] )[ "id" ].ToString());
				}
			}
		}

		/// <summary>
		/// ガチャ結果を表示。シュミレーターメソッド
		/// </summary>
		public void showGachaResult()
		{
			( GameObject.Find( "Parent" ).transform.Find( "SumilatorResult" ) ).gameObject.SetActive( true );
			// total counts results received, not draws requested. For example, 5 multi requests
			// can yield 55 results from the buckets while _totalGachaCnt also reads 55.
			int total = _totalResultList[ 0 ].Count+_totalResultList[ 1 ].Count+_totalResultList[ 2 ].Count+_totalResultList[ 3 ].Count+_totalResultList[ 100 ].Count;
			// The "回" line shows draws requested, which can differ from total if replies are lost
			// or still pending.
			GameObject.Find("Total/Text").GetComponent<Text>().text = _totalGachaCnt.ToString() + " 回" ;
			GameObject.Find("N/Text").GetComponent<Text>().text = _totalResultList[ 0 ].Count.ToString() + " 個" ;
			GameObject.Find("Item/Text").GetComponent<Text>().text = _totalResultList[ 100 ].Count.ToString() + " 個" ;
			GameObject.Find("R/Text").GetComponent<Text>().text = _totalResultList[ 1 ].Count.ToString() + " 個" ;
			GameObject.Find("SR/Text").GetComponent<Text>().text = _totalResultList[ 2 ].Count.ToString() + " 個" ;
			GameObject.Find("UR/Text").GetComponent<Text>().text = _totalResultList[ 3 ].Count.ToString() + " 個" ;

			// Each share is floored. For example, 7 items out of 40 gives 17.5, shown as 17, so
			// the shown percentages can add up to less than 100. With no results, 0/0 in float
			// gives NaN.
			GameObject.Find("Item/Paercent").GetComponent<Text>().text = Mathf.Floor((((float)_totalResultList[ 100 ].Count))/((float)total) *100)+" ％" ;
			GameObject.Find("N/Paercent").GetComponent<Text>().text = Mathf.Floor((((float)_totalResultList[ 0 ].Count))/((float)total) *100)+" ％" ;
			GameObject.Find("R/Paercent").GetComponent<Text>().text = Mathf.Floor((((float)_totalResultList[ 1 ].Count))/((float)total) *100)+" ％" ;
			GameObject.Find("SR/Paercent").GetComponent<Text>().text = Mathf.Floor((((float)_totalResultList[ 2 ].Count))/((float)total) *100)+" ％" ;
			GameObject.Find("UR/Paercent").GetComponent<Text>().text =Mathf.Floor( (((float)_totalResultList[ 3 ].Count))/((float)total) *100)+" ％" ;
			// Clears the counts after showing them, so the next run starts from zero.
			SumilatorClear();
		}

		/// <summary>
		/// ガチャシュミレーター用変数をクリア
		/// </summary>
		private void SumilatorClear()
		{
			// Replaces every bucket with a new empty list, so the later adds have somewhere to go.
			_totalGachaCnt = 0;
			_totalResultList[ 0 ] = new List<string>();
			_totalResultList[ 1 ] = new List<string>();
			_totalResultList[ 2 ] = new List<string>();
			_totalResultList[ 3 ] = new List<string>();
			_totalResultList[ 100 ] = new List<string>();
		}
		#endregion

		/// <summary>
		///	ガチャ関連格納変数クリア
		/// </summary>
		public static void GachaResultClear()
		{
			// Clears the shared static results and sprite caches before a new draw fills them.
			_gachaResult.Clear();
			_orbImageList.Clear();
			_itemImageList.Clear();
			_orbMasterDataList.Clear();
			_itemMasterDataList.Clear();
		}
		
		/// <summary>
		/// ガチャ結果格納構造体
		/// </summary>
		public class GachaObject 
		{
			//	種別
			public int category;
			//	ID
			public int id;
			//	枚数
			public int num;
			//	レアリティ
			public int rare;
			//	プラス値（乱数値のようなもの)
			public int plus;
			//	属性
			public int element;
			//	プレハブ格納用画像ファイルパス名
			public string graphic;
			//	得られたアイテム名
			public string name;
		}
	}
}
