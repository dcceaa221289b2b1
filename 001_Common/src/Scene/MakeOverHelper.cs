/*
 * Plays a room makeover. SetFloorBG layers a new interior background over a floor's current one,
 * and MakeOver fills it in, removes the old background and reports the change to the server.
 * Without a floor, a caution message is shown instead.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

using LitJson;

using Common;
using Common.DataAccess;
using ApiAccess;

namespace Scene
{	
	public class MakeOverHelper : MonoBehaviour
	{
		[SerializeField] GameObject _makeOverPopUp;
		[SerializeField] Button _makeOverBtn;
		[SerializeField] GameObject _mask;
		Image _fillBeforeBG;
		Image _fillAfterBG;

		public void SetFloorBG(InteriorMaster interiorData, RectTransform floor)
		{
			if (floor != null)
			{
				_makeOverPopUp.SetActive(false);
				_mask.SetActive(false);
				_fillBeforeBG = floor.FindChild("RoomBG").GetComponent<Image>();
				_fillAfterBG = CommonUtil.Instance.SetChild(floor.gameObject, _fillBeforeBG.gameObject).GetComponent<Image>();
				_fillAfterBG.transform.SetAsFirstSibling();
				// After these two moves the old background is the first sibling and the new one
				// the second, so the new one draws over it as it fills.
				_fillBeforeBG.transform.SetAsFirstSibling();
				_fillAfterBG.sprite = HomeManager.Instance._interiorImgPool[interiorData.graphics];
				_fillAfterBG.fillAmount = 0.0f;
				StartCoroutine(MakeOver(interiorData.id, floor.name));
			}
			else{
				//未所持の場合
				CommonUtil.Instance.ShowMsgPop(MsgConst.CAUTION_MSG[8], 35, false, null, null, TextAnchor.MiddleLeft);
			}
		}

		public IEnumerator MakeOver(int id, string hierarchy)
		{
			// Raises the fill by 0.01 about every 0.01 s, so the full fill takes roughly a second
			// or more.
			while (_fillAfterBG.fillAmount != 1.0f)
			{
				_fillAfterBG.fillAmount += 0.01f;
				yield return new WaitForSeconds(0.01f);
			}

			GameObject.Destroy(_fillBeforeBG.gameObject);
			AudioManager.Instance.Play("SE_makeover", false, 0.0f, 0.0f);

			_makeOverBtn.interactable = true;
			// Sends the user id, the interior id and the floor object's name to the interior
			// change API.
			IDictionary post = new Dictionary<string, object>()
			{
				{ "user_id", PlayerPrefs.GetString("user_id") },
				{ "item_id", id },
				{ "hierarchy", hierarchy }
			};
			var request = new ApiRequest(ApiConfig.HOME_INTERIOR_CHANGE, post);
			ApiModule.ModuleInstance.SetApiRequest(request);
			ApiModule.ModuleInstance.AccessStart();
		}

		void OnDestroy()
		{
			_makeOverPopUp = null;
			_makeOverBtn = null;
			_mask = null;
			_fillBeforeBG = null;
			_fillAfterBG = null;
		}
	}
}
