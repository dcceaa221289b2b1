/*
 * Drives the title screen. Awake saves the app version, finds the popup controls by hierarchy path
 * and marks the title as the current view. Start wires the buttons and sends the first request.
 * Each API callback then builds the next request, in this order: account start, register, login,
 * user login, user data registration, user data. Between steps, tokens and ids are kept in
 * PlayerPrefs. Maintenance or a required app update stops the chain early. The first-ever login
 * shows the name popup. The transfer (inheriting) flow and name registration send their own
 * requests and start access themselves.
 */
using UnityEngine;
using UnityEngine.UI;
using Common;
using UnityEngine.SceneManagement;
using ApiAccess;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;


namespace Scene {
  /// <summary>
    /// タイトル画面クラス
	/// </summary>
    public class TitleManager : MonoBehaviour {
		#region 定数
		/// <summary>
		/// アプリアップデート案内指揮機のリソース
		/// </summary>
		private const string RESOURCE_APP_UPDATE_POPUP = "Prefab/UI/Title/AppUpdatePopUp";

		/// <summary>
		/// アプリアップデートメッセージ
		/// </summary>
		private const string TEXT_APP_UPDATE = "アプリの状態が最新ではないため、\nゲームが起動できません。\nストアにて更新をお願い致します。";

		/// <summary>
		/// 引き継ぎ成功タイトル
		/// </summary>
		private const string INHERITING_SUC_TITLE = "引き継ぎ成功";

		/// <summary>
		/// 引き継ぎ成功メッセージ
		/// </summary>
		private const string INHERITING_SUC = "データ引き継ぎが完了しました。\nアプリを再起動します。";

		/// <summary>
		/// 引き継ぎ失敗タイトル
		/// </summary>
		private const string INHERITING_ERR_TITLE = "引き継ぎ失敗";

		/// <summary>
		/// 引き継ぎエラーコード
		/// </summary>
		private Dictionary <int, string> INHERITING_ERR = new Dictionary<int, string>()
		{
			{ 201, "入力されたIDは存在しません。\nもう一度ご入力ください。"},
			{ 203, "同じ端末で引き継ぎが行われました。\n別の端末でもう一度ご入力ください。"},
			{ 301, "パスワードに誤りがございます\nもう一度ご入力ください。"}
		};
		#endregion
		#region シリアライズフィールド
		/// <summary> スタートボタン </summary>
		[SerializeField]
		private Button startBtn;

		/// <summary> オプションボタン </summary>
		[SerializeField]
		private Button optionBtn;

		/// <summary> バージョン </summary>
		[SerializeField]
		private Text textVersion;

		/// <summary>
		/// アカウントID
		/// </summary>
		private InputField _allevanId;

		/// <summary>
		/// 引き継ぎコード
		/// </summary>
		private InputField _inheritingCode;

		/// <summary>
		/// 引き継ぎポップアップ
		/// </summary>
		[SerializeField]
		private GameObject inheritingPopUp;

		/// <summary>ボタン</summary>
		[SerializeField]
		private Button _inheritingCloseBtn;

		/// <summary>
		/// 名前登録ボタン周り
		/// </summary>
		private GameObject _nameEditPopup;

		/// <summary>
		/// 名前編集用テキストボックス
		/// </summary>
		private InputField _nameInputField;

		/// <summary>
		/// 名前編集用登録ボタン
		/// </summary>
		private Button _nameBtn;

		/// <summary>
		/// マスク
		/// </summary>
		private GameObject _mask;

		/// <summary>
		/// 削除ポップアップ
		/// </summary>
		[SerializeField]
		private GameObject _deletePopUp;

		/// <summary>ボタン</summary>
		[SerializeField]
		private Button _deleteCloseBtn;

		/// <summary> 削除ボタン </summary>
		[SerializeField]
		private Button _deleteBtn;

		/// <summary>
		/// 規約
		/// </summary>
		[SerializeField]
		private GameObject _termsOfServicePop;

		/// <summary>
		/// 閲覧ボタン
		/// </summary>
		[SerializeField]
		private Button _browseBtn;

		/// <summary>
		/// 同意ボタン
		/// </summary>
		[SerializeField]
		private Button _agreeBtn;

		/// <summary>
		/// 不同意ボタン
		/// </summary>
		[SerializeField]
		private Button _noAgreeBtn;

		/// <summary>
		/// メンテポップ
		/// </summary>
		[SerializeField]
		private GameObject _maintenancePop;

		/// <summary>
		/// 再読み込みボタン
		/// </summary>
		[SerializeField]
		private Button _maintenanceRloadBtn;

		/// <summary>
		/// メンテテキスト
		/// </summary>
		[SerializeField]
		private Text _maintenanceTxt;

		/// <summary>
		/// タイトルBG
		/// </summary>
		[SerializeField]
		private GameObject _titleBG;


		#endregion

		#region MonoBehaviour
		/// <summary>
        /// Awake()
        /// </summary>
        private void Awake()
        {
			// The version string is saved under app_ver and shown in textVersion.
			// CallBackUserLogin later sends it back to the server.
			string version = UniVersionManager.GetVersion();

			//バージョンチェック文字列をプレイヤープレファレンス保存
			PlayerPrefs.SetString ("app_ver", version);
			// Save writes the preference to disk at once, rather than leaving it to Unity's own
			// save on quit.
			PlayerPrefs.Save ();

			//通知
			LocalNotificationController.setAppActivity(true);

			textVersion.text = "Ver."+version;

			// FindChild paths are relative to this object. If the hierarchy is renamed, the lookup
			// returns null and GetComponent throws here.
			_allevanId = transform.FindChild ("InheritingPopUp/InheritingBG/ID/InputField").GetComponent<InputField>();
			_inheritingCode = transform.FindChild ("InheritingPopUp/InheritingBG/Path/InputField").GetComponent<InputField>();
			_nameEditPopup = transform.FindChild ("PlayerNameField").gameObject;
			_nameInputField = _nameEditPopup.transform.FindChild ("PlayerName").GetComponent<InputField> ();
			_nameBtn = _nameEditPopup.transform.FindChild ("OkButton").GetComponent<Button> ();
			_mask = transform.FindChild("TitleBG/Mask").gameObject;

			// The name OK button is wired only here, in Awake. The popup itself is shown later, by
			// CallBackUserData.
			_nameBtn.onClick.AddListener (() => NameRegistration ());

			// This marks the title scene as the currently viewed scene, using the same SCENE_MST
			// lookup that the reload handlers use.
			CommonUtil.Instance.accessNowViewName = CommonConst.SCENE_MST[(int) CommonConst.SCENE_NAMES.TITLE];
        }

		/// <summary>
		/// Start()
		/// </summary>
		private void Start()
		{


			//規約を見たかどうかのフラグ
			TermsOfServiceController.ShowTermsOfServicePopup(_termsOfServicePop,_browseBtn,_agreeBtn,_noAgreeBtn,0);




			#region スタートボタンイベント
			// スタートボタン押された時に呼び出されるメソッド
			startBtn.onClick.AddListener(
				() => {
					// This listener only plays the OK sound.
					AudioManager.Instance.Play("SE_ok_button", false, 0f); //OKボタン音
				}
			);
			#endregion

			#region オプションボタンイベント
			// オプションボタン押された時に呼び出されるメソッド
			optionBtn.onClick.AddListener(
				() => {
					AudioManager.Instance.Play("SE_ok_button", false, 0f); //OK音
					// The mask blocks the rest of the screen. Disabling optionBtn stops the popup
					// from being opened again while it is visible.
					_mask.SetActive(true);
					optionBtn.interactable = false;
					inheritingPopUp.SetActive (true);
					WindowBase.WindowAppearanceAnim (inheritingPopUp, null);
				}
			);
			#endregion

			#region 引き継ぎポップアップ閉じるボタン
			// 引き継ぎポップアップ閉じるボタン押された時に呼び出されるメソッド
			_inheritingCloseBtn.onClick.AddListener(
				() => {
					AudioManager.Instance.Play("SE_cancel", false, 0f); //キャンセル音

					// The option button and the mask are restored only in the completion callback
					// of the close animation.
					WindowBase.WindowDeleteAnim (inheritingPopUp, () => {
						optionBtn.interactable = true;
						_mask.SetActive(false);
					} , false);
				}
			);
			#endregion

			#region データ削除ポップアップ表示ボタン
			// データ削除ポップアップ表示ボタン押された時に呼び出されるメソッド
			_deleteBtn.onClick.AddListener(
				() => 
				{
					AudioManager.Instance.Play("SE_ok_button", false, 0f); //OK音
					_mask.SetActive(true);
					// This uses the same pattern as the transfer popup. The delete button stays
					// disabled until the close button's completion callback runs.
					_deleteBtn.interactable = false;
					_deletePopUp.SetActive (true);
					WindowBase.WindowAppearanceAnim (_deletePopUp, null);
				}
			);
			#endregion

			#region 削除ポップアップ閉じるボタン
			// 削除ポップアップ閉じるボタン押された時に呼び出されるメソッド
			_deleteCloseBtn.onClick.AddListener(
				() => {
					AudioManager.Instance.Play("SE_cancel", false, 0f); //キャンセル音

					WindowBase.WindowDeleteAnim (_deletePopUp, () => {
						_deleteBtn.interactable = true;
						_mask.SetActive(false);
					} , false);
				}
			);
			#endregion


			#region メンテ再読み込みボタン

			_maintenanceRloadBtn.onClick.AddListener(
				() => {
					AudioManager.Instance.Play("SE_ok_button", false, 0f); //OK音
					// Reloads the title scene with a 1-second fade, so Start runs again and the
					// login chain retries from the beginning.
					FadeBase.Instance.FadeInLoadLevel (CommonConst.SCENE_MST[(int)CommonConst.SCENE_NAMES.TITLE], 1f);
					FadeBase.Instance.FadeMake ();
				}
			);

			#endregion


			// Logs the screen view as "Title" with the analytics singleton.
			GoogleAnalyticsV4.instance.LogScreen("Title");
	        IDictionary sendData = new Dictionary<string, object>();
	        // The payload is the UTC time, the terminal name and a new GUID, joined by commas and
	        // then encrypted. An example is "<time>,<terminal>,<guid>".
	        StringBuilder builder = new StringBuilder();
	        // C#の場合、DateTime.UTC and DateTime.TOLOCALTIMEで協定世界時にアクセスする事が可能となります
	        builder.Append(ApiModule.ModuleInstance.FromDateTime(DateTime.UtcNow).ToString());
	        builder.Append(",");
	        builder.Append(ApiConfig.TERMINAL_NAME);
	        builder.Append(",");
	        builder.Append(System.Guid.NewGuid().ToString());
	
		    sendData.Add("payload", ApiModule.Encrypt(builder.ToString()));
		    sendData.Add("app", ApiConfig.APPLICATION_ID);
		    // CallBackAccountStart is passed as the callback, which continues the login chain.
		    ApiRequest request = new ApiRequest(ApiConfig.ALLEVAN_ACCOUNT_START, sendData, CallBackAccountStart);
		    // Unlike the callbacks below, this step starts access itself by passing the request to
		    // AccessStart.
		    ApiModule.ModuleInstance.AccessStart(request);
		}

		/// <summary>
		/// ゲーム終了フェード
		/// </summary>
		private void OnDestroy(){
			TitleDestroy ();
		}

		#endregion

		#region APIアクセスメソッド
		/// <summary>
		/// アカウントスタートコールバック
		/// 
		/// </summary>
		/// <param name="receiveData">Receive data.</param>
		public IEnumerator CallBackAccountStart(IDictionary receiveData)
		{
			// Yields one frame before building the register request.
			yield return null;
			IDictionary sendData = new Dictionary<string, object>();
			IDictionary apiData = new Dictionary<string, object>();
			// If the response has no salt, salt is sent as null rather than omitted.
			apiData["salt"] = !CommonUtil.IsEmpty(receiveData, "salt") ? receiveData["salt"] : null;
			// Galboa認証用コードを格納
			apiData["certification"] = ApiConfig.CERTIFICATION;
			// Allevan ID
			apiData["id"] = string.Empty;

			// uuid is the device token. It is generated once, saved, and reused on later launches.
			// The register request, the login request and the transfer check all send it.
			if(PlayerPrefs.HasKey("uuid") && !string.IsNullOrEmpty(PlayerPrefs.GetString("uuid")))
			{
				apiData["token"] = PlayerPrefs.GetString("uuid").ToString();
			}
			else
			{
				string uuid = System.Guid.NewGuid().ToString();
				PlayerPrefs.SetString("uuid", uuid);
				apiData["token"] = uuid;
				PlayerPrefs.Save();
			}

			sendData["api"] = apiData;
            StringBuilder builder = new StringBuilder();
            // The payload begins with the random value from the start response, followed by the
            // UTC time and the terminal name, for example "<random>,<time>,<terminal>", and is
            // then encrypted.
            builder.Append(receiveData["random"].ToString());
            builder.Append(",");
            builder.Append(ApiModule.ModuleInstance.FromDateTime(DateTime.UtcNow).ToString());
            builder.Append(",");
            builder.Append(ApiConfig.TERMINAL_NAME);
            sendData["payload"] = ApiModule.Encrypt(builder.ToString());
            sendData["app"] = ApiConfig.APPLICATION_ID;
			ApiRequest registerRequest = new ApiRequest(ApiConfig.ALLEVAN_ACCOUNT_REGISTER, sendData, CallBackAccountRegister);
			// The next request goes to SetApiRequest. AccessStart is not called again here.
			ApiModule.ModuleInstance.SetApiRequest(registerRequest);
		}

		/// <summary>
		/// アカウント登録終了コールバック
		/// </summary>
		/// <param name="receiveData">Receive data.</param>
		public IEnumerator CallBackAccountRegister(IDictionary receiveData)
		{
			IDictionary sendData = new Dictionary<string, object>();
			IDictionary apiData = new Dictionary<string, object>();
			apiData["certification"] = ApiConfig.CERTIFICATION;
			apiData["id"] = string.Empty;
			// The login request uses the same uuid token that was sent during registration.
			apiData["token"] = PlayerPrefs.GetString("uuid");
			sendData["api"] = apiData;
			ApiRequest loginRequest = new ApiRequest(ApiConfig.ALLEVAN_LOGIN, sendData, CallBackAccountLogin);
			ApiModule.ModuleInstance.SetApiRequest(loginRequest);
			yield return null;
		}

		/// <summary>
		/// ログインコールバック
		/// </summary>
		/// <param name="receiveData">Receive data.</param>
		public IEnumerator CallBackAccountLogin(IDictionary receiveData)
		{
			// galobaData stays null when the response has no "allevan" entry. The token and the id
			// are then stored only if they are present.
			IDictionary galobaData = null;
			if (!CommonUtil.IsEmpty(receiveData, "allevan"))
			{
				galobaData = receiveData["allevan"] as IDictionary;
			}
			if (!CommonUtil.IsEmpty(galobaData, "token"))
			{
				PlayerPrefs.SetString("token",galobaData["token"].ToString());
			}
			if (!CommonUtil.IsEmpty(galobaData, "id"))
			{
				PlayerPrefs.SetString("allevan_id",galobaData["id"].ToString());
			}
			PlayerPrefs.Save();


			IDictionary sendData = new Dictionary<string, object>();
			// The token and id are read back from PlayerPrefs, so if this login response lacked
			// them, values from an earlier run are sent.
			sendData["token"] = PlayerPrefs.GetString("token");
			sendData["id"] = PlayerPrefs.GetString("allevan_id");
			ApiRequest userLoginRequest = new ApiRequest(ApiConfig.USER_LOGIN, sendData, CallBackUserLogin);
			ApiModule.ModuleInstance.SetApiRequest(userLoginRequest);
			yield break;
		}

		/// <summary>
		/// ログインコールバック
		/// </summary>
		/// <param name="receiveData">Receive data.</param>
		public IEnumerator CallBackUserLogin(IDictionary receiveData)
		{
			//メンテ中なら
			if(!CommonUtil.IsEmpty(receiveData, "maintenance_flag"))
			{
				// The presence of maintenance_flag alone selects this branch. Its value only
				// decides whether the popup is shown. Either way no further request is made, so
				// the chain ends here until the reload button is pressed.
				_maintenancePop.SetActive(Convert.ToBoolean(receiveData["maintenance_flag"]));
				_maintenanceTxt.text = receiveData["maintenance_text"].ToString();
				_titleBG.SetActive(false);
			}
			else
			{
				IDictionary sendData = new Dictionary<string, object>();
				// app_ver is the version string that Awake saved.
				sendData["terminal"] = ApiConfig.TERMINAL;
				sendData["app_ver"] = PlayerPrefs.GetString("app_ver");
				ApiRequest userDataRequest = new ApiRequest(ApiConfig.USER_DATA_REGIST_USER, sendData, CallBackUserDataRegist);
				ApiModule.ModuleInstance.SetApiRequest(userDataRequest);
			}
			yield break;
		}

		/// <summary>
		/// ログインコールバック
		/// </summary>
		/// <param name="receiveData">Receive data.</param>
		public IEnumerator CallBackUserDataRegist(IDictionary receiveData)
		{
			//アップデート必要な場合
			if(!CommonUtil.IsEmpty(receiveData, "app_apdate_flag") && Convert.ToBoolean(receiveData["app_apdate_flag"]))
			{
				// When an update is required, only the store popup is shown and the chain stops,
				// so no user data is requested.
				Debug.Log("please update");
				CreateAppUpdatePopUp();
				yield break;
			}

			if(!CommonUtil.IsEmpty(receiveData, "user_id"))
			{
				// user_id is stored only if returned. The request below reads it back from
				// PlayerPrefs, so an id saved earlier is used otherwise.
				PlayerPrefs.SetString("user_id", receiveData["user_id"].ToString());
				PlayerPrefs.Save();
			}
			IDictionary sendData = new Dictionary<string, object>();
			sendData["user_id"] = PlayerPrefs.GetString("user_id");

			ApiRequest userDataRequest = new ApiRequest(ApiConfig.USER_DATA, sendData, CallBackUserData);
			ApiModule.ModuleInstance.SetApiRequest(userDataRequest);
			yield break;
		}

		public IEnumerator CallBackUserData(IDictionary receiveData)
		{
			IDictionary userData = null;
			if (!CommonUtil.IsEmpty(receiveData, "user_data"))
			{
                // Only the first entry of the user_data list is used.
                IList dataList = receiveData["user_data"] as IList;
				userData = dataList[0] as IDictionary;
			}
			// login_count is updated only when the login bonus flag equals 1 and chain_login is
			// present.
			if (!CommonUtil.IsEmpty(userData, "loginbonus_flag") 
                && Convert.ToInt32 (userData["loginbonus_flag"]) == 1 
                && !CommonUtil.IsEmpty(userData, "chain_login"))
			{
				PlayerPrefs.SetInt("login_count", Convert.ToInt32(userData["chain_login"]));
			}

			IDictionary sendUserData = new Dictionary<string, object>();
			sendUserData["token"] = PlayerPrefs.GetString("token");
			sendUserData["id"] = PlayerPrefs.GetString("allevan_id");

			IDictionary sendData = new Dictionary<string, object>();
			sendData["user"] = sendUserData;
			IDictionary sendApiData = new Dictionary<string, object>();
			sendApiData["user_id"] = PlayerPrefs.GetString("user_id");
			sendData["api"] = sendApiData;
			// The transfer code request and the apology distribution request are built without a
			// callback, so their responses are not handled here.
			ApiRequest userLoginRequest = new ApiRequest(ApiConfig.INHERTING_INHERITINGCODE, sendData);
			ApiModule.ModuleInstance.SetApiRequest(userLoginRequest);

			IDictionary apologyApiData = new Dictionary<string, object>();
			apologyApiData["user_id"] = PlayerPrefs.GetString("user_id");
			ApiRequest userDataRequest = new ApiRequest(ApiConfig.APOLOGY_DISTRIBUTION, apologyApiData);
			ApiModule.ModuleInstance.SetApiRequest(userDataRequest);

            // A login bonus flag of 1 together with total_login 1 marks the first-ever login.
            // GameManager is then told this is the first start, and the name popup is opened
            // behind the mask.
            if(userData != null
                && Convert.ToInt32 (userData["loginbonus_flag"]) == 1 
                && Convert.ToInt32 (userData["total_login"]) == 1 )
            {
				Debug.Log("loginbonus_flag:"+Convert.ToInt32 (userData["loginbonus_flag"])+"/"+"total_login:"+Convert.ToInt32 (userData["total_login"]));

				GameManager.Instance._isFirstTimeStart = true;

                _nameEditPopup.SetActive(true);
                WindowBase.WindowAppearanceAnim(_nameEditPopup, null);
                _mask.SetActive(true);


            }

			//ローカル通知セット

			LocalNotificationController.addLocalPush ("おやじを捕獲しに行こう！", 7, 1, 3);
			// The three reminders are scheduled each time this callback runs, with second
			// arguments of 7, 14 and 30.
			LocalNotificationController.addLocalPush ("おやじが寂しがってるから会いに行こう！", 14, 2, 3);
			LocalNotificationController.addLocalPush ("おやじがあなたを待ってるよ！", 30, 3, 3);

			yield break;
		}

		public void NameRegistration()
		{
			// An empty name does nothing, and the popup stays open.
			if(_nameInputField.text != string.Empty && _nameInputField.text != null)
			{
				IDictionary data = new Dictionary<string,object> ();
				data ["user_id"] = PlayerPrefs.GetString ("user_id");
				data ["name"] = _nameInputField.text;
				ApiRequest request = new ApiRequest(ApiConfig.HOME_NAME_CHANGE, data, EditNameCallback);
				ApiModule.ModuleInstance.SetApiRequest(request);
				// Name registration runs outside the login chain, so it starts access itself after
				// queueing the request.
				ApiModule.ModuleInstance.AccessStart();
			}
		}

		/// <summary>
		/// 名前登録のレスポンス
		/// </summary>
		/// <returns></returns>
		public IEnumerator EditNameCallback(IDictionary receiveData)
		{
			// A true name_result closes the popup and the mask. Otherwise the server's error_str
			// is shown, and the popup stays open for another try.
			if (Convert.ToBoolean (receiveData ["name_result"])) {
				WindowBase.WindowDeleteAnim (_nameEditPopup, () => {
					_nameEditPopup.SetActive(false);
					_mask.SetActive(false);
				}, false);
			}
			else {
				CommonUtil.Instance.ShowMsgPop (
					receiveData ["error_str"].ToString (), // パラメータ.メッセージ内容
					35,				// パラメータ.フォントサイズ
					false,			// パラメータ.マルチボタンならtrue
					null,			// パラメータ.Yesボタン押したときのActionデリゲート
					null,			// パラメータ.Noボタン押したときのActionデリゲート
					TextAnchor.MiddleLeft, //パラメータ.文字列表示位置
					null,
					true,
					string.Empty,
					null);
			}
			yield break;
		}


		#endregion

		#region APIメソッド
		public void EnterInheritingCode()
		{
			// Both the ID and the transfer code must be non-empty. Otherwise nothing is sent.
			if(_allevanId.text != null && _allevanId.text != string.Empty && _inheritingCode.text != null && _inheritingCode.text != string.Empty)
			{
				IDictionary sendData = new Dictionary<string, object>();
				sendData["id"] = _allevanId.text;
				sendData["inheritingcode"] = _inheritingCode.text;
				// The uuid token is sent with the transfer request, which links the transferred
				// account to this device.
				sendData["token"] = PlayerPrefs.GetString("uuid");

				IDictionary sendDatas = new Dictionary<string, object>();
				sendDatas["api"] = sendData;
				ApiRequest request = new ApiRequest(ApiConfig.INHERITING_CHECK, sendDatas, InheritingCodeCheck);
				ApiModule.ModuleInstance.SetApiRequest(request);
				ApiModule.ModuleInstance.AccessStart();
			}


		}

		/// <summary>
		/// インサートコールバック
		/// </summary>
		/// <param name="receiveData">Receive data.</param>
		public IEnumerator InheritingCodeCheck(IDictionary receiveData)
		{
			// Success is judged only by the presence of the "allevan" entry in the response.
			if (!CommonUtil.IsEmpty(receiveData, "allevan"))
			{
				// login_count is cleared, and the stored id and token are overwritten with the
				// transferred account's values.
				PlayerPrefs.DeleteKey("login_count");
				var allevanData = receiveData["allevan"] as IDictionary;
				PlayerPrefs.SetString("allevan_id",allevanData["id"].ToString());
				PlayerPrefs.SetString("token",allevanData["token"].ToString());

				CommonUtil.Instance.ShowMsgPop (
					INHERITING_SUC, // パラメータ.メッセージ内容
					35,				// パラメータ.フォントサイズ
					false,			// パラメータ.マルチボタンならtrue
					() => 
					{
						WindowBase.WindowDeleteAnim (inheritingPopUp,null,false);
						// Pressing OK closes the transfer popup and reloads the title scene, so
						// the login chain runs again with the new credentials.
						OnReloadButton();}, // パラメータ.Yesボタン押したときのActionデリゲート
					null,			// パラメータ.Noボタン押したときのActionデリゲート
					TextAnchor.MiddleLeft, //パラメータ.文字列表示位置
					null,
					true,
					INHERITING_SUC_TITLE,
					null);	
			}
			else
			{
				// The message is chosen from INHERITING_ERR by the numeric code. For example, code
				// 301 selects the password error text.
				CommonUtil.Instance.ShowMsgPop (
					INHERITING_ERR[Convert.ToInt32(receiveData["code"])], // パラメータ.メッセージ内容
					35,				// パラメータ.フォントサイズ
					false,			// パラメータ.マルチボタンならtrue
					null,			// パラメータ.Yesボタン押したときのActionデリゲート
					null,			// パラメータ.Noボタン押したときのActionデリゲート
					TextAnchor.MiddleLeft, //パラメータ.文字列表示位置
					null,
					true,
					INHERITING_ERR_TITLE,
					null);
			}
			yield break;
		}


		#endregion




		#region アプリ起動時アップデートポップアップ
		#region アプリアップデート
		/// <summary>
		/// アプリアップデートボタン
		/// </summary>
		private void CreateAppUpdatePopUp()
		{
			// The update prefab is loaded from Resources and parented under this object. Its scale
			// and position are then reset so that it sits centred at its normal size.
			GameObject popupObject = Instantiate(Resources.Load(RESOURCE_APP_UPDATE_POPUP)) as GameObject;
			popupObject.transform.SetParent(transform);
			popupObject.transform.localScale = Vector3.one;
			popupObject.transform.localPosition = Vector3.zero;

			// OKボタン
			Transform buttonTransform = popupObject.transform.FindChild("OKButton");
			Button button = buttonTransform.GetComponent<Button>();

			// Replacing the onClick event drops any listeners that came with the prefab, so the
			// button only opens the store.
			button.onClick = new Button.ButtonClickedEvent();
			button.onClick.AddListener(OnStoreButton);

			// Message変更
			Transform messageTransform = popupObject.transform.FindChild("Message");
			// The prefab's message text is replaced with TEXT_APP_UPDATE.
			messageTransform.GetComponent<Text>().text = TEXT_APP_UPDATE;

			WindowBase.WindowAppearanceAnim (popupObject, null);
		}

		/// <summary>
		/// アプリアップデート押したストアボタン
		/// </summary>
		private void OnStoreButton()
		{
			// Opens the store page. The popup stays open, so the game cannot proceed past the
			// title.
			UnityEngine.Application.OpenURL(CommonConst.STORE_URL);
		}
		#endregion



		/// <summary>
		/// Rsetbutton()
		/// </summary>
		public void OnReloadButton()
		{
			// Reloads the title scene with a 1-second fade. This is used after a successful
			// transfer.
			FadeBase.Instance.FadeInLoadLevel (CommonConst.SCENE_MST[(int)CommonConst.SCENE_NAMES.TITLE],1f); //フェード
		}

		#endregion





		/// <summary>
		/// ゲーム終了フェード
		/// </summary>
		private void TitleDestroy(){
			// The serialized references are cleared before the object is deactivated and
			// destroyed.
			startBtn = null;
			optionBtn = null;
			textVersion = null;
			inheritingPopUp = null;

			base.gameObject.SetActive (false);
			Destroy (base.gameObject);
		}
    }
}
