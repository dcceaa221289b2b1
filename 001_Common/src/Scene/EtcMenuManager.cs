/*
 * Drives a settings and information menu: each assigned button either opens an external page or
 * shows a pop-up window behind Mask, and the present badge is filled in from a server reply. Start
 * wires the listeners, requests the present list for the stored user_id, and registers ETCDestroy
 * with FadeBase so the references are released before the next transition. Pop-up buttons turn on
 * Mask, then activate the window, start its appearance animation and let the window's own
 * component load its data.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Scene
{
	public class EtcMenuManager : MonoBehaviour
	{
		private const string  NUM = "個";

		[SerializeField] Button Notice_Btn;
		[SerializeField] Button Option_Btn;
		[SerializeField] Button Review_Btn;
		[SerializeField] Button Help_Btn;
		[SerializeField] Button PurchaseHistory_Btn;
		[SerializeField] Button Agreement_Btn;
		[SerializeField] Button PaymentMethod_Btn;
		[SerializeField] Button CodePublication_Btn;
		[SerializeField] Button Credit_Btn;
		[SerializeField] Button GoToHP_Btn;
		[SerializeField] Button Infomation_Btn;
		[SerializeField] Button ChangeName_Btn;

		[SerializeField] Text PresentCount; //プレゼントの数
		[SerializeField] Image PresentCountImg;


		[SerializeField] GameObject Mask;
		[SerializeField] GameObject OptionPopUp_Go;
		[SerializeField] GameObject CodePublicationPopUp_Go;
		[SerializeField] GameObject PurchaseHistoryPopUp_Go;
		[SerializeField] GameObject Infomation_Go;
		[SerializeField] GameObject ChangeName_Go;
		[SerializeField] GameObject NoticePopup;
				
		/// <summary>
		/// ButtonInit wires the buttons at once; GetPresentCount only sends the request, and the
		/// badge is updated later in Callback.
		/// </summary>
		private void Start()
		{
			ButtonInit();
			GetPresentCount();
			FadeBase.Instance.SetBeforeTransitionAction(ETCDestroy);
		}

		//ボタン初期化
		private void ButtonInit()
		{

			//Noticeボタン
			if( Notice_Btn != null ) {
				// Every button is optional; an unassigned one is skipped and simply gets no
				// listener.
				Notice_Btn.onClick.AddListener( this.PressNotice_Btn );
			}
			//Optionボタン
			if( Option_Btn != null ) {
				Option_Btn.onClick.AddListener( this.PressOption_Btn );
			}
			//Reviewボタン
			if( Review_Btn != null ) {
				Review_Btn.onClick.AddListener( this.PressReview_Btn );
			}
			//Helpボタン
			if( Help_Btn != null ) {
				Help_Btn.onClick.AddListener( this.PressHelp_Btn );
			}
			//PurchaseHistoryボタン
			if( PurchaseHistory_Btn != null ) {
				PurchaseHistory_Btn.onClick.AddListener( this.PressPurchaseHistory_Btn );
			}
			//Agreementボタン
			if( Agreement_Btn != null ) {
				Agreement_Btn.onClick.AddListener( this.PressAgreement_Btn );
			}
			//PaymentMethodボタン
			if( PaymentMethod_Btn != null ) {
				PaymentMethod_Btn.onClick.AddListener( this.PressPaymentMethod_Btn );
			}
			//CodePublicationボタン
			if( CodePublication_Btn != null ) {
				CodePublication_Btn.onClick.AddListener( this.PressCodePublication_Btn );
			}
			//Creditボタン
			if( Credit_Btn != null ) {
				Credit_Btn.onClick.AddListener( this.PressCredit_Btn );
			}
			//GoToHPボタン
			if( GoToHP_Btn != null ) {
				GoToHP_Btn.onClick.AddListener( this.PressGoToHP_Btn );
			}
			//Infomationボタン
			if( Infomation_Btn != null ) {
				Infomation_Btn.onClick.AddListener( this.PressInfomation_Btn );
			}
			//ChangeNameボタン
			if( ChangeName_Btn != null ) {
				ChangeName_Btn.onClick.AddListener( this.PressChangeName );
			}			
		}

		//Noticeボタンが押された時
		private void PressNotice_Btn() 
		{
			// Mask is turned on before the null check, so it appears even when NoticePopup is
			// unassigned; the sound plays only when the window opens.
			if( Mask != null ) {
				Mask.SetActive( true );
			}
			if( NoticePopup == null ) { return;}
			Common.AudioManager.Instance.Play( "SE_ok_button" );
			NoticePopup.SetActive( true );
			WindowBase.WindowAppearanceAnim( NoticePopup );
		}

		//Optionボタンが押された時
		private void PressOption_Btn() 
		{
			Common.AudioManager.Instance.Play("SE_ok_button");

			if( Mask != null ) {
				Mask.SetActive( true );
			}
			if( OptionPopUp_Go != null) {
				OptionPopUp_Go.SetActive ( true );
				WindowBase.WindowAppearanceAnim( OptionPopUp_Go );
				// SetValue is called after the window is activated and its animation started, so
				// the window shows current option values; the component is optional.
				OptionWindow OW = OptionPopUp_Go.GetComponent <OptionWindow>();
				if( OW != null ) {
					OW.SetValue();
				}
			}
		}

		//Reviewボタンが押された時
		private void PressReview_Btn()
		{
			Common.AudioManager.Instance.Play("SE_ok_button");
			// Opens an external page in the system browser; unlike the pop-up buttons, this leaves
			// Mask untouched.
			Application.OpenURL( "https://play.google.com/store/apps/details?id=com.allevan.oyajigirlyplus" );
		}

		//Helpボタンが押された時
		private void PressHelp_Btn() 
		{
			Common.AudioManager.Instance.Play("SE_ok_button");
			Application.OpenURL( "http://game-site.example/sp/app/help/" );
		}

		//PurchaseHistoryボタンが押された時
		private void PressPurchaseHistory_Btn()
		{
			Common.AudioManager.Instance.Play("SE_ok_button");

			if( Mask != null ) {
				Mask.SetActive( true );
			}
			if( PurchaseHistoryPopUp_Go != null ) {
				PurchaseHistoryPopUp_Go.SetActive ( true );
				WindowBase.WindowAppearanceAnim( PurchaseHistoryPopUp_Go );
				// Unlike the option and name windows, no null check guards this component, so the
				// pop-up needs a PurchaseHistoryPopUp on it.
				PurchaseHistoryPopUp PHPU = PurchaseHistoryPopUp_Go.GetComponent <PurchaseHistoryPopUp>();
				PHPU.SetGirlie();
			}
		}

		//Agreementボタンが押された時
		private void PressAgreement_Btn()
		{
			Common.AudioManager.Instance.Play("SE_ok_button");
			Application.OpenURL( "https://company.example/sp/terms/" );
		}

		//PaymentMethodボタンが押された時
		private void PressPaymentMethod_Btn()
		{
			Common.AudioManager.Instance.Play("SE_ok_button");
			Application.OpenURL( "http://www.game-site.example/sp/app/prepaid/" );
		}

		//CodePublicationボタンが押された時
		private void PressCodePublication_Btn()
		{
			Common.AudioManager.Instance.Play("SE_ok_button");
			if (Mask != null) {
				Mask.SetActive (true);
			}
			if( CodePublicationPopUp_Go != null ) {
				CodePublicationPopUp_Go.SetActive ( true );
				WindowBase.WindowAppearanceAnim( CodePublicationPopUp_Go );
				CodePublicationPopUp CPU = CodePublicationPopUp_Go.GetComponent <CodePublicationPopUp>();
				// The code pop-up is given the id stored under "allevan_id".
				CPU.SetID(PlayerPrefs.GetString("allevan_id"));
			}
		}

		//Creditボタンが押された時
		private void PressCredit_Btn()
		{
			Common.AudioManager.Instance.Play("SE_ok_button");
			Application.OpenURL( "http://game-site.example/sp/app/credit/" );
		}

		//GoToHPボタンが押された時
		private void PressGoToHP_Btn()
		{
			Common.AudioManager.Instance.Play("SE_ok_button");
			Application.OpenURL( "http://game-site.example/sp/app/" );
		}

		//Infomationボタンが押された時
		private void PressInfomation_Btn()
		{
			if( Mask != null ) {
				Mask.SetActive ( true );
			}
			if( Infomation_Go != null) {
				// Here the sound plays only when the window exists, while Mask is shown either
				// way.
				Common.AudioManager.Instance.Play("SE_ok_button");
				Infomation_Go.SetActive (true);
				WindowBase.WindowAppearanceAnim( Infomation_Go );
			}
		}

		//ChangeNameボタンが押された時
		private void PressChangeName()
		{
			Common.AudioManager.Instance.Play("SE_ok_button");
			if( Mask != null ) {
				Mask.SetActive (true);
			}
			if (ChangeName_Go != null) {
				ChangeName_Go.SetActive (true);
				WindowBase.WindowAppearanceAnim( ChangeName_Go );
				// ShowPlayerName fills the now-visible window with the current name; the component
				// is optional.
				ChangeNamePopUp CNU = ChangeName_Go.GetComponent <ChangeNamePopUp>();
				if( CNU != null ) {
					CNU.ShowPlayerName();
				}
			}
		}

		private void GetPresentCount()
		{
			// Only user_id is sent, and the reply is handled by Callback.
			ApiAccess.ApiRequest.CallBackFunction retApi = Callback;
			IDictionary post_param = new Dictionary<string, object>();

			/*-------------POST送信用のデータ作成ここから-------------*/
			post_param["user_id"]          = PlayerPrefs.GetString ( "user_id" );
			/*-------------POST送信用のデータ作成ここまで-------------*/

			//引数はURL用のID,POSTのフォームに挿入するデータ,コールバック処理
			ApiAccess.ApiRequest request = new ApiAccess.ApiRequest(ApiAccess.ApiConfig.PRESENT_PRESENT_LIST, post_param, retApi);
			ApiAccess.ApiModule.ModuleInstance.AccessStart(request);
		}

		private IEnumerator Callback(IDictionary receiveData)
		{
			// The list is read from the top level of the reply. The count text is capped at 99, so
			// 120 presents show "99", and the badge image shows only when at least one present
			// exists; a missing list leaves both as they were set in the scene.
			if( !Common.CommonUtil.IsEmpty( receiveData,"present_list" ) ) {
				IList present_list = receiveData ["present_list"] as IList;
				PresentCount.text = present_list.Count > 99? "99" : present_list.Count.ToString();
				PresentCountImg.gameObject.SetActive( present_list.Count > 0 );
			}
			yield return null;
		}

		private void ETCDestroy()
		{
			Notice_Btn = null;
			Option_Btn = null;
			Review_Btn = null;
			Help_Btn = null;
			PurchaseHistory_Btn = null;
			Agreement_Btn = null;
			PaymentMethod_Btn = null;
			CodePublication_Btn = null;
			Credit_Btn = null;
			GoToHP_Btn = null;
			Infomation_Btn = null;
			ChangeName_Btn = null;
			PresentCount = null;
			PresentCountImg = null;
			OptionPopUp_Go = null;
			CodePublicationPopUp_Go = null;
			PurchaseHistoryPopUp_Go = null;
			Infomation_Go = null;
			ChangeName_Go = null;
			NoticePopup = null;
			this.gameObject.SetActive(false);
			Destroy(this.gameObject);
		}
	}
}
