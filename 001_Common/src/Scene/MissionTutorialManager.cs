/*
 * Runs three guided walkthroughs on the mission screen, each one a step machine whose current step
 * is stored in the PlayerPrefs key "user_tutorial_check". TutorialSelecter maps a progress value
 * to Tutorial_2, Tutorial_5 or Tutorial_8 and resets that key to 0 first. At each step the method
 * disables the buttons the player must not press, starts a pointer through CommonUtil.ShowPointer,
 * and stores a click handler in the shared static _callback; the handler writes the next step
 * number, saves, and calls the same method again. Message steps go through TutorialPopShow, whose
 * close handler advances the key and re-enters the method by name. The last step of each
 * walkthrough stores "user_tutorial" locally and posts it to the server through ApiAccess.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Common;

namespace Scene 
{
    /// <summary>
    /// ミッション画面のチュートリアル管理
    /// </summary>
    public class MissionTutorialManager : MonoBehaviour
    {
        #region ◆定数

        /// <summary> Ａｐｉキー名：ユーザーID </summary>
	    private const string API_KEY_USER_ID = "user_id";

        /// <summary> API用」キー名：チュートリアル進行度 </summary>
        private const string API_KEY_TUTORIAL = "tutorial";

        /// <summary> メッセージタイトル </summary>
        private const string TITLE_MSG = "～説明～";

        #endregion

        #region ◆変数宣言

        /// <summary> 自身のインスタンス </summary>
        private static MissionTutorialManager _mInstance = null;

        /// <summary> ボタン設定用変数 </summary>
        private static UnityEngine.Events.UnityAction _callback;

        /// <summary> 親ゲームデータ </summary>
		[SerializeField]
		private GameObject _parentObj;

        /// <summary> リストノード１ </summary>
		[SerializeField]
		public Button _listNode_1;

        /// <summary> リストノード２ </summary>
		[SerializeField]
		public Button _listNode_2;

        /// <summary> リストノード３ </summary>
		[SerializeField]
		public Button _listNode_3;

        /// <summary> リストノード４ </summary>
		[SerializeField]
		public Button _listNode_4;

        /// <summary> リストノード５ </summary>
		[SerializeField]
		public Button _listNode_5;

        /// <summary> リストノード６ </summary>
		[SerializeField]
		public Button _listNode_6;

        /// <summary> リストノード７ </summary>
		[SerializeField]
		public Button _listNode_7;

        /// <summary> リストノード８ </summary>
		[SerializeField]
		public Button _listNode_8;

        /// <summary> 戻るボタン </summary>
		[SerializeField]
		public Button _backBtn;

        /// <summary> リストノードサブミットボタン１ </summary>
		[SerializeField]
		private Button _listNodeSubmit_1;

        /// <summary> デッキサブミット </summary>
		[SerializeField]
		private Button _deckSubmit;

        /// <summary> デッキキャンセル </summary>
		[SerializeField]
		private Button _deckCancel;

        /// <summary> デッキ左ボタン </summary>
		[SerializeField]
		private Button _deckLeft;

        /// <summary> デッキ右ボタン </summary>
		[SerializeField]
		private Button _deckRigth;

        /// <summary> トランスサブミット </summary>
		[SerializeField]
		private Button _sceneTranceSubmit;

        /// <summary> トランスキャンセル </summary>
		[SerializeField]
		private Button _sceneTranceCancel;

        /// <summary> デッキ親ノード１ </summary>
		[SerializeField]
		private Button _deckOyajiNode_1;

        /// <summary> デッキスロットノード１ </summary>
		[SerializeField]
		private Button _deckSlotNode_1;

        /// <summary> デッキスロットノード２ </summary>
		[SerializeField]
		private Button _deckSlotNode_2;

        /// <summary> デッキスロットノード３ </summary>
		[SerializeField]
		private Button _deckSlotNode_3;

        /// <summary> デッキスロットノード４ </summary>
		[SerializeField]
		private Button _deckSlotNode_4;

        /// <summary> デッキスロットノード５ </summary>
		[SerializeField]
		private Button _deckSlotNode_5;

        /// <summary> ソートボタン </summary>
		[SerializeField]
		private Button _sortBtn;

        /// <summary> ポップアップ設定用変数 </summary>
        private GameObject _msgPop;

        #region▼TAB

        /// <summary> デッキ親タブ </summary>
        [SerializeField]
        private Button _oyajiTab;

        /// <summary> デッキアイテムタブ </summary>
        [SerializeField]
        private Button _itemTab;

        /// <summary> デッキスキンタブ </summary>
        [SerializeField]
        private Button _skinTab;

        #endregion

        #endregion

        #region ◆プロパティ

        /// <summary>
        /// 自身のインスタンス(本体)
        /// </summary>
		public static MissionTutorialManager Instance
		{
			// The component is looked up lazily on first read: first the scene object named "UI",
			// then its child "TutorialManager". If either one is missing, the chained `.transform`
			// or `GetComponent` call throws a NullReferenceException. The result is cached in
			// `_mInstance` until OnDestroy clears it, after which the next read searches the scene
			// again. The skip and pointer delegates below reach the buttons through this property
			// rather than `this`, so the names in the search must stay in step with the scene
			// hierarchy.
			get {
				// The cached reference is only replaced when it is null, so the hierarchy search
				// runs only on the first read or after OnDestroy has cleared the cache.
				if ( _mInstance == null ) {
				    Transform trUI = GameObject.Find("UI").transform;
					_mInstance = trUI.FindChild("TutorialManager").GetComponent<MissionTutorialManager>();
				}
				return _mInstance;
			}
		}

        #endregion


        /// <summary>
        /// 取得したレベルとプレイヤーデータを比較し順番に呼び出し
        /// </summary>
        public void TutorialSelecter(int nowStep)
        {
            // Progress values map to walkthroughs in groups of three: 1–3 go to Tutorial_2, 4–6 to
            // Tutorial_5 and 7–9 to Tutorial_8. Any other value, such as 0 or 10, matches no case,
            // so nothing runs and the stored step is left as it was. For example, nowStep 5 resets
            // the step key to 0 and starts Tutorial_5 at its first pointer.
            switch (nowStep)
            {
                case 1:
                case 2:
                case 3:
                    //【状態】リザルト後
                    PlayerPrefs.SetInt("user_tutorial_check", 0);
                    Tutorial_2();
                    break;
                case 4:
                case 5:
                case 6:
                    //【状態】2章リザルト後
                    PlayerPrefs.SetInt("user_tutorial_check", 0);
                    Tutorial_5();
                    break;
                case 7:
                case 8:
                case 9:
                    //【状態】３章リザルト後
                    PlayerPrefs.SetInt("user_tutorial_check", 0);
                    Tutorial_8();
                    break;
            }
        }

        /// <summary>
        /// チュートリアル：第二段階
        /// </summary>
        private void Tutorial_2()
        {
            // GetInt returns 0 when the key has never been written, which also starts at case 0.
            // This walkthrough runs steps 0 to 5: message, list node 1, its submit, message, deck
            // submit, scene-transition submit. A value outside 0–5 matches no case and does
            // nothing.
            int nowTutorialCommand = PlayerPrefs.GetInt("user_tutorial_check");
            switch (nowTutorialCommand)
            {
                case 0:
                    // Closing this popup makes TutorialPopShow store step 1 and call Tutorial_2
                    // again by name. The delegate passed here runs just before that call and hides
                    // the shared skip button.
                    TutorialPopShow(MsgConst.TUTORIAL_MSG_2[0], _parentObj, nowTutorialCommand, "Tutorial_2", delegate
                    {
                        (CommonUtil.Instance._skipBtn).gameObject.SetActive(false);
                    });
                    // The launcher flag is raised and its buttons are disabled together. Case 1
                    // lowers the flag, and so does the skip handler below, which then re-enables
                    // the ADV_BTN category.
                    LauncherManager._mustInactive = true;
                    LauncherManager.ActiveInactiveSetting(false, LauncherManager.BTN_CATEGPRY.NONE);

                    //SKIP関係
                    CommonUtil.Instance.ShowTutorialSkip(CommonConst._TUTORIAL.TUTORIAL_CHAP_3, _parentObj, delegate
                    {
                        LauncherManager._mustInactive = false;
                        LauncherManager.ActiveInactiveSetting(true, LauncherManager.BTN_CATEGPRY.ADV_BTN);
                        Instance._msgPop.SetActive(false);
                    },0);
                    break;

                // This case is entered from the popup's close handler. Nodes 2–8 and the back
                // button are disabled, so list node 1 is the only target left; the pointer sits at
                // offset (325, -30) with angle 40 relative to that node.
                case 1:
                    LauncherManager._mustInactive = false;
                    _listNode_2.interactable = false;
                    _listNode_3.interactable = false;
                    _listNode_4.interactable = false;
                    _listNode_5.interactable = false;
                    _listNode_6.interactable = false;
                    _listNode_7.interactable = false;
                    _listNode_8.interactable = false;
                    _backBtn.interactable = false;
                    CommonUtil.PointerOption pointerOpt_2_1 = new CommonUtil.PointerOption();
                    pointerOpt_2_1.parent = _listNode_1.gameObject;
                    pointerOpt_2_1.angle = 40f;
                    pointerOpt_2_1.pos = new Vector3(325f, -30f, 0f);
                    // The options object is filled in before ShowPointer is called. The click
                    // handler then sets `run` to false on the same captured variable.
                    StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOpt_2_1));
                    // This handler does not remove itself from node 1. The next case removes it,
                    // which is why that removal must read `_callback` before the variable is
                    // reassigned.
                    _callback = delegate
                    {
                        pointerOpt_2_1.run = false;
                        PlayerPrefs.SetInt("user_tutorial_check", 2);
                        PlayerPrefs.Save();
                        Tutorial_2();
                    };
                    _listNode_1.onClick.AddListener(_callback);
                    // Launcher buttons are disabled again after the pointer is set up, because
                    // case 1 lowered `_mustInactive` at the start of this case.
                    LauncherManager.ActiveInactiveSetting(false, LauncherManager.BTN_CATEGPRY.NONE);
                    break;
                // Step 2 points at the submit button that belongs to list node 1, at offset (130,
                // -30). The list lock from case 1 is applied again, because this case can also be
                // entered directly from a saved step value.
                case 2:
                    _listNode_2.interactable = false;
                    _listNode_3.interactable = false;
                    _listNode_4.interactable = false;
                    _listNode_5.interactable = false;
                    _listNode_6.interactable = false;
                    _listNode_7.interactable = false;
                    _listNode_8.interactable = false;
                    _backBtn.interactable = false;
                    CommonUtil.PointerOption pointerOpt_2_2 = new CommonUtil.PointerOption();
                    pointerOpt_2_2.parent = _listNodeSubmit_1.gameObject;
                    pointerOpt_2_2.angle = 40f;
                    pointerOpt_2_2.pos = new Vector3(130f, -30f, 0f);
                    StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOpt_2_2));
                    // `_callback` still holds the case 1 delegate at this point, so this removes
                    // node 1's handler. If the removal ran after the reassignment below, it would
                    // target the new delegate and node 1 would keep advancing the walkthrough.
                    _listNode_1.onClick.RemoveListener(_callback);
                    _callback = delegate
                    {
                        // `_callback` is read when the click happens, and at that moment it is
                        // still this delegate, so the handler removes itself before it advances to
                        // step 3.
                        _listNodeSubmit_1.onClick.RemoveListener(_callback);
                        PlayerPrefs.SetInt("user_tutorial_check", 3);
                        PlayerPrefs.Save();
                        pointerOpt_2_2.run = false;
                        Tutorial_2();
                    };
                    _listNodeSubmit_1.onClick.AddListener(_callback);
                    LauncherManager.ActiveInactiveSetting(false, LauncherManager.BTN_CATEGPRY.NONE);
                    break;
                // Step 3 shows the second message; closing it stores 4 and re-enters. The list
                // nodes are still disabled from step 2, so the skip handler turns nodes 2–8 and
                // the back button back on before it restores the launcher and hides the popup.
                case 3:
                    TutorialPopShow(MsgConst.TUTORIAL_MSG_2[1], _parentObj, nowTutorialCommand, "Tutorial_2", delegate
                    {
                        (CommonUtil.Instance._skipBtn).gameObject.SetActive(false);
                    });

                    //SKIPボタン関係
                    CommonUtil.Instance.ShowTutorialSkip(CommonConst._TUTORIAL.TUTORIAL_CHAP_3, _parentObj, delegate
                    {
                        Instance._listNode_2.interactable = true;
                        Instance._listNode_3.interactable = true;
                        Instance._listNode_4.interactable = true;
                        Instance._listNode_5.interactable = true;
                        Instance._listNode_6.interactable = true;
                        Instance._listNode_7.interactable = true;
                        Instance._listNode_8.interactable = true;
                        Instance._backBtn.interactable = true;
                        LauncherManager.ActiveInactiveSetting(true, LauncherManager.BTN_CATEGPRY.ADV_BTN);
                        Instance._msgPop.SetActive(false);
                    },0);
                    break;
                // Step 4 runs on the deck screen. The list, back, deck cancel, deck left and
                // right, the three tabs and sort are all disabled, and the pointer is set on deck
                // submit at angle 0, offset (105, -105). This handler does not remove itself from
                // `_deckSubmit`.
                case 4:
                    _listNode_2.interactable = false;
                    _listNode_3.interactable = false;
                    _listNode_4.interactable = false;
                    _listNode_5.interactable = false;
                    _listNode_6.interactable = false;
                    _listNode_7.interactable = false;
                    _listNode_8.interactable = false;
                    _backBtn.interactable = false;
                    _deckCancel.interactable = false;
                    _deckLeft.interactable = false;
                    _deckRigth.interactable = false;
                    _oyajiTab.interactable = false;
                    _itemTab.interactable = false;
                    _skinTab.interactable = false;
                    _sortBtn.interactable = false;
                    CommonUtil.PointerOption pointerOpt_2_3 = new CommonUtil.PointerOption();
                    pointerOpt_2_3.parent = _deckSubmit.gameObject;
                    pointerOpt_2_3.angle = 0f;
                    pointerOpt_2_3.pos = new Vector3(105f, -105f, 0f);
                    StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOpt_2_3));
                    _callback = delegate
                    {
                        PlayerPrefs.SetInt("user_tutorial_check", 5);
                        PlayerPrefs.Save();
                        pointerOpt_2_3.run = false;
                        Tutorial_2();
                    };
                    _deckSubmit.onClick.AddListener(_callback);
                    LauncherManager.ActiveInactiveSetting(false, LauncherManager.BTN_CATEGPRY.NONE);
                    break;
                // Step 5 is the last step. Scene-transition cancel is disabled, so the only way
                // forward is scene-transition submit, where the pointer sits at offset (100, -80).
                case 5:
                    _sceneTranceCancel.interactable = false;
                    CommonUtil.PointerOption pointerOpt_2_4 = new CommonUtil.PointerOption();
                    pointerOpt_2_4.parent = _sceneTranceSubmit.gameObject;
                    pointerOpt_2_4.angle = 40f;
                    pointerOpt_2_4.pos = new Vector3(100f, -80f, 0f);
                    StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOpt_2_4));
                    _callback = delegate
                    {
                        pointerOpt_2_4.run = false;
                        // All listeners are cleared from the launcher's shared mission button, and
                        // the step key goes back to 0, so no half-finished step is left stored
                        // once this walkthrough has been completed.
                        LauncherManager._staticMissionBtn.onClick.RemoveAllListeners();

                        //保存しているチュートリアルデータを初期化
                        PlayerPrefs.SetInt("user_tutorial_check", 0);
                        PlayerPrefs.Save();
                        LauncherManager._staticMissionBtn.onClick.RemoveAllListeners();

                        // The completed walkthrough is stored in "user_tutorial" as 2, and the
                        // same value is sent to the server below. The other two walkthroughs store
                        // 5 and 8 in the same way.
                        PlayerPrefs.SetInt("user_tutorial", 2);
                        PlayerPrefs.Save();

                        // The payload has two entries. The key "user_id" is used both to read the
                        // stored ID from PlayerPrefs and as the request field name; GetString
                        // yields an empty string when nothing has been stored.
                        IDictionary requestParam = new Dictionary<string, object>()
                        {
                            // ユーザID
                            { API_KEY_USER_ID, PlayerPrefs.GetString( API_KEY_USER_ID ) },

                            // チュートリアルフラグ
                            { API_KEY_TUTORIAL, 2 }
                        };

                        // API送信
                        ApiAccess.ApiRequest apiReq = new ApiAccess.ApiRequest( ApiAccess.ApiConfig.USER_DATA_TUTORIAL_FLAG, requestParam );
                        // The request must be handed to the module before AccessStart is called,
                        // because the call only starts the module on the request it has been
                        // given.
                        ApiAccess.ApiModule.ModuleInstance.SetApiRequest( apiReq );
                        ApiAccess.ApiModule.ModuleInstance.AccessStart();
                    };
                    // The handler is added next to any listeners the transition button already
                    // has, so whatever that button normally does also runs on this click.
                    _sceneTranceSubmit.onClick.AddListener(_callback);
                    LauncherManager.ActiveInactiveSetting(false, LauncherManager.BTN_CATEGPRY.NONE);
                    break;
            }
        }

        /// <summary>
        /// チュートリアル：第3段階
        /// </summary>
        private void Tutorial_5()
        {

            // This walkthrough runs steps 0–8. Steps 0 and 1 are list node 1 and its submit, step
            // 2 a message, step 3 the oyaji node and then a slot pointer, steps 4–6 messages, step
            // 7 deck submit and step 8 the scene transition. Unlike Tutorial_2, it begins with a
            // pointer, not a popup.
            int nowTutorialCommand = PlayerPrefs.GetInt("user_tutorial_check");
            switch (nowTutorialCommand)
            {
                // The launcher and list lock is applied through Instance. That is the same
                // component whenever the scene lookup resolves to this object.
                case 0:
                    LauncherManager._mustInactive = true;
                    LauncherManager.ActiveInactiveSetting(false, LauncherManager.BTN_CATEGPRY.NONE);
                    Instance._listNode_2.interactable = false;
                    Instance._listNode_3.interactable = false;
                    Instance._listNode_4.interactable = false;
                    Instance._listNode_5.interactable = false;
                    Instance._listNode_6.interactable = false;
                    Instance._listNode_7.interactable = false;
                    Instance._listNode_8.interactable = false;
                    Instance._backBtn.interactable = false;
                    CommonUtil.PointerOption pointerOpt_5_0 = new CommonUtil.PointerOption();
                    pointerOpt_5_0.parent = _listNode_1.gameObject;
                    pointerOpt_5_0.angle = 40f;
                    pointerOpt_5_0.pos = new Vector3(325f, -30f, 0f);
                    StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOpt_5_0));
                    // This handler lowers the launcher flag and stores step 1, but it stays
                    // attached to node 1. Case 1 detaches it before it replaces `_callback`.
                    _callback = delegate
                    {
                        LauncherManager._mustInactive = false;
                        pointerOpt_5_0.run = false;
                        PlayerPrefs.SetInt("user_tutorial_check", 1);
                        PlayerPrefs.Save();
                        Tutorial_5();
                    };
                    _listNode_1.onClick.AddListener(_callback);
                    break;
                case 1:
                    CommonUtil.PointerOption pointerOpt_5_1 = new CommonUtil.PointerOption();
                    pointerOpt_5_1.parent = _listNodeSubmit_1.gameObject;
                    pointerOpt_5_1.angle = 40f;
                    pointerOpt_5_1.pos = new Vector3(130f, -30f, 0f);
                    StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOpt_5_1));
                    // As in Tutorial_2, the removal has to come before the reassignment, while
                    // `_callback` still refers to the node 1 handler.
                    _listNode_1.onClick.RemoveListener(_callback);
                    _callback = delegate
                    {
                        // The submit handler removes itself when clicked. The skip handler for
                        // step 2 also tries to remove it, so it cannot advance the walkthrough
                        // after a skip.
                        _listNodeSubmit_1.onClick.RemoveListener(_callback);
                        PlayerPrefs.SetInt("user_tutorial_check", 2);
                        PlayerPrefs.Save();
                        pointerOpt_5_1.run = false;
                        Tutorial_5();
                    };
                    _listNodeSubmit_1.onClick.AddListener(_callback);
                    LauncherManager.ActiveInactiveSetting(false, LauncherManager.BTN_CATEGPRY.NONE);
                    break;
                // Step 2 shows the first message. Closing it stores 3, hides the skip button and
                // calls Tutorial_5 again.
                case 2:
                    TutorialPopShow(MsgConst.TUTORIAL_MSG_5[0], _parentObj, nowTutorialCommand, "Tutorial_5", delegate
                    {
                        (CommonUtil.Instance._skipBtn).gameObject.SetActive(false);
                    });

                    //SKIPボタン関係
                    CommonUtil.Instance.ShowTutorialSkip(CommonConst._TUTORIAL.TUTORIAL_CHAP_6, _parentObj, delegate
                    {
                        Instance._listNode_2.interactable = true;
                        Instance._listNode_3.interactable = true;
                        Instance._listNode_4.interactable = true;
                        Instance._listNode_5.interactable = true;
                        Instance._listNode_6.interactable = true;
                        Instance._listNode_7.interactable = true;
                        Instance._listNode_8.interactable = true;
                        Instance._backBtn.interactable = true;
                        LauncherManager.ActiveInactiveSetting(true, LauncherManager.BTN_CATEGPRY.ADV_BTN);
                        // Skipping here detaches the submit handler from step 1 so it cannot
                        // advance the chapter after a skip. The handler also removes itself when
                        // clicked, so removing it again here does nothing.
                        Instance._listNodeSubmit_1.onClick.RemoveListener(_callback);
                       Instance._msgPop.SetActive(false);
                    },0);
                    break;
                // Step 3 locks every deck control, including submit and all five slots, so only
                // oyaji node 1 can be pressed. The list lock from step 0 is still in place unless
                // a skip has lifted it.
                case 3:
                    _deckCancel.interactable = false;
                    _deckLeft.interactable = false;
                    _deckRigth.interactable = false;
                    _oyajiTab.interactable = false;
                    _itemTab.interactable = false;
                    _skinTab.interactable = false;
                    _sortBtn.interactable = false;
                    _deckSlotNode_1.interactable = false;
                    _deckSlotNode_2.interactable = false;
                    _deckSlotNode_3.interactable = false;
                    _deckSlotNode_4.interactable = false;
                    _deckSlotNode_5.interactable = false;
                    _deckSubmit.interactable = false;
                    CommonUtil.PointerOption pointerOpt_5_3 = new CommonUtil.PointerOption();
                    pointerOpt_5_3.parent = _deckOyajiNode_1.gameObject;
                    pointerOpt_5_3.angle = 0f;
                    pointerOpt_5_3.pos = new Vector3(155f, -110f, 0f);
                    StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOpt_5_3));
                    // On click, the oyaji node is disabled and the handler detaches itself, so a
                    // second tap cannot start another pointer. A new pointer then points at slot 1
                    // at angle 125, offset (90, 145), with animeTimes set to 1.
                    _callback = delegate
                    {
                        _deckOyajiNode_1.interactable = false;
                        _deckOyajiNode_1.onClick.RemoveListener(_callback);
                        pointerOpt_5_3.run = false;
                        //デッキスロットを指し示す
                        CommonUtil.PointerOption pointerOpt_5_3_1 = new CommonUtil.PointerOption();
                        pointerOpt_5_3_1.parent = _deckSlotNode_1.gameObject;
                        pointerOpt_5_3_1.angle = 125f;
                        pointerOpt_5_3_1.pos = new Vector3(90f, 145f, 0f);
                        pointerOpt_5_3_1.animeTimes = 1;
                        // Step 4 is not reached by a click. It is written when ShowPointer invokes
                        // this callBack, so the walkthrough's progress depends on that coroutine
                        // completing.
                        pointerOpt_5_3_1.callBack = delegate
                        {
                            PlayerPrefs.SetInt("user_tutorial_check", 4);
                            PlayerPrefs.Save();
                            // The method is called through Instance because the callback runs from
                            // CommonUtil's coroutine; it reaches this same component as long as
                            // the lookup resolves to it.
                            Instance.Tutorial_5();
                        };
                        StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOpt_5_3_1));
                    };
                    _deckOyajiNode_1.onClick.AddListener(_callback);
                    LauncherManager.ActiveInactiveSetting(false, LauncherManager.BTN_CATEGPRY.NONE);
                    break;
                // Unlike steps 2 and 6, this popup passes no callback, so the skip button stays
                // visible. Closing the popup stores 5 and re-enters the walkthrough.
                case 4:
                    TutorialPopShow(MsgConst.TUTORIAL_MSG_5[1], _parentObj, nowTutorialCommand, "Tutorial_5");
                    LauncherManager.ActiveInactiveSetting(false, LauncherManager.BTN_CATEGPRY.NONE);
                    //SKIPボタン関係
                    CommonUtil.Instance.ShowTutorialSkip(CommonConst._TUTORIAL.TUTORIAL_CHAP_6, _parentObj, delegate
                    {
                        Instance._listNode_2.interactable = true;
                        Instance._listNode_3.interactable = true;
                        Instance._listNode_4.interactable = true;
                        Instance._listNode_5.interactable = true;
                        Instance._listNode_6.interactable = true;
                        Instance._listNode_7.interactable = true;
                        Instance._listNode_8.interactable = true;
                        Instance._backBtn.interactable = true;
                        Instance._deckOyajiNode_1.interactable = true;
                        Instance._deckCancel.interactable = true;
                        Instance._deckLeft.interactable = true;
                        Instance._deckRigth.interactable = true;
                        Instance._oyajiTab.interactable = true;
                        Instance._itemTab.interactable = true;
                        Instance._skinTab.interactable = true;
                        Instance._sortBtn.interactable = true;
                        Instance._deckSlotNode_1.interactable = true;
                        Instance._deckSlotNode_2.interactable = true;
                        Instance._deckSlotNode_3.interactable = true;
                        Instance._deckSlotNode_4.interactable = true;
                        Instance._deckSlotNode_5.interactable = true;
                        Instance._deckSubmit.interactable = true;
                        Instance._msgPop.SetActive(false);
                        LauncherManager.ActiveInactiveSetting(true, LauncherManager.BTN_CATEGPRY.ADV_BTN);
                    },0);
                    break;
                // Step 5 repeats step 4 with the next message. Closing it stores 6, and its skip
                // handler restores the same full set of buttons.
                case 5:
                    TutorialPopShow(MsgConst.TUTORIAL_MSG_5[2], _parentObj, nowTutorialCommand, "Tutorial_5");
                    LauncherManager.ActiveInactiveSetting(false, LauncherManager.BTN_CATEGPRY.NONE);
                    //SKIPボタン関係
                    CommonUtil.Instance.ShowTutorialSkip(CommonConst._TUTORIAL.TUTORIAL_CHAP_6, _parentObj, delegate
                    {
                        Instance._listNode_2.interactable = true;
                        Instance._listNode_3.interactable = true;
                        Instance._listNode_4.interactable = true;
                        Instance._listNode_5.interactable = true;
                        Instance._listNode_6.interactable = true;
                        Instance._listNode_7.interactable = true;
                        Instance._listNode_8.interactable = true;
                        Instance._backBtn.interactable = true;
                        Instance._deckOyajiNode_1.interactable = true;
                        Instance._deckCancel.interactable = true;
                        Instance._deckLeft.interactable = true;
                        Instance._deckRigth.interactable = true;
                        Instance._oyajiTab.interactable = true;
                        Instance._itemTab.interactable = true;
                        Instance._skinTab.interactable = true;
                        Instance._sortBtn.interactable = true;
                        Instance._deckSlotNode_1.interactable = true;
                        Instance._deckSlotNode_2.interactable = true;
                        Instance._deckSlotNode_3.interactable = true;
                        Instance._deckSlotNode_4.interactable = true;
                        Instance._deckSlotNode_5.interactable = true;
                        Instance._deckSubmit.interactable = true;
                        Instance._msgPop.SetActive(false);
                        LauncherManager.ActiveInactiveSetting(true, LauncherManager.BTN_CATEGPRY.ADV_BTN);
                    },0);
                    break;
                // Step 6 is the last message in this walkthrough. Closing it hides the skip button
                // and stores 7, so step 7's deck-submit pointer follows.
                case 6:
                    TutorialPopShow(MsgConst.TUTORIAL_MSG_5[3], _parentObj, nowTutorialCommand, "Tutorial_5",delegate
                    { 
                        (CommonUtil.Instance._skipBtn).gameObject.SetActive(false);
                    });
                    LauncherManager.ActiveInactiveSetting(false, LauncherManager.BTN_CATEGPRY.NONE);

                    //SKIPボタン関係
                    CommonUtil.Instance.ShowTutorialSkip(CommonConst._TUTORIAL.TUTORIAL_CHAP_6, _parentObj, delegate
                    {
                        Instance._listNode_2.interactable = true;
                        Instance._listNode_3.interactable = true;
                        Instance._listNode_4.interactable = true;
                        Instance._listNode_5.interactable = true;
                        Instance._listNode_6.interactable = true;
                        Instance._listNode_7.interactable = true;
                        Instance._listNode_8.interactable = true;
                        Instance._backBtn.interactable = true;
                        Instance._deckOyajiNode_1.interactable = true;
                        Instance._deckCancel.interactable = true;
                        Instance._deckLeft.interactable = true;
                        Instance._deckRigth.interactable = true;
                        Instance._oyajiTab.interactable = true;
                        Instance._itemTab.interactable = true;
                        Instance._skinTab.interactable = true;
                        Instance._sortBtn.interactable = true;
                        Instance._deckSlotNode_1.interactable = true;
                        Instance._deckSlotNode_2.interactable = true;
                        Instance._deckSlotNode_3.interactable = true;
                        Instance._deckSlotNode_4.interactable = true;
                        Instance._deckSlotNode_5.interactable = true;
                        Instance._deckSubmit.interactable = true;
                        Instance._msgPop.SetActive(false);
                        LauncherManager.ActiveInactiveSetting(true, LauncherManager.BTN_CATEGPRY.ADV_BTN);
                    },0);
                    break;

                // Deck submit has been disabled since step 3, so it is turned back on here. The
                // other deck controls stay disabled, which leaves submit as the only deck action.
                case 7:
                    Instance._deckSubmit.interactable = true;
                    CommonUtil.PointerOption pointerOpt_5_4 = new CommonUtil.PointerOption();
                    pointerOpt_5_4.parent = _deckSubmit.gameObject;
                    pointerOpt_5_4.angle = 0f;
                    pointerOpt_5_4.pos = new Vector3(105f, -105f, 0f);
                    StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOpt_5_4));
                    _callback = delegate
                    {
                        // The handler detaches itself from deck submit before storing 8, so a
                        // later deck submit does not re-enter this walkthrough.
                        _deckSubmit.onClick.RemoveListener(_callback);
                        pointerOpt_5_4.run = false;
                        PlayerPrefs.SetInt("user_tutorial_check", 8);
                        PlayerPrefs.Save();
                        Tutorial_5();
                    };
                    _deckSubmit.onClick.AddListener(_callback);
                    LauncherManager.ActiveInactiveSetting(false, LauncherManager.BTN_CATEGPRY.NONE);
                    break;
                // Step 8 finishes the walkthrough. It is the same as Tutorial_2's final step,
                // except that it uses angle 0 and stores and sends the value 5.
                case 8:
                    _sceneTranceCancel.interactable = false;
                    CommonUtil.PointerOption pointerOpt_5_5 = new CommonUtil.PointerOption();
                    pointerOpt_5_5.parent = _sceneTranceSubmit.gameObject;
                    pointerOpt_5_5.angle = 0f;
                    pointerOpt_5_5.pos = new Vector3(100f, -80f, 0f);
                    StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOpt_5_5));
                    _callback = delegate
                    {
                        pointerOpt_5_5.run = false;
                        LauncherManager._staticMissionBtn.onClick.RemoveAllListeners();

                        //保存しているチュートリアルデータを初期化
                        PlayerPrefs.SetInt("user_tutorial_check", 0);
                        PlayerPrefs.Save();
                        LauncherManager._staticMissionBtn.onClick.RemoveAllListeners();

                        // Stored locally as 5, matching the tutorial value in the request below.
                        PlayerPrefs.SetInt("user_tutorial", 5);
                        PlayerPrefs.Save();

                        IDictionary requestParam = new Dictionary<string, object>()
                        {
                            // ユーザID
                            { API_KEY_USER_ID, PlayerPrefs.GetString( API_KEY_USER_ID ) },

                            // チュートリアルフラグ
                            { API_KEY_TUTORIAL, 5 }
                        };

                        // API送信
                        ApiAccess.ApiRequest apiReq = new ApiAccess.ApiRequest( ApiAccess.ApiConfig.USER_DATA_TUTORIAL_FLAG, requestParam );
                        ApiAccess.ApiModule.ModuleInstance.SetApiRequest( apiReq );
                        ApiAccess.ApiModule.ModuleInstance.AccessStart();
                    };
                    _sceneTranceSubmit.onClick.AddListener(_callback);
                    LauncherManager.ActiveInactiveSetting(false, LauncherManager.BTN_CATEGPRY.NONE);
                    break;
            }
        }

        /// <summary>
        /// チュートリアル：第4段階
        /// </summary>
        private void Tutorial_8()
        {
            // This walkthrough runs steps 0–4: list node 1, its submit, one message, deck submit
            // and the scene transition. It has no oyaji or slot stage.
            int nowTutorialCommand = PlayerPrefs.GetInt("user_tutorial_check");
            switch (nowTutorialCommand)
            {
                case 0:
                    LauncherManager._mustInactive = true;
                    LauncherManager.ActiveInactiveSetting(false, LauncherManager.BTN_CATEGPRY.NONE);
                    Instance._listNode_2.interactable = false;
                    Instance._listNode_3.interactable = false;
                    Instance._listNode_4.interactable = false;
                    Instance._listNode_5.interactable = false;
                    Instance._listNode_6.interactable = false;
                    Instance._listNode_7.interactable = false;
                    Instance._listNode_8.interactable = false;
                    Instance._backBtn.interactable = false;
                    CommonUtil.PointerOption pointerOpt_8_0 = new CommonUtil.PointerOption();
                    pointerOpt_8_0.parent = _listNode_1.gameObject;
                    pointerOpt_8_0.angle = 40f;
                    pointerOpt_8_0.pos = new Vector3(325f, -30f, 0f);
                    StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOpt_8_0));
                    _callback = delegate
                    {
                        // Unlike the node 1 handlers in the other walkthroughs, this one removes
                        // itself when clicked. The RemoveListener call in case 1 then finds
                        // nothing to remove.
                        Instance._listNode_1.onClick.RemoveListener(_callback);
                        LauncherManager._mustInactive = false;
                        pointerOpt_8_0.run = false;
                        PlayerPrefs.SetInt("user_tutorial_check", 1);
                        PlayerPrefs.Save();
                        Tutorial_8();
                    };
                    _listNode_1.onClick.AddListener(_callback);
                    break;
                case 1:
                    CommonUtil.PointerOption pointerOpt_8_1 = new CommonUtil.PointerOption();
                    pointerOpt_8_1.parent = _listNodeSubmit_1.gameObject;
                    pointerOpt_8_1.angle = 40f;
                    pointerOpt_8_1.pos = new Vector3(130f, -30f, 0f);
                    StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOpt_8_1));
                    _listNode_1.onClick.RemoveListener(_callback);
                    _callback = delegate
                    {
                        Instance._listNodeSubmit_1.onClick.RemoveListener(_callback);
                        PlayerPrefs.SetInt("user_tutorial_check", 2);
                        PlayerPrefs.Save();
                        pointerOpt_8_1.run = false;
                        Tutorial_8();
                    };
                    _listNodeSubmit_1.onClick.AddListener(_callback);
                    LauncherManager.ActiveInactiveSetting(false, LauncherManager.BTN_CATEGPRY.NONE);
                    break;
                // Closing this message stores 3 and hides the skip button. A skip re-enables the
                // list and the back button, but it leaves the deck controls alone, because none
                // have been locked yet at this step.
                case 2:
                    TutorialPopShow(MsgConst.TUTORIAL_MSG_8[0], _parentObj, nowTutorialCommand, "Tutorial_8", delegate
                    {
                        (CommonUtil.Instance._skipBtn).gameObject.SetActive(false);
                    });

                    //SKIPボタン関係
                    CommonUtil.Instance.ShowTutorialSkip(CommonConst._TUTORIAL.TUTORIAL_CHAP_9, _parentObj, delegate
                    {
                        LauncherManager.ActiveInactiveSetting(true, LauncherManager.BTN_CATEGPRY.ADV_BTN);
                        Instance._listNode_2.interactable = true;
                        Instance._listNode_3.interactable = true;
                        Instance._listNode_4.interactable = true;
                        Instance._listNode_5.interactable = true;
                        Instance._listNode_6.interactable = true;
                        Instance._listNode_7.interactable = true;
                        Instance._listNode_8.interactable = true;
                        Instance._backBtn.interactable = true;
                        Instance._msgPop.SetActive(false);
                    },0);
                    break;
                // Step 3 locks deck cancel, left and right, the tabs and sort, but not the slots
                // or the oyaji node. The pointer goes on deck submit, and this handler stays
                // attached to it after advancing to 4.
                case 3:
                    _deckCancel.interactable = false;
                    _deckLeft.interactable = false;
                    _deckRigth.interactable = false;
                    _oyajiTab.interactable = false;
                    _itemTab.interactable = false;
                    _skinTab.interactable = false;
                    _sortBtn.interactable = false;
                    CommonUtil.PointerOption pointerOpt_8_3 = new CommonUtil.PointerOption();
                    pointerOpt_8_3.parent = _deckSubmit.gameObject;
                    pointerOpt_8_3.angle = 0f;
                    pointerOpt_8_3.pos = new Vector3(105f, -105f, 0f);
                    StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOpt_8_3));
                    _callback = delegate
                    {
                        pointerOpt_8_3.run = false;
                        PlayerPrefs.SetInt("user_tutorial_check", 4);
                        PlayerPrefs.Save();
                        Tutorial_8();
                    };
                    _deckSubmit.onClick.AddListener(_callback);
                    LauncherManager.ActiveInactiveSetting(false, LauncherManager.BTN_CATEGPRY.NONE);
                    break;
                // Step 4 is the last step. It disables scene-transition cancel and points at
                // transition submit, and its handler clears the launcher mission listeners and
                // resets the step key.
                case 4:
                    _sceneTranceCancel.interactable = false;
                    CommonUtil.PointerOption pointerOpt_8_4 = new CommonUtil.PointerOption();
                    pointerOpt_8_4.parent = _sceneTranceSubmit.gameObject;
                    pointerOpt_8_4.angle = 0f;
                    pointerOpt_8_4.pos = new Vector3(100f, -80f, 0f);
                    StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOpt_8_4));
                    _callback = delegate
                    {
                        pointerOpt_8_4.run = false;
                        LauncherManager._staticMissionBtn.onClick.RemoveAllListeners();

                        //保存しているチュートリアルデータを初期化
                        PlayerPrefs.SetInt("user_tutorial_check", 0);
                        PlayerPrefs.Save();
                        LauncherManager._staticMissionBtn.onClick.RemoveAllListeners();

                        // Stored locally as 8, and the request below sends the same value.
                        PlayerPrefs.SetInt("user_tutorial", 8);
                        PlayerPrefs.Save();

                        IDictionary requestParam = new Dictionary<string, object>()
                        {
                            // ユーザID
                            { API_KEY_USER_ID, PlayerPrefs.GetString( API_KEY_USER_ID ) },

                            // チュートリアルフラグ
                            { API_KEY_TUTORIAL, 8 }
                        };

                        // API送信
                        ApiAccess.ApiRequest apiReq = new ApiAccess.ApiRequest( ApiAccess.ApiConfig.USER_DATA_TUTORIAL_FLAG, requestParam );
                        ApiAccess.ApiModule.ModuleInstance.SetApiRequest( apiReq );
                        ApiAccess.ApiModule.ModuleInstance.AccessStart();
                    };
                    _sceneTranceSubmit.onClick.AddListener(_callback);
                    LauncherManager.ActiveInactiveSetting(false, LauncherManager.BTN_CATEGPRY.NONE);
                    break;
            }
        }

        /// <summary>
        /// チュートリアル：ポップアップ表示
        /// </summary>
        private void TutorialPopShow(string msg, GameObject parent, int nowCheckPoint, string nextChap = null, System.Action callback = null)
        {
            // The popup object returned here is kept in `_msgPop` so that skip handlers can hide
            // it later; each call replaces the previous reference. Message size 35 and the other
            // display options are passed straight to ShowMsgPop.
            _msgPop = CommonUtil.Instance.ShowMsgPop(msg, 35, false,delegate
                {
                    // The close handler advances the step to the one after the popup's own step.
                    // For example, Tutorial_5 at step 2 stores 3, and the SendMessage call then
                    // runs Tutorial_5, which reads 3 and shows the oyaji pointer.
                    PlayerPrefs.SetInt("user_tutorial_check", nowCheckPoint + 1);
                    PlayerPrefs.Save();
                    // The optional callback runs after the new step has been saved and before the
                    // walkthrough is re-entered, so anything it changes, such as hiding the skip
                    // button, is done before the next step sets up its buttons.
                    if (callback != null) callback();
                    // The walkthrough method is called by its name string on this GameObject.
                    // Renaming Tutorial_2, Tutorial_5 or Tutorial_8 would not cause a compile
                    // error; Unity's SendMessage, with the default option that requires a
                    // receiver, would log an error instead.
                    this.gameObject.SendMessage(nextChap);
                }, parent, TextAnchor.MiddleLeft, null, true, TITLE_MSG, null);
        }

        /// <summary>
        /// 破棄時：参照の解放
        /// </summary>
        private void OnDestroy()
        {
            // Clearing the static cache makes the next Instance read search the scene again
            // instead of returning a destroyed component. The remaining assignments drop the
            // references to the scene's buttons and to the last popup.
            _mInstance = null;
            _parentObj = null;
            _listNode_1 = null;
            _listNode_2 = null;
            _listNode_3 = null;
            _listNode_4 = null;
            _listNode_5 = null;
            _listNode_6 = null;
            _listNode_7 = null;
            _listNode_8 = null;
            _backBtn = null;
            _listNodeSubmit_1 = null;
            _deckSubmit = null;
            _deckCancel = null;
            _deckLeft = null;
            _deckRigth = null;
            _sceneTranceSubmit = null;
            _sceneTranceCancel = null;
            _deckOyajiNode_1 = null;
            _deckSlotNode_1 = null;
            _deckSlotNode_2 = null;
            _deckSlotNode_3 = null;
            _deckSlotNode_4 = null;
            _deckSlotNode_5 = null;
            _sortBtn = null;
            _msgPop = null;
            _oyajiTab = null;
            _itemTab = null;
            _skinTab = null;
        }
	}
}
