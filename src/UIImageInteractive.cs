/*
 * Switches an Image between an active look and an inactive look, each made of a scale and an
 * alpha, with a DOTween animation and a one-shot sound. Awake snaps to the state in isActive
 * without animating. Activate and Deactivate, reached directly or through ToggleActivation, flip
 * isActive at once and start a new sequence, killing any earlier one. A reversal in the middle of
 * an animation therefore starts from the current scale and alpha.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIImageInteractive : MonoBehaviour
{
    [Header("激活状态")]
    public bool isActive = false;
    /// <summary>
    /// Defaults to 0, which together with inactiveScale zero leaves the inactive image invisible.
    /// </summary>
    [Range(0f, 1f)] public float inactiveAlpha;

    [Header("动画设置")]
    public float activationDuration = 0.3f;
    public Ease activationEase = Ease.OutBack;
    public Ease deactivationEase = Ease.InBack;
    [Range(0f, 1f)] public float activeAlpha = 1f;
    public Vector3 activeScale = Vector3.one;
    public Vector3 inactiveScale = Vector3.zero;

    [Header("音效设置")]
    public AudioClip activationSound;
    public AudioClip deactivationSound;
    [Range(0f, 1f)] public float soundVolume = 0.7f;

    private Image targetImage;
    private Sequence animationSequence;
    private Color originalColor;

    private void Awake()
    {
        // Takes the Image on this GameObject. The RGB of the color captured here is kept by both
        // immediate setters.
        targetImage = GetComponent<Image>();
        originalColor = targetImage.color;
        
        // 初始化状态
        if (isActive)
            SetActiveStateImmediately();
        else
            SetInactiveStateImmediately();
    }

    /// <summary>
    /// 切换激活状态
    /// </summary>
    public void ToggleActivation()
    {
        if (isActive)
            Deactivate();
        else
            Activate();
    }

    /// <summary>
    /// 激活UI
    /// </summary>
    public void Activate()
    {
        // A repeat call in the same state returns without sound or animation.
        if (isActive || targetImage == null)
            return;

        isActive = true;

        // 播放音效
        PlaySound(activationSound);

        // 创建动画序列
        CreateAnimationSequence(true);
    }

    /// <summary>
    /// 停用UI
    /// </summary>
    public void Deactivate()
    {
        if (!isActive || targetImage == null)
            return;

        isActive = false;

        // 播放音效
        PlaySound(deactivationSound);

        // 创建动画序列
        CreateAnimationSequence(false);
    }

    /// <summary>
    /// 创建动画序列
    /// </summary>
    private void CreateAnimationSequence(bool activating)
    {
        // Killing leaves the image where the old tweens stopped, and the new tweens start from
        // there.
        if (animationSequence != null && animationSequence.IsActive())
        {
            animationSequence.Kill();
        }

        animationSequence = DOTween.Sequence();

        // 添加动画效果
        animationSequence.Join(targetImage.transform.DOScale(activating ? activeScale : inactiveScale, activationDuration)
            .SetEase(activating ? activationEase : deactivationEase));

        // Both tweens are joined at time 0 and run side by side for activationDuration; DOFade
        // changes only the alpha. With OutBack the scale passes beyond activeScale before
        // settling.
        animationSequence.Join(targetImage.DOFade(activating ? activeAlpha : inactiveAlpha, activationDuration)
            .SetEase(activating ? activationEase : deactivationEase));
    }

    /// <summary>
    /// 播放音效
    /// </summary>
    private void PlaySound(AudioClip clip)
    {
        if (clip != null)
        {
            // The sound plays at the main camera position, which needs a camera tagged MainCamera.
            AudioSource.PlayClipAtPoint(clip, Camera.main.transform.position, soundVolume);
        }
    }

    /// <summary>
    /// 立即设置为激活状态
    /// </summary>
    private void SetActiveStateImmediately()
    {
        targetImage.transform.localScale = activeScale;
        Color newColor = originalColor;
        newColor.a = activeAlpha;
        targetImage.color = newColor;
    }

    /// <summary>
    /// 立即设置为未激活状态
    /// </summary>
    private void SetInactiveStateImmediately()
    {
        targetImage.transform.localScale = inactiveScale;
        Color newColor = originalColor;
        newColor.a = inactiveAlpha;
        targetImage.color = newColor;
    }

    private void OnDestroy()
    {
        // 清理DOTween动画
        if (animationSequence != null)
        {
            // Stops the tweens from writing to the image's transform and color after it is
            // destroyed.
            animationSequence.Kill();
        }
    }
}
