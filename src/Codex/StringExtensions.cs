using UnityEngine;

namespace Codex
{
	/// <summary>The project's own helpers on strings.</summary>
	public static class StringExtensions
	{
		/// <summary>Wraps the text in a rich-text colour tag for the log.</summary>
		public static string Color(this string self, Color color)
		{
			return string.Format("<color=#{0}>{1}</color>", ColorUtility.ToHtmlStringRGBA(color), self);
		}

		/// <summary>Fills a message template's {0}, {1}… placeholders.</summary>
		public static string FormatMessage(this string self, params object[] args)
		{
			return string.Format(self, args);
		}

		/// <summary>The sprite of that name (see SpriteLoader.loadSprite).</summary>
		public static Sprite loadSprite(this string self)
		{
			return SpriteLoader.loadSprite(self);
		}

		/// <summary>Reads the JSON text as T.</summary>
		public static T ToObject<T>(this string self)
		{
			return CodexUtil.ToObject<T>(self);
		}
	}
}
