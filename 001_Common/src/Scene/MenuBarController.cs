/*
 * Slides a menu panel up and down. The open button, Open and Close each start RunAnime, which
 * flips the open state and then moves the panel step by step until it reaches its open or closed
 * position. The closed position is read once in Start. Close can queue a callback that runs once
 * after the panel is back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;

using Common;

namespace Scene
{
	public class MenuBarController : MonoBehaviour
	{
		float _defY;
		/// <summary>
		/// Distance in UI units that the panel moves per step.
		/// </summary>
		int _speed = 13;
		bool _isRun = false;
		bool _isOpen = false;

		[SerializeField]
		Button _openBtn = null;
		[SerializeField]
		Transform _menuContent = null;
		[SerializeField]
		Image _nowStateImg = null;
		[SerializeField]
		Sprite _openImg = null;
		[SerializeField]
		Sprite _closeImg = null;

		RectTransform _rect;

		UnityAction _callback;

		/// <summary>
		/// [内部処理用] インスタンス生成時の処理
		/// </summary>
		void Awake()
		{
			FadeBase.Instance.SetBeforeTransitionAction(Destoracter);
		}

		/// <summary>
		/// [内部処理用] このスクリプトで始めに呼ばれる処理
		/// </summary>
		void Start()
		{
			_rect = _menuContent.GetComponent<RectTransform>();
			// The closed position is captured once at start, and closing returns the panel to it.
			_defY = _rect.anchoredPosition.y;
			_openBtn.onClick.AddListener(() =>
			{
				StartCoroutine(RunAnime());
			});
		}

		/// <summary>
		/// [内部呼び出し] メニューのアニメーションを行う処理
		/// </summary>
		public IEnumerator RunAnime()
		{
			_isRun = true;
			// The sprite is chosen from the state before the flip, so opening shows _closeImg.
			_nowStateImg.sprite = _isOpen == false ? _closeImg : _openImg;
			_isOpen = !_isOpen;

			while (_isRun)
			{
				if (_isOpen)
				{
					// Moves down until it passes -330 and then snaps there. If _defY were 0, the
					// panel reaches -338 after 26 steps and is then set to -330.
					if (-330f <= _rect.anchoredPosition.y)
					{
						_rect.anchoredPosition = new Vector2(_rect.anchoredPosition.x, _rect.anchoredPosition.y - _speed);
					}
					else
					{
						_isRun = false;
						_rect.anchoredPosition = new Vector3(_rect.anchoredPosition.x, -330f);
					}
				}
				else
				{
					if (_defY >= _rect.anchoredPosition.y)
					{
						_rect.anchoredPosition = new Vector2(_rect.anchoredPosition.x, _rect.anchoredPosition.y + _speed);
					}
					else
					{
						_isRun = false;
						_rect.anchoredPosition = new Vector3(_rect.anchoredPosition.x, _defY);
					}
				}
				// About 0.01 seconds per step. Actual timing depends on the frame rate.
				yield return new WaitForSeconds(0.01f);
			}
			// The callback runs only after the movement loop ends and is cleared, so it fires
			// once.
			if (_callback != null)
			{
				_callback();
				_callback = null;
			}
		}
		/// <summary>
		/// [内部処理呼び出し用] メニューバーを閉じる処理
		/// </summary>
		public void Close(UnityAction callback = null)
		{
			// Has no effect when already closed, and the callback is then dropped.
			if (_isOpen)
			{
				_callback = callback;
				StartCoroutine(RunAnime());
			}
		}
		/// <summary>
		/// [内部処理呼び出し用] メニューバーを開く処理
		/// </summary>
		public void Open()
		{
			if (!_isOpen)
			{
				StartCoroutine(RunAnime());
			}
		}
		/// <summary>
		/// [内部処理用] インスタンス破棄時の処理
		/// </summary>
		private void Destoracter()
		{

			gameObject.SetActive(false);
			Destroy(gameObject);
		}
		void OnDestroy()
		{
			_openBtn = null;

			_menuContent = null;

			_nowStateImg = null;

			_openImg = null;

			_closeImg = null;
		}
	}
}
