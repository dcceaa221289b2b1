/*
 * Runs a character on the home screen. It loads sprite arrays into its own static pool, sets
 * itself up from master data, shows a speech balloon with an optional voice line on tap and opens
 * the detail popup on a long press. BaseSetting must be called first, because it sets the image
 * key Update waits on, the five lines ShowTweet picks from and the voice key. OyajiPointerDown and
 * OyajiPointerUp bracket a press: Update counts its length each frame and opens the popup past the
 * threshold, and release triggers the tap action only while the popup is closed. ShowTransformBox
 * passes the before and after forms to the transform scene through static fields and starts the
 * scene load.
 */
using UnityEngine;
using UnityEngine.UI;
using Scene;
using System.Collections;
using System.Collections.Generic;
using Common.DataAccess;
using System;

/// <summary>
/// ホーム画面おやじクラス
/// </summary>
public class HomeOyajiController : Common.BaseCharaManager
{
    #region WebAPIで使用するKEY値
    /// <summary>ユーザーID</summary>
    private const string API_KEY_USER_ID = "user_id";

    /// <summary>おやじID</summary>
    private const string API_KEY_OYAJI_ID = "oyaji_id";

    /// <summary>階層</summary>
    private const string API_KEY_HIERARCHY = "hierarchy";
    #endregion

    #region 変数
    /// <summary>吹き出し用画像</summary>
    [SerializeField]
    private GameObject _balloon;

    /// <summary>吹き出し画像</summary>
    [SerializeField]
    private Image _balloonImg;

    /// <summary>テキスト</summary>
    [SerializeField]
    private Text _tweetText;

    /// <summary>おやじ管理クラス情報</summary>
    private Common.DataAccess.OyajiParam _selectOyajiData = default(Common.DataAccess.OyajiParam);

    /// <summary>おやじ画像キー</summary>
    private string _oyajiImgKey = default(string);

    /// <summary>吹き出し用テキスト</summary>
    private string[] _oyajiTweetArry = default(string[]);

    /// <summary>おやじ台詞キー</summary>
    private string _oyajiVoiceKey = default(string);

    /// <summary>おやじ画像プール</summary>
    private static Dictionary<string, Sprite[]> _oyajiImgPool = new Dictionary<string, Sprite[]>();

    /// <summary>長押しフラグ</summary>
    private bool _isPress = default(bool);

    /// <summary>長押し時間</summary>
    private float _pressTime = default(float);
    #endregion

    #region メソッド(オーバーライド)
    /// <summary>
	/// 毎フレーム呼ばれて値を更新する
	/// </summary>
	protected override void Update()
    {
        // Until the pool holds this oyaji's key, neither the press handling nor base.Update runs.
        if (!_oyajiImgPool.ContainsKey(_oyajiImgKey))
        {
            return;
        }

        if (_isPress)
        {
            // Grows by a fixed step each frame rather than by Time.deltaTime, so the 0.3 threshold
            // is crossed after roughly 30 frames at any frame rate.
            _pressTime += 0.01f;

            if (_pressTime > 0.3f)
            {
                // The counter is reset only when the popup opens; while the popup is already open
                // the count keeps rising and nothing else happens.
                if (!HomeManager.Instance._detailPopUp.activeSelf)
                {
                    _pressTime = 0.0f;
                    HomeManager.Instance._detailPopUp.SetActive(true);
                    WindowBase.WindowAppearanceAnim(HomeManager.Instance._detailPopUp, null);
                    HomeManager.UserOyajiData userOyajiData = HomeManager.Instance._userOyajiDataList.Find(localData => localData.oyajiId == _selectOyajiData.id);
                    // The user's five unlock flags are passed in order, together with the master
                    // row.
                    int[] oyajiFavoritArray = new int[] { userOyajiData.favorite1Flag, userOyajiData.favorite2Flag, userOyajiData.favorite3Flag, userOyajiData.favorite4Flag, userOyajiData.favorite5Flag };
                    HomeManager.Instance._detailPopMng.ShowPopup(_selectOyajiData, oyajiFavoritArray, this.gameObject);
                }
            }
        }

        // Runs every frame once images exist, whether or not a press is in progress.
        base.Update();
    }
    #endregion

    #region メソッド(イベント)
    /// <summary>
    /// おやじ画像ロード
    /// </summary>
    /// <param name="oyajiIds">表示するおやじのID値</param>
    public static void OyajiImgLoad(string[] oyajiIds)
    {

        // おやじ情報格納用リスト
        List<string> beforeOyajiIdsLst = new List<string>();
        List<string> afterOyajiIdsLst = new List<string>();
        List<string> voiceIdsLst = new List<string>();

        foreach (string id in oyajiIds)
        {
            // おやじIDの登録
            OyajiParam oyajiData = GameDataModule.Find(GameDataModule.GetData<OyajiParam>(Common.CommonConst.MASTER_RES_DATA[6]), local => local.id == System.Convert.ToInt32(id));

            // おやじが進化前か進化後かで分ける
            int chkOyajiFavoritFlg = oyajiData.favoriteId1 + oyajiData.favoriteId2 + oyajiData.favoriteId3 + oyajiData.favoriteId4 + oyajiData.favoriteId5;

            // A favourite-id sum of exactly -5 sends the graphics to the OYAJI_AFTER bundle; any
            // other sum sends them to OYAJI_BEFORE.
            if (chkOyajiFavoritFlg != -5)
            {
                beforeOyajiIdsLst.Add(oyajiData.graphics);
            }
            else
            {
                afterOyajiIdsLst.Add(oyajiData.graphics);
            }

            voiceIdsLst.Add(oyajiData.voice);
        }

        // おやじ画像ロード
        Common.CommonUtil.Instance.GetAssetSprites(Common.CommonConst.ASSET_BUNDLE_NAMES["OYAJI_BEFORE"], beforeOyajiIdsLst.ToArray(), _oyajiImgPool);
        // Both loads write into _oyajiImgPool, which is separate from the CharaManager dictionary;
        // setFirstImg in this class polls this pool.
        Common.CommonUtil.Instance.GetAssetSprites(Common.CommonConst.ASSET_BUNDLE_NAMES["OYAJI_AFTER"], afterOyajiIdsLst.ToArray(), _oyajiImgPool);
        Common.AudioManager.Instance.VoiceListLoading(voiceIdsLst.ToArray());
    }

    /// <summary>
    /// 初期設定
    /// </summary>
    /// <param name="oyajiId">おやじID</param>
    /// <param name="width">移動範囲X</param>
    /// <param name="height">移動範囲Y</param>
    public void BaseSetting(int oyajiId, float width, float height)
    {
        // おやじの移動可能範囲を設定
        MoveLimitSet(width, height, 0.9f, 0.03f, 3.0f);

        // おやじ管理クラス情報の生成
        _selectOyajiData = GameDataModule.Find(GameDataModule.GetData<OyajiParam>(Common.CommonConst.MASTER_RES_DATA[6]), local => local.id == oyajiId);

        // おやじ画像キーのセット
        _oyajiImgKey = _selectOyajiData.graphics;

        // おやじ発言テキストのセット
        this.transform.localPosition = new Vector3(this.transform.localPosition.x, -5.0f, this.transform.localPosition.z);
        // Indexes 0 to 4 line up with the five favourite flags in ShowTweet, and index 4 is also
        // the line shown when isHate is set.
        _oyajiTweetArry = new string[] { _selectOyajiData.word1, _selectOyajiData.word2, _selectOyajiData.word3, _selectOyajiData.word4, _selectOyajiData.word5 };

        // おやじ台詞の再生を開始する
        if (_selectOyajiData.voice != null && _selectOyajiData.voice != string.Empty)
        {
            // When the master voice is empty, _oyajiVoiceKey stays unset, and ShowTweet then plays
            // no voice.
            _oyajiVoiceKey = _selectOyajiData.voice;
            StartCoroutine(Common.AudioManager.Instance.VoiceSet(Common.CommonConst.ASSET_BUNDLE_NAMES["OYAJI_VOICE"], _oyajiVoiceKey, this.gameObject, 1.0f));
        }

        // おやじの通常画像をセット
        StartCoroutine(setFirstImg());
    }
    #endregion

    #region メソッド(コルーチン)
    /// <summary>
    /// おやじの初期画像セット
    /// </summary>
    protected IEnumerator setFirstImg()
    {
        while (Common.CommonUtil.IsEmpty(_oyajiImgPool, _oyajiImgKey) || _oyajiImgPool[_oyajiImgKey].Length <= 0 || _oyajiImgPool[_oyajiImgKey] == null)
        {
            yield return null;
        }

        // The whole array goes to the base for animation, and frame 0 is shown.
        _charaSpriteArry = _oyajiImgPool[_oyajiImgKey];
        _charaSprite.sprite = _oyajiImgPool[_oyajiImgKey][0];
    }

    /// <summary>
    /// おやじの発言セット
    /// </summary>
    /// <param name="voicePlay">セリフを読むかどうか</param>
    public IEnumerator ShowTweet(bool voicePlay, bool isHate = false, UnityEngine.Events.UnityAction callback = null)
    {
        HomeManager.UserOyajiData userOyajiData = HomeManager.Instance._userOyajiDataList.Find(localData => localData.oyajiId == _selectOyajiData.id);

        List<string> tweetLst = new List<string>();
        // grantFavoCnt sums the user's flags and favoCnt sums the master favourite ids; together
        // these sums decide which lines are available.
        int grantFavoCnt = userOyajiData.favorite1Flag + userOyajiData.favorite2Flag + userOyajiData.favorite3Flag + userOyajiData.favorite4Flag + userOyajiData.favorite5Flag;
        int favoCnt = _selectOyajiData.favoriteId1 + _selectOyajiData.favoriteId2 + _selectOyajiData.favoriteId3 + _selectOyajiData.favoriteId4 + _selectOyajiData.favoriteId5;
        int[] oyajiFavoritFlg = null;

        if (favoCnt == -5)
        {
            oyajiFavoritFlg = new int[] { 1, 1, 1, 1, 1 };
        }
        else if (grantFavoCnt == 5 && favoCnt == 5)
        {
            oyajiFavoritFlg = new int[] { 1, 1, 1, 1, 0 };
        }
        else
        {
            oyajiFavoritFlg = new int[] { userOyajiData.favorite1Flag, userOyajiData.favorite2Flag, userOyajiData.favorite3Flag, userOyajiData.favorite4Flag, userOyajiData.favorite5Flag };
        }

        for (int cnt = 0; cnt < oyajiFavoritFlg.Length; cnt++)
        {
            if (oyajiFavoritFlg[cnt] == 1)
            {
                tweetLst.Add(_oyajiTweetArry[cnt]);
            }
        }

        // With nothing unlocked a normal tap shows no balloon and never calls the callback; the
        // character is returned to walking here.
        if (tweetLst.Count == 0 && !isHate)
        {
            _nowState = Common.CHARA_STATE.WARK;
            yield break;
        }

        // The int Random.Range excludes its upper bound, so any unlocked line can be picked.
        _tweetText.text = (isHate) ? _oyajiTweetArry[4] : tweetLst[UnityEngine.Random.Range(0, tweetLst.Count)];

        int setMsgType = 0;

        // Finds the index of the chosen line to select the voice clip; if two lines have the same
        // text, the later index wins.
        for (int cnt = 0; cnt < _oyajiTweetArry.Length; cnt++)
        {
            if (_oyajiTweetArry[cnt] == _tweetText.text)
            {
                setMsgType = cnt;
            }
        }

        _balloon.SetActive(true);

        // おやじの向きによって吹き出しの向きを変更する
        _balloon.transform.localScale = new Vector3(this.transform.localScale.x, 1.0f, 1.0f);
        // isHate tints the balloon (0.5, 1, 1), otherwise it stays white; the x scale copied just
        // above mirrors the balloon along with the character.
        _balloonImg.color = (isHate) ? new Color(0.5f, 1.0f, 1.0f) : new Color(1.0f, 1.0f, 1.0f);

        // おやじのセリフ音声を再生する
        if (voicePlay && _oyajiVoiceKey != null && _oyajiVoiceKey != string.Empty)
        {
            StartCoroutine(Common.AudioManager.Instance.PlayCharaSE(_oyajiVoiceKey, this.gameObject, setMsgType));
        }

        // The balloon stays up for 1 s, then the state returns to WARK, and the callback runs 0.5
        // s later, 1.5 s after the balloon first appeared.
        yield return new WaitForSeconds(1.0f);

        _balloon.SetActive(false);

        _nowState = Common.CHARA_STATE.WARK;

        yield return new WaitForSeconds(0.5f);

        if (callback != null)
        {
            callback();
        }
    }
    #endregion

    #region メソッド(パブリック)
    /// <summary>
    /// おやじの押下開始
    /// </summary>
    public void OyajiPointerDown()
    {
        _isPress = true;
    }

    /// <summary>
    /// おやじの押下終了
    /// </summary>
    public void OyajiPointerUp()
    {
        _pressTime = 0;
        _isPress = false;

        // A long press that opened the popup leaves it active at release, so the tap action is
        // skipped.
        if (!HomeManager.Instance._detailPopUp.activeSelf)
        {
            CharaTouchAction();
        }
    }

    /// <summary>
    /// 画面をタッチしたときの動作
    /// </summary>
    public void CharaTouchAction()
    {
        // The ACTION state lasts until ShowTweet sets WARK, either after 1 s or at once when no
        // line is unlocked.
        _nowState = Common.CHARA_STATE.ACTION;

        // おやじのセリフを出す
        StartCoroutine(ShowTweet(true));
    }

    public void ShowTransformBox()
    {
        // Looks up the evolved form through afterOyajiId; its row supplies the second image path
        // and name.
        OyajiParam nextState = GameDataModule.Find(GameDataModule.GetData<OyajiParam>(Common.CommonConst.MASTER_RES_DATA[6]), localData => localData.id == _selectOyajiData.afterOyajiId);

        // These statics are filled before the scene load starts, and static fields keep their
        // values across Unity scene loads.
        TransformManager._beforeOyajiPath = _selectOyajiData.graphicsEvolve;
        TransformManager._afterOyajiPath = nextState.graphicsEvolve;
        TransformManager._beforeOyajiName = _selectOyajiData.name;
        TransformManager._afterOyajiName = nextState.name;

        Common.AudioManager.Instance.Pouse(Common.CommonConst.BGM_NAMES["HOME"]);
        // The next scene id is written and saved to PlayerPrefs before the fade load begins.
        PlayerPrefs.SetInt("next_scene", (int)Common.BaseBtnController.SCENES.TRANSFORM);
        PlayerPrefs.Save();
        FadeBase.Instance.FadeInLoadLevel(Common.CommonConst.SCENE_MST[(int)Common.BaseBtnController.SCENES.TRANSFORM], 1.0f);
        FadeBase.Instance.FadeMake();
        FadeBase.Instance.LoadingOn = true;
    }

    /// <summary>
    /// おやじの状態遷移
    /// </summary>
    /// <param name="state">おやじの状態</param>
    public void OyajiStateSet(Common.CHARA_STATE state)
    {
        _nowState = state;
    }

    /// <summary>
    /// バルーン表示
    /// </summary>
    /// <param name="state">表示・非表示フラグ</param>
    public void BalloonSetActive(bool state)
    {
        _balloon.SetActive(state);
    }
    #endregion

    #region メソッド(ライフサイクル)
    /// <summary>
	/// 無効
	/// </summary>
	private void OnDisable()
    {
        // オーディオ情報初期化
        Common.AudioManager.Instance.AudioReset();

        // リソースアンロード
        Resources.UnloadUnusedAssets();

        // おやじ画像プールクリア
        _oyajiImgPool.Clear();
    }
    #endregion
}
