/*
 * Builds and shows a popup listing point-threshold rewards, marking each reward the player's
 * points have reached. Opening the popup creates the list only once; `DestroyAchievementReward`
 * clears it so the next open rebuilds it. Building runs as a coroutine in three steps. Each reward
 * row is matched to a display dictionary by category. Then an element is created with its texts
 * and clear mark, and its icon is booked with the sprite cache. After all rows are made, the asset
 * bundle load starts. One `SetTexture` coroutine per row waits for that load, then applies and
 * scales the icon.
 */
#region Header

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using UnityEngine;
using UnityEngine.UI;

using Common;
using Common.DataAccess;
using Scene;

#endregion

/// <summary>
/// 達成報酬設定のコントローラー
/// </summary>
public class AchievementRewardController : MonoBehaviour
{
    /// <summary>
    /// ボーダー報酬一覧の親.
    /// </summary>
    [SerializeField]
    private Transform listParent;

    /// <summary>
    /// 次のボーダーPT
    /// </summary>
    [SerializeField]
    private Text nextNeedPoint;

    /// <summary>
    /// 通常報酬用プレハブ
    /// </summary>
    [SerializeField]
    private GameObject prefabRewardContainer;

    /// <summary>
    /// スペシャル報酬用プレハブ
    /// </summary>
    [SerializeField]
    private GameObject prefabSpecialRewardContainer;

    /// <summary>
    /// プレイヤー所有のポイント
    /// </summary>
    private int point = 0;

    /// <summary>
    /// 次のボーダーPT
    /// </summary>
    private string needPoint = "-";

    /// <summary>
    /// リスト生成済みフラグ
    /// </summary>
    private bool isGeneratedList = false;

    /// <summary>
    /// ボーダー報酬取得結果フラグ
    /// </summary>
    private bool isGetReward = false;

    /// <summary>
    /// キャッシュスプライトコントローラー
    /// </summary>
    private CacheSpriteController cacheSprite = new CacheSpriteController();

    /// <summary>
    /// リソース:ボーダー報酬画面
    /// </summary>
    public const string RESOURCE_ACHIEVEMENT_REWARD_POP_UP = "Prefab/UI/Ranking/AchievementRewardPopUp";

    /// <summary>
    /// 画像取得時の画像の大きさ
    /// </summary>
    private readonly Vector2 SIZE_GIRLY_ICON = new Vector2(80,80);

    /// <summary>
    /// 画像取得時の画像の大きさ
    /// </summary>
    private readonly Vector2 SIZE_REWARD_ICON = new Vector2(120,120);

    /// <summary>
    /// 画像取得時の画像の大きさ
    /// </summary>
    private readonly Vector2 SIZE_SPECIAL_REWARD_ICON = new Vector2(300,300);

    /// <summary>
    /// 生成インターバル間隔
    /// </summary>
    private const int INTERVAL_CREATE = 5;

    /// <summary>
    /// 探索用文字列:報酬配置オブジェクト
    /// </summary>
    private const string FIND_REWARD_OBJECT = "Content/RewardContainer";

    /// <summary>
    /// 探索用文字列:報酬名表示テキストオブジェクト
    /// </summary>
    private const string FIND_REWARD_NAME = "TextRewardName";

    /// <summary>
    /// 探索用文字列:報酬アイコン画像オブジェクト
    /// </summary>
    private const string FIND_REWARD_ICON = "Icon/RewardIcon";

    /// <summary>
    /// 探索用文字列:クリアアイコン画像オブジェクト
    /// </summary>
    private const string FIND_REWARD_CLEAR_ICON = "Icon/ClearIcon";


    /// <summary>
    /// 探索用文字列:必要ポイント表示テキストオブジェクト
    /// </summary>
    private const string FIND_BORDER_POINT = "Header/BorderPoint/TextBorderPoint";

    /// <summary>
    /// 探索用文字列:スペシャル報酬名表示テキストオブジェクト
    /// </summary>
    private const string FIND_SPECIAL_REWARD_NAME = "TextRewardName";

    /// <summary>
    /// 探索用文字列:スペシャル報酬アイコン画像オブジェクト
    /// </summary>
    private const string FIND_SPECIAL_REWARD_ICON = "RewardIcon";

    /// <summary>
    /// 探索用文字列:スペシャルクリアアイコン画像オブジェクト
    /// </summary>
    private const string FIND_SPECIAL_REWARD_CLEAR_ICON = "ClearIcon";


    /// <summary>
    /// テキスト定義:数量演算用
    /// </summary>
    private const string TEXT_NUM_OPERATOR = " × ";

    /// <summary>
    /// キー:name
    /// </summary>
    private const string KEY_NAME = "name";

    /// <summary>
    /// キー:マスターデータ
    /// </summary>
    private const string KEY_MASTER_DATA = "master_data";

    /// <summary>
    /// キー:グラフィック
    /// </summary>
    private const string KEY_GRAPHIC = "graphic";

    /// <summary>
    /// データ名:ボーダー報酬
    /// </summary>
    private const string DATA_BORDER_REWARD = "Border_Reward";

    /// <summary>
    /// データ名:アイテムマスター
    /// </summary>
    private const string DATA_MASTER_ITEM = "item_master";

    /// <summary>
    /// データ名:進化マスター
    /// </summary>
    private const string DATA_MASTER_EVOLVE = "evolve_master";

    /// <summary>
    /// データ名:ネットマスター
    /// </summary>
    private const string DATA_MASTER_NET = "net_master";

    /// <summary>
    /// データ名:インテリアマスター
    /// </summary>
    private const string DATA_MASTER_INTERIOR = "interior_master";

    /// <summary>
    /// データ名:パズルアイテムマスター
    /// </summary>
    private const string DATA_PUZZLE_ITEM_MASTER = "Puzzle_ItemMaster";

    /// <summary>
    /// データ名:パズルチケットマスター
    /// </summary>
    private const string DATA_PUZZLE_TICKET_MASTER = "Puzzle_TicketMaster";

    /// <summary>
    /// データ名:パズルオーブマスター
    /// </summary>
    private const string DATA_PUZZLE_ORB_MASTER = "Puzzle_OrbMaster";

    /// <summary>
    /// 報酬カテゴリー:ゴールド
    /// </summary>
    private const int CATEGORY_GOLD = 0;

    /// <summary>
    /// 報酬カテゴリー:ガーリー
    /// </summary>
    private const int CATEGORY_GIRLY = 1;

    /// <summary>
    /// 報酬カテゴリー:アイテム
    /// </summary>
    private const int CATEGORY_ITEM = 2;

    /// <summary>
    /// 報酬カテゴリー:進化
    /// </summary>
    private const int CATEGORY_EVOLVE = 3;

    /// <summary>
    /// 報酬カテゴリー:インテリア
    /// </summary>
    private const int CATEGORY_INTERIOR = 4;

    /// <summary>
    /// 報酬カテゴリー:ネット
    /// </summary>
    private const int CATEGORY_NET = 5;

    /// <summary>
    /// 報酬カテゴリー:パズルアイテム
    /// </summary>
    private const int CATEGORY_PUZZLE_ITEM = 20;

    /// <summary>
    /// 報酬カテゴリー:パズルチケット
    /// </summary>
    private const int CATEGORY_PUZZLE_TICKET = 21;

    /// <summary>
    /// 報酬カテゴリー:パズルオーブ
    /// </summary>
    private const int CATEGORY_PUZZLE_ORB = 22;

    /// <summary>
    /// Awake処理
    /// </summary>
    void Awake()
    {
        // データの有無確認
        if (null == GameDataModule.GetData<AchievementReward>(DATA_BORDER_REWARD))
        {
            // Each data set is loaded only when `GetData` returns null, so data already held by
            // `GameDataModule` is reused rather than reloaded.
            GameDataModule.LoadData<AchievementReward>(DATA_BORDER_REWARD);
        }
        
        if (null == GameDataModule.GetData<ItemMaster>(DATA_MASTER_ITEM))
        {
            GameDataModule.LoadData<ItemMaster>(DATA_MASTER_ITEM);
        }

        if (null == GameDataModule.GetData<EvolveMaster>(DATA_MASTER_EVOLVE))
        {
            GameDataModule.LoadData<EvolveMaster>(DATA_MASTER_EVOLVE);
        }

        if (null == GameDataModule.GetData<PuzzleItemMaster>(DATA_PUZZLE_ITEM_MASTER))
        {
            GameDataModule.LoadData<PuzzleItemMaster>(DATA_PUZZLE_ITEM_MASTER);
        }
        if (null == GameDataModule.GetData<PuzzleTicketMaster>(DATA_PUZZLE_TICKET_MASTER))
        {
            GameDataModule.LoadData<PuzzleTicketMaster>(DATA_PUZZLE_TICKET_MASTER);
        }
        if (null == GameDataModule.GetData<PuzzleOrbMaster>(DATA_PUZZLE_ORB_MASTER))
        {
            GameDataModule.LoadData<PuzzleOrbMaster>(DATA_PUZZLE_ORB_MASTER);
        }
    }

    /// <summary>
    /// Destroy時処理
    /// </summary>
    void OnDestroy()
    {
        // Drops the references held by this component when it is destroyed.
        listParent = null;
        prefabRewardContainer = null;
        prefabSpecialRewardContainer = null;
        cacheSprite = null;
    }

    /// <summary>
    /// ポイント情報設定
    /// </summary>
    /// <param name="setUserPoint">設定値</param>
    public void SetUserPoint(int setUserPoint)
    {
        // Negative values are ignored and the previous point stays. The point is only read while
        // the list is built, so it must be set before the first open to affect the clear marks.
        if (0 <= setUserPoint)
        {
            point = setUserPoint;
        }
    }

    /// <summary>
    /// 達成報酬一覧ポップアップを開く
    /// </summary>
    /// <param name="needPoint">次のボーダーPT</param>
    /// <param name="result">獲得結果</param>
    public void OpenAchievementRewardPopUp(string needPoint, bool result)
    {
        // `isGetReward` is updated on every open, but it only matters when the list is built. A
        // later open with `result` true and an already-built list shows no notice.
        gameObject.SetActive(true);
        // 獲得結果取得
        isGetReward = result;
        
        // リスト生成
        if (false == isGeneratedList)
        {
            // 次のボーダー表示
            this.needPoint = needPoint;
            // The coroutine runs over several frames, while the flag is set right away, so a
            // second open during building does not start a second build.
            StartCoroutine(CreateBorderRewardList());
            isGeneratedList = true;
        }

        // Scrolling is disabled while the appearance animation plays and is re-enabled in the
        // completion callback.
        Transform scrollView = transform.FindChild("ScrollView");
        scrollView.GetComponent<ScrollRect>().enabled = false;

        // 表示アニメーション完了後にスクロール位置を初期化
        WindowBase.WindowAppearanceAnim(gameObject, () => 
        {
           // The scroll view is looked up again inside the callback rather than reusing the
           // earlier lookup.
           scrollView = transform.FindChild("ScrollView");
            // スクロールできるように
            scrollView.GetComponent<ScrollRect>().enabled = true;
            // The content is taken as the first child of the first child of the scroll view.
            // Stopping movement and moving it to local (0,0) returns the list to its start each
            // time the popup opens.
            Transform contentObj = scrollView.GetChild(0).GetChild(0);
            scrollView.GetComponent<ScrollRect>().StopMovement();
            contentObj.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 1.0f);
        });        
    }

    /// <summary>
    /// 達成報酬一覧ポップアップを閉じる
    /// </summary>
    public void CloseAchievementRewardPopUp()
    {
        // UIを消去
        WindowBase.WindowDeleteAnim(gameObject);
    }

    /// <summary>
    /// 生成済みのものを破棄する
    /// </summary>
    public void DestroyAchievementReward()
    {
        // Removes the generated elements under `listParent`. Clearing the flag makes the next
        // `OpenAchievementRewardPopUp` rebuild the list and take its new `needPoint`.
        CommonUtil.Instance.DelChild(listParent.gameObject);
        isGeneratedList = false;
    }

    /// <summary>
    /// ボーダー報酬リストを作成
    /// </summary>
    /// <returns>処理待ち用コルーチン</returns>
    private IEnumerator CreateBorderRewardList()
    {
        // `needPoint` is a string passed in by the caller. A value of "-" shows as "-pt".
        nextNeedPoint.text = string.Format("{0:#,0}", needPoint) + "pt";

        // ボーダー報酬のスペシャル報酬リスト作成
        List<AchievementReward> specialRewardList = GameDataModule.FindAll<AchievementReward>(
            DATA_BORDER_REWARD,
            (element) => { return (element.special == 1); });

        // ボーダー報酬リスト作成
        List<AchievementReward> rewardList = GameDataModule.FindAll<AchievementReward>(
            DATA_BORDER_REWARD,
            (element) => { return (element.special == 0); });

        // When either the special list or the normal list is missing or empty, nothing is built.
        // No notice is shown, and the asset bundle load is not started.
        if ((null == specialRewardList) || (null == rewardList) || (0 == specialRewardList.Count) || (0 == rewardList.Count))
        {
            yield break;
        }

        // ボーダー報酬リストを分割
        List<List<AchievementReward>> separationRewardList = new List<List<AchievementReward>>();
        // The special list is added first, so special rewards are created first under
        // `listParent`, ahead of the normal rewards.
        separationRewardList.Add(specialRewardList);
        separationRewardList.Add(rewardList);

        // Reservations are reset before this build books any icons. The bundle load at the end
        // then covers only this build's icons.
        cacheSprite.InitReservation();

        // Counts the elements created since the last one-frame pause.
        int intervalCounter = 0;

        Image clearIcon = null;
        Image icon = null;
        Text textName = null;
        Text textBorderPoint = null;
        GameObject listElement = null;
        Transform rewardObject = null;

        IDictionary masterData = null;

        string assetBundleName = null;
        string spriteName = null;

        // Keeps the highest pt reached over both lists, for the notice.
        int lastGetRewardPoint = 0;

        // The same element-building steps run for both lists. Whether a row uses the special
        // prefab depends on the row's own `special` value, not on which list it came from.
        foreach (List<AchievementReward> achievementRewardList in separationRewardList)
        {
            foreach (AchievementReward achievementRewardRow in achievementRewardList)
            {
                // Rows whose category is unknown, or whose master row is not found, get a null
                // dictionary and are skipped. They create no element and do not count toward the
                // frame pause.
                masterData = GetMasterData(achievementRewardRow.category, achievementRewardRow.itemId);
                if (null == masterData)
                {
                    continue;
                }

                // Target box for the icon. `SetTexture` scales the sprite to fit inside it while
                // keeping its aspect ratio.
                Vector2 setSize;
                // スペシャル報酬の場合
                if (0 != achievementRewardRow.special)
                {
                    // 報酬項目作成
                    listElement = Instantiate(prefabSpecialRewardContainer);
                    // Scale and local position are reset after parenting so the prefab sits at
                    // unit scale under the list parent.
                    listElement.transform.SetParent(listParent);
                    listElement.transform.localScale = Vector3.one;
                    listElement.transform.localPosition = Vector3.zero;
                    // 各表示要素取得(特別報酬専用パス)
                    textBorderPoint = listElement.transform.FindChild(FIND_BORDER_POINT).GetComponent<Text>();
                    rewardObject = listElement.transform.FindChild(FIND_REWARD_OBJECT);
                    textName = rewardObject.FindChild(FIND_SPECIAL_REWARD_NAME).GetComponent<Text>();
                    icon = rewardObject.FindChild(FIND_SPECIAL_REWARD_ICON).GetComponent<Image>();
                    clearIcon = rewardObject.FindChild(FIND_SPECIAL_REWARD_CLEAR_ICON).GetComponent<Image>();

                    if ((CATEGORY_GOLD == achievementRewardRow.category) || (CATEGORY_GIRLY == achievementRewardRow.category))
                    {
                        // 画像サイズをガーリーとゴールド用に設定
                        setSize = SIZE_SPECIAL_REWARD_ICON;
                    }
                    else
                    {
                        // 画像サイズをゴールド以外用に設定
                        setSize = SIZE_SPECIAL_REWARD_ICON;
                    }
                }
                else
                {
                    // 報酬項目作成
                    listElement = Instantiate(prefabRewardContainer);
                    listElement.transform.SetParent(listParent);
                    listElement.transform.localScale = Vector3.one;
                    listElement.transform.localPosition = Vector3.zero;
                    // 各表示要素取得
                    textBorderPoint = listElement.transform.FindChild(FIND_BORDER_POINT).GetComponent<Text>();
                    rewardObject = listElement.transform.FindChild(FIND_REWARD_OBJECT);
                    textName = rewardObject.FindChild(FIND_REWARD_NAME).GetComponent<Text>();
                    icon = rewardObject.FindChild(FIND_REWARD_ICON).GetComponent<Image>();
                    clearIcon = rewardObject.FindChild(FIND_REWARD_CLEAR_ICON).GetComponent<Image>();

                    // In normal rows, gold and girly icons use the 80x80 box, and every other
                    // category uses 120x120.
                    if ((CATEGORY_GOLD == achievementRewardRow.category) ||
                        (CATEGORY_GIRLY == achievementRewardRow.category))
                    {
                        // 画像サイズをガーリーとゴールド用に設定
                        setSize = SIZE_GIRLY_ICON;
                    }
                    else
                    {
                        // 画像サイズをゴールド以外用に設定
                        setSize = SIZE_REWARD_ICON;
                    }
                }

                // 生成時をカウント
                intervalCounter++;
                // クリアフラグの確認
                if (achievementRewardRow.pt <= point)
                {
                    // A row counts as reached when its `pt` is at most the player's point. For
                    // example, with point 1200, rows at 1000 and 1200 show the clear mark, and
                    // `lastGetRewardPoint` ends at 1200.
                    clearIcon.gameObject.SetActive(true);
                    lastGetRewardPoint = Math.Max(lastGetRewardPoint, achievementRewardRow.pt);
                }
                else
                {
                    clearIcon.gameObject.SetActive(false);
                }

                // The threshold is shown with thousands separators, for example 15000 becomes
                // "15,000pt".
                textBorderPoint.text = string.Format("{0:#,0}", achievementRewardRow.pt) + "pt";
                // 名称取得
                if (false == CommonUtil.IsEmpty(masterData, KEY_NAME))
                {
                    // For gold and girly, the name is the fixed text from `GetMasterData`. For
                    // other categories, it is the master row's field named "name", if the type has
                    // one.
                    textName.text = Convert.ToString(masterData[KEY_NAME]);
                    // 複数設定なら数量を加算
                    if (achievementRewardRow.num > 1)
                    {
                        // A quantity is appended only when above one. For example, gold with num
                        // 1500 shows "ゴールド × 1,500", and num 1 shows the name alone.
                        textName.text += TEXT_NUM_OPERATOR + string.Format("{0:#,0}", achievementRewardRow.num);
                    }
                }
                else
                {
                    textName.text = string.Empty;
                }
                // 報酬オブジェクトの座標補正
                StartCoroutine(InitFlexibilityPanel(listElement.GetComponent<FlexibilityPanel>()));
                // 画像名取得とアセットバンドル名取得
                assetBundleName = CommonUtil.Instance.GetAssetBundleName(achievementRewardRow.category, true);
                // A graphic value that is not a string becomes null here, and the row then gets no
                // icon.
                spriteName = !CommonUtil.IsEmpty(masterData, KEY_GRAPHIC) ? masterData[KEY_GRAPHIC] as string : null;
                // 画像取得予約登録
                if (false == string.IsNullOrEmpty(spriteName) &&
                    false == string.IsNullOrEmpty(assetBundleName) &&
                    false == cacheSprite.HasCahce(spriteName) &&
                    false == cacheSprite.IsSetReservation(assetBundleName, spriteName))
                {
                    // A sprite is booked only when both names are present and the sprite is
                    // neither cached nor already booked. Several rows sharing one icon therefore
                    // book it once.
                    cacheSprite.SetReservation(assetBundleName, spriteName, achievementRewardRow.category);
                }

                // 画像取得
                StartCoroutine(SetTexture(icon, spriteName, achievementRewardRow.category, setSize));

                // 一定数生成後は1フレーム待機
                if (0 == intervalCounter % INTERVAL_CREATE && 0 != intervalCounter)
                {
                    // After every fifth created element, the coroutine waits one frame, so a long
                    // list is spread over several frames.
                    intervalCounter = 0;
                    yield return null;
                }
            }

            // Inside the outer loop but only for the normal list, so when rewards were earned the
            // notice is shown once, with lastGetRewardPoint from both lists.
            if ((false != isGetReward) && (rewardList == achievementRewardList))
            {   // 報酬ポップアップ作成
                CommonUtil.Instance.ShowMsgPop(
                    string.Format("{0:#,0}", lastGetRewardPoint) + "pt取得達成！\n報酬はプレゼントボックスに\n送られています。",
                    35, false,
                    null, null, TextAnchor.MiddleLeft, null, true,
                    "ポイント取得達成！！");
            }
        }

        // Started only after every row has been booked. Each `SetTexture` coroutine started above
        // waits until this load reports its category finished.
        StartCoroutine(cacheSprite.AssetBundleLoad(this));
    }

    /// <summary>
    /// 画像取得
    /// </summary>
    /// <param name="target">取得先</param>
    /// <param name="setSpriteName">画像名</param>
    /// <param name="category">カテゴリー</param>
    /// <param name="targetSize">スプライトに強制するサイズ</param>
    /// <returns>画像取得処理完了までに掛かる処理</returns>
    private IEnumerator SetTexture(Image target, string setSpriteName, int category, Vector2 targetSize)
    {
        // With no target or no sprite name, the image is left as the prefab set it.
        if (null == target || string.IsNullOrEmpty(setSpriteName))
        {
            yield break;
        }
        // A negative category is checked as category 0.
        int checkFlag = category >= 0 ? category : 0;
        // Polls once per frame, so the icon is applied on the first frame after the cache reports
        // the category loaded.
        while (false == cacheSprite.IsLoadFinish(checkFlag))
        {
            yield return null;
        }

        // If the sprite is still not in the cache after loading, the icon object is hidden rather
        // than showing the prefab image.
        if (cacheSprite.HasCahce(setSpriteName))
        {
            target.sprite = cacheSprite.GetSprite(setSpriteName);
            // The native size is set first, so the scale below is measured against the sprite's
            // own pixel size.
            target.SetNativeSize();

            float rate = 0f;
            // The smaller of the two ratios is used, so the sprite fits inside the box. For
            // example, a 240x160 sprite in a 120x120 box gives ratios 0.5 and 0.75, scale 0.5, and
            // a 120x80 result.
            float horizontal = targetSize.x / target.sprite.rect.size.x;
            float vertical = rate = targetSize.y / target.sprite.rect.size.y;
            if (horizontal > vertical)
            {
                rate = vertical;
            }
            else
            {
                rate = horizontal;
            }
            // Scaling is done through the transform, not the rect size, and z stays 1.
            target.transform.localScale = new Vector3(rate, rate, 1f);
        }
        else
        {
            // Hiding leaves the icon hidden on this element for good, since nothing in this class
            // shows it again.
            target.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 報酬オブジェクトの座標を実際の報酬の大きさに合わせて補正する
    /// </summary>
    /// <param name="flexibilityPanel">報酬オブジェクトのFlexibilityComponent</param>
    /// <returns>コントローラー側の処理を終えるまでの処理</returns>
    private IEnumerator InitFlexibilityPanel(FlexibilityPanel flexibilityPanel)
    {
        // Waits one frame, so `Init` runs after the element has been parented and its texts set in
        // the creating frame.
        yield return null;

        flexibilityPanel.Init();
    }

    /// <summary>
    /// カテゴリーに応じてマスターデータを取得する
    /// </summary>
    /// <param name="setCategory">取得したいカテゴリー</param>
    /// <param name="setId">取得したいマスターのID</param>
    /// <returns>カテゴリーに応じたマスターデータ</returns>
    private IDictionary GetMasterData(int setCategory, int setId)
    {
        object obj = null;
        IDictionary dictionary = null;
        // Gold and girly have no master data and get a fixed name and graphic. Each other known
        // category looks up its master by id. Any other category leaves both variables null, so
        // the method returns null.
        switch (setCategory)
        {
            case CATEGORY_GOLD:
                dictionary = new Dictionary<string, object>();
                dictionary[KEY_NAME] = "ゴールド";
                dictionary[KEY_GRAPHIC] = "gold";
                break;
            case CATEGORY_GIRLY:
                dictionary = new Dictionary<string, object>();
                dictionary[KEY_NAME] = "ガーリー";
                dictionary[KEY_GRAPHIC] = "girly";
                break;
            // `Find` returns the row whose id matches. When none matches, `obj` stays null and the
            // method returns null.
            case CATEGORY_ITEM:
                ItemMaster item = GameDataModule.Find<ItemMaster>(
                    DATA_MASTER_ITEM,
                    (element) => { return element.id == setId; });
                obj = item;
                break;
            case CATEGORY_EVOLVE:
                EvolveMaster evolve = GameDataModule.Find<EvolveMaster>(
                    DATA_MASTER_EVOLVE,
                    (element) => { return element.id == setId; });
                obj = evolve;
                break;
            case CATEGORY_NET:
                netMaster net = GameDataModule.Find<netMaster>(
                    DATA_MASTER_NET,
                    (element) => { return element.id == setId; });
                obj = net;
                break;
            case CATEGORY_INTERIOR:
                InteriorMaster interior = GameDataModule.Find<InteriorMaster>(
                    DATA_MASTER_INTERIOR,
                    (element) => { return element.id == setId; });
                obj = interior;
                break;
			case CATEGORY_PUZZLE_ITEM:
				PuzzleItemMaster puzzleItem = GameDataModule.Find<PuzzleItemMaster>(
					DATA_PUZZLE_ITEM_MASTER,
					(element) => { return element.id == setId; });
				obj = puzzleItem;
				break;
			case CATEGORY_PUZZLE_TICKET:
				PuzzleTicketMaster puzzleTicket = GameDataModule.Find<PuzzleTicketMaster>(
					DATA_PUZZLE_TICKET_MASTER,
					(element) => { return element.id == setId; });
				obj = puzzleTicket;
				break;
			case CATEGORY_PUZZLE_ORB:
				PuzzleOrbMaster puzzleOrb = GameDataModule.Find<PuzzleOrbMaster>(
					DATA_PUZZLE_ORB_MASTER,
					(element) => { return element.id == setId; });
				obj = puzzleOrb;
				break;
		}

        // Turns the found master row into a dictionary, so callers read every category through the
        // same "name" and "graphic" keys.
        if ((null == dictionary) && (null != obj))
        {
            dictionary = new Dictionary<string, object>();
            // リフレクションで変数を確認して画像名相当を取得
            FieldInfo[] fieldInfo = obj.GetType().GetFields();
            // Only public instance fields are read, since `GetFields` is called with no binding
            // flags. Properties of the master type are not seen.
            for (int i = 0; i < fieldInfo.Length; i++)
            {
                if (null == fieldInfo[i])
                {
                    continue;
                }
                // 名前にグラフィック名が入っているか
                if (fieldInfo[i].Name.Contains(KEY_GRAPHIC))
                {
                    // Any field whose name contains "graphic" is stored under the key "graphic".
                    // If several fields match, the one read last wins.
                    dictionary[KEY_GRAPHIC] = fieldInfo[i].GetValue(obj);
                }
                else
                {
                    // Other fields keep their own names as keys, so a field named "name" becomes
                    // the display name.
                    dictionary[fieldInfo[i].Name] = fieldInfo[i].GetValue(obj);
                }
            }
        }

        // Null when the category is unknown or no master row was found. `CreateBorderRewardList`
        // skips such rows.
        return dictionary;
    }
}
