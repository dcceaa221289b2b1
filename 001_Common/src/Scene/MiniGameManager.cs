/*
 * Shows the monthly puzzle ranking screen: the player's own rank, high score, event points and
 * event period, plus a paged list of up to ten ranking rows per page. Start sends a user-data
 * check request whose callback sends the ranking request, and PuzzleRankingCallback stores the
 * returned list and fills the header texts. CreateRankingList and PageFeed share _showPage and
 * _rankingDataList, and each page change fills the row objects through the scroll manager's
 * callbacks. The loading indicator switched on in Awake is switched off either when no ranking
 * list arrives or in the scroll-finished callback. The reward button requests reward data and
 * opens a popup that is created once and reused.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using Common;

namespace Scene
{
	/// <summary>
	/// Mini game manager.
	/// </summary>
	public class MiniGameManager : MonoBehaviour {
		/// <summary>
		/// 各ページのランキングノードの上限
		/// </summary>
		const int RANKING_NODE_LIMIT = 10;

		/// <summary>
		/// 各ランキングノードの設定
		/// </summary>
		[SerializeField]
		private GameObject[] _rankingNodeArray = new GameObject[RANKING_NODE_LIMIT];

		/// <summary>
		/// 各ランキングのランク画像
		/// </summary>
		[SerializeField]
		private Sprite[]     _rankImgArray	= new Sprite[0];

		#region Puzzle_Api_key
		/// <summary>
		/// Keys used both for the request payloads and for reading the response dictionaries; the
		/// user id is read from PlayerPrefs under this same key.
		/// </summary>
		private const string API_KEY_USER_ID			= "user_id";

		//ランキング取得API用
		private const string API_KEY_RANKING_ARRAY		= "RankingArray";
		/// <summary>
		/// Keys read at the top level of the ranking response, alongside the ranking array.
		/// </summary>
		private const string API_KEY_USER_RANK			= "Rank";
		private const string API_KEY_USER_SCORE			= "Score";

		private const string API_KEY_EVENT_POINT		= "e_point";
		private const string API_KEY_EVENT_FLAG			= "event_flag";

		private const string API_KEY_START_DATE			= "start_date";
		private const string API_KEY_END_DATE			= "end_date";

		/// <summary>
		/// Keys read from each entry inside the ranking array when filling one row.
		/// </summary>
		private const string API_KEY_RANK				= "rank";
		private const string API_KEY_NAME				= "name";
		private const string API_KEY_SCORE				= "score";

		//ボーダー報酬獲得越API用
		private const string API_KEY_NEXT_POINT			= "next_pt";
		/// <summary>
		/// Keys read from the border reward response and passed on to the reward popup.
		/// </summary>
		private const string API_KEY_RESULT				= "result";

		#endregion

		[SerializeField]
		private GameObject		_overlayUI		= null;	//ポップを表示する際の親オブジェクト

		[SerializeField]
		private Button        _leftBtn		= null;	//左矢印
		[SerializeField]
		private Button        _rightBtn	= null;	//右矢印
		[SerializeField]
		private Text          _pageTxt		= null;	//ページ数表示用

		[SerializeField]
		private Text          _rankTxt		= null;	//自分の順位表示用
		[SerializeField]
		private Text          _highScoreTxt	= null;	//自分の今月のハイスコア表示用
		[SerializeField]
		private Text          _eventPointTxt= null;	//アチーブメント報酬を受け取れる場合のポイント表示用
		[SerializeField]
		private Button      _rewardBtn	= null;	//アチーブメント報酬ゲット用ボタン
		/// <summary>
		/// Not serialized: it is created from a prefab on the first reward request and reused after
		/// that.
		/// </summary>
		private Transform _rewardPopup	= null;	//アチーブメント報酬ゲット用ポップ

		[SerializeField]
		private Text          _period		= null;

		/// <summary>
		/// One-based page number; CreateRankingList wraps it into the range 1 to the page count.
		/// </summary>
		private int          _showPage	= 1;	//現在表示ページ数
		private IList        _rankingDataList = null;		//ランキング用の獲得データ

		[SerializeField]
		private ScrollManager _scrollMng	= null;	//スクロールマネージャー

		private AchievementRewardController _achievementReward = null;

		/// <summary>
		/// Direction flag passed to RunScroll; true only when PageFeed is given +1.
		/// </summary>
		private bool _isLeft = false;

		/// <summary>
		/// Taken from the ranking response and handed to the reward popup as the player's current
		/// points.
		/// </summary>
		private int _eventPoint = 0;	//取得しているアチーブメント用ポイント

		/// <summary>
		/// インスタンス生成時の処理(コルーチン可)
		/// </summary>
		void Awake()
		{
			// The loading indicator stays on through both API round trips until the ranking
			// display finishes or is found empty.
			FadeBase.Instance.LoadingOn = true;
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		void Start () {
			// Destoracter runs as the fade's before-transition action, so this screen object is
			// destroyed when the scene changes.
			FadeBase.Instance.SetBeforeTransitionAction(Destoracter);	//フェード終了時の処理をセット

			//パズル用データの生成
			IDictionary postData = new Dictionary<string, object>();

			postData[API_KEY_USER_ID]	= PlayerPrefs.GetString(API_KEY_USER_ID);

			// The user-data check response is not read; its callback only chains the ranking
			// request.
			ApiAccess.ApiRequest request = new ApiAccess.ApiRequest(ApiAccess.ApiConfig.PUZZLE_USER_DATA_CHECK, postData,UserDataCheckCallback);

			ApiAccess.ApiModule.ModuleInstance.AccessStart(request);
		}

		/// <summary>
		/// ユーザーデータがなければ作成して終える
		/// </summary>
		/// <param name="receiveData">Receive data.</param>
		IEnumerator UserDataCheckCallback(IDictionary receiveData)
		{
			// Runs after the user-data check; it ignores receiveData and sends the ranking request
			// with the same user id.
			IDictionary postData = new Dictionary<string, object>();

			postData[API_KEY_USER_ID]	= PlayerPrefs.GetString(API_KEY_USER_ID);

			ApiAccess.ApiRequest request = new ApiAccess.ApiRequest(ApiAccess.ApiConfig.PUZZLE_RANKING, postData,PuzzleRankingCallback);
			
			ApiAccess.ApiModule.ModuleInstance.AccessStart(request);

			yield break;
		}

		/// <summary>
		/// Puzzles the ranking.
		/// </summary>
		/// <returns>The ranking.</returns>
		IEnumerator PuzzleRankingCallback(IDictionary receiveData) {

			//----取得したデータから、ランキング用のリスト表示---//
			if(!CommonUtil.IsEmpty(receiveData, API_KEY_RANKING_ARRAY)){
				//ランキングのリストがあれば１ページからランキングを表示する 
				
				//リストの取得
				_rankingDataList = receiveData[API_KEY_RANKING_ARRAY] as IList;

				//ロード処理の終了はここでは行わない。スクロールマネージャの中で実行
				CreateRankingList();
			}else{
				//ロード処理の終了
				FadeBase.Instance.LoadingOn = false;
			}

			// A rank of -1 means the player has no rank
			// this month. A rank of 1234 shows as "1,234位" through the "#,0" format.
			_rankTxt.text		= System.Convert.ToInt32(receiveData[API_KEY_USER_RANK]) != -1 ? "自分の順位：" + string.Format("{0:#,0}",receiveData[API_KEY_USER_RANK]) + "位" : "自分の順位：-位";
			// The "#,0" format adds thousands separators, for example 25000 becomes "25,000".
			_highScoreTxt.text	= "今月のハイスコア："	+ string.Format("{0:#,0}",receiveData[API_KEY_USER_SCORE]);

			// Kept in a field so a later reward popup can show it without another request.
			_eventPoint = System.Convert.ToInt32(receiveData[API_KEY_EVENT_POINT]);
			_eventPointTxt.text	= "イベントPT："		+ string.Format("{0:#,0}",_eventPoint) + "pt";

			// The reward button is shown only when the response's event flag converts to true.
			_rewardBtn.gameObject.SetActive( System.Convert.ToBoolean(receiveData[API_KEY_EVENT_FLAG]) );

			// The period text is changed only when both dates are present; otherwise it keeps its
			// existing value.
			if(receiveData[API_KEY_START_DATE] != null && receiveData[API_KEY_END_DATE] != null){
				// Both dates are parsed from their string form and shown as month/day and
				// hour:minute, for example "03/01 12:00".
				string startDate = System.DateTime.Parse(receiveData[API_KEY_START_DATE].ToString()).ToString("MM/dd HH:mm");
				string endDate   = System.DateTime.Parse(receiveData[API_KEY_END_DATE].ToString()).ToString("MM/dd HH:mm");
				_period.text = startDate + " - " + endDate;
			}

			yield break;
		}

		/// <summary>
		/// ランキング画面をページ単位で送っていく
		/// </summary>
		public void PageFeed(int addPage)
		{
			// Positive or negative step from the arrow buttons; the wrap-around is handled in
			// CreateRankingList.
			_isLeft = (addPage == 1);	//左ボタンが押された場合はtrue

			_showPage += addPage;

			CreateRankingList();
		}

		/// <summary>
		/// ランキングリストを作成する処理（ページ表示はここで行う、スクロールアニメーションで別途ロード処理の終了を行う）
		/// </summary>
		private void CreateRankingList()
		{
			// Page count rounds up: 23 entries give 23 / 10 = 2.3, so 3 pages; an empty list gives
			// 0.
			int totalPage = (int)System.Math.Ceiling(_rankingDataList.Count / (float)RANKING_NODE_LIMIT);

			// Wraps the page: stepping past the last page returns to page 1, and stepping below 1
			// goes to the last page, for example page 0 of 3 becomes 3.
			if(totalPage < _showPage){
				//現在のページが最大ページ数を超えた時は、1ページ目に戻す
				_showPage = 1;
			}else if(_showPage <= 0){
				//現在ページが0（下回った）時は最終ページに移行
				_showPage = totalPage;
			}

			//ページの表示
			_pageTxt.text = totalPage == 0 ? _showPage + "/" + 1 : _showPage + "/" + totalPage;

			// Both arrows are shown whenever at least one page exists, since paging wraps in both
			// directions.
			_leftBtn.gameObject.SetActive( (totalPage >= 1) );	//左 Active
			_rightBtn.gameObject.SetActive((totalPage >= 1) );	//右　Active

			//===スクロールアニメーションの作成 必要なのは左右のランキングオブジェクト情報

			//スクロールマネージャークラスを使用して、スクロール処理を実行
			_scrollMng.RunScroll(_isLeft, _rankingNodeArray, 100,
				
				//スクロール処理開始前
				( )=>{
				//全ての設定が終わった最後に親要素のUpdateを呼び出さないと、一定位置まで子要素のRectTransformが戻ってしまう。
				Canvas.ForceUpdateCanvases();
			},
				
				//ノードの中身を設定
				( )=>{
				//ここでランキングのデータを入力→本当は１つ左右に作成しておきたいがここで纏めて作成
				
				//ページごとにノード数設定　最大のノード数を超えていれば最大数を指定
				int nodeNum = ( _rankingDataList.Count - RANKING_NODE_LIMIT * _showPage ) >= 0 ? RANKING_NODE_LIMIT : _rankingDataList.Count - RANKING_NODE_LIMIT * (_showPage - 1);
				
				//配置数分の処理
				for(int i = 0; i < _rankingNodeArray.Length; i++){
					
					// Rows are reused: each row is switched on here and hidden again below if this
					// page has no entry for it.
					Transform rankingTransform = _rankingNodeArray[i].transform;
					rankingTransform.gameObject.SetActive(true);
					
					//配置する必要があるオブジェクトのみ
					if(i < nodeNum){
						
						//ページごとに参照するデータを変更する
						IDictionary nodeData =  _showPage == 1 ? _rankingDataList[i] as IDictionary : _rankingDataList[i + RANKING_NODE_LIMIT * (_showPage - 1)] as IDictionary;
						
						// Ranks 1 to 3 show a sprite from _rankImgArray at index rank minus one,
						// so rank 1 uses index 0; other ranks show the number as text.
						if(System.Convert.ToInt32(nodeData[API_KEY_RANK]) <= 3){
							
							Image rankImage = rankingTransform.FindChild("No").GetComponent<Image>();
							rankImage.sprite = _rankImgArray[System.Convert.ToInt32(nodeData[API_KEY_RANK]) - 1];
							rankImage.gameObject.SetActive(true);
							
							rankingTransform.FindChild("NoTxt").gameObject.SetActive(false);
							
						}else{

							rankingTransform.FindChild("No").gameObject.SetActive(false);

							Text rankText = rankingTransform.FindChild("NoTxt").GetComponent<Text>();
							rankText.text = nodeData[API_KEY_RANK].ToString();
							rankText.gameObject.SetActive(true);
						}
						
						// Child paths are looked up by name under each row, so the row prefab must
						// keep the "Name/NameTxt" and "Score/ScoreTxt" hierarchy.
						rankingTransform.FindChild("Name/NameTxt").GetComponent<Text>().text   = nodeData[API_KEY_NAME].ToString();
						rankingTransform.FindChild("Score/ScoreTxt").GetComponent<Text>().text = "スコア:" + string.Format("{0:#,0}",nodeData[API_KEY_SCORE]);
					}else{
						
						// Rows past nodeNum stay hidden, for example rows 3 to 9 on the last page
						// of a 23-entry list.
						rankingTransform.gameObject.SetActive(false);
					}
				}
				

					},
				
				//スクロールが終わった時の処理
				( )=>{
				//ロード処理の終了
				FadeBase.Instance.LoadingOn = false;
			}
			);
		}

		/// <summary>
		/// アチーブメント報酬用ポップの表示
		/// </summary>
		public void ShowAchievementRewardPop()
		{
			//アチーブメント報酬のチェック
			IDictionary postData = new Dictionary<string, object>();
			// The reward check sends only the user id; the response is handled in
			// AchievementRewardCallback.
			postData[API_KEY_USER_ID]	= PlayerPrefs.GetString(API_KEY_USER_ID);
			ApiAccess.ApiRequest request = new ApiAccess.ApiRequest(ApiAccess.ApiConfig.BORDER_ACHIEVEMENT_REWARD, postData, AchievementRewardCallback);
			ApiAccess.ApiModule.ModuleInstance.AccessStart(request);
		}

		IEnumerator AchievementRewardCallback(IDictionary rewardData)
		{
			// The popup is instantiated under _overlayUI only once; later requests reuse the same
			// transform.
			if (null == _rewardPopup) {
				_rewardPopup = CommonUtil.Instance.SetChild(_overlayUI, Resources.Load<GameObject>("Prefab/UI/Ranking/AchievementRewardPopUp"));
			}
			_achievementReward = _rewardPopup.GetComponent<AchievementRewardController>();
			// The point value is set before opening so the popup can show it alongside the next
			// border and result.
			_achievementReward.SetUserPoint(_eventPoint);

			// ぽっぷを表示する
			_achievementReward.OpenAchievementRewardPopUp(string.Format("{0:#,0}",rewardData[API_KEY_NEXT_POINT]),System.Convert.ToBoolean(rewardData[API_KEY_RESULT]));

			yield break;
		}

		// クラスが必要なくなった時に外部から呼び出す破棄処理
		private void Destoracter()
		{
			// Hidden before Destroy because Destroy takes effect only at the end of the frame.
			this.gameObject.SetActive(false);
			Object.Destroy(this.gameObject);
		}

		/// <summary>
		/// 参照開放
		/// </summary>
				void OnDestroy() {
			// Serialized references and the received ranking list are dropped once the object is
			// destroyed.
			_rankingNodeArray = null;
			_rankImgArray	= null;

			_leftBtn	= null;
			_rightBtn	= null;
			_pageTxt	= null;

			_rankTxt		= null;
			_highScoreTxt	= null;
			_eventPointTxt	= null;

			if(_rankingDataList != null){
				_rankingDataList.Clear();
			}
			_scrollMng	= null;
			_rewardPopup	= null;

			_period	= null;

		}
	}
}
