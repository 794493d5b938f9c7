/*
 * Rocks an Image about its Z axis with one DOTween sequence built in Start: a shake one way, a
 * longer shake the other way, a return to zero rotation and a pause, optionally looped. The
 * sequence is kept after it completes, so StartSway and OnEnable can restart it and OnDisable can
 * pause it. StopSway pauses it and eases the rotation back to zero.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ImageSway : MonoBehaviour
{
    [Header("摆动设置")]
    [Tooltip("要进行摆动效果的Image组件")]
    public Image imageToSway;
    [Tooltip("摆动持续时间(秒)")]
    public float duration = 2f;
    [Tooltip("摆动强度(角度)")]
    public float strength = 3f;
    [Tooltip("摆动平滑度(值越大越平滑)")]
    public int vibrato = 10;
    [Tooltip("循环延迟时间(秒)")]
    public float loopDelay = 0.5f;

    [Header("循环设置")]
    [Tooltip("是否启用循环摆动")]
    public bool loop = true;
    [Tooltip("循环次数(-1表示无限循环)")]
    public int loopCount = -1;

    private Sequence _swaySequence;

    private void Start()
    {
        if (imageToSway == null)
        {
            Debug.LogError("未分配要摆动的Image组件", this);
            return;
        }

        SetupSwayAnimation();
    }

    private void SetupSwayAnimation()
    {
        // One cycle is a half-duration shake, a full-duration shake the other way, a half-duration
        // return to zero, then a pause. With duration 2 that is 1 + 2 + 1 = 4 s plus a 0.25–0.75 s
        // pause.
        // Kept after it completes, so StartSway and a re-enable can restart a finite sway.
        _swaySequence = DOTween.Sequence().SetAutoKill(false);

        // 添加摆动动画
        _swaySequence.Append(
            imageToSway.transform
                .DOShakeRotation(duration * 0.5f, new Vector3(0, 0, strength),
                               vibrato, 90, false, ShakeRandomnessMode.Full)
                .SetEase(Ease.InOutSine)
        );
        // Uses the full duration and the opposite sign of strength, so this middle shake lasts
        // twice as long as the first.
        _swaySequence.Append(
            imageToSway.transform
                .DOShakeRotation(duration, new Vector3(0, 0, -strength),
                               vibrato, 90, false, ShakeRandomnessMode.Full)
                .SetEase(Ease.InOutSine)
        );

        // 添加回中动画
        _swaySequence.Append(
            imageToSway.transform
                .DORotate(Vector3.zero, duration * 0.5f, RotateMode.Fast)
                .SetEase(Ease.InOutSine)
        );

        // 添加循环延迟
        _swaySequence.AppendInterval(Random.Range(loopDelay * 0.5f, loopDelay * 1.5f));

        // 设置循环
        if (loop)
        {
            // The random pause is picked once, when the sequence is built, so every loop repeats
            // the same pause. A loopCount of -1 loops without end, and with loop off the cycle
            // plays once.
            _swaySequence.SetLoops(loopCount, LoopType.Restart);
        }
    }

    /// <summary>
    /// 启动摆动效果
    /// </summary>
    public void StartSway()
    {
        // Restarts only a sequence that exists and isn't playing, so calling this during a sway
        // does not jump it back to the start.
        if (imageToSway != null && _swaySequence != null && !_swaySequence.IsPlaying())
        {
            _swaySequence.Restart();
        }
    }

    /// <summary>
    /// 停止摆动效果
    /// </summary>
    public void StopSway()
    {
        if (imageToSway != null)
        {
            _swaySequence?.Pause();
            imageToSway.transform.DORotate(Vector3.zero, duration * 0.5f)
                .SetEase(Ease.OutSine);
        }
    }

    private void OnDestroy()
    {
        _swaySequence?.Kill();
    }

    private void OnEnable()
    {
        // On the first enable this runs before Start, while the sequence is still null, so only
        // later re-enables restart it, from the beginning rather than from where OnDisable paused
        // it.
        if (_swaySequence != null && !_swaySequence.IsPlaying())
        {
            _swaySequence.Restart();
        }
    }

    private void OnDisable()
    {
        _swaySequence?.Pause();
    }
}
