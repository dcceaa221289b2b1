/*
 * Shows the result screen after a puzzle round. Start posts the static _score and _combo to the
 * results API, loads the orb master and growth tables, starts the background character's loop and
 * decides whether to prepare an ad. When the server answers, SetInitial fills up to five orb slots
 * from rewardOrblist, loads the orb sprites and starts StartAnimation by name. StartAnimation
 * counts each figure up, then moves every orb's experience bar one point per pass, levelling it up
 * from the growth table, and finally scrolls in the ranking rows. SkipButton stops that coroutine
 * and jumps every display to its final state; both paths end by setting _endFlg, and the return
 * button goes through loadFive, which may show the ad before fading to the download scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using Common.DataAccess;
using Common;
using ApiAccess;

namespace Scene
{
    public class PuzzleResultManager : MonoBehaviour
    {
        /// <summary>
        /// Keys under which GameDataModule holds the two CSV tables; Start loads each key and then
        /// reads it back into the lists below.
        /// </summary>
        private const string CSV_KEY_PUZZLE_ORB_MASTER = "Puzzle_OrbMaster";
        private const string CSV_KEY_PUZZLE_ORB_GROWTH_MASTER = "Puzzle_OrbGrowthList";
        /// <summary>
        /// Sound names passed to AudioManager; SE_SCORE_UP plays through all the count-ups and is
        /// stopped once the high scores are shown, in both StartAnimation and SkipButton.
        /// </summary>
        private const string SE_OK = "SE_ok_button";
        private const string SE_SCORE_UP = "SE_puzzle_scoreup";
        private const string SE_LEVEL_UP = "SE_puzzle_result_orb_levelup";

        [SerializeField]
        private SimpleAnimation _scoreAnimation;
        [SerializeField]
        private Text _scoreTxt;
        [SerializeField]
        private Text _scoreShadow;
        [SerializeField]
        private GameObject _newRecode;

        [SerializeField]
        private Text _maxCombo;

        [SerializeField]
        private Text _eventPoint;

        [SerializeField]
        private Text _monthHighScore;
        [SerializeField]
        private Text _soFarHighScore;

        /// <summary>
        /// One ranking row set in the Inspector; only enableFlg is read here, to decide whether
        /// rows 0 and 2 are shown.
        /// </summary>
        [Serializable]
        private class Ranking
        {
            public Text rank; 
            public Text name;
            public Text score;
            /// <summary>
            /// Defaults to true, so a row is shown unless cleared in the Inspector; row 1 ignores
            /// this flag and is always shown.
            /// </summary>
            public bool enableFlg = true;
        }

        /// <summary>
        /// Ranking row objects, indexed 0 to 2 in step with _rank; they are scrolled in at the end
        /// of StartAnimation or switched on directly by SkipButton.
        /// </summary>
        [SerializeField]
        private GameObject[] _rankOnj;
        [SerializeField]
        private Ranking[] _rank;
        [SerializeField]
        private ScrollManager _scrollMng;

        [SerializeField]
        private GameObject _skipButton;

        [SerializeField]
        private GameObject _oyajiParent;
        [SerializeField]
        private GameObject _oyaji;
        [SerializeField]
        private ParticleSystem _oyajiBubble;

        [SerializeField]
        private Button _returnBtn;

        /// <summary>
        /// Set once the results are fully shown, either by StartAnimation or by SkipButton; while
        /// true, SkipButton returns at once.
        /// </summary>
        private bool _endFlg = false;
        /// <summary>
        /// Null until the results API answers; SetInitial stores the response here, and both
        /// StartAnimation and SkipButton read score_flag, e_point, month_hiscore and total_hiscore
        /// from it.
        /// </summary>
        private IDictionary _userData = null;

        /// <summary>
        /// Static so the value set before this scene loads is still there in Start, which posts it;
        /// the animation counts up to it.
        /// </summary>
        public static int _combo = 0;
        
        /// <summary>
        /// Created in Start only when the play counter lands on an ad turn; loadFive tests it for
        /// null to choose between showing the ad and leaving at once.
        /// </summary>
        private GameObject _fiveAd = null;
        [SerializeField]
        private Image _FiveAdMask = null;

        /// <summary>
        /// Display and progress state for one reward orb slot.
        /// </summary>
        [Serializable]
        private class OrbClass
        {
            public Image orbImg;
            public Image exBar;
            public Text level;
            public Image levelMax;
            /// <summary>
            /// A slot whose orbId is -1 is skipped by the sprite load, the bar animation and
            /// SkipButton.
            /// </summary>
            public int orbId;
            /// <summary>
            /// 1 to 4 as returned by RareConvert; -1 for an unknown name, which matches no switch
            /// case, so the bar fill stays 0.
            /// </summary>
            public int rare;
            /// <summary>
            /// 1-based: row orbLevel - 1 of the growth list holds this level's starting total
            /// (*_table) and the experience needed to pass it (*_required_exp).
            /// </summary>
            public int orbLevel;
            /// <summary>
            /// Cumulative experience before this round; StartAnimation raises it by one per pass
            /// until it reaches newExp, the cumulative total after the round.
            /// </summary>
            public int oldExp;
            public int newExp;
        }

        /// <summary>
        /// Loaded in this order, and sprite i is assigned to slot i, so the order must match
        /// _orbItem.
        /// </summary>
        private string[] ORB_FILE_NAME = new string[]
                    { "puzzle_00_D", "puzzle_01_D", "puzzle_02_D", "puzzle_03_D", "puzzle_04_D"};

        /// <summary>
        /// Five slots are assumed: the bar loop and SkipButton both index 0 to 4, and a sixth
        /// reward entry throws inside SetInitial's try and is caught.
        /// </summary>
        [SerializeField]
        private OrbClass[] _orbItem = new OrbClass[5];
        private List<PuzzleOrbMaster> _puzzleOrbMastLst = new List<PuzzleOrbMaster>();
        /// <summary>
        /// Growth rows, one per level; Count is also the top level, where the bar is drawn full
        /// with the max badge.
        /// </summary>
        private List<PuzzleOrbGrowthMaster> _puzzleOrbGrowthMastLst = new List<PuzzleOrbGrowthMaster>();
        /// <summary>
        /// Filled in SetInitial with each non-null orb sprite, keyed by sprite name so a name is
        /// added only once.
        /// </summary>
        private Dictionary<string, Sprite> _orbImgPool = new Dictionary<string, Sprite>();

        /// <summary>
        /// Static like _combo; the score that the animation and SkipButton display.
        /// </summary>
        public static long _score = 0;
        /// <summary>
        /// The score animation starts right away while the results request is still in flight;
        /// everything that needs the response waits for the SetInitial callback.
        /// </summary>
        private void Start()
        {
            _scoreAnimation.Play();

            // Destoracter is handed to FadeBase, so this object is deactivated and destroyed when
            // FadeBase next transitions.
            FadeBase.Instance.SetBeforeTransitionAction(Destoracter);

            //リザルト送信
            IDictionary postData = new Dictionary<string, object>();
            // The request sends the stored user id with this round's score and best combo;
            // SetInitial receives the response.
            postData["user_id"] = PlayerPrefs.GetString("user_id");
            postData["score"] = _score;
            postData["combo"] = _combo;
            ApiAccess.ApiRequest request = new ApiAccess.ApiRequest(ApiAccess.ApiConfig.PUZZLE_RESULTS, postData, SetInitial);
            ApiAccess.ApiModule.ModuleInstance.AccessStart(request);

            //オーブマスタのロード

            GameDataModule.LoadData<PuzzleOrbMaster>(CSV_KEY_PUZZLE_ORB_MASTER);
            // Each table is loaded before GetData reads it back; SetInitial and both bar
            // calculations index these lists by growth_id and level.
            _puzzleOrbMastLst = GameDataModule.GetData<PuzzleOrbMaster>(CSV_KEY_PUZZLE_ORB_MASTER);

            GameDataModule.LoadData<PuzzleOrbGrowthMaster>(CSV_KEY_PUZZLE_ORB_GROWTH_MASTER);
            _puzzleOrbGrowthMastLst = GameDataModule.GetData<PuzzleOrbGrowthMaster>(CSV_KEY_PUZZLE_ORB_GROWTH_MASTER);

            FadeBase.Instance.LoadingOn = false;

            //親父動かすよ
            StartCoroutine(StartOyajiMove());

            this._returnBtn.onClick.AddListener(() =>
            {
                StartCoroutine(this.loadFive());
            });
            // Counter of result screens under fiveload_minigame: it normally rises by one, but
            // once it equals ten times MINI_GAME_RESULT_AD it is set back to MINI_GAME_RESULT_AD,
            // which keeps it bounded. With a constant of 3 the stored values run 1, 2, up to 30,
            // then 3, 4 and onward.
            int fiveADCnt = PlayerPrefs.GetInt("fiveload_minigame");
            PlayerPrefs.SetInt("fiveload_minigame", fiveADCnt == CommonConst.MINI_GAME_RESULT_AD * 10 ? CommonConst.MINI_GAME_RESULT_AD : fiveADCnt + 1);
            PlayerPrefs.Save();

            // An ad is prepared only when the updated counter is a nonzero multiple of
            // MINI_GAME_RESULT_AD; with a constant of 3 that happens on counts 3, 6, 9 and so on.
            if(PlayerPrefs.GetInt("fiveload_minigame") != 0 && PlayerPrefs.GetInt("fiveload_minigame") % CommonConst.MINI_GAME_RESULT_AD == 0)
            {
                this._fiveAd = FiveCTR.MakeFiveAd();
            }
        }

        /// <summary>
        /// Runs as the API callback. It copies each reward orb into the next slot, loads the
        /// sprites if slot 0 holds an orb, then starts the animation.
        /// </summary>
        private IEnumerator SetInitial(IDictionary receiveData)
        {
            _userData = receiveData;

            IList rewardOrbList = (IList)_userData["rewardOrblist"];

            int orbNum = 0;

            foreach(IDictionary orb in rewardOrbList)
            {
                try
                {
                    // growth_id is 1-based, hence the -1; the row's rare_name decides the rarity.
                    string rare = _puzzleOrbGrowthMastLst[Convert.ToInt32(orb["growth_id"]) - 1].rare_name;

                    // The orb id is the owner value from the orb master row whose id matches
                    // orb_id, plus the rarity number; if any lookup or conversion here throws, the
                    // catch leaves the rest of that slot as it was.
                    _orbItem[orbNum].orbId = Convert.ToInt32(_puzzleOrbMastLst.Find(local => local.id == Convert.ToInt32(orb["orb_id"])).orb_owner)
                                                    + RareConvert(rare);

                    _orbItem[orbNum].rare = RareConvert(_puzzleOrbGrowthMastLst[Convert.ToInt32(orb["growth_id"]) - 1].rare_name);

                    _orbItem[orbNum].orbLevel = Convert.ToInt32(orb["level"]);

                    _orbItem[orbNum].oldExp = Convert.ToInt32(orb["oldexp"]);

                    _orbItem[orbNum].newExp = Convert.ToInt32(orb["totalexp"]);

                }
                catch (Exception) { }

                // Advances even after a failed entry, so reward i always maps to slot i.
                ++orbNum;
            }

            // Sprites are loaded and assigned only when slot 0 holds an orb.
            if (_orbItem[0].orbId != -1)
            {
                List<Sprite> sprites = new List<Sprite>();

                foreach(string res in ORB_FILE_NAME)
                {
                    // Each request is awaited before the next starts, so the five loads run one
                    // after another; a missing asset yields null, which is still assigned to its
                    // slot below.
                    ResourceRequest rs = Resources.LoadAsync("Srites/" + res, typeof(Sprite));
                    yield return rs;
                    Sprite sp = rs.asset as Sprite;

                    sprites.Add(sp);
                }

                int cnt = 0;

                // Sprites go to slots by position, 0 to 4, including slots whose orbId is -1.
                foreach(Sprite sp in sprites)
                {
                    if(sp != null && !_orbImgPool.ContainsKey(sp.name))
                    {
                        _orbImgPool.Add(sp.name, sp);
                    }
                    
                    _orbItem[cnt].orbImg.sprite = sp;
                    ++cnt;
                }
                
            }

            // The result animation only starts after the server response, because it reads
            // _userData. It is started by name, as SkipButton stops it by name.
            StartCoroutine("StartAnimation");
        }
        //リザルト処理
        private IEnumerator StartAnimation()
        {

            // Plays the score-up sound, counts up the figures in order, then animates the orb bars
            // and scrolls in the rankings.
            AudioManager.Instance.Play(SE_SCORE_UP, true,0.0f, 0.0f);

            _scoreTxt.gameObject.SetActive(true);
            _scoreShadow.gameObject.SetActive(true);
            // Each step adds a fifth of what is left, so the count slows as it nears the target;
            // the loop runs only while at least 5 remain, which keeps the step at 1 or more. For a
            // score of 100 it shows 0, 20, 36, 48, 58, 66 and so on up to 95, and the lines after
            // the loop set the exact 100. A score below 5 goes straight to those lines.
            for (long i = 0; i <= _score - 5; i+=((_score - i)/5))
            {
                _scoreTxt.text = string.Format("{0:#,0}", i);
                _scoreShadow.text = string.Format("{0:#,0}", i);
                yield return new WaitForSeconds(0.01f);
            }
            _scoreTxt.text = string.Format("{0:#,0}", _score);
            _scoreShadow.text = string.Format("{0:#,0}", _score);

            if (Convert.ToBoolean(_userData["score_flag"]))
            {
                _newRecode.SetActive(true);

                // Grows from 0.1 by 0.1 over ten short waits, ending near 1.1.
                _newRecode.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                for (int i = 0; i < 10; ++i)
                {
                    _newRecode.transform.localScale = new Vector3(_newRecode.transform.localScale.x + 0.1f, _newRecode.transform.localScale.y + 0.1f, _newRecode.transform.localScale.z + 0.1f);

                    yield return new WaitForSeconds(0.01f);
                }

            }

            _maxCombo.gameObject.SetActive(true);
            // Same count-up as the score; a combo below 5 shows its final value at once.
            for (int i = 0; i <= _combo - 5; i+=((_combo - i) / 5))
            {
                _maxCombo.text = string.Format("{0:#,0}", i);
                yield return new WaitForSeconds(0.01f);
            }
            _maxCombo.text = string.Format("{0:#,0}", _combo);

            _eventPoint.gameObject.SetActive(true);
            for (int i = 0; i <= Convert.ToInt32(_userData["e_point"]) - 5; i+=((Convert.ToInt32(_userData["e_point"]) - i)/5))
            {
                // Event points use "#0" with a "pt" suffix and no thousands separator, unlike the
                // other figures.
                _eventPoint.text = string.Format("{0:#0}pt", i);
                yield return new WaitForSeconds(0.01f);
            }
            _eventPoint.text = string.Format("{0:#0}pt", Convert.ToInt32(_userData["e_point"]));

            _monthHighScore.gameObject.SetActive(true);


            for (long i = 0; i <= Convert.ToInt64(_userData["month_hiscore"]) - 5; i+=((Convert.ToInt64(_userData["month_hiscore"]) - i)/5))
            {
                _monthHighScore.text = string.Format("{0:#,0}", i);
                yield return new WaitForSeconds(0.01f);
            }
            _monthHighScore.text = string.Format("{0:#,0}", Convert.ToInt64(_userData["month_hiscore"]));

            _soFarHighScore.gameObject.SetActive(true);

            for (long i = 0; i <= Convert.ToInt64(_userData["total_hiscore"]) - 5; i+=((Convert.ToInt64(_userData["total_hiscore"]) - i)/5))
            {
                _soFarHighScore.text = string.Format("{0:#,0}", i);
                yield return new WaitForSeconds(0.01f);
            }
            _soFarHighScore.text = string.Format("{0:#,0}", Convert.ToInt64(_userData["total_hiscore"]));

            AudioManager.Instance.Stop(SE_SCORE_UP);

            float fillNum = 0;

            // Each pass of this loop moves every unfinished orb by one experience point, then
            // waits; it ends after a pass in which no orb moved.
            bool exitFlg = true;

            while (exitFlg)
            {
                exitFlg = false;

                for (int cnt = 0; cnt < 5; cnt++)
                {
                    if (_orbItem[cnt].orbId == -1)
                    {
                        continue;
                    }

                    fillNum = 0;

                    // An orb at the top level (a level equal to the row count) counts up no more.
                    if (_orbItem[cnt].newExp > _orbItem[cnt].oldExp && _orbItem[cnt].orbLevel < _puzzleOrbGrowthMastLst.Count)
                    {
                        exitFlg = true;

                        // Moving one point at a time lets a level-up land on the exact point it
                        // happens, even when a round gains several levels.
                        _orbItem[cnt].oldExp += 1;

                        switch(_orbItem[cnt].rare)
                        {
                            //N
                            case 1:

                                // Progress into the level is the total minus the row's table
                                // start; the level rises only once progress exceeds the required
                                // experience. With N_table 100 and N_required_exp 50, totals up to
                                // 150 stay on that level and 151 moves to the next row.
                                if(_orbItem[cnt].oldExp - _puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].N_table > _puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].N_required_exp)
                                {
                                    AudioManager.Instance.Play(SE_LEVEL_UP, false, 0.0f, 0.0f);

                                    _orbItem[cnt].orbLevel += 1;
                                }
                                // The fill is measured against the row of the level after any
                                // level-up, so a new level's bar starts from that row's start.
                                fillNum = (float)(_orbItem[cnt].oldExp - _puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].N_table) / (float)_puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].N_required_exp;

                                break;

                            //R
                            case 2:

                                if (_orbItem[cnt].oldExp - _puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].R_table > _puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].R_required_exp)
                                {
                                    AudioManager.Instance.Play(SE_LEVEL_UP, false, 0.0f, 0.0f);

                                    _orbItem[cnt].orbLevel += 1;
                                }

                                fillNum = (float)(_orbItem[cnt].oldExp - _puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].R_table) / (float)_puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].R_required_exp;

                                break;

                            //SR
                            case 3:

                                if (_orbItem[cnt].oldExp - _puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].SR_table > _puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].SR_required_exp)
                                {
                                    AudioManager.Instance.Play(SE_LEVEL_UP, false, 0.0f, 0.0f);

                                    _orbItem[cnt].orbLevel += 1;
                                }
                                fillNum = (float)(_orbItem[cnt].oldExp - _puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].SR_table) / (float)_puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].SR_required_exp;

                                break;

                            //UR
                            case 4:

                                if (_orbItem[cnt].oldExp - _puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].UR_table > _puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].UR_required_exp)
                                {
                                    AudioManager.Instance.Play(SE_LEVEL_UP, false, 0.0f, 0.0f);

                                    _orbItem[cnt].orbLevel += 1;
                                }

                                fillNum = (float)(_orbItem[cnt].oldExp - _puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].UR_table) / (float)_puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].UR_required_exp;

                                break;
                        }

                        _orbItem[cnt].level.text = "Lv." + _orbItem[cnt].orbLevel.ToString();

                        _orbItem[cnt].exBar.fillAmount = fillNum;
                    }

                    else
                    {
                        // Once an orb stops moving, its bar is recalculated from newExp on every
                        // pass; below the top level it shows progress and the level label.
                        if (_puzzleOrbGrowthMastLst.Count != Convert.ToInt32(_orbItem[cnt].orbLevel))
                        {
                            switch(_orbItem[cnt].rare)
                            {
                                case 1:

                                    fillNum = (float)(_orbItem[cnt].newExp - _puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].N_table) / (float)_puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].N_required_exp;
                                    break;

                                case 2:

                                    fillNum = (float)(_orbItem[cnt].newExp - _puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].R_table) / (float)_puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].R_required_exp;

                                    break;

                                case 3:

                                    fillNum = (float)(_orbItem[cnt].newExp - _puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].SR_table) / (float)_puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].SR_required_exp;

                                    break;

                                case 4:

                                    fillNum = (float)(_orbItem[cnt].newExp - _puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].UR_table) / (float)_puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].UR_required_exp;

                                    break;
                            }

                            _orbItem[cnt].levelMax.gameObject.SetActive(false);
                            _orbItem[cnt].level.text = "Lv." + _orbItem[cnt].orbLevel.ToString();
                        }

                        else
                        {
                            // At the top level the max badge replaces the label and the bar is
                            // drawn full.
                            _orbItem[cnt].levelMax.gameObject.SetActive(true);
                            _orbItem[cnt].level.gameObject.SetActive(false);
                            fillNum = 1;
                        }
                        _orbItem[cnt].exBar.fillAmount = fillNum;
                    }
                }

                // One pass per 0.01 s at least, so an orb gaining 300 points keeps the loop
                // running for at least 3 seconds.
                yield return new WaitForSeconds(0.01f);
            }

            // The ranking rows scroll in; when that finishes, rows 0 and 2 appear only if enabled
            // and row 1 always.
            _scrollMng.RunScroll(false, _rankOnj, 60, null, () =>
            {
                _rankOnj[0].SetActive(_rank[0].enableFlg);
                _rankOnj[1].SetActive(true);
                _rankOnj[2].SetActive(_rank[2].enableFlg);
            }, null);

            // Skipping has nothing left to do once the animation has finished, so the button is
            // hidden.
            _skipButton.SetActive(false);

            _endFlg = true;

            yield break;
           
        }

        /// <summary>
        /// Moves the background character along a repeating path until this object is disabled or
        /// destroyed; i runs from 0 to 6 in steps of 0.02, one step per wait.
        /// </summary>
        private IEnumerator StartOyajiMove()
        {
            _oyajiBubble.Play();

            float i = 0;
            while (true)
            {
                // x falls by 250 per unit of i, from 800 to about -700; y is cos(i) times 500, so
                // it starts at 500, bottoms out near -500 around i = 3.14 and climbs back to about
                // 480.
                _oyajiParent.transform.localPosition = new Vector2(800 - (i * 250) , Mathf.Cos(i) * 500);

                // The child tilts 0.5 degrees per step: one way from i = 1.5 to 4.5, about 75
                // degrees over 150 steps, then back the other way by about 37.5 degrees.
                if (i > 4.5f)
                {
                    _oyaji.transform.Rotate(new Vector3(0, 0, 1), 0.5f);
                }
                else if (i > 1.5f)
                {
                    _oyaji.transform.Rotate(new Vector3(0, 0, -1), 0.5f);
                }

                i += 0.02f;

                // After i passes 6 it wraps to 0 and the child's rotation is overwritten before
                // the next lap.
                if (i > 6.0f)
                {
                    i = 0;
                    _oyaji.transform.localRotation = new Quaternion(0, 0, 0, 0);
                }

                yield return new WaitForSeconds(0.01f);
            }

        }

        //途中スキップ処理
        public void SkipButton()
        {
            // Before the results arrive there is nothing to show yet, so the button stays.
            if(_endFlg || _userData == null)
            {
                return;
            }

            // Shows every final value at once, without the count-ups.
            _skipButton.SetActive(false);

            // Stopping by name works only because SetInitial started the coroutine by name.
            StopCoroutine("StartAnimation");

            _scoreTxt.gameObject.SetActive(true);
            _scoreShadow.gameObject.SetActive(true);
            _scoreTxt.text = string.Format("{0:#,0}", _score);
            _scoreShadow.text = string.Format("{0:#,0}", _score);

            if (Convert.ToBoolean(_userData["score_flag"]))
            {
                _newRecode.SetActive(true);
                // Set straight to full size, with no grow-in.
                _newRecode.transform.localScale = new Vector3(1f, 1f, 1f);
            }

            _maxCombo.gameObject.SetActive(true);
            
            _maxCombo.text = string.Format("{0:#,0}", _combo);

            _eventPoint.gameObject.SetActive(true);
            
            _eventPoint.text = string.Format("{0:#0}pt", Convert.ToInt32(_userData["e_point"]));

            _monthHighScore.gameObject.SetActive(true);

            _monthHighScore.text = string.Format("{0:#,0}", Convert.ToInt64(_userData["month_hiscore"]));

            _soFarHighScore.gameObject.SetActive(true);

            _soFarHighScore.text = string.Format("{0:#,0}", Convert.ToInt64(_userData["total_hiscore"]));

            AudioManager.Instance.Stop(SE_SCORE_UP);

            // Each orb climbs from its current orbLevel, which the stopped animation may already
            // have raised, using newExp instead of stepping oldExp.
            for (int cnt = 0; cnt < 5; cnt++)
            {
                if (_orbItem[cnt].orbId == -1)
                {
                    continue;
                }

                float fillNum = 0;

                
                switch (_orbItem[cnt].rare)
                {
                    //N
                    case 1:
                        while (true)
                        {
                            // The climb stops at any row whose required experience is 0, with an
                            // empty bar, so that row is never used as a divisor.
                            if (_puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].N_required_exp == 0)
                            {
                                fillNum = 0;
                                break;
                            }
                            // The orb stays on this level while progress is below the requirement,
                            // so it moves up once progress equals it. With N_table 100 and
                            // N_required_exp 50, a total of 149 stays and 150 moves to the next
                            // row.
                            if (_orbItem[cnt].newExp - _puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].N_table < _puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].N_required_exp)
                            {
                                fillNum = (float)(_orbItem[cnt].newExp - _puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].N_table) / (float)_puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].N_required_exp;

                                break;
                            }

                            _orbItem[cnt].orbLevel += 1;
                        }

                        break;

                    //R
                    case 2:

                        while (true)
                        {
                            if (_puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].R_required_exp == 0)
                            {
                                fillNum = 0;
                                break;
                            }

                            if (_orbItem[cnt].newExp - _puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].R_table < _puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].R_required_exp)
                            {
                                fillNum = (float)(_orbItem[cnt].newExp - _puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].R_table) / (float)_puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].R_required_exp;
                                break;
                            }

                            _orbItem[cnt].orbLevel += 1;
                        }
                        

                        break;

                    //SR
                    case 3:
                        while (true)
                        {
                            if (_puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].SR_required_exp == 0)
                            {
                                fillNum = 0;
                                break;
                            }
                            if (_orbItem[cnt].newExp - _puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].SR_table < _puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].SR_required_exp)
                            {
                                fillNum = (float)(_orbItem[cnt].newExp - _puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].SR_table) / (float)_puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].SR_required_exp;

                                break;
                            }

                            _orbItem[cnt].orbLevel += 1;
                        }

                        break;

                    //UR
                    case 4:

                        while (true)
                        {
                            if (_puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].UR_required_exp == 0)
                            {
                                fillNum = 0;
                                break;
                            }

                            if (_orbItem[cnt].newExp - _puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].UR_table < _puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].UR_required_exp)
                            {
                                fillNum = (float)(_orbItem[cnt].newExp - _puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].UR_table) / (float)_puzzleOrbGrowthMastLst[_orbItem[cnt].orbLevel - 1].UR_required_exp;

                                break;
                            }

                            _orbItem[cnt].orbLevel += 1;
                        }
                        
                        break;
                }

                // A level equal to the row count is the top level: the max badge and a full bar
                // replace the label.
                if (_puzzleOrbGrowthMastLst.Count != _orbItem[cnt].orbLevel)
                {
                    _orbItem[cnt].levelMax.gameObject.SetActive(false);
                    _orbItem[cnt].level.text = "Lv." + _orbItem[cnt].orbLevel.ToString();
                }

                else
                {
                    _orbItem[cnt].levelMax.gameObject.SetActive(true);
                    _orbItem[cnt].level.gameObject.SetActive(false);
                    fillNum = 1;
                }
                _orbItem[cnt].exBar.fillAmount = fillNum;
            }

            // Rows appear directly, without the scroll used at the end of the animation.
            _rankOnj[0].SetActive(_rank[0].enableFlg);
            _rankOnj[1].SetActive(true);
            _rankOnj[2].SetActive(_rank[2].enableFlg);

            _endFlg = true;
        }

        //もう一度遊ぶ
        public void RetryButton()
        {
            // Only plays the confirm sound here.
            AudioManager.Instance.Play(SE_OK, false, 0.0f, 0.0f);
        }

        //組み合わせ変更
        public void RetuneButton()
        {
            // Only plays the confirm sound here.
            AudioManager.Instance.Play(SE_OK, false, 0.0f, 0.0f);
        }

        /// <summary>
        /// Maps the rarity names N, R, SR and UR to 1 to 4, matching the switch cases in
        /// StartAnimation and SkipButton; any other name gives -1.
        /// </summary>
        private int RareConvert(string rareTxt)
        {
            int num = -1;
            switch (rareTxt)
            {
                case "N":
                    num = 1;
                    break;

                case "R":
                    num = 2;
                    break;

                case "SR":
                    num = 3;
                    break;

                case "UR":
                    num = 4;
                    break;
            }

            return num;
        }

        /// <summary>
        /// Reverse of the string overload: 1 to 4 give N, R, SR and UR, and anything else gives
        /// null.
        /// </summary>
        private string RareConvert(int rareint)
        {
            string str = null;

            switch (rareint)
            {
                case 1:
                    str = "N";
                    break;

                case 2:
                    str = "R";
                    break;

                case 3:
                    str = "SR";
                    break;

                case 4:
                    str = "UR";
                    break;
            }

            return str;
        }

        /// <summary>
        /// Called by FadeBase before a scene transition. Deactivating first hides the screen and
        /// stops its coroutines at once, because Destroy only takes effect later in the frame.
        /// </summary>
        private void Destoracter()
        {
            gameObject.SetActive(false);
            Destroy(gameObject);
        }

        /// <summary>
        /// Resets audio, asks Unity to unload assets that nothing references any more, and drops
        /// the Inspector and data references held here.
        /// </summary>
        private void OnDestroy()
        {

            AudioManager.Instance.AudioReset();

            Resources.UnloadUnusedAssets();

            _scoreAnimation = null;

            _scoreTxt = null;

            _scoreShadow = null;

            _newRecode = null;

            _maxCombo = null;

            _eventPoint = null;

            _monthHighScore = null;

            _soFarHighScore = null;

            _rankOnj = null;

            _rank = null;

            _scrollMng = null;

            _orbItem = null;

            _userData = null;

            _puzzleOrbMastLst = null;

            _puzzleOrbGrowthMastLst = null;

            _orbImgPool = null;
           
        }

        /// <summary>
        /// With an ad prepared, it covers the screen, stops the result music and leaves only from
        /// the ad's callback; otherwise it leaves at once. Either way next_scene is set to
        /// PUZZLE_START and saved before fading to the DOWNLOAD scene, and because nothing waits,
        /// the coroutine finishes within its StartCoroutine call.
        /// </summary>
        private IEnumerator loadFive()
        {
            if (this._fiveAd != null)
            {
                this._FiveAdMask.gameObject.SetActive(true);
                AudioManager.Instance.Stop(CommonConst.BGM_NAMES["PUZZLE_RESULT"]);
                this._fiveAd.GetComponent<FiveCTR>().LoadStart(() =>
                {
                    // Saved before the fade, so the value is already stored when the DOWNLOAD
                    // scene loads.
                    PlayerPrefs.SetInt("next_scene", (int)BaseBtnController.SCENES.PUZZLE_START);
                    PlayerPrefs.Save();
                    FadeBase.Instance.FadeInLoadLevel(CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.DOWNLOAD], 1f);
                    FadeBase.Instance.FadeMake();
                });
            }
            else
            {
                PlayerPrefs.SetInt("next_scene", (int)BaseBtnController.SCENES.PUZZLE_START);
                PlayerPrefs.Save();
                FadeBase.Instance.FadeInLoadLevel(CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.DOWNLOAD], 1f);
                FadeBase.Instance.FadeMake();
            }
            yield break;
        }
    }
}
