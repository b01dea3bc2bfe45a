using System.Security.Cryptography;
using System.Text;

namespace Codex
{
	/// <summary>Hashing only (the SmartBeat user id is the MD5 of the UUID).</summary>
	public static class Crypt
	{
		public static string GenerateMD5Hash(string input)
		{
			var hash = MD5.HashData(Encoding.UTF8.GetBytes(input ?? string.Empty));
			var builder = new StringBuilder(hash.Length * 2);
			foreach (var b in hash)
			{
				builder.Append(b.ToString("x2"));
			}
			return builder.ToString();
		}
	}
}
