/*
 * Plays scale-in and scale-out animations on popup windows with iTween and runs callbacks when
 * they finish. The static methods attach a WindowBase component if one is absent, because iTween's
 * oncomplete names a method called on the animated object, and this component supplies
 * onMakeComplete and the two close handlers. The static isAnim flag, shared by all windows, is set
 * when an animation starts and cleared by these handlers. On finishing a close, the window is
 * either hidden with its scale restored and the component removed, or the whole object is
 * destroyed.
 */
using UnityEngine;
using System.Collections;

public class WindowBase : MonoBehaviour
{

    private System.Action callBackOpen;
    private System.Action callBackClose;

    /// <summary>
    /// Scale recorded when a close starts and restored after the window is hidden; this value is
    /// shared by all windows.
    /// </summary>
    private static Vector3 defLocalScale = Vector3.zero;
    public static bool isAnim = false;

    public static void WindowAppearanceAnim(GameObject _window, System.Action callBack = null)
    {

        WindowBase.isAnim = true;

        Vector3 tempVector3 = Vector3.zero;
        // Starting from zero, the tween grows the window to 1 on x and y over half a second,
        // ignoring Time.timeScale.
        _window.transform.localScale = tempVector3;

        AddBaseWindow(_window);
        Hashtable hash = iTween.Hash("x", 1f, "y", 1f, "time", 0.5f, "oncomplete", "onMakeComplete", "ignoretimescale", true);
        iTween.ScaleTo(_window, hash);

        if (null != callBack)
        {
            // The callback is stored on the component after the tween starts, and onMakeComplete
            // runs it when the tween finishes.
            _window.GetComponent<WindowBase>().callBackOpen = callBack;
        }
    }

    public static void WindowDeleteAnim(GameObject _window, System.Action callBack = null, bool isDestroy = false)
    {
        WindowBase.isAnim = true;

        AddBaseWindow(_window);
        defLocalScale = _window.transform.localScale;
        if (!isDestroy)
        {
            // The window is passed as oncompleteparams, so the handler receives it as its
            // argument.
            Hashtable hash = iTween.Hash("x", 0f, "y", 0f, "time", 0.5f, "oncomplete", "onDeleateComplete", "oncompleteparams", _window, "ignoretimescale", true);
            iTween.ScaleTo(_window, hash);
        }
        else
        {
            Hashtable hash = iTween.Hash("x", 0f, "y", 0f, "time", 0.5f, "oncomplete", "onDeleateCompleteDestroy", "oncompleteparams", _window, "ignoretimescale", true);
            iTween.ScaleTo(_window, hash);
        }

        if (null != callBack)
        {
            _window.GetComponent<WindowBase>().callBackClose = callBack;
        }
    }

    void onDeleateComplete(GameObject _window)
    {
        if (null != this.callBackClose)
        {
            this.callBackClose();
        }

        isAnim = false;

        _window.SetActive(false);
        _window.transform.localScale = defLocalScale;

        // Removing the component drops the stored callbacks, so the next open or close adds a
        // fresh WindowBase.
        DestroyImmediate(_window.GetComponent<WindowBase>());
    }

    void onDeleateCompleteDestroy(GameObject _window)
    {
        if (null != this.callBackClose)
        {
            this.callBackClose();
        }

        isAnim = false;

        // Destroy takes effect at the end of the frame, after the close callback has already run.
        Destroy(_window);
    }

    void onMakeComplete()
    {
        WindowBase.isAnim = false;

        if (null != this.callBackOpen)
        {
            this.callBackOpen();
        }
    }

    private static void AddBaseWindow(GameObject _window)
    {
        if (!_window.GetComponent<WindowBase>())
        {
            _window.AddComponent<WindowBase>();
        }
    }



}
