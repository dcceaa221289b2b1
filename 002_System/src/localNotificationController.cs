/*
 * Schedules and cancels Android local notifications through a Java plugin object, gated by an
 * on/off flag kept in PlayerPrefs. The plugin-calling methods create one static plugin instance on
 * first use and then share it. The flag defaults to 1 (on) whenever it is missing. Turning it on
 * schedules three reminders, and turning it off cancels four notification types, including the
 * stamina-full one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace  System
{
	public class LocalNotificationController : MonoBehaviour
	{

		public const string PREFSKEY_LOCAL_NOTIFICATION_ACTIVE = "local_notification_active";

		public const int LOCAL_NOTIFICATION_STAMINA_FULL = 0;
		public const int LOCAL_NOTIFICATION_FIRST_WEEK = 1;
		public const int LOCAL_NOTIFICATION_SECOND_WEEK = 2;
		public const int LOCAL_NOTIFICATION_THIRD_WEEK = 3;

		//アンドロイドのカレンダー。
		public const int ANDROID_CALENDAR_SECOND = 0;
		public const int ANDROID_CALENDAR_MINUTE = 1;
		public const int ANDROID_CALENDAR_HOUR = 2;
		public const int ANDROID_CALENDAR_DAY_OF_MONTH = 3;

        static AndroidJavaObject m_plugin = null;

        /// <summary>
        /// Only a stored 0 stops scheduling; any other value lets the call go on. A missing flag is
        /// first written as 1, so the very first call schedules.
        /// </summary>
        public static void addLocalPush(string context, int time , int notificationType , int dateType)
        {
			//まだ値がセットされていなかった場合は有効に。
			if (!PlayerPrefs.HasKey(PREFSKEY_LOCAL_NOTIFICATION_ACTIVE))
			{
				PlayerPrefs.SetInt (PREFSKEY_LOCAL_NOTIFICATION_ACTIVE, 1);
			}

			if (PlayerPrefs.GetInt (PREFSKEY_LOCAL_NOTIFICATION_ACTIVE) == 0) {
				//ローカル通知が無効なので何もしない。
				return;
			}

            // The object created here is reused by cancelLocalPush and setAppActivity, so the Java
            // class is only instantiated once per run.
            if (m_plugin == null)
            {
                m_plugin = new AndroidJavaObject("com.allevan.localnotification.localNotification");
            }
            if (m_plugin != null)
            {
                m_plugin.Call("sendNotification", context, time, notificationType, dateType);
            }
        }

        //Push通知をキャンセルします。
        public static void cancelLocalPush(int notificationType)
        {
            if (m_plugin == null)
            {
                m_plugin = new AndroidJavaObject("com.allevan.localnotification.localNotification");
            }
            if (m_plugin != null)
            {
                m_plugin.Call("cancelLocalNotification",notificationType);
            }
        }

		//アプリが起動中に通知が来たとき、通知用の音を出さないようにするためのメソッド。
		public static void setAppActivity(bool isActive)
		{
			if (m_plugin == null)
			{
				m_plugin = new AndroidJavaObject("com.allevan.localnotification.localNotification");
			}
			if (m_plugin != null)
			{
				//appActiveフラグをisActiveに合わせる。
				m_plugin.Call ("setActiveApp", isActive);
			}
		}

		/// <summary>
		/// Only 1 takes the scheduling branch; any other value, such as 0 or 2, is stored and
		/// cancels all four types.
		/// </summary>
		public static void swichLocalNotification(int isActive)
		{
			//ローカルプッシュのスイッチを入れたり切ったりするメソッド。
			PlayerPrefs.SetInt(PREFSKEY_LOCAL_NOTIFICATION_ACTIVE, isActive);
			//スイッチを入れた場合はローカル通知を登録。
			if (isActive == 1) {
				// The flag was just stored as 1, so each addLocalPush passes its check. The times
				// 7, 14 and 30 are passed with the day-of-month calendar constant.
				addLocalPush("おやじを捕獲しに行こう！", 7, LOCAL_NOTIFICATION_FIRST_WEEK, ANDROID_CALENDAR_DAY_OF_MONTH);
				addLocalPush("おやじが寂しがってるから会いに行こう！", 7 * 2, LOCAL_NOTIFICATION_SECOND_WEEK, ANDROID_CALENDAR_DAY_OF_MONTH);
				addLocalPush("おやじがあなたを待ってるよ！", 30, LOCAL_NOTIFICATION_THIRD_WEEK, ANDROID_CALENDAR_DAY_OF_MONTH);
			}else{
				//ローカル通知をすべてキャンセルする。
				cancelLocalPush(LOCAL_NOTIFICATION_STAMINA_FULL);
				cancelLocalPush(LOCAL_NOTIFICATION_FIRST_WEEK);
				cancelLocalPush(LOCAL_NOTIFICATION_SECOND_WEEK);
				cancelLocalPush(LOCAL_NOTIFICATION_THIRD_WEEK);
			}
		}

		/// <summary>
		/// A missing key is written as 1 before being read back, so this call also persists the
		/// default.
		/// </summary>
		public static int getActiveLocalNotification(){
			//ローカルプッシュのスイッチが入っているかどうかのフラグを返します。
			if (PlayerPrefs.HasKey(PREFSKEY_LOCAL_NOTIFICATION_ACTIVE))
			{
				return PlayerPrefs.GetInt (PREFSKEY_LOCAL_NOTIFICATION_ACTIVE);
			}else{
				PlayerPrefs.SetInt (PREFSKEY_LOCAL_NOTIFICATION_ACTIVE, 1);
				return PlayerPrefs.GetInt(PREFSKEY_LOCAL_NOTIFICATION_ACTIVE);
			}
		}

		/// <summary>
		/// The body is empty, so calling it has no effect.
		/// </summary>
		public static void SortLocalNotification()
		{
		}
	}
}
