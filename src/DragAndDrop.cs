/*
 * Lets the drag events this component receives move `imageAButton`, keeping the grab offset. On
 * release, if the item's world rectangle overlaps `imageBButton`'s, the item fades out. When
 * target change is enabled, the target image then cross-fades to `newTargetSprite`, and after a
 * delay `onDropSuccess` is raised. Otherwise the item tweens back to its start position in 0.3 s.
 * `ResetDragItem` and `ResetTarget` restore the start state for another attempt.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

public class DragAndDrop : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    public RectTransform imageAButton;
    public RectTransform imageBButton;
    public UnityEvent onDropSuccess;
    
    [Header("Target Change Settings")]
    public bool enableTargetChange = false;
    public Image targetImageComponent; // UI图像组件
    public Sprite newTargetSprite;
    public float changeDuration = 0.5f;
    public float delayAfterChange = 0.5f;
    public float destroyDuration = 0.2f;

    private Vector2 originalPosition;
    private bool isDragging;
    private Vector2 dragOffset;
    private Coroutine successRoutine;
    private Sprite originalSprite;
    private CanvasGroup dragItemCanvasGroup;

    void Start()
    {
        originalPosition = imageAButton.anchoredPosition;
        // The original sprite is recorded only when target change is enabled at Start.
        // `ResetTarget` does nothing without it.
        if (enableTargetChange && targetImageComponent != null)
        {
            originalSprite = targetImageComponent.sprite; // 使用sprite属性获取当前图像
        }
        // A `CanvasGroup` is added when missing, so the success fade covers the whole item and its
        // children.
        dragItemCanvasGroup = imageAButton.GetComponent<CanvasGroup>();
        if (dragItemCanvasGroup == null)
        {
            dragItemCanvasGroup = imageAButton.gameObject.AddComponent<CanvasGroup>();
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        isDragging = true;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            imageAButton.parent as RectTransform,
            eventData.position,
            eventData.pressEventCamera,
            out Vector2 localPoint
        );
        // For example, with the item at (100,50) and the pointer at (90,40), the offset is
        // (10,10). The item then keeps that offset instead of jumping so its pivot sits under the
        // pointer.
        dragOffset = imageAButton.anchoredPosition - localPoint;
        // Moving the item last among its siblings draws it above the other UI under the same
        // parent while dragging.
        imageAButton.SetAsLastSibling();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!isDragging) return;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            imageAButton.parent as RectTransform,
            eventData.position,
            eventData.pressEventCamera,
            out Vector2 localPoint
        );
        imageAButton.anchoredPosition = localPoint + dragOffset;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isDragging = false;
        
        if (CheckOverlap())
        {
            // A second successful drop restarts the sequence rather than running two at once.
            if (successRoutine != null)
                StopCoroutine(successRoutine);
            successRoutine = StartCoroutine(HandleSuccessfulDrop());
        }
        else
        {
            imageAButton.DOAnchorPos(originalPosition, 0.3f);
        }
    }

    private System.Collections.IEnumerator HandleSuccessfulDrop()
    {
        yield return dragItemCanvasGroup.DOFade(0f, destroyDuration).WaitForCompletion();

        if (enableTargetChange && targetImageComponent != null && newTargetSprite != null)
        {
            Sequence changeSequence = DOTween.Sequence();
            // Each half takes `changeDuration / 2`: 0.25 s out and 0.25 s in at the default 0.5.
            // The sprite swaps while the image is invisible.
            changeSequence.Append(targetImageComponent.DOFade(0f, changeDuration / 2));
            changeSequence.AppendCallback(() =>
            {
                targetImageComponent.sprite = newTargetSprite;
            });
            changeSequence.Append(targetImageComponent.DOFade(1f, changeDuration / 2));
            yield return changeSequence.WaitForCompletion();
            yield return new WaitForSeconds(delayAfterChange);
        }

        onDropSuccess.Invoke();
        successRoutine = null;
    }

    private bool CheckOverlap()
    {
        Rect rectA = GetWorldRect(imageAButton);
        Rect rectB = GetWorldRect(imageBButton);
        return rectA.Overlaps(rectB);
    }

    public void ResetTarget()
    {
        if (enableTargetChange && targetImageComponent != null && originalSprite != null)
        {
            targetImageComponent.sprite = originalSprite;
            // Resetting the colour to white also restores the alpha that the fade drove to 0 and
            // back.
            targetImageComponent.color = Color.white;
        }
    }

    public void ResetDragItem()
    {
        imageAButton.anchoredPosition = originalPosition;
        dragItemCanvasGroup.alpha = 1f;
        dragItemCanvasGroup.blocksRaycasts = true;
    }

    private static Rect GetWorldRect(RectTransform rectTransform)
    {
        Vector3[] corners = new Vector3[4];
        rectTransform.GetWorldCorners(corners);
        // `corners[0]` is the bottom-left and `corners[2]` the top-right, giving an axis-aligned
        // world rectangle that `Overlaps` can compare.
        return new Rect(corners[0], corners[2] - corners[0]);
    }
}
