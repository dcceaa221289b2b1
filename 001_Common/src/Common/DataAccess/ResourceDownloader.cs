/*
 * Downloads queued resources one at a time through a singleton component that survives scene
 * loads, checks each against its SHA-256 hash and writes it to local storage. Callers register
 * lists per resource type with SetDownloadList and then call DownloadStart. ResourceListDownload
 * walks the lists and runs ResourceDownload, then Write, then the optional updateCallBack for each
 * entry, and each step reports failure through the entry's errorCode. On the first failure it
 * removes the entries counted as complete from the front of that list, shows an error popup and
 * stops; the popup's retry button calls DownloadStart again over what is left. After all lists
 * have been walked, the component clears the singleton and destroys its own GameObject.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Common.DataAccess
{
	using ApiAccess;

    public class ResourceDownloader : MonoBehaviour
    {
		/// <summary>
		/// Name of the GameObject that Instance searches for and creates, so a downloader already
		/// in the scene is reused instead of a second one being made.
		/// </summary>
		public const string MY_NAME = "ResourceDownloader";

		/// <summary>
		/// Coroutine run after each entry is downloaded and written; ResourceListDownload waits for
		/// it to finish before it moves to the next entry.
		/// </summary>
		public delegate IEnumerator UpdateCallBack(ResourceInfomation info);

		/// <summary>
		/// Cached singleton; it is set back to null whenever the component destroys itself, so the
		/// next Instance access finds or builds a fresh one.
		/// </summary>
		private static ResourceDownloader	instance		= null;
		/// <summary>
		/// Request headers sent with every download; built in Awake, so they exist before any
		/// download coroutine can start.
		/// </summary>
		private Dictionary<string, string>	header;
		/// <summary>
		/// Created on the first error and reactivated for later ones; destroyed together with the
		/// downloader in OnDestroy.
		/// </summary>
		private GameObject					errorPopUp;

		/// <summary>
		/// Seconds with no rise in progress before a download is abandoned; counted in unscaled
		/// time, so a changed time scale does not stretch it.
		/// </summary>
		private int			TIME_OUT			= 10;
		/// <summary>
		/// Number of read and write passes Write makes on a non-CSV file before it yields a frame.
		/// </summary>
		private int			LOOP_PER_FRAME		= 100;

		/// <summary>
		/// The popup stops offering retry once an entry's tryCount reaches this value. Example:
		/// tryCount rises before each attempt, so the fourth failure of the same entry shows only
		/// the title button.
		/// </summary>
		private int			LIMIT_TRY			= 4;

		/// <summary>
		/// Popup texts: the retry prompt, the return-to-title notice, and the prefix placed before
		/// the numeric error code.
		/// </summary>
		private string		TEXT_RETRY			= "もう一度通信しますか？";
		private string		TEXT_LIMIT			= "タイトルへ戻ります";
		private string		TEXT_ERROR_CODE		= "Error Code : ";

		public UpdateCallBack updateCallBack;
		/// <summary>
		/// Pending lists keyed by the resource type's integer value as a string. A key whose list
		/// is null has been fully completed and is skipped on later walks. Registering the same
		/// type again replaces its earlier list.
		/// </summary>
		private Dictionary<string, List<ResourceInfomation>>		downloadData			= new Dictionary<string, List<ResourceInfomation>>();

		/// <summary>
		/// Finds or creates the singleton on first access. Only a newly created object is marked
		/// DontDestroyOnLoad; an object found in the scene is used as it is.
		/// </summary>
		public static ResourceDownloader Instance
		{
			get
			{
				if (null == instance)
				{
					GameObject downloader = GameObject.Find(MY_NAME);
	
					if (null == downloader)
					{
						downloader		= new GameObject(MY_NAME);
						instance		= downloader.AddComponent<ResourceDownloader>();
	
						DontDestroyOnLoad(downloader);
					}
					else
					{
						instance		= downloader.GetComponent<ResourceDownloader>();
					}
				}
	
				return instance;
			}
		}


		#region event
		private void Awake()
		{
			header = new Dictionary<string, string>();
			header.Add("User-Agent", "oyaji-game");
		}

		/// <summary>
		/// After a scene load, destroys the downloader unless the download scene is active;
		/// destroying the GameObject also stops any download coroutine running on it.
		/// </summary>
		private void OnLevelWasLoaded()
		{
			if (SceneManager.GetActiveScene().name != CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.DOWNLOAD])	//update scene
			{
				instance = null;
				Destroy(this.gameObject);
			}
		}

		/// <summary>
		/// Releases the queued lists, the headers and the popup object.
		/// </summary>
		private void OnDestroy()
		{
			downloadData = null;
			header = null;

			if (null != errorPopUp)
			{
				Destroy(errorPopUp);
				errorPopUp = null;
			}
		}
		#endregion


		/// <summary>
		/// Registers the list for one resource type. A null or empty list is rejected with false
		/// and leaves any earlier list for that type in place. Lists must be set before
		/// DownloadStart.
		/// </summary>
		public bool		SetDownloadList(List<ResourceInfomation> setList, ResourceInfomation.ResourceType type)
		{
			if (null != setList && setList.Count != 0)
			{
				downloadData[((int)type).ToString()] = setList;

				return true;
			}

			return false;
		}

		/// <summary>
		/// Starts a walk only if some type has been registered; OnRetry calls it again to resume
		/// after an error. Keys whose list is null still count, so a walk with everything finished
		/// still runs and ends by destroying the object.
		/// </summary>
		public void		DownloadStart()
		{
			if (null != downloadData && downloadData.Keys.Count != 0)
			{
				StartCoroutine(ResourceListDownload());
			}
		}

		private IEnumerator		ResourceListDownload()
		{
			// The keys are copied first because the loop assigns downloadData[key], which can
			// invalidate a live enumeration of the dictionary's key collection.
			List<string>	keyList				= new List<string>(downloadData.Keys);
			// Counts entries in the current list that finished with updateCallBack run. On
			// failure, that many entries are removed from the front of the list.
			int				completeIndex		= 0;
			List<ResourceInfomation> downloadList = null;

			foreach (string key in keyList)
			{
				if (null == downloadData[key])
				{
					continue;
				}

				completeIndex		= 0;
				downloadList		= downloadData[key];

				foreach (ResourceInfomation resourceInfo in downloadList)
				{
					//verify value
					if (null != resourceInfo
						&& !string.IsNullOrEmpty(resourceInfo.url)
						&& !string.IsNullOrEmpty(resourceInfo.savePath)
						&& 0 <= resourceInfo.version
						&& !string.IsNullOrEmpty(resourceInfo.resourceId)
						&& !string.IsNullOrEmpty(resourceInfo.hash))
					{
						// tryCount is raised before the attempt, so the first failure reports 1 to
						// CreateErrorPopUp.
						resourceInfo.tryCount++;
						yield return StartCoroutine(ResourceDownload(resourceInfo));

						//is download error
						if (ResourceDownloader.ResourceError.Code.NORMAL == resourceInfo.errorCode)
						{
							// Runs only when the download and the hash check succeeded; Write can
							// set its own WRITE_ERROR code.
							yield return StartCoroutine(Write(resourceInfo));
						}

						// Only an entry that was also written successfully, with a callback set,
						// is counted as complete and handed to updateCallBack.
						if (ResourceDownloader.ResourceError.Code.NORMAL == resourceInfo.errorCode && null != updateCallBack)
						{
							completeIndex++;
							yield return StartCoroutine(updateCallBack.Invoke(resourceInfo));
						}
						else if (ResourceDownloader.ResourceError.Code.NORMAL != resourceInfo.errorCode)
						{
							// resource is invalid
							if (PlayerPrefs.HasKey(resourceInfo.resourceId))
							{
								PlayerPrefs.DeleteKey(resourceInfo.resourceId);
							}

							// Example: completeIndex 3 on a 5-entry list removes the first three
							// entries and leaves the last two. The clamp keeps RemoveRange within
							// the list's length.
							if (1 == completeIndex)
							{
								downloadList.RemoveAt(0);
							}
							else if (0 < completeIndex)
							{
								if (completeIndex > downloadList.Count)
								{
									completeIndex	= downloadList.Count;
								}

								downloadList.RemoveRange(0, completeIndex);
							}

							downloadData[key] = downloadList;

							// After showing the popup, errorCode is reset so the entry starts
							// clean when a retry walks the list again.
							CreateErrorPopUp(resourceInfo.tryCount, resourceInfo.errorCode);
							resourceInfo.errorCode = ResourceDownloader.ResourceError.Code.NORMAL;

							if (SceneManager.GetActiveScene().name != CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.DOWNLOAD])
							{
								FadeBase.Instance.StopLoadLevel();
							}
							// The walk ends without destroying the object, so the popup's retry
							// and title handlers can still reach it.
							yield break;
						}

						// Releases the downloaded bytes once the entry has been written and
						// handled.
						resourceInfo.DisposeFileByte();
					}
					else
					{
						// Entries that fail the check are logged and skipped; they are never
						// counted as complete.
						Debug.Log("[Invalid parameter]resource_id:" + (null == resourceInfo ? "null" : resourceInfo.resourceId));
					}
				}

				// A list whose entries were all counted complete is cleared and its key set to
				// null, so later walks skip it; any other list stays registered.
				if (completeIndex == downloadList.Count)
				{
					downloadList.Clear();
					downloadList		= null;
					downloadData[key]		= null;
				}
			}

			// Waits one frame before the singleton is cleared and the object destroys itself.
			yield return null;

			instance = null;
			Destroy(this.gameObject);
		}

		/// <summary>
		/// Downloads one URL with the shared headers, polling once per frame. It sets errorCode on
		/// a timeout, a transport error or a hash mismatch, and otherwise hands the bytes to the
		/// entry.
		/// </summary>
		private IEnumerator		ResourceDownload(ResourceInfomation resourceInfo)
		{
			WWW www					= new WWW(resourceInfo.url, null, header);
			bool isTimeOut			= false;
			float timer				= 0f;
			float progress			= 0f;

			//file download
			while (!www.isDone)
			{
				yield return null;

				// The timer measures stall time, because any rise in progress resets it. Example:
				// with TIME_OUT 10, a download stuck at 0.4 for over 10 seconds is abandoned,
				// while one that keeps advancing is not.
				if (www.progress > progress)
				{
					progress		= www.progress;
					timer			= 0f;
				}
				else
				{
					timer			+= Time.unscaledDeltaTime;
				}

				if (!www.isDone && TIME_OUT < timer)
				{
					isTimeOut		= true;
					break;
				}
			}

			if (null != www.error || true == isTimeOut)
			{
				if (true == isTimeOut)
				{
					resourceInfo.errorCode	= ResourceDownloader.ResourceError.Code.TIME_OUT;
				}
				else
				{
					// An error text containing the network marker maps to NETWORK_ERROR. Otherwise
					// the first space-separated token, without colons, is read as the code: "404
					// Not Found" gives 404, API_NOT_FOUND. A number with no named Code is still
					// stored, and a token that is not a number throws and becomes OTHER_ERROR.
					if (www.error.Contains(ApiConfig.EXCEPTION_NETWORK))
					{
						resourceInfo.errorCode	= ResourceDownloader.ResourceError.Code.NETWORK_ERROR;
					}
					else
					{
						try
						{
							string[] errorMessage	= www.error.Split(' ');
							int code				= Convert.ToInt32(errorMessage[0].Replace(":", string.Empty));

							resourceInfo.errorCode	= (ResourceDownloader.ResourceError.Code)Enum.ToObject(typeof(ResourceDownloader.ResourceError.Code), code);
						}
						catch (Exception error)
						{
							Debug.Log("error:" + error.Message);

							resourceInfo.errorCode		= ResourceDownloader.ResourceError.Code.OTHER_ERROR;
						}
					}


					Debug.Log("download error:" + www.error);
				}
			}
			else if (www.isDone)
			{
				//verify file hash
				string wwwHash	= GetHash(www.bytes);

				if (resourceInfo.hash.Equals(wwwHash))
				{
					resourceInfo.SetFileBytes(www.bytes);
				}
				else
				{
					Debug.Log("hash error\nhash:" + resourceInfo.hash + "\nwwwHash:" + wwwHash);

					resourceInfo.errorCode	= ResourceDownloader.ResourceError.Code.HASH_ERROR;
				}
			}

            www.Dispose();
            www = null;
		}

		/// <summary>
		/// Returns the Base64 SHA-256 digest of the bytes, or null when none are given.
		/// </summary>
		private string	GetHash(byte[] file = null)
		{
			if (null != file)
			{
				SHA256 sha256		= SHA256.Create();
				byte[] calc			= sha256.ComputeHash(file);

				return Convert.ToBase64String(calc);
			}

			return null;
		}

		/// <summary>
		/// Writes the entry's bytes under savePath in its type's directory, creating the storage
		/// root and then the type directory if they are missing. A failure sets a WRITE_ERROR code
		/// and the coroutine ends after the memory stream is closed. CSV data goes through
		/// FileEncoder; other types are copied unchanged.
		/// </summary>
		private IEnumerator			Write(ResourceInfomation resourceInfo)
		{
			MemoryStream memCache				= new MemoryStream(resourceInfo.FileBytes);
			FileStream	fStream					= null;

			if (!Directory.Exists(CommonConst.STRAGE_PATH))
			{
				try
				{
					Directory.CreateDirectory(CommonConst.STRAGE_PATH);
				}
				catch (Exception error)
				{
					Debug.Log("Create Directory Error:" + error.Message);

					resourceInfo.errorCode	= ResourceDownloader.ResourceError.Code.WRITE_ERROR_CREATE;

					memCache.Close();
					memCache.Dispose();
					memCache		= null;

					yield break;
				}
			}

			string stragePath				= GetStragePath(resourceInfo.type);
			if (!Directory.Exists(stragePath))
			{
				try
				{
					Directory.CreateDirectory(stragePath);
				}
				catch (Exception error)
				{
					Debug.Log("Create Directory Error:" + error.Message);

					resourceInfo.errorCode	= ResourceDownloader.ResourceError.Code.WRITE_ERROR_CREATE;

					memCache.Close();
					memCache.Dispose();
					memCache		= null;

					yield break;
				}
			}

			try
			{
				fStream				= new FileStream(stragePath + resourceInfo.savePath, FileMode.Create, FileAccess.Write);
			}
			catch (Exception openError)
			{
				// An open failure whose message contains ExceptionCapacity counts as a capacity
				// error; any other open failure counts as a create error.
				if (openError.Message.Contains(ResourceDownloader.ResourceError.ExceptionCapacity))
				{
					resourceInfo.errorCode			= ResourceDownloader.ResourceError.Code.WRITE_ERROR_CAPACITY;
				}
				else
				{
					resourceInfo.errorCode			= ResourceDownloader.ResourceError.Code.WRITE_ERROR_CREATE;
				}


				memCache.Close();
				memCache.Dispose();
				memCache				= null;

				if (null != fStream)
				{
					fStream.Close();
					fStream.Dispose();
					fStream			= null;
				}

				yield break;
			}


			if (ResourceInfomation.ResourceType.CSV == resourceInfo.type)		//csv
			{
				FileEncoder fileEncoder		= new FileEncoder("<file-encoder-key>");
				yield return StartCoroutine(fileEncoder.EncryptWriteFile(memCache, fStream));
                // Any error message left by the encoder is reported as a capacity error.
                if (!string.IsNullOrEmpty(fileEncoder.errorMessage))
                {
                    resourceInfo.errorCode = ResourceDownloader.ResourceError.Code.WRITE_ERROR_CAPACITY;
                }

                fileEncoder.Dispose();
				fileEncoder			= null;
			}
			else						//assetbundle
			{
				int length				= 0;
				int counter				= 0;
				// The buffer is as large as the whole cache, so the first Read normally returns
				// everything and the next returns 0, which ends the loop.
				byte[] buffer			= new byte[(int)memCache.Length];
				while (true)
				{
					try
					{
						length			= memCache.Read(buffer, 0, buffer.Length);

						if (0 == length)
						{
							break;
						}

						fStream.Write(buffer, 0, length);
					}
					catch (Exception writeError)
					{
						Debug.Log("[resource write error]" + writeError.Message);
						resourceInfo.errorCode	= ResourceDownloader.ResourceError.Code.WRITE_ERROR_CAPACITY;
						break;
					}

					// Yields one frame after every LOOP_PER_FRAME passes, which keeps long copies
					// from holding a single frame.
					if (LOOP_PER_FRAME < ++counter)
					{
						counter		= 0;
						yield return null;
					}
				}
				buffer					= null;
			}

            memCache.Close();
            memCache.Dispose();
            memCache = null;

			// fStream is set here, because every failure to open it returned earlier.
			fStream.Close();
			fStream.Dispose();
			fStream					= null;
		}

		/// <summary>
		/// Maps a type to its storage directory. An unknown type is logged and gets an empty
		/// string, and creating that directory in Write then fails with WRITE_ERROR_CREATE.
		/// </summary>
		public string GetStragePath(ResourceInfomation.ResourceType type)
		{
			string stragePath		= string.Empty;

			switch (type)
			{
			case ResourceInfomation.ResourceType.ASSET_BUNDLE:
				stragePath		= CommonConst.ASSET_BUNDLE_DIRECTORY_PATH;
				break;
			case ResourceInfomation.ResourceType.CSV:
				stragePath		= CommonConst.CSV_DIRECTORY_PATH;
				break;

			default:
				Debug.Log("Invalid Resource Type:" + Convert.ToInt32(type).ToString());
				break;
			}

			return stragePath;
		}


		////////////////////////////////////////////////////
		///erro code

		public class ResourceError
		{
			/// <summary>
			/// Codes below 900 are matched against the number parsed from the download error text;
			/// the 99x codes are set by the downloader itself. The popup shows the integer value.
			/// </summary>
			public enum Code
			{
				NORMAL					= 200,			//正常
				SEVER_MAINTENANCE		= 112,			//非公開
				INVALID_DATA			= 400,			//送信データが不正
				API_NOT_FOUND			= 404,			//URLが不正
				ERROR_AUTHENTICATION	= 401,			//認証エラー
				APP_VERSION_ERROR		= 426,			//アプリバージョンエラー
				SEVER_ERROR				= 500,			//サーバエラー
				NETWORK_ERROR			= 996,			//client通信エラー
				HASH_ERROR				= 997,			//client hashエラー
				TIME_OUT				= 998,			//clientタイムアウトエラー
				WRITE_ERROR_CREATE		= 994,			//resource作成エラー
				WRITE_ERROR_CAPACITY	= 995,			//空き容量エラー
				OTHER_ERROR				= 999			//clientその他
			}

			public const string INVALID_DATA				= "送信データが不正です";
			public const string API_NOT_FOUND				= "URLが不正です。";
			public const string ERROR_AUTHENTICATION		= "認証エラー";
			public const string APP_VERSION_ERROR			= "アプリバージョンエラー\nアプリを更新してください。";
			public const string SEVER_ERROR					= "サーバーエラー";
			public const string SEVER_MAINTENANCE			= "メンテナンス中です。";
			public const string NETWORK_ERROR				= "ネットワークに繋がっていません。";
			public const string HASH_ERROR					= "受信データが不正です。";
			public const string TIME_OUT					= "タイムアウトエラー";
			public const string WRITE_ERROR_CREATE			= "リソースファイルの作成に失敗しました。";
			public const string WRITE_ERROR_CAPACITY		= "空き容量が\n不足しています。";
			public const string OTHER_ERROR					= "";

			/// <summary>
			/// Text searched for in the file-open exception message to choose WRITE_ERROR_CAPACITY.
			/// </summary>
			public static string ExceptionCapacity
			{
				get
				{
					return "full";
				}
			}

			/// <summary>
			/// NORMAL, OTHER_ERROR and numbers with no named Code get an empty string, so the popup
			/// then shows only the retry or title text.
			/// </summary>
			public static string GetMessage(ResourceDownloader.ResourceError.Code code)
			{
				string message				= string.Empty;
				switch (code)
				{
				case ResourceDownloader.ResourceError.Code.API_NOT_FOUND:
					message					= ResourceDownloader.ResourceError.API_NOT_FOUND;
					break;
				case ResourceDownloader.ResourceError.Code.APP_VERSION_ERROR:
					message					= ResourceDownloader.ResourceError.APP_VERSION_ERROR;
					break;
				case ResourceDownloader.ResourceError.Code.ERROR_AUTHENTICATION:
					message					= ResourceDownloader.ResourceError.ERROR_AUTHENTICATION;
					break;
				case ResourceDownloader.ResourceError.Code.INVALID_DATA:
					message					= ResourceDownloader.ResourceError.INVALID_DATA;
					break;
				case ResourceDownloader.ResourceError.Code.SEVER_ERROR:
					message					= ResourceDownloader.ResourceError.SEVER_ERROR;
					break;
				case ResourceDownloader.ResourceError.Code.SEVER_MAINTENANCE:
					message					= ResourceDownloader.ResourceError.SEVER_MAINTENANCE;
					break;
				case ResourceDownloader.ResourceError.Code.NETWORK_ERROR:
					message					= ResourceDownloader.ResourceError.NETWORK_ERROR;
					break;
				case ResourceDownloader.ResourceError.Code.HASH_ERROR:
					message					= ResourceDownloader.ResourceError.HASH_ERROR;
					break;
				case ResourceDownloader.ResourceError.Code.TIME_OUT:
					message					= ResourceDownloader.ResourceError.TIME_OUT;
					break;
				case ResourceDownloader.ResourceError.Code.WRITE_ERROR_CREATE:
					message					= ResourceDownloader.ResourceError.WRITE_ERROR_CREATE;
					break;
				case ResourceDownloader.ResourceError.Code.WRITE_ERROR_CAPACITY:
					message					= ResourceDownloader.ResourceError.WRITE_ERROR_CAPACITY;
					break;
				default:
					message					= string.Empty;
					break;
				}

				return message;
			}
		}
		////////////////////////////////////////////////////
		///erro code


		////////////////////////////////////////////////////
		/// error popup

		private void		CreateErrorPopUp(int tryCount, ResourceDownloader.ResourceError.Code errorCode)
		{
			if (null == errorPopUp)
			{
				GameObject canvas							= GameObject.Find("UI");
				errorPopUp									= Instantiate(Resources.Load("Prefab/UI/Common/Popup/ApiErrorPopUp")) as GameObject;

				errorPopUp.transform.SetParent(canvas.transform);
				errorPopUp.transform.localScale				= Vector3.one;
				errorPopUp.transform.localPosition			= Vector3.zero;
			}
			else
			{
				errorPopUp.SetActive(true);
			}

			Transform popupTransform				= errorPopUp.transform.FindChild("ButtonContainer");

			//再起動ボタン
			Transform buttonRetryTransform			= popupTransform.transform.FindChild("ButtonRetry");
			Transform buttonLoadTitleTransform		= popupTransform.transform.FindChild("ButtonLoadTitle");

			Transform errorCodeTransform			= errorPopUp.transform.FindChild("ErrorCode");
			Transform messageTransform				= errorPopUp.transform.FindChild("Message");



			bool isRetry							= true;
			if (ResourceDownloader.ResourceError.Code.SEVER_MAINTENANCE == errorCode || ResourceDownloader.ResourceError.Code.APP_VERSION_ERROR == errorCode)
			{
				isRetry								= false;
			}

			string message							= ResourceDownloader.ResourceError.GetMessage(errorCode);
			if (!string.IsNullOrEmpty(message))
			{
				message += "\n\n";
			}

			//retry count is out
			if (tryCount < LIMIT_TRY && isRetry)
			{
				Button buttonRetry							= buttonRetryTransform.GetComponent<Button>();
				// A fresh event replaces the earlier listeners, so repeated popups do not stack
				// handlers on the same button.
				buttonRetry.onClick							= new Button.ButtonClickedEvent();
				buttonRetry.onClick.AddListener(OnRetry);

				messageTransform.GetComponent<Text>().text	= message + TEXT_RETRY;
			}
			else
			{
				buttonRetryTransform.gameObject.SetActive(false);
				buttonLoadTitleTransform.localPosition		= Vector3.zero;
				buttonLoadTitleTransform.GetComponentInChildren<Text>().text	= "OK";

				messageTransform.GetComponent<Text>().text	= message + TEXT_LIMIT;
			}

			Button buttonLoadTitle						= buttonLoadTitleTransform.GetComponent<Button>();
			buttonLoadTitle.onClick						= new Button.ButtonClickedEvent();
			buttonLoadTitle.onClick.AddListener(OnLoadTitle);

			// Shows the code as its integer value, for example 998 for TIME_OUT.
			errorCodeTransform.GetComponent<Text>().text	= TEXT_ERROR_CODE + Convert.ToInt32(errorCode);

			PopUpController.OpenPopUp(errorPopUp);
		}

		/// <summary>
		/// Bound to the popup's title button for every error, including when retry is also offered.
		/// </summary>
		public void OnLoadTitle()
		{
			SceneManager.LoadScene(CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.TITLE]);
		}

		/// <summary>
		/// Closes the popup and starts a new walk over the lists that remain. If the download scene
		/// is not active and the fade alpha is above 0.95, the download scene is loaded as well.
		/// </summary>
		public void OnRetry()
		{
			PopUpController.ClosePopUp(errorPopUp);

			if (SceneManager.GetActiveScene().name != CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.DOWNLOAD] &&
				FadeBase.Instance.GetFadeAlpha() > 0.95f)
			{
				SceneManager.LoadScene(CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.DOWNLOAD]);
			}

			DownloadStart();
		}
		////////////////////////////////////////////////////
		/// error popup
    }
}
