/*
 * Waits until Scene.GameManager.Instance._isDownLoadStart is true, then starts the shake animation
 * once with CallBack_Fall as its callback. When called, that callback spawns a Heart copy under
 * HeartParent at a random x in -30..30, unit scale, with a Fall component. isOnece is set even
 * when shake is null.
 */
using ApiAccess;
using Common;
using System;
using UnityEngine;
using UnityEngine.UI;

public class HartFall : MonoBehaviour {
	[SerializeField]
	private ShakeManager shake;
	[SerializeField]
	private GameObject Heart;
	[SerializeField]
	private Transform HeartParent;

	private bool isOnece;

	private void Start () {
	}

	private void Update () {
		if (!isOnece)
		{
			if (Scene.GameManager.Instance._isDownLoadStart)
			{
				if (shake != null)
					StartCoroutine (shake.RunAnime (10f, 0.1f, 3.5f, 1.1f, CallBack_Fall, 0.3f, 2));
				isOnece = true;
			}
		}
	}

	private void CallBack_Fall () {
		if (Heart == null)
			return;
		var heartObj = Instantiate (Heart);
		if (HeartParent != null)
		{
			heartObj.transform.SetParent (HeartParent);
		}
		heartObj.transform.position = new Vector3 (UnityEngine.Random.Range(-30f,30f), HeartParent.position.y, HeartParent.position.z);
		heartObj.transform.localScale = Vector3.one;
		heartObj.AddComponent<Fall> ();
	}
}
