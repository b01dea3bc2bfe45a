using System;
using System.Runtime.InteropServices;

namespace tordeVia
{
	public class tordevia 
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
		[DllImport(sqmDll, EntryPoint = "aysm")]
		private unsafe static extern byte* 	 	NativeConvert(byte* data, Int32 size, ref int resultSize);
		[DllImport(sqmDll, EntryPoint = "Kzno")]
		private unsafe static extern void 	 	NativeFreeBuffer(byte* buffer);
		[DllImport(sqmDll, EntryPoint = "SuPR")]
		private unsafe static extern bool 		NativeRunAlgorithmArray(byte[] data, Int32 size, ref AlgorithmResult result, byte* context);
		[DllImport(sqmDll, EntryPoint = "CGDl")]
		private unsafe static extern bool 		NativeRunAlgorithmPointer(byte* data, Int32 size, ref AlgorithmResult result, byte* context);
		[DllImport(sqmDll, EntryPoint = "Vfer")]
		private static extern void 				NativeReleaseResult(ref AlgorithmResult result);
		[DllImport(sqmDll)]
		public unsafe static extern bool		bvDL(byte* data, Int32 size);
		[DllImport(sqmDll)]
		public unsafe static extern bool		EOaS(byte* data, Int32 size);
	}
}
