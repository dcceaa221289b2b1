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
        if (Input.GetKey(KeyCode.Escape))
        {
            //SE再生 キャンセル
            AudioManager.Instance.Play("cansel", false, 0, 0);

            // Input.GetKey holds true every frame the key stays down, so a caller polling each
            // frame may run the action and cancel sound repeatedly.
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
