/*
 * Hides its own GameObject on start, toggles a settings panel, and sets the font of every active
 * Text in the scene to the dropdown's selected entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugSetting : MonoBehaviour {
    [SerializeField]
    private GameObject _settingPanel;
    [SerializeField]
    private Dropdown _fontList;
    private Object[] _getData;
    
    void Start ()
    {
        gameObject.SetActive(false);
    }

    
    //setting패널을 보여줍니다.
    public void ShowSettingPanel()
    {
        // Flips visibility, so each call shows or hides the panel.
        _settingPanel.SetActive(!_settingPanel.activeSelf);
    }

    public void ChangeFont()
    {
        Text[] _getText = FindObjectsOfType(typeof(Text))as Text[];
        if (_getText.Length != 0)
        {
            foreach(Text text in _getText)
            {
                // The dropdown's selected index picks the entry in _getData; an entry that is not
                // a Font becomes null.
                text.font = _getData[_fontList.value] as Font;
            }
        }
    }
}
