/*
 * Drives a Unity ranking screen with three tabs (regular, history, event), plus a reward popup and
 * a tutorial prompt. Awake loads the master CSV tables. Each tab switch sends a server request,
 * and CallBackGetRanking fills in the player's score, the period text, the reward button and the
 * out-of-period message. It then stores the row list and draws the current page of up to 25 rows
 * through the CreateRankList coroutine. isListCreateFinish blocks tab and page buttons while that
 * coroutine runs. The reward button either builds a reward popup locally from the ranking_group
 * and ranking_reward masters, with icons loaded through cacheSprite, or requests achievement data
 * and passes it to AchievementRewardController.
 */
using Common.DataAccess;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Common;
using ApiAccess;


namespace Scene
{
    /// <summary>
    /// ランキング管理
    /// </summary>
    public class RankingManager : MonoBehaviour
    {
        private const string TEXT_TUTORIAL_CONFIRM = "ランキング画面のチュートリアルを確認しますか？";
        private const string TEXT_NUM_OPERATOR = " × ";
        /// <summary>
        /// Month and day unpadded, hour and minute padded to two digits; for example, month 4, day
        /// 9, 13:05 formats as "4/9 13:05".
        /// </summary>
        private const string TEXT_PERIOD = "{0}/{1} {2:00}:{3:00}";
        /// <summary>
        /// Also sets the page count: CallBackGetRanking derives the last page index from it, and
        /// CreateRankList derives each page's first row from it.
        /// </summary>
        private const int LIST_LIMIT = 25;  // 画面に表示させる件数
        private const string KEY_RANK_DATA = "ranking_data";
        /// <summary>
        /// Key of the score inside each ranking row, as opposed to the player's own score under
        /// KEY_SELF_ADD_POINT.
        /// </summary>
        private const string KEY_HAS_POINT = "count";

        private const string KEY_USER_ID = "user_id";
        private const string KEY_USER_NAME = "user_name";
        private const string KEY_RANK = "rank";
        private const string KEY_LEVEL = "level";
        private const string KEY_CATEGORY = "category";
        private const string KEY_ITEM_ID = "item_id";
        private const string KEY_NUM = "num";
        /// <summary>
        /// Used both as the response key of the player's own score and, in CreateRankList, as the
        /// "pt" unit suffix appended to each row's score.
        /// </summary>
        private const string KEY_SELF_ADD_POINT = "pt";
        private const string KEY_RANKING_START_DATE = "start_date";
        private const string KEY_RANKING_END_DATE = "end_date";
        private const string KEY_SESSION_FLAG = "flag";
        private const string KEY_MESSAGE = "text";

        private const string KEY_NAME = "user_name";
        private const string KEY_GRAPHICS = "graphics";
        private const string KEY_TYPE = "type";
        private const string KEY_ITEM_NAME = "name";
        /// <summary>
        /// next_pt and result are read from the achievement-reward response and passed to
        /// AchievementRewardController.
        /// </summary>
        private const string KEY_NEXT_POINT = "next_pt";
        private const string KEY_NEXT_RESULT = "result";

        private const string CSV_ITEM_MASTER = "item_master";               // アイテム
        private const string CSV_EVOLVE_MASTER = "evolve_master";            // ガーリー真化前
        private const string CSV_NET_MASTER = "net_master";                 // 網
        private const string CSV_INTERIOR_MASTER = "interior_master";       // インテリア
        private const string CSV_PUZZLE_ITEM_MASTER = "Puzzle_ItemMaster";  // 貢ぎアイテム
        private const string CSV_PUZZLE_TICKET_MASTER = "Puzzle_TicketMaster"; // 戦場の涙
        private const string CSV_PUZZLE_ORB_MASTER = "Puzzle_OrbMaster";    // 召喚石

        private const string RESOURCE_REWARD_POP_UP = "Prefab/UI/Ranking/RewardPopUp";
        private const string RESOURCE_ACHIEVEMENT_REWARD_POP_UP = "Prefab/UI/Ranking/AchievementRewardPopUp";
        private const string PREFSKEY_TUTORIAL_RANKING = "tutorial_ranking_flag";

        /// <summary>
        /// Start and end are indexes into MsgConst.TUTORIAL_MSG, inclusive, so the tutorial shows
        /// three messages in turn.
        /// </summary>
        private const int TUTORIAL_RANKING_START_ID = 31;
        private const int TUTORIAL_RANKING_END_ID = 33;

        /// <summary>
        /// The integer values 0 to 2 are sent as the "type" request field and also used as indexes
        /// into tabList, so the tab objects in tabList must be in this order.
        /// </summary>
        enum TabState : int
        {
            USUALLY,
            HISTORY,
            EVENT
        }

        /// <summary>
        /// Collects icon load reservations in CreateRewardList, then loads them and serves the
        /// sprites that SetTexture waits for.
        /// </summary>
        private CacheSpriteController cacheSprite = new CacheSpriteController();

        /// <summary>
        /// ON_COLOR marks the selected tab and an active reward button; OFF_COLOR dims unselected
        /// tabs and a disabled reward button.
        /// </summary>
        private readonly Color ON_COLOR = new Color(1f, 1f, 1f, 1f);
        private readonly Color OFF_COLOR = new Color(0.5f, 0.5f, 0.5f, 1f);

        [SerializeField]
        private Transform listParent;

        [SerializeField]
        private Text textPeriod;
        [SerializeField]
        private Text textMyScore;

        /// <summary>
        /// Rows from the latest ranking response; OnPageButton redraws pages from it without a new
        /// request.
        /// </summary>
        private IList rankDataList;

        /// <summary>
        /// Both popups are created on first use and reused while this screen lives.
        /// </summary>
        private GameObject rewardPopUp;
        private GameObject eventRewardPopUP;

        [SerializeField]
        private GameObject rankingListItem;     // 各行
        [SerializeField]
        private GameObject ranking1st;          // 1位の王冠
        [SerializeField]
        private GameObject ranking2nd;          // 2位の王冠
        [SerializeField]
        private GameObject ranking3rd;          // 3位の王冠

        /// <summary>
        /// Bounding boxes that SetTexture fits icons into: 80 by 80 for categories 0 and 1, 120 by
        /// 120 for all others.
        /// </summary>
        private readonly Vector2 SIZE_GIRLY_ICON = new Vector2(80, 80);
        private readonly Vector2 SIZE_REWARD_ICON = new Vector2(120, 120);

        /// <summary>
        /// Starts at USUALLY (0), the enum default, which Start uses for the first request.
        /// </summary>
        private TabState tabState;

        [SerializeField]
        private List<GameObject> tabList = new List<GameObject>();

        [SerializeField]
        private PageController pageController;
        [SerializeField]
        private Text textOutPeriodMessage;

        [SerializeField]
        private GameObject rewardButton;

        /// <summary>
        /// Current tutorial message index; it advances on each OK and returns to the start value
        /// after the last message.
        /// </summary>
        private int tutorialStep = TUTORIAL_RANKING_START_ID;

        /// <summary>
        /// False only while CreateRankList is adding rows; tab and page handlers do nothing until
        /// it is true again.
        /// </summary>
        private bool isListCreateFinish = true;

        /// <summary>
        /// Player's score from the last ranking response, clamped to 0 or more; it is handed to the
        /// achievement reward popup.
        /// </summary>
        private int userPoint = 0;

        /// <summary>
        /// 初期化
        /// </summary>
        void Awake()
        {
            // CSVファイルの読み込み
            GameDataModule.LoadData<ItemMaster>(CSV_ITEM_MASTER);
            GameDataModule.LoadData<EvolveMaster>(CSV_EVOLVE_MASTER);
            GameDataModule.LoadData<netMaster>(CSV_NET_MASTER);
            GameDataModule.LoadData<InteriorMaster>(CSV_INTERIOR_MASTER);
            // ranking_group and ranking_reward are the tables CreateRewardList reads to build the
            // regular reward popup.
            GameDataModule.LoadData<RankingGroup>("ranking_group");
            GameDataModule.LoadData<RankingReward>("ranking_reward");

            // 正常にアクション出来るように遷移時に座標をリセット
            FadeBase.Instance.SetBeforeTransitionAction(Destracter);
        }

        /// <summary>
        /// Calls TabChange and RankingDataAPI directly rather than through RequestRankingList,
        /// whose same-tab check would reject USUALLY because tabState already holds it.
        /// </summary>
        void Start()
        {
            // ランキングの取得
            TabChange(tabState);
            RankingDataAPI();
        }

        /// <summary>
        /// Releases list contents and drops references to scene objects and popups when the
        /// component is destroyed.
        /// </summary>
        void OnDestroy()
        {
            if (rankDataList != null)
            {
                rankDataList.Clear();
                rankDataList = null;
            }
            cacheSprite = null;
            if (tabList != null)
            {
                tabList.Clear();
                tabList = null;
            }
            rewardPopUp = null;
            eventRewardPopUP = null;
            listParent = null;
            textPeriod = null;
            textMyScore = null;
            rankingListItem = null;
            ranking1st = null;
            ranking2nd = null;
            ranking3rd = null;
            pageController = null;
            textOutPeriodMessage = null;
            rewardButton = null;
        }

        /// <summary>
        /// Registered with FadeBase in Awake as the action run before a transition; it hides this
        /// screen object and destroys it, which then runs OnDestroy.
        /// </summary>
        void Destracter()
        {
            this.gameObject.SetActive(false);
            UnityEngine.Object.Destroy(this.gameObject);
        }

        /// <summary>
        /// ランキング一覧を取得する
        /// </summary>
        void RequestRankingList(TabState setState)
        {
            // Tapping the tab that is already selected neither refreshes nor reloads it.
            if (this.tabState == setState)
            {
                // ボタンの連打回避
                return;
            }

            // tabState must be set before the request, because RankingDataAPI sends it as "type"
            // and CallBackGetRanking decides the out-of-period case and the reward button from it.
            this.tabState = setState;
            TabChange(setState);
            switch (setState)
            {
                case TabState.USUALLY:
                case TabState.HISTORY:
                    RankingDataAPI();
                    break;
                // The event tab calls a different endpoint but shares CallBackGetRanking with the
                // other two tabs.
                case TabState.EVENT:
                    EventRankingDataAPI();
                    break;
            }

            // タブを切り替えの場合もページ選択ボタンが非表示なら表示に戻す
            pageController.SetInactiveButton();
        }

        /// <summary>
        /// Sends the current tab as an integer (0 for regular, 1 for history) and routes the
        /// response to CallBackGetRanking.
        /// </summary>
        private void RankingDataAPI()
        {
            IDictionary requestData = new Dictionary<string, object>();

            // ランキングの種別
            requestData[KEY_TYPE] = (int)tabState;

            // APIの作成
            ApiRequest api = new ApiRequest(ApiConfig.RANKING_DATA,
                                            requestData,
                                            CallBackGetRanking);

            // リクエスト開始
            ApiModule.ModuleInstance.AccessStart(api);
        }

        /// <summary>
        /// ランキングデータの取得コールバック
        /// </summary>
        /// <param name="receiveData">Received data.</param>
        public IEnumerator CallBackGetRanking(IDictionary receiveData)
        {
            // チュートリアル確認済みかどうか
            if (!PlayerPrefs.HasKey(PREFSKEY_TUTORIAL_RANKING) || PlayerPrefs.GetInt(PREFSKEY_TUTORIAL_RANKING) == 0)
            {
                // チュートリアルの選択
                TutorialConfirm();
            }

            // 自分の得点表示 
            if (!Common.CommonUtil.IsEmpty(receiveData, KEY_SELF_ADD_POINT))
            {
                // Negative scores are clamped to 0 and shown with thousands separators; for
                // example, 12345 becomes "12,345".
                this.userPoint = System.Convert.ToInt32(receiveData[KEY_SELF_ADD_POINT]);
                if (this.userPoint < 0) this.userPoint = 0;
                this.textMyScore.text = string.Format("{0:#,0}", this.userPoint);

            }
            else
            {
                this.textMyScore.text = "0";
            }

            // 表示期間とランキングの確定報酬受け取りボタンの表示切替
            if (!Common.CommonUtil.IsEmpty(receiveData, KEY_RANKING_START_DATE) && !string.IsNullOrEmpty(receiveData[KEY_RANKING_START_DATE].ToString())
                && !Common.CommonUtil.IsEmpty(receiveData, KEY_RANKING_END_DATE) && !string.IsNullOrEmpty(receiveData[KEY_RANKING_END_DATE].ToString()))
            {
                //期間内
                DateTime startDate = System.Convert.ToDateTime(receiveData[KEY_RANKING_START_DATE]);
                DateTime endDate = System.Convert.ToDateTime(receiveData[KEY_RANKING_END_DATE]);
                // Start and end are formatted separately with TEXT_PERIOD and joined with " ～ ".
                // If either date is missing or blank, "---" is shown instead.
                string textStartDate = string.Format(TEXT_PERIOD, startDate.Month, startDate.Day, startDate.Hour, startDate.Minute);
                string textEndDate = string.Format(TEXT_PERIOD, endDate.Month, endDate.Day, endDate.Hour, endDate.Minute);
                this.textPeriod.text = textStartDate + " ～ " + textEndDate;
            }
            else
            {
                //期間外
                this.textPeriod.text = "---";
            }

            // Any flag of 1 or more enables the reward button for the regular and event tabs;
            // RewardButtonUpdate hides the button on the history tab.
            RewardButtonUpdate(this.tabState, (System.Convert.ToInt32(receiveData[KEY_SESSION_FLAG]) >= 1));

            // セッションの確認
            if ((TabState.USUALLY == this.tabState)
                && !CommonUtil.IsEmpty(receiveData, KEY_SESSION_FLAG) && System.Convert.ToInt32(receiveData[KEY_SESSION_FLAG]) == 0
                || ((TabState.EVENT == this.tabState)
                    && !CommonUtil.IsEmpty(receiveData, KEY_SESSION_FLAG) && System.Convert.ToInt32(receiveData[KEY_SESSION_FLAG]) == 1
                    )
                )
            {
                // 期間外の場合セッションがnull(期間外)
                CommonUtil.Instance.DelChild(this.listParent.gameObject);
                // Reached when the regular tab has flag 0 or the event tab has flag 1; the history
                // tab never takes this branch. The list is cleared, the pager reset and the
                // server's text (or an empty string) shown, and the coroutine ends before any rows
                // are stored or drawn.
                this.pageController.Init();
                this.textOutPeriodMessage.gameObject.SetActive(true);
                this.textOutPeriodMessage.text = (!CommonUtil.IsEmpty(receiveData, KEY_MESSAGE)) ? System.Convert.ToString(receiveData[KEY_MESSAGE]) : string.Empty;
                yield break;
            }
            else if (this.textOutPeriodMessage.gameObject.activeSelf)
            {
                // 消しそびれそうなので、期間内の場合は非表示にする
                this.textOutPeriodMessage.gameObject.SetActive(false);
            }

            // ランキングリストが空の場合
            this.rankDataList = CommonUtil.IsEmpty(receiveData, KEY_RANK_DATA) ? null : receiveData[KEY_RANK_DATA] as IList;
            // The last page index is (Count - 1) / LIST_LIMIT. For example, 60 rows give 59 / 25 =
            // 2, so pages 0 to 2; 25 rows give 0. With 0 rows, integer division of -1 by 25 also
            // gives 0.
            if (this.rankDataList != null)
            {
                this.pageController.Init(0, (this.rankDataList.Count - 1) / LIST_LIMIT);
            }
            else
            {
                this.pageController.Init();
            }
            // Waits for the whole page to be built before showing the page buttons again.
            yield return StartCoroutine(CreateRankList(this.rankDataList, this.pageController.page));

            this.pageController.SetActiveButton();
        }

        /// <summary>
        /// イベント達成報酬ランキングデータの取得
        /// </summary>
        private void AchievementRewardAPI()
        {
            // The user id comes from PlayerPrefs under the same key name it is sent with; the
            // response goes to AchievementRewardCallback.
            IDictionary requestData = new Dictionary<string, object>();

            // プレイヤーのID
            requestData[KEY_USER_ID] = PlayerPrefs.GetString(KEY_USER_ID);

            // APIの作成
            ApiRequest api = new ApiRequest(ApiConfig.BORDER_ACHIEVEMENT_REWARD,
                                            requestData,
                                            AchievementRewardCallback);

            // リクエスト開始
            ApiModule.ModuleInstance.AccessStart(api);
        }

        private void EventRankingDataAPI()
        {
            // Unlike RankingDataAPI, no "type" field is sent; the endpoint alone selects event
            // rankings.
            IDictionary requestData = new Dictionary<string, object>();

            ApiRequest api = new ApiRequest(ApiConfig.EVENT_RANKING_DATA,
                                            requestData,
                                            CallBackGetRanking);

            // リクエスト開始
            ApiModule.ModuleInstance.AccessStart(api);
        }

        /// <summary>
        /// ランキング作成コルーチン
        /// </summary>
        /// <returns>The rank list.</returns>
        /// <param name="rankList">Rank list.</param>
        /// <param name="setPage">0以上(１は２ページ目)</param>
        IEnumerator CreateRankList(IList rankList, int setPage)
        {
            // リストを空にする
            CommonUtil.Instance.DelChild(this.listParent.gameObject);

            // Exits before isListCreateFinish is cleared, so the buttons stay usable. This happens
            // when there are no rows, no row prefab, or a page starting past the end; a page
            // starting exactly at Count passes this check, but the loop then adds nothing.
            if (CommonUtil.IsEmpty(rankList, 0) || null == rankingListItem || rankList.Count < (setPage * LIST_LIMIT))
            {
                // データが無い
                yield break;
            }

            this.isListCreateFinish = false;

            Transform container = null;
            Text name = null;
            Text rank = null;
            Text score = null;
            Text level = null;
            IDictionary rankData = null;
            GameObject rankContainer = null;

            int count = 0;
            // First row of the page; for example, page 2 starts at index 50.
            int index = setPage * LIST_LIMIT;
            // Adds up to LIST_LIMIT rows; with 60 rows, page 2 covers indices 50 to 59, which is
            // 10 rows.
            while (index < rankList.Count && count < LIST_LIMIT)
            {
                rankData = rankList[index] as IDictionary;

                rankContainer = GameObject.Instantiate(rankingListItem);
                rankContainer.transform.SetParent(this.listParent);
                rankContainer.transform.localPosition = Vector3.zero;
                rankContainer.transform.localScale = Vector3.one;
                // Each row object is named after its rank value.
                rankContainer.name = System.Convert.ToString(rankData[KEY_RANK]);

                // The row's first child holds the Rank, UserName, Score and Level children
                // searched for below.
                container = rankContainer.transform.GetChild(0);

                rank = container.FindChild("Rank").GetComponentInChildren<Text>();
                if (!CommonUtil.IsEmpty(rankData, KEY_RANK))
                {
                    rank.text = System.Convert.ToString(rankData[KEY_RANK]);

                    // Only ranks 1 to 3 get a crown prefab; other ranks show just the number.
                    if (System.Convert.ToInt32(rankData[KEY_RANK]) == 1)
                    {
                        ContentRank(rank.transform, ranking1st);
                    }
                    else if (System.Convert.ToInt32(rankData[KEY_RANK]) == 2)
                    {
                        ContentRank(rank.transform, ranking2nd);
                    }
                    else if (System.Convert.ToInt32(rankData[KEY_RANK]) == 3)
                    {
                        ContentRank(rank.transform, ranking3rd);
                    }
                }
                else
                {
                    rank.text = string.Empty;
                }

                name = container.FindChild("UserName").GetComponentInChildren<Text>();
                if (!CommonUtil.IsEmpty(rankData, KEY_USER_NAME))
                {
                    name.text = System.Convert.ToString(rankData[KEY_USER_NAME]);
                }
                else
                {
                    name.text = string.Empty;
                }

                score = container.FindChild("Score").FindChild("TextScore").GetComponent<Text>();
                if (!CommonUtil.IsEmpty(rankData, KEY_HAS_POINT))
                {
                    // For example, a count of 12345 is shown as "12,345pt"; a missing count is
                    // shown as "0pt".
                    score.text = string.Format("{0:#,0}", rankData[KEY_HAS_POINT]) + KEY_SELF_ADD_POINT;

                }
                else
                {
                    score.text = "0pt";
                }

                level = container.FindChild("Level").FindChild("TextUserLevel").GetComponent<Text>();
                if (!CommonUtil.IsEmpty(rankData, KEY_LEVEL))
                {
                    level.text = System.Convert.ToString(rankData[KEY_LEVEL]);
                }
                else
                {
                    level.text = "0";
                }

                // After rows 5, 10, 15 and 20 of the page, the canvas is forced to update and one
                // frame passes, so a full page of 25 rows is spread over five frames.
                if (count % 5 == 0 && count != 0)
                {
                    Canvas.ForceUpdateCanvases();
                    yield return null;
                }

                index++;
                count++;
            }
            // Cleared before the loop and set again only here, so tab and page input stays blocked
            // until the last row is added.
            this.isListCreateFinish = true;
        }

        /// <summary>
        /// Instantiates a crown prefab under the rank text when one is given, then resets local
        /// position and scale after parenting so it sits at that text's origin at normal size.
        /// </summary>
        void ContentRank(Transform _rank, GameObject Ranking)
        {
            GameObject RankingController = GameObject.Instantiate(Ranking);
            if (_rank != null)
            {
                RankingController.transform.SetParent(_rank);
            }
            RankingController.transform.localPosition = Vector3.zero;
            RankingController.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// ユーザータブへの遷移
        /// </summary>
        public void OnInUsuallyTab()
        {
            // Ignored while a page is being built, which keeps two CreateRankList runs from
            // filling listParent at the same time.
            if (this.isListCreateFinish)
            {
                RequestRankingList(TabState.USUALLY);
            }
        }

        /// <summary>
        /// 全ランキングへの遷移
        /// </summary>
        public void OnHistoryTab()
        {
            if (this.isListCreateFinish)
            {
                RequestRankingList(TabState.HISTORY);
            }
        }

        /// <summary>
        /// イベント中ランキングへの遷移
        /// </summary>
        public void OnEventTab()
        {
            if (this.isListCreateFinish)
            {
                RequestRankingList(TabState.EVENT);
            }
        }

        /// <summary>
        /// タブを切り替える
        /// </summary>
        /// <param name="setTabstate">Set tabstate.</param>
        private void TabChange(TabState setTabstate)
        {
            // 選択中のタブだけ明るくして前面に出す
            for (int i = 0; i < tabList.Count; i++)
            {
                // A tab's list index equals its TabState value. The selected tab gets ON_COLOR and
                // moves to last sibling so it draws above the others; the rest get OFF_COLOR.
                if ((int)setTabstate == i)
                {
                    tabList[i].GetComponent<Image>().color = ON_COLOR;
                    tabList[i].transform.SetAsLastSibling();
                }
                else
                {
                    tabList[i].GetComponent<Image>().color = OFF_COLOR;
                }
            }
        }

        /// <summary>
        /// ページボタンが押された
        /// </summary>
        public void OnPageButton()
        {
            // Redraws the page number held by pageController from the stored rankDataList, without
            // contacting the server.
            if (this.isListCreateFinish)
            {
                StartCoroutine(CreateRankList(this.rankDataList, this.pageController.page));
            }
        }


        /// <summary>
        /// チュートリアル選択
        /// </summary>
        private void TutorialConfirm()
        {
            // Shown from CallBackGetRanking on every ranking response, including each tab switch,
            // until the PlayerPrefs flag is set. OpenTutorialPopUp and TutorialConfirmCancel are
            // the two callbacks passed in.
            GameObject msgPopUp = CommonUtil.Instance.ShowMsgPop(
                                                                 TEXT_TUTORIAL_CONFIRM,
                                                                 40,
                                                                 true,
                                                                 OpenTutorialPopUp,
                                                                 null,
                                                                 TextAnchor.MiddleLeft,
                                                                 TutorialConfirmCancel,
                                                                 true,
                                                                 "チュートリアル"
                                                                 );

            WindowBase.WindowAppearanceAnim(msgPopUp); 
        }

        /// <summary>
        /// チュートリアルポップアップキャンセルボタン
        /// </summary>
        public void TutorialConfirmCancel()
        {
            // Declining the tutorial sets the flag too, so the confirmation is not asked again.
            PlayerPrefs.SetInt(PREFSKEY_TUTORIAL_RANKING, 1);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// TutorialPopUPが呼ばれた時の処理
        /// </summary>
        public void OpenTutorialPopUp()
        {
            // Shows the message for the current tutorial step and passes OnOkButtonTutorialPopUp
            // as the callback, which chains to the next message.
            GameObject msgPopUp = CommonUtil.Instance.ShowMsgPop(
                                                                 MsgConst.TUTORIAL_MSG[tutorialStep],
                                                                 40,
                                                                 false,
                                                                 OnOkButtonTutorialPopUp,
                                                                 null,
                                                                 TextAnchor.MiddleLeft,
                                                                 null,
                                                                 true,
                                                                 "説明"
                                                                 );

            WindowBase.WindowAppearanceAnim(msgPopUp);
        }

        /// <summary>
        /// TutorialPopUpの各OKボタンが押された時の処理
        /// </summary>
        public void OnOkButtonTutorialPopUp()
        {
            // The step goes 31, 32, 33; after 33 it becomes 34, which ends the sequence, resets to
            // 31 and saves the flag.
            tutorialStep++;
            if (tutorialStep <= TUTORIAL_RANKING_END_ID)
            {
                OpenTutorialPopUp();
            }
            else
            {
                tutorialStep = TUTORIAL_RANKING_START_ID;

                // セッションを持っていなければセッションを保存
                if (!PlayerPrefs.HasKey(PREFSKEY_TUTORIAL_RANKING) || PlayerPrefs.GetInt(PREFSKEY_TUTORIAL_RANKING) == 0)
                {
                    PlayerPrefs.SetInt(PREFSKEY_TUTORIAL_RANKING, 1);
                    PlayerPrefs.Save();
                }
            }
        }

        /// <summary>
        /// 報酬受け取りボタンの活性と非活性の判定
        /// </summary>
        /// <param name="setTabstate">Set tabstate.</param>
        private void RewardButtonUpdate(TabState setTabstate, bool isSession)
        {
            // On the regular and event tabs the button is visible, and isSession decides whether
            // it is clickable and bright or disabled and dimmed.
            if ((TabState.USUALLY == setTabstate) || (TabState.EVENT == setTabstate))
            {
                this.rewardButton.SetActive(true);
                if (isSession)
                {
                    // Enabling or disabling the Button component itself controls whether clicks
                    // reach it.
                    this.rewardButton.GetComponent<Button>().enabled = true;
                    this.rewardButton.GetComponent<Image>().color = ON_COLOR;
                }
                else
                {
                    //期間外
                    this.rewardButton.GetComponent<Button>().enabled = false;
                    this.rewardButton.GetComponent<Image>().color = OFF_COLOR;
                }
            }
            else if (TabState.USUALLY != setTabstate)
            {
                // Only HISTORY remains here, so the history tab hides the reward button.
                this.rewardButton.SetActive(false);
            }
        }

        /// <summary>
        /// 報酬受け取りボタンが押された
        /// </summary>
        public void OnRewardButton()
        {
            // HISTORY has no case, and its button is hidden anyway. The regular tab opens a
            // locally built popup; the event tab asks the server first.
            switch (this.tabState)
            {
                case TabState.USUALLY:
                    OpenUsuallyRewardPopUp();
                    break;
                case TabState.EVENT:
                    AchievementRewardAPI();
                    break;
            }
        }

        /// <summary>
        /// 通常の報酬画面を開く
        /// </summary>
        private void OpenUsuallyRewardPopUp()
        {
            // ポップアップ生成
            if (null == rewardPopUp)
            {
                // On first open the popup is loaded from Resources, parented under this screen and
                // its reward list built; later opens only reactivate it, so the list is built once
                // per screen instance.
                rewardPopUp = GameObject.Instantiate(Resources.Load(RESOURCE_REWARD_POP_UP)) as GameObject;
                rewardPopUp.transform.SetParent(this.transform);
                rewardPopUp.transform.localScale = Vector3.one;
                rewardPopUp.transform.localPosition = Vector3.zero;

                Button closeButton = rewardPopUp.transform.FindChild("CloseButton").GetComponent<Button>();
                // The close button plays the window delete animation on the popup.
                closeButton.onClick.AddListener(() =>
                {
                    WindowBase.WindowDeleteAnim(rewardPopUp);
                }
                );

                CreateRewardList();
            }
            else
            {
                rewardPopUp.SetActive(true);
            }

            // The ScrollRect stays off during the appear animation; the completion callback turns
            // it back on.
            Transform scrollView = rewardPopUp.transform.FindChild("ScrollView");
            // 生成時の座標がおかしくなるので、スクロールをいったん殺す
            scrollView.GetComponent<ScrollRect>().enabled = false;

            // 通常生成と同じアニメを再生
            WindowBase.WindowAppearanceAnim(rewardPopUp, () =>
            {
                // 最初に表示される座標を初期化し、スクロールを有効にする
                scrollView = rewardPopUp.transform.FindChild("ScrollView");
                // After the animation, the ScrollRect is turned on, any scroll momentum stopped,
                // and the ScrollView's first grandchild moved back to its origin.
                scrollView.GetComponent<ScrollRect>().enabled = true;
                Transform viewPort = scrollView.GetChild(0).GetChild(0);
                scrollView.GetComponent<ScrollRect>().StopMovement();
                viewPort.GetComponent<RectTransform>().localPosition = new Vector3(0.0f, 0.0f, 1f);
            }
            );
        }

        /// <summary>
        /// リワードリストを生成する
        /// </summary>
        private void CreateRewardList()
        {
            // Reward groups are listed in master-table order; each group with at least one reward
            // gets one section.
            List<RankingGroup> masterList = GameDataModule.GetData<RankingGroup>("ranking_group");

            // リワードアイコンをリソースのリソースをキャッシュして予約する
            this.cacheSprite.InitReservation();

            Transform scrollView = rewardPopUp.transform.FindChild("ScrollView");
            Transform viewPort = scrollView.GetChild(0).GetChild(0);
            // RewardContainer is a template. It is switched on while clones are made so that they
            // start active, and switched off again at the end.
            Transform container = rewardPopUp.transform.FindChild("RewardContainer");
            string assetBundlePath = null;
            string textureName = null;
            IDictionary masterData = null;
            Text itemName = null;
            Text rank = null;
            Image icon = null;
            GameObject groupContainer = null;
            container.gameObject.SetActive(true);

            // 報酬組の数だけ回す
            groupContainer = null;
            foreach (var groupRecord in masterList)
            {
                // 該当する各報酬取得
                List<RankingReward> rewards = GameDataModule.FindAll<RankingReward>("ranking_reward", delegate (RankingReward element) { return element.groupId == groupRecord.id; });
                if (null == rewards || rewards.Count <= 0)
                {
                    continue;
                }
                groupContainer = Instantiate(container.gameObject);
                groupContainer.transform.SetParent(viewPort);
                groupContainer.transform.localScale = Vector3.one;
                groupContainer.transform.localPosition = Vector3.zero;

                // 順位の生成
                rank = groupContainer.transform.FindChild("Header/Rank").GetComponentInChildren<Text>();
                if (groupRecord.startRank != groupRecord.endRank)
                {
                    // For example, ranks 11 to 100 show as "11～100位"; a group where start and end
                    // are both 1 shows "1位".
                    rank.text = string.Format("{0:#,0}", groupRecord.startRank) + "～" + string.Format("{0:#,0}", groupRecord.endRank) + "位";
                }
                else
                {
                    rank.text = string.Format("{0:#,0}", groupRecord.startRank) + "位";
                }

                // 生成したアイテムのコンテナ
                GameObject itemContainer = null;
                Transform contentPanel = groupContainer.transform.FindChild("Content");

                // The first reward fills the ItemContainer already in the template; each later
                // reward clones the previous item and overwrites its text and icon.
                foreach (var record in rewards)
                {
                    // １件目だけアサインされたコピー元のオブジェクトを使い、それ以外は直前のオブジェクトを複製して使う
                    if (null == itemContainer)
                    {
                        // 一件目コピーされていない元のオブジェクト利用
                        itemContainer = contentPanel.FindChild("ItemContainer").gameObject;
                    }
                    else
                    {
                        // 再帰利用
                        itemContainer = GameObject.Instantiate(itemContainer);
                        itemContainer.transform.SetParent(contentPanel);
                        itemContainer.transform.localPosition = Vector3.zero;
                        itemContainer.transform.localScale = Vector3.one;
                    }

                    // マスターデータを取得
                    masterData = GetMasterData(record.category, record.itemId);
                    assetBundlePath = CommonUtil.Instance.GetAssetBundleName(record.category, true);
                    textureName = masterData[KEY_GRAPHICS] as string; // カテゴリ引ければいいんでstringキャストしちゃってます
                    itemName = itemContainer.transform.FindChild("ItemName").GetComponentInChildren<Text>();

                    // テキスト
                    itemName.text = (!CommonUtil.IsEmpty(masterData, KEY_ITEM_NAME)) ? System.Convert.ToString(masterData[KEY_ITEM_NAME]) + TEXT_NUM_OPERATOR + record.num : string.Empty;

                    // テクスチャ
                    if (!CommonUtil.IsEmpty(masterData, KEY_GRAPHICS))
                    {
                        try
                        {
                            // Each texture is reserved for loading only once, whether already
                            // cached or already reserved by an earlier reward.
                            if (!cacheSprite.HasCahce(textureName) && !cacheSprite.IsSetReservation(assetBundlePath, textureName))
                            {
                                // 画像が無いなら画像を取りにいくように予約する
                                cacheSprite.SetReservation(assetBundlePath, textureName, record.category);
                            }

                            icon = itemContainer.transform.FindChild("Icon").transform.GetChild(0).GetComponent<Image>();
                            // Categories 0 and 1 use the 80 by 80 box; every other category uses
                            // 120 by 120.
                            if (0 == record.category || 1 == record.category)
                            {
                                StartCoroutine(SetTexture(icon, textureName, record.category, SIZE_GIRLY_ICON));
                            }
                            else
                            {
                                StartCoroutine(SetTexture(icon, textureName, record.category, SIZE_REWARD_ICON));
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.Log(e.Message);
                        }
                    }
                }
                // Each group's FlexibilityPanel is initialised one frame later by
                // InitFlexibilityPanel, and its header button is disabled.
                StartCoroutine(InitFlexibilityPanel(groupContainer.GetComponent<FlexibilityPanel>()));
                groupContainer.transform.FindChild("Header").GetComponent<Button>().enabled = false;
            }
            container.gameObject.SetActive(false);
            // Starts loading the reserved asset bundles only after every reward has been reserved;
            // the SetTexture coroutines started above poll cacheSprite until loading for their
            // category finishes.
            StartCoroutine(cacheSprite.AssetBundleLoad(this));
        }

        /// <summary>
        /// 達成報酬ランキングのレスポンス
        /// </summary>
        /// <returns>The reward callback.</returns>
        /// <param name="receiveData">Received data.</param>
        private IEnumerator AchievementRewardCallback(IDictionary receiveData)
        {
            // The achievement popup is created from Resources once and reused on later presses.
            if (null == this.eventRewardPopUP)
            {
                this.eventRewardPopUP = GameObject.Instantiate(Resources.Load(RESOURCE_ACHIEVEMENT_REWARD_POP_UP)) as GameObject;
                this.eventRewardPopUP.transform.SetParent(this.transform);
                this.eventRewardPopUP.transform.localScale = Vector3.one;
                this.eventRewardPopUP.transform.localPosition = Vector3.zero;
            }

            AchievementRewardController achievementRewardCtr = eventRewardPopUP.GetComponent<AchievementRewardController>();
            // Passes the score from the last ranking response together with next_pt as a string
            // and result converted to a boolean.
            achievementRewardCtr.SetUserPoint(this.userPoint);
            achievementRewardCtr.OpenAchievementRewardPopUp(receiveData[KEY_NEXT_POINT].ToString(), Convert.ToBoolean(receiveData[KEY_NEXT_RESULT]));
            yield break;
        }



        /// <summary>
        /// 商品リストへの紐付け
        /// </summary>
        /// <param name="category">Category.</param>
        /// <param name="itemId">Item identifier.</param>
        private IDictionary GetMasterData(int category, int itemId)
        {
            // Returns name and graphics keys for categories 0 and 1. For master-table categories
            // it returns every public field of the found record, keyed by field name. Category 6,
            // unknown categories and ids with no record return an empty dictionary, so the label
            // is empty and no icon is set.
            object master = null;
            IDictionary targetData = new Dictionary<string, object>();
            switch (category)
            {
                case 0:
                    targetData[KEY_ITEM_NAME] = "ゴールド";
                    targetData[KEY_GRAPHICS] = "gold";
                    break;
                case 1:
                    targetData[KEY_ITEM_NAME] = "ガーリー";
                    targetData[KEY_GRAPHICS] = "girly";
                    break;
                case 3:// 進化合成素材
                    EvolveMaster evolveMaster = GameDataModule.Find<EvolveMaster>(CSV_EVOLVE_MASTER, delegate (EvolveMaster element) { return element.id == itemId; });
                    master = evolveMaster;
                    break;

                case 2:// アイテム
                    ItemMaster itemMaster = GameDataModule.Find<ItemMaster>(CSV_ITEM_MASTER, delegate (ItemMaster element) { return element.id == itemId; });
                    master = itemMaster;
                    break;

                case 4:// インテリア
                    InteriorMaster interiorMaster = GameDataModule.Find<InteriorMaster>(CSV_INTERIOR_MASTER, delegate (InteriorMaster element) { return element.id == itemId; });
                    master = interiorMaster;
                    break;

                case 5:// 網
                    netMaster netMaster = GameDataModule.Find<netMaster>(CSV_NET_MASTER, delegate (netMaster element) { return element.id == itemId; });
                    master = netMaster;
                    break;

                case 6://マージポイント獲得処理
                    break;

            case 20://貢ぎアイテム
                Common.DataAccess.PuzzleItemMaster puzzleItemMaster = GameDataModule.Find<Common.DataAccess.PuzzleItemMaster>(CSV_PUZZLE_ITEM_MASTER, delegate (PuzzleItemMaster element) { return element.id == itemId; });
                master = puzzleItemMaster;
                break;

            case 21://戦場の涙チケット
                Common.DataAccess.PuzzleTicketMaster puzzleTicketMaster = GameDataModule.Find<Common.DataAccess.PuzzleTicketMaster>(CSV_PUZZLE_TICKET_MASTER, delegate (PuzzleTicketMaster element) { return element.id == itemId; });
                master = puzzleTicketMaster;
                break;

            case 22://召喚石
                Common.DataAccess.PuzzleOrbMaster puzzleOrbMaster = GameDataModule.Find<Common.DataAccess.PuzzleOrbMaster>(CSV_PUZZLE_ORB_MASTER, delegate (PuzzleOrbMaster element) { return element.id == itemId; });
                master = puzzleOrbMaster;
                break;
            default:

                master = null;
                break;

        }
        if (null != master)
        {

            // Fields are copied by reflection, so a master type's text and icon appear only if it
            // has fields named exactly "name" and "graphics"; properties are not read.
            FieldInfo[] propertyInfo = master.GetType().GetFields();
            for (var i = 0; i < propertyInfo.Length; i++)
            {
                targetData[propertyInfo[i].Name] = propertyInfo[i].GetValue(master);
            }
        }

        return targetData;
    }

    /// <summary>
    /// 1フレーム待機してからパネルを初期化する
    /// </summary>
    /// <param name="flexibilityPanel">Flexibility panel.</param>
    private IEnumerator InitFlexibilityPanel(FlexibilityPanel flexibilityPanel)
    {
        // Yields one frame after the group has been cloned and filled before calling Init.
        yield return null;
        flexibilityPanel.Init();
    }

    /// <summary>
    /// 報酬リストの座標を指定する
    /// </summary>
    public void InitRewardListPosition()
    {
        // Performs the same scroll reset as the popup's appear callback; rewardPopUp must already
        // exist.
        Transform scrollView = rewardPopUp.transform.FindChild("ScrollView");
        scrollView.GetComponent<ScrollRect>().enabled = true;
        Transform viewPort = scrollView.GetChild(0).GetChild(0);
        scrollView.GetComponent<ScrollRect>().StopMovement();
        viewPort.GetComponent<RectTransform>().localPosition = new Vector3(0.0f, 0.0f, 1f);
    }

    /// <summary>
    /// 報酬ポップアップ閉じるボタンが押された時の処理
    /// </summary>
    public void OnCloseButtonRewardPopUp()
    {
        // Does the same as the listener added to the close button when the popup is created.
        WindowBase.WindowDeleteAnim(rewardPopUp);
    }

    /// <summary>
    /// テクスチャをセットして最適サイズにリサイズする
    /// </summary>
    /// <returns>The texture</returns>
    /// <param name="target">Target.</param>
    /// <param name="setSpriteName">画像名</param>
    /// <param name="category"></param>
    IEnumerator SetTexture(Image target, string setSpriteName, int category, Vector2 targetSize)
    {
        // A missing target or empty sprite name hides the icon object, if there is one, and ends
        // the coroutine.
        if (null == target || string.IsNullOrEmpty(setSpriteName))
        {
            // 指定が無い場合は非表示
            if (null != target)
            {
                target.gameObject.SetActive(false);
            }
            yield break;
        }

        // Negative categories are checked as category 0; the coroutine waits frame by frame until
        // cacheSprite reports that category loaded.
        int checkFlag = (0 <= category) ? category : 0;
        while (!this.cacheSprite.IsLoadFinish(checkFlag))
        {
            yield return null;
        }
        // Sets the sprite at native size, then scales it uniformly by the smaller of the two
        // ratios so it fits the box. For example, a 160 by 240 sprite in a 120 box gives ratios
        // 0.75 and 0.5, so it is scaled by 0.5 to 80 by 120.
        if (cacheSprite.HasCahce(setSpriteName))
        {
            target.sprite = this.cacheSprite.GetSprite(setSpriteName);
            target.SetNativeSize();

            float rate = 0.0f;
            float horizontal = targetSize.x / target.sprite.rect.size.x;
            float vertical = targetSize.y / target.sprite.rect.size.y;
            rate = vertical;

            if (horizontal > vertical)
            {
                rate = vertical;
            }
            else
            {
                rate = horizontal;
            }

            target.transform.localScale = new Vector3(rate, rate, 1);
        }
        else
        {
            // If loading finished but the sprite is not in the cache, the icon is hidden rather
            // than left blank.
            target.gameObject.SetActive(false);
        }
    }
    }
}
