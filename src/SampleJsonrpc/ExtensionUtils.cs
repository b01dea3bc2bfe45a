using System.Linq;

namespace SampleJsonrpc
{
	public static class ExtensionUtils
	{
		/// <summary>"[a, b, c]" for logging RPC parameters.</summary>
		public static string toString(object[] values)
		{
			if (values == null)
			{
				return "null";
			}
			return "[" + string.Join(", ", values.Select(x => x == null ? "null" : x.ToString())) + "]";
		}
	}
}
