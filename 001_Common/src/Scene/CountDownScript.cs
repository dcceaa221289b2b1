/*
 * Shows a 3-2-1 countdown. Run starts a self-restarting coroutine that drains the image fill; each
 * time the fill hits zero, the count drops, the fill refills and the color changes. At zero, it
 * sets the completion flag and hides itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Scene
{
public class CountDownScript : MonoBehaviour {

	[SerializeField]
	private Image _countDownImg;

	[SerializeField]
	private Text _cntText;

	private const float _fillMax = 1.0f;

	/// <summary>
	/// Indexed by count: 3 is green, 2 yellow, 1 red and 0 clear.
	/// </summary>
	private readonly Color[] countDownColors = new Color[] { Color.clear, Color.red, Color.yellow, Color.green };

	private const float	_minute = 1f;

	private bool isComplete;

	public bool	GetCompleteFlg { get { return isComplete; } }

	public void Run()
	{
		int	_stockCnt = 3;
		isComplete = false;
		gameObject.SetActive (true);
		//カウントダウン開始
		StartCoroutine (CountDownRun (_stockCnt));
		ModifyText (_stockCnt);

	}
		
	IEnumerator CountDownRun(int count)
	{
		_countDownImg.fillAmount -= 1.0f * GameManager.Instance.getRealDeltaTime;
		if (_countDownImg.fillAmount <= 0)
		{
			//0になったらカウントダウン終了
			count--;
			_countDownImg.fillAmount = 1;
			//カウントダウンテキスト書き換え
			ModifyText (count);
		}
		if (count < 1)
		{
			
			isComplete = true;
			gameObject.SetActive (false);
			yield break;
		}

		yield return new WaitForSeconds (0.01f);

		// Each step starts a new coroutine after about 0.01 s instead of looping.
		StartCoroutine (CountDownRun (count));

	}

	void ModifyText(int count)
	{
		_countDownImg.color = countDownColors [count];
		_cntText.text = count.ToString ();
	}
}
}
