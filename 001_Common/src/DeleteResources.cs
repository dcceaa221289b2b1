/*
 * Deletes locally cached game data from disk. It provides two parallel methods: one removes the
 * .unity3d files in the asset bundle directory, the other removes the .oyaji files in the CSV
 * directory. Each returns quietly when its directory is absent. Each also logs, instead of
 * throwing, any IO error raised while listing or deleting.
 */
using System;
using System.IO;
using UnityEngine;
using Common;

/// <summary>
/// リソース削除クラス
/// </summary>
public class DeleteResources
{
	public DeleteResources()
	{
	}

	/// <summary>
	/// アセットバンドル削除
	/// </summary>
	public void DeleteAssetBundle()
	{
		bool rsExists = Directory.Exists (CommonConst.ASSET_BUNDLE_DIRECTORY_PATH);
		if (!rsExists) 
		{
			return;
		}
		// An exception on one file ends the loop, so the files after it stay on disk. It is only
		// written to the debug log.
		try
		{
			// GetFiles with a pattern searches only the top level of the directory, so files in
			// subdirectories are left in place.
			string[] assetbundlefilePath = Directory.GetFiles(CommonConst.ASSET_BUNDLE_DIRECTORY_PATH, "*.unity3d");

			if (assetbundlefilePath == null)
			{
				return;
			}

			//存在したファイル削除
			foreach (string path in assetbundlefilePath)
			{
				File.Delete(path);
			}
		}
		catch (Exception e)
		{
			Debug.Log (e.Message);
		}
	}

	/// <summary>
	/// csv削除
	/// </summary>
	public void DeleteCsv()
	{
		bool rsExists = Directory.Exists (CommonConst.CSV_DIRECTORY_PATH);
		if (!rsExists) 
		{
			return;
		}
		try
		{
			// Same as the asset bundle case: only top-level files ending in .oyaji are removed.
			string[] assetfilePath = Directory.GetFiles(CommonConst.CSV_DIRECTORY_PATH, "*.oyaji");

			if (assetfilePath == null)
			{
				return;
			}

			//存在したファイル削除
			foreach (string path in assetfilePath)
			{
				File.Delete(path);
			}
		}
		catch (Exception e)
		{
			Debug.Log (e.Message);
		}
	}
}
