/*
 * Two UI behaviours and a serializable zone record. MovingButton slides its button left and right
 * on an endless DOTween loop until it is clicked; the click fires an event, stops the loop and
 * punches the scale. PlayerWalkController keeps the player sprite roughly in place and scrolls the
 * foreground and background against keyboard (A/D or arrows) or mouse-hold input. Each frame it
 * swaps walk sprites, bobs the sprite, plays alternating footsteps, and fires enter/exit events
 * when the player's X, measured in backgroundBoundary's local space, crosses a TriggerZone range.
 * On enable it can first run an entry walk behind a fading black mask, which locks movement until
 * it finishes and invokes onStart.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using DG.Tweening;
using System.Collections.Generic;

[RequireComponent(typeof(Button), typeof(RectTransform))]
public class MovingButton : MonoBehaviour
{
    [Header("事件")]
    public UnityEvent onClickSuccess;
    
    [Header("移动设置")]
    [Tooltip("左右移动幅度（像素）")]
    public float moveAmount = 200f;
    [Tooltip("单程移动时间（秒）")]
    public float duration = 2f;

    private RectTransform rectTransform;
    private Vector2 startPos;
    private Sequence moveSequence;
    private Button button;

    void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        button = GetComponent<Button>();
        // The position is captured once, before any tween runs, so every leg of the loop is an
        // offset from the resting position.
        startPos = rectTransform.anchoredPosition;
        
        button.onClick.AddListener(OnButtonClick);
        InitializeMovement();
    }

    public void InitializeMovement()
    {
        // With moveAmount 200 and duration 2, the loop goes to x-200 in 2 s, to x+200 in 4 s and
        // back to x in 2 s. That is 8 s per cycle, at the same pace on each leg because the middle
        // leg covers twice the distance in twice the time.
        moveSequence = DOTween.Sequence()
            .Append(rectTransform.DOAnchorPosX(startPos.x - moveAmount, duration).SetEase(Ease.InOutSine))
            .Append(rectTransform.DOAnchorPosX(startPos.x + moveAmount, duration * 2).SetEase(Ease.InOutSine))
            .Append(rectTransform.DOAnchorPosX(startPos.x, duration).SetEase(Ease.InOutSine))
            .SetLoops(-1, LoopType.Restart);
    }

    /// <summary>
    /// The event fires before the loop is killed, so the button stays wherever the loop left it.
    /// The loop only runs again if InitializeMovement is called.
    /// </summary>
    void OnButtonClick()
    {
        onClickSuccess?.Invoke();
        moveSequence?.Kill();
        transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0f), 0.3f, 10, 1f);
    }

    void OnDestroy()
    {
        // Killing the loop here stops it from tweening a RectTransform that is being destroyed.
        moveSequence?.Kill();
    }
}
[RequireComponent(typeof(Image))]
public class PlayerWalkController : MonoBehaviour
{
    [Header("Direction Restrictions")]
    [Tooltip("是否允许向左移动")]
    public bool allowMoveLeft = true;
    [Tooltip("是否允许向右移动")]
    public bool allowMoveRight = true;
    
    [Header("Walk Animation")]
    public Sprite idleSprite;
    public Sprite walkFrame1;
    public Sprite walkFrame2;
    public Sprite walkFrame3;
    public Sprite walkFrame4;
    [Range(0.05f, 0.3f)]
    public float frameBlendDuration = 0.1f;

    [Header("Step Bounce Settings")]
    private Vector3 originalLocalPosition; // 存储初始局部位置
    [Tooltip("上下抖动的幅度")]
    [Range(0f, 0.3f)]
    public float bounceHeight = 0.1f;
    [Tooltip("抖动速度（推荐5-15）")]
    public float bounceSpeed = 8f;


    [Header("Movement Settings")]
    [Range(1f, 10f)]
    public float moveSpeed = 3f;
    [Range(0.1f, 0.5f)]
    public float walkShakeAmount = 0.15f;
    public float turnDuration = 0.3f;
    [Tooltip("初始是否面向右侧")]
    public bool initialFacingRight = true;
    
    [Header("Movement Control")]
    [Tooltip("是否允许移动")]
    public bool movementEnabled = true;

    [Header("Mouse Control Settings")]
    [Tooltip("鼠标控制移动的灵敏度")]
    [Range(0.1f, 1f)]
    public float mouseControlSensitivity = 0.3f;
    [Tooltip("点击区域扩展（像素）")]
    [Range(0f, 50f)]
    public float clickAreaExtension = 10f;
    [Tooltip("鼠标控制区域颜色（调试用）")]
    public Color leftClickAreaColor = new Color(1, 0.5f, 0.5f, 0.3f);
    public Color rightClickAreaColor = new Color(0.5f, 0.5f, 1, 0.3f);

    [Header("Scene Objects")]
    public Transform foreground;
    public Transform background;

    [Range(0.5f, 2f)]
    public float backgroundMoveRatio = 0.8f;

    [Header("Entry Animation")]
    public Image entryMask;
    public float maskFadeDuration = 1.5f;
    public float walkInDuration = 3f;
    [Tooltip("在背景坐标系中的起始X位置（与Trigger Zone相同的坐标系）")]
    public float startXInBackground = 1500;
    [Tooltip("遮罩淡出延迟")]
    public float maskFadeDelay = 0.3f;
    private bool hasPlayedEntryAnimation = false;
    private bool isPlayingEntryAnimation = false;
    public UnityEvent onStart;

    [Header("Footstep Sounds")]
    public AudioClip footstepSound1;
    public AudioClip footstepSound2;
    [Range(0, 1)]
    public float footstepVolume = 0.5f;
    [Tooltip("脚步声基础间隔时间(秒)")]
    public float footstepInterval = 0.35f;
    /// <summary>
    /// These three fields hold HandleFootsteps' timing, clip alternation and previous-frame moving
    /// state.
    /// </summary>
    private float nextFootstepTime = 0f;
    private bool lastFootstepWasFirst = false;
    private bool wasMoving = false;
    
    [Header("Boundary Settings")]
    public RectTransform backgroundBoundary;
    /// <summary>
    /// Each offset pulls its edge of the allowed range inward in CanMove.
    /// </summary>
    public float leftBoundaryOffset = 0f;
    public float rightBoundaryOffset = 0f;
    public bool drawDebugBoundaries = true;
    public Color debugBoundaryColor = Color.green;

    [Header("Trigger Zones")]
    public List<TriggerZone> triggerZones = new List<TriggerZone>();

    private Image playerImage;
    private UnityEngine.InputSystem.Keyboard keyboard;
    private Sequence walkSequence;
    private bool isFacingRight;
    private bool isTurning = false;
    /// <summary>
    /// This is the world position at Start. The entry walk ends here, OnDisable restores it, and a
    /// finished turn restores its y.
    /// </summary>
    private Vector3 originalPosition;
    private float currentSpeed = 0f;

    // 鼠标控制相关变量
    private bool mouseLeftPressed = false;
    private bool mouseRightPressed = false;
    private RectTransform playerRect;

    void Start()
    {
        playerImage = GetComponent<Image>();
        playerRect = GetComponent<RectTransform>();
        // GetComponentInParent also checks this object before its parents.
        if (playerRect == null)
        {
            // 尝试获取父对象的RectTransform
            playerRect = GetComponentInParent<RectTransform>();
            if (playerRect == null)
            {
                Debug.LogError("PlayerWalkController: Failed to find RectTransform component!");
            }
        }
        originalPosition = transform.position;
        originalLocalPosition = transform.localPosition;
        // Keyboard.current is read only once, so a keyboard attached after Start is not seen.
        keyboard = UnityEngine.InputSystem.Keyboard.current;
        isFacingRight = initialFacingRight;
        
        // Only a left-facing start changes the scale; a right-facing start keeps the authored
        // scale.
        if (!isFacingRight)
        {
            Vector3 scale = transform.localScale;
            scale.x = -1;
            transform.localScale = scale;
        }
        InitializeWalkSequence();
    }

    /// <summary>
    /// On the first enable this runs before Start, so walkSequence is still null and the entry
    /// coroutine begins. It reaches its mask-delay yield before Start sets originalPosition.
    /// </summary>
    void OnEnable()
    {
        // OnDisable kills the walk loop, so a re-enable builds it again (Start builds the first).
        if (walkSequence != null && !walkSequence.IsActive()) InitializeWalkSequence();
        if (!hasPlayedEntryAnimation && backgroundBoundary != null)
        {
            StartCoroutine(PlayEntryAnimation());
        }
    }
    /// <summary>
    /// The frames go 1,2,3,4,3,2,1, so frame 1 shows twice in a row across the loop seam. The
    /// sequence is created paused; UpdateAnimation restarts and pauses it.
    /// </summary>
    void InitializeWalkSequence()
    {
        walkSequence = DOTween.Sequence()
            .AppendCallback(() => playerImage.sprite = walkFrame1)
            .AppendInterval(frameBlendDuration)
            .AppendCallback(() => playerImage.sprite = walkFrame2)
            .AppendInterval(frameBlendDuration)
            .AppendCallback(() => playerImage.sprite = walkFrame3)
            .AppendInterval(frameBlendDuration)
            .AppendCallback(() => playerImage.sprite = walkFrame4)
            .AppendInterval(frameBlendDuration)
            .AppendCallback(() => playerImage.sprite = walkFrame3)
            .AppendInterval(frameBlendDuration)
            .AppendCallback(() => playerImage.sprite = walkFrame2)
            .AppendInterval(frameBlendDuration)
            .AppendCallback(() => playerImage.sprite = walkFrame1)
            .AppendInterval(frameBlendDuration)
            .SetLoops(-1)
            .Pause();
    }

    void Update()
    {
        // The order matters: the mouse latches feed HandleMovement, which sets currentSpeed, and
        // HandleFootsteps reads that value afterwards.
        HandleMouseInput();
        HandleMovement();
        CheckTriggerZones();
        HandleFootsteps();

    }

    /// <summary>
    /// A press is latched only on the frame it lands inside the extended area. It then holds until
    /// the button is released anywhere, even if the pointer moves off the player.
    /// </summary>
    void HandleMouseInput()
    {
        // 如果禁用了移动或正在播放入场动画，则忽略鼠标输入
        if (!movementEnabled || isPlayingEntryAnimation || Mouse.current == null)
            return;

        // 检测鼠标左键按下
        if (Mouse.current.leftButton.wasPressedThisFrame)
        {
            Vector2 mousePos = Mouse.current.position.ReadValue();
            // Using the camera-to-player z distance puts the converted point on the player's
            // plane, which matters for a perspective camera.
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(
                new Vector3(mousePos.x, mousePos.y, Mathf.Abs(Camera.main.transform.position.z - transform.position.z))
            );

            // 检查是否点击了角色区域（考虑扩展）
            Rect extendedClickArea = GetExtendedPlayerArea();
            if (extendedClickArea.Contains(worldPos))
            {
                // 判断点击区域是左侧还是右侧
                if (worldPos.x < transform.position.x)
                {
                    mouseLeftPressed = true;
                    mouseRightPressed = false;
                }
                else
                {
                    mouseRightPressed = true;
                    mouseLeftPressed = false;
                }
            }
        }

        // 检测鼠标左键释放
        if (Mouse.current.leftButton.wasReleasedThisFrame)
        {
            mouseLeftPressed = false;
            mouseRightPressed = false;
        }
    }

    /// <summary>
    /// Example: world corners at x 100–200 and y 50–150 with an extension of 10 give Rect(90, 40,
    /// 120, 120). The fallback is a 100×100 square centred on the transform.
    /// </summary>
    Rect GetExtendedPlayerArea()
    {
        if (playerRect == null)
        {
            playerRect = GetComponent<RectTransform>();
            if (playerRect == null)
            {
                Debug.LogWarning("PlayerRect is still null! Using fallback calculation.");
                // 回退方案：使用Transform的位置和大致尺寸
                return new Rect(
                    transform.position.x - 50,
                    transform.position.y - 50,
                    100,
                    100
                );
            }
        }

        // 获取世界坐标角点
        Vector3[] corners = new Vector3[4];
        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so [0] supplies
        // left and bottom, [2] supplies right and [1] supplies top.
        playerRect.GetWorldCorners(corners);
        
        float left = corners[0].x - clickAreaExtension;
        float right = corners[2].x + clickAreaExtension;
        float bottom = corners[0].y - clickAreaExtension;
        float top = corners[1].y + clickAreaExtension;

        return new Rect(left, bottom, right - left, top - bottom);
    }

    /// <summary>
    /// Left wins when both directions are held. If left is held but not allowed, the right branch
    /// is still tested.
    /// </summary>
    void HandleMovement()
    {   
        if (!movementEnabled || isPlayingEntryAnimation)
        {
            return; // 如果禁用移动
        }
        
        float targetSpeed = 0f;
        bool isMoving = false;

        // While a turn tween runs, no direction is read, so the speed becomes 0 and the sprite
        // eases back to idle.
        if (!isTurning)
        {
            // Without a keyboard (Keyboard.current was null at Start) only the mouse moves the player.
            bool hasKeyboard = keyboard != null;
            if (((hasKeyboard && (keyboard.aKey.isPressed || keyboard.leftArrowKey.isPressed)) || mouseLeftPressed) && allowMoveLeft)
            {
                targetSpeed = -moveSpeed;
                isMoving = true;
                if (isFacingRight) 
                {
                    // Returning here skips UpdateAnimation, so the walk loop stays paused for the
                    // frame the turn begins.
                    StartTurn(false);
                    return;
                }
            }
            else if ((hasKeyboard && (keyboard.dKey.isPressed || keyboard.rightArrowKey.isPressed)) || mouseRightPressed)
            {
                if (allowMoveRight)
                {
                    targetSpeed = moveSpeed;
                    isMoving = true;
                    if (!isFacingRight) 
                    {
                        StartTurn(true);
                        return;
                    }
                }
            }
        }

        currentSpeed = isMoving ? targetSpeed : 0f;

        if (Mathf.Abs(currentSpeed) > 0.01f)
        {
            // The scene moves opposite to the player. At moveSpeed 3 and a 0.02 s frame, the
            // foreground shifts -0.06 and the background -0.048 at ratio 0.8.
            float moveAmount = currentSpeed * Time.deltaTime;
            // When the boundary blocks the step, neither the scene nor the bounce changes, but
            // currentSpeed stays nonzero, so the walk frames keep playing.
            if (CanMove(moveAmount))
            {
                // 移动场景物体
                if (foreground != null)
                    foreground.position += new Vector3(-moveAmount, 0, 0);
                if (background != null)
                    background.position += new Vector3(-moveAmount * backgroundMoveRatio, 0, 0);

                // 计算垂直偏移（单一抖动周期）
                float bouncePhase = Mathf.Sin(Time.time * bounceSpeed) * bounceHeight;
                
                // 应用抖动（相对于原始位置）
                transform.localPosition = originalLocalPosition + Vector3.up * bouncePhase;
            }
        }
        else
        {
            // 平滑回到初始位置
            transform.localPosition = Vector3.Lerp(
                transform.localPosition,
                originalLocalPosition,
                Time.deltaTime * 10f
            );
        }
         UpdateAnimation();
    }
    public void EnableMovement()
    {
        movementEnabled = true;
    }
    
    /// <summary>
    /// HandleMovement returns early while movement is disabled, so the speed and mouse latches are
    /// cleared here. Otherwise the idle sprite would not show, and a held latch would resume
    /// walking on re-enable.
    /// </summary>
    public void DisableMovement()
    {
        movementEnabled = false;
        currentSpeed = 0f; // 停止所有移动
        mouseLeftPressed = false;
        mouseRightPressed = false;
        UpdateAnimation();
    }

    /// <summary>
    /// The player's world position is taken to screen space and then into backgroundBoundary's
    /// local space. The bounds are ±half the width about that local origin, which are the rect's
    /// edges when its pivot x is 0.5. Example: with width 1000 and both offsets 50, the range is
    /// -450 to 450; at x 440, a step of +20 reaches 460 and is refused.
    /// </summary>
    bool CanMove(float moveAmount)
    {
        if (backgroundBoundary == null) return true;

        Vector2 localPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            backgroundBoundary,
            RectTransformUtility.WorldToScreenPoint(Camera.main, transform.position),
            Camera.main,
            out localPos
        );

        float boundaryWidth = backgroundBoundary.rect.width;
        float leftBound = -boundaryWidth * 0.5f + leftBoundaryOffset;
        float rightBound = boundaryWidth * 0.5f - rightBoundaryOffset;

        // 边界检查
        if (currentSpeed > 0 && (localPos.x + moveAmount) > rightBound)
            return false;
        if (currentSpeed < 0 && (localPos.x + moveAmount) < leftBound)
            return false;

        return true;
    }

    void ApplyMovement(float moveAmount)
    {
        if (foreground != null)
            foreground.position += new Vector3(-moveAmount, 0, 0);
        
        if (background != null)
            background.position += new Vector3(-moveAmount * backgroundMoveRatio, 0, 0);
    }

    /// <summary>
    /// The sequence is restarted only when it is not already playing, so steady walking keeps one
    /// continuous cycle. Any nonzero speed from moveSpeed's 1–10 range clears the 0.1 threshold.
    /// </summary>
    void UpdateAnimation()
    {
        if (Mathf.Abs(currentSpeed) > 0.1f)
        {
            if (!walkSequence.IsPlaying())
            {
                playerImage.sprite = walkFrame1;
                walkSequence.Restart();
            }
        }
        else
        {
            walkSequence.Pause();
            playerImage.sprite = idleSprite;
        }
    }

    /// <summary>
    /// The pivot moves to the edge the player turns away from (0 for a right turn, 1 for a left
    /// turn), so the scale flip swings about that edge. On completion, the pivot returns to the
    /// centre and y is reset to originalPosition.y.
    /// </summary>
    void StartTurn(bool turnToRight)
    {
        isTurning = true;
        walkSequence.Pause();

        RectTransform rect = playerImage.GetComponent<RectTransform>();
        float turnPivotX = turnToRight ? 0 : 1;
        rect.pivot = new Vector2(turnPivotX, rect.pivot.y);

        transform.DOScaleX(turnToRight ? 1 : -1, turnDuration)
            .OnComplete(() => {
                isFacingRight = turnToRight;
                isTurning = false;

                rect.pivot = new Vector2(0.5f, rect.pivot.y);
                
                transform.position = new Vector3(
                    transform.position.x,
                    originalPosition.y,
                    transform.position.z
                );
            });
    }

    /// <summary>
    /// Example: with a width of 2000 and a local x of -200, relativeX is 800. A zone with centerX
    /// 820 and width 50 spans 795–845 inclusive, so the player is inside.
    /// </summary>
    void CheckTriggerZones()
    {
        if (backgroundBoundary == null || triggerZones.Count == 0) return;

        // 获取角色在背景中的局部坐标
        Vector2 localPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            backgroundBoundary,
            RectTransformUtility.WorldToScreenPoint(Camera.main, transform.position),
            Camera.main,
            out localPos
        );

        // 将角色位置转换为背景坐标系（解决背景变形问题）
        float boundaryWidth = backgroundBoundary.rect.width;
        float relativeX = localPos.x + boundaryWidth * 0.5f; // 转换为从左边缘开始的位置

        foreach (var zone in triggerZones)
        {
            if (!zone.isActive) continue;

            // 计算触发器范围（基于背景坐标系）
            float zoneLeft = zone.centerX - zone.width / 2;
            float zoneRight = zone.centerX + zone.width / 2;
            
            bool isInZone = (relativeX >= zoneLeft) && (relativeX <= zoneRight);

            // 进入区域
            if (isInZone && !zone.playerInside)
            {
                // With triggerOnce set, entering fires only the first time. playerInside is still
                // tracked, so leaving fires onTriggerExit on every exit.
                if (!zone.hasTriggered || !zone.triggerOnce)
                {
                    zone.onTriggerEnter.Invoke();
                    zone.hasTriggered = true;
                    Debug.Log($"Entered zone: {zone.zoneName} at X: {relativeX} (Zone: {zoneLeft}-{zoneRight})");
                }
                zone.playerInside = true;
            }
            // 离开区域
            else if (!isInZone && zone.playerInside)
            {
                zone.onTriggerExit.Invoke();
                zone.playerInside = false;
                Debug.Log($"Exited zone: {zone.zoneName}");
            }
        }
    }
    /// <summary>
    /// Because the guard requires movementEnabled, the saved state is always true. The mask fade
    /// runs alongside the walk-in rather than before it.
    /// </summary>
    System.Collections.IEnumerator PlayEntryAnimation()
    {
        if (!movementEnabled || isPlayingEntryAnimation || backgroundBoundary == null) 
            yield break;

        isPlayingEntryAnimation = true;
        
        // 保存原始状态
        bool originalMovementState = movementEnabled;
        movementEnabled = false;
        if (background != null)
        {
            background.gameObject.SetActive(true); // 确保背景是激活的
        }
        // 设置遮罩初始状态
        entryMask.transform.SetAsLastSibling(); // 确保顶层显示
        entryMask.gameObject.SetActive(true);
        entryMask.color = Color.black;

        // 等待遮罩自然显示一段时间
        yield return new WaitForSeconds(maskFadeDelay);

        entryMask.DOFade(0, maskFadeDuration)
            .SetEase(Ease.OutQuad);

        float canvasScale = backgroundBoundary.lossyScale.x;
        float boundaryWidth = backgroundBoundary.rect.width;
        // Example: a boundary at world x 0, width 2000, scale 0.01 and startXInBackground 1500
        // gives 0 + (1500 - 1000) × 0.01 = 5.
        float startWorldX = backgroundBoundary.position.x + (startXInBackground - boundaryWidth/2) * canvasScale;

        Vector3 startPos = new Vector3(
            startWorldX, // 使用安全计算方式
            originalPosition.y, // 保持当前高度
            originalPosition.z
        );

        transform.position = startPos;

        // 设置初始朝向（始终朝左）
        if (isFacingRight)
        {
            transform.localScale = new Vector3(-1, transform.localScale.y, transform.localScale.z);
            isFacingRight = false;
        }
        // At a frameBlendDuration of 0.1, each of the two entry frames shows for 0.12 s.
        // SetTarget(this) lets DOTween.Kill(this) in OnDisable stop this loop.
        float walkFrameInterval = frameBlendDuration * 1.2f; // 放慢20%
        Sequence walkAnim = DOTween.Sequence()
            .AppendCallback(() => playerImage.sprite = walkFrame1)
            .AppendInterval(walkFrameInterval)
            .AppendCallback(() => playerImage.sprite = walkFrame2)
            .AppendInterval(walkFrameInterval)
            .SetLoops(-1)
            .SetTarget(this)
            .Play();
        Collider2D boundaryCollider = backgroundBoundary.GetComponent<Collider2D>();
        // The collider's previous enabled state is saved so it can be restored after the walk,
        // rather than always being turned back on.
        bool wasColliderEnabled = boundaryCollider != null && boundaryCollider.enabled;
        if (boundaryCollider != null) boundaryCollider.enabled = false;
        // 平滑行走效果
        float elapsedTime = 0;
        while (elapsedTime < walkInDuration)
        {
            // The ease makes the walk cover 75% of the distance by the halfway time.
            float t = elapsedTime / walkInDuration;
            t = EaseOutQuad(t); // 先快后慢

            // 调整垂直方向抖动效果
            float x = Mathf.Lerp(startPos.x, originalPosition.x, t);
            // 4π·t gives two full bobs over the walk, with an amplitude of 0.045 at the default
            // 0.15. Because t is eased, the bobs slow down as the player decelerates.
            float y = Mathf.Sin(t * Mathf.PI * 4) * walkShakeAmount * 0.3f; // 降低震幅

            transform.position = new Vector3(x, originalPosition.y + y, originalPosition.z);

            elapsedTime += Time.deltaTime;
            yield return null;
        }
        // 确保最终位置精确
        transform.position = originalPosition;
        if (boundaryCollider != null) boundaryCollider.enabled = wasColliderEnabled;
        // 停止动画
        walkAnim.Kill();
        playerImage.sprite = idleSprite;

        // 移除遮罩
        entryMask.gameObject.SetActive(false);

        // 恢复状态
        movementEnabled = originalMovementState;
        isPlayingEntryAnimation = false;
        hasPlayedEntryAnimation = true;

        onStart?.Invoke();
    }

    /// <summary>
    /// The curve is 0 at 0, 0.75 at 0.5 and 1 at 1.
    /// </summary>
    float EaseOutQuad(float t)
    {
        return t * (2 - t);
    } 
    
    /// <summary>
    /// The first step sounds at once and the next comes after half an interval; after that, steps
    /// come every footstepInterval for as long as the speed exceeds 0.1.
    /// </summary>
    void HandleFootsteps()
    {
        bool isMoving = movementEnabled && Mathf.Abs(currentSpeed) > 0.1f;

        // 刚开始移动时立即播放第一个声音
        if (isMoving && !wasMoving)
        {
            PlayFootstep(1);
            nextFootstepTime = Time.time + footstepInterval * 0.5f;
        }
        // 动画循环时播放声音
        else if (isMoving && Time.time >= nextFootstepTime)
        {
            // An even count of completed walk loops gives phase 1 and an odd count gives phase 2.
            int currentPhase = walkSequence.CompletedLoops() % 2 + 1;
            PlayFootstep(currentPhase);
            nextFootstepTime = Time.time + footstepInterval;
        }

        wasMoving = isMoving;
    }
    /// <summary>
    /// Phase 1 alternates clip 1 and clip 2 and flips the flag. Phase 2 leaves the flag alone and
    /// repeats the clip the last phase 1 played. The volume is scaled by 0.8–1.2, so 0.5 becomes
    /// 0.4–0.6.
    /// </summary>
    void PlayFootstep(int phase)
    {
        AudioClip clip = null;

        if (phase == 1)
        {
            clip = lastFootstepWasFirst ? footstepSound2 : footstepSound1;
            lastFootstepWasFirst = !lastFootstepWasFirst;
        }
        else
        {
            clip = lastFootstepWasFirst ? footstepSound1 : footstepSound2;
        }

        if (clip != null)
        {
            AudioSource.PlayClipAtPoint(
                clip,
                Camera.main.transform.position,
                footstepVolume * UnityEngine.Random.Range(0.8f, 1.2f)
            );
        }
    }
    // 供外部调试的方法
    public void DebugTriggerZones()
    {
        foreach (var zone in triggerZones)
        {
            Debug.Log($"Zone '{zone.zoneName}': Active={zone.isActive}, " +
                    $"PlayerInside={zone.playerInside}, " +
                    $"Triggered={zone.hasTriggered}");
        }
    }
    
    void OnDisable()
    {
        // Killing the walk loop here is what makes OnEnable rebuild it. Snapping back to
        // originalPosition also undoes any bounce or part-way entry placement.
        walkSequence?.Kill();
        transform.position = originalPosition;
        // 禁用时重置鼠标控制状态
        mouseLeftPressed = false;
        mouseRightPressed = false;
        // An entry walk cut short by disabling stops its frame loop and plays again on the next
        // enable instead of locking movement (it only starts with movement enabled).
        if (isPlayingEntryAnimation)
        {
            DOTween.Kill(this);
            isPlayingEntryAnimation = false;
            movementEnabled = true;
        }
    }
}

/// <summary>
/// CheckTriggerZones compares centerX with a position measured from the left edge of
/// backgroundBoundary, and width is the zone's full span.
/// </summary>
[System.Serializable]
public class TriggerZone
{
    [Tooltip("触发器名称（用于标识）")]
    public string zoneName = "New Zone";
    [Tooltip("区域中心在背景中的局部X位置")]
    public float centerX;
    [Tooltip("区域宽度")]
    public float width = 50f;
    [Tooltip("触发颜色（用于场景视图调试）")]
    public Color debugColor = new Color(1, 0, 0, 0.3f);
    [Tooltip("进入区域时调用的事件")]
    public UnityEvent onTriggerEnter;
    [Tooltip("离开区域时调用的事件")]
    public UnityEvent onTriggerExit;
    [Tooltip("是否激活此触发器")]
    public bool isActive = true;
    [Tooltip("是否只触发一次")]
    public bool triggerOnce = true;
    /// <summary>
    /// These runtime flags pair each enter with its exit and stop repeat enters when triggerOnce is
    /// set.
    /// </summary>
    [HideInInspector] public bool hasTriggered = false;
    [HideInInspector] public bool playerInside = false;
}
