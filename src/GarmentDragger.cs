/*
 * Lets a garment UI element be dragged with the pointer and dropped onto the wardrobe's character
 * zone. Setup must run before any drag event, since it stores the rect and ensures the CanvasGroup
 * the handlers use. OnBeginDrag records the grab offset, OnDrag moves the element by it, and
 * OnEndDrag tests overlap with the zone and hands the result to WardrobeSystem.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GarmentDragger : MonoBehaviour, 
    IDragHandler, 
    IEndDragHandler, 
    IBeginDragHandler
{
    public WardrobeSystem wardrobeSystem;
    public GarmentType garmentType;

    private RectTransform draggableRect;
    /// <summary>
    /// Offset from pointer to element, set in OnBeginDrag and used in OnDrag. For example, an
    /// element at (100,50) grabbed at local point (90,40) gives (10,10), and a later pointer at
    /// (200,100) places it at (210,110), so the element does not jump to the pointer.
    /// </summary>
    private Vector2 dragStartOffset;
    private CanvasGroup canvasGroup;

    public void Setup(WardrobeSystem system, GarmentType type)
    {
        wardrobeSystem = system;
        garmentType = type;
        draggableRect = GetComponent<RectTransform>();
        canvasGroup = GetComponent<CanvasGroup>();
        if (canvasGroup == null) 
            canvasGroup = gameObject.AddComponent<CanvasGroup>();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        wardrobeSystem.PlayAudio(wardrobeSystem.pickSound);

        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            draggableRect.parent as RectTransform, 
            eventData.position, 
            eventData.pressEventCamera, 
            out Vector2 localPoint);

        dragStartOffset = draggableRect.anchoredPosition - localPoint;
        // Moving it last among its siblings makes it draw above them while dragged.
        draggableRect.SetAsLastSibling();
        canvasGroup.alpha = 0.8f;
    }

    public void OnDrag(PointerEventData eventData)
    {
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            draggableRect.parent as RectTransform, 
            eventData.position, 
            eventData.pressEventCamera, 
            out Vector2 localPoint);

        draggableRect.anchoredPosition = localPoint + dragStartOffset;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        canvasGroup.alpha = 1f;

        if (IsOverCharacterZone())
        {
            wardrobeSystem.ProcessGarmentPlacement(garmentType);
        }
        else
        {
            wardrobeSystem.ResetGarmentPosition(draggableRect, garmentType);
        }
    }

    private bool IsOverCharacterZone()
    {
        RectTransform charZone = wardrobeSystem.characterZone;
        Rect worldRect = GetWorldRect(charZone);
        
        Vector3[] corners = new Vector3[4];
        draggableRect.GetWorldCorners(corners);
        // Corner 0 is bottom-left and corner 2 is top-right, so their difference is the size. Z is
        // dropped, and even a partial overlap counts as a drop on the zone.
        Rect draggableWorldRect = new Rect(corners[0], corners[2] - corners[0]);

        return worldRect.Overlaps(draggableWorldRect);
    }

    private static Rect GetWorldRect(RectTransform rt)
    {
        Vector3[] corners = new Vector3[4];
        rt.GetWorldCorners(corners);
        return new Rect(corners[0], corners[2] - corners[0]);
    }
}
