/*
 * Shrinks a UI element by 0.1 on x and y while a pointer is held on it, and restores the scale
 * recorded in Start when the pointer is released.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonTuch : MonoBehaviour,IPointerDownHandler,IPointerUpHandler
{
	/// <summary>
	/// 縮小させたい倍数を入れてください.
	/// </summary>
	private const float SmallerSize = 0.1f;

	private bool isPress = false;

	private Vector3 OriginalSize = Vector3.zero;
	private Vector2 SmallSize = Vector2.zero;

	// Use this for initialization
	void Start () 
	{
		OriginalSize = gameObject.transform.localScale;
		// SmallSize is a Vector2, so assigning it to localScale sets z to 0: a (1, 1, 1) scale
		// becomes (0.9, 0.9, 0) while pressed.
		SmallSize = new Vector2(gameObject.transform.localScale.x - SmallerSize,gameObject.transform.localScale.y - SmallerSize);
	}

	public void OnPointerDown(PointerEventData eventData) 
	{
		if(!isPress)
			gameObject.transform.localScale = SmallSize;
		
	}

	public void OnPointerUp(PointerEventData eventData) 
	{
		gameObject.transform.localScale = OriginalSize;
		isPress = false;
		
	}
}
