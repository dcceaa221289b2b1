/*
 * Animates a "tap" label on the title screen with a pulsing scale. Start records the label's
 * initial scale as the minimum and adds _expansionValue to get the maximum. Update then grows or
 * shrinks both axes by _expansionSpeed each frame, reversing at those bounds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scene{

	public class TitleButtonController:MonoBehaviour{

		[SerializeField]
		private Transform TapLabel;

		/// <summary>
		/// MinScale and MaxScale stay zero unless TapLabel is assigned when Start runs.
		/// </summary>
		private Vector2 MinScale = Vector2.zero;
		private Vector2 MaxScale = Vector2.zero;
		public  float _expansionValue = 0.20f;
		public float _expansionSpeed = 0.01f;
		private bool isSmall = false;

		private bool isUpAlpha = false;
		private Image Label;

		public  float alpha = 0.1f;

		private void Start(){
			if(TapLabel!= null){
				MinScale = TapLabel.localScale;
				// For example, a starting scale of (1,1) with _expansionValue 0.2 gives a maximum
				// of (1.2,1.2).
				MaxScale = new Vector2(MinScale.x + _expansionValue,MinScale.y + _expansionValue);
			}
		}


		private void Update () {
			TapLabelMove ();

		}

		/// <summary>ラベルの移動</summary>
		private void TapLabelMove(){

			var localscale =TapLabel.localScale;
			// Only x is compared with the bounds. y moves in lockstep with x, so it follows the
			// same cycle.
			if(MaxScale.x <localscale.x){
				isSmall = true;
			}else if(MinScale.x > localscale.x){
				isSmall = false;
			}


			// The step is a fixed amount per frame, so the pulse speed depends on frame rate. With
			// 0.01 per frame, going from 1.0 to past 1.2 takes about 21 frames.
			if (!isSmall) {
				localscale.x += _expansionSpeed;
				localscale.y += _expansionSpeed;
				TapLabel.localScale = localscale;
			} else {
				localscale.x -= _expansionSpeed;
				localscale.y -= _expansionSpeed;
				TapLabel.localScale = localscale;
			}
		}

		/// <summary>カラーを変える</summary>
		private void ChangeColor(){
			var color = Label.color;
			if (color.a <= 0f) {
				isUpAlpha = true;
			} else if (color.a >= 1f) {
				isUpAlpha = false;
			}
		
			if (!isUpAlpha) {
				color.a -= alpha;
			} else {
				color.a += alpha;
			}

			Label.color = color;

		}
	}
}
