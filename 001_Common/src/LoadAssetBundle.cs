using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Common;
using System;

public class LoadAssetBundle
{
	/// <summary>
	/// Identity rotation, used when instantiating prefabs at a world position.
	/// </summary>
	readonly Quaternion rotation = Quaternion.Euler(0f, 0f, 0f);
	/// <summary>
	/// Unit scale, written back to instantiated objects whose local x or y scale is above 1.
	/// </summary>
	readonly Vector3 Scale = new Vector3(1f, 1f, 1f);

	/// <summary>
	/// Shared by every instance: maps a suffixed bundle name to true while a LoadResources or
	/// LoadSetSprite call is using that bundle. Entries are removed on each exit path those methods
	/// handle, so a name left here makes later calls for that bundle wait.
	/// </summary>
	static Dictionary<string, bool> loadingList = new Dictionary<string, bool>();
	/// <summary>
	/// Shared by every instance: holds "bundleName:assetName" strings, or bare bundle names for the
	/// voice, SE and sprite-list loaders, while a load is in progress. A key is added once per call
	/// and removed with List.Remove, which drops only the first equal entry, so two concurrent
	/// calls for the same asset each need their own removal.
	/// </summary>
	static List<string> loadingFiles = new List<string>();

	/// <summary>
	/// Returns the live static dictionary, not a copy, so callers see and can change the same
	/// entries the loaders use.
	/// </summary>
	public static Dictionary<string, bool> isLoading
	{
		get
		{
			return loadingList;
		}
	}

	/// <summary>
	/// Returns the live static list that the loaders add to and remove from.
	/// </summary>
	public static List<string> _accessLoadingFiles
	{
		get
		{
			return loadingFiles;
		}
		// Any assignment, whatever its value, replaces the static list with a new empty one; the
		// assigned value is not stored.
		set
		{
			loadingFiles = new List<string>();
		}
	}
	
	public IEnumerator LoadPrefab(string bundleName,List<Vector3> pos)
	{
		bundleName = CheckPlatForm (bundleName);
		// Unity's cache must be ready before a WWW load; this polls once per frame until it is.
		while (!Caching.ready)
		{
			yield return null;
		}
    	WWW www = null;
		try
		{
			
			www = new WWW("file://" + CommonConst.ASSET_BUNDLE_DIRECTORY_PATH + bundleName + ".unity3d");
		}
		catch (Exception error)
		{

			Debug .Log("---------PrefabERROR" + error.Message);
			yield break;
		}
		// The yield sits outside the try blocks because C# does not allow yield return inside a
		// try that has a catch clause.
		yield return www;
		try
		{
			// The throw is caught by the catch just below, so a failed download only logs and ends
			// the coroutine; nothing is thrown to the caller.
			if (www.error != null)
			{
				
				throw new UnityException("WWW download had an error" + www.error);
			}
		}
		catch (Exception error)
		{
			Debug.Log("---------Prefab_error" + error.Message);
			yield break;
		}

        // Building the bundle from the downloaded bytes asynchronously; the yield resumes once the
        // bundle is ready.
        AssetBundleCreateRequest Assetpromise = AssetBundle.LoadFromMemoryAsync(www.bytes);
        yield return Assetpromise;

        AssetBundle bundle = Assetpromise.assetBundle;

        UnityEngine.Object[] objects = bundle.LoadAllAssets();
        List<UnityEngine.Object> Tests = new List<UnityEngine.Object>();
        Tests.AddRange(objects);
                int s = 0;
            foreach (UnityEngine.Object Bundle in Tests)
             {
                             
                             UnityEngine.Object.Instantiate(Bundle, pos[s], rotation);
                            s++;
             }

        // Unload(false) frees the bundle data but leaves already loaded assets and the instances
        // made from them alive.
        bundle.Unload(false);
        www.Dispose();
    }
	/// <summary>
	/// Finds the first GameObject asset whose name equals prefabName and passes that asset's
	/// transform to transformCallback; it does not instantiate it. If no asset matches, the
	/// callback is not called. The "bundle:prefab" key stays in loadingFiles for the whole load.
	/// </summary>
	public IEnumerator LoadPrefab(string bundleName, string prefabName, Action<Transform> transformCallback)
	{
		bundleName = CheckPlatForm (bundleName);
        _accessLoadingFiles.Add(bundleName + ":" + prefabName);
		while (!Caching.ready)
		{
			yield return null;
		}
		WWW www = null;
		try
		{
			
			www = new WWW("file://" + CommonConst.ASSET_BUNDLE_DIRECTORY_PATH + bundleName + ".unity3d");
		}
		catch (Exception error)
		{
            _accessLoadingFiles.Remove(bundleName + ":" + prefabName);
			Debug .Log("---------PrefabERROR" + error.Message);
			yield break;
			
		}
		yield return www;
		try
		{
			if (www.error != null)
			{
                _accessLoadingFiles.Remove(bundleName + ":" + prefabName);
                throw new UnityException("WWW download had an error" + www.error);
                
			}
		}
		catch (Exception error)
		{
			Debug.Log("---------Prefab_error" + error.Message);
            _accessLoadingFiles.Remove(bundleName + ":" + prefabName);
            yield break;
			
		}
		AssetBundleCreateRequest Assetpromise = AssetBundle.LoadFromMemoryAsync (www.bytes);
		yield return Assetpromise;
		AssetBundle bundle = Assetpromise.assetBundle;
		UnityEngine.Object[] Bundle = bundle.LoadAllAssets ();
		
		// The loop skips anything that is not a GameObject and stops at the first name match, so a
		// later asset with the same name is ignored.
		short i = 0;
		for (; i < Bundle.Length; i++) 
		{

			if (Bundle [i] as GameObject == null)
				continue;
			
			if (Bundle [i].name == prefabName)
			{
				
				transformCallback.Invoke ((Bundle[i] as GameObject).transform);
				break;
			}
		}
        // The prefab asset passed to the callback stays loaded after this because the bundle is
        // unloaded with false.
        AssetBundleUnLoad(www, bundle);
        _accessLoadingFiles.Remove(bundleName + ":" + prefabName);

    }
    /// <summary>
    /// Instantiates each GameObject asset under _parent. The position is pos[i], where i counts
    /// every asset, including skipped non-GameObjects, so pos must cover the full asset count. For
    /// example, with assets [Texture, Prefab], the prefab uses pos[1].
    /// </summary>
    public IEnumerator LoadPrefab(string bundleName,Transform _parent, List<Vector3> pos)
	{
		bundleName = CheckPlatForm (bundleName);
		while (!Caching.ready)
		{
			yield return null;
		}
		WWW www = null;
		try
		{
			
			www = new WWW("file://" + CommonConst.ASSET_BUNDLE_DIRECTORY_PATH + bundleName + ".unity3d");
		}
		catch (Exception error)
		{
			Debug .Log("---------PrefabERROR" + error.Message);
            
			yield break;
			
		}
		yield return www;
		try
		{
			if (www.error != null)
			{
                
                throw new UnityException("WWW download had an error" + www.error);
                
			}
		}
		catch (Exception error)
		{
			Debug.Log("---------Prefab_error" + error.Message);
            
			yield break;
			
		}
		AssetBundleCreateRequest Assetpromise = AssetBundle.LoadFromMemoryAsync (www.bytes);
		yield return Assetpromise;
		AssetBundle bundle = Assetpromise.assetBundle;
		UnityEngine.Object[] Bundle = bundle.LoadAllAssets ();
	
		short i = 0;
		for (; i < Bundle.Length; i++) 
		{
			if (Bundle [i] as GameObject == null)
				continue; 


            GameObject go = (GameObject)UnityEngine.Object.Instantiate(Bundle[i], pos[i], rotation);
            // SetParent with false keeps the instance's local values, so the world position given
            // to Instantiate is then read as a local offset under _parent.
            go.transform.SetParent(_parent, false);
            // Only scale above 1 on x or y is reset; an instance scaled to 0.5 keeps that scale.
            if (go.transform.localScale.x > 1 || go.transform.localScale.y > 1)
            {
                go.transform.localScale = Scale;
            }



        }

        AssetBundleUnLoad (www, bundle);
    }
	public IEnumerator LoadPrefab(string bundleName, string prefabName, Vector3 pos)
	{
		bundleName = CheckPlatForm (bundleName);
		while (!Caching.ready)
		{
			yield return null;
		}
		WWW www = null;
		try
		{
			
			www = new WWW("file://" + CommonConst.ASSET_BUNDLE_DIRECTORY_PATH + bundleName + ".unity3d");
		}
		catch (Exception error)
		{
			Debug .Log("---------PrefabERROR" + error.Message);
			yield break;
			
		}
		yield return www;
		try
		{
			if (www.error != null)
			{

				throw new UnityException("WWW download had an error" + www.error);
			}
		}
		catch (Exception error)
		{
			Debug.Log("---------Prefab_error" + error.Message);
			yield break;
			
		}
		AssetBundle bundles = www.assetBundle;
		// Logs the asset count; this calls LoadAllAssets a second time just for the log.
		Debug.Log (bundles.LoadAllAssets().Length);
		UnityEngine.Object[] Bundle = bundles.LoadAllAssets ();
		short i = 0;
		for (; i < Bundle.Length; i++) 
		{

			if (Bundle [i] as GameObject == null)
				continue; 
			
			if (Bundle [i].name == prefabName) 
			{
				UnityEngine.Object.Instantiate (Bundle [i], pos, rotation);
			}
		}
		AssetBundleUnLoad (www, bundles);
	}
	/// <summary>
	/// Instantiates each GameObject asset named prefabName, parents it under _parent, and places it
	/// at local position pos. Non-GameObject assets with that name are skipped.
	/// </summary>
	public IEnumerator LoadPrefab(string bundleName, string prefabName,Transform _parent, Vector3 pos)
	{
		bundleName = CheckPlatForm (bundleName);
		while (!Caching.ready)
		{
			yield return null;
		}
		WWW www = null;
		try
		{
			
			www = new WWW("file://" + CommonConst.ASSET_BUNDLE_DIRECTORY_PATH + bundleName + ".unity3d");
		}
		catch (Exception error)
		{
			Debug .Log("---------PrefabERROR" + error.Message);
			yield break;
			
		}
		yield return www;
		try
		{
			if (www.error != null)
			{
				throw new UnityException("WWW download had an error" + www.error);
			}
		}
		catch (Exception error)
		{
			Debug.Log("---------Prefab_error" + error.Message);
			yield break;
			
		}
		AssetBundle bundles = www.assetBundle;
		UnityEngine.Object[] Bundle = bundles.LoadAllAssets ();

		short i = 0;
		for (; i < Bundle.Length; i++) 
		{
			if(Bundle [i].name == prefabName)
			{
				if (Bundle [i] as GameObject == null)
					continue; 
				
				GameObject obj = (GameObject)UnityEngine.Object.Instantiate (Bundle [i]);
				obj.transform.SetParent (_parent, false);
				if (obj.transform.localScale.x > 1 || obj.transform.localScale.y > 1)
				{
					obj.transform.localScale = Scale;
				}
				// Set after parenting, so pos is relative to _parent.
				obj.transform.localPosition = pos;
			}
		}
		AssetBundleUnLoad (www, bundles);
	}
		
	/// <summary>
	/// Sets _image.sprite to the sprite named resourcesName from the bundle. If no sprite has that
	/// name, LoadAsset returns null and the image's sprite becomes null. The call waits while
	/// loadingList holds true for this bundle and then claims it, so only one of these loads per
	/// bundle runs at a time.
	/// </summary>
	public IEnumerator LoadResources(string bundleName, string resourcesName, Image _image)
	{
		bundleName = CheckPlatForm (bundleName);
        // The loadingFiles key is added before the wait, so a queued call is already counted as in
        // flight.
        _accessLoadingFiles.Add(bundleName + ":" + resourcesName);
		// Waits while CommonUtil.IsEmpty reports an entry for this bundle and that entry is true;
		// after the wait, Dictionary.Add throws if the key is still present.
		while (!CommonUtil.IsEmpty (loadingList, bundleName) && loadingList [bundleName])
		{
			yield return null;
		}
		// Claims the bundle. Every exit below removes this key again so waiting calls can proceed.
		loadingList.Add (bundleName, true);
		while (!Caching.ready)
		{
			yield return null;
		}
		WWW www = null;
		try
		{
			www = new WWW("file://" + CommonConst.ASSET_BUNDLE_DIRECTORY_PATH + bundleName + ".unity3d");
		}
		catch (Exception error)
		{
            _accessLoadingFiles.Remove(bundleName + ":" + resourcesName);
            loadingList.Remove(bundleName);
            Debug.Log("---------ResourcesERROR" + error.Message);
			yield break;
			
		}
		yield return www;

		try
		{
			if (www.error != null)
			{
                _accessLoadingFiles.Remove(bundleName + ":" + resourcesName);
                throw new UnityException("WWW download had an error" + www.error);

			}
		}
		catch (Exception error)
		{
            _accessLoadingFiles.Remove(bundleName + ":" + resourcesName);
            loadingList.Remove(bundleName);
            Debug.Log("WWW download had an error" + error.Message);
			yield break;
			
		}
        AssetBundle Bundle = www.assetBundle;
        if (Bundle != null)
        {

            Sprite texture = null;
            try
            {
                texture = Bundle.LoadAsset<Sprite>(resourcesName);
            }
            catch (Exception error)
            {
                Debug.Log("WWW download had an error" + error.Message + "resourcesName:" + resourcesName);
                // This exit releases both the loadingList entry and the loadingFiles entry, and
                // the WWW is disposed.
                AssetBundleUnLoad(www, Bundle);
                _accessLoadingFiles.Remove(bundleName + ":" + resourcesName);
                loadingList.Remove(bundleName);
                yield break;
            }
            // Yielding a plain object pauses the coroutine for one frame before the sprite is
            // applied.
            yield return texture;
            _image.sprite = texture;
        }
        // Runs when the bundle is null too; AssetBundleUnLoad then calls Unload on that null
        // bundle.
        AssetBundleUnLoad(www, Bundle);
        _accessLoadingFiles.Remove(bundleName + ":" + resourcesName);
        loadingList.Remove(bundleName);
	}
	/// <summary>
	/// Same flow as the Image overload, but assigns the sprite to a SpriteRenderer.
	/// </summary>
	public IEnumerator LoadResources(string bundleName,string resourcesName, SpriteRenderer _image)
	{
		bundleName = CheckPlatForm (bundleName);
        _accessLoadingFiles.Add(bundleName + ":" + resourcesName);
        while (!CommonUtil.IsEmpty (loadingList, bundleName) && loadingList [bundleName]) 
		{
			yield return null;
		}
		loadingList.Add (bundleName, true);
		while (!Caching.ready)
		{
			yield return null;
		}
		WWW www = null;
		try
		{
			www = new WWW("file://" + CommonConst.ASSET_BUNDLE_DIRECTORY_PATH  + bundleName + ".unity3d");
		}
		catch (Exception error)
		{
            _accessLoadingFiles.Remove(bundleName + ":" + resourcesName);
            loadingList.Remove(bundleName);
            Debug .Log("---------ResourcesERROR" + error.Message);
			yield break;
			
		}
		yield return www;

		try
		{
			if(www.error != null)
			{
                _accessLoadingFiles.Remove(bundleName + ":" + resourcesName);
                throw new UnityException ("WWW download had an error" + www.error);

			}
		}
		catch(Exception error)
		{
            _accessLoadingFiles.Remove(bundleName + ":" + resourcesName);
            loadingList.Remove(bundleName);
            Debug .Log("WWW download had an error" + error.Message);
			yield break;
			
		}
        AssetBundle Bundle = www.assetBundle;
        if (Bundle != null)
        {

            Sprite texture = null;
            try
            {
                texture = Bundle.LoadAsset<Sprite>(resourcesName);
            }
            catch (Exception error)
            {
                Debug.Log("WWW download had an error" + error.Message + "resourcesName:" + resourcesName);
                AssetBundleUnLoad(www, Bundle);
                _accessLoadingFiles.Remove(bundleName + ":" + resourcesName);
                loadingList.Remove(bundleName);
                yield break;
            }
            yield return texture;
            _image.sprite = texture;
        }
        AssetBundleUnLoad (www, Bundle);
        _accessLoadingFiles.Remove(bundleName + ":" + resourcesName);
        loadingList.Remove(bundleName);
	}

	/// <summary>
	/// Loads the sprite named resourcesName and passes it, or null when no sprite has that name, to
	/// callback. Unlike the Image and SpriteRenderer overloads, it waits while CommonUtil.IsEmpty
	/// reports any entry for the bundle, whatever its value. It adds its loadingFiles key only
	/// after that wait.
	/// </summary>
	public IEnumerator LoadResources(string bundleName, string resourcesName, Action<Sprite> callback)
	{
		bundleName = CheckPlatForm (bundleName);
        while (!CommonUtil.IsEmpty (loadingList, bundleName)) 
		{
			yield return null;
		}
        _accessLoadingFiles.Add(bundleName + ":" + resourcesName);
        loadingList.Add (bundleName, true);
		while (!Caching.ready)
		{
			yield return null;
		}
		WWW www = null;
		try
		{
			www = new WWW("file://" + CommonConst.ASSET_BUNDLE_DIRECTORY_PATH + bundleName + ".unity3d");
		}
		catch (Exception error)
		{
			Debug .Log("---------ResourcesERROR" + error.Message);
            _accessLoadingFiles.Remove(bundleName + ":" + resourcesName);
            loadingList.Remove (bundleName);
			yield break;
			
		}
		yield return www;
		try
		{
			if(www.error != null)
			{
				// Both collections are released here and again in the catch; the second Remove on
				// each finds nothing and does no harm.
				loadingList.Remove (bundleName);
                _accessLoadingFiles.Remove(bundleName + ":" + resourcesName);
                throw new UnityException ("WWW download had an error" + www.error);
				
			}
		}
		catch(Exception error)
		{
			loadingList.Remove (bundleName);
            _accessLoadingFiles.Remove(bundleName + ":" + resourcesName);
            Debug .Log("WWW download had an error" + error.Message);
			yield break;
			
		}

        AssetBundle Bundle = www.assetBundle;
        if (Bundle != null)
        {

            Sprite texture = null;
            try
            {
                texture = Bundle.LoadAsset<Sprite>(resourcesName);
            }
            catch (Exception error)
            {
                Debug.Log("WWW download had an error" + error.Message + "resourcesName:" + resourcesName);
                AssetBundleUnLoad(www, Bundle);
                _accessLoadingFiles.Remove(bundleName + ":" + resourcesName);
                loadingList.Remove (bundleName);
                yield break;
            }
            yield return texture;
            // The callback runs while the bundle is still loaded and the loadingList entry is
            // still held.
            callback(texture);
        }

        AssetBundleUnLoad(www, Bundle);
        _accessLoadingFiles.Remove(bundleName + ":" + resourcesName);
        loadingList.Remove (bundleName);
	}
	/// <summary>
	/// Loads all sprite sub-assets of resourceName, such as the slices of a sprite sheet, and sets
	/// _image.sprite to the one named multiResourcesName. Array.Find gives null when no slice has
	/// that name, which clears the image. This method does not use loadingList.
	/// </summary>
	public IEnumerator LoadMultiResources(string bundleName,string resourceName,string multiResourcesName,Image _image)
	{
        bundleName = CheckPlatForm (bundleName);
        _accessLoadingFiles.Add(bundleName + ":" + resourceName);
        while (!Caching.ready)
		{
			yield return null;
		}
		WWW www = null;
		try
		{
			www = new WWW("file://" + CommonConst.ASSET_BUNDLE_DIRECTORY_PATH + bundleName + ".unity3d");
		}
		catch (Exception error)
		{
            _accessLoadingFiles.Remove(bundleName + ":" + resourceName);
            Debug .Log("---------ResourcesERROR" + error.Message);
			yield break;
			
		}
		yield return www;
		
		try
		{
			if(www.error != null)
			{
                _accessLoadingFiles.Remove(bundleName + ":" + resourceName);
                throw new UnityException ("WWW download had an error" + www.error);
			}
		}
		catch(Exception error)
		{
            _accessLoadingFiles.Remove(bundleName + ":" + resourceName);
            Debug .Log("WWW download had an error" + error.Message);
			yield break;
			
		}

        AssetBundle bundle = www.assetBundle;
        if (bundle != null)
        {

            Sprite[] sprites = null;
            try
            {
                 sprites = bundle.LoadAssetWithSubAssets<Sprite>(resourceName);
            }
            catch (Exception error)
            {
                Debug.Log("WWW download had an error" + error.Message + "resourceName:" + resourceName);
                _accessLoadingFiles.Remove(bundleName + ":" + resourceName);
                AssetBundleUnLoad (www, bundle);
                yield break;
            }
            // The first yield pauses a frame after loading, the second pauses again after the
            // search, before the sprite is assigned.
            yield return sprites;
            Sprite sprite = Array.Find<Sprite>(
            sprites, delegate (Sprite item) { return item.name == multiResourcesName; }
            );

            yield return sprite;
            _image.sprite = sprite;

        }

        AssetBundleUnLoad (www, bundle);
        _accessLoadingFiles.Remove(bundleName + ":" + resourceName);

	}
	/// <summary>
	/// Loads every sprite sub-asset of spriteName and passes the array to SpriteSet. It waits for
	/// the bundle's loadingList entry to clear, takes it, and releases it after the callback
	/// returns.
	/// </summary>
	public IEnumerator LoadSetSprite(string bundleName, string spriteName,Action<Sprite[]> SpriteSet)
	{
		bundleName = CheckPlatForm (bundleName);
        while (!CommonUtil.IsEmpty (loadingList, bundleName))
		{
			yield return null;
		}
		loadingList.Add (bundleName, true);
        _accessLoadingFiles.Add(bundleName + ":" + spriteName);
        while (!Caching.ready)
		{
			yield return null;
		}
		WWW www = null;
		try
		{
			
			www = new WWW("file://" + CommonConst.ASSET_BUNDLE_DIRECTORY_PATH + bundleName + ".unity3d");
		}
		catch (Exception error)
		{

			Debug .Log("---------PrefabERROR" + error.Message);
			yield break;
			
		}
		yield return www;
		try
		{
			if (www.error != null)
			{
				loadingList.Remove (bundleName);
                _accessLoadingFiles.Remove(bundleName + ":" + spriteName);
                throw new UnityException("WWW download had an error" + www.error);
			}
		}
		catch (Exception error)
		{
			Debug.Log("---------Prefab_error" + error.Message);
            _accessLoadingFiles.Remove(bundleName + ":" + spriteName);
            loadingList.Remove (bundleName);
			yield break;
			
		}

		if (www != null) 
		{
			Sprite[] sprite = null;
			try
			{
				
				sprite = www.assetBundle.LoadAssetWithSubAssets<Sprite>(spriteName);
			}
			catch (Exception error)
			{

				Debug.Log("WWW download had an error" + error.Message+ "spriteName:" + spriteName);
				// This exit releases the loadingList and loadingFiles entries and unloads the
				// bundle.
				_accessLoadingFiles.Remove(bundleName + ":" + spriteName);
				loadingList.Remove (bundleName);
				AssetBundleUnLoad (www);
				yield break;
			}
			yield return sprite;
			SpriteSet(sprite);
			// Clearing the local only drops this method's reference; the array handed to SpriteSet
			// stays valid.
			sprite = null;
            _accessLoadingFiles.Remove(bundleName + ":" + spriteName);
            loadingList.Remove (bundleName);
			AssetBundleUnLoad (www);
		}

	}
	/// <summary>
	/// Loads the sprite sub-assets for each name in spriteName, in order, and passes one array per
	/// name to SpriteSet. spritePack[i] therefore always belongs to spriteName[i]. This overload
	/// does not wait on or claim loadingList.
	/// </summary>
	public IEnumerator LoadSetSprite(string bundleName, List<string> spriteName,Action<List<Sprite[]>> SpriteSet)
	{



        bundleName = CheckPlatForm (bundleName);

		while (!Caching.ready)
		{
			yield return null;
		}
		WWW www = null;
		try
		{
			
			www = new WWW("file://" + CommonConst.ASSET_BUNDLE_DIRECTORY_PATH + bundleName + ".unity3d");
		}
		catch (Exception error)
		{
			Debug .Log("---------PrefabERROR" + error.Message);
			yield break;
			
		}
		yield return www;
		try
		{
			if (www.error != null)
			{
                _accessLoadingFiles.Remove(bundleName + ":" + spriteName);
                throw new UnityException("WWW download had an error" + www.error);
			}
		}
		catch (Exception error)
		{
			Debug.Log("---------Prefab_error" + error.Message);
            _accessLoadingFiles.Remove(bundleName + ":" + spriteName);
            loadingList.Remove (bundleName);
			yield break;
			
		}

		if (www != null) 
		{

			List<Sprite[]> spritePack = new List<Sprite[]> ();
			short i = 0;
             

            // Each name costs one frame because of the yield after its load. A failure on any name
            // ends the coroutine without calling SpriteSet, even for names already loaded.
            while (i < spriteName.Count)
			{
				Sprite[] sprites = null;
				try
				{
					
					sprites= www.assetBundle.LoadAssetWithSubAssets<Sprite> (spriteName[i]);
				}
				catch (Exception error)
				{

					Debug.Log("WWW download had an error" + error.Message+ "spriteName:" + spriteName);
					AssetBundleUnLoad (www);
					yield break;
				}
				yield return sprites;
				spritePack.Add (sprites);
				++i;
			}

			SpriteSet (spritePack);
			AssetBundleUnLoad (www);
		}
	}
	/// <summary>
	/// Loads all sprite sub-assets of spriteName, shows the one named MultiSpriteName on image when
	/// both exist, and passes the full array to SpriteSet. A missing slice leaves the image
	/// unchanged but still calls SpriteSet.
	/// </summary>
	public IEnumerator LoadSetSprite(string bundleName, string spriteName, string MultiSpriteName,Action<Sprite[]> SpriteSet,Image image)
	{
		bundleName = CheckPlatForm (bundleName);

		// Waits while another call holds this bundle, so the Add does not throw. Early exits
		// below remove the key.
		while (!CommonUtil.IsEmpty (loadingList, bundleName))
		{
			yield return null;
		}
		loadingList.Add (bundleName, true);

		while (!Caching.ready)
		{
			yield return null;
		}
		WWW www = null;
		try
		{
			
			www = new WWW("file://" + CommonConst.ASSET_BUNDLE_DIRECTORY_PATH + bundleName + ".unity3d");
		}
		catch (Exception error)
		{
			Debug .Log("---------PrefabERROR" + error.Message);
			loadingList.Remove (bundleName);
			yield break;
			
		}
		yield return www;
		try
		{
			if (www.error != null)
			{
				throw new UnityException("WWW download had an error" + www.error);
			}
		}
		catch (Exception error)
		{
			Debug.Log("---------Prefab_error" + error.Message);
			loadingList.Remove (bundleName);
			yield break;
			
		}
		// Logs the bundle's name before loading from it.
		Debug.Log (www.assetBundle.name);
		if (www != null) 
		{
			Sprite[] sprites = null;
			try
			{
				
				sprites= www.assetBundle.LoadAssetWithSubAssets<Sprite> (spriteName);
			}
			catch (Exception error)
			{

				Debug.Log("WWW download had an error" + error.Message+ "spriteName:" + spriteName);
				AssetBundleUnLoad (www);
				loadingList.Remove (bundleName);
				yield break;
			}
			yield return sprites;



			Sprite sprite = Array.Find<Sprite>(
			sprites, delegate (Sprite item) { return item.name == MultiSpriteName; }
			);

			// A null image is allowed; in that case only the callback receives the sprites.
			if (sprite != null && image != null)
			{
				image.sprite = sprite;
			}

			if (sprites != null)
			{
				SpriteSet (sprites);
			}



		}
		// The loadingList entry is removed after unloading, so a waiting call for this bundle
		// starts only once the bundle has been released.
		AssetBundleUnLoad (www);
		loadingList.Remove (bundleName);
	}

	/// <summary>
	/// Loads one sprite named spriteName and calls SpriteSet only when it exists. A missing sprite
	/// ends quietly without a callback. This overload does not use loadingList.
	/// </summary>
	public IEnumerator LoadSetSprite(string bundleName, string spriteName, Action<Sprite> SpriteSet)
	{
		bundleName = CheckPlatForm (bundleName);

        _accessLoadingFiles.Add(bundleName + ":" + spriteName);
        while (!Caching.ready)
		{
			yield return null;
		}
		WWW www = null;
		try
		{

            
            www = new WWW("file://" + CommonConst.ASSET_BUNDLE_DIRECTORY_PATH + bundleName + ".unity3d");
		}
		catch (Exception error)
		{
            _accessLoadingFiles.Remove(bundleName + ":" + spriteName);
            Debug .Log("---------PrefabERROR" + error.Message);
			yield break;
			
		}
		yield return www;
		try
		{
			if (www.error != null)
			{
                _accessLoadingFiles.Remove(bundleName + ":" + spriteName);
                throw new UnityException("WWW download had an error" + www.error);
            }
		}
		catch (Exception error)
		{
            _accessLoadingFiles.Remove(bundleName + ":" + spriteName);
            Debug.Log("---------Prefab_error" + error.Message);
			yield break;
			
		}
		Sprite sprite = null;
		try
		{

            
            sprite= www.assetBundle.LoadAsset<Sprite> (spriteName);
		}
		catch (Exception error)
		{

			Debug.Log("WWW download had an error" + error.Message+ "spriteName:" + spriteName);
			_accessLoadingFiles.Remove(bundleName + ":" + spriteName);
			AssetBundleUnLoad (www);
			yield break;
		}
		if (sprite != null)
		{
			SpriteSet (sprite);
		}
        AssetBundleUnLoad (www);
        _accessLoadingFiles.Remove(bundleName + ":" + spriteName);
    }
	/// <summary>
	/// LoadSetSingleSpriteと同じ(名前順のリスト、見つからない名前はnull)
	/// </summary>
	public IEnumerator LoadResourcesMultiple(string bundleName, List<string> spriteNames, Action<List<Sprite>> SpriteSet)
	{
		// Returns LoadSetSingleSprite's enumerator as is. Nothing runs until the caller starts it
		// as a coroutine.
		return LoadSetSingleSprite(bundleName, spriteNames, SpriteSet);
	}
	/// <summary>
	/// Builds a list of sprites for SpriteSet. With spriteNames null, it holds every Sprite in the
	/// bundle. Otherwise it holds one entry per name, in the same order, and an entry is null when
	/// LoadAsset finds no sprite with that name. For example, names ["a","x","b"] where "x" is
	/// absent give [a, null, b], a list of 3.
	/// </summary>
	public IEnumerator LoadSetSingleSprite(string bundleNames, List<string> spriteNames, Action<List<Sprite>> SpriteSet)
	{        
        bundleNames = CheckPlatForm (bundleNames);

		while (!Caching.ready)
		{
			yield return null;
		}
		WWW www = null;
		try
		{
			
            
            www = new WWW("file://" + CommonConst.ASSET_BUNDLE_DIRECTORY_PATH + bundleNames + ".unity3d");
		}
		catch (Exception error)
		{
			Debug .Log("---------PrefabERROR" + error.Message);
			yield break;
			
		}
		yield return www;
		try
		{
			if (www.error != null)
			{
				// Concatenating the list puts the List's type name into the message, not the names
				// themselves.
				throw new UnityException("WWW download had an error" + www.error + "__spriteNames"+ spriteNames );
			}
		}
		catch (Exception error)
		{
			Debug.Log("---------Prefab_error" + error.Message);
			yield break;
			
		}

		List<Sprite> sprites = new List<Sprite> ();
		// The null case loads all sprites at once; the named case loads them one by one without
		// yielding between names.
		if (spriteNames == null) {
			Sprite[] sprite = null;
			try
			{
				sprite= www.assetBundle.LoadAllAssets<Sprite> ();
			}
			catch (Exception error)
			{
				Debug.Log("WWW download had an error" + error.Message+ "spriteNames:" + spriteNames);
				AssetBundleUnLoad (www);
				yield break;
			}
			sprites.AddRange (sprite);
		} else {
			short i = 0;
			while (i < spriteNames.Count)
			{
				Sprite sprite = null;
				try
				{
					sprite = www.assetBundle.LoadAsset<Sprite> (spriteNames[i]);
				}
				catch (Exception error)
				{
					Debug.Log("WWW download had an error" + error.Message+ "spriteNames:" + spriteNames);
					AssetBundleUnLoad (www);
					yield break;
				}
				sprites.Add (sprite);
				++i;
			}
		}

		if (sprites != null)
		{
			SpriteSet (sprites);

		}
		AssetBundleUnLoad (www);
	}
	/// <summary>
	/// Each non-empty entry in AudioName is a bundle of its own: the file uses the name with the
	/// platform suffix, while the clip inside is looked up by the plain name. Bundles are opened
	/// one after another. Clips that load are collected with their names into parallel arrays; a
	/// missing clip is skipped. Any failure ends the whole call and drops the clips already
	/// gathered.
	/// </summary>
	public IEnumerator LoadSetVoice(string[] AudioName,Action<AudioClip[],string[]> _clipCallback)
	{


        List<AudioClip> clipList = new List<AudioClip> ();
		List<string> voiceNames = new List<string> ();
		foreach(string name in AudioName)
		{
            // Null and empty names are skipped before any bundle is touched, so they add no
            // loadingFiles entry.
            if (name == null || name == string.Empty)
			{
				continue;
			}
			string assetName = CheckPlatForm (name);
            // Keyed by the suffixed bundle name alone, with no ":asset" part.
            _accessLoadingFiles.Add(assetName);
            while (!Caching.ready)
			{
				yield return null;
			}
			WWW www = null;
			try
			{
				
				www = new WWW("file://" + CommonConst.ASSET_BUNDLE_DIRECTORY_PATH + assetName + ".unity3d");
			}
			catch (Exception error)
			{
                _accessLoadingFiles.Remove(assetName);
                Debug .Log("---------PrefabERROR" + error.Message);
				yield break;
				
			}
			yield return www;
			try
			{
				if (www.error != null)
				{
                    _accessLoadingFiles.Remove(assetName);
                    throw new UnityException("WWW download had an error" + www.error);
				}
			}
			catch (Exception error)
			{
				_accessLoadingFiles.Remove(assetName);
				Debug.Log("---------Prefab_error" + error.Message);
				yield break;
				
			}
			AudioClip _clip = null;
			try
			{
				_clip = www.assetBundle.LoadAsset<AudioClip> (name);
			}
			catch (Exception error)
			{
				Debug.Log("WWW download had an error" + error.Message + "name:" + name);
				_accessLoadingFiles.Remove(assetName);
				AssetBundleUnLoad (www);
				yield break;
			}
			yield return _clip;

			if (_clip != null) 
			{
				clipList.Add (_clip);
				voiceNames.Add (name);
			}
			AssetBundleUnLoad (www);
            _accessLoadingFiles.Remove(assetName);

        }
		// The callback runs only when at least one clip loaded; with none, the caller is never
		// called back.
		if (clipList.Count > 0)
		{
			_clipCallback (clipList.ToArray (), voiceNames.ToArray ());
		}


	}

	/// <summary>
	/// Opens a single bundle, assetName, and loads each named AudioClip from it. The results go to
	/// the callback as parallel arrays of clips and names, where clipList[k] matches voiceNames[k].
	/// </summary>
	public IEnumerator LoadSetVoice(string assetName, string[] AudioName, Action<AudioClip[], string[]> _clipCallback)
	{
		List<AudioClip> clipList = new List<AudioClip>();
		List<string> voiceNames = new List<string>();
		assetName = CheckPlatForm(assetName);
		_accessLoadingFiles.Add(assetName);
		while (!Caching.ready)
		{
			yield return null;
		}
		WWW www = null;
		try
		{

			www = new WWW("file://" + CommonConst.ASSET_BUNDLE_DIRECTORY_PATH + assetName + ".unity3d");
		}
		catch (Exception error)
		{
			_accessLoadingFiles.Remove(assetName);
			Debug.Log("---------PrefabERROR" + error.Message);
			yield break;

		}
		yield return www;
		try
		{
			if (www.error != null)
			{
				_accessLoadingFiles.Remove(assetName);
				throw new UnityException("WWW download had an error" + www.error);
			}
		}
		catch (Exception error)
		{
			_accessLoadingFiles.Remove(assetName);
			Debug.Log("---------Prefab_error" + error.Message);
			yield break;

		}
		foreach (string name in AudioName)
		{
			AudioClip _clip = null;
			try
			{
				// The continue inside the try skips null or empty names without the one-frame
				// yield below.
				if (name == null || name == string.Empty)
				{
					continue;
				}
				_clip = www.assetBundle.LoadAsset<AudioClip>(name);


			}
			catch (Exception error)
			{
				Debug.Log("WWW download had an error" + error.Message + "name:" + name);
				_accessLoadingFiles.Remove(assetName);
				AssetBundleUnLoad (www);
				yield break;
			}
			yield return _clip;

			if (_clip != null)
			{
				clipList.Add(_clip);
				voiceNames.Add(name);
			}

		}
		// The bundle is unloaded before the callback, but the clips were loaded already and stay
		// valid. The WWW is disposed only after the callback.
		www.assetBundle.Unload(false);
		

		if (clipList.Count > 0)
		{
			_clipCallback(clipList.ToArray(), voiceNames.ToArray());
		}
		www.Dispose();
		_accessLoadingFiles.Remove(assetName);
	}

	/// <summary>
	/// Loads one AudioClip named AudioName and calls _clipCallback with the clip and that name, but
	/// only when the clip exists.
	/// </summary>
	public IEnumerator LoadSetAudio(string bundleName, string AudioName,Action<AudioClip,string> _clipCallback)
	{
		bundleName = CheckPlatForm (bundleName);
        _accessLoadingFiles.Add(bundleName + ":" + AudioName);
        while (!Caching.ready)
		{
			yield return null;
		}
		WWW www = null;
		try
		{
			
			www = new WWW("file://" + CommonConst.ASSET_BUNDLE_DIRECTORY_PATH + bundleName + ".unity3d");
		}
		catch (Exception error)
		{
            _accessLoadingFiles.Remove(bundleName + ":" + AudioName);
            Debug .Log("---------PrefabERROR" + error.Message);
			yield break;
			
		}
		yield return www;
		try
		{
			if (www.error != null)
			{
                _accessLoadingFiles.Remove(bundleName + ":" + AudioName);
                throw new UnityException("WWW download had an error" + www.error);
			}
		}
		catch (Exception error)
		{
			_accessLoadingFiles.Remove(bundleName + ":" + AudioName);
			Debug.Log("---------Prefab_error" + error.Message);
			yield break;
			
		}
        // This try also covers the callback, so an exception thrown by the caller's code is logged
        // here and the bundle is still unloaded.
        try
        {
            AudioClip _clip = www.assetBundle.LoadAsset<AudioClip>(AudioName);
            if (_clip != null)
            {
                
                _clipCallback(_clip, AudioName);
            }
        }
        catch (Exception error)
        {
            Debug.Log("---------Prefab_error:" + error.Message+"AudioName"+ AudioName);
           
        }

		AssetBundleUnLoad (www);
        _accessLoadingFiles.Remove(bundleName + ":" + AudioName);
    }
	/// <summary>
	/// Loads every AudioClip in the "se" bundle and calls back with three parallel lists: clips, a
	/// volume of 1 for each clip, and each clip's name. For example, a bundle with 3 clips gives
	/// lists of 3, 3 and 3 entries.
	/// </summary>
	public IEnumerator LoadSetSE(Action<List<AudioClip>,List<float>,List<string>> _clipCallback)
	{
		string Callbundle = CheckPlatForm ("se");
        _accessLoadingFiles.Add(Callbundle);
        while (!Caching.ready)
		{
			yield return null;
		}
		WWW www = null;
		try
		{
			www = new WWW("file://" + CommonConst.ASSET_BUNDLE_DIRECTORY_PATH + Callbundle + ".unity3d");
		}
		catch (Exception error)
		{
            Debug.Log("---------PrefabERROR" + error.Message);
            _accessLoadingFiles.Remove(Callbundle);
            yield break;
		}
		yield return www;
		try
		{
			if (www.error != null)
			{
                
                throw new UnityException("WWW download had an error" + www.error);
			}
		}
		catch (Exception error)
		{
            
			Debug.Log("---------Prefab_error" + error.Message);
            _accessLoadingFiles.Remove(Callbundle);
            yield break;
		}
		List<AudioClip> _audioClip = new List<AudioClip> ();
		AudioClip[] _clip = null;
		try
		{
            
			_clip = www.assetBundle.LoadAllAssets<AudioClip> ();
		}
		catch (Exception error)
		{
			Debug.Log("WWW download had an error" + error.Message);
			_accessLoadingFiles.Remove(Callbundle);
			AssetBundleUnLoad (www);
			yield break;
		}
		List<string> AudioName = new List<string> ();
		List<float> vollum = new List<float> ();
		foreach(AudioClip clip in _clip)
		{
			_audioClip.Add (clip);
			AudioName.Add (clip.name);
			vollum.Add (1);
		}
		// _audioClip is always a new list here, so the callback runs even when the bundle has no
		// clips and the lists are empty.
		if (_audioClip != null)
		{
			_clipCallback (_audioClip,vollum,AudioName);
		}
		AssetBundleUnLoad (www);
        _accessLoadingFiles.Remove(Callbundle);
    }

	/// <summary>
	/// Loads all clips from two bundles, named by the "MOB_VOICE" and "OYAJI_VOICE" keys of
	/// CommonConst.ASSET_BUNDLE_NAMES, and calls _clipCallback once per bundle. Each call gets the
	/// same three-list shape as LoadSetSE, with every volume set to 1. These loads are not recorded
	/// in loadingFiles.
	/// </summary>
	public IEnumerator LoadSetVOICE(Action<List<AudioClip>,List<float>,List<string>> _clipCallback)
	{
		string[] Callbundles = new string[]{CheckPlatForm(CommonConst.ASSET_BUNDLE_NAMES ["MOB_VOICE"]),CheckPlatForm(CommonConst.ASSET_BUNDLE_NAMES ["OYAJI_VOICE"])};
		foreach (string assetName in Callbundles)
		{
			while (!Caching.ready)
			{
				yield return null;
			}
			WWW www = null;
			try
			{
				www = new WWW("file://" + CommonConst.ASSET_BUNDLE_DIRECTORY_PATH + assetName + ".unity3d");
			}
			catch (Exception error)
			{
				
				Debug.Log("---------PrefabERROR" + error.Message);
				// break leaves the foreach, so a failure on the first bundle also skips the
				// second.
				break;
				
			}
			yield return www;
			try
			{
				if (www.error != null)
				{
                    
                    throw new UnityException("WWW download had an error" + www.error);
				}
			}
			catch (Exception error)
			{
                
                Debug.Log("---------Prefab_error" + error.Message);
				break;
				
			}
			List<AudioClip> _audioClip = new List<AudioClip> ();
			AudioClip[] _clip = null;
			try
			{
                
                _clip = www.assetBundle.LoadAllAssets<AudioClip> ();
			}
			catch (Exception error)
			{
				Debug.Log("WWW download had an error" + error.Message);
				AssetBundleUnLoad (www);
				break;
			}
			List<string> AudioName = new List<string> ();
			List<float> vollum = new List<float> ();
			foreach(AudioClip clip in _clip)
			{
				_audioClip.Add (clip);
				AudioName.Add (clip.name);
				vollum.Add (1);
			}
			if (_audioClip != null)
			{
				_clipCallback (_audioClip,vollum,AudioName);
			}
			AssetBundleUnLoad (www);
		}
	}
	/// <summary>
	/// Loads every clip in the "se" bundle. It returns their names in a new list and passes vollum
	/// back unchanged. The AudioName argument is replaced, not read, and vollum is not matched here
	/// to the clips' order or count.
	/// </summary>
	public IEnumerator LoadSetSE(List<string> AudioName,List<float> vollum,Action<List<AudioClip>,List<float>,List<string>> _clipCallback)
	{
		string Callbundle = CheckPlatForm ("se");
		while (!Caching.ready)
		{
			yield return null;
		}
		WWW www = null;
		try
		{
			
            
			www = new WWW("file://" + CommonConst.ASSET_BUNDLE_DIRECTORY_PATH + Callbundle + ".unity3d");
		}
		catch (Exception error)
		{
			Debug .Log("---------PrefabERROR" + error.Message);
			yield break;
			
		}
		yield return www;
		try
		{
			if (www.error != null)
			{
				throw new UnityException("WWW download had an error" + www.error);
			}
		}
		catch (Exception error)
		{
			Debug.Log("---------Prefab_error" + error.Message);
			yield break;
			
		}
		List<AudioClip> _audioClip = new List<AudioClip> ();
		AudioClip[] _clip = null;
		try
		{
			_clip = www.assetBundle.LoadAllAssets<AudioClip> ();
		}
		catch (Exception error)
		{
			Debug.Log("WWW download had an error" + error.Message);
			AssetBundleUnLoad (www);
			yield break;
		}
		// Assigning a new list only changes the local parameter; the caller's list is left
		// untouched.
		AudioName = new List<string> ();
		foreach(AudioClip clip in _clip)
		{
			_audioClip.Add (clip);
			AudioName.Add (clip.name);
		}
		if (_audioClip != null)
		{
			_clipCallback (_audioClip,vollum,AudioName);
		}

		AssetBundleUnLoad (www);
	}

	/// <summary>
	/// Adds every Sprite in the bundle to _spriteDict under its name. Dictionary.Add throws on a
	/// key that is already present, so the dictionary must not already hold those names and the
	/// bundle's sprite names must be unique. The loadingFiles key is the unsuffixed bundleName.
	/// </summary>
	public IEnumerator LoadSpriteList(string bundleName,Dictionary<string,Sprite> _spriteDict)
	{
		string Callbundle = CheckPlatForm (bundleName);
		_accessLoadingFiles.Add (bundleName);
		while (!Caching.ready)
		{
			yield return null;
		}
		WWW www = null;
		try
		{
			
			www = new WWW("file://" + CommonConst.ASSET_BUNDLE_DIRECTORY_PATH + Callbundle + ".unity3d");
		}
		catch (Exception error)
		{
            
			Debug.Log("---------PrefabERROR" + error.Message);
			_accessLoadingFiles.Remove (bundleName);
			yield break;
			
		}
		yield return www;
		try
		{
			if (www.error != null)
			{
                
                throw new UnityException("WWW download had an error" + www.error);
			}
		}
		catch (Exception error)
		{
            
			Debug.Log("---------Prefab_error" + error.Message);
			_accessLoadingFiles.Remove (bundleName);
			yield break;
			
		}
		Sprite[] _clip = null;
		try
		{
            _clip = www.assetBundle.LoadAllAssets<Sprite> ();
		}
		catch (Exception error)
		{
			Debug.Log("WWW download had an error" + error.Message);
			_accessLoadingFiles.Remove (bundleName);
			AssetBundleUnLoad (www);
			yield break;
		}
		foreach(Sprite sprite in _clip)
		{
			_spriteDict.Add(sprite.name,sprite);
		}
		AssetBundleUnLoad (www);
		_accessLoadingFiles.Remove (bundleName);
	}
	/// <summary>
	/// Loads the sprite sub-assets for each name and calls back with the arrays and their names in
	/// parallel lists. Names whose load returns null are left out of both lists.
	/// </summary>
	public IEnumerator LoadMultipleSpriteList(string bundleName,string[] loadingList,Action<List<Sprite[]>,List<string>> _spriteCallback)
	{
		string Callbundle = CheckPlatForm (bundleName);
		_accessLoadingFiles.Add (bundleName);
		while (!Caching.ready)
		{
			yield return null;
		}
		WWW www = null;
		try
		{
			
			www = new WWW("file://" + CommonConst.ASSET_BUNDLE_DIRECTORY_PATH + Callbundle + ".unity3d");
		}
		catch (Exception error)
		{
			
			Debug.Log("---------PrefabERROR" + error.Message);
			_accessLoadingFiles.Remove(bundleName);
			yield break;
			
		}
		yield return www;
		try
		{
			if (www.error != null)
			{
                
                throw new UnityException("WWW download had an error" + www.error);
			}
		}
		catch (Exception error)
		{
            
            Debug.Log("---------Prefab_error" + error.Message);
			_accessLoadingFiles.Remove (bundleName);
			yield break;
			
		}
		List<Sprite[]> spriteLst = new List<Sprite[]> ();
		List<string> nameList = new List<string> ();
        if (www != null)
        {
            

            // Inside this method, loadingList is the string[] parameter, which hides the static
            // dictionary of the same name.
            foreach (string graghics in loadingList)
            {
                Sprite[] sprites = null;
                try
                {
                    sprites = www.assetBundle.LoadAssetWithSubAssets<Sprite>(graghics);

                }
                catch (Exception error)
                {
                    Debug.Log("WWW download had an error" + error.Message);
                    _accessLoadingFiles.Remove (bundleName);
                    AssetBundleUnLoad (www);
                    yield break;
                }
                yield return sprites;
                if (sprites != null)
                {
                    spriteLst.Add(sprites);
                    nameList.Add(graghics);

                }
            }

            

            // spriteLst is never null, so the callback runs even when no arrays were collected.
            if (spriteLst != null)
            {
                _spriteCallback(spriteLst,nameList);
            }
        }
		
		
		
		www.assetBundle.Unload (false);
		www.Dispose ();
		_accessLoadingFiles.Remove (bundleName);




	}
	
	void AssetBundleUnLoad(WWW _www,AssetBundle _bundle)
	{
		_bundle.Unload(false);
		_www.Dispose();
		
	}
	void AssetBundleUnLoad(WWW _www)
	{
		_www.assetBundle.Unload(false);
		_www.Dispose();
	}

	/// <summary>
	/// Always appends "_Android", whatever platform the game runs on. For example, "se" becomes
	/// "se_Android", which the loaders open as CommonConst.ASSET_BUNDLE_DIRECTORY_PATH +
	/// "se_Android.unity3d".
	/// </summary>
	string CheckPlatForm(string _bundleName)
	{
		string _bundle = string.Empty;

		_bundle = _bundleName + "_Android";
		return _bundle;
	}


}
