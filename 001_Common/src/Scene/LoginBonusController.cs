/*
 * Runs the daily login bonus popup. GetInstance builds it under the scene's UI. StartLoginBonus
 * consumes the login count stored in PlayerPrefs, loads the master CSVs, caches the sprites of the
 * current ten-entry board (and of the next board when this one is finished) and shows today's
 * reward icon. OnTodayBonus lays out the board with earlier stamps marked, and PushStamp animates
 * today's stamp. OnLoginBonusOKButton shows the result message, whose OK goes to OnResultOKButton.
 * loginCount, the master list and the sprite cache are shared by all these steps, so
 * StartLoginBonus must run first.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine.UI;

using System.Reflection;

using LitJson;

using Common;
using Common.DataAccess;

namespace Scene
{
	public class LoginBonusController : MonoBehaviour 
	{
		/// <summary>
		/// Phase of the popup. It starts at LOGIN_STAMP, the first value. OnLoginBonusOKButton
		/// moves it to RESULT and OnResultOKButton sets BOAD_SCROLL, after which the next login
		/// bonus OK closes the popup instead of showing a result.
		/// </summary>
		private enum State
		{
			LOGIN_STAMP,		/*ログインスタンプ*/
			RESULT,			/*ポップアップ*/
			BOAD_SCROLL,
		}
		private State state;

		/// <summary>
		/// Base stamp time in seconds; PushStamp doubles it, so the default 0.8 gives a 1.6 second
		/// shrink.
		/// </summary>
		[SerializeField]private float STAMP_SPEED = 0.8f;
		/// <summary>
		/// Scale the stamp starts from before it shrinks back to 1.
		/// </summary>
		private readonly Vector3 EXPANSION_STAMP_SIZE = new Vector3 (1.7f, 1.7f, 1);
		/// <summary>
		/// Entries per board: 0-based master row n sits on board n / 10 at slot n % 10, so row 12
		/// is board 1, slot 2.
		/// </summary>
		private const int MAX_BONUS = 10;
		private const string SE_STAMP = "SE_login_stamp02.mp3";

		private const string KEY_SE = "stamp";
		/// <summary>
		/// Keys the master dictionaries are read with. For CSV rows these are the public field
		/// names that GetMasterData copies in, so they must match those field names.
		/// </summary>
		private const string KEY_NAME = "name";
		private const string KEY_GRAPHIC = "graphic";
		private const string KEY_GRAPHICS = "graphics";
		private const string KEY_OYAJI_EVOLVE = "graphicsEvolve";
		private const string KEY_CATEGORY = "category";
		private const string KEY_ITEM_ID = "item_id";
		public const string KEY_LOGIN_COUNT = "login_count";

		private const string CSV_LOGIN_BONUS = "loginbonus_master";
		private const string CSV_ITEM_MASTER = "item_master";
		private const string CSV_EVOLVE_MASTER = "evolve_master";
		private const string CSV_DEGREE_MASTER = "degree_master";
		private const string CSV_NET_MASTER = "net_master";
		private const string CSV_INTERIOR_MASTER = "interior_master";
		private const string CSV_PUZZLE_ITEM_MASTER = "Puzzle_ItemMaster";
		private const string CSV_PUZZLE_TICKET_MASTER = "Puzzle_TicketMaster";
		private const string CSV_PUZZLE_ORB_MASTER = "Puzzle_OrbMaster";
		private const string CSV_OYAJI_MASTER = "oyaji_master";

		private const string NAME_IMAGE_ICON = "ImageIcon";
		private const string NAME_IMAGE_RECEIVED = "ImageReceived";

		/// <summary>
		/// Sprites loaded from asset bundles, keyed by sprite name; the first sprite stored under a
		/// name is kept.
		/// </summary>
		private Dictionary<string, Sprite> cacheSprite = new Dictionary<string, Sprite>();

		public const string PREFAB_LOGIN_BONUS_POP_UP = "Prefab/UI/Common/LoginBonus/LoginBonusPopUp";
		private const string PREFAB_BONUS_CONTAINER = "Prefab/UI/Common/LoginBonus/BonusContainer";
		private const string PREFAB_RESULT_POP_UP = "Prefab/UI/Common/LoginBonus/LoginBonusResultPopUp";
		private const string RESOURCE_ITEM_ICON = "Texture/Item/";
		private const string RESOURCE_EVOLVE_ICON = "Texture/Trap/";

		private const string TEXT_RESULT_1 = "ログインボーナスとして、\n";
		private const string TEXT_RESULT_2 = "獲得しました！\n（プレゼントＢＯＸをご確認下さい）";
		private const string TEXT_RESULT_NEXT_PANEL = "ログイン10日達成しました！\n次回からは新たなログインボーナスが表示されます。";


		/// <summary>
		/// Login bonus master rows in order, one row per day; filled by StartLoginBonus and read by
		/// every later step.
		/// </summary>
		private List<LoginBonus> loginBonusMasterList;

		[SerializeField]private GameObject nextBonusPanel;
		[SerializeField]private Transform bonusListObject;

		/// <summary>
		/// Parent the popup was attached to in GetInstance; the result message popup is created
		/// under it.
		/// </summary>
		private GameObject ui;								/*親オブジェクト*/

		/// <summary>
		/// Login count read once in StartLoginBonus; it is 0 when the stored count ran past the end
		/// of the master list.
		/// </summary>
		private int loginCount;

		[SerializeField]private OnePageScrollView onePageScrollView;


		[SerializeField]private Transform todayBonusContainer;
		[SerializeField]private EffectImage rightImage;
		[SerializeField]private Image todayBonusIcon;
		[SerializeField]private EffectImage leftOyaji;
		[SerializeField]private EffectImage rightOyaji;
		/// <summary>
		/// Accumulated rotation in degrees used by EffectUpdate.
		/// </summary>
		private float sumAngle;
		/// <summary>
		/// Degrees per second that EffectUpdate rotates by; any value within 0.01 of zero stops the
		/// motion.
		/// </summary>
		public float angle;
		/// <summary>
		/// Offset that OyajiUpdate eases each figure toward, scaled by that figure's local scale.
		/// </summary>
		public Vector3 targetPosition = new Vector3();

		/// <summary>
		/// デストロイ
		/// </summary>
		private void OnDestroy()
		{
			// テクスチャアンロード
			if( cacheSprite != null )
			{
				// Empties the sprite cache and the master list and clears the references below
				// before unloading, so Resources.UnloadUnusedAssets no longer finds these sprites
				// held by this component.
				cacheSprite.Clear();
				cacheSprite = null;
			}

			if( loginBonusMasterList != null )
			{
				loginBonusMasterList.Clear();
				loginBonusMasterList = null;
			}

			nextBonusPanel = null;
			bonusListObject = null;
			ui = null;
			onePageScrollView = null;
			todayBonusContainer = null;
			rightImage = null;
			todayBonusIcon = null;
			leftOyaji = null;
			rightOyaji = null;

			Resources.UnloadUnusedAssets();
		}

		/// <summary>
		/// ログインボーナスが発生しているかのbool
		/// </summary>
		/// <returns><c>true</c>, if login bonus was ised, <c>false</c> otherwise.</returns>
		public static bool IsLoginBonus()
		{	
			// True only when the key exists and holds a positive value. StartLoginBonus deletes
			// the key, so this is false after a bonus has started until the key is written again.
			return PlayerPrefs.HasKey(KEY_LOGIN_COUNT) && PlayerPrefs.GetInt(KEY_LOGIN_COUNT) > 0;
		}


		/// <summary>
		/// ログインボーナスで使われるインスタンス生成とUIの取得
		/// </summary>
		/// <returns>The instance.</returns>
		public static LoginBonusController GetInstance ()
		{
			// Loads the popup prefab from Resources and needs a GameObject named "UI" in the
			// scene.
			GameObject loginBounsObject = Instantiate(Resources.Load(PREFAB_LOGIN_BONUS_POP_UP)) as GameObject;
			GameObject uiParent			= GameObject.Find("UI");

			//エラー分岐
			Transform parents = uiParent.transform.FindChild("Parents");
			// Uses the UI's "Parents" child as the parent, falling back to the UI object itself
			// when there is no such child.
			GameObject obj = (parents != null) ? parents.gameObject : null;
			if(obj == null) obj = uiParent;

			loginBounsObject.transform.SetParent(obj.transform);
			// Reset after SetParent so the popup sits at the parent's origin at unit scale.
			loginBounsObject.transform.localScale = Vector3.one;
			loginBounsObject.transform.localPosition = Vector3.zero;

			//ログインボーナスで使われるUIの取得
			loginBounsObject.GetComponent<LoginBonusController>().ui = obj;
			return loginBounsObject.GetComponent<LoginBonusController>();
		}

		/// <summary>
		/// ログインボーナス開始
		/// </summary>
		/// <returns>The login bonus.</returns>
		public IEnumerator StartLoginBonus ()
		{
			//必要なcsv取得
			LoadCSV ();

			//ログイン時にスタンプを押すSE
			AudioManager.Instance.AudioSet (SE_STAMP, 0, 1);

			//ログインに使われた回数(スタンプの数)取得
			loginCount = PlayerPrefs.GetInt (KEY_LOGIN_COUNT);

			//ログインボーナスについての記録が必要ないため削除する
			PlayerPrefs.DeleteKey (KEY_LOGIN_COUNT);

			// A missing or non-positive stored count is treated as the first login.
			loginCount = (loginCount <= 0) ? 1 : loginCount;

			//ログインボーナスに使うcsvを取得
			this.loginBonusMasterList = GameDataModule.GetData<LoginBonus> (CSV_LOGIN_BONUS);

			//ログインボーナス回数　＞　ログインボーナスの数 ：　回数を０にする
			if (loginCount > loginBonusMasterList.Count)
			{
				// A count past the end of the master list is reset to 0, which GetTodayBonusIndex
				// maps to slot 9 of board 0.
				loginCount = 0;
			}

			//ボード数
			int boadIndex = 0;

			//何番目のボードかを求める（１ボード＝MAX_BONUS個）
			if (this.loginBonusMasterList.Count >= loginCount) 
			{
				// Board that holds the loginCount-th entry; for example, count 13 gives board 1.
				boadIndex = (loginCount / MAX_BONUS);
			} 
			else 
			{
				boadIndex = ((loginCount - this.loginBonusMasterList.Count) / MAX_BONUS);
			}

			//全てスタンプを押し切ったらボードボタン押させるためにある
			bool isComplete = false;	

			//MAX_BONUSで割り切れる場合は、ボードの最後のスタンプなので一つ前のボードにする
			if (loginCount != 0 && loginCount % MAX_BONUS == 0)
			{
				// A multiple of ten is the last stamp of the previous board. Count 10 gives 10 /
				// 10 = 1, which is decremented to board 0, and the board is flagged complete.
				isComplete = true;
				boadIndex--;
			}
		
			//boadIndex番目のボーナスリソースの読み込み
			yield return StartCoroutine (LoadSpriteList (boadIndex));

			//ボードボタン押す場合のスプライトシートの読み込み
			if (isComplete) 
			{
				// On a finished board, the following board's sprites are also cached for
				// OnResultOKButton. With 30 rows, count 10 gives 11 / 10 = board 1, and count 30
				// wraps to 31 - 30 = 1, which is board 0.
				int nextLoginCount = loginCount + 1;

				//ログインボーナスのリストの数を超えたら
				if (nextLoginCount > loginBonusMasterList.Count) 
				{
					nextLoginCount -= loginBonusMasterList.Count;
				}
				yield return StartCoroutine (LoadSpriteList (nextLoginCount / MAX_BONUS));
			}
			todayBonusContainer.gameObject.SetActive(true);
			// Sizes today's panel to the screen dimensions held by GameManager.
			todayBonusContainer.GetComponent<RectTransform>().sizeDelta = new Vector2(GameManager.Instance.sizeWidth, GameManager.Instance.sizeHeight);
			AudioManager.Instance.Play("SE_loginbonus", false, 0f, 0f);

			//＊今日の日に使われるボーナスのICON設定
			LoginBonus bonusData = this.loginBonusMasterList [(boadIndex * MAX_BONUS) + GetTodayBonusIndex ()];
			var bonusItemMasterData = GetMasterData (bonusData.category, bonusData.itemId);

			//進化形態のグラフィックを優先し、次にgraphics、graphicの順
			if (!CommonUtil.IsEmpty (bonusItemMasterData, KEY_OYAJI_EVOLVE)) 
			{
				// Each lookup here needs the sprite to have been cached by LoadSpriteList above; a
				// name missing from the cache throws.
				todayBonusIcon.sprite = cacheSprite [Convert.ToString (bonusItemMasterData [KEY_OYAJI_EVOLVE])];
			} 
			else if (!CommonUtil.IsEmpty (bonusItemMasterData, KEY_GRAPHICS)) 
			{
				todayBonusIcon.sprite = cacheSprite [Convert.ToString (bonusItemMasterData [KEY_GRAPHICS])];
			} 
			else 
			{
				todayBonusIcon.sprite = cacheSprite [Convert.ToString (bonusItemMasterData [KEY_GRAPHIC])];
			}
			// Hooks the per-frame motion callbacks on the effect images; from here on,
			// EffectUpdate and OyajiUpdate move them.
			rightImage.moveUpdate = EffectUpdate;
			leftOyaji.moveUpdate = OyajiUpdate;
			rightOyaji.moveUpdate = OyajiUpdate;

			yield break;
		}


		/// <summary>
		/// 必要なローディングの読み込み
		/// </summary>
		private void LoadCSV()
		{
			//ログインボーナスに使うcsvを読み込む
			GameDataModule.LoadData<LoginBonus>(CSV_LOGIN_BONUS);	

			//アイテムマスターcsvを読み込む
			if(GameDataModule.GetData<ItemMaster>(CSV_ITEM_MASTER)==null)GameDataModule.LoadData<ItemMaster>(CSV_ITEM_MASTER);

			//エボルブマスターcsvを読み込む
			if(GameDataModule.GetData<EvolveMaster>(CSV_EVOLVE_MASTER)==null)GameDataModule.LoadData<EvolveMaster>(CSV_EVOLVE_MASTER);

			//インテリアマスターcsvを読み込む
			if(GameDataModule.GetData<InteriorMaster>(CSV_INTERIOR_MASTER)==null)GameDataModule.LoadData<InteriorMaster>(CSV_INTERIOR_MASTER);

			//NETマスターcsvを読み込む
			if(GameDataModule.GetData<netMaster>(CSV_NET_MASTER)==null)GameDataModule.LoadData<netMaster>(CSV_NET_MASTER);

			//パズルアイテムマスターcsvを読み込む
			if(GameDataModule.GetData<PuzzleItemMaster>(CSV_PUZZLE_ITEM_MASTER)==null)GameDataModule.LoadData<PuzzleItemMaster>(CSV_PUZZLE_ITEM_MASTER);

			//パズルチケットマスターcsvを読み込む
			if(GameDataModule.GetData<PuzzleTicketMaster>(CSV_PUZZLE_TICKET_MASTER)==null)GameDataModule.LoadData<PuzzleTicketMaster>(CSV_PUZZLE_TICKET_MASTER);

			//パズルオーブマスターcsvを読み込む
			if(GameDataModule.GetData<PuzzleOrbMaster>(CSV_PUZZLE_ORB_MASTER)==null)GameDataModule.LoadData<PuzzleOrbMaster>(CSV_PUZZLE_ORB_MASTER);

			//オヤジ進化マスターを読み込む
			if(GameDataModule.GetData<OyajiParam>(CSV_OYAJI_MASTER)==null)GameDataModule.LoadData<OyajiParam>(CSV_OYAJI_MASTER);

		}

		/// <summary>
		/// 必要なスプライトリストの読み込み (渡された数字のボード内のログインボーナス読み込み)
		/// </summary>
		/// <returns>The sprite list.</returns>
		private IEnumerator LoadSpriteList (int boadIndex)
		{
			// Maps each bundle name to the sprite names to load from it, so each bundle is opened
			// once per call.
			Dictionary<string, List<string>> singleSpriteDic = new Dictionary<string, List<string>>();//ロードするアセットネームとスプライトネームのList保持)
			IDictionary bonusItemMasterData = null;													   //Key/Value保持

			// index walks the board's slots and stops at ten or at the end of the master list, so
			// a short last board loads only the rows it has.
			int index = 0;
			//ボードの数に応じたボーナスのリソース読み込み　ボードごとにMAX_BONUS個までのリソースを読み込む
			while (((boadIndex * MAX_BONUS) + index) < loginBonusMasterList.Count && index < MAX_BONUS) 
			{
				LoginBonus bonusData = loginBonusMasterList [(boadIndex * MAX_BONUS) + index];

				//渡された数字のボードに表示するアイテムマスター
				bonusItemMasterData	= GetMasterData (bonusData.category, bonusData.itemId);

				//iconが存在しない場合はリソース読み込みスキップ
				if (CommonUtil.IsEmpty (bonusItemMasterData, KEY_GRAPHICS) &&
					CommonUtil.IsEmpty (bonusItemMasterData, KEY_GRAPHIC) &&
					CommonUtil.IsEmpty (bonusItemMasterData, KEY_OYAJI_EVOLVE))
				{
					// Rows with none of the three icon keys add nothing.
					index =index+ 1;
					continue;
				} 

				//商品のアセットバンドル名とそのアセットバンド名にあるテクスチャをロードするDictionary
				string loadAssetName	= CommonUtil.Instance.GetAssetBundleName (bonusData.category, true);
				// Creates the bundle's name list the first time this board needs the bundle for
				// its category.
				if (!singleSpriteDic.ContainsKey (loadAssetName) || singleSpriteDic [loadAssetName] == null) 
				{
					singleSpriteDic [loadAssetName] = new List<string> ();
				}

				//進化形態のグラフィックを優先し、次にgraphics、graphicの順
				if (!singleSpriteDic [loadAssetName].Contains (Convert.ToString (bonusItemMasterData [KEY_OYAJI_EVOLVE])) &&
					!CommonUtil.IsEmpty (bonusItemMasterData, KEY_OYAJI_EVOLVE)) 
				{
					// Same priority as the icon code (evolve, then graphics, then graphic),
					// skipping a name already queued for this bundle.
					singleSpriteDic[loadAssetName].Add(Convert.ToString(bonusItemMasterData[KEY_OYAJI_EVOLVE]));
				} 
				else if (!singleSpriteDic [loadAssetName].Contains (Convert.ToString (bonusItemMasterData [KEY_GRAPHICS])) &&
					!CommonUtil.IsEmpty (bonusItemMasterData, KEY_GRAPHICS))
				{
					singleSpriteDic[loadAssetName].Add(Convert.ToString(bonusItemMasterData[KEY_GRAPHICS]));
				}
				else if (!singleSpriteDic [loadAssetName].Contains (Convert.ToString (bonusItemMasterData [KEY_GRAPHIC])) &&
					!CommonUtil.IsEmpty (bonusItemMasterData, KEY_GRAPHIC)) 
				{
					singleSpriteDic[loadAssetName].Add(Convert.ToString(bonusItemMasterData[KEY_GRAPHIC]));
				}
				index =(index+ 1);
			} //while終わり

			var loadAssetBundle = new LoadAssetBundle ();									//読み込みクラスインスタンス

			//dictionary内にあるアセットバンドルのスプライトをそれぞれ読み込む
			foreach (string loadSpriteBundleName in singleSpriteDic.Keys) 
			{
				// Loads each bundle's listed sprites in turn, waiting for each one;
				// CallBackSetCacheSingleSprite stores what comes back.
				yield return StartCoroutine (loadAssetBundle.LoadSetSingleSprite (loadSpriteBundleName, singleSpriteDic [loadSpriteBundleName], CallBackSetCacheSingleSprite));
			}
		}


		/// <summary>
		/// スプライトのキャッシュを取るコールバック
		/// </summary>
		/// <param name="spriteList">Sprite list.</param>
		private void CallBackSetCacheSingleSprite (List<Sprite> spriteList)
		{
			// Null or empty lists are ignored, and a name that is already cached keeps its first
			// sprite.
			if (!CommonUtil.IsEmpty (spriteList)) 
			{
				foreach (Sprite sprite in spriteList)
				{
					if (!cacheSprite.ContainsKey (sprite.name)) cacheSprite [sprite.name] = sprite;
				}
			}
		}
		
		/// <summary>
		/// ログインボーナスの初期化
		/// </summary>
		/// <param name="listContainer">List container.</param>
		/// <param name="boadIndex">Boad index.</param>
		private void InitBonusList(Transform listContainer, int boadIndex)
		{
			// ボーナスを入れるコンテナのプレハブを読み込む
			var bonusContainerPrefab = Resources.Load<GameObject>(PREFAB_BONUS_CONTAINER);
			GameObject obj = null;
			var img = default(Image);
			LoginBonus bonusData;
			IDictionary bonusItemMasterData = null;

			// Creates one container per row of the board, up to ten, as children of listContainer
			// in row order, so child i is slot i.
			for (int index = 0; ((boadIndex * MAX_BONUS) + index < loginBonusMasterList.Count && index < MAX_BONUS); index++)
			{
				bonusData = this.loginBonusMasterList [(boadIndex * MAX_BONUS) + index];
				obj = Instantiate (bonusContainerPrefab);
				obj.transform.SetParent (listContainer);
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localScale = Vector3.one;

				// The container prefab must have children named ImageIcon and ImageReceived.
				img = obj.transform.FindChild (NAME_IMAGE_ICON).GetComponent<Image> ();

				bonusItemMasterData = GetMasterData (bonusData.category, bonusData.itemId);

				//進化形態のグラフィックを優先し、次にgraphics、graphicの順
				if (!CommonUtil.IsEmpty (bonusItemMasterData, KEY_OYAJI_EVOLVE) && cacheSprite.ContainsKey (System.Convert.ToString (bonusItemMasterData [KEY_OYAJI_EVOLVE]))) 
				{
					img.sprite = cacheSprite [System.Convert.ToString (bonusItemMasterData [KEY_OYAJI_EVOLVE])];
				} 
				else 
					if (!CommonUtil.IsEmpty (bonusItemMasterData, KEY_GRAPHICS) && cacheSprite.ContainsKey (System.Convert.ToString (bonusItemMasterData [KEY_GRAPHICS])))
				{
					img.sprite = cacheSprite [System.Convert.ToString (bonusItemMasterData [KEY_GRAPHICS])];
				} 
				else 
					if (!CommonUtil.IsEmpty (bonusItemMasterData, KEY_GRAPHIC) && cacheSprite.ContainsKey (System.Convert.ToString (bonusItemMasterData [KEY_GRAPHIC])))
				{
					img.sprite = cacheSprite [System.Convert.ToString (bonusItemMasterData [KEY_GRAPHIC])];
				} 
				else 
				{
					// A row whose sprite was not cached gets no sprite instead of throwing.
					img.sprite = null;
				}

				// 受け取り済みの表示は最初は隠す
				obj.transform.FindChild (NAME_IMAGE_RECEIVED).gameObject.SetActive (false);
			}
		}


		/// <summary>
		/// 今日の日に使われるボーナスのindexを取る（ただし最大数より大きい数の場合は 使われた回数差った数　）
		/// </summary>
		/// <returns>The today bonus index.</returns>
		private int GetTodayBonusIndex()
		{
			// Slot on the current board, from 0 to 9. Count 13 gives 3 - 1 = 2, and counts 10 and
			// 0 both give 10 - 1 = 9.
			var key = this.loginCount % MAX_BONUS;
			if (key == 0) 
			{
				key = MAX_BONUS;
			}

			return key - 1;
		}

		/// <summary>
		/// スタンプを押すアニメーション
		/// </summary>
		/// <returns>The receive bonus.</returns>
		/// <param name="stampIcon">Stamp icon.</param>
		/// <param name="animationTime">Animation time.</param>
		/// <param name="oneShotTime">One shot time.</param>
		private IEnumerator StampReceiveBonus(Transform stampIcon, float animationTime, float oneShotTime)
		{
			var isPlaySE = false;
			float timer = 0f;
			// rate is 1 / animationTime, so the extra 0.7 of scale shrinks away in about
			// animationTime seconds. PushStamp's 1.6 s with 0.75 plays the stamp sound at about
			// 1.2 s.
			float rate = 1f / animationTime;

			stampIcon.localScale = EXPANSION_STAMP_SIZE;
			Vector2 scale = new Vector2( (EXPANSION_STAMP_SIZE.x - Vector3.one.x) * rate, (EXPANSION_STAMP_SIZE.y - Vector3.one.y) * rate );
			while (true)
			{
				stampIcon.localScale = stampIcon.localScale - new Vector3( scale.x * Time.deltaTime, scale.y * Time.deltaTime, 0f );

				//SE再生(条件 : 一度しか鳴らさない, 何秒間に入ったか)
				if (!isPlaySE && (animationTime * oneShotTime) <= timer) 
				{
					AudioManager.Instance.Play(SE_STAMP, false, 0f, 0f);
					isPlaySE = true;
				}

				//アニメーション終了
				if (stampIcon.localScale.magnitude - Vector3.one.magnitude < 0.01f)
				{
					stampIcon.localScale = Vector3.one;
					break;
				}

				yield return null;
				// timer grows only after each frame's yield, so the first frame counts as time
				// zero.
				timer += Time.deltaTime;
			}
		}


		/// <summary>
		/// ボーナスをゲットする為にスタンプを押す機能。スタンプを押して背景を四角から丸にする
		/// </summary>
		public void PushStamp()
		{
			// Today's slot in the board built by OnTodayBonus; its ImageReceived child is the
			// stamp that is shown and animated.
			Transform stampIcon = bonusListObject.GetChild(GetTodayBonusIndex()).FindChild(NAME_IMAGE_RECEIVED);

			stampIcon.gameObject.SetActive(true);
			StartCoroutine(StampReceiveBonus(stampIcon, STAMP_SPEED * 2f, 0.75f));

		}

		/// <summary>
		/// 選択中のマスターデータ取得
		/// </summary>
		/// <returns>The master data.</returns>
		private IDictionary GetMasterData(int category, int itemId)
		{
			object csv = null;
			// The returned dictionary always exists. Category 6, unknown categories and ids with
			// no matching row all give an empty one.
			IDictionary data = new Dictionary<string, object>();
			switch (category)
			{
			// Categories 0 and 1 have no CSV row and use a fixed name and graphics key.
			case 0: 
				data [KEY_NAME] = "ゴールド";
				data [KEY_GRAPHICS] = "gold";
				break;
			case 1:
				data [KEY_NAME] = "ガーリー";
				data [KEY_GRAPHICS] = "girly";
				break;
			case 3:
				// The other categories look up itemId in the master table loaded by LoadCSV.
				var evolveData = GameDataModule.Find<EvolveMaster>(CSV_EVOLVE_MASTER, element => element.id == itemId);
				csv = evolveData;
				break;
			case 2: 
				var itemData = GameDataModule.Find<ItemMaster>(CSV_ITEM_MASTER, element => element.id == itemId);	//itemMaster.id = itemNo
				csv = itemData;
				break;
			case 4: 
				var interiorData = GameDataModule.Find<InteriorMaster>(CSV_INTERIOR_MASTER, element => element.id == itemId);
				csv = interiorData;
				break;
			case 5:
				var netData = GameDataModule.Find<netMaster>(CSV_NET_MASTER, element => element.id == itemId);
				csv = netData;
				break;
			case 6:
				break;
			case 20:
				var puzzleItemData = GameDataModule.Find<PuzzleItemMaster>(CSV_PUZZLE_ITEM_MASTER, element => element.id == itemId);
				csv = puzzleItemData;
				break;
			case 21:
				var puzzleTickItemData = GameDataModule.Find<PuzzleTicketMaster>(CSV_PUZZLE_TICKET_MASTER, element => element.id == itemId);
				csv = puzzleTickItemData;
				break;
			case 22:
				var puzzleOrbItemData = GameDataModule.Find<PuzzleOrbMaster>(CSV_PUZZLE_ORB_MASTER, element => element.id == itemId);
				csv = puzzleOrbItemData;
				break;
			case 30:
				var oyajiItemData = GameDataModule.Find<OyajiParam>(CSV_OYAJI_MASTER, element => element.id == itemId);
				csv = oyajiItemData;
				break;
			default:
				csv = null;
				break;
			}

			// ログインボーナスに表示させたいデータに値を入れる
			if (csv != null) 
			{
				// Copies every public field of the found row under its field name, so a row with a
				// graphics field fills KEY_GRAPHICS.
				FieldInfo[] fields = csv.GetType().GetFields();
				for (int i = 0; i < fields.Length; ++i) 
				{
					data[fields[i].Name] = fields[i].GetValue(csv);
				}
			}
			return data;
		}


		/// <summary>
		/// 結果画面下ログインボーナスの結果を表示させる(前の画面から移動してきたもの)
		/// </summary>
		/// <param name="receiveBonus">Receive bonus.</param>
		private void CreateResultPopUp(LoginBonus receiveBonus)
		{
			// 汎用OKポップアップ表示
			StringBuilder msg = new StringBuilder();

			// The message is the intro line, the reward's name and the closing line.
			msg.Append (TEXT_RESULT_1);
			msg.Append (receiveBonus.name);
			msg.Append ("\n");
			msg.Append (TEXT_RESULT_2);

			// When the count is a multiple of ten, appends the notice that a new board follows.
			if (loginCount % 10 == 0) 
			{
				msg.Append("\n" + TEXT_RESULT_NEXT_PANEL);
			}
				
			// OnResultOKButton runs when this message's OK is pressed; the message is parented to
			// ui.
			var popup = CommonUtil.Instance.ShowMsgPop(msg.ToString(), 35, false, OnResultOKButton, this.ui);
			// Moves the message to the last sibling so it draws above the board.
			popup.transform.SetAsLastSibling();
			popup.SetActive (true);
			WindowBase.WindowAppearanceAnim(popup, null);
		}

		/// <summary>
		/// ログインボーナスが出ている時にOK押したら →　ログインポップアップ削除
		/// </summary>
		public void OnLoginBonusOKButton()
		{
			// Once the next board has been shown, OK plays the delete animation, which ends by
			// destroying this object.
			if (state == State.BOAD_SCROLL) 
			{
				WindowBase.WindowDeleteAnim(this.gameObject, DestoryLoginBonusPopUp, false);
			} 
			else 
			{
				state = State.RESULT;

				//loginBonus配列は複数ボードによる同じ配列なので　複数ボードの時は計算して行う
				int loginCountKey = loginCount % loginBonusMasterList.Count;					//今日までに受け取った日数

				if (loginCountKey <= 0) 
				{
					loginCountKey = (loginBonusMasterList.Count);
				}

				//結果出す用
				LoginBonus bonus = this.loginBonusMasterList [loginCountKey - 1];

				//結果画面下ログインボーナスの結果を表示させる
				CreateResultPopUp (bonus);
			}
		}


		/// <summary>
		/// OKボタン
		/// </summary>
		public void OnResultOKButton()
		{
			//１０で割り切れる場合はログインボーナス回数　０になるし　ポップアップを消さない
			if(loginCount % MAX_BONUS == 0)
			{
				// A count that is a multiple of ten, 0 included, keeps the popup open and shows
				// the next board.
				state = State.BOAD_SCROLL;
				nextBonusPanel.SetActive (true);

				//ボーナスパネルにあるボードにある、リストを取る
				Transform listContainer = nextBonusPanel.transform.FindChild ("BonusPanel").FindChild ("BonusList");

				// Board after the finished one: count 10 gives 11 / 10 = 1. With 30 rows, count 30
				// gives 3, and since (3 + 1) * 10 > 30 it resets to board 0.
				int tmpIndex = ((loginCount + 1) / MAX_BONUS);

				//（ログインボーナスの最大数と表示ボードにかける数を＋している場合は１表示する場合はリセットする
				if (((tmpIndex + 1) * MAX_BONUS) > loginBonusMasterList.Count) 
				{
					tmpIndex = 0;
				}
				InitBonusList (listContainer, tmpIndex);

				// Configures the one-page scroll view and moves it to page 2.
				onePageScrollView.OnePageScrollViewSetting(2, null, null);
				onePageScrollView.MoveSelectPage(2);
			} 

			else 
			{
				// Stops running stamp coroutines before the close animation destroys the popup.
				StopAllCoroutines ();
				WindowBase.WindowDeleteAnim (this.gameObject, DestoryLoginBonusPopUp, false);
			}
		}

		/// <summary>
		/// 毎日のログインボーナスの確認限定　→　すでに見たスタンプが全て押された状態でログインボーナスポップアップ表示
		/// </summary>
		public void OnTodayBonus()
		{
			// This popup must have a child named BonusPopUp.
			GameObject popup = this.transform.FindChild("BonusPopUp").gameObject;
			popup.SetActive(true);

			//何枚のスタンプを押した状態にするか
			int todayBonusIndex = GetTodayBonusIndex();
			int key = 0;

			//　ログインボーナスリスト数　≧　ログイン回数 → ログイン回数　÷　MAX＿BONUS
			if (loginBonusMasterList.Count >= loginCount) 
			{
				// Same board choice as StartLoginBonus: count 13 gives board 1, and count 10 gives
				// board 0 after the decrement below.
				key = (loginCount / MAX_BONUS);		//何番目のボードか
			}
			else{	
				//　ログイン回数　＞　ログインボーナスリスト数 → （ログイン回数　→　リストboard数分を引き算した結果）÷　MAX＿BONUSになる
				key = ((loginCount - loginBonusMasterList.Count) / MAX_BONUS); 
			}

			//MAX_BONUSで割り切れる場合は、ボードの最後のスタンプなので一つ前のボードにする
			if (loginCount != 0 && loginCount % MAX_BONUS == 0) 
			{
				key--;
			}

			//ここにおいて処理を行わないと押したスタンプの数だけ表記出来なかった
			InitBonusList (bonusListObject, key);

			//スタンプ保持用変数
			Transform stampIcon = null;

			//今日より前のスタンプは押した状態になるようにする
			for (int loop = 0; loop < todayBonusIndex; loop++) 
			{
				// Stamps are found by child index, so bonusListObject must hold only the
				// containers that InitBonusList has just added.
				stampIcon = bonusListObject.GetChild(loop).FindChild(NAME_IMAGE_RECEIVED);
				stampIcon.gameObject.SetActive(true);
			}
			// PushStamp runs as the appearance callback and stamps today's slot after the earlier
			// ones are shown.
			WindowBase.WindowAppearanceAnim(popup, PushStamp);

		}


		/// <summary>
		/// ログインスタンプパネル削除 + PopUP削除
		/// </summary>
		public void DestoryLoginBonusPopUp()
		{
			//デストロイ
			Destroy(this.gameObject);
		}


		public void EffectUpdate(EffectImage effect)
		{
			// Moves the image 1% of the way toward unit scale on each call while its scale's
			// length is more than 0.1 short of the length of (1,1,1).
			if (Vector3.one.magnitude - effect.transform.localScale.magnitude > 0.1f)
			{
				effect.transform.localScale = Vector3.Lerp(effect.transform.localScale, Vector3.one, 0.01f);
			}

			Vector3 add = new Vector3(30, 0, 0);
			if (Mathf.Abs(angle) < 0.01f) return;

			if (sumAngle > 360) sumAngle += 360 * angle / Mathf.Abs(angle);
			sumAngle += angle * Time.deltaTime;
			// Turns by angle degrees per second about the z axis and places the image 30 units
			// from its parent's origin along that turned direction, so it circles at radius 30.
			effect.transform.localRotation = Quaternion.AngleAxis(sumAngle, Vector3.forward);
			effect.transform.localPosition = effect.transform.localRotation * add;
		}
		public void OyajiUpdate(EffectImage oyaji)
		{
			// Eases 10% of the way on each call toward targetPosition, scaled by the figure's own
			// scale.
			oyaji.transform.localPosition = Vector3.Lerp(oyaji.transform.localPosition, new Vector3 (targetPosition.x * oyaji.transform.localScale.x,
				targetPosition.y * oyaji.transform.localScale.y, 0), 0.1f);
		}
	}
}
