using System;
using System.Collections;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UniRx;
using UnityEngine;

namespace Codex
{
	/// <summary>
	/// Fills DATAPOOL.ROOT's static tables from what the app server hands out
	/// (staticdata/enumerate), merged with DATAPOOL.safeupdateDP, so the tables, dataver and
	/// maintenance the server sends replace what the pool held and the tables it does not send are
	/// kept (the client's own local tables among them). The last reply is kept on the device and
	/// loaded first on the next start, so the pool has tables before the server answers.
	/// </summary>
	public class StaticDataLoader
	{
		/// <summary>How far a load is: tables in the reply, and tables not yet taken in.</summary>
		public class LoadProgress
		{
			public int totalNum;
			public int remainNum;
		}

		private const string CacheFileName = "staticdata.json";
		// Tables taken into the pool per frame, so a long load does not hold up the loop.
		private const int TablesPerFrame = 4;

		private static StaticDataLoader instance;

		private readonly Subject<LoadProgress> progress = new Subject<LoadProgress>();

		public static StaticDataLoader Instance()
		{
			if (instance == null)
			{
				instance = new StaticDataLoader();
			}
			return instance;
		}

		public IObservable<LoadProgress> OnLoadProgressObservable()
		{
			return progress;
		}

		/// <summary>Merges the tables kept from the last load, if there are any.</summary>
		public IEnumerator LoadStaticDataFromCachedZip()
		{
			string path = CachePath();
			if (!File.Exists(path))
			{
				yield break;
			}
			JObject kept = null;
			try
			{
				kept = JObject.Parse(File.ReadAllText(path));
			}
			catch (Exception e)
			{
				Debug.LogWarning("Static data cache unreadable, ignored: " + e.Message);
			}
			if (kept != null)
			{
				yield return Merge(kept, false);
			}
		}

		/// <summary>
		/// Asks the server for every static table and merges them into the pool, reporting progress
		/// as the tables are taken in; the reply is kept for the next start. On failure (after the
		/// error dialog) the pool keeps what it had and the error is logged.
		/// </summary>
		public IEnumerator LoadStaticData()
		{
			JObject result = null;
			Exception error = null;
			yield return ObservableJsonrpcClient.AppResult("staticdata/enumerate", new object[0], null, null, true)
				.StartAsCoroutine(r => result = r, e => error = e);
			if (error != null)
			{
				Debug.LogError("Static data load failed: " + error.Message);
				yield break;
			}
			yield return Merge(result, true);
			File.WriteAllText(CachePath(), result.ToString(Formatting.None));
		}

		/// <summary>
		/// Reads the reply into a fresh DATAPOOL a few members per frame, then folds it into ROOT
		/// (the counters it does not carry are kept).
		/// </summary>
		private IEnumerator Merge(JObject result, bool report)
		{
			var loaded = new DATAPOOL();
			var serializer = JsonSerializer.CreateDefault();
			var members = result.Properties().ToList();
			for (int i = 0; i < members.Count; i++)
			{
				serializer.Populate(new JObject(members[i]).CreateReader(), loaded);
				if (report)
				{
					progress.OnNext(new LoadProgress { totalNum = members.Count, remainNum = members.Count - i - 1 });
				}
				if ((i + 1) % TablesPerFrame == 0)
				{
					yield return null;
				}
			}
			ObservableJsonrpcClient.Fold(loaded, result);
		}

		private static string CachePath()
		{
			return Path.Combine(Application.persistentDataPath, CacheFileName);
		}
	}
}
