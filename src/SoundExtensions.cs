using UnityEngine;
using DG.Tweening;

/// <summary>
/// Fades run on DOTween with unscaled time, so they keep going while Time.timeScale is zero.
/// </summary>
public static class SoundExtensions
{
    #region AudioSource Extension
    /// <summary>
    /// AudioSource 调高音量，User : DOTween
    /// </summary>
    public static void PlayWithFadeIn(this AudioSource source, AudioClip clip, float volume = 1.0f, float duration = 3.0f)
    {
        source.clip = clip;
        // Set to zero before Play so the first audible frame starts silent and the fade begins
        // from 0.
        source.volume = 0;
        source.Play();
        source.AudioFade(source.volume, volume, duration);
    }

    /// <summary>
    /// AudioSource 调低音量，User : DOTween
    /// </summary>
    /// <param name="volume">Volume on stop</param>
    public static void StopWithFadeOut(this AudioSource source, float volume = 0f, float duration = 3.0f)
    {
        // Only fades; the source keeps playing, at the end volume, after the tween finishes.
        source.AudioFade(source.volume, volume, duration);
    }

    /// <summary>
    /// AudioSource 音量渐变算法实现，User : DOTween
    /// </summary>
    static void AudioFade(this AudioSource source, float start, float end, float duration)
    {
        // An earlier fade on the same source is killed, so only one tween writes its volume.
        DOTween.Kill(source);
        DOTween.To((x) => 
        { 
            source.volume = x;
        }, start, end, duration).SetUpdate(true).SetTarget(source);
    }
    #endregion
}
