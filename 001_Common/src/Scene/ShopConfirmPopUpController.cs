/*
 * Drives a shop purchase-confirmation pop-up. InitializePopUp fills in the item name, description,
 * icons, unit price and owned count, and resets the purchase quantity to 1. The arrow buttons go
 * through OnCountUp and OnCountDown, which change the quantity and then refresh the counter text,
 * arrow visibility and total price from the stored unit price. For categories 2 and 3 the arrows
 * start hidden. OnCancel closes the pop-up through WindowBase's delete animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Common;

namespace Scene {
	public class ShopConfirmPopUpController : MonoBehaviour {
		[SerializeField] private Image priceIcon;
		[SerializeField] private Text textPrice;
		[SerializeField] private Image itemIcon;
		[SerializeField] private Text textInfomation;
		[SerializeField] private Text textItemName;
		[SerializeField] private Text textCounter;
		[SerializeField] private GameObject leftArrow;
		[SerializeField] private GameObject rightArrow;
		[SerializeField] private Transform numberParent;
		
		/// <summary>
		/// Quantity at or above which CheckArrowButton hides the right arrow.
		/// </summary>
		private const int LIMIT_ITEM_COUNT = 99;
		/// <summary>
		/// Target length of the item icon's longer side, applied through SetIconScale.
		/// </summary>
		private const float SCALE_ITEM_ICON = 220.0f;
		
		private int itemCount;
		/// <summary>
		/// Unit price; the shown total is always this times itemCount.
		/// </summary>
		private int price;
		
		public int ItemCount
		{
			get {
				return this.itemCount;
			}
		}
				
		public void InitializePopUp(string itemName, string itemInfo, Sprite spriteItemIcon, Sprite spritePriceIcon, int setPrice, int setCategory, int hasCount) {
						
			this.price   = setPrice;
			this.itemCount = 1;
						
			// Categories 2 and 3 get no arrows, so the quantity cannot be changed from the pop-up.
			if( 2 == setCategory ||
			    3 == setCategory ) {
				this.leftArrow.SetActive( false );
				this.rightArrow.SetActive( false );
				
			}
			else {
				this.leftArrow.SetActive( true );
				this.rightArrow.SetActive( true );
				
				// With the quantity at 1, this hides the left arrow and leaves the right arrow
				// shown.
				CheckArrowButton( this.itemCount );
				
			}
			
			this.textItemName.text = itemName;
			
			this.textInfomation.text = itemInfo;
						
			// The quantity was just reset to 1, so the total equals the unit price here.
			this.textPrice.text = this.price.ToString();
			this.textCounter.text = this.itemCount.ToString();

			this.itemIcon.sprite = spriteItemIcon;
			
			if( null != this.itemIcon.sprite ) {
				this.itemIcon.gameObject.SetActive( true );
				SetIconScale( this.itemIcon, ShopConfirmPopUpController.SCALE_ITEM_ICON );
			}
			else {
				this.itemIcon.gameObject.SetActive( false );
			}

			// 価格アイコン設定
			this.priceIcon.sprite = spritePriceIcon;
			
			if( null != this.priceIcon.sprite ) {
				this.priceIcon.gameObject.SetActive( true );
				SetIconScale( this.priceIcon, 100.0f );
			}
			else {
				this.priceIcon.gameObject.SetActive( false );
			}
			
			// 所持数
			if( hasCount < 0 ) {
				hasCount = 0;
			}
			else if( hasCount >= 10000 ) {
				hasCount = 9999;
			}
			
			Image[] numberArray = this.numberParent.GetComponentsInChildren<Image>();
			List<Image> numberList = new List<Image>(numberArray);
			// Reverses hierarchy order, so the last child image is first in the array passed to
			// SetNumTexture.
			numberList.Reverse();
			CommonUtil.Instance.SetNumTexture( hasCount, numberList.ToArray() );
		}
		
		/// <summary>
		/// Sets the rect to the sprite's pixel size, then scales it uniformly so the longer side
		/// equals defaultScale. For example, a 440x220 sprite with 220 gets scale 0.5 and shows as
		/// 220x110. A square sprite uses its height.
		/// </summary>
		private void SetIconScale(Image image, float defaultScale) {
			if( null != image.sprite ) {
				float setScale = 0.0f;
				
				// 幅が広い方のサイズを変換し、大きいほうの辺を指定の固定長にする
				if( image.sprite.rect.width > image.sprite.rect.height ) {
					setScale = defaultScale / image.sprite.rect.width;
				}
				else {
					setScale = defaultScale / image.sprite.rect.height;
				}
				image.GetComponent<RectTransform>().sizeDelta = new Vector2(image.sprite.rect.width, image.sprite.rect.height);	
				image.transform.localScale = new Vector3( setScale, setScale, 1.0f );
			}
		}
		
		/// <summary>
		/// Does no clamping itself; the right arrow is hidden at 99.
		/// </summary>
		public void OnCountUp() {
			this.itemCount++;
			this.textCounter.text = this.itemCount.ToString();
			
			CheckArrowButton( this.itemCount );
			UpdatePrice( this.itemCount, this.price );
		}
		
		/// <summary>
		/// Does no clamping itself; the left arrow is hidden at 1.
		/// </summary>
		public void OnCountDown() {
			this.itemCount--;
			this.textCounter.text = this.itemCount.ToString();

			CheckArrowButton( this.itemCount );
			UpdatePrice( this.itemCount, this.price );
		}
		
		/// <summary>
		/// Changes an arrow only when its state must change. Left is shown only for count &gt; 1,
		/// and right only for count &lt; 99.
		/// </summary>
		private void CheckArrowButton(int count) {
			if( this.leftArrow.activeSelf &&
			    count <= 1 ) {
				this.leftArrow.SetActive( false );
			}
			else if(!this.leftArrow.activeSelf &&
			         count > 1 ) {
				this.leftArrow.SetActive( true );
			}

			if( this.rightArrow.activeSelf &&
			    count >= ShopConfirmPopUpController.LIMIT_ITEM_COUNT ) {
				this.rightArrow.SetActive( false );
			}
			else if(!this.rightArrow.activeSelf &&
			         count < ShopConfirmPopUpController.LIMIT_ITEM_COUNT ) {
				this.rightArrow.SetActive( true );
			}
		}
		
		/// <summary>
		/// For example, unit price 150 and count 3 show "450".
		/// </summary>
		private void UpdatePrice(int count, int setPrice) {
			this.textPrice.text = (setPrice * count).ToString();
		}

		public void OnCancel() {
			WindowBase.WindowDeleteAnim( this.gameObject, null, false );
		}
	}
}
