using UnityEngine;
using System.Collections;

/// <summary>
/// スプラッシュ管理クラス
/// </summary>
public class SplashManager : MonoBehaviour
{
	/// <summary> 表示時間 </summary>
	private const float DISPLAY_TIME = 3f;

	/// <summary> フェード時間 </summary>
	private const float FADE_TIME = 1f;

	/// <summary> 時間カウント </summary>
	private float timeCount;

    /// <summary>
    /// Awake()
    /// </summary>
    private void Awake()
    {
		//終わりのフェード
		FadeBase.Instance.FadeOut (FADE_TIME);

		//タイムリセット
		timeCount = 0f;

		// The splash stays for DISPLAY_TIME seconds of frame time counted in the coroutine, then
		// fades into the title scene.
		StartCoroutine (WaitTimeCount());
    }

	/// <summary>
	/// 時間カウント待ち
	/// </summary>
	/// <returns>The time count.</returns>
	private IEnumerator WaitTimeCount()
	{
		// The increment comes after the yield, so the first frame's delta (often large from scene
		// load) still counts toward the 3 seconds.
		while(timeCount < DISPLAY_TIME)
		{
			yield return null;
			timeCount += Time.deltaTime;
		}

		// Load the title scene behind a FADE_TIME fade; FadeMake then starts that fade.
		FadeBase.Instance.FadeInLoadLevel (Common.CommonConst.SCENE_MST[(int)Common.CommonConst.SCENE_NAMES.TITLE], FADE_TIME);
		FadeBase.Instance.FadeMake();
	}

}
