/*
 * Reference-counts loaded AssetBundles by name. Each RegisterLoadedAB adds one reference, creating
 * the entry at 1. Each UnRegisterLoadedAB removes one, and the bundle is unloaded and forgotten
 * when the count reaches zero, so the two calls must be paired. Contains also requires every
 * dependency reported by the downloader to be loaded, checking each one recursively. The
 * pending-name methods are logged wrappers around registering by name.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine.SceneManagement;
using SampleClassLibrary;
using Norraro.MyLib;
using System.Linq;
using UnityEngine;

namespace Codex
{
	public class LoadedAssetBundleManager
	{
		/// <summary>
		/// Keyed by bundle name. An entry can hold a null Ab when it was registered by name only,
		/// and Contains treats such entries as not loaded.
		/// </summary>
		private Dictionary<string, LoadedAssetBundle> loadedAssetBundleDir = new Dictionary<string, LoadedAssetBundle>();

		public void RegisterLoadedAB( string bundleName, AssetBundle ab, bool unloadAllLoadedObjects = false )
		{
			if( loadedAssetBundleDir.ContainsKey( bundleName ) )
			{
				LoadedAssetBundle lab = loadedAssetBundleDir[bundleName];

				// A second, different bundle object under an existing name is only logged; the
				// stored one is kept and the count still rises.
				if( ab != null && lab.Ab != null && lab.Ab != ab )
				{
					CodexUtil.ELog( "Different AssetBundle " + bundleName );
				}

				// The flag can only move from true to false, so once any registration asks to keep
				// loaded objects, the final Unload keeps them.
				if( unloadAllLoadedObjects != lab.unloadAllLoadedObjects )
				{
					if( lab.unloadAllLoadedObjects && !unloadAllLoadedObjects )
					{
						lab.unloadAllLoadedObjects = false;
					}
				}

				// Fills in the bundle for an entry first registered by name only, without
				// replacing one already stored.
				if( lab.Ab == null && ab != null )
				{
					lab.Ab = ab;
				}
				lab.ReferenceCount++;
			}
			else
			{
				loadedAssetBundleDir[bundleName] = new LoadedAssetBundle
				{
					Ab = ab,
					ReferenceCount = 1, //1:defaultに合わせる
					unloadAllLoadedObjects = unloadAllLoadedObjects,
				};
			}
		}

		//default=1として登録
		public void RegisterLoadedAB( string bundleName )
		{
			RegisterLoadedAB( bundleName, null, false );
		}

		/// <summary>
		/// Names that are not registered are ignored, so an extra call is harmless once the entry
		/// has been removed.
		/// </summary>
		public void UnRegisterLoadedAB( string bundleName )
		{
			if( loadedAssetBundleDir.ContainsKey( bundleName ) )
			{
				LoadedAssetBundle lab = loadedAssetBundleDir[bundleName];

				lab.ReferenceCount--;

				if( lab.ReferenceCount <= 0 )
				{
					// Unity 公式推奨のデーターのダンプ
					// https://docs.unity3d.com/ja/current/Manual/AssetBundles-Native.html
					if (Debug.isDebugBuild && AssetBundleDownloader.GetDownLoader().DebugLogEnable)
					{
						string message = "UnRegisterLoadedAB Unload " + bundleName;
						CodexUtil.DLogOnlyEditor (message.Color(Color.white));
					}
					if ( lab.Ab != null )
					{
						// Unload(true) also destroys assets already loaded from the bundle;
						// Unload(false) leaves them alive.
						lab.Ab.Unload( lab.unloadAllLoadedObjects );
					}

					lab.Ab = null;
					loadedAssetBundleDir.Remove( bundleName );
				}
			}
		}

		/// <summary>
		/// AssetBundleが読み込まれているかどうかの判定
		/// 依存関係にあるAssetBundleが読み締めていない場合もfalseを返す
		/// </summary>
		/// <param name="bundleName">Bundle name.</param>
		public bool Contains( string bundleName )
		{
			if( loadedAssetBundleDir.ContainsKey( bundleName ) && loadedAssetBundleDir[bundleName].Ab != null )
			{
				// 依存のAssetBundleが読み込み終わった状態かどうか
				List<string> list = new List<string>();

				AssetBundleDownloader downloader = AssetBundleDownloader.GetDownLoader();
				downloader.SearchDependedAllAssetBundles( bundleName, list );

				foreach( var depBundleName in list )
				{
					// Each dependency goes through this same check, including its own dependency
					// list.
					if( !Contains( depBundleName ) )
					{
						return false;
					}
				}

				return true;
			}

			return false;
		}

		public AssetBundle GetAssetBundle(string bundleName)
		{
			if (Contains (bundleName)) 
			{
				return loadedAssetBundleDir [bundleName].Ab;
			}
			return null;
		}

		// ---------------------------------------------------------
		//! @brief 読み込み済みのAssetBundle名を登録する
		/*! @param name AssetBundle名*/
		public void AddUnloadPendingABName(string name)
		{
			CodexUtil.WLogOnDebugClient("AddUnloadPendingABName " + name);

			RegisterLoadedAB(name);
		}

		// ---------------------------------------------------------
		//! @brief 読み込み済みのAssetBundle名を解除する
		/*! @param name AssetBundle名*/
		public void RemoveUnloadPendingABName(string name)
		{
			CodexUtil.WLogOnDebugClient("RemoveUnloadPendingABName " + name);

			UnRegisterLoadedAB(name);
		}

		// ---------------------------------------------------------
		//! @brief 登録されているAssetBundleをすべてUnloadし、登録を解除する
		public void UnloadAllLoadedAssetBundle()
		{
			// Unloads with false whatever each entry's flag and reference count, so assets already
			// loaded survive.
			Dictionary<string,LoadedAssetBundle>.KeyCollection keyColl = this.loadedAssetBundleDir.Keys;
			foreach ( string key in keyColl )
			{
				LoadedAssetBundle lab = loadedAssetBundleDir[key];
				if ( lab.Ab != null )
				{
					lab.Ab.Unload(false);
				}
			}
			loadedAssetBundleDir.Clear();
		}

		// ---------------------------------------------------------
		//! @brief 読み込み済みだが、まだUnloadされていないAssetBundleの名前リストを返す。
		/*!
		  @return AssetBundle名の配列
		*/
		public string[] GetUnloadPendingABNameArray()
		{
			// Lists every registered name, including entries whose Ab is still null.
			return ((IEnumerable<string>)this.loadedAssetBundleDir.Select(x => x.Key)).ToArray();
		}
	}
}
