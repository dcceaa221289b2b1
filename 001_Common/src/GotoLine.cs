/*
 * Wires a button to share a fixed promotional message to LINE through SocialConnector.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class GotoLine : MonoBehaviour {
    [SerializeField]
    private Button LineBtn;


    // Use this for initialization
    void Awake(){

    }
    void Start () {
        if (LineBtn != null)
        {
            LineBtn.onClick.AddListener(PressLineBtn);
        }
    }
	
	// Update is called once per frame
	void Update () {
	    
	}

    private void PressLineBtn()
    {
        GotoLINE();
    }

    private void GotoLINE()
    {

        // Each newline is replaced with %0D%0A, the URL-encoded CR LF, so the line breaks are sent
        // in encoded form.
        string ogirinedetext = ("おやじにハマり中✩"+
                                "\nおやじGirly(狩)+でおやじ集めしない？" +
                                "\n" +
                                "\n#おやじガーリー" +
                                "\nAndroid: https://share.example/line-android" +
                                "\niOS: https://share.example/line-ios" +
                                "\n").Replace("\n", "%0D%0A");

        SocialConnector.PostMessage(SocialConnector.ServiceType.LINE, ogirinedetext);


    }

}
