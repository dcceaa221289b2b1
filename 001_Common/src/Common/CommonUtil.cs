/*
 * A singleton MonoBehaviour, created on first use and kept across scene loads, that gathers UI
 * helpers. It loads sprites from Resources or asset bundles into dictionaries and sets digit
 * images once those dictionaries fill. It also parents prefab copies, runs a pulsing pointer
 * coroutine, shows a tutorial skip button and two reusable popups, and returns to a stored scene.
 * Digit images are not set directly: each call starts a waitLoadingImg coroutine that polls
 * _numberPool every frame, so something must fill that pool with the keys from
 * CommonConst.NUM_MST. Each popup is built once and cached in a field. Later calls reactivate it,
 * may re-parent it and replace its button listeners.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using LitJson;
using UnityEngine.SceneManagement;
using Common;

namespace Common
{
  // 共通クラス(1階層目)
  public class CommonUtil : MonoBehaviour
  {
    /// <summary>
    /// Scene and BGM names kept for the access* properties below; backView loads whatever
    /// preViewName holds.
    /// </summary>
    private string nowViewName;
    private string preViewName;
    private string preViewBGM;
    private string playBGM;
    /// <summary>
    /// Cached MsgPopUp instance, created on the first ShowMsgPop call and reused after that; popUp
    /// is its "PopUp" child, which the close animation runs on.
    /// </summary>
    private GameObject msgPopUp;
    private GameObject popUp;     // ポップアップの親
    /// <summary>
    /// Cached MiniGamePopup instance, created once by ShowMinigamePop; unlike msgPopUp, the close
    /// animation runs on this root object itself.
    /// </summary>
    private GameObject _minigamePop;

    /// <summary>
    /// Reused by ShowTutorialSkip, which creates it only while this is null.
    /// </summary>
    public Button _skipBtn;
    /// <summary>
    /// Digit sprites keyed by the names in CommonConst.NUM_MST; the private SetNumTexture waits for
    /// keys to appear here.
    /// </summary>
    public Dictionary<string, Sprite> _numberPool = new Dictionary<string, Sprite>();
    // シングルトン
    private static CommonUtil mInstance = null;
    /// <summary>
    /// mInstance is assigned only here, so a CommonUtil added in any other way is never the one
    /// Instance returns.
    /// </summary>
    public static CommonUtil Instance {
      get {
        if (mInstance == null) {
          GameObject obj = new GameObject("CommonUtil");
          mInstance = obj.AddComponent<CommonUtil>();
          DontDestroyOnLoad(obj);
        }
        return mInstance;
      }
    }
    // シングルトン
    private CommonUtil() { }

    /**
    * @param img 表示するImageコンポーネント
    * @param filePath テクスチャのファイルパス
    * @param texturePos　テクスチャの場所
    * @param isNativeSize ネイティブサイズで表示するかどうか
    * @return sprite テクスチャ
    * 画像を貼っ付ける
    */
    public Sprite[] SetTexture(Image img, string filePath, Vector2 texturePos = default(Vector2), bool isNativeSize = false, bool isMultple = false)
    {
      // One slot covers the single-image case; the multiple case replaces the array with every
      // sprite under filePath and shows the first.
      Sprite[] sprite = new Sprite[1];
      if (isMultple)
      {
        sprite = Resources.LoadAll<Sprite>(filePath);
        img.sprite = sprite[0];
      }
      else
      {
        Texture2D texture = Resources.Load(filePath) as Texture2D;
        // Wraps the whole texture in a new sprite with a centred pivot; the same sprite goes to
        // img and into the returned array.
        sprite[0] = img.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
      }

      if (isNativeSize)
      {
        // Runs after the sprite is assigned, so the image takes that sprite's size.
        img.SetNativeSize();
      }
      return sprite;
    }

    /**
    * @param img 表示するImageコンポーネント
    * @param number ロードする数字
    * 数字表示のイメージ参照先を変更する
    */
    private void SetNumTexture(Image img, int number)
    {
      // The sprite is applied later, once _numberPool holds the key for this digit; number must be
      // a valid index into CommonConst.NUM_MST.
      StartCoroutine(waitLoadingImg(CommonConst.NUM_MST[number], img, _numberPool));
    }

    /**
    * @param Cnt1 	captureCnt(取得済枚数)の10の位を表示するImageコンポーネント
    * @param Cnt2		captureCnt(取得済枚数)の1の位を表示するImageコンポーネント
    * @param captureCnt 取得済アイテム枚数
    * 数字表示のイメージ参照先を変更する
    */
    public void SetNumTexture(Image Cnt1, Image Cnt2, int captureCnt)
    {
      // Two-digit display: 7 gives tens 0 and ones 7, and 47 gives num1 4 and ones 47 - 40 = 7. At
      // 100 or more the tens index is 10 or greater, for example 123 gives 12.
      if (captureCnt < 10)
      {
        Instance.SetNumTexture(Cnt1, 0);
        Instance.SetNumTexture(Cnt2, captureCnt);
      }
      else
      {
        int num1 = captureCnt / 10;
        Instance.SetNumTexture(Cnt1, num1);
        Instance.SetNumTexture(Cnt2, captureCnt - (num1 * 10));
      }
    }

    /**
    * @param count 表示する数
    * @param imageList 表示するImageコンポーネントリスト
    * 数字表示のイメージ参照先を変更する
    */
    public void SetNumTexture(int count, Image[] imageList)
    {
      // value is the place value (1, 10, 100…), and imageList[0] holds the ones digit. For count
      // 305 with three images: 305 % 10 / 1 = 5, then 305 % 100 / 10 = 0, then 305 % 1000 / 100 =
      // 3. Every image is activated, leading zeros included.
      int value = 1;
      int cnt = 0;
      do
      {
        int max = count % (value * 10);
        int nowNum = max / value;
        imageList[cnt].gameObject.SetActive(true);
        Instance.SetNumTexture(imageList[cnt], nowNum);
        value *= 10;
        cnt++;
      }
      while (imageList.Length > cnt);
    }

    /**
    * @param bundleName アセットバンドル名
    * @param spritePool 読み込みたいスプライト名リスト
    * アセットバンドルから取得したスプライトをプールする
    */
    public void GetAssetSprite(string bundleName, Dictionary<string, Sprite> spritePool)
    {
      // Loading starts only while the pool is empty, so a pool that already holds any sprite is
      // left as it is.
      if (spritePool.Count == 0)
      {
        StartCoroutine(LoadSingleImage(bundleName, spritePool));
      }
    }
    // 単体画像ダウンロード
    public void GetAssetSprite(string bundleName, List<string> loadingFiles, System.Action<List<Sprite>> callback)
    {
      // LoadAssetBundle loads the named files from the bundle and passes the sprites to callback
      // instead of a pool.
      StartCoroutine(new LoadAssetBundle().LoadSetSingleSprite(bundleName, loadingFiles, callback));
    }

    public void GetAssetSprites(string bundleName, string[] loadingFiles, Dictionary<string, Sprite[]> spritePool)
    {
      // Results are stored in spritePool by name through WaitCommonMultipleImage when loading
      // ends.
      StartCoroutine(LoadCommonMultipleImage(bundleName, loadingFiles, spritePool));
    }

    IEnumerator LoadSingleImage(string bundleName, Dictionary<string, Sprite> spritePool)
    {
      yield return StartCoroutine(new LoadAssetBundle().LoadSpriteList(bundleName, spritePool));
    }

    // 画像が読み込まれるまで待つ
    // @param key 検索キー
    // @param img
    // @param dictionary 検索対象Dictionary
    public IEnumerator waitLoadingImg(string key, Image img, Dictionary<string, Sprite> dictionary)
    {
      // Waits one frame per pass while the key is missing or maps to null, so a key that never
      // loads keeps this coroutine running.
      while (dictionary.Count <= 0 || IsEmpty(dictionary, key))
      {
        yield return null;
      }
      img.sprite = dictionary[key];
    }

    private IEnumerator LoadCommonMultipleImage(string bundleName, string[] loadingFiles, Dictionary<string, Sprite[]> spritePool)
    {
      // The loader reports two parallel lists: sprite arrays and their names.
      yield return StartCoroutine(new LoadAssetBundle().LoadMultipleSpriteList(bundleName, loadingFiles, (sprite, names) =>
      {
        WaitCommonMultipleImage(spritePool, names, sprite);
      }));
    }

    private void WaitCommonMultipleImage(Dictionary<string, Sprite[]> spritePool, List<string> names, List<Sprite[]> sprite)
    {
      // Pairs are copied by index and existing keys are overwritten; the first null sprite array
      // stops the copy, so later entries are not stored.
      for (short cnt = 0; cnt < sprite.Count; cnt++)
      {
        if (sprite[cnt] == null) { return; }
        spritePool[names[cnt]] = sprite[cnt];
      }
    }

    /**
    *@param parent 親オブジェクト
    *親オブジェクトから子の要素を削除する
    */
    public void DelChild(GameObject parent)
    {
      foreach (Transform n in parent.transform)
      {
        // Unity's Destroy takes effect at the end of the frame, so the children are removed from
        // the hierarchy only after this loop.
        Destroy(n.gameObject);
      }
    }

    /**
    *@param parent 親オブジェクト
    *@param child   子オブジェクト
    *親オブジェクトへ子の要素を追加する
    */
    public Transform SetChild(GameObject parent, GameObject child, string objName = null, bool isInstantiate = true)
    {

      //オブジェクトを親のTransformを参照して作成
      Transform targetTransform = isInstantiate ? Instantiate(child).transform : child.transform;
      //Cloneの文字を消す
      targetTransform.name = (objName == null || objName == string.Empty) ? child.name : objName;
      //親を再設定
      targetTransform.SetParent(parent.transform, false);

      //生成したオブジェクトを返す
      return targetTransform;

    }
    /**
     * @param width  スクリーンの横幅
     * @param height スクリーンの縦幅
     * @param rateX 　横ランダム範囲
     * @param rateY  縦ランダム範囲
     * @return Vector3
     * ランダムな場所を指定する
     */

    public Vector3 SetRandomPos(float width, float height, float rateX, float rateY)
    {
      {
        // Range is centred on zero: width 1000 and rateX 0.5 give x between -250 and 250; z is
        // always 0.
        Vector3 test = new Vector3(Random.Range(-width * rateX / 2, width * rateX / 2), Random.Range(-height * rateY / 2, height * rateY / 2), 0);
        return test;
      }
    }

    /**
    * ポインターを表示
    * 
    */
    public IEnumerator ShowPointer(PointerOption option)
    {
      // The pointer is stored in option.pointer so the caller can reach it while the coroutine
      // runs.
      var pointerObj = SetChild(option.parent, Resources.Load<GameObject>("Prefab/Object/Pointer")).gameObject;
      pointerObj.transform.localPosition = new Vector3(0, 0, 0);
      option.pointer = pointerObj;
      pointerObj.transform.localPosition = option.pos;
      pointerObj.transform.eulerAngles = new Vector3(0f, 0f, option.angle);

      // animeTimes is the number of pulses. The default -1 decrements away from zero and never
      // reaches it, so the pulse repeats until option.run is cleared. A value of 0 skips straight
      // to hiding the pointer.
      int animeCnt = option.animeTimes;
      while (animeCnt != 0)
      {
        // run is checked only at the start of a pulse, so clearing it ends the loop after the
        // current pulse (about 0.89 s: eleven 0.07 s waits and one 0.12 s wait).
        if (!option.run)
        {
          break;
        }
        pointerObj.transform.localScale = new Vector3(0.85f, 0.85f, 1f);
        yield return new WaitForSeconds(0.07f);
        pointerObj.transform.localScale = new Vector3(0.87f, 0.87f, 1f);
        yield return new WaitForSeconds(0.07f);
        pointerObj.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
        yield return new WaitForSeconds(0.07f);
        pointerObj.transform.localScale = new Vector3(0.92f, 0.92f, 1f);
        yield return new WaitForSeconds(0.07f);
        pointerObj.transform.localScale = new Vector3(0.95f, 0.95f, 1f);
        yield return new WaitForSeconds(0.07f);
        pointerObj.transform.localScale = new Vector3(0.97f, 0.97f, 1f);
        yield return new WaitForSeconds(0.07f);
        pointerObj.transform.localScale = new Vector3(1.0f, 1.0f, 1f);
        yield return new WaitForSeconds(0.07f);
        pointerObj.transform.localScale = new Vector3(0.97f, 0.97f, 1f);
        yield return new WaitForSeconds(0.12f);
        pointerObj.transform.localScale = new Vector3(0.95f, 0.95f, 1f);
        yield return new WaitForSeconds(0.07f);
        pointerObj.transform.localScale = new Vector3(0.92f, 0.92f, 1f);
        yield return new WaitForSeconds(0.07f);
        pointerObj.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
        yield return new WaitForSeconds(0.07f);
        pointerObj.transform.localScale = new Vector3(0.87f, 0.87f, 1f);
        yield return new WaitForSeconds(0.07f);

        animeCnt--;
      }
      // The pointer is hidden rather than destroyed, and callBack runs whether the count ran out
      // or run was cleared.
      pointerObj.SetActive(false);
      if (option.callBack != null)
      {
        option.callBack();
      }
    }

    public void ShowTutorialSkip(CommonConst._TUTORIAL nextChapter, GameObject parent, UnityEngine.Events.UnityAction callback = null, int setNum = 0)
    {
      if (_skipBtn != null)
      {
        // A reused button is reactivated and moved under the new parent; its position is set
        // below.
        _skipBtn.gameObject.SetActive(true);
        _skipBtn.transform.SetParent(parent.transform);
      }
      else
      {
        _skipBtn = SetChild(parent, Resources.Load<GameObject>("Prefab/Object/SkipBtn")).GetComponent<Button>();
      }
      _skipBtn.transform.localPosition = new Vector3(0, 0, 0);
      // Fixed spot relative to the parent; SetAsLastSibling puts the button last among its
      // siblings, so it draws over them.
      _skipBtn.transform.localPosition = new Vector3(300, 315, 0);
      _skipBtn.transform.SetAsLastSibling();
      // Clears the handler from any earlier call, so one click runs only this call's settings.
      _skipBtn.onClick.RemoveAllListeners();

      _skipBtn.onClick.AddListener(() =>
      {
        // A nonzero setNum only stores item-tutorial progress; zero records nextChapter locally
        // and sends it with user_id to the server.
        if (setNum != 0)
        {
          PlayerPrefs.SetInt("user_item_tutorial", setNum);
        }
        else
        {
          PlayerPrefs.SetInt("user_tutorial_check", 0);
          PlayerPrefs.SetInt("user_tutorial", (int)nextChapter);
          IDictionary param = new Dictionary<string, object>(){
              {"user_id", PlayerPrefs.GetString("user_id")},
              {"tutorial", (int)nextChapter}
          };
          ApiAccess.ApiRequest apiRequest = new ApiAccess.ApiRequest(ApiAccess.ApiConfig.USER_DATA_TUTORIAL_FLAG, param);
          // The request is queued on the API module and then sending starts.
          ApiAccess.ApiModule.ModuleInstance.SetApiRequest(apiRequest);
          ApiAccess.ApiModule.ModuleInstance.AccessStart();
        }

        // Runs after the preferences are written and the request is started; the button hides
        // last.
        if (callback != null)
        {
          callback();
        }

        _skipBtn.gameObject.SetActive(false);
      });
    }

    /// <summary>
    /// These go through Instance, so reading them on any CommonUtil gives the singleton's values;
    /// accessPlayBGM alone uses this object's own field.
    /// </summary>
    public string accessNowViewName { get { return Instance.nowViewName; } set { Instance.nowViewName = value; } }
    public string accessPreViewName { get { return Instance.preViewName; } set { Instance.preViewName = value; } }
    public string accessPlayBGM { get { return playBGM; } set { playBGM = value; } }
    public string accessPreViewBGM { get { return Instance.preViewBGM; } set { Instance.preViewBGM = value; } }

    public void backView()
    {
      string preViewName = Instance.accessPreViewName;
      // Does nothing while no previous scene is stored, and does not change preViewName.
      if (preViewName != null)
      {
        SceneManager.LoadScene(preViewName);
      }
    }
    /**
    *@param msg 表示する文言
    *@param isYesNo どちらか一方の選択肢を処理するか両方の処理を選択するか
    *@param callback コールバック
    *@param parent 螺旋する子の親
    *@param anchor 文字位置
    *@return returnOb ポップアップ
    * メッセージ表示ポップアップを表示する
    */
    public GameObject ShowMsgPop(string msg, int fontSize = 35, bool isYesNo = false, System.Action callback = null, GameObject parent = null, TextAnchor anchor = TextAnchor.MiddleLeft, System.Action cancelCallback = null, bool isActive = true, string title = "", System.Action animeEndCallback = null)
    {
      // First call: the parent is either the given object or the scene object named "UI". On reuse
      // a null parent keeps the current one.
      if (msgPopUp == null)
      {
        msgPopUp = SetChild((parent == null) ? GameObject.Find("UI") : parent, Resources.Load<GameObject>("Prefab/UI/Common/Popup/MsgPopUp").gameObject).gameObject;
        popUp = msgPopUp.transform.FindChild("PopUp").gameObject;
      }
      else
      {
        popUp.SetActive(true);
        // アニメ削除
        iTween anime = popUp.GetComponent<iTween>();
        // Removes the iTween component an earlier close animation may have left on the panel, so
        // it does not act on the reopened popup.
        Destroy(anime);

        msgPopUp.gameObject.SetActive(true);
        if (parent != null)
        {
          // Called without worldPositionStays false, so the popup keeps its world position under
          // the new parent.
          msgPopUp.transform.SetParent(parent.transform);
        }
      }
      Button okBtn = null;
      Button ngBtn = null;
      Text msgTxt = null;
      Text titleTxt = null;
      titleTxt = msgPopUp.transform.FindChild("PopUp/Title").GetComponent<Text>();
      msgTxt = msgPopUp.transform.FindChild("PopUp/Msg").GetComponent<Text>();
      okBtn = msgPopUp.transform.FindChild("PopUp/OKButton").GetComponent<Button>();
      ngBtn = msgPopUp.transform.FindChild("PopUp/NGButton").GetComponent<Button>();
      msgTxt.text = msg;
      titleTxt.text = title;
      msgTxt.fontSize = fontSize;
      msgTxt.alignment = anchor;
      // Yes/No layout puts the buttons side by side. isActive only affects whether the cancel
      // button can be pressed.
      if (isYesNo)
      {
        ngBtn.gameObject.SetActive(true);
        okBtn.transform.localPosition = new Vector3(-200, -290, 0);
        ngBtn.transform.localPosition = new Vector3(200, -290, 0);
        okBtn.onClick.RemoveAllListeners();

        ngBtn.onClick.RemoveAllListeners();

        ngBtn.interactable = isActive;
        // ポップアップを閉じる
        okBtn.onClick.AddListener(() =>
        {
          AudioManager.Instance.Play("SE_ok_button", false);
          // Closing animates the PopUp panel; when the animation ends the whole root is hidden and
          // animeEndCallback runs.
          WindowBase.WindowDeleteAnim(popUp, () =>
          {
            msgPopUp.SetActive(false);
            if (animeEndCallback != null)
            {
              animeEndCallback();
            }
          }, false);
        });

        // ポップアップを閉じる
        ngBtn.onClick.AddListener(() =>
        {
          AudioManager.Instance.Play("SE_cancel", false);
          WindowBase.WindowDeleteAnim(popUp, () =>
          {
            msgPopUp.SetActive(false);
            if (animeEndCallback != null)
            {
              animeEndCallback();
            }
          }, false);
          // cancelCallback runs right away on click, before the close animation ends.
          if (cancelCallback != null)
          {
            cancelCallback();
          }
        });
      }
      else
      {
        // Single-button layout hides cancel and centres OK.
        ngBtn.gameObject.SetActive(false);
        okBtn.transform.localPosition = new Vector3(0, -290, 0);

        okBtn.onClick.RemoveAllListeners();

        // ポップアップを閉じる
        okBtn.onClick.AddListener(() =>
        {
          AudioManager.Instance.Play("SE_ok_button", false);
          WindowBase.WindowDeleteAnim(popUp, () =>
          {
            msgPopUp.SetActive(false);
            if (animeEndCallback != null)
            {
              animeEndCallback();
            }
          }, false);
        });
      }

      if (callback != null)
      {
        // Added after the close handler, so callback runs on OK click right after the close
        // animation starts, not when it ends.
        okBtn.onClick.AddListener(() =>
        {
          callback();
        });
      }
      // Returns the popup root, not the PopUp panel.
      return msgPopUp;
    }

    /**
    * ミニゲーム用ポップアップを表示する
    *@param msg 表示する文言
    *@param isYesNo どちらか一方の選択肢を処理するか両方の処理を選択するか
    *@param yesCallback コールバック
    *@param parent 螺旋する子の親
    *@return returnOb ポップアップ
    */

    public GameObject ShowMinigamePop(string msg = "", string title = "", int fontSize = 35, bool isYesNo = false,
        System.Action yesCallback = null, System.Action cancelCallback = null, GameObject parent = null, System.Action animeEndCallback = null)
    {
      if (_minigamePop == null)
      {
        // Same create-or-reuse pattern as ShowMsgPop, but the text and buttons sit directly under
        // the root and there are no anchor or isActive options.
        _minigamePop = SetChild((parent == null) ? GameObject.Find("UI") : parent, Resources.Load<GameObject>("Prefab/UI/Common/Popup/MiniGamePopup").gameObject).gameObject;
      }
      else
      {
        // アニメ削除
        iTween anime = _minigamePop.GetComponent<iTween>();
        Destroy(anime);

        _minigamePop.SetActive(true);
        if (parent != null)
        {
          _minigamePop.transform.SetParent(parent.transform);
        }
      }

      Button okBtn = null;
      Button ngBtn = null;
      Text detailTxt = null;
      Text titleTxt = null;
      titleTxt = _minigamePop.transform.FindChild("Title").GetComponent<Text>();
      detailTxt = _minigamePop.transform.FindChild("Detail").GetComponent<Text>();
      okBtn = _minigamePop.transform.FindChild("OkBtn").GetComponent<Button>();
      ngBtn = _minigamePop.transform.FindChild("CancelBtn").GetComponent<Button>();
      detailTxt.text = msg;
      titleTxt.text = title;
      detailTxt.fontSize = fontSize;
      if (isYesNo)
      {
        ngBtn.gameObject.SetActive(true);
        okBtn.transform.localPosition = new Vector3(-200, -290, 0);
        ngBtn.transform.localPosition = new Vector3(200, -290, 0);
        okBtn.onClick.RemoveAllListeners();
        ngBtn.onClick.RemoveAllListeners();
        // ポップアップを閉じる
        okBtn.onClick.AddListener(() =>
        {
          AudioManager.Instance.Play("SE_ok_button", false);
          WindowBase.WindowDeleteAnim(_minigamePop, () =>
          {
            _minigamePop.SetActive(false);
            if (animeEndCallback != null)
            {
              animeEndCallback();
            }
          }, false);
        });

        // ポップアップを閉じる
        ngBtn.onClick.AddListener(() =>
        {
          AudioManager.Instance.Play("SE_cancel", false);
          WindowBase.WindowDeleteAnim(_minigamePop, () =>
          {
            _minigamePop.SetActive(false);
            if (animeEndCallback != null)
            {
              animeEndCallback();
            }
          }, false);
          // As in ShowMsgPop, cancelCallback runs at click time, before the close animation
          // finishes.
          if (cancelCallback != null)
          {
            cancelCallback();
          }
        });
      }
      else
      {
        ngBtn.gameObject.SetActive(false);
        okBtn.transform.localPosition = new Vector3(0, -290, 0);

        okBtn.onClick.RemoveAllListeners();

        // ポップアップを閉じる
        okBtn.onClick.AddListener(() =>
        {
          AudioManager.Instance.Play("SE_ok_button", false);
          WindowBase.WindowDeleteAnim(_minigamePop, () =>
          {
            _minigamePop.SetActive(false);
            if (animeEndCallback != null)
            {
              animeEndCallback();
            }
          }, false);
        });
      }

      if (yesCallback != null)
      {
        // Runs after the close handler on each OK click.
        okBtn.onClick.AddListener(() =>
        {
          yesCallback();
        });
      }
      return _minigamePop;
    }

    // 指定したDictionaryが空かどうか
    // @result true or false
    public static bool IsEmpty(System.Collections.IDictionary checkData, string key)
    {
      // Returns false only when the dictionary has the key and its value is not null; a null
      // dictionary, a null or empty key and a missing key all count as empty.
      if (checkData != null && !string.IsNullOrEmpty(key))
      {
        if (checkData.Contains(key) && checkData[key] != null)
        {
          return false;
        }
      }
      return true;
    }
    // 指定したListが空かどうか
    // @result true or false
    public static bool IsEmpty(System.Collections.IList checkList, int index)
    {
      // True for a null list, an index past the end, or a null element at that index.
      if (checkList != null && index < checkList.Count)
      {
        if (checkList[index] != null)
        {
          return false;
        }
      }
      return true;
    }
    // 指定したListが空かどうか
    // @result true or false
    public static bool IsEmpty(System.Collections.IList checkList)
    {
      return checkList == null || checkList.Count <= 0;
    }
    // addListのうち、listにも自身の前にも同じ名前がないものを返す
    public List<T> UniqueList<T>(List<T> list, List<T> addList) where T : UnityEngine.Object
    {
      // Matches by UnityEngine.Object.name. For list [A] and addList [A, B, B, null] the result is
      // [B]: A is already in list, the second B repeats an earlier entry, and null is skipped.
      List<T> result = new List<T>();
      foreach (T add in addList)
      {
        if (add != null && !list.Exists(e => e.name == add.name) && !result.Exists(e => e.name == add.name))
        {
          result.Add(add);
        }
      }
      return result;
    }
    public string GetAssetBundleName(int category, bool singleFlag = false)
    {
      string bundleName = null;
      // Maps a category code to a key of CommonConst.ASSET_BUNDLE_NAMES: 0 and 1 share one bundle,
      // singleFlag matters only for 2 and 5, and any other code, such as 6, returns null.
      switch (category)
      {
        case 0:
          bundleName = CommonConst.ASSET_BUNDLE_NAMES["GIRLY"];
          break;
        case 1:
          bundleName = CommonConst.ASSET_BUNDLE_NAMES["GIRLY"];
          break;
        case 2:
          if (singleFlag)
          {
            bundleName = CommonConst.ASSET_BUNDLE_NAMES["SUPPORT_ITEM_SINGLE"];
          }
          else
          {
            bundleName = CommonConst.ASSET_BUNDLE_NAMES["SUPPORT_ITEM"];
          }
          break;
        case 3:
          bundleName = CommonConst.ASSET_BUNDLE_NAMES["EVOLVE_ITEM"];
          break;
        case 4:
          bundleName = CommonConst.ASSET_BUNDLE_NAMES["INTERIOR"];
          break;
        case 5:
          if (singleFlag)
          {
            bundleName = CommonConst.ASSET_BUNDLE_NAMES["NET_SINGLE"];
          }
          else
          {
            bundleName = CommonConst.ASSET_BUNDLE_NAMES["NET"];
          }
          break;
        case 20:
          bundleName = CommonConst.ASSET_BUNDLE_NAMES["PUZZLE_ITEMS"];
          break;
        case 21:
          bundleName = CommonConst.ASSET_BUNDLE_NAMES["PAZZLE_GACHA_TICKET"];
          break;
        case 22:
          bundleName = CommonConst.ASSET_BUNDLE_NAMES["PUZZLE_ORB"];
          break;
        case 30:
          bundleName = CommonConst.ASSET_BUNDLE_NAMES["OYAJI_EVOLVE"];
          break;
      }

      return bundleName;
    }
    // ポインターオプション
    public class PointerOption
    {
      /// <summary>
      /// ShowPointer passes this to SetChild, so it must be set before the coroutine starts.
      /// </summary>
      public GameObject parent;
      // ポインター位置
      public Vector3 pos = new Vector3(0, 0, 0);
      // 角度
      public float angle;
      // アニメ回数
	  public int animeTimes = -1;
	  // コールバック
	  public System.Action callBack;
	  // 表示中ポインター
	  public GameObject pointer;
	  // ポインター消滅
	  public bool run = true;

      public PointerOption() { }
      /// <summary>
      /// The Vector2 pos becomes a Vector3 with z 0; animeTimes stays -1, so the pointer pulses
      /// until run is cleared.
      /// </summary>
      public PointerOption(GameObject parent, float angle, Vector2 pos)
      {
        this.parent = parent;
        this.angle = angle;
        this.pos = pos;
      }
    }
  }
}
