using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

namespace Codex
{
	/// <summary>
	/// Sprite sheets (TexturePacker sheets, from the asset bundles or else from Resources) loaded for
	/// their users, and sprites looked up by name among the loaded sheets, else from Resources.
	/// A sheet is dropped by UnloadUnusedAssets once all its users are destroyed.
	/// </summary>
	public static class SpriteLoader
	{
		private class Sheet
		{
			public readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
			public readonly HashSet<ISpriteUser> users = new HashSet<ISpriteUser>();
		}

		private static readonly Dictionary<string, Sheet> sheets = new Dictionary<string, Sheet>();
		private static readonly Dictionary<string, Sprite> spriteCache = new Dictionary<string, Sprite>();
		private static readonly Dictionary<string, Material> maskCache = new Dictionary<string, Material>();

		public static IObservable<Unit> LoadSpriteSheet(CONSTPARAM.Spritesheet.ENUM_ID id, ISpriteUser owner)
		{
			var row = DatapoolFinderEx.findById(DATAPOOL.ROOT.Spritesheet, (int)id);
			if (row == null)
			{
				return Observable.ReturnUnit();
			}
			return LoadSpriteSheet(row.tpsheet, owner);
		}

		public static IObservable<Unit> LoadSpriteSheet(string tpsheet, ISpriteUser owner)
		{
			if (string.IsNullOrEmpty(tpsheet))
			{
				return Observable.ReturnUnit();
			}
			Sheet sheet;
			if (sheets.TryGetValue(tpsheet, out sheet))
			{
				AddUser(sheet, owner);
				return Observable.ReturnUnit();
			}
			return LoadSheetSprites(tpsheet)
				.Do(sprites =>
				{
					if (!sheets.TryGetValue(tpsheet, out sheet))
					{
						sheet = new Sheet();
						foreach (var sprite in sprites)
						{
							sheet.sprites[sprite.name] = sprite;
						}
						sheets[tpsheet] = sheet;
					}
					AddUser(sheet, owner);
				})
				.AsUnitObservable();
		}

		public static IObservable<Unit> LoadSpriteSheets(IEnumerable<string> tpsheets, ISpriteUser owner)
		{
			var loads = tpsheets.Where(x => !string.IsNullOrEmpty(x)).Distinct()
				.Select(x => LoadSpriteSheet(x, owner)).ToArray();
			if (loads.Length == 0)
			{
				return Observable.ReturnUnit();
			}
			return Observable.WhenAll(loads);
		}

		private static void AddUser(Sheet sheet, ISpriteUser owner)
		{
			if (owner != null)
			{
				sheet.users.Add(owner);
			}
		}

		/// <summary>A user that is an engine object is gone once destroyed (it then compares equal to null).</summary>
		private static bool IsAlive(ISpriteUser user)
		{
			var engineObject = user as UnityEngine.Object;
			if (ReferenceEquals(engineObject, null))
			{
				return true;
			}
			return engineObject != null;
		}

		private static IObservable<Sprite[]> LoadSheetSprites(string tpsheet)
		{
			return Observable.Create<Sprite[]>(observer =>
			{
				Action<Sprite[]> done = sprites =>
				{
					observer.OnNext(sprites ?? new Sprite[0]);
					observer.OnCompleted();
				};
				var downloader = AssetBundleDownloader.GetDownLoader();
				if (downloader != null && downloader.IsDownloadFromAssetBundle && downloader.ExistsAssetBundle(tpsheet + ".png"))
				{
					downloader.GetAssetObjectArray<Sprite>(tpsheet + ".png",
						objects => done(objects == null ? null : objects.OfType<Sprite>().ToArray()));
				}
				else
				{
					done(Resources.LoadAll<Sprite>(tpsheet));
				}
				return Disposable.Empty;
			});
		}

		/// <summary>The sprite of that name from a loaded sheet, else from Resources; null (logged) when absent.</summary>
		public static Sprite loadSprite(string spriteName)
		{
			if (string.IsNullOrEmpty(spriteName))
			{
				return null;
			}
			foreach (var sheet in sheets.Values)
			{
				Sprite sprite;
				if (sheet.sprites.TryGetValue(spriteName, out sprite))
				{
					return sprite;
				}
			}
			Sprite cached;
			if (spriteCache.TryGetValue(spriteName, out cached) && cached != null)
			{
				return cached;
			}
			var loaded = Resources.Load<Sprite>(spriteName);
			if (loaded == null)
			{
				CodexUtil.WLog("loadSprite not found : " + spriteName);
				return null;
			}
			spriteCache[spriteName] = loaded;
			return loaded;
		}

		/// <summary>The mask material drawn with a thumbnail of that name.</summary>
		public static Material MaskMat(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			Material material;
			if (maskCache.TryGetValue(name, out material) && material != null)
			{
				return material;
			}
			material = Resources.Load<Material>(name + "_mask");
			if (material != null)
			{
				maskCache[name] = material;
			}
			return material;
		}

		/// <summary>Drops the sheets no living user holds, the single sprites and masks, then unloads unused assets.</summary>
		public static void UnloadUnusedAssets()
		{
			foreach (var sheet in sheets.Values)
			{
				sheet.users.RemoveWhere(user => !IsAlive(user));
			}
			var unused = sheets.Where(x => x.Value.users.Count == 0).Select(x => x.Key).ToList();
			foreach (var name in unused)
			{
				sheets.Remove(name);
			}
			spriteCache.Clear();
			maskCache.Clear();
			Resources.UnloadUnusedAssets();
		}

		/// <summary>Logs the sprites of every loaded sheet (debug menu).</summary>
		public static void OutputAllSpritesName()
		{
			foreach (var sheet in sheets)
			{
				CodexUtil.DLog(sheet.Key + " : " + string.Join(", ", sheet.Value.sprites.Keys));
			}
		}
	}
}
