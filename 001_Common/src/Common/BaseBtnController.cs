/*
 * Sets up a UI Button from inspector settings. In Start it registers, in this order, a sound
 * effect for the button type, the show/hide handling and a scene transition. Show and Hide are
 * coroutines started for each listed object. The object's ACTION chooses between a plain toggle, a
 * screen fade that is waited on through FadeBase, and a WindowBase open or close animation. Scene
 * changes write the target scene to PlayerPrefs under next_scene, then FadeBase fades into the
 * download scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Collections;
using Scene;

namespace Common
{
	public class BaseBtnController : MonoBehaviour {

		/// <summary>ボタン種類.</summary>
		[SerializeField]
		BTN_TYPE _btnType = BTN_TYPE.OTHER;

		/// <summary>アクションカテゴリー（タグ作成暫定対応）</summary>
		public enum ACTION
		{
			NONE = 0,
			WINDOW = 1,
			FADE = 2
		}

		/// <summary>シーンカテゴリー</summary>
		public enum SCENES
		{
			NONE,
			ETCMENU,
			HOME,
			MAIN,
			MISSION,
			PRESENT_BOX,
			SHOP,
			TITLE,
			MAPSELECT,
			ADVENTURE,
			RANKING,
			DOWNLOAD,
			RESULT,
			SPLASH,
			TUTORIAL,
			HOME_POPUP,
			TRANSFORM,
			MINI_GAME,
			PUZZLE_START,
			PUZZLE,
			ORB_SET,
			PUZZLE_RESULT,
			MINI_GAME_SHOP,
			GACHA_LIST,
			GACHA,
			GACHA_RESULT
		}

		/// <summary>ボタンタイプ.</summary>
		public enum BTN_TYPE
		{
			///はい
			YES = 0,
			///いいえ
			NO,
			///その他
			OTHER,
			///ランチャー
			LAUNCHER
		}

		/// <summary>シーン遷移の次のシーン.</summary>
		[SerializeField]
		SCENES transScene;

		/// <summary>表示するオブジェクト.</summary>
		[SerializeField]
		changeActiveObj[] showObjs;

		/// <summary>非表示にするオブジェクト.</summary>
		[SerializeField]
		changeActiveObj[] hideObjs;		

		/// <summary>
		/// Serializable so that each object/action pair can be edited as an entry of the inspector
		/// arrays.
		/// </summary>
		[System.Serializable]
		class changeActiveObj
		{
			/// <summary>表示・非表示するオブジェクト</summary>
			public GameObject Obj;
			/// <summary>表示・非表示アクションを指定</summary>
			public ACTION actionCategory;
		}

		/// <summary>ボタン.</summary>
		Button button;

		/// <summary>獲得行動ID保有.</summary>
		int id;

		/// <summary>ボタンアクション.</summary>
		void Start()
		{
			//ボタン取得.
			button = GetComponent<Button>();

			//デフォルトボタン
			if (_btnType == BTN_TYPE.YES) {
				button.onClick.AddListener(() => {
					AudioManager.Instance.Play ("SE_ok_button", false, 0f, 0f);
				});
			}
			//ｷｬﾝｾﾙボタン
			else if (_btnType == BTN_TYPE.NO) {
				button.onClick.AddListener(() => {
					AudioManager.Instance.Play ("SE_cancel", false, 0f, 0f);
				});
			}
			//ﾗﾝﾁｬｰﾎﾞﾀﾝ
			else if (_btnType == BTN_TYPE.LAUNCHER) {
				button.onClick.AddListener(() => {
					AudioManager.Instance.Play ("SE_launcher", false, 0f, 0f);
				});
			}

			//表示・非表示処理登録
			if (showObjs != null || hideObjs != null) {
				button.onClick.AddListener(ChangeDisableObj);
			}

			//Scene遷移処理登録
			if(transScene != SCENES.NONE){
				button.onClick.AddListener(SceneTransform);
			}
				
			
		}

		/// <summary>
		/// 表示・非表示ボタン.
		/// </summary>
		public void ChangeDisableObj(){

			if (showObjs != null){
				//表示処理
				foreach (changeActiveObj show in showObjs) {
					StartCoroutine(Show(show.Obj, show.actionCategory));
				}
			}

			if (hideObjs != null){
				//非表示処理
				foreach (changeActiveObj hide in hideObjs) {
					StartCoroutine(Hide(hide.Obj, hide.actionCategory));
				}
			}
		}

		/// <summary>
		/// 表示処理.
		/// </summary>
		/// <param name="obj">対象オブジェクト.</param>
		/// <param name="actionCategory">アクションカテゴリー.</param>
		public IEnumerator Show(GameObject obj, ACTION actionCategory){

			// The object is activated before the switch, so NONE only shows it, while FADE and
			// WINDOW then add their animation.
			obj.SetActive(true);

			switch(actionCategory){
			case ACTION.FADE:
				FadeBase.Instance.FadeIn(1f);
				// The coroutine stays alive, checking once per frame, until FadeBase.IsFadeIn
				// turns false.
				while(FadeBase.Instance.IsFadeIn)
				{
					yield return null;
				}
				break;
			case ACTION.WINDOW:
				WindowBase.WindowAppearanceAnim(obj);
				break;
			}
		}

		/// <summary>
		/// 非表示処理.
		/// </summary>
		/// <param name="obj">対象オブジェクト.</param>
		/// <param name="actionCategory">アクションカテゴリー.</param>
		public IEnumerator Hide(GameObject obj, ACTION actionCategory){
			// Only NONE deactivates the object directly; FADE leaves it active, and WINDOW leaves
			// the hiding to WindowDeleteAnim.
			switch(actionCategory){
			case ACTION.FADE:
				FadeBase.Instance.FadeOut(1f);
				while (FadeBase.Instance.IsFadeOut) {
					yield return null;
				}

				break;
			case ACTION.WINDOW:

				WindowBase.WindowDeleteAnim(obj,null,false);				

				break;
			case ACTION.NONE:
				obj.SetActive(false);
				break;
			}
			
			yield break;
		}

		/// <summary>
		/// シーン遷移.
		/// </summary>
		public void SceneTransform(){

			// On the first launch the stored destination is TUTORIAL, whatever transScene says.
			if(GameManager.Instance._isFirstTimeStart)
			{
				PlayerPrefs.SetInt("next_scene", (int)SCENES.TUTORIAL);
			}else{
				PlayerPrefs.SetInt("next_scene", (int)transScene);
			}

			PlayerPrefs.Save ();

			//フェードさせる
			FadeBase.Instance.FadeInLoadLevel(CommonConst.SCENE_MST[(int)SCENES.DOWNLOAD], 1f);
			FadeBase.Instance.FadeMake();	
		}

		public SCENES getTransScene(){
			return transScene;
		}

		/// <summary>獲得行動IDの設定.</summary>
		public int accessId
		{
			get {return id;}
			set {id = value;}
		}
	}
}
