/*
 * Flashes the attached Image a set number of times and then restores it. Awake caches the image's
 * starting material and color, and each TriggerFlicker call kills any flicker still running before
 * it builds a new DOTween sequence. With flickerMaterial assigned, the sequence drives _Brightness
 * on a per-call copy of that material and drives the image alpha, then puts back the cached
 * material and color and destroys the copy. Without it, the sequence tweens the image color
 * directly and ends on the cached color.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(Image))]
public class FastFlickerEffect : MonoBehaviour
{
    [Header("闪烁设置")]
    [Tooltip("闪烁时最小透明度 (0-1)")]
    [Range(0f, 1f)] public float minAlpha = 0.1f;
    
    [Tooltip("闪烁时最大亮度倍增")]
    [Range(1f, 3f)] public float maxBrightness = 2f;
    
    [Tooltip("单次闪烁持续时间(秒)")]
    public float flashDuration = 0.05f;
    
    [Tooltip("闪烁次数")]
    public int flashCount = 3;
    
    [Tooltip("闪烁间隔(秒)")]
    public float flashInterval = 0.03f;
    
    [Tooltip("恢复原状时间(秒)")]
    public float recoveryDuration = 0.1f;

    [Header("Shader设置")]
    public Material flickerMaterial; // 使用自定义Shader材质

    private Image targetImage;
    private Material originalMaterial;
    private Color originalColor;
    /// <summary>
    /// Copy of flickerMaterial owned by the running flicker; it is destroyed when the flicker
    /// completes, when the next call replaces it, or in OnDestroy.
    /// </summary>
    private Material currentMaterial;

    void Awake()
    {
        targetImage = GetComponent<Image>();
        // Only Awake writes the cached material and color, so a flicker that starts in the middle
        // of another one still restores the true starting look.
        originalMaterial = targetImage.material;
        originalColor = targetImage.color;
    }

    void OnDestroy()
    {
        if (currentMaterial != null)
        {
            Destroy(currentMaterial);
        }
    }

    public void TriggerFlicker()
    {
        // 停止任何正在进行的动画
        DOTween.Kill(targetImage);
        // The kill above stops the fallback sequence, whose target is the image. This one stops
        // the material sequence, so two flickers never write the same image at once.
        if (currentMaterial != null)
        {
            DOTween.Kill(currentMaterial);
            // The cancelled flicker never reaches its OnComplete, so its copy is destroyed here.
            Destroy(currentMaterial);
        }

        // 使用自定义材质进行闪烁
        if (flickerMaterial != null)
        {
            currentMaterial = new Material(flickerMaterial);
            targetImage.material = currentMaterial;
            
            // Targeted at its material copy, so the next call's kill reaches it.
            Sequence flickerSequence = DOTween.Sequence().SetTarget(currentMaterial);
            
            // Each flash is a rise lasting 30% of flashDuration and a fall lasting 70%. With 3
            // flashes of 0.05 s, 0.03 s intervals and 0.1 s recovery, the whole flicker takes 0.15
            // + 0.06 + 0.1 = 0.31 s.
            for (int i = 0; i < flashCount; i++)
            {
                // 闪亮
                flickerSequence.Append(DOTween.To(() => 1f, x => currentMaterial.SetFloat("_Brightness", x), 
                    maxBrightness, flashDuration * 0.3f)
                    .SetEase(Ease.OutQuad));
                
                // 快速变暗
                flickerSequence.Append(DOTween.To(() => maxBrightness, x => 
                {
                    currentMaterial.SetFloat("_Brightness", x);
                    // Alpha follows brightness: with maxBrightness 2 and minAlpha 0.1, x = 2 gives
                    // alpha 1 and x = 1 gives 0.1 + 0.9 × 0.5 = 0.55. RGB is forced to white until
                    // OnComplete restores the cached color.
                    targetImage.color = new Color(1, 1, 1, 
                        Mathf.Lerp(minAlpha, 1f, x/maxBrightness));
                }, 1f, flashDuration * 0.7f)
                    .SetEase(Ease.InQuad));
                
                // No interval is added after the last flash, so the recovery step follows it
                // directly.
                if (i < flashCount - 1)
                {
                    flickerSequence.AppendInterval(flashInterval);
                }
            }
            
            // 恢复原状
            flickerSequence.Append(DOTween.To(() => 1f, x => currentMaterial.SetFloat("_Brightness", x), 
                1f, recoveryDuration));
            
            // Runs only when the sequence plays to its end, not when a later call kills it.
            flickerSequence.OnComplete(() => {
                targetImage.material = originalMaterial;
                targetImage.color = originalColor;
                Destroy(currentMaterial);
            });
        }
        else
        {
            // 备用方案：使用DOTween直接修改颜色
            Sequence flickerSequence = DOTween.Sequence().SetTarget(targetImage);
            
            // Here each flash tweens the image to opaque white and then fades its alpha to
            // minAlpha. The final step tweens back to the cached color, so this branch needs no
            // OnComplete.
            for (int i = 0; i < flashCount; i++)
            {
                // 闪亮
                flickerSequence.Append(targetImage.DOColor(Color.white, flashDuration * 0.3f)
                    .SetEase(Ease.OutQuad));
                
                // 快速变暗
                flickerSequence.Append(targetImage.DOFade(minAlpha, flashDuration * 0.7f)
                    .SetEase(Ease.InQuad));
                
                if (i < flashCount - 1)
                {
                    flickerSequence.AppendInterval(flashInterval);
                }
            }
            
            // 恢复原状
            flickerSequence.Append(targetImage.DOColor(originalColor, recoveryDuration));
        }
    }
}
