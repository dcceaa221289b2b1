/*
 * Tints four on-screen direction sprites from the raw Horizontal and Vertical cross-platform axes
 * each frame. The pressed direction turns half gray, its opposite returns to white, and all four
 * stay at 0.39 alpha.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class InputManager : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer _upObj;

    [SerializeField]
    private SpriteRenderer _underObj;


    [SerializeField]
    private SpriteRenderer _leftObj;

    [SerializeField]
    private SpriteRenderer _rightObj;

    void Update()
    {
        Vector2 testVec = new Vector2(CrossPlatformInputManager.GetAxisRaw("Horizontal"), CrossPlatformInputManager.GetAxisRaw("Vertical"));


        // No input resets all four sprites to white.
        if (testVec == Vector2.zero)
        {
            _rightObj.color = new Color(1, 1, 1, 0.39f);
            _leftObj.color = new Color(1, 1, 1, 0.39f);

            _upObj.color =
            new Color(1, 1, 1, 0.39f);
            _underObj.color = new Color(1, 1, 1, 0.39f);
            return;
        }

        // Input within ±0.1 on an axis leaves that axis's two sprites as they were last frame; for
        // example, (0.05, 1) darkens only up.
        if (testVec.x > 0.1f)
        {
            _rightObj.color = new Color(0.5f, 0.5f, 0.5f, 0.39f);
            _leftObj.color = new Color(1, 1, 1, 0.39f);
        }
        else if(testVec.x < -0.1f)
        {
            _leftObj.color = new Color(0.5f, 0.5f, 0.5f, 0.39f);
            _rightObj.color = new Color(1, 1, 1, 0.39f);
        }

        if (testVec.y > 0.1f)
        {
            _upObj.color = new Color(0.5f, 0.5f, 0.5f, 0.39f);
            _underObj.color = new Color(1, 1, 1, 0.39f);
        }
        else if (testVec.y < -0.1f)
        {
            _underObj.color = new Color(0.5f, 0.5f, 0.5f, 0.39f);
            _upObj.color = new Color(1, 1, 1, 0.39f);
        }

    }
	private void OnDestroy()
	{
		_upObj = null;
		_underObj = null;
		_leftObj = null;
		_rightObj = null;
	}
}
