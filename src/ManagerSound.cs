/*
 * Plays sound effects and fades looping audio. The one-shot overloads fill in defaults (volume 0.6
 * unless asked to keep 1, and this object's transform as parent) and pick a random clip when given
 * an array. They then clone the 'SoundEmpty' template through HQ.gen, play it, and start a
 * coroutine that destroys it when playback ends. Looping sounds are tracked in AudioStruct objects
 * whose source is created on the first fade-in, and FadeIn and FadeOut share two flags so that
 * starting one stops a running other.
 */
using UnityEngine;
using System.Collections;


public class ManagerSound : MonoBehaviour
{
    /// <summary>
    /// A class, not a struct, so callers and the fade coroutines share one instance and see each
    /// other's flag changes.
    /// </summary>
    public class AudioStruct
    {
        public AudioClip clip;
        public AudioSource source;
        public bool isFadingIn;
        public bool isFadingOut;

        public AudioStruct(AudioClip clip)
        {
            this.clip = clip;
            source = null;
            isFadingIn = false;
            isFadingOut = false;
        }
    }

    void Awake()
    {
        HQ.sound = this;
    }

    void Update()
    {
        
    }

    public AudioSource OneShot_Random(AudioClip[] clips)
    {
        return OneShot_Random(clips, false);
    }

    public AudioSource OneShot_Random(AudioClip[] clips, float volume)
    {
        return OneShot_Random(clips, volume, transform);
    }

    public AudioSource OneShot_Random(AudioClip[] clips, bool keepVolumeAt1)
    {
        return OneShot_Random(clips, keepVolumeAt1 ? 1.0f : 0.6f, transform);
    }

    public AudioSource OneShot_Random(AudioClip[] clips, float volume, Transform parent)
    {
        // The int overload of Random.Range excludes its upper bound, so any index from 0 to
        // Length-1 can be picked.
        return OneShot(clips[Random.Range(0, clips.Length)], volume, parent);
    }

    public AudioSource OneShot(AudioClip clip)
    {
        return OneShot(clip, false);
    }

    public AudioSource OneShot(AudioClip clip, float volume)
    {
        return OneShot(clip, volume, transform);
    }

    public AudioSource OneShot(AudioClip clip, bool keepVolumeAt1)
    {
        return OneShot(clip, keepVolumeAt1 ? 1.0f : 0.6f, transform);
    }

    public AudioSource OneShot(AudioClip clip, float volume, Transform parent)
    {
        AudioSource newAudioSource = HQ.gen.GenPreCre("Misc", "SoundEmpty", parent.transform.position, parent.transform).GetComponent<AudioSource>();

        if (parent.name == "Explosion")
        {
            // A source parented to an object named 'Explosion' is heard at full volume out to a
            // larger distance.
            newAudioSource.minDistance = 75;
        }

        newAudioSource.clip = clip;
        newAudioSource.name = clip.name + " SFX";
        newAudioSource.volume = volume;
        newAudioSource.Play();
        
        StartCoroutine(DestroyOneShot(newAudioSource));

        return newAudioSource;
    }

    public IEnumerator DestroyOneShot(AudioSource source)
    {
        // Checked each fixed step; it also stops waiting if the source was destroyed elsewhere.
        while (source != null && source.isPlaying)
        {
            yield return new WaitForFixedUpdate();
        }

        if (source != null)
        {
            Destroy(source.gameObject);
        }
    }

    public void FadeIn(AudioStruct audioStruct, bool keepVolumeAt0, float fadeDuration)
    {
        StartCoroutine(FadeIn_Enum(audioStruct, keepVolumeAt0, fadeDuration));
    }

    IEnumerator FadeIn_Enum(AudioStruct audioStruct, bool keepVolumeAt0, float fadeDuration)
    {
        // A second FadeIn during a running one does nothing. Starting a fade-in during a fade-out
        // clears isFadingOut, so the fade-out exits at its next check without muting or destroying
        // the source.
        if (!audioStruct.isFadingIn)
        {
            audioStruct.isFadingIn = true;
            audioStruct.isFadingOut = false;

            if (audioStruct.source == null)
            {
                // The new source starts silent and looping, parented to this manager, so the fade
                // below rises from zero.
                AudioSource newAudioSource = HQ.gen.GenPreCre("Misc", "SoundEmpty", Vector2.zero, transform).GetComponent<AudioSource>();
                newAudioSource.clip = audioStruct.clip;
                newAudioSource.volume = 0;
                newAudioSource.name = audioStruct.clip.name + " Source";
                audioStruct.source = newAudioSource;
                audioStruct.source.Play();
                audioStruct.source.loop = true;
            }
            // With keepVolumeAt0 the source is only created and started silently.
            if (!keepVolumeAt0)
            {
                float currentVolume = audioStruct.source.volume;
                float timer = 0;

                while (timer < fadeDuration)
                {
                    // Linear from the volume at the start of the fade; e.g. from 0.4 over 2
                    // seconds, after 1 second the volume is 0.7.
                    audioStruct.source.volume = HQ.MathEasing.CalculateEase(HQ.MathEasing.types.Linear, currentVolume, 1.0f, timer, fadeDuration);
                    yield return new WaitForEndOfFrame();

                    if (!audioStruct.isFadingIn)
                    {
                        break; //Broken out if no longer fading in due to FadeOut()
                    }
                    timer += Time.deltaTime;
                }
                // Snaps to full volume only when no FadeOut interrupted the fade.
                if (audioStruct.isFadingIn)
                {
                    audioStruct.source.volume = 1.0f;
                }
            }
            audioStruct.isFadingIn = false;
        }
    }

    public void FadeOut(AudioStruct audioStruct, bool destroy, float fadeDuration)
    {
        StartCoroutine(FadeOut_Enum(audioStruct, destroy, fadeDuration));
    }

    IEnumerator FadeOut_Enum(AudioStruct audioStruct, bool destroy, float fadeDuration)
    {
        // Without a source there is nothing to fade, and the call ends at once.
        if (!audioStruct.isFadingOut && audioStruct.source != null)
        {
            audioStruct.isFadingIn = false;
            audioStruct.isFadingOut = true;

            float currentVolume = audioStruct.source.volume;
            float timer = 0;

            while (timer < fadeDuration)
            {
                audioStruct.source.volume = HQ.MathEasing.CalculateEase(HQ.MathEasing.types.Linear, currentVolume, 0f, timer, fadeDuration);
                yield return new WaitForEndOfFrame();

                if (!audioStruct.isFadingOut)
                {
                    break; //Broken out if no longer fading out due to FadeIn()
                }
                timer += Time.deltaTime;
            }
            // Muting and destroying happen only when no FadeIn interrupted the fade. Unity's null
            // comparison then treats the destroyed source as null, so the next FadeIn creates a
            // new one.
            if (audioStruct.isFadingOut)
            {
                audioStruct.source.volume = 0;
                if (destroy)
                {
                    Destroy(audioStruct.source.gameObject);
                }
            }
            audioStruct.isFadingOut = false;
        }
    }
}
