/*
 * Caches a JSON record for each bundle in Application.temporaryCachePath as "<bundleName>.json",
 * holding the bundle's hash and its asset file names. Write stores a record. Load reads it back,
 * returning null when the file is missing, empty or unparseable, or when its hash differs from the
 * caller's. DeleteAllJsonFiles clears records whose path contains ".unity3d.json".
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using SampleClassLibrary;
using UnityEngine;
using Norraro.MyLib;
using System.Linq;

namespace Codex
{
	public class LoadedAssetReferenceManager
	{
		public class LoadedAssetReference
		{
			public string AbVersion;
			public string AbName;
			public string[] AssetNameArray;
		}

		public static void Write( string bundleName, Hash128 hash, string[] includedAssetNameArray )
		{
			string jsonFilePathName = GetJsonFilePathName(bundleName);

			// GetJsonFilePathName yields an empty string for a null or empty bundle name, so
			// nothing is written in that case.
			if( string.IsNullOrEmpty( jsonFilePathName ) )
			{
				CodexUtil.ELog( "JsonWrite Error" );
				return;
			}

			// Split in this point to minimize the number of times to split on start assetbundle loading.
			includedAssetNameArray =  ((IEnumerable<string>)includedAssetNameArray).Select(x => Path.GetFileName(x)).ToArray();

			using ( var sw = File.CreateText( jsonFilePathName ) )
			{
				// The hash is stored as text so that Load can parse it and compare it against the
				// current bundle hash.
				LoadedAssetReference doc = new LoadedAssetReference{ AbName = bundleName, AbVersion = hash.ToString(), AssetNameArray = includedAssetNameArray };
				var output = JsonConvert.SerializeObject( doc );
				sw.Write(output);

				CodexUtil.DLogOnlyEditor( jsonFilePathName );
			}
		}

		public static void DeleteAllJsonFiles ()
		{
			var files = Directory.GetFiles(Application.temporaryCachePath);
			// Only paths containing ".unity3d.json" are removed, so records for bundle names
			// without that extension remain.
			var fileJson = ((IEnumerable<string>)files.Where(x => x.Contains(".unity3d.json"))).ToArray();
			foreach( var j in fileJson )
			{
				File.Delete( j );
				CodexUtil.DLogOnlyEditor("Delete " + j);
			}
		}

		public static LoadedAssetReference Load( string bundleName, Hash128 hash )
		{
			string jsonFilePathName = GetJsonFilePathName(bundleName);

			string json = null;
			LoadedAssetReference doc = null;
			// An empty path from GetJsonFilePathName fails File.Exists, so Load returns null for
			// an empty bundle name.
			if ( File.Exists( jsonFilePathName ) ) 
			{
				json = File.ReadAllText( jsonFilePathName, Encoding.UTF8 );

				if (!string.IsNullOrEmpty (json))
				{
					try
					{
						//deserialize by Json
						doc = JsonConvert.DeserializeObject<LoadedAssetReference>( json );
					}
					catch (ExceptionBase e)
					{
						Debug.LogException (e);
						return null;
					}
				}
			}

			// Check
			if ( doc != null && Hash128.Parse( doc.AbVersion ) != hash )
			{
				// This LoadedAssetReference is obsolete.
				return null;
			}

			// Null when no file exists or the file is empty; otherwise the record matches the
			// given hash.
			return doc;
		}

		private static string GetJsonFilePathName ( string bundleName )
		{
			string jsonFilePathName = string.Empty;

			if( string.IsNullOrEmpty( bundleName ) )
			{
				CodexUtil.ELog( "GetJesonFileName error." );
			}
			else
			{
				jsonFilePathName = Application.temporaryCachePath + "/" + bundleName + ".json";
			}

			return jsonFilePathName;
		}
	}
}
