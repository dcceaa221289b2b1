/*
 * Plays a looping chase between two objects, RunAway and Chaser, over six fixed legs between
 * points at the sides, top and bottom. Start picks LeftToRight. RunAwayOyajiState places both
 * objects at the leg's start, sets their rotations and the balloon text's rotation, stores the
 * leg's difference vector and starts the Run coroutine. Run moves both objects along that vector
 * each frame until RunAwayOyajiStop sees the runner reach the end point. Then, while Count is
 * below 5, Run picks a different random leg and calls RunAwayOyajiState again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class oyajiSmallTheater : MonoBehaviour {

    // おやじの移動先座標
    private const float Up = 788f;     // 左端、右端 上下
    private const float Center = 0f;   // 中心 上下
    private const float CenterY = 1152f; // 中心位置
    private const float Down = 523f;   // 左端、右端 上下

    // おやじの移動速度設定（未使用）
    private const float speed = 0.6f;  // おやじspeed
    private const float animspeed = 0.3f;  // おやじアニメーションspeed

    /// <summary>
    /// おやじの移動状態
    /// </summary>
    private enum OYAJI_STATE
    {
        /// <summary>
        /// None is never produced by the random pick in Run, which draws only 0 to 5.
        /// </summary>
        None = -1,

        LeftToRight = 0,      // 左から右へ
        RightToLeft,          // 右から左へ
        UpLeftCenter,         // 左上から中心へ
        UpCenterToRight,      // 中心から右上へ
        DownRightToCenter,    // 右下から中央へ
        DownCenterToLeft      // 中央から左下へ
    }

    // おやじの状態
    private OYAJI_STATE _OyajiState = OYAJI_STATE.None;

    // おやじ位置差分
    private Vector2 _differencePos = Vector2.zero;

    // おやじの位置
    private readonly Vector2 UpLeft = new Vector2(-Up, Down);    // 左上
    private readonly Vector2 UpRight = new Vector2(Up, Down);   // 右上
    private readonly Vector2 UpCenter = new Vector2(Center, CenterY); // 上中央付近
    private readonly Vector2 DownLeft = new Vector2(-Up, -Down);  // 左下
    private readonly Vector2 DownRight = new Vector2(Up, -Down); // 右下
    private readonly Vector2 DownCenter = new Vector2(Center, -CenterY); // 下中央付近

    // 回転関連
    // おやじが右を向くとき
    private readonly Quaternion LeftToRight_Q = Quaternion.Euler(0, 0, 0);
    // 左から中央付近まで移動の際の回転量
    private readonly Quaternion LeftToCenter_Q = Quaternion.Euler(0, 1, 36);
    // 中央付近から右下へ移動の際の回転量
    private readonly Quaternion CenterToRight_Q = Quaternion.Euler(0, 1, -36);
    // おやじが左を向く時の回転量
    private readonly Quaternion RightToLeft_Q = Quaternion.Euler(0, 180, 0);
    // 右上から中央付近へ移動の際の回転量
    private readonly Quaternion DownRightToCenter = Quaternion.Euler(0, 180, -36);
    // 中央付近から左下へ移動の際の回転量
    private readonly Quaternion DownCenterToLeft = Quaternion.Euler(0, 180, 36);

    // おやじのオブジェクト群
    [SerializeField]
    private GameObject RunAway;
    [SerializeField]
    private GameObject Chaser;
    [SerializeField]
    private Transform Balloon;
    [SerializeField]
    private Transform BalloonText;
    [SerializeField]
    private Transform CharaChase;

    // 移動の繰り返しをカウントする変数
    private int Count = 0;

    // フレームの更新時間
    public float _changeFrameSecond = 0.4f;

    // 現在の時間
    private float _time = 0f;
    // 追跡者の時間
    private float ChaseTime = 0f;

    // フレーム番号
    private int _firstFrameNum = 0;

    /// <summary>
    /// Scratch vector that GotoRun writes into and returns.
    /// </summary>
    private Vector2 vec = new Vector2();

    /// <summary>
    /// 初期化
    /// </summary>
    void Awake()
    {

    }

    /// <summary>
    /// 開始時に一度呼び出し
    /// </summary>
    void Start()
    {
        // Start fixes the first leg; later legs are random.
        _OyajiState = OYAJI_STATE.LeftToRight;

        RunAwayOyajiState();
    }

    void Update()
    {

    }


    /// <summary>
    /// おやじ移動関数
    /// </summary>
    /// <param name="from">移動元座標</param>
    /// <param name="to">移動先座標</param>
    /// <param name="speed">スピード</param>
    /// <returns>LerpからReturnする</returns>
    private Vector2 OyajiRunner(Vector2 from, Vector2 to, float speed)
    {
        Vector2 LerpRun = new Vector2();
        // Vector2.Lerp clamps the fraction to 0..1, so a speed of 1 or more returns to.
        LerpRun = Vector2.Lerp(from, to, speed);
        return LerpRun;
    }

    /// <summary>
    /// 序、終の座標差分操作関数
    /// </summary>
    /// <param name="startPos">序</param>
    /// <param name="endPos">終</param>
    /// <returns>差分値</returns>
    private Vector2 Difference(Vector2 startPos, Vector2 endPos)
    {
        // 差分値
        Vector2 amount = endPos - startPos;
        return amount;
    }

    /// <summary>
    /// 差分値に時間を乗算
    /// </summary>
    /// <param name="difference">差分</param>
    /// <param name="time">かける値(時間等)</param>
    /// <returns>Vector3型の値</returns>
    private Vector3 GotoRun(Vector2 difference, float time)
    {
        // Scales the leg's full difference by a per-frame fraction. The Vector2 converts to a
        // Vector3 with z = 0, so adding it leaves z unchanged.
        vec.x = difference.x * time;
        vec.y = difference.y * time;

        return vec;
    }

    /// <summary>
    /// おやじの移動を制御する関数
    /// </summary>
    private void TimeRunner()
    {

    }

    /// <summary>
    /// アニメーション
    /// </summary>
    /// <param name="oyajiImage">アニメーションするオブジェクト</param>
    /// <param name="sprs">スプライト</param>
    private void RunAnim(Image oyajiImage, Sprite[] sprs)
    {
        // 差分秒以上経過している
        if (_changeFrameSecond < _time)
        {
            // リセット
            _time = 0F;

            // フレーム番号増加
            _firstFrameNum++;

            // ３までいったらゼロに戻す
            if (_firstFrameNum > 2)
            {
                // The frame number cycles 0, 1, 2, advancing whenever _time exceeds
                // _changeFrameSecond.
                _firstFrameNum = 0;
            }
        }

        // おやじのスプライトを変更
        ChangeSprite(oyajiImage, sprs[0]);

    }

    /// <summary>
    /// アニメーション
    /// </summary>
    private void RunAnim()
    {
        // 差分秒以上経過している
        if (_changeFrameSecond < _time)
        {
            // リセット
            _time = 0F;

            // フレーム番号増加
            _firstFrameNum++;

            // ３までいったらゼロに戻す
            if (_firstFrameNum > 2)
            {
                _firstFrameNum = 0;
            }
        }
    }


    private void ChangeSprite(Image oyajiImage, Sprite sp)
    {
        if (oyajiImage != null)
        {
            oyajiImage.sprite = sp;
        }
    }

    /// <summary>
    /// おやじの移動　開始状態に何かを入れて状態を変更します
    /// </summary>
    private void RunAwayOyajiState()
    {
        // 逃げのおやじ座標
        Vector2 _oyajiVec = Vector2.zero;

        // Each case teleports both objects to the leg's start, so a leg need not begin where the
        // previous one ended.
        switch (_OyajiState)
        {

            case OYAJI_STATE.None:

                // None only switches to LeftToRight; no coroutine is started, so nothing moves
                // until this method is called again.
                _OyajiState = OYAJI_STATE.LeftToRight;

                break;

            // LeftToRight runs from UpLeft (-788, 523) to UpRight (788, 523), a difference of
            // (1576, 0).
            case OYAJI_STATE.LeftToRight:

                // おやじ回転量
                CharaChase.transform.rotation = LeftToRight_Q;

                // 逃げる対象
                RunAway.transform.localPosition = UpLeft;

                // 追うオヤジの回転量
                Chaser.transform.rotation = LeftToRight_Q;

                // 逃げる主人公の座標代入
                _oyajiVec = new Vector3(UpLeft.x, UpLeft.y);

                // 逃げる主人公の座標に移動
                Chaser.transform.localPosition = _oyajiVec;

                // 吹き出しの回転量
                BalloonText.rotation = LeftToRight_Q;

                // 差分 
                _differencePos = Difference(UpLeft, UpRight);

                // Run keeps moving until the runner's x is within 2 units of the target.
                StartCoroutine(Run(UpRight));
                break;


            case OYAJI_STATE.RightToLeft:

                // おやじ回転量
                CharaChase.transform.rotation = RightToLeft_Q;

                // 逃げる対象
                RunAway.transform.localPosition = DownRight;

                // 追うオヤジの回転量
                Chaser.transform.rotation = RightToLeft_Q;

                // BalloonText keeps the unrotated LeftToRight_Q while both characters are turned
                // 180 degrees around y.
                BalloonText.rotation = LeftToRight_Q;

                // 追う主人公の座標代入
                _oyajiVec = new Vector3(DownRight.x, DownRight.y);

                // 追う主人公の座標に移動
                Chaser.transform.localPosition = _oyajiVec;

                // 差分 
                _differencePos = Difference(DownRight, DownLeft);

                StartCoroutine(Run(DownLeft));
                break;



            // Both objects start at DownRight and head to DownCenter (0, -1152), a difference of
            // (-788, -629).
            case OYAJI_STATE.DownRightToCenter:

                // おやじ回転量
                CharaChase.transform.rotation = DownRightToCenter;

                // 逃げる対象
                RunAway.transform.localPosition = DownRight;

                // 追うオヤジの回転量
                Chaser.transform.rotation = DownRightToCenter;

                // 逃げる主人公の座標代入
                _oyajiVec = new Vector2(DownRight.x, DownRight.y);

                // 逃げる主人公の座標に移動
                Chaser.transform.localPosition = _oyajiVec;

                // 差分 
                _differencePos = Difference(DownRight, DownCenter);

                // 吹き出しの回転量
                BalloonText.rotation = LeftToCenter_Q;

                StartCoroutine(Run(DownCenter));
                break;

            // This is also the leg Run forces when Count equals 6.
            case OYAJI_STATE.DownCenterToLeft:

                // おやじ回転量
                CharaChase.transform.rotation = DownCenterToLeft;

                // 逃げる対象
                RunAway.transform.localPosition = DownCenter;

                // 追うオヤジの回転量
                Chaser.transform.rotation = DownCenterToLeft;

                // 逃げる主人公の座標代入
                _oyajiVec = new Vector2(DownCenter.x, DownCenter.y);

                // 逃げる主人公の座標に移動
                Chaser.transform.localPosition = _oyajiVec;

                // 差分 
                _differencePos = Difference(DownCenter, DownLeft);

                // 吹き出しの回転量
                BalloonText.rotation = CenterToRight_Q;

                StartCoroutine(Run(DownLeft));
                break;

            // Climbs from UpLeft to UpCenter, a difference of (788, 629).
            case OYAJI_STATE.UpLeftCenter:


                // おやじ回転量
                CharaChase.transform.rotation = LeftToCenter_Q;

                // 逃げる対象
                RunAway.transform.localPosition = UpLeft;

                // 追うオヤジの回転量
                Chaser.transform.rotation = LeftToCenter_Q;

                // 逃げる主人公の座標代入
                _oyajiVec = new Vector3(UpLeft.x, UpLeft.y);

                // 逃げる主人公の座標に移動
                Chaser.transform.localPosition = _oyajiVec;

                // 差分 
                _differencePos = Difference(UpLeft, UpCenter);

                // 吹き出しの回転量
                BalloonText.rotation = LeftToCenter_Q;

                StartCoroutine(Run(UpCenter));
                break;

            case OYAJI_STATE.UpCenterToRight:

                // おやじ回転量
                CharaChase.transform.rotation = CenterToRight_Q;

                // 逃げる対象
                RunAway.transform.localPosition = UpCenter;

                // 追うオヤジの回転量
                Chaser.transform.rotation = CenterToRight_Q;

                // 逃げる主人公の座標代入
                _oyajiVec = new Vector3(UpCenter.x, UpCenter.y);

                // 逃げる主人公の座標に移動
                Chaser.transform.localPosition = _oyajiVec;

                // 差分 
                _differencePos = Difference(UpCenter, UpRight);

                // 吹き出しの回転量
                BalloonText.rotation = CenterToRight_Q;

                StartCoroutine(Run(UpRight));
                break;





        }

    }

    //　移動する
    private IEnumerator Run(Vector2 toPos)
    {
        bool isEnd = false;

        while (!isEnd)
        {
            /*-------------------
             * 逃げるおじ、主人公速度
             *------------------*/
            _time = Time.deltaTime / 3;
            // Each frame the runner moves deltaTime/3 of the difference and the chaser
            // deltaTime/2. The runner therefore covers the full leg in about 3 seconds, while the
            // chaser goes 1.5 times as far in that time. At 60 fps the LeftToRight runner moves
            // about 1576 × 0.0167 / 3 ≈ 8.8 units per frame. This also overwrites _time, which
            // RunAnim reads.
            ChaseTime = Time.deltaTime / 2;

            /*-------------------
            * おじの速度
             *------------------*/

            Chaser.transform.localPosition += GotoRun(_differencePos, ChaseTime);
            // The runner's position, not the chaser's, decides when the leg ends.
            RunAway.transform.localPosition += GotoRun(_differencePos, _time);

            // 吹き出しを追従させる
            BalloonText.position = Balloon.position;

            // 正しい座標に追跡、逃げおやじが達しているか判定　引数(現在位置、終点)
            isEnd = RunAwayOyajiStop(RunAway.transform.localPosition, toPos);

            yield return null;
        }


        // Below 5 a new random leg follows. At exactly 6, DownCenterToLeft is forced and Count is
        // reset to 0. At 5 or above 6, no further leg starts and the chain ends.
        if (Count < 5)
        {
            //　同じ状態にはなれませんね　進む方向同じにならないように
            var state = _OyajiState;

            // Redraws until the state differs from the finished leg, waiting one frame per draw.
            // Random.Range with int arguments excludes 6, so only the six moving states come up.
            while (state == _OyajiState)
            {
                _OyajiState = (OYAJI_STATE)Random.Range(0, 6);
                yield return null;
            }

            // Unity treats a yielded enum value as a one-frame wait.
            yield return _OyajiState; //　新たに状態変化

            // RunAwayOyajiState starts a new Run coroutine, and this one finishes after its last
            // yield.
            RunAwayOyajiState();
        }
        else if (Count == 6)
        {
            _OyajiState = OYAJI_STATE.DownCenterToLeft;
            RunAwayOyajiState();
            Count = 0;
        }

        yield return null;
    }


    private bool RunAwayOyajiStop(Vector2 NowPos, Vector2 ToPos)
    {
        bool oyajiStop = false;

        // Only x is checked, with a 2-unit tolerance. Legs moving right stop at x ≥ target − 2 and
        // legs moving left at x ≤ target + 2; None never stops.
        switch (_OyajiState)
        {

            case OYAJI_STATE.LeftToRight:

                // For LeftToRight the runner stops once x ≥ 786.
                if ((NowPos.x) >= ToPos.x - 2f)
                {
                    oyajiStop = true;
                }

                break;

            case OYAJI_STATE.RightToLeft:

                // DownLeft's x is -788, so the runner stops once x ≤ -786.
                if (NowPos.x <= ToPos.x + 2)
                {
                    oyajiStop = true;
                }

                break;

            // 右下から中央付近へ移動
            case OYAJI_STATE.DownRightToCenter:

                // xの値が移動先の値に到達した
                if (NowPos.x <= ToPos.x + 2)
                {
                    oyajiStop = true;
                }

                break;

            // 中央付近から左下へ移動
            case OYAJI_STATE.DownCenterToLeft:

                if (NowPos.x <= ToPos.x + 2)
                {
                    oyajiStop = true;
                }

                break;

            // 左上から中央付近まで移動
            case OYAJI_STATE.UpLeftCenter:

                // xの値が移動先の値に到達した
                if (NowPos.x >= ToPos.x - 2f)
                {
                    oyajiStop = true;
                }

                break;

            // 右上へ移動
            case OYAJI_STATE.UpCenterToRight:

                // xの値が移動先の値に到達した
                if (NowPos.x >= ToPos.x - 2f)
                {
                    oyajiStop = true;
                }

                break;

        }

        return oyajiStop;
    }


}
