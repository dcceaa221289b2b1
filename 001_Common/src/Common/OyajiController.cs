/*
 * Controls an oyaji character: caches master rows and loads its sprites from a before or after
 * bundle together with its voices. The character then wanders, reacts to touch and can be
 * captured. OyajiImgLoad must run before CharaSetting, which ignores ids it has not cached. Update
 * waits for the sprite array, honours the global stop flag, clamps the position and runs a small
 * timer machine: ACTION lasts 2 s, WALKING lasts the random walk limit and STOP lasts 0.5 s.
 * Trigger contacts are passed on to a single static callback.
 */
using System.Collections.Generic;
using UnityEngine;
using Scene;
using UnityEngine.UI;
using Common.DataAccess;
using System;
using Common;

/// <summary>
/// おやじクラス
/// </summary>
namespace Common
{
    public class OyajiController : CharaManager
    {
        #region おやじ情報キャッシュ
        /// <summary>
        /// Keyed by master id and shared by every oyaji; a repeated id overwrites the earlier row.
        /// </summary>
        private static Dictionary<int, OyajiParam> _oyajiDataList = new Dictionary<int, OyajiParam>();
        #endregion

        #region おやじ情報
        private OyajiParam _oyajiData;
        #endregion

        #region プロパティ
        /// <summary>アクションタイムカウント値</summary>
        private float _actionTime = default(float);
        #endregion

        #region コールバック
        /// <summary>
        /// Static, so one handler serves every oyaji, and each assignment replaces the previous
        /// handler.
        /// </summary>
        public static System.Action<Collider2D> coliderCallback = null;
        #endregion

        #region 間接プロパティ
        /// <summary>おやじデータ情報</summary>
        public OyajiParam _getOyajiData { get { return _oyajiData; } }
        #endregion

        #region メソッド(オーバーライド)
        protected override void Awake()
        {
            // 基底クラスのAwake()メソッド呼び出し
            base.Awake();
        }

        /// <summary>
        /// 毎フレーム呼ばれて値を更新する
        /// </summary>
        protected override void Update()
        {
            // Nothing runs, timers included, until the shared dictionary holds a non-empty array
            // for this oyaji's graphics.
            if (!_spritesArry.ContainsKey(_oyajiData.graphics) || _spritesArry[_oyajiData.graphics].Length <= 0 || _spritesArry[_oyajiData.graphics] == null)
            {
                return;
            }

            // While the global stop is set, only a captured oyaji keeps updating.
            if (_isAllStop)
            {
                if (_charaState != _CHARA_STATE.CAPTURED)
                {
                    _rigidBody2d.velocity = Vector2.zero;
                    return;
                }
            }

            // 基底クラスにあるUpdateを実行
            base.Update();

            // 移動範囲外に行ってしまうと進行方向逆に移動
            _chara.localPosition = new Vector2(Mathf.Clamp(transform.localPosition.x, -_maxAreaRange.x, _maxAreaRange.x), Mathf.Clamp(transform.localPosition.y, -_maxAreaRange.y, _maxAreaRange.y));
            if (Mathf.Abs(transform.localPosition.x) == _maxAreaRange.x || Mathf.Abs(transform.localPosition.y) == _maxAreaRange.y)
            {
                ChangeRotation();
            }

            switch (_charaState)
            {
                case _CHARA_STATE.WALKING:
                    _walktime += Time.deltaTime;
                    break;
                case _CHARA_STATE.STOP:
                    _standbyTime += Time.deltaTime;
                    break;
                case _CHARA_STATE.CAPTURED:
                    break;
                case _CHARA_STATE.ACTION:
                    _actionTime += Time.deltaTime;
                    break;
            }

            // After 2 s in ACTION the oyaji walks again with a fresh heading; all three timers are
            // zeroed so the walk and standby checks below start over.
            if (_actionTime >= 2.0f)
            {
                ChangeAction(_CHARA_STATE.WALKING);
                _rigidBody2d.velocity = _rota * (_speed * (1.0f + speedPercent));
                ChangeRotation();
                _actionTime = 0.0f;
                _walktime = 0.0f;
                _standbyTime = 0.0f;
            }

            // 一定時間たつと止まる
            if (_walktime >= _rotateTime)
            {
                // Switches to STOP, where _standbyTime grows toward the 0.5 s restart below.
                CharaStop();
                _walktime = 0.0f;
            }

            if (_standbyTime >= 0.5f)
            {
                ChangeAction(_CHARA_STATE.WALKING);
                _rigidBody2d.velocity = _rota * (_speed * (1.0f + speedPercent));
                ChangeRotation();
                _standbyTime = 0.0f;
            }
            else if (_time >= 0.3f)
            {
                // Every state, ACTION included, toggles between its base index and the next, for
                // example 4 and 5 during a touch action.
                motionIdx += (_swich) ? -1 : 1;
                _charaImg.sprite = _spritesArry[_oyajiData.graphics][motionIdx];
                _swich = !_swich;
                _time = 0.0f;
            }
        }

        /// <summary>
        /// 指定のコライダー内に入っているかを判定する
        /// </summary>
        /// <param name="collider">ぶつかった相手</param>
        protected void OnTriggerEnter2D(Collider2D collider)
        {
            // コライダーにぶつかれば、コールバック関数を呼び出す
            if (coliderCallback != null)
            {
                // Passes on the collider that entered this oyaji's trigger.
                coliderCallback(collider);
            }
        }
        #endregion

        #region メソッド(イベント)
        /// <summary>
        /// おやじ画像ロード
        /// </summary>
        public static void OyajiImgLoad(string[] oyajiIds)
        {
            // おやじ情報格納用リスト
            List<string> beforeOyajiIdsLst = new List<string>();
            List<string> afterOyajiIdsLst = new List<string>();
            List<string> voiceIdsLst = new List<string>();

            foreach (string id in oyajiIds)
            {
                // おやじIDの登録
                OyajiParam oyajiData = GameDataModule.Find(GameDataModule.GetData<OyajiParam>(CommonConst.MASTER_RES_DATA[6]), local => local.id == Convert.ToInt32(id));
                _oyajiDataList[oyajiData.id] = oyajiData;

                // おやじが進化前か進化後かで分ける
                int chkOyajiFavoritFlg = oyajiData.favoriteId1 + oyajiData.favoriteId2 + oyajiData.favoriteId3 + oyajiData.favoriteId4 + oyajiData.favoriteId5;

                // A favourite-id sum of exactly -5, as with five values of -1, files the graphics
                // under OYAJI_AFTER; any other sum files them under OYAJI_BEFORE.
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
            CommonUtil.Instance.GetAssetSprites(CommonConst.ASSET_BUNDLE_NAMES["OYAJI_BEFORE"], beforeOyajiIdsLst.ToArray(), _spritesArry);
            CommonUtil.Instance.GetAssetSprites(CommonConst.ASSET_BUNDLE_NAMES["OYAJI_AFTER"], afterOyajiIdsLst.ToArray(), _spritesArry);
            // Voices are gathered for every id, whichever bundle its graphics went to.
            AudioManager.Instance.VoiceListLoading(voiceIdsLst.ToArray());
        }
        #endregion

        #region メソッド(パブリック)
        /// <summary>
        /// キャラの設定
        /// </summary>
        /// <param name="oyajiId">おやじID</param>
        /// <param name="width">移動範囲X</param>
        /// <param name="height">移動範囲Y</param>
        /// <param name="favoritArray">お気に入りフラグ</param>
        public void CharaSetting(int oyajiId, float width, float height, bool[] favoritArray = null)
        {
            // An id that OyajiImgLoad has not cached leaves this oyaji unconfigured.
            if (!_oyajiDataList.ContainsKey(oyajiId))
            {
                return;
            }

            // おやじ情報の格納
            _oyajiData = _oyajiDataList[oyajiId];

            // Sets the random start position and the clamping bounds from the given size.
            base.CharaSetting(width, height);

            // Must be set before setFirstImg starts, because that coroutine polls on _imgKey.
            _imgKey = _oyajiData.graphics;

            // おやじの移動速度
            _speed = _oyajiData.speed;

            // 音声の再生
            StartCoroutine(AudioManager.Instance.VoiceSet(CommonConst.ASSET_BUNDLE_NAMES["OYAJI_VOICE"], _oyajiData.voice, this.gameObject, 1.0f));

            // 初期画像セット
            StartCoroutine(setFirstImg());
        }

        /// <summary>
        /// 全てのおやじを停止させる
        /// </summary>
        public override void CharaStop()
        {
            base.CharaStop();
        }

        /// <summary>
        /// 画面をタッチしたときの動作
        /// </summary>
        public void CharaTouchAction()
        {
            // Update counts this ACTION for 2 s and then returns the oyaji to walking.
            _rigidBody2d.velocity = Vector2.zero;
            ChangeAction(_CHARA_STATE.ACTION);
        }

        /// <summary>
        /// おやじ捕獲
        /// </summary>
        /// <returns>おやじデータマスター</returns>
        public OyajiParam OyajiCapture()
        {
            // Capture stops movement and shows frame 6; the master row goes back to the caller.
            CharaCapture();
            return _oyajiData;
        }
        #endregion
    }
}
