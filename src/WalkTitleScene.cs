/*
 * Drives a UI-image character on a title scene that walks left while the foreground and background
 * scroll the other way, the background by titleBackgroundMoveRatio for parallax. Start caches
 * components and builds a paused, endlessly looping sprite sequence. The first enable runs an
 * entry walk-in under a fading black mask, then invokes titleOnStart and may begin an auto walk.
 * Each Update runs one of three movement modes (auto walk, fixed walk, or manual keyboard and
 * mouse input), then zone triggers, footsteps and step bounce, all reading titleCurrentSpeed. Auto
 * and fixed walks finish by fading the mask to opaque and invoking titleOnEnd.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.InputSystem;

/// <summary>
/// The Image component is required because the walk frames and the idle sprite are written to its
/// sprite.
/// </summary>
[RequireComponent(typeof(Image))]
public class WalkTitleScene : MonoBehaviour
{
    
    [Header("Walk Animation")]
    public Sprite titleIdleSprite;
    public Sprite[] titleWalkFrames;
    /// <summary>
    /// Seconds each walk frame stays on screen; one loop of the sequence lasts frames × this value,
    /// e.g. 8 frames at 0.1 give 0.8 s.
    /// </summary>
    [Range(0.05f, 0.3f)] public float titleFrameBlendDuration = 0.1f;
    
    [Header("Direction Restrictions")]
    [Tooltip("是否允许向左移动")]
    public bool titleAllowMoveLeft = true;
    
    [Header("Step Bounce Settings")]
    [Tooltip("上下抖动的最大幅度")][Range(0f, 0.5f)] public float titleBounceHeight = 0.25f;
    [Tooltip("浮动速度乘数 (值越大浮动越快)")][Range(1f, 10f)] public float titleBounceSpeedMultiplier = 5f;
    
    /// <summary>
    /// Local position captured in Start; the step bounce writes X and Z back from it and offsets
    /// only Y.
    /// </summary>
    private Vector3 titleOriginalLocalPosition;
    private float titleBounceTimer = 0f;
    private float titleBounceValue = 0f;
    /// <summary>
    /// Stays true after movement stops until the bounce offset has eased back to nearly zero.
    /// </summary>
    private bool titleIsBouncing = false;
    
    [Header("Movement Settings")]
    [Range(1f, 10f)] public float titleMoveSpeed = 3f;
    [Range(0.1f, 0.5f)] public float titleWalkShakeAmount = 0.15f;
    [Tooltip("是否允许移动")] public bool titleMovementEnabled = true;
    
    [Header("Fixed Walk Settings")]
    [Tooltip("固定行走时间（秒）")]
    public float titleFixedWalkDuration = 10f;

    [Tooltip("结束事件")]
    public UnityEvent titleOnEnd;
    
    [Header("Scene Objects")]
    public Transform titleForeground;
    public Transform titleBackground;

    [Header("Entry Animation")]
    public Image titleEntryMask;
    public float titleMaskFadeDuration = 1.5f;
    public float titleWalkInDuration = 3f;
    [Tooltip("在背景坐标系中的起始X位置")]
    public float titleStartXInBackground = 1500f;
    [Tooltip("遮罩淡出延迟")]
    public float titleMaskFadeDelay = 0.3f;
    
    private bool titleHasPlayedEntryAnimation = false;
    private bool titleIsPlayingEntryAnimation = false;
    /// <summary>
    /// While true, Update runs HandleFixedWalk instead of manual input; StartFixedWalk sets it and
    /// EndFixedWalk clears it.
    /// </summary>
    private bool titleIsFixedWalking = false;
    private float titleFixedWalkStartTime = 0f;

    public UnityEvent titleOnStart;

    [Header("Footstep Sounds")]
    [Range(0f, 1f)] public float titleFootstepVolume = 0.5f;
    [Tooltip("脚步声基础间隔时间(秒)")]
    public float titleFootstepInterval = 0.35f;
    public AudioClip titleFootstepSound1;
    public AudioClip titleFootstepSound2;
    private float titleNextFootstepTime = 0f;
    /// <summary>
    /// Alternation flag for PlayTitleFootstep; the entry walk-in keeps its own local copy instead.
    /// </summary>
    private bool titleLastFootstepWasFirst = false;
    /// <summary>
    /// Previous frame's moving state, so the first footstep plays on the frame movement starts.
    /// </summary>
    private bool titleWasMoving = false;

    [Header("Mouse Control Settings")]
    [Tooltip("鼠标控制移动的灵敏度")][Range(0.1f, 1f)] public float titleMouseControlSensitivity = 0.3f;
    [Tooltip("点击区域扩展（像素）")][Range(0f, 50f)] public float titleClickAreaExtension = 10f;
    [Tooltip("鼠标控制区域颜色（调试用）")]
    public Color titleLeftClickAreaColor = new Color(1f, 0.5f, 0.5f, 0.3f);

    [Header("Boundary Settings")]
    public RectTransform titleBackgroundBoundary;
    public float titleLeftBoundaryOffset;
    public float titleRightBoundaryOffset;
    /// <summary>
    /// Background scroll per unit of foreground scroll; e.g. 0.8 moves the background 0.8 units for
    /// each unit the foreground moves.
    /// </summary>
    [Range(0.5f, 2f)] public float titleBackgroundMoveRatio = 0.8f;
    public bool titleDrawDebugBoundaries = true;
    public Color titleDebugBoundaryColor = Color.green;

    [Header("Trigger Zones")]
    public List<TitleTriggerZone> titleTriggerZones = new List<TitleTriggerZone>();

    [Header("Auto Walk Mode")]
    [Tooltip("是否启用自动行走模式（角色自动向左走到边界）")]
    public bool autoWalkToLeftBoundary = false;
    [Tooltip("自动行走速度")][Range(1f, 10f)] public float autoWalkSpeed = 3f;
    [Tooltip("到达边界时遮罩淡入时间")]
    public float autoWalkMaskFadeDuration = 1.5f;
    /// <summary>
    /// While true, Update runs HandleAutoWalk and skips both manual and fixed walking.
    /// </summary>
    private bool titleIsAutoWalking = false;

    private Image titlePlayerImage;
    private Keyboard titleKeyboard;
    private Sequence titleWalkSequence;
    /// <summary>
    /// World position from Start; the entry walk ends here and OnDisable snaps back to it.
    /// </summary>
    private Vector3 titleOriginalPosition;
    /// <summary>
    /// Signed speed for this frame, negative when walking left; animation, footsteps and bounce
    /// read it after the movement step in Update.
    /// </summary>
    private float titleCurrentSpeed = 0f;
    /// <summary>
    /// Set by a press inside the click area left of the character and cleared on any release.
    /// </summary>
    private bool titleMouseLeftPressed = false;
    private RectTransform titlePlayerRect;

    private void Start()
    {
        titlePlayerImage = GetComponent<Image>();
        titlePlayerRect = GetComponent<RectTransform>();
        // Falls back to a parent's RectTransform; if none is found the click area uses a fixed
        // square.
        if (titlePlayerRect == null)
        {
            titlePlayerRect = GetComponentInParent<RectTransform>();
            if (titlePlayerRect == null)
            {
                Debug.LogError("WalkTitleScene: Failed to find RectTransform component!");
            }
        }
        
        titleOriginalPosition = transform.position;
        titleOriginalLocalPosition = transform.localPosition;
        titleKeyboard = Keyboard.current;
        Vector3 scale = transform.localScale;
        // Forces a positive X scale so the sprite is not mirrored.
        scale.x = Mathf.Abs(scale.x);
        transform.localScale = scale;

        // Every zone target starts hidden; RiseFromBottom targets record their resting local
        // position here, which the rise effect returns them to.
        foreach (var zone in titleTriggerZones)
        {
            if (zone.titleTargetObject != null)
            {
                zone.titleTargetObject.SetActive(false);
                if (zone.titleEffectType == TitleTriggerZone.EffectType.RiseFromBottom)
                {
                    zone.titleOriginalLocalPosition = zone.titleTargetObject.transform.localPosition;
                }
            }
        }
        
        InitializeTitleWalkSequence();
    }

    private void OnEnable()
    {
        // OnDisable kills the walk loop, so a re-enable builds it again (Start builds the first).
        if (titleWalkSequence != null && !titleWalkSequence.IsActive()) InitializeTitleWalkSequence();
        // Plays until one walk-in has completed, and only with a boundary set. On the first enable
        // this runs before Start; the coroutine reads Start's positions only after its first wait.
        if (!titleHasPlayedEntryAnimation && titleBackgroundBoundary != null)
        {
            StartCoroutine(PlayTitleEntryAnimation());
        }
        
        // 入场动画已播放过时，直接启动自动行走
        if (autoWalkToLeftBoundary && titleHasPlayedEntryAnimation)
        {
            StartAutoWalk();
        }
    }

    /// <summary>
    /// 启动自动向左走（把玩家直接带到左边界）
    /// </summary>
    public void StartAutoWalk()
    {
        // 若未设置背景边界，直接退出
        if (titleBackgroundBoundary == null || titleIsAutoWalking)
            return;
        // Setting the flag first makes further calls return at the guard; manual control stays
        // disabled after the walk ends.
        titleIsAutoWalking = true;
        // 禁用手动控制
        titleMovementEnabled = false;
        // 启动行走动画
        if (!titleWalkSequence.IsPlaying())
            titleWalkSequence.Restart();
    }
    
    private void InitializeTitleWalkSequence()
    {
        // With no frames the sequence stays unset and the character shows no walk cycle.
        if (titleWalkFrames == null || titleWalkFrames.Length == 0)
        {
            Debug.LogError("WalkTitleScene: No walk frames assigned!");
            return;
        }
        
        titleWalkSequence = DOTween.Sequence();
        for (int i = 0; i < titleWalkFrames.Length; i++)
        {
            // Copies the loop counter because a for loop shares one variable across iterations;
            // each callback must capture its own frame index.
            int index = i;
            titleWalkSequence.AppendCallback(() => 
            {
                titlePlayerImage.sprite = titleWalkFrames[index];
            })
            .AppendInterval(titleFrameBlendDuration);
        }
        // Loops of -1 repeat forever; the sequence starts paused and UpdateTitleAnimation restarts
        // or pauses it from the current speed.
        titleWalkSequence.SetLoops(-1).Pause();
    }

    private void Update()
    {
        // 优先处理自动行走逻辑
        if (titleIsAutoWalking)
        {
            HandleAutoWalk();
        }
        else
        {
            // Mouse input runs before movement so a click on this frame moves the character on the
            // same frame.
            if (!titleIsFixedWalking)
            {
                HandleTitleMouseInput();
                HandleTitleMovement();
            }
            else
            {
                HandleFixedWalk();
            }
        }
        // These run after the movement step so they see this frame's titleCurrentSpeed.
        CheckTitleTriggerZones();
        HandleTitleFootsteps();
        HandleTitleStepBounce();
    }

    /// <summary>
    /// 自动向左行走，直到碰到背景左边界，然后停下并触发事件
    /// </summary>
    private void HandleAutoWalk()
    {
        if (!titleIsAutoWalking || titleBackgroundBoundary == null)
            return;
        
        // 每帧向左移动
        float delta = -autoWalkSpeed * Time.deltaTime;
        // TitleCanMove only blocks while titleCurrentSpeed is negative, and here that is the value
        // left from the previous frame, since it is set to -autoWalkSpeed after the move. Only the
        // scenery moves; the character stays in place.
        if (TitleCanMove(delta))
        {
            // 移动前景与背景
            if (titleForeground != null)
                titleForeground.position += new Vector3(-delta, 0, 0);
            if (titleBackground != null)
                titleBackground.position += new Vector3(-delta * titleBackgroundMoveRatio, 0, 0);
        }
        else
        {
            // 撞到边界，停止自动行走，开遮罩，触发事件
            EndAutoWalk();
            return;
        }
        
        titleCurrentSpeed = -autoWalkSpeed;
        UpdateTitleAnimation();
    }

    /// <summary>
    /// 结束自动行走，显示遮罩并触发结束事件
    /// </summary>
    private void EndAutoWalk()
    {
        titleIsAutoWalking = false;
        titleCurrentSpeed = 0f;
        // Movement stays disabled after the walk, so the idle frame is set here.
        UpdateTitleAnimation();
        // 显示遮罩并淡入
        titleEntryMask.gameObject.SetActive(true);
        // The mask starts transparent and fades to opaque with an ease-out curve; titleOnEnd fires
        // only when that fade completes.
        titleEntryMask.color = Color.clear;
        titleEntryMask.DOFade(1f, autoWalkMaskFadeDuration).SetEase(Ease.OutQuad)
            .OnComplete(() => titleOnEnd.Invoke());
    }
    
    private void HandleTitleStepBounce()
    {
        // Bounce is skipped whenever manual movement is disabled, which includes the auto and
        // fixed walks and the entry walk-in.
        if (!titleMovementEnabled || titleIsPlayingEntryAnimation)
        {
            titleIsBouncing = false;
            return;
        }
        // Scales bounce rate and height by how close the speed is to titleMoveSpeed, clamped to
        // 0..1.
        float speedFactor = Mathf.Clamp01(Mathf.Abs(titleCurrentSpeed) / titleMoveSpeed);
        if (Mathf.Abs(titleCurrentSpeed) > 0.1f)
        {
            titleIsBouncing = true;
            // The sine completes one period per unit of timer, so this gives
            // titleBounceSpeedMultiplier × speedFactor bounces a second; e.g. speed 3 of 3 with
            // multiplier 5 gives five bounces a second between -0.25 and +0.25 at the default
            // height.
            titleBounceTimer += Time.deltaTime * titleBounceSpeedMultiplier * speedFactor;
            titleBounceValue = Mathf.Sin(titleBounceTimer * Mathf.PI * 2) * titleBounceHeight * speedFactor;
            transform.localPosition = new Vector3(
                titleOriginalLocalPosition.x,
                titleOriginalLocalPosition.y + titleBounceValue,
                titleOriginalLocalPosition.z
            );
        }
        else if (titleIsBouncing)
        {
            // Eases the offset toward zero by a fraction dt × 10 each frame, about a sixth per
            // frame at 60 fps, until it drops below 0.001.
            titleBounceValue = Mathf.Lerp(titleBounceValue, 0f, Time.deltaTime * 10f);
            transform.localPosition = new Vector3(
                titleOriginalLocalPosition.x,
                titleOriginalLocalPosition.y + titleBounceValue,
                titleOriginalLocalPosition.z
            );
            if (Mathf.Abs(titleBounceValue) < 0.001f)
            {
                titleIsBouncing = false;
            }
        }
    }
    
    private void HandleTitleMouseInput()
    {
        if (!titleMovementEnabled || titleIsPlayingEntryAnimation || Mouse.current == null)
            return;
            
        // Only a press that starts inside the click area counts, and only if it lands left of the
        // character's centre.
        if (Mouse.current.leftButton.wasPressedThisFrame)
        {
            Vector2 mousePos = Mouse.current.position.ReadValue();
            // Uses the camera-to-character Z distance as depth so the converted point lies in the
            // character's plane.
            Vector3 mouseWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, Mathf.Abs(Camera.main.transform.position.z - transform.position.z)));
            if (GetTitleExtendedPlayerArea().Contains(mouseWorldPos))
            {
                if (mouseWorldPos.x < transform.position.x)
                    titleMouseLeftPressed = true;
            }
        }
        
        // A release anywhere clears the flag, even outside the click area.
        if (Mouse.current.leftButton.wasReleasedThisFrame)
        {
            titleMouseLeftPressed = false;
        }
    }
    
    private Rect GetTitleExtendedPlayerArea()
    {
        // Without a RectTransform the area is a 100 × 100 square centred on the character.
        if (titlePlayerRect == null)
            return new Rect(transform.position.x - 50, transform.position.y - 50, 100, 100);
        Vector3[] corners = new Vector3[4];
        titlePlayerRect.GetWorldCorners(corners);
        // World corners run bottom-left, top-left, top-right, bottom-right, so 0 and 2 give the X
        // span and 0 and 1 the Y span, each widened by titleClickAreaExtension on every side.
        float minX = corners[0].x - titleClickAreaExtension;
        float maxX = corners[2].x + titleClickAreaExtension;
        float minY = corners[0].y - titleClickAreaExtension;
        float maxY = corners[1].y + titleClickAreaExtension;
        return new Rect(minX, minY, maxX - minX, maxY - minY);
    }

    private void HandleTitleMovement()
    {
        if (!titleMovementEnabled || titleIsPlayingEntryAnimation)
            return;
        
        float moveInput = 0f;
        bool isMoving = false;
        
        // With titleAllowMoveLeft off, the key or click is ignored and the speed stays zero.
        // Without a keyboard (Keyboard.current was null at Start) only the mouse moves the player.
        if ((titleKeyboard != null && (titleKeyboard.aKey.isPressed || titleKeyboard.leftArrowKey.isPressed)) || titleMouseLeftPressed)
        {
            if (titleAllowMoveLeft)
            {
                moveInput = -titleMoveSpeed;
                isMoving = true;
            }
        }
        
        titleCurrentSpeed = isMoving ? moveInput : 0f;
        
        if (Mathf.Abs(titleCurrentSpeed) > 0.01f)
        {
            // moveAmount is negative for a left walk, so the scenery shifts right by its size
            // while the character itself stays put.
            float moveAmount = titleCurrentSpeed * Time.deltaTime;
            if (TitleCanMove(moveAmount))
            {
                if (titleForeground != null)
                    titleForeground.position += new Vector3(-moveAmount, 0, 0);
                if (titleBackground != null)
                    titleBackground.position += new Vector3(-moveAmount * titleBackgroundMoveRatio, 0, 0);
            }
        }
        else
        {
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z);
        }
        
        UpdateTitleAnimation();
    }

    private void HandleFixedWalk()
    {
        if (!titleIsFixedWalking || titleBackgroundBoundary == null)
            return;
        
        // t runs from 0 to 1 over titleFixedWalkDuration and is clamped, so a late frame cannot
        // overshoot.
        float elapsedTime = Time.time - titleFixedWalkStartTime;
        float t = Mathf.Clamp01(elapsedTime / titleFixedWalkDuration);
        
        Vector2 currentPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(titleBackgroundBoundary, RectTransformUtility.WorldToScreenPoint(Camera.main, transform.position), Camera.main, out currentPos);
        
        // The target is 10 units inside the left limit that TitleCanMove uses, in the boundary's
        // local units.
        float targetX = -titleBackgroundBoundary.rect.width * 0.5f + titleLeftBoundaryOffset + 10f;
        // Each frame lerps from the current position, not the walk's start, so the character
        // covers fraction t of the remaining distance, e.g. at t = 0.5 half of what is left, and
        // lands exactly on the target at t = 1.
        float newX = Mathf.Lerp(currentPos.x, targetX, t);
        Vector3 newWorldPos = titleBackgroundBoundary.TransformPoint(new Vector3(newX, currentPos.y, 0));
        // Only X changes; Y and Z keep the character's current world values.
        transform.position = new Vector3(newWorldPos.x, transform.position.y, transform.position.z);
        // The step is in the boundary's local units; the scenery moves in world units.
        float stepScale = titleBackgroundBoundary.lossyScale.x;
        
        if (titleForeground != null)
        {
            // The foreground moves by the same step the character took and the background by that
            // step scaled by titleBackgroundMoveRatio, as in the other walks.
            float foregroundMove = (currentPos.x - newX) * stepScale;
            titleForeground.position += new Vector3(-foregroundMove, 0, 0);
        }
        
        if (titleBackground != null)
        {
            float backgroundMove = (currentPos.x - newX) * stepScale * titleBackgroundMoveRatio;
            titleBackground.position += new Vector3(-backgroundMove, 0, 0);
        }
        
        // Speed tapers from -titleMoveSpeed to zero as t grows, which drives footsteps and the
        // walk animation; bounce stays off because movement is disabled.
        titleCurrentSpeed = -titleMoveSpeed * (1f - t);
        
        // At t = 1 the walk ends and the speed is zeroed, so the UpdateTitleAnimation call below
        // shows the idle sprite.
        if (t >= 1f)
        {
            EndFixedWalk();
        }
        
        UpdateTitleAnimation();
    }
    
    private void EndFixedWalk()
    {
        titleIsFixedWalking = false;
        titleCurrentSpeed = 0f;
        
        // Same fade-to-opaque ending as the auto walk, but timed by titleMaskFadeDuration.
        titleEntryMask.gameObject.SetActive(true);
        titleEntryMask.color = Color.clear;
        titleEntryMask.DOFade(1f, titleMaskFadeDuration).SetEase(Ease.OutQuad)
            .OnComplete(() => titleOnEnd.Invoke());
    }
    
    public void StartFixedWalk()
    {
        if (titleBackgroundBoundary == null)
            return;
        
        // The start time anchors t in HandleFixedWalk; calling again restarts the walk's timing.
        titleIsFixedWalking = true;
        titleFixedWalkStartTime = Time.time;
        titleMovementEnabled = false;
        
        if (!titleWalkSequence.IsPlaying())
            titleWalkSequence.Restart();
    }
    
    public void EnableTitleMovement()
    {
        titleMovementEnabled = true;
    }
    
    public void DisableTitleMovement()
    {
        // Clearing speed and the mouse flag lets UpdateTitleAnimation switch to the idle sprite at
        // once.
        titleMovementEnabled = false;
        titleCurrentSpeed = 0f;
        titleMouseLeftPressed = false;
        UpdateTitleAnimation();
    }

    private bool TitleCanMove(float moveAmount)
    {
        if (titleBackgroundBoundary == null)
            return true;
            
        Vector2 localPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(titleBackgroundBoundary, RectTransformUtility.WorldToScreenPoint(Camera.main, transform.position), Camera.main, out localPos);
        
        // Limits are measured from the boundary's centre, e.g. width 2400 with left offset 100
        // gives minX -1100; a step is refused only when walking left would end below it.
        float minX = -titleBackgroundBoundary.rect.width * 0.5f + titleLeftBoundaryOffset;
        float maxX = titleBackgroundBoundary.rect.width * 0.5f - titleRightBoundaryOffset;
        
        if (titleCurrentSpeed < 0 && (localPos.x + moveAmount) < minX)
            return false;
        
        return true;
    }

    private void UpdateTitleAnimation()
    {
        // Above 0.1 the loop restarts only if paused, so it keeps its place while walking;
        // otherwise it pauses and the idle sprite replaces the current frame.
        if (Mathf.Abs(titleCurrentSpeed) > 0.1f)
        {
            if (!titleWalkSequence.IsPlaying())
                titleWalkSequence.Restart();
        }
        else
        {
            if (titleWalkSequence.IsPlaying())
                titleWalkSequence.Pause();
            titlePlayerImage.sprite = titleIdleSprite;
        }
    }

    private void CheckTitleTriggerZones()
    {
        if (titleBackgroundBoundary == null || titleTriggerZones.Count == 0)
            return;

        Vector2 localPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(titleBackgroundBoundary, RectTransformUtility.WorldToScreenPoint(Camera.main, transform.position), Camera.main, out localPos);

        // Shifts local X by half the boundary width to compare with zone centres; e.g. width 2400
        // and local X -300 give 900, which triggers a zone centred at 1000 with width 300 (span
        // 850 to 1150).
        float boundaryHalfWidth = titleBackgroundBoundary.rect.width * 0.5f;
        float absolutePlayerX = localPos.x + boundaryHalfWidth;

        foreach (var zone in titleTriggerZones)
        {
            if (!zone.titleIsActive || zone.titleHasTriggered)
                continue;

            float zoneLeftBoundary = zone.titleCenterX - (zone.titleWidth / 2f);
            float zoneRightBoundary = zone.titleCenterX + (zone.titleWidth / 2f);

            // Edges are inclusive; the flag is set right after the effect starts so the zone never
            // fires again.
            if (absolutePlayerX >= zoneLeftBoundary && absolutePlayerX <= zoneRightBoundary)
            {
                StartCoroutine(HandleTriggerZoneEffect(zone));
                zone.titleHasTriggered = true;
            }
        }
    }

    private IEnumerator HandleTriggerZoneEffect(TitleTriggerZone zone)
    {
        if (zone.titleTargetObject == null)
            yield break;

        // Both effects need a CanvasGroup for alpha, so one is added when missing.
        CanvasGroup canvasGroup = zone.titleTargetObject.GetComponent<CanvasGroup>();
        if (canvasGroup == null)
        {
            canvasGroup = zone.titleTargetObject.AddComponent<CanvasGroup>();
        }
        
        if (zone.titleEffectType == TitleTriggerZone.EffectType.FadeInOut)
        {
            canvasGroup.alpha = 0;
            zone.titleTargetObject.SetActive(true);
            DOTween.To(() => canvasGroup.alpha, x => canvasGroup.alpha = x, 1, 0.5f);
            // The stay time counts from the start of the 0.5 s fade-in, not from when it finishes.
            yield return new WaitForSeconds(zone.titleStayDuration);
            DOTween.To(() => canvasGroup.alpha, x => canvasGroup.alpha = x, 0, 0.5f)
                   .OnComplete(() => zone.titleTargetObject.SetActive(false));
        }
        else if (zone.titleEffectType == TitleTriggerZone.EffectType.RiseFromBottom)
        {
            if (zone.titleTargetObject.transform.parent != titleBackground)
            {
                Debug.LogWarning($"Trigger zone object '{zone.titleTargetObject.name}' is not a child of the background. Rising effect may not work correctly.");
            }
            
            Vector3 originalLocalPos = zone.titleOriginalLocalPosition;
            // The object starts at local Y -1000 and rises back to its resting height.
            Vector3 startLocalPos = new Vector3(originalLocalPos.x, -1000, originalLocalPos.z);

            zone.titleTargetObject.transform.localPosition = startLocalPos;
            zone.titleTargetObject.SetActive(true);
            canvasGroup.alpha = 1;

            float upDuration = zone.titleRiseDuration;
            zone.titleTargetObject.transform.DOLocalMoveY(originalLocalPos.y, upDuration).SetEase(Ease.OutQuad);
            yield return new WaitForSeconds(upDuration);

            // The waits match the tween durations, so the stay begins once the rise has ended.
            yield return new WaitForSeconds(zone.titleStayDuration);

            zone.titleTargetObject.transform.DOLocalMoveY(startLocalPos.y, zone.titleFallDuration).SetEase(Ease.InQuad);
            yield return new WaitForSeconds(zone.titleFallDuration);

            zone.titleTargetObject.SetActive(false);
            // Restores the resting position so a later run starts from the same place.
            zone.titleTargetObject.transform.localPosition = originalLocalPos;
        }
    }

    private IEnumerator PlayTitleEntryAnimation()
    {
        // The walk-in only starts while manual movement is enabled; that state is saved and
        // restored when it ends.
        if (!titleMovementEnabled || titleIsPlayingEntryAnimation || titleBackgroundBoundary == null)
            yield break;
            
        titleIsPlayingEntryAnimation = true;
        var originalMovementState = titleMovementEnabled;
        titleMovementEnabled = false;

        if (titleBackground != null)
            titleBackground.gameObject.SetActive(true);

        // 将遮罩置于最上层
        titleEntryMask.transform.SetAsLastSibling();
        // 初始化遮罩
        titleEntryMask.gameObject.SetActive(true);
        titleEntryMask.color = Color.black;
        // The mask fade starts after the delay and then runs alongside the walk-in.
        yield return new WaitForSeconds(titleMaskFadeDelay);
        titleEntryMask.DOFade(0f, titleMaskFadeDuration).SetEase(Ease.OutQuad);

        // Converts a position given in the boundary's local units into world X. Example: width
        // 2400, scale 0.01, start 1500 gives an offset of (1500 - 1200) * 0.01, 3 world units
        // right of the boundary's pivot.
        float bgScale = titleBackgroundBoundary.lossyScale.x;
        float bgWidth = titleBackgroundBoundary.rect.width;
        float startWorldXFromBackground = titleBackgroundBoundary.position.x + (titleStartXInBackground - bgWidth / 2f) * bgScale;

        // 初始摆放
        Vector3 startPos = new Vector3(startWorldXFromBackground, titleOriginalPosition.y, titleOriginalPosition.z);
        transform.position = startPos;
        transform.localScale = new Vector3(
            Mathf.Abs(transform.localScale.x),
            transform.localScale.y,
            transform.localScale.z
        );

        // 强制启动行走动画
        if (titleWalkSequence != null)
        {
            // Restart plays the loop from its first frame even if it was paused.
            titleWalkSequence.Restart();
        }
        else
        {
            InitializeTitleWalkSequence();
            if (titleWalkSequence != null) titleWalkSequence.Play();
        }

        // 暂时禁用背景碰撞盒
        Collider2D boundaryCollider = titleBackgroundBoundary.GetComponent<Collider2D>();
        // Remembers whether the collider was on, so its earlier state is restored afterwards
        // instead of forcing it on.
        bool wasColliderEnabled = (boundaryCollider != null && boundaryCollider.enabled);
        if (boundaryCollider != null)
        {
            boundaryCollider.enabled = false;
        }

        // 播放走入动画与脚步声
        float elapsedTime = 0f;
        float nextFootstepTime = 0f;
        bool lastFootstepWasFirst = false;

        while (elapsedTime < titleWalkInDuration)
        {
            // Eased with t × (2 − t): at half the duration, t = 0.5 becomes 0.75, so three
            // quarters of the distance is covered and the walk slows toward the end.
            float t = elapsedTime / titleWalkInDuration;
            t = TitleEaseOutQuad(t);

            float newX = Mathf.Lerp(startPos.x, titleOriginalPosition.x, t);
            // A sine of t × 4π gives two full up-down cycles over the walk with amplitude
            // titleWalkShakeAmount × 0.3, e.g. 0.045 at the default 0.15.
            float shake = Mathf.Sin(t * Mathf.PI * 4) * titleWalkShakeAmount * 0.3f;
            transform.position = new Vector3(newX, titleOriginalPosition.y + shake, titleOriginalPosition.z);

            // 简化脚步声逻辑
            if (elapsedTime >= nextFootstepTime)
            {
                // Clips alternate 1, 2, 1 and so on every titleFootstepInterval seconds of walk-in
                // time, using local counters independent of HandleTitleFootsteps.
                AudioClip clip = lastFootstepWasFirst ? titleFootstepSound2 : titleFootstepSound1;
                if (clip != null)
                {
                    AudioSource.PlayClipAtPoint(clip, Camera.main.transform.position, titleFootstepVolume * Random.Range(0.8f, 1.2f));
                }
                lastFootstepWasFirst = !lastFootstepWasFirst;
                nextFootstepTime = elapsedTime + titleFootstepInterval;
            }

            // Time advances after the position is set, so the first frame places the character
            // exactly at the start position.
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        // 确保最后位置精确
        transform.position = titleOriginalPosition;

        if (boundaryCollider != null)
        {
            boundaryCollider.enabled = wasColliderEnabled;
        }

        // The mask is hidden when the walk-in ends, even if its fade is still running.
        titleEntryMask.gameObject.SetActive(false);
        titleMovementEnabled = originalMovementState;
        titleIsPlayingEntryAnimation = false;
        // Marking it played stops OnEnable from starting the walk-in again.
        titleHasPlayedEntryAnimation = true;
        titleOnStart?.Invoke();

        // 若开启自动行走則进入自动模式
        if (autoWalkToLeftBoundary)
        {
            StartAutoWalk();
        }
    }

    private float TitleEaseOutQuad(float t)
    {
        return t * (2 - t);
    }

    private void HandleTitleFootsteps()
    {
        // Auto and fixed walks count as moving even with manual movement disabled.
        bool isMoving = (titleMovementEnabled && Mathf.Abs(titleCurrentSpeed) > 0.1f) || titleIsAutoWalking || titleIsFixedWalking;
        
        // 刚开始移动时播放第一步
        if (isMoving && !titleWasMoving)
        {
            PlayTitleFootstep(1);
            // The second step comes after half an interval, then each following step after a full
            // interval.
            titleNextFootstepTime = Time.time + titleFootstepInterval * 0.5f;
        }
        else if (isMoving && Time.time >= titleNextFootstepTime)
        {
            // 简化脚步声逻辑：基于帧循环计数确定脚步
            int phase = 1;
            if (titleWalkSequence != null && titleWalkSequence.IsActive())
            {
                // 简单方式：每次动画循环播放一次，交替使用两种声音
                phase = (titleWalkSequence.CompletedLoops() % 2) + 1;
            }
            else
            {
                // 备用方法：根据上次脚步声来决定
                phase = titleLastFootstepWasFirst ? 2 : 1;
            }
            
            PlayTitleFootstep(phase);
            titleNextFootstepTime = Time.time + titleFootstepInterval;
        }
        
        titleWasMoving = isMoving;
    }

    private void PlayTitleFootstep(int phase)
    {
        AudioClip sound = null;
        
        // 简化判断逻辑，确保左右脚交替出现
        if (phase == 1)
        {
            // 第一步：根据上一步判断使用哪种声音
            sound = titleLastFootstepWasFirst ? titleFootstepSound2 : titleFootstepSound1;
            // Only phase 1 flips the alternation flag; phase 2 reads it without changing it.
            titleLastFootstepWasFirst = !titleLastFootstepWasFirst;
        }
        else
        {
            // 第二步：与第一步相反的声音
            sound = titleLastFootstepWasFirst ? titleFootstepSound1 : titleFootstepSound2;
        }
        
        // Clips play at the camera position, so the sound does not depend on where the character
        // is.
        if (sound != null)
        {
            // 添加轻微的随机音量变化使脚步声更自然
            AudioSource.PlayClipAtPoint(sound, Camera.main.transform.position, titleFootstepVolume * Random.Range(0.8f, 1.2f));
        }
    }
    
    /// <summary>
    /// Logs each zone's active and triggered flags for inspecting zone state at runtime.
    /// </summary>
    public void DebugTitleTriggerZones()
    {
        foreach (var zone in titleTriggerZones)
        {
            Debug.Log($"Zone '{zone.titleZoneName}': Active={zone.titleIsActive}, Triggered={zone.titleHasTriggered}");
        }
    }
    private void OnDisable()
    {
        if (titleWalkSequence != null && titleWalkSequence.IsActive())
        {
            titleWalkSequence.Kill();
        }
        // Returns the character to its Start position, undoing any walk-in or fixed-walk offset;
        // scenery offsets are left as they are.
        transform.position = titleOriginalPosition;
        // Clears the mouse flag so a held press does not resume walking on the next enable.
        titleMouseLeftPressed = false;
        // An entry walk cut short by disabling plays again on the next enable instead of locking
        // movement (it only starts with movement enabled).
        if (titleIsPlayingEntryAnimation)
        {
            titleIsPlayingEntryAnimation = false;
            titleMovementEnabled = true;
        }
    }
}
