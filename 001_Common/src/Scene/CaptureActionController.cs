/*
 * Drives one slot button in the capture action bar. itemInfoSetting configures the slot from
 * master data as a net (type 0), a character (type 1) or an item (type 2), picks a click action
 * from the skill type, and wires the button to ChangeSlot. ChangeSlot either runs the click
 * action, when this slot is the active one, or swaps this slot with the centre slot held in the
 * static _centerObj. Each use calls SetCnt, which lowers the remaining count and, at zero,
 * disables the button and starts the drowCoolTime refill. Timed skills go through SetSkillTime and
 * SkillTimeCnt, which count seconds down and then run _skillcallback, using the static
 * _skillWaitTime to share activations per type across slots. Static fields persist across scenes
 * until Reset is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Common;
using Common.DataAccess;

namespace Scene
{
    /// <summary>
    /// Expects its GameObject to carry a Button and an Image, with children named Icon and
    /// CaptureCnt; all of these are looked up at runtime.
    /// </summary>
    public class CaptureActionController : MonoBehaviour
    {

        /// <summary>
        /// Signature of SkillTimeCnt. fnc holds it while a countdown runs and is null otherwise,
        /// which is how SetSkillTime and the type 2 click tell whether a timer is already running.
        /// </summary>
        delegate IEnumerator CoroutineFnc();

        #region Vars

        /// <summary>
        /// Two digit images that show the remaining use count through CommonUtil.SetNumTexture.
        /// </summary>
        [SerializeField]
        Image _cnt1;
        [SerializeField]
        Image _cnt2;
        /// <summary>
        /// Overlay whose fillAmount runs from 1 down to 0 during recovery. Start sets it to 1, and
        /// drowCoolTime resets it to 1 once it reaches zero.
        /// </summary>
        [SerializeField]
        Image _coolTimeImg;
        /// <summary>
        /// Shows the remaining skill seconds as two digits plus the seconds suffix, updated once a
        /// second by SkillTimeCnt.
        /// </summary>
        [SerializeField]
        Text _skillCountText;
        /// <summary>
        /// Shown while a timed skill runs, and for the passive bonus types 4 to 6 from setup
        /// onwards.
        /// </summary>
        [SerializeField]
        GameObject _skillActivate;
        /// <summary>
        /// Components of the shared cursor object from MainManager, captured only for skill types 1
        /// and 3, whose select and deselect actions resize, tint or animate it.
        /// </summary>
        RectTransform _cursorImgSize;
        SpriteRenderer _cursor;
        Animator _cursorAnime;

        /// <summary>
        /// _selectFncs runs when this slot becomes active, _deSelectFncs is called by the next slot
        /// that takes over from it, and _clickEvent runs when the already active slot is clicked
        /// again.
        /// </summary>
        UnityAction _selectFncs;
        UnityAction _deSelectFncs;
        UnityAction _clickEvent;
        /// <summary>
        /// _maxCaptureCnt is the value restored after recovery; _captureCnt is the number of uses
        /// left, copied from it in itemInfoSetting and lowered by SetCnt.
        /// </summary>
        int _maxCaptureCnt = 1;
        int _captureCnt = 1;
        /// <summary>
        /// When false, drowCoolTime lowers no fill outside the tutorial, so a spent slot stays
        /// disabled; skill types 7 to 11 set it false.
        /// </summary>
        bool _isCoolTime = true;
        /// <summary>
        /// True for the slot currently in the centre. The net slot starts active, and ChangeSlot
        /// moves the flag between slots.
        /// </summary>
        bool _isActive = false;
        /// <summary>
        /// Seconds left on this slot's skill timer. SetSkillTime adds to it, so a second use while
        /// running extends the countdown; for example, 5 seconds left plus a 10 second skill gives
        /// 15.
        /// </summary>
        int _waitTime = 0;
        CoroutineFnc fnc = null;
        /// <summary>
        /// Undo action that SkillTimeCnt runs when the countdown reaches zero; each timed skill
        /// assigns it after calling SetSkillTime.
        /// </summary>
        UnityAction _skillcallback;

        /// <summary>
        /// Static, so shared by every slot until Reset: the net prefab is loaded once, _centerObj
        /// tracks the centred slot button, and _netData holds the net row set by the type 0 slot,
        /// which the type 1 and type 3 click actions read.
        /// </summary>
        static bool _isPrefabMake = false;
        static GameObject _net = null;
        static Transform _centerObj = null;
        static netMaster _netData = default(netMaster);
        typeMaster _typeData = default(typeMaster);
        ItemMaster _itemData = default(ItemMaster);
        List<CursorInfo> cursorInfoList = new List<CursorInfo>();
        /// <summary>
        /// Count of activations per skill type that are still waiting to end, shared by all slots.
        /// SkillTimeCnt decrements it and runs the undo callback only when one activation remains,
        /// so overlapping uses of the same type are undone once.
        /// </summary>
        static Dictionary<int, int> _skillWaitTime = new Dictionary<int, int>();
        /// <summary>
        /// Offset of one extra formation cursor relative to the main cursor, plus the preview
        /// cursor that itemInfoSetting creates for it.
        /// </summary>
        public class CursorInfo
        {
            public Transform cursor;
            public Vector2 pos;

            public CursorInfo(Vector2 pos)
            {
                this.pos = pos;
            }
        }

        /// <summary>
        /// Seconds for a full cooldown, replaced by the skill row's cool_time. drowCoolTime removes
        /// 1/_recoveryTime of the fill per unit of real delta time; for example, 10 seconds and a
        /// 0.01 delta lower the fill by 0.001 per step.
        /// </summary>
        float _recoveryTime = 10;
        #endregion

        #region SetGetter/Setter
        /// <summary>
        /// Write-only. It must be set before itemInfoSetting, which copies it into _captureCnt.
        /// </summary>
        public int _setMaxNetCnt
        {
            set
            {
                _maxCaptureCnt = value;
            }
        }

        public Image _getCoolTime
        {
            get
            {
                return _coolTimeImg;
            }
        }

        public bool _isShoot
        {
            get
            {
                return _isActive;
            }
        }

        #endregion

        #region UnityMethod

        /// <summary>
        /// Only the first slot to start after a Reset loads the net prefab; later slots reuse the
        /// static reference.
        /// </summary>
        void Start()
        {
            _coolTimeImg.fillAmount = 1.0f;

            if (!_isPrefabMake) {
                _isPrefabMake = true;
                _net = Resources.Load<GameObject>("Prefab/UI/Main/Net");
            }
        }

        /// <summary>
        /// Drops references held by this instance; the static state is cleared only by Reset.
        /// </summary>
        void OnDestroy()
        {
            _cursorImgSize = null;
            _cursor = null;
            _cnt1 = null;
            _cnt2 = null;
            _coolTimeImg = null;
            _cursorAnime = null;
            _typeData = default(typeMaster);
            _itemData = default(ItemMaster);
            _selectFncs = null;
            _deSelectFncs = null;
            cursorInfoList.Clear();
            _clickEvent = null;
        }
        #endregion

        /// <summary>
        /// Clears the static state shared by all slots, including pending skill counters, so the
        /// next scene reloads the net prefab and starts without a centred slot.
        /// </summary>
        public static void Reset() {
            _isPrefabMake = false;
            _skillWaitTime.Clear();
            _net = null;
            _centerObj = null;
            _netData = default(netMaster);
        }
        #region MyMethod

        /// <summary>
        /// type 0 reads a netMaster row, type 1 an OyajiParam row whose typeId is the skill, and
        /// type 2 an ItemMaster row whose type is the skill. The net case returns early with its
        /// own click handler and becomes the first centre slot. The other two look up the skill in
        /// typeMaster and choose click, select and deselect actions by its type.
        /// </summary>
        public void itemInfoSetting(int settingId, int type)
        {
            var btn = gameObject.GetComponent<Button>();

            int? skillId = null;
            string skillAudio = null;
            // The count is reset from the max before any case runs; types 10 and 11 later raise
            // both values to 3.
            _captureCnt = _maxCaptureCnt;

            switch (type)
            {
                case 0:
                    // Stored in the static _netData, so the net-shooting skills of other slots use
                    // this row's graphics and voice.
                    _netData = GameDataModule.Find<netMaster>(GameDataModule.GetData<netMaster>(CommonConst.MASTER_RES_DATA[15]), rowData => rowData.id == settingId);

                    NetController._changeImgName = _netData.graphics;


                    // When CommonUtil.IsEmpty reports nothing for this graphics name, the sprites
                    // are loaded from the asset bundle and cached, and the first image becomes the
                    // shoot button sprite.
                    if (CommonUtil.IsEmpty(NetController._skillSprites, _netData.graphics)) {
                        StartCoroutine(new LoadAssetBundle().LoadSetSprite(CommonConst.ASSET_BUNDLE_NAMES["NET"], _netData.graphics, (images) => {
                            NetController._skillSprites.Add(_netData.graphics, images);
                            MainManager.GetMainManager()._getBtnNetShootImage.sprite = images[0];
                        }));
                    }

                    // Clicking the active net slot shoots a plain net with no extra scale.
                    _clickEvent = () => {
                        var audioName = _netData.voice;
                        SetNet(_netData.graphics, 0, NetController._NET_ACTION.NORMAL, "SE_net_shoot", audioName);
                    };

                    // The net slot starts as the active centre slot, so its first click shoots
                    // instead of swapping.
                    _isActive = true;

                    _centerObj = btn.transform;

                    btn.onClick.AddListener(() =>
                    {
                        ChangeSlot(btn.transform);
                    });

                    CommonUtil.Instance.SetNumTexture(_cnt1, _cnt2, _captureCnt);

                    // Returning here skips the skill lookup and the second ChangeSlot listener
                    // added after the switch.
                    return;
                case 1:
                    var setOyajiId = settingId;
                    var super = GameDataModule.Find<OyajiParam>(GameDataModule.GetData<OyajiParam>(CommonConst.MASTER_RES_DATA[6]), rowData => rowData.id == setOyajiId);
                    skillId = super.typeId;

                    MainManager.GetMainManager()._setOyajiEvolveId = super.graphicsEvolve;

                    StartCoroutine(CommonUtil.Instance.waitLoadingImg(
                        super.graphicsEvolve,
                        btn.transform.FindChild("Icon").GetComponent<Image>(),
                        MainManager.GetMainManager()._getOyajiImgPool));

                    break;
                case 2:

                    MainTutorialManager.isUseItem = true;

                    var setItemId = settingId;
                    _itemData = GameDataModule.Find<ItemMaster>(GameDataModule.GetData<ItemMaster>(CommonConst.MASTER_RES_DATA[2]), rowData => rowData.id == setItemId);
                    skillId = _itemData.type;
                    skillAudio = _itemData.voice;

                    StartCoroutine(new LoadAssetBundle().LoadResources(CommonConst.ASSET_BUNDLE_NAMES["SUPPORT_ITEM_SINGLE"], _itemData.graphics, (image) =>
                    {
                        btn.transform.FindChild("Icon").GetComponent<Image>().sprite = image;
                    }));

                    // Added before the ChangeSlot listener below, so the used item id is recorded
                    // on every click, whether the click swaps or fires.
                    btn.onClick.AddListener(() =>
                    {
                        MainManager._setUsedItemId = settingId;
                    });

                    break;
            }

            if (skillId != null)
            {
                // The row's type chooses the behaviour below.
                _typeData = GameDataModule.Find<typeMaster>(GameDataModule.GetData<typeMaster>(CommonConst.MASTER_RES_DATA[14]), rowData => rowData.id == skillId && skillId != null);
                _recoveryTime = _typeData.cool_time;

                switch (_typeData.type)
                {
                    // Slows characters by power for 20 seconds. The particle is created once here
                    // and played on each use.
                    case 0:
                        var speedDown = CommonUtil.Instance.SetChild(GameObject.Find("Particles"),
                            Resources.Load<GameObject>("Prefab/UI/Main/Skill/speedDown"), null, true).GetComponent<ParticleSystem>();

                        _clickEvent = () =>
                        {
                            StartCoroutine(SpeedDown(speedDown, skillAudio, _typeData.power, 20.0f));
                        };
                        break;

                    case 1:

                        // Type 1 enlarges the shared cursor while this slot is selected. For
                        // example, power 1.5 turns a 100 by 100 cursor into 150 by 150, and
                        // deselect divides it back.
                        _cursor = MainManager.GetMainManager()._getCursorObj.GetComponent<SpriteRenderer>();

                        _cursorImgSize = MainManager.GetMainManager()._getCursorObj.GetComponent<RectTransform>();

                        _cursorAnime = MainManager.GetMainManager()._getCursorObj.GetComponent<Animator>();

                        _selectFncs = () =>
                        {
                            _cursorImgSize.sizeDelta = _cursorImgSize.sizeDelta * _typeData.power;
                            _cursorAnime.enabled = true;
                            _cursorAnime.Rebind();
                        };

                        _deSelectFncs = () =>
                        {
                            _cursorImgSize.sizeDelta = _cursorImgSize.sizeDelta / _typeData.power;
                            _cursorAnime.enabled = false;
                            _cursor.color = new Color(1.0f, 1.0f, 1.0f);
                        };

                        // Shoots a net with the net slot's graphics, its x and y scale increased
                        // by power.
                        _clickEvent = () =>
                        {
                            var audioName = _netData.voice;
                            SetNet(_netData.graphics, _typeData.power, NetController._NET_ACTION.NORMAL, "SE_net_shoot", audioName);
                        };

                        break;

                    case 2:

                        // Shows a full gauge for power seconds. The shared counter is raised only
                        // when no timer runs on this slot; otherwise SetSkillTime just extends the
                        // running countdown.
                        _clickEvent = () =>
                        {
                            if (fnc == null)
                                _skillWaitTime[_typeData.type] = _skillWaitTime.ContainsKey(_typeData.type) ? _skillWaitTime[_typeData.type] + 1 : 1;
                            StartCoroutine(ChargeGaugeMax());
                        };

                        break;

                    case 3:

                        // Power, cut to an int, picks the formation: 1 gives two cursors 300 left
                        // and right, 2 two cursors 400 above and below, 3 three cursors, 4 four
                        // cursors in a row at height 350; any other value adds none.
                        switch ((int)_typeData.power)
                        {
                            case 1:
                                cursorInfoList.Add(new CursorInfo(new Vector2(300, 0)));

                                cursorInfoList.Add(new CursorInfo(new Vector2(-300, 0)));
                                break;
                            case 2:

                                cursorInfoList.Add(new CursorInfo(new Vector2(0, 400)));

                                cursorInfoList.Add(new CursorInfo(new Vector2(0, -400)));
                                break;

                            case 3:

                                cursorInfoList.Add(new CursorInfo(new Vector2(350, 0)));

                                cursorInfoList.Add(new CursorInfo(new Vector2(-350, 0)));

                                cursorInfoList.Add(new CursorInfo(new Vector2(0, 350)));
                                break;

                            case 4:
                                cursorInfoList.Add(new CursorInfo(new Vector2(125, 350)));

                                cursorInfoList.Add(new CursorInfo(new Vector2(400, 350)));

                                cursorInfoList.Add(new CursorInfo(new Vector2(-125, 350)));

                                cursorInfoList.Add(new CursorInfo(new Vector2(-400, 350)));
                                break;
                        }

                        // Each offset gets a hidden preview cursor parented to the main cursor, so
                        // the offsets are in its local space.
                        foreach (var node in cursorInfoList)
                        {
                            node.cursor = CommonUtil.Instance.SetChild(MainManager.GetMainManager()._getCursorObj.gameObject, MainManager.GetMainManager()._getPreviewCursor, null,true);
                            node.cursor.gameObject.SetActive(false);
                            node.cursor.localPosition = node.pos;
                        }

                        _cursor = MainManager.GetMainManager()._getCursorObj.GetComponent<SpriteRenderer>();

                        _cursorImgSize = MainManager.GetMainManager()._getCursorObj.GetComponent<RectTransform>();

                        _cursorAnime = MainManager.GetMainManager()._getCursorObj.GetComponent<Animator>();

                        // While selected, the previews show and restart their animation and the
                        // main cursor drops to 30 percent alpha; deselect hides them and restores
                        // full alpha.
                        _selectFncs = () =>
                        {
                            foreach (var node in cursorInfoList)
                            {
                                node.cursor.gameObject.SetActive(true);
                                node.cursor.GetComponent<Animator>().Rebind();
                                _cursor.color = new Color(1, 1, 1, 0.3f);
                            }
                        };

                        _deSelectFncs = () =>
                        {
                            foreach (var node in cursorInfoList)
                            {
                                node.cursor.gameObject.SetActive(false);
                                _cursor.color = new Color(1, 1, 1, 1f);
                            }
                        };

                        _clickEvent = () =>
                        {
                            ExeFormation();
                        };

                        break;
                    case 4:

                        // Types 4 to 6 are passive: the button is disabled and the active marker
                        // shown at setup. The bonus of power minus 1 applies only when
                        // CommonUtil.Instance.accessPreViewName equals the map select scene name;
                        // for example, power 1.5 gives 0.5.
                        btn.interactable = false;
                        _skillActivate.SetActive(true);

                        if (CommonUtil.Instance.accessPreViewName == CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.MAPSELECT])
                        {
                            MainManager._setBounusGoldPercent = (_typeData.power - 1);
                        }

                        break;

                    case 5:

                        btn.interactable = false;
                        _skillActivate.SetActive(true);

                        if (CommonUtil.Instance.accessPreViewName == CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.MAPSELECT])
                        {
                            MainManager._setBounusExpPercent = (_typeData.power - 1);
                        }

                        break;

                    case 6:

                        btn.interactable = false;
                        _skillActivate.SetActive(true);

                        if (CommonUtil.Instance.accessPreViewName == CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.MAPSELECT])
                        {
                            MainManager._setBounusGoldPercent = (_typeData.power - 1);
                            MainManager._setBounusExpPercent = (_typeData.power - 1);
                        }

                        break;

                    case 7:

                        // Wipes the paint and restores HP. With no cooldown the slot stays
                        // disabled once its uses run out.
                        _isCoolTime = false;

                        var wiper = CommonUtil.Instance.SetChild(GameObject.Find("Particles"),
                            Resources.Load<GameObject>("Prefab/UI/Main/Skill/wiper"), null, true).GetComponent<ParticleSystem>();

                        _clickEvent = () =>
                        {
                            StartCoroutine(ClearPaint(wiper, skillAudio));
                        };

                        break;

                    case 8:

                        _isCoolTime = false;

                        // Hides the count display. Each click breaks the first entry of
                        // CorsorCntroller.getBreakObjList with argument 4 and never calls SetCnt,
                        // so the count is not lowered.
                        transform.FindChild("CaptureCnt").gameObject.SetActive(false);

                        _clickEvent = () =>
                        {
                            if (CorsorCntroller.getBreakObjList.Count > 0)
                            {
                                CorsorCntroller.getBreakObjList[0].GetComponent<ObjectManager>().BreakObject(4);
                            }
                        };

                        break;

                    case 9:

                        _isCoolTime = false;

                        // The effect is created under the Time object with its label set to power
                        // plus the seconds suffix; each click replays its animation.
                        Transform time = CommonUtil.Instance.SetChild(GameObject.Find("Time"),
                            Resources.Load<GameObject>("Prefab/UI/Main/Skill/PlusTime"), null, true);

                        time.FindChild("PlusTImeText").GetComponent<Text>().text = _typeData.power.ToString() + "秒";
                        var anime = time.GetComponent<Animator>();

                        _clickEvent = () =>
                        {
                            StartCoroutine(PlusTime(anime, skillAudio));
                        };

                        break;

                    case 10:

                        // Types 10 and 11 get three uses and no cooldown.
                        _captureCnt = _maxCaptureCnt = 3;
                        _isCoolTime = false;

                        // Magnet net sprites are cached under the item's graphics name, which
                        // SetNet later passes to the net.
                        if (CommonUtil.IsEmpty(NetController._skillSprites, _itemData.graphics))
                        {
                            StartCoroutine(new LoadAssetBundle().LoadSetSprite(CommonConst.ASSET_BUNDLE_NAMES["SUPPORT_ITEM"], _itemData.graphics, (images) =>
                            {
                                NetController._skillSprites.Add(_itemData.graphics, images);
                            }));
                        }

                        _clickEvent = () =>
                        {
                            var audioName = skillAudio;
                            SetNet(_itemData.graphics, 0, NetController._NET_ACTION.MAGNET, "SE_net_shoot", audioName);
                        };

                        break;

                    case 11:

                        _captureCnt = _maxCaptureCnt = 3;
                        _isCoolTime = false;

                        var smoke = CommonUtil.Instance.SetChild(GameObject.Find("Particles"),
                            Resources.Load<GameObject>("Prefab/UI/Main/Skill/smoke"), null, true).GetComponent<ParticleSystem>();

                        _clickEvent = () =>
                        {
                            StartCoroutine(AllStop(smoke, skillAudio));
                        };

                        break;
                }

                // Every skill slot swaps into the centre on its first click and fires on later
                // clicks.
                btn.onClick.AddListener(() =>
                {
                    ChangeSlot(btn.transform);
                });
            }

            CommonUtil.Instance.SetNumTexture(_cnt1, _cnt2, _captureCnt);
        }

        /// <summary>
        /// Each step lowers the fill and, while it is above zero, waits 0.01 seconds and starts
        /// itself again as a new coroutine. At zero the count is restored to the max, the overlay
        /// is hidden and the button is re-enabled unless the shield is active in the hierarchy.
        /// Outside the tutorial with _isCoolTime false nothing decreases and the chain ends.
        /// </summary>
        public IEnumerator drowCoolTime()
        {

            // While the game is stopped this waits one frame and then carries on.
            if (MainManager._isGameStop)
            {
                yield return null;
            }

            if (MainManager.GetMainManager()._getTutorialManager.enabled || _isCoolTime)
            {
                _coolTimeImg.fillAmount -= 1.0f / _recoveryTime * GameManager.Instance.getRealDeltaTime;

                if (_coolTimeImg.fillAmount <= 0)
                {
                    CommonUtil.Instance.SetNumTexture(_cnt1, _cnt2, _maxCaptureCnt);
                    _captureCnt = _maxCaptureCnt;
                    _coolTimeImg.fillAmount = 1;
                    _coolTimeImg.gameObject.SetActive(false);
                    gameObject.GetComponent<Button>().interactable = !MainManager.GetMainManager()._getShield.activeInHierarchy;
                    yield break;
                }

                yield return new WaitForSeconds(0.01f);
                StartCoroutine(drowCoolTime());
            }
        }

        /// <summary>
        /// Shows the seconds left modulo 60, then either ends the skill at zero or decrements and
        /// restarts itself through fnc after one second. For example, _waitTime 3 shows 03, 02, 01,
        /// 00 across three seconds and ends on the fourth call. Clearing fnc at the end lets
        /// SetSkillTime start a new countdown.
        /// </summary>
        IEnumerator SkillTimeCnt()
        {
            _skillCountText.text = string.Format("{0:00}秒", Mathf.FloorToInt(_waitTime % 60));

            if (_waitTime == 0)
            {
                _skillCountText.gameObject.SetActive(false);
                _skillActivate.SetActive(false);
                // With no callback set, the shared counter is left unchanged.
                if(_skillcallback != null) {
                    if(_skillWaitTime.ContainsKey(_typeData.type) && _skillWaitTime[_typeData.type] > 1) {
                        _skillWaitTime[_typeData.type]--;
                    } else {
                        _skillcallback();
                        _skillWaitTime.Remove(_typeData.type);
                    }
                }
                fnc = null;
                yield break;
            }

            _waitTime--;

            yield return new WaitForSeconds(1f);
            StartCoroutine(fnc());
        }

        /// <summary>
        /// Skill coroutines call this before their effect. At exactly zero the button is disabled
        /// and the cooldown starts.
        /// </summary>
        public void SetCnt()
        {
            _captureCnt--;
            CommonUtil.Instance.SetNumTexture(_cnt1, _cnt2, _captureCnt);

            if (_captureCnt == 0)
            {

                gameObject.GetComponent<Button>().interactable = false;
                _coolTimeImg.gameObject.SetActive(true);
                StartCoroutine(drowCoolTime());
            }
        }

        /// <summary>
        ///   網を射出
        /// </summary>

        public void SetNet(string netImgName = null, float addScale = 0, NetController._NET_ACTION actionCategory = NetController._NET_ACTION.NORMAL, string audioPath = "SE_net_shoot", string capturePath = "SE_net_shoot", CursorInfo cursorInfo = null)
        {
            // Does nothing when no uses remain.
            if (_captureCnt > 0)
            {
                AudioManager.Instance.Play(audioPath);
                Transform net = CommonUtil.Instance.SetChild(MainManager.GetMainManager()._getMapView.gameObject, _net, null, true);
                // Negating the map view's offset keeps the net at the same place relative to the
                // screen wherever the map has moved, then moves it 1200 units lower.
                net.localPosition = new Vector2(-MainManager.GetMainManager()._getMapView.localPosition.x, -MainManager.GetMainManager()._getMapView.localPosition.y - 1200f);

                // For example, scale (1,1,1) with addScale 0.5 becomes (1.5,1.5,2).
                net.localScale += new Vector3(addScale, addScale, net.localScale.z);

                var netController = net.GetComponent<NetController>();
                netController._setActionCategory = actionCategory;
                netController._setCaptureAudioPath = capturePath;
                netController._setSkillWaitTime = _typeData.power;
                netController._setFillValue = MainManager.GetMainManager()._getGauge.fillAmount;

                // A single net loads its skin through the coroutine and uses one count. Formation
                // nets pass a cursor, set the image directly and leave counting to ExeFormation,
                // so a formation costs one use however many nets it fires.
                if (cursorInfo == null)
                {
                    StartCoroutine(netController.setSkinImg(netImgName));
                    SetCnt();
                }
                else
                {
                    netController.setImg(netImgName);
                    netController._setCorsorPos = cursorInfo.pos;
                }
            }
        }

        /// <summary>
        /// Stops all characters for power seconds. If an activation of this type is already
        /// counted, only the timer is extended; otherwise the counter starts at 1, characters stop
        /// and the release callback is set.
        /// </summary>
        IEnumerator AllStop(ParticleSystem particle, string audioName)
        {
            AudioManager.Instance.Play(audioName);
            particle.Play();
            SetCnt();

            SetSkillTime(Convert.ToInt32(_typeData.power));

            if (_skillWaitTime.ContainsKey(_typeData.type))
                yield break;

            _skillWaitTime[_typeData.type] = _skillWaitTime.ContainsKey(_typeData.type) ? _skillWaitTime[_typeData.type] + 1 : 1;
            CharaManager.GetIsAllStop = true;
            _skillcallback = () =>
            {
                CharaManager.GetIsAllStop = false;
            };
        }

        /// <summary>
        /// Plays the particle and extends this slot's timer by time. The callback undoes the
        /// percentage and stops the particle when the timer ends.
        /// </summary>
        IEnumerator SpeedDown(ParticleSystem particle, string audioName, float percent, float time)
        {
            SetCnt();
            particle.Play();
            AudioManager.Instance.Play(audioName);

            bool isRunning = fnc != null;
            SetSkillTime(Convert.ToInt32(time));

            // The speed change is applied only when this slot's timer is not already running,
            // so each edit is paired with the single reset when that timer ends.
            if (!isRunning)
                CharaManager.CharaSpeedEditPercent(percent);
            _skillcallback = () =>
            {
                CharaManager.CharaSpeedResetPercent(percent);
                particle.Stop();
            };
            yield break;
        }

        /// <summary>
        /// Fires one net per formation cursor at its offset with the net slot's graphics and voice,
        /// then uses one count. With an empty list only the count is lowered.
        /// </summary>
        void ExeFormation()
        {
            foreach (var node in cursorInfoList)
            {
                SetNet(_netData.graphics, 0, NetController._NET_ACTION.NORMAL, "SE_net_shoot", _netData.voice, node);
            }
            SetCnt();
        }

        /// <summary>
        /// Sets the static gauge-max flag and shows a full gauge for power seconds; the callback
        /// empties, hides and unflags it. The type 2 click raises the shared counter before this
        /// runs.
        /// </summary>
        IEnumerator ChargeGaugeMax()
        {
            AudioManager.Instance.Play("SE_shoot_max");
            SetCnt();

            SetSkillTime(Convert.ToInt32(_typeData.power));

            MainManager._accessGaugeMaxFlg = true;

            MainManager.GetMainManager()._getGauge.transform.parent.gameObject.SetActive(true);

            MainManager.GetMainManager()._getGauge.fillAmount = 1.0f;

            _skillcallback = () =>
            {
                MainManager.GetMainManager()._getGauge.fillAmount = 0;
                MainManager._accessGaugeMaxFlg = false;
                MainManager.GetMainManager()._getGauge.transform.parent.gameObject.SetActive(false);
            };
            yield break;
        }

        /// <summary>
        /// Replays the animation and hands power to MainManager._incrementTimer, with no timer or
        /// callback.
        /// </summary>
        IEnumerator PlusTime(Animator anime, string audioName)
        {
            AudioManager.Instance.Play(audioName);
            anime.GetComponent<Animator>().Rebind();

            SetCnt();

            MainManager._incrementTimer = _typeData.power;
            yield break;
        }

        /// <summary>
        /// Clears the paint and resets HP through MainManager, then stops the wiper one second
        /// later.
        /// </summary>
        IEnumerator ClearPaint(ParticleSystem wiper, string audioName)
        {
            AudioManager.Instance.Play(audioName);
            wiper.Play();

            SetCnt();

            MainManager.GetMainManager().ClearPaint();
            MainManager.GetMainManager().InitHp();

            yield return new WaitForSeconds(1f);

            wiper.Stop();
        }

        #endregion

        #region ClickSlotEvent

        /// <summary>
        /// On the active slot a click runs _clickEvent. Otherwise this slot runs its select action,
        /// the centre runs its deselect action, the active flags swap, and the two buttons exchange
        /// position, scale and colours, including the Icon child and every CaptureCnt digit. This
        /// button then becomes _centerObj.
        /// </summary>
        void ChangeSlot(Transform btn)
        {
            if (_isActive)
            {
                if (_clickEvent != null)
                {
                    _clickEvent();
                }
            }
            else
            {
                if (_selectFncs != null)
                {
                    _selectFncs();
                }

                if (_centerObj.GetComponent<CaptureActionController>()._deSelectFncs != null)
                {
                    _centerObj.GetComponent<CaptureActionController>()._deSelectFncs();
                }

                // _isActive was false, so this slot becomes active and the old centre inactive.
                _isActive = !_isActive;
                _centerObj.GetComponent<CaptureActionController>()._isActive = !_isActive;

                // The centre's values are saved before they are overwritten, so the clicked button
                // can take them.
                var preScale = _centerObj.localScale;
                var prePosition = _centerObj.localPosition;

                _centerObj.localScale = btn.localScale;
                _centerObj.localPosition = btn.localPosition;

                // Only the base Image colour is saved: the centre's Icon and digits take the
                // clicked button's base colour, and the clicked button's Icon and digits take the
                // centre's saved colour.
                var color = _centerObj.GetComponent<Image>().color;

                _centerObj.GetComponent<Image>().color = btn.GetComponent<Image>().color;
                _centerObj.FindChild("Icon").GetComponent<Image>().color = btn.GetComponent<Image>().color;

                foreach (Transform node in _centerObj.FindChild("CaptureCnt"))
                {
                    node.GetComponent<Image>().color = btn.GetComponent<Image>().color;
                }

                btn.GetComponent<Image>().color = color;
                btn.FindChild("Icon").GetComponent<Image>().color = color;

                foreach (Transform node in btn.FindChild("CaptureCnt"))
                {
                    node.GetComponent<Image>().color = color;
                }

                btn.localPosition = prePosition;
                btn.localScale = preScale;

                _centerObj = btn;
            }
        }

        /// <summary>
        /// Adds seconds to the countdown and starts SkillTimeCnt only when none is running, showing
        /// the marker and label. For example, calling with 10 while 4 seconds remain leaves one
        /// coroutine running for 14 more seconds.
        /// </summary>
        void SetSkillTime(int time)
        {

            _waitTime += time;

            if (fnc == null)
            {
                fnc = SkillTimeCnt;
                StartCoroutine(fnc());
                _skillActivate.SetActive(true);
                _skillCountText.gameObject.SetActive(true);
            }
        }
        #endregion
    }
}
