/*
 * Runs a 6×6 match-three puzzle round as a single Unity UI behaviour: it loads masters, asks the
 * server for orb scores and sprite files, plays an intro, then handles drag-to-swap input, match
 * detection, scoring, combos, fever, items, a countdown and the hand-off to the result scene.
 * Board state is shared through parallel arrays of cell objects and their OrbStatus, sized six
 * columns by seven rows, the seventh row being where new orbs appear before falling. Cleared orbs
 * are parked in a queue and reused by BlockGeneration instead of being destroyed. `_stopFlg` gates
 * input and is raised by every whole-board phase (intro, reshuffle, time-up); deletions that start
 * while it is up and time remains are abandoned.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using ApiAccess;
using Common.DataAccess;
using Common;

namespace Scene
{
    /// <summary>
    /// Receives pointer events from the UI event system, so it must sit on an object with a
    /// raycast-target graphic covering the board.
    /// </summary>
    public class PuzzleManager : MonoBehaviour,IPointerDownHandler,IPointerUpHandler,IDragHandler,IBeginDragHandler,IEndDragHandler
	{
        /// <summary>
        /// Board width and height in cells; the state arrays add one extra row above it.
        /// </summary>
        private const int CELL_NUMBER = 6;
		/// <summary>
		/// Edge length of one cell in the orb parent's local units; 6 × 180 = 1080 is the board
		/// size used by the slide-in in OrbFallProcess.
		/// </summary>
		private const float ORB_SIZE = 180f;
		/// <summary>
		/// Round length in seconds, and also the divisor for the fever gauge in DestroyBlock, so 60
		/// cleared cells fill it.
		/// </summary>
		private const float BASE_TIME = 60f;
        /// <summary>
        /// Number of orb kinds; RandOrb draws 0..4 and the digit ends up in the orb's name.
        /// </summary>
        private const int ICON = 5;
        /// <summary>
        /// Fever count set when the Drink item fills the gauge at once.
        /// </summary>
        private const int FEVER_NUM = 60;
        /// <summary>
        /// Upper bound for the item roll in BlockGeneration: Random.Range(0, 50) yields 0..49 and
        /// only 49 makes an item, a 1-in-50 chance.
        /// </summary>
        private const int ITEMS_POP_RATE = 50;
		/// <summary>
		/// Name prefixes that the code parses: "Orb" plus a digit indexes `_orbData`, and cells
		/// named "Item…" are treated as the mop item.
		/// </summary>
		private const string ORB_NAME = "Orb";
		private const string ITEM_NAME = "Item";
		private const string CSV_KEY_PUZZLE_ORB_MASTER = "Puzzle_OrbMaster";
		private const string SE_OK = "SE_ok_button";
		private const string SE_CANCEL = "SE_cancel";
		private const string SE_VOICE_YOI = "SE_puzzle_voice_yoi";
		private const string SE_VOICE_START = "SE_puzzle_voice_start";
		private const string SE_FINISH = "SE_puzzle_finish";
		private const string SE_VOICE_FINISH = "SE_puzzle_voice_finish";
		private const string SE_ITEM = "SE_puzzle_item";
		private const string SE_BUBBLE = "SE_puzzle_orb_bubble";
		private const string SE_FEVER = "SE_puzzle_fever";
		private const string SE_VOICE_05 = "SE_puzzle_oh";
		private const string SE_VOICE_10 = "SE_puzzle_good";
		private const string SE_VOICE_20 = "SE_puzzle_excellent";
		private const string SE_VOICE_30 = "SE_puzzle_marvelous";
		private const string SE_VOICE_SUGOI = "SE_puzzle_sugoisugoi";
		private const string SE_VOICE_COUNTDOWN1 = "SE_puzzle_voice_countdown1";
		private const string SE_VOICE_COUNTDOWN2 = "SE_puzzle_voice_countdown2";
		private const string SE_VOICE_COUNTDOWN3 = "SE_puzzle_voice_countdown3";

		[Serializable]
		private class PuzzlePrefab
		{
			/// <summary>
			/// Template instantiated for each new cell; `aura` is added as its child and `bubble`
			/// is the particle effect placed behind each cell.
			/// </summary>
			public GameObject orb;
			public GameObject aura;
			public GameObject bubble;
		}

		[Serializable]
		private class Character
		{
			public Image[] ready;
			public Image[] start;
			public Image[] fever;
			public Image[] timeUp;
			public Image[] combo;
		}

		[Serializable]
		private class BackGroundSeparate
		{
			public Image top;
			public Image center;
			public Image under;
		}

		[Serializable]
		private class Parents
		{
			public GameObject orb;
			public GameObject bubble;
		}

		[Serializable]
		private class ItemImage
		{
			public Image itemParent;
			public Image item;
			/// <summary>
			/// Null when the slot is empty; copied from the static `_selectItem` in Start.
			/// </summary>
			public Items? id;
		}

		[Serializable]
		private class GameInfo
		{
			public GameObject pause;
			/// <summary>
			/// Three digit images, hundreds first; the same layout is used for `combo`.
			/// </summary>
			public Image[] time;
			public Image[] combo;
			public Image feverGage;
			public Text score;
		}

		[SerializeField]
		private Common.PuzzleTutorialPopManager _tutorialPop;
		[SerializeField]
		private List<Common.PuzzleTutorialPopManager.PUZZLE_TUTORIAL> _tutorialData = new List<Common.PuzzleTutorialPopManager.PUZZLE_TUTORIAL>();
		[SerializeField]
		private PuzzlePrefab _prefab = new PuzzlePrefab();
		[SerializeField]
		private Character _char = new Character();
		[SerializeField]
		private BackGroundSeparate _backGround = new BackGroundSeparate();
		[SerializeField]
		private Parents _parents = new Parents();
		/// <summary>
		/// Exactly two item slots; index 0 is driven by UseItem1Button and index 1 by
		/// UseItem2Button.
		/// </summary>
		[SerializeField]
		private ItemImage[] _items = new ItemImage[2];
		[SerializeField]
		private GameInfo _gameInfo = new GameInfo();
		/// <summary>
		/// Four frames shown in order while a cell is cleared; indices 0..3 are read by
		/// DestroyBlockMotion and PuzzleDeleteProcess.
		/// </summary>
		[SerializeField]
		private Sprite[] _effectImg;
		[SerializeField]
		private GameObject _resultBtn;

        /// <summary>
        /// Cells cleared outside fever since the last fever ended; reset to 0 when FeverTime
        /// finishes.
        /// </summary>
        private int _feverCount = 0;
		/// <summary>
		/// True while FeverTime is running; doubles score and stops `_feverCount` from growing.
		/// </summary>
		private bool _feverFlg = false;
		/// <summary>
		/// True while the Timer item has the countdown stopped; fever draining and combo reset both
		/// wait on it.
		/// </summary>
		private bool _timeStopFlg = false;
		/// <summary>
		/// Set while the first-time tutorial is showing; SetInitial polls it each frame.
		/// </summary>
		private bool _isTutorial = false;
		/// <summary>
		/// Blocks input, item buttons and hints, and makes pending cell deletions abandon
		/// themselves when time still remains.
		/// </summary>
		private bool _stopFlg = false;
		/// <summary>
		/// True while the MagnifyingGlass item is active, so FallPzl keeps re-running Hints(true)
		/// after each fall.
		/// </summary>
		private bool _hintsCnt = false;
		private int _score = 0;
		private int _combo = 0;
		private int _maxCombo = 0;
		/// <summary>
		/// Per-cell state, indexed [column, row]; row 6 is the spawn row above the visible board.
		/// </summary>
		private OrbStatus[,] _orbPrmAry = new OrbStatus[CELL_NUMBER, CELL_NUMBER + 1];
		/// <summary>
		/// Particle objects behind each cell, created once by OrbFallProcess and kept for the whole
		/// round.
		/// </summary>
		private GameObject[,] _bubbleAry = new GameObject[CELL_NUMBER, CELL_NUMBER + 1];
		/// <summary>
		/// Orb objects per cell; a null entry means the cell is empty while its column is settling.
		/// </summary>
		private orbObj[,] _orbAry2 = new orbObj[CELL_NUMBER, CELL_NUMBER + 1];
		/// <summary>
		/// Cell pressed by OnPointerDown; a fresh `pos` (both -1) means nothing is selected, which
		/// every bounds check rejects.
		/// </summary>
		private pos _swapSourcePos = new pos();
		/// <summary>
		/// Digit sprites: 0..9 are combo digits, 10..19 are time digits.
		/// </summary>
		private Sprite[] _numImg = new Sprite[20];
		private Dictionary<string, Sprite> _imagePool = new Dictionary<string, Sprite>();
		private Dictionary<string, Sprite> _orbImgPool = new Dictionary<string, Sprite>();
		private Dictionary<string, Sprite> _itemImgPool = new Dictionary<string, Sprite>();
		/// <summary>
		/// Per-orb score indexed by the server's orb_id, which is also the digit in an orb's name.
		/// </summary>
		private ORB_DATA[] _orbData = new ORB_DATA[ICON];
		/// <summary>
		/// Orb sprites in the order the server listed them, so entry n is drawn for "Orb" + n.
		/// </summary>
		private Sprite[] _orbImg = new Sprite[ICON];
		private float _time = BASE_TIME;
		/// <summary>
		/// Pool of cleared orbObj instances waiting to be reused by BlockGeneration.
		/// </summary>
		private Queue<orbObj> _delOrb = new Queue<orbObj>();
		/// <summary>
		/// Single argument object reused for every FallPzl start; FallPzl copies its fields into
		/// locals before its first yield, so overwriting it afterwards does not disturb a running
		/// fall.
		/// </summary>
		private DelorbPos _delOrbPos = new DelorbPos();
		private List<PuzzleOrbMaster> _puzzleOrbMastLst = new List<PuzzleOrbMaster>();
		private List<PuzzleItemMaster> _puzzleItemLst = new List<PuzzleItemMaster>();
		private Sprite _mopImg;
		/// <summary>
		/// When an entry is true RandOrb shows a tinted aura on that orb kind.
		/// </summary>
		private bool[] _auraFlg = new bool[ICON];
		/// <summary>
		/// Kept so stopTime can stop the countdown and later resume the same iterator where it left
		/// off instead of restarting from 60.
		/// </summary>
		private IEnumerator coroutineTimeMethod;
        private bool _isErrorFlg;

		#region プロパティ
        private static PuzzleManager _mInstance = null;
		/// <summary>
		/// Lazily looked up on the scene object named "UI"; cleared in OnDestroy so the next scene
		/// finds its own instance.
		/// </summary>
		public static PuzzleManager Instance
		{
			get
			{
				if(_mInstance == null)
				{
					_mInstance = GameObject.Find("UI").GetComponent<PuzzleManager>();
				}

				return _mInstance;
			}
        }

		/// <summary>
		/// Set before this scene loads to choose the two items; each slot is null when no item was
		/// picked.
		/// </summary>
		public static Items? []_selectItem = new Items?[2];
		/// <summary>
		/// Sent to the server as "type" with the start request.
		/// </summary>
		public static int _gamePlayType = 0;
		#endregion

		// Use this for initialization
		void Awake()
		{
			// Shows the loading screen until SetInitial hides it once the server data and sprites
			// are in.
			FadeBase.Instance.LoadingOn = true;	//ローディング画面
		}

		// Use this for initialization
		void Start ()
		{
			//最初に破棄処理の登録
			FadeBase.Instance.SetBeforeTransitionAction(() => Destoracter());

            //進化条件マスタを読み込み
            Common.DataAccess.GameDataModule.LoadData<Common.DataAccess.EvolveMaster>(Common.CommonConst.MASTER_RES_DATA[16]);
            // oyaji parameter
            Common.DataAccess.GameDataModule.LoadData<Common.DataAccess.OyajiParam>(Common.CommonConst.MASTER_RES_DATA[6]);

            // Moves the background under this object's parent and makes it the first sibling so it
            // renders behind the board.
            var objectbackground = GameObject.Find("BackGround").transform;
            objectbackground.SetParent(transform.parent);
            objectbackground.SetAsFirstSibling();

			//Csv読み込み
			GameDataModule.LoadData<PuzzleOrbMaster>(CSV_KEY_PUZZLE_ORB_MASTER);
			// Master rows used to resolve server orb ids in SetInitialScore.
			_puzzleOrbMastLst = GameDataModule.GetData<PuzzleOrbMaster>(CSV_KEY_PUZZLE_ORB_MASTER);

			// Empty slots get a zero fill so their frame looks drained from the start.
			_items[0].id = _selectItem[0];
			_items[1].id = _selectItem[1];
			if(!_selectItem[0].HasValue)
			{
				_items[0].itemParent.transform.GetComponent<Image>().fillAmount = 0f;
			}
			if(!_selectItem[1].HasValue)
			{
				_items[1].itemParent.transform.GetComponent<Image>().fillAmount = 0f;
			}
			// Item ids go as their enum value, with -1 for an empty slot.
			var req = new Dictionary<string, object>()
			{
				{"user_id",PlayerPrefs.GetString("user_id")},
				{"item_id1",_items[0].id.HasValue?(int)_items[0].id.Value:-1},
				{"item_id2",_items[1].id.HasValue?(int)_items[1].id.Value:-1}
				,{"type",_gamePlayType}
			};

			// SetInitialScore runs as the response callback; the rest of the setup only continues
			// from there.
			var request = new ApiRequest(ApiConfig.PUZZLE_MAINGAME,req,SetInitialScore);
			ApiModule.ModuleInstance.AccessStart(request);
		}

		/// <summary>
		/// Builds the sprite pools and orb score table from the server response, then hands off to
		/// SetInitial once the item sprites arrive.
		/// </summary>
		private IEnumerator SetInitialScore(IDictionary receiveData)
		{
			// 背景画像(BackTop0..3, BackCenter0..2, BackUnder0..2)
			yield return StartCoroutine(new LoadAssetBundle().LoadSetSingleSprite(CommonConst.ASSET_BUNDLE_NAMES["PUZZLE_IMAGE"], null, (sprites) =>
			{
				foreach(var sprite in sprites)
				{
					_imagePool[sprite.name] = sprite;
				}
			}));

			IList numArray = new List<string>();

			// Each server row becomes `_orbData[orb_id]`; an orb_id outside 0..4 would overrun the
			// five-entry array.
			foreach(IDictionary data in (IList)receiveData["items"])
			{
				// The master lookup only supplies the id stored back; the score comes from the
				// server row.
				var orbData = _puzzleOrbMastLst.Find(local => local.id == Convert.ToInt32(data["orb_id"]));
				_orbData[Convert.ToInt32(data["orb_id"])] = new ORB_DATA()
				{
					orbId = orbData.id,
					score = Convert.ToInt32(data["score"])
				};
			}

			// Resource paths are built from the file names the server returns.
			foreach(IDictionary data in (IList)receiveData["orb_files"])
			{
				numArray.Add("Image/Minigame/Puzzle/Icon/" + data["file_name"]);
			}

			// The name pool skips nulls and duplicates, but `_orbImg` takes every returned entry
			// in order, so the list order decides which sprite each orb digit gets.
			ResourceManager.Instance.GetSpriteListFromResources((List<string>)numArray,(sprites) =>
			{
				int arryNum = 0;

				foreach(var sprite in sprites)
				{
					if(sprite != null)
					{
						if(!_orbImgPool.ContainsKey(sprite.name))
						{
							_orbImgPool.Add(sprite.name,sprite);
						}
					}
				}

				foreach(var sprite in sprites)
				{
					_orbImg[arryNum] = sprite;
					arryNum++;
				}
			});

			numArray = new List<string>();
			foreach(IDictionary data in (IList)receiveData["item_files"])
			{
				numArray.Add("Image/Minigame/Puzzle/Icon/" + data["file_name"]);
			}

			// Item sprite list: entry 0 is used for the mop cell, entries 1 and 2 fill the two
			// slot images.
			ResourceManager.Instance.GetSpriteListFromResources((List<string>)numArray,(sprites) =>
			{
				foreach(var sprite in sprites)
				{
					if(sprite != null)
					{
						if(!_itemImgPool.ContainsKey(sprite.name))
						{
							_itemImgPool.Add(sprite.name,sprite);
						}
					}
				}

				// Assumes at least one sprite came back; the loop then only fills as many slots as
				// extra sprites were returned.
				_mopImg = sprites[0];
				for(int i = 1;i < sprites.Count;i++)
				{
					_items[i - 1].item.gameObject.SetActive(true);
					_items[i - 1].item.sprite = sprites[i];
				}

				// Setup continues only after the item sprites arrive, so the mop sprite is set
				// before any cell is generated.
				StartCoroutine(SetInitial());
			});
			yield break;
		}

		/// <summary>
		/// Finishes setup: resets the HUD, handles the error case, waits for the tutorial when due,
		/// plays the intro, then starts the countdown, combo bobbing and the first hint timer
		/// before opening input.
		/// </summary>
		private IEnumerator SetInitial()
		{
			FadeBase.Instance.LoadingOn = false;
			// Keeps input closed until the intro has played; it is lowered at the end of this
			// coroutine.
			_stopFlg = true;
			setTimeScoreFever();

			// On error the round never starts; confirming the popup sends the player to the orb
			// set scene.
			if(_isErrorFlg)
			{
                FadeBase.Instance.LoadingOn = false;

                CommonUtil.Instance.ShowMinigamePop(MsgConst.CAUTION_MSG[401], "オーブセットエラー",35,false,()=>
                {
                    PlayerPrefs.SetInt("next_scene",(int)BaseBtnController.SCENES.ORB_SET);
					PlayerPrefs.Save();

					FadeBase.Instance.FadeInLoadLevel(CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.ORB_SET], 1.0f);
					FadeBase.Instance.FadeMake();
				},null, null, null);
				yield break;
			}

			// Tutorial shows only when the saved stage is exactly 3; closing it stores 4 so it is
			// not shown again.
			_isTutorial = PlayerPrefs.GetInt("puzzle_tutorial") == 3 ? true : false;

			if(_isTutorial)
			{
				_tutorialPop.PuzzleTutorialInit(_tutorialData, () =>
				{
					PlayerPrefs.SetInt("puzzle_tutorial",4);
					_isTutorial = false;
				});

				while(_isTutorial) yield return null;
			}

			// The intro also starts the first board fill, so orbs slide in while the start graphic
			// animates.
			yield return StartCoroutine(StartCaraAnime());

			// The iterator is stored before starting so stopTime can pause and resume this exact
			// countdown.
			coroutineTimeMethod = TimeDecrement();
			StartCoroutine(coroutineTimeMethod);
			StartCoroutine(ComboAnime(_gameInfo.combo[0].transform.parent.parent));
			StartCoroutine(HintsCheck());
			_stopFlg = false;
		}
		#region 初期化
		/// <summary>
		/// Resets the HUD for a new round: time digits, hidden combo, a zeroed score and an empty
		/// fever gauge.
		/// </summary>
		private void setTimeScoreFever()
		{
			// Hides leading time digits by the text length of `_time`; with the default 60 the
			// text is "60", length 2, so only the hundreds digit is hidden.
			switch(_time.ToString().Length)
			{
			case 1:
				_gameInfo.time[0].gameObject.SetActive(false);
				_gameInfo.time[1].gameObject.SetActive(false);
				break;
			case 2:
				_gameInfo.time[0].gameObject.SetActive(false);
				_gameInfo.time[1].gameObject.SetActive(true);
				break;
			case 3:
				_gameInfo.time[0].gameObject.SetActive(true);
				_gameInfo.time[1].gameObject.SetActive(true);
				break;
			}
			// Zero-pads to three digits, e.g. 60 becomes "060", and each character selects sprite
			// 10 + digit.
			string TimeZeroPadding = string.Format("{0:D3}",(int)_time);
			for(int cnt = 0;cnt < 3;cnt++)
			{
				_gameInfo.time[cnt].sprite = _numImg[10 + Convert.ToInt32(TimeZeroPadding.Substring(cnt,1))];
				_gameInfo.combo[cnt].gameObject.SetActive(false);
			}
			// Hides the whole combo panel, three parents up from the first digit.
			_gameInfo.combo[0].transform.parent.parent.parent.gameObject.SetActive(false);
			_gameInfo.score.text = string.Format("{0:D10}",0);
			_gameInfo.feverGage.fillAmount = 0f;
        }
        #endregion

		#region 各演出
		/* ゲーム開始アニメ */
		private IEnumerator StartCaraAnime()
		{
			// Drops the ready letters in one after another 0.08 s apart; `_char.ready` needs at
			// least CELL_NUMBER entries.
			for(int cnt = 0;cnt < CELL_NUMBER;cnt++)
			{
				StartCoroutine(StartCara(_char.ready[cnt].gameObject));
				yield return new WaitForSeconds(0.08f);
				
			}

            AudioManager.Instance.Play(SE_VOICE_YOI);

			// Spins the ready group about its vertical axis: 55 steps of 20° is 1100° in about
			// 0.55 s or more.
			for(int cnt = 0;cnt < 55;cnt++)
			{
				_char.ready[0].transform.parent.GetComponent<Transform>().eulerAngles = new Vector2(0f,cnt * 20f);
				yield return new WaitForSeconds(0.01f);
			}

			for(int cnt = 0;cnt < CELL_NUMBER;cnt++)
			{
				_char.ready[cnt].gameObject.SetActive(false);
			}
			_char.start[0].transform.parent.gameObject.SetActive(true);

            AudioManager.Instance.Play(SE_VOICE_START);

			// Start graphic grows from 0.5 to 1.0 (+0.1 × 5), overshoots to 1.75 (+0.15 × 5) and
			// settles back to 1.0; the y scale follows the x scale.
			_char.start[0].transform.parent.localScale = new Vector2(0.5f,0.5f);

			// Started without waiting, so the board fill runs alongside the start graphic.
			StartCoroutine(OrbFallProcess());
			//スケール演出
			for(int cnt = 0;cnt < 5;cnt++)
			{
				yield return new WaitForSeconds(0.01f);
				_char.start[0].transform.parent.localScale = new Vector2(_char.start[0].transform.parent.localScale.x + 0.1f,_char.start[0].transform.parent.localScale.x + 0.1f);
			}
			for(int cnt = 0;cnt < 5;cnt++)
			{
				yield return new WaitForSeconds(0.01f);
				_char.start[0].transform.parent.localScale = new Vector2(_char.start[0].transform.parent.localScale.x + 0.15f,_char.start[0].transform.parent.localScale.x + 0.15f);
			}
			for(int cnt = 0;cnt < 5;cnt++)
			{
				yield return new WaitForSeconds(0.01f);
				_char.start[0].transform.parent.localScale = new Vector2(_char.start[0].transform.parent.localScale.x - 0.15f,_char.start[0].transform.parent.localScale.x - 0.15f);
			}

			// Holds the start graphic briefly before hiding its whole group.
			yield return new WaitForSeconds(0.6f);

			_char.start[0].transform.parent.parent.gameObject.SetActive(false);
		}

		/// <summary>
		/// Drops one letter with an accelerating then easing step: 5×2 + 5×5 + 5×10 + (3+2+1) = 91
		/// units down in total.
		/// </summary>
		private IEnumerator StartCara(GameObject Cara)
		{
			Cara.SetActive(true);
			for(int cnt = 0;cnt < 5;cnt++)
			{
				yield return new WaitForSeconds(0.01f);
				Cara.transform.localPosition = new Vector2(Cara.transform.localPosition.x,Cara.transform.localPosition.y - 2f);
			}
			for(int cnt = 0;cnt < 5;cnt++)
			{
				yield return new WaitForSeconds(0.01f);
				Cara.transform.localPosition = new Vector2(Cara.transform.localPosition.x,Cara.transform.localPosition.y - 5f);
			}
			for(int cnt = 0;cnt < 5;cnt++)
			{
				yield return new WaitForSeconds(0.01f);
				Cara.transform.localPosition = new Vector2(Cara.transform.localPosition.x,Cara.transform.localPosition.y - 10f);
			}
			for(int cnt = 3;cnt > 0;cnt--)
			{
				yield return new WaitForSeconds(0.01f);
				Cara.transform.localPosition = new Vector2(Cara.transform.localPosition.x,Cara.transform.localPosition.y - cnt);
			}
        }
        #endregion

		#region オーブコントロール
		/// <summary>
		/// Records the pressed cell as the swap source when it is inside the board and idle; the
		/// swap itself happens in OnDrag.
		/// </summary>
		public void OnPointerDown(PointerEventData eventData)
		{
			if(_stopFlg)
			{
				return;
			}

			// Local point is measured from the orb parent, whose origin is the board's lower-left
			// corner, so cell = coordinate / 180.
			Vector2 _pointPos = GetLocalPosition(_parents.orb,eventData.position);
			pos nowPos = GetArrayPosition(_pointPos);
			// The explicit negative checks are needed because truncation maps -50 to column 0; the
			// Abs test accepts only indexes 0..5, since 6 gives |6 - 2.5| = 3.5.
			if(_pointPos.x < 0f
				|| _pointPos.y < 0f
				|| Math.Abs(nowPos._xPos - 3f + 0.5f) > 3f 
				|| Math.Abs(nowPos._yPos - 3f + 0.5f) > 3f
				|| _orbPrmAry[nowPos._xPos,nowPos._yPos] != OrbStatus.Nomal)
			{
				return;
			}
			_swapSourcePos = nowPos;
		}
		
		/// <summary>
		/// A press and release on the same idle item cell uses it as a mop; any release clears the
		/// swap source.
		/// </summary>
		public void OnPointerUp(PointerEventData eventData)
		{
			if(_stopFlg)
			{
				return;
			}
			
			// Bails out when no valid source was pressed, including the default -1 which gives
			// |−3.5| > 3.
			if(Math.Abs(_swapSourcePos._xPos - 3f + 0.5f) > 3f 
				|| Math.Abs(_swapSourcePos._yPos - 3f + 0.5f) > 3f
				|| _orbAry2[_swapSourcePos._xPos,_swapSourcePos._yPos] == null)
			{
				return;
			}
			
			Vector2 _pointPos = GetLocalPosition(_parents.orb,eventData.position);
			pos nowPos = GetArrayPosition(_pointPos);
			if(_swapSourcePos._xPos == nowPos._xPos 
				&& _swapSourcePos._yPos == nowPos._yPos 
				&& _orbPrmAry[_swapSourcePos._xPos,_swapSourcePos._yPos] == OrbStatus.Nomal
				&& _orbAry2[_swapSourcePos._xPos,_swapSourcePos._yPos].orb.name.StartsWith(ITEM_NAME))
			{
				//モップ
				UseItems(Items.Mop,_swapSourcePos._xPos,_swapSourcePos._yPos,1);
			}
			// Clears the selection so a later drag without a new press does nothing.
			_swapSourcePos = new pos();
		}
		
		/// <summary>
		/// Swaps the pressed orb with its neighbour once the pointer leaves half a cell (90 units)
		/// from the orb's centre.
		/// </summary>
		public void OnDrag(PointerEventData eventData)
		{
			if(_stopFlg)
			{
				return;
			}
			
			if(Math.Abs(_swapSourcePos._xPos - 3f + 0.5f)  > 3f
				|| Math.Abs(_swapSourcePos._yPos - 3f + 0.5f) > 3f
				|| _orbAry2[_swapSourcePos._xPos,_swapSourcePos._yPos] == null)
			{
				return;
			}
			
			// Position is measured from the pressed orb itself, so the 90-unit threshold is half
			// of ORB_SIZE.
			var local = GetLocalPosition(_orbAry2[_swapSourcePos._xPos,_swapSourcePos._yPos].orb,eventData.position);
			if(Math.Abs(local.x) > 90f || Math.Abs(local.y) > 90f)
			{
				pos target = new pos();
				// Horizontal movement wins when both axes pass 90, so a diagonal drag becomes a
				// left or right swap.
				if(Math.Abs(local.x) > 90f)
				{
					target._xPos = _swapSourcePos._xPos + (local.x > 0 ? 1 : -1);
					target._yPos = _swapSourcePos._yPos;
				}
				else
				{
					target._xPos = _swapSourcePos._xPos;
					target._yPos = _swapSourcePos._yPos + (local.y > 0 ? 1 : -1);
				}
				
				if(Math.Abs(target._xPos - 3f + 0.5f) > 3f
					|| Math.Abs(target._yPos - 3f + 0.5f) > 3f
					|| _orbAry2[target._xPos,target._yPos] == null)
				{
					return;
				}
				// BlockMove itself rejects the swap if either cell is no longer idle.
				StartCoroutine(BlockMove(target,_swapSourcePos));
				
				// Cleared so one drag produces at most one swap; the player must press again for
				// another.
				_swapSourcePos = new pos();
			}
		}
		
		/// <summary>
		/// Required by the drag interfaces; all drag handling happens in OnDrag.
		/// </summary>
		public void OnBeginDrag(PointerEventData eventData)
		{
		}
		
		public void OnEndDrag(PointerEventData eventData)
		{
		}
        #endregion

		#region インゲームアクション
		/// <summary>
		/// Clears every hint highlight and, when asked, flashes one orb that can complete a line
		/// with a single swap; scanning stops at the first pattern found.
		/// </summary>
		private void Hints(bool HintsFlg)
        {
			// Works because HintsColor is only ever started by name; a coroutine started by
			// reference could not be stopped this way.
			StopCoroutine("HintsColor");
			for(int i = 0; i < CELL_NUMBER; i++)
			{
				for(int j = 0; j <= CELL_NUMBER; j++)
				{
					if(_orbAry2[i,j] != null)
					{
						_orbAry2[i,j].orb.transform.GetComponent<Image>().color = CommonConst.ColorCodes.white;
					}
				}
			}

			// With false this only clears highlights, which FallPzl relies on when no hint item is
			// active.
			if(!HintsFlg)
            {
				return;
            }

            // Each pattern pairs the current cell with one same-kind cell and looks for a third
            // that a single swap would line up; the flashed orb is the one to move, e.g. (x,y),
            // (x+1,y) and (x+3,y) flash the orb at x+3.
            for(int x = 0; x < CELL_NUMBER; x++)
            {
				for(int y = 0; y < CELL_NUMBER; y++)
				{
					if(_orbAry2[x,y] == null || _orbPrmAry[x,y] != OrbStatus.Nomal || _orbAry2[x,y].orb.name.StartsWith(ITEM_NAME))
					{
						continue;
					}
					if(IsConnect(x,y,x + 1,y - 1))
					{
						if(IsConnect(x,y,x + 2,y - 1))
						{
							StartCoroutine("HintsColor",_orbAry2[x,y].orb);
							return;
						}
						else if(IsConnect(x,y,x + 2,y))
						{
							StartCoroutine("HintsColor",_orbAry2[x + 1,y - 1].orb);
							return;
						}
						else if(IsConnect(x,y,x,y + 1))
						{
							StartCoroutine("HintsColor",_orbAry2[x + 1,y - 1].orb);
							return;
						}
						else if(IsConnect(x,y,x + 1,y + 1))
						{
							StartCoroutine("HintsColor",_orbAry2[x,y].orb);
							return;
						}
					}

					if(IsConnect(x,y,x + 1,y))
					{
						if(IsConnect(x,y,x + 2,y + 1))
						{
							StartCoroutine("HintsColor",_orbAry2[x + 2,y + 1].orb);
							return;
						}
						else if(IsConnect(x,y,x + 2,y - 1))
						{
							StartCoroutine("HintsColor",_orbAry2[x + 2,y - 1].orb);
							return;
						}
						else if(IsConnect(x,y,x + 3,y))
						{
							StartCoroutine("HintsColor",_orbAry2[x + 3,y].orb);
							return;
						}
					}

					if(IsConnect(x,y,x + 1,y + 1))
					{
						if(IsConnect(x,y,x + 2,y))
						{
							StartCoroutine("HintsColor",_orbAry2[x + 1,y + 1].orb);
							return;
						}
						else if(IsConnect(x,y,x + 2,y + 1))
						{
							StartCoroutine("HintsColor",_orbAry2[x,y].orb);
							return;
						}
						else if(IsConnect(x,y,x + 1,y + 2))
						{
							StartCoroutine("HintsColor",_orbAry2[x,y].orb);
							return;
						}
						else if(IsConnect(x,y,x,y + 2))
						{
							StartCoroutine("HintsColor",_orbAry2[x + 1,y + 1].orb);
							return;
						}
					}

					if(IsConnect(x,y,x,y + 1))
					{
						if(IsConnect(x,y,x + 1,y + 2))
						{
							StartCoroutine("HintsColor",_orbAry2[x + 1,y + 2].orb);
							return;
						}
						else if(IsConnect(x,y,x - 1,y + 2))
						{
							StartCoroutine("HintsColor",_orbAry2[x - 1,y + 2].orb);
							return;
						}
						else if(IsConnect(x,y,x,y + 3))
						{
							StartCoroutine("HintsColor",_orbAry2[x,y + 3].orb);
							return;
						}
					}

					// Split lines: two orbs with a gap between them and a third beyond it in the
					// same row or column.
					if(IsConnect(x,y,x + 3,y) && IsConnect(x,y,x + 2,y))
					{
						StartCoroutine("HintsColor",_orbAry2[x,y].orb);
						return;
					}

					if(IsConnect(x,y,x,y + 3) && IsConnect(x,y,x,y + 2))
					{
						StartCoroutine("HintsColor",_orbAry2[x,y].orb);
						return;
					}
				}
            }
		}

		/// <summary>
		/// Shows a hint if the score has not changed for 3 seconds and input is open; restarted by
		/// every combo, so each check compares against its own snapshot.
		/// </summary>
		private IEnumerator HintsCheck()
		{
			int beforeScore = _score;
			yield return new WaitForSeconds(3f);
			if(beforeScore == _score && !_stopFlg)
			{
				Hints(true);
			}
		}

		/// <summary>
		/// Blinks the target dark gray and white every 0.3 s until Hints stops it by name or the
		/// target compares equal to null.
		/// </summary>
		IEnumerator HintsColor(GameObject Target)
		{
			while(Target != null)
			{
				//Targetの色を設定
				Target.transform.GetComponent<Image>().color = CommonConst.ColorCodes.darkGray;
				yield return new WaitForSeconds(0.3f);
				if(Target != null)
				{
					Target.transform.GetComponent<Image>().color = CommonConst.ColorCodes.white;
					yield return new WaitForSeconds(0.3f);
				}
			}
		}

		/// <summary>
		/// Counts one more match in the running combo, records the best, plays a voice line and
		/// redraws the combo digits; also restarts the reset and hint timers.
		/// </summary>
		private void Comboing()
		{
			_combo += 1;
			if(_maxCombo < _combo)
            {
				_maxCombo = _combo;
			}
			_gameInfo.combo[0].transform.parent.parent.parent.gameObject.SetActive(true);
			_gameInfo.combo[2].gameObject.SetActive(true);
			// Voice lines at 1, 10, 20 and 30; every later multiple of ten (40, 50, …) reaches the
			// default branch and plays the generic cheer.
			switch (_combo)
			{
                case 1:
                    AudioManager.Instance.Play(SE_VOICE_05);
					break;
				case 10:
					AudioManager.Instance.Play(SE_VOICE_10);
					break;
				case 20:
					AudioManager.Instance.Play(SE_VOICE_20);
					break;
				case 30:
					AudioManager.Instance.Play(SE_VOICE_30);
					break;
				default:
					if(_combo > 0 && _combo % 10 == 0)
					{
						AudioManager.Instance.Play(SE_VOICE_SUGOI);
					}
					break;
			}
			// Hides leading zeros: combo 7 hides the first two digits, 12 hides only the first.
			switch(_combo.ToString().Length)
			{
			case 1:
				_gameInfo.combo[0].gameObject.SetActive(false);
				_gameInfo.combo[1].gameObject.SetActive(false);
				break;
			case 2:
				_gameInfo.combo[0].gameObject.SetActive(false);
				_gameInfo.combo[1].gameObject.SetActive(true);
				break;
			case 3:
				_gameInfo.combo[0].gameObject.SetActive(true);
				_gameInfo.combo[1].gameObject.SetActive(true);
				break;
			}
			string ComboZeroPadding = string.Format("{0:D3}",_combo);
			for(int cnt = 0;cnt < 3;cnt++)
			{
				// Combo digits use sprites 0..9, unlike the time digits which start at 10.
				_gameInfo.combo[cnt].sprite = _numImg[Convert.ToInt32(ComboZeroPadding.Substring(cnt,1))];
			}
			// Each call starts its own reset timer; only the one whose snapshot still matches
			// after 2.3 s resets the combo.
			StartCoroutine(ComboCheck());
			StartCoroutine(HintsCheck());
			
		}

		private IEnumerator ComboCheck()
		{
			int beforeCombo = _combo;
			yield return new WaitForSeconds(2.3f);
			// The 2.3 s only runs out while time is flowing; during a Timer stop the reset waits.
			yield return new WaitWhile(() => _timeStopFlg);
			if(beforeCombo == _combo && !_stopFlg)
			{
				_combo = 0;
				_gameInfo.combo[0].gameObject.SetActive(false);
				_gameInfo.combo[1].gameObject.SetActive(false);
				_gameInfo.combo[2].gameObject.SetActive(false);
				_gameInfo.combo[0].transform.parent.parent.parent.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Bobs the combo panel 40 units up and down forever; it is never stopped and ends with the
		/// object.
		/// </summary>
		private IEnumerator ComboAnime(Transform Combo)
		{
			while(true)
			{
				for(int cnt = 0;cnt < 20;cnt++)
				{
					yield return new WaitForSeconds(0.01f);
					Combo.localPosition = new Vector2(Combo.localPosition.x,Combo.localPosition.y + 2f);
				}
				for(int cnt = 0;cnt < 20;cnt++)
				{
					yield return new WaitForSeconds(0.01f);
					Combo.localPosition = new Vector2(Combo.localPosition.x,Combo.localPosition.y - 2f);
				}
			}
		}

		/// <summary>
		/// Runs one fever: fever music and background, then drains the gauge 0.01 per 0.1 s, about
		/// 10 s from full, pausing while time is stopped.
		/// </summary>
		private IEnumerator FeverTime()
		{
			_feverFlg = true;
			AudioManager.Instance.Play(CommonConst.BGM_NAMES["PUZZLE_FEVER"],true);
			AudioManager.Instance.Play(SE_FEVER);
			// While the Timer item is active its own background stays; stopTime switches to the
			// fever one when it ends.
			if(!_timeStopFlg)
			{
				_backGround.top.sprite = _imagePool["BackTop1"];
				_backGround.center.sprite = _imagePool["BackCenter1"];
				_backGround.under.sprite = _imagePool["BackUnder1"];
			}
			StartCoroutine(FeverImg());

			// A full gauge takes 100 steps; each waits for any Timer stop to end before the 0.1 s
			// delay.
			while(_gameInfo.feverGage.fillAmount > 0f)
			{
				_gameInfo.feverGage.fillAmount = _gameInfo.feverGage.fillAmount - 0.01f;
				yield return new WaitWhile(() => _timeStopFlg);
				yield return new WaitForSeconds(0.1f);
			}

			// Skips restoring the normal look if time-up or a time stop happened meanwhile, since
			// those set their own background and music.
			if(!_stopFlg && !_timeStopFlg)
			{
				_backGround.top.sprite = _imagePool["BackTop0"];
				_backGround.center.sprite= _imagePool["BackCenter0"];
				_backGround.under.sprite = _imagePool["BackUnder0"];
				AudioManager.Instance.Play(CommonConst.BGM_NAMES["PUZZLE"],true);
			}

			_feverFlg = false;
			_feverCount = 0;
		}

		/// <summary>
		/// Shows the fever character for one second.
		/// </summary>
		private IEnumerator FeverImg()
		{
			_char.fever[0].transform.parent.gameObject.SetActive(true);
			yield return new WaitForSeconds(1f);
			_char.fever[0].transform.parent.gameObject.SetActive(false);
		}

		/// <summary>
		/// Adds points for one cleared line and refreshes the 10-digit score; callers pass the
		/// count of matching neighbours, so a run of three arrives as 2.
		/// </summary>
		private void Scoring(int DelCnt,int BaseScore)
		{
			AudioManager.Instance.Play(SE_BUBBLE);

			// Combo bonus uses integer division: base 100 at combo 5 gives (500 - 1) / 100 = 4, so
			// 104; at combo 0, -1 / 100 is 0 and the base is unchanged.
			float BaseScore2 = BaseScore + (BaseScore * Convert.ToInt32(_combo) - 1) / 100;

			float addscore = BaseScore2 * (_feverFlg ? 2 : 1) * 3;

			// Length multiplier: 3 doubles (a run of four, or a mop), 4 gives ×5, 5 gives ×10,
			// anything else ×1. Example: base 100, combo 0, no fever, run of four: 100 × 3 × 2 =
			// 600.
			switch(DelCnt)
			{
			case 3:
				addscore *= 2;
				break;
			case 4:
				addscore *= 5;
				break;
			case 5:
				addscore *= 10;
				break;
			default:
				break;
			}

			// The fractional part is dropped before adding.
			_score += (int)Math.Truncate(addscore);

			_gameInfo.score.text = string.Format("{0:D10}",_score);
		}

		/// <summary>
		/// Counts the round down in 0.1 s steps while updating the digits and the 3-2-1 voices,
		/// then ends the round, waits for the score to settle and moves to the result scene.
		/// </summary>
		private IEnumerator TimeDecrement()
		{
			int countDownNo = 3;
			// Stops once `_time` falls below 1, so the display reads 0 only after the loop ends.
			while(_time >= 1f)
			{
				yield return new WaitForSeconds(0.1f);
				_time = _time - 0.1f;
				// Digit visibility follows the whole-second value: 59.9 reads 59 with the hundreds
				// digit hidden.
				switch(((int)_time).ToString().Length)
				{
				case 1:
					_gameInfo.time[0].gameObject.SetActive(false);
					_gameInfo.time[1].gameObject.SetActive(false);
					// Each countdown voice plays once: when the whole second first equals 3 the
					// voice plays and the target drops to 2, and so on down to 1.
					if((int)_time == countDownNo)
					{
						switch(countDownNo)
						{
						case 3:
							AudioManager.Instance.Play(SE_VOICE_COUNTDOWN3);
							break;
						case 2:
							AudioManager.Instance.Play(SE_VOICE_COUNTDOWN2);
							break;
						case 1:
							AudioManager.Instance.Play(SE_VOICE_COUNTDOWN1);
							break;
						}
						countDownNo--;
					}
					break;
				case 2:
					_gameInfo.time[0].gameObject.SetActive(false);
					_gameInfo.time[1].gameObject.SetActive(true);
					break;
				case 3:
					_gameInfo.time[0].gameObject.SetActive(true);
					_gameInfo.time[1].gameObject.SetActive(true);
					break;
				}
				// Time digits are sprites 10 + digit, e.g. 7.4 shows "007".
				string TimeZeroPadding = string.Format("{0:D3}",(int)_time);
				for(int cnt = 0;cnt < 3;cnt++)
				{
					_gameInfo.time[cnt].sprite = _numImg[10 + Convert.ToInt32(TimeZeroPadding.Substring(cnt,1))];
				}
			}

			// Round over: time-up look, input closed; deletions already running finish because
			// `_time` is now below 1.
			_backGround.top.sprite = _imagePool["BackTop3"];
			_backGround.center.sprite = _imagePool["BackCenter0"];
			_backGround.under.sprite = _imagePool["BackUnder0"];
			_char.timeUp[0].transform.parent.gameObject.SetActive(true);
			_stopFlg = true;
			AudioManager.Instance.Stop(CommonConst.BGM_NAMES["PUZZLE_FEVER"]);
			AudioManager.Instance.Stop(CommonConst.BGM_NAMES["PUZZLE"]);
			AudioManager.Instance.Play(SE_FINISH);
			yield return new WaitForSeconds(0.5f);
			AudioManager.Instance.Play(SE_VOICE_FINISH);

			// Waits until a 0.5 s poll sees no score change, so chain reactions still landing are
			// counted before the result is saved.
			int scoreTemp = _score;
			yield return new WaitForSeconds(1f);
			while(scoreTemp < _score)
			{
				scoreTemp = _score;
				yield return new WaitForSeconds(0.5f);
			}
			// Result scene reads these statics; the combo passed is the best one of the round.
			PuzzleResultManager._score = _score;
			PuzzleResultManager._combo = _maxCombo;
			_resultBtn.SetActive(true);
			// Gives the result button two seconds before the automatic scene change.
			yield return new WaitForSeconds(2f);
			PlayerPrefs.SetInt("next_scene",(int)BaseBtnController.SCENES.PUZZLE_RESULT);     //次の遷移先を保存
			PlayerPrefs.Save();
			FadeBase.Instance.FadeInLoadLevel(CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.PUZZLE_RESULT], 1.0f);
			FadeBase.Instance.FadeMake();
			FadeBase.Instance.LoadingOn = true;	//ローディング画面
		}
		#endregion

		#region アイテム
		/// <summary>
		/// Timer item: halts the countdown for about 10 s (101 steps of 0.1 s) while draining the
		/// slot's gauge, then resumes it and restores the fever or normal background.
		/// </summary>
		private IEnumerator stopTime(int itemFrame)
		{
			// Stopping by the stored iterator keeps its state, so restarting it below continues
			// the same countdown.
			StopCoroutine(coroutineTimeMethod);
			_timeStopFlg = true;
			_backGround.top.sprite = _imagePool["BackTop2"];
			_backGround.center.sprite= _imagePool["BackCenter2"];
			_backGround.under.sprite = _imagePool["BackUnder2"];
			// Fill goes 1.0 → 0.0 in 0.01 steps, showing the remaining effect time on the slot.
			for(int i = 0;i <= 100;i++)
			{
				_items[itemFrame].itemParent.transform.GetComponent<Image>().fillAmount = (100f - i) / 100f;
				yield return new WaitForSeconds(0.1f);
			}
			_timeStopFlg = false;
			// Restarts the same iterator; it continues from the remaining time and countdown voice
			// it had.
			StartCoroutine(coroutineTimeMethod);
			if(_feverFlg)
			{
				_backGround.top.sprite = _imagePool["BackTop1"];
				_backGround.center.sprite = _imagePool["BackCenter1"];
				_backGround.under.sprite = _imagePool["BackUnder1"];
			}
			else
			{
				_backGround.top.sprite = _imagePool["BackTop0"];
				_backGround.center.sprite = _imagePool["BackCenter0"];
				_backGround.under.sprite = _imagePool["BackUnder0"];
			}
		}

		/// <summary>
		/// MagnifyingGlass item: keeps hints on for about 10 s; FallPzl reads `_hintsCnt` to
		/// re-highlight after each fall.
		/// </summary>
		private IEnumerator stopHints(int itemFrame)
		{
			_hintsCnt = true;
			Hints(true);
			for(int i = 0;i <= 100;i++)
			{
				_items[itemFrame].itemParent.transform.GetComponent<Image>().fillAmount = (100f - i) / 100f;
				yield return new WaitForSeconds(0.1f);
			}
			_hintsCnt = false;
		}

		/// <summary>
		/// Applies an item's effect; coordinates are only used by the mop and `itemFrame` selects
		/// which slot gauge to drain.
		/// </summary>
		public void UseItems(Items? ItemType,int XCoord = -1,int YCoord = -1,int itemFrame = 1)
		{
			AudioManager.Instance.Play(SE_ITEM);
			if(ItemType.HasValue)
			{
				switch(ItemType.Value)
				{
				case Items.Mop:
					int modeAddScore = 0;
					
					// Clamps the 3×3 area at the board edges: XCoord 0 scans columns 0..1, XCoord
					// 5 scans 4..5.
					for(int x = (XCoord > 0 ? XCoord - 1 : 0);x <= (XCoord < CELL_NUMBER - 1 ? XCoord + 1 : CELL_NUMBER - 1);x++)
					{
						for(int y = (YCoord > 0 ? YCoord - 1 : 0);y <= (YCoord < CELL_NUMBER - 1 ? YCoord + 1 : CELL_NUMBER - 1);y++)
						{
							// Cells already moving, falling or being cleared are skipped.
							if(_orbPrmAry[x,y] != OrbStatus.Nomal)
							{
								continue;
							}
							
							// Another item inside the area sets off its own mop centred on it and
							// is cleared without adding to this sum.
							if(_orbAry2[x,y].orb.name.StartsWith(ITEM_NAME))
							{
								if(XCoord != x || YCoord != y)
								{
									UseItems(Items.Mop,x,y,1);
									StartCoroutine(DestroyBlockMotion(x,y));
									continue;
								}
							}
							if(_orbAry2[x,y].orb.name.StartsWith(ORB_NAME))
							{
								// An orb adds its kind's score, read from the digit after "Orb";
								// any other cell, including the used mop itself, adds a flat 150.
								modeAddScore += _orbData[Convert.ToInt32(_orbAry2[x,y].orb.name.Replace(ORB_NAME,string.Empty))].score;
							}
							
							else
							{
								modeAddScore += 150;
							}
							
							StartCoroutine(DestroyBlockMotion(x,y));
						}
					}
					// The whole area scores as one line with a ×2 length bonus and counts as one
					// combo.
					Scoring(3,modeAddScore);
					Comboing();
					break;
				case Items.Candy:
					// Candy reshuffles the whole board through the same path used when no move is
					// left.
					StartCoroutine(PuzzleDeleteProcess());
					_items[itemFrame].itemParent.transform.GetComponent<Image>().fillAmount = 0f;
					break;
				case Items.Timer:
					// Timer and MagnifyingGlass drain their slot gauge over time; the others empty
					// it at once.
					StartCoroutine(stopTime(itemFrame));
					break;
				case Items.Drink:
					// Drink fills the gauge and starts fever at once.
					_gameInfo.feverGage.fillAmount = 1f;
					_feverCount = FEVER_NUM;
					StartCoroutine(FeverTime());
					_items[itemFrame].itemParent.transform.GetComponent<Image>().fillAmount = 0f;
					break;
				case Items.MagnifyingGlass:
					StartCoroutine(stopHints(itemFrame));
					break;
				}
			}
		}
		#endregion

		#region パズル消去/再生成
		/// <summary>
		/// Rerolls orbs until no row or column holds three of a kind, then rerolls the whole board
		/// when no move is left.
		/// </summary>
		private void LoopToInitialStatus()
		{
			bool isReset = true;
			var nsame = new int[6,6,2];
			do
			{
				isReset = true;
				nsame = new int[6,6,2];
				for(int x = 0;x < 6;x++)
				{
					for(int y = 0;y < 6;y++)
					{
						// Counts matching cells to the right and above; both ends of each pair are
						// counted, so every cell of a run ends with at least 2.
						for(int x2 = x + 1;x2 < 6;x2++)
						{
							if(_orbAry2[x,y].orb.name != _orbAry2[x2,y].orb.name)
							{
								break;
							}
							nsame[x,y,0]++;
							nsame[x2,y,0]++;
						}
						
						for(int y2 = y + 1;y2 < 6;y2++)
						{
							if(_orbAry2[x,y].orb.name != _orbAry2[x,y2].orb.name)
							{
								break;
							}
							nsame[x,y,1]++;
							nsame[x,y2,1]++;
						}
						// A cell in a run of three or more is rerolled and the whole scan repeats
						// until a pass changes nothing.
						if(nsame[x,y,0] >= 2 || nsame[x,y,1] >= 2)
						{
							RandOrb(x,y);
							isReset = false;
						}
					}
				}

			}while(!isReset);
		
			// Recurses until the board has a move; a board with no moves has every cell rolled
			// again.
			if(!IsConnect())
			{
				for(int x = 0;x < 6;x++)
				{
					for(int y = 0;y < 6;y++)
					{
						RandOrb(x,y);
					}
				}
				LoopToInitialStatus();
			}
		}

		/// <summary>
		/// Plays the clear animation for one cell and then removes it; calls on a cell already
		/// clearing are ignored.
		/// </summary>
		private IEnumerator DestroyBlockMotion(int XCoord,int YCoord)
		{
			// Marking the cell Deleting before the first yield stops overlapping matches from
			// clearing it twice.
			if(_orbPrmAry[XCoord,YCoord] == OrbStatus.Deleting)
				yield break;
			_orbPrmAry[XCoord,YCoord] = OrbStatus.Deleting;
			_orbAry2[XCoord,YCoord].aura.SetActive(false);

			// A whole-board phase with time left abandons the clear; the cell stays Deleting until
			// PuzzleDeleteProcess or OrbFallProcess resets it.
			if (_stopFlg && _time >= 1)
			{
				yield break;
			}
			_bubbleAry[XCoord,YCoord].transform.GetComponent<ParticleSystem>().Play();

			// Bubble colour follows the orb digit; items and any other name get white.
			switch(_orbAry2[XCoord,YCoord].orb.name.Replace(ORB_NAME,string.Empty))
			{
			case "0":
				_bubbleAry[XCoord,YCoord].transform.GetComponent<ParticleSystem>().startColor = CommonConst.ColorCodes.orbRed;
				break;
			case "1":
				_bubbleAry[XCoord,YCoord].transform.GetComponent<ParticleSystem>().startColor = CommonConst.ColorCodes.orbYellow;
				break;
			case "2":
				_bubbleAry[XCoord,YCoord].transform.GetComponent<ParticleSystem>().startColor = CommonConst.ColorCodes.orbGreen;
				break;
			case "3":
				_bubbleAry[XCoord,YCoord].transform.GetComponent<ParticleSystem>().startColor = CommonConst.ColorCodes.orbBlue;
				break;
			case "4":
				_bubbleAry[XCoord,YCoord].transform.GetComponent<ParticleSystem>().startColor = CommonConst.ColorCodes.orbPurple;
				break;
			default:
				_bubbleAry[XCoord,YCoord].transform.GetComponent<ParticleSystem>().startColor = CommonConst.ColorCodes.white;
				break;
			}
			_orbAry2[XCoord,YCoord].orb.GetComponent<Image>().color =  CommonConst.ColorCodes.white;
			_orbAry2[XCoord,YCoord].orb.GetComponent<Image>().sprite = _effectImg[0];
			yield return new WaitForSeconds(0.02f);
			if (_stopFlg && _time >= 1.0f)
			{
				yield break;
			}
			_orbAry2[XCoord,YCoord].orb.GetComponent<Image>().sprite = _effectImg[1];
			yield return new WaitForSeconds(0.02f);
			if (_stopFlg && _time >= 1.0f)
			{
				yield break;
			}
			_orbAry2[XCoord,YCoord].orb.GetComponent<Image>().sprite = _effectImg[2];
			yield return new WaitForSeconds(0.02f);
			if (_stopFlg && _time >= 1.0f)
			{
				yield break;
			}
			_orbAry2[XCoord,YCoord].orb.GetComponent<Image>().sprite = _effectImg[3];
			yield return new WaitForSeconds(0.03f);
			_bubbleAry[XCoord,YCoord].transform.GetComponent<ParticleSystem>().Stop();
			if (_stopFlg && _time >= 1.0f)
			{
				yield break;
			}

            // Reached only after all four frames (about 0.09 s) and when no stop phase began
            // meanwhile.
            DestroyBlock(XCoord, YCoord);
		}

		/// <summary>
		/// Removes one cleared cell from the board: feeds the fever gauge, parks the orb for reuse
		/// and starts the column above falling into the gap.
		/// </summary>
		private void DestroyBlock(int XCoord,int YCoord)
		{
			// Fever gauge rises by 1/60 per cell, e.g. 45 cells show 0.75; at exactly 60 it
			// reaches 1 and fever starts.
			if(!_feverFlg)
			{
				_feverCount++;
				_gameInfo.feverGage.fillAmount = _feverCount / BASE_TIME;
				if(_gameInfo.feverGage.fillAmount == 1f)
				{
					StartCoroutine(FeverTime());
				}
			}

			// Moved far off the board rather than destroyed, then queued so BlockGeneration can
			// reuse it.
			_orbAry2[XCoord,YCoord].orb.transform.localPosition = new Vector2(5000f,5000f);
			_delOrb.Enqueue(_orbAry2[XCoord,YCoord]);
			_orbAry2[XCoord,YCoord] = null;
			_orbPrmAry[XCoord,YCoord] = OrbStatus.AfterDelete;

			// When the cell above is itself busy or empty, its own process brings the column down,
			// so nothing starts here.
			if(_orbPrmAry[XCoord,YCoord + 1] != OrbStatus.Nomal)
			{
				return;
			}
			int moveY = YCoord;

			// Marks each idle or falling cell above as Fall; `moveY` ends at the top row that
			// moves, reaching CELL_NUMBER (6) when the whole column above, spawn row included,
			// falls.
			for(;moveY < CELL_NUMBER;moveY++)
			{
				if(_orbPrmAry[XCoord,moveY + 1] != OrbStatus.Nomal
				   && _orbPrmAry[XCoord,moveY + 1] != OrbStatus.Fall)
				{
					break;
				}
				_orbPrmAry[XCoord,moveY + 1] = OrbStatus.Fall;
			}
			// FallPzl copies these fields on start, so sharing `_delOrbPos` is enough.
			_delOrbPos._xPos = XCoord;
			_delOrbPos._yPos = YCoord;
			_delOrbPos._yMPos = moveY;
			_delOrbPos._num = 0;
			StartCoroutine("FallPzl",_delOrbPos);
            AudioManager.Instance.Play("OyajiPuzzleSeDel");
		}

		/// <summary>
		/// Animates a swap of two neighbouring cells, keeps it if either cell now forms a line,
		/// otherwise swaps back; afterwards each cell starts falling if the space under it was
		/// cleared during the move.
		/// </summary>
		private IEnumerator BlockMove(pos TargetPos,pos SourcePos)
		{
			// Both cells must be idle; marking them Move blocks further swaps and match checks on
			// them.
			if(_orbPrmAry[TargetPos._xPos,TargetPos._yPos] != OrbStatus.Nomal || _orbPrmAry[SourcePos._xPos,SourcePos._yPos] != OrbStatus.Nomal)
			{
				yield break;
			}
			
			_orbPrmAry[TargetPos._xPos,TargetPos._yPos] = OrbStatus.Move;
			_orbPrmAry[SourcePos._xPos,SourcePos._yPos] = OrbStatus.Move;
			
			// Each of 10 steps moves 18 units, one full cell in total; the target orb heads toward
			// the source cell and the source orb the other way.
			Vector2 v2MoveSpeed = new Vector2((SourcePos._xPos - TargetPos._xPos) * ORB_SIZE / 10f,(SourcePos._yPos - TargetPos._yPos) * ORB_SIZE / 10f);
			
			for(int moveCount = 0;moveCount < 10;moveCount++)
			{
				_orbAry2[TargetPos._xPos,TargetPos._yPos].orb.transform.localPosition = new Vector2(_orbAry2[TargetPos._xPos,TargetPos._yPos].orb.transform.localPosition.x + v2MoveSpeed.x,_orbAry2[TargetPos._xPos,TargetPos._yPos].orb.transform.localPosition.y + v2MoveSpeed.y);
				_orbAry2[SourcePos._xPos,SourcePos._yPos].orb.transform.localPosition = new Vector2(_orbAry2[SourcePos._xPos,SourcePos._yPos].orb.transform.localPosition.x + v2MoveSpeed.x * -1f,_orbAry2[SourcePos._xPos,SourcePos._yPos].orb.transform.localPosition.y + v2MoveSpeed.y * -1f);
				yield return new WaitForSeconds(0.01f);
			}

			// Array entries are exchanged only after the animation, so match checks see the final
			// layout.
			orbObj storageGameObject = _orbAry2[TargetPos._xPos,TargetPos._yPos];
			_orbAry2[TargetPos._xPos,TargetPos._yPos] = _orbAry2[SourcePos._xPos,SourcePos._yPos];
			_orbAry2[SourcePos._xPos,SourcePos._yPos] = storageGameObject;
			
			_orbPrmAry[TargetPos._xPos,TargetPos._yPos] = OrbStatus.Nomal;
			_orbPrmAry[SourcePos._xPos,SourcePos._yPos] = OrbStatus.Nomal;
			// Non-short-circuit & runs both checks, so lines through both cells are cleared and
			// scored.
			if(!isBlockDel(TargetPos) & !isBlockDel(SourcePos))
			{
				_orbPrmAry[TargetPos._xPos,TargetPos._yPos] = OrbStatus.Move;
				_orbPrmAry[SourcePos._xPos,SourcePos._yPos] = OrbStatus.Move;

				// No line formed: exchange back and animate the orbs home.
				storageGameObject = _orbAry2[TargetPos._xPos,TargetPos._yPos];
				_orbAry2[TargetPos._xPos,TargetPos._yPos] = _orbAry2[SourcePos._xPos,SourcePos._yPos];
				_orbAry2[SourcePos._xPos,SourcePos._yPos] = storageGameObject;

				v2MoveSpeed = new Vector2((TargetPos._xPos - SourcePos._xPos) * ORB_SIZE / 10f,(TargetPos._yPos - SourcePos._yPos) * ORB_SIZE / 10f);
				for(int moveCount = 0;moveCount < 10;moveCount++)
				{
					_orbAry2[TargetPos._xPos,TargetPos._yPos].orb.transform.localPosition = new Vector2(_orbAry2[TargetPos._xPos,TargetPos._yPos].orb.transform.localPosition.x + v2MoveSpeed.x,_orbAry2[TargetPos._xPos,TargetPos._yPos].orb.transform.localPosition.y + v2MoveSpeed.y);
					_orbAry2[SourcePos._xPos,SourcePos._yPos].orb.transform.localPosition = new Vector2(_orbAry2[SourcePos._xPos,SourcePos._yPos].orb.transform.localPosition.x + v2MoveSpeed.x * -1f,_orbAry2[SourcePos._xPos,SourcePos._yPos].orb.transform.localPosition.y + v2MoveSpeed.y * -1f);
					yield return new WaitForSeconds(0.01f);
				}
				_orbPrmAry[TargetPos._xPos,TargetPos._yPos] = OrbStatus.Nomal;
				_orbPrmAry[SourcePos._xPos,SourcePos._yPos] = OrbStatus.Nomal;
				if(!isBlockDel(TargetPos) & !isBlockDel(SourcePos))
				{
					// After a failed swap, a board with no possible move is reshuffled.
					if(!IsConnect())
					{
						StartCoroutine(PuzzleDeleteProcess());
					}
				}
			}
			
			// If the cell below emptied during the swap, this orb and everything idle above it
			// start falling into the gap.
			if(_orbPrmAry[TargetPos._xPos,TargetPos._yPos] == OrbStatus.Nomal)
			{
				if(TargetPos._yPos > 0)
				{
					if(_orbPrmAry[TargetPos._xPos,TargetPos._yPos - 1] == OrbStatus.Fall || _orbPrmAry[TargetPos._xPos,TargetPos._yPos - 1] == OrbStatus.AfterDelete)
					{
						
						_orbPrmAry[TargetPos._xPos,TargetPos._yPos] = OrbStatus.Fall;
						int maxYcode = TargetPos._yPos;
						
						for(;maxYcode < CELL_NUMBER;maxYcode++)
						{
							if(_orbPrmAry[TargetPos._xPos,maxYcode + 1] != OrbStatus.Nomal
							   && _orbPrmAry[TargetPos._xPos,maxYcode + 1] != OrbStatus.Fall)
							{
								break;
							}
							
							_orbPrmAry[TargetPos._xPos,maxYcode + 1] = OrbStatus.Fall;
						}
						
						_delOrbPos._xPos = TargetPos._xPos;
						_delOrbPos._yPos = TargetPos._yPos - 1;
						_delOrbPos._yMPos = maxYcode;
						_delOrbPos._num = 0;
						StartCoroutine("FallPzl",_delOrbPos);
						
					}
					else
					{
						_orbPrmAry[TargetPos._xPos,TargetPos._yPos] = OrbStatus.Nomal;
					}
				}
				else
				{
					_orbPrmAry[TargetPos._xPos,TargetPos._yPos] = OrbStatus.Nomal;
				}
			}
			
			// Same fall check for the source cell.
			if(_orbPrmAry[SourcePos._xPos,SourcePos._yPos] == OrbStatus.Nomal)
			{
				if(SourcePos._yPos > 0)
				{
					if(_orbPrmAry[SourcePos._xPos,SourcePos._yPos - 1] == OrbStatus.Fall || _orbPrmAry[SourcePos._xPos,SourcePos._yPos - 1] == OrbStatus.AfterDelete)
					{
						
						_orbPrmAry[SourcePos._xPos,SourcePos._yPos] = OrbStatus.Fall;
						int maxYcode = SourcePos._yPos;
						
						for(;maxYcode < CELL_NUMBER;maxYcode++)
						{
							if(_orbPrmAry[SourcePos._xPos,maxYcode + 1] != OrbStatus.Nomal
							   && _orbPrmAry[SourcePos._xPos,maxYcode + 1] != OrbStatus.Fall)
							{
								break;
							}
							
							_orbPrmAry[SourcePos._xPos,maxYcode + 1] = OrbStatus.Fall;
						}
						
						_delOrbPos._xPos = SourcePos._xPos;
						_delOrbPos._yPos = SourcePos._yPos - 1;
						_delOrbPos._yMPos = maxYcode;
						_delOrbPos._num = 0;
						StartCoroutine("FallPzl",_delOrbPos);
						
					}
					else
					{
						_orbPrmAry[SourcePos._xPos,SourcePos._yPos] = OrbStatus.Nomal;
					}
				}
				else
				{
					_orbPrmAry[SourcePos._xPos,SourcePos._yPos] = OrbStatus.Nomal;
				}
			}
		}

		// 落ちる
		private IEnumerator FallPzl(DelorbPos DelPos)
		{
			// DelPos gives the column, the emptied row, the top row that moves, and 0 for a first
			// drop or more for a continued drop.
			int XCoord = DelPos._xPos;
			int YCoord = DelPos._yPos;
			int YCoord2 = DelPos._yMPos;
			int firstflg = DelPos._num;

			float moveSpeed = ORB_SIZE / 10f;
			// First drop eases in: 4×4.5 + 4×9 + 3×18 + 2×36 = 180 units, exactly one cell.
			if(firstflg == 0)
			{
				for(int moveCount = 0;moveCount < 4;moveCount++)
				{
					for(int i = (YCoord + 1);i <= YCoord2;i++)
					{
						_orbAry2[XCoord,i].orb.transform.localPosition = new Vector2(_orbAry2[XCoord,i].orb.transform.localPosition.x, _orbAry2[XCoord,i].orb.transform.localPosition.y - (moveSpeed / 4));
					}
					yield return new WaitForSeconds(0.01f);
				}
				
				for(int moveCount = 0;moveCount < 4;moveCount++)
				{
					for(int i = (YCoord + 1);i <= YCoord2;i++)
					{
						_orbAry2[XCoord,i].orb.transform.localPosition = new Vector2(_orbAry2[XCoord,i].orb.transform.localPosition.x, _orbAry2[XCoord,i].orb.transform.localPosition.y - (moveSpeed / 2));
					}
					yield return new WaitForSeconds(0.01f);
				}
				
				for(int moveCount = 0;moveCount < 3;moveCount++)
				{
					for(int i = (YCoord + 1);i <= YCoord2;i++)
					{
						_orbAry2[XCoord,i].orb.transform.localPosition = new Vector2(_orbAry2[XCoord,i].orb.transform.localPosition.x, _orbAry2[XCoord,i].orb.transform.localPosition.y - (moveSpeed));
					}
					yield return new WaitForSeconds(0.01f);
				}
				
				for(int moveCount = 0;moveCount < 2;moveCount++)
				{
					for(int i = (YCoord + 1);i <= YCoord2;i++)
					{
						_orbAry2[XCoord,i].orb.transform.localPosition = new Vector2(_orbAry2[XCoord,i].orb.transform.localPosition.x, _orbAry2[XCoord,i].orb.transform.localPosition.y - (moveSpeed * 2));
					}
					yield return new WaitForSeconds(0.01f);
				}
			}
			else
			{
				// A continued drop keeps full speed: 5 × 36 = 180 units.
				for(int moveCount = 0;moveCount < 5;moveCount++)
				{
					for(int i = (YCoord + 1);i <= YCoord2;i++)
					{
						_orbAry2[XCoord,i].orb.transform.localPosition = new Vector2(_orbAry2[XCoord,i].orb.transform.localPosition.x, _orbAry2[XCoord,i].orb.transform.localPosition.y - (moveSpeed * 2));
					}
					yield return new WaitForSeconds(0.01f);
				}
			}
			
			// Shifts the column down one row in the arrays; the moved cells stay Fall if the cell
			// under the gap is still empty or falling, otherwise they become idle.
			for(int i = YCoord + 1;i <= YCoord2;i++)
			{
				_orbAry2[XCoord,i - 1] = _orbAry2[XCoord,i];
				_orbAry2[XCoord,i] = null;
				
				if(YCoord != 0 
				   && (_orbPrmAry[XCoord,YCoord - 1] == OrbStatus.AfterDelete || _orbPrmAry[XCoord,YCoord - 1] == OrbStatus.Fall))
				{
					_orbPrmAry[XCoord,i - 1] = OrbStatus.Fall;
				}
				else
				{
					_orbPrmAry[XCoord,i - 1] = OrbStatus.Nomal;
				}
				
				_orbPrmAry[XCoord,i] = OrbStatus.AfterDelete;
			}

			// 上まで到達
			if(YCoord2 == CELL_NUMBER)
			{
				// A full column drop leaves row 6 empty, so a new orb is made there unless a stop
				// phase with time left is in progress.
				if (_stopFlg && _time >= 1.0f)
				{
					yield break;
				}
				BlockGeneration(XCoord,CELL_NUMBER);
			}
			
			// Another empty cell below: continue falling one more row at full speed; the top row
			// stays 6 when a new orb filled it, otherwise it drops by one with the column.
			if(YCoord > 0 && _orbPrmAry[XCoord,YCoord - 1] == OrbStatus.AfterDelete)
			{
				if(YCoord2 == CELL_NUMBER)
				{
					_delOrbPos._xPos = XCoord;
					_delOrbPos._yPos = YCoord - 1;
					_delOrbPos._yMPos = YCoord2;
					_delOrbPos._num = ++firstflg;
					StartCoroutine("FallPzl",_delOrbPos);
				}
				else
				{
					_delOrbPos._xPos = XCoord;
					_delOrbPos._yPos = YCoord - 1;
					_delOrbPos._yMPos = YCoord2 - 1;
					_delOrbPos._num = ++firstflg;
					StartCoroutine("FallPzl",_delOrbPos);
				}
			}
			
			// The cell below is still falling: wait until it settles, then continue with an eased
			// first drop.
			if(YCoord > 0 && _orbPrmAry[XCoord,YCoord - 1] == OrbStatus.Fall)
			{
				while(_orbPrmAry[XCoord,YCoord - 1] == OrbStatus.Fall)
				{
					yield return null;
				}
				
				if(YCoord2 == CELL_NUMBER)
				{
					_delOrbPos._xPos = XCoord;
					_delOrbPos._yPos = YCoord - 1;
					_delOrbPos._yMPos = YCoord2;
					_delOrbPos._num = 0;
					StartCoroutine("FallPzl",_delOrbPos);
				}
				else
				{
					_delOrbPos._xPos = XCoord;
					_delOrbPos._yPos = YCoord - 1;
					_delOrbPos._yMPos = YCoord2 - 1;
					_delOrbPos._num = 0;
					StartCoroutine("FallPzl",_delOrbPos);
				}
			}
			
			
			// isBlockDel clears and scores every line on the board as a side effect, which is what
			// produces cascades; only when nothing cleared and no move exists is the board
			// reshuffled.
			if(!isBlockDel() && !IsConnect())
			{
				StartCoroutine(PuzzleDeleteProcess());
			}

			// Clears hints, or refreshes them while the MagnifyingGlass is active.
			Hints(_hintsCnt);
		}

		/// <summary>
		/// Reshuffles the whole board: blocks input, stops every fall, plays the clear effect on
		/// all visible orbs, queues all orbs for reuse and refills the board from above.
		/// </summary>
		private IEnumerator PuzzleDeleteProcess()
		{
			_stopFlg = true;
			// Stops every FallPzl started by name on this behaviour, so no fall keeps writing to
			// the arrays being emptied.
			StopCoroutine("FallPzl");
			for(int moveCount = 0;moveCount < 5;moveCount++)
			{
				for(int XCoord = 0;XCoord < 6;XCoord++)
				{
					for(int YCoord = 0;YCoord < 6;YCoord++)
					{
						if(_orbAry2[XCoord,YCoord] == null)
						{
							continue;
						}

                        switch (moveCount)
                        {
                            case 0:
								_bubbleAry[XCoord,YCoord].transform.GetComponent<ParticleSystem>().Play();
								// Frame 0 snaps each orb back to its grid position, since a fall
								// may have been stopped halfway.
								_orbAry2[XCoord,YCoord].orb.transform.localPosition = new Vector2(XCoord * ORB_SIZE + (ORB_SIZE / 2),YCoord * ORB_SIZE + (ORB_SIZE / 2));
								switch(_orbAry2[XCoord,YCoord].orb.name.Replace(ORB_NAME,string.Empty))
								{
								case "0":
									_bubbleAry[XCoord,YCoord].transform.GetComponent<ParticleSystem>().startColor = CommonConst.ColorCodes.orbRed;
									break;
								case "1":
									_bubbleAry[XCoord,YCoord].transform.GetComponent<ParticleSystem>().startColor = CommonConst.ColorCodes.orbYellow;
									break;
								case "2":
									_bubbleAry[XCoord,YCoord].transform.GetComponent<ParticleSystem>().startColor = CommonConst.ColorCodes.orbGreen;
									break;
								case "3":
									_bubbleAry[XCoord,YCoord].transform.GetComponent<ParticleSystem>().startColor = CommonConst.ColorCodes.orbBlue;
									break;
								case "4":
									_bubbleAry[XCoord,YCoord].transform.GetComponent<ParticleSystem>().startColor = CommonConst.ColorCodes.orbPurple;
									break;
								default:
									_bubbleAry[XCoord,YCoord].transform.GetComponent<ParticleSystem>().startColor = CommonConst.ColorCodes.white;
									break;
								}

								_orbAry2[XCoord,YCoord].orb.GetComponent<Image>().color = CommonConst.ColorCodes.white;
								_orbAry2[XCoord,YCoord].orb.GetComponent<Image>().sprite = _effectImg[0];
								break;
							case 1:
								_orbAry2[XCoord,YCoord].orb.GetComponent<Image>().sprite = _effectImg[1];
								break;
							case 2:
								_orbAry2[XCoord,YCoord].orb.GetComponent<Image>().sprite = _effectImg[2];
								break;
							case 3:
								_orbAry2[XCoord,YCoord].orb.GetComponent<Image>().sprite = _effectImg[3];
								break;
							case 4:
								_bubbleAry[XCoord,YCoord].transform.GetComponent<ParticleSystem>().Stop();
								break;
						}
					}
				}
				switch(moveCount)
				{
				case 0:
				case 1:
				case 2:
					yield return new WaitForSeconds(0.02f);
					break;
				case 3:
					yield return new WaitForSeconds(0.03f);
					break;
				}
			}
			// Includes the spawn row 6 so no orb is left behind; every cell is set idle for the
			// refill.
			for(int XCoord = 0;XCoord < 6;XCoord++)
			{
				for(int YCoord = 0;YCoord <= 6;YCoord++)
				{
						if(_orbAry2[XCoord,YCoord] == null)
						{
							continue;
						}

						_delOrb.Enqueue(_orbAry2[XCoord,YCoord]);

						_orbAry2[XCoord,YCoord] = null;

						_orbPrmAry[XCoord,YCoord] = OrbStatus.Nomal;
				}
			}
			
			// Input reopens only after the new board has slid into place.
			yield return StartCoroutine(OrbFallProcess());
			_stopFlg = false;
		}

		/// <summary>
		/// Fills all 6×7 cells (creating bubble effects on first use), removes ready-made lines and
		/// dead boards, then slides the board down into view; it never lowers `_stopFlg` itself,
		/// its callers do.
		/// </summary>
		private IEnumerator OrbFallProcess()
		{
			float moveSpeed = ORB_SIZE / 10f;
			_stopFlg = true;
			for(int XCoord = 0;XCoord < 6;XCoord++)
			{
				for(int YCoord = 0;YCoord < 7;YCoord++)
				{
					// Bubble objects are created once and stay at their cell, behind the orbs at z
					// -500.
					if(_bubbleAry[XCoord,YCoord] == null)
					{
						_bubbleAry[XCoord,YCoord] = CommonUtil.Instance.SetChild(_parents.bubble,_prefab.bubble).gameObject;
						_bubbleAry[XCoord,YCoord].transform.localPosition = new Vector3(XCoord * ORB_SIZE + (ORB_SIZE / 2),YCoord * ORB_SIZE + (ORB_SIZE / 2),-500);
					}
					BlockGeneration(XCoord,YCoord);
					_orbPrmAry[XCoord,YCoord] = OrbStatus.Nomal;
				}
			}
			
			// Board starts one board height above its resting place; the slides below total
			// 18+18+36+108+900 = 1080 units, ending at (-540, -540).
			_parents.orb.transform.localPosition = new Vector2(-540f, 540f);
			// Runs after generation so the board is match-free and has a move before it becomes
			// visible.
			LoopToInitialStatus();
			for(int moveCount = 0;moveCount < 4;moveCount++)
			{
				_parents.orb.transform.localPosition = new Vector2(-540f, _parents.orb.transform.localPosition.y + ((moveSpeed / 4) * -1));
				yield return new WaitForSeconds(0.01f);
			}
			
			for(int moveCount = 0;moveCount < 2;moveCount++)
			{
				_parents.orb.transform.localPosition = new Vector2(-540f, _parents.orb.transform.localPosition.y + ((moveSpeed / 2) * -1));
				yield return new WaitForSeconds(0.01f);
			}
			
			for(int moveCount = 0;moveCount < 2;moveCount++)
			{
				_parents.orb.transform.localPosition = new Vector2(-540f, _parents.orb.transform.localPosition.y + ((moveSpeed) * -1));
				yield return new WaitForSeconds(0.01f);
			}
			
			for(int moveCount = 0;moveCount < 3;moveCount++)
			{
				_parents.orb.transform.localPosition = new Vector2(-540f, _parents.orb.transform.localPosition.y + ((moveSpeed * 2) * -1));
				yield return new WaitForSeconds(0.01f);
			}
			
			// pos発生
			for(int moveCount = 0;moveCount < 25;moveCount++)
			{
				_parents.orb.transform.localPosition = new Vector2(-540f, _parents.orb.transform.localPosition.y + ((moveSpeed * 2) * -1));
				yield return new WaitForSeconds(0.01f);
			}
		}

		/// <summary>
		/// Checks the row and column through one cell for three or more idle orbs of its kind,
		/// clears and scores each line found, and reports whether anything cleared.
		/// </summary>
		private bool isBlockDel(pos CheckPos)
		{
			var nsame = new int[6,6,2];
			bool isDel = false;
			// Walks outward in each direction, stopping at an empty, different, busy or item cell;
			// only the walked cells get a count, so nonzero entries mark the line.
			for(int x = (CheckPos._xPos + 1);x < CELL_NUMBER;x++)
			{
				if(_orbAry2[x,CheckPos._yPos] == null
					|| _orbAry2[CheckPos._xPos,CheckPos._yPos].orb.name != _orbAry2[x,CheckPos._yPos].orb.name
					|| _orbPrmAry[x,CheckPos._yPos] != OrbStatus.Nomal
					|| _orbAry2[x,CheckPos._yPos].orb.name.StartsWith(ITEM_NAME))
				{
					break;
				}                              
				nsame[CheckPos._xPos,CheckPos._yPos,0]++;
				nsame[x,CheckPos._yPos,0]++;
			}
			
			for(int x = (CheckPos._xPos - 1);x >= 0;x--)
			{
				if(_orbAry2[x,CheckPos._yPos] == null
					|| _orbAry2[CheckPos._xPos,CheckPos._yPos].orb.name != _orbAry2[x,CheckPos._yPos].orb.name
					|| _orbPrmAry[x,CheckPos._yPos] != OrbStatus.Nomal
					|| _orbAry2[x,CheckPos._yPos].orb.name.StartsWith(ITEM_NAME))
				{
					break;
				}
				nsame[CheckPos._xPos,CheckPos._yPos,0]++;
				nsame[x,CheckPos._yPos,0]++;
			}
			
			for(int y = (CheckPos._yPos + 1);y < CELL_NUMBER;y++)
			{
				if(_orbAry2[CheckPos._xPos,y] == null
					|| _orbAry2[CheckPos._xPos,CheckPos._yPos].orb.name != _orbAry2[CheckPos._xPos,y].orb.name
					|| _orbPrmAry[CheckPos._xPos,y] != OrbStatus.Nomal
					|| _orbAry2[CheckPos._xPos,y].orb.name.StartsWith(ITEM_NAME))
				{
					break;
				}
				nsame[CheckPos._xPos,CheckPos._yPos,1]++;
				nsame[CheckPos._xPos,y,1]++;
			}
			
			for(int y = (CheckPos._yPos - 1);y >= 0;y--)
			{
				if(_orbAry2[CheckPos._xPos,y] == null
					|| _orbAry2[CheckPos._xPos,CheckPos._yPos].orb.name != _orbAry2[CheckPos._xPos,y].orb.name
					|| _orbPrmAry[CheckPos._xPos,y] != OrbStatus.Nomal
					|| _orbAry2[CheckPos._xPos,y].orb.name.StartsWith(ITEM_NAME))
				{
					break;
				}
				
				nsame[CheckPos._xPos,CheckPos._yPos,1]++;
				nsame[CheckPos._xPos,y,1]++;
			}
			
			// The centre's count is the number of matching neighbours: a run of four checked at
			// its second cell gives 2 + 1 = 3, scored with ×2.
			if(nsame[CheckPos._xPos,CheckPos._yPos,0] >= 2 || nsame[CheckPos._xPos,CheckPos._yPos,1] >= 2)
			{
				isDel = true;
				if(nsame[CheckPos._xPos,CheckPos._yPos,0] >= 2)
				{
					Scoring(nsame[CheckPos._xPos,CheckPos._yPos,0],_orbData[Convert.ToInt32(_orbAry2[CheckPos._xPos,CheckPos._yPos].orb.name.Replace(ORB_NAME,string.Empty))].score);

					// Row and column are cleared and scored separately, each adding one combo.
					for(int x = 0;x < 6;x++)
					{
						if(nsame[x,CheckPos._yPos,0] == 0)
						{
							continue;
						}
						StartCoroutine(DestroyBlockMotion(x,CheckPos._yPos));
					}
					Comboing();
				}
				
				if(nsame[CheckPos._xPos,CheckPos._yPos,1] >= 2)
				{
					Scoring(nsame[CheckPos._xPos,CheckPos._yPos,1],_orbData[Convert.ToInt32(_orbAry2[CheckPos._xPos,CheckPos._yPos].orb.name.Replace(ORB_NAME,string.Empty))].score);

					for(int y = 0;y < 6;y++)
					{
						if(nsame[CheckPos._xPos,y,1] == 0)
						{
							continue;
						}
						StartCoroutine(DestroyBlockMotion(CheckPos._xPos,y));
					}
					Comboing();
				}
			}
			
			return isDel;
		}

		/// <summary>
		/// Scans the whole board for lines of three or more idle orbs, starts clearing every cell
		/// in them and scores each line once; returns whether anything was found.
		/// </summary>
		private bool isBlockDel()
		{
			var nsame = new int[6,6,2];

			bool isDel = false;
			for(int x = 0;x < 6;x++)
			{
				for(int y = 0;y < 6;y++)
				{
					if(_orbAry2[x,y] == null || _orbPrmAry[x,y] != OrbStatus.Nomal)
					{
						continue;
					}
					
					// Counts forward right and up only; both ends of each pair are counted, so
					// every cell of a run reaches at least 2 by the time it is visited.
					for(int x2 = (x + 1);x2 < 6;x2++)
					{
						if(_orbAry2[x2,y] == null || _orbPrmAry[x2,y] != OrbStatus.Nomal)
						{
							break;
						}
						if(_orbAry2[x,y].orb.name != _orbAry2[x2,y].orb.name)
						{
							break;
						}
						
						nsame[x,y,0]++;
						nsame[x2,y,0]++;
					}
					
					for(int y2 = (y + 1);y2 < 6;y2++)
					{
						if(_orbAry2[x,y2] == null || _orbPrmAry[x,y2] != OrbStatus.Nomal)
						{
							break;
						}
						
						if(_orbAry2[x,y].orb.name != _orbAry2[x,y2].orb.name)
						{
							break;
						}
						
						nsame[x,y,1]++;
						nsame[x,y2,1]++;
					}
					// Every cell in a line is cleared as the scan reaches it.
					if(nsame[x,y,0] >= 2 || nsame[x,y,1] >= 2)
					{
						isDel = true;
						StartCoroutine(DestroyBlockMotion(x,y));

						// A line is scored at the cell whose left (or lower) neighbour holds a
						// different count, which for a run is its first cell; later cells in the
						// run carry the same count as the one before.
						if(x == 0 || nsame[x - 1,y,0] != nsame[x,y,0])
						{
							if(nsame[x,y,0] >= 2)
							{
								Scoring(nsame[x,y,0],_orbData[Convert.ToInt32(_orbAry2[x,y].orb.name.Replace(ORB_NAME,string.Empty))].score);
								Comboing();
							}
						}

						if(y == 0 || nsame[x,y - 1,1] != nsame[x,y,1])
						{

							if(nsame[x,y,1] >= 2)
							{
								Scoring(nsame[x,y,1],_orbData[Convert.ToInt32(_orbAry2[x,y].orb.name.Replace(ORB_NAME,string.Empty))].score);
								Comboing();
							}
						}
					}
				}
			}
			
			return isDel;
		}

		/// <summary>
		/// Returns true when some cell has a one-swap move by the same patterns as Hints, and also
		/// as soon as any cell is empty, busy or an item, so such boards never count as dead.
		/// </summary>
		private bool IsConnect()
		{
			bool isStop = false;
			for(int x = 0;x < 6;x++)
			{
				for(int y = 0;y < 6;y++)
				{
					// Busy and item cells count as a move here, so a board is only judged dead
					// when fully idle and item-free.
					if(_orbAry2[x,y] == null || _orbPrmAry[x,y] != OrbStatus.Nomal || _orbAry2[x,y].orb.name.StartsWith(ITEM_NAME))
					{
						isStop = true;
						continue;
					}
					// Pattern order matches Hints so the move found here is the one Hints would
					// highlight.
					if(IsConnect(x,y,x + 1,y - 1))
					{
						if(IsConnect(x,y,x + 2,y - 1)
						   || IsConnect(x,y,x + 2,y)
						   || IsConnect(x,y,x,y + 1)
						   || IsConnect(x,y,x + 1,y + 1))
						{
							isStop = true;
							continue;
						}
					}
					if(IsConnect(x,y,x + 1,y))
					{
						if(IsConnect(x,y,x + 2,y + 1)
						   || IsConnect(x,y,x + 2,y - 1)
						   || IsConnect(x,y,x + 3,y))
						{
							isStop = true;
							continue;
						}
					}
					if(IsConnect(x,y,x + 1,y + 1))
					{
						if(IsConnect(x,y,x + 2,y)
						   || IsConnect(x,y,x + 2,y + 1)
						   || IsConnect(x,y,x + 1,y + 2)
						   || IsConnect(x,y,x,y + 2))
						{
							isStop = true;
							continue;
						}
					}
					if(IsConnect(x,y,x,y + 1))
					{
						if(IsConnect(x,y,x + 1,y + 2)
						   || IsConnect(x,y,x - 1,y + 2)
						   || IsConnect(x,y,x,y + 3))
						{
							isStop = true;
							continue;
						}
					}
					if(IsConnect(x,y,x + 3,y) && IsConnect(x,y,x + 2,y))
					{
						isStop = true;
						continue;
					}
					if(IsConnect(x,y,x,y + 3) && IsConnect(x,y,x,y + 2))
					{
						isStop = true;
						continue;
					}
				}
			}
			return isStop;
		}

		/// <summary>
		/// True when the second cell is on the board (0..5 each way), filled, idle and of the same
		/// kind; the first cell is assumed valid.
		/// </summary>
		private bool IsConnect(int XCoord,int YCoord,int XCoord2,int YCoord2)
		{
			if(Math.Abs(XCoord2 - 3f + 0.5f) > 3f 
				|| Math.Abs(YCoord2 - 3f + 0.5f) > 3f
				|| _orbAry2[XCoord2,YCoord2] == null
			  	|| _orbAry2[XCoord,YCoord].orb.name != _orbAry2[XCoord2,YCoord2].orb.name
			  	|| _orbPrmAry[XCoord2,YCoord2] != OrbStatus.Nomal)
			{
				return false;
			}
			return true;
		}
        #endregion

		#region ピース生成
		/// <summary>
		/// Puts an orb into a cell, reusing a queued one when available, places it at the cell
		/// centre, marks it idle and rolls either an orb kind or the mop item.
		/// </summary>
		private void BlockGeneration(int XCoord,int YCoord)
		{
			// Reused orbs keep their aura child; RandOrb or RandItem then sets its visibility.
			if(_delOrb.Count > 0)
			{
				_orbAry2[XCoord,YCoord] = _delOrb.Dequeue();
			}
			else
			{
				_orbAry2[XCoord,YCoord] = new orbObj();
				_orbAry2[XCoord,YCoord].orb = CommonUtil.Instance.SetChild(_parents.orb,_prefab.orb).gameObject;
				_orbAry2[XCoord,YCoord].aura = CommonUtil.Instance.SetChild(_orbAry2[XCoord,YCoord].orb,_prefab.aura).gameObject;
				_orbAry2[XCoord,YCoord].aura.SetActive(false);
			}
			
			_orbAry2[XCoord,YCoord].orb.transform.localScale = new Vector3(1f,1f,1f);
			_orbAry2[XCoord,YCoord].orb.transform.localPosition = new Vector2(XCoord * ORB_SIZE + (ORB_SIZE / 2),YCoord * ORB_SIZE + (ORB_SIZE / 2));
			_orbPrmAry[XCoord,YCoord] = OrbStatus.Nomal;
			// Random.Range with ints excludes the upper bound, so 49 is hit 1 time in 50.
			if(UnityEngine.Random.Range(0,ITEMS_POP_RATE) != 49)
			{
				RandOrb(XCoord,YCoord);
			}
			else
			{
				RandItem(XCoord,YCoord);
			}
		}

		/// <summary>
		/// Gives the cell a random kind 0..4, which sets its name, sprite and aura.
		/// </summary>
		private void RandOrb(int XCoord,int YCoord)
		{
			// Range(0, 5) yields 0..4; the digit is appended to the name and later parsed to read
			// its score.
			int num = UnityEngine.Random.Range(0,ICON);
			
			_orbAry2[XCoord,YCoord].orb.name = ORB_NAME + num;
			Image Target = _orbAry2[XCoord,YCoord].orb.GetComponent<Image>();
			// Aura tint follows the kind; kinds without the flag hide any aura left from a reused
			// orb.
			if(_auraFlg[num])
			{
				switch(num)
				{
				case 0:
					_orbAry2[XCoord,YCoord].aura.transform.GetComponent<Image>().color = CommonConst.ColorCodes.auraRed;
					break;
				case 1:
					_orbAry2[XCoord,YCoord].aura.transform.GetComponent<Image>().color = CommonConst.ColorCodes.auraYellow;
					break;
				case 2:
					_orbAry2[XCoord,YCoord].aura.transform.GetComponent<Image>().color = CommonConst.ColorCodes.auraGreen;
					break;
				case 3:
					_orbAry2[XCoord,YCoord].aura.transform.GetComponent<Image>().color = CommonConst.ColorCodes.auraBlue;
					break;
				case 4:
					_orbAry2[XCoord,YCoord].aura.transform.GetComponent<Image>().color = CommonConst.ColorCodes.auraPurple;
					break;
				}
				_orbAry2[XCoord,YCoord].aura.SetActive(true);
			}
			else
			{
				_orbAry2[XCoord,YCoord].aura.SetActive(false);
			}
			Target.sprite = _orbImg[num];
		}

		/// <summary>
		/// Turns the cell into the mop item; the name is always "Item4" and the aura is hidden.
		/// </summary>
		private void RandItem(int XCoord,int YCoord)
		{
			int num = 4;
			
			_orbAry2[XCoord,YCoord].orb.name = ITEM_NAME + num;
			_orbAry2[XCoord,YCoord].aura.SetActive(false);
			Image Target = _orbAry2[XCoord,YCoord].orb.GetComponent<Image>();
			Target.sprite = _mopImg;
		}
        #endregion

		#region ユーティリティ
		/// <summary>
		/// Converts a screen point into the given object's local space using the main camera.
		/// </summary>
		private Vector2 GetLocalPosition(GameObject parentObj,Vector2 v2Pos)
		{
			Vector2 ans = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(parentObj.GetComponent<RectTransform>(),v2Pos,Camera.main,out ans);
            return ans;
		}

		/// <summary>
		/// Truncates toward zero and divides by the cell size, e.g. (400, 190) gives column 2, row
		/// 1; negatives near zero also give 0, so callers check the sign first.
		/// </summary>
		private pos GetArrayPosition(Vector2 v2Pos)
		{
			return new pos()
			{
				_xPos = (int)Math.Truncate(v2Pos.x) / (int)ORB_SIZE,
				_yPos = (int)Math.Truncate(v2Pos.y) / (int)ORB_SIZE
			};
		}

		/// <summary>
		/// One board cell's visual: the orb image and its aura child.
		/// </summary>
		private class orbObj
		{
			public GameObject orb;
			public GameObject aura;
		}

		/// <summary>
		/// A cell index; -1 in both fields means none.
		/// </summary>
		private class pos
		{
			public int _xPos = -1;
			public int _yPos = -1;
		}

		/// <summary>
		/// Argument for FallPzl: column, emptied row, top row that moves, and 0 for a first drop or
		/// the step count of a continued drop.
		/// </summary>
		private class DelorbPos
		{
			public int _xPos;
			public int _yPos;
			public int _yMPos;
			public int _num;
		}
        #endregion

		#region ボタン
		/// <summary>
		/// Pauses by setting time scale to 0, which halts every WaitForSeconds coroutine, and hides
		/// the board so it cannot be studied while paused.
		/// </summary>
		public void PauseStopButton()
		{
			AudioManager.Instance.Play(SE_OK);
			_gameInfo.pause.SetActive(true);
			_parents.orb.SetActive(false);
			_parents.bubble.SetActive(false);
			Time.timeScale = 0f;
		}

		public void PauseStartButton()
		{
			AudioManager.Instance.Play(SE_OK);
			_gameInfo.pause.SetActive(false);
			_parents.orb.SetActive(true);
			_parents.bubble.SetActive(true);
			Time.timeScale = 1f;
		}

		/// <summary>
		/// Retire popup: confirming resumes time (needed for the fade) and returns to the puzzle
		/// start scene; cancelling unpauses and shows the board again.
		/// </summary>
		public void PauseRetireButton()
		{
			AudioManager.Instance.Play(SE_OK);
			_gameInfo.pause.SetActive(false);
			CommonUtil.Instance.ShowMinigamePop("パズルをリタイアしますか？","リタイア",45,true,() =>
			{
				Time.timeScale = 1f;
				PlayerPrefs.SetInt("next_scene",(int)BaseBtnController.SCENES.PUZZLE_START);     //次の遷移先を保存
				PlayerPrefs.Save();

				FadeBase.Instance.FadeInLoadLevel(CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.PUZZLE_START], 1.0f);
				FadeBase.Instance.FadeMake();
			},
			() =>
			{
				_gameInfo.pause.SetActive(false);
				_parents.orb.SetActive(true);
				_parents.bubble.SetActive(true);
				Time.timeScale = 1f;
			});
		}

		/// <summary>
		/// Each item can be used once; the button is disabled after use, and presses during a stop
		/// phase are ignored.
		/// </summary>
		public void UseItem1Button()
		{
			if(_stopFlg)
			{
				return;
			}
			if(_items[0].id != null)
			{
				UseItems(_items[0].id,-1,-1,0);
				_items[0].itemParent.transform.GetComponent<Button>().interactable = false;
			}
		}

		public void UseItem2Button()
		{
			if(_stopFlg)
			{
				return;
			}
			if(_items[1].id != null)
			{
				UseItems(_items[1].id,-1,-1,1);
				_items[1].itemParent.transform.GetComponent<Button>().interactable = false;
			}
		}

		/// <summary>
		/// Hands the final score and best combo to the result scene.
		/// </summary>
		public void NextButton()
		{
			PuzzleResultManager._score = _score;
			PuzzleResultManager._combo = _maxCombo;
		}

		/// <summary>
		/// Reopens the tutorial on demand; no completion callback is passed, so the tutorial stage
		/// is not changed.
		/// </summary>
		public void HelpButton()
		{
			_tutorialPop.PuzzleTutorialInit(_tutorialData,null);
			WindowBase.WindowAppearanceAnim(_tutorialPop.gameObject);
		}

        /// <summary>
        /// Item kinds; their integer values are sent to the server as item ids.
        /// </summary>
        public enum Items
        {
            Candy,
            Drink,
            MagnifyingGlass,
            Timer,
            Mop
        }
		#endregion

		#region その他
		/// <summary>
		/// Cell lifecycle: idle, swapping, falling, playing its clear animation, and emptied
		/// waiting to be refilled; only idle cells take part in swaps, matches and hints.
		/// </summary>
		public enum OrbStatus
		{
			Nomal,
			Move,
			Fall,
			Deleting,
			AfterDelete
		}

		/// <summary>
		/// Per-kind data from the server; `score` is the base passed to Scoring.
		/// </summary>
		public struct ORB_DATA
		{
			public int orbId;
			public int score;
		}

		/// <summary>
		/// Registered in Start to run before a scene transition, so this object goes away before
		/// the next scene.
		/// </summary>
		void Destoracter()
		{
			this.gameObject.SetActive(false);
			Destroy(gameObject);
		}

		void OnDestroy()
		{
            AudioManager.Instance.AudioReset();   //全部の音を削除
            Resources.UnloadUnusedAssets(); 
			// Clearing the static instance makes the next Instance lookup find the new scene's
			// object.
			_mInstance = null;
			_prefab = null;
			_char = null;
			_backGround = null;
			_parents = null;
			_items = null;
			_gameInfo = null;
			_effectImg = null;
			_resultBtn = null;
			_orbPrmAry = null;
			_bubbleAry = null;
			_orbAry2 = null;
			_swapSourcePos = null;
			_numImg = null;
			_imagePool = null;
			_orbImgPool = null;
			_itemImgPool = null;
			_orbData = null;
			_orbImg = null;
			_delOrb = null;
			_delOrbPos = null;
			_puzzleOrbMastLst = null;
			_puzzleItemLst = null;
			_mopImg = null;
			_auraFlg = null;
			coroutineTimeMethod = null;
			_tutorialPop = null;
			_tutorialData.Clear();
		}
        #endregion
    }
}
