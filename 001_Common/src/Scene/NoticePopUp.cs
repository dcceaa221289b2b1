/*
 * Shows a list of notices fetched from the API. Start wires the close button and sends the
 * ETC_SEND_ARTICLE request through ApiModule, whose response reaches GetNoticeData. That stores
 * the article_data list, and NoticeListSetting clones listNode under the scroll content once per
 * entry, filling its texts and link button. ShowNotice activates the popup and stores the callback
 * the close button calls. Awake registers Destoracter with FadeBase so the popup is destroyed
 * before a screen transition.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections;
using Common;
using ApiAccess;

namespace Scene
{
	public class NoticePopUp : MonoBehaviour
	{
		private IList 						_noticeDataLst = null;
		private System.Action 				_callBack;
		private GameObject content;
		[SerializeField]
		private GameObject listNode;
		private Button 						_closeBtn;

		[SerializeField]
		private Transform 					contentList;

		private string SE_KEY_CANCEL = "SE_cancel";

		//APIのキー
		private string API_KEY_NEW_FLG = "new_flg";
		private string API_KEY_ARTICLE_DATA = "article_data";
		private string API_KEY_TITLE = "title";
		private string API_KEY_CATEGORY = "category";
		private string API_KEY_BODY = "body";
		private string API_KEY_DAY_TXT = "DayTxt";
		private string API_KEY_UPDATE_DATE = "update_date";
		private string API_KEY_BUTTON_URL = "button_url";
		private string API_KEY_BUTTON_TXT = "button_text";
		//変数による取得に使うキー
		private string OBJ_KEY_HEADER = "Header";
		private string OBJ_KEY_CONTENT = "Content";
		private string OBJ_KEY_TITLE = "Title";
		private string OBJ_KEY_EVENT_TXT = "EventTxt";
		private string OBJ_KEY_DETAIL = "Detil";
		private string OBJ_KEY_NEW_ICON = "NewIcon";
		private string OBJ_KEY_LINK = "Link";
		/// <summary>
		/// Path relative to this popup, passed to FindChild.
		/// </summary>
		private string OBJ_KEY_CONTENT_OBJ = "Scroll View/Viewport/Content";
		private string OBJ_KEY_CLOSE = "NoticeClose";

		private void Awake()
		{
			//画面が変わるときにお知らせを削除
			FadeBase.Instance.SetBeforeTransitionAction(Destoracter);
		}
		
		private void Start()
		{
			content = transform.FindChild (OBJ_KEY_CONTENT_OBJ).gameObject;
			_closeBtn 	= transform.FindChild(OBJ_KEY_CLOSE).GetComponent<Button>();
			_closeBtn.onClick.AddListener(() =>
			                              {
				AudioManager.Instance.Play(SE_KEY_CANCEL,false);
				WindowBase.WindowDeleteAnim(gameObject,()=>{
					gameObject.SetActive(false);
				},false);
				// _callBack runs from the click itself, not from the delete animation's completion
				// callback.
				if(_callBack!=null)_callBack();
			});

			//自身に お知らせ一覧を取得
			ApiRequest request = new ApiRequest(ApiConfig.ETC_SEND_ARTICLE, null, GetNoticeData);
			ApiModule.ModuleInstance.SetApiRequest (request);
			ApiModule.ModuleInstance.AccessStart ();
		}

		/// <summary>	リストの取得
		/// 								 </summary>
		/// <param name="receiveData">Receive data.</param>
		 public IEnumerator GetNoticeData (IDictionary receiveData)
		 {
			// The list is built only when CommonUtil.IsEmpty reports article_data as not empty;
			// otherwise the popup shows no entries.
			if (!CommonUtil.IsEmpty (receiveData, API_KEY_ARTICLE_DATA))
			 {
				 _noticeDataLst = receiveData [API_KEY_ARTICLE_DATA] as IList;
				 NoticeListSetting ();
			 }
			yield break;
		 }

		/// <summary>リストの設定
		public void NoticeListSetting()
		{
			//コンテンツを子として追加
			 for(int i = 0; i < _noticeDataLst.Count; i ++)
			 {
				IDictionary dic = _noticeDataLst[i] as IDictionary;
				//コンテンツをコピー
				Transform node = CommonUtil.Instance.SetChild(content , listNode , null , true);
				// Each node is named by its index in the list.
				node.name = i.ToString ();

				Transform header = node.transform.FindChild (OBJ_KEY_HEADER);
				Transform conten = node.transform.FindChild (OBJ_KEY_CONTENT);

				header.FindChild(OBJ_KEY_TITLE).GetComponent<Text>().text 			= dic[API_KEY_TITLE].ToString();

				header.FindChild(OBJ_KEY_EVENT_TXT).GetComponent<Text>().text 		= dic[API_KEY_CATEGORY].ToString();
				conten.transform.FindChild (OBJ_KEY_DETAIL).GetComponent<Text> ().text 	= dic[API_KEY_BODY].ToString();
				// The new icon shows only when new_flg's string form is exactly "1".
				header.FindChild(OBJ_KEY_NEW_ICON).GetComponent<Text>().enabled 	=  dic[API_KEY_NEW_FLG].ToString() == "1";
				// API_KEY_DAY_TXT is used here as the name of a child object under the header.
				header.FindChild(API_KEY_DAY_TXT).GetComponent<Text>().text 		= 	dic[API_KEY_UPDATE_DATE].ToString();

				Button updateButton = conten.FindChild (OBJ_KEY_LINK).GetComponent<Button>();
				// The link button is set up only for a non-null, non-empty URL and is hidden
				// otherwise.
				if(dic[API_KEY_BUTTON_URL]!=null && dic[API_KEY_BUTTON_URL].ToString() != string.Empty){
					updateButton.GetComponentInChildren<Text>().text = dic[API_KEY_BUTTON_TXT].ToString();
					// Clears any listeners the cloned template carries, so the button opens only
					// this entry's URL.
					updateButton.onClick.RemoveAllListeners();
					// Copied into a local on each iteration so each button's lambda opens its own
					// URL.
					string link = dic[API_KEY_BUTTON_URL].ToString();
					updateButton.onClick.AddListener(()=>{
						Application.OpenURL(link);
					});
				}else{
					updateButton.gameObject.SetActive(false);
				}
			 }
			 // Resets the list's y to 0 so it shows from the top.
			 contentList.localPosition = new Vector3 (contentList.localPosition.x,0,contentList.localPosition.z);
		 }
		
		/// <summary>
		/// Replaces any earlier callback.
		/// </summary>
		public void ShowNotice(System.Action callBack = null)
		{
			_callBack = callBack;
			gameObject.SetActive (true);
		}

		private void Destoracter()
		{
			this.gameObject.SetActive(false);
			// Destroy takes effect after the current frame's update, so SetActive(false) hides the
			// popup right away.
			Destroy (this.gameObject);
		}

		private void OnDestroy()
    	{
			content 	= null;
			listNode    = null;
			_closeBtn   = null;
			contentList   	= null;
    	}
	}
}
