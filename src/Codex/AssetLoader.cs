using System;
using System.IO;
using UnityEngine;
using UniRx;

namespace Codex
{
	/// <summary>
	/// Loads assets as observables: fromAB through the project's AssetBundleDownloader (falling back to
	/// Resources when no downloaded bundle holds the asset), fromRes from Resources. Each emits the
	/// asset once and completes, or fails when it is not found.
	/// </summary>
	public static class AssetLoader
	{
		public static IObservable<T> fromAB<T>(string path) where T : UnityEngine.Object
		{
			return Observable.Create<T>(observer =>
			{
				var downloader = AssetBundleDownloader.GetDownLoader();
				if (downloader == null || !downloader.IsDownloadFromAssetBundle || !downloader.ExistsAssetBundle(path))
				{
					return fromRes<T>(path).Subscribe(observer);
				}
				downloader.GetAssetObject(path, obj =>
				{
					var asset = obj as T;
					if (asset == null)
					{
						asset = LoadFromResources<T>(path);
					}
					Emit(observer, asset, path);
				});
				return Disposable.Empty;
			});
		}

		public static IObservable<T> fromRes<T>(string path) where T : UnityEngine.Object
		{
			return Observable.Defer(() =>
			{
				var asset = LoadFromResources<T>(path);
				if (asset == null)
				{
					return Observable.Throw<T>(new Exception("asset not found : " + path));
				}
				return Observable.Return(asset);
			});
		}

		/// <summary>Loads at once (from Resources); null when absent.</summary>
		public static T load<T>(string path) where T : UnityEngine.Object
		{
			return LoadFromResources<T>(path);
		}

		/// <summary>A prefab by its name (e.g. a dialog's class name).</summary>
		public static IObservable<GameObject> loadPrefab(string name)
		{
			return fromAB<GameObject>(HasExtension(name) ? name : name + ".prefab");
		}

		public static IObservable<Sprite> loadSprite(string path)
		{
			return fromAB<Sprite>(path);
		}

		public static IObservable<Material> loadMaterial(string path)
		{
			return fromAB<Material>(HasExtension(path) ? path : path + ".mat");
		}

		private static void Emit<T>(IObserver<T> observer, T asset, string path) where T : UnityEngine.Object
		{
			if (asset == null)
			{
				observer.OnError(new Exception("asset not found : " + path));
				return;
			}
			observer.OnNext(asset);
			observer.OnCompleted();
		}

		/// <summary>Resources paths have no extension.</summary>
		private static T LoadFromResources<T>(string path) where T : UnityEngine.Object
		{
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}
			string resourcePath = HasExtension(path) ? Path.ChangeExtension(path, null) : path;
			return Resources.Load<T>(resourcePath.Replace('\\', '/'));
		}

		private static bool HasExtension(string path)
		{
			return !string.IsNullOrEmpty(Path.GetExtension(path));
		}
	}
}
