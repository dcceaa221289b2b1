/*
 * Captures the screen into a PNG in the temporary cache folder and posts it with text and a URL
 * through SocialConnector. InitScreanSize must run before the GetSocialConnector coroutine,
 * because the texture and the read area use the sizes it stores.
 */
using System.Collections;
using System.IO;
using UnityEngine;

public class SocialConnectManager
{
    private int _intWidth;
    private int _intHeight;

    public void InitScreanSize()
    {
        _intWidth = Screen.width;
        _intHeight = Screen.height;
    }

    void Update()
    {
    }

    public string ImagePath
    {
        get { return Application.temporaryCachePath + "/image.png"; }
    }

    public IEnumerator GetSocialConnector(SocialConnector.ServiceType _ServiceType, string text, string url)
    {
        Texture2D txtScreenshot = new Texture2D(_intWidth, _intHeight, TextureFormat.RGB24, false);
        // ReadPixels has to run after the frame finishes rendering, so the coroutine waits for the
        // end of the frame first.
        yield return new WaitForEndOfFrame();

        txtScreenshot.ReadPixels(new Rect(0f, 0f, _intWidth, _intHeight), 0, 0, true);
        yield return new WaitForEndOfFrame();
        txtScreenshot.Apply();

        byte[] imagebytes = txtScreenshot.EncodeToPNG();
        File.WriteAllBytes(ImagePath, imagebytes);

        yield return new WaitForEndOfFrame();

        SocialConnector.PostMessage(_ServiceType, text, url, ImagePath);
    }
}
