/*
 * Runs a horizontal carousel of panels spaced _offset apart in local x, with the panel at x = 0
 * selected and the rest greyed. Start adopts existing children when _isCreate is false; otherwise
 * Create builds them from _prefab. Buttons and drags then shift every panel by one spacing.
 * MoveToPoint starts a Move coroutine per panel, which steps toward its target each frame and
 * calls Order so panels nearer the centre draw on top. Depth comes from z = |x| or from scale,
 * chosen by _useZPosition. _selectPanelIdx, _delta and _moveFlg are shared by the input handlers
 * and the coroutines.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Common;

/// <summary>
/// クラス
/// </summary>
[RequireComponent (typeof (RectMask2D))]
public class CoverFlow : UIBehaviour,  IDragHandler, IBeginDragHandler, IEndDragHandler
{
	/// <summary>
	/// SerializeField
	/// </summary>
	private float _delta;
	[SerializeField]
	public Button _rightBtn;
	[SerializeField]
	public Button _leftBtn;
	[SerializeField]
	public GameObject _prefab;
	/// <summary>
	/// Spacing between neighbouring panels; OnEndDrag also uses half of it as the drag distance
	/// needed to change the selection.
	/// </summary>
	[SerializeField]
	public float _offset = 500;
	/// <summary>
	/// Scale lost per spacing step from the centre, used only when _useZPosition is false.
	/// </summary>
	[SerializeField]
	public float _offsetScale = 0.3f;
	[SerializeField]
	public bool _isCreate = true;
	[SerializeField]
	public bool _useLeftAndRightBtn = true;
	/// <summary>
	/// True gives depth by z = |x| with scale untouched; false keeps z at 0 and shrinks panels away
	/// from the centre instead.
	/// </summary>
	[SerializeField]
	public bool _useZPosition = true;

	/// <summary>
	/// フィールド
	/// </summary>
	private UnityAction<Transform ,int> _callback;
	private UnityAction _scrollStartFnc;
	private UnityAction _scrollEndFnc;
	/// <summary>
	/// Index in _pool of the selected panel; it changes as soon as a move is decided, before the
	/// panels arrive.
	/// </summary>
	private int _selectPanelIdx;
	/// <summary>
	/// Set in OnEndDrag and cleared when the selected panel's Move finishes, so OnDrag ignores
	/// input while a snap runs.
	/// </summary>
	private bool _moveFlg = false;

	/// <summary>
	/// Panels in left-to-right order; a panel's index here is the idx its Move compares with
	/// _selectPanelIdx.
	/// </summary>
	private System.Collections.Generic.List<Transform> _pool = new System.Collections.Generic.List<Transform>();

	/// <summary>
	/// メソッド
	/// </summary>
	protected override void Start() {
		base.Start();
		if (!_isCreate) {
			int childLngth = transform.childCount;
			// Integer division happens before the multiply: with 5 children and _offset 500, 5/2 =
			// 2, so the first child sits at x = -1000 and the middle one at 0.
			float movedPosision = childLngth / 2 * _offset;

			for (int i = 0; i < childLngth ; i++) {
				// Index 0 lands on the left and later children move right, the same order
				// Create uses.
				float calcPosition = i * _offset - movedPosision;
				Transform pnl = transform.GetChild (i);
				// This path always uses z = |x| and keeps the current y and scale, whatever
				// _useZPosition says.
				pnl.localPosition = new Vector3 (calcPosition, pnl.localPosition.y, calcPosition < 0 ? -calcPosition : calcPosition);
				// The panel at x = 0 becomes the selection and any other panel is greyed, as in
				// Create.
				if (Mathf.Approximately (calcPosition, 0)) {
					_selectPanelIdx = i;
				} else {
					pnl.GetComponent<Image> ().color = Color.gray;
				}
				_pool.Add (pnl);
				pnl = null;
			}
			// The right button hides at the last panel and the left at the first, so these buttons
			// never move the selection past either end.
			_rightBtn.gameObject.SetActive (_selectPanelIdx == _pool.Count-1 ? false : true);
			_leftBtn.gameObject.SetActive (_selectPanelIdx == 0 ? false : true);
			Order ();
		}

		if (_useLeftAndRightBtn) {
			// Shifts every panel left by one spacing and selects the next index. Both buttons stay
			// non-interactable until the selected panel's Move re-enables them.
			_rightBtn.onClick.AddListener (delegate {
				_rightBtn.interactable = false;
				_leftBtn.interactable = false;
				ChangeActivePanel (true);
				for (int i = 0; i < _pool.Count; i++) {
					float calcPosition = _pool[i].localPosition.x - _offset;
					// The target y is 0, not the panel's current y.
					MoveToPoint (_pool[i].gameObject, new Vector3 (calcPosition, 0, calcPosition < 0 ? -calcPosition : calcPosition), i);
					// Every panel is greyed here; Move whitens only the selected one when it
					// arrives.
					_pool[i].GetComponent<Image> ().color = Color.gray;
				}
				if (_scrollStartFnc != null)
					_scrollStartFnc ();
				_rightBtn.gameObject.SetActive (_selectPanelIdx == _pool.Count-1 ? false : true);
				_leftBtn.gameObject.SetActive (_selectPanelIdx == 0 ? false : true);
			});
			// Mirror of the right button: panels shift right by one spacing and the previous index
			// is selected.
			_leftBtn.onClick.AddListener (delegate {
				_rightBtn.interactable = false;
				_leftBtn.interactable = false;
				ChangeActivePanel (false);

				for (int i = 0; i < _pool.Count; i++) {
					float calcPosition = _pool[i].localPosition.x + _offset;
					MoveToPoint (_pool[i].gameObject, new Vector3 (calcPosition, 0, calcPosition < 0 ? -calcPosition : calcPosition), i);
					_pool[i].GetComponent<Image> ().color = Color.gray;
				}
				if (_scrollStartFnc != null)
					_scrollStartFnc ();

				_rightBtn.gameObject.SetActive (_selectPanelIdx == _pool.Count-1 ? false : true);
				_leftBtn.gameObject.SetActive (_selectPanelIdx == 0 ? false : true);
			});
		}
	}

	/// <summary>
	/// Instantiates cnt copies of _prefab under this object, lets createFnc fill each with its
	/// index, then lays them out. scrollFnc runs at once for the centre panel and is kept as
	/// _callback for later arrivals.
	/// </summary>
	public void Create(int cnt, UnityAction<Transform ,int> createFnc, UnityAction<Transform ,int> scrollFnc) {

		for (int i = 0; i < cnt; i++) {
			Transform pnl = CommonUtil.Instance.SetChild (gameObject, _prefab, null, true);
			createFnc (pnl, i);
			_pool.Add (pnl);
			pnl = null;
		}

		// With an even count the selection falls right of the middle: 4 panels give 4/2 = 2,
		// positions -1000, -500, 0, 500, and index 2 selected.
		float movedPosision = _pool.Count / 2 * _offset;
		// For 5 panels and _offsetScale 0.3 this is 2 * 0.3 = 0.6, so index 2 gets scale 1 - |0.6
		// - 0.6| = 1.
		float movedScale = _pool.Count / 2 * _offsetScale;

		_callback = scrollFnc;

		for (int i = 0; i < cnt; i++) {
			float calcPosition = i * _offset - movedPosision;
			// The scale falls by _offsetScale for each step from the centre: with 0.3, the
			// neighbours get 0.7 and two steps away 0.4. It is clamped to 0..1, so panels further
			// out stay at 0.
			float calcScale = Mathf.Clamp(1 - Mathf.Abs((i * _offsetScale) - movedScale),0,1);

			if (_useZPosition) {
				_pool [i].localPosition = new Vector3 (calcPosition, _pool [i].localPosition.y, Mathf.Abs (calcPosition));
			} else {
				_pool [i].localPosition = new Vector3 (calcPosition, _pool [i].localPosition.y, 0);
				_pool [i].localScale = new Vector3 (Mathf.Abs (calcScale), Mathf.Abs (calcScale), 1);
			}
			if (Mathf.Approximately (calcPosition, 0)) {
				_selectPanelIdx = i;
				scrollFnc (_pool [i], _selectPanelIdx);
			} else {
				_pool [i].GetComponent<Image> ().color = Color.gray;
			}
		}
		_rightBtn.gameObject.SetActive (_selectPanelIdx == _pool.Count-1 ? false : true);
		_leftBtn.gameObject.SetActive (_selectPanelIdx == 0 ? false : true);
		Order ();
	}

	/// <summary>
	/// Sets sibling indices so panels furthest from the centre come first and render behind. It
	/// sorts by descending z in z mode and by ascending scale otherwise.
	/// </summary>
	void Order() {
		IOrderedEnumerable<Transform> orderbyChildrenZScale = null;
		if (_useZPosition) {
			orderbyChildrenZScale = _pool.OrderByDescending(child => child.localPosition.z);
		} else {
			orderbyChildrenZScale = _pool.OrderBy(child => child.localScale.x);
		}
		for (var i = 0; i < orderbyChildrenZScale.Count(); ++i) {
			orderbyChildrenZScale.ElementAt(i).SetSiblingIndex(i);
		}
	}

	/// <summary>
	/// The start callback runs on drag begin and on button presses; the end callback runs when the
	/// selected panel finishes its move.
	/// </summary>
	public void SetScrollingFnc(UnityAction StartFnc, UnityAction EndFnc)
    {
        _scrollStartFnc = StartFnc;
        _scrollEndFnc = EndFnc;
    }


    /// スライド中
	public void OnDrag(PointerEventData e)
	{
		if (_moveFlg) return;
		// _delta is the total horizontal drag since the last OnEndDrag, which reads it to choose
		// the snap and then resets it to 0.
		_delta += e.delta.x;
		foreach (Transform t in _pool) {
			float calcPosition = t.localPosition.x + e.delta.x;
			if (_useZPosition) {
				t.localPosition = new Vector3 (calcPosition, t.localPosition.y, calcPosition < 0 ? -calcPosition : calcPosition);
			} else {
	
				// Scale changes step by step with the move: 50 px with _offset 500 and
				// _offsetScale 0.3 adds 0.03 when |x| shrinks toward the centre and subtracts 0.03
				// otherwise.
				float scalePer = Mathf.Abs (e.delta.x) / _offset;
				float calcScale = Mathf.Abs (t.localPosition.x) - Mathf.Abs (calcPosition) >= 0 ? _offsetScale * scalePer : -_offsetScale * scalePer;
				
				t.localScale += new Vector3 (calcScale, calcScale, 0);
				
				t.localPosition = new Vector3 (calcPosition, t.localPosition.y, 0);
			}
		}
		Order ();
	}

	/// スライド開始
	public void OnBeginDrag(PointerEventData eventData)
	{
		// Halts any running Move coroutines so the drag continues from the panels' current
		// positions.
		StopAllCoroutines ();
		if (_scrollStartFnc != null)
			_scrollStartFnc ();
		_rightBtn.interactable = false;
		_leftBtn.interactable = false;
		foreach (Transform t in _pool) {
			t.GetComponent<Image> ().color = Color.gray;
		}
	}


	/// スライド終了
	public void OnEndDrag(PointerEventData eventData)
	{
		_moveFlg = true;
		// Distance still to move so that total travel is a whole spacing or nothing. With _offset
		// 500, _delta -300 gives d = 200, so panels go 200 further left (500 in all). _delta 100
		// gives d = 100, returning them. _delta -800 gives d = -300, so they settle 500 left.
		float d = Mathf.Abs (_delta) > _offset / 2 ? _delta < 0 ? _offset - Mathf.Abs (_delta) : -(_offset - Mathf.Abs (_delta)) : _delta;

		// At the first panel there is nothing to the left, so a rightward drag past half a spacing
		// is undone by moving every panel back by _delta.
		if (_selectPanelIdx == 0 && _delta > _offset / 2) {
			for (int i = 0; i < _pool.Count; i++) {
				MoveToPoint (_pool[i].gameObject,
				             new Vector3 (_pool[i].localPosition.x - _delta,
				             _pool[i].localPosition.y,
				             _pool[i].localPosition.x - _delta < 0 ? -(_pool[i].localPosition.x - _delta) : _pool[i].localPosition.x - _delta),
				             i);
			}
			_delta = 0;
		} else if (_selectPanelIdx == _pool.Count-1 && _delta < -_offset / 2) {
			// Same at the last panel for a leftward drag past half a spacing.
			for (int i = 0; i < _pool.Count; i++) {
				MoveToPoint (_pool[i].gameObject,
				             new Vector3 (_pool[i].localPosition.x - _delta,
				             _pool[i].localPosition.y,
				             _pool[i].localPosition.x - _delta < 0 ? -(_pool[i].localPosition.x - _delta) : _pool[i].localPosition.x - _delta),
				             i);
			}
			_delta = 0;
		} else {

			if (Mathf.Abs (_delta) > _offset / 2) {
				// A rightward drag (positive _delta) selects the lower index, and only one step is
				// taken however long the drag.
				_selectPanelIdx += _delta > 0 ? -1 : 1;
				_rightBtn.gameObject.SetActive (_selectPanelIdx == _pool.Count-1 ? false : true);
				_leftBtn.gameObject.SetActive (_selectPanelIdx == 0 ? false : true);
			}

			for (int i = 0; i < _pool.Count; i++) {
				print (_pool [i].localPosition.x - d);
				MoveToPoint (_pool[i].gameObject,
				             new Vector3 (_pool[i].localPosition.x - d,
				             _pool[i].localPosition.y,
				             _pool[i].localPosition.x - d < 0 ? -(_pool[i].localPosition.x - d) : _pool[i].localPosition.x - d),
				             i);
			}
			_delta = 0;
		}
	}

	/// <summary>
	/// The step per frame is one tenth of the x distance and is used for all three axes: moving
	/// from x 0 to -500 gives v = (-50, -50, -50).
	/// </summary>
	private void MoveToPoint (GameObject g, Vector3 EndPos, int idx) {
		float calcPosition = (EndPos.x - g.transform.localPosition.x)/10;
		Vector3 v = new Vector3 (calcPosition, calcPosition, calcPosition);
		StartCoroutine (Move (g, v, EndPos, idx));
	}

	/// <summary>
	/// Advances the panel one step, clamps each axis so it cannot pass its target in v's direction,
	/// and reorders. If x has not arrived, it waits for the end of the frame and starts a fresh
	/// coroutine for the next step.
	/// </summary>
	private IEnumerator Move(GameObject g, Vector3 v, Vector3 EndPos, int idx) {
		if (_useZPosition) {
			g.transform.localPosition = new Vector3 (
		                    !Mathf.Approximately (g.transform.localPosition.x, EndPos.x) ? g.transform.localPosition.x + v.x : g.transform.localPosition.x,
		                    !Mathf.Approximately (g.transform.localPosition.y, EndPos.y) ? g.transform.localPosition.y + v.y : g.transform.localPosition.y,
		                    !Mathf.Approximately (g.transform.localPosition.z, EndPos.z) ? g.transform.localPosition.z + v.z : g.transform.localPosition.z);
			// An axis whose target lies against v's sign is clamped straight onto it: from x 0 to
			// -500, z goes from 0 to 500 with v.z = -50, so the clamp sets z to 500 at once.
			g.transform.localPosition = new Vector3(v.x > 0 ? Mathf.Clamp(g.transform.localPosition.x, g.transform.localPosition.x, EndPos.x) : Mathf.Clamp(g.transform.localPosition.x, EndPos.x, g.transform.localPosition.x),
		                        v.y > 0 ? Mathf.Clamp(g.transform.localPosition.y, g.transform.localPosition.y, EndPos.y) : Mathf.Clamp(g.transform.localPosition.y, EndPos.y, g.transform.localPosition.y),
		                        v.z > 0 ? Mathf.Clamp(g.transform.localPosition.z, g.transform.localPosition.z, EndPos.z) : Mathf.Clamp(g.transform.localPosition.z, EndPos.z, g.transform.localPosition.z));
		} else {
			EndPos.z = 0;
			float scalePer = Mathf.Abs (v.x) / _offset;
			// Uses the unclamped next x; with v.x 50, _offset 500 and _offsetScale 0.3, each step
			// changes scale by 0.03, upward when the panel nears the centre.
			float calcScale = Mathf.Abs (g.transform.localPosition.x) - Mathf.Abs (g.transform.localPosition.x + v.x) >= 0 ? _offsetScale * scalePer : -_offsetScale * scalePer;
			
			g.transform.localScale += new Vector3 (calcScale, calcScale, 0);
			
			g.transform.localPosition = new Vector3 (
				!Mathf.Approximately (g.transform.localPosition.x, EndPos.x) ? g.transform.localPosition.x + v.x : g.transform.localPosition.x,
				!Mathf.Approximately (g.transform.localPosition.y, EndPos.y) ? g.transform.localPosition.y + v.y : g.transform.localPosition.y,
				                !Mathf.Approximately (g.transform.localPosition.z, EndPos.z) ? g.transform.localPosition.z + v.z : g.transform.localPosition.z);
				g.transform.localPosition = new Vector3(v.x > 0 ? Mathf.Clamp(g.transform.localPosition.x, g.transform.localPosition.x, EndPos.x) : Mathf.Clamp(g.transform.localPosition.x, EndPos.x, g.transform.localPosition.x),
			                        v.y > 0 ? Mathf.Clamp(g.transform.localPosition.y, g.transform.localPosition.y, EndPos.y) : Mathf.Clamp(g.transform.localPosition.y, EndPos.y, g.transform.localPosition.y),
			                        0);
		}

		Order ();

		// Only the coroutine for the selected panel restores its colour, calls the scroll callback
		// with a null transform, and re-enables input. _scrollEndFnc runs once, when the
		// selected panel arrives.
		if (Mathf.Approximately (g.transform.localPosition.x, EndPos.x)) {
			if (_selectPanelIdx == idx) {
				g.GetComponent<Image> ().color = Color.white;
				if (_callback != null)
					_callback (null, _selectPanelIdx);
				_rightBtn.interactable = true;
				_leftBtn.interactable = true;
				_moveFlg = false;
				if (_scrollEndFnc != null)
					_scrollEndFnc ();
			}
			yield break;
		} else {
			yield return new WaitForEndOfFrame ();
			StartCoroutine (Move (g, v, EndPos, idx));
		}
		yield break;
	}

	/// <summary>
	/// Moves the selection one index with no bounds check; the button visibility keeps it within
	/// range.
	/// </summary>
	void ChangeActivePanel(bool isPlus) {
		_selectPanelIdx = isPlus ? _selectPanelIdx + 1 : _selectPanelIdx - 1;
	}
}
