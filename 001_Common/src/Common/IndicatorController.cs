using UnityEngine;

namespace Common
{
	/// <summary>
	/// 通信中インジケーター
	/// Turns its spinner image a step at a time while the animation runs. Real time is used, so it
	/// keeps turning when Time.timeScale is zero.
	/// </summary>
	public class IndicatorController : MonoBehaviour
	{
		/// <summary>1コマの時間</summary>
		[SerializeField]
		private float _interval = 0.08f;

		/// <summary>1コマの回転角度</summary>
		[SerializeField]
		private float _angle = 30.0f;

		/// <summary>アニメーション中フラグ</summary>
		private bool _isAnim = false;

		/// <summary>経過時間</summary>
		private float _time = default(float);

		/// <summary>毎フレーム回転を進める</summary>
		private void Update()
		{
			if (!_isAnim)
			{
				return;
			}

			_time += Time.unscaledDeltaTime;
			if (_time >= _interval)
			{
				_time = 0.0f;
				// 時計回りに回す
				transform.Rotate(0.0f, 0.0f, -_angle);
			}
		}

		/// <summary>アニメーション開始</summary>
		public void StartAnimation()
		{
			_isAnim = true;
			_time = 0.0f;
		}

		/// <summary>アニメーション停止</summary>
		public void StopAnimation()
		{
			_isAnim = false;
			transform.localRotation = Quaternion.identity;
		}
	}
}
