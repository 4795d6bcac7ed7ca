// Plain stand-in for the engine.
using System.Text;

namespace UnityEngine
{
    public class AudioBehaviour : Behaviour { }

    public sealed class AudioSource : AudioBehaviour
    {
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }
        public bool mute { get; set; }
        public float pitch { get; set; } = 1;
        public float volume { get; set; } = 1;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public sealed class AudioClip : Object { }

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

        public void SetTrigger(string name) { }
    }
}
