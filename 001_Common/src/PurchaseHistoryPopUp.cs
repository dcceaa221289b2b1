/*
 * Pop-up that shows how many free and paid items the player holds, read from the user data API.
 * SetGirlie issues the request through the base GetData. The callback formats both counts with
 * thousands separators and a unit suffix. The OK button, or the back key checked each frame,
 * closes the window unless a window animation is running.
 */
using ApiAccess;
using Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PurchaseHistoryPopUp : PopUpWindowBase
{
    /// <summary>
    /// Unit suffix appended after each count.
    /// </summary>
    private const string Num = "個";

    [SerializeField]
	private Button _OkButton;
	[SerializeField]
	private Text _FreeGirlie;
	[SerializeField]
	private Text _PaidGirlie;

	// Use this for initialization
	private void Awake () 
	{
        this.transform.SetAsLastSibling();
	}

    // Use this for initialization
    void Start ()
	{
		if( _OkButton != null )
		{
			_OkButton.onClick.AddListener(PressOkBtn);
		}
	}

	// Update is called once per frame
	void Update ()
	{
		BackKey(PressOkBtn);
	}

	void PressOkBtn()
	{
		// Ignores presses while a window animation runs, so the close animation is not started
		// twice.
		if(WindowBase.isAnim == false)
		{
			AudioManager.Instance.Play("SE_ok_button");
			WindowBase.WindowDeleteAnim(this.gameObject);
		}
	}

	/// <summary>
	/// 無償・有償の所持数を取得する
	/// </summary>
	public void SetGirlie()
	{
		ApiRequest.CallBackFunction func = new ApiRequest.CallBackFunction( Callback );
		GetData(func,ApiConfig.USER_DATA);
	}

    private void SetText(string freeGirlie, string paidGirlie)
	{
		_FreeGirlie.text = freeGirlie;
		_PaidGirlie.text = paidGirlie;
	}

	private IEnumerator Callback(IDictionary receiveData)
	{
		if(!CommonUtil.IsEmpty( receiveData, "user_data"))
		{
			IList _ilist = (IList)receiveData["user_data"];
			IDictionary idic = (IDictionary)_ilist[0];

			// int.Parse throws if the value is not an integer.
			int _free = int.Parse(idic["free_girly"].ToString());
			int _toll = int.Parse(idic["toll_girly"].ToString());

            // "{0:#,0}" inserts group separators and keeps a single zero: 12345 becomes "12,345",
            // and 0 becomes "0".
            SetText(string.Format("{0:#,0}", _free) + Num, string.Format("{0:#,0}", _toll) + Num);
        }
        yield return null;
	}

	private void OnDestroy()
	{
		_OkButton = null;
		_FreeGirlie = null;
		_PaidGirlie = null;
	}
}
