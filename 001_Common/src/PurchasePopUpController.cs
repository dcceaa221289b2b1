/*
 * Shows the girly shop purchase pop-up and fills it with products fetched from the server.
 * OpenPurchasePopUp plays the appearance animation and requests the product list on the first open
 * only. The API callback builds one list element per product and hands the same list to
 * Purchase.PurchaseOyajiGirly. Icons arrive asynchronously: each element starts SetTexture
 * coroutines that wait on cacheSprite, and a single asset bundle load, started after all elements
 * exist, fills that cache. Buy buttons route to OnBuyButton, and the purchase and receipt messages
 * close the pop-up through OnClose.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using Common;
using Common.DataAccess;
using LitJson;
using Scene;
using JsonArray = System.Collections.IList;
using JsonObject = System.Collections.IDictionary;
using ApiAccess;

public class PurchasePopUpController : MonoBehaviour
{
    /// <summary>
    /// アイテムアイコン画像サイズ.
    /// </summary>
    private readonly Vector2 SIZE_ITEM_ICON = new Vector2 (120, 120);

    /// <summary>
    /// 価格アイコン画像サイズ.
    /// </summary>
    private readonly Vector2 SIZE_PRICE_ICON = new Vector2 (70, 70);

    // JSONキー：ガーリーデータ
    private const string KEY_GIRLY_DATA = "girly_data";

    // JSONキー：id
    private const string KEY_ID = "id";

    // JSONキー：product_id
    private const string KEY_PRODUCT_ID = "product_id";
    
    // スプライト格納
    private Dictionary<string, Sprite> cacheSprite = new Dictionary<string, Sprite> ();

    [SerializeField]
    private GameObject prefab = null;

    [SerializeField]
    private Transform listParent = null;

    [SerializeField]
    private GameObject popUp = null;

    [SerializeField]
    private GameObject mask = null;

    /// <summary>
    /// Raw girly_data array from the API response, kept after the first successful request.
    /// </summary>
    private IList productList = null;

    /// <summary>
    /// Set on the first open, so the product API is requested and the list built only once per
    /// controller instance.
    /// </summary>
    private bool isInitialize = false;

    private UnityAction callbackClose = null;

    private void Awake ()
    {
        // Loads the master early so CreateProductList can look up records by id.
        GameDataModule.LoadData<GirlyShopMaster> ("girly_shop_master");
    }

    private void Start ()
    {
    }
    
    /// <summary>
    /// ガーリーショップのポップアップを開く.
    /// </summary>
    /// <param name="setCallbackClose">閉じるボタンを押した時のコールバック。</param>
    public void OpenPurchasePopUp (UnityAction setCallbackClose = null)
    {
        // Replaced on each open, so only the latest caller's close callback runs.
        callbackClose = setCallbackClose;
        popUp.SetActive (true);
        mask.SetActive (true);
        // The list stays hidden while the window animates in; it is shown and reset to the origin
        // when the animation completes.
        listParent.gameObject.SetActive (false);

        iTween[] array = popUp.GetComponents<iTween> ();
        // Removes any iTween still on the pop-up, such as an unfinished close animation, before
        // the appearance animation starts.
        DestroyTween (array);

        // 振動開始
        WindowBase.WindowAppearanceAnim (popUp, () => {
            listParent.gameObject.SetActive (true);
            listParent.localPosition = Vector3.zero;
        });

        // 初回オープン.
        if (!isInitialize)
        {
            isInitialize = true;

            // API実行
            JsonObject request = new Dictionary<string, object> ();
            request ["terminal"] = ApiConfig.TERMINAL;

            // The response goes to CallbackShopGirlyProductAPI; if it carries no girly_data, the
            // list stays empty, and because isInitialize is already set, later opens do not
            // request it again.
            ApiRequest apiRequest = new ApiRequest (ApiConfig.SHOP_GIRLY_PRODUCT_LIST, request, CallbackShopGirlyProductAPI);
            ApiModule.ModuleInstance.AccessStart (apiRequest);
        }
    }

    /// <summary>
    /// Xボタンを押した時.
    /// </summary>
    public void OnClose ()
    {
        iTween[] array = popUp.GetComponents<iTween> ();
        // Stops any running iTween first, as when opening, so the delete animation starts from the
        // pop-up's current state alone.
        DestroyTween (array);
                
        // 削除開始
        WindowBase.WindowDeleteAnim (popUp, () => {
            mask.SetActive (false);
            // The mask is hidden and the caller's callback, if any, runs only after the delete
            // animation ends.
            if (callbackClose != null)
            {
                callbackClose ();
            }
        }, false);
    }

    /// <summary>
    /// ショップガーリー商品リスト取得APIのコールバック
    /// </summary>
    /// <returns>The shop girly product API.</returns>
    /// <param name="receiveData">Receive data.</param>
    private IEnumerator CallbackShopGirlyProductAPI (JsonObject receiveData)
    {
        // Nothing is built when girly_data is missing or empty, and the coroutine ends either way.
        if (!CommonUtil.IsEmpty (receiveData, KEY_GIRLY_DATA))
        {
            productList = receiveData [KEY_GIRLY_DATA] as JsonArray;
            StartCoroutine (CreateProductList (productList));

            // The purchase module is given this pop-up's parent, and it receives the product list
            // together with OnReflectReceipt.
            Purchase.PurchaseOyajiGirly.instance.displayParent = transform.parent;

            // 買い物かご作成イベント設置
            Purchase.PurchaseOyajiGirly.instance.SetProductList (productList, OnReflectReceipt);
        }

        yield break;
    }

    /// <summary>
    /// 商品一覧を作成.
    /// </summary>
    /// <returns>The product list.</returns>
    /// <param name="list">List.</param>
    private IEnumerator CreateProductList (IList list)
    {
        // Builds one element per entry, one per frame, then loads all icon sprites in a single
        // asset bundle request. Example: three entries whose master graphics are a, a and b
        // produce a spriteNameList of a, b, yen.
        if (list != null && list.Count != 0)
        {
            // アイコン格納用
            List<string> spriteNameList = new List<string> ();

            ShopElementController elementController = null;
            CallBackButtonController.Paramerter callbackParamerter = null;
            GameObject element = null;
            JsonObject data = null;
            int id = 0;

            for (int i = 0; i < list.Count; i++)
            {
                element = GameObject.Instantiate (prefab);
                element.transform.SetParent (listParent);
                element.transform.localScale = Vector3.one;
                element.transform.localPosition = Vector3.zero;

                elementController = element.GetComponent<ShopElementController> ();
                data = list [i] as JsonObject;
                // Entries without an id get no item icon coroutine, but they still get the price
                // icon and a buy button.
                if (!CommonUtil.IsEmpty (data, KEY_ID))
                {
                    id = Convert.ToInt32 (data [KEY_ID]);
                    GirlyShopMaster master = GameDataModule.Find<GirlyShopMaster> ("girly_shop_master", (record) => record.id == id);

                    // Only records with a non-negative id add their graphics name, and duplicates
                    // are skipped, so each sprite is requested once.
                    if (master.id >= 0)
                    {
                        // アイテムアイコンを設定
                        if (!string.IsNullOrEmpty (master.graphics) && !spriteNameList.Contains (master.graphics))
                        {
                            spriteNameList.Add (master.graphics);
                        }
                    }
                    StartCoroutine (SetTexture (elementController.ItemIcon, master.graphics, SIZE_ITEM_ICON));
                }

                // 価格アイコンを設定
                StartCoroutine (SetTexture (elementController.PriceIcon, "yen", SIZE_PRICE_ICON));

                // The button calls OnBuyButton on this object with the same entry, so OnBuyButton
                // reads product_id from that element's own data.
                callbackParamerter = new CallBackButtonController.Paramerter (this.gameObject, "OnBuyButton", list [i] as JsonObject);
                elementController.Set (false, false, list [i] as JsonObject, string.Empty, 0, 0, callbackParamerter, false);

                // Yields after each element, so a long list is instantiated across several frames.
                yield return null;
            }

            if (!spriteNameList.Contains ("yen"))
            {
                spriteNameList.Add ("yen");
            }

            // Starts only after every element has queued its SetTexture coroutines; those
            // coroutines resume once CallbackLoadAssetBundle stores the sprites.
            StartCoroutine (AssetBundleLoad (CommonConst.ASSET_BUNDLE_NAMES ["GIRLY"], spriteNameList));
        }
    }

    /// <summary>
    /// スプライトをセットする.
    /// </summary>
    /// <returns>The texture.</returns>
    /// <param name="target">Target.</param>
    /// <param name="spriteName">Sprite name.</param>
    private IEnumerator SetTexture (Image target, string spriteName, Vector2 setSize)
    {
        // Waits one frame at a time until a sprite named spriteName is cached, so the name must
        // match a loaded sprite's name before the icon can be set.
        while (!cacheSprite.ContainsKey (spriteName))
        {
            yield return null;
        }

        Sprite sprite = cacheSprite [spriteName];
        target.sprite = sprite;
        target.SetNativeSize ();

        // Scales uniformly by the smaller ratio so the sprite fits inside setSize. Example: a
        // 240×120 sprite in a 120×120 box gives rateHeight 1 and rateWidth 0.5, so the scale is
        // 0.5 and it shows as 120×60.
        float rateHeight = setSize.y / sprite.rect.height;
        float rateWidth = setSize.x / sprite.rect.width;

        if (rateHeight > rateWidth)
        {
            target.transform.localScale = new Vector3 (rateWidth, rateWidth, 1f);
        }
        else
        {
            target.transform.localScale = new Vector3 (rateHeight, rateHeight, 1f);
        }
    }

    /// <summary>
    /// 購入ボタン押下
    /// </summary>
    /// <param name="receiveData">Receive data.</param>
    public void OnBuyButton (JsonObject receiveData)
    {
        if (!CommonUtil.IsEmpty (receiveData, KEY_PRODUCT_ID))
        {
            // A product_id that is not a string becomes null here and, like an empty one, starts
            // no purchase.
            var productId = receiveData [KEY_PRODUCT_ID] as string;

            if (!string.IsNullOrEmpty (productId))
            {
                // 購入開始
                Purchase.PurchaseOyajiGirly.instance.PurchaseStart(productId, OnPurchaseSuccess);
            }
        }
    }

    /// <summary>
    /// iTweenの破棄
    /// </summary>
    private void DestroyTween (iTween[] array)
    {
        // Accepts null or empty arrays; only the iTween components are destroyed, and the
        // GameObject stays in place.
        if (array != null && array.Length > 0)
        {
            for (int i = 0; i < array.Length; i++)
            {
                GameObject.Destroy(array[i]);
            }
        }
    }

    /// <summary>
    /// AssetBundleを利用して画像を読み込む
    /// </summary>
    /// <param name="assetBundleName">Asset bundle name.</param>
    /// <param name="spriteList">The Path of the sprite you want to get from the AssetBundle.</param>
    private IEnumerator AssetBundleLoad(string assetBundleName, List<string> spriteList)
    {
        LoadAssetBundle loadAssetBundle = new LoadAssetBundle();
        // Waits for the bundle load, which passes the loaded sprites to CallbackLoadAssetBundle.
        yield return StartCoroutine(
            loadAssetBundle.LoadSetSingleSprite(
                assetBundleName,
                spriteList,
                CallbackLoadAssetBundle
            )
        );
    }

    /// <summary>
    /// AssetBundleからの画像取得のコールバック
    /// </summary>
    /// <returns>The asset bundle.</returns>
    /// <param name="setSpriteList">Set sprite list.</param>
    private void CallbackLoadAssetBundle(List<Sprite> setSpriteList)
    {
        if (setSpriteList != null && setSpriteList.Count != 0)
        {
            foreach (Sprite sprite in setSpriteList)
            {
                // 読み込まれてなければ辞書に格納
                if (sprite != null && !cacheSprite.ContainsKey(sprite.name))
                {
                    cacheSprite [sprite.name] = sprite;
                }
            }
        }
    }

    /// <summary>
    /// 購入成功
    /// </summary>
    public void OnPurchaseSuccess ()
    {
        // The message is placed under the OverlayUI object and moved to the last sibling so it
        // draws above the other overlay content; OnClose is passed as its callback to close the
        // pop-up.
        CommonUtil.Instance.ShowMsgPop(
            "購入しました。",
            40,
            false,
            OnClose,
            GameObject.Find("OverlayUI"),
            TextAnchor.MiddleCenter,
            null,
            true,
            "購入完了"
        ).transform.SetAsLastSibling();
    }

    /// <summary>
    /// 購入レシート反映成功
    /// </summary>
    public void OnReflectReceipt ()
    {
        // Registered through PurchaseOyajiGirly.SetProductList; it uses the same message flow as
        // OnPurchaseSuccess and closes the pop-up through OnClose.
        CommonUtil.Instance.ShowMsgPop(
            "未反映のガーリーを反映しました。",
            40,
            false,
            OnClose,
            GameObject.Find("OverlayUI"),
            TextAnchor.MiddleCenter,
            null,
            true,
            "反映完了"
        ).transform.SetAsLastSibling();
    }
}
