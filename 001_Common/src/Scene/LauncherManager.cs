/*
 * Runs a launcher bar of navigation buttons that other scripts can switch on and off. Awake copies
 * the buttons and mask set in the inspector into public static fields, so the static
 * ActiveInactiveSetting can change which buttons are interactable without a reference to the
 * instance. Start adds listeners to the adventure, shop and close buttons and sizes the background
 * to the scene's "BackGround/Image". It then runs CloseMIssionPopup once to set the buttons for
 * the current scene, and only after that raises _isLauncherCreate. Music that the adventure button
 * switches to is later replaced by the scene's own track, which CloseMIssionPopup keeps in
 * _stopBGM.
 */
using System;
using Scene.Shop;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

namespace Scene
{
    /// <summary>
    /// The static fields hold whatever the most recent Awake wrote, and any instance's OnDestroy
    /// clears them. So with two launchers alive, destroying either one clears the statics for both.
    /// </summary>
    public class LauncherManager : MonoBehaviour
    {
        /// <summary>
        /// ランチャーの背景(サイズ調整用に経由をしてセットします)
        /// </summary>
        [SerializeField]
        private RectTransform _bgRect = null;
        
        /// <summary>
        /// オブジェクトの選択を抑制するマスク
        /// </summary>
        [SerializeField]
        private GameObject _advMask = null;
        
        /// <summary>
        /// ボタン要素
        /// </summary>
        #region .
        [SerializeField]
        private Button _closeBtn = null;
        
        [SerializeField]
        private Button _homeBtn = null;

        [SerializeField]
        private Button _advBtn = null;
        
        [SerializeField]
        private Button _shopBtn = null;

        [SerializeField]
        private Transform _shopGachaSelect = null;
        
        [SerializeField]
        private Button _rankingBtn = null;
        
        [SerializeField]
        private Button _minigameBtn = null;
        
        [SerializeField]
        private Button _searchBtn = null;

        [SerializeField]
        private Button _missionBtn = null;

        /// <summary>
        /// These statics are public and writable. Awake fills them, OnDestroy nulls them, and
        /// ActiveInactiveSetting reads them.
        /// </summary>
        public static Button _staticCloseBtn = null;
        
        public static Button _staticHomeBtn = null;

        /// <summary>
        /// 非同期でUI情報の取得が行われた場合に
        /// アクセスできなくなる可能性が有るためstaticで保持
        /// </summary>
        public static Button _staticAdvBtn = null;
        
        public static Button _staticShopBtn = null;

        public static Button _staticRankingBtn = null;
        
        public static Button _staticMinigameBtn = null;
        
        public static Button _staticSearchBtn = null;
        
        public static Button _staticMissionBtn = null;
        
        public static GameObject _staticAdvMask = null;

        //7個目ボタン
        [SerializeField]
        private Button _etcBtn = null;
        /// <summary>
        /// This field has no initializer, unlike the others, so it relies on Awake to copy _etcBtn
        /// into it.
        /// </summary>
        public static Button _staticEtcBtn;
        #endregion

        /// <summary>
        /// ランチャーを閉じた際に戻すBGMを保持する管理用変数
        /// </summary>
        private string _stopBGM = String.Empty;

        /// <summary>
        /// アドベンチャーボタンが押されていた場合にのみ返却用BGM分岐に
        /// 利用するBoolフラグ
        /// </summary>
        private bool _isBGMSet = false;

        /// <summary>
        /// ガチャ下ボタンの多重回数防止用フラグ
        /// </summary>
        private bool _runAnime = false;

        /// <summary>
        /// ランチャー作成フラグ
        /// 他スクリプトでのチェック用
        /// </summary>
        public static bool _isLauncherCreate = false;
        
        /// <summary>
        /// ランチャーボタンのオンオフを制御するenum
        /// </summary>
        public enum BTN_CATEGPRY
        {
            /// <summary>
            /// NONE is -1, so HOME_BTN starts at 0. NONE matches no case in either switch of
            /// ActiveInactiveSetting, so passing it excepts no button.
            /// </summary>
            NONE = -1,
            HOME_BTN,
            ADV_BTN,
            SHOP_BTN,
            RANKING_BTN,
            MINIGAME_BTN,
            SEARCH_BTN,
            MISSION_BTN,
            /// <summary>
            /// ETC maps to the seventh launcher button, _etcBtn. The close button has no member
            /// here, so it can never be the exception and always follows isActive.
            /// </summary>
            ETC,
        }

        /// <summary>
        /// テスト用Missionシーンにてランチャーを非アクティブ化
        /// </summary>
        public static bool _mustInactive = false;

        /// <summary>
        /// Unity runs Awake before Start, so the statics are ready before Start's own call to
        /// ActiveInactiveSetting through CloseMIssionPopup.
        /// </summary>
        private void Awake()
        {
            _staticCloseBtn = _closeBtn;
            _staticAdvBtn = _advBtn;
            _staticHomeBtn = _homeBtn;
            _staticShopBtn = _shopBtn;
            _staticRankingBtn = _rankingBtn;
            _staticMinigameBtn = _minigameBtn;
            _staticSearchBtn = _searchBtn;
            _staticMissionBtn = _missionBtn;
            _staticAdvMask = _advMask;
            _staticEtcBtn = _etcBtn;
        }

        private void Start()
        {
            //アドベンチャーベースのボタンに挟み込み
            _advBtn.onClick.AddListener(() =>
            {
                // Enables every button except adventure, then switches to the mission track.
                ActiveInactiveSetting(true, BTN_CATEGPRY.ADV_BTN);
                Common.AudioManager.Instance.AudioSet(Common.CommonConst.BGM_NAMES[GAME_SOUND_KEY.MISSION.ToString()], 1, 0.3f);
                Common.AudioManager.Instance.Play(Common.CommonConst.BGM_NAMES[GAME_SOUND_KEY.MISSION.ToString()], true, 0, 0);
                // This flag tells the next CloseMIssionPopup to put the scene's track back.
                // Without it, closing would leave the mission music playing.
                _isBGMSet = true;
                // PlayerPrefs.GetInt returns 0 for a missing key, so a player with no stored value
                // also gets search disabled. This runs after ActiveInactiveSetting, which had just
                // enabled search; the next ActiveInactiveSetting(true, ...) enables it again.
                if (PlayerPrefs.GetInt(PlayerPrefKey.user_tutorial.ToString()) != 13)
                {
                    _searchBtn.interactable = false;
                }
            });

            _shopBtn.onClick.AddListener(() =>
            {
                // Presses that arrive while the scaling animation runs are ignored. The callback
                // clears the flag once the coroutine calls it. If the coroutine stops before
                // calling back, the flag stays set and later shop presses do nothing.
                if (_runAnime == true)
                {
                    return;
                }
                _runAnime = true;
                System.Action callback = () =>
                                         {
                                             _runAnime = false;
                                         };
                // The duration is 15 multiplied by FRAME_TO_SECONDS. The selection object is
                // scaled toward KeyValue.PopIcon3DScaleMax.
                StartCoroutine(Common.AnimationManager.Scaling(_shopGachaSelect.gameObject, (15 * Common.AnimationManager.FRAME_TO_SECONDS), callback, KeyValue.PopIcon3DScaleMax));
            });

            //閉じるボタン処理
            _closeBtn.onClick.AddListener(() => { CloseMIssionPopup(); });
            
            //サイズ調整
            _bgRect.sizeDelta = GameObject.Find("BackGround/Image").GetComponent<RectTransform>().sizeDelta;
            
            //初回の状態設定
            CloseMIssionPopup();

            // Set last, after the listeners and the first button state are in place. If
            // "BackGround/Image" is missing, GameObject.Find returns null and Start throws before
            // this line, so the flag stays false.
            _isLauncherCreate = true;
        }
        
        /// <summary>
        /// ランチャー部分を閉じる関数
        /// </summary>
        public void CloseMIssionPopup()
        {
            // The active scene name must match a case exactly. Any unlisted scene leaves _stopBGM
            // at its previous value and does not touch the buttons.
            switch (SceneManager.GetActiveScene().name)
            {
                case "Title":
                    // Title, PresentBox and Main only choose a track. They leave the button states
                    // as they were.
                    _stopBGM = Common.CommonConst.BGM_NAMES[GAME_SOUND_KEY.TITLE.ToString()];
                    break;
                case "Home":
                    _stopBGM = Common.CommonConst.BGM_NAMES[GAME_SOUND_KEY.HOME.ToString()];
                    ActiveInactiveSetting(true, BTN_CATEGPRY.HOME_BTN);
                    break;
                // PictureBook treats home as the current button, the same as the Home scene.
                case "PictureBook":
                    _stopBGM = Common.CommonConst.BGM_NAMES[GAME_SOUND_KEY.HOME.ToString()];
                    ActiveInactiveSetting(true, BTN_CATEGPRY.HOME_BTN);
                    break;
                case "Ranking":
                    _stopBGM = Common.CommonConst.BGM_NAMES[GAME_SOUND_KEY.HOME.ToString()];
                    ActiveInactiveSetting(true, BTN_CATEGPRY.RANKING_BTN);
                    break;
                case "PresentBox":
                    _stopBGM = Common.CommonConst.BGM_NAMES[GAME_SOUND_KEY.HOME.ToString()];
                    break;
                case "Main":
                    _stopBGM = Common.CommonConst.BGM_NAMES[GAME_SOUND_KEY.HOME.ToString()];
                    break;
                case "Mission":
                    _stopBGM = Common.CommonConst.BGM_NAMES[GAME_SOUND_KEY.MISSION.ToString()];
                    ActiveInactiveSetting(true, BTN_CATEGPRY.ADV_BTN);
                    break;
                // WorldMap shares the Mission track and disables adventure, the same as the
                // Mission scene.
                case "WorldMap":
                    _stopBGM = Common.CommonConst.BGM_NAMES[GAME_SOUND_KEY.MISSION.ToString()];
                    ActiveInactiveSetting(true, BTN_CATEGPRY.ADV_BTN);
                    break;
                case "Shop":
                    _stopBGM = Common.CommonConst.BGM_NAMES[GAME_SOUND_KEY.SHOP.ToString()];
                    // NONE excepts nothing, so in Shop every launcher button is enabled, the shop
                    // button included.
                    ActiveInactiveSetting(true, BTN_CATEGPRY.NONE);
                    break;
                case "MiniGameSelect":
                    _stopBGM = Common.CommonConst.BGM_NAMES[GAME_SOUND_KEY.MINIGAME.ToString()];
                    ActiveInactiveSetting(true, BTN_CATEGPRY.MINIGAME_BTN);
                    break;
                // OrbSet behaves exactly like MiniGameSelect.
                case "OrbSet":
                    _stopBGM = Common.CommonConst.BGM_NAMES[GAME_SOUND_KEY.MINIGAME.ToString()];
                    ActiveInactiveSetting(true, BTN_CATEGPRY.MINIGAME_BTN);
                    break;
                // EtcMenu disables the seventh button but plays the home track.
                case "EtcMenu":
                    _stopBGM = Common.CommonConst.BGM_NAMES[GAME_SOUND_KEY.HOME.ToString()];
                    ActiveInactiveSetting(true, BTN_CATEGPRY.ETC);
                    break;
            }

            // The music changes only after the adventure button has played the mission track. For
            // example, in Home a press of adventure starts the mission music and sets the flag;
            // closing then replays the home track and clears the flag. Start's first call finds
            // the flag false and leaves the music alone.
            if (_isBGMSet)
            {
                Common.AudioManager.Instance.AudioSet(_stopBGM, 1, 0.3f);
                Common.AudioManager.Instance.Play(_stopBGM, true, 0, 0);
                _isBGMSet = false;
            }



        }

        /// <summary>
        /// ランチャーボタンの押下制約
        /// </summary>
        /// <param name="isActive">This is true when the object is activated, and false when it is deactivated.</param>
        /// <param name="exception">Exception.</param>
        public static void ActiveInactiveSetting(bool isActive, BTN_CATEGPRY exception = BTN_CATEGPRY.NONE)
        {
            // With false, every button is disabled and at most the exception is enabled again, an
            // allow list. With true, every button is enabled and at most the exception is
            // disabled, a block list. The close button stays disabled in the false branch.
            if (isActive == false)
            {
                //一回全部だめに
                _staticCloseBtn.interactable = false;
                // Disabling everything first means only the exception can end up interactable,
                // whatever state came before.
                _staticAdvBtn.interactable = false;
                _staticHomeBtn.interactable = false;
                _staticShopBtn.interactable = false;
                _staticRankingBtn.interactable = false;
                _staticMinigameBtn.interactable = false;
                _staticSearchBtn.interactable = false;
                _staticMissionBtn.interactable = false;
                _staticEtcBtn.interactable = false;
                
                //外部引数からの状態変更対応
                switch (exception)
                {
                    // Each case turns exactly one button back on; NONE leaves all of them off.
                    case BTN_CATEGPRY.ADV_BTN:
                        _staticAdvBtn.interactable = true;
                        break;
                    
                    case BTN_CATEGPRY.HOME_BTN:
                        _staticHomeBtn.interactable = true;
                        break;
                    
                    case BTN_CATEGPRY.SHOP_BTN:
                        _staticShopBtn.interactable = true;
                        break;
                    
                    case BTN_CATEGPRY.RANKING_BTN:
                        _staticRankingBtn.interactable = true;
                        break;
                    
                    case BTN_CATEGPRY.MINIGAME_BTN:
                        _staticMinigameBtn.interactable = true;
                        break;
                    
                    case BTN_CATEGPRY.SEARCH_BTN:
                        _staticSearchBtn.interactable = true;
                        break;
                    
                    case BTN_CATEGPRY.MISSION_BTN:
                        _staticMissionBtn.interactable = true;
                        break;
                    //7番目のランチャーボタン
                    case BTN_CATEGPRY.ETC:
                        _staticEtcBtn.interactable = true;
                        break;
                }
            }
            else
            {
                // _mustInactive blocks only enabling. Calls with false still disable the buttons
                // while it is set.
                if (_mustInactive == true)
                {
                    return;
                }
                //逆に全部押下可能にし、除外分のみ押下不可にする
                _staticCloseBtn.interactable = true;
                // Enabling everything first undoes any earlier exception, because only the
                // exception passed in this call ends up disabled.
                _staticAdvBtn.interactable = true;
                _staticHomeBtn.interactable = true;
                _staticShopBtn.interactable = true;
                _staticRankingBtn.interactable = true;
                _staticMinigameBtn.interactable = true;
                _staticSearchBtn.interactable = true;
                _staticMissionBtn.interactable = true;
                _staticEtcBtn.interactable = true;
                
                //外部引数からの状態変更対応
                switch (exception)
                {
                    // Each case disables exactly one button, the one for the current scene or
                    // action.
                    case BTN_CATEGPRY.ADV_BTN:
                        _staticAdvBtn.interactable = false;
                        break;
                    
                    case BTN_CATEGPRY.HOME_BTN:
                        _staticHomeBtn.interactable = false;
                        break;
                    
                    case BTN_CATEGPRY.SHOP_BTN:
                        _staticShopBtn.interactable = false;
                        break;
                    
                    case BTN_CATEGPRY.RANKING_BTN:
                        _staticRankingBtn.interactable = false;
                        break;
                    
                    case BTN_CATEGPRY.MINIGAME_BTN:
                        _staticMinigameBtn.interactable = false;
                        break;
                    
                    case BTN_CATEGPRY.SEARCH_BTN:
                        _staticSearchBtn.interactable = false;
                        break;
                    
                    case BTN_CATEGPRY.MISSION_BTN:
                        _staticMissionBtn.interactable = false;
                        break;
                    case BTN_CATEGPRY.ETC:
                        _staticEtcBtn.interactable = false;
                        break;
                }
            }
            
        }

        /// <summary>
        /// 破棄時にnullを代入します
        /// </summary>
        private void OnDestroy()
        {
            // Clearing the statics lets later callers meet null rather than destroyed buttons;
            // ActiveInactiveSetting will throw until another instance runs Awake.
            // _isLauncherCreate is reset here as well.
            _advMask = null;
            _closeBtn = null;
            _homeBtn = null;
            _advBtn = null;
            _shopBtn = null;
            _rankingBtn = null;
            _minigameBtn = null;
            _searchBtn = null;
            _missionBtn = null;
            
            // The statics are nulled unconditionally, even if a newer instance's Awake has already
            // written its own buttons into them.
            _staticCloseBtn = null;
            _staticHomeBtn = null;
            _staticAdvBtn = null;
            _staticShopBtn = null;
            _staticRankingBtn = null;
            _staticMinigameBtn = null;
            _staticSearchBtn = null;
            _staticMissionBtn = null;
            _staticAdvMask = null;
            // The seventh button's fields are cleared here too, alongside the others.
            _etcBtn=null;
            _staticEtcBtn=null;
            _isLauncherCreate = false;
        }
    }
}
