using System;
using UnityEngine;

namespace Codex
{
	/// <summary>How AssetBundleDownloader treats a bundle it loads.</summary>
	public enum LoadAssetMode
	{
		/// <summary>Load the bundle only (download/cache).</summary>
		WithoutLoadAsset,
		/// <summary>Load the requested assets, then unload the bundle.</summary>
		LoadAssetWithUnload,
		/// <summary>Load the requested assets and keep the bundle loaded.</summary>
		LoadAsset,
	}

	/// <summary>A queued request for one asset of a bundle: the file it wants and who gets it.</summary>
	public class LoadAssetRequest
	{
		private readonly Action<UnityEngine.Object> onLoad;

		public string FilePathName { get; private set; }

		public LoadAssetRequest(Action<UnityEngine.Object> onLoad, string filePathName)
		{
			this.onLoad = onLoad;
			FilePathName = filePathName;
		}

		public void Request(UnityEngine.Object asset)
		{
			if (onLoad != null)
			{
				onLoad(asset);
			}
		}
	}

	/// <summary>A queued request for every asset of a bundle.</summary>
	public class LoadAssetArrayRequest
	{
		private readonly Action<UnityEngine.Object[]> onLoad;

		public LoadAssetArrayRequest(Action<UnityEngine.Object[]> onLoad)
		{
			this.onLoad = onLoad;
		}

		public void Request(UnityEngine.Object[] assets)
		{
			if (onLoad != null)
			{
				onLoad(assets);
			}
		}
	}
}
