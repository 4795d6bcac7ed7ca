/*
 * Binding of the native Opus codec (Debian's libopus0).
 */
using System;
using System.Runtime.InteropServices;

public static class API {
    /// <summary>
    /// Every binding below loads this library file and calls the C function of the same name with
    /// the cdecl convention.
    /// </summary>
    const string lib = "libopus.so.0";

    [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr opus_encoder_create(int Fs, int channels, int application, out int error);

    [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
    public static extern int opus_encode_float(IntPtr st, float[] pcm, int frame_size, IntPtr data, int max_data_bytes);

    [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
    public static extern void opus_encoder_destroy(IntPtr st);

    [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr opus_decoder_create(int Fs, int channels, out int error);

    [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
    public static extern int opus_decode_float(IntPtr st, byte[] data, int len, IntPtr pcm, int frame_size, int decode_fec);

    [DllImport(lib, CallingConvention = CallingConvention.Cdecl)]
    public static extern void opus_decoder_destroy(IntPtr st);
}
