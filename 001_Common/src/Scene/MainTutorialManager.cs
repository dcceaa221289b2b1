/*
 * Runs the in-game tutorial on the main screen. TutorialSelecter sends steps 2, 5 and 8 to three
 * chapter methods. Each reads its checkpoint from user_tutorial_check, shows a popup, pointer and
 * skip button, and moves on by saving checkpoint + 1 and calling itself again, from a popup close
 * or from a hook on a static field of OyajiController, ObjectManager or MainManager.
 * UpdateTutorial ends a chapter: it records the next one, resets the checkpoint to 0, reports it
 * to the API and disables the component. OnEnable must run first, because every method uses the UI
 * it finds.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using Common;

/**
 * メイン画面チュートリアルマネージャー
 */ 
namespace Scene
{
	public class MainTutorialManager : MonoBehaviour
	{
		
		/// <summary>
		/// Dictionary keys for the request built in UpdateTutorial; the user id key is also the
		/// PlayerPrefs key the user id is read from.
		/// </summary>
		private const string API_KEY_USER_ID = "user_id";
		private const string API_KEY_TUTORIAL = "tutorial";
		private const string TITLE_MSG = "～説明～";

		/// <summary>
		/// Overwritten by every TutorialPopShow call, so skip callbacks hide whichever popup was
		/// shown last.
		/// </summary>
		private GameObject msgPopup;    //メッセージオブジェクト
        private Button pauseBtn;	//ポーズボタン
        private EventTrigger shildBtn;	//シールドボタン
        private EventTrigger objBreakBtn;	//ネットオブジェクト破壊ボタン
		public static bool isUseItem = false;
        private Transform weapons;	//　武器一覧スクロール表示
		/// <summary>
		/// Shown while the controls are locked by BtnAllSwichActive(false) and hidden again by the
		/// steps that need the joystick.
		/// </summary>
		private GameObject JoyStickMask;
		/// <summary>
		/// Holds the handler assigned to MainManager._tutorialCallBackShield in chapter 6.
		/// </summary>
		private UnityEngine.Events.UnityAction callback;
		/// <summary>
		/// One-shot lock: the first chapter or item method to run calls it with false and then
		/// nulls it. Controls are disabled only on entry and not each time a chapter calls itself
		/// again.
		/// </summary>
		private UnityEngine.Events.UnityAction<bool> swichActive;

		/**
		 * 始動
		 */ 
		void OnEnable()
		{
            // The lookups repeat on every enable, which also re-creates swichActive so that the
            // next chapter call locks the controls again.
            pauseBtn = GameObject.Find("MenuBtn").GetComponent<Button>();
            shildBtn = GameObject.Find("btnShield").GetComponent<EventTrigger>();
            objBreakBtn = GameObject.Find("Launcher").transform.FindChild("btnObjectBreak").GetComponent<EventTrigger>();
            weapons = GameObject.Find("WeaponInventory").GetComponent<Transform>();

			swichActive = (bool isActive) =>{
				BtnAllSwichActive(isActive);
			};

			JoyStickMask = GameObject.Find("OverlayUI").transform.FindChild("JoyStickMask").gameObject;
        }

		void OnDestroy()
		{
			shildBtn = null;
			pauseBtn = null;
			msgPopup = null;
			JoyStickMask = null;
		}
		#region TutorialSelecter
		/**
		 * 各章ごとのステップ進行
		 */ 
		public void TutorialSelecter(int nowStep)
		{
			// Any step other than 2, 5 or 8 does nothing.
			switch (nowStep)
			{
				case 2:		//第0章
					Tutorial_Chapter_3();
                    break;
				case 5:		//第3章
					Tutorial_Chapter_6();
                    break;
                case 8:     //第6章
                    Tutorial_Chapter_9();
                    break;
			}
		}
		#endregion

		#region Tutorial0chapter
		/// <summary>
		/// Handles checkpoints 0 to 5; higher values fall through without effect.
		/// </summary>
		private void Tutorial_Chapter_3()
		{
			GameObject parent = MainManager.GetMainManager()._getOverlayObj;
			CommonUtil.PointerOption pointerOpt = null;
			if(swichActive != null)
			{
				swichActive(false);
				swichActive = null;
			}

			int nowCheckPoint = PlayerPrefs.GetInt("user_tutorial_check");

			switch (nowCheckPoint)
			{
				case 0:
					// Closing the popup saves checkpoint 1 and calls this method again through
					// nextChap.
					TutorialPopShow(MsgConst.TUTORIAL_MSG_3[nowCheckPoint], parent, nowCheckPoint,Tutorial_Chapter_3);

					CommonUtil.Instance.ShowTutorialSkip(CommonConst._TUTORIAL.TUTORIAL_CHAP_4,parent,()=>{

						BtnAllSwichActive(true);
						MainManager.GetMainManager().GameStart();
						msgPopup.SetActive(false);
						gameObject.GetComponent<MainTutorialManager>().enabled = false;
					});
                    break;
				case 1:
					pointerOpt = new CommonUtil.PointerOption(parent, 40.0f, new Vector2(-150, -700));

					StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOpt));

					JoyStickMask.SetActive(false);
					// isSave is false, so closing the popup does not move the checkpoint; only the
					// collision coroutine advances it.
					TutorialPopShow(MsgConst.TUTORIAL_MSG_3[nowCheckPoint], parent, nowCheckPoint, ()=>{
						
						Destroy(msgPopup);
						
						// Only contact with a collider on CorsorLayer counts. Any other layer
						// returns early and the step keeps waiting.
						OyajiController.coliderCallback = (Collider2D colider) =>{
							if(colider.gameObject.layer != LayerMask.NameToLayer("CorsorLayer"))
							{
								return;
							}
							StartCoroutine(coliderOyajiCorsor(pointerOpt));
						};

					}, null, false);
					CommonUtil.Instance.ShowTutorialSkip(CommonConst._TUTORIAL.TUTORIAL_CHAP_4,parent,()=>{

						if(pointerOpt != null)
						{
							pointerOpt.run =false;
						}

						BtnAllSwichActive(true);
						MainManager.GetMainManager().GameStart();
						OyajiController.coliderCallback = null;

						StopCoroutine(coliderOyajiCorsor(pointerOpt));
						msgPopup.SetActive(false);
						gameObject.GetComponent<MainTutorialManager>().enabled = false;
					});
					break;
				case 2:
					pointerOpt = new CommonUtil.PointerOption(parent, 290.0f, new Vector2(280, -750));

					StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOpt));

					// The lock made every weapon button non-interactable; only the capture item is
					// opened again for this step.
					weapons.FindChild("CaptureItem").GetComponent<Button>().interactable = true;
					JoyStickMask.SetActive(false);
					// TutorialPopShow runs this second callback before nextChap, so the pointer is
					// stopped before the next checkpoint is drawn.
					TutorialPopShow(MsgConst.TUTORIAL_MSG_3[nowCheckPoint], parent, nowCheckPoint, Tutorial_Chapter_3, () =>
					{
						if (pointerOpt != null)
						{
							pointerOpt.run = false;
						}
					});
					CommonUtil.Instance.ShowTutorialSkip(CommonConst._TUTORIAL.TUTORIAL_CHAP_4,parent,()=>{
						
						if(pointerOpt != null)
						{
							pointerOpt.run = false;
						}
						
						BtnAllSwichActive(true);
						msgPopup.SetActive(false);
						MainManager.GetMainManager().GameStart();
						gameObject.GetComponent<MainTutorialManager>().enabled = false;
					});
					break;
				case 3:
					pointerOpt = new CommonUtil.PointerOption(parent, 290.0f, new Vector2(280, -750));
					
					StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOpt));
					
					weapons.FindChild("CaptureItem").GetComponent<Button>().interactable = true;
					JoyStickMask.SetActive(false);
					TutorialPopShow(MsgConst.TUTORIAL_MSG_3[nowCheckPoint], parent, nowCheckPoint, Tutorial_Chapter_3, () =>
					{
						if (pointerOpt != null)
						{
							pointerOpt.run = false;
						}
					});
					CommonUtil.Instance.ShowTutorialSkip(CommonConst._TUTORIAL.TUTORIAL_CHAP_4,parent,()=>{
						
						if(pointerOpt != null)
						{
							pointerOpt.run = false;
						}
						
						BtnAllSwichActive(true);
						msgPopup.SetActive(false);
						MainManager.GetMainManager().GameStart();
						gameObject.GetComponent<MainTutorialManager>().enabled = false;
					});
					break;
				case 4:
				pointerOpt = new CommonUtil.PointerOption(parent, 290.0f, new Vector2(280, -750));
					
					StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOpt));
					
					weapons.FindChild("CaptureItem").GetComponent<Button>().interactable = true;
					JoyStickMask.SetActive(false);
					// This step has no popup of its own. The previous one is removed, and progress
					// waits for contact with NetLayer, which coliderNet handles.
					Destroy(msgPopup);
					OyajiController.coliderCallback = (Collider2D colider) =>{
						if(colider.gameObject.layer != LayerMask.NameToLayer("NetLayer"))
						{
							return;
						}
						StartCoroutine(coliderNet(pointerOpt));
					};

					break;
				case 5:
					weapons.FindChild("CaptureItem").GetComponent<Button>().interactable = true;
					JoyStickMask.SetActive(false);
					// Checkpoint 5 shows message 4, because checkpoint 4 shows no message. Closing
					// it ends the chapter through UpdateTutorial instead of coming back here.
					TutorialPopShow(MsgConst.TUTORIAL_MSG_3[nowCheckPoint - 1], parent, nowCheckPoint, ()=>{
						
						UpdateTutorial(CommonConst._TUTORIAL.TUTORIAL_CHAP_4);
						BtnAllSwichActive(true);

					});
					CommonUtil.Instance.ShowTutorialSkip(CommonConst._TUTORIAL.TUTORIAL_CHAP_4,parent,()=>{

						BtnAllSwichActive(true);
						MainManager.GetMainManager().GameStart();
						msgPopup.SetActive(false);
						gameObject.GetComponent<MainTutorialManager>().enabled = false;

					});
					break;

			}
		}
        #endregion

		#region Tutorial3chapter
        /// <summary>
        /// Handles checkpoints 0 to 4. Checkpoint 2 adds a second message through the shield hook,
        /// and checkpoint 3 may pass on at once.
        /// </summary>
        private void Tutorial_Chapter_6()
        {
            GameObject parent = MainManager.GetMainManager()._getOverlayObj;
			CommonUtil.PointerOption pointerOpt = null;

			if(swichActive != null)
			{
				swichActive(false);
				swichActive = null;
			}

            int nowCheckPoint = PlayerPrefs.GetInt("user_tutorial_check");

			switch(nowCheckPoint)
			{
				case 0:
					TutorialPopShow(MsgConst.TUTORIAL_MSG_6[nowCheckPoint], parent, nowCheckPoint, Tutorial_Chapter_6);
					CommonUtil.Instance.ShowTutorialSkip(CommonConst._TUTORIAL.TUTORIAL_CHAP_7,parent,()=>{

						BtnAllSwichActive(true);
						MainManager.GetMainManager().GameStart();
						msgPopup.SetActive(false);
						gameObject.GetComponent<MainTutorialManager>().enabled = false;

					});
					break;
				case 1:
					pointerOpt = new CommonUtil.PointerOption(parent, 290.0f, new Vector2(70, 800));

					StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOpt));

					TutorialPopShow(MsgConst.TUTORIAL_MSG_6[nowCheckPoint], parent, nowCheckPoint, Tutorial_Chapter_6,() =>{
						if (pointerOpt != null)
						{
							pointerOpt.run = false;
						}
					});
					CommonUtil.Instance.ShowTutorialSkip(CommonConst._TUTORIAL.TUTORIAL_CHAP_7,parent,()=>{
						
						if(pointerOpt != null)
						{
							pointerOpt.run = false;
						}
						
						BtnAllSwichActive(true);
						MainManager.GetMainManager().GameStart();
						msgPopup.SetActive(false);
						gameObject.GetComponent<MainTutorialManager>().enabled = false;
					});
					break;
				case 2:
					pointerOpt = new CommonUtil.PointerOption(parent, 290.0f, new Vector2(70, -800));

					StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOpt));

					shildBtn.enabled = true;
					// Closing this popup already saves checkpoint 3, but the method is not called
					// again here. The next step starts only when MainManager invokes the stored
					// callback.
					TutorialPopShow(MsgConst.TUTORIAL_MSG_6[nowCheckPoint], parent, nowCheckPoint, ()=>{

						callback = () =>
						{
							// nowCheckPoint is still 2 in this closure, so closing this popup
							// saves 3 again and calls the method again at checkpoint 3.
							TutorialPopShow(MsgConst.TUTORIAL_MSG_6[nowCheckPoint + 1], parent, nowCheckPoint,Tutorial_Chapter_6);
							
							if (pointerOpt != null)
							{
								pointerOpt.run = false;
							}

							CommonUtil.Instance.ShowTutorialSkip(CommonConst._TUTORIAL.TUTORIAL_CHAP_7,parent,() => {
								BtnAllSwichActive(true);
								MainManager.GetMainManager().GameStart();
								MainManager._tutorialCallBackShield = null;
								msgPopup.SetActive(false);
								gameObject.GetComponent<MainTutorialManager>().enabled = false;
							});
							MainManager._tutorialCallBackShield = null;
						};

						MainManager._tutorialCallBackShield = callback;

					});
					CommonUtil.Instance.ShowTutorialSkip(CommonConst._TUTORIAL.TUTORIAL_CHAP_7,parent,()=>{
						
						if(pointerOpt != null)
						{
							pointerOpt.run = false;
						}
						
						BtnAllSwichActive(true);
						msgPopup.SetActive(false);
						MainManager.GetMainManager().GameStart();
						gameObject.GetComponent<MainTutorialManager>().enabled = false;
						
					});

					break;
				case 3:
					shildBtn.enabled = true;
					// If the shield object is active, moving to checkpoint 4 waits for the next
					// _tutorialCallBackShield call. Otherwise the method saves 4 and calls itself
					// again at once.
					if(MainManager.GetMainManager()._getShield.activeInHierarchy)
					{
						pointerOpt = new CommonUtil.PointerOption(parent, 290.0f, new Vector2(70, -800));

						StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOpt));

						callback = () => {
							if (pointerOpt != null)
							{
								pointerOpt.run = false;
							}

							MainManager._tutorialCallBackShield = null;
							PlayerPrefs.SetInt("user_tutorial_check", nowCheckPoint + 1);
							PlayerPrefs.Save();
							Tutorial_Chapter_6();
						};
						
						MainManager._tutorialCallBackShield = callback;
					}
					else
					{
						PlayerPrefs.SetInt("user_tutorial_check", nowCheckPoint + 1);
						PlayerPrefs.Save();
						Tutorial_Chapter_6();
					}
					break;
				case 4:
					// Uses message 5 for checkpoint 4: message 3 was shown from the checkpoint 2
					// callback, and message 4 belongs to Tutorial_ItemUse.
					TutorialPopShow(MsgConst.TUTORIAL_MSG_6[nowCheckPoint + 1], parent, nowCheckPoint,()=>{
						UpdateTutorial(CommonConst._TUTORIAL.TUTORIAL_CHAP_7);
						BtnAllSwichActive(true);
					});
					CommonUtil.Instance.ShowTutorialSkip(CommonConst._TUTORIAL.TUTORIAL_CHAP_7,parent,()=>{
						
						BtnAllSwichActive(true);
						MainManager.GetMainManager().GameStart();
						msgPopup.SetActive(false);
						gameObject.GetComponent<MainTutorialManager>().enabled = false;
						
					});
					break;
			}

        }
		#endregion

		#region Tutorial6chapter
		/// <summary>
		/// Handles checkpoints 0 to 2. Progress comes from an ObjectManager collision, then from a
		/// popup shown after the pointer, then from UpdateTutorial.
		/// </summary>
		private void Tutorial_Chapter_9()
		{
            GameObject parent = MainManager.GetMainManager()._getOverlayObj;
			CommonUtil.PointerOption pointerOpt = null;

			if(swichActive != null)
			{
				swichActive(false);
				swichActive = null;
			}

			int nowCheckPoint = PlayerPrefs.GetInt("user_tutorial_check");
			
			switch(nowCheckPoint)
			{
				case 0:
					pointerOpt = new CommonUtil.PointerOption(parent, 290.0f, new Vector2(-420, -800));
					StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOpt));

					JoyStickMask.SetActive(false);

					TutorialPopShow(MsgConst.TUTORIAL_MSG_9[nowCheckPoint], parent, nowCheckPoint, ()=>{
						Destroy(msgPopup);

						// Same pattern as the OyajiController hook in chapter 3, but placed on
						// ObjectManager. Only CorsorLayer contacts start coliderObjectCorsor.
						ObjectManager.coliderCallback = (Collider2D colider) =>{

							if(colider.gameObject.layer != LayerMask.NameToLayer("CorsorLayer"))
							{
								return;
							}

							StartCoroutine(coliderObjectCorsor(pointerOpt));
						};
						
					}, null, false);
					CommonUtil.Instance.ShowTutorialSkip(CommonConst._TUTORIAL.TUTORIAL_CHAP_10, parent, () => {
						
						if(pointerOpt != null)
						{
							pointerOpt.run = false;
						}
					
							BtnAllSwichActive(true);
							msgPopup.SetActive(false);
						ObjectManager.coliderCallback = null;
							StopCoroutine(coliderObjectCorsor(pointerOpt));
							MainManager.GetMainManager().GameStart();
					});
					break;
				case 1:
					pointerOpt = new CommonUtil.PointerOption(parent, 290.0f, new Vector2(80, -550));
					pointerOpt.animeTimes = 2;
					// The popup and skip button are not created here directly. They appear only
					// when ShowPointer invokes this callBack.
					pointerOpt.callBack = () =>{
						TutorialPopShow(MsgConst.TUTORIAL_MSG_9[nowCheckPoint], parent, nowCheckPoint, Tutorial_Chapter_9);
						CommonUtil.Instance.ShowTutorialSkip(CommonConst._TUTORIAL.TUTORIAL_CHAP_10, parent, () => {
							
							BtnAllSwichActive(true);
							MainManager.GetMainManager().GameStart();
							msgPopup.SetActive(false);
						});
					};
					StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOpt));
					JoyStickMask.SetActive(false);

					break;
				case 2:
					objBreakBtn.enabled = true;
					JoyStickMask.SetActive(false);
					// Closing this popup enables the controls first and then finishes the chapter;
					// BtnAllSwichActive therefore still sees the old user_tutorial value.
					TutorialPopShow(MsgConst.TUTORIAL_MSG_9[nowCheckPoint], parent, nowCheckPoint, ()=>{
						
							BtnAllSwichActive(true);
							UpdateTutorial(CommonConst._TUTORIAL.TUTORIAL_CHAP_10);
					});
					CommonUtil.Instance.ShowTutorialSkip(CommonConst._TUTORIAL.TUTORIAL_CHAP_10, parent, () => {
						
						BtnAllSwichActive(true);
						MainManager.GetMainManager().GameStart();
						msgPopup.SetActive(false);
					});
					break;
			}

		}
		#endregion

		#region Tutorialitemchapter
		/**
		 * チュートリアル専用アイテム使用
		 */ 
		public void Tutorial_ItemUse()
		{
			GameObject parent = MainManager.GetMainManager()._getOverlayObj;
			CommonUtil.PointerOption pointerOpt = null;

			if(swichActive != null)
			{
				swichActive(false);
				swichActive = null;
			}

			// Keyed on user_item_tutorial rather than the chapter checkpoint; only the value 4
			// does anything.
			int nowItemCheckPoint = PlayerPrefs.GetInt("user_item_tutorial");
			
			switch (nowItemCheckPoint)
			{
				case 4:
					// Starts at -1, so it ends as the number of active weapon buttons minus one.
					int count = -1;
					Button itemBtn = null;
					foreach (Transform item in weapons)
					{
						Button btn = item.GetComponent<Button>();
						if (btn != null)
						{
							if (item.gameObject.name.Equals("Item_1"))
							{
								item.GetComponent<Button>().interactable = true;
								itemBtn = btn;
							}

							if (item.gameObject.activeInHierarchy)
							{
								count++;
							}
						}
					}

					// For example, 3 active buttons give count 2 and x = 500 - 300 = 200. With no
					// active button, count stays -1 and x = 650.
					pointerOpt = new CommonUtil.PointerOption(parent, 290.0f, new Vector2(500 - (150 * count), -900));

					StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOpt));

					// The popup gets the chapter checkpoint, and isSave stays true, so closing it
					// also adds one to user_tutorial_check as well as saving user_item_tutorial +
					// 1.
					TutorialPopShow(MsgConst.TUTORIAL_MSG_6[4], parent, PlayerPrefs.GetInt("user_tutorial_check"), () => {
						PlayerPrefs.SetInt("user_item_tutorial", nowItemCheckPoint + 1);
						PlayerPrefs.Save();
						itemBtn.interactable = false;

						BtnAllSwichActive(true);

						gameObject.GetComponent<MainTutorialManager>().enabled = false;
						MainManager.GetMainManager().GameStart();
					}, () =>
					{
						if (pointerOpt != null)
						{
							pointerOpt.run = false;
						}
					});

					CommonUtil.Instance.ShowTutorialSkip(CommonConst._TUTORIAL.TUTORIAL_CHAP_13, parent, () =>
					{
						if (pointerOpt != null)
						{
							pointerOpt.run = false;
						}

						BtnAllSwichActive(true);
						gameObject.GetComponent<MainTutorialManager>().enabled = false;
						MainManager.GetMainManager().GameStart();


						msgPopup.SetActive(false);
					}, 5);
					break;
			}

		}

		/// <summary>
		/// Clearing the static hook before the first yield means that later contacts, or coroutines
		/// started by them, see null and exit. Each checkpoint therefore advances at most once.
		/// After one second it adds one to the checkpoint, stops the pointer and calls chapter 3
		/// again.
		/// </summary>
		private IEnumerator coliderOyajiCorsor(CommonUtil.PointerOption pointer)
		{
			if(OyajiController.coliderCallback == null)
			{
				yield break;
			}
			OyajiController.coliderCallback = null;
			yield return new WaitForSeconds(1);
			PlayerPrefs.SetInt("user_tutorial_check", PlayerPrefs.GetInt("user_tutorial_check") + 1);
			PlayerPrefs.Save();

			if (pointer != null)
			{
				pointer.run = false;
			}
			Tutorial_Chapter_3();
		}

		/// <summary>
		/// Same as coliderOyajiCorsor, but guards on ObjectManager's hook and calls chapter 9
		/// again.
		/// </summary>
		private IEnumerator coliderObjectCorsor(CommonUtil.PointerOption pointer)
		{
			if(ObjectManager.coliderCallback == null)
			{
				yield break;
			}
			ObjectManager.coliderCallback = null;
			yield return new WaitForSeconds(1);
			PlayerPrefs.SetInt("user_tutorial_check", PlayerPrefs.GetInt("user_tutorial_check") + 1);
			PlayerPrefs.Save();

			if (pointer != null)
			{
				pointer.run = false;
			}
			Tutorial_Chapter_9();
		}

		/// <summary>
		/// Started by NetLayer contacts in chapter 3 checkpoint 4; it guards on OyajiController's
		/// hook and calls chapter 3 again.
		/// </summary>
		private IEnumerator coliderNet(CommonUtil.PointerOption pointer)
		{
			if(OyajiController.coliderCallback == null)
			{
				yield break;
			}
			OyajiController.coliderCallback = null;
			yield return new WaitForSeconds(1);
			PlayerPrefs.SetInt("user_tutorial_check", PlayerPrefs.GetInt("user_tutorial_check") + 1);
			PlayerPrefs.Save();

			if (pointer != null)
			{
				pointer.run = false;
			}
			Tutorial_Chapter_3();
		}

		#endregion

		#region MsgPopup
		/**
		 * メッセージ表示ポップアップ
		 */ 
		private void TutorialPopShow(string msg,GameObject parent ,int nowCheckPoint, UnityEngine.Events.UnityAction nextChap = null,UnityEngine.Events.UnityAction callback = null, bool isSave = true)
		{
			// On close, the order is: save checkpoint + 1, hide the skip button, run callback,
			// then run nextChap. The save must come before nextChap, which reads the checkpoint
			// again.
			msgPopup = CommonUtil.Instance.ShowMsgPop(msg,35, false, () =>{

				if (isSave)
				{
					PlayerPrefs.SetInt("user_tutorial_check", nowCheckPoint + 1);
					PlayerPrefs.Save();
				}
            
				if (CommonUtil.Instance._skipBtn != null)
				{
					CommonUtil.Instance._skipBtn.gameObject.SetActive(false);

				}
						
				if (callback != null)
				{
					callback();
				}

				if (nextChap != null)
				{
					nextChap();
				}
			}, parent, TextAnchor.MiddleLeft, null, true,TITLE_MSG);
		}
		#endregion

		#region CommonTutorialMethod
		/**
		 * チュートリアルのデータ更新
		 */ 
		private void UpdateTutorial(CommonConst._TUTORIAL chaptor)
		{
			// Resetting user_tutorial_check to 0 lets the chapter that starts next begin at its
			// case 0. The int cast of chaptor goes both into user_tutorial and into the API
			// request.
			MainManager.GetMainManager().GameStart();
			PlayerPrefs.SetInt("user_tutorial", (int)chaptor);
			PlayerPrefs.SetInt("user_tutorial_check", 0);
			PlayerPrefs.Save();
			System.Collections.IDictionary dic = new System.Collections.Generic.Dictionary<string, object>() {
				{API_KEY_USER_ID,PlayerPrefs.GetString(API_KEY_USER_ID)},{API_KEY_TUTORIAL,(int)chaptor}
			};
			ApiAccess.ApiModule.ModuleInstance.AccessStart(new ApiAccess.ApiRequest(ApiAccess.ApiConfig.USER_DATA_TUTORIAL_FLAG, dic));
			gameObject.GetComponent<MainTutorialManager>().enabled = false;
		}

		/**
		 * 画面上の機能ボタンを無効
		 */ 
		private void BtnAllSwichActive(bool isActive)
		{
			// The lock branch: pause, shield, object-break and every weapon button are turned off,
			// and the joystick mask is shown.
			if (isActive == false)
			{
				pauseBtn.interactable = isActive;
				shildBtn.enabled = isActive;
				objBreakBtn.enabled = isActive;
				JoyStickMask.SetActive(!isActive);
				foreach (Transform item in weapons)
				{
					Button btn = item.GetComponent<Button>();
					if (btn != null)
					{
						item.GetComponent<Button>().interactable = isActive;
					}
				}
				return;
			}

			// The unlock state depends on the stored chapter. At 3, shield and object-break stay
			// off; at 6, only object-break stays off; any other value turns everything on. Callers
			// that run UpdateTutorial first already see the new chapter here.
			int nowCheckPoint = PlayerPrefs.GetInt("user_tutorial");
			switch (nowCheckPoint)
			{
				case 3:
					pauseBtn.interactable = true;
					shildBtn.enabled = false;
					objBreakBtn.enabled = false;
					JoyStickMask.SetActive(false);
					foreach (Transform item in weapons)
					{
						Button btn = item.GetComponent<Button>();
						if (btn != null)
						{
							item.GetComponent<Button>().interactable = true;
						}
					}
					break;
				case 6:
					pauseBtn.interactable = true;
					shildBtn.enabled = true;
					objBreakBtn.enabled = false;
					JoyStickMask.SetActive(false);

					foreach (Transform item in weapons)
					{
						Button btn = item.GetComponent<Button>();
						if (btn != null)
						{
							item.GetComponent<Button>().interactable = true;
						}
					}
					break;
				case 9:
					pauseBtn.interactable = true;
					shildBtn.enabled = true;
					objBreakBtn.enabled = true;
					JoyStickMask.SetActive(false);

					foreach (Transform item in weapons)
					{
						Button btn = item.GetComponent<Button>();
						if (btn != null)
						{
							item.GetComponent<Button>().interactable = true;
						}
					}
					break;
				default:
					pauseBtn.interactable = true;
					shildBtn.enabled = true;
					objBreakBtn.enabled = true;
					JoyStickMask.SetActive(false);

					foreach (Transform item in weapons)
					{
						Button btn = item.GetComponent<Button>();
						if (btn != null)
						{
							item.GetComponent<Button>().interactable = true;
						}
					}
					break;
			}
		}
		#endregion

	}
}
