/*
 * Provides two coroutines for UI motion, which the caller runs with StartCoroutine. Move slides an
 * object along one axis and wraps it around, and Scaling pops an object in or out by stepping its
 * scale and switching its active state. Both change the transform directly in small timed steps.
 */
using UnityEngine;
using System.Collections;
using System;


namespace Common
{
	public class AnimationManager : MonoBehaviour {

		/// <summary>1フレームの秒数 (GameManager sets 30 frames a second).</summary>
		public const float FRAME_TO_SECONDS = 1f / 30f;

		/// <summary>
		/// 海っぽい背景的なもの動かそう.
		/// </summary>
		public static IEnumerator Move(GameObject obj, bool isHorizontal = true, int animetimes = -1, 
			float moveMinX = 0, float moveMaxX = 1080, float moveMinY = 0, float moveMaxY = 1920, float speed = 1f){

			// Half the RectTransform size widens both bounds, so the object leaves the area
			// completely before it wraps; with width 200 and the defaults, x runs from -100 to
			// 1180 and then resets to -100.
			Vector2 harlfSize = obj.GetComponent<RectTransform>().sizeDelta * 0.5f;

			// animetimes counts steps: -1 never reaches zero and loops forever, a positive value
			// stops after that many steps, and 0 skips the loop.
			for(int animeCnt = animetimes;animeCnt != 0;){

				float moveNum = 0;

				if(isHorizontal){

					moveNum = Mathf.Clamp(obj.transform.localPosition.x + speed, moveMinX - harlfSize.x, moveMaxX + harlfSize.x);

					if(moveNum >= moveMaxX + harlfSize.x){
						moveNum = moveMinX - harlfSize.x;
					}
					// Each step also resets the z position to 0.
					obj.transform.localPosition = new Vector3(moveNum,obj.transform.localPosition.y,0);

				}else{

					moveNum = Mathf.Clamp(obj.transform.localPosition.y + speed, moveMinY - harlfSize.y, moveMaxY + harlfSize.y);

					if(moveNum >= moveMaxY + harlfSize.y){
						moveNum = moveMinY - harlfSize.y;
					}
					obj.transform.localPosition = new Vector3(obj.transform.localPosition.x,moveNum,0);
				}

				yield return new WaitForSeconds(0.02f);

				// -1なら半永久的に回す
				if(animeCnt >= 0){
					--animeCnt;
				}
			}
			yield break;
		}

		public static IEnumerator Scaling(GameObject obj, float speed = 0.15f, Action callback = null,float maxScale = 1){
		

			// The current active state picks the direction, so a second call made after the first
			// one finishes reverses it.
			if(obj.activeSelf){
				// Shrinks until x or y drops below zero; from 1 with speed 0.15 this takes seven
				// steps and reaches -0.05, then the scale is forced to exactly zero.
				while(obj.transform.localScale.x >= 0 && obj.transform.localScale.y >= 0){
					yield return new WaitForSeconds(0.01f);
					obj.transform.localScale = new Vector3(obj.transform.localScale.x - speed, obj.transform.localScale.y - speed, obj.transform.localScale.z - speed);
				}

				obj.transform.localScale = new Vector3(0,0,0);
				
				obj.SetActive(false);

			}else{
				obj.SetActive(true);

				obj.transform.localScale = new Vector3(0,0,0);

				// Grows until x or y passes maxScale, for example from 0 to 1.05 in seven steps of
				// 0.15, then the scale is clamped to maxScale.
				while(obj.transform.localScale.x <= maxScale && obj.transform.localScale.y <= maxScale){
					yield return new WaitForSeconds(0.01f);
					obj.transform.localScale = new Vector3(obj.transform.localScale.x + speed, obj.transform.localScale.y + speed, obj.transform.localScale.z + speed);
				}
				obj.transform.localScale = new Vector3(maxScale,maxScale,maxScale);




			}

			// The callback runs once, after either direction has finished.
			if(callback != null){

				callback();
				callback = null;
			}

			yield break;

		}

	}
		
}
