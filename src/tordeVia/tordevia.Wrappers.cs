using System;
using System.Text;

namespace tordeVia
{
	/// <summary>
	/// The managed side of the native DaltalorEncryptionDll: z7ms runs a string through the
	/// library's algorithm before it is stored, d4Kb runs a stored string back, _aysm hashes.
	/// Stored text is the algorithm's bytes in Base64.
	/// </summary>
	public partial class tordevia
	{
		/// <summary>The stored form of str (null stays null).</summary>
		public static string z7ms(string str)
		{
			if (str == null)
			{
				return null;
			}
			return Convert.ToBase64String(RunAlgorithm(Encoding.UTF8.GetBytes(str)));
		}

		/// <summary>The text a stored string holds; empty when it is not a stored form.</summary>
		public static string d4Kb(string str)
		{
			byte[] stored;
			try
			{
				stored = Convert.FromBase64String(str ?? string.Empty);
			}
			catch (FormatException)
			{
				return string.Empty;
			}
			return Encoding.UTF8.GetString(RunAlgorithm(stored));
		}

		/// <summary>The library's hash of the first length characters of str, then salt, as hex.</summary>
		public static unsafe string _aysm(string str, int length, string salt = "")
		{
			byte[] data = Encoding.UTF8.GetBytes(str.Substring(0, length) + salt);
			int size = 0;
			byte* hash;
			fixed (byte* p = data)
			{
				hash = NativeConvert(p, data.Length, ref size);
			}
			try
			{
				var text = new StringBuilder(size * 2);
				for (int i = 0; i < size; i++)
				{
					text.Append(hash[i].ToString("x2"));
				}
				return text.ToString();
			}
			finally
			{
				NativeFreeBuffer(hash);
			}
		}

		private static unsafe byte[] RunAlgorithm(byte[] data)
		{
			var result = new AlgorithmResult();
			result.reset();
			fixed (byte* p = data)
			{
				if (!NativeRunAlgorithmPointer(p, data.Length, ref result, null) || result.m_resultCode != AlgorithmResultCode.E_ALGO_RESULT_SUCCESS)
				{
					throw new InvalidOperationException("DaltalorEncryptionDll: " + result.m_resultCode);
				}
			}
			try
			{
				var output = new byte[result.m_size];
				getByteArray(&result, output);
				return output;
			}
			finally
			{
				NativeReleaseResult(ref result);
			}
		}
	}
}
