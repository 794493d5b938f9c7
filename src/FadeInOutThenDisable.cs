using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

/// <summary>
/// Fades the image in to full alpha and then back out, then disables its own GameObject and raises
/// Onfinish. Each time the object is enabled, the sequence runs again.
/// </summary>
public class FadeInOutThenDisable : MonoBehaviour
{
    // Reference to the Image component
    public Image imageToFade;
    // Duration of the fade effect
    public float fadeDuration = 1f;
    // 淡入淡出结束回调
    public UnityEvent Onfinish;

    // Called when the object becomes enabled
    void OnEnable()
    {
        
        // OnEnable runs after Awake, so imageToFade is already filled from GetComponent by the
        // time this runs.
        FadeInOut();
    }

    // Called when script instance is being initialized
    void Awake()
    {
        // Get the Image component on this object
        imageToFade = GetComponent<Image>();
    }

    // Method to start the fade in and out effect
    void FadeInOut()
    {
        // Check if imageToFade is assigned
        if (imageToFade == null)
        {
            Debug.LogError("ImageToFade is not assigned.");
            return;
        }

        // Start the fade in effect
        imageToFade
            .DOFade(1f, fadeDuration)
            .OnComplete(() =>
            {
                // Start the fade out effect
                imageToFade
                    .DOFade(0f, fadeDuration)
                    .OnComplete(() =>
                    {
                       
                        // Deactivating first means any listener that re-enables the object
                        // triggers OnEnable and starts a fresh fade.
                        this.gameObject.SetActive(false);
                         Onfinish?.Invoke();
                    });
            });
    }
}
