using UnityEngine;
using UnityEngine.UI;

namespace Common
{
	/// <summary>
	/// ホーム画面キャラ基底クラス
	/// Walks a UI character left and right inside the range MoveLimitSet gives, switching between
	/// walking and standing, and alternates two frames of _charaSpriteArry for the current state.
	/// ACTION and VIOLENT are held until the derived class sets another state.
	/// </summary>
	public class BaseCharaManager : MonoBehaviour
	{
		#region 定数
		/// <summary>画像切り替え間隔(秒)</summary>
		private const float IMG_CHANGE_TIME = 0.3f;
		#endregion

		#region 変数
		/// <summary>キャラ画像配列 (0-1 歩き, 2-3 停止, 4-5 アクション, 6-7 怒り)</summary>
		protected Sprite[] _charaSpriteArry = default(Sprite[]);

		/// <summary>キャラ画像表示先</summary>
		protected Image _charaSprite = default(Image);

		/// <summary>キャラの状態</summary>
		protected CHARA_STATE _nowState = CHARA_STATE.STOP;

		/// <summary>前フレームの状態</summary>
		private CHARA_STATE _beforeState = CHARA_STATE.STOP;

		/// <summary>移動可能範囲(中心からの距離)</summary>
		private Vector2 _moveLimit = Vector2.zero;

		/// <summary>1フレームあたりの移動量</summary>
		private float _speed = default(float);

		/// <summary>移動方向 (1:右, -1:左)</summary>
		private float _direction = 1.0f;

		/// <summary>画像切り替え経過時間</summary>
		private float _time = default(float);

		/// <summary>状態経過時間</summary>
		private float _stateTime = default(float);

		/// <summary>状態を切り替える時間</summary>
		private float _changeTime = 1.0f;

		/// <summary>画像切り替えフラグ</summary>
		private bool _swich = false;
		#endregion

		#region メソッド(ライフサイクル)
		/// <summary>初期化</summary>
		protected virtual void Awake()
		{
			_charaSprite = GetComponent<Image>();
		}

		/// <summary>毎フレーム呼ばれて値を更新する</summary>
		protected virtual void Update()
		{
			_time += Time.deltaTime;
			_stateTime += Time.deltaTime;

			// A state set from outside restarts the timers and the frame pair of the new state.
			if (_nowState != _beforeState)
			{
				ChangeState(_nowState);
			}

			switch (_nowState)
			{
				case CHARA_STATE.WARK:
					float x = transform.localPosition.x + _direction * _speed;
					// 移動範囲の端に着いたら向きを変える
					if (Mathf.Abs(x) >= _moveLimit.x)
					{
						x = Mathf.Clamp(x, -_moveLimit.x, _moveLimit.x);
						SetDirection(-_direction);
					}
					transform.localPosition = new Vector3(x, transform.localPosition.y, transform.localPosition.z);
					if (_stateTime >= _changeTime)
					{
						ChangeState(CHARA_STATE.STOP);
					}
					break;
				case CHARA_STATE.STOP:
					if (_stateTime >= _changeTime)
					{
						ChangeState(CHARA_STATE.WARK);
					}
					break;
			}

			// 画像の切り替え
			if (_time >= IMG_CHANGE_TIME && _charaSpriteArry != null && _charaSpriteArry.Length > 0)
			{
				_swich = !_swich;
				SetImg();
				_time = 0.0f;
			}
		}
		#endregion

		#region メソッド(パブリック)
		/// <summary>
		/// 移動可能範囲の設定
		/// </summary>
		/// <param name="width">表示領域Width</param>
		/// <param name="height">表示領域Height</param>
		/// <param name="rateX">横の移動範囲の割合</param>
		/// <param name="rateY">縦の移動範囲の割合</param>
		/// <param name="speed">1フレームあたりの移動量</param>
		public void MoveLimitSet(float width, float height, float rateX, float rateY, float speed)
		{
			// Positions are measured from the centre, so the limit is half the allowed share.
			_moveLimit = new Vector2(width * rateX / 2, height * rateY / 2);
			_speed = speed;
			transform.localPosition = CommonUtil.Instance.SetRandomPos(width, height, rateX, rateY);
		}
		#endregion

		#region メソッド(その他)
		/// <summary>
		/// 状態の切り替え
		/// </summary>
		/// <param name="state">キャラの状態</param>
		private void ChangeState(CHARA_STATE state)
		{
			_nowState = state;
			_beforeState = state;
			_stateTime = 0.0f;
			_swich = false;
			// Walks and rests last 1 to 5 seconds; a new walk takes a random direction.
			_changeTime = Random.Range(1.0f, 5.0f);
			if (state == CHARA_STATE.WARK)
			{
				SetDirection(Random.Range(0, 2) == 0 ? -1.0f : 1.0f);
			}
			SetImg();
		}

		/// <summary>向きの設定 (左向きはx反転)</summary>
		private void SetDirection(float direction)
		{
			_direction = direction;
			transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x) * (_direction < 0 ? -1.0f : 1.0f), transform.localScale.y, transform.localScale.z);
		}

		/// <summary>状態に合った画像を設定する</summary>
		private void SetImg()
		{
			if (_charaSpriteArry == null || _charaSpriteArry.Length == 0 || _charaSprite == null)
			{
				return;
			}
			// Each state owns two frames (WARK 0-1, STOP 2-3, ACTION 4-5, VIOLENT 6-7); a shorter
			// array wraps round.
			int idx = (_nowState == CHARA_STATE.WARK ? 0 : _nowState == CHARA_STATE.STOP ? 2 : _nowState == CHARA_STATE.ACTION ? 4 : 6) + (_swich ? 1 : 0);
			_charaSprite.sprite = _charaSpriteArry[idx % _charaSpriteArry.Length];
		}
		#endregion
	}
}
