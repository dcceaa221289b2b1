/*
 * Keeps one persistent black full-screen panel that hides scene changes. FadeInLoadLevel tweens it
 * opaque with iTween, clears game data, runs queued actions and loads the next scene.
 * OnLevelWasLoaded then fades it out once the static loading flag is off. FadeMake finds or builds
 * the panel on first use and stores the loading-animation object that FadeOut and SetValue toggle.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Common.DataAccess;
using System.Collections;
using System.Collections.Generic;

public class FadeBase : MonoBehaviour
{
	public const string MY_NAME = "FadeBase";

	// ここだけstatic、staticじゃないものを使うためにここに用意し、使う時は必ずここをnew
	static FadeBase instance = null;
	/// <summary>
	/// The object is looked up by name before a new one is created, which is why Awake renames
	/// every instance to MY_NAME; a newly created object survives scene loads.
	/// </summary>
	public static FadeBase Instance {
		get {
			if (null == instance) {
				GameObject fade = GameObject.Find(MY_NAME);
				if (null == fade) {
					fade = new GameObject (MY_NAME);
					instance = fade.AddComponent<FadeBase> ();
					DontDestroyOnLoad (fade);
				} else {
					instance = fade.GetComponent<FadeBase> ();
				}
			}
			return instance;
		}
	}
	void Awake() {
		name = MY_NAME;
	}
	/// <summary>
	/// Static, so the loading flag and animation object are shared by every FadeBase and outlive
	/// any single instance.
	/// </summary>
	static bool _isLoading=false;
	static GameObject _loadingObjects=null;
	public bool LoadingOn{
		set{ _isLoading = value; }
	}

	// フェード用
	Image Fade = null;		// フェードパネル
	public bool IsFadeOut;		// フェードアウト済みフラグ
	public bool IsFadeIn;		// フェードイン済みフラグ
	public float fadeTime;

	void OnLevelWasLoaded(){
		// On the download scene the panel stays fully black with no fade-out, while every other
		// scene fades out after it loads.
		if(SceneManager.GetActiveScene().name.Equals(Common.CommonConst.SCENE_MST[(int)Common.BaseBtnController.SCENES.DOWNLOAD])){
			StopAllCoroutines();
			FadeMake();
			Fade.color = new Color(0f, 0f, 0f, 1.0f);
		}else{
			FadeOut(fadeTime);
		}
		stopLoadLevel = false;
	}

	void onFadeOutComplete() {
		IsFadeOut = false;
		Fade.gameObject.SetActive(false);
	}

	void onFadeInComplete() {
		IsFadeIn = false;
	}


	public void FadeIn(float time) {
		if (null == Fade)
			FadeMake ();
		// Destroying any running iTween cancels a fade in progress, so the new tween starts on its
		// own.
		iTween iTweenComponent = gameObject.GetComponent<iTween>();
		if (null != iTweenComponent)
			Destroy(iTweenComponent);

		fadeTime = time;
		Fade.gameObject.SetActive(true);
		IsFadeIn = true;

		Color color = Color.black;
		color.a = 0.0f;
		Fade.color = color;

		iTween.ValueTo(gameObject
			, iTween.Hash("from", 0.0f,
				"to", 1.0f,
				"time", time,
				"onupdate", "SetValue",
				"oncomplete", "onFadeInComplete",
				"ignoretimescale", true));
	}

	public void FadeOut(float time) {
		if (null == Fade) {
			FadeMake ();
		}
		iTween iTweenComponent = gameObject.GetComponent<iTween>();
		if (null != iTweenComponent)
			Destroy(iTweenComponent);

		fadeTime = time;
		Fade.gameObject.SetActive(true);
		// IsFadeOut and IsFadeIn mean a fade is running, not that it has finished; the completion
		// callbacks reset them to false.
		IsFadeOut = true;

		Color color = Color.black;
		color.a = 1.0f;
		Fade.color = color;

		_loadingObjects.SetActive (true);
		StartCoroutine (WaitFadeOut ());
	}

	/// <summary>
	/// Holds the screen black while LoadingOn was last set true, then tweens alpha from 1 to 0 over
	/// fadeTime.
	/// </summary>
	IEnumerator WaitFadeOut(){
		while (_isLoading) {
			yield return null;
		}

		iTween.ValueTo (gameObject, iTween.Hash ("from", 1.0f,
			"to", 0.0f,
			"time", fadeTime,
			"onupdate", "SetValue",
			"oncomplete", "onFadeOutComplete",
			"ignoretimescale", true));
	}

	public void FadeInLoadLevel(string nextScene, float time) {
		if (false == string.IsNullOrEmpty (nextScene)) {
			// Calls made while a fade-in is already running are ignored, so a scene change can't
			// be queued twice.
			if (false == IsFadeIn) {
				stopLoadLevel = false;

				FadeIn (time);
				StartCoroutine(WaitForFadeOut(nextScene));
			}
		}
	}

	IEnumerator WaitForFadeOut(string nextScene) {
		while (IsFadeIn == true) {
			yield return null;
		}
		GameDataModule.DeleteData ();

		// Calling StopLoadLevel during the fade cancels the load and leaves queued actions in the
		// list for a later transition.
		if (false == stopLoadLevel) {
			if (beforeTransitionActionList != null && beforeTransitionActionList.Count > 0) {
				beforeTransitionActionList.ForEach(action => {
					action.Invoke();
				});
				beforeTransitionActionList.Clear();
			}
			SceneManager.LoadScene (nextScene);
		}
	}

	// アルファ値変更
	void SetValue(float alpha) {
		Fade.color = new Color(0.0f, 0.0f, 0.0f, alpha);
		_loadingObjects.SetActive ((alpha == 1.0f) ? true : false);
	}

	public void FadeMake (){
		if (null == Fade) {
			GameObject Objects = GameObject.Find ("Fade");
			if (Objects == null) {
				Objects = (GameObject)Instantiate (Resources.Load ("Prefab/UI/Common/Fade"));

				GameObject parent = null;
				if (GameObject.Find ("OverlayUI") != null) {
					parent = GameObject.Find ("OverlayUI");
				} else if (GameObject.Find ("Foreground") != null) {
					parent = GameObject.Find ("Foreground");
				} else {
					parent = GameObject.Find ("UI");
				}

				if (parent != null) {
					Objects.transform.SetParent (parent.transform);
				}

				Objects.name = "Fade";
				Objects.transform.localScale = Vector3.one;
			}

			Fade = Objects.transform.FindChild ("Panel").GetComponent<Image> ();

			float standard = 1.0f;
			float w = Screen.width;
			float h = Screen.height;

			// standard is always at least 1. Example: a 720x1280 screen gives standard 1.5, w =
			// 720*1.5*1.01 = 1090.8 and h = 1090.8/9*16 = 1939.2, so height follows width at 9:16
			// and the 1% adds overhang.
			if (Screen.height > 1920.0f) {
				standard = Screen.height / 1920.0f;
			} else {
				standard = 1920.0f / Screen.height;
			}

			w = w * standard + w * standard * 0.01f;
			h = w / 9 * 16;

			RectTransform rt = (RectTransform)Fade.GetComponent<RectTransform>();
			rt.sizeDelta = new Vector2(w, h);
			Fade.transform.parent.transform.localPosition = Vector3.zero;

			Color color = Color.black;
			Fade.color = color;

			_loadingObjects = Objects.transform.FindChild ("AnimationObj").gameObject;
		}
	}
	bool stopLoadLevel = false;
	public void StopLoadLevel(){
		stopLoadLevel = true;
	}

	public void OnLoadLeveL(){
		stopLoadLevel = false;
	}

	List<UnityEngine.Events.UnityAction> beforeTransitionActionList = new List<UnityEngine.Events.UnityAction>();
	

	public float GetFadeAlpha(){
		return (null != Fade) ? Fade.color.a : 0;
	}

	public void SetBeforeTransitionAction(UnityEngine.Events.UnityAction setAction){
		if (setAction != null) {
			beforeTransitionActionList.Add (setAction);
		}
	}
}
