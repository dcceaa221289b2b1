/*
 * Starts iTween move and scale tweens on a GameObject and keeps an AnimationController attached to
 * that object while the tween runs. Each static method builds an iTween argument Hashtable, calls
 * AddSpript so the object carries this component with animationFlg set, and then starts the tween.
 * Without a callback name, iTween's oncomplete message calls AnimationStop on the object, which
 * clears the flag and removes the component. With a custom callback name, the component stays
 * attached and its flag stays true. Every call overwrites the static _instance and returns it, so
 * it refers to the controller on the most recently animated object.
 */
using UnityEngine;
using System.Collections;
using System;

public class AnimationController : MonoBehaviour {
	private static AnimationController _instance = null;

	private bool animationFlg;
	public bool isAnimation
	{
		get { return animationFlg; }
		set { animationFlg = false; }
	}

	/// <summary>
	/// オブジェクトの移動
	/// </summary>
	public static AnimationController MoveTo( GameObject obj, float time , bool isLocal = false, string callback = null, 
		float? x = null, float? y = null , bool ignoretimescale = true )
	{

		Hashtable hashtable = new Hashtable();

		//@Memo val
		//x,y : 指定座標
		//time: 動作時間
		//islocal : ！オブジェクトを親指定の下に置く場合はfalse 
		//オブジェクトが親指定の下になく最上位などに位置する場合は必ずtrue
		//easetype : イージング指定
		//ignoretimescale : タイムスケール

		if (x.HasValue)
			hashtable.Add("x", x);

		if (y.HasValue)
			hashtable.Add("y", y);

		hashtable.Add("time", time);
		hashtable.Add("islocal", isLocal);
		hashtable.Add("easetype", iTween.EaseType.easeInOutQuad);

		hashtable.Add("ignoretimescale", ignoretimescale);

		if(callback != null){
			hashtable.Add("oncomplete", callback);
		}else{
			hashtable.Add("oncomplete", "AnimationStop");
			hashtable.Add("oncompleteparams",obj);
		}

		// AddSpript runs before the tween starts, so the component is already on obj when the
		// AnimationStop completion message arrives.
		AddSpript(obj);

		iTween.MoveTo( obj, hashtable );
		return _instance;
	}

	public static AnimationController MoveBy( GameObject obj, int speed, bool isLocal = false, string callback = null, 
		float? x = null, float? y = null )
	{
		//@Memo val
		//x,y : 指定座標
		//speed: 動作速度
		//islocal : ！オブジェクトを親指定の下に置く場合はfalse 
		//オブジェクトが親指定の下になく最上位などに位置する場合は必ずtrue
		//easetype : イージング指定

		Hashtable hashtable = new Hashtable();

		if (x.HasValue)
			hashtable.Add("x", x.Value);


		if (y.HasValue)
			hashtable.Add("y", y.Value);

		// MoveBy passes a speed rather than a time, so the duration depends on the distance, and
		// ignoretimescale is fixed at true here.
		hashtable.Add("speed", speed);
		hashtable.Add("islocal", isLocal);
		hashtable.Add("easetype", iTween.EaseType.easeInOutQuad);

		hashtable.Add("ignoretimescale", true);

		if(callback != null){
			hashtable.Add("oncomplete", callback);
		}else{
			hashtable.Add("oncomplete", "AnimationStop");
			hashtable.Add("oncompleteparams",obj);
		}
		AddSpript(obj);

		iTween.MoveBy( obj, hashtable );
		return _instance;
	}

	static Vector2 RandomPos(){
		return UnityEngine.Random.insideUnitCircle;
	}

	/// <summary>
	/// The parameter order is y then x; an axis passed as null is not added to the hashtable.
	/// </summary>
	public static AnimationController ScaleTo( GameObject obj, float? y, float? x , float time, 
		string callback = null, bool ignoretimescale = true)
	{
		Hashtable hashtable = new Hashtable();
		//@Memo val
		//x,y : 指定スケール
		//time: 動作時間

		hashtable.Add("time", time);

		if (y.HasValue)
			hashtable.Add("y", y);
		if (x.HasValue)
			hashtable.Add("x", x);
		if(callback != null){
			hashtable.Add("oncomplete", callback);
		}else{
			hashtable.Add("oncomplete", "AnimationStop");
			hashtable.Add("oncompleteparams",obj);
		}
		hashtable.Add("ignoretimescale", ignoretimescale);
	
		AddSpript(obj);
		iTween.ScaleTo( obj, hashtable );
		return _instance;
	}


	/// <summary>
	/// DestroyImmediate removes the object's controller at once rather than at the end of the
	/// frame.
	/// </summary>
	public void AnimationStop(GameObject obj){
		obj.GetComponent<AnimationController>().animationFlg =false;
		DestroyImmediate(obj.GetComponent<AnimationController> ());
	}
	public static void AddSpript(GameObject obj){
		
		_instance = obj.GetComponent<AnimationController>();
		if (_instance == null) {
			_instance = obj.AddComponent<AnimationController>();
		}
		_instance.animationFlg = true;
	}

}
