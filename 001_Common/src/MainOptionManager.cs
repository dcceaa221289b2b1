/*
 * Loads the saved swipe sensitivity into the slider and stores the BGM name in SetValue, which
 * Update then passes to SoundMove every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainOptionManager : OptionBase
{
	private string BGM_Name;	//　サウンド設定
	[SerializeField]
	private Slider _sensitivitySlider;	// スワイプ感度

	/**
	 * アップデート
	 */
	void Update ()
	{
		SoundMove(BGM_Name);
	}

	/**
	 * デフォルト設定
	 */
	public void SetValue(string bgmName)
	{
		//　スワイプ感度
		_sensitivitySlider.value = PlayerPrefs.GetFloat("SensitivityScrSpeed");
		BGM_Name = bgmName;
		SetVoluime_Ctr();
	}

	void OnDestroy()
	{
		_sensitivitySlider = null;
	}
}
