/*
 * Plays a transformation scene. It reads the before and after names and asset paths from public
 * static fields, which must be set before Start runs. Start loads both sprites from the
 * "OYAJI_EVOLVE" bundle through CommonUtil, pools them by sprite name and starts LoadCheck.
 * LoadCheck waits until LoadAssetBundle has no pending files, takes the two sprites from the pool
 * by path, and plays the box animation with sound. It then shows a message and fades to the home
 * scene. OnDestroy clears the paths and references.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Common;

namespace Scene
{
    /// <summary>
    /// 変身シーン管理クラス.
    /// </summary>
    public class TransformManager : MonoBehaviour
    {
        public static string _beforeOyajiName = null;
        public static string _afterOyajiName = null;
        public static string _beforeOyajiPath = null;
        public static string _afterOyajiPath = null;
        /// <summary>
        /// Keyed by sprite name, and Dictionary.Add throws an ArgumentException on a duplicate key.
        /// LoadCheck clears the pool once both sprites are read, so each run starts empty.
        /// </summary>
        public static Dictionary<string, Sprite> _oyajiImgPool = new Dictionary<string, Sprite>();

        [SerializeField]
        private Image _activeTransBox = null;
        [SerializeField]
        private Sprite _breakBoxImg = null;
        [SerializeField]
        private GameObject _brightEffect = null;

        /// <summary>
        /// Static so that the static OyajiTransform can reach it. It is set only inside Start's
        /// load callback.
        /// </summary>
        private static Image _oyajiImage = null;
        private Sprite _oyajiBeforeImg = null;
        private Sprite _oyajiAfterImg = null;

        // ロードするアセットのリスト
        List<string> _useOyajiList = new List<string>();

        /// <summary>
        /// 起動されると同時に呼ばれる処理.
        /// </summary>
        private void Awake()
        {
            FadeBase.Instance.SetBeforeTransitionAction(Destoracter);
        }

        /// <summary>
        /// 開始
        /// </summary>
        private void Start()
        {
            // Path order here is before, then after; the lookup in LoadCheck does not rely on this
            // order, because it goes by key.
            _useOyajiList.Add(_beforeOyajiPath);
            _useOyajiList.Add(_afterOyajiPath);            

            // 変身演出用のおやじを取得
            CommonUtil.Instance.GetAssetSprite(CommonConst.ASSET_BUNDLE_NAMES["OYAJI_EVOLVE"], _useOyajiList, (sprites) =>
            {
                foreach (var _sprite in sprites)
                {
                    if (_sprite != null)
                    {
                        _oyajiImgPool.Add(_sprite.name, _sprite);
                    }
                }

                // Found only after the sprites arrive, so LoadCheck, started on the next line,
                // always has it assigned.
                _oyajiImage = transform.FindChild("OyajiImg").GetComponent<Image>();
                StartCoroutine(LoadCheck());
            });
        }

        /// <summary>
        /// ロード状況チェック関数.
        /// </summary>
        private IEnumerator LoadCheck()
        {
            // 全ボタン無効
            LauncherManager.ActiveInactiveSetting(false, LauncherManager.BTN_CATEGPRY.NONE);

            // Polls once per frame until LoadAssetBundle reports no files still loading.
            while (LoadAssetBundle._accessLoadingFiles.Count > 0)
            {
                yield return null;
            }

            FadeBase.Instance.LoadingOn = false;                        
            
            // A sprite that failed to load is left null, since null sprites are
            // skipped when filling the pool.
            _oyajiImgPool.TryGetValue(_beforeOyajiPath, out _oyajiBeforeImg);
            _oyajiImgPool.TryGetValue(_afterOyajiPath, out _oyajiAfterImg);
            _oyajiImgPool.Clear();
            _oyajiImage.sprite = _oyajiBeforeImg;
            
            yield return new WaitForSeconds(1);


            // --- 変身指示書SE --- //
            AudioManager.Instance.Play("SE_oyaji_change", false, 0, 0);

            // 箱が上昇してくる
            while (_activeTransBox.transform.localPosition.y >= _oyajiImage.transform.localPosition.y)
            {
                // Each pass lowers y by 7 and waits 0.01 s until the box is below the image. For
                // example, a box 70 units above stops after 11 passes, at 7 below.
                _activeTransBox.transform.localPosition = new Vector3(_activeTransBox.transform.localPosition.x,
                                                                     _activeTransBox.transform.localPosition.y - 7,
                                                                     0);

                yield return new WaitForSeconds(0.01F);
            }

            // --- 力を溜めて放出を表した演出 --- //
            float scaleX = 2;
            float scaleY = 2;
            float runTimes = 100;
            float runCnt = 0;
            while (runTimes != 0)
            {
                // runCnt goes 0, 1, 2, and at 2 it is reset to 0 and then incremented to 1. So
                // scale (2, 1.8) appears only on the first pass, and after that (2.5, 1.6) and
                // (1.8, 2) alternate. The 100 passes take at least 3 s.
                if (runCnt == 2)
                {
                    runCnt = 0;

                    scaleX = 1.8f;
                    scaleY = 2;
                }
                else if (runCnt == 1)
                {
                    scaleX = 2.5f;
                    scaleY = 1.6f;
                }
                else
                {
                    scaleX = 2f;
                    scaleY = 1.8f;
                }

                _activeTransBox.transform.localScale = new Vector3(scaleX, scaleY);
                runCnt++;
                runTimes--;

                yield return new WaitForSeconds(0.03F);
            }
            // --- 変身指示書SE停止 --- //
            AudioManager.Instance.Stop("SE_oyaji_change");
            // Puts the box back to its resting 2×2 scale once the shake ends.
            _activeTransBox.transform.localScale = new Vector3(2, 2);

            // 0.7秒待って 箱が割れる
            yield return new WaitForSeconds(0.7f);
            // --- 箱が割れるSE --- //
            AudioManager.Instance.Play("SE_box_break", false, 0, 0);
            yield return new WaitForSeconds(0.05f);
            // The short wait after the break sound means the cracked sprite appears just after the
            // sound starts.
            _activeTransBox.sprite = _breakBoxImg;

            // おやじ画像が後ろから重なる(自然）
            _oyajiImage.sprite = _oyajiAfterImg;
            _brightEffect.SetActive(true);
            yield return new WaitForSeconds(1);
            // The box is destroyed after one second, revealing the after image that was swapped in
            // underneath.
            Destroy(_activeTransBox.gameObject);

            // ---変身 --- //
            AudioManager.Instance.Play("SE_oyaji_change_after", false, 0, 0);

            yield return new WaitForSeconds(3.3f);

            // When the message closes, the callback saves HOME as "next_scene" and asks FadeBase
            // to load the home scene with a fade.
            CommonUtil.Instance.ShowMsgPop(TransformManager._beforeOyajiName + "が" + "\n" + TransformManager._afterOyajiName + "に変身しました。", CommonConst._ANIME_SPEED._40, false, () =>
            {
                Destroy(_brightEffect);
                FadeBase.Instance.IsFadeOut = true;
                PlayerPrefs.SetInt("next_scene", (int)BaseBtnController.SCENES.HOME);
                PlayerPrefs.Save();
                FadeBase.Instance.FadeInLoadLevel(CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.HOME], 1);
                FadeBase.Instance.FadeMake();
                FadeBase.Instance.LoadingOn = true;
            }, null, TextAnchor.MiddleCenter, null, true, string.Empty);
        }

        /// <summary>
        /// おやじ変身(変身後の画像に差し替える)
        /// </summary>
        public static void OyajiTransform()
        {
            // FindObjectOfType finds an active TransformManager. Its after sprite is set only in
            // LoadCheck, so calling this earlier assigns null.
            _oyajiImage.sprite = FindObjectOfType<TransformManager>()._oyajiAfterImg;
        }

        /// <summary>
        /// 自クラスを強制的に破棄
        /// </summary>
        private void Destoracter()
        {
            this.gameObject.SetActive(false);
            Destroy(this.gameObject);
        }

        /// <summary>
        /// リソース
        /// </summary>
        private void OnDestroy()
        {
            // Clearing the static paths means the next transformation must set them again before
            // the scene starts.
            _useOyajiList.Clear();
            _oyajiImage = null;
            _beforeOyajiPath = null;
            _afterOyajiPath = null;
            _breakBoxImg = null;
            _brightEffect = null;
            _oyajiBeforeImg = null;
            _oyajiAfterImg = null;
        }
    }
}
