/*
 * Holds the base64 Google Play public key and exposes it read-only through Key.
 */
using UnityEngine;
using Codex;


namespace Codex
{
	/**
	 * Google Play 課金で使用する公開鍵（base64）。
	 */
	public static class  GooglePlayPublicKeyDefine
	{
		internal static readonly string PublicKey = 
				"YOUR_GOOGLE_PLAY_PUBLIC_KEY";
		
		public static string	Key
		{
			get{
				return PublicKey;
			}
		}
	}
}
