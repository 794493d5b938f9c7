/*
 * Fades targetImage out over 1.5 s and then deactivates it, or activates it and fades it in over
 * 1.5 s; both calls do nothing without an image.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ImageFader : MonoBehaviour
{
    public Image targetImage;

    public void FadeOutAndDisable()
    {
        if (targetImage != null)
        {
            targetImage.DOFade(0, 1.5f).OnComplete(() =>
            {
                targetImage.gameObject.SetActive(false);
            });
        }
    }

    public void FadeIn()
    {
        if (targetImage != null)
        {
            targetImage.gameObject.SetActive(true);
            targetImage.DOFade(1, 1.5f);
        }
    }
}
