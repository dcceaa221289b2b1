/*
 * Shows the mansion as a vertical stack of floors and moves between them by swipe, by zoom toggle
 * or by request. LoadHomeData asks the server for the floor count and each floor's interior, and
 * GetDefaultFloor activates and paints those floors. SetFloor is the single point that changes
 * _nowFloorCnt and the target offset _selectPos; it locks input with _isAnime until ChangeAnimeFlg
 * clears it. UnlockFloor buys one more floor, and UnlockFloorSet adds it and moves to it. The
 * floor count is static, so other scene objects read it through _acceMaxFloorCnt.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

using Common;
using ApiAccess;
using Common.DataAccess;

namespace Scene
{
	public class MansionController : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
	{
		float _startPos;
		float _endPos;
		/// <summary>
		/// Target vertical offset passed to the move animation, computed from floor number and
		/// _floorSize.
		/// </summary>
		float _selectPos;

		bool _isAnime = false;
		/// <summary>
		/// True while the top floor is shown, which changes how the next drag down is mapped.
		/// </summary>
		bool _isMax = false;
		/// <summary>
		/// Set only by a swipe, then cleared after one SetFloor, so the top-floor adjustment
		/// applies only to drags.
		/// </summary>
		bool _isDrag = false;
		public int _beforeFloor = 1;
		public int _nowFloorCnt = 1;
		/// <summary>
		/// Height of one floor in local units at full scale. ZoomControll rescales it by 0.4.
		/// </summary>
		float _floorSize = 644f;
		/// <summary>
		/// Static, so the value survives across instances and is seen by MakeOverManager. It is 2
		/// until home data or an unlock changes it.
		/// </summary>
		static int _maxFloorCnt = 2;

		public bool _isZoom = true;

		[SerializeField]
		RectTransform _rectTrans = null;

		[SerializeField]
		GameObject[] _floorCntLabel = new GameObject[11];

		[SerializeField]
		HomeBgScrollManager _homeBgManager = null;

		[SerializeField]
		Image _zoomImg = null;

		[SerializeField]
		Sprite[] _zoomSprite = null;

		Button _zoomBtn;

		//API関連
		string API_KEY_USER_ID = "user_id";
		string API_KEY_HOME_DATA = "home_data";
		string API_KEY_HIERARCHY = "hierarchy";
		string API_KEY_FLOOR_1 = "floor1";
		string API_KEY_FLOOR_2 = "floor2";
		string API_KEY_FLOOR_3 = "floor3";
		string API_KEY_FLOOR_4 = "floor4";
		string API_KEY_FLOOR_5 = "floor5";
		string API_KEY_FLOOR_6 = "floor6";
		string API_KEY_FLOOR_7 = "floor7";
		string API_KEY_FLOOR_8 = "floor8";
		string API_KEY_FLOOR_9 = "floor9";
		string API_KEY_FLOOR_10 = "floor10";
		string API_KEY_FLOOR_11 = "floor11";
		string API_KEY_FLOOR_12 = "floor12";
		string API_KEY_SHOP_ID = "shop_id";
		string API_KEY_NUM = "num";
		string API_KEY_BUY_RESULT = "buy_result";

		//CSV情報
		string CSV_INTERIOR = "interior_master";

		string SE_KEY_ELAVATOR = "SE_elavator";
		string SE_KEY_SCALING = "SE_scaling";
		string SE_KEY_EXTENSION = "SE_extension";


		/// <summary>
		/// [プロパティ]最大フロア数
		/// </summary>
		public static int _acceMaxFloorCnt
		{
			get
			{
				return _maxFloorCnt;
			}
		}

		/// <summary>
		/// [内部処理用] インスタンス生成時の処理
		/// </summary>
		void Awake()
		{
			FadeBase.Instance.SetBeforeTransitionAction(Destoracter);
			_zoomBtn = _zoomImg.GetComponent<Button>();
		}

		/// <summary>
		/// [API用] ユーザーのお部屋データを取得
		/// </summary>
		public void LoadHomeData()
		{
			IDictionary sendDate = new Dictionary<string, object>();
			sendDate[API_KEY_USER_ID] = PlayerPrefs.GetString("user_id");

			ApiRequest apiRequest = new ApiRequest(ApiConfig.HOME_DATA, sendDate, GetDefaultFloor);
			ApiModule.ModuleInstance.SetApiRequest(apiRequest);
			ApiModule.ModuleInstance.AccessStart();
		}

		/// <summary>
		/// [API用] ユーザーのうちデータ情報を受け取って処理を行う
		/// </summary>
		/// <param name="receiveData">お部屋情報</param>
		public IEnumerator GetDefaultFloor(IDictionary receiveData)
		{
			if (!CommonUtil.IsEmpty(receiveData, API_KEY_HOME_DATA))
			{
				var dataList = receiveData[API_KEY_HOME_DATA] as IList;
				IDictionary homeData = dataList[0] as IDictionary;

				// The hierarchy value decides how many floor objects below are activated. All
				// twelve floor keys are read regardless.
				_maxFloorCnt = System.Convert.ToInt32(homeData[API_KEY_HIERARCHY]);

				int[] floorBgArray = new int[]
				{
					System.Convert.ToInt32(homeData[API_KEY_FLOOR_1]),
					System.Convert.ToInt32(homeData[API_KEY_FLOOR_2]),
					System.Convert.ToInt32(homeData[API_KEY_FLOOR_3]),
					System.Convert.ToInt32(homeData[API_KEY_FLOOR_4]),
					System.Convert.ToInt32(homeData[API_KEY_FLOOR_5]),
					System.Convert.ToInt32(homeData[API_KEY_FLOOR_6]),
					System.Convert.ToInt32(homeData[API_KEY_FLOOR_7]),
					System.Convert.ToInt32(homeData[API_KEY_FLOOR_8]),
					System.Convert.ToInt32(homeData[API_KEY_FLOOR_9]),
					System.Convert.ToInt32(homeData[API_KEY_FLOOR_10]),
					System.Convert.ToInt32(homeData[API_KEY_FLOOR_11]),
					System.Convert.ToInt32(homeData[API_KEY_FLOOR_12])
				};

				// Floors are zero-based here: floorCnt 0 is floor object 0, painted with the
				// floor1 interior.
				int floorCnt = 0;
				while (floorCnt < _maxFloorCnt)
				{
					Transform floor = HomeManager.Instance._floorObject[floorCnt].transform;
					floor.gameObject.SetActive(true);
					Image floorBg = floor.FindChild("RoomBG").GetComponent<Image>();

					// Looks up the interior master row whose id matches this floor's stored value,
					// then uses its graphics key to pick the sprite.
					var interiorData = GameDataModule.Find<InteriorMaster>(CSV_INTERIOR, (local) =>
					{
						return local.id == System.Convert.ToInt32(floorBgArray[floorCnt]);
					});

					floorBg.sprite = HomeManager.Instance._interiorImgPool[interiorData.graphics];

					floorCnt++;
				}
				// Further home loading only starts once the floors are set up.
				StartCoroutine(HomeManager.Instance.OyajiDataLoad());
			}
			yield break;
		}
        /// <summary>
        /// [スワイプ用] ドラッグ操作時開始時の処理
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
		{
			_startPos = eventData.position.y;
		}
        /// <summary>
        /// [スワイプ用] ドラッグ操作時の処理
        /// </summary>
        public void OnDrag(PointerEventData eventData)
		{
		}
        /// <summary>
        /// [スワイプ用] ドラッグ操作時終了時の処理
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
		{
			if (_isAnime) { return; }
			_endPos = eventData.position.y;

			// Swipes shorter than 30 pixels are ignored.
			if (System.Math.Abs(_startPos - _endPos) >= 30f)
			{
				_isDrag = true;
				// Screen y grows upward, so a finger moving down asks for the next higher floor.
				if (_startPos >= _endPos) //下方向へのドラッグ
				{
					if (_nowFloorCnt < _maxFloorCnt )
					{
						SetFloor(_nowFloorCnt + 1);
					}
				}
				else //上方向へのドラッグ
				{
					// From floor 1 this asks for floor 0, which SetFloor rejects without moving.
					if (_nowFloorCnt > 0)
					{
						SetFloor(_nowFloorCnt - 1);
					}
				}
			}
		}
		/// <summary>
		/// [内部呼び出し]指定されたフロアへ移動する処理
		/// </summary>
		/// <param name="floorCnt">指定するフロア的位置</param>
		public bool SetFloor(int floorCnt)
		{
			// Rejected before the zoom button is disabled, so a request for floor 0 or below
			// leaves everything untouched.
			if (floorCnt <= 0)
			{
				return false;
			}

			// While an animation is already running, only this line takes effect and the method
			// still returns true.
			_zoomBtn.interactable = false;
			bool _isMove = true;
			if (!_isAnime)
			{
				_isAnime = true;

				if (_maxFloorCnt == floorCnt)
				{
					_beforeFloor = _nowFloorCnt;

					_nowFloorCnt = floorCnt;

					// The top floor shares its offset with the floor below. With 3 floors, floor 3
					// gives -644 + -644 * 0 = -644, the same as floor 2 in the branch below.
					_selectPos = -_floorSize + (-_floorSize) * (floorCnt - 3);

					_isMax = true;

					_homeBgManager.ScrollBG(floorCnt - 1);
					AudioManager.Instance.Play(SE_KEY_ELAVATOR);
				}
				else if (_maxFloorCnt >= floorCnt + 1 && floorCnt > 0)
				{
					_beforeFloor = _nowFloorCnt;

					// After a drag down from the top floor, the target drops one further. With 3
					// floors at floor 3, a drag down asks for floor 2, floorCnt becomes 1, and the
					// offset is -644 + 644 = 0.
					_nowFloorCnt = (_isMax && _isDrag && floorCnt - 1 > 0) ?
						floorCnt -= 1 : floorCnt;

					_selectPos = -_floorSize + (-_floorSize) * (floorCnt - 2);

					_isMax = false;

					_homeBgManager.ScrollBG(floorCnt);
					AudioManager.Instance.Play(SE_KEY_ELAVATOR);
				}
				else
				{
					// Beyond the top floor nothing changes, but the labels and the move to the
					// previous offset still run, and ChangeAnimeFlg still has to clear _isAnime.
					_isMove = false;
				}
				FloorLabelSetting();
				// ChangeAnimeFlg is passed by name for the end of this move. It is the only place
				// that clears _isAnime.
				AnimationController.MoveTo(gameObject, 0.5f, true, "ChangeAnimeFlg", _rectTrans.localPosition.x, _selectPos);
				_isDrag = false;
			}
			return _isMove;
		}
		/// <summary>
		/// [内部処理用] 移動したフロアを数字リストで知らせる画像を表示する
		/// </summary>
		void FloorLabelSetting()
		{
			for (int i = 0; i < _floorCntLabel.Length; i++)
			{
				if (_isZoom)
				{
					// When zoomed in, shows only the current floor's label and the label at index
					// max-2. With 3 floors on floor 1, labels 0 and 1 are shown.
					_floorCntLabel[i].SetActive(_nowFloorCnt == i + 1 || _maxFloorCnt - 2 == i);
				}
				else
				{
					_floorCntLabel[i].SetActive(true);
				}
			}
		}
		/// <summary>
		/// [内部処理用] 処理が終了したか返す処理
		/// </summary>
		public void ChangeAnimeFlg()
		{
			// Re-enables the zoom button and accepts new moves.
			_zoomBtn.interactable = true;
			_isAnime = false;
		}

		/// <summary>
		/// [ボタン用] ズーム処理
		/// </summary>
		public void ZoomControll()
		{
			_isZoom = !_isZoom;
			// Resets the view to the bottom floor before scaling, so offsets begin again from 0.
			_rectTrans.localPosition = new Vector3(_rectTrans.localPosition.x, 0f, _rectTrans.localPosition.z);
			iTween.ScaleTo(gameObject, (_isZoom == false) ? new Vector3(0.4f, 0.4f, 1f) : new Vector3(1f, 1f, 1f), 0.5f);
			_selectPos = _startPos = _endPos = 0f;

			// Zooming out multiplies the floor height by 0.4, and zooming in divides it by 0.4.
			// For example, 644 becomes 257.6 and back to 644.
			_floorSize = (_isZoom) ?
				_floorSize / 0.4f : _floorSize * 0.4f;
			
			_zoomImg.sprite = (_isZoom) ?
				_zoomSprite[0] : _zoomSprite[1];

			// Does not go through SetFloor, so _isAnime and _beforeFloor are left as they were.
			_nowFloorCnt = 1;
			_homeBgManager.ScrollBG(_nowFloorCnt);
			FloorLabelSetting();

			AudioManager.Instance.Play(SE_KEY_SCALING);
		}

        /// <summary>
        /// [ボタン用] エレベーターを解放する
        /// </summary>
        public void UnlockFloor()
        {
            // Twelve floors is the upper limit, matching the twelve floor keys in the home data.
            if (_maxFloorCnt < 12)
            {
                IDictionary sendData = new Dictionary<string, object>();
                sendData[API_KEY_USER_ID] = PlayerPrefs.GetString("user_id");
                sendData[API_KEY_SHOP_ID] = 100;
                sendData[API_KEY_NUM] = 1;

                ApiRequest apiRequest = new ApiRequest(ApiConfig.SHOP_BUY_DATA, sendData, UnlockFloorSet);
                ApiModule.ModuleInstance.SetApiRequest(apiRequest);
                ApiModule.ModuleInstance.AccessStart();
            }
            else
            {
                CommonUtil.Instance.ShowMsgPop(MsgConst.CAUTION_MSG[9]);
            }
        }

        /// <summary>
        /// [API用]フロアを解禁する
        /// </summary>
        /// <param name="receiveData">フロアが解禁されたかどうか</param>
        public IEnumerator UnlockFloorSet(IDictionary receiveData)
        {
            if (System.Convert.ToBoolean(receiveData[API_KEY_BUY_RESULT]))
            {
                // The zero-based index equal to the old count is the first floor object not yet
                // shown. With 2 floors, object 2 (floor 3) is activated.
                Transform floor = HomeManager.Instance._floorObject[_maxFloorCnt].transform;
                floor.gameObject.SetActive(true);
                _maxFloorCnt++;

                // A new floor gets the interior item with id 0 as its background.
                var defaultImgKey = HomeManager.Instance._interiorItemDataList.Find((localData) =>
                {
                    return localData.id == 0;
                }).graphics;
                floor.FindChild("RoomBG").GetComponent<Image>().sprite = HomeManager.Instance._interiorImgPool[defaultImgKey];

                // Moves to the new top floor, which takes the top-floor branch of SetFloor.
                SetFloor(_maxFloorCnt);
                _homeBgManager.ScrollBG(_maxFloorCnt);

                AudioManager.Instance.Play(SE_KEY_EXTENSION);
                HeaderManager.ReLoadUserData();
            }
            else
            {
                CommonUtil.Instance.ShowMsgPop(MsgConst.CAUTION_MSG[13]);
            }
            yield break;
        }

        /// <summary>
        /// [内部処理用]現在表示されているフロアを返す
        /// </summary>
        public Transform GetNowPagePanel()
		{
			// Floor panels are child objects named by their floor number, such as "2".
			return transform.FindChild(_nowFloorCnt.ToString());
		}

		/// <summary>
		/// [内部処理用] インスタンス破棄時の処理
		/// </summary>
		void Destoracter()
		{
			// Registered in Awake with FadeBase, so the object is removed before a scene
			// transition.
			gameObject.SetActive(false);
			Destroy(gameObject);

		}

		void OnDestroy()
		{
			_zoomImg = null;

			_zoomSprite = null;

			_floorCntLabel = null;

		}

	}
}
