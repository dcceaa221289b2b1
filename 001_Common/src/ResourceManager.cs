using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// リソースマネージャー
/// Loads sprites from Resources for callers that take the result through a callback.
/// </summary>
public class ResourceManager
{
	/// <summary>インスタンス</summary>
	private static ResourceManager _instance = null;

	/// <summary>インスタンス取得</summary>
	public static ResourceManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new ResourceManager();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Resources からスプライトを読み込む
	/// </summary>
	/// <param name="paths">Resources 内のパス</param>
	/// <param name="callBack">読み込んだスプライト (パスと同じ順、無い物は null)</param>
	public void GetSpriteListFromResources(List<string> paths, Action<List<Sprite>> callBack)
	{
		List<Sprite> sprites = new List<Sprite>();
		foreach (string path in paths)
		{
			sprites.Add(Resources.Load<Sprite>(path));
		}
		callBack(sprites);
	}
}
