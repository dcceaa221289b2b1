using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// ページ送りコントローラー
/// Keeps the page number (from 0) of a paged list, shows it as "page/max" and moves it with its
/// two arrow buttons; after a move, onPageChange lets the list owner (OnPageButton) redraw.
/// </summary>
public class PageController : MonoBehaviour
{
	/// <summary>前のページボタン</summary>
	[SerializeField]
	private Button _prevButton = null;

	/// <summary>次のページボタン</summary>
	[SerializeField]
	private Button _nextButton = null;

	/// <summary>ページ表示テキスト</summary>
	[SerializeField]
	private Text _pageText = null;

	/// <summary>ページが変わった時の処理</summary>
	public UnityEvent onPageChange = new UnityEvent();

	/// <summary>最終ページ (0から)</summary>
	private int _maxPage = 0;

	/// <summary>現在のページ (0から)</summary>
	public int page { get; private set; }

	/// <summary>初期化</summary>
	private void Awake()
	{
		_prevButton.onClick.AddListener(() => MovePage(-1));
		_nextButton.onClick.AddListener(() => MovePage(1));
	}

	/// <summary>1ページだけの状態に戻す</summary>
	public void Init()
	{
		Init(0, 0);
	}

	/// <summary>
	/// ページの初期化
	/// </summary>
	/// <param name="setPage">表示ページ (0から)</param>
	/// <param name="maxPage">最終ページ (0から)</param>
	public void Init(int setPage, int maxPage)
	{
		_maxPage = System.Math.Max(maxPage, 0);
		page = Mathf.Clamp(setPage, 0, _maxPage);
		_pageText.text = (page + 1) + "/" + (_maxPage + 1);
		// The arrows show only where there is a page to go to.
		_prevButton.gameObject.SetActive(page > 0);
		_nextButton.gameObject.SetActive(page < _maxPage);
	}

	/// <summary>ページボタン有効</summary>
	public void SetActiveButton()
	{
		_prevButton.interactable = true;
		_nextButton.interactable = true;
	}

	/// <summary>ページボタン無効 (リスト生成中)</summary>
	public void SetInactiveButton()
	{
		_prevButton.interactable = false;
		_nextButton.interactable = false;
	}

	/// <summary>
	/// ページ送り
	/// </summary>
	/// <param name="addPage">-1 で前, 1 で次</param>
	private void MovePage(int addPage)
	{
		Init(page + addPage, _maxPage);
		onPageChange.Invoke();
	}
}
