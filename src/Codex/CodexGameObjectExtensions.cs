using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Codex
{
	/// <summary>The project's own helpers on engine objects.</summary>
	public static class CodexGameObjectExtensions
	{
		/// <summary>A new UI object showing the sprite, named after it.</summary>
		public static GameObject ToGameObject(this Sprite self)
		{
			var go = new GameObject(self != null ? self.name : "image");
			go.AddComponent<UnityEngine.UI.Image>().sprite = self;
			return go;
		}

		/// <summary>The component of type T on the object, added first if it has none.</summary>
		public static T SafeAddComponent<T>(this GameObject self) where T : Component
		{
			var component = self.GetComponent<T>();
			return component != null ? component : self.AddComponent<T>();
		}

		public static T SafeAddComponent<T>(this Component self) where T : Component
		{
			return self.gameObject.SafeAddComponent<T>();
		}

		/// <summary>Removes the object's component of type T, if it has one.</summary>
		public static void RemoveComponent<T>(this GameObject self) where T : Component
		{
			var component = self.GetComponent<T>();
			if (component != null)
			{
				UnityEngine.Object.Destroy(component);
			}
		}

		/// <summary>The Text on the object or its children (a button's label).</summary>
		public static UnityEngine.UI.Text ChildText(this Component self)
		{
			return self.GetComponentInChildren<UnityEngine.UI.Text>(true);
		}

		/// <summary>Sets every object active or inactive at once; returns the same objects.</summary>
		public static IEnumerable<GameObject> SetActive(this IEnumerable<GameObject> self, bool isActive)
		{
			var objects = self.ToList();
			foreach (var obj in objects)
			{
				obj.SetActive(isActive);
			}
			return objects;
		}

		/// <summary>Shows or hides the component's object.</summary>
		public static T SetActive<T>(this T self, bool isActive) where T : Component
		{
			self.gameObject.SetActive(isActive);
			return self;
		}

		public static bool GetActive(this GameObject self)
		{
			return self != null && self.activeSelf;
		}

		public static bool GetActive(this Component self)
		{
			return self != null && self.gameObject.activeSelf;
		}

		/// <summary>Moves the object to x in its parent's space.</summary>
		public static Transform SetPositionX(this Transform self, float x)
		{
			var pos = self.localPosition;
			pos.x = x;
			self.localPosition = pos;
			return self;
		}

		public static Transform SetScaleX(this Transform self, float x)
		{
			var scale = self.localScale;
			scale.x = x;
			self.localScale = scale;
			return self;
		}

		public static Transform SetScaleY(this Transform self, float y)
		{
			var scale = self.localScale;
			scale.y = y;
			self.localScale = scale;
			return self;
		}
	}
}
