using UnityEngine;

/// <summary>
/// ポップアップ開閉
/// </summary>
public static class PopUpController
{
	/// <summary>
	/// ポップアップを開く
	/// </summary>
	/// <param name="popUp">ポップアップ</param>
	public static void OpenPopUp(GameObject popUp)
	{
		popUp.SetActive(true);
		WindowBase.WindowAppearanceAnim(popUp);
	}

	/// <summary>
	/// ポップアップを閉じる
	/// </summary>
	/// <param name="popUp">ポップアップ</param>
	public static void ClosePopUp(GameObject popUp)
	{
		// Closed at once: a retry can fail and reopen the same popup before a closing animation
		// would end, and the end of that animation would hide it again.
		popUp.SetActive(false);
	}
}
