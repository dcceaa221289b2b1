/*
 * Runs the data-delete confirmation popup. When its OK button is pressed, it removes the cached
 * asset bundle and CSV files through DeleteResources and shows a completion message through
 * CommonUtil. It then rewires that message's button to PressEndDelete. PressEndDelete clears the
 * first_download_flag preference, closes the message window and hides this popup. OkButton is
 * wired once in Start and released in OnDestroy.
 */
using UnityEngine;
using Common;
using UnityEngine.UI;

/// <summary>
/// 削除ウィンドウクラス
/// </summary>
public class DeletePopUp : MonoBehaviour
{
	/// <summary> 削除完了メッセージ</summary>
	private const string DeleteMsg = "データを削除いたしました。";

	/// <summary> OKボタン </summary>
	[SerializeField]
	private Button OkButton;

	/// <summary> 削除終了ウィンドウ </summary>
	private GameObject EndDeleteWindow;

    #region MonoBehaviour
    /// <summary>
    /// Start()
    /// </summary>
    private void Start()
    {
		// The listener is added only once, in Start, so repeated presses all reuse the same
		// PressOk handler.
		OkButton.onClick.AddListener (PressOk);
    }

	/// <summary>
	/// OKボタンイベント
	/// </summary>
	private void PressOk()
	{
		AudioManager.Instance.Play("SE_ok_button", false, 0f); //OK音
		DeleteResources deleteResources = new DeleteResources ();
		// Asset bundles are deleted before the CSV files. Each call logs and swallows its own IO
		// exceptions, so the completion message below is shown even if a delete failed.
		deleteResources.DeleteAssetBundle ();
		deleteResources.DeleteCsv ();
		EndDeleteWindow = CommonUtil.Instance.ShowMsgPop (
			DeleteMsg,		// パラメータ.メッセージ内容
			35,				// パラメータ.フォントサイズ
			false,			// パラメータ.マルチボタンならtrue
			null,			// パラメータ.Yesボタン押したときのActionデリゲート
			null,			// パラメータ.Noボタン押したときのActionデリゲート
			TextAnchor.MiddleCenter, //パラメータ.文字列表示位置
			null,
			true,
			string.Empty,
			null);
		
		if (EndDeleteWindow != null)
		{
			// GetComponentInChildren returns the first Button found on the message window or its
			// children, so this rewires only one button.
			Button button = EndDeleteWindow.GetComponentInChildren<Button> ();
			if (button != null) 
			{
				// Any listeners already on that button are cleared first, so that pressing it runs
				// only PressEndDelete.
				button.onClick.RemoveAllListeners ();
				button.onClick.AddListener(() => PressEndDelete());
			}
		}
	}

	/// <summary>
	/// キャンセルボタンイベント
	/// </summary>
	private void PressCansel()
	{
		AudioManager.Instance.Play("SE_cancel", false, 0f); //キャンセル音
		WindowBase.WindowDeleteAnim (gameObject,null,false);
	}

	/// <summary>
	/// 削除終了ボタンボタンイベント
	/// </summary>
	private void PressEndDelete()
	{
		// After the key is removed, a later PlayerPrefs.HasKey("first_download_flag") reads false.
		if (PlayerPrefs.HasKey ("first_download_flag")) 
		{
			PlayerPrefs.DeleteKey ("first_download_flag");
		}
		AudioManager.Instance.Play ("SE_ok_button", false, 0f); //OK音
		// The completion window is animated away with the true flag, while this popup is hidden at
		// once by the next line rather than animated.
		WindowBase.WindowDeleteAnim (EndDeleteWindow,null,true);
		gameObject.SetActive (false);
	}

    #endregion
    #region OnDestroy
    /// <summary>
    /// OnDestroy
    /// </summary>
    private void OnDestroy()
    {
		OkButton = null;
    }
    #endregion
}
