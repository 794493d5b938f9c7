/*
 * Flashes this GameObject's Image flashCount times and then leaves it fully opaque.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ImageFlash : MonoBehaviour
{
    public Image spriteImage; 
    public float flashDuration = 0.5f; 
    public int flashCount = 3;

    private Sequence flashSequence;

    void Awake()
    {
        spriteImage = GetComponent<Image>();
    }

    void Start()
    {
        if (spriteImage == null)
        {
            Debug.LogError("SpriteFlash: Image component is not assigned.");
            return;
        }

        // Each loop fades up over half of flashDuration and down over the other half. The defaults
        // give three 0.5 s flashes, 1.5 s in all, before the instant snap to alpha 1.
        flashSequence = DOTween.Sequence()
            .Append(spriteImage.DOFade(1, flashDuration / 2).SetEase(Ease.InQuad))
            .Append(spriteImage.DOFade(0, flashDuration / 2).SetEase(Ease.OutQuad))
            .SetLoops(flashCount)
            .OnComplete(() => spriteImage.DOFade(1, 0)); 
    }
}
