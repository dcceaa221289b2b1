using System.Collections;
using UnityEngine;

/// <summary>
/// 拡大縮小ループ
/// Once played, the object swells to _maxScale times its size and back, over and over, until it
/// is disabled.
/// </summary>
public class LoopScaleChange : MonoBehaviour
{
	/// <summary>最大拡大率</summary>
	[SerializeField]
	private float _maxScale = 1.2f;

	/// <summary>拡大(または縮小)にかかる時間</summary>
	[SerializeField]
	private float _time = 0.5f;

	/// <summary>元の大きさ</summary>
	private Vector3 _defScale = Vector3.one;

	/// <summary>初期化</summary>
	private void Awake()
	{
		_defScale = transform.localScale;
	}

	/// <summary>再生</summary>
	public void Play()
	{
		StopAllCoroutines();
		StartCoroutine(Loop());
	}

	/// <summary>拡大縮小を繰り返す</summary>
	private IEnumerator Loop()
	{
		float time = 0.0f;
		while (true)
		{
			time += Time.deltaTime;
			transform.localScale = _defScale * Mathf.Lerp(1.0f, _maxScale, Mathf.PingPong(time / _time, 1.0f));
			yield return null;
		}
	}
}
