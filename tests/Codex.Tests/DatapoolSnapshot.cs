using System.Linq;
using System.Reflection;

namespace Codex.Tests
{
	/// <summary>DATAPOOL.ROOT's settable members as they were when taken; Restore puts them back.</summary>
	public sealed class DatapoolSnapshot
	{
		static readonly PropertyInfo[] Members = typeof(DATAPOOL).GetProperties(BindingFlags.Public | BindingFlags.Instance)
			.Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
			.ToArray();

		readonly object[] values = Members.Select(p => p.GetValue(DATAPOOL.ROOT)).ToArray();

		public void Restore()
		{
			for (int i = 0; i < Members.Length; i++)
			{
				Members[i].SetValue(DATAPOOL.ROOT, values[i]);
			}
		}
	}
}
