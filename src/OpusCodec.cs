/*
 * Wraps native Opus encoder and decoder handles so that float audio becomes compressed bytes and
 * compressed bytes become float audio again. Each wrapper creates its native state in its
 * constructor, reuses it on every call, and releases it once, through Dispose or the finalizer.
 * Inside the editor the constructors create nothing, so the handle and channel count stay zero,
 * and encode or decode return 0 without reaching native code.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine.Networking;
using UnityEngine;

///<summary>Handles the encoding of raw audio data using Opus.</summary>
public class OpusEncoder : System.IDisposable {
    private IntPtr encoder;
    private int channels;
    ///<summary>Constructs an Opus encoder.</summary>
    ///<param name="sampleRate">Sample rate of the audio.</param>
    ///<param name="channels">Number of channels in the audio.</param>
    ///<param name="application">Target application.</param>
    public OpusEncoder(int sampleRate, int channels, int application) {
        if(Application.isEditor) return;
        encoder = API.opus_encoder_create(sampleRate, channels, application, out _);
        this.channels = channels;
    }

    ///<summary>Encodes floating point data into the given buffer.</summary>
    ///<param name="samples">Input floating point samples.</param>
    ///<param name="encoded">Output buffer. Must be large enough to accomodate the required data.</param>
    ///<returns>The number of bytes actually written to the output buffer.</returns>
    public unsafe int EncodeFloat(float[] samples, ref byte[] encoded) {
        if(Application.isEditor) return 0;
        // Samples are interleaved, so this counts samples per channel; for example, 960 stereo
        // floats give a frame size of 480.
        var frame_size = samples.Length / channels;
        int retN = 0; 
        // Pinning keeps the garbage collector from moving the array while the native encoder
        // writes into it.
        fixed(byte *encodeArrayP = encoded) {
            var encodedPointer = new IntPtr(encodeArrayP);
            // Opus returns the encoded byte count, or a negative error code, which is passed
            // straight to the caller.
            retN = API.opus_encode_float(encoder, samples, frame_size, encodedPointer, encoded.Length);
        }
        return retN;
    }

    ///<summary>Frees all resources used by the encoder.</summary>
    public void Dispose() {
        // Suppressing finalization stops the finalizer from running Dispose a second time.
        System.GC.SuppressFinalize(this);
        if (encoder != IntPtr.Zero) {
            API.opus_encoder_destroy(encoder);
            // Zeroing the handle makes later Dispose calls no-ops. Objects built in the editor
            // never reach destroy.
            encoder = IntPtr.Zero;
        }
    }

    ~OpusEncoder() {
        Dispose();
    }
}

///<summary>Handles the decoding of raw audio data using Opus.</summary>
public class OpusDecoder : System.IDisposable {
    private IntPtr decoder;
    private int channels;

    ///<summary>Constructs an Opus decoder.</summary>
    ///<param name="sampleRate">Sample rate of the audio.</param>
    ///<param name="channels">Number of channels in the audio.</param>
    public OpusDecoder(int sampleRate, int channels) {
        if(Application.isEditor) return;
        decoder = API.opus_decoder_create(sampleRate, channels, out _);
        this.channels = channels;
    }

    ///<summary>Decodes Opus encoded bytes into floats.</summary>
    ///<param name="data">Input encoded data.</param>
    ///<param name="decoded">Output float buffer.</param>
    ///<returns>The number of bytes written to the output buffer.</returns>
    public unsafe int DecodeFloat(byte[] data, ref float[] decoded) {
        if(Application.isEditor) return 0;
        // The decoded buffer's capacity sets the limit per channel; for example, 1920 floats with
        // 2 channels allow 960 samples.
        var frame_size = decoded.Length / channels;
        IntPtr decodedPointer;
        int retN = 0;
        fixed(float *decodedArrayP = decoded) {
            decodedPointer = new IntPtr(decodedArrayP);
            // The final 0 asks Opus for a plain decode without forward error correction.
            retN = API.opus_decode_float(decoder, data, data.Length, decodedPointer, frame_size, 0);
        }
        return retN;
    }

    ///<summary>Frees all resources used by the decoder.</summary>
    public void Dispose() {
        System.GC.SuppressFinalize(this);
        if (decoder != IntPtr.Zero) {
            API.opus_decoder_destroy(decoder);
            decoder = IntPtr.Zero;
        }
    }

    ~OpusDecoder() {
        Dispose();
    }
}
