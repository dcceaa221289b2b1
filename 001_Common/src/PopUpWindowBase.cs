using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Common;
using ApiAccess;
using LitJson;

public class PopUpWindowBase : MonoBehaviour
{
    /// <summary>
    /// 端末の戻るボタン制御
    /// </summary>
    /// <param name="_action">関数</param>
    protected void BackKey(System.Action _action)
    {
        //escapeキー
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            //SE再生 キャンセル
            AudioManager.Instance.Play("cansel", false, 0, 0);

            // Input.GetKeyDown is true only in the frame the key goes down, so a caller polling each
            // frame runs the action and cancel sound once per press.
            _action();

            return;
        }
    }

    /// <summary>
    /// APIを呼び出すためのメソッド
    /// </summary>
    protected void GetData(ApiRequest.CallBackFunction _apiCallBack,string _api)
    {
        //ユーザーID取得
        string userID = PlayerPrefs.GetString("user_id");

        //パラメータ登録
        System.Collections.IDictionary args = new Dictionary<string, object>();
        args.Add("user_id", userID);

        // The only parameter sent is the stored user ID; results reach the caller through
        // _apiCallBack.
        ApiRequest apiQue = new ApiRequest(_api, args, _apiCallBack);

        ApiModule.ModuleInstance.AccessStart(apiQue);
    }

}
