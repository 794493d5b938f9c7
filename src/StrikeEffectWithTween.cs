/*
 * Plays a short shake-and-flash on this Image each time TriggerEffect is called, then raises
 * onComplete. The position and colour saved in Awake are restored both before the effect starts
 * and when it completes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

[RequireComponent(typeof(Image))]
public class StrikeEffectWithTween : MonoBehaviour
{
    [Header("震动设置")]
    public float shakeDuration = 0.15f;
    public float shakeStrength = 5f;
    public int shakeVibrato = 10;

    [Header("闪光设置")]
    public float flashDuration = 0.1f;
    public Color flashColor = new Color(1, 1, 1, 0.8f);

    [Header("完成事件")]
    public UnityEvent onComplete;

    private Image targetImage;
    private Vector3 originalPosition;
    private Color originalColor;
    private Sequence effectSequence;

    private void Awake()
    {
        targetImage = GetComponent<Image>();
        originalPosition = transform.localPosition;
        originalColor = targetImage.color;
    }

    /// <summary>
    /// 触发打击效果
    /// </summary>
    public void TriggerEffect()
    {
        // 如果效果正在播放，先终止
        if (effectSequence != null && effectSequence.IsActive())
        {
            // The sequence is not auto-killed, so it stays active after finishing. Any earlier
            // run, complete or not, is killed here before a new one is built, and a run cut off
            // this way never reaches its OnComplete.
            effectSequence.Kill();
        }
        
        // 重置到初始状态
        transform.localPosition = originalPosition;
        targetImage.color = originalColor;

        // 创建复合动画序列
        effectSequence = DOTween.Sequence()
            .SetAutoKill(false);

        // 震动动画
        effectSequence.Append(
            transform.DOShakePosition(
                duration: shakeDuration,
                strength: new Vector3(shakeStrength, shakeStrength, 0),
                vibrato: shakeVibrato,
                fadeOut: true
            ).SetEase(Ease.OutQuad)
        );

        // 闪光动画（与震动同时开始）
        effectSequence.Join(
            targetImage.DOColor(flashColor, flashDuration / 2)
                .SetEase(Ease.OutFlash)
                .SetLoops(2, LoopType.Yoyo)
        );

        // 最终状态重置
        effectSequence.OnComplete(() => {
            // With the defaults the shake takes 0.15 s and the flash 0.05 s out plus 0.05 s back,
            // so this runs at 0.15 s.
            transform.localPosition = originalPosition;
            targetImage.color = originalColor;
            onComplete?.Invoke();
        });
    }

    private void OnDestroy()
    {
        if (effectSequence != null)
        {
            effectSequence.Kill();
        }
    }
}
