/*
 * Controls a character on a map UI. Hovering over this object shows a floating map with a pop-in
 * and makes the character bob in place, but only while it is not walking. Moving the pointer away
 * hides the map and stops the bob. Clicking `targetButton` walks the character linearly to the
 * button's anchored position, plays a step sound, and pops a midpoint indicator once halfway.
 * `OnFinish` is raised on arrival. `isMoving` blocks hover effects and repeat clicks until the
 * walk completes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;

[RequireComponent(typeof(CanvasGroup))]
public class CharacterMapController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("References")]
    [SerializeField] private RectTransform mainCharacter;
    [SerializeField] private Image floatingMap;
    [SerializeField] private Image midpointIndicator;
    [SerializeField] private Button targetButton;
    [Header("Settings")]
    [SerializeField] private float moveSpeed = 100f;
    [SerializeField] private float jumpHeight = 10f;
    [SerializeField] private float jumpDuration = 0.8f;
    
    [Header("Events")]
    public UnityEvent OnFinish;
    
    private Vector2 startPosition;
    private Vector2 targetPosition;
    private Vector2 jumpStartPosition;
    private bool isMoving = false;
    private bool isMidpointTriggered = false;
    private Sequence jumpSequence;

    void Start()
    {
        // Both positions are captured once at Start. The walk target and the walk duration always
        // come from these stored values.
        startPosition = mainCharacter.anchoredPosition;
        targetPosition = targetButton.GetComponent<RectTransform>().anchoredPosition;
        targetButton.onClick.AddListener(StartMovement);
        
        midpointIndicator.gameObject.SetActive(false);
        floatingMap.gameObject.SetActive(false);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Hover is ignored during a walk, so the bob tween never fights the walk tween over the
        // character's position.
        if (!isMoving)
        {
            floatingMap.gameObject.SetActive(true);
            StartJumpAnimation();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Leaving always hides the map. `StopJumpAnimation` itself checks whether a bob is
        // running.
        floatingMap.gameObject.SetActive(false);
        StopJumpAnimation();
    }

    private void StartMovement()
    {
        if (isMoving) return;
        
        floatingMap.gameObject.SetActive(false);
        StopJumpAnimation();
        
        isMoving = true;
        isMidpointTriggered = false;
        
        float distance = Vector2.Distance(startPosition, targetPosition);
        // For example, a distance of 400 units at a `moveSpeed` of 100 gives a 4-second walk.
        float duration = distance / moveSpeed;
        
        SoundManager.instance.PlaySound("Music/SE/sound_stepcastle");
        mainCharacter.DOAnchorPos(targetPosition, duration).SetEase(Ease.Linear)
            .OnUpdate(CheckMidpoint)
            .OnComplete(() => 
            {
                OnFinish?.Invoke();
                // The flag is cleared only after `OnFinish` has run.
                isMoving = false; // 动画完成，允许下次触发
            });
    }

    private void CheckMidpoint()
    {
        // This runs every tween update. The ratio of covered distance to total distance crosses
        // 0.5 once, and `isMidpointTriggered` keeps the indicator from repeating on later frames.
        float distanceFromStart = Vector2.Distance(mainCharacter.anchoredPosition, startPosition);
        float totalDistance = Vector2.Distance(targetPosition, startPosition);
        
        if (distanceFromStart / totalDistance >= 0.5f && !isMidpointTriggered)
        {
            isMidpointTriggered = true;
            ShowMidpointIndicator();
        }
    }

    private void ShowMidpointIndicator()
    {
        midpointIndicator.gameObject.SetActive(true);
        midpointIndicator.transform.localScale = Vector3.zero;
        
        // The indicator grows to 1.2 in 0.2 s, settles to 1 in 0.1 s, holds for 0.5 s, and shrinks
        // away in 0.3 s, for 1.1 s in total. The sequence targets the indicator's transform, so
        // `DOKill` on that transform also stops it.
        Sequence scaleSequence = DOTween.Sequence().SetTarget(midpointIndicator.transform);
        scaleSequence.Append(midpointIndicator.transform.DOScale(1.2f, 0.2f));
        scaleSequence.Append(midpointIndicator.transform.DOScale(1f, 0.1f));
        scaleSequence.AppendInterval(0.5f);
        scaleSequence.Append(midpointIndicator.transform.DOScale(0f, 0.3f));
        scaleSequence.OnComplete(() => midpointIndicator.gameObject.SetActive(false));
    }

    #region Jump Animation Methods
    private void StartJumpAnimation()
    {
        // The bob uses relative moves, so it needs this saved position for `StopJumpAnimation` to
        // restore.
        jumpStartPosition = mainCharacter.anchoredPosition;
        jumpSequence = DOTween.Sequence()
            .Append(mainCharacter.DOAnchorPosY(jumpHeight, jumpDuration).SetRelative())
            .Append(mainCharacter.DOAnchorPosY(-jumpHeight, jumpDuration).SetRelative())
            .SetLoops(-1)
            .SetLink(gameObject); // 确保物体销毁时自动kill tween
            
        floatingMap.transform.localScale = Vector3.zero;
        floatingMap.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
    }

    private void StopJumpAnimation()
    {
        // The character is snapped back to where the bob started (the start, or the target after a
        // walk), because a killed bob can leave it mid-jump.
        if (jumpSequence != null && jumpSequence.IsActive())
        {
            jumpSequence.Kill();
            mainCharacter.anchoredPosition = jumpStartPosition;
            floatingMap.transform.localScale = Vector3.zero;
        }
    }
    #endregion
    
    private void OnDestroy()
    {
        // 确保所有相关tween都被清理: only this controller's, not every tween in the game
        jumpSequence.Kill();
        // `DOKill` without completing stops an unfinished walk, so its `OnComplete` and `OnFinish`
        // do not fire.
        mainCharacter.DOKill();
        floatingMap.transform.DOKill();
        midpointIndicator.transform.DOKill();
    }
}
