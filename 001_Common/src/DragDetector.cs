/*
 * Forwards an input to the shared TouchManager's drag handler only when it is flagged as a drag;
 * any other input is ignored.
 */
using UnityEngine;

/// <summary>
/// ドラッグ判定用クラス
/// </summary>
public class DragDetector : MonoBehaviour, IGestureDetector 
{
    /// <summary>
    /// タッチドロップマネージャーに独自タッチ情報をドラッグに登録する
    /// </summary>
    public void Enqueue(CustomInput currentInput)
    {
        // ドラッグだったら
        if (currentInput.IsDrag)
        {
            TouchManager.Instance.OnDrag(currentInput);
        }
    }
}
