/*
 * Drives the post-game result screen. The static SetResult stores the server's result values in a
 * shared static record before the scene starts, and Start derives the pre-game rank and exp from
 * that record and sets up buttons, drop-item slots and sprite loading. After WaitGame waits for
 * asset loads and the fade, the screen counts up event points, ranking points, gold, optional
 * bonus gold, exp with rank-ups and optional bonus exp, and then opens the drop items one by one.
 * Each stage is a coroutine held in resultAction, which Update starts again every frame until the
 * stage hands over to the next one. Skip jumps straight to the final values, and both paths end in
 * the reward and tutorial popups, while the back buttons leave through the download scene,
 * sometimes after an ad.
 */
using Common;
using Common.DataAccess;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Scene
{
    /// <summary>
    /// An instance lives for one result scene. Awake registers its teardown with the fade, Start
    /// prepares the screen, and OnDestroy clears both the instance references and the static result
    /// record.
    /// </summary>
    public class ResultManager : MonoBehaviour
    {
        /// <summary>
        /// Shown over the screen while the ad in _fiveAd loads, after a back button is pressed on a
        /// turn that created an ad.
        /// </summary>
        [SerializeField]
        private Image _FiveAdMask;

        [SerializeField]
        private Text _missionText;

        [SerializeField]
        private Text _userEventPt;

        [SerializeField]
        private Text _userRankingPt;

        [SerializeField]
        private Text _userGold;

        [SerializeField]
        private Text _userRank;

        [SerializeField]
        private Text _userBonusExpText;

        [SerializeField]
        private Text _userBonusGoldText;

        [SerializeField]
        private Button _skip;

        [SerializeField]
        private Button _BackBtn;

        [SerializeField]
        private Button _BackHomeBtn;

        [SerializeField]
        private Image _userExp;

        [SerializeField]
        private Text _nextExp;

        /// <summary>
        /// Enabled and rebound on each rank-up so the animation replays from its start; skip also
        /// switches its game object off and on.
        /// </summary>
        [SerializeField]
        private Animator _rankUp;

        [SerializeField]
        private ParticleSystem _kamifubuki;

        /// <summary>
        /// Parent of the drop-item slots. Start adds one child per reward, so child i shows
        /// items[i], and IncrementDropItem scrolls this object upward as the list grows.
        /// </summary>
        [SerializeField]
        private GameObject _userGetItem;

        [SerializeField]
        private GameObject _userBonusExp;

        [SerializeField]
        private GameObject _userBonusGold;

        [SerializeField]
        private GameObject _dropItemPrefab;

        /// <summary>
        /// Popup shown after the clear-reward message when MainManager._isOyajiGetAccess is set;
        /// the four fields below fill it and close it.
        /// </summary>
        [SerializeField]
        private GameObject _oyajiGetPopup;

        [SerializeField]
        private Image _getOyajiImage;

        [SerializeField]
        private Text _getOyajiName;

        [SerializeField]
        private Text _getOyajiInfo;

        [SerializeField]
        private Button _getOyajiPopCloceBtn;

        /// <summary>
        /// Created in Start only on turns when the fiveload counter reaches a multiple of
        /// MAIN_GAME_RESULT_AD. loadFive tests it for null to decide whether to load an ad before
        /// leaving.
        /// </summary>
        private GameObject _fiveAd;

        /// <summary>
        /// Index of the next reward to open. It rises by one for each opened item, and skip loads
        /// sprites only from this index on, because earlier slots already show theirs.
        /// </summary>
        private int dropItemIndex;

        /// <summary>
        /// Title passed to every tutorial message popup.
        /// </summary>
        private const string TITLE_MSG = "～説明～";

        /// <summary>
        /// Current stage of the count-up chain. Update starts it as a coroutine each frame while it
        /// is non-null. A stage clears it before any wait so that no second copy starts, and sets
        /// the next stage when it finishes.
        /// </summary>
        private ResultManager.ResultDelegate resultAction;

        /// <summary>
        /// Last tutorial popup returned by TutorialPopShow; the tutorial skip handlers hide it.
        /// </summary>
        private GameObject msgPopup;

        /// <summary>
        /// Growth master rows, indexed by rank as described in Start; loaded there and read by
        /// IncrementExp and skip.
        /// </summary>
        private List<growthMaster> _growthListData = new List<growthMaster>();

        /// <summary>
        /// Static so that SetResult can fill it before this scene's instance exists; Start and
        /// every stage read the final values from it. OnDestroy resets it, which matters because
        /// SetResult writes only the keys present in its input, so missing keys would otherwise
        /// keep values from the previous game.
        /// </summary>
        private static ResultData _resultData;

        /// <summary>
        /// Values currently shown on screen. Start sets rank and total exp to their pre-game
        /// values, the point, gold and bonus fields start at zero, and each stage raises one of
        /// them toward the matching field of _resultData.
        /// </summary>
        private ResultData preData;

        /// <summary>
        /// Filled from the OYAJI_EVOLVE bundle requested in Start and read by sprite name in
        /// getTutorialFlg.
        /// </summary>
        private Dictionary<string, Sprite> _oyajiImgPool = new Dictionary<string, Sprite>();

        /// <summary>
        /// Drop-item sprites keyed first by category, then by sprite name. Start creates an entry
        /// for every category among the rewards, even one that gets no sprites, so the lookups by
        /// category in IncrementDropItem and skip always find a dictionary.
        /// </summary>
        private Dictionary<int, Dictionary<string, Sprite>> dropItemInfo = new Dictionary<int, Dictionary<string, Sprite>>();

        /// <summary>
        /// Sprite that replaces a closed slot's image just before the real item sprite is loaded
        /// into it.
        /// </summary>
        private Sprite _dropItemOpen;

        public ResultManager()
        {
        }

        /// <summary>
        /// Registers Destoracter with the fade so the screen is removed before the next transition,
        /// and loads the opened-box sprite once, up front.
        /// </summary>
        private void Awake()
        {
            FadeBase.Instance.SetBeforeTransitionAction(new UnityEngine.Events.UnityAction(this.Destoracter));
            this._dropItemOpen = Resources.Load<Sprite>("Texture/Scene/dropbox_00");
        }

        /// <summary>
        /// Runs once at the end of the count-up, called from IncrementDropItem or skip. The reward
        /// message appears only when MainManager._getAdvFlg is 0. When it closes, the code either
        /// shows the capture popup and runs TutorialCheck after that popup is closed, or runs
        /// TutorialCheck right away. Any other flag value ends with no popup and no tutorial step.
        /// </summary>
        private System.Collections.IEnumerator getTutorialFlg()
        {
            if (MainManager._getAdvFlg != 0)
            {
                yield break;
            }
            else
            {
                CommonUtil.Instance.ShowMsgPop("クリア報酬をプレゼントBOXに\n送りました。", 35, false, delegate()
                {
                    if (MainManager._isOyajiGetAccess)
                    {
                        this._oyajiGetPopup.SetActive(true);
                        WindowBase.WindowAppearanceAnim(this._oyajiGetPopup, null);
                        GameDataModule.LoadData<OyajiParam>("oyaji_master");
                        // Loads the master before searching it. The row's graphicsEvolve names the
                        // sprite, which must already be in _oyajiImgPool from the bundle load in
                        // Start, or the dictionary indexer throws KeyNotFoundException.
                        OyajiParam oyajiParam = GameDataModule.Find<OyajiParam>("oyaji_master", (OyajiParam localData) => localData.id == MainManager._getOyajiIdAccess);
                        this._getOyajiImage.sprite = this._oyajiImgPool[oyajiParam.graphicsEvolve];
                        this._getOyajiName.text = oyajiParam.name;
                        this._getOyajiInfo.text = oyajiParam.name + "を捕まえました\n図鑑でプロフィールを確認できます。";
                        // The listener is added each time this popup is shown. Closing it plays a
                        // sound, starts the popup's exit animation and continues with
                        // TutorialCheck without waiting for the animation to end.
                        this._getOyajiPopCloceBtn.onClick.AddListener(delegate()
                        {
                            AudioManager.Instance.Play("SE_ok_button", false, 0f, 0f);
                            WindowBase.WindowDeleteAnim(this._oyajiGetPopup, delegate()
                            {
                                this._oyajiGetPopup.SetActive(false);
                            }, false);
                            this.TutorialCheck();
                        });
                    }
                    else
                    {
                        this.TutorialCheck();
                    }
                }, null, TextAnchor.MiddleLeft, null, true, string.Empty, null);
                yield break;
            }
        }

        /// <summary>
        /// Maps the stored tutorial stage to its step on this screen: 3 runs Tutorial_1, 6 runs
        /// Tutorial_2, 9 runs Tutorial_3, and any other value does nothing.
        /// </summary>
        private void TutorialCheck()
        {
            switch (PlayerPrefs.GetInt("user_tutorial"))
            {
                case 3:
                    this.Tutorial_1();
                    break;
                case 6:
                    this.Tutorial_2();
                    break;
                case 9:
                    this.Tutorial_3();
                    break;
            }
        }

        /// <summary>
        /// Runs only while user_tutorial_check is 0. The message is shown with isSave false, so
        /// closing it does not advance the checkpoint; its callback points at the mission button
        /// and arms it instead. Pressing that button reports stage 4 to the server and stores stage
        /// 4 with checkpoint 0 locally, so the next screen's tutorial starts at its first message.
        /// </summary>
        public void Tutorial_1()
        {
            CommonUtil.PointerOption pointerOption = null;
            int num = PlayerPrefs.GetInt("user_tutorial_check");
            if (num == 0)
            {
                string text = MsgConst.TUTORIAL_MSG_4[0];
                GameObject gameObject = base.gameObject;

                bool isSave = false;

                Action action = null;
                // Runs when the message closes. It shows the pointer, blocks the home button so
                // that only the mission button moves the tutorial on, and adds the mission-button
                // handler.
                Action action2 = delegate ()
                {
                    pointerOption = new CommonUtil.PointerOption(base.gameObject, 10f, new Vector2(300f, -725f));
                    base.StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOption));
                    base.transform.Find("BtnTransHome").GetComponent<Button>().interactable = false;
                    base.transform.Find("BtnTransMission").GetComponent<Button>().onClick.AddListener(delegate()
                    {
                        IDictionary dictionary = new Dictionary<string, object>
                        {
                            {
                                "user_id",
                                PlayerPrefs.GetString("user_id")
                                },
                            {
                                "tutorial",
                                4
                            }
                        };
                        // Sends the stage to the server and writes the same stage locally;
                        // PlayerPrefs.Save writes it to disk before the scene changes.
                        ApiAccess.ApiModule.ModuleInstance.AccessStart(new ApiAccess.ApiRequest(ApiAccess.ApiConfig.USER_DATA_TUTORIAL_FLAG, dictionary));
                        PlayerPrefs.SetInt("user_tutorial", 4);
                        PlayerPrefs.SetInt("user_tutorial_check", 0);
                        PlayerPrefs.Save();
                    });
                };


                this.TutorialPopShow(text, gameObject, num, action, action2, isSave);
                // The skip control hides the message and shows the same pointer, but it does not
                // run action2, so neither the home-button block nor the mission-button handler is
                // set up on that path.
                CommonUtil.Instance.ShowTutorialSkip(CommonConst._TUTORIAL.TUTORIAL_CHAP_5, this.msgPopup, delegate()
                {
                    pointerOption = new CommonUtil.PointerOption(base.gameObject, 10f, new Vector2(300f, -725f));
                    base.StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOption));
                    this.msgPopup.SetActive(false);
                }, 0);
            }
        }

        /// <summary>
        /// Same flow as Tutorial_1 with the next message set; here the mission button reports and
        /// stores stage 7 with checkpoint 0.
        /// </summary>
        public void Tutorial_2()
        {
            CommonUtil.PointerOption pointerOption = null;
            int num = PlayerPrefs.GetInt("user_tutorial_check");
            if (num == 0)
            {
                string text = MsgConst.TUTORIAL_MSG_7[0];
                GameObject gameObject = base.gameObject;
                bool isSave = false;
                Action action = null;
                Action action2 = delegate ()
                {
                    pointerOption = new CommonUtil.PointerOption(base.gameObject, 10f, new Vector2(300f, -725f));
                    base.StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOption));
                    base.transform.Find("BtnTransHome").GetComponent<Button>().interactable = false;
                    base.transform.Find("BtnTransMission").GetComponent<Button>().onClick.AddListener(delegate ()
                    {
                        IDictionary dictionary = new Dictionary<string, object>
                        {
                            {
                                "user_id",
                                PlayerPrefs.GetString("user_id")
                                },
                            {
                                "tutorial",
                                7
                            }
                        };
                        ApiAccess.ApiModule.ModuleInstance.AccessStart(new ApiAccess.ApiRequest(ApiAccess.ApiConfig.USER_DATA_TUTORIAL_FLAG, dictionary));
                        PlayerPrefs.SetInt("user_tutorial", 7);
                        PlayerPrefs.SetInt("user_tutorial_check", 0);
                        PlayerPrefs.Save();
                    });
                };


                this.TutorialPopShow(text, gameObject, num, action, action2, isSave);
                CommonUtil.Instance.ShowTutorialSkip(CommonConst._TUTORIAL.TUTORIAL_CHAP_8, this.msgPopup, delegate ()
                {
                    pointerOption = new CommonUtil.PointerOption(base.gameObject, 10f, new Vector2(300f, -725f));
                    base.StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOption));
                    this.msgPopup.SetActive(false);
                }, 0);
            }
        }

        /// <summary>
        /// Walks through three checkpoints on one screen, with the mission button blocked first.
        /// Checkpoints 0 and 1 show messages with isSave true and Tutorial_3 as the next chapter,
        /// so closing one stores checkpoint + 1 and re-enters this method for the next message.
        /// Checkpoint 2 shows the pointer at the home button on the left and arms that button to
        /// report and store stage 10.
        /// </summary>
        public void Tutorial_3()
        {
            CommonUtil.PointerOption pointerOption = null;
            base.transform.Find("BtnTransMission").GetComponent<Button>().interactable = false;
            int num = PlayerPrefs.GetInt("user_tutorial_check");
            switch (num)
            {
                case 0:

                    // Example: at checkpoint 0, closing this message stores 1 and calls
                    // Tutorial_3, which shows MSG_10[1]; closing that one stores 2, and the
                    // re-entry reaches case 2.
                    this.TutorialPopShow(MsgConst.TUTORIAL_MSG_10[0], base.gameObject, num, new Action(this.Tutorial_3), null, true);
                    CommonUtil.Instance.ShowTutorialSkip(CommonConst._TUTORIAL.TUTORIAL_CHAP_11, this.msgPopup, delegate ()
                    {
                        pointerOption = new CommonUtil.PointerOption(base.gameObject, 10f, new Vector2(-150f, -725f));
                        base.StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOption));
                        this.msgPopup.SetActive(false);
                    }, 0);
                    break;
                case 1:

                    this.TutorialPopShow(MsgConst.TUTORIAL_MSG_10[1], base.gameObject, num, new Action(this.Tutorial_3), null, true);
                    CommonUtil.Instance.ShowTutorialSkip(CommonConst._TUTORIAL.TUTORIAL_CHAP_11, this.msgPopup, delegate ()
                    {
                        pointerOption = new CommonUtil.PointerOption(base.gameObject, 10f, new Vector2(-150f, -725f));
                        base.StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOption));
                        this.msgPopup.SetActive(false);
                    }, 0);
                    break;
                case 2:
                    pointerOption = new CommonUtil.PointerOption(base.gameObject, 10f, new Vector2(-150f, -725f));
                    base.StartCoroutine(CommonUtil.Instance.ShowPointer(pointerOption));
                    base.transform.Find("BtnTransHome").GetComponent<Button>().onClick.AddListener(delegate ()
                    {
                        IDictionary dictionary = new Dictionary<string, object>
                        {
                            {
                                "user_id",
                                PlayerPrefs.GetString("user_id")
                                },
                            {
                                "tutorial",
                                10
                            }
                        };
                        ApiAccess.ApiModule.ModuleInstance.AccessStart(new ApiAccess.ApiRequest(ApiAccess.ApiConfig.USER_DATA_TUTORIAL_FLAG, dictionary));
                        PlayerPrefs.SetInt("user_tutorial", 10);
                        PlayerPrefs.SetInt("user_tutorial_check", 0);
                        PlayerPrefs.Save();
                    });
                    break;
            }
        }

        /// <summary>
        /// Shows a tutorial message under parent with TITLE_MSG as its title. The close handler
        /// runs in a fixed order: store nowCheckPoint + 1 when isSave is set, hide the shared skip
        /// button, run callback, then run nextChap. Saving before nextChap matters because nextChap
        /// may read user_tutorial_check again, as Tutorial_3 does.
        /// </summary>
        private void TutorialPopShow(string msg, GameObject parent, int nowCheckPoint, Action nextChap = null, Action callback = null, bool isSave = true)
        {
            this.msgPopup = CommonUtil.Instance.ShowMsgPop(msg, 35, false, delegate ()
            {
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
            }, parent, TextAnchor.MiddleLeft, null, true, TITLE_MSG, null);
        }

        /// <summary>
        /// Leaves the result screen. The target scene is stored under next_scene, and the fade
        /// always loads the DOWNLOAD entry of SCENE_MST. When Start created an ad, the mask is
        /// shown and the move waits for the ad's LoadStart callback; otherwise it happens at once.
        /// The coroutine finishes in its first step.
        /// </summary>
        private IEnumerator loadFive(BaseBtnController.SCENES sceneName)
        {
            if (this._fiveAd != null)
            {
                this._FiveAdMask.gameObject.SetActive(true);
                this._fiveAd.GetComponent<FiveCTR>().LoadStart(delegate
                {
                    PlayerPrefs.SetInt("next_scene", (int)sceneName);
                    PlayerPrefs.Save();
                    FadeBase.Instance.FadeInLoadLevel(CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.DOWNLOAD], 1f);
                    FadeBase.Instance.FadeMake();
                });
            }
            else
            {
                PlayerPrefs.SetInt("next_scene", (int)sceneName);
                PlayerPrefs.Save();
                FadeBase.Instance.FadeInLoadLevel(CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.DOWNLOAD], 1f);
                FadeBase.Instance.FadeMake();
            }
            yield break;
        }

        /// <summary>
        /// Registered in Awake as the fade's before-transition action. It hides and destroys this
        /// screen's object, which triggers OnDestroy.
        /// </summary>
        private void Destoracter()
        {
            base.gameObject.SetActive(false);
            UnityEngine.Object.Destroy(base.gameObject);
        }

        /// <summary>
        /// Stops every running stage and pointer coroutine first, so none of them touches the
        /// fields cleared below. Resetting the static record keeps this game's values out of the
        /// next result.
        /// </summary>
        private void OnDestroy()
        {
            base.StopAllCoroutines();
            _resultData = default(ResultData);
            this._oyajiImgPool.Clear();
            this._growthListData.Clear();
            this.resultAction = null;
            this._FiveAdMask = null;
            this._missionText = null;
            this._userEventPt = null;
            this._userRankingPt = null;
            this._userGold = null;
            this._userRank = null;
            this._userBonusExpText = null;
            this._userBonusGoldText = null;
            this._skip = null;
            this._BackBtn = null;
            this._BackHomeBtn = null;
            this._userExp = null;
            this._nextExp = null;
            this._rankUp = null;
            this._kamifubuki = null;
            this._userGetItem = null;
            this._userBonusExp = null;
            this._userBonusGold = null;
            this._dropItemPrefab = null;
            this._fiveAd = null;
            this.preData = default(ResultData);
            this.msgPopup = null;
        }

        /// <summary>
        /// Runs after SetResult has filled _resultData and rebuilds the pre-game state as the
        /// baseline for the count-up: rank comes from old_rank, and exp is total_exp minus exp. For
        /// example, total_exp 1,260 with exp 200 gives a starting total of 1,060. It then loads the
        /// growth data, sets the first gauge, wires the buttons, creates the drop slots, requests
        /// sprites, advances the ad counter and starts WaitGame.
        /// </summary>
        private void Start()
        {
            this._missionText.text = MainManager._getMissionData.title;
            this.preData.rank = _resultData.old_rank;
            this.preData.total_exp = _resultData.total_exp - _resultData.exp;
            this.preData.total_gold = _resultData.total_gold - _resultData.gold;
            this._userRank.text = this.preData.rank.ToString();
            _resultData.rank = this.preData.rank;
            this._growthListData = GameDataModule.GetData<growthMaster>(CommonConst.MASTER_RES_DATA[1]);
            // The row at _growthListData[rank] is read as the total exp needed to leave that rank,
            // and the row at [rank - 1] as the total where the rank begins. At the top rank there is
            // no row [rank]: the next exp shows 0 and the bar is full, as in the header.
            this._nextExp.text = string.Format("{0:#,0}", (this.preData.rank < this._growthListData.Count) ? this._growthListData[this.preData.rank].exp - this.preData.total_exp : 0);
            // Example with growth rows of exp 0, 100 and 300, rank 1 and a total of 60: next exp
            // is 100 - 60 = 40, and the fill is (60 - 0) / (100 - 0) = 0.6. Reading row rank - 1
            // needs a rank of at least 1.
            this._userExp.fillAmount = (this.preData.rank < this._growthListData.Count) ? (float)(this.preData.total_exp - this._growthListData[this.preData.rank - 1].exp) / (float)(this._growthListData[this.preData.rank].exp - this._growthListData[this.preData.rank - 1].exp) : 1f;
            // Starts loading the capture sprites now so they can be in the pool by the time
            // getTutorialFlg reads them.
            CommonUtil.Instance.GetAssetSprite(CommonConst.ASSET_BUNDLE_NAMES["OYAJI_EVOLVE"], this._oyajiImgPool);
            this._skip.onClick.AddListener(delegate ()
            {
                this.skip();
            });
            this._BackHomeBtn.onClick.AddListener(delegate ()
            {
                base.StartCoroutine(this.loadFive(BaseBtnController.SCENES.HOME));
            });
            // _getAdvFlg picks where the back button leads and sets its label to match: 0 goes to
            // the mission scene and 1 to map select. Any other value shows an error popup and
            // returns before the slots are created and WaitGame starts, so the count-up never
            // runs; closing the popup loads the previous scene.
            if (MainManager._getAdvFlg == 0)
            {
                this._BackBtn.onClick.AddListener(delegate ()
                {
                    base.StartCoroutine(this.loadFive(BaseBtnController.SCENES.MISSION));
                });
                this._BackBtn.transform.FindChild("Text").GetComponent<Text>().text = "MISSION";
            }
            else if (MainManager._getAdvFlg == 1)
            {
                this._BackBtn.onClick.AddListener(delegate ()
                {
                    base.StartCoroutine(this.loadFive(BaseBtnController.SCENES.MAPSELECT));
                });
                this._BackBtn.transform.FindChild("Text").GetComponent<Text>().text = "SEARCH";
            }
            else
            {
                CommonUtil.Instance.ShowMsgPop("ミッションIDが不正です", 35, false, delegate
                {
                    FadeBase.Instance.FadeInLoadLevel(CommonUtil.Instance.accessPreViewName, 1f);
                    FadeBase.Instance.FadeMake();
                    FadeBase.Instance.LoadingOn = false;
                }, null, TextAnchor.MiddleLeft, null, true, string.Empty, null);
                return;
            }
            // Creates one slot per reward, in reward order, so slot i matches items[i] when
            // IncrementDropItem and skip read child i.
            int count = _resultData.items.Count;
            for (int i = 0; i < count; i++)
            {
                CommonUtil.Instance.SetChild(this._userGetItem, this._dropItemPrefab, null, true);
            }

            #region Drop item
            // Only category 0 rewards get sprites here, and the set drops duplicate graphic names
            // so each one is requested once. Every category still gets a dictionary, so later
            // lookups by category succeed.
            var graphicNames = new HashSet<string>();

            foreach (var dropitem in _resultData.items)
            {
                if (!this.dropItemInfo.ContainsKey(dropitem.category))
                {
                    this.dropItemInfo[dropitem.category] = new Dictionary<string, Sprite>();
                }

                switch (dropitem.category)
                {
                    case 0: // This dropItem is evolve_item
                        graphicNames.Add(dropitem.graphic);
                        break;
                    default:
                        break;
                }
            }
            // The callback runs later. It stores each loaded sprite under its own name, which is
            // the key the slots use through items[i].graphic, and skips nulls.
            CommonUtil.Instance.GetAssetSprite(CommonConst.ASSET_BUNDLE_NAMES["EVOLVE_ITEM"], new List<string>(graphicNames), delegate (List<Sprite> sprites) {
                foreach (var sprite in sprites)
                {
                    if (sprite != null) this.dropItemInfo[0][sprite.name] = sprite;
                }
            });
            #endregion     
       
            // The fiveload counter rises by one per result and wraps from 10 × MAIN_GAME_RESULT_AD
            // back to MAIN_GAME_RESULT_AD; an ad is made when the stored value is a nonzero
            // multiple of that constant. With the constant written as N, the counter runs ..., 10N
            // - 1, 10N, N, N + 1, ..., so ads come at N, 2N, ..., 10N and again at the N right
            // after the wrap.
            int fiveLoadCheckNum = PlayerPrefs.GetInt("fiveload");
            PlayerPrefs.SetInt("fiveload", fiveLoadCheckNum == (CommonConst.MAIN_GAME_RESULT_AD * 10)? CommonConst.MAIN_GAME_RESULT_AD : fiveLoadCheckNum + 1);
            PlayerPrefs.Save();
            if (PlayerPrefs.GetInt("fiveload") != 0 && PlayerPrefs.GetInt("fiveload") % CommonConst.MAIN_GAME_RESULT_AD == 0)
            {
                this._fiveAd = FiveCTR.MakeFiveAd();
            }
            base.StartCoroutine(this.WaitGame());
        }

        /// <summary>
        /// While the game is paused with timeScale 0, the particle effect is advanced by unscaled
        /// time so it still moves. While resultAction is set, that stage is started again here;
        /// this restart on every frame is what moves each count-up forward one step per frame.
        /// </summary>
        private void Update()
        {
            if (Time.timeScale == 0f)
            {
                this._kamifubuki.Simulate(Time.unscaledDeltaTime, true, false);
            }
            if (this.resultAction != null)
            {
                base.StartCoroutine(this.resultAction());
            }
        }

        /// <summary>
        /// Waits for all pending asset-bundle loads and then for the fade to finish, so the
        /// count-up begins on a visible screen. It then plays the result sound and the particles
        /// for 2.5 seconds, starts the Clear animation, and hands control to IncrementEventPt
        /// through resultAction.
        /// </summary>
        public IEnumerator WaitGame()
        {
            while (LoadAssetBundle._accessLoadingFiles.Count > 0)
            {
                yield return null;
            }
            FadeBase.Instance.LoadingOn = false;
            while (FadeBase.Instance.IsFadeOut)
            {
                yield return null;
            }
            AudioManager.Instance.Play("SE_result", false, 0f, 0f);
            this._kamifubuki.Play();
            yield return new WaitForSeconds(2.5f);
            this._kamifubuki.Stop();
            base.transform.FindChild("Clear").GetComponent<SimpleAnimation>().Play();
            this.resultAction = new ResultManager.ResultDelegate(this.IncrementEventPt);
            yield break;
        }

        /// <summary>
        /// This fills the experience gauge one rank at a time. The step is 1/100 of the current
        /// rank's band, and the rank goes up each time the gauge reaches 1. At the top rank the
        /// count ends with the next exp at 0 and a full gauge.
        /// </summary>
        private IEnumerator IncrementExp()
        {
            // Target reached. The stage clears itself before its 0.1 s pause so that Update does
            // not start another copy, stops the looping gauge sound, and picks bonus exp or drop
            // items as the next stage.
            if (this.preData.total_exp == _resultData.total_exp)
            {
                this.resultAction = null;
                yield return new WaitForSeconds(0.1f);
                AudioManager.Instance.Stop("SE_gauseup");
                if (_resultData.bonusExp > 0)
                {
                    this._userBonusExp.SetActive(true);
                    this.resultAction = new ResultManager.ResultDelegate(this.IncrementBonusExp);
                }
                else
                {
                    this.resultAction = new ResultManager.ResultDelegate(this.IncrementDropItem);
                }
            }
            else
            {
                // At the top rank there is no band left to fill, so the display jumps to the final
                // total. resultAction stays set, and on the next frame the totals are equal, so
                // the stage moves on.
                if (this.preData.rank >= this._growthListData.Count)
                {
                    this.preData.total_exp = _resultData.total_exp;
                    this._nextExp.text = "0";
                    this._userExp.fillAmount = 1f;
                    yield break;
                }
                // EndCheck is used as an "already playing" test, so the looping sound starts once
                // instead of being restarted every frame.
                if (!AudioManager.Instance.EndCheck("SE_gauseup"))
                {
                    AudioManager.Instance.Play("SE_gauseup", true, 0f, 0f);
                }
                // Example: rows of 100 and 300 at rank 2 give a band of 200 and a step of 2. At a
                // total of 250, nowExp is 150, the fill becomes (150 + 2) / 200 = 0.76, and next
                // exp shows 300 - 252 = 48.
                int levelupExp = this._growthListData[this.preData.rank].exp - this._growthListData[this.BeforeRank(this.preData.rank)].exp;
                int nowExp = this.preData.total_exp - this._growthListData[this.BeforeRank(this.preData.rank)].exp;
                // With a band of less than 100 exp, the step is 1 so preData.total_exp keeps
                // moving and the stage ends.
                int incrementNum = (levelupExp / 100 <= 0) ? 1 : (levelupExp / 100);
                float upFillAmount = (float)(nowExp + incrementNum) / (float)levelupExp;
                upFillAmount = ((upFillAmount <= 0f) ? 0.1f : upFillAmount);
                // The total never passes _resultData.total_exp, so the equality test at the top of
                // the method ends the stage once the target is reached.
                this.preData.total_exp = ((this.preData.total_exp + incrementNum <= _resultData.total_exp) ? (this.preData.total_exp + incrementNum) : _resultData.total_exp);
                this._nextExp.text = string.Format("{0:#,0}", this._growthListData[this.preData.rank].exp - this.preData.total_exp);
                this._userExp.fillAmount = upFillAmount;
                // On rank-up the gauge restarts at 0 (it stays full on reaching the top rank). The next
                // frame measures progress against the band of the new rank.
                if (this._userExp.fillAmount >= 1f)
                {
                    this._rankUp.enabled = true;
                    this._rankUp.Rebind();
                    AudioManager.Instance.Play("SE_rankup", false, 0f, 0f);
                    // The prefix ++ raises preData.rank before it is formatted, so the label shows
                    // the new rank.
                    this._userRank.text = string.Format("{0:#,0}", ++this.preData.rank);
                    this._userExp.fillAmount = (this.preData.rank < this._growthListData.Count) ? 0f : 1f;
                    LocalNotificationController.cancelLocalPush(0);
                }
            }
            yield break;
        }

        /// <summary>
        /// While EndCheck reports the rank-up sound, this stage keeps resultAction null each frame
        /// so that Update does not stack copies, then restores itself. It then counts
        /// preData.bonusExp up to the bonus and hands over to IncrementDropItem. The bonus appears
        /// only in its label, and the gauge stays as IncrementExp left it.
        /// </summary>
        private IEnumerator IncrementBonusExp()
        {
            while (AudioManager.Instance.EndCheck("SE_rankup"))
            {
                this.resultAction = null;
                yield return null;
            }
            this.resultAction = new ResultManager.ResultDelegate(this.IncrementBonusExp);
            if (this.preData.bonusExp == _resultData.bonusExp)
            {
                this.resultAction = null;
                yield return new WaitForSeconds(0.1f);
                AudioManager.Instance.Stop("SE_gold_up");
                this.resultAction = new ResultManager.ResultDelegate(this.IncrementDropItem);
            }
            else
            {
                if (!AudioManager.Instance.EndCheck("SE_gold_up"))
                {
                    AudioManager.Instance.Play("SE_gold_up", true, 0f, 0f);
                }
                this.preData.bonusExp += this.IncrementNum(this.preData.bonusExp, _resultData.bonusExp);
                this._userBonusExpText.text = string.Format("+({0})", string.Format("{0:#,0}", this.preData.bonusExp));
            }
            yield break;
        }

        /// <summary>
        /// First counting stage. Like every counting stage, it adds IncrementNum each frame until
        /// the shown value equals the target, then pauses 0.1 s, stops the looping sound and hands
        /// over, here to IncrementRankingPt.
        /// </summary>
        private IEnumerator IncrementEventPt()
        {
            if (this.preData.eventPt == _resultData.eventPt)
            {
                this.resultAction = null;
                yield return new WaitForSeconds(0.1f);
                AudioManager.Instance.Stop("SE_gold_up");
                this.resultAction = new ResultManager.ResultDelegate(this.IncrementRankingPt);
            }
            else
            {
                if (!AudioManager.Instance.EndCheck("SE_gold_up"))
                {
                    AudioManager.Instance.Play("SE_gold_up", true, 0f, 0f);
                }
                this.preData.eventPt += this.IncrementNum(this.preData.eventPt, _resultData.eventPt);
                this._userEventPt.text = string.Format("{0:#,0}", this.preData.eventPt);
            }
            yield break;
        }

        /// <summary>
        /// Same pattern for ranking points; the next stage is IncrementGold.
        /// </summary>
        private IEnumerator IncrementRankingPt()
        {
            if (this.preData.rankingPt == _resultData.rankingPt)
            {
                this.resultAction = null;
                yield return new WaitForSeconds(0.1f);
                AudioManager.Instance.Stop("SE_gold_up");
                this.resultAction = new ResultManager.ResultDelegate(this.IncrementGold);
            }
            else
            {
                if (!AudioManager.Instance.EndCheck("SE_gold_up"))
                {
                    AudioManager.Instance.Play("SE_gold_up", true, 0f, 0f);
                }
                this.preData.rankingPt += this.IncrementNum(this.preData.rankingPt, _resultData.rankingPt);
                this._userRankingPt.text = string.Format("{0:#,0}", this.preData.rankingPt);
            }
            yield break;
        }

        /// <summary>
        /// Counts the gold earned in this game, not the total. When it finishes, a positive
        /// bonusGold shows the bonus row and runs IncrementBonusGold; otherwise exp counting
        /// starts.
        /// </summary>
        private IEnumerator IncrementGold()
        {
            if (this.preData.gold == _resultData.gold)
            {
                this.resultAction = null;
                yield return new WaitForSeconds(0.1f);
                AudioManager.Instance.Stop("SE_gold_up");
                if (_resultData.bonusGold > 0)
                {
                    this.resultAction = new ResultManager.ResultDelegate(this.IncrementBonusGold);
                    this._userBonusGold.SetActive(true);
                }
                else
                {
                    this.resultAction = new ResultManager.ResultDelegate(this.IncrementExp);
                }
            }
            else
            {
                if (!AudioManager.Instance.EndCheck("SE_gold_up"))
                {
                    AudioManager.Instance.Play("SE_gold_up", true, 0f, 0f);
                }
                this.preData.gold += this.IncrementNum(this.preData.gold, _resultData.gold);
                this._userGold.text = string.Format("{0:#,0}", this.preData.gold);
            }
            yield break;
        }

        /// <summary>
        /// Counts the bonus gold in its "+(n)" label, then starts exp counting.
        /// </summary>
        private IEnumerator IncrementBonusGold()
        {
            if (this.preData.bonusGold == _resultData.bonusGold)
            {
                this.resultAction = null;
                yield return new WaitForSeconds(0.1f);
                AudioManager.Instance.Stop("SE_gold_up");
                this.resultAction = new ResultManager.ResultDelegate(this.IncrementExp);
            }
            else
            {
                if (!AudioManager.Instance.EndCheck("SE_gold_up"))
                {
                    AudioManager.Instance.Play("SE_gold_up", true, 0f, 0f);
                }
                this.preData.bonusGold += this.IncrementNum(this.preData.bonusGold, _resultData.bonusGold);
                this._userBonusGoldText.text = string.Format("+({0})", string.Format("{0:#,0}", this.preData.bonusGold));
            }
            yield break;
        }

        /// <summary>
        /// Opens one reward per run. It clears resultAction during its waits, swaps the slot to the
        /// open-box sprite, starts loading the item sprite and re-arms itself, so Update opens the
        /// next slot. Once every slot is open, it hides the skip button and starts getTutorialFlg
        /// after 0.8 s. With no rewards, it goes straight to that branch.
        /// </summary>
        private IEnumerator IncrementDropItem()
        {
            if (this.dropItemIndex < _resultData.items.Count)
            {
                this.resultAction = null;
                // Scrolls the slot list before opening the 10th, 15th, 20th item and so on
                // (indexes 9, 14, 19). The list moves ten units per 0.05 s along its up vector
                // until it sits 135 above where it began, which takes 14 steps when its up vector
                // is the local y axis.
                if ((this.dropItemIndex + 1) % 5 == 0 && this.dropItemIndex + 1 >= 10)
                {
                    float moveLimit = this._userGetItem.transform.localPosition.y + 135f;
                    while (moveLimit > this._userGetItem.transform.localPosition.y)
                    {
                        this._userGetItem.transform.localPosition += this._userGetItem.transform.up * 10f;
                        yield return new WaitForSeconds(0.05f);
                    }
                }
                yield return new WaitForSeconds(0.5f);
                this._userGetItem.transform.GetChild(this.dropItemIndex).GetComponent<Image>().sprite = this._dropItemOpen;
                AudioManager.Instance.Play("SE_tamate-open", false, 0f, 0f);
                yield return new WaitForSeconds(0.5f);
                // Re-armed before dropItemIndex moves on. The item sprite is read from
                // dropItemInfo under the item's category, and that dictionary may still be filling
                // from the bundle callback started in Start.
                this.resultAction = new ResultManager.ResultDelegate(this.IncrementDropItem);
                base.StartCoroutine(CommonUtil.Instance.waitLoadingImg(_resultData.items[this.dropItemIndex].graphic, this._userGetItem.transform.GetChild(this.dropItemIndex).GetComponent<Image>(), dropItemInfo[_resultData.items[this.dropItemIndex].category]));
                AudioManager.Instance.Play("SE_item_show_result", false, 0f, 0f);
                this.dropItemIndex++;
            }
            else
            {
                this.resultAction = null;
                this._skip.gameObject.SetActive(false);
                yield return new WaitForSeconds(0.8f);
                base.StartCoroutine(this.getTutorialFlg());
            }
            yield break;
        }

        /// <summary>
        /// Cancels the count-up. It clears the stage, stops all coroutines and sounds, and writes
        /// every final value straight from _resultData. The rank-up animation replays only if the
        /// counting had not yet reached new_rank. Slots from dropItemIndex on get their item
        /// sprites, and slots already opened are left as they are. It then runs the same end step
        /// as a finished count-up.
        /// </summary>
        private void skip()
        {
            this.resultAction = null;
            base.StopAllCoroutines();
            AudioManager.Instance.Stop("SE_result");
            AudioManager.Instance.Stop("SE_rankup");
            AudioManager.Instance.Stop("SE_gauseup");
            AudioManager.Instance.Stop("SE_gold_up");
            AudioManager.Instance.Stop("SE_itemsdrop");
            AudioManager.Instance.Stop("SE_item_show_result");
            AudioManager.Instance.Stop("SE_tamate-open");
            this._kamifubuki.Stop();
            this._rankUp.gameObject.SetActive(false);
            base.transform.FindChild("Clear").GetComponent<SimpleAnimation>().Play();
            if (this.preData.rank != _resultData.new_rank)
            {
                this._rankUp.gameObject.SetActive(true);
                this._rankUp.enabled = true;
                this._rankUp.Rebind();
                AudioManager.Instance.Play("SE_rankup", false, 0f, 0f);
                LocalNotificationController.cancelLocalPush(0);
            }
            this._userRankingPt.text = string.Format("{0:#,0}", _resultData.rankingPt);
            this._userEventPt.text = string.Format("{0:#,0}", _resultData.eventPt);
            // Same formula as the first gauge in Start, now using new_rank and the final total.
            this._userExp.fillAmount = (_resultData.new_rank < this._growthListData.Count) ? (float)(_resultData.total_exp - this._growthListData[this.BeforeRank(_resultData.new_rank)].exp) / (float)(this._growthListData[_resultData.new_rank].exp - this._growthListData[this.BeforeRank(_resultData.new_rank)].exp) : 1f;
            this._userGold.text = string.Format("{0:#,0}", _resultData.gold);
            this._userRank.text = string.Format("{0:#,0}", _resultData.new_rank);
            this._userBonusExp.SetActive(_resultData.bonusExp > 0);
            this._userBonusExpText.text = string.Format("+({0})", string.Format("{0:#,0}", _resultData.bonusExp));
            this._userBonusGold.SetActive(_resultData.bonusGold > 0);
            this._userBonusGoldText.text = string.Format("+({0})", string.Format("{0:#,0}", _resultData.bonusGold));
            this._nextExp.text = string.Format("{0:#,0}", (_resultData.new_rank < this._growthListData.Count) ? this._growthListData[_resultData.new_rank].exp - _resultData.total_exp : 0);
            int count = _resultData.items.Count;
            for (int i = this.dropItemIndex; i < count; i++)
            {
                base.StartCoroutine(CommonUtil.Instance.waitLoadingImg(_resultData.items[i].graphic, this._userGetItem.transform.GetChild(i).GetComponent<Image>(), dropItemInfo[_resultData.items[i].category]));
            }
            this._skip.gameObject.SetActive(false);
            base.StartCoroutine(this.getTutorialFlg());
        }

        /// <summary>
        /// Step size for the count-ups: one hundredth of the remaining difference, and at least 1.
        /// The count slows as it nears the target, and for a target not below the current value it
        /// lands on the target exactly. Example: from 0 to 250, the step is 2 until fewer than 200
        /// remain, then 1.
        /// </summary>
        private int IncrementNum(int preNum, int resultNum)
        {
            return ((resultNum - preNum) / 100 <= 0) ? 1 : ((resultNum - preNum) / 100);
        }

        /// <summary>
        /// Gives the growth row where a rank starts, as IncrementExp and skip use it.
        /// </summary>
        private int BeforeRank(int rank)
        {
            return rank - 1;
        }

        /// <summary>
        /// Fills the static record from a server response before the result scene starts. A field
        /// is written only when CommonUtil.IsEmpty does not report its key as empty; other fields
        /// keep their current values. Some fields are read from differently named keys, such as
        /// total_gold from total_money.
        /// </summary>
        public static void SetResult(Dictionary<string, object> resultData)
        {
            if (!CommonUtil.IsEmpty(resultData, "old_rank"))
            {
                _resultData.old_rank = Convert.ToInt32(resultData["old_rank"]);
            }
            if (!CommonUtil.IsEmpty(resultData, "new_rank"))
            {
                _resultData.new_rank = Convert.ToInt32(resultData["new_rank"]);
            }
            if (!CommonUtil.IsEmpty(resultData, "total_exp"))
            {
                _resultData.total_exp = Convert.ToInt32(resultData["total_exp"]);
            }
            if (!CommonUtil.IsEmpty(resultData, "total_money"))
            {
                _resultData.total_gold = Convert.ToInt32(resultData["total_money"]);
            }
            if (!CommonUtil.IsEmpty(resultData, "exp"))
            {
                _resultData.exp = Convert.ToInt32(resultData["exp"]);
            }
            if (!CommonUtil.IsEmpty(resultData, "ranking_pt"))
            {
                _resultData.rankingPt = Convert.ToInt32(resultData["ranking_pt"]);
            }
            if (!CommonUtil.IsEmpty(resultData, "eranking_pt"))
            {
                _resultData.eventPt = Convert.ToInt32(resultData["eranking_pt"]);
            }
            if (!CommonUtil.IsEmpty(resultData, "gold"))
            {
                _resultData.gold = Convert.ToInt32(resultData["gold"]);
            }
            // Each reward becomes a DropITemData with its category and item id. Its graphic is
            // looked up in the EvolveMaster data by item id, whatever the category.
            if (!CommonUtil.IsEmpty(resultData, "reward"))
            {
                IList rewardDatas = resultData["reward"] as IList;
                _resultData.items = new List<DropITemData>();
                for (int i = 0; i < rewardDatas.Count; i++)
                {
                    IDictionary rawDatas = rewardDatas[i] as IDictionary;
                    DropITemData resultItemData = default(DropITemData);
                    resultItemData.category = Convert.ToInt32(rawDatas["category"]);
                    resultItemData.itemId = Convert.ToInt32(rawDatas["item_id"]);
                    resultItemData.graphic = GameDataModule.Find<EvolveMaster>(GameDataModule.GetData<EvolveMaster>(CommonConst.MASTER_RES_DATA[16]), (EvolveMaster local) => local.id == resultItemData.itemId).graphics;
                    _resultData.items.Add(resultItemData);
                }
            }
            if (!CommonUtil.IsEmpty(resultData, "objBrekenCnt"))
            {
                _resultData.objBrokenCnt = Convert.ToInt32(resultData["objBrekenCnt"]);
            }
            // The percentage is unboxed straight to float, so the stored value must be a boxed
            // float. bonusExp uses the exp set earlier in this call: exp 200 at 0.25 gives 50,
            // truncated toward zero.
            if (!CommonUtil.IsEmpty(resultData, "bonusExpPercent"))
            {
                _resultData.bonusExpPercent = (float)resultData["bonusExpPercent"];
                _resultData.bonusExp = (int)(_resultData.exp * _resultData.bonusExpPercent);
            }
            // Same calculation for gold: gold 300 at 0.5 gives a bonus of 150.
            if (!CommonUtil.IsEmpty(resultData, "bonusGoldPercent"))
            {
                _resultData.bonusGoldPercent = (float)resultData["bonusGoldPercent"];
                _resultData.bonusGold = (int)((float)_resultData.gold * _resultData.bonusGoldPercent);
            }
        }

        /// <summary>
        /// Signature of each count-up stage held in resultAction and started by Update.
        /// </summary>
        private delegate IEnumerator ResultDelegate();
    }
}
