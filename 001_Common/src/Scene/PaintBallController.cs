/*
 * Lets a mob throw a paint ball at the view while it is inside the view area. When the mob stands
 * still in the area and a throw is enabled, Update rolls a random number against the shared throw
 * percent, colors the ball and moves it into the shared paint ball storage. Later frames move and
 * grow the ball along quadratic Bézier curves until Hit applies damage. ActionReset returns the
 * ball to the mob; it runs on game stop, on leaving the area and when a net captures the mob. The
 * static values set through the setters are shared by every mob until Reset.
 */
using UnityEngine;
using Common;

namespace Scene
{
    public class PaintBallController : MonoBehaviour
    {
        const int _DAMAGE = 1;
        const float _DIRECTION_Y_POS = 250f;

        const int _BALL_KIND_CNT = 4;

        // 生成予定の色分の色を用意
        static Color[] _colorsArry = new Color[]
        {
            new Color(0f, 1f, 1f),
            new Color(0f, 1f, 0f),
            new Color(255f/255f, 69f/255f, 61f/255f),
            new Color(255f/255f, 69f/255f, 61f/255f),
            new Color(255f/255f, 255f/255f, 0f)
        };

        [SerializeField]
        SpriteRenderer _ballImg;

        [SerializeField]
        Transform _ballObj;

        [SerializeField]
        MobController _mob;

        bool _throwflg = false;
        bool _isInArea;

        /// <summary>
        /// Hit is checked only while this is set; it becomes set once the ball's floored height
        /// reaches the truncated end height.
        /// </summary>
        bool _isDropping;

        int _paintBallIndex = 0;

        // ボールの座標を必要とするので変数化
        Vector3 _ballDefPos = Vector3.zero;

        // 投げてる時間
        float _time = 0f;

        /// <summary>
        /// Percentage chance, shared by all mobs, that an enabled throw actually happens.
        /// </summary>
        static float _throwPercent = 0f;
        /// <summary>
        /// ボールを投げる確率を入れる
        /// </summary>
        public static float _setThrowPercent
        {
            set
            {
                if (0f.GetType () == value.GetType ())
                {
                    _throwPercent = value;
                }
            }
        }


        // ボールを投げれるかどうか
        bool _throwEnableflg;

        /// <summary>
        /// ボールを投げれるかどうかを設定
        /// </summary>
        public bool _setThrowEnableFlg
        {
            set
            {
                if (false.GetType () == value.GetType ())
                {
                    _throwEnableflg = value;
                }
            }
        }

        
        /// <summary>
        /// Shared switch; while it is false, no mob's Update does anything.
        /// </summary>
        static bool _attackEnableFlg = false;
        /// <summary>
        /// ボールを投げれるかどうかを設定
        /// </summary>
        public static bool _setAttackEnableFlg
        {
            set
            {
                if (false.GetType () == value.GetType ())
                {
                    _attackEnableFlg = value;
                }
            }
        }


        // エレメントの開始位置
        Vector2 _startPos = Vector2.zero;
        // エレメントの方向
        Vector2 _directionPos = Vector2.zero;
        // エレメントの終了位置
        Vector2 _endPos = Vector2.zero;

        // エレメントの開始位置
        Vector2 _startScale = new Vector2(80f, 80f);
        // エレメントの方向
        Vector2 _directionScale = new Vector2(1f, 1f);
        // エレメントの終了位置
        Vector2 _endScale = new Vector2(250f, 250f);

        /// <summary>
        /// Records the ball's default position before any throw moves it.
        /// </summary>
        void Start()
        {
            _startPos = (Vector2)(_ballDefPos = _ballObj.transform.localPosition);
        }

        void Update()
        {
            // Nothing runs while all characters are stopped or attacks are disabled, and a game
            // stop also takes the ball back.
            if (CharaManager.GetIsAllStop || !_attackEnableFlg) return;
            if (MainManager._isGameStop)
            {
                ActionReset();
                return;
            }

            // エリア内で、且つ攻撃するかどうかを抽選した後
            if (_isInArea && _mob.GetCharaState == _CHARA_STATE.STOP && !_throwflg)
            {
                // 新セリフの場合は投げない
                if (!_throwEnableflg)
                {
                    return;
                }

                float throu = 0f;
                float limit = 0f;

                // Random.Range with int arguments excludes the maximum, so throu runs from 1 to
                // 100, and the throw happens when throu is at most the percent. Example: a percent
                // of 30 throws on 30 of the 100 values.
                throu = Random.Range (1, 101);
                limit = System.Convert.ToInt32 (_throwPercent);

                _throwEnableflg = false;

                // ランダム生成した値が超えていなければ終了
                if (limit < throu)
                {
                    return;
                }

                // 攻撃開始
                _throwflg = true;

                // From here the throw is set up: a random color, start and end both at the mob's
                // position, and a control point 250 above, so the ball rises and returns to the
                // same height.
                _mob.CharaThrowBall();

                // ボールのランダム生成
                _paintBallIndex = Random.Range (0, _BALL_KIND_CNT);

                // ランダム生成した値に合わせて色変更
                _ballImg.color = _colorsArry [_paintBallIndex];

                // モブの位置からスタートさせるので座標に渡す
                _endPos = _startPos = (Vector2)(_ballObj.transform.localPosition = transform.localPosition);

                // 方向をセット
                _directionPos.y = _startPos.y + _DIRECTION_Y_POS;

                // ボール表示位置へ移動
                _ballObj.transform.SetParent (MainManager.GetMainManager ()._getPaintBallStorage.transform, false);

                // ボールを表示する
                _ballObj.gameObject.SetActive (true);

            }

            // ボールを投げれる状態であれば
            if (_throwflg)
            {
                // エリア外の場合はリセット
                if (!_isInArea)
                {
                    // Leaving the area mid-flight cancels the throw.
                    ActionReset ();
                    return;
                }

                Vector3 nowPos = _ballObj.transform.localPosition;
                Vector3 nowSclae = _ballObj.transform.localScale;

                // Time is not scaled, so the ball reaches t = 1 after about one second.
                _time += Time.deltaTime;

                // 時間に合わせてベクトルを計算する事によって座標計算を行います。

                nowSclae.x = (Mathf.Pow ((1 - _time), 2) * _startScale.x) + (2 * (1 - _time) * _time * _directionScale.x) + (Mathf.Pow (_time, 2) * _endScale.x);
                // Scale runs from 80 through a control of 1 to 250. At t = 0.5 it is 0.25×80 +
                // 0.5×1 + 0.25×250 = 83, so the ball barely grows early on and swells near the
                // end.
                nowSclae.y = (Mathf.Pow ((1 - _time), 2) * _startScale.y) + (2 * (1 - _time) * _time * _directionScale.y) + (Mathf.Pow (_time, 2) * _endScale.y);

                // Y軸は上昇したので代入
                nowPos.y = (Mathf.Pow ((1 - _time), 2) * _startPos.y) + (2 * (1 - _time) * _time * _directionPos.y) + (Mathf.Pow (_time, 2) * _endPos.y);

                // Only y is updated, and x keeps the mob's position. With start and end equal and
                // the control 250 above, y peaks 125 above the start at t = 0.5.
                _ballObj.transform.localPosition = nowPos;
                _ballObj.transform.localScale = nowSclae;

                // Compares the floored height with the truncated end height; this check runs
                // before _isDropping is updated on the same frame.
                if (_isDropping && System.Math.Floor ((double)nowPos.y) <= System.Math.Truncate ((double)_endPos.y))
                {
                    // 当たり判定計算処理を呼ぶ
                    Hit();
                }

                // エレメントの終了位置以上に上がった時に上記の落下判定が入る
                if (System.Math.Floor ((double)nowPos.y) >= System.Math.Truncate ((double)_endPos.y))
                {
                    _isDropping = true;
                }
            }
        }

        void OnDestroy()
        {
            _ballImg = null;
            _ballObj = null;
            _mob = null;
        }

        /// <summary>
        /// 当たったかどうか
        /// </summary>
        void Hit()
        {
            // バリアが無い時は演出表示
            if (!MainManager.GetMainManager()._getShield.activeInHierarchy)
            {
                // ボール着弾時SE
                AudioManager.Instance.Play("SE_paint_attachment");

                // 差し込み
                Transform damage_effect = CommonUtil.Instance.SetChild(MainManager.GetMainManager()._getDamageView, MainManager.GetMainManager()._getPaintBallPrefab);
                // 色を設定
                damage_effect.GetComponent<SpriteRenderer>().color = _colorsArry[_paintBallIndex];

                // ボールの座標を合わせる
                damage_effect.position = _ballObj.transform.position;

                // The splash takes the ball's world position, color and current scale, so it
                // matches the ball at impact.
                Vector3 scale = _ballObj.transform.localScale;
                damage_effect.localScale = scale;

                // ダメージ演出を行う
                MainManager.GetMainManager().Damaged (_DAMAGE);
            }

            // The ball is reset whether or not the shield is up; while the shield is active, no
            // sound, splash or damage happens.
            ActionReset();
        }

        /// <summary>
        /// リセット処理
        /// </summary>
        public void ActionReset()
        {
            // Clearing _throwflg lets the next enabled roll start a new throw.
            _time = 0f;
            _throwflg = false;

            // 先頭に戻す
            _ballObj.transform.SetParent (transform, false);

            // The ball goes back under this mob at its recorded default position and start scale,
            // hidden until the next throw.
            _ballObj.transform.localPosition = _ballDefPos;
            _ballObj.transform.localScale = _startScale;

            // ボールを非表示にしておく
            _ballObj.gameObject.SetActive(false);
        }

        /// <summary>
        /// 当たった瞬間に呼ばれます
        /// </summary>
        /// <param name="collider">Collider.</param>
        void OnTriggerEnter2D(Collider2D collider)
        {
            // Only ViewLayer colliders mark the mob as inside the area where throws start and
            // continue.
            if (collider.gameObject.layer == LayerMask.NameToLayer ("ViewLayer"))
            {
                // ペイントボールが当たり判定がピットするかを判定
                _isInArea = true;
            }
        }

        /// <summary>
        /// 離れた瞬間に呼ばれます
        /// </summary>
        /// <param name="collider">Collider.</param>
        void OnTriggerExit2D(Collider2D collider)
        {
            if (collider.gameObject.layer == LayerMask.NameToLayer ("ViewLayer"))
            {
                // ペイントボールが当たり判定が抜けたかを判定
                _isInArea = false;
            }
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        public static void Reset()
        {
            // Restores the shared throw chance to zero and disables attacks for every mob.
            _throwPercent = 0f;
            _attackEnableFlg = false;
        }

    }
}
