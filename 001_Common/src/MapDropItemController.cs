/*
 * Plays a drop sound, then moves the item right every frame in alternating downward and upward
 * runs whose limit halves at each turn, and hides it once the limit falls to 1 or less.
 */
using UnityEngine;
using System.Collections;

/**
 * マップドロップアイテム制御
 */ 
public class MapDropItemController : MonoBehaviour
{
	private float _value;
	private Transform _trs;
	private float _maxValue = 50.0f;

	
	/**
	 * 始動
	 */ 
	void Start()
	{
		Common.AudioManager.Instance.Play("SE_itemsdrop",false,0.0f,0.0f);
		_trs = gameObject.GetComponent<Transform>();

		StartCoroutine(BoundY(false));
	}

	/**
	 * 地面にバウンドして画面外にフレームアウト
	 */ 
	IEnumerator BoundY(bool isUp)
	{
		if(isUp)
		{
			_value += 4.0f;
			_trs.localPosition += new Vector3(1.5f, 3.0f, 0);
		}
		else
		{
			_value -= 5.0f;
			_trs.localPosition += new Vector3(1.5f,-7.0f,0);
		}
		// Falling adds -5 per frame, so it reaches 50 after 10 frames; the limit then becomes 25
		// and the upward run lasts 7 frames.
		if(Mathf.Abs(_value) >= Mathf.Abs(_maxValue))
		{
            _maxValue = _maxValue / 2;
			if(_maxValue <= 1)
			{
				yield return new WaitForSeconds(0.5f);
				gameObject.SetActive(false);
				yield break;
			}

			_value = 0.0f;
			yield return new WaitForEndOfFrame();
			StartCoroutine(BoundY(!isUp));
		}
		else
		{
			yield return new WaitForEndOfFrame();
			StartCoroutine(BoundY(isUp));
		}

	}
}
