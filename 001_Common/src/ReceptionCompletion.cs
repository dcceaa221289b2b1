/*
 * Shows a booking-complete dialog with its appearance animation and a caller-supplied message.
 */
#region Header

using UnityEngine;
using UnityEngine.UI;
using Common.DataAccess;

#endregion

/// <summary>
/// 予約完了クラス.
/// </summary>
public class ReceptionCompletion : MonoBehaviour {

    public Button okButton;

    [SerializeField]
    private Text _Text;

    /// <summary>
    /// 初期化.
    /// </summary>
    /// <param name="_message">このメッセージをダイアログに表示</param>
    public void ReceptionInit(string _message)
    {
        // The message is set after starting the animation.
        WindowBase.WindowAppearanceAnim(gameObject);
        // Text
        _Text.text = _message;
    }
}
