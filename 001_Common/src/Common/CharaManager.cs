/*
 * Gives wandering sprite characters their shared movement, frame and state handling, while
 * subclasses drive the per-frame logic. CharaSetting picks a random start position and a clamping
 * box from the display size and the BoxCollider2D. ChangeRotation picks a random diagonal heading
 * and speed, and ChangeAction maps a state to a frame index in the sprite array stored under
 * _imgKey. Sprite arrays, the speed bonus and the global stop flag are static, so every character
 * of every subclass shares them, and Reset clears them for all at once. setFirstImg polls on
 * _imgKey, so that key has to be set before the coroutine starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 共通 キャラクタマネージャ
/// </summary>
namespace Common
{
    /// <summary>
    /// Awake reads the Rigidbody2D and SpriteRenderer from this object; CharaSetting also reads a
    /// BoxCollider2D, which this attribute does not add.
    /// </summary>
    [RequireComponent(typeof(Rigidbody2D))]
    public abstract class CharaManager : MonoBehaviour
    {
        #region 定数
        /// <summary>marginサイズ</summary>
        private const int MAP_MARGIN = 768;
        #endregion

        #region  プロパティ
        /// <summary>Rigidbody格納先</summary>
        protected Rigidbody2D _rigidBody2d = default(Rigidbody2D);

        /// <summary>移動させるキャラ</summary>
        protected Transform _chara = default(Transform);

        /// <summary>キャラのスプライト</summary>
        protected SpriteRenderer _charaImg = default(SpriteRenderer);

        /// <summary>画像切り替えフラグ</summary>
        protected bool _swich = false;

        /// <summary>キャラ画像配列の添字値</summary>
        protected int motionIdx = default(int);

        /// <summary>画像を取得するキー</summary>
        protected string _imgKey = default(string);

        /// <summary>エリア比率</summary>
        protected float _areaRate = default(float);

        /// <summary>移動速度</summary>
        protected float _speed = default(float);

        /// <summary>移動方向保管用変数</summary>
        protected Vector2 _rota = default(Vector2);

        /// <summary>画像切り替え保管用</summary>
        protected float _time = default(float);

        /// <summary>回転する時間</summary>
        protected float _rotateTime = default(float);

        /// <summary>回転して動く時間</summary>
        protected float _walktime = default(float);

        /// <summary>回転して止まる時間</summary>
        protected float _standbyTime = default(float);

        /// <summary>キャラの状態</summary>
        protected _CHARA_STATE _charaState = _CHARA_STATE.STOP;

        /// <summary>移動可能範囲</summary>
        protected Vector2 _maxAreaRange = Vector2.zero;
        #endregion

        #region 間接プロパティ
        public _CHARA_STATE GetCharaState { get { return _charaState; } }

        /// <summary>
        /// Static, so one assignment freezes or releases every character; subclass Update methods
        /// zero the velocity of any non-captured character while it is true.
        /// </summary>
        public static bool GetIsAllStop { get { return _isAllStop; } set { _isAllStop = value; } }
        #endregion

        #region WebAPI動作判定フラグ
        /// <summary>停止フラグ</summary>
        protected static bool _isAllStop = false;
        #endregion

        #region 静的メンバ
        #region 速度上昇
        /// <summary>速度上昇値格納用</summary>
        protected static float speedPercent = default(float);
        #endregion

        #region 画像格納先
        /// <summary>キャラの画像格納先</summary>
        protected static Dictionary<string, Sprite[]> _spritesArry = new Dictionary<string, Sprite[]>();
        #endregion
        #endregion

        #region メソッド(ライフサイクル)
        /// <summary>初期化</summary>
        protected virtual void Awake()
        {
            // RigidBodyコンポーネントを取得する
            _rigidBody2d = GetComponent<Rigidbody2D>();

            // 自身のTransformを取得しておく
            _chara = this.transform;

            // 画像格納Componentの取得
            _charaImg = _chara.GetComponent<SpriteRenderer>();

            // 回転して動く時間用値
            _rotateTime = Random.Range(1.0f, 5.0f);
        }

        /// <summary> 毎フレーム呼ばれて値を更新する</summary>
        protected virtual void Update()
        {
            // 経過時間を加算していく
            _time += Time.deltaTime;
        }
        #endregion

        #region メソッド(パブリック)
        /// <summary>
        /// キャラの設定
        /// </summary>
        /// <param name="width">表示領域Width</param>
        /// <param name="height">表示領域Height</param>
        public void CharaSetting(float width, float height)
        {
            // The fixed margin comes off both axes first: a width of 1768 leaves a 1000-wide
            // target area.
            float targetAreaWidth = width - MAP_MARGIN;
            float targetAreaHeight = height - MAP_MARGIN;

            // 行動範囲の割合の設定
            Vector2 spSize = transform.GetComponent<BoxCollider2D>().size;
            // The rate is the share of the area left once one sprite size is removed, taken on the
            // tighter axis: a 1000x800 area with a 100x160 collider gives min(0.9, 0.8) = 0.8.
            _areaRate = System.Math.Min((targetAreaWidth - spSize.x) / targetAreaWidth, (targetAreaHeight - spSize.y) / targetAreaHeight);

            // Half extents, because the box is centred on the origin; the example gives (400,
            // 320), the bounds Update clamps localPosition to.
            _maxAreaRange = new Vector2(targetAreaWidth * _areaRate / 2, targetAreaHeight * _areaRate / 2);
            this.transform.localPosition = CommonUtil.Instance.SetRandomPos(targetAreaWidth, targetAreaHeight, _areaRate, _areaRate);
        }

        /// <summary>
        /// 速度加算
        /// </summary>
        /// <param name="percent">上昇パーセント値</param>
        public static void CharaSpeedEditPercent(float percent)
        {
            // The argument is a multiplier: 1.5 adds 0.5 to the shared bonus, and velocity is
            // later scaled by 1 + bonus, so repeated calls stack additively.
            speedPercent += percent - 1;
        }

        /// <summary>
        /// 速度減算
        /// </summary>
        /// <param name="percent">上昇パーセント値</param>
        public static void CharaSpeedResetPercent(float percent)
        {
            speedPercent -= percent - 1;
        }

        /// <summary>回転と移動</summary>
        protected void ChangeRotation()
        {
            // A character in ACTION keeps its current velocity, so boundary hits during an action
            // change nothing.
            if (_charaState == _CHARA_STATE.ACTION)
            {
                return;
            }

            // The int overload of Random.Range excludes its upper bound and yields -1 or 0, and
            // Mathf.Sign maps 0 to 1, so each axis gets -1 or +1: one of four diagonals.
            _rota = new Vector2(Mathf.Sign(Random.Range(-1, 1)), Mathf.Sign(Random.Range(-1, 1)));
            _chara.localScale = _rota.x < 0 ? new Vector3(-100.0f, 100.0f, 1.0f) : new Vector3(100.0f, 100.0f, 1.0f);
            _rigidBody2d.velocity = _rota * (_speed * (1.0f + speedPercent));
            // A fresh 1 to 5 second walk limit comes with every new heading; subclass Update stops
            // the character once _walktime reaches it.
            _rotateTime = Random.Range(1.0f, 5.0f);
        }
        #endregion

        #region メソッド(オーバーライド)
        /// <summary>
        /// キャラストップ
        /// </summary>
        public virtual void CharaStop()
        {
            _rigidBody2d.velocity = Vector2.zero;
            ChangeAction(_CHARA_STATE.STOP);
        }

        /// <summary>
        /// キャラ移動
        /// </summary>
        public void CharaMove()
        {
            // Only picks a new heading and speed; the state is left unchanged, and in ACTION the
            // call does nothing.
            ChangeRotation();
        }

        /// <summary>
        /// キャラ捕獲
        /// </summary>
        public void CharaCapture()
        {
            // Subclass Update keeps running for CAPTURED characters even while the global stop
            // flag is set.
            _rigidBody2d.velocity = Vector2.zero;
            ChangeAction(_CHARA_STATE.CAPTURED);
        }
        #endregion

        #region メソッド(コルーチン)
        /// <summary>
        /// 初期画像がロードされるまで待つ
        /// </summary>
        /// <returns></returns>
        protected IEnumerator setFirstImg()
        {
            // Polls once per frame until a loader has put sprites for _imgKey into the shared
            // dictionary, then shows frame 0.
            while (CommonUtil.IsEmpty(_spritesArry, _imgKey) || _spritesArry[_imgKey].Length <= 0 || _spritesArry[_imgKey] == null)
            {
                yield return null;
            }

            _charaImg.sprite = _spritesArry[_imgKey][0];
        }
        #endregion

        #region メソッド(その他)
        /// <summary>
        /// キャラの状態、キャラの画像を切り替える
        /// </summary>
        /// <param name="state">キャラがとる行動</param>
        protected virtual void ChangeAction(_CHARA_STATE state)
        {
            // Frame layout of each sprite array: WALKING starts at 0, STOP at 2, ACTION at 4 and
            // CAPTURED at 6; the Update animators toggle to the next index and back, so each state
            // uses a pair such as 0/1.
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
                case _CHARA_STATE.CAPTURED:
                    motionIdx = 6;
                    _charaState = _CHARA_STATE.CAPTURED;
                    break;
                case _CHARA_STATE.ACTION:
                    motionIdx = 4;
                    _charaState = _CHARA_STATE.ACTION;
                    break;
            }

            _charaImg.sprite = _spritesArry[_imgKey][motionIdx];
            // With _swich false, the next animation tick steps forward from the state's base index
            // rather than back.
            _swich = false;
        }

        /// <summary>
        /// キャラの画像設定
        /// </summary>
        /// <param name="img">新しく設定する画像郡</param>
        protected void charaImgSet(Sprite[] img)
        {
            _spritesArry[_imgKey] = img;
            _charaImg.sprite = img[0];
        }

        /// <summary>画像初期化</summary>
        public static void imgReset()
        {
            _spritesArry.Clear();
        }

        /// <summary>ステータス値初期化</summary>
        public static void Reset()
        {
            _isAllStop = false;
            // 速度パーセントを0にする
            speedPercent = 0.0f;
            // Clears the speed bonus, the stop flag and all cached sprites for every character;
            // setFirstImg calls started later wait until images are loaded again.
            _spritesArry.Clear();
        }
        #endregion
    }
}
