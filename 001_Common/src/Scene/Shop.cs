namespace Scene.Shop
{
	/// <summary>
	/// CommonConst.BGM_NAMESのキー
	/// </summary>
	public enum GAME_SOUND_KEY
	{
		TITLE,
		HOME,
		MISSION,
		SHOP,
		MINIGAME
	}

	/// <summary>
	/// PlayerPrefsのキー
	/// </summary>
	public enum PlayerPrefKey
	{
		user_tutorial
	}

	public static class KeyValue
	{
		/// <summary>
		/// ポップアイコンの最大スケール(AnimationManager.Scalingの既定値)
		/// </summary>
		public const float PopIcon3DScaleMax = 1f;
	}
}
