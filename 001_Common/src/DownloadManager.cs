/*
 * Checks the server for updated CSV and asset bundle resources, asks the player to confirm, and
 * hands the queued files to ResourceDownloader before moving on to the next scene. Awake picks the
 * destination scene and sends the hot-update request. CallBackDownload compares each listed
 * resource's version with the one kept in PlayerPrefs and with the file on disk, and groups the
 * files that need fetching by type in downloadData. On confirmation OnDownloadButton passes those
 * lists to the downloader, whose per-file callback CallBackUpdate advances the counter and records
 * the version. When the count is reached, TextUpdate shows the completion screen and OnOKButton
 * leaves for nextScene.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Common;
using Common.DataAccess;
using UnityEngine.SceneManagement;

public class DownloadManager : MonoBehaviour {

	/// <summary>
	/// CallBackDownload compares loopCounter against this threshold before yielding a frame.
	/// </summary>
	const int LOOP_PER_FRAME                        = 100;
	/// <summary>
	/// These are the field names read from each resource entry in the server response;
	/// KEY_SAVE_PATH is written into the entry just before it is wrapped in a ResourceInfomation.
	/// </summary>
	const string KEY_URL							= "remotePath";
	const string KEY_SAVE_PATH						= "localPath";
	const string KEY_VERSION						= "vercode";
	const string KEY_HASH							= "hash";
	const string KEY_TYPE							= "type";
	/// <summary>
	/// These suffixes are appended to the resource key to build both the on-disk path checked for
	/// existence and the save path handed to the downloader.
	/// </summary>
	const string EXTENTION_CSV						= ".oyaji";
	const string EXTENTION_ASSET_BUNDLE				= ".unity3d";

	/// <summary>
	/// This is set to 1 once a download is confirmed; while it is positive, later prompts use
	/// TEXT_CONFIRM_UPDATE instead of TEXT_CONFIRM_DOWNLOAD.
	/// </summary>
	const string PREFSKEY_FIRST_DOWNLOAD_FLAG		= "first_download_flag";

	const string COMPLETE_TITLE						= "ゲームデータ更新完了";
	const string COMPLETE_ACTION					= "データのダウンロードが完了致しました。";
	const string TEXT_CONFIRM_DOWNLOAD				= "データを一括ダウンロードします。\nよろしいですか？\n\n※キャンセルで\nタイトル画面へ戻ります";
	const string TEXT_CONFIRM_UPDATE				= "データの更新があります。\n更新しますか？\n\n※キャンセルで\nタイトル画面へ戻ります";

	[SerializeField] Text			textTitle;
	[SerializeField] Text			textAction;
	[SerializeField] Text			textFileCount;
	[SerializeField] Text			textMessage;
	[SerializeField] GameObject		okButton;

	/// <summary>
	/// maxUpdateFileCount is the total queued across all types, and completeUpdateFileCount rises
	/// once per finished file; TextUpdate compares the two.
	/// </summary>
	private int						maxUpdateFileCount;
	private int						completeUpdateFileCount;
	/// <summary>
	/// This is an index into CommonConst.SCENE_MST, used after the download or straight away when
	/// nothing is queued.
	/// </summary>
	private int						nextScene	= (int)BaseBtnController.SCENES.TITLE;

	/// <summary>
	/// Holds the files to fetch grouped by resource type; CallBackDownload fills it and
	/// OnDownloadButton empties it after handing it over.
	/// </summary>
	private Dictionary<ResourceInfomation.ResourceType, List<ResourceInfomation>> downloadData
		= new Dictionary<ResourceInfomation.ResourceType, List<ResourceInfomation>>();


	private void Awake () {

		// A positive next_scene is read once and then deleted, so a later run falls back to the
		// title scene unless the key is set again.
		if( UnityEngine.PlayerPrefs.HasKey("next_scene") && 0 < UnityEngine.PlayerPrefs.GetInt("next_scene") ) {
			nextScene = UnityEngine.PlayerPrefs.GetInt("next_scene");
			UnityEngine.PlayerPrefs.DeleteKey("next_scene");
		}

		// The request body carries one field, data, which holds the encrypted JSON of platform and
		// app version; the reply arrives in CallBackDownload.
		IDictionary param		= new Dictionary<string, object>();
		IDictionary data		= new Dictionary<string, object>();
		data["platform"]		= ApiAccess.ApiConfig.TERMINAL;
		data["app_ver"]			= UnityEngine.PlayerPrefs.GetString("app_ver");
		param["data"]			= ApiAccess.ApiModule.Encrypt( MiniJSON.Json.Serialize( data ) );


		ApiAccess.ApiRequest request
			= new ApiAccess.ApiRequest( ApiAccess.ApiConfig.RES_HOT_UPDATE ,param ,CallBackDownload );
		ApiAccess.ApiModule.ModuleInstance.AccessStart( request );
	}

	private void Start () {
		
		// csvデータが不完全で起動してしまうことを防止するために削除する
		try{
			// Removes every *.csv file in the CSV directory; any IO error is only logged and the
			// scene carries on.
			string[] files = Directory.GetFiles( CommonConst.CSV_DIRECTORY_PATH, "*.csv" );
			if( files == null ) { return; }
			for( int i = 0 ; i < files.Length ; i++ ) {
				File.Delete( files[i] );
			}
		}
		catch( Exception e ) {
			Debug.Log( e.Message );
		}

		Scene.GameManager.Instance._isDownLoadStart = false;
	}

	public IEnumerator CallBackDownload( IDictionary receiveData ) {

		// The resource list is read from receiveData["data"]["res"]; if it is missing,
		// maxUpdateFileCount stays zero and the next scene loads directly.
		IDictionary data		= receiveData["data"] as IDictionary;
		IList res				= CommonUtil.IsEmpty(data,"res")? null :	data["res"] as IList;

		if( res != null ) {
			IDictionary resourceDataList	= null;
			IDictionary resourceData		= null;
			ResourceInfomation resourceInfo	= null;
			int			loopCounter			= 0;
			string		filePath			= string.Empty;

			// 更新対象のファイル情報が存在する場合
			foreach( var element in res ) {
				resourceDataList		= element as IDictionary;
				// Each element maps resource keys to entries; type 2 is checked under
				// CSV_DIRECTORY_PATH and type 1 under ASSET_BUNDLE_DIRECTORY_PATH.
				foreach( string key in resourceDataList.Keys ) {
					resourceData		= resourceDataList[key] as IDictionary;
					if( !CommonUtil.IsEmpty( resourceData, KEY_TYPE ) ) {
						if( Convert.ToInt32( resourceData[KEY_TYPE] ) == 2 ) {
							filePath	= CommonConst.CSV_DIRECTORY_PATH + key + EXTENTION_CSV;
						}
						else if( Convert.ToInt32( resourceData[KEY_TYPE] ) == 1 ) {
							filePath	= CommonConst.ASSET_BUNDLE_DIRECTORY_PATH + key + EXTENTION_ASSET_BUNDLE;
						}
					}
					else {
						filePath	= string.Empty;
					}
					// 同じバージョンのものが端末内にあれば事前ダウンロードに放り込まない
					if(	( CommonUtil.IsEmpty( resourceData,KEY_VERSION ) || IsMatchVersion( key, Convert.ToInt32( resourceData[KEY_VERSION] ) ) )
						&& (string.IsNullOrEmpty (filePath) || File.Exists (filePath))
					) {
						// An entry is skipped only when both conditions hold: its version is
						// absent or equals the PlayerPrefs value under its key, and its path is
						// empty or the file exists. For key "a", type 2, vercode 3, with
						// PlayerPrefs a = 3 and a.oyaji present, the entry is skipped; with a = 2
						// it is queued.
						continue;
					}

					// Each queued entry gets a save path relative to its type's directory and
					// SaveResourceVersion as its completion callback.
					if (Convert.ToInt32 (resourceData [KEY_TYPE]) == 2) {
						resourceData[KEY_SAVE_PATH]	= key + EXTENTION_CSV;
						resourceInfo	= new ResourceInfomation( Convert.ToString( resourceData[KEY_URL] ), Convert.ToString( resourceData[KEY_SAVE_PATH] ), Convert.ToInt32( resourceData[KEY_VERSION] ), Convert.ToString( resourceData[KEY_HASH] ), key, ResourceInfomation.ResourceType.CSV, new ResourceInfomation.CallBack( SaveResourceVersion ) );
					} else if(Convert.ToInt32( resourceData[KEY_TYPE] ) == 1) {
						resourceData[KEY_SAVE_PATH]	= key + EXTENTION_ASSET_BUNDLE;
						resourceInfo	= new ResourceInfomation( Convert.ToString( resourceData[KEY_URL] ), Convert.ToString( resourceData[KEY_SAVE_PATH] ), Convert.ToInt32( resourceData[KEY_VERSION] ), Convert.ToString( resourceData[KEY_HASH] ), key, ResourceInfomation.ResourceType.ASSET_BUNDLE, new ResourceInfomation.CallBack( SaveResourceVersion ) );
					}
					
					if( !downloadData.ContainsKey( resourceInfo.type ) ) {
						downloadData[resourceInfo.type]	= new List<ResourceInfomation>();
					}
					downloadData[resourceInfo.type].Add( resourceInfo );
					
					if( loopCounter > LOOP_PER_FRAME ) {
						loopCounter	=  0;
						yield return null;
					}
				}
			}

			foreach( var key in downloadData.Keys ) {
				maxUpdateFileCount	+= downloadData[key].Count;
			}
		}

		// With nothing to fetch, the scene loads directly with no prompt; a negative nextScene
		// falls back to the title scene.
		if( maxUpdateFileCount == 0 ) {
			if( nextScene < 0 ) {
				nextScene	= (int)BaseBtnController.SCENES.TITLE;
			}
			SceneManager.LoadScene( CommonConst.SCENE_MST[nextScene] );
		}
		else {
			// Shows 0/total first and then the confirm pop-up; OK starts the download and cancel
			// returns to the title.
			TextUpdate( 0, maxUpdateFileCount );
			string message	=UnityEngine.PlayerPrefs.HasKey(PREFSKEY_FIRST_DOWNLOAD_FLAG)&&UnityEngine.PlayerPrefs.GetInt(PREFSKEY_FIRST_DOWNLOAD_FLAG)>0? TEXT_CONFIRM_UPDATE : TEXT_CONFIRM_DOWNLOAD;
			CommonUtil.Instance.ShowMsgPop( message, 40,
											true, OnDownloadButton, this.gameObject, TextAnchor.MiddleCenter,
											OnDownloadCancelButton );
		}
	}

	public IEnumerator CallBackUpdate( ResourceInfomation info ) {
		// Runs once per finished file; the counter advances before the file's own callback, so the
		// progress text updates even if that callback spans frames.
		completeUpdateFileCount++;
		TextUpdate( completeUpdateFileCount, maxUpdateFileCount );
		if( info.callBack != null ) {
			yield return StartCoroutine( info.callBack( info ) );
		}
	}

	private bool IsMatchVersion( string key, int version ) {
		// Returns true only for a non-empty key whose stored PlayerPrefs integer equals version; a
		// key that was never stored does not match.
		if( !string.IsNullOrEmpty( key ) && UnityEngine.PlayerPrefs.HasKey( key ) && UnityEngine.PlayerPrefs.GetInt( key ) == version ) {
			return true;
		}
		return false;
	}

	public IEnumerator SaveResourceVersion( ResourceInfomation info ) {
		// Records the downloaded version in PlayerPrefs under info.resourceId.
		UnityEngine.PlayerPrefs.SetInt( info.resourceId, info.version );
		yield break;
	}

	public void TextUpdate( int completeFileCount, int maxFileCount ) {
		// For 3 files the text runs 0/3, 1/3, 2/3, 3/3. At 3/3 the title and action switch to the
		// completion texts, the message hides, OK appears and unused assets are freed.
		textFileCount.text = completeFileCount.ToString() + "/" + maxFileCount.ToString();
		if( completeFileCount >= maxFileCount ) {
			textTitle.text		= COMPLETE_TITLE;
			textAction.text		= COMPLETE_ACTION;
			textMessage.gameObject.SetActive( false );
			okButton.SetActive( true );
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
		}
	}
	
	public void OnOKButton() {
		// Resets the shared score before fading into the scene chosen in Awake.
		Score.score = 0;
		FadeBase.Instance.FadeInLoadLevel( CommonConst.SCENE_MST[nextScene], 0.5f );
	}
	private void OnDownloadButton() {
		Scene.GameManager.Instance._isDownLoadStart = true;

		// 「初回データDL」フラグを立てる
		UnityEngine.PlayerPrefs.SetInt(PREFSKEY_FIRST_DOWNLOAD_FLAG, 1);

		// The fade starts before the lists are handed over, and the dictionary is cleared
		// afterwards so this instance keeps no queue.
		FadeBase.Instance.FadeOut( 0.5f );
		foreach( ResourceInfomation.ResourceType key in downloadData.Keys ) {
			ResourceDownloader.Instance.SetDownloadList( downloadData[key], key );
		}
		// Setting updateCallBack before DownloadStart routes every completed file back through
		// CallBackUpdate.
		ResourceDownloader.Instance.updateCallBack	= CallBackUpdate;
		ResourceDownloader.Instance.DownloadStart();
		downloadData.Clear();
	}
	public void OnDownloadCancelButton() {
		SceneManager.LoadScene( CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.TITLE]);
	}
	private void OnDestroy()
	{
		// Drops the serialized references, then deactivates and destroys its own GameObject.
		textTitle = null;
		textAction = null;
		textFileCount = null;
		textMessage = null;
		okButton = null;
		this.gameObject.SetActive(false);
		Destroy(this.gameObject);
	}
}
