using UnityEngine;

namespace Common
{
	public enum CHARA_STATE
	{
		// しばらく依存するので絶対消さないで！！
		STOP,			// 無し
		WARK,			// 無し
		ACTION,
		VIOLENT,		// 無し	// 共存版
	}

	/// <summary>
	/// Numbering differs from CHARA_STATE: here STOP is 1 and ACTION 3, there 0 and 2.
	/// </summary>
	public enum _CHARA_STATE
	{
		WALKING,
		STOP,
		CAPTURED,
		ACTION,
	}
}
