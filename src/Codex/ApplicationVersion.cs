/*
 * Returns the version string Unity reports through Application.version.
 */
using UnityEngine;

namespace Codex
{
	public static class ApplicationVersion
	{
		public static string GetAppVersionName()
		{
			return Application.version;
		}
	}
}
