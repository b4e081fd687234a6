// Plain stand-ins for the engine's audio: no sound is output. A clip is a silent placeholder with a
// name and a length; a source is playing for its clip's length (or forever when looping), in
// unscaled time and at its pitch; AudioListener.volume is kept.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] float m_Length;
        public float length { get { return m_Length; } }
        public int frequency { get; private set; }
        public int samples { get; private set; }
        public int channels { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, m_Length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public float spatialBlend;
        public float minDistance = 1f, maxDistance = 500f;
        public int priority = 128;
        public float time;
        bool playing;
        readonly List<KeyValuePair<AudioClip, float>> oneShots = new List<KeyValuePair<AudioClip, float>>();

        public bool isPlaying { get { return playing || oneShots.Count > 0; } }
        /// <summary>Clips sounding now on this source (its clip and its one-shots).</summary>
        public IEnumerable<AudioClip> Sounding { get { if (playing && clip != null) yield return clip; foreach (var s in oneShots) yield return s.Key; } }

        public void Play() { time = 0f; playing = clip != null; }
        public void Stop() { playing = false; oneShots.Clear(); time = 0f; }
        public void Pause() { playing = false; }
        public void PlayOneShot(AudioClip shot) { PlayOneShot(shot, 1f); }
        /// <summary>
        /// volumeScale is ignored in this stub; the engine multiplies the one-shot's volume by it.
        /// </summary>
        public void PlayOneShot(AudioClip shot, float volumeScale) { if (shot != null) oneShots.Add(new KeyValuePair<AudioClip, float>(shot, 0f)); }

        internal static void AdvanceAll(float dt)
        {
            foreach (var src in FindObjectsOfType<AudioSource>())
            {
                if (!src.enabled) continue;
                float step = dt * Mathf.Abs(src.pitch);
                if (src.playing)
                {
                    src.time += step;
                    if (src.time >= src.clip.length) { if (src.loop && src.clip.length > 0f) src.time %= src.clip.length; else src.playing = false; }
                }
                for (int i = src.oneShots.Count - 1; i >= 0; i--)
                {
                    float t = src.oneShots[i].Value + step;
                    if (t >= src.oneShots[i].Key.length) src.oneShots.RemoveAt(i);
                    else src.oneShots[i] = new KeyValuePair<AudioClip, float>(src.oneShots[i].Key, t);
                }
            }
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
