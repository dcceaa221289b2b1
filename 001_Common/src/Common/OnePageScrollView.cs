using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Common
{
	/// <summary>
	/// 1ページずつスクロールするビュー
	/// Sits on the content object: its children named "1", "2", ... are the pages, laid side by
	/// side _pageWidth apart. A swipe of 30 pixels or more, or MoveSelectPage, slides the content
	/// to the next page. Page "1" is the template for pages the setting has to add.
	/// </summary>
	public class OnePageScrollView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		#region 変数
		/// <summary>ページ幅</summary>
		[SerializeField]
		private float _pageWidth = 640.0f;

		/// <summary>ページ移動時間</summary>
		[SerializeField]
		private float _moveTime = 0.3f;

		/// <summary>ページ数</summary>
		private int _pageCnt = 1;

		/// <summary>現在のページ (1から)</summary>
		private int _nowPage = 1;

		/// <summary>ページが変わった時の処理</summary>
		private Action _changeAction = null;

		/// <summary>ページ移動が終わった時の処理</summary>
		private Action _moveEndAction = null;

		/// <summary>ドラッグ開始位置</summary>
		private float _startPos = default(float);
		#endregion

		#region メソッド(パブリック)
		/// <summary>
		/// ページングの初期化
		/// </summary>
		/// <param name="pageCnt">ページ数</param>
		/// <param name="changeAction">ページが変わった時の処理</param>
		/// <param name="moveEndAction">ページ移動が終わった時の処理</param>
		public void OnePageScrollViewSetting(int pageCnt, Action changeAction = null, Action moveEndAction = null)
		{
			_pageCnt = System.Math.Max(pageCnt, 1);
			_changeAction = changeAction;
			_moveEndAction = moveEndAction;

			Transform template = GetPagePanel(1);
			for (int page = 1; page <= _pageCnt; page++)
			{
				Transform panel = GetPagePanel(page);
				// Missing pages are copies of page 1 without its contents.
				if (panel == null)
				{
					panel = CommonUtil.Instance.SetChild(gameObject, template.gameObject, page.ToString());
					for (int i = panel.childCount - 1; i >= 0; i--)
					{
						DestroyImmediate(panel.GetChild(i).gameObject);
					}
				}
				panel.localPosition = new Vector3((page - 1) * _pageWidth, 0.0f, 0.0f);
			}

			StopAllCoroutines();
			_nowPage = 1;
			transform.localPosition = new Vector3(0.0f, transform.localPosition.y, transform.localPosition.z);
		}

		/// <summary>
		/// ページの取得
		/// </summary>
		/// <param name="page">ページ番号 (1から)</param>
		public Transform GetPagePanel(int page)
		{
			return transform.FindChild(page.ToString());
		}

		/// <summary>現在のページの取得</summary>
		public Transform GetNowPagePanel()
		{
			return GetPagePanel(_nowPage);
		}

		/// <summary>
		/// 指定ページへ移動
		/// </summary>
		/// <param name="page">ページ番号 (1から)</param>
		public void MoveSelectPage(int page)
		{
			page = Mathf.Clamp(page, 1, _pageCnt);
			if (page == _nowPage)
			{
				return;
			}

			_nowPage = page;
			if (_changeAction != null)
			{
				_changeAction();
			}

			StopAllCoroutines();
			StartCoroutine(MovePage(-(page - 1) * _pageWidth));
		}
		#endregion

		#region メソッド(イベント)
		/// <summary>[スワイプ用] ドラッグ開始時の処理</summary>
		public void OnBeginDrag(PointerEventData eventData)
		{
			_startPos = eventData.position.x;
		}

		/// <summary>[スワイプ用] ドラッグ中の処理</summary>
		public void OnDrag(PointerEventData eventData)
		{
		}

		/// <summary>[スワイプ用] ドラッグ終了時の処理</summary>
		public void OnEndDrag(PointerEventData eventData)
		{
			float move = eventData.position.x - _startPos;
			// A finger moving left shows the next page.
			if (Mathf.Abs(move) >= 30.0f)
			{
				MoveSelectPage(_nowPage + (move < 0 ? 1 : -1));
			}
		}
		#endregion

		#region メソッド(コルーチン)
		/// <summary>
		/// ページ移動
		/// </summary>
		/// <param name="targetX">移動先のX座標</param>
		private IEnumerator MovePage(float targetX)
		{
			float startX = transform.localPosition.x;
			float time = 0.0f;
			while (time < _moveTime)
			{
				time += Time.deltaTime;
				transform.localPosition = new Vector3(Mathf.Lerp(startX, targetX, time / _moveTime), transform.localPosition.y, transform.localPosition.z);
				yield return null;
			}

			if (_moveEndAction != null)
			{
				_moveEndAction();
			}
		}
		#endregion
	}
}
