using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Common
{
	/// <summary>
	/// パズルチュートリアルポップ
	/// Shows a chapter's tutorial pages one at a time; the next button turns the page, and after
	/// the last page the popup closes and the close callback runs.
	/// </summary>
	public class PuzzleTutorialPopManager : MonoBehaviour
	{
		/// <summary>チュートリアル1ページ分</summary>
		[Serializable]
		public class PUZZLE_TUTORIAL
		{
			/// <summary>説明文</summary>
			[Multiline]
			public string text;

			/// <summary>説明画像</summary>
			public Sprite image;
		}

		/// <summary>説明文表示先</summary>
		[SerializeField]
		private Text _text = null;

		/// <summary>説明画像表示先</summary>
		[SerializeField]
		private Image _image = null;

		/// <summary>次へボタン</summary>
		[SerializeField]
		private Button _nextButton = null;

		/// <summary>表示中のチュートリアル</summary>
		private List<PUZZLE_TUTORIAL> _tutorialData = null;

		/// <summary>閉じた時の処理</summary>
		private Action _closeAction = null;

		/// <summary>表示中のページ</summary>
		private int _page = default(int);

		/// <summary>初期化</summary>
		private void Awake()
		{
			_nextButton.onClick.AddListener(OnNextButton);
		}

		/// <summary>
		/// チュートリアル表示
		/// </summary>
		/// <param name="tutorialData">表示するページ</param>
		/// <param name="closeAction">閉じた時の処理</param>
		public void PuzzleTutorialInit(List<PUZZLE_TUTORIAL> tutorialData, Action closeAction)
		{
			_tutorialData = tutorialData;
			_closeAction = closeAction;
			_page = -1;
			gameObject.SetActive(true);
			OnNextButton();
		}

		/// <summary>次へボタン押下</summary>
		public void OnNextButton()
		{
			_page++;
			if (_page < _tutorialData.Count)
			{
				_text.text = _tutorialData[_page].text;
				_image.sprite = _tutorialData[_page].image;
			}
			// An empty chapter closes at once, so the caller's callback always runs; a second tap
			// while closing does nothing.
			else if (_page == _tutorialData.Count)
			{
				WindowBase.WindowDeleteAnim(gameObject, _closeAction);
			}
		}
	}
}
