/*
 * Runs the home screen tutorial as a step machine kept in PlayerPrefs: "user_tutorial" holds the
 * chapter and "user_tutorial_check" the step inside it. TutorialSelecter picks a chapter method
 * from the number it is given. Each chapter method reads the step and sets up one message, pointer
 * or click listener. The user's tap or the pointer's callback then saves the next step and calls
 * the same chapter method again. A chapter's last step resets the step to 0, stores the next
 * chapter number and sends it to the server through ApiModule with the saved user id, and the
 * component destroys itself before a fade transition.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using Common;
using LitJson;
using ApiAccess;

namespace Scene
{
	/// <summary>
	/// ホーム画面チュートリアル管理クラス
	/// </summary>
	public class HomeTutorialManager : MonoBehaviour
	{
		#region 定数
		/// ユーザーIDのKEY
		const string API_KEY_USER_ID = "user_id";
		/// チュートリアルKEY
		const string API_KEY_TUTORIAL = "tutorial";
		/// msgpopのタイトル
		const string TITLE_MSG = "～説明～";
		#endregion

		#region privte変数
		/// <summary>
		/// Holds the popup most recently returned by ShowMsgPop, so the skip handlers can hide
		/// whichever message is open through Instance._msgPop; each TutorialPopShow call replaces
		/// it.
		/// </summary>
		GameObject _msgPop;	//msgを表示するポップアップのゲームオブジェクト

		// エディタ上で設定する変数
		/// ホーム画面上のオブジェクト群
		[SerializeField] private GameObject _motherObjct;
		/// 真ん中のヘッダー
		[SerializeField] private Button _middleHeader;
		/// 図鑑ボタン
		[SerializeField] private Button _pictureBookBtn;
		/// おじさん出現スポーン地点の親オブジェクト
		[SerializeField] private GameObject _oyajiSpawnPoint;
		/// DropDownで選択する持ってるアイテムリスト
		[SerializeField] private Dropdown _itemList;
		/// おじさんの詳細情報ポップ
		[SerializeField] private GameObject _detailPop;
		/// おじさん詳細情報ポップの「しんだいする」ボタン
		[SerializeField] private Button _detailSubmitBtn;
		/// おじさん長押し補助テキスト
		[SerializeField] private Text _longTapIcon;
		/// ヘッダー上のマスク
		[SerializeField] private GameObject _headerMask;
		/// おじさん詳細情報ポップ上のマスク
		[SerializeField] private GameObject _detailMask;
		/// 拡大ボタン
		[SerializeField] private Button _zoomBtn;
		/// プレゼントボタン
		[SerializeField] private Button _prezentBtn;
		/// お知らせボタン
		[SerializeField] private Button _noticeBtn;
		/// 追加ボタン
		[SerializeField] private Button _extensionBtn;
		/// おしゃれボタン
		[SerializeField] private Button _makeOverBtn;
		/// Twitterボタン
		[SerializeField] private Button _twitterBtn;
		/// Lineボタン
		[SerializeField] private Button _lineBtn;

		/// メニューバー
		[SerializeField] private MenuBarController _menuBarCtr;

		/// ボタン押下時のコールバック
		static private UnityAction _callback;
		#endregion

		#region publicメソッド
		/// <summary>
		/// シーンのインスタンスを参照する際に使用するプロパティ
		/// </summary>
		static private HomeTutorialManager _mInstance = null;
		/// <summary>
		/// Lazily found singleton: the first read looks up PopUpGroupObject and its child
		/// TutorialManager, and the result is cached until OnDestroy clears it, so the next scene
		/// looks it up again.
		/// </summary>
		static public HomeTutorialManager Instance
		{
			get
			{
				if( _mInstance == null )
				{
					// GameObject.Find returns null when no active object has that name, so reading
					// transform throws if PopUpGroupObject is missing or inactive.
					var canvasTr = GameObject.Find( "PopUpGroupObject" ).transform;
					_mInstance = canvasTr.FindChild( "TutorialManager" ).GetComponent<HomeTutorialManager>();
				}
				
				return _mInstance;
			}
		}

		/// <summary>
		/// Awake this instance.
		/// </summary>
		void Awake()
		{
			// フェード時に本クラスを削除
			FadeBase.Instance.SetBeforeTransitionAction( Destoracter );
		}
		#endregion
		
		
		#region publicメソッド
		/// <summary>
		/// チュートリアル開始
		/// </summary>
		/// <param name="nowStep">Now step.</param>
		public void TutorialSelecter( int nowStep )
		{
			// nowStep is a chapter number, not a step. Only 0, 10, 11 and 12 start or adjust
			// anything, and any other value just locks the picture book button. The step inside a
			// chapter is read from PlayerPrefs by the chapter method itself.
			switch( nowStep )
			{
				case 0: // 初期状態
					Tutorial_1();
					break;
				// Chapter 10 runs Tutorial_11 with the picture book button locked; Tutorial_11
				// unlocks it again at its step 3 or when the chapter is skipped.
				case 10: // チュートリアル進行中は図鑑ボタンを押下できないように設定
					_pictureBookBtn.interactable = false;
					Tutorial_11();
					break;
				// 11 is the chapter value Tutorial_11 stores when it completes; here it only
				// unlocks the picture book button and starts no tutorial.
				case 11: // ホームがわからなくならないときのケア
					_pictureBookBtn.interactable = true;
					break;
				case 12: //第13話
					_pictureBookBtn.interactable = false;
					// Tutorial_13 yields while it waits for UI, so it has to be run through
					// StartCoroutine rather than called directly.
					StartCoroutine( Tutorial_13() );
					break;
				default: //ずっとボタンを非活性
					_pictureBookBtn.interactable = false;
					break;
			}
		}

		/// <summary>
		/// 第1話の処理
		/// </summary>
		public void Tutorial_1()
		{
			// GetInt returns 0 for a key that was never written, so a fresh user starts at step 0.
			// Steps 1, 3, 5 and 7 to 9 show a message that advances on tap through
			// TutorialPopShow, steps 2 and 10 wait for a button click, and steps 4 and 6 advance
			// from the pointer's callBack. A step with no case, such as 11, does nothing.
			var chapCheck = PlayerPrefs.GetInt( "user_tutorial_check" );
			switch( chapCheck )
			{
				case 0: // 冒頭
					_pictureBookBtn.interactable = false;
					// Step 0 first opens a popup with two actions. The first shows the step-0
					// message and the chapter skip button, and closing that message saves step 1
					// and re-enters Tutorial_1.
					_msgPop = CommonUtil.Instance.ShowMsgPop(MsgConst.TUTORIAL_MSG_1[99], 35, true, () => {
						TutorialPopShow( MsgConst.TUTORIAL_MSG_1[0], _motherObjct.gameObject, chapCheck, "Tutorial_1" );
						CommonUtil.Instance.ShowTutorialSkip( CommonConst._TUTORIAL.TUTORIAL_CHAP_2, _motherObjct.gameObject, () => 
							Instance._msgPop.SetActive(false)
						);
					}, null,TextAnchor.MiddleLeft, () => {
						// The second action resets the step to 0, stores chapter 13 locally and
						// reports 13 to the server, passing over every remaining chapter-1 step;
						// 13 is also the value Tutorial_13 stores at its end.
						Instance._pictureBookBtn.interactable = true;
						_msgPop.SetActive(false);
						PlayerPrefs.SetInt("user_tutorial_check",0);
						PlayerPrefs.SetInt("user_tutorial", 13);
						IDictionary req = new Dictionary<string, object>();
						req[API_KEY_USER_ID] = PlayerPrefs.GetString(API_KEY_USER_ID);
						req[API_KEY_TUTORIAL] = 13;
						// The request is handed to ApiModule with SetApiRequest and then
						// AccessStart is called; nothing here waits for or checks the result.
						ApiRequest apiReq = new ApiRequest( ApiConfig.USER_DATA_TUTORIAL_FLAG, req );
						ApiModule.ModuleInstance.SetApiRequest( apiReq );
						ApiModule.ModuleInstance.AccessStart();
					}, true, TITLE_MSG );
					break;
				case 1: // 冒頭からタップした後の1つ目のアドバイスブロック
					_pictureBookBtn.interactable = false;
					// The callback runs inside the message's close action, after TutorialPopShow
					// has already saved step 2.
					TutorialPopShow( MsgConst.TUTORIAL_MSG_1[1], _motherObjct.gameObject, chapCheck, "Tutorial_1", () => 
						CommonUtil.Instance._skipBtn.gameObject.SetActive( false )
					);
					// The skip button is shown next to the message; skipping to chapter 2 only
					// hides the open message through Instance._msgPop and does not advance the
					// step.
					CommonUtil.Instance.ShowTutorialSkip( CommonConst._TUTORIAL.TUTORIAL_CHAP_2, _motherObjct.gameObject, () => 
						Instance._msgPop.SetActive(false)
					);
					break;
				case 2: // ポインターでストーリーボタンを指す
					// Step 2 masks the header and points at the launcher's story button; only a
					// click on that button moves the tutorial on.
					_headerMask.SetActive( true );
					var pointerOpt = new CommonUtil.PointerOption();
					pointerOpt.parent = LauncherManager._staticAdvBtn.gameObject;
					pointerOpt.angle = 110;
					pointerOpt.pos = new Vector3( 105, 115, 0 );
					StartCoroutine( CommonUtil.Instance.ShowPointer( pointerOpt ) );
					// _callback is a static slot that keeps the listener delegate, so the lambda
					// can remove exactly itself with RemoveListener. The field is read when the
					// click happens, so it must still hold this delegate then, and later steps
					// overwrite it.
					_callback = () => {
						LauncherManager._staticAdvBtn.onClick.RemoveListener( _callback );
						_headerMask.SetActive( false );
						_pictureBookBtn.interactable = false;
						// chapCheck was captured when the step started, so the click saves 3 (2 +
						// 1) whatever is stored by then.
						PlayerPrefs.SetInt( "user_tutorial_check", chapCheck + 1 );
						PlayerPrefs.Save();
						// Turns off run on the option passed to ShowPointer for this step before
						// the next step draws its own pointer.
						pointerOpt.run = false;
						Tutorial_1();
					};
					LauncherManager._staticAdvBtn.onClick.AddListener( _callback );
					// Called with false and ADV_BTN, the category of the button being pointed at;
					// steps 4 and 6 pass NONE and step 10 passes MISSION_BTN.
					LauncherManager.ActiveInactiveSetting(false,LauncherManager.BTN_CATEGPRY.ADV_BTN);
					break;
				case 3: // チュートリアルのスタートの合図で、シーン全体を非アクティとする。ユーザーが触れる該当ボタンのみ活性とする
					_pictureBookBtn.interactable = false;
					// Steps 3 to 10 all repeat this guard. Whenever a step starts with the
					// adventure mask inactive, for example when the chapter resumes at a later
					// step, it turns the mask on and swaps the HOME BGM for MISSION. Re-entering
					// with the mask already on leaves the music alone.
					if( !LauncherManager._staticAdvMask.activeSelf )
					{
						LauncherManager._staticAdvMask.SetActive( true );
						AudioManager.Instance.Stop( CommonConst.BGM_NAMES[ "HOME" ] );
						AudioManager.Instance.Play( CommonConst.BGM_NAMES[ "MISSION" ], true, 0f, 0f );
					}
					TutorialPopShow( MsgConst.TUTORIAL_MSG_1[2], _motherObjct.gameObject, chapCheck, "Tutorial_1", () =>
						CommonUtil.Instance._skipBtn.gameObject.SetActive( false )
					);
					CommonUtil.Instance.ShowTutorialSkip( CommonConst._TUTORIAL.TUTORIAL_CHAP_2, _motherObjct.gameObject, () =>
						Instance._msgPop.SetActive(false)
					);
					break;
				case 4: // ミッションボタン後ろに矢印を出し、ミッションの説明をする
					_pictureBookBtn.interactable = false;
					if( !LauncherManager._staticAdvMask.activeSelf )
					{
						LauncherManager._staticAdvMask.SetActive( true );
						AudioManager.Instance.Stop( CommonConst.BGM_NAMES[ "HOME" ] );
						AudioManager.Instance.Play( CommonConst.BGM_NAMES[ "MISSION" ], true, 0f, 0f );
					}
					// Step 4 needs no tap: the pointer is drawn with animeTimes 2 and ShowPointer
					// is given callBack, which stores step 5 and calls Tutorial_1 again.
					var pointerOpt_4 = new CommonUtil.PointerOption();
					pointerOpt_4.parent = LauncherManager._staticMissionBtn.gameObject;
					pointerOpt_4.angle = 35;
					pointerOpt_4.pos = new Vector3( 280, -140, 0 );
					pointerOpt_4.animeTimes = 2;
					pointerOpt_4.callBack = () => {
						// The next step is written as the literal 5 (4 + 1), not chapCheck + 1, so
						// renumbering the steps means editing this value too.
						PlayerPrefs.SetInt( "user_tutorial_check", 5 );
						PlayerPrefs.Save();
						Instance.Tutorial_1();
					};
					StartCoroutine( CommonUtil.Instance.ShowPointer( pointerOpt_4 ) );
					LauncherManager.ActiveInactiveSetting( false, LauncherManager.BTN_CATEGPRY.NONE );
					break;
				case 5: // ミッションのポインター終了でまたタップ用テキストを表示
					_pictureBookBtn.interactable = false;
					if( !LauncherManager._staticAdvMask.activeSelf )
					{
						LauncherManager._staticAdvMask.SetActive( true );
						AudioManager.Instance.Stop( CommonConst.BGM_NAMES[ "HOME" ] );
						AudioManager.Instance.Play( CommonConst.BGM_NAMES[ "MISSION" ], true, 0f, 0f );
					}
					TutorialPopShow( MsgConst.TUTORIAL_MSG_1[3], _motherObjct.gameObject, chapCheck, "Tutorial_1", () =>
						CommonUtil.Instance._skipBtn.gameObject.SetActive(false)
					);
					// From step 5 on, skipping also calls ActiveInactiveSetting with true and
					// ADV_BTN besides hiding the message.
					CommonUtil.Instance.ShowTutorialSkip( CommonConst._TUTORIAL.TUTORIAL_CHAP_2, _motherObjct.gameObject, () =>
					{
						Instance._msgPop.SetActive(false);
						LauncherManager.ActiveInactiveSetting(true, LauncherManager.BTN_CATEGPRY.ADV_BTN);
					});
					break;
				case 6:
					_pictureBookBtn.interactable = false;
					if( !LauncherManager._staticAdvMask.activeSelf )
					{
						LauncherManager._staticAdvMask.SetActive( true );
						AudioManager.Instance.Stop( CommonConst.BGM_NAMES[ "HOME" ] );
						AudioManager.Instance.Play( CommonConst.BGM_NAMES[ "MISSION" ], true, 0f, 0f );
					}
					// Step 6 repeats step 4's timed pointer, aimed at the search button, and its
					// callBack writes 7.
					var pointerOpt_6 = new CommonUtil.PointerOption();
					pointerOpt_6.parent = LauncherManager._staticSearchBtn.gameObject;
					pointerOpt_6.angle = 35;
					pointerOpt_6.pos = new Vector3( 280, -140, 0 );
					pointerOpt_6.animeTimes = 2;
					pointerOpt_6.callBack = () => {
						PlayerPrefs.SetInt( "user_tutorial_check", 7 );
						PlayerPrefs.Save();
						Instance.Tutorial_1();
					};
					StartCoroutine( CommonUtil.Instance.ShowPointer( pointerOpt_6 ) );
					LauncherManager.ActiveInactiveSetting( false, LauncherManager.BTN_CATEGPRY.NONE );
					break;
				case 7:
					_pictureBookBtn.interactable = false;
					if( !LauncherManager._staticAdvMask.activeSelf )
					{
						LauncherManager._staticAdvMask.SetActive( true );
						AudioManager.Instance.Stop( CommonConst.BGM_NAMES[ "HOME" ] );
						AudioManager.Instance.Play( CommonConst.BGM_NAMES[ "MISSION" ], true, 0f, 0f );
					}
					// Steps 7 and 8 pass no close callback; TutorialPopShow hides the skip button
					// on close by itself.
					TutorialPopShow( MsgConst.TUTORIAL_MSG_1[4], _motherObjct.gameObject, chapCheck, "Tutorial_1" );
					CommonUtil.Instance.ShowTutorialSkip( CommonConst._TUTORIAL.TUTORIAL_CHAP_2, _motherObjct.gameObject, () =>
					{
						Instance._msgPop.SetActive(false);
						LauncherManager.ActiveInactiveSetting(true, LauncherManager.BTN_CATEGPRY.ADV_BTN);
					});
					break;
				case 8:
					_pictureBookBtn.interactable = false;
					if( !LauncherManager._staticAdvMask.activeSelf )
					{
						LauncherManager._staticAdvMask.SetActive( true );
						AudioManager.Instance.Stop( CommonConst.BGM_NAMES[ "HOME" ] );
						AudioManager.Instance.Play( CommonConst.BGM_NAMES[ "MISSION" ], true, 0f, 0f );
					}
					TutorialPopShow( MsgConst.TUTORIAL_MSG_1[5], _motherObjct.gameObject, chapCheck, "Tutorial_1" );
					CommonUtil.Instance.ShowTutorialSkip( CommonConst._TUTORIAL.TUTORIAL_CHAP_2, _motherObjct.gameObject, () =>
					{
						Instance._msgPop.SetActive(false);
						LauncherManager.ActiveInactiveSetting(true, LauncherManager.BTN_CATEGPRY.ADV_BTN);
					});
					break;
				case 9:
					_pictureBookBtn.interactable = false;
					if( !LauncherManager._staticAdvMask.activeSelf )
					{
						LauncherManager._staticAdvMask.SetActive( true );
						AudioManager.Instance.Stop( CommonConst.BGM_NAMES[ "HOME" ] );
						AudioManager.Instance.Play( CommonConst.BGM_NAMES[ "MISSION" ], true, 0f, 0f );
					}
					TutorialPopShow( MsgConst.TUTORIAL_MSG_1[6], _motherObjct.gameObject, chapCheck, "Tutorial_1", () =>
						CommonUtil.Instance._skipBtn.gameObject.SetActive(false)
					);
					CommonUtil.Instance.ShowTutorialSkip( CommonConst._TUTORIAL.TUTORIAL_CHAP_2, _motherObjct.gameObject, () =>
					{
						Instance._msgPop.SetActive(false);
						LauncherManager.ActiveInactiveSetting(true, LauncherManager.BTN_CATEGPRY.ADV_BTN);
					});
					break;
				case 10: // ミッションボタンを押下できるか、図鑑ボタンを押下できるかチュートリアル11へ移行
					_pictureBookBtn.interactable = false;
					if( !LauncherManager._staticAdvMask.activeSelf )
					{
						LauncherManager._staticAdvMask.SetActive( true );
						AudioManager.Instance.Stop( CommonConst.BGM_NAMES[ "HOME" ] );
						AudioManager.Instance.Play( CommonConst.BGM_NAMES[ "MISSION" ], true, 0f, 0f );
					}
					// Step 10 ends chapter 1 on a click of the mission button, which is the
					// category passed here and the pointer's target.
					LauncherManager.ActiveInactiveSetting( false, LauncherManager.BTN_CATEGPRY.MISSION_BTN );
					var pointerOpt_8 = new CommonUtil.PointerOption();
					pointerOpt_8.parent = LauncherManager._staticMissionBtn.gameObject;
					pointerOpt_8.angle = 35;
					pointerOpt_8.pos = new Vector3( 280, -140, 0 );
					StartCoroutine( CommonUtil.Instance.ShowPointer( pointerOpt_8 ) );
					// The click clears the mission button's runtime listeners, resets the step to
					// 0, stores chapter 1 and reports tutorial 1 with the saved user id. Each
					// PlayerPrefs.Save writes the value to disk at once.
					LauncherManager._staticMissionBtn.onClick.AddListener(()=>{
						LauncherManager._staticMissionBtn.onClick.RemoveAllListeners();
						PlayerPrefs.SetInt( "user_tutorial_check",0 );
						PlayerPrefs.Save();
						LauncherManager._staticMissionBtn.onClick.RemoveAllListeners();
						PlayerPrefs.SetInt( "user_tutorial", 1 );
						PlayerPrefs.Save();
						IDictionary req = new Dictionary<string, object>();
						req[API_KEY_USER_ID] = PlayerPrefs.GetString(API_KEY_USER_ID);
						req[API_KEY_TUTORIAL] = 1;
						ApiRequest apiReq = new ApiRequest( ApiConfig.USER_DATA_TUTORIAL_FLAG, req );
						ApiModule.ModuleInstance.SetApiRequest( apiReq );
						ApiModule.ModuleInstance.AccessStart();
					});
					break;
			}
		}

		/// <summary>
		/// 第11話の処理
		/// </summary>
		/// チュートリアルをクリアしたでポップアップを表示
		public void Tutorial_11()
		{
			// Same step protocol as Tutorial_1: the messages at 0 and 1 advance on tap, 2 waits
			// for the middle header and 3 waits for the picture book button, which closes the
			// chapter. Skipping at 0 or 1 goes to TUTORIAL_CHAP_12 and unlocks the picture book
			// button that TutorialSelecter locked.
			var chapCheck = PlayerPrefs.GetInt( "user_tutorial_check" );
			switch( chapCheck )
			{
				case 0: // 冒頭でポップアップを表示
					TutorialPopShow( MsgConst.TUTORIAL_MSG_11[0], _motherObjct.gameObject, chapCheck, "Tutorial_11" );
					CommonUtil.Instance.ShowTutorialSkip( CommonConst._TUTORIAL.TUTORIAL_CHAP_12, _motherObjct.gameObject, () =>
					{
						_pictureBookBtn.interactable = true;
						Instance._msgPop.SetActive(false);
					});
					break;
				case 1: // ポップアップを消したらテキストを表示
					TutorialPopShow( MsgConst.TUTORIAL_MSG_11[1], _motherObjct.gameObject, chapCheck, "Tutorial_11", () => 
						CommonUtil.Instance._skipBtn.gameObject.SetActive( false )
					);
					CommonUtil.Instance.ShowTutorialSkip( CommonConst._TUTORIAL.TUTORIAL_CHAP_12, _motherObjct.gameObject, () =>
					{
						_pictureBookBtn.interactable = true;
						Instance._msgPop.SetActive(false);
					});
					break;
				case 2: // 興味のないボタンを非活性、先頭スタンプにテキストを表示
					// Steps 2 and 3 lock the other home buttons; Tutorial_11 never unlocks them,
					// and the skip and final actions of Tutorial_13 do.
					_zoomBtn.interactable = false;
					_prezentBtn.interactable = false;
					_noticeBtn.interactable = false;
					_extensionBtn.interactable = false;
					_makeOverBtn.interactable = false;
					_twitterBtn.interactable = false;
					_lineBtn.interactable = false;
					var pointerOpt_2 = new CommonUtil.PointerOption();
					pointerOpt_2.parent = _middleHeader.gameObject;
					pointerOpt_2.angle = 0;
					pointerOpt_2.pos = new Vector3( 450, -100, 0 );
					StartCoroutine( CommonUtil.Instance.ShowPointer( pointerOpt_2 ) );
					// Clicking the middle header removes all of its runtime-added listeners, not
					// only this one, then saves step 3 and re-enters Tutorial_11.
					_callback = () => {
						_middleHeader.onClick.RemoveAllListeners();
						PlayerPrefs.SetInt( "user_tutorial_check", chapCheck + 1 );
						PlayerPrefs.Save();
						pointerOpt_2.run = false;
						Tutorial_11();
					};
					_middleHeader.onClick.AddListener( _callback );
					LauncherManager.ActiveInactiveSetting( false, LauncherManager.BTN_CATEGPRY.NONE );
					break;
				case 3: // 同じくスタンプをタップしたら矢印を図鑑ボタンの横に出す、テキストを表示
					_zoomBtn.interactable = false;
					_prezentBtn.interactable = false;
					_noticeBtn.interactable = false;
					_extensionBtn.interactable = false;
					_makeOverBtn.interactable = false;
					_twitterBtn.interactable = false;
					_lineBtn.interactable = false;
					_middleHeader.interactable = false;
					// The picture book button is unlocked and the menu bar opened here, so the
					// button the pointer targets can be reached.
					_pictureBookBtn.interactable = true;
					_menuBarCtr.Open();
					var pointerOpt_3 = new CommonUtil.PointerOption();
					pointerOpt_3.parent = _pictureBookBtn.gameObject;
					pointerOpt_3.angle = 0;
					pointerOpt_3.pos = new Vector3( 50, -100, 0 );
					StartCoroutine( CommonUtil.Instance.ShowPointer( pointerOpt_3 ) );
					// On the picture book click the step returns to 0, and chapter 11 is stored
					// and reported to the server; no further Tutorial_11 step follows.
					_callback = () => {
						LauncherManager._staticMissionBtn.onClick.RemoveAllListeners();
						PlayerPrefs.SetInt( "user_tutorial_check",0 );
						PlayerPrefs.Save();
						LauncherManager._staticMissionBtn.onClick.RemoveAllListeners();
						PlayerPrefs.SetInt( "user_tutorial", 11 );
						PlayerPrefs.Save();
						IDictionary req = new Dictionary<string, object>();
						req[API_KEY_USER_ID] = PlayerPrefs.GetString(API_KEY_USER_ID);
						req[API_KEY_TUTORIAL] = 11;
						ApiRequest apiReq = new ApiRequest( ApiConfig.USER_DATA_TUTORIAL_FLAG, req );
						ApiModule.ModuleInstance.SetApiRequest( apiReq );
						ApiModule.ModuleInstance.AccessStart();
					};
					_pictureBookBtn.onClick.AddListener( _callback );
					LauncherManager.ActiveInactiveSetting( false, LauncherManager.BTN_CATEGPRY.NONE );
					break;
			}
		}
		/// <summary>
		/// 第13話の処理
		/// </summary>
		/// ゲージボタンのポインター、おじさんのポインター、しんだいするボタンのポインター、バッドステータスのポインター
		/// バッドステータスを治すためのアイテム選択はなしで治療
		public IEnumerator Tutorial_13()
		{
			// Coroutine form of the step machine, because steps 1 and 7 wait frame by frame for UI
			// the user opens. Every restart goes through StartCoroutine, so each step runs in a
			// new coroutine and a waiting one ends at its break. Skipping from step 0, 2, 4 or 8
			// goes to TUTORIAL_CHAP_END; from 2, 4 and 8 it also restores every locked button.
			var chapCheck = PlayerPrefs.GetInt( "user_tutorial_check" );
			switch( chapCheck )
			{
				case 0:
					TutorialPopShow( MsgConst.TUTORIAL_MSG_13[0], _motherObjct.gameObject, chapCheck, "Tutorial_13", () =>
						CommonUtil.Instance._skipBtn.gameObject.SetActive(false)
					);
					CommonUtil.Instance.ShowTutorialSkip( CommonConst._TUTORIAL.TUTORIAL_CHAP_END, _motherObjct.gameObject, () =>
					{
						_pictureBookBtn.interactable = true;
						Instance._msgPop.SetActive(false);
					});
					break;
				case 1:
					_zoomBtn.interactable = false;
					_prezentBtn.interactable = false;
					_noticeBtn.interactable = false;
					_extensionBtn.interactable = false;
					_makeOverBtn.interactable = false;
					_twitterBtn.interactable = false;
					_lineBtn.interactable = false;
					_middleHeader.interactable = false;
					_pictureBookBtn.interactable = false;
					_detailMask.SetActive( true );
					// Step 1 points at the spawn point's child named 0 and attaches the long-tap
					// hint to that pointer.
					var oyajiObj = _oyajiSpawnPoint.transform.FindChild( "0" );
					var pointerOpt_1 = new CommonUtil.PointerOption();
					pointerOpt_1.parent = oyajiObj.gameObject;
					pointerOpt_1.angle = 100;
					pointerOpt_1.pos = new Vector3( 90, 90, 0 );
					StartCoroutine( CommonUtil.Instance.ShowPointer( pointerOpt_1 ) );
					// Reading pointerOpt_1.pointer right here depends on ShowPointer setting it
					// before its first yield, since StartCoroutine runs a coroutine synchronously
					// up to that point.
					var longtapIcon = CommonUtil.Instance.SetChild( pointerOpt_1.pointer, _longTapIcon.gameObject );
					longtapIcon.localPosition = new Vector3( 70, -95, 0 );
					longtapIcon.eulerAngles = new Vector3( 0, 0, 335 );
					LauncherManager.ActiveInactiveSetting( false, LauncherManager.BTN_CATEGPRY.NONE );
					while( !_detailPop.activeSelf ) yield return null;
					// Once the loop above sees the detail popup open, the hint is destroyed, the
					// pointer is switched off and step 2 is saved before a new Tutorial_13
					// coroutine starts.
					UnityEngine.Object.Destroy( longtapIcon.gameObject );
					pointerOpt_1.run = false;
					PlayerPrefs.SetInt( "user_tutorial_check", chapCheck + 1 );
					PlayerPrefs.Save();
					StartCoroutine( Tutorial_13() );
					break;
				case 2:
					TutorialPopShow( MsgConst.TUTORIAL_MSG_13[1], _motherObjct.gameObject, chapCheck, "Tutorial_13", () =>
					{
						// Closing this message locks the detail popup's submit button; it stays
						// locked until step 6 unlocks it.
						Instance._detailSubmitBtn.interactable = false;
						CommonUtil.Instance._skipBtn.gameObject.SetActive(false);
					});
					CommonUtil.Instance.ShowTutorialSkip( CommonConst._TUTORIAL.TUTORIAL_CHAP_END, _motherObjct.gameObject, () =>
					{
						// Skipping here ends the tutorial and undoes every lock set by Tutorial_11
						// and Tutorial_13, including the detail mask.
						_zoomBtn.interactable = true;
						_prezentBtn.interactable = true;
						_noticeBtn.interactable = true;
						_extensionBtn.interactable = true;
						_makeOverBtn.interactable = true;
						_twitterBtn.interactable = true;
						_lineBtn.interactable = true;
						_middleHeader.interactable = true;
						_pictureBookBtn.interactable = true;
						_detailSubmitBtn.interactable = true;
						_detailMask.SetActive( false );
						Instance._msgPop.SetActive(false);
						LauncherManager.ActiveInactiveSetting(true, LauncherManager.BTN_CATEGPRY.HOME_BTN);
					});
					break;
				case 3:
					_zoomBtn.interactable = false;
					_prezentBtn.interactable = false;
					_noticeBtn.interactable = false;
					_extensionBtn.interactable = false;
					_makeOverBtn.interactable = false;
					_twitterBtn.interactable = false;
					_lineBtn.interactable = false;
					_middleHeader.interactable = false;
					_pictureBookBtn.interactable = false;
					_detailSubmitBtn.interactable = false;
					_detailMask.SetActive( true );
					var pointerOpt_3 = new CommonUtil.PointerOption();
					// Steps 3 and 5 point at the detail popup and then at the item dropdown with
					// animeTimes 2, and they advance through callBack without a tap. callBack
					// restarts the coroutine with Instance.StartCoroutine.
					pointerOpt_3.parent = _detailPop.gameObject;
					pointerOpt_3.angle = 0;
					pointerOpt_3.pos = new Vector3( 280, -40, 0 );
					pointerOpt_3.animeTimes = 2;
					pointerOpt_3.callBack = () =>
					{
						PlayerPrefs.SetInt( "user_tutorial_check", chapCheck + 1 );
						PlayerPrefs.Save();
						Instance.StartCoroutine( Tutorial_13() );
					};
					StartCoroutine( CommonUtil.Instance.ShowPointer( pointerOpt_3 ) );
					LauncherManager.ActiveInactiveSetting( false, LauncherManager.BTN_CATEGPRY.NONE );
					break;
				case 4:
					TutorialPopShow( MsgConst.TUTORIAL_MSG_13[2], _motherObjct.gameObject, chapCheck, "Tutorial_13", () =>
						CommonUtil.Instance._skipBtn.gameObject.SetActive(false)
					);
					CommonUtil.Instance.ShowTutorialSkip( CommonConst._TUTORIAL.TUTORIAL_CHAP_END, _motherObjct.gameObject, () =>
					{
						_zoomBtn.interactable = true;
						_prezentBtn.interactable = true;
						_noticeBtn.interactable = true;
						_extensionBtn.interactable = true;
						_makeOverBtn.interactable = true;
						_twitterBtn.interactable = true;
						_lineBtn.interactable = true;
						_middleHeader.interactable = true;
						_pictureBookBtn.interactable = true;
						_detailSubmitBtn.interactable = true;
						_detailMask.SetActive( false );
						LauncherManager.ActiveInactiveSetting(true, LauncherManager.BTN_CATEGPRY.HOME_BTN);
						Instance._msgPop.SetActive(false);
					});
					break;
				case 5:
					_zoomBtn.interactable = false;
					_prezentBtn.interactable = false;
					_noticeBtn.interactable = false;
					_extensionBtn.interactable = false;
					_makeOverBtn.interactable = false;
					_twitterBtn.interactable = false;
					_lineBtn.interactable = false;
					_middleHeader.interactable = false;
					_pictureBookBtn.interactable = false;
					_detailSubmitBtn.interactable = false;
					_detailMask.SetActive( true );
					var pointerOpt_5 = new CommonUtil.PointerOption();
					pointerOpt_5.parent = _itemList.gameObject;
					pointerOpt_5.angle = 0;
					pointerOpt_5.pos = new Vector3( 225, -80, 0 );
					pointerOpt_5.animeTimes = 2;
					pointerOpt_5.callBack = () =>
					{
						PlayerPrefs.SetInt( "user_tutorial_check", chapCheck + 1 );
						PlayerPrefs.Save();
						Instance.StartCoroutine( Tutorial_13() );
					};
					StartCoroutine( CommonUtil.Instance.ShowPointer( pointerOpt_5 ) );
					LauncherManager.ActiveInactiveSetting( false, LauncherManager.BTN_CATEGPRY.NONE );
					break;
				case 6:
					_zoomBtn.interactable = false;
					_prezentBtn.interactable = false;
					_noticeBtn.interactable = false;
					_extensionBtn.interactable = false;
					_makeOverBtn.interactable = false;
					_twitterBtn.interactable = false;
					_lineBtn.interactable = false;
					_middleHeader.interactable = false;
					_pictureBookBtn.interactable = false;
					_detailMask.SetActive( true );
					// Step 6 unlocks only the submit button inside the masked detail popup. Its
					// click removes this listener, saves step 7 and restarts the coroutine.
					_detailSubmitBtn.interactable = true;
					var pointerOpt_6 = new CommonUtil.PointerOption();
					pointerOpt_6.parent = _detailSubmitBtn.gameObject;
					pointerOpt_6.angle = 0;
					pointerOpt_6.pos = new Vector3( 150, -100, 0 );
					StartCoroutine( CommonUtil.Instance.ShowPointer( pointerOpt_6 ) );
					_callback = () => {
						pointerOpt_6.run = false;
						_detailSubmitBtn.onClick.RemoveListener( _callback );
						PlayerPrefs.SetInt( "user_tutorial_check", chapCheck + 1 );
						PlayerPrefs.Save();
						Instance.StartCoroutine( Tutorial_13() );
					};
					_detailSubmitBtn.onClick.AddListener( _callback );
					LauncherManager.ActiveInactiveSetting( false, LauncherManager.BTN_CATEGPRY.NONE );
					break;
				case 7:
					_zoomBtn.interactable = false;
					_prezentBtn.interactable = false;
					_noticeBtn.interactable = false;
					_extensionBtn.interactable = false;
					_makeOverBtn.interactable = false;
					_twitterBtn.interactable = false;
					_lineBtn.interactable = false;
					_middleHeader.interactable = false;
					_pictureBookBtn.interactable = false;
					_detailMask.SetActive( true );
					// Step 7 finds MsgPopUp under the home object and waits each frame until it is
					// shown, then reads its OK and NG buttons by path. FindChild returns null for
					// a missing path, so the GetComponent calls would then throw.
					var msgPop = _motherObjct.transform.FindChild( "MsgPopUp" ).gameObject;
					while( !msgPop.activeSelf ) yield return null;
					var okBtn = msgPop.transform.FindChild( "PopUp/OKButton" ).GetComponent<Button>();
					var cancelBtn = msgPop.transform.FindChild( "PopUp/NGButton" ).GetComponent<Button>();
					// NG stays locked while the pointer is on OK. The OK click unlocks it, hides
					// the pointer object, saves step 8 and restarts the coroutine.
					cancelBtn.interactable = false;
					var pointerOpt_7 = new CommonUtil.PointerOption();
					pointerOpt_7.parent = okBtn.gameObject;
					pointerOpt_7.angle = 0;
					pointerOpt_7.pos = new Vector3( 100, -100, 0 );
					StartCoroutine( CommonUtil.Instance.ShowPointer( pointerOpt_7 ) );
					_callback = () => {
						cancelBtn.interactable = true;
						pointerOpt_7.run = false;
						pointerOpt_7.pointer.SetActive( false );
						PlayerPrefs.SetInt( "user_tutorial_check", chapCheck + 1 );
						PlayerPrefs.Save();
						StartCoroutine( Tutorial_13() );
					};
					okBtn.onClick.AddListener( _callback );
					LauncherManager.ActiveInactiveSetting( false, LauncherManager.BTN_CATEGPRY.NONE );
					break;
				case 8:
					TutorialPopShow( MsgConst.TUTORIAL_MSG_13[3], _motherObjct.gameObject, chapCheck, "Tutorial_13", () =>
						CommonUtil.Instance._skipBtn.gameObject.SetActive(false)
					);
					CommonUtil.Instance.ShowTutorialSkip( CommonConst._TUTORIAL.TUTORIAL_CHAP_END, _motherObjct.gameObject, () =>
					{
						_zoomBtn.interactable = true;
						_prezentBtn.interactable = true;
						_noticeBtn.interactable = true;
						_extensionBtn.interactable = true;
						_makeOverBtn.interactable = true;
						_twitterBtn.interactable = true;
						_lineBtn.interactable = true;
						_middleHeader.interactable = true;
						_pictureBookBtn.interactable = true;
						_detailMask.SetActive( false );
						Instance._msgPop.SetActive(false);
						LauncherManager.ActiveInactiveSetting(true,LauncherManager.BTN_CATEGPRY.HOME_BTN);
					});
					break;
				case 9:
					_zoomBtn.interactable = false;
					_prezentBtn.interactable = false;
					_noticeBtn.interactable = false;
					_extensionBtn.interactable = false;
					_makeOverBtn.interactable = false;
					_twitterBtn.interactable = false;
					_lineBtn.interactable = false;
					_middleHeader.interactable = false;
					_pictureBookBtn.interactable = false;
					_detailMask.SetActive( true );
					// Step 9 shows the closing popup and passes string.Empty where the other
					// popups pass TITLE_MSG. Its action undoes every lock, resets the step to 0,
					// stores chapter 13, reports 13 with the user id and re-enables the launcher's
					// HOME_BTN category.
					CommonUtil.Instance.ShowMsgPop( MsgConst.TUTORIAL_MSG_13[4], 35, false, () => {
						_zoomBtn.interactable = true;
						_prezentBtn.interactable = true;
						_noticeBtn.interactable = true;
						_extensionBtn.interactable = true;
						_makeOverBtn.interactable = true;
						_twitterBtn.interactable = true;
						_lineBtn.interactable = true;
						_middleHeader.interactable = true;
						_pictureBookBtn.interactable = true;
						_detailMask.SetActive( false );
						LauncherManager._staticMissionBtn.onClick.RemoveAllListeners();
						PlayerPrefs.SetInt( "user_tutorial_check", 0 );
						PlayerPrefs.Save();
						LauncherManager._staticMissionBtn.onClick.RemoveAllListeners();
						PlayerPrefs.SetInt( "user_tutorial", 13 );
						PlayerPrefs.Save();
						IDictionary req = new Dictionary<string, object>();
						req[API_KEY_USER_ID] = PlayerPrefs.GetString(API_KEY_USER_ID);
						req[API_KEY_TUTORIAL] = 13;
						ApiRequest apiReq = new ApiRequest( ApiConfig.USER_DATA_TUTORIAL_FLAG, req );
						ApiModule.ModuleInstance.SetApiRequest( apiReq );
						ApiModule.ModuleInstance.AccessStart();
						LauncherManager.ActiveInactiveSetting(true,LauncherManager.BTN_CATEGPRY.HOME_BTN);
					}, _motherObjct.gameObject, TextAnchor.MiddleLeft, null, true, string.Empty );
					break;
			}
		}


		// チュートリアルのポップアップ表示を呼び出す
		// パラメータは内容、表示する親オブジェクト、タップチェック用の変数、次に実行するメソッドのカテゴリ、表示直後の処理
		private void TutorialPopShow( string msg, GameObject parent, int nowCheckPoint, string nextChap = null, Action callback = null )
		{
			// Shows msg under parent with TITLE_MSG and keeps the popup in _msgPop. The close
			// action saves nowCheckPoint + 1 (step 3 becomes 4), hides the skip button, runs
			// callback and re-enters the named chapter. callback therefore runs on close, after
			// the new step is saved, not when the popup appears.
			_msgPop = CommonUtil.Instance.ShowMsgPop( msg, 35, false, () =>
			{
				PlayerPrefs.SetInt( "user_tutorial_check", nowCheckPoint + 1 );
				PlayerPrefs.Save();
				CommonUtil.Instance._skipBtn.gameObject.SetActive(false);
				if( callback != null ) callback();
				// Tutorial_13 returns an IEnumerator, so it is started as a coroutine; any other
				// chapter name is reached through SendMessage on this GameObject.
				if( nextChap == "Tutorial_13" ) StartCoroutine( Tutorial_13() );
				else base.gameObject.SendMessage( nextChap );
			}, parent, TextAnchor.MiddleLeft,null, true, TITLE_MSG );
		}
		#endregion
		
		#region privateメソッド
		/// <summary>
		/// 本クラスを削除する
		/// </summary>
		private void Destoracter()
		{
			// Registered in Awake as the fade's before-transition action. Deactivating first hides
			// the tutorial UI at once, because Destroy only removes the object at the end of the
			// frame.
			gameObject.SetActive( false );
			Destroy( this.gameObject );
		}
		/// <summary>
		/// Raises the destroy event.
		/// </summary>
		private void OnDestroy()
		{
			// staticを破棄しないと別シーン遷移後にErro発生の元
			_mInstance = null;
			// Clearing _msgPop and the serialized references drops this instance's links to scene
			// objects, while the _mInstance reset above lets the next scene look up its own
			// manager.
			_msgPop = null;
			_motherObjct = null;
			_middleHeader = null;
			_pictureBookBtn = null;
			_oyajiSpawnPoint = null;
			_itemList = null;
			_detailPop = null;
			_detailSubmitBtn = null;
			_headerMask = null;
			_zoomBtn = null;
			_prezentBtn = null;
			_noticeBtn = null;
			_extensionBtn = null;
			_makeOverBtn = null;
			_twitterBtn = null;
			_lineBtn = null;
			_detailMask = null;
		}
		#endregion
	}
}
