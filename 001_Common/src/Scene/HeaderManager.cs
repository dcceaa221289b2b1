/*
 * Drives the header's player panel. On Awake it finds its text and gauge children, loads the
 * growth master and requests the user's data; the API then calls ShowPlayerState, which fills in
 * name, rank, experience, stamina, money and event marks and starts the scrolling info text.
 * Almost all state is static, so other classes can use GetUserState, ReLoadUserData and the
 * _isMissionEvent, _isRankingEvent and _isHeaderCreate flags without a reference. Update counts
 * the stamina recovery time down with GameManager's unscaled frame time and requests the data
 * again when it reaches zero, throttled by a five-second TimeAdjustment countdown.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Common;
using Common.DataAccess;
using UnityEngine.UI;
using ApiAccess;

namespace Scene {
public class HeaderManager : MonoBehaviour
{
	// ヘッダーマネージャー
	static HeaderManager _headerManager;
	// ログイン済みフラグ
	static int _loginFlg = -1;
    // スタミナ回復までの残り時間（秒）
    static float _updateTime = 180;
    //レベル
    static List<growthMaster> _growthLst;
    //名前
    static Text _name;
    //プレイヤーのレベル
    static Text _rank;
    //現在経験値
    static int _totalExp;
    //次のレベルまでの経験値
    static int _toNextLvExp;
    //経験値
    static Text _exp;
    //TIMEラベル
    static Text _timeLabel;
    //TIME
    static Text _time;
    //スタミナ（現在値）
    static int _nowStamina;
    //最大スタミナ
    static int _totalStamina;
    //スタミナ
    static Text _stamina;
    //お小遣い
    public static Text _money;
    //おとめ成分
    public static Text _girly;
    //経験値ゲージ
    static GameObject _expGuage;
    //スタミナゲージ
    static GameObject _staminaGuage;
    //経験値ゲージのイメージ
    static Image _expImage;
    //スタミナゲージのイメージ
    static Image _staminaImage;
    //更新メッセージ
    static Text _infoTxt;
    //アニメーション実行フラグ
    static bool _infoRun;
	//ミッションイベント更新情報
	public static bool _isMissionEvent;
    //ミッションイベント更新マーク
    static Image _missionEventMark;
    GameObject _missionEventMarkObj;
    /// <summary>
    /// Static copy of the mission mark object, so that the static ShowPlayerState can check whether
    /// this scene's launcher had one.
    /// </summary>
    static GameObject _staticMissionEventMarkObj;
    //ランキングイベント更新情報
    public static bool _isRankingEvent;
    //ランキングイベント更新マーク
    static Image _rankingEventMark;
    GameObject _eventMarkObj;
    static GameObject _staticEventMarkObj;
	//スタミナ減少中フラグ
	public static bool _isHalfStamina;
	/// <summary>
	/// Stays false from each Awake, here and in GameManager, until ShowPlayerState finishes,
	/// whether or not user data came back.
	/// </summary>
	public static bool _isHeaderCreate = false;

    void Awake(){
	  _isHeaderCreate = false;

	//時間補正が動いていたら止める
    if (_timeAdjustment != null) {
        StopCoroutine(_timeAdjustment);
    }
    //親となるObjectを引数に指定し、子を探す（引数下部で子の階層を探す）
    //名前
    _name = transform.FindChild("name").GetComponent<Text>();
    //プレイヤーのレベル
    _rank = transform.FindChild("RankTxt").GetComponent<Text>();
    //経験値
    _exp = transform.FindChild ("Exp").GetComponent<Text> ();
    //スタミナ
    _stamina = transform.FindChild ("Stamina").GetComponent<Text> ();
    //時間表示テキスト
    _timeLabel = transform.FindChild ("TimeLabel").GetComponent<Text> ();
    //時間表示
    _time = transform.FindChild ("Time").GetComponent<Text> ();
    //お小遣い
    _money = transform.FindChild ("MoneyTxt").GetComponent<Text> ();
    //おとめ成分
    _girly = transform.FindChild ("GirlyTxt").GetComponent<Text> ();
    //経験値ゲージ
    _expGuage = transform.FindChild ("ExpSet/Exp").gameObject;
    //スタミナゲージ
    _staminaGuage = transform.FindChild ("StaminaSet/Stamina").gameObject;
	  //ヘッダーマネージャー
	  _headerManager = gameObject.GetComponent<HeaderManager>();
    // Event marks and the info text are looked up only in scenes with a launcher; otherwise the
    // static references keep what an earlier header set.
    if (GameManager.Instance._isLauncherShow) {
		  _staticMissionEventMarkObj = _missionEventMarkObj = GameObject.Find("Launcher/AdventureButton/EventMark");
		  if (_staticMissionEventMarkObj != null) {
        _missionEventMark = _missionEventMarkObj.GetComponent<Image>();
      }
		  _staticEventMarkObj = _eventMarkObj = GameObject.Find("Launcher/RankingButton/EventMark");
		  if (_staticEventMarkObj != null) {
        _rankingEventMark = _eventMarkObj.GetComponent<Image>();
      }
      //情報表示テキスト
      GameObject infoText = GameObject.Find("Launcher/InfoVar/InfoText");
      if (infoText != null) {
        // Resetting _infoRun lets the next ShowPlayerState start the scrolling text again for this
        // header.
        _infoRun = false;
        _infoTxt = infoText.GetComponent<Text>();
      }
    }

    //成長マスターデータの取得
    GameDataModule.LoadData<growthMaster>("growth_master");
    // The growth list must be ready before ReLoadUserData, because the callback looks up levels in
    // it.
    _growthLst = GameDataModule.GetData<growthMaster>("growth_master");

    ReLoadUserData ();
  }
  
  //ヘッダーデータを追加読み込み
  public static void ReLoadUserData () {
    //引数セット
    IDictionary param = new Dictionary<string, object>(); 
    param["user_id"] = PlayerPrefs.GetString("user_id");

    // ShowPlayerState is passed as the callback, so it runs with the response once the access
    // completes.
    ApiRequest request = new ApiRequest(ApiConfig.USER_DATA, param, ShowPlayerState);
    ApiModule.ModuleInstance.SetApiRequest(request);
    ApiModule.ModuleInstance.AccessStart();
  }

  //UserState情報を返す
  public static Dictionary<string, string> GetUserState(){
    // Money and girly are read back from display text formatted with thousands separators, so
    // commas are stripped. loginbonus_flag stays -1 until the first response.
    Dictionary<string, string> user_state = new Dictionary<string, string>()
    { 
      {"name",_name.text},
      {"rank",_rank.text},
      {"nowExp",_totalExp.ToString().Replace(",",string.Empty)},
      {"nextExp",_toNextLvExp.ToString().Replace(",",string.Empty)},
      {"now_stamina",_nowStamina.ToString().Replace(",",string.Empty)},
      {"total_stamina",_totalStamina.ToString().Replace(",",string.Empty)},
      {"money",_money.text.ToString().Replace(",",string.Empty)},
      {"girly",_girly.text.ToString().Replace(",",string.Empty)},
      {"loginbonus_flag",_loginFlg.ToString()}
    };
    return user_state;
  }

  //ユーザー情報をセットする
  public static IEnumerator ShowPlayerState(IDictionary receiveData) {
	if(GameManager.Instance._isLauncherShow){
      // With a launcher, this waits frame by frame until LauncherManager reports it created, so
      // the event marks set below exist.
      yield return new WaitWhile(()=> LauncherManager._isLauncherCreate == false);
	}

    IDictionary userData = null;
    // If user_data is empty, the panel keeps its old values and only the event flags below are
    // updated.
    if (!(CommonUtil.IsEmpty(receiveData, "user_data"))) {
      IList dataList = receiveData["user_data"] as IList;
      userData = dataList[0] as IDictionary;
      //名前
      _name.text = userData["name"].ToString();
      //プレイヤーのレベル
      _rank.text = userData["rank"].ToString();
      //スタミナ
      _nowStamina = Convert.ToInt32(userData["now_stamina"]);
      // Max stamina comes from the growth row for the current level; a level missing from the list
      // makes Find return a default row, so the max stamina is 0.
      _totalStamina = _growthLst.Find(lstData => lstData.level == Convert.ToInt32(userData["rank"])).max_stamina;
      _stamina.text = _nowStamina + " / " + _totalStamina;
      //次のレベルまでの経験値
      growthMaster nextLvData = _growthLst.Find(lstData => lstData.level == Convert.ToInt32(userData["rank"]) + 1);
      // Example: at rank 3, with level 3 at 100 exp and level 4 at 250, the next requirement is
      // 150, and total_exp 180 gives 80, shown as "80 / 150" with the bar at 0.53. If no
      // next-level row is found its level reads 0, so the requirement is 0 and the bar is full. At
      // rank 1, total_exp is used unchanged.
      _toNextLvExp = (nextLvData.level == 0) ? 0 : nextLvData.exp - 
                     _growthLst.Find(lstData => lstData.level == Convert.ToInt32(userData["rank"])).exp;
      //経験値
	    _totalExp = (_rank.text == "1") ? Convert.ToInt32(userData["total_exp"]) : Convert.ToInt32(userData["total_exp"]) -
                    _growthLst.Find(lstData => lstData.level == Convert.ToInt32(userData["rank"])).exp;
      _exp.text = String.Format("{0:#,0}", _totalExp) + " / " + String.Format("{0:#,0}", _toNextLvExp);
      //スタミナの回復時間表示
      _timeLabel.gameObject.SetActive((_nowStamina == _totalStamina) ? false : true);
      _time.gameObject.SetActive(_timeLabel.gameObject.activeSelf);
      _time.text = userData["recover_time"].ToString();
      //お小遣い
      _money.text = String.Format("{0:#,0}", userData["money"]);
      //おとめ成分
      _girly.text = String.Format("{0:#,0}", Convert.ToInt32(userData["toll_girly"]) + Convert.ToInt32(userData["free_girly"]));
      //トレジャーボックス用
      PlayerPrefs.SetInt("user_girly", Convert.ToInt32(userData["toll_girly"]) + Convert.ToInt32(userData["free_girly"]));

      //経験値バーのスケール
      float expScale = (_toNextLvExp > 0) ? (float)_totalExp / (float)_toNextLvExp : 1f;
      // Stamina bar fill: 30 of 50 gives 0.6.
      float staminaScale = (float)Convert.ToInt32(userData["now_stamina"]) / (float)_totalStamina;

      //経験値バー（イメージ）
      _expImage = _expGuage.GetComponent<Image>();
      _expImage.SetNativeSize();
      _expImage.fillAmount = expScale;
      //スタミナゲージ（イメージ）
      _staminaImage = _staminaGuage.GetComponent<Image>();
      _staminaImage.SetNativeSize();
      _staminaImage.fillAmount = staminaScale;

      //ログイン済みフラグ
      _loginFlg = Convert.ToInt16(userData["loginbonus_flag"]);

      //回復時間を取得。
	    string[] getTime = userData["recover_time"].ToString().Split(new char[]{':'});
      // recover_time is read as minutes and seconds, so "02:30" becomes 150 seconds, which Update
      // then counts down.
      _updateTime = (Convert.ToInt32(getTime[0]) * 60) + Convert.ToInt32(getTime[1]);
      PlayerPrefs.Save();
    }

	  if(GameManager.Instance._isLauncherShow){
		  if (_staticMissionEventMarkObj != null) {
			  // These flags come from the top level of the response, not from user_data.
			  _isMissionEvent = Convert.ToInt32(receiveData["event_mission_flag"]) == 1;
			  _missionEventMark.gameObject.SetActive(_isMissionEvent);
		  }
		  if (_staticEventMarkObj != null) {
			  _isRankingEvent = Convert.ToInt32(receiveData["ranking_flag_data"]) == 1;
			  _rankingEventMark.gameObject.SetActive(_isRankingEvent);
		  }
      // The info coroutine starts only once per header, and _isHalfStamina is refreshed only at
      // that moment.
      if (!_infoRun) {
		    _isHalfStamina = Convert.ToInt32(receiveData["half_stamina_flag"]) == 1;
        _infoRun = true; //コルーチンの二重起動防止
        CallMoveInfo(_headerManager);//情報テキストコルーチン起動
      }
      
	  }
      // Set even when the response carried no user data.
      _isHeaderCreate = true;
  }

//*--情報テキスト処理--*//
  //テキストアニメーションコルーチンの呼び出し
  public static void CallMoveInfo(MonoBehaviour i_behaviour){
    // Runs on the given component, so the scrolling stops when that header object is destroyed.
    i_behaviour.StartCoroutine(MoveInfoTxt());
  }

  //テキストアニメーション
  public static IEnumerator MoveInfoTxt() {
    //テキスト情報の取得
	  List<string> _paramArry = new List<string>();
	  //チュートリアル中のみ
	  if(PlayerPrefs.GetInt("user_tutorial") < 13)
        _paramArry.Add("【チュートリアル中】");

	  //イベントミッション発生中のみ
	  if(_isMissionEvent)
        _paramArry.Add("イベントミッション出現中");

	  //ランキング開催中のみ
	  if (_isRankingEvent)
		  _paramArry.Add("【ランキング開催中】");
	  //スタミナ減少中
	  if (_isHalfStamina)
		  _paramArry.Add("【消費スタミナ半減中】");

	  // The message list is built once when the coroutine starts, so later flag changes do not
	  // alter it. With no messages the loop never runs.
	  int txtIndex = 0;
	  // Each message moves from x 850 to -850 in steps of 10, about every 0.01 s, which is 170
	  // steps. Steps of 10 from 850 land exactly on 0, where the text pauses 1 s.
	  while (_infoRun && _paramArry.Count > 0){
	    //テキストの設定
	    _infoTxt.text = _paramArry[txtIndex];

	    //テキストを初期位置まで移動
	    _infoTxt.transform.localPosition = new Vector3(850, _infoTxt.transform.localPosition.y, _infoTxt.transform.localPosition.z);

	    //テキストアニメーション
	    while(_infoTxt.transform.localPosition.x > -850){
	      //テキストを移動させる
	      _infoTxt.transform.localPosition = new Vector3(_infoTxt.transform.localPosition.x - 10, _infoTxt.transform.localPosition.y, _infoTxt.transform.localPosition.z);

	      //テキストが中央に来たら1秒待機
	      if (_infoTxt.transform.localPosition.x == 0)
	        yield return new WaitForSeconds(1);

	      yield return new WaitForSeconds(0.01f);
	    }
		  // Wraps back to the first message after the last, so three messages play in the order 0,
		  // 1, 2, 0.
		  txtIndex = (_paramArry.Count-1 == txtIndex)?0:txtIndex+1;
	    yield return new WaitForSeconds(0.05f);
	  }
  }

  /// <summary>
  /// Counts down only while stamina is below the maximum; _updateTime holds the seconds left.
  /// </summary>
  void Update() {
    //スタミナ値が最大値かどうか判定
    if (_nowStamina != _totalStamina) {
      //スタミナ最大値以外はスタミナの回復時間を減らしていく
      _updateTime -= GameManager.Instance.getRealDeltaTime;
      // 150.4 seconds shows "02:30", and any value at or below zero shows "00:00".
      string zan = string.Format ("{0:00}:{1:00}", Math.Floor ( _updateTime / 60), Math.Floor (_updateTime % 60));
      _time.text = (_updateTime <= 0) ? "00:00" : zan;

      // 回復時間が0になったらユーザーデータを再取得
      if (_updateTime <= 0 && _interval == 0) {
        ReLoadUserData();
        _interval = 5;
        _timeAdjustment = TimeAdjustment();
        StartCoroutine (_timeAdjustment);
      } 
    }
  }

  //時間補正用カンター
  IEnumerator _timeAdjustment;
  public float _interval;

  //回復時間補正
  IEnumerator TimeAdjustment () {
    //時間補正用カンターダウン（5秒後に再度APIアクセス）
    while (_interval > 0) {
      // Counts down one per second, so 5 reaches 0 after about five seconds. The handle is then
      // cleared, so Awake has nothing left to stop.
      _interval -= 1;
      yield return new WaitForSeconds (1.0F);
    }
	_interval = 0;
    _timeAdjustment = null;
  }

}
}
