/*
 * Plays the animated gacha reveal and then hands over to the result scene. Start loads the
 * cardboard and rarity-text sprites from asset bundles in a nested chain, then shakes and zooms
 * the room until the door-knob prompt appears. The public Bloom method starts the next chain:
 * bloom up and down, Fade swaps the room for the box view, BoxOpen animates the box, and
 * FlashOrbEffect shows each entry of GachaListManager._gachaResult in turn. Each animation is a
 * coroutine that changes one value per frame and starts a new copy of itself until it reaches a
 * limit, then runs a callback, so stages are chained through callbacks.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityStandardAssets.ImageEffects;
using Common;

namespace Scene
{
	public class GachaController : MonoBehaviour
	{
		[SerializeField]
		private Button _gachaSkipBtn;
		[SerializeField]
		private Transform _room;
		[SerializeField]
		private Image _maskImage;
		[SerializeField]
		private DoorKnobRotation _doorKnobRotate;
		[SerializeField]
		private Image _door;
		[SerializeField]
		private GameObject _oyaji;
		[SerializeField]
		private Sprite _doorOpenImg;
		[SerializeField]
		private BloomOptimized _bloom;
		[SerializeField]
		private GameObject _yajirushi01, _yajirushi02, _rotateText;
		[SerializeField]
		private GameObject _cardBoard;
		[SerializeField]
		private GameObject _cardBoardBack, _cardBoardFront;
		/// <summary>
		/// Opening-animation frames for the box front, filled in Start; frame 0 is the closed box
		/// and BoxOpen plays the rest.
		/// </summary>
		private Sprite[] _multipleCardBoardFront;
		private Sprite[] _multipleCardBoardBack;
		[SerializeField]
		private GameObject _gachaObj;
		[SerializeField]
		private Image _rareText;
		[SerializeField]
		private ParticleSystem _effect01, _effect02, _effect03;
		/// <summary>
		/// Indexed directly by a result's rare value, so that value must be 0 to 3.
		/// </summary>
		private string[] _rarity_show_se = { "SE_normal_show", "SE_rare_show", "SE_sr_show", "SE_ur_show" };
		[SerializeField]
		private Sprite _questionCircle;
		private List<Sprite> _rareTextImage;
		/// <summary>
		/// Set by the skip button; when true, the zoom callback leaves coroutines running and the
		/// end of the reveal does not start its own transition.
		/// </summary>
		private bool _isSkip;
		/// <summary>
		/// While true, Shake keeps restarting itself; the room zoom's callback clears it.
		/// </summary>
		private bool _isMove;
		/// <summary>
		/// Static so another scene can set it through _setorbGetFlg before this scene starts; true
		/// selects the orb cardboard sprites, false the item ones.
		/// </summary>
		private static bool _orbGetFlg = false;

		/// <summary>
		/// 最高レアリティセット
		/// </summary>
		private static int _topRare = -1;
		/// <summary>
		/// Write-only static entry for the top rarity; the value stays after this scene is
		/// destroyed because the field is static.
		/// </summary>
		public static int _setTopRare {
			set {
				if (value.GetType() == _topRare.GetType()) {
					_topRare = value;
				}
			}
		}
		public static bool _setorbGetFlg {
			set {
				if (value.GetType() == _orbGetFlg.GetType()) {
					_orbGetFlg = value;
				}
			}
		}

		// Use this for initialization
		void Awake()
		{
			// Hands Destoracter to FadeBase as its before-transition action, so this object is
			// deactivated and destroyed when FadeBase runs that action.
			FadeBase.Instance.SetBeforeTransitionAction(Destoracter);
		}

		// Use this for initialization
		void Start()
		{
			// テスト用(ガチャから戻ってきた場合は処理しない)
			if (_topRare == -1) {
				// With no top rarity set, nothing is loaded, the skip button gets no listener and
				// no animation starts.
				return;
			}

			// 再生
			AudioManager.Instance.AudioSet(CommonConst.BGM_NAMES["GACHA"], 1, 0.5f);
			AudioManager.Instance.Play(CommonConst.BGM_NAMES["GACHA"], true);

			// アセットロード
			StartCoroutine(new LoadAssetBundle().LoadSetSingleSprite(CommonConst.ASSET_BUNDLE_NAMES["GACHA_CARDBOARD"], null, (List<Sprite> cardBoardRareImg) => {
				// レアリティテキスト用
				StartCoroutine(new LoadAssetBundle().LoadSetSingleSprite(CommonConst.ASSET_BUNDLE_NAMES["GACHA_RARTY_TEXT"], null, (List<Sprite> rareTextList) => {
					// Kept for FlashOrbEffect, which indexes it by _gachaResultRarity values.
					_rareTextImage = rareTextList;

					string cardBaordFrontName = string.Empty;
					string cardBoardBackName = string.Empty;

					// 結果によってtypeが変わる
					if (_orbGetFlg) {
						// Index 0 is kept for the item box, so an orb result with top rarity 0
						// reuses index 1. Example: _topRare 2 uses cardBoardRareImg[2] and the SR
						// front/back frames. Any value outside 0 to 3 leaves both names empty.
						_cardBoard.GetComponent<Image>().sprite = (_topRare == 0) ? cardBoardRareImg[1] : cardBoardRareImg[(int)_topRare];

						switch (_topRare) {
						case 0:
						case 1:
							cardBaordFrontName = "cardboard_N_Front";
							cardBoardBackName = "cardboard_N_Back";
							break;
						case 2:
							cardBaordFrontName = "cardboard_SR_Front";
							cardBoardBackName = "cardboard_SR_Back";
							break;
						case 3:
							cardBaordFrontName = "cardboard_UR_Front";
							cardBoardBackName = "cardboard_UR_Back";
							break;
						default:
							break;
						}
					} else {
						_cardBoard.GetComponent<Image>().sprite = cardBoardRareImg[0];

						cardBaordFrontName = "cardboard_Item_Front";
						cardBoardBackName = "cardboard_Item_Back";
					}

					// デフォルト箱セット
					StartCoroutine(new LoadAssetBundle().LoadSetSprite(CommonConst.ASSET_BUNDLE_NAMES["GACHA_CARDBOARD_FRONT"], cardBaordFrontName, (Sprite[] cardBoardFront) => {
						_multipleCardBoardFront = cardBoardFront;
						// Frame 0 is the closed box, shown until BoxOpen plays the other frames.
						_cardBoardFront.GetComponent<Image>().sprite = _multipleCardBoardFront[0];

						StartCoroutine(new LoadAssetBundle().LoadSetSprite(CommonConst.ASSET_BUNDLE_NAMES["GACHA_CARDBOARD_BACK"], cardBoardBackName, (Sprite[] cardBoardBack) => {
							_multipleCardBoardBack = cardBoardBack;
							_cardBoardBack.GetComponent<Image>().sprite = _multipleCardBoardBack[0];

							// Added only after all four bundles have loaded. Pressing it stores
							// GACHA_RESULT as next_scene and starts the fade there. It does not
							// stop the running coroutines.
							_gachaSkipBtn.onClick.AddListener(() => {
								_isSkip = true;
								_gachaSkipBtn.gameObject.SetActive(false);
								_maskImage.gameObject.SetActive(true);
								PlayerPrefs.SetInt("next_scene", (int)BaseBtnController.SCENES.GACHA_RESULT);
								PlayerPrefs.Save();
								FadeBase.Instance.FadeInLoadLevel(CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.GACHA_RESULT], 1f);
								FadeBase.Instance.FadeMake();

							});

							// Must be true before Shake starts, or Shake would end after its first
							// step.
							_isMove = true;

							// Moves the room's y by 2.5 per frame, folded into 0 to 30.
							StartCoroutine(Shake(_room, _room.localPosition, 2.5f, 30f));

							// Grows the room's scale by 0.009 per frame up to 1.7; from scale 1
							// this takes 78 frames (1 + 78 × 0.009 = 1.702, clamped to 1.7).
							StartCoroutine(IncrementScale(_room, 0.009f, 1.7f, () => {
								if (!_isSkip) {
									// Stops every coroutine started by this component, which ends
									// Shake at once.
									StopAllCoroutines();
								}
								_isMove = false;
								_doorKnobRotate._setIsRotate = true;
								_gachaSkipBtn.gameObject.SetActive(false);

								_yajirushi01.SetActive(true);
								_yajirushi02.SetActive(true);
								_rotateText.SetActive(true);
								// GameObject.Find returns only active objects, so the objects
								// named here must be active at this point.
								GameObject.Find("yajirushi2").GetComponent<LoopScaleChange>().Play();
								GameObject.Find("RotateText").GetComponent<SimpleAnimation>().Play();
							}));

							// Cleared only once the last bundle is in and the intro animation has
							// started.
							FadeBase.Instance.LoadingOn = false;
						}));
					}));
				}));

			}));
		}

		private void Destoracter()
		{
			// Destroy takes effect at the end of the frame, so deactivating first hides the object
			// at once.
			this.gameObject.SetActive(false);
			Destroy(this.gameObject);
		}

		void OnDestroy() {
			_gachaSkipBtn = null;
			_room = null;
			_maskImage = null;
			_doorKnobRotate = null;
			_door = null;
			_oyaji = null;
			_doorOpenImg = null;
			_bloom = null;
			_yajirushi01 = null;
			_yajirushi02 = null;
			_rotateText = null;
			_cardBoard = null;
			_cardBoardBack = null;
			_cardBoardFront = null;
			_gachaObj = null;
			_rareText = null;
			_effect01 = null;
			_effect02 = null;
			_effect03 = null;
			_questionCircle = null;

			// Resets the audio set up for this scene once the object is destroyed.
			AudioManager.Instance.AudioReset();
		}

		/// <summary>
		/// ガタガタ震える
		/// </summary>
		/// <param name="t">T.</param>
		/// <param name="v">V.</param>
		/// <param name="v2">V2.</param>
		/// <param name="maxV">Max v.</param>
		IEnumerator Shake(Transform t, Vector3 v, float v2, float maxV)
		{
			// v accumulates v2 on each call and PingPong folds its y into 0 to maxV. Example: step
			// 2.5, max 30 gives y 2.5, 5, … 30 after 12 frames, then 27.5 back down. x and z are
			// forced to 0.
			v += new Vector3(0, v2, 0);
			t.localPosition = new Vector3(0, Mathf.PingPong(v.y, maxV), 0);

			if (!_isMove) {
				yield break;
			}

			yield return new WaitForEndOfFrame();

			// Each step starts a new coroutine rather than looping, so one step runs per frame
			// until _isMove is false.
			StartCoroutine(Shake(t, v, v2, maxV));
		}

		/// <summary>
		/// エフェクト
		/// </summary>
		public IEnumerator Bloom()
		{
			// Hides the knob and prompts and shows the open door before the light effect starts.
			_doorKnobRotate.gameObject.SetActive(false);
			_door.sprite = _doorOpenImg;
			_yajirushi01.SetActive(false);
			_yajirushi02.SetActive(false);
			_rotateText.SetActive(false);

			// 明るく
			StartCoroutine(IncrementBloom(_bloom, 0.02f, 2.0f, () => {
				_oyaji.SetActive(true);
				_cardBoard.SetActive(true);

				// 暗く
				StartCoroutine(DecrementBloom(_bloom, 0.05f, 0f, () => {
					StartCoroutine(Fade());

					// The cardboard grows to 1.1 while sliding down on y by 2 per frame to -340,
					// alongside the fade.
					StartCoroutine(IncrementScale(_cardBoard.transform, 0.005f, 1.1f, null));
					StartCoroutine(DecrementPos(_cardBoard.transform, 2f, -340f, 1, null));
				}));
			}));

			// Returns at once; the work continues in the coroutines it started.
			yield break;
		}

		/// <summary>
		/// フェード
		/// </summary>
		IEnumerator Fade()
		{
			// After 0.1 s, the mask's alpha rises by 0.01 per frame to 1 from whatever value it
			// has.
			yield return new WaitForSeconds(0.1f);
			_maskImage.gameObject.SetActive(true);

			StartCoroutine(IncrementAlpha(_maskImage, 0.01f, 1f, () => {
				GameObject.Find("Light").GetComponent<SimpleAnimation>().Play();
				// The swap to the box view happens while the mask is fully opaque, so it is
				// hidden.
				_room.gameObject.SetActive(false);
				_gachaObj.SetActive(true);
				_cardBoardFront.SetActive(true);

				// Fades the mask back out at 0.02 per frame and only then opens the box.
				StartCoroutine(DecrementAlpha(_maskImage, 0.02f, 0f, () => {
					StartCoroutine(BoxOpen());
				}));
			}));

			yield break;
		}

		/// <summary>
		/// 箱が開く
		/// </summary>
		IEnumerator BoxOpen()
		{
			// 途中でガチャスキップできるボタンを表示しとく
			_gachaSkipBtn.gameObject.SetActive(true);

			// Main-Gacha BGM停止
			AudioManager.Instance.Stop(CommonConst.BGM_NAMES["GACHA"]);

			// Leaves a 0.3 s gap between stopping the gacha BGM and starting the result BGM.
			yield return new WaitForSeconds(.3f);

			AudioManager.Instance.AudioSet(CommonConst.BGM_NAMES["GACHA_RESULT"], 1, 0.5f);
			AudioManager.Instance.Play(CommonConst.BGM_NAMES["GACHA_RESULT"], true);

			AudioManager.Instance.Play("SE_cardboard_open");

			StartCoroutine(FrameByFrame(_cardBoardBack.GetComponent<Image>(), _multipleCardBoardBack, 0, null));
			// The front starts at frame 1 because frame 0 is already shown.
			StartCoroutine(FrameByFrame(_cardBoardFront.GetComponent<Image>(), _multipleCardBoardFront, 1, null));

			yield return new WaitForSeconds(.2f);

			// Starts the reveal with the first result after 0.2 s.
			FlashOrbEffect(0);
		}

		/// <summary>
		/// 光るエフェクト
		/// </summary>
		void FlashOrbEffect(int idx)
		{
			// Shows result idx, then calls itself for the next one. The object rises 30 per frame
			// until y reaches 70. Example: from -760 this takes 28 frames, since -760 + 28 × 30 =
			// 80, which is clamped to 70.
			_effect01.Play();

			StartCoroutine(IncrementPos(_gachaObj.transform, 30, 70f, 1, () => {
				// 効果音セット
				AudioManager.Instance.Play(_rarity_show_se[GachaListManager._gachaResult[idx].rare]);

				_effect01.Stop();
				_effect02.gameObject.SetActive(true);
				// Only the last result's effect loops, so it keeps playing until the 3 s wait
				// below stops it.
				_effect02.loop = (GachaListManager._gachaResult.Count - 1) == idx ? true : false;

				switch (GachaListManager._gachaResult[idx].category) {
				//アイテム
				case (int)CommonConst._gachaContentsType.ITEM:
					// 画像セット
					_gachaObj.GetComponent<Image>().sprite = GachaListManager._getItemImageList[GachaListManager._gachaResult[idx].graphic];
					break;
				//オーブ
				case (int)CommonConst._gachaContentsType.ORB:
					_gachaObj.GetComponent<Image>().sprite = GachaListManager._getOrbImageList[GachaListManager._gachaResult[idx].graphic];
					// The orb aura is coloured by the result's element.
					_effect03.transform.FindChild("Aura2").GetComponent<ParticleSystem>().startColor = CommonConst.ELEMENT_COLOR[GachaListManager._gachaResult[idx].element];

					// 演出
					_effect03.transform.FindChild("Plasma").gameObject.SetActive((GachaListManager._gachaResult[idx].rare >= (int)CommonConst._gachaRarity.SUPER_RARE) ? true : false);
					_effect03.transform.FindChild("Aura2").gameObject.SetActive((GachaListManager._gachaResult[idx].rare >= (int)CommonConst._gachaRarity.RARE) ? true : false);
					_effect03.transform.FindChild("UR_Aura").gameObject.SetActive((GachaListManager._gachaResult[idx].rare == (int)CommonConst._gachaRarity.ULTRA_RARE) ? true : false);
					_effect03.gameObject.SetActive(true);
					break;
				default:
					break;
				}

				// Maps each _gachaRarity value to the matching _gachaResultRarity sprite; NONE and
				// any other value leave the rarity text unchanged.
				switch (GachaListManager._gachaResult[idx].rare) {
				// NONE
				case (int)CommonConst._gachaRarity.NONE:
					break;
				// レア
				case (int)CommonConst._gachaRarity.RARE:
					_rareText.sprite = _rareTextImage[(int)CommonConst._gachaResultRarity.RARE];
					_rareText.gameObject.SetActive(true);
					break;
				// スーパーレア
				case (int)CommonConst._gachaRarity.SUPER_RARE:
					_rareText.sprite = _rareTextImage[(int)CommonConst._gachaResultRarity.SUPER_RARE];
					_rareText.gameObject.SetActive(true);
					break;
				// ウルトラレア
				case (int)CommonConst._gachaRarity.ULTRA_RARE:
					_rareText.sprite = _rareTextImage[(int)CommonConst._gachaResultRarity.ULTRA_RARE];
					_rareText.gameObject.SetActive(true);
					break;
				default:
					break;
				}

				_rareText.SetNativeSize();

				// The prefix ++ changes the local idx before the comparison, and the closure
				// captures that new value. Example: with 3 results, idx 0 becomes 1 and schedules
				// FlashOrbEffect(1); idx 2 becomes 3 and takes the final branch.
				if (GachaListManager._gachaResult.Count > ++idx) {
					StartCoroutine(WaitCallback(2f, () => {
						// エフェクトOFF
						_effect02.gameObject.SetActive(false);
						_effect03.gameObject.SetActive(false);
						_gachaObj.GetComponent<Image>().sprite = _questionCircle;

						// Returns the object to its start height so the next rise repeats the
						// 28-frame climb.
						_gachaObj.transform.localPosition = new Vector3(0f, -760, 0f);
						_rareText.gameObject.SetActive(false);

						//カードを1枚ずつ表示するとき
						FlashOrbEffect(idx);
					}));
				} else {
					// The mask comes back after Fade left its alpha at 0.
					_maskImage.gameObject.SetActive(true);
					// After the last result the player gets 3 s before the looping effect stops.
					StartCoroutine(WaitCallback(3f, () => {
						_effect02.Stop();

						if (!_isSkip) {
							_gachaSkipBtn.gameObject.SetActive(false);

							// Raises mask alpha by 0.02 per frame until it reaches 2, then stops
							// all coroutines and changes scene as the skip button does.
							StartCoroutine(IncrementAlpha(_maskImage, 0.02f, 2f, () => {
								StopAllCoroutines();
								PlayerPrefs.SetInt("next_scene", (int)BaseBtnController.SCENES.GACHA_RESULT);
								PlayerPrefs.Save();
								FadeBase.Instance.FadeInLoadLevel(CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.GACHA_RESULT], 1f);
								FadeBase.Instance.FadeMake();
							}));
						}
					}));
				}
			}));
		}

		/// <summary>
		/// フレームごとにイメージを変える
		/// </summary>
		/// <param name="image">Image</param>
		/// <param name="sprites">Sprites.</param>
		/// <param name="callback">Callback.</param>
		IEnumerator FrameByFrame(Image image, Sprite[] sprites, int s, UnityAction callback)
		{
			// Shows one frame every 0.05 s from index s and stops on the last one. Example: 5
			// sprites from s = 1 show frames 1 to 4.
			image.sprite = sprites[s];

			if (s == sprites.Length - 1) {
				yield break;
			}

			yield return new WaitForSeconds(.05f);

			StartCoroutine(FrameByFrame(image, sprites, ++s, callback));
		}

		/// <summary>
		/// スケールを大きくしていく
		/// </summary>
		/// <param name="t">T.</param>
		/// <param name="v">V.</param>
		/// <param name="maxV">Max v.</param>
		/// <param name="callback">Callback.</param>
		IEnumerator IncrementScale(Transform t, float v, float maxV, UnityAction callback)
		{
			// Grows x and y by v but tests only x; on reaching maxV it clamps both, keeps z and
			// runs the callback once.
			t.localScale += new Vector3(v, v, 0);

			if (t.localScale.x >= maxV) {
				t.localScale = new Vector3(maxV, maxV, t.localScale.z);
				if (callback != null) {
					callback();
				}
				yield break;
			}

			yield return new WaitForEndOfFrame();

			StartCoroutine(IncrementScale(t, v, maxV, callback));
		}

		/// <summary>
		/// ポジションを移動
		/// </summary>
		/// <param name="t">T.</param>
		/// <param name="v">V.</param>
		/// <param name="maxV">Max v.</param>
		/// <param name="changePos">0:x, 1:y</param>
		/// <param name="callback">Callback.</param>
		IEnumerator IncrementPos(Transform t, float v, float maxV, int changePos, UnityAction callback)
		{
			// changePos 1 moves only y and 0 moves only x. The reached axis is clamped to maxV
			// before the callback runs.
			t.localPosition += new Vector3((changePos == 1) ? 0 : v, (changePos == 0) ? 0 : v, 0);

			if (((changePos == 1) ? t.localPosition.y : t.localPosition.x) >= maxV) {
				t.localPosition = new Vector3(((changePos == 1) ? t.localPosition.x : maxV), ((changePos == 0) ? t.localPosition.y : maxV), t.localPosition.z);
				if (callback != null) {
					callback();
				}
				yield break;
			}

			yield return new WaitForEndOfFrame();

			StartCoroutine(IncrementPos(t, v, maxV, changePos, callback));
		}

		/// <summary>
		/// 徐々に見えるように
		/// </summary>
		/// <param name="image">Image.</param>
		/// <param name="v">V.</param>
		/// <param name="maxV">Max v.</param>
		/// <param name="callback">Callback.</param>
		IEnumerator IncrementAlpha(Image image, float v, float maxV, UnityAction callback)
		{
			// Adds v to alpha each frame, then clamps it to maxV and runs the callback once.
			image.color += new Color(0, 0, 0, v);

			if (image.color.a >= maxV) {
				image.color = new Vector4(image.color.r, image.color.g, image.color.b, maxV);
				if (callback != null) {
					callback();
				}
				yield break;
			}

			yield return new WaitForEndOfFrame();

			StartCoroutine(IncrementAlpha(image, v, maxV, callback));
		}

		/// <summary>
		/// Incremente Bloom
		/// </summary>
		/// <param name="bloom">Bloom.</param>
		/// <param name="v">V.</param>
		/// <param name="maxV">Max v.</param>
		/// <param name="callback">Callback.</param>
		IEnumerator IncrementBloom(BloomOptimized bloom, float v, float maxV, UnityAction callback)
		{
			// Same per-frame pattern as IncrementAlpha, applied to the bloom intensity.
			bloom.intensity += v;

			if (bloom.intensity >= maxV) {
				bloom.intensity = maxV;
				if (callback != null) {
					callback();
				}
				yield break;
			}

			yield return new WaitForEndOfFrame();

			StartCoroutine(IncrementBloom(bloom, v, maxV, callback));
		}

		/// <summary>
		/// 元いた場所にポジションを戻す(右 or 上に単方向移動してるのを中心点まで戻す)
		/// </summary>
		/// <param name="t">T.</param>
		/// <param name="v">V.</param>
		/// <param name="minV">Minimum v.</param>
		/// <param name="changePos">0:x, 1:y</param>
		/// <param name="callback">Callback.</param>
		IEnumerator DecrementPos(Transform t, float v, float minV, int changePos, UnityAction callback)
		{
			// Mirror of IncrementPos: subtracts v until the chosen axis is at or below minV, then
			// clamps it.
			t.localPosition -= new Vector3((changePos == 1) ? 0 : v, (changePos == 0) ? 0 : v, 0);

			if (((changePos == 1) ? t.localPosition.y : t.localPosition.x) <= minV) {
				t.localPosition = new Vector3(((changePos == 1) ? t.localPosition.x : minV), ((changePos == 0) ? t.localPosition.y : minV), t.localPosition.z);
				if (callback != null) {
					callback();
				}
				yield break;
			}

			yield return new WaitForEndOfFrame();

			StartCoroutine(DecrementPos(t, v, minV, changePos, callback));
		}

		/// <summary>
		/// 徐々に見えなくする
		/// </summary>
		/// <returns>The alpha.</returns>
		/// <param name="image">Image.</param>
		/// <param name="v">V.</param>
		/// <param name="minV">Minimum v.</param>
		/// <param name="callback">Callback.</param>
		IEnumerator DecrementAlpha(Image image, float v, float minV, UnityAction callback)
		{
			// Mirror of IncrementAlpha: lowers alpha until it is at or below minV.
			image.color -= new Color(0, 0, 0, v);

			if (image.color.a <= minV) {
				image.color = new Vector4(image.color.r, image.color.g, image.color.b, minV);
				if (callback != null) {
					callback();
				}
				yield break;
			}

			yield return new WaitForEndOfFrame();

			StartCoroutine(DecrementAlpha(image, v, minV, callback));
		}

		/// <summary>
		/// Decremente Bloom
		/// </summary>
		/// <param name="bloom">Bloom.</param>
		/// <param name="v">V.</param>
		/// <param name="minV">Minimum v.</param>
		/// <param name="callback">Callback.</param>
		IEnumerator DecrementBloom(BloomOptimized bloom, float v, float minV, UnityAction callback)
		{
			// Lowers the intensity each frame until it is at or below minV, then clamps it.
			bloom.intensity -= v;

			if (bloom.intensity <= minV) {
				bloom.intensity = minV;
				if (callback != null) {
					callback();
				}
				yield break;
			}

			yield return new WaitForEndOfFrame();

			StartCoroutine(DecrementBloom(bloom, v, minV, callback));
		}

		/// <summary>
		/// 待ち時間作って遷移
		/// </summary>
		/// <returns>The callback.</returns>
		/// <param name="second">Second.</param>
		/// <param name="callback">Callback.</param>
		IEnumerator WaitCallback(float second, UnityAction callback)
		{
			// Runs the callback once after the given delay, or just ends if the callback is null.
			yield return new WaitForSeconds(second);

			if (callback != null) {
				callback();
			}
		}
	}
}
