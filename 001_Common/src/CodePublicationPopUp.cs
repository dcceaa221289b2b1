/*
 * Shows the player's ID and, on request, fetches an inheriting code from the server that can then
 * be copied to the clipboard. SetID opens the window. Its first call wires the close and issue
 * buttons, and later calls only replay the appearance animation and update the ID. Awake masks and
 * disables the copy button, and the response callback unlocks it and registers its click handler
 * once. While a request is in flight, _IsAccess blocks further issues and copies until the
 * callback clears it.
 */
using ApiAccess;
using Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CodePublicationPopUp : PopUpWindowBase
{
    private const string COPY_END_MSG = "クリップボードに\nコピーしました。";

    [SerializeField]
	private Button _CloseButton;
	[SerializeField]
	private Button _IssueButton;
	[SerializeField]
	private Text _IDText;
	[SerializeField]
	private Text _CodeText;
	[SerializeField]
	private Button _CopyButton;

	[SerializeField]
	private GameObject BtnMask;

	/// <summary>
	/// True from the moment the issue button is pressed until Callback runs.
	/// </summary>
	private bool _IsAccess = false;

	/// <summary>
	/// Makes SetID add the button listeners only on its first call, so repeated calls don't stack
	/// handlers.
	/// </summary>
	private bool oneTimeFlag;

	/// <summary>
	/// コピーボタンの処理の二重登録阻止
	/// </summary>
	private bool IsCoppyRegistration = false;
	private GameObject EndCoppyWindow;

	// Use this for initialization
	private void Awake () {
        this.transform.SetAsLastSibling();
		BtnMask.SetActive(true);
		_CopyButton.enabled = false;
	}

	void Start ()
	{
	}

	void Update ()
	{
	}

	void PressCloseBtn()
	{
		// Closing is blocked only when an animation is running and a request is pending at the
		// same time; either one alone still allows it.
		if(WindowBase.isAnim == false || _IsAccess == false)
		{
			WindowBase.WindowDeleteAnim(this.gameObject);
			AudioManager.Instance.Play("SE_cancel");
		}
	}

	void PressIssueBtn()
	{
		if(_IsAccess == false)
		{
			_IsAccess = true;
			GetCoude();
			AudioManager.Instance.Play("SE_ok_button");
		}
	}

	void Press_CopyBtn()
	{
		if(_IsAccess == false)
		{
			AudioManager.Instance.Play("SE_ok_button");
			// With no code fetched yet, nothing is copied and no message appears.
			if(_CodeText.text != "")
			{
				ClipBoard.ExportString(_CodeText.text);
				// The message window is kept in a field so PressEndCoppy can close it. Its
				// button's listeners are replaced so that only PressEndCoppy runs.
				EndCoppyWindow = CommonUtil.Instance.ShowMsgPop(COPY_END_MSG, 50, false, null, null, TextAnchor.MiddleCenter, null, true);
				var Btn = EndCoppyWindow.GetComponentInChildren<Button>();
				if( Btn != null )
				{
					Btn.onClick.RemoveAllListeners();
					Btn.onClick.AddListener(PressEndCoppy);
				}
			}
		}
	}

	public void GetCoude()
	{
		ApiRequest.CallBackFunction func = new ApiRequest.CallBackFunction( Callback );

		IDictionary sendData = new Dictionary<string, object>();

		IDictionary userData = new Dictionary<string, object>();
		IDictionary apiData = new Dictionary<string, object>();

		// The request nests the id and token under "user" and the user_id under "api".
		userData["id"]	= PlayerPrefs.GetString("allevan_id");
		userData["token"]	= PlayerPrefs.GetString("token");

		sendData["user"] = userData;

		apiData["user_id"]	= PlayerPrefs.GetString("user_id");

		sendData["api"]	= apiData;

		ApiRequest	req 	= new ApiRequest(ApiConfig.INHERTING_INHERITINGCODE, sendData, func);

		ApiModule.ModuleInstance.AccessStart(req);
	}

	public void SetID(string id)
	{
		if(oneTimeFlag == false)
		{
			if( _CloseButton != null )
			{
				_CloseButton.onClick.AddListener(PressCloseBtn);
			}
			if(  _IssueButton != null )
			{
				_IssueButton.onClick.AddListener(PressIssueBtn);
			}
			oneTimeFlag = true;
		}
		if(WindowBase.isAnim == false)
		{
			WindowBase.WindowAppearanceAnim(this.gameObject);
		}
		if(_IDText.text != id)
		{
			_IDText.text = id;
		}
	}

	/// <summary>
	/// クリップボードへのコピー終了
	/// </summary>
	private void PressEndCoppy()
	{
		AudioManager.Instance.Play("SE_ok_button");
		WindowBase.WindowDeleteAnim(EndCoppyWindow, null, true);
		// Re-activates the copy button object and turns the mask back on, as Awake does.
		_CopyButton.gameObject.SetActive(true);
		BtnMask.SetActive(true);

	}

	private IEnumerator Callback(IDictionary receiveData)
	{
		// If the reply lacks inheriting, _CodeText keeps its previous text, but the copy button is
		// still unlocked below.
		if(!CommonUtil.IsEmpty( receiveData, "inheriting"))
		{
			string rlt = receiveData ["inheriting"].ToString();
			_CodeText.text = rlt;
		}

		if( _CopyButton != null )
		{
			BtnMask.SetActive(false);
			_CopyButton.enabled = true;
			// Keeps Press_CopyBtn registered only once, even when codes are issued repeatedly.
			if(IsCoppyRegistration == false)
			{
				_CopyButton.onClick.AddListener(Press_CopyBtn);
				IsCoppyRegistration = true;
			}
		}

		_IsAccess = false;

		yield return null;
	}
	private void OnDestroy()
	{
		_CloseButton = null;
		_IssueButton = null;
		_IDText = null;
		_CodeText = null;
		_CopyButton = null;
		BtnMask = null;
	}
}
