/*
 * Holds one downloadable resource: where to fetch it, where to save it, its expected hash and its
 * type. It also carries the retry count, the error code and the downloaded bytes that
 * ResourceDownloader updates while it processes the entry. The bytes are set only after the hash
 * check passes and are released with DisposeFileByte.
 */
using UnityEngine;
using System;
using System.Collections;
using Common.DataAccess;

namespace Common.DataAccess
{

	public class ResourceInfomation
	{
		public enum ResourceType
		{
			ASSET_BUNDLE	= 1,
			CSV				= 2
		}

		public delegate IEnumerator CallBack(ResourceInfomation resourceInfo);

		public string			url;
		public string			savePath;
		/// <summary>
		/// The -1 default fails the downloader's check for a non-negative version, so an entry left
		/// at -1 is skipped.
		/// </summary>
		public int				version			= -1;
		public string			resourceId;
		public string			hash;
		public ResourceType		type			= ResourceType.ASSET_BUNDLE;
		public CallBack			callBack;
		/// <summary>
		/// Raised by the downloader before each attempt and compared with its retry limit; it is
		/// kept across retries because a failed entry stays in its list.
		/// </summary>
		public int				tryCount					= 0;
		public ResourceDownloader.ResourceError.Code	errorCode				= ResourceDownloader.ResourceError.Code.NORMAL;

		private byte[]			fileBytes;


		public byte[]			FileBytes
		{
			get
			{
				return fileBytes;
			}
		}

		public ResourceInfomation(string setUrl, string setSavePath, int setVersion, string setHash, string setResourceId, ResourceType setType)
			: this(setUrl, setSavePath, setVersion, setHash, setResourceId, setType, null)
		{

		}

		public ResourceInfomation(string setUrl, string setSavePath, int setVersion, string setHash, string setResourceId, ResourceType setType, CallBack setCallBack)
		{
			//param set
			url				= setUrl;
			savePath		= setSavePath;
			version			= setVersion;
			resourceId		= setResourceId;
			hash			= setHash;
			type			= setType;
			callBack		= setCallBack;
		}

		~ResourceInfomation()
		{
			url				= null;
			savePath		= null;
			resourceId		= null;
			hash			= null;
			fileBytes		= null;

			callBack		= null;
		}

		/// <summary>
		/// A null argument is only logged and leaves any earlier bytes unchanged.
		/// </summary>
		public void SetFileBytes(byte[] setByte)
		{
			try
			{
				if (null != setByte)
				{
					fileBytes		= setByte;
				}
				else
				{
					throw new Exception("fileByte null error");
				}
			}
			catch(Exception error)
			{
                Debug.Log(error.Message);
			}
		}

		public void DisposeFileByte()
		{
			fileBytes		= null;
		}
	}
}
