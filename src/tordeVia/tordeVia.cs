using System;
using System.Runtime.InteropServices;

namespace tordeVia
{
	public partial class tordevia 
	{
		public enum   AlgorithmResultCode
		{
			E_ALGO_RESULT_SUCCESS = 0,
			E_ALGO_RESULT_OUT_OF_MEMORY,
			E_ALGO_RESULT_ERROR,
			E_ALGO_RESULT_BROKEN,
			E_ALGO_RESULT_INVALID_VERSION,
			E_ALGO_RESULT_INVALID_ARGS,
			E_ALGO_RESULT_NOTSET
		};

		[StructLayout(LayoutKind.Sequential)]
		public struct AlgorithmResult 
		{
			public IntPtr 				 m_data;
			public Int32 				 m_size;
			public AlgorithmResultCode   m_resultCode;

			public void reset()
			{
				m_data = IntPtr.Zero;
				m_size = 0;
				m_resultCode = AlgorithmResultCode.E_ALGO_RESULT_NOTSET;
			}
		};


		public unsafe static void getByteArray(AlgorithmResult* result, byte[] new_data)
		{
			Marshal.Copy(result->m_data, new_data, 0, result->m_size);
		}
#if UNITY_WII
		const string sqmDll = "__Internal";
#else
		const string sqmDll = "DaltalorEncryptionDll";
#endif
		// The native library is replaced by a managed stand-in (stubs/Plugins/DaltalorEncryptionDll.cs).
		private unsafe static byte* NativeConvert(byte* data, Int32 size, ref int resultSize) => DaltalorEncryptionDll.aysm(data, size, ref resultSize);
		private unsafe static void NativeFreeBuffer(byte* buffer) => DaltalorEncryptionDll.Kzno(buffer);
		private unsafe static bool NativeRunAlgorithmArray(byte[] data, Int32 size, ref AlgorithmResult result, byte* context) => DaltalorEncryptionDll.SuPR(data, size, ref result, context);
		private unsafe static bool NativeRunAlgorithmPointer(byte* data, Int32 size, ref AlgorithmResult result, byte* context) => DaltalorEncryptionDll.CGDl(data, size, ref result, context);
		private static void NativeReleaseResult(ref AlgorithmResult result) => DaltalorEncryptionDll.Vfer(ref result);
		public unsafe static bool bvDL(byte* data, Int32 size) => DaltalorEncryptionDll.bvDL(data, size);
		public unsafe static bool EOaS(byte* data, Int32 size) => DaltalorEncryptionDll.EOaS(data, size);
	}
}
