/*
 * Drives the home scene from start-up until the home screen is ready, and later handles the reward
 * ad, the present badge and the extension popup. Start loads the master CSVs and starts the BGM.
 * FiveAdCheck then asks the server for the present list, and its callback loads interior sprites
 * before handing control to the mansion controller. The oyaji request comes back into
 * LoadUserOyajiCallBack, which starts OyajiSet once. OyajiSet places the characters, loads
 * evolve-item sprites and requests tutorial state, whose callback ends the loading fade. Other
 * scripts reach this component through the lazily cached singleton, and OnDestroy clears the cache
 * so the next home scene finds its own.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Common;
using Common.DataAccess;
using ApiAccess;

namespace Scene
{

    public class HomeManager : MonoBehaviour
    {
        // Texture Resources Name
        private string ASSET_EVOLVE_ITEM = "EVOLVE_ITEM";
        /// <summary>
        /// These keys index CommonConst.ASSET_BUNDLE_NAMES; the resulting bundle's sprites are
        /// copied into the matching image pool below.
        /// </summary>
        private string ASSET_INTERIOR = "INTERIOR";
        // Evolve List
        public List<EvolveMaster> _evolItemDataList = null;
        // User Oyaji List
        public List<UserOyajiData> _userOyajiDataList = null;
        // interior List
        public List<InteriorMaster> _interiorItemDataList = null;
        // dictionary evolItem ResourceItem_[Name]
        public Dictionary<string, Sprite> _evolItemiImgPool = new Dictionary<string, Sprite>();
        // dictionary interior Items
        public Dictionary<string, Sprite> _interiorImgPool = new Dictionary<string, Sprite>();
        // CSV Path
        private string CSV_EVOLVE_ITEM = "evolve_master";
        /// <summary>
        /// Each name is used both to load a CSV into GameDataModule and to fetch the parsed list
        /// back, so the two calls must use the same string.
        /// </summary>
        private string CSV_INTERIOR = "interior_master";
        /// <summary>
        /// The oyaji table is loaded into GameDataModule in Start but never fetched in this class.
        /// </summary>
        private string CSV_OYAJI = "oyaji_master";
        // BGM Key
        private string BGM_KEY_HOME = "HOME";
        // API KEY
        private string API_USER_ID = "user_id";
        /// <summary>
        /// Field names inside the request and response dictionaries exchanged with the server APIs.
        /// </summary>
        private string API_PRESENT_LIST = "present_list";
        private string API_PUT_OYAJI_DATA = "put_oyaji_data";
        private string API_OYAJI_ID = "oyaji_id";
        private string API_FAVORITE_1 = "favorite1_flag";
        private string API_FAVORITE_2 = "favorite2_flag";
        private string API_FAVORITE_3 = "favorite3_flag";
        private string API_FAVORITE_4 = "favorite4_flag";
        private string API_FAVORITE_5 = "favorite5_flag";
        private string API_NEW_FLG = "new_flag";
        private string API_HIERARCHY = "hierarchy";
        // SE Key
        private string SE_KEY_OK = "SE_ok_button";

        // mansion controller
        [SerializeField]
        public MansionController _mansionControll;
        // home tutorial
        [SerializeField]
        public HomeTutorialManager _homeTutorial;
        // detail popup manager
        [SerializeField]
        public DetailPopUpManager _detailPopMng;
        // menu bar controller
        [SerializeField]
        public MenuBarController _menuCtr;
        // notice popup
        [SerializeField]
        public GameObject _noticePopUp;
        // present num frame
        [SerializeField]
        private GameObject _presentNumFrame;
        // present num text
        [SerializeField]
        private Text _presentNum;
        // mansion group
        [SerializeField]
        private GameObject _mansion;
        // extension order pop
        [SerializeField]
        private GameObject _extensionPop;
        // extension confirmation text
        [SerializeField]
        private Text _extensionLabel;
        // oyaji prefab
        [SerializeField]
        private GameObject _oyajiObj;
        // maken over change target floor ghost image
        [SerializeField]
        public Image _makeOverFloorImg;
        // detail popup
        [SerializeField]
        public GameObject _detailPopUp;
        // notice btn
        [SerializeField]
        private Button _noticeBtn;
        // make over btn
        [SerializeField]
        private Button _makeOverBtn;
        // extension btn
        [SerializeField]
        private Button _extentionBtn;
        // clowd image
        [SerializeField]
        private GameObject[] _clowd;
        // reward ad btn
        [SerializeField]
        private Button _rewardBtn;
        // fade object
        [SerializeField]
        private GameObject _fiveMask;
        // fivead
        private GameObject _fiveAd;
        // floor objects
        [SerializeField]
        public GameObject[] _floorObject = new GameObject[15];

        // Singleton Get Instance
        private static HomeManager _mInstance = null;
        /// <summary>
        /// Lazily resolves the component on the scene object named "MotherObjct_Home" and caches it
        /// until OnDestroy resets the cache; if that object is absent, Find returns null and the
        /// GetComponent call throws.
        /// </summary>
        public static HomeManager Instance
        {
            get
            {
                if (_mInstance == null)
                {
                    _mInstance = GameObject.Find("MotherObjct_Home").GetComponent<HomeManager>();
                }

                return _mInstance;
            }
        }

        // Use this for initialization
        void Awake()
        {
            // Keeps the loading screen up until GetTutorialCallback turns it off, and registers
            // Destoracter so the object is destroyed before the next scene transition.
            FadeBase.Instance.LoadingOn = true;
            FadeBase.Instance.SetBeforeTransitionAction(Destoracter);
        }

        void Start()
        {
            _fiveAd = FiveCTR.MakeFiveAd();
            // Replaces any inspector value of _detailPopMng with the component found on
            // _detailPopUp.
            _detailPopMng = _detailPopUp.GetComponent<DetailPopUpManager>();

            // CSV load
            GameDataModule.LoadData<EvolveMaster>(CSV_EVOLVE_ITEM);
            GameDataModule.LoadData<InteriorMaster>(CSV_INTERIOR);
            GameDataModule.LoadData<OyajiParam>(CSV_OYAJI);
            // These lists are valid only after the LoadData calls above, which is why loading
            // comes first.
            _evolItemDataList = GameDataModule.GetData<EvolveMaster>(CSV_EVOLVE_ITEM);
            _interiorItemDataList = GameDataModule.GetData<InteriorMaster>(CSV_INTERIOR);

            // BGM
            AudioManager.Instance.AudioSet(CommonConst.BGM_NAMES[BGM_KEY_HOME], 1, 0.3f);
            // AudioSet prepares the home BGM and Play starts it looping; ShowRewardAd stops and
            // restarts this same key around an ad.
            AudioManager.Instance.Play(CommonConst.BGM_NAMES[BGM_KEY_HOME], true, 0f, 0f);

            // Each of the notice, make-over and extension buttons closes the menu bar when
            // pressed, on top of any other listeners they have.
            _noticeBtn.onClick.AddListener(() =>
            {
                _menuCtr.Close();
            });
            _makeOverBtn.onClick.AddListener(() =>
            {
                _menuCtr.Close();
            });
            _extentionBtn.onClick.AddListener(() =>
            {
                _menuCtr.Close();
            });

            // Started by name as a string, so renaming the coroutine without changing this literal
            // stops the start-up chain.
            StartCoroutine("FiveAdCheck");
        }

        IEnumerator FiveAdCheck()
        {
            // User state is only readable once the header exists, so the coroutine polls every
            // frame until HeaderManager reports it was created.
            yield return new WaitWhile(() => HeaderManager._isHeaderCreate == false);

            Dictionary<string, string> userData = HeaderManager.GetUserState();

            // A login bonus flag of "0" or "1" shows the pick-up marker on the reward button; any
            // other value leaves the marker as it is in the scene.
            if (userData["loginbonus_flag"].ToString() == "0" || userData["loginbonus_flag"].ToString() == "1")
            {
                _rewardBtn.transform.FindChild("RewardPickUp").gameObject.SetActive(true);
            }

            // Each call moves its object to the end of the sibling list, so after all three
            // PopUpGroupObject is drawn on top, with Header just below it.
            transform.FindChild("Launcher").transform.SetAsLastSibling();
            transform.FindChild("Header").transform.SetAsLastSibling();
            transform.FindChild("PopUpGroupObject").transform.SetAsLastSibling();

            // present
            IDictionary presentBoxPost = new Dictionary<string, object>();
            // The user id stored in PlayerPrefs under "user_id" identifies the player for every
            // request this class sends.
            presentBoxPost[API_USER_ID] = PlayerPrefs.GetString(API_USER_ID);

            ApiRequest presentBoxRequest = new ApiRequest(ApiConfig.PRESENT_PRESENT_LIST,
                presentBoxPost, new ApiRequest.CallBackFunction(GetPresentBoxCallBack));

            ApiModule.ModuleInstance.SetApiRequest(presentBoxRequest);
            // API Access Start
            ApiModule.ModuleInstance.AccessStart();

            yield break;
        }

        public IEnumerator GetPresentBoxCallBack(IDictionary receiveData)
        {
            if (!CommonUtil.IsEmpty(receiveData, API_PRESENT_LIST))
            {
                IList presentList = receiveData[API_PRESENT_LIST] as IList;
                // The badge frame shows only when there is at least one present, and the count is
                // capped in text, e.g. 150 presents display as "99".
                _presentNumFrame.SetActive(presentList.Count > 0 ? true : false);
                _presentNum.text = presentList.Count > 99 ? "99" : presentList.Count.ToString();

                if (presentList.Count > 0)
                {
                    // The shake runs only for a non-empty list; an empty or missing list leaves
                    // the badge unchanged.
                    StartCoroutine(_presentNumFrame.transform.parent.GetComponent<ShakeManager>().RunAnime(10f, 0.1f, 1.5f, 1.1f));
                }
            }

            // Item Image Asset load
            CommonUtil.Instance.GetAssetSprite(CommonConst.ASSET_BUNDLE_NAMES[ASSET_INTERIOR], _interiorImgPool);

            // Waits until the asset loader's pending list is empty, so the interior pool is filled
            // before the mansion controller uses it.
            while (LoadAssetBundle._accessLoadingFiles.Count > 0)
            {
                yield return null;
            }

            // Control passes to the mansion controller here; the oyaji data arrives later through
            // OyajiDataLoad and its callback.
            _mansionControll.LoadHomeData();
            yield break;
        }

        // use HomeOyajiController
        public IEnumerator OyajiDataLoad()
        {
            // Create Post Data
            IDictionary post = new Dictionary<string, object>();
            // Requests the home data; the result is handled by LoadUserOyajiCallBack, not by this
            // coroutine.
            post[API_USER_ID] = PlayerPrefs.GetString(API_USER_ID);
            // ApiRequest
            ApiRequest request = new ApiRequest(ApiConfig.HOME_DATA, post,
                new ApiRequest.CallBackFunction(LoadUserOyajiCallBack));
            // API Access
            ApiModule.ModuleInstance.SetApiRequest(request);
            // API Access Start
            ApiModule.ModuleInstance.AccessStart();

            yield break;
        }

        // oyajiData
        public struct UserOyajiData
        {
            public int oyajiId;
            public int favorite1Flag;
            public int favorite2Flag;
            public int favorite3Flag;
            public int favorite4Flag;
            public int favorite5Flag;
            public int newFlag;
            /// <summary>
            /// Floor number used as the name of the mansion child the character is placed on; -1
            /// marks a character not placed on any floor.
            /// </summary>
            public int hierarchy;
        }

        // oyajiData Call Back
        public IEnumerator LoadUserOyajiCallBack(IDictionary receiveData)
        {
            // An empty response places no oyaji but still starts OyajiSet, so the tutorial request
            // and the fade-out run.
            if (!CommonUtil.IsEmpty(receiveData, API_PUT_OYAJI_DATA))
            {
                // Every entry is read as an IDictionary and each flag is converted with
                // Convert.ToInt32, so numeric strings and numbers both parse.
                IList userOyajiDataLst = receiveData[API_PUT_OYAJI_DATA] as IList;
                List<string> idArry = new List<string>();
                _userOyajiDataList = new List<UserOyajiData>();
                int dataCnt = 0;

                while (dataCnt < userOyajiDataLst.Count)
                {
                    // IDictionary
                    IDictionary data = userOyajiDataLst[dataCnt] as IDictionary;
                    UserOyajiData userData;
                    // Oyaji Data Init
                    userData.oyajiId = Convert.ToInt32(data[API_OYAJI_ID]);
                    userData.favorite1Flag = Convert.ToInt32(data[API_FAVORITE_1]);
                    userData.favorite2Flag = Convert.ToInt32(data[API_FAVORITE_2]);
                    userData.favorite3Flag = Convert.ToInt32(data[API_FAVORITE_3]);
                    userData.favorite4Flag = Convert.ToInt32(data[API_FAVORITE_4]);
                    userData.favorite5Flag = Convert.ToInt32(data[API_FAVORITE_5]);
                    userData.newFlag = Convert.ToInt32(data[API_NEW_FLG]);
                    userData.hierarchy = Convert.ToInt32(data[API_HIERARCHY]);
                    // in the apartment but not out of the floor
                    if (userData.hierarchy != -1)
                    {
                        // Only placed characters are kept and have their images loaded, e.g.
                        // hierarchy values 3, -1 and 5 keep the first and third entries.
                        _userOyajiDataList.Add(userData);
                        idArry.Add(userData.oyajiId.ToString());
                    }
                    dataCnt++;
                }

                // Oyaji Texture Load
                HomeOyajiController.OyajiImgLoad(idArry.ToArray());
            }
            else if (_userOyajiDataList == null)
            {
                // Leaves an existing list untouched on an empty response, and otherwise creates an
                // empty one so OyajiSet can iterate without a null list.
                _userOyajiDataList = new List<UserOyajiData>();
            }

            // coroutine start
            if (_oyajiPutFlg)
            {
                // The flag is cleared before starting OyajiSet, so later calls of this callback
                // refresh the data but never place the characters again.
                _oyajiPutFlg = false;
                StartCoroutine(OyajiSet());
            }
            yield break;
        }
        // oyaji put flg
        private bool _oyajiPutFlg = true;

        private IEnumerator OyajiSet()
        {
            foreach (UserOyajiData userData in _userOyajiDataList)
            {
                // Looks up the floor by the hierarchy number as a child name under the mansion
                // group and then its "OyajiSpawnPoint" child.
                Transform _floor = _mansion.transform.FindChild(userData.hierarchy.ToString());
                GameObject oyajiSpawnPoint = _floor.transform.FindChild("OyajiSpawnPoint").gameObject;
                // instantiate oyaji prefab
                Transform oyaji = CommonUtil.Instance.SetChild(oyajiSpawnPoint, _oyajiObj, userData.oyajiId.ToString(), true);
                // layout
                LayoutElement layout = _floor.GetComponent<LayoutElement>();
                // The floor's LayoutElement minimum size is passed as the character's base size,
                // so placement needs the floor layout to be set first.
                oyaji.GetComponent<HomeOyajiController>().BaseSetting(userData.oyajiId, layout.minWidth, layout.minHeight);
                // The first character on a spawn point goes to x = -100 and any later one to x =
                // 100, keeping the current y; e.g. two on floor 4 sit left and right.
                oyaji.transform.localPosition = oyajiSpawnPoint.transform.childCount == 1 ? new Vector2(-100, oyaji.transform.localPosition.y) :
                                                                                            new Vector2(100, oyaji.transform.localPosition.y);

                // Characters appear one by one, 0.12 seconds apart, instead of all in the same
                // frame.
                yield return new WaitForSeconds(0.12f);
            }

            int cnt = 0;
            while (cnt < _clowd.Length)
            {
                // Each cloud's move animation is started without waiting for it, so the clouds
                // move while loading continues.
                StartCoroutine(AnimationManager.Move(_clowd[cnt], true, -1, 0f, 1080f, 0f, 1920f, 1f));
                cnt++;
            }

            // Item Image Asset load
            CommonUtil.Instance.GetAssetSprite(CommonConst.ASSET_BUNDLE_NAMES[ASSET_EVOLVE_ITEM], _evolItemiImgPool);

            // Evolve-item sprites must finish loading before the tutorial request, because the
            // tutorial flow can start right after it returns.
            while (LoadAssetBundle._accessLoadingFiles.Count > 0)
            {
                yield return null;
            }

            // Create Post Data
            IDictionary tutorialPost = new Dictionary<string, object>();
            // GetTutorialCallback, which ends the loading screen, runs only after this request
            // returns.
            tutorialPost[API_USER_ID] = PlayerPrefs.GetString(API_USER_ID);
            // ApiRequest
            ApiRequest tutorialRequest = new ApiRequest(ApiConfig.USER_DATA_TUTORIAL, tutorialPost,
                new ApiRequest.CallBackFunction(GetTutorialCallback));
            // API Access
            ApiModule.ModuleInstance.SetApiRequest(tutorialRequest);
            // API Access Start
            ApiModule.ModuleInstance.AccessStart();
        }

        public IEnumerator GetTutorialCallback(IDictionary receiveData)
        {
            // The loading screen ends here, after every start-up request has returned.
            FadeBase.Instance.LoadingOn = false;
            // fadeout
            FadeBase.Instance.FadeOut(1f);

            if (LoginBonusController.IsLoginBonus())
            {
                // With a login bonus pending, the tutorial code is stored and the tutorial started
                // only inside the callback handed to the notice popup.
                _noticePopUp.GetComponent<NoticePopUp>().ShowNotice(() =>
                {
                    PlayerPrefs.SetInt("user_tutorial", Convert.ToInt32(receiveData["tutorial"]));
                    PlayerPrefs.Save();
                    if (CommonUtil.IsEmpty(receiveData, "tutorial") == false && Convert.ToInt32(receiveData["tutorial"]) != 13)
                    {
                        _homeTutorial.enabled = true;
                        _homeTutorial.TutorialSelecter(Convert.ToInt32(receiveData["tutorial"]));
                    }
                });

                // Login Bonus
                LoginBonusController loginBonusController = LoginBonusController.GetInstance();
                // The login bonus coroutine starts right after the notice callback is registered.
                StartCoroutine(loginBonusController.StartLoginBonus());
            }
            else
            {
                // The server's tutorial code is kept in PlayerPrefs as "user_tutorial"; any value
                // other than 13 enables the home tutorial and selects that step.
                PlayerPrefs.SetInt("user_tutorial", Convert.ToInt32(receiveData["tutorial"]));
                PlayerPrefs.Save();
                if (CommonUtil.IsEmpty(receiveData, "tutorial") == false && Convert.ToInt32(receiveData["tutorial"]) != 13)
                {
                    _homeTutorial.enabled = true;
                    _homeTutorial.TutorialSelecter(Convert.ToInt32(receiveData["tutorial"]));
                }
            }
            yield break;
        }

        // reward ad start
        public void ShowRewardAd()
        {
            // The button stays disabled, the BGM stopped and the mask shown until the ad's
            // callback restores all three.
            _rewardBtn.interactable = false;
            AudioManager.Instance.Play(SE_KEY_OK, false, 0f, 0f);
            AudioManager.Instance.Stop(CommonConst.BGM_NAMES[BGM_KEY_HOME]);
            _fiveMask.SetActive(true);
            // The code in this callback runs when the ad finishes: it hides the pick-up marker and
            // reports the reward, whose reply refreshes the present badge.
            _fiveAd.GetComponent<FiveCTR>().LoadStart(() =>
            {
                _fiveMask.SetActive(false);
                _rewardBtn.interactable = true;
                AudioManager.Instance.Play(CommonConst.BGM_NAMES[BGM_KEY_HOME], true, 0f, 0f);
                _rewardBtn.transform.FindChild("RewardPickUp").gameObject.SetActive(false);
                IDictionary post = new Dictionary<string, object>();
                post[API_USER_ID] = PlayerPrefs.GetString(API_USER_ID);
                ApiRequest request = new ApiRequest(ApiConfig.ETC_ADSREWARD, post,
                    new ApiRequest.CallBackFunction(rewardAdCallback));
                ApiModule.ModuleInstance.SetApiRequest(request);
                // API Access Start
                ApiModule.ModuleInstance.AccessStart();
            });
        }

        public IEnumerator rewardAdCallback(IDictionary receiveData)
        {
            // present
            IDictionary presentBoxPost = new Dictionary<string, object>();
            // The reward may have added a present, so the present list is fetched again and
            // handled by PresentBoxCallBack.
            presentBoxPost[API_USER_ID] = PlayerPrefs.GetString(API_USER_ID);

            ApiRequest presentBoxRequest = new ApiRequest(ApiConfig.PRESENT_PRESENT_LIST,
                presentBoxPost, new ApiRequest.CallBackFunction(PresentBoxCallBack));

            ApiModule.ModuleInstance.SetApiRequest(presentBoxRequest);
            // API Access Start
            ApiModule.ModuleInstance.AccessStart();

            yield break;
        }

        public IEnumerator PresentBoxCallBack(IDictionary receiveData)
        {
            if (!CommonUtil.IsEmpty(receiveData, API_PRESENT_LIST))
            {
                IList presentList = receiveData[API_PRESENT_LIST] as IList;
                _presentNumFrame.SetActive(presentList.Count > 0 ? true : false);
                // Counts under 100 show in black; 100 or more show "99" in the orbRed colour, e.g.
                // 120 presents display a red "99".
                if (presentList.Count < 100)
                {
                    _presentNum.text = presentList.Count.ToString();
                    _presentNum.color = CommonConst.ColorCodes.black;
                }
                else
                {
                    _presentNum.text = "99";
                    _presentNum.color = CommonConst.ColorCodes.orbRed;
                }

                StopCoroutine(_presentNumFrame.transform.parent.GetComponent<ShakeManager>().RunAnime(10f, 0.1f, 1.5f, 1.1f));

                // The badge shakes again only while there is at least one present.
                if (presentList.Count > 0)
                {
                    StartCoroutine(_presentNumFrame.transform.parent.GetComponent<ShakeManager>().RunAnime(10f, 0.1f, 1.5f, 1.1f));
                }
            }

            yield break;
        }

        // show extension popup
        public void ShowExtentionPop()
        {
            _extensionPop.SetActive(true);
            WindowBase.WindowAppearanceAnim(_extensionPop);
            _extensionLabel.text = MansionController._acceMaxFloorCnt + "階　→　";
            _extensionLabel.text += MansionController._acceMaxFloorCnt == 12 ? MansionController._acceMaxFloorCnt + "階" : (MansionController._acceMaxFloorCnt + 1) + "階";
        }

        // 自オブジェクトを破壊
        void Destoracter()
        {
            // Deactivated first so it stops rendering and updating before Destroy takes effect at
            // the end of the frame.
            gameObject.SetActive(false);
            Destroy(gameObject);
        }

        void OnDestroy()
        {
            // キャラ画像のリセット
            CharaManager.imgReset();
            // サウンドのリセット
            AudioManager.Instance.AudioReset();
            // texture release
            Resources.UnloadUnusedAssets();
            // Destroys the cached singleton's object and nulls the cache, so Instance searches
            // again in the next home scene.
            Destroy(_mInstance.gameObject);
            _mInstance = null;
            // Lists and sprite pools are emptied and scene references nulled so the destroyed
            // scene's data is not kept through these fields.
            _evolItemDataList.Clear();
            _userOyajiDataList.Clear();
            _interiorItemDataList.Clear();
            _evolItemiImgPool.Clear();
            _interiorImgPool.Clear();
            _clowd = null;
            _noticePopUp = null;
            _presentNumFrame = null;
            _presentNum = null;
            _mansion = null;
            _extensionPop = null;
            _extensionLabel = null;
            _oyajiObj = null;
            _makeOverFloorImg = null;
            _floorObject = null;
            _detailPopUp = null;
            _noticeBtn = null;
            _makeOverBtn = null;
            _extentionBtn = null;
            _rewardBtn = null;
            _fiveMask = null;
            _fiveAd = null;
        }
    }
}
