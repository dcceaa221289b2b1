/*
 * Caches sprites by name after loading them from asset bundles. Callers first register
 * reservations with SetReservation, which groups sprite names per bundle and records a category
 * for each bundle. AssetBundleLoad then loads the reserved sprites bundle by bundle into the cache
 * and sets a bit in flagLoadFinish for each bundle's category. IsLoadFinish reads those bits, and
 * HasCahce and GetSprite read the cache. InitReservation clears the reservations and the finish
 * bits but keeps the cached sprites; InitCache clears only the cache.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CacheSpriteController
{
	private Dictionary<string, Sprite> cache;
	private Dictionary<string, List<string>> reservationData;
	private Dictionary<string, int> cacheCategory;
	/// <summary>
	/// Bit mask of finished categories: bit n is set once a bundle with category n has returned at
	/// least one sprite.
	/// </summary>
	private int flagLoadFinish;
	/// <summary>
	/// When true, IsLoadFinish reports every category from 0 to 31 as finished, whatever
	/// flagLoadFinish holds.
	/// </summary>
	private bool flagAllFinish;

	public CacheSpriteController()
	{
		this.cache = new Dictionary<string, Sprite>();
		this.reservationData = new Dictionary<string, List<string>>();
		this.cacheCategory = new Dictionary<string, int>();
	}

	~CacheSpriteController()
	{
		this.InitCache();
		this.cache = null;
		this.InitReservation();
		this.reservationData = null;
		this.cacheCategory = null;
	}

	/// <summary>
	/// 予約されたAssetBundleリストを削除する。
	/// </summary>
	public void InitReservation()
	{
		this.reservationData.Clear();
		this.cacheCategory.Clear();

		this.flagLoadFinish = 0;
		this.flagAllFinish = false;
	}

	/// <summary>
	/// キャッシュを初期化する。
	/// </summary>
	public void InitCache()
	{
		this.cache.Clear();
	}

	/// <summary>
	/// キャッシュがあるかを確認します。
	/// </summary>
	/// <returns><c>true</c>, if has cahce was heased, <c>false</c> otherwise.</returns>
	/// <param name="spriteName">Sprite name.</param>
	public bool HasCahce(string spriteName)
	{
		// A null or empty name returns false before the lookup, because Dictionary.ContainsKey
		// throws on a null key.
		if (!string.IsNullOrEmpty (spriteName) && this.cache.ContainsKey(spriteName)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Sprite取得
	/// </summary>
	public Sprite GetSprite (string spriteName) {
		if (null != this.cache && this.cache.ContainsKey (spriteName)) {
			return this.cache[spriteName];
		}
		return null;
	}

	/// <summary>
	/// すでに進捗情報に該当するSpriteが登録されているかをチェックする。
	/// </summary>
	/// <returns><c>true</c>, if set reservation was ised, <c>false</c> otherwise.</returns>
	/// <param name="assetBundleName">Asset bundle name.</param>
	/// <param name="spriteName">Sprite name.</param>
	public bool IsSetReservation(string assetBundleName, string spriteName)
	{
		if ( this.reservationData.ContainsKey (assetBundleName) && null != this.reservationData[assetBundleName]
			&& this.reservationData[assetBundleName].Contains (spriteName) ) {
			return true;
		}
		return false;
	}

	#region 予約関連
	/// <summary>
	/// 場面進捗情報に合わせて読み込むassetBundleの設定
	/// 「キャッシュするゲーム内画像ファイルの設定」
	/// </summary>
	public void SetReservation (string assetBundleName, string spriteName, int category)
	{
		if ( !string.IsNullOrEmpty (assetBundleName) && !string.IsNullOrEmpty (spriteName) ) {

			// The category is recorded only for the first reservation of a bundle; later calls for
			// the same bundle with another category keep the first one.
			if( !this.reservationData.ContainsKey (assetBundleName)){
				//初めてキーが設定されたらリストを用意。
				this.reservationData [assetBundleName] = new List<string> ();
				this.cacheCategory [assetBundleName] = category;
			}

			//カテゴリ順にロードするため、カテゴリを管理する
			this.reservationData [assetBundleName].Add(spriteName );
		}
	}
	#endregion

	/// <summary>
	/// 予約されたSpriteをAssetBundleごとに読み込んでキャッシュし、カテゴリのロード完了を記録するコルーチン。
	/// </summary>
	/// <param name="mono">Mono.</param>
	public IEnumerator AssetBundleLoad(MonoBehaviour mono)
	{
		LoadAssetBundle load = new LoadAssetBundle();

		// Reservations must not be added or cleared while this coroutine runs, because changing
		// the dictionary breaks the enumeration of its keys.
		foreach ( var assetBundleName in reservationData.Keys ) {

			// Yielding the started coroutine makes each bundle finish loading before the next one
			// starts.
			yield return mono.StartCoroutine (load.LoadResourcesMultiple (assetBundleName, this.reservationData [assetBundleName], (List<Sprite> spriteList) => {
				int category = this.cacheCategory.ContainsKey( assetBundleName ) ? this.cacheCategory[assetBundleName] : -1;

				// An empty or null result leaves that category's finish bit unset.
				if( null == spriteList || 0 == spriteList.Count ) {
					return ;
				}

				for (int i = 0; i < spriteList.Count; i++) {
					if( null != spriteList[i] ) {
						// Sprites are keyed by their own name, so a sprite from a later bundle
						// with the same name replaces the earlier one.
						this.cache [spriteList [i].name] = spriteList [i];
					}
				}
				// Masking with 0x1f keeps the shift within 0 to 31; for example, category 3 sets 1
				// << 3 = 8.
				this.flagLoadFinish |= 1 << (category & 0x1f);
			}));
		}
	}

	/// <summary>
	/// 指定カテゴリのSpriteのロードが終わっているかどうかを返却する。
	/// </summary>
	/// <returns><c>true</c>, if load finish was ised, <c>false</c> otherwise.</returns>
	/// <param name="category">Category.</param>
	public bool IsLoadFinish(int category)
	{
		// Only 0 to 31 map onto bits of the int mask.
		if (category < 0 || category >= 32)
		{
			return false;
		}

		if (this.flagAllFinish || (this.flagLoadFinish & (1 << category)) > 0)
		{
			return true;
		}
		return false;
	}

}
