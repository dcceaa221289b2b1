/*
 * Collapsible panel: the button flips _isOpen and the ReSize coroutine steps the base panel's
 * LayoutElement.minHeight by SPEED every 0.01 s. It moves between the header height and the full
 * height of margins, header and content. _isAnim blocks presses until a resize ends. Init caches
 * the sizes and, with _defaultOpen, starts expanded.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace Scene
{
	public class FlexibilityPanel : MonoBehaviour
	{
		/// <summary>
		/// 定数
		/// </summary>
		private const float SPEED = 80.0f;

		/// <summary>フィールド
		private LayoutElement _basePanelSize;

		[SerializeField]
		private bool 			_isBtnRotate;
		[SerializeField]
		private bool 			_defaultOpen;
		[SerializeField]
		private float 			_topMarginSize;
		[SerializeField]
		private float 			_bottomMarginSize;
		/// <summary>
		/// Collapsed height, read once in Init from the header's sizeDelta.
		/// </summary>
		private float 			_headerSize;
		private float 			_contentsSize;
		private float 			_limitSize;

		private bool 			_isAnim;
		private bool 			_isOpen;

		[SerializeField]
		private GameObject 		_basePanel;
		[SerializeField]
		private GameObject 		_headerPanal;
		[SerializeField]
		private GameObject 		_contentPanal;
		[SerializeField]
		private Button 			_btn;
		[SerializeField]
		private Image 			_rotateImg;

		private void Awake()
		{
			_btn.onClick.AddListener (PushButton);
			Init ();
		}

		public void Init()
		{
			_basePanelSize 		= _basePanel.GetComponent<LayoutElement> ();
			_headerSize 		= _headerPanal.GetComponent<RectTransform> ().sizeDelta.y;

			if (_defaultOpen) {
				_isOpen = true ;
				// Forces a layout pass so the content's sizeDelta is current before it is read.
				Canvas.ForceUpdateCanvases ();
				_contentsSize	= _contentPanal.GetComponent<RectTransform> ().sizeDelta.y;
				_basePanelSize.minHeight = _limitSize = _topMarginSize + _headerSize + _contentsSize + _bottomMarginSize ;
			}

			Canvas.ForceUpdateCanvases ();
		}

		/// <summary>ボタン押下
		private void PushButton()
		{
			Canvas.ForceUpdateCanvases ();

			if (_isAnim)
			{
				return ;
			}

			_isAnim = true ;
			_isOpen = !_isOpen ;

			// The coroutine is started by name, so renaming ReSize breaks this call.
			StartCoroutine ("ReSize");

	        if (_isBtnRotate)
	        {
	            _rotateImg.transform.Rotate(new Vector3(_rotateImg.transform.rotation.x, _rotateImg.transform.rotation.y, _rotateImg.transform.rotation.z - 180));
	        }
		}

		private IEnumerator ReSize()
		{
			var elementSize = _basePanel.GetComponent<LayoutElement> ();

			if (_isOpen)
			{
				Common.AudioManager.Instance.Play("SE_ok_button", false);

				elementSize.minHeight = _headerSize;
				// Content height is re-read on every opening, so changes to the content are picked
				// up.
				_contentsSize = _contentPanal.GetComponent<RectTransform> ().sizeDelta.y ;

				_limitSize = _topMarginSize + _headerSize + _contentsSize + _bottomMarginSize ;

				// Example: header 100, limit 400 and SPEED 80 grow the height 100, 180, 260, 340,
				// 420 over four waits, and then it is set to 450.
				while ( elementSize.minHeight < _limitSize)
				{
					elementSize.minHeight  += SPEED;
                    yield return new WaitForSeconds(0.01f);
				}

				elementSize.minHeight = _limitSize + 50;
			}

			else
			{
				Common.AudioManager.Instance.Play("SE_cancel", false);

				while ( elementSize.minHeight > _headerSize)
				{
					elementSize.minHeight  -= SPEED;
                    yield return new WaitForSeconds(0.01f);
				}

				elementSize.minHeight = _headerSize;
			}

			_isAnim = false;
			yield break;
		}

		/// <summary>
		/// Collapses at once with no sound or animation, and leaves _isAnim and any running ReSize
		/// alone.
		/// </summary>
		public void ReSetSize() {
			_isOpen = false;
			var elementSize = _basePanel.GetComponent<LayoutElement> ();
			elementSize.minHeight  = _headerSize;
		}

		private void OnDestroy()
    	{
			_basePanel 	= null;
			_headerPanal = null;
			_contentPanal = null;
			_btn = null;
			_rotateImg = null;
    	}
	}
}
