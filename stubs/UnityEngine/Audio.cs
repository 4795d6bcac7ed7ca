// Plain stand-in for the engine.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class AudioBehaviour : Behaviour { }

    public sealed class AudioSource : AudioBehaviour
    {
        public AudioClip clip { get; set; }
        bool playing;
        float end;
        // A clip stops once it has played through, unless the source loops.
        public bool isPlaying => playing && (loop || Time.realtimeSinceStartup < end);
        public bool loop { get; set; }
        /// <summary>
        /// Neither mute nor volume changes what Play writes, whereas Unity silences a muted source.
        /// </summary>
        public bool mute { get; set; }
        public float pitch { get; set; } = 1;
        public float volume { get; set; } = 1;
        public void Play()
        {
            playing = true;
            end = Time.realtimeSinceStartup + (clip && clip.frequency > 0 ? clip.samples / (float)clip.frequency / Math.Abs(pitch) : 0);
            // The speaker device: clips with samples are appended to the file that SPEAKER names, as 32-bit floats.
            string speaker = Environment.GetEnvironmentVariable("SPEAKER");
            if (speaker != null && clip && clip.samples > 0)
                using (var f = new FileStream(speaker, FileMode.Append))
                    foreach (float x in clip.data) f.Write(BitConverter.GetBytes(x), 0, 4);
        }
        public void Stop() => playing = false;
    }

    public sealed class AudioClip : Object
    {
        internal float[] data = new float[0];
        public int samples => data.Length;
        public int frequency { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, data = new float[lengthSamples * channels], frequency = frequency };

        public bool GetData(float[] d, int offset)
        {
            for (int i = 0; i < d.Length; i++) d[i] = data[(offset + i) % data.Length];
            return true;
        }

        public bool SetData(float[] d, int offset)
        {
            for (int i = 0; i < d.Length && offset + i < data.Length; i++) data[offset + i] = d[i];
            return true;
        }
    }

    // The microphone device: silence, or a 440 Hz tone when the MICROPHONE setting is "tone".
    public static class Microphone
    {
        static AudioClip clip;
        static float start;
        static int written;

        /// <summary>
        /// deviceName and loop are ignored, so the clip always wraps and refills from its start.
        /// Unity stops a non-looping recording when the clip is full.
        /// </summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            start = Time.realtimeSinceStartup;
            written = 0;
            return clip;
        }

        public static bool IsRecording(string deviceName) => clip != null;

        public static void End(string deviceName) => clip = null;

        public static int GetPosition(string deviceName)
        {
            if (clip == null) return 0;
            bool tone = Environment.GetEnvironmentVariable("MICROPHONE") == "tone";
            for (int now = (int)((Time.realtimeSinceStartup - start) * clip.frequency); written < now; written++)
                clip.data[written % clip.samples] = tone ? 0.5f * (float)Math.Sin(2 * Math.PI * 440 * written / clip.frequency) : 0;
            return written % clip.samples;
        }
    }

    public sealed class AudioListener : AudioBehaviour
    {
        public static float volume { get; set; } = 1;
    }

    public class Animator : Behaviour
    {
        public static int StringToHash(string name)
        {
            uint c = ~0u;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                c ^= b;
                for (int k = 0; k < 8; k++) c = c >> 1 ^ 0xEDB88320u & (uint)-(int)(c & 1);
            }
            return (int)~c;
        }

        /// <summary>
        /// Does nothing in this stub; Unity sets the named trigger parameter on the Animator.
        /// </summary>
        public void SetTrigger(string name) { }
    }
}
