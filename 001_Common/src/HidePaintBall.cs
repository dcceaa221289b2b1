/*
 * Resets the assigned PaintBallController whenever a 2D collider leaves this object's trigger
 * area.
 */
using UnityEngine;
using Scene;

public class HidePaintBall : MonoBehaviour {

    [SerializeField]
    private PaintBallController controller;


	void OnDestroy()
	{
		controller = null;
	}
    private void OnTriggerExit2D(Collider2D collider)
    {
        controller.ActionReset();
       
    }
}
