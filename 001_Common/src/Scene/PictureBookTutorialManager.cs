/*
 * Runs the chapter 12 picture-book tutorial as a chain of sub-steps. TutorialSelecter sends step
 * 11 to Tutorial_12, which reads the sub-step from PlayerPrefs "user_tutorial_check" and sets up
 * the screen for it. Each sub-step locks buttons and shows a popup or a pointer. It then hooks a
 * callback that saves the next sub-step and calls Tutorial_12 again, either directly or through
 * SendMessage in TutorialPopShow, so the saved value alone decides where a restarted game resumes.
 * The static _callback holds the current button listener so that it can remove itself. Sub-step 6
 * resets the counter to 0, records chapter 12 in "user_tutorial" and sends a tutorial-flag request
 * through ApiModule.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Scene;
using Common;
using ApiAccess;

namespace Scene
{
    /// <summary>
    /// チュートリアル_図鑑シーン.
    /// </summary>
    public class PictureBookTutorialManager : MonoBehaviour
    {
        ///<summary>
        /// ユーザーID
        ///</summary>
        private const string API_KEY_USER_ID = "user_id";
        ///<summary>
        /// チュートリアルデータ
        ///</summary>
        private const string API_KEY_TUTORIAL = "tutorial";
        ///<summary>
        /// メッセージタイトル説明
        ///</summary>
        private const string TITLE_MSG = "～説明～";

        /// <summary>
        /// 図鑑のゲームオブジェクト.
        /// </summary>
        [SerializeField]
        private GameObject _motherObjct = null;
        /// <summary>
        /// サムネリストのゲームオブジェクト.
        /// </summary>
        [SerializeField]
        private GameObject _samneList = null;
        /// <summary>
        /// サムネスクロールビュー
        /// </summary>
        [SerializeField]
        private ScrollRect _samneScrollView = null;
        /// <summary>
        /// フロアボタン
        /// </summary>
        [SerializeField]
        private Dropdown _floorBtn = null;
        /// <summary>
        /// 決定ボタン
        /// </summary>
        [SerializeField]
        private Button _submitBtn = null;
        /// <summary>
        /// メッセージポップアップ
        /// </summary>
        private GameObject _msgPop = null;
        /// <summary>
        /// マスク
        /// </summary>
        [SerializeField]
        private GameObject _mask = null;        
        /// <summary>
        /// ツマミ
        /// </summary>
        [SerializeField]
        private Button _closeBtn = null;
        /// <summary>
        /// 戻るボタン
        /// </summary>
        [SerializeField]
        private Button _goToHomeBtn = null;
        /// <summary>
        /// ソートボタン
        /// </summary>
        [SerializeField]
        private Button _sortBtn = null;
        /// <summary>
        /// 先頭モンスターアイコンボタン
        /// </summary>
        private Button _firstNode = null;
        /// <summary>
        /// コールバック用の汎用デリゲート
        /// </summary>
        private static UnityAction _callback = null;
        /// <summary>
        /// ポインター用のオプション
        /// </summary>
        private CommonUtil.PointerOption _pointerOpt_1 = null;
        
        /// <summary>
        /// 本クラスのインスタンス
        /// </summary>
        private static PictureBookTutorialManager _mInstance = null;

        /// <summary>
        /// 本クラスのプロパティ
        /// </summary>
        public static PictureBookTutorialManager Instance
        {
            // Looks up the GameObject named "TutorialManager" on first use and caches its
            // component. If no object of that name exists, GameObject.Find returns null and
            // GetComponent throws a NullReferenceException, so the scene must contain it.
            get
            {   
                if(_mInstance == null)
                {
                    _mInstance = GameObject.Find("TutorialManager").GetComponent<PictureBookTutorialManager>();
                }
                return _mInstance;
            }
        }

        /// <summary>
        /// 起動されると同時に呼ばれる処理.
        /// </summary>
        private void Awake()
        {
            // Passes Destoracter to FadeBase as its before-transition action, so removal of this
            // manager is tied to FadeBase's transition rather than started here.
            FadeBase.Instance.SetBeforeTransitionAction(Destoracter);
        }

        /// <summary>
        /// チュートリアル処理を振り分け.
        /// </summary>
        /// <param name="nowStep">Now step.</param>
        public void TutorialSelecter(int nowStep)
        {
            // Only step 11, which the code labels chapter 12, does anything; every other step
            // value falls through to default and leaves the screen untouched.
            switch (nowStep)
            {
                // --- Start 12章 --- //
                case 11:
                    Tutorial_12();
                    break;
                // --- End 12章 --- //
                default:
                    break;
            }
        }

        #region 12章

        ///<summary>
        /// チュートリアル12章
        ///</summary>
        public void Tutorial_12()
        {
            // 処理分岐
            int nowTutMidle = PlayerPrefs.GetInt("user_tutorial_check");

            // PlayerPrefs.GetInt returns 0 for a missing key, so a player with no saved sub-step
            // starts at the explanation popup. Values above 6 reach default and do nothing.
            switch (nowTutMidle)
            {
                // --- 12章説明 --- //
                case 0:
                    
                    // --- 説明ポップ --- //
                    LauncherManager.ActiveInactiveSetting(false, LauncherManager.BTN_CATEGPRY.NONE);
                    
                    // Close, sort and home stay locked while the popup is open; in this sub-step
                    // only the skip callback below turns them back on.
                    _closeBtn.interactable  = false;
                    _sortBtn.interactable   = false;
                    _goToHomeBtn.interactable= false;
                    
                    // Closing the popup makes TutorialPopShow save sub-step 1, run this lambda,
                    // and then SendMessage "Tutorial_12", which re-enters this method and reaches
                    // case 1.
                    TutorialPopShow(MsgConst.TUTORIAL_MSG_12[(int)MsgConst.TUTORIAL_MSG_12_INDEX.TEST],
                                     _motherObjct.transform.parent.parent.gameObject,
                                     nowTutMidle,
                                     "Tutorial_12",
                                    ()=>{
                                        CommonUtil.Instance._skipBtn.gameObject.SetActive(false);
                                        Instance._submitBtn.interactable = false;
                                    }     
                        );

                    // Skip path: the callback hides the skip button, re-enables every button this
                    // sub-step locked, restores the home launcher button and hides the explanation
                    // popup.
                    CommonUtil.Instance.ShowTutorialSkip(
                        CommonConst._TUTORIAL.TUTORIAL_CHAP_END,
                        _motherObjct.transform.parent.parent.gameObject,
                        () =>
                        {
                            CommonUtil.Instance._skipBtn.gameObject.SetActive(false);
                            _sortBtn.interactable   = true;
                            _goToHomeBtn.interactable= true;

                            _closeBtn.interactable = true;

                            Instance._submitBtn.interactable = true;
                            LauncherManager.ActiveInactiveSetting(true, LauncherManager.BTN_CATEGPRY.HOME_BTN);
                            Instance._msgPop.SetActive(false);
                        }
                    );

                    break;

                // --- 先頭ノードをタップさせる --- //
                case 1:

                    // --- 全ボタン無効 --- //
                    LauncherManager.ActiveInactiveSetting(false, LauncherManager.BTN_CATEGPRY.NONE);

                    _closeBtn.interactable   = false;
                    _sortBtn.interactable    = false;
                    _goToHomeBtn.interactable= false;
                    Instance._submitBtn.interactable = false;

                    // The first child of the thumbnail list is the target icon, so the list must
                    // hold at least one child or GetChild throws. The scroll view is disabled so
                    // the icon cannot scroll away from the pointer.
                    _firstNode = _samneList.transform.GetChild(0).gameObject.GetComponent<Button>();
                    _samneScrollView.enabled = false;

                    // --- ポインター表示 --- //
                    _pointerOpt_1           = new CommonUtil.PointerOption();
                    _pointerOpt_1.parent    = _samneScrollView.gameObject;
                    _pointerOpt_1.angle     = 35;
                    _pointerOpt_1.pos       = new Vector3(-200, 250, 0);

                    // The options object is kept in a field because the tap callback later sets
                    // run to false on this same instance to stop the pointer.
                    StartCoroutine(CommonUtil.Instance.ShowPointer(_pointerOpt_1));

                    // --- callback定義とクラス変数へのセット --- //
                    _callback = delegate()
                    {
                        // --- ポインター削除 --- //
                        Instance._pointerOpt_1.run = false;

                        // --- ボタン無効 --- //
                        Instance._firstNode.interactable = false;

                        // --- user_tutorial_checking格納 --- //
                        PlayerPrefs.SetInt("user_tutorial_check", nowTutMidle + CommonConst._COMMON_INT._1);
                        // Stores sub-step 2 (1 + 1) before re-entering, so a restart after this
                        // tap resumes at the floor pointer.
                        PlayerPrefs.Save();
                                               
                        // The listener removes itself (the field still holds it), so a tap on the
                        // first icon after a skip does not start the tutorial again.
                        Instance._firstNode.onClick.RemoveListener(_callback);
                        Instance.Tutorial_12();
                    };
                    // Added after the delegate is stored in _callback, so the RemoveListener call
                    // inside it matches this exact delegate.
                    Instance._firstNode.onClick.AddListener(_callback);

                    break;
                // --- フロアのセレクトボックスにポインター表示 --- //
                case 2:
                    // --- マスク --- //
                    _mask.SetActive(true);
                    PictureBookManager._dragBan = true;

                    _closeBtn.interactable   = false;
                    _sortBtn.interactable    = false;
                    _goToHomeBtn.interactable= false;
                    Instance._submitBtn.interactable = false;

                    // --- 全ボタン無効 --- //
                    LauncherManager.ActiveInactiveSetting(false, LauncherManager.BTN_CATEGPRY.NONE);

                    PictureBookManager._dragBan = true;                                        

                    // --- ポインター表示 --- //
                    CommonUtil.PointerOption _pointerOpt_3 = new CommonUtil.PointerOption();
                    // Unlike the tap steps, nothing here waits for a button. Progress to sub-step
                    // 3 comes from the option's callBack, so when it fires depends on ShowPointer
                    // and on animeTimes.
                    _pointerOpt_3.parent    = _floorBtn.gameObject;
                    _pointerOpt_3.angle     = 110;
                    _pointerOpt_3.pos       = new Vector3(105, 115, 0);
                    _pointerOpt_3.animeTimes = 2;
                    _pointerOpt_3.callBack = () =>
                    {
                        // --- user_tutorial_check --- //
                        PlayerPrefs.SetInt("user_tutorial_check", nowTutMidle + CommonConst._COMMON_INT._1);
                        PlayerPrefs.Save();
                                               
                        Instance.Tutorial_12();
                    };

                    StartCoroutine(CommonUtil.Instance.ShowPointer(_pointerOpt_3));

                    break;
                // --- フロア切り替えの説明ポップ --- //
                case 3:                    
                    _closeBtn.interactable   = false;
                    _sortBtn.interactable    = false;
                    _goToHomeBtn.interactable= false;

                    // --- 全ボタン無効 --- //
                    LauncherManager.ActiveInactiveSetting(false, LauncherManager.BTN_CATEGPRY.NONE);

                    PictureBookManager._dragBan = true;

                    // As in sub-step 0, closing this popup saves nowTutMidle + 1, here 4, and
                    // re-enters through SendMessage.
                    TutorialPopShow(MsgConst.TUTORIAL_MSG_12[(int)MsgConst.TUTORIAL_MSG_12_INDEX.CHANGE_FLOOR],
                                     _motherObjct.transform.parent.parent.gameObject,
                                     nowTutMidle,
                                     "Tutorial_12",
                                    ()=>{
                                        CommonUtil.Instance._skipBtn.gameObject.SetActive(false);
                                    }     
                        );

                    // This skip callback undoes more than the one in sub-step 0: it also turns the
                    // scroll view back on and clears the mask and the drag ban, which sub-steps 1
                    // and 2 set.
                    CommonUtil.Instance.ShowTutorialSkip(
                        CommonConst._TUTORIAL.TUTORIAL_CHAP_END,
                        _motherObjct.transform.parent.parent.gameObject,
                        () =>
                        {
                            _closeBtn.interactable = true;
                            _sortBtn.interactable = true;
                            _goToHomeBtn.interactable = true;
                            
                            _samneScrollView.enabled = true;
                            // Unset when the game restarted at this step, as case 1 did not run.
                            if (_firstNode != null)
                                _firstNode.interactable = true;
                            // 背景操作無効を解除
                            _mask.SetActive(false);
                            PictureBookManager._dragBan = false;
                            Instance._submitBtn.interactable = true;
                            LauncherManager.ActiveInactiveSetting(true, LauncherManager.BTN_CATEGPRY.HOME_BTN);
                            Instance._msgPop.SetActive(false);
                        }
                    );

                    break;
                // --- 決定ボタンをタップさせる --- //
                case 4:
                    // Submit is the only control enabled here. The mask and the drag ban keep the
                    // rest of the screen from taking input.
                    Instance._submitBtn.interactable = true;

                    _closeBtn.interactable   = false;
                    _sortBtn.interactable    = false;
                    _goToHomeBtn.interactable= false;

                    _mask.SetActive(true);
                    PictureBookManager._dragBan = true;

                    // --- ポインター表示 --- //
                    CommonUtil.PointerOption pointerOpt_check4   = new CommonUtil.PointerOption();
                    // pointerOpt_check4 is a local captured by the callback below, so setting run
                    // to false there reaches the same object the running ShowPointer coroutine was
                    // given.
                    pointerOpt_check4.parent    = _submitBtn.gameObject;
                    pointerOpt_check4.angle     = 35;
                    pointerOpt_check4.pos       = new Vector3(175, -60, 0);

                    StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOpt_check4));

                    _callback = delegate()
                    {
                        // --- ポインター削除 --- //
                        pointerOpt_check4.run = false;

                        // --- コールバック削除 --- //
                        _submitBtn.onClick.RemoveListener(_callback);
                        // --- マスク --- //
                        _mask.SetActive(true);
                        // Keeps the mask's x and moves it to y -40. Sub-steps 5 and 6 set the same
                        // position, so a game resumed at either of them shows the same layout.
                        Instance._mask.transform.localPosition = new Vector3(_mask.transform.localPosition.x,
                                                                        -40,
                                                                        0);
                        
                        // --- user_tutorial_check --- //
                        PlayerPrefs.SetInt("user_tutorial_check", nowTutMidle + CommonConst._COMMON_INT._1);
                        PlayerPrefs.Save();

                        Instance.Tutorial_12();
                    };

                    _submitBtn.onClick.AddListener(_callback);

                    // --- 全ボタン無効 --- //
                    LauncherManager.ActiveInactiveSetting(false, LauncherManager.BTN_CATEGPRY.NONE);

                    break;
                // --- 閉じるボタンの説明 --- //
                case 5:      

                    _closeBtn.interactable   = true;
                    _sortBtn.interactable    = false;
                    _goToHomeBtn.interactable= false;

                    // Destroy on a component removes only that component. The ButtonTuch and the
                    // Button are removed from the submit object, but its GameObject stays.
                    Destroy(Instance._submitBtn.GetComponent<ButtonTuch>());
                    Destroy(Instance._submitBtn);

                    _mask.SetActive(true);
                    Instance._mask.transform.localPosition = new Vector3(_mask.transform.localPosition.x,
                                                                        -40,
                                                                        0);
                    // Only close is interactable in this sub-step; sort and home stay off and the
                    // drag ban stays on.
                    PictureBookManager._dragBan = true;
                    // --- ポインター --- //
                    CommonUtil.PointerOption pointerOpt_check5   = new CommonUtil.PointerOption();
                    pointerOpt_check5.parent    = _closeBtn.gameObject;
                    pointerOpt_check5.angle     = 300;
                    pointerOpt_check5.pos       = new Vector3(-40, -90, 0);

                    StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOpt_check5));

                    _callback = () =>
                    {
                        _closeBtn.onClick.RemoveListener(_callback);
                        PictureBookManager._dragBan = false;
                        // --- user_tutorial_check --- //
                        PlayerPrefs.SetInt("user_tutorial_check", 6);
                        PlayerPrefs.Save();

                        // Re-enters at sub-step 6, which points at the home button.
                        Instance.Tutorial_12();
                    };

                    // The listener removes itself, so a later tap of the close button does not run
                    // case 6 again.
                    _closeBtn.onClick.AddListener(_callback);

                    // --- 全ボタン無効 --- //
                    LauncherManager.ActiveInactiveSetting(false, LauncherManager.BTN_CATEGPRY.NONE);

                    break;

                // --- 13章に促すポインター表示処理 --- //
                case 6:
                    _sortBtn.interactable    = false;
                    // Home is the only button left interactable, and the pointer below targets it,
                    // leading the player out of the picture book.
                    _goToHomeBtn.interactable= true;

                    _mask.SetActive(false);
                    Instance._mask.transform.localPosition = new Vector3(_mask.transform.localPosition.x,
                                                                        -40,
                                                                        0);
                    PictureBookManager._dragBan = true;

                    // --- ポインター表示 --- //
                    CommonUtil.PointerOption _pointerOpt_4   = new CommonUtil.PointerOption();
                    _pointerOpt_4.parent    = _goToHomeBtn.gameObject;
                    _pointerOpt_4.angle     = 300;
                    _pointerOpt_4.pos       = new Vector3(-40, -90, 0);                    
                    StartCoroutine(CommonUtil.Instance.ShowPointer(_pointerOpt_4));

                    LauncherManager._staticMissionBtn.onClick.RemoveAllListeners();

                    
                    // --- user_tutorial --- //
                    PlayerPrefs.SetInt("user_tutorial_check", 0);
                    PlayerPrefs.Save();
                    
                    LauncherManager._staticMissionBtn.onClick.RemoveAllListeners();

                    PlayerPrefs.SetInt("user_tutorial", 12);
                    PlayerPrefs.Save();

                    // Request body: the user id saved in PlayerPrefs under "user_id", and the
                    // chapter number 12 under "tutorial".
                    IDictionary _dic = new Dictionary<string, object>();
                    _dic[API_KEY_USER_ID]   = PlayerPrefs.GetString(API_KEY_USER_ID);
                    _dic[API_KEY_TUTORIAL]  = 12;
                    ApiRequest request      = new ApiRequest(ApiConfig.USER_DATA_TUTORIAL_FLAG, _dic);
                    ApiModule.ModuleInstance.SetApiRequest(request);
                    // The request is queued through SetApiRequest first and then sent by
                    // AccessStart, so this order is required.
                    ApiModule.ModuleInstance.AccessStart();

                    // ミッションチェックアクセスが終わるまで、スタティックメニューのボタン処理をすべて無効
                    LauncherManager.ActiveInactiveSetting(false, LauncherManager.BTN_CATEGPRY.NONE);
                    break;

                default:                    
                    break;
            }
        }

        #endregion

        #region ユーティリティ関数等

        /// <summary>
        /// チュートリアルポップを表示.
        /// </summary>
        /// <param name="msg">メッセージ.</param>
        /// <param name="parent">ポップの親オブジェクト.</param>
        /// <param name="nowCheckPoint">現在のユーザーのチュートリアルチェック状況値.</param>
        /// <param name="nextChap">次のチャプター名.</param>
        /// <param name="callback">コールバック処理.</param>
        private void TutorialPopShow(string msg, 
                                     GameObject parent,
                                     int nowCheckPoint,
                                     string nextChap = null,
                                     System.Action callback = null)
        {
            // The close callback first saves nowCheckPoint + 1, so the next Tutorial_12 call reads
            // the new sub-step. It then runs the optional callback and finally
            // SendMessage(nextChap), which calls the method of that name on this GameObject's
            // components.
            _msgPop = CommonUtil.Instance.ShowMsgPop(msg,
                                                    CommonConst._ANIME_SPEED._35, 
                                                    false, 
                                                    ()=>
                                                    {
                                                        PlayerPrefs.SetInt("user_tutorial_check", nowCheckPoint + CommonConst._COMMON_INT._1);
                                                        PlayerPrefs.Save();

                                                        if(callback != null)
                                                        {
                                                            callback();
                                                        }
                                                        this.gameObject.SendMessage(nextChap);
                                                    }, 
                                                    parent,
                                                    TextAnchor.MiddleLeft,
                                                    null,
                                                    true,
                                                    TITLE_MSG); 
        }

        #endregion

        /// <summary>
        /// 自クラスを強制的に破棄
        /// </summary>
        private void Destoracter()
        {
            // SetActive(false) hides the object at once, while Destroy only takes effect at the
            // end of the frame.
            this.gameObject.SetActive(false);
            Destroy(this.gameObject);
        }

        private void OnDestroy()
        {
            // Unloads assets that nothing references any more, then drops the serialized
            // references held by this instance.
            Resources.UnloadUnusedAssets();
            _motherObjct = null;
            _floorBtn = null;
            _submitBtn = null;
            _msgPop = null;
            _mask = null;
            _closeBtn = null;
        }
    }
}
