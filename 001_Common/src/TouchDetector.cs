/*
 * Sends press-down input to TouchManager.OnTouchStart and release input to OnTouchEnd. The two
 * checks are independent, so an input flagged as both calls start, then end.
 */
using UnityEngine;

public class TouchDetector : MonoBehaviour, IGestureDetector
{

    /// <summary>
    /// タッチ情報を独自のタッチ情報に格納する
    /// </summary>
    public void Enqueue(CustomInput currentInput)
    {
        // つまんだ最初だったら
        if (currentInput.IsDown)
        {
            TouchManager.Instance.OnTouchStart(currentInput);
        }
        // 離したら
        if (currentInput.IsUp)
        {
            TouchManager.Instance.OnTouchEnd(currentInput);
        }
    }
}
