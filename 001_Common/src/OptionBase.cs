/*
 * Base for option pop-ups that links three sliders to the shared volume values in AudioManager.
 * SetVoluime_Ctr copies the current volumes into the sliders, and subclasses then call SoundMove
 * repeatedly to write slider changes back. The BGM slider acts as on/off at its top end: slider 1
 * stores MaxVolume, and any stored positive BGM volume shows as 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionBase : PopUpWindowBase
{
    [SerializeField]
    private Slider BGMSlider_sl;

    [SerializeField] 
    private Slider SESlider_sl;

    [SerializeField]
    private Slider VoiceSlider_sl;

    /// <summary>
    /// Last BGM slider value written, so SoundMove writes BGM only when the slider has changed.
    /// </summary>
    private float Volume;

    /// <summary>
    /// Set when BGM was at 0 on opening. The first move of the slider to 1 then starts the named
    /// BGM once.
    /// </summary>
    private bool IsVolume;

    //BGMの最大値
    private const float MaxVolume = 0.3f;

    private void Awake()
    {
        this.transform.SetAsLastSibling();
        //継続しているBGMの音量把握
        if (Common.AudioManager._VolumeBGM == 0f) { IsVolume = true; }
    }

    protected void SoundMove(string _bgmName)
    {
        if (BGMSlider_sl.value != Volume)
        {
            if (BGMSlider_sl.value == 1f)
            {
                Common.AudioManager._VolumeBGM = MaxVolume;
                Volume = BGMSlider_sl.value;

                if (IsVolume == true)
                {
                    Common.AudioManager.Instance.Play(_bgmName, true);
                    IsVolume = false;
                }
            }
            else
            {
                Common.AudioManager._VolumeBGM = BGMSlider_sl.value;
                Volume = BGMSlider_sl.value;
            }
        }
        // SE and voice volumes take the slider value directly, with no mapping to a maximum.
        if (SESlider_sl != null && SESlider_sl.value != Common.AudioManager._VolumeSE)
        {
            Common.AudioManager._VolumeSE = SESlider_sl.value;
        }
        if(VoiceSlider_sl != null && VoiceSlider_sl.value != Common.AudioManager._VolumeVOICE)
        {
            Common.AudioManager._VolumeVOICE = VoiceSlider_sl.value;
        }
    }

    //スライダー内容の反映
    protected void SetVoluime_Ctr()
    {
        // Any positive volume, such as 0.3 or 0.1, shows as 1. Zero or less is copied as it is.
        if (Common.AudioManager._VolumeBGM > 0f)
        {
            BGMSlider_sl.value = 1f;
        }
        else
        {
            BGMSlider_sl.value = Common.AudioManager._VolumeBGM;
        }
        Volume = BGMSlider_sl.value;
        SESlider_sl.value = Common.AudioManager._VolumeSE;
        VoiceSlider_sl.value = Common.AudioManager._VolumeVOICE;
    }

    protected void BaseDestroy()
    {
        BGMSlider_sl = null;
        SESlider_sl = null;
        VoiceSlider_sl = null;
    }
}
