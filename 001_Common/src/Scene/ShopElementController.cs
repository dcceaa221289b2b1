/*
 * Fills one shop row from a dictionary of item data and tracks a purchase quantity with arrow
 * buttons. Set must run first: it reads event_flag, sale_flag, price and name, caps the owned
 * counts to 0..9999 and draws them as digit images, or, when possibleOpen is false, switches to a
 * compact layout that moves the price and purchase button and hides the owned-count area.
 * OnCountUp and OnCountDown then change itemCount, redraw the count and the total price, and call
 * CheckArrowButton. CheckArrowButton uses the price and hasExchangeCount stored by Set to decide
 * whether one more unit is affordable.
 */
namespace Scene
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Common;
	using UnityEngine;
	using UnityEngine.UI;

	public class ShopElementController : MonoBehaviour
	{
		[SerializeField]
		private Image priceIcon;

		[SerializeField]
		private Text textPrice;

		[SerializeField]
		private Image itemIcon;

		[SerializeField]
		private Text textItemName;

		[SerializeField]
		private GameObject saleIcon;

		[SerializeField]
		private GameObject eventIcon;

		[SerializeField]
		private Text textInfomation;

		[SerializeField]
		private Text textCount;

		[SerializeField]
		private GameObject leftArrow;

		[SerializeField]
		private GameObject rightArrow;

		[SerializeField]
		private Transform hasNumberParent;

		[SerializeField]
		private Image hasExchangeItemIcon;

		[SerializeField]
		private Transform hasExchangeNumberParent;

		[SerializeField]
		private CallBackButtonController callBackButton;

		private int hasCount;

		private int hasExchangeCount;

		private int price;

		private IDictionary shopItemData;

		private readonly UnityEngine.Vector3 POSITION_ACCOUNTING_PURCHASE_BUTTON = new UnityEngine.Vector3(240f, -15f, 0f);

		private readonly UnityEngine.Vector3 POSITION_ACCOUNTING_PRICE_ICON = new UnityEngine.Vector3(-85f, -10f, 0f);

		private readonly UnityEngine.Vector3 POSITION_ACCOUNTING_PRICE_TEXT = new UnityEngine.Vector3(-50f, -15f, 0f);

		private readonly UnityEngine.Vector2 SIZE_TEXT_ACCOUNTING_PRICE = new UnityEngine.Vector2(165f, 90f);

		private int itemCount = 1;

		private const int LIMIT_ITEM_COUNT = 99;

		private const float SCALE_ITEM_ICON = 220f;

		public Image PriceIcon
		{
			get
			{
				return this.priceIcon;
			}
		}

		public Image ItemIcon
		{
			get
			{
				return this.itemIcon;
			}
		}

		public Image HasExchangeItemIcon
		{
			get
			{
				return this.hasExchangeItemIcon;
			}
		}

		public int ItemCount
		{
			get
			{
				return this.itemCount;
			}
		}

		public int HasCount
		{
			get
			{
				return this.hasCount;
			}
		}

		public int HasExchangeCount
		{
			get
			{
				return this.hasExchangeCount;
			}
		}

		public int Price
		{
			get
			{
				return this.price;
			}
		}

		public IDictionary ShopItemData
		{
			get
			{
				return this.shopItemData;
			}
		}

		/// <summary>
		/// possibleOpen chooses between the owned-count layout and the compact one, and isConsum
		/// decides whether the quantity arrows are used at all; a null setButtonParam hides the
		/// button instead of configuring it.
		/// </summary>
		public void Set(bool possibleOpen, bool isExchangeType, IDictionary setShopItemData, string info, int setHasCount, int setHasExchangeCount, CallBackButtonController.Paramerter setButtonParam, bool isConsum)
		{
			this.shopItemData = setShopItemData;
			this.textInfomation.text = info;
			if (!CommonUtil.IsEmpty(this.shopItemData, "event_flag") && Convert.ToInt32(this.shopItemData["event_flag"]) > 0)
			{
				this.eventIcon.SetActive(true);
			}
			else
			{
				this.eventIcon.SetActive(false);
			}
			if (!CommonUtil.IsEmpty(this.shopItemData, "sale_flag") && Convert.ToInt32(this.shopItemData["sale_flag"]) > 0)
			{
				this.saleIcon.SetActive(true);
			}
			else
			{
				this.saleIcon.SetActive(false);
			}
			if (setButtonParam != null)
			{
				this.callBackButton.Set(setButtonParam);
			}
			else
			{
				this.callBackButton.gameObject.SetActive(false);
			}
			// When price is missing or negative, the price text is left as it was and price keeps
			// its earlier value, 0 on a fresh instance, so later totals and affordability checks
			// use that value.
			if (!CommonUtil.IsEmpty(this.shopItemData, "price") && Convert.ToInt32(this.shopItemData["price"]) >= 0)
			{
				this.price = Convert.ToInt32(this.shopItemData["price"]);
				if (possibleOpen)
				{
					// The open layout shows a multiplier with thousands separators, so a price of
					// 1500 reads "× 1,500"; the compact layout below drops the "× ".
					this.textPrice.text = "× " + string.Format("{0:#,0}", this.price);
				}
				else
				{
					this.priceIcon.transform.localPosition = this.POSITION_ACCOUNTING_PRICE_ICON;
					this.textPrice.GetComponent<RectTransform>().sizeDelta = this.SIZE_TEXT_ACCOUNTING_PRICE;
					this.textPrice.transform.localPosition = this.POSITION_ACCOUNTING_PRICE_TEXT;
					this.textPrice.text = string.Format("{0:#,0}", this.price);
				}
			}
			if (!CommonUtil.IsEmpty(this.shopItemData, "name"))
			{
				this.textItemName.text = Convert.ToString(this.shopItemData["name"]);
			}
			else
			{
				this.textItemName.text = string.Empty;
			}
			if (possibleOpen)
			{
				// Caps the owned count to four digits before drawing it, for example -3 becomes 0
				// and 12345 becomes 9999.
				if (setHasCount < 0)
				{
					setHasCount = 0;
				}
				else if (setHasCount >= 10000)
				{
					setHasCount = 9999;
				}
				this.hasCount = setHasCount;
				// The child images are reversed before being passed to SetNumTexture, so the array
				// starts with the last child in hierarchy order.
				Image[] componentsInChildren = this.hasNumberParent.GetComponentsInChildren<Image>();
				List<Image> list = new List<Image>(componentsInChildren);
				list.Reverse();
				CommonUtil.Instance.SetNumTexture(this.hasCount, list.ToArray());
				// hasExchangeCount is stored even when isExchangeType is false, and in that case
				// it is not capped, yet CheckArrowButton still compares totals against it.
				this.hasExchangeCount = setHasExchangeCount;
				if (isExchangeType)
				{
					if (this.hasExchangeCount < 0)
					{
						this.hasExchangeCount = 0;
					}
					else if (this.hasExchangeCount >= 10000)
					{
						this.hasExchangeCount = 9999;
					}
					componentsInChildren = this.hasExchangeNumberParent.GetComponentsInChildren<Image>();
					List<Image> list2 = new List<Image>(componentsInChildren);
					list2.Reverse();
					CommonUtil.Instance.SetNumTexture(this.hasExchangeCount, list2.ToArray());
				}
				else
				{
					this.hasExchangeNumberParent.parent.gameObject.SetActive(false);
				}
			}
			else
			{
				// SetParent keeps the world transform by default, so localScale and localPosition
				// are reset after moving the button to the grandparent of hasNumberParent.
				this.callBackButton.transform.SetParent(this.hasNumberParent.parent.parent);
				this.callBackButton.transform.localScale = UnityEngine.Vector3.one;
				this.callBackButton.transform.localPosition = this.POSITION_ACCOUNTING_PURCHASE_BUTTON;
				this.hasNumberParent.parent.gameObject.SetActive(false);
				// Disables the first Button found under that grandparent, which can include the
				// button that was just moved there.
				this.hasNumberParent.parent.parent.GetComponentInChildren<Button>().enabled = false;
				this.hasNumberParent.parent.parent.FindChild("OpenButton").gameObject.SetActive(false);
			}
			// itemCount is not reset here; it keeps its value from earlier changes, starting at 1.
			this.textCount.text = string.Format("{0:#,0}", this.itemCount);
			if (isConsum)
			{
				this.CheckArrowButton(this.itemCount);
			}
			else
			{
				this.leftArrow.SetActive(false);
				this.rightArrow.SetActive(false);
			}
		}

		/// <summary>
		/// Fits the sprite's longer side to defaultScale: a 440x220 sprite with 220 gets sizeDelta
		/// 440x220 and scale 0.5, showing as 220x110. With no sprite, nothing changes.
		/// </summary>
		private void SetIconScale(Image image, float defaultScale)
		{
			if (null != image.sprite)
			{
				float d = 0f;
				if (image.sprite.rect.width > image.sprite.rect.height)
				{
					d = defaultScale / image.sprite.rect.width;
				}
				else
				{
					d = defaultScale / image.sprite.rect.height;
				}
				image.GetComponent<RectTransform>().sizeDelta = new Vector2(image.sprite.rect.width, image.sprite.rect.height);
				image.transform.localScale = new Vector3(d, d, 1f);
			}
		}

		/// <summary>
		/// The upper limit is enforced only through CheckArrowButton hiding the right arrow.
		/// </summary>
		public void OnCountUp()
		{
			this.itemCount++;
			this.textCount.text = string.Format("{0:#,0}", this.itemCount);
			this.CheckArrowButton(this.itemCount);
			this.UpdatePrice(this.itemCount, this.price);
		}

		public void OnCountDown()
		{
			this.itemCount--;
			this.textCount.text = string.Format("{0:#,0}", this.itemCount);
			this.CheckArrowButton(this.itemCount);
			this.UpdatePrice(this.itemCount, this.price);
		}

		/// <summary>
		/// The left arrow is shown only while count is above 1. A visible right arrow is hidden
		/// when count reaches 99 or price*(count+1) exceeds hasExchangeCount, for example price
		/// 100, hasExchangeCount 350 and count 3 gives 400 and hides it. A hidden right arrow is
		/// shown again whenever count is below 99, without the affordability test.
		/// </summary>
		private void CheckArrowButton(int count)
		{
			if (this.leftArrow.activeSelf && count <= 1)
			{
				this.leftArrow.SetActive(false);
			}
			else if (!this.leftArrow.activeSelf && count > 1)
			{
				this.leftArrow.SetActive(true);
			}
			if (!this.rightArrow.activeSelf || (count < 99 && this.price * (count + 1) <= this.hasExchangeCount))
			{
				if (!this.rightArrow.activeSelf && count < 99)
				{
					this.rightArrow.SetActive(true);
				}
			}
			else
			{
				this.rightArrow.SetActive(false);
			}
		}

		/// <summary>
		/// Shows the total as unit price times count, for example 120 and 3 give "× 360", using the
		/// "× " form in either layout.
		/// </summary>
		private void UpdatePrice(int count, int setPrice)
		{
			this.textPrice.text = "× " + string.Format("{0:#,0}", setPrice * count);
		}

		/// <summary>
		/// Closes the window holding this row through the shared delete animation.
		/// </summary>
		public void OnCancel()
		{
			WindowBase.WindowDeleteAnim(base.gameObject, null, false);
		}
	}
}
