/*
 * Plays background music, ambience and one-shot sound effects through audio sources it adds to its
 * own GameObject in Awake. Music and ambience each get one looping source, and effects share a
 * pool of five. Every applied volume is globalVolume times the channel volume, and effects are
 * also scaled per call. The Play and Stop methods raise their events after acting, while pause and
 * resume raise none. Awake must have run before any other method, because the sources it creates
 * are used without checks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class AudioEvent : UnityEvent { }

[System.Serializable]
public class AudioClipEvent : UnityEvent<AudioClip> { }

public class AudioScenePlayManager : MonoBehaviour
{
    [Header("Default Clips")]
    public AudioClip defaultMusic;
    public AudioClip defaultAmbience;

    [Header("Volume Settings")]
    [Range(0f, 1f)] public float globalVolume = 1f;
    [Range(0f, 1f)] public float musicVolume = 1f;
    [Range(0f, 1f)] public float ambienceVolume = 1f;
    [Range(0f, 1f)] public float sfxVolume = 1f;

    [Header("Events")]
    public AudioEvent onMusicPlay;
    public AudioEvent onMusicStop;
    public AudioEvent onAmbiencePlay;
    public AudioEvent onAmbienceStop;
    public AudioClipEvent onSFXPlay;

    private AudioSource musicSource;
    private AudioSource ambienceSource;
    /// <summary>
    /// Effect sources are reused in list order and the pool never grows, so at most five effects
    /// can overlap.
    /// </summary>
    private List<AudioSource> sfxSources = new List<AudioSource>();
    private const int SFX_POOL_SIZE = 5;

    void Awake()
    {
        InitializeAudioSources();
    }

    void InitializeAudioSources()
    {
        musicSource = gameObject.AddComponent<AudioSource>();
        musicSource.playOnAwake = false;
        musicSource.loop = true;

        ambienceSource = gameObject.AddComponent<AudioSource>();
        ambienceSource.playOnAwake = false;
        ambienceSource.loop = true;

        for (int i = 0; i < SFX_POOL_SIZE; i++)
        {
            AudioSource sfxSource = gameObject.AddComponent<AudioSource>();
            sfxSource.playOnAwake = false;
            sfxSources.Add(sfxSource);
        }
    }

    public void PlayMusic() => PlayMusic(defaultMusic);

    public void PlayMusic(AudioClip clip)
    {
        // A null clip leaves the current track playing and raises no event.
        if (clip == null) return;

        musicSource.clip = clip;
        // Example: globalVolume 0.8 and musicVolume 0.5 give 0.4.
        musicSource.volume = globalVolume * musicVolume;
        musicSource.Play();
        onMusicPlay.Invoke();
    }

    public void PauseMusic() => musicSource.Pause();

    public void ResumeMusic() => musicSource.UnPause();

    public void StopMusic()
    {
        musicSource.Stop();
        onMusicStop.Invoke();
    }

    public void SetMusicVolume(float volume)
    {
        // Out-of-range input is clamped, so 1.5 stores 1 and -0.2 stores 0, and the product is
        // reapplied at once to the playing track.
        musicVolume = Mathf.Clamp01(volume);
        musicSource.volume = globalVolume * musicVolume;
    }

    public void PlayAmbience() => PlayAmbience(defaultAmbience);

    public void PlayAmbience(AudioClip clip)
    {
        if (clip == null) return;

        ambienceSource.clip = clip;
        ambienceSource.volume = globalVolume * ambienceVolume;
        ambienceSource.Play();
        onAmbiencePlay.Invoke();
    }

    public void PauseAmbience() => ambienceSource.Pause();

    public void ResumeAmbience() => ambienceSource.UnPause();

    public void StopAmbience()
    {
        ambienceSource.Stop();
        onAmbienceStop.Invoke();
    }

    public void SetAmbienceVolume(float volume)
    {
        ambienceVolume = Mathf.Clamp01(volume);
        ambienceSource.volume = globalVolume * ambienceVolume;
    }

    public void PlaySFX(AudioClip clip) =>
        PlaySFX(clip, Camera.main.transform.position, 1f);

    public void PlaySFX(AudioClip clip, float volumeScale) =>
        PlaySFX(clip, Camera.main.transform.position, volumeScale);

    /// <summary>
    /// When all five pooled sources are busy, the effect is dropped silently and onSFXPlay is not
    /// raised.
    /// </summary>
    public void PlaySFX(AudioClip clip, Vector3 position, float volumeScale)
    {
        if (clip == null) return;

        AudioSource source = GetAvailableSFXSource();
        if (source == null) return;

        source.transform.position = position;
        source.clip = clip;
        // volumeScale is clamped before use, so global 1, sfx 0.5 and scale 2 give 1 × 0.5 × 1 =
        // 0.5.
        source.volume = globalVolume * sfxVolume * Mathf.Clamp01(volumeScale);
        source.Play();
        onSFXPlay.Invoke(clip);
    }

    /// <summary>
    /// Returns the first pooled source that is not playing, or null when every one is busy.
    /// </summary>
    private AudioSource GetAvailableSFXSource()
    {
        foreach (var source in sfxSources)
            if (!source.isPlaying) return source;

        return null;
    }

    public void StopAllSFX()
    {
        foreach (var source in sfxSources)
            source.Stop();
    }

    public void SetSFXVolume(float volume)
    {
        // The value is only stored here, so effects started afterwards use it and ones already
        // playing keep their volume.
        sfxVolume = Mathf.Clamp01(volume);
    }

    public void SetGlobalVolume(float volume)
    {
        globalVolume = Mathf.Clamp01(volume);
        // Music and ambience are refreshed here, while running effects keep the volume set when
        // they started.
        musicSource.volume = globalVolume * musicVolume;
        ambienceSource.volume = globalVolume * ambienceVolume;
    }

    /// <summary>
    /// Effects are not paused here, only the music and ambience sources.
    /// </summary>
    public void PauseAllAudio()
    {
        PauseMusic();
        PauseAmbience();
    }

    public void ResumeAllAudio()
    {
        ResumeMusic();
        ResumeAmbience();
    }

    public void StopAllAudio()
    {
        StopMusic();
        StopAmbience();
        StopAllSFX();
    }
}
