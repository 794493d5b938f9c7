/*
 * Turns a press-and-drag on this RectTransform into a one-direction swipe check. OnPointerDown
 * records the start point in local coordinates. OnDrag measures the offset on every drag event,
 * and once it reaches minSwipeDistance in an allowed direction it runs a success tween that fires
 * onSwipeCompleted. The isDragging and animationActive flags carry state between these pointer
 * callbacks, and ResetState clears both and hides the optional swipeVisual.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.Events;

[RequireComponent(typeof(RectTransform))]
public class SwipeQTE : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    [Header("Allowed Directions")]
    public bool allowUp = true;
    public bool allowDown = true;
    public bool allowLeft = true;
    public bool allowRight = true;

    [Header("Swipe Settings")]
    public float minSwipeDistance = 50f;
    public float animationDuration = 0.3f;
    public float swipeVisualOffset = 30f;

    [Header("Events")]
    public UnityEvent onSwipeCompleted;

    [Header("Visuals")]
    public RectTransform swipeVisual;

    private Vector2 startPosition;
    private bool isDragging;
    /// <summary>
    /// Set for the length of the success tween; while it is true, new presses and drags are
    /// ignored.
    /// </summary>
    private bool animationActive;

    private RectTransform rectTransform;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        if (swipeVisual)
        {
            swipeVisual.gameObject.SetActive(false);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (animationActive)
        {
            return;
        }

        // The start point is in this RectTransform's local space, as are later drag points, so
        // delta is in the same units as minSwipeDistance.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out startPosition);
        isDragging = true;

        ShowSwipeVisual(startPosition);
        eventData.Use();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!isDragging || animationActive)
        {
            return;
        }

        Vector2 currentPosition;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out currentPosition);
        Vector2 delta = currentPosition - startPosition;

        UpdateSwipeVisual(delta);

        // The check repeats on each drag event. A swipe in a disallowed direction does nothing,
        // and the user can keep dragging until the offset points an allowed way. With
        // minSwipeDistance 50, a delta of (40, -30) has length 50 and reads as Right.
        if (delta.magnitude >= minSwipeDistance)
        {
            HandleSwipeValidation(delta.normalized);
        }

        eventData.Use();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Releasing during the success tween leaves it to finish; its OnComplete resets.
        if (!animationActive) ResetState();
        eventData.Use();
    }

    private void HandleSwipeValidation(Vector2 direction)
    {
        SwipeDirection swipeDir = GetSwipeDirection(direction);
        if (IsDirectionAllowed(swipeDir))
        {
            PlaySuccessAnimation(swipeDir);
        }
    }

    private SwipeDirection GetSwipeDirection(Vector2 direction)
    {
        // Ties go to the vertical branch, so an exact diagonal such as (1, 1) counts as Up.
        if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
        {
            return direction.x > 0 ? SwipeDirection.Right : SwipeDirection.Left;
        }
        else
        {
            return direction.y > 0 ? SwipeDirection.Up : SwipeDirection.Down;
        }
    }

    private bool IsDirectionAllowed(SwipeDirection dir)
    {
        return dir switch
        {
            SwipeDirection.Up => allowUp,
            SwipeDirection.Down => allowDown,
            SwipeDirection.Left => allowLeft,
            SwipeDirection.Right => allowRight,
            _ => false
        };
    }

    private void ShowSwipeVisual(Vector2 position)
    {
        if (!swipeVisual)
        {
            return;
        }

        swipeVisual.gameObject.SetActive(true);
        swipeVisual.localPosition = position;
    }

    private void UpdateSwipeVisual(Vector2 delta)
    {
        if (!swipeVisual)
        {
            return;
        }

        // The visual follows the finger but never moves more than minSwipeDistance from the start:
        // a delta of (80, 0) places it at start + (50, 0).
        Vector2 clampedDelta = Vector2.ClampMagnitude(delta, minSwipeDistance);
        swipeVisual.localPosition = startPosition + clampedDelta;
    }

    private void PlaySuccessAnimation(SwipeDirection direction)
    {
        animationActive = true;

        Vector2 offset = GetDirectionVector(direction) * swipeVisualOffset;
        if (swipeVisual)
        {
            swipeVisual.DOLocalMove(swipeVisual.localPosition + (Vector3)offset, animationDuration)
                .SetEase(Ease.OutQuad)
                .OnComplete(() =>
                {
                    onSwipeCompleted?.Invoke();
                    ResetState();
                });
        }
        else
        {
            // With no visual there is nothing to animate, so completion fires and the state resets
            // within the same drag event; further dragging does nothing until the next press.
            onSwipeCompleted?.Invoke();
            ResetState();
        }
    }

    private Vector2 GetDirectionVector(SwipeDirection direction)
    {
        return direction switch
        {
            SwipeDirection.Up => Vector2.up,
            SwipeDirection.Down => Vector2.down,
            SwipeDirection.Left => Vector2.left,
            SwipeDirection.Right => Vector2.right,
            _ => Vector2.zero
        };
    }

    private void ResetState()
    {
        isDragging = false;
        animationActive = false;

        if (swipeVisual)
        {
            // Kills any running move tween on the visual before hiding it.
            swipeVisual.DOKill();
            swipeVisual.gameObject.SetActive(false);
        }
    }

    private enum SwipeDirection { Up, Down, Left, Right }
}
