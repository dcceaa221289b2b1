using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 揺れアニメーション
/// Makes its object swell and rock from side to side again and again to draw the eye. The caller
/// runs RunAnime as its own coroutine; it ends when this object is destroyed.
/// </summary>
public class ShakeManager : MonoBehaviour
{
	/// <summary>
	/// 揺れアニメーションの実行
	/// </summary>
	/// <param name="angle">揺れる角度</param>
	/// <param name="shakeTime">1回の傾きの時間</param>
	/// <param name="waitTime">次に揺れるまでの時間</param>
	/// <param name="scale">揺れる間の拡大率</param>
	/// <param name="callBack">揺れる度に呼ぶ処理</param>
	/// <param name="callBackWait">処理を呼ぶ間隔</param>
	/// <param name="callBackCnt">1回の揺れで処理を呼ぶ回数</param>
	public IEnumerator RunAnime(float angle, float shakeTime, float waitTime, float scale, Action callBack = null, float callBackWait = 0.0f, int callBackCnt = 1)
	{
		Vector3 defScale = transform.localScale;
		while (this != null)
		{
			// Right, left, right, left and back upright, one tilt per shakeTime.
			transform.localScale = defScale * scale;
			foreach (float z in new float[] { angle, -angle, angle, -angle, 0.0f })
			{
				transform.localEulerAngles = new Vector3(0.0f, 0.0f, z);
				yield return new WaitForSeconds(shakeTime);
				if (this == null)
				{
					yield break;
				}
			}
			transform.localScale = defScale;

			for (int cnt = 0; callBack != null && cnt < callBackCnt; cnt++)
			{
				callBack();
				yield return new WaitForSeconds(callBackWait);
			}

			yield return new WaitForSeconds(waitTime);
		}
	}
}
