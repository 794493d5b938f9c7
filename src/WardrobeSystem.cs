/*
 * Runs a two-garment dress-up scene: it attaches a GarmentDragger to the top and bottom garment
 * elements. When a dragger reports a drop on the character zone, it marks that garment placed,
 * fades the garment out and fades in the matching worn image. Once both are placed, a combined
 * outfit image replaces the two worn images, and after a delay a sound plays and onOutfitComplete
 * fires. ResetWardrobe returns everything to the state Start set up.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class WardrobeSystem : MonoBehaviour
{
    [Header("UI References")]
    public RectTransform topGarment;
    public RectTransform bottomGarment;
    public RectTransform characterZone;

    [Header("Garment Images")]
    public Image topWornImage;
    public Image bottomWornImage;
    public Image fullOutfitImage;

    [Header("Animation Settings")]
    [Range(0.1f, 2f)]
    public float fadeDuration = 0.5f;
    [Range(0.1f, 2f)]
    public float returnDuration = 0.3f;
    [Range(0.1f, 3f)]
    public float completeDelay = 1.0f;

    [Header("Audio Settings")]
    public AudioClip pickSound;
    public AudioClip placeSound;
    public AudioClip completeSound;
    [Range(0f, 1f)]
    public float soundVolume = 0.7f;

    [Header("Events")]
    public UnityEvent onOutfitComplete;

    /// <summary>
    /// Recorded in Start. ResetGarmentPosition and ResetWardrobe return garments here, so both rely
    /// on Start having run.
    /// </summary>
    private Vector2 topHomePosition;
    private Vector2 bottomHomePosition;
    private bool topPlaced;
    private bool bottomPlaced;
    /// <summary>
    /// The pending completion coroutine, kept so it can be restarted or cancelled. It is null when
    /// none is waiting.
    /// </summary>
    private Coroutine completeRoutine;

    private void Start()
    {
        topHomePosition = topGarment.anchoredPosition;
        bottomHomePosition = bottomGarment.anchoredPosition;

        SetImageTransparency(topWornImage, 0);
        SetImageTransparency(bottomWornImage, 0);
        SetImageTransparency(fullOutfitImage, 0);

        AddGarmentDrag(topGarment, GarmentType.Top);
        AddGarmentDrag(bottomGarment, GarmentType.Bottom);
    }

    private void AddGarmentDrag(RectTransform garment, GarmentType type)
    {
        var dragger = garment.gameObject.AddComponent<GarmentDragger>();
        dragger.Setup(this, type);
    }

    public void ProcessGarmentPlacement(GarmentType type)
    {
        PlayAudio(placeSound);

        if (type == GarmentType.Top)
        {
            topPlaced = true;
            // The CanvasGroup is present because GarmentDragger.Setup adds one if it is missing.
            topGarment.GetComponent<CanvasGroup>().DOFade(0, fadeDuration);
            RefreshOutfitDisplay();
        }
        else if (type == GarmentType.Bottom)
        {
            bottomPlaced = true;
            bottomGarment.GetComponent<CanvasGroup>().DOFade(0, fadeDuration);
            RefreshOutfitDisplay();
        }

        CheckOutfitCompletion();
    }

    private void RefreshOutfitDisplay()
    {
        // For example, if the top is dropped first, topWornImage fades in. When the bottom is
        // dropped next, fullOutfitImage fades in and both worn images fade out.
        if (topPlaced && bottomPlaced)
        {
            fullOutfitImage.DOFade(1, fadeDuration);
            topWornImage.DOFade(0, fadeDuration);
            bottomWornImage.DOFade(0, fadeDuration);
        }
        else
        {
            if (topPlaced) topWornImage.DOFade(1, fadeDuration);
            if (bottomPlaced) bottomWornImage.DOFade(1, fadeDuration);
        }
    }

    public void ResetGarmentPosition(RectTransform garment, GarmentType type)
    {
        Vector2 target = (type == GarmentType.Top) ? topHomePosition : bottomHomePosition;
        garment.DOAnchorPos(target, returnDuration);
    }

    private void CheckOutfitCompletion()
    {
        if (topPlaced && bottomPlaced)
        {
            // Stopping any pending routine means a repeat placement restarts the delay rather than
            // firing the event twice.
            if (completeRoutine != null) StopCoroutine(completeRoutine);
            completeRoutine = StartCoroutine(TriggerCompleteAfterDelay());
        }
    }

    private IEnumerator TriggerCompleteAfterDelay()
    {
        yield return new WaitForSeconds(completeDelay);
        PlayAudio(completeSound);
        onOutfitComplete.Invoke();
        // Cleared so that a later reset or restart does not try to stop a coroutine that has
        // already finished.
        completeRoutine = null;
    }

    public void PlayAudio(AudioClip clip)
    {
        // Plays at the main camera's position, and stays silent when there is no clip or no camera
        // tagged MainCamera.
        if (clip != null && Camera.main != null)
            AudioSource.PlayClipAtPoint(clip, Camera.main.transform.position, soundVolume);
    }

    private void SetImageTransparency(Image image, float alpha)
    {
        // A null image is skipped. Its running fades are killed; only alpha changes, the RGB colour
        // is kept.
        if (image == null) return;
        image.DOKill();
        Color color = image.color;
        color.a = alpha;
        image.color = color;
    }

    public void ResetWardrobe()
    {
        // Cancelled first so that onOutfitComplete cannot fire after the reset.
        if (completeRoutine != null)
        {
            StopCoroutine(completeRoutine);
            completeRoutine = null;
        }

        topPlaced = false;
        bottomPlaced = false;
        // Positions are snapped directly rather than tweened.
        topGarment.anchoredPosition = topHomePosition;
        bottomGarment.anchoredPosition = bottomHomePosition;

        // Fades still running from a placement are killed so they cannot undo the reset.
        CanvasGroup topGroup = topGarment.GetComponent<CanvasGroup>();
        if (topGroup != null) { topGroup.DOKill(); topGroup.alpha = 1; }

        CanvasGroup bottomGroup = bottomGarment.GetComponent<CanvasGroup>();
        if (bottomGroup != null) { bottomGroup.DOKill(); bottomGroup.alpha = 1; }

        SetImageTransparency(topWornImage, 0);
        SetImageTransparency(bottomWornImage, 0);
        SetImageTransparency(fullOutfitImage, 0);
    }
}

/// <summary>
/// Selects which placed flag, fade target and home position apply.
/// </summary>
public enum GarmentType { Top, Bottom }
