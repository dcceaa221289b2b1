/*
 * Maps raw numeric result codes to the ResponseCode enum, maps that enum to fixed Japanese display
 * messages, and builds the server endpoint URLs. The two lookups chain: the output of
 * ConvertToResponseCode is the input of ErrorMessage.GetMessage. Their switches are separate, so a
 * code added to one must also be added to the other. Each endpoint property is computed on every
 * read by appending a fixed name to one of two base domains. Each base domain comes from an
 * environment variable when it is set and from a built-in default otherwise. The only stored state
 * is constants and the mutable CERTIFICATION string.
 */
namespace ApiAccess
{
	/// <summary>
	/// Static class, so it needs no instance or setup, and any member can be read at any point in
	/// startup.
	/// </summary>
	public static class ApiConfig
	{
        #region コード変換

		/// <summary>
		/// リザルトコード変換
		///
		/// </summary>
		public enum ResponseCode : int
		{
            // 成功
            NORMAL = 200,
            // メンテナンス中
            SEVER_MAINTENANCE = 112,
            // 不正リクエスト
            INVALID_DATA = 400,
            // URLが不正
            API_NOT_FOUND = 404,
            // 認証エラー
            ERROR_AUTHENTICATION = 401,
            // アプリケーションバージョンエラー
            APP_VERSION_ERROR = 426,
            // サーバーエラー
            SEVER_ERROR = 500,
			// ネットワークエラー
			NETWORK_ERROR = 996,
			// HASHエラー
			HASH_ERROR = 997 ,
			// TIMEOUTエラー
			TIME_OUT = 998 ,
            // その他の通信エラー
			OTHER_ERROR = 999 ,
		}

		/// <summary>
		/// リザルトコードからレスポンスコードへの変換
		///
		/// </summary>
		/// <returns>ResponseCode Type</returns>
		/// 
		public static ResponseCode ConvertToResponseCode(int code)
		{
			// This starting value never reaches the return, because the switch below has a default
			// and every branch assigns result.
			var result = ResponseCode.NORMAL;

			// Only the exact values 200, 400, 404, 401, 426, 500, 112, 996, 997 and 998 map to
			// their own members. The order of the cases does not matter, so 112 sitting after 500
			// changes nothing.
			switch(code)
			{
				case 200:
					result = ResponseCode.NORMAL;
					break;
				
				case 400:
					result = ResponseCode.INVALID_DATA;
					break;
				
				case 404:
					result = ResponseCode.API_NOT_FOUND;
					break;
				
				case 401:
					result = ResponseCode.ERROR_AUTHENTICATION;
					break;
				
				case 426:
                    result = ResponseCode.APP_VERSION_ERROR;
                    break;
				
				case 500:
					result = ResponseCode.SEVER_ERROR;
					break;

                case 112:
					result = ResponseCode.SEVER_MAINTENANCE;
					break;

				case 996:
					result = ResponseCode.NETWORK_ERROR;
					break;
					
				case 997:
					result = ResponseCode.HASH_ERROR;
					break;

				case 998:
					result = ResponseCode.TIME_OUT;
					break;

				// Any other integer ends here. For example, 403, 503, 0 or a negative value all
				// become OTHER_ERROR, and so does 999, which matches the OTHER_ERROR value but has
				// no case of its own.
				default:
					result = ResponseCode.OTHER_ERROR;
					break;
			}

			return result;
		}

        #endregion

		/// <summary>
		/// Nested in ApiConfig so its bare names can refer to the message constants below. Inside
		/// this class, API_NOT_FOUND and similar names mean the strings, while the enum members
		/// need the ResponseCode prefix.
		/// </summary>
		public class ErrorMessage
		{
			/// <summary>
			/// オブジェクトのステータスをコードに適切な文字列に変換する
			/// 
			/// </summary>
			/// <returns>The message.</returns>
			/// <param name="code">Code.</param>
			public static string GetMessage(ResponseCode code)
			{
				// Overwritten on every path through the switch, so the empty string is never
				// returned.
				string result = string.Empty;
				
				// NORMAL has no case here, so both NORMAL and OTHER_ERROR reach the default and
				// return the OTHER_ERROR text.
				switch(code)
				{
                    // URLが不正
					case ResponseCode.API_NOT_FOUND:
						// Unqualified, so this is ErrorMessage.API_NOT_FOUND, the string constant,
						// not the enum member in the case label.
						result = API_NOT_FOUND;
						break;
                    // 認証エラー
					case ResponseCode.ERROR_AUTHENTICATION:
						result = ERROR_AUTHENTICATION;
						break;
                    // 送信データが不正
					case ResponseCode.INVALID_DATA:
						result = INVALID_DATA;
						break;
                    // アプリバージョンエラー
					case ResponseCode.APP_VERSION_ERROR:
                        result = APP_VERSION_ERROR;
                        break;

					// Server errors from the 500 status reach this case through
					// ConvertToResponseCode; other 5xx statuses go to the default instead.
					case ResponseCode.SEVER_ERROR:
						result = SEVER_ERROR;
						break;

                    // メンテナンス中です
					case ResponseCode.SEVER_MAINTENANCE:
                        // Code 112 is not an HTTP status. ConvertToResponseCode passes it through
                        // like the others, so the caller decides where it comes from.
                        result = SEVER_MAINTENANCE;
                        break;

					case ResponseCode.NETWORK_ERROR:
						result = NETWORK_ERROR;
						break;
						
					case ResponseCode.HASH_ERROR:
						result = HASH_ERROR;
						break;

					case ResponseCode.TIME_OUT:
						result = TIME_OUT;
						break;

					default:
						result = OTHER_ERROR;
						break;
				}
				
				return result;
			}

            #region エラーメッセージ

			// サーバー関係
			public const string INVALID_DATA		= "送信データが不正です";
			/// <summary>
			/// These are const fields, so their values are copied into any assembly that reads them
			/// at compile time. An edit here shows up there only after that assembly is rebuilt.
			/// </summary>
			public const string API_NOT_FOUND 		= "URLが不正です。";
			public const string ERROR_AUTHENTICATION 	= "認証エラー";
            /// <summary>
            /// The embedded \n makes this message show on two lines wherever the text is drawn
            /// without further formatting.
            /// </summary>
            public const string APP_VERSION_ERROR           = "アプリバージョンエラー\nアプリを更新してください。";
			public const string SEVER_ERROR		= "サーバーエラー";
            public const string SEVER_MAINTENANCE   = "メンテナンス中です。";
			// ローカルネットワーク関係
			public const string NETWORK_ERROR 		= "ネットワークに繋がっていません。";
			/// <summary>
			/// HASH_ERROR, TIME_OUT and NETWORK_ERROR carry the codes 996 to 998, which
			/// ConvertToResponseCode accepts like server codes. The caller that detects these local
			/// failures has to supply the number.
			/// </summary>
			public const string HASH_ERROR			= "受信データが不正です。";
			public const string TIME_OUT				= "タイムアウトエラー";
			// 不明
			public const string OTHER_ERROR 		= "通信エラー";

            #endregion
		}
		
		/// <summary>
		/// 暗号化キー
		/// </summary>
		public const string ENCRYPTION_KEY 		="-----BEGIN PUBLIC KEY-----MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA2GgI5mOPl2mMq0SLyooUBvFJYrafLisPG38xhT/mpI7VBNBSIJJZSMgbFoGRIaWqlWnTTL93Y3nFJSSl0wKRvz5oxz96GxmJQet5Rs34xxZ58iws/w8O6YkQ21X5BMOmqIgXnY6x8hCc9rEpHYNBUcCwdTfTyU/+gvezAOrY82miLBfFY+xPJg/rYrnr/WXC2lNspE9o8l+oo4GBOE4TvT4yh7oMB0sFWkLsuhPzg5iIhBPgC6xctTBhVr6POHUNjHs/ZBMV0fM5werX2OMS3P16aVIYozuqz7i8ogP9U1saQZbHu37KtWvYJXSiQFems5w/WmH4RLc01d+xDFZ3VQIDAQAB-----END PUBLIC KEY-----";

        /// <summary>
        /// 証明書
        /// </summary>
        public static string CERTIFICATION = "4";

		/// <summary>
		/// エラーエクセプション名
		/// </summary>
		/// <value>The exception network.</value>
		public static string EXCEPTION_NETWORK{ get { return "UnknownHostException"; } }

        // 本番用
        public static bool IsTest { get { return false; } }
        /// <summary>
        /// Both flags return a literal false on every read. Any behaviour gated on them stays off
        /// until this getter is edited.
        /// </summary>
        public static bool IsDebug { get { return false; } }

		/// <summary>
		/// ターミナル
		/// </summary>
		/// <value>The terminal.</value>
		public static int TERMINAL { get { return 2; } }		// ターミナル（2)

		/// <summary>
		/// Goes with TERMINAL above, which returns 2. Change both together so the numeric and named
		/// terminal values agree.
		/// </summary>
		public static string TERMINAL_NAME { get { return "Android"; } } // ターミナル（端末の種類）

		/// <summary>
		/// アプリケーションコード
		/// </summary>
		/// <value>The application identifier.</value>
		public static int APPLICATION_ID { get { return 3; } }	// オヤジ！のアプリケーションID


        #region URL
		// -------------------------------------------------
		// ドメイン
		// -------------------------------------------------
		public static string ALLEVAN_API_DOMAIN { get { return System.Environment.GetEnvironmentVariable("ALLEVAN_API_DOMAIN") ?? "https://www.account-service.example/id/api/"; } }
		
		// ログイン
		public static string ALLEVAN_LOGIN { get { return ALLEVAN_API_DOMAIN + "account_login"; } }
		/// <summary>
		/// The account endpoints are appended to ALLEVAN_API_DOMAIN with no separator, so that base
		/// must end with a slash. For example, base "X/api/" plus "account_register" gives
		/// "X/api/account_register".
		/// </summary>
		public static string ALLEVAN_ACCOUNT_REGISTER { get { return ALLEVAN_API_DOMAIN + "account_register"; } }
		public static string ALLEVAN_ACCOUNT_START { get { return ALLEVAN_API_DOMAIN + "account_start"; } }

		// -------------------------------------------------
		// ドメイン
		// -------------------------------------------------
		public static string OYAJI_API_DOMAIN
		{
			// Recomputed on every access rather than cached, so changing the environment variable
			// at run time moves every endpoint built from it on their next read.
			get
			{
				// The ?? operator only replaces null, so a variable that is set but empty is used
				// as is. The default is taken only when the variable is absent.
				return System.Environment.GetEnvironmentVariable("OYAJI_API_DOMAIN") ?? "https://www.game-server.example/game2/api/";
			}
		}

		// システム
		public static string SYSTEM_APP_VERSION { get { return OYAJI_API_DOMAIN + "system_appver"; } }		// アプリバーションAPI
		/// <summary>
		/// Each getter concatenates a new string on every call. Callers that hit an endpoint in a
		/// loop may want to read it once.
		/// </summary>
		public static string APOLOGY_DISTRIBUTION { get { return OYAJI_API_DOMAIN + "userdata_apologydistribution"; } } // お詫び配布	
		public static string RES_HOT_UPDATE { get { return OYAJI_API_DOMAIN + "res_hotupdate"; } }   // 管理画面のリソース

		/// <summary>
		/// Unlike its neighbours, this and the next endpoint use the account domain, so overriding
		/// OYAJI_API_DOMAIN does not move them.
		/// </summary>
		public static string INHERITING_CHECK { get { return ALLEVAN_API_DOMAIN + "inheriting_check"; } }
		public static string INHERTING_INHERITINGCODE { get { return ALLEVAN_API_DOMAIN + "inheriting_code"; } }// 引き継ぎコード発行

        // ユーザーステータス
		public static string USER_DATA { get { return OYAJI_API_DOMAIN + "userdata_userdata"; } }	// ユーザデータ
		/// <summary>
		/// The tutorial and tutorial-progress endpoints are separate paths; only the string decides
		/// which server script is called.
		/// </summary>
		public static string USER_DATA_TUTORIAL { get { return OYAJI_API_DOMAIN + "userdata_tutorial"; } }	// チュートリアル
		public static string USER_DATA_TUTORIAL_FLAG { get { return OYAJI_API_DOMAIN + "userdata_tutorialflag"; } }	// チュートリアルの進行度
		public static string USER_DATA_REGIST_USER { get { return OYAJI_API_DOMAIN + "userdata_registuser"; } }	// ユーザ登録 - userdata_registuser.php

		public static string ETC_SEND_ARTICLE { get { return OYAJI_API_DOMAIN + "etc_sendarticle"; } }		// お問い合わせ送信 - etc_sendarticle.php
		public static string MAIN_SEND_USED_SPECIAL_ITEM { get { return OYAJI_API_DOMAIN + "main_sendusedspecialitem"; } }	// 使用した特殊アイテム送信 - main_sendusedspecialitem.php
		/// <summary>
		/// The provisional purchase, its cancel, and SHOP_BUY_GIRLY below are three distinct
		/// endpoints built from the same base domain.
		/// </summary>
		public static string SHOP_BUY_GIRLY_TMP { get { return OYAJI_API_DOMAIN + "shop_buygirlytmp"; } }	// 仮購買 - shop_buygirlytmp.php
		public static string SHOP_BUY_GIRLY_TMP_CANCEL { get { return OYAJI_API_DOMAIN + "shop_buygirlytmpcancel"; } }	// キャンセル - shop_buygirlytmpcancel.php
		public static string SHOP_BUY_GIRLY { get { return OYAJI_API_DOMAIN + "shop_buygirly"; } }

		// ユーザー管理
		public static string USER_LOGIN { get { return OYAJI_API_DOMAIN + "user_login"; } }						// ユーザーログイン

		// ランキング
		public static string RANKING_DATA { get { return OYAJI_API_DOMAIN + "ranking_rankingdata"; } }				// ランキングデータ - ranking_rankingdata.php
	    /// <summary>
	    /// The event variant differs from RANKING_DATA only in its path name; both share the game
	    /// domain.
	    /// </summary>
	    public static string EVENT_RANKING_DATA { get { return OYAJI_API_DOMAIN + "ranking_eventrankingdata"; } }

		// ホーム
		public static string HOME_DATA { get { return OYAJI_API_DOMAIN + "home_homedata"; } }				    // ホーム画面 - home_homedata.php
		public static string HOME_INTERIOR_CHANGE { get { return OYAJI_API_DOMAIN + "home_homeinteriorchange"; } }			// インテリア着せ替え - home_homeinteriorchange.php
		public static string ARRANGE_PUT_OYAJI { get { return OYAJI_API_DOMAIN + "arrange_putoyaji"; } }			    // 配置要員配置 - arrange_putoyaji.php
		public static string ARRANGE_ITEMGRANT { get { return OYAJI_API_DOMAIN + "arrange_itemgrant"; } }				// 報酬配布 - arrange_itemgrant.php
		/// <summary>
		/// The property prefix does not always match the path: HOME_NAME_CHANGE calls
		/// userdata_usernamechange, and ARRANGE_DOWN_NEW_FLAG below calls array_downnewflag. Search
		/// by path string when tracing a server call.
		/// </summary>
		public static string HOME_NAME_CHANGE { get { return OYAJI_API_DOMAIN + "userdata_usernamechange"; } }			// ユーザ名変更 - userdata_usernamechange.php
		public static string ARRANGE_DOWN_NEW_FLAG { get { return OYAJI_API_DOMAIN + "array_downnewflag"; } }				// 報酬取得フラグ送信 - array_downnewflag.php

	    /// <summary>
	    /// This and the next endpoint pair with ARRANGE_PUT_OYAJI above.
	    /// </summary>
	    public static string ARRANGE_OUT_OYAJI { get { return OYAJI_API_DOMAIN + "arrange_outoyaji"; } }				// メンバー外し - arrange_outoyaji.php
		public static string ARRANGE_OYAJI_LIST { get { return OYAJI_API_DOMAIN + "arrange_oyajilist"; } }				// メンバー一覧取得 - arrange_oyajilist.php
		public static string ETC_ADSREWARD { get { return OYAJI_API_DOMAIN + "etc_adsreward"; } }		   			// 動画視聴完了API - etc_adsreward.php

		// マップ
		public static string ALL_MAP_MAP_DATA { get { return OYAJI_API_DOMAIN + "allmap_mapdata"; } }

		// ゲーム
		public static string MAIN_MAIN_STAMINA { get { return OYAJI_API_DOMAIN + "main_maingamestamina"; } }			// メインゲーム開始スタミナ
		/// <summary>
		/// Main and event stamina, stage data and result endpoints come in parallel pairs. Each
		/// event path adds "event" to the matching main path.
		/// </summary>
		public static string MAIN_EVENT_MAIN_STAMINA { get { return OYAJI_API_DOMAIN + "main_eventmaingamestamina"; } }		// イベント開始スタミナ

        public static string MAIN_MAIN_GAME_DATA { get { return OYAJI_API_DOMAIN + "main_maingamedata"; } }				// メインゲームステージ情報 - main_maingamedata.php
        public static string MAIN_EVENT_MAIN_GAME_DATA { get { return OYAJI_API_DOMAIN + "main_eventmaingamedata"; } }          // イベントステージ情報 - main_eventmaingamedata.php

        /// <summary>
        /// The path is result_results; the property name alone does not give it.
        /// </summary>
        public static string RESULT_RESULT_DATA { get { return OYAJI_API_DOMAIN + "result_results"; } }					// メインゲーム使用アイテム情報 - result_results.php
        public static string RESULT_EVENT_RESULT_DATA { get { return OYAJI_API_DOMAIN + "result_eventresults"; } }				// イベント使用アイテム情報 - result_eventresults.php


		// ミッション
		public static string MISSION_MISSION_DATA { get { return OYAJI_API_DOMAIN + "mission_missiondata"; } }				// メインゲームミッション情報取得 - mission_missiondata.php
		public static string MISSION_NEW_MISSION_DATA { get { return OYAJI_API_DOMAIN + "mission_newmissiondata"; } }			// ニューミッション情報取得 - mission_newmissiondata.php
		public static string MISSION_EVENT_MISSION_DATA { get { return OYAJI_API_DOMAIN + "mission_eventmissiondata"; } }		// クエストミッション情報取得 - mission_eventmissiondata.php
		/// <summary>
		/// Despite the MISSION_ prefix, the two deck properties call deck_ paths, and
		/// MISSION_DOWN_NEW_FLAG calls update_downnewflag.
		/// </summary>
		public static string MISSION_DECK_DATA { get { return OYAJI_API_DOMAIN + "deck_deckdata"; } }					// デッキ編成情報取得 - deck_deckdata.php
		public static string MISSION_DECK_UPDATE { get { return OYAJI_API_DOMAIN + "deck_deckupdate"; } }					// デッキ編成情報変更 - deck_deckupdate.php
		public static string MISSION_MISSION_REWARD { get { return OYAJI_API_DOMAIN + "mission_missionreward"; } }			// ミッション報酬 - mission_missionreward.php
		public static string MISSION_NEW_MISSION_REWARD { get { return OYAJI_API_DOMAIN + "mission_newmissionreward"; } }		// ニューミッション報酬 - mission_newmissionreward.php
		public static string MISSION_EVENT_MISSION_REWARD { get { return OYAJI_API_DOMAIN + "mission_eventmissionreward"; } }	// クエストミッション報酬 - mission_eventmissionreward.php
        public static string MISSION_DOWN_NEW_FLAG { get { return OYAJI_API_DOMAIN + "update_downnewflag"; } }	// 取得フラグを送信する - update_downnewflag.php

        // ショップ
		public static string SHOP_SHOP_DATA { get { return OYAJI_API_DOMAIN + "shop_shopdata"; } }					// ショップ商品情報 - shop_shopdata.php
		public static string SHOP_BUY_DATA { get { return OYAJI_API_DOMAIN + "shop_buydata"; } }					// ショップ購入処理 - shop_buydata.php
        /// <summary>
        /// Lists the in-app purchase products that the SHOP_BUY_GIRLY endpoints above act on.
        /// </summary>
        public static string SHOP_GIRLY_PRODUCT_LIST { get { return OYAJI_API_DOMAIN + "shop_girlyproductlist"; } }			// アプリ内課金（GIRLY）の商品一覧 - shop_girlyproductlist.php

        // パズル1
        public static string PUZZLE_SHOP_DATA { get { return OYAJI_API_DOMAIN + "puzzle_shopdata"; } }                 // ショップリストデータ - puzzle_shopdata.php
        /// <summary>
        /// A separate shop from SHOP_SHOP_DATA and SHOP_BUY_DATA, served by puzzle_ paths.
        /// </summary>
        public static string PUZZLE_SHOP_PURCHASE_PROCESS { get { return OYAJI_API_DOMAIN + "puzzle_shoppurchaseprocess"; } }	// 購入処理 - puzzle_shoppurchaseprocess.php

        // プレゼントボックス
        public static string PRESENT_PRESENT_LIST { get { return OYAJI_API_DOMAIN + "present_presentlist"; } }				// プレゼントボックス一覧取得 - present_presentlist.php
        /// <summary>
        /// The single receive and the bulk receive are different paths: present_presentflag and
        /// present_presentallget.
        /// </summary>
        public static string PRESENT_PRESENT_RECEIVE { get { return OYAJI_API_DOMAIN + "present_presentflag"; } }				// プレゼント受け取り - present_presentflag.php
        public static string PRESENT_PRESENT_ALL_RECEIVE { get { return OYAJI_API_DOMAIN + "present_presentallget"; } }			// プレゼント一括受け取り - present_presentallget.php

		// イベントランキング
		public static string ETC_REGISTEVENTRANKING { get { return OYAJI_API_DOMAIN + "etc_registeventranking"; } }

        // パズル
		public static string PUZZLE_ORB_LIST { get { return OYAJI_API_DOMAIN + "puzzle_orblist"; } }
		/// <summary>
		/// ORB_ORGANIZATION reads the arrangement and ORB_ORGANIZATION_UPDATE writes it. Both names
		/// lack the PUZZLE_ prefix, but their paths still start with puzzle_.
		/// </summary>
		public static string ORB_ORGANIZATION { get { return OYAJI_API_DOMAIN + "puzzle_orborganization"; } }
		public static string ORB_ORGANIZATION_UPDATE { get { return OYAJI_API_DOMAIN + "puzzle_orborganizationupdate"; } }
		public static string PUZZLE_VARIOUS_ITEM_LIST { get { return OYAJI_API_DOMAIN + "puzzle_variousitemlist"; } }
		public static string PUZZLE_MAINGAME { get { return OYAJI_API_DOMAIN + "puzzle_maingame"; } }
		public static string PUZZLE_MAINGAME_CONSUMPTION { get { return OYAJI_API_DOMAIN + "puzzle_maingameconsumption"; } }
		public static string PUZZLE_RESULTS { get { return OYAJI_API_DOMAIN + "puzzle_results"; } }
		public static string PUZZLE_USER_DATA_CHECK { get { return OYAJI_API_DOMAIN + "puzzle_userdatacheck"; } }
		public static string PUZZLE_RANKING { get { return OYAJI_API_DOMAIN + "puzzle_ranking"; } }
        /// <summary>
        /// Grouped with the puzzle endpoints, but its path begins with border_, not puzzle_.
        /// </summary>
        public static string BORDER_ACHIEVEMENT_REWARD { get { return OYAJI_API_DOMAIN + "border_achievementreward"; } }
		public static string PUZZLE_GACHA { get { return OYAJI_API_DOMAIN + "puzzle_gacha"; } }
		/// <summary>
		/// Last endpoint; as with the rest, its full URL depends on OYAJI_API_DOMAIN at the moment
		/// it is read.
		/// </summary>
		public static string PUZZLE_ORB_INFO { get { return OYAJI_API_DOMAIN + "puzzle_orbinfo"; } }

        #endregion
    }
}
