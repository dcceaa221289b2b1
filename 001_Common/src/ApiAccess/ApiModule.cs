using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Common;

namespace ApiAccess
{
	/// <summary>
	/// One call of the game API: the URL, the POST form data and the coroutine that reads the reply.
	/// </summary>
	public class ApiRequest
	{
		public delegate IEnumerator CallBackFunction(IDictionary receiveData);

		public string				url;
		public IDictionary			data;
		public CallBackFunction		callBack;

		public ApiRequest(string url, IDictionary data, CallBackFunction callBack = null)
		{
			this.url		= url;
			this.data		= data;
			this.callBack	= callBack;
		}

		public ApiRequest(string url, CallBackFunction callBack) : this(url, null, callBack)
		{
		}
	}

	/// <summary>
	/// Sends the queued requests one after another as POST forms, parses each JSON reply and runs
	/// the request's callback as a coroutine before the next request. A failed request stays at the
	/// head of the queue and the error popup offers a retry or the return to title.
	/// </summary>
	public class ApiModule : MonoBehaviour
	{
		private static ApiModule		instance	= null;
		private Queue<ApiRequest>		requests	= new Queue<ApiRequest>();
		private bool					isAccess	= false;
		private GameObject				errorPopUp;
		// Seconds without progress (frame time, as ResourceDownloader counts it) before a request times out.
		private const float				TIME_OUT	= 10f;

		public static ApiModule ModuleInstance
		{
			get
			{
				if (null == instance)
				{
					GameObject module	= new GameObject("ApiModule");
					instance			= module.AddComponent<ApiModule>();
					DontDestroyOnLoad(module);
				}
				return instance;
			}
		}

		public void SetApiRequest(ApiRequest request)
		{
			requests.Enqueue(request);
		}

		public void AccessStart(ApiRequest request)
		{
			SetApiRequest(request);
			AccessStart();
		}

		public void AccessStart()
		{
			if (!isAccess)
			{
				isAccess = true;
				StartCoroutine(Access());
			}
		}

		private IEnumerator Access()
		{
			// Requests queued by a callback are sent by this same loop.
			while (0 < requests.Count)
			{
				ApiRequest request	= requests.Peek();
				WWWForm form		= new WWWForm();
				if (null != request.data)
				{
					foreach (DictionaryEntry entry in request.data)
					{
						form.AddField(entry.Key.ToString(), FormValue(entry.Value));
					}
				}
				WWW www				= new WWW(request.url, form);
				bool isTimeOut		= false;
				float timer			= 0f;
				float progress		= 0f;
				while (!www.isDone)
				{
					yield return null;
					if (www.progress > progress)
					{
						progress	= www.progress;
						timer		= 0f;
					}
					else
					{
						timer		+= Time.unscaledDeltaTime;
					}
					if (!www.isDone && TIME_OUT < timer)
					{
						isTimeOut	= true;
						break;
					}
				}

				if (isTimeOut || null != www.error)
				{
					// No reply in time is a timeout. Else the error text begins with the status code
					// ("404 Not Found"); text without one is a network failure.
					int code = (int)ApiConfig.ResponseCode.TIME_OUT;
					if (!isTimeOut && !int.TryParse(www.error.Split(' ')[0].Replace(":", string.Empty), out code))
					{
						code = (int)ApiConfig.ResponseCode.NETWORK_ERROR;
					}
					Debug.Log("api error:" + request.url + " " + www.error);
					isAccess = false;
					CreateErrorPopUp(ApiConfig.ConvertToResponseCode(code), code);
					yield break;
				}

				requests.Dequeue();
				IDictionary receiveData = MiniJSON.Json.Deserialize(www.text) as IDictionary;
				if (null != request.callBack)
				{
					yield return StartCoroutine(request.callBack(receiveData));
				}
			}
			isAccess = false;
		}

		private static string FormValue(object value)
		{
			if (value is string)
			{
				return (string)value;
			}
			if (value is IDictionary || value is IList)
			{
				return MiniJSON.Json.Serialize(value);
			}
			if (value is bool)
			{
				return (bool)value ? "true" : "false";
			}
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		private void CreateErrorPopUp(ApiConfig.ResponseCode responseCode, int code)
		{
			if (null == errorPopUp)
			{
				errorPopUp							= Instantiate(Resources.Load("Prefab/UI/Common/Popup/ApiErrorPopUp")) as GameObject;
				errorPopUp.transform.SetParent(GameObject.Find("UI").transform);
				errorPopUp.transform.localScale		= Vector3.one;
				errorPopUp.transform.localPosition	= Vector3.zero;
			}
			else
			{
				errorPopUp.SetActive(true);
			}

			Transform buttonContainer	= errorPopUp.transform.FindChild("ButtonContainer");
			Transform buttonRetry		= buttonContainer.FindChild("ButtonRetry");
			Transform buttonLoadTitle	= buttonContainer.FindChild("ButtonLoadTitle");

			// Maintenance and app-version errors offer only the return to title.
			bool isRetry = ApiConfig.ResponseCode.SEVER_MAINTENANCE != responseCode && ApiConfig.ResponseCode.APP_VERSION_ERROR != responseCode;
			buttonRetry.gameObject.SetActive(isRetry);
			Button button		= buttonRetry.GetComponent<Button>();
			button.onClick		= new Button.ButtonClickedEvent();
			button.onClick.AddListener(OnRetry);
			button				= buttonLoadTitle.GetComponent<Button>();
			button.onClick		= new Button.ButtonClickedEvent();
			button.onClick.AddListener(OnLoadTitle);

			errorPopUp.transform.FindChild("ErrorCode").GetComponent<Text>().text	= "Error Code : " + code;
			errorPopUp.transform.FindChild("Message").GetComponent<Text>().text	= ApiConfig.ErrorMessage.GetMessage(responseCode);

			PopUpController.OpenPopUp(errorPopUp);
		}

		private void OnRetry()
		{
			PopUpController.ClosePopUp(errorPopUp);
			AccessStart();
		}

		private void OnLoadTitle()
		{
			requests.Clear();
			SceneManager.LoadScene(CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.TITLE]);
		}

		/// <summary>
		/// RSA (PKCS#1 v1.5) with the server's public key, as Base64.
		/// </summary>
		public static string Encrypt(string text)
		{
			using (RSA rsa = RSA.Create())
			{
				rsa.ImportFromPem(ApiConfig.ENCRYPTION_KEY);
				return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(text), RSAEncryptionPadding.Pkcs1));
			}
		}

		/// <summary>
		/// Unix time in seconds.
		/// </summary>
		public long FromDateTime(DateTime dateTime)
		{
			return (long)(dateTime.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
		}
	}
}
