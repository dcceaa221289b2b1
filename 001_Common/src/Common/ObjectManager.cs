/*
 * Drives one breakable object placed on a map: a static step loads master rows and sprite sheets
 * for a set of object ids, and each instance then places itself randomly within the map and shows
 * its first sprite once loading finishes. Hits advance a break counter that picks the sprite
 * frame, and past the limit the object updates score and mission counters in MainManager, hides
 * itself and spawns an item. Sprite and master caches are static and shared by all instances, so
 * ObjectImgLoad must run before ObjectSetting.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Common.DataAccess;
using Scene;

namespace Common
{
	public class ObjectManager : MonoBehaviour
	{
		/// <summary>
		/// Filled asynchronously by CommonUtil.GetAssetSprites, keyed by each object's graphics
		/// name; each array needs at least _objBrakeCnt + 2 frames because BreakObject indexes up
		/// to _objBrakeCnt + 1.
		/// </summary>
		private static Dictionary<string, Sprite[]> _spritesArry = new Dictionary<string, Sprite[]>();
		private static Dictionary<int,ObjectMaster> _objDataList = new Dictionary<int, ObjectMaster>();

		[SerializeField] private GameObject _itemObj = null;
		private int _objBrakeCnt = 3;

		private SpriteRenderer _objImg = null;

		private ObjectMaster _objData = new ObjectMaster();

		private int _tapCnt = 0;
		private int _breakCnt = 0;

		private Vector2 _mapSizeDelta = Vector2.zero;
		private float _areaRate = 0;

		/// <summary>
		/// Receives every trigger contact except with other objects on ObjectLayer.
		/// </summary>
		public static Action<Collider2D> coliderCallback = null;
		public static void ObjectImgLoad (string[] objIds)

		{
			List<string> objList = new List<string> ();
			foreach (var id in objIds)
			{
				
				// Each id string is converted to an int and matched against the object master
				// table; a later duplicate id overwrites the cached row.
				ObjectMaster objData = GameDataModule.Find<ObjectMaster> (GameDataModule.GetData<ObjectMaster> (CommonConst.MASTER_RES_DATA [5]), rowData => rowData.id == Convert.ToInt32 (id));
				_objDataList [objData.id] = objData;

				objList.Add (objData.graphics);
			}
			CommonUtil.Instance.GetAssetSprites(CommonConst.ASSET_BUNDLE_NAMES["OBJECT"], objList.ToArray (), _spritesArry);

		}
		/// <summary>
		/// Ids not cached by ObjectImgLoad are ignored. _areaRate is the smaller free fraction of
		/// the map after subtracting the collider size scaled by 100, e.g. map 1000x800 and size
		/// 100x100 gives min(0.9, 0.875) = 0.875.
		/// </summary>
		public void ObjectSetting (int objId,RectTransform map)
		{
			if (!_objDataList.ContainsKey (objId)) {
				return;
			}
			_objData = _objDataList [objId];

			_objImg = transform.GetComponent<SpriteRenderer> ();
			_mapSizeDelta = map.sizeDelta;

			Vector2 objSize = _objImg.gameObject.GetComponent<BoxCollider2D>().size * 100; 
			_areaRate = Math.Min((map.sizeDelta.x - objSize.x) / map.sizeDelta.x , (map.sizeDelta.y - objSize.y) / map.sizeDelta.y);

			transform.localPosition = CommonUtil.Instance.SetRandomPos (_mapSizeDelta.x , _mapSizeDelta.y,_areaRate,_areaRate);
			StartCoroutine (setFirstImg ());
		}

		/// <summary>
		/// Waits until the sprite load has produced an entry for this graphics name, then shows
		/// frame 0.
		/// </summary>
		System.Collections.IEnumerator setFirstImg() {
			while (CommonUtil.IsEmpty(_spritesArry, _objData.graphics) || _spritesArry [_objData.graphics] == null)
			{
				yield return null;
			} 

			_objImg.sprite = _spritesArry [_objData.graphics] [0];

		}

		/// <summary>
		/// Overlapping another object moves this one to a fresh random position instead of
		/// notifying the callback.
		/// </summary>
		void  OnTriggerEnter2D (Collider2D collider)
		{
			if (collider.gameObject.layer == LayerMask.NameToLayer ("ObjectLayer")) {
				transform.localPosition = CommonUtil.Instance.SetRandomPos (_mapSizeDelta.x , _mapSizeDelta.y,_areaRate,_areaRate);
				return;
			}
			if (coliderCallback != null) {
				coliderCallback.Invoke (collider);
			}
		}
		/// <summary>
		/// A cnt of 4 applies at once; any other value only counts on every third call. The result
		/// is clamped to 0..4, e.g. _breakCnt 2 plus 4 gives 4, which exceeds 3 and breaks the
		/// object.
		/// </summary>
		public void BreakObject(int cnt)
		{
			if (cnt != 4) {
				_tapCnt += 1;
				if (_tapCnt == 3) {
					_tapCnt = 0;
					_breakCnt = Mathf.Clamp (_breakCnt += cnt, 0, _objBrakeCnt + 1); 
				}
			} else {
				_breakCnt = Mathf.Clamp (_breakCnt += cnt, 0, _objBrakeCnt + 1); 
			}
			AudioManager.Instance.Play ("SE_object_crazing");
			MainManager.GetMainManager()._getBreakEffect.transform.localPosition = transform.localPosition;
			MainManager.GetMainManager()._getBreakEffect.Play ();
			_objImg.sprite = _spritesArry [_objData.graphics][_breakCnt];
			if (_breakCnt > _objBrakeCnt) {
				// The score text is parsed allowing thousands separators, incremented and written
				// back with separators.
				MainManager.GetMainManager ()._getScoreText.text = (int.Parse(MainManager.GetMainManager ()._getScoreText.text, System.Globalization.NumberStyles.AllowThousands) + 1).ToString ("N0");

				if (MainManager._getMissionData.category == 2) {
					
					if (MainManager._getMissionData.targetId == -1) {
						
						MainManager._addCaptureCnt = 1;
						MainManager.GetMainManager ().SetCaptureNum ();
					}
				}
					
				// Disabling the collider stops further hits while destroyObj runs.
				_objImg.GetComponent<Collider2D> ().enabled = false;
				MainManager._setObjBreakInfo = _objData;
				CorsorCntroller.removeBreakObj = gameObject;
				if (CorsorCntroller.getBreakObjList.Count <= 0) {
					MainManager.GetMainManager ()._getObjBreakBtn.gameObject.SetActive (false);
				}

				StartCoroutine(destroyObj());   
			}
		}

		/// <summary>
		/// The half-second delay lets the break sound start before the object is hidden and the
		/// item appears at its position.
		/// </summary>
		public System.Collections.IEnumerator destroyObj()
		{
			AudioManager.Instance.Play ("SE_object_break");
			yield return new WaitForSeconds (0.5f);
			gameObject.SetActive (false);
			Transform item = CommonUtil.Instance.SetChild (MainManager.GetMainManager ()._getTargetStorage, _itemObj,null,true);
			item.transform.localPosition = transform.localPosition;
		}

		/// <summary>
		/// Clears only the sprite cache; master rows in _objDataList remain.
		/// </summary>
		public static void Reset ()
		{
			_spritesArry.Clear ();
		}

	}

}
