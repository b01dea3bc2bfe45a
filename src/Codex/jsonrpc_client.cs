using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Codex
{
	/// <summary>
	/// The tables and canned replies the client carries itself, read from text assets in its
	/// Resources folder (Resources/&lt;name&gt;.json). They are there before any server is known, so
	/// the first screens can be set up from them.
	/// </summary>
	public static class jsonrpc_client
	{
		/// <summary>
		/// A local table keyed by row id as text (the shape DATAPOOL's table properties hold), or
		/// null when the client has no such table.
		/// </summary>
		public static Dictionary<string, T> requestJsonSync<T>(string table)
		{
			return Read<Dictionary<string, T>>(table);
		}

		/// <summary>A reply stored with the client (debug screens), or the default when absent.</summary>
		public static T requestJsonResponse<T>(string name)
		{
			return Read<T>(name);
		}

		private static T Read<T>(string name)
		{
			var asset = Resources.Load<TextAsset>(name);
			if (asset == null)
			{
				Debug.LogWarning("Local json not found: " + name);
				return default(T);
			}
			return JsonConvert.DeserializeObject<T>(asset.text);
		}
	}
}
