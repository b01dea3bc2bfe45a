/*
 * Stores and reloads the two strings a battle resume needs, a static part and a modified part, as
 * files under Unity's temporary cache path. SaveBattleData writes them on a background thread and
 * then, on the main thread, records success in PlayerPrefsData.BtlResVal. LoadBattleData returns
 * the file contents only while that flag is set. Text is passed through _z7ms on save and _d4Kb on
 * load, so those two must undo each other.
 */
using jalraren.battle.v20150427;
using UnityEngine;
using System.IO;
using UniRx;
/**
  戦闘再開機能に必要なデータの保存と読み込みをするクラス
  **/
/** 戦闘再開機能に必要なデータの保存/読み込みの時に使う静的クラス */
namespace Codex {
		public static class BattleResumeData {
			/// <summary>
			/// Serialises SaveBattleDataCore, so overlapping saves write the file pair one after
			/// another.
			/// </summary>
			private static System.Object thisLock = new System.Object ();
			/** 静的データのキー */
			internal readonly static string BattleDataStatic = "BattleDataStatic";
			/** 変数データのキー */
			internal readonly static string BattleDataModified = "BattleDataModified";
			internal readonly static string BattleResumeSubDir = "BattleResumeDir";
			/// <summary>
			/// Values of PlayerPrefsData.BattleResumeDataPathType: 0 puts files directly in the
			/// cache path, 1 puts them in the subfolder named from BattleResumeSubDir.
			/// </summary>
			public static readonly int WRITE_TO_CACHE_ROOT = 0;
			public static readonly int WRITE_TO_CACHE_SUB_DIR = 1;

			/**
		  * 戦闘再開データの読み込みをする関数.
		  * 返ってくるのは経験値だったりスタミナだったり.
		  **/
			public static string[] LoadBattleData ()
			{
				// A missing or empty file gives string.Empty here.
				var loadStaticStart = LoadBattleDataStrings (GetSaveDataFilePath (BattleDataStatic));
				var loadModifiedStart = LoadBattleDataStrings (GetSaveDataFilePath (BattleDataModified));

				// SaveBattleData sets this flag only when both strings were written, so after a
				// partial or failed save any files left behind are hidden.
				if (PlayerPrefsData.BtlResVal) {
					return new string[] { loadStaticStart, loadModifiedStart };
				}

				return new string[] { string.Empty, string.Empty };
			}
			/**
		  * 戦闘再開データの保存.
			* 静的データと変数データの２つを非同期出力する.
			* @param savestatic 静的データとして保存する文字列
			* @param savemodified 変数データとして保存する文字列
		  **/
			public static void SaveBattleData (string savestatic, string savemodified)
			{
				// Paths are resolved before the background work starts, so the path type in effect
				// at call time is used.
				var staticFilepath = GetSaveDataFilePath (BattleDataStatic);
				var modifiedFilePath = GetSaveDataFilePath (BattleDataModified);

				// Observable.Start runs the write on a thread-pool thread; ObserveOnMainThread
				// delivers its int result back on the main thread, where PlayerPrefsData is
				// updated.
				var writeStaticStart = UniRx.Observable.ObserveOnMainThread (
											      UniRx.Observable.Start (
													 () => SaveBattleDataCore (savestatic, savemodified, staticFilepath, modifiedFilePath)
										 ));

				UniRx.Observable.StartAsCoroutine (writeStaticStart, (int count) => {
					// count is the number of files written. Only 2 marks the data valid, so an
					// empty savemodified writes just the static file, gives 1 and clears the flag.
					PlayerPrefsData.BtlResVal = (count < 2 ? false : true);
					// -1 means access was denied. From the cache root, later saves switch to the
					// subfolder; if the subfolder was already in use, the error is only logged.
					if (count == -1) {
						if(PlayerPrefsData.BattleResumeDataPathType == WRITE_TO_CACHE_SUB_DIR) {
							CodexUtil.ELog("WriteResumeDataToSubDirError");
						} else {
							PlayerPrefsData.BattleResumeDataPathType = WRITE_TO_CACHE_SUB_DIR;
						}
					}
				});
			}

			/**
			* 戦闘再開機能用のセーブデータをチェックして不正だったらfalseを返す処理
			**/
			public static bool CheckBattleData ()
			{
				// ただのチェック
				var loadStaticStart = LoadBattleDataStrings (GetSaveDataFilePath (BattleDataStatic));
				// Checks only that both files give non-empty text that parses to the expected
				// types; BtlResVal is not consulted.
				var loadModifiedStart = LoadBattleDataStrings (GetSaveDataFilePath (BattleDataModified));
				if (string.IsNullOrEmpty (loadStaticStart) || string.IsNullOrEmpty (loadModifiedStart)) {
					return false;
				}

				var resumeDataStaticStart = loadStaticStart.ToObject<ResumedataStatic> ();
				var resumeDataModifiedStart = loadModifiedStart.ToObject<ResumedataTransition> ();
				// A null result from either parse makes the data invalid.
				if (resumeDataModifiedStart == null || resumeDataStaticStart == null) {
					return false;
				}
				return true;
			}


			// ------------------------------- Abstract Start -------------------------------
			internal static int SaveBattleDataCore (string savestatic, string savemodified, string staticFilePath,
                 string modifiedFilePath)
			{
				lock (thisLock) {
					// A null or empty string is skipped and not counted, so the result is 0, 1 or
					// 2, or -1 on UnauthorizedAccessException; other exceptions are not caught
					// here.
					var isSuccessCount = 0;
					try {
						if (!string.IsNullOrEmpty (savestatic)) {
							System.IO.File.WriteAllText (staticFilePath, _z7ms (savestatic));
							isSuccessCount++;
						}
						if (!string.IsNullOrEmpty (savemodified)) {
							System.IO.File.WriteAllText (modifiedFilePath, _z7ms (savemodified));
							isSuccessCount++;
						}
					} catch (System.UnauthorizedAccessException) {
						// -1 replaces any count already reached, even if the static file was
						// written before the denial.
						isSuccessCount = -1;
					}
					return isSuccessCount;
				}
			}


			internal static string LoadBattleDataStrings (string filePath)
			{
				var data = string.Empty;
				if (System.IO.File.Exists (filePath)) {
					
					var fileData = System.IO.File.ReadAllText (filePath);
					if (!string.IsNullOrEmpty (fileData)) {
						data = _d4Kb (fileData);
					}
				}
				return data;
			}


			/**
			* @param str 暗号化された文字列  
			*/
			internal static string _d4Kb (string str)
			{
				var _str = str;

				_str = tordeVia.tordevia.d4Kb (str);
				return _str;
			}
			/**
			* @param str 暗号化前の文字列
			*/
			internal static string _z7ms (string str)
			{
				var _str = str;
				_str = tordeVia.tordevia.z7ms (str);
				return _str;
			}

			internal static string GetSaveDataFilePath (string fileNameSrc)
			{
				// In subfolder mode the folder name is derived like a file name and is created on
				// demand by any call.
				if(PlayerPrefsData.BattleResumeDataPathType == WRITE_TO_CACHE_SUB_DIR) {
					var subDirPath = Application.temporaryCachePath + "/" + GetBattleDataFileName (BattleResumeSubDir);
					if (!System.IO.Directory.Exists (subDirPath)) {
						System.IO.Directory.CreateDirectory (subDirPath);
					}
					var resultPath = subDirPath + "/" + GetBattleDataFileName (fileNameSrc);
					CodexUtil.WLogOnDebugClient ("[WTSubDir] " + resultPath);
					return resultPath;
				}
				return Application.temporaryCachePath + "/" + GetBattleDataFileName (fileNameSrc);
			}

			internal static string GetBattleDataFileName (string fileNameSrc)
			{
				var filename = string.Empty;
				// The key is joined with PlayerPrefsData.UUID before going to _aysm, so a
				// different UUID points to different files; with no UUID the name is empty.
				if (!string.IsNullOrEmpty (PlayerPrefsData.UUID)) {
					var src = fileNameSrc + PlayerPrefsData.UUID;
					filename = tordeVia.tordevia._aysm (src, src.Length, string.Empty);
				}
				return filename;
			}

			// ------------------------------- Abstract End -------------------------------


		}

}
