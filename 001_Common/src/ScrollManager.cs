using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// スクロールマネージャー
/// Pages a fixed set of list nodes: the nodes slide out sideways, the caller refills them, and
/// they slide back in from the other side.
/// </summary>
public class ScrollManager : MonoBehaviour
{
	/// <summary>片道の移動時間</summary>
	[SerializeField]
	private float _scrollTime = 0.15f;

	/// <summary>スクロール中のノード</summary>
	private GameObject[] _nodes = null;

	/// <summary>スクロール中のノードの元の位置</summary>
	private Vector3[] _defPos = null;

	/// <summary>
	/// スクロール実行
	/// </summary>
	/// <param name="isLeft">true なら左へ流れる (次ページ)</param>
	/// <param name="nodes">動かすノード</param>
	/// <param name="distance">移動距離</param>
	/// <param name="beforeAction">スクロール開始前の処理</param>
	/// <param name="changeAction">ノードの中身を入れ替える処理 (画面外に出た時)</param>
	/// <param name="afterAction">スクロールが終わった時の処理</param>
	public void RunScroll(bool isLeft, GameObject[] nodes, float distance, Action beforeAction, Action changeAction, Action afterAction = null)
	{
		// A new request cuts a running scroll short: its nodes go home and its later steps are
		// skipped.
		StopAllCoroutines();
		if (_nodes != null)
		{
			MoveNodes(0.0f);
		}
		_nodes = nodes;
		_defPos = new Vector3[nodes.Length];
		for (int i = 0; i < nodes.Length; i++)
		{
			_defPos[i] = nodes[i].transform.localPosition;
		}
		StartCoroutine(Scroll(isLeft ? -distance : distance, beforeAction, changeAction, afterAction));
	}

	/// <summary>
	/// スクロール処理
	/// </summary>
	private IEnumerator Scroll(float moveX, Action beforeAction, Action changeAction, Action afterAction)
	{
		if (beforeAction != null)
		{
			beforeAction();
		}

		// 画面外へ
		yield return StartCoroutine(Slide(0.0f, moveX));

		if (changeAction != null)
		{
			changeAction();
		}

		// 反対側から戻す
		yield return StartCoroutine(Slide(-moveX, 0.0f));

		_nodes = null;
		if (afterAction != null)
		{
			afterAction();
		}
	}

	/// <summary>
	/// ノードを元の位置から from から to までずらす
	/// </summary>
	private IEnumerator Slide(float from, float to)
	{
		float time = 0.0f;
		while (time < _scrollTime)
		{
			time += Time.deltaTime;
			MoveNodes(Mathf.Lerp(from, to, time / _scrollTime));
			yield return null;
		}
	}

	/// <summary>ノードを元の位置から横にずらす</summary>
	private void MoveNodes(float x)
	{
		for (int i = 0; i < _nodes.Length; i++)
		{
			_nodes[i].transform.localPosition = _defPos[i] + new Vector3(x, 0.0f, 0.0f);
		}
	}
}
