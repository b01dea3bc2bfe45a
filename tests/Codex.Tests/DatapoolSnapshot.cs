using System.Linq;
using System.Reflection;

namespace Codex.Tests
{
	/// <summary>
	/// DATAPOOL.ROOT's settable members as they were when taken, and the static choices the client
	/// keeps for its run (TemporarilySaved: the map and area last opened…) as they were before the
	/// first job ran, as a new start of the app has them; Restore puts them back.
	/// </summary>
	public sealed class DatapoolSnapshot
	{
		static readonly FieldInfo[] RunFields = typeof(TemporarilySaved).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
			.Where(f => !f.IsInitOnly && !f.IsLiteral).ToArray();
		static readonly object[] RunValues = RunFields.Select(f => f.GetValue(null)).ToArray();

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
			for (int i = 0; i < RunFields.Length; i++)
			{
				RunFields[i].SetValue(null, RunValues[i]);
			}
		}
	}
}
