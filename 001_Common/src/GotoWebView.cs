/*
 * Shows a web page in a UniWebView laid over a popup, inside the area between two marker
 * transforms. Awake converts the markers' screen positions into edge insets and hooks the close
 * button. SetWebView then creates or reuses the UniWebView, loads the URL and subscribes
 * OnLoadComplete. A failed load destroys the view and opens an error popup, whose button Update
 * rewires to PressErrorWindowOK. Closing by button or back key animates the window away and
 * destroys the view.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


/*-------------------------------------------------------------------
 * UniWebViewを使用するスクリプト
 *
 *
 */
public class GotoWebView : PopUpWindowBase
{
    /// <summary>
    /// Webview閉じるボタン
    /// </summary>
    [SerializeField]
    private Button Deleate_Btn;
    /// <summary>
    /// メインカメラ
    /// </summary>
    [SerializeField]
    private Camera MainCamera;
    /// <summary>
    /// webview左上座標
    /// </summary>
    [SerializeField]
    private Transform _UpperLeft;
    /// <summary>
    /// webview右下座標
    /// </summary>
    [SerializeField]
    private Transform _LowerRight;
    /// <summary>
    /// webview接続状態
    /// </summary>
    private enum Conect
    {
        /// <summary>
        /// FIELD marks a failed load whose error popup still awaits rewiring in Update; NONE is set
        /// once that is done, and on every close.
        /// </summary>
        SUCCES = 0,
        FIELD,
        NONE
    }

    // 接続状態
    private Conect eConect = Conect.NONE;

    // UniWebView
    private UniWebView _webView;
    // webview位置指定用エッジ
    private UniWebViewEdgeInsets webview_edge_;
    // エラー発生時のポップアップ
    private GameObject ErrorWindow;

    /// <summary>
    /// UniWebViewの位置を決定し、閉じるボタンを押したときに呼び出される処理を登録
    /// </summary>
    void Awake()
    {
        if (MainCamera == null)
        {
            MainCamera = GameObject.Find("MainCamera").GetComponent<Camera>();
        }

        if (Deleate_Btn != null)
        {
            Deleate_Btn.onClick.AddListener(PressDeleateBtn);
        }

        // Insets are computed here so SetWebView can assign them to a newly added UniWebView.
        // SetAsLastSibling draws this window above its siblings.
        SetWebViewSize();
        transform.SetAsLastSibling();
    }

    /// <summary>
    /// 初期化処理関数
    /// </summary>
    // Use this for initialization
    void Start()
    {
        // _webView is assigned only in SetWebView, so SetWebView must be called before Start runs.
        _webView.zoomEnable = true;
        _webView.backButtonEnable = false;
    }

    /// <summary>
    /// 毎フレーム呼び出される処理
    /// </summary>
    void Update()
    {
        // 戻るキー受付
        BackKey(new Action(this.PressDeleateBtn));

        // エラー発生時
        if (ErrorWindow != null && eConect == Conect.FIELD)
        {
            // ポップアップのボタンを取得
            Button ExitButton = ErrorWindow.GetComponentInChildren<Button>();

            // 取得チェック
            if (ExitButton != null)
            {
                // リスナークリア
                ExitButton.onClick.RemoveAllListeners();
                // 処理を入れなおす
                ExitButton.onClick.AddListener(PressErrorWindowOK);
                // 接続状態を空に
                eConect = Conect.NONE;
            }
        }
    }

    /// <summary>
    /// 閉じるボタンを押したときに呼び出される処理
    /// </summary>
    private void PressDeleateBtn()
    {
        // SE再生実行
        Common.AudioManager.Instance.Play("SE_ok_button");
        // 削除アニメーション
        WindowBase.WindowDeleteAnim(gameObject, null, false);
        // 切断
        eConect = Conect.NONE;
        // LoadCompleteデリゲートから削除
        _webView.OnLoadComplete -= OnLoadComplete;

        Destroy(_webView);
    }
    /// <summary>
    /// エラー処理
    /// </summary>
    private void PressErrorWindowOK()
    {
        // While WindowBase.isAnim is true the error popup is left alone, but this window is still
        // hidden and the handler is still removed.
        if (!WindowBase.isAnim)
        {
            //閉じるアニメーション
            WindowBase.WindowDeleteAnim(ErrorWindow, null, false);
            // Webview情報完全削除        
            Destroy(_webView);
        }
        // 自身を非表示へ
        gameObject.SetActive(false);
        // 切断
        eConect = Conect.NONE;
        // LoadCompleteデリゲートから削除
        _webView.OnLoadComplete -= OnLoadComplete;
    }
    /// <summary>
    /// UniWebview配置位置指定処理
    /// </summary>
    private void SetWebViewSize()
    {
        // WorldToScreenPoint gives pixels counted from the bottom left. Multiplying by
        // UniWebViewHelper.screenHeight / Screen.height rescales them to UniWebView's units, and
        // the height ratio is used for x as well.
        if (MainCamera != null)
        {
            // 画面比率を求める
            float webview_rect_persents = (float)UniWebViewHelper.screenHeight / Screen.height;

            // 左上、右下のDeviceポイント指定
            Vector3 webview_UpperLeft_point = MainCamera.WorldToScreenPoint(_UpperLeft.position) * webview_rect_persents;
            Vector3 webview_LowerRight_point = MainCamera.WorldToScreenPoint(_LowerRight.position) * webview_rect_persents;

            // webview_rectの値指定
            int _top = (int)(UniWebViewHelper.screenHeight - webview_UpperLeft_point.y);
            int _left = (int)webview_UpperLeft_point.x;
            // y already counts from the bottom edge, so it serves directly as the bottom inset.
            int _buttom = (int)webview_LowerRight_point.y;
            int _right = (int)(UniWebViewHelper.screenWidth - webview_LowerRight_point.x);

            // Example: Screen.height 1920 and screenHeight 640 give a ratio of 1/3. An upper-left
            // marker at pixel (90, 1800) becomes (30, 600), so top = 640 - 600 = 40 and left = 30.
            webview_edge_ = new UniWebViewEdgeInsets(_top, _left, _buttom, _right);
        }
    }
    /// <summary>
    /// Webview設定関数
    /// </summary>
    /// <param name="_url">URL</param>
    public void SetWebView(string _url)
    {
        // UniWebView取得
        _webView = GetComponent<UniWebView>();

        // 取得できないとき
        if (_webView == null)
        {
            // UniWebViewを追加
            _webView = gameObject.AddComponent<UniWebView>();
            // 表示位置を画像と合わせる
            _webView.insets = webview_edge_;
            // 縮小サイズを調整可能に
            _webView.SetLoadWithOverviewMode(true);
            // 画面に合わせる処理を有効に
            _webView.SetUseWideViewPort(true);
            // ロード終了時に表示しない
            _webView.autoShowWhenLoadComplete = false;
            // 始めから開かない
            _webView.loadOnStart = false;
        }

        // キャッシュクリーン
        _webView.CleanCache();
        // URL読み込み
        _webView.Load(_url);
        // ローディング終了イベント登録
        _webView.OnLoadComplete += OnLoadComplete;

        // The options above are set only when the component is newly added; an existing UniWebView
        // keeps its own. The view is shown before loading ends and shown again on success.
        _webView.Show();
    }
    /// <summary>
    /// ローディング終了時に呼び出される処理
    /// </summary>
    /// <param name="webview">WebView</param>
    /// <param name="success">成功かどうか</param>
    /// <param name="error">エラー内容</param>
    private void OnLoadComplete(UniWebView webview, bool success, string error)
    {
        // 読み込み成功
        if (success)
        {
            // 接続中
            eConect = Conect.SUCCES;
            // 見えるように
            webview.Show();
        }
        else
        {
            // 読み込み失敗
            Destroy(_webView);
            //　発生しているエラーのポップアップ表示処理
            if (Common.CommonConst.ERROR_MSG.ContainsKey(800))
            {
                // If ERROR_MSG has no entry 800, no popup appears and eConect is left as it was.
                string ErrorMsg = Common.CommonConst.ERROR_MSG[800];
                //　ポップアップ表示
                ErrorWindow = Common.CommonUtil.Instance.ShowMsgPop(ErrorMsg, 35, false, null, null, TextAnchor.MiddleLeft);

                // Update sees FIELD together with the new ErrorWindow and points the popup's
                // button at PressErrorWindowOK.
                eConect = Conect.FIELD;
            }
        }
    }
}
