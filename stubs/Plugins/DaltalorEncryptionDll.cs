// Stand-in for the native library DaltalorEncryptionDll behind src/tordeVia/tordeVia.cs, as
// managed code with the library's entry points (aysm, Kzno, SuPR, CGDl, Vfer, bvDL, EOaS). No
// cipher: the "algorithm" hands the data back unchanged, and aysm hashes with SHA-256. Buffers it
// returns are unmanaged, as the library's are, and are freed through Kzno / Vfer.
// A DllImport cannot be pointed at managed code, so tordeVia's private extern declarations
// forward here instead (e.g. `NativeConvert(...) => DaltalorEncryptionDll.aysm(...)`).
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

public static unsafe class DaltalorEncryptionDll
{
    // The layout of tordevia.AlgorithmResult: data pointer, size, result code (0 is success).
    [StructLayout(LayoutKind.Sequential)]
    struct Result
    {
        public IntPtr data;
        public int size;
        public int code;
    }

    // The SHA-256 hash of the data, in a new buffer of resultSize bytes.
    public static byte* aysm(byte* data, int size, ref int resultSize)
    {
        byte[] hash = SHA256.HashData(new ReadOnlySpan<byte>(data, size));
        resultSize = hash.Length;
        return Copy(hash);
    }

    public static void Kzno(byte* buffer) => Marshal.FreeHGlobal((IntPtr)buffer);

    public static bool SuPR<TResult>(byte[] data, int size, ref TResult result, byte* context) where TResult : unmanaged
    {
        fixed (byte* p = data) return CGDl(p, size, ref result, context);
    }

    // Runs the "algorithm": the result holds the same bytes, in a new buffer.
    public static bool CGDl<TResult>(byte* data, int size, ref TResult result, byte* context) where TResult : unmanaged
    {
        ref Result r = ref As(ref result);
        r.data = (IntPtr)Copy(new ReadOnlySpan<byte>(data, size));
        r.size = size;
        r.code = 0;
        return true;
    }

    public static void Vfer<TResult>(ref TResult result) where TResult : unmanaged
    {
        ref Result r = ref As(ref result);
        Marshal.FreeHGlobal(r.data);
        r.data = IntPtr.Zero;
        r.size = 0;
    }

    // The library's checks on a buffer: with no cipher every buffer is acceptable.
    public static bool bvDL(byte* data, int size) => true;

    public static bool EOaS(byte* data, int size) => true;

    static byte* Copy(ReadOnlySpan<byte> bytes)
    {
        var buffer = (byte*)Marshal.AllocHGlobal(Math.Max(1, bytes.Length));
        bytes.CopyTo(new Span<byte>(buffer, bytes.Length));
        return buffer;
    }

    static ref Result As<TResult>(ref TResult result) where TResult : unmanaged
    {
        if (sizeof(TResult) != sizeof(Result)) throw new ArgumentException("not an AlgorithmResult", nameof(result));
        return ref Unsafe.As<TResult, Result>(ref result);
    }
}
