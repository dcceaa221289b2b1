/*
 * Drives a mob character: caches its master rows, loads its sprites and voices, then lets it walk,
 * pause, play a throw animation and be captured. MobImgLoad must run before CharaSetting, because
 * CharaSetting ignores ids missing from the static cache, and the first image waits for the
 * sprites that MobImgLoad requested. Each frame, Update adds up walk and standby time. After the
 * random walk limit it stops the mob and lets its PaintBallController throw; after 0.5 s stopped
 * it walks again; otherwise it advances the frame every 0.3 s.
 */
using System.Collections.Generic;
using UnityEngine;
using Scene;
using Common.DataAccess;
using System;

/// <summary>
/// モブクラス
/// </summary>
namespace Common
{
    public class MobController : CharaManager
    {
        #region モブ情報キャッシュ
        /// <summary>
        /// Keyed by master id and shared by all mobs; a repeated id overwrites the earlier row.
        /// </summary>
        private static Dictionary<int, MobuParam> _mobDataList = new Dictionary<int, MobuParam>();
        #endregion

        #region モブ情報
        private MobuParam _mobData = default(MobuParam);
        #endregion

        #region メソッド(オーバーライド)
        /// <summary>
        /// 毎フレーム呼ばれて値を更新する
        /// </summary>
        protected override void Update()
        {
            // While the global stop is set, only captured mobs keep updating; the rest are held
            // still and skip timing and animation.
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
            // Clamping comes first, so a mob pushed past the box sits exactly on the bound, passes
            // this equality test and gets a new random heading.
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
                    break;
            }

            // 一定時間たつと止まる
            if (_walktime >= _rotateTime)
            {
                // After stopping, the PaintBallController on this same object is allowed to throw,
                // and the STOP state then feeds _standbyTime.
                CharaStop();

                // ボール投げ動作許可
                gameObject.GetComponent<Scene.PaintBallController>()._setThrowEnableFlg = true;

                _walktime = 0.0f;
            }

            // After 0.5 s in STOP the mob walks again with a fresh heading; because of the else
            // branch, no frame step happens on that frame.
            if (_standbyTime >= 0.5f)
            {
                ChangeAction(_CHARA_STATE.WALKING);
                _rigidBody2d.velocity = _rota * (_speed * (1.0f + speedPercent));
                ChangeRotation();
                _standbyTime = 0.0f;
            }
            else
            {
                if (_time >= 0.3f)
                {
                    // The throw plays forward through frames 4, 5 and 6, one per 0.3 s tick; the
                    // tick that finds 6 returns the mob to walking, and frame 0 is drawn below.
                    if (_charaState == _CHARA_STATE.ACTION)
                    {
                        if (motionIdx == 6)
                        {
                            motionIdx = 0;
                            _swich = false;
                            ChangeAction(_CHARA_STATE.WALKING);
                            _rigidBody2d.velocity = _rota * (_speed * (1.0f + speedPercent));
                            ChangeRotation();
                        }
                        else
                        {
                            motionIdx++;
                        }
                    }
                    else
                    {
                        // Other states alternate between the base index and the next one: after
                        // ChangeAction sets 2 with _swich false, ticks give 3, 2, 3 and so on.
                        motionIdx += (_swich) ? -1 : 1;
                        _swich = !_swich;
                    }
                    _charaImg.sprite = _spritesArry[_mobData.graphics][motionIdx];
                    _time = 0f;
                }
            }
        }
        #endregion

        #region メソッド(イベント)
        /// <summary>
        /// モブ画像ロード
        /// </summary>
        /// <param name="mobIds"></param>
        public static void MobImgLoad(string[] mobIds)
        {
            List<string> graphicsLst = new List<string>();
            List<string> voiceLst = new List<string>();

            foreach (string id in mobIds)
            {
                // Each id string is parsed with Convert.ToInt32 and matched against the mob master
                // rows.
                MobuParam mobData = GameDataModule.Find(GameDataModule.GetData<MobuParam>(Common.CommonConst.MASTER_RES_DATA[4]), rowData => rowData.id == Convert.ToInt32(id));

                graphicsLst.Add(mobData.graphics);
                voiceLst.Add(mobData.voice);

                _mobDataList[mobData.id] = mobData;
            }

            // モブ画像ロード
            CommonUtil.Instance.GetAssetSprites(Common.CommonConst.ASSET_BUNDLE_NAMES["MOB"], graphicsLst.ToArray(), _spritesArry);
            // Graphics and voice names are handed over in input order, one call each; the sprites
            // land in the shared CharaManager dictionary under the graphics name.
            AudioManager.Instance.VoiceListLoading(Common.CommonConst.ASSET_BUNDLE_NAMES["MOB_VOICE"], voiceLst.ToArray());
        }
        #endregion

        #region メソッド(パブリック)
        /// <summary>
        /// キャラの設定
        /// </summary>
        /// <param name="mobId">モブID</param>
        /// <param name="map">マップ画像情報</param>
        public void CharaSetting(int mobId, RectTransform map)
        {
            // An id that MobImgLoad has not cached leaves this mob unconfigured.
            if (!_mobDataList.ContainsKey(mobId))
            {
                return;
            }

            _mobData = _mobDataList[mobId];
            base.CharaSetting(map.sizeDelta.x, map.sizeDelta.y);

            // Must be set before setFirstImg starts, because that coroutine polls on _imgKey.
            _imgKey = _mobData.graphics;

            // 音声の再生
            StartCoroutine(AudioManager.Instance.VoiceSet(Common.CommonConst.ASSET_BUNDLE_NAMES["MOB_VOICE"], _mobData.voice, this.gameObject, 1.0f));

            // ラテスト発射許可確率
            PaintBallController._setThrowPercent = MainManager._getMissionData.mobAttack;

            // 移動スピード設定
            _speed = 13.0f;

            // 初期画像セット
            StartCoroutine(setFirstImg());

        }

        /// <summary>
        /// モブラテスト動作
        /// </summary>
        public void CharaThrowBall()
        {
            AudioManager.Instance.Play("SE_mob_pitching", false, 0f, 0f);
            StartCoroutine(AudioManager.Instance.PlayCharaSE(_mobData.voice, this.gameObject, 1));
            _rigidBody2d.velocity = Vector2.zero;
            // Zero velocity plus ACTION makes Update play the throw frames, and ChangeRotation
            // leaves the heading alone until they finish.
            ChangeAction(_CHARA_STATE.ACTION);
        }

        /// <summary>
        /// キャラ捕獲
        /// </summary>
        public MobuParam MobCapture()
        {
            _rigidBody2d.velocity = Vector2.zero;
            ChangeAction(_CHARA_STATE.CAPTURED);
            return _mobData;
        }
        #endregion

        #region メソッド(その他)
        /// <summary>
        /// キャラの状態、キャラの画像を切り替える
        /// </summary>
        /// <param name="state">キャラがとる行動</param>
        protected override void ChangeAction(_CHARA_STATE state)
        {
            // Same mapping as the base except that CAPTURED uses frame 7; the sprite is looked up
            // through _mobData.graphics, the same key CharaSetting stored in _imgKey.
            switch (state)
            {
                case _CHARA_STATE.WALKING:
                    motionIdx = 0;
                    _charaState = _CHARA_STATE.WALKING;
                    break;
                case _CHARA_STATE.STOP:
                    motionIdx = 2;
                    _charaState = _CHARA_STATE.STOP;
                    break;
                case _CHARA_STATE.ACTION:
                    motionIdx = 4;
                    _charaState = _CHARA_STATE.ACTION;
                    break;
                case _CHARA_STATE.CAPTURED:
                    motionIdx = 7;
                    _charaState = _CHARA_STATE.CAPTURED;
                    break;
            }
            _charaImg.sprite = _spritesArry[_mobData.graphics][motionIdx];
            _swich = false;
        }
        #endregion
    }
}
