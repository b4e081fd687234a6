/*
 * Keeps one looping AudioSource per background track, all playing from Awake at zero volume, and
 * crossfades by volume alone. Each frame, Update eases the source for currentBGM toward bgmVolume
 * and every other source toward zero. SwitchBGM mainly changes currentBGM, with optional instant
 * jumps, so fades finish over later frames. Other scripts read the sound-effect clips through the
 * static instance.
 */
using UnityEngine;

public class SoundMom : MonoBehaviour
{
    public static SoundMom ins;

    [Header("Controls")]
    public BGMMusics currentBGM;

    [Header("SFX")]
    public AudioClip[] boneBreakLight;
    public AudioClip[] boneBreakMid;
    public AudioClip[] boneBreakHeavy;
    public AudioClip selectJoint;
    public AudioClip hitWall;
    public AudioClip levelSuccess, levelPerfect;
    public AudioClip clearedLevel, perfectedLevel;

    [Header("Music")]
    public AudioClip posingMusic;
    public AudioClip playingMusic;
    public AudioClip afterWallHitMusic;
    public AudioClip scoreTallyMusic;
    public AudioClip scoreTallyOver90Music;
    /// <summary>
    /// All five sources sit on this GameObject and never stop; a silent track is simply at volume
    /// zero.
    /// </summary>
    AudioSource posingAudioSrc, playingAudioSrc, afterWallHitAudioSrc, scoreTallyingAudioSrc, scoreTallyOver90AudioSrc;
    /// <summary>
    /// Volume that the current track fades toward.
    /// </summary>
    float bgmVolume = 0.75f;

    void Awake()
    {
        ins = this;
        // Starting every track together keeps them playing in step, so a crossfade picks up a
        // track partway through its loop, not from its start.
        posingAudioSrc = CreateNewBGMAudioSource(posingMusic, 0f);
        playingAudioSrc = CreateNewBGMAudioSource(playingMusic, 0f);
        afterWallHitAudioSrc = CreateNewBGMAudioSource(afterWallHitMusic, 0f);
        scoreTallyingAudioSrc = CreateNewBGMAudioSource(scoreTallyMusic, 0f);
        scoreTallyOver90AudioSrc = CreateNewBGMAudioSource(scoreTallyOver90Music, 0f);

        scoreTallyOver90AudioSrc.volume = 0.5f;
    }

    void Update()
    {
        // Runs for all five sources every frame, so the current track rises while every other
        // track falls.
        SetTargetVolumeOfAudioSource(posingAudioSrc, (currentBGM == BGMMusics.Posing) ? bgmVolume : 0f, false);
        SetTargetVolumeOfAudioSource(playingAudioSrc, (currentBGM == BGMMusics.Playing) ? bgmVolume : 0f, false);
        SetTargetVolumeOfAudioSource(afterWallHitAudioSrc, (currentBGM == BGMMusics.Playing_AfterWallHit) ? bgmVolume : 0f, false);
        SetTargetVolumeOfAudioSource(scoreTallyingAudioSrc, (currentBGM == BGMMusics.ScorTally) ? bgmVolume : 0f, false);
        SetTargetVolumeOfAudioSource(scoreTallyOver90AudioSrc, (currentBGM == BGMMusics.ScorTally_Over90) ? bgmVolume : 0f, false);
    }

    public void SwitchBGM(BGMMusics newBGM)
    {
        SwitchBGM(newBGM, false, false);
    }

    // Switch BGM to new BGM, and optinally change the sound instantly
    public void SwitchBGM(BGMMusics newBGM, bool instant, bool instantFadeOutOld)
    {
        // Change new BGM
        if (instant) {
            // With instant set, the new track jumps straight to full volume; otherwise Update
            // fades it in.
            SetTargetVolumeOfAudioSource(GetSource(newBGM), bgmVolume, instant);
        }

        // Instantly fade out old BGM
        if (instantFadeOutOld) {
            // Reads currentBGM before the reassignment below, so this silences the track being
            // left; setting currentBGM first would silence the new track instead.
            SetTargetVolumeOfAudioSource(GetSource(currentBGM), 0f, instantFadeOutOld);
        }

        currentBGM = newBGM;
    }

    /// <summary>
    /// Returns null for any value that isn't listed, and the volume setter reads src directly, so
    /// callers must pass a listed track.
    /// </summary>
    public AudioSource GetSource(BGMMusics bgm)
    {
        switch (bgm) {
            case BGMMusics.Posing:
                return posingAudioSrc;
            case BGMMusics.Playing:
                return playingAudioSrc;
            case BGMMusics.Playing_AfterWallHit:
                return afterWallHitAudioSrc;
            case BGMMusics.ScorTally:
                return scoreTallyingAudioSrc;
            case BGMMusics.ScorTally_Over90:
                return scoreTallyOver90AudioSrc;
            default:
                return null;
        }
    }

    // Changes the volume of the source to target volume - can be set to change instantly, or not
    void SetTargetVolumeOfAudioSource(AudioSource src, float targetVolume, bool instant)
    {
        if (instant) {
            src.volume = targetVolume;
        } else {
            // A non-instant change goes through HQ.EaseFloat once per call, so, called from
            // Update, the fade spreads over successive frames.
            src.volume = HQ.EaseFloat(src.volume, targetVolume, 2.5f, 0.05f);    
        }
    }

    /// <summary>
    /// Adds a looping source at the given volume and starts it at once; priority 50 ranks above
    /// Unity's default of 128 when voices must be dropped.
    /// </summary>
    AudioSource CreateNewBGMAudioSource(AudioClip clip, float volume)
    {
        var audSrc = gameObject.AddComponent<AudioSource>();
        audSrc.loop = true;
        audSrc.clip = clip;
        audSrc.volume = volume;
        audSrc.priority = 50;
        audSrc.Play();
        return audSrc;
    }

    public enum BGMMusics
    {
        Posing,
        Playing,
        Playing_AfterWallHit,
        ScorTally,
        ScorTally_Over90
    }
}
