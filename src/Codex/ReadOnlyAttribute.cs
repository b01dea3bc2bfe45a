using System;
using UnityEngine;

namespace Codex
{
	/// <summary>Marks a serialized field as shown but not editable in the inspector.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class ReadOnlyAttribute : PropertyAttribute
	{
	}

	/// <summary>Puts a button that calls the named method into the inspector (debug helpers).</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class ButtonAttribute : PropertyAttribute
	{
		public string MethodName { get; private set; }
		public string Label { get; private set; }

		public ButtonAttribute(string methodName, string label)
		{
			MethodName = methodName;
			Label = label;
		}
	}
}
