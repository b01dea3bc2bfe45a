using System;
using System.Collections.Generic;
using System.Linq;

namespace Codex
{
	/// <summary>The project's own helpers on sequences, lists and dictionaries.</summary>
	public static class CodexEnumerableExtensions
	{
		public static IEnumerable<IndexedItem<T>> Indexed<T>(this IEnumerable<T> source)
		{
			return source.Select((element, index) => new IndexedItem<T>(index, element));
		}

		/// <summary>True for null or for a sequence without elements.</summary>
		public static bool NullOrEmpty<T>(this IEnumerable<T> source)
		{
			return source == null || !source.Any();
		}

		public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
		{
			foreach (var item in source)
			{
				action(item);
			}
		}

		/// <summary>Removes and returns the last element.</summary>
		public static T PopLast<T>(this List<T> list)
		{
			var last = list[list.Count - 1];
			list.RemoveAt(list.Count - 1);
			return last;
		}

		/// <summary>"[a, b, c]" for logs.</summary>
		public static string ToResult<T>(this IEnumerable<T> source)
		{
			if (source == null)
			{
				return "null";
			}
			return "[" + string.Join(", ", source.Select(x => x == null ? "null" : x.ToString())) + "]";
		}

		public static string toString<T>(this IEnumerable<T> source)
		{
			return source.ToResult();
		}

		public static string[] ToStrings<T>(this IEnumerable<T> source)
		{
			return source.Select(x => x == null ? "null" : x.ToString()).ToArray();
		}

		public static string Join(this IEnumerable<string> source, string separator)
		{
			return string.Join(separator, source);
		}

		/// <summary>The value for the key, or default when the key is absent.</summary>
		public static TValue GetValue<TKey, TValue>(this Dictionary<TKey, TValue> self, TKey key)
		{
			TValue value;
			return self.TryGetValue(key, out value) ? value : default(TValue);
		}

		/// <summary>Sets the value for the key, adding or replacing.</summary>
		public static void AddSafe<TKey, TValue>(this Dictionary<TKey, TValue> self, TKey key, TValue value)
		{
			self[key] = value;
		}

		public static void UpdateSafe<TKey, TValue>(this Dictionary<TKey, TValue> self, TKey key, TValue value)
		{
			self[key] = value;
		}

		/// <summary>Removes the key if present.</summary>
		public static bool RemoveSafe<TKey, TValue>(this Dictionary<TKey, TValue> self, TKey key)
		{
			return self.Remove(key);
		}

		/// <summary>One element picked at random.</summary>
		public static T PickUpRandom<T>(this T[] source)
		{
			return source[UnityEngine.Random.Range(0, source.Length)];
		}
	}
}
