/*
 * Runs the screen shown before a puzzle game starts, where the player picks up to two items and
 * pays stamina or gold to begin. Start requests the player's item counts, and SetInitial matches
 * them against the loaded item master to fill the item slots, then loads their sprites from an
 * asset bundle. ItemButton keeps an ordered selection of at most two items and adjusts each slot's
 * shown count as items are picked or released. UseNumCheck checks the chosen currency, copies the
 * selection into PuzzleManager's static array and fades to the puzzle scene, or shows a shortage
 * popup, which in stamina mode offers a purchase whose result is handled in CallBackRetryData. A
 * tutorial chapter number kept in PlayerPrefs decides which tutorial text and mask appear on
 * entry.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using Common;
using Common.DataAccess;

using ApiAccess;

namespace Scene
{
    /// <summary>
    /// Minigame start manager.
    /// </summary>
    public class PuzzleGameStartManager : MonoBehaviour {

        private const string ITEM_NAME   = "ItemBlock";
        private const string SE_OK       = "SE_ok_button";
        private const string SE_CANCEL   = "SE_cancel";
        private const string SE_ITEM_SET = "SE_puzzle_itemset_buttan";

        [SerializeField]
        private Common.PuzzleTutorialPopManager _tutorialPop    = null; //チュートリアルポップ

        /// <summary>
        /// Slots are indexed by the same position as rows in the item master list, and ItemButton's
        /// ItemNo indexes this array too.
        /// </summary>
        [SerializeField]
        private ItemImage[] 			_items			= null;				//アイテム情報

        [SerializeField]
        private Text[] 					_explainObj		= null;				//説明文オブジェクト

        [SerializeField]
        private Text 					_gameStartMsg	= null;				//スタートメッセージオブジェクト

        [SerializeField]
        private Button					_staminaUsePlayBtn		= null;				//スタートボタン(スタミナ)
        [SerializeField]
        private Button					_goldUsePlayBtn		= null;				//スタートボタン(ゴールド)

        /// <summary>
        /// ポップ用オブジェクト 
        /// </summary> 
        [SerializeField]
        private GameObject              _itemMask    = null; //アイテム用マスク

        [SerializeField]
        private GameObject              _tutorialMask3 = null;//チュートリアル用マスク1
        [SerializeField]
        private GameObject              _tutorialMask4 = null;//チュートリアル用マスク2

        [SerializeField]
        private List<PuzzleTutorialPopManager.PUZZLE_TUTORIAL>  _tutorialData1 = new List<PuzzleTutorialPopManager.PUZZLE_TUTORIAL>(); //チャプター１　チュートリアルテキストリスト
        [SerializeField]
        private List<PuzzleTutorialPopManager.PUZZLE_TUTORIAL>  _tutorialData3 = new List<PuzzleTutorialPopManager.PUZZLE_TUTORIAL>(); //チャプター3　チュートリアルテキストリスト
        /// <summary>
        /// Sprites keyed by name; when several loaded sprites share a name only the first is kept.
        /// </summary>
        private Dictionary<string,Sprite>           _itemImgPool    = new Dictionary<string, Sprite>();     //アイテム画像プール
        /// <summary>
        /// Filled from the loaded master data in SetInitial and cleared when leaving the screen.
        /// </summary>
        private List<PuzzleItemMaster>              _puzzleItemLst  = new List<PuzzleItemMaster>();         //赤字用アイテムリスト
        /// <summary>
        /// Ordered selection of at most two entries, oldest first; each entry is a slot index cast
        /// to the item enum.
        /// </summary>
        private List<PuzzleManager.Items>           _selectItem 	= new List<PuzzleManager.Items>();       //確定したアイテム
        /// <summary>
        /// Index of the slot whose frame is currently shown; -1 until the first item button is
        /// pressed.
        /// </summary>
        private int                                 _activeNo       = -1;                                   //フレーム起動中のアイテム
        /// <summary>
        /// Pointer settings shared between Tutorial, which fills and starts them, and StartButton,
        /// which clears the run flag.
        /// </summary>
        private CommonUtil.PointerOption                _option         = new CommonUtil.PointerOption();       //ポインタ用構造体

        /// <summary>
        /// 初期化処理
        /// </summary>
        void Start () {
            // Destoracter runs as the fade's before-transition action, so this screen object is
            // destroyed on scene change.
            FadeBase.Instance.SetBeforeTransitionAction(Destoracter);   //フェード終了時の処理をセット

            //ItemMasterリストの作成
            IDictionary postData = new Dictionary<string,object>
            {
                {"user_id",PlayerPrefs.GetString("user_id")}
            };
            // The item-list response is handled by SetInitial, which fills the item slots.
            ApiRequest request = new ApiRequest(ApiConfig.PUZZLE_VARIOUS_ITEM_LIST, postData, SetInitial);
            ApiModule.ModuleInstance.AccessStart(request);

            //選択アイテムを初期化
            for(int i = 0; i < PuzzleManager._selectItem.Length; i++){
                // Clears picks left in the static array by an earlier game, since UseNumCheck
                // overwrites only as many slots as are selected now.
                PuzzleManager._selectItem[i] = null;
            }

            // The tutorial starts at once and does not wait for the item-list response.
            Tutorial();
        }

        /// <summary>
        /// ItemMaster表示、ItemList情報表示など初期設定
        /// </summary>
        /// <returns></returns>
        IEnumerator SetInitial(IDictionary receiveData){
            // Master data is loaded before it is read; the user's item list comes from the
            // response under "UserItemList".
            GameDataModule.LoadData<PuzzleItemMaster>("Puzzle_ItemMaster");
            _puzzleItemLst = GameDataModule.GetData<PuzzleItemMaster>("Puzzle_ItemMaster");
            IList slateList	= receiveData["UserItemList"] as IList;

            List<string> orbImgList	= new List<string>();

            for(int i = 0; i < _puzzleItemLst.Count;i++){
                PuzzleItemMaster data = _puzzleItemLst[i];
                // Rows of type 1 are skipped, so their slots keep their scene state and get no
                // sprite.
                if(data.type == 1) continue;

                _items[i].itemParent.SetActive(true);
                _items[i].itemParent.transform.parent.gameObject.SetActive(true);
                // Defaults to zero; the loop below replaces it when the user's list holds an entry
                // with the same item id.
                _items[i].num.text			= "0";

                foreach(IDictionary d in slateList){
                    PuzzleItemMaster data1 = _puzzleItemLst[i];
                    if(data1.id == System.Convert.ToInt32(d["item_id"])){
                        _items[i].num.text = d["num"].ToString();
                        break;
                    }
                }

                // The master id is converted to the item enum and stored on the slot with the
                // description shown by ItemButton.
                _items[i].id                = (PuzzleManager.Items)Enum.ToObject(typeof(PuzzleManager.Items), _puzzleItemLst[i].id);
                _items[i].explain   = _puzzleItemLst[i].detail;
                // orbImgList gets one image per non-skipped row, and the callback takes the sprites
                // in that same order.
                orbImgList.Add(_puzzleItemLst[i].graphic);

            }

            //画像の読込
            CommonUtil.Instance.GetAssetSprite(CommonConst.ASSET_BUNDLE_NAMES["PUZZLE_ITEMS"], orbImgList, (sprites)=>{
                // Sprites are pooled by name, skipping nulls and names already present.
                foreach(Sprite s in sprites){
                    if(s != null && !_itemImgPool.ContainsKey(s.name)){
                        _itemImgPool.Add(s.name, s);
                    }
                }
                // spriteNo walks the sprites in the order the graphics were queued: with master
                // types [0, 1, 0], sprites[0] goes to slot 0 and sprites[1] to slot 2.
                int spriteNo = 0;
                for(int i = 0; i < _puzzleItemLst.Count;i++){
                    if(_puzzleItemLst[i].type == 1) continue;

                    _items[i].item.sprite = sprites[spriteNo++];
                }
            });
            yield break;
        }

        /// <summary>
        /// アイテムボタン押下
        /// </summary>
        /// <param name="ItemNo"></param>
        public void ItemButton(int ItemNo){
            //一度選んだアイテムの処理
            if(_activeNo != -1){
                // Only one slot shows its frame at a time, so the previous one is turned off
                // first.
                _items[_activeNo].frame.SetActive(false);
            }

            _items[ItemNo].frame.SetActive(true);
            _activeNo		= ItemNo;
            //説明文の作成
            _explainObj[0].text = _items[_activeNo].explain;

            //アイテム用ポップ作成
            if(System.Convert.ToInt32(_items[_activeNo].num.text) == 0 && !_items[_activeNo].isSelect.activeSelf) {
                // Reached when the shown count is zero and the slot is not already selected; the
                // mask blocks input behind the popup.
                _itemMask.SetActive(true);
                GameObject msgPop = CommonUtil.Instance.ShowMinigamePop(
                    MsgConst.CAUTION_MSG[303],
                    "セット失敗",
                    35,
                    true,
                    () => {
                        // Confirming stores the shop scene as the next scene and fades to it.
                        PlayerPrefs.SetInt("next_scene", (int)BaseBtnController.SCENES.MINI_GAME_SHOP);
                        PlayerPrefs.Save();

                        FadeBase.Instance.FadeInLoadLevel(CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.MINI_GAME_SHOP], 1.0f);
                        FadeBase.Instance.FadeMake();
                    },
                    null,
                    null,
                    () => {
                        // Closing the popup removes the mask again.
                        _itemMask.SetActive(false);
                    }
                );
                // The popup is moved to a fixed height of 140 while keeping its x and z.
                msgPop.transform.localPosition = new Vector3(msgPop.transform.localPosition.x, 140, msgPop.transform.localPosition.z);

                // Returns without changing the selection.
                return;
            }
            //すでに選択してあった場合、選択を解除する
            for(int i = 0; i < _selectItem.Count;i++){

                // Tapping an item already selected releases it and gives back its count: a slot
                // showing "1" after selection shows "2" again.
                if(_activeNo == (int)_selectItem[i]){
                    _selectItem.RemoveAt(i);

                    _items[_activeNo].isSelect.SetActive(false);
                    _items[_activeNo].itemParent.GetComponent<Image>().color = (Color)CommonConst.ColorCodes.blue;
                    _items[_activeNo].num.text = (System.Convert.ToInt32(_items[_activeNo].num.text) + 1).ToString();
                    _explainObj[0].text = string.Empty;

                    AudioManager.Instance.Play("SE_cancel");
                    return;
                }
            }
            //２つ以上選択していたら最初のものを外す
            if(_selectItem.Count == 2){
                // With two items already chosen, a third releases the oldest: choosing A, B, then
                // C leaves B and C, and A's count goes back up by one.
                _items[(int)_selectItem[0]].isSelect.SetActive(false);
                _items[(int)_selectItem[0]].itemParent.GetComponent<Image>().color = (Color)CommonConst.ColorCodes.blue;
                _items[(int)_selectItem[0]].num.text = (System.Convert.ToInt32(_items[(int)_selectItem[0]].num.text) + 1).ToString();
                _selectItem.RemoveAt(0);
            }

            AudioManager.Instance.Play("SE_puzzle_itemset_buttan");
            // Selecting lowers the shown count by one; the real stock is not changed here.
            _selectItem.Add((PuzzleManager.Items)_activeNo);
            _items[_activeNo].isSelect.SetActive(true);
            _items[_activeNo].itemParent.GetComponent<Image>().color = (Color)CommonConst.ColorCodes.orange;
            _items[_activeNo].num.text = (System.Convert.ToInt32(_items[_activeNo].num.text) - 1).ToString();
        }

        public void ReturnButton(){
            AudioManager.Instance.Play("SE_cancel");
            // Leaving the screen clears the master item list.
            _puzzleItemLst.Clear();
        }

        public void StartButton(){
            // Clearing the run flag on the shared pointer settings lets the tutorial pointer
            // started in Tutorial be stopped when the start panel opens.
            _option.run = false;
            AudioManager.Instance.Play("SE_ok_button");
            //テキスト表示２　現在のGoldとスタミナを表示
            Dictionary<string,string> loadData = HeaderManager.GetUserState();
            // Shows the player's current gold and stamina from the header's cached user state.
            _gameStartMsg.text = "消費するアイテム\n所持ゴールド:" + loadData["money"].ToString() + "\n現在スタミナ:" + loadData["now_stamina"].ToString();
        }

        // ゲームスタート
        public void UseNumCheck(int type)
        {
            Dictionary<string,string> loadData = HeaderManager.GetUserState();

            // The play type is stored statically for the puzzle scene: 0 pays with stamina and 1
            // with gold.
            PuzzleManager._gamePlayType = type;

            int use_num   = 0;
            int now_status = 0;

            switch(PuzzleManager._gamePlayType){
            case 0:
                use_num   = CommonConst.STAMINA_NUM;
                now_status = System.Convert.ToInt32(loadData["now_stamina"]);
                break;

            case 1:
                use_num = CommonConst.GOLD_NUM;
                now_status = System.Convert.ToInt32(loadData["money"]);
                break;
            }

            // The game starts when the balance covers the cost, for example stamina 5 and cost 3
            // leaves 2; any other play type leaves both values at 0, so the check passes.
            if(now_status - use_num >= 0){
                for(int i = 0;i < _selectItem.Count;i++){
                    // Selections are copied in order into the static array; its remaining slots
                    // stay null from Start.
                    PuzzleManager._selectItem[i] = _selectItem[i];
                }
                _puzzleItemLst.Clear();

                PlayerPrefs.SetInt("next_scene", (int)BaseBtnController.SCENES.PUZZLE);
                PlayerPrefs.Save();

                FadeBase.Instance.FadeInLoadLevel(CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.PUZZLE], 1.0f);
                FadeBase.Instance.FadeMake();
                // The loading window is switched on for the scene change.
                FadeBase.Instance.LoadingOn = true; //ログウインドの表示
            }else{
                // When the player's stamina total is below the cost in stamina mode, only a
                // message is shown, because a refill would still not be enough.
                if(System.Convert.ToInt32(loadData["total_stamina"]) < use_num && PuzzleManager._gamePlayType == 0){
                    // Both start buttons stay disabled until the popup's close action turns them
                    // back on.
                    _staminaUsePlayBtn.interactable = false;
                    _goldUsePlayBtn.interactable = false;
                    System.Action respBack = () => {
                        _staminaUsePlayBtn.interactable = true;
                        _goldUsePlayBtn.interactable = true;};
                    CommonUtil.Instance.ShowMinigamePop(
                        MsgConst.CAUTION_MSG[301],
                        "スタミナ不足",
                        35,
                        false,
                        null,
                        null,
                        null,
                        respBack
                        );
                }else{
                    if(PuzzleManager._gamePlayType == 0){
                        GameObject msgPop = null;
                        _staminaUsePlayBtn.interactable = false;
                        _goldUsePlayBtn.interactable = false;
                        // In stamina mode the popup shows the player's current "girly" value and
                        // offers a purchase.
                        msgPop = CommonUtil.Instance.ShowMinigamePop(
                            MsgConst.CAUTION_MSG[11] + HeaderManager.GetUserState()["girly"],
                            "スタミナ不足",
                            35,
                            true,
                            ()=>{
                                // Confirming closes the popup and buys one of shop item 300; the
                                // result is handled in CallBackRetryData.
                                GameObject.Destroy(msgPop);
                                IDictionary shopData = new Dictionary<string, object>
                                {
                                    { "user_id", PlayerPrefs.GetString("user_id") },
                                    { "shop_id", 300 },
                                    { "num", 1 }
                                    };
                                ApiRequest request = new ApiRequest(ApiConfig.SHOP_BUY_DATA, shopData, CallBackRetryData);
                                ApiModule.ModuleInstance.AccessStart(request);
                            },
                            null,
                            null,
                            ()=>{
                                _staminaUsePlayBtn.interactable = true;
                                _goldUsePlayBtn.interactable = true;
                            }
                        );
                    }else{
                        // Gold shortage only shows a message; closing it removes the popup and
                        // re-enables the start buttons.
                        _staminaUsePlayBtn.interactable = false;
                        _goldUsePlayBtn.interactable = false;
                        GameObject msgPop = null;
                        msgPop = CommonUtil.Instance.ShowMinigamePop(
                            MsgConst.CAUTION_MSG[302],
                            "ゴールド不足",
                            35,
                            false,
                            null,
                            null,
                            null,
                            () => {
                                GameObject.Destroy(msgPop);
                                _staminaUsePlayBtn.interactable = true;
                                _goldUsePlayBtn.interactable = true;
                            }
                        );

                    }
                }
            }
        }

        public void OrbSetButton(){
            // Plays the confirm sound and clears the master item list.
            AudioManager.Instance.Play("SE_ok_button");
            _puzzleItemLst.Clear();
        }

        /// <summary>
        /// ヘルプボタン押下
        /// </summary>
        public void HelpButton() { //アイテム説明用

            // Shows the chapter 3 tutorial again; Tutorial casts the enum to int, and only values
            // matching case 0 or case 2 display anything.
            Tutorial(true, CommonConst.PUZZLE_TUTORIAL.TUTORIAL_CHAP_3);
        }

        /// <summary>
        /// パズルチュートリアル処理
        /// </summary>
        /// <param name="isRedisplay">再表示の場合 true</param>
        /// <param name="chap">表示if文に条件分岐しているので、再表示用に引数追加</param>
        private void Tutorial(bool isRedisplay = false, CommonConst.PUZZLE_TUTORIAL chap = CommonConst.PUZZLE_TUTORIAL.TUTORIAL_CHAP_NONE){
            // A redisplay uses the given chapter; otherwise the chapter comes from PlayerPrefs,
            // and a stored value of 99 skips the tutorial.
            int nowChapter = isRedisplay ? (int)chap : PlayerPrefs.GetInt ( "puzzle_tutorial" );
            if (nowChapter == 99)
                return;

            List<PuzzleTutorialPopManager.PUZZLE_TUTORIAL> _tutorialData = null;
            // Stored chapter 0 shows the first text list and chapter 2 the third; every other
            // value returns without showing anything.
            switch(nowChapter){
            case 0:
                // Masks are turned on only on the first showing, not when re-shown from the help
                // button.
                _tutorialData = _tutorialData1;
                if(!isRedisplay)
                    _tutorialMask3.SetActive ( true );
                break;
            case 2:
                _tutorialData = _tutorialData3;
                if(!isRedisplay)
                    _tutorialMask4.SetActive ( true );
                break;
            default:
                //通すはずがないので早期リターン
                return;
            }
            // After the tutorial ends on a first showing, the pointer is placed at an x position
            // chosen by chapter and the stored chapter is raised by one, so 0 becomes 1 and 2
            // becomes 3.
            _tutorialPop.PuzzleTutorialInit(_tutorialData, () => {
                if(!isRedisplay){
                    _option.parent = this.gameObject;
                    _option.angle = 110;
                    if(nowChapter == 0)
                        _option.pos = new Vector3(465, -550, 0);
                    else
                        _option.pos = new Vector3(200, -550, 0);
                                
                    StartCoroutine(CommonUtil.Instance.ShowPointer(_option));
                    PlayerPrefs.SetInt ( "puzzle_tutorial", (nowChapter + 1));
                }
            });
        }

        /// <summary>
        /// (スタミナ不足時用)アイテム購入成功か失敗の処理
        /// </summary>
        /// <returns></returns>
        public IEnumerator CallBackRetryData(IDictionary receiveData)
        {
            // A response without "buy_result" ends the handler without changing anything.
            if(CommonUtil.IsEmpty(receiveData, "buy_result")){
                yield break;
            }

            //購入成功通信/失敗通信

            //アイテムを購入できたパターン（ミニゲームスタート）
            if( (bool)receiveData["buy_result"] )
            {
                // After a successful purchase, user data is reloaded, local push 0 is cancelled
                // and the start buttons are enabled again.
                HeaderManager.ReLoadUserData();
                System.LocalNotificationController.cancelLocalPush(0);
                _staminaUsePlayBtn.interactable = true;
                _goldUsePlayBtn.interactable = true;
            }
            else//アイテムが購入できなかったパターン
            {
                GameObject msgPop = null;
                // A failed purchase shows a message whose close action removes it and re-enables
                // both start buttons.
                msgPop = CommonUtil.Instance.ShowMinigamePop(
                    MsgConst.CAUTION_MSG[10],
                    "ガーリー不足",
                    35,
                    false,
                    null,
                    null,
                    null,
                    () => {
                        GameObject.Destroy(msgPop);
                        _staminaUsePlayBtn.interactable = true;
                        _goldUsePlayBtn.interactable = true;
                    }
                );
            }
        }

        // クラスが必要なくなった時に外部から呼び出す破棄処理
        private void Destoracter()
        {
            // Hidden before Destroy because Destroy takes effect only at the end of the frame.
            this.gameObject.SetActive(false);
            UnityEngine.Object.Destroy(this.gameObject);
        }

        /// <summary>
        /// 参照開放
        /// </summary>
        void OnDestroy() {
            // Audio is reset and unused assets are unloaded when this screen is destroyed.
            AudioManager.Instance.AudioReset();
            Resources.UnloadUnusedAssets();

            _items			= null;
            _itemImgPool	= null;
            _puzzleItemLst	= null;
            _selectItem		= null;

            _explainObj		= null;

            _gameStartMsg	= null;

            _staminaUsePlayBtn		= null;
            _goldUsePlayBtn		= null;
            _tutorialMask3 = null;
            _tutorialMask4 = null;
        }

        /// <summary>
        /// Serializable so each slot's objects can be assigned in the Inspector; id and explain are
        /// filled by SetInitial, and the nullable id stays unset for skipped rows.
        /// </summary>
        [Serializable]
        private class ItemImage{
            public GameObject		itemParent;
            public Image			item;
            public GameObject		frame;
            public Text				num;
            public PuzzleManager.Items?		id;
            public string			explain;
            public GameObject		isSelect;
        }
    }
}
