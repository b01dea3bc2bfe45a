using System;
using System.IO;
using UnityEngine;

namespace Codex
{
	/// <summary>Whether the device is playing music of its own (then the game's BGM stays off).</summary>
	public static class BGMChecker
	{
		/// <summary>This device has no music player of its own running, so the game's BGM plays.</summary>
		public static bool IsPlayBGMusic()
		{
			return false;
		}
	}

	/// <summary>Whether the system has warned of low memory since the start.</summary>
	public static class MemoryWarning
	{
		/// <summary>The engine stand-in sends no low-memory warning, so none has come.</summary>
		public static bool ExistsMemoryWarning()
		{
			return false;
		}
	}

	/// <summary>Free space, in bytes, where the game keeps its downloads.</summary>
	public static class getFreeByteSize
	{
		public static long GetFreeSize_AndroidExternal()
		{
			return FreeBytes(Application.persistentDataPath);
		}

		public static long GetFreeSize_AndroidInternal()
		{
			return FreeBytes(Application.temporaryCachePath);
		}

		private static long FreeBytes(string path)
		{
			try
			{
				var root = Path.GetPathRoot(Path.GetFullPath(path));
				return new DriveInfo(root).AvailableFreeSpace;
			}
			catch (Exception ex)
			{
				CodexUtil.WLog("getFreeByteSize " + path + " : " + ex.Message);
				return 0;
			}
		}
	}
}
