/*
 * Slides the assigned Label in from local x -1038 to x 0 over a number of frames when the scene
 * starts, keeping its y.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LabelCtr : MonoBehaviour {

	//オヤジっ娘のサブタイトルを移動させる処理

	[SerializeField] GameObject Label;
	
	void Start () {
		StartCoroutine (this.MoveLabel());	//オヤジっ娘のサブタイトルを移動させる処理
	}

	void Update () {

	}

	private IEnumerator MoveLabel(){

		if (Label == null) {
			yield break;
		}

		Vector2 startPos	= new Vector2(-1038,Label.transform.localPosition.y);
		Label.transform.localPosition = startPos;
		Vector2 initPos = new Vector2 (0,startPos.y);
		bool isInitPos = false;

		while (!isInitPos) {
			// Each frame covers 15% of the remaining gap, so -1038 becomes about -882.3 on the
			// first frame; the loop ends after about 57 frames, once x is within 0.1 of 0.
			Vector3 vec = Vector3.Lerp (Label.transform.localPosition,initPos,0.15f);
			Label.transform.localPosition = vec;

			if (vec.x >= initPos.x - 0.1f) {
				isInitPos = true;
			}

			yield return null;
		}

		

		yield return null;
		
	}

	private void OnDestroy()
	{
		Label = null;
	}


}
