/*
 * Plays the box-break sequence that shows an oyaji's transformation, then returns to the home
 * scene. The box shakes for two seconds and swaps to nextImg, and TransformManager performs the
 * transform while the sounds change over. After a short wait the box tint drops and the
 * after-change sound plays. Two seconds later the home scene is stored in PlayerPrefs and a
 * fade-out load of it begins.
 */
using UnityEngine;
using UnityEngine.UI;
using Common;
using System.Collections;

namespace Scene
{
    public class OyajiTransformBox : MonoBehaviour
    {
        #region イメージ
        /// <summary>
        /// 次のシーンイメージ
        /// </summary>
        [SerializeField]
        private Sprite nextImg;
        #endregion

        /// <summary>
        /// おやじ変身
        /// </summary>
        private IEnumerator OyajiTransform()
        {
            // 画面を縦揺れ
            iTween.ShakeScale(gameObject, iTween.Hash("x", 1.5f, "y", 0.5f, "time", 2.0f, "islocal", true));

            // 2秒待機
            yield return new WaitForSeconds(2.0f);

            // 次のシーンのイメージに変更
            gameObject.transform.GetComponent<Image>().sprite = nextImg;
            AudioManager.Instance.Play("SE_box_break", false);
            // The break sound starts first, and the looping change sound is stopped only after the
            // transform call.
            TransformManager.OyajiTransform();
            AudioManager.Instance.Stop("SE_oyaji_change");

            // 1秒待機
            yield return new WaitForSeconds(1.0f);

            // おやじの色が後々変更されるので見えなくする
            gameObject.GetComponent<Image>().color = new Color32(1, 1, 1, 1);

            // 変身SE
            AudioManager.Instance.Play("SE_oyaji_change_after", false);

            // 2秒待機
            yield return new WaitForSeconds(2.0f);

            // フェードアウト
            FadeBase.Instance.IsFadeOut = true;

            // 勝利結果に移動
            PlayerPrefs.SetInt("next_scene", (int)BaseBtnController.SCENES.HOME);
            // The next_scene value is saved before the fade starts, so the loading step can read
            // it.
            PlayerPrefs.Save();
            // Loads the home scene's name from SCENE_MST with a one-second fade.
            FadeBase.Instance.FadeInLoadLevel(CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.HOME], 1.0f);
            FadeBase.Instance.FadeMake();
            FadeBase.Instance.LoadingOn = true;
        }
    }
}
