/*
 * Runs one skill or net button on the main game UI. itemInfoSetting sets the button up by kind
 * (net, oyaji or support item) and wires its click listeners, plus the select and deselect
 * callbacks that change the shared cursor. Each use goes through SetCnt, which lowers the
 * remaining count and raises the reset flag once the count reaches zero. drowCoolTime runs every
 * frame from Update and refills the count after the cool-time mask drains, unless the skill turned
 * cool time off. Update also steps some particle effects by hand while the time scale is zero, and
 * the static fields share the net prefab and net data across every instance.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Common;
using Common.DataAccess;
using Scene;
public class CaptureActionController : MonoBehaviour
{
    #region Member
    /// <summary>
    /// リセットフラグ
    /// </summary>
    private bool _resetFlg = false;

    /// <summary>
    /// Netの残り回数
    /// </summary>
    private int _maxCaptureCnt = 1;
    /// <summary>
    /// Remaining uses. It is copied from _maxCaptureCnt in itemInfoSetting and again when the cool
    /// time ends, and SetNet fires only while it is above zero.
    /// </summary>
    private int _captureCnt = 1;

    /// <summary>
    /// クールタイムを据わらせるかどうか
    /// </summary>
    private bool _isCoolTime = true;

    /// <summary>
    /// セレクト中か
    /// </summary>
    private bool _isSelect = true;
    public bool _getisSelect
    {
        get { return _isSelect; }
    }

    /// <summary>
    /// 掃除用のオブジェクト
    /// </summary>
    private GameObject _wiper;

    /// <summary>
    /// CaptureCntオブジェクト
    /// </summary>
    private GameObject _cnt;

    /// <summary>
    /// クールタイムマスクオブジェクト
    /// </summary>
    private GameObject _coolTime;

    /// <summary>
    /// スキル設定後、対象スキルの情報
    /// </summary>
    private typeMaster _typeData = new typeMaster();
    private ItemMaster _itemData = new ItemMaster();
    private OyajiParam _oyajiData = new OyajiParam();
    /// <summary>
    /// Static, so every instance shares it. Type 1 clicks and ExeFormation read its graphics and
    /// voice at click time, so they use whatever net a type 0 setup on any instance loaded last.
    /// </summary>
    private static netMaster _netData = new netMaster();

    private RectTransform _cursorImgSize;
    private Image _cursor;
    private Image _cnt1;
    private Image _cnt2;
    private Image _coolTimeImg;
    private Animator _cursorAnime;

    /// <summary>
    /// Static guard so the net prefab is loaded from Resources only once, by the first Start that
    /// runs, into the shared _net.
    /// </summary>
    private static bool _isPrefabMake = false;
    private static GameObject _net = null;
    private MainManager _main;

    /// <summary>
    /// コールバックの引数と戻り値の定義
    /// </summary>
    public delegate void _callbackFnc();

    public delegate void _selectFnc();

    private _selectFnc _selectFncs;

    private _selectFnc _deSelectFncs;

    /// <summary>
    /// These stay null unless itemInfoSetting added select behaviour, which only typeMaster types 1
    /// and 3 do.
    /// </summary>
    public _selectFnc _getSelectFncs
    {
        get { return _selectFncs; }
    }

    public _selectFnc _getDeSelectFncs
    {
        get { return _deSelectFncs; }
    }

    /// <summary>
    /// Must be set before itemInfoSetting, which copies it into _captureCnt; types 10 and 11
    /// overwrite it with 3.
    /// </summary>
    public int _setMaxNetCnt
    {
        set { _maxCaptureCnt = value; }
    }

    /// <summary>
    /// Holds one extra preview cursor for the formation skill and its fixed local offset from the
    /// main cursor object.
    /// </summary>
    class CursorInfo
    {
        public Transform cursor;
        public Vector2 pos;

        public CursorInfo(Vector2 pos)
        {
            this.pos = pos;
        }
    }

    private List<CursorInfo> cursorInfoList = new List<CursorInfo>();

    #endregion

    /// <summary>
    /// Looks up the CaptureCnt (Cnt_1, Cnt_2) and CoolTimeMask children and the main manager's
    /// CursorImg; if a child name is missing, FindChild returns null and the chained call throws.
    /// </summary>
    void Awake()
    {
        _cnt = this.transform.FindChild("CaptureCnt").gameObject;
        _cnt1 = _cnt.transform.FindChild("Cnt_1").GetComponent<Image>();
        _cnt2 = _cnt.transform.FindChild("Cnt_2").GetComponent<Image>();
        _coolTime = this.transform.FindChild("CoolTimeMask").gameObject;
        _coolTimeImg = _coolTime.GetComponent<Image>();
        _main = MainManager.GetMainManager();
        _wiper = _main._getWiperObj;
        _cursor = MainManager.GetMainManager()._getCursorObj.transform.FindChild("CursorImg").GetComponent<Image>();
        _cursorImgSize = _cursor.gameObject.GetComponent<RectTransform>();
        _cursorAnime = _cursor.gameObject.GetComponent<Animator>();
    }
    void Start()
    {
        // The mask starts full, so drowCoolTime drains it from 1 down to 0.
        _coolTimeImg.fillAmount = 1;

        if(!_isPrefabMake)
        {
            _isPrefabMake = true;
            _net = Resources.Load<GameObject>("Prefab/UI/Main/Net");
        }
    }
    void Update()
    {
        // While the time scale is zero, time-scaled particles would freeze, so they are advanced
        // with unscaled time (with children, without restart) for as long as their play flags are
        // set.
        if (Time.timeScale == 0 && _main._getWiperPlayFlg)
        {
            _main._getCleanEffect.Simulate(Time.unscaledDeltaTime, true, false);
            _main._getWiperEffect.Simulate(Time.unscaledDeltaTime, true, false);
        }

        if (Time.timeScale == 0 && _main._getSmokePlayFlg)
        {
            _main._getSmokeEffect.Simulate(Time.unscaledDeltaTime, true, false);
        }

        if (Time.timeScale == 0 && _main._getSpeedDownPlayFlg)
        {
            _main._getSpeedDownEffect.Simulate(Time.unscaledDeltaTime, true, false);
        }

        drowCoolTime();
    }

    /// <summary>
    /// スキル内容設置
    /// </summary>
    public void itemInfoSetting(int settingId, int type)
    {
        int? skillId = null;                    //タイプマスタ参照用
        string skillAudio = null;               //スキルのサウンドファイル

        // Fills the count from the maximum, so _setMaxNetCnt has to come first.
        _captureCnt = _maxCaptureCnt;
        Button btn = gameObject.GetComponent<Button>();

        // Type 0 reads netMaster, 1 reads OyajiParam and 2 reads ItemMaster. Only 1 and 2 set
        // skillId, which picks the typeMaster effect below; other values leave it null, so only
        // the count is drawn.
        switch (type)
        {
            case 0:
                {
                    _netData = GameDataModule.GetData<netMaster>(CommonConst.MASTER_RES_DATA[15])
                                                                   .Find(localData => localData.id == settingId);
                    NetController._changeImgName = _netData.graphics;

                    // Loads the net sprites only if NetController._skillSprites has nothing under
                    // this graphics name; the callback caches them and puts the first sprite on
                    // the shoot button.
                    if(CommonUtil.IsEmpty(NetController._skillSprites, _netData.graphics))
                    {
                        StartCoroutine(new LoadAssetBundle().LoadSetSprite(CommonConst.ASSET_BUNDLE_NAMES["NET"], _netData.graphics, (images) =>
                        {
                            NetController._skillSprites.Add(_netData.graphics, images);
                            MainManager.GetMainManager()._getBtnNetShootImage.sprite = images[0];
                        }));
                    }

                    // The listener reads the static _netData when clicked, not when set up, so a
                    // later type 0 setup on another instance changes what this button fires.
                    btn.onClick.AddListener(() =>
                    {
                        string voice = _netData.voice;
                        SetNet(_netData.graphics, 0, NetController._NET_ACTION.NORMAL, "SE_net_shoot", voice);
                    });

                    CommonUtil.Instance.SetNumTexture(_cnt1, _cnt2, _captureCnt);
                }
                break;

            case 1:
                {
                    int setOyajiId = settingId;
                    _oyajiData = GameDataModule.GetData<OyajiParam>(CommonConst.MASTER_RES_DATA[6])
                                .Find(localData => localData.id == setOyajiId);

                    // The oyaji's typeId is the typeMaster id of its skill; no voice is taken, so
                    // skillAudio stays null for oyaji skills.
                    skillId = _oyajiData.typeId;

                    StartCoroutine(CommonUtil.Instance.waitLoadingImg(
                                                                      _oyajiData.graphicsEvolve,
                                                                      btn.transform.FindChild("Icon").GetComponent<Image>(),
                                                                      MainManager.GetMainManager()._getOyajiImgPool)
                                                                      );
                }
                break;

            case 2:
                {
                    int setItemId = settingId;
                    _itemData = GameDataModule.GetData<ItemMaster>(CommonConst.MASTER_RES_DATA[2])
                                                           .Find(localData => localData.id == setItemId);
                    
                    skillId = _itemData.type;
                    skillAudio = _itemData.voice;

                    StartCoroutine(new LoadAssetBundle().LoadResources(CommonConst.ASSET_BUNDLE_NAMES["SUPPORT_ITEM_SINGLE"],
                                        _itemData.graphics, (image) =>
                                        {
                                            btn.transform.FindChild("Icon").GetComponent<Image>().sprite = image;
                                        }));

                    btn.onClick.AddListener(() =>
                    {
                        // Only records the used item id; the effect itself comes from the
                        // typeMaster listener added below.
                        MainManager._setUsedItemId = settingId;
                    });
                }
                break;

            default:
                break;
        }

        if (skillId != null)
        {
            _typeData = GameDataModule.GetData<typeMaster>(CommonConst.MASTER_RES_DATA[14])
                                       .Find(localData => localData.id == skillId && skillId != null);

            // The typeMaster type chooses the effect, and power sets its strength, duration or
            // layout depending on the case.
            switch (_typeData.type)
            {
                case 0://おやじ減速
                    {
                        btn.onClick.AddListener(() =>
                        {
                            // Slows every character by power as a percent for 20 (the time
                            // argument).
                            StartCoroutine(SpeedDown(skillAudio, _typeData.power, 20));
                        });
                    }
                    break;

                case 1://ネット範囲拡大
                    {
                        // Select multiplies the cursor size by power and deselect divides it back,
                        // so the two must come in pairs. For example, power 1.5 turns 100x100 into
                        // 150x150, and deselect brings it back to 100x100.
                        _selectFncs += (() =>
                        {
                            _cursorImgSize.sizeDelta = _cursorImgSize.sizeDelta * _typeData.power;
                            _cursorAnime.enabled = true;
                            _cursorAnime.Rebind();
                        });

                        _deSelectFncs += (() =>
                        {
                            _cursorImgSize.sizeDelta = _cursorImgSize.sizeDelta / _typeData.power;
                            _cursorAnime.enabled = false;
                            _cursor.color = new Color(1, 1, 1);
                         
                        });

                        btn.onClick.AddListener(() =>
                        {
                            string voice = _netData.voice;
                            // power is added to the net's x and y scale, so a base scale of 1 with
                            // power 1.5 gives 2.5.
                            SetNet(_netData.graphics, _typeData.power, NetController._NET_ACTION.NORMAL, "SE_net_shoot", voice);
                        });
                    }
                    break;

                case 2://ゲージチャージ最大
                    {
                        btn.onClick.AddListener(() =>
                        {
                            StartCoroutine(ChargeGaugeMax(_typeData.power));
                        });
                    }
                    break;

                case 3://隊列強制整形
                    {
                        // The power, cast to int, picks the layout of extra cursors as offsets
                        // from the cursor object. 1 is ±300 sideways, 2 is ±400 up and down, 3 is
                        // three points at 350, and 4 is a row of four 350 up. Any other value adds
                        // none, so the click fires no nets but ExeFormation still uses a count.
                        switch((int)_typeData.power)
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

                            default:
                                break;
                        }

                        foreach(var cursorInfo in cursorInfoList)
                        {
                            // Each preview cursor is a child of the cursor object and stays hidden
                            // until select shows it.
                            cursorInfo.cursor = CommonUtil.Instance.SetChild(_main._getCursorObj, _main._getPreviewCursor);
                            cursorInfo.cursor.gameObject.SetActive(false);
                            cursorInfo.cursor.localPosition = cursorInfo.pos;
                        }

                        _selectFncs += (() =>
                        {
                            foreach (var cursorInfo in cursorInfoList)
                            {
                                cursorInfo.cursor.gameObject.SetActive(true);
                                cursorInfo.cursor.GetComponent<Animator>().Rebind();
                                // Fades the main cursor to 30% alpha while the previews show;
                                // deselect sets it back to opaque.
                                MainManager.GetMainManager()._getCursorObj.transform.FindChild("CursorImg").GetComponent<Image>().color = new Color(1, 1, 1, 0.3f);
                            }

                        });

                        _deSelectFncs += (() =>
                        {
                            foreach (var cursorInfo in cursorInfoList)
                            {                           
                                cursorInfo.cursor.gameObject.SetActive(false);
                                MainManager.GetMainManager()._getCursorObj.transform.FindChild("CursorImg").GetComponent<Image>().color = new Color(1, 1, 1, 1);
                            }
                        });

                        btn.onClick.AddListener(() => { ExeFormation(); });
                    }
                    break;
                case 4://ドロップゴールドアップ
                    {
                        // Types 4 to 6 are passive: they add no click listener and are marked not
                        // selectable. The bonus is power minus one, so power 1.5 gives a 0.5
                        // bonus.
                        _isSelect = false;
                        MainManager._setBounusGoldPercent = _typeData.power - 1.0f;
                    }
                    break;
                case 5://EXPアップ
                    {
                        _isSelect = false;
                        MainManager._setBounusExpPercent = _typeData.power - 1.0f;
                    }
                    break;
                case 6://経験値、ゴールドアップ
                    {
                        _isSelect = false;
                        MainManager._setBounusGoldPercent = _typeData.power - 1.0f;
                        MainManager._setBounusExpPercent = _typeData.power - 1.0f;
                    }
                    break;
                case 7://ペイントクリーナー
                    {
                        // With cool time off, drowCoolTime keeps the button disabled and the mask
                        // shown once the count hits zero, and never drains the mask, so the skill
                        // does not come back.
                        _isCoolTime = false;
                        btn.onClick.AddListener(() => 
                        { 
                            StartCoroutine(ClearPaint(skillAudio));
                        });
                    }
                    break;
                case 8://爆弾ブロック
                    {
                        _isCoolTime = false;
                        // Hides the counter, and the listener never calls SetCnt, so each click
                        // breaks the first object in CorsorCntroller's list (argument 4) with no
                        // limit on uses.
                        _cnt.SetActive(false);

                        btn.onClick.AddListener(() =>
                        {
                            if(CorsorCntroller.getBreakObjList.Count > 0)
                            {
                                CorsorCntroller.getBreakObjList[0].GetComponent<ObjectManager>().BreakObject(4);
                            }
                        });
                    }
                    break;
                case 9://制限時間延長
                    {
                        _isCoolTime = false;

                        btn.onClick.AddListener(() => { StartCoroutine(PlusTime(skillAudio)); });
                    }
                    break;
                case 10:
                    {
                        // Three uses, with no cool time after they run out.
                        _captureCnt = _maxCaptureCnt = 3;
                        _isCoolTime = false;
                        // Reads _itemData, so this type expects a type 2 (item) setup; its sprites
                        // are cached under the item's graphics name, the same way as nets.
                        if(CommonUtil.IsEmpty(NetController._skillSprites, _itemData.graphics))
                        {
                            StartCoroutine(new LoadAssetBundle().LoadSetSprite(CommonConst.ASSET_BUNDLE_NAMES["SUPPORT_ITEM"],
                            _itemData.graphics, (images) =>
                            {
                                NetController._skillSprites.Add(_itemData.graphics, images);
                            }));
                        }

                        btn.onClick.AddListener(() =>
                        {
                            string capturePath = skillAudio;
                            // The skill voice goes in as the fourth argument, which is the shot
                            // sound, so the capture sound keeps its default of SE_net_shoot.
                            SetNet(_itemData.graphics, 0, NetController._NET_ACTION.MAGNET, capturePath);
                        });
                    }
                    break;
                case 11:
                    {
                        _captureCnt = _maxCaptureCnt = 3;
                        _isCoolTime = false;
                        string audio = skillAudio;

                        btn.onClick.AddListener(() => { StartCoroutine(AllStop(audio)); });
                    }
                    break;

                default:
                    break;

            }
        }
        // Redraws the count, since types 10 and 11 may have changed it above.
        CommonUtil.Instance.SetNumTexture(_cnt1, _cnt2, _captureCnt);
    }

    /// <summary>
    /// クールタイム描画メソッド
    /// </summary>
    public void drowCoolTime()
    {
        //スキル選択後、カウンタが0だったら
        if (_resetFlg)
        {
            // While the reset flag is set, the button is disabled and the mask is shown again
            // every frame.
            GetComponent<Button>().interactable = false;
            _coolTime.SetActive(true);
            //クールタイムを進めるなら
            if (_isCoolTime && !MainManager._isGameStop)
            {
                // The fill drops by 0.1 per real second, so a full cool time takes about 10
                // seconds, and it stands still while MainManager._isGameStop is set.
                _coolTimeImg.fillAmount -= (0.1f) * GameManager.Instance.getRealDeltaTime;

                if (_coolTimeImg.fillAmount <= 0)
                {
                    _resetFlg = false;
                    CommonUtil.Instance.SetNumTexture(_cnt1, _cnt2, _maxCaptureCnt);
                    _captureCnt = _maxCaptureCnt;
                    _coolTime.SetActive(false);
                    _coolTimeImg.fillAmount = 1;
                    // Turns the button back on only if the main manager's shield object is not
                    // active in the hierarchy.
                    GetComponent<Button>().interactable = !MainManager.GetMainManager()._getShield.activeInHierarchy;
                }
            }
        }
    }

    /// <summary>
    /// 残使用回数ダウン
    /// </summary>
    public void SetCnt()
    {
        // There is no lower bound; the reset is triggered only when the count is exactly 0.
        _captureCnt--;
        CommonUtil.Instance.SetNumTexture(_cnt1, _cnt2, _captureCnt);

        //使い切ったら
        if (_captureCnt == 0)
        {
            _resetFlg = true;
        }
    }

    private void SetNet(string netImgName = null, float addScale = 0.0f, 
                        NetController._NET_ACTION actionCategory = NetController._NET_ACTION.NORMAL, string audioPath = "SE_net_shoot", string capturePath = "SE_net_shoot", CursorInfo cursorInfo = null)
    {
        // Does nothing once the uses are gone.
        if(_captureCnt > 0)
        {
            AudioManager.Instance.Play(audioPath);

            var net = CommonUtil.Instance.SetChild(MainManager.GetMainManager()._getMapView, _net);
            // Cancels the map view's own offset, so the net sits 1200 units below the point where
            // the map view's origin would be with no scroll.
            net.localPosition = new Vector2(-MainManager.GetMainManager()._getMapView.transform.localPosition.x, -MainManager.GetMainManager()._getMapView.transform.localPosition.y - 1200);
            net.localScale += new Vector3(addScale, addScale, net.localScale.z);
            net.GetComponent<NetController>()._setActionCategory = actionCategory;
            net.GetComponent<NetController>()._setCaptureAudioPath = capturePath;


            // A normal shot loads its skin by coroutine and uses one count. A formation shot (with
            // cursorInfo) sets the image at once and aims at the cursor's offset, and ExeFormation
            // uses one count for the whole volley.
            if (cursorInfo == null)
            {
                StartCoroutine(net.GetComponent<NetController>().setSkinImg(netImgName));
                //残りネットの数のカウント
                SetCnt();
            }
            else
            {
                net.GetComponent<NetController>().setImg(netImgName);
                net.GetComponent<NetController>()._setCorsorPos = cursorInfo.pos;
            }
        }            
    }
    /// <summary>
    /// おやじスキル（全その場に留まらせる）
    /// </summary>
    /// <param name="audioName"></param>
    /// <returns></returns>
    private IEnumerator AllStop(string audioName)
    {
        AudioManager.Instance.Play(audioName);
        // The smoke play flag lets Update keep the smoke simulating while the time scale is zero.
        MainManager.PlayParticle(_main._getSmokeEffect, (playFlg) => { _main._getSmokePlayFlg = playFlg; });

        SetCnt();

        CharaManager.GetIsAllStop = true;

        // WaitForSeconds uses scaled time, so the 15 seconds of stopping stretch while the game is
        // paused.
        yield return new WaitForSeconds(15);

        CharaManager.GetIsAllStop = false;
    }

    /// <summary>
    /// 減速のパーティクルを出すメソッド
    /// captureActionControllerにあるのは、UIに対して使用するため
    /// </summary>
    /// <returns></returns>
    private IEnumerator SpeedDown(string audioName, float percent, float time)
    {
        SetCnt();

        MainManager.PlayParticle(_main._getSpeedDownEffect, (playFlg) => { _main._getSpeedDownPlayFlg = playFlg; });
        AudioManager.Instance.Play(audioName);

        // Waits a single frame if the effect is already playing; this is not a loop.
        if (_main._getSpeedDownEffect.isPlaying)
        {
            yield return null;
        }
        
        // Every child of the oyaji and mob storage must have a CharaManager, or GetComponent
        // returns null and the call throws.
        for(int childCnt = 0; childCnt < MainManager.GetMainManager()._getOyajiStorage.transform.childCount; childCnt++)
        {
            MainManager.GetMainManager()._getOyajiStorage.transform.GetChild(childCnt).GetComponent<CharaManager>().CharaSpeedEditPercent(percent, time);
        }

        for (int childCnt = 0; childCnt < MainManager.GetMainManager()._getMobStorage.transform.childCount; childCnt++)
        {
            MainManager.GetMainManager()._getMobStorage.transform.GetChild(childCnt).GetComponent<CharaManager>().CharaSpeedEditPercent(percent, time);
        }

    }

    private void ExeFormation()
    {
        foreach (var cursorInfo in cursorInfoList)
        {
            string voice = _netData.voice;
            SetNet(_netData.graphics, 0, NetController._NET_ACTION.NORMAL, "SE_net_shoot", voice, cursorInfo);
        }

        SetCnt();
    }

    private IEnumerator ChargeGaugeMax(float time)
    {
        // Holds the gauge full and flags it as maxed for power seconds, then empties it.
        MainManager._accessGaugeMaxFlg = true;
        Image gauge = _main._getGauge;
        gauge.fillAmount = 1;
        AudioManager.Instance.Play("SE_shoot_max");

        SetCnt();

        yield return new WaitForSeconds(time);

        gauge.fillAmount = 0;
        MainManager._accessGaugeMaxFlg = false;
    }

    private IEnumerator PlusTime(string audioName)
    {
        MainManager.GetMainManager()._getPlusTimeAnime.gameObject.SetActive(true);
        AudioManager.Instance.Play(audioName);
        MainManager.GetMainManager()._getPlusTimeAnime.Rebind();

        SetCnt();

        // Spins frame by frame while the plus-time animator's state reports normalizedTime of 1 or
        // more; the timer bonus is set only after that.
        while (MainManager.GetMainManager()._getPlusTimeAnime.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
        {
            yield return null;
        }
        MainManager._incrementTimer = 30.0f;
    }

    /// <summary>
    /// 消しゴムのエフェクトを管理する関数
    /// </summary>
    /// <param name="audioName"></param>
    /// <returns></returns>
    private IEnumerator ClearPaint(string audioName)
    {
        AudioManager.Instance.Play(audioName);
        SetCnt();

        _wiper.GetComponent<Animator>().Rebind();

        // Both effects report to the wiper flag, so Update keeps simulating the clean and wiper
        // particles while the game is paused.
        MainManager.PlayParticle(_main._getCleanEffect, (playFlg) => { _main._getWiperPlayFlg = playFlg; });
        MainManager.PlayParticle(_main._getWiperEffect, (playFlg) => { _main._getWiperPlayFlg = playFlg; });
      
        _main.GamePause(true);

        // Waits until the wiper animation has run past its end (normalizedTime above 1).
        while (_wiper.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime <= 1.0f)
        {
            yield return null;
        }

        // The paint is cleared, 10 HP restored and the game resumed only after the animation ends.
        _main.ClearPaint();
        MainManager.GetMainManager().ModifyHP(10);
        _main.GamePause(false);

        MainManager.StopParticle(_main._getCleanEffect, (playFlg) => { _main._getWiperPlayFlg = playFlg; });
        MainManager.StopParticle(_main._getWiperEffect, (playFlg) => { _main._getWiperPlayFlg = playFlg; });
    }
}
