/*
 * Animates an item image dropping onto a character, then reacts to the outcome of an evolution
 * attempt. ItemSetting plays the drop sound, keeps the effect and starts ItemDrop. ItemDrop slides
 * the item down to its resting height and hides it, then uses isSuccess and code either to attach
 * the effect and open the transform box, or to show a caution message, clear the shared mask and
 * destroy the item. The item's parent must carry HomeOyajiController.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Scene;

namespace Common
{
    public class ItemManager : MonoBehaviour
    {
        private ParticleSystem _favoriteEffect;

        public void ItemSetting(string imgPath, bool isSuccess, int code, ParticleSystem favoriteEffect)
        {
            // SE再生
            AudioManager.Instance.Play("SE_itemsdrop");

            // 成功時のエフェクト画像を保持
            _favoriteEffect = favoriteEffect;

            // 落下処理開始
            this.StartCoroutine(ItemDrop(imgPath, isSuccess, code));
        }

        // 落下処理
        public IEnumerator ItemDrop(string imgPath, bool isSuccess, int code)
        {
            // Starts 40 units above its resting height and falls 1.4 units every 0.02 seconds, so
            // the drop takes 29 steps, about 0.6 seconds plus frame delays.
            float defY = this.transform.localPosition.y;
            this.transform.localPosition = new Vector3(this.transform.localPosition.x, defY + 40f, this.transform.localPosition.z);
            Image itemImg = this.transform.FindChild("ItemImg").GetComponent<Image>();
            // The sprite is looked up by imgPath in HomeManager's pool.
            itemImg.sprite = HomeManager.Instance._evolItemiImgPool[imgPath];
            while (defY < this.transform.localPosition.y)
            {
                // The loop stops once the item reaches or passes its resting height, so it can end
                // up to 1.4 units below it; z is set to 0 on each step.
                this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y - 1.4f, 0);
                yield return new WaitForSeconds(0.02f);
            }

            // ドロップ後は無しにする
            itemImg.color = new Color(0, 0, 0, 0);
            // SE終了
            AudioManager.Instance.Stop("SE_itemsdrop");

            HomeOyajiController oyajiCtrl = this.transform.parent.GetComponent<HomeOyajiController>();
            // 進化に成功した場合
            if (isSuccess)
            {
                // On success the effect goes under the character and the item is left in place,
                // hidden.
                CommonUtil.Instance.SetChild(oyajiCtrl.gameObject, _favoriteEffect.gameObject);
                yield return new WaitForSeconds(0.5f);

                oyajiCtrl.ShowTransformBox();
            }
            else
            {
                switch (code)
                {
                    // 期間外の場合
                    case 0:
                        CommonUtil.Instance.SetChild(oyajiCtrl.gameObject, _favoriteEffect.gameObject);
                        yield return new WaitForSeconds(0.5f);

                        DetailPopUpManager._mask.SetActive(false);
                        Destroy(this.gameObject);
                        yield break;

                    // 好感度が足りない場合
                    case 101:
                        oyajiCtrl.OyajiStateSet(CHARA_STATE.VIOLENT);
                        yield return new WaitForSeconds(0.5f);

                        // Runs after ShowTweet finishes. The message popup's own callback then
                        // resets the character's state, hides its balloon, clears the mask and
                        // destroys this item, so the item lives until the message is closed.
                        UnityAction callback = () =>
                        {
                            CommonUtil.Instance.ShowMsgPop(MsgConst.CAUTION_MSG[17], 35, callback: () =>
                            {
                                oyajiCtrl.OyajiStateSet(CHARA_STATE.STOP);
                                oyajiCtrl.OyajiStateSet(CHARA_STATE.WARK);
                                oyajiCtrl.BalloonSetActive(false);
                                DetailPopUpManager._mask.SetActive(false);
                                Destroy(this.gameObject);
                            });
                        };
                        this.StartCoroutine(oyajiCtrl.ShowTweet(true, true, callback));

                        yield break;

                    // アイテムが足りない場合
                    case 102:
                    case 103:
                        CommonUtil.Instance.ShowMsgPop(MsgConst.CAUTION_MSG[16], 35, false);
                        yield return new WaitForSeconds(0.05f);

                        DetailPopUpManager._mask.SetActive(false);
                        Destroy(this.gameObject);
                        yield break;

                    // Any other failure code leaves the item and the mask as they are.
                    default:
                        yield break;
                }
            }
        }
    }
}
