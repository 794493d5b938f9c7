/*
 * Runs a side-scrolling chase on UI images, where holding D or the right arrow, or long-pressing
 * the right part of this object's image, scrolls the foreground and background leftward while this
 * image bobs and cycles walk frames. A child image in ghostImage advances rightward at a constant
 * speed and floats vertically. Update runs input, movement, zone checks and footsteps each frame,
 * then the chase and catch test while isChasing is set. A catch stops the chase, plays a sound,
 * runs the flicker and fades a black screen in and out. ResetGame then restores the positions
 * captured in Awake and restarts the chase, so Awake must run before the first OnEnable.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.InputSystem;

/// <summary>
/// Awake takes the Image from this object to swap walk sprites, so the attribute guarantees it
/// exists.
/// </summary>
[RequireComponent(typeof(Image))]
public class WalkEscapeFromGhost : MonoBehaviour
{
    [Header("行走动画")]
    public Sprite ghostIdleSprite;
    public Sprite ghostWalkFrame1;
    public Sprite ghostWalkFrame2;
    public Sprite ghostWalkFrame3;
    public Sprite ghostWalkFrame4;
    [Range(0.05f, 0.3f)]
    public float ghostFrameInterval = 0.1f;
    /// <summary>
    /// Captured once in Awake and never changed afterwards; movement only adds a vertical bob to
    /// it, so this object never moves horizontally.
    /// </summary>
    private Vector3 ghostOriginalPos;

    [Header("跳跃设置")]
    [Range(0f, 0.3f)]
    public float ghostBounceHeight = 0.1f;
    public float ghostBounceSpeed = 8f;

    [Header("场景物体")]
    public Transform ghostForeground;
    public Transform ghostBackground;

    [Header("移动设置")]
    [Range(1f, 10f)]
    public float ghostMoveSpeed = 3f;
    [Range(0.1f, 0.5f)]
    public float ghostShakeAmount = 0.15f;
    public bool ghostCanMove = true;
    [Range(0.5f, 2f)]
    public float ghostBgMoveRatio = 0.8f;

    [Header("脚步声设置")]
    public AudioClip ghostFootstep1;
    public AudioClip ghostFootstep2;
    [Range(0f, 1f)]
    public float ghostFootstepVolume = 0.5f;
    public float ghostStepInterval = 0.35f;
    private float ghostNextStepTime;
    /// <summary>
    /// Flipped on every footstep, so PlayGhostStep alternates clips even when it gets the same
    /// phase twice.
    /// </summary>
    private bool ghostLastStepFirst;
    /// <summary>
    /// Last frame's moving state, used to detect the first frame of a walk.
    /// </summary>
    private bool ghostWasMoving;

    [Header("边界设置")]
    public RectTransform ghostBoundary;
    public float ghostLeftBoundOffset;
    public float ghostRightBoundOffset;
    public bool ghostDrawDebugBounds = true;
    [Header("触发区域")]
    public List<GhostTriggerZone> ghostZones = new List<GhostTriggerZone>();

    [Header("鬼魂追逐设置")]
    [Tooltip("鬼魂图像(子物体)")]
    public Image ghostImage;
    [Tooltip("鬼魂移动速度(世界单位/秒)")]
    public float ghostChaseSpeed = 3.2f;
    [Tooltip("鬼魂上下浮动幅度")]
    public float ghostFloatAmount = 0.5f;
    [Tooltip("鬼魂浮动速度")]
    public float ghostFloatSpeed = 1f;
    [Tooltip("被抓音效")]
    public AudioClip ghostCatchSound;
    [Tooltip("全屏黑幕")]
    public Image ghostBlackScreen;
    [Tooltip("黑幕持续时间(秒)")]
    public float ghostBlackScreenDuration = 1f;
    [Tooltip("抓取偏移量(像素)")]
    public float ghostCatchOffset = -6f;
    [Tooltip("启用时的事件")]
    public UnityEvent onEnabled;

    [Header("闪烁效果")]
    [Tooltip("闪烁效果使用的Image")]
    public Image flickerImage;
    [Tooltip("闪烁时最小透明度 (0-1)")]
    [Range(0f, 1f)]
    public float minAlpha = 0.1f;
    [Tooltip("闪烁材质")]
    public Material flickerMaterial;
    [Tooltip("闪烁时最大亮度倍增")]
    [Range(1f, 3f)]
    public float maxBrightness = 2f;
    [Tooltip("单次闪烁持续时间(秒)")]
    public float flashDuration = 0.05f;
    [Tooltip("闪烁次数")]
    public int flashCount = 3;
    [Tooltip("闪烁间隔(秒)")]
    public float flashInterval = 0.03f;
    [Tooltip("恢复原状时间(秒)")]
    public float recoveryDuration = 0.1f;

    [Header("鼠标控制")]
    [Tooltip("右侧点击区域占角色宽度的比例")]
    [Range(0.1f, 0.9f)]
    public float rightClickAreaRatio = 0.3f;
    [Tooltip("长按触发移动的时间(秒)")]
    public float longPressDuration = 0.15f;
    [Tooltip("长按移动触发后的事件")]
    public UnityEvent onLongPressStart;
    [Tooltip("长按移动结束的事件")]
    public UnityEvent onLongPressEnd;

    private Image ghostPlayerImage;
    private Keyboard ghostKeyboard;
    private Sequence ghostWalkSeq;
    private float ghostCurrentSpeed;
    private RectTransform ghostRect;
    private RectTransform playerRect;
    /// <summary>
    /// Stays false until ResetGame in OnEnable sets it, and PlayerCaught clears it until the next
    /// reset.
    /// </summary>
    private bool isChasing = false;
    private Vector3 ghostInitialPos;
    private Vector3 ghostForegroundInitialPos;
    private Vector3 ghostBackgroundInitialPos;
    private Material originalFlickerMaterial;
    private Color originalFlickerColor;
    private Material currentFlickerMaterial;

    // 鼠标状态记录
    private bool isMouseRightPressed = false;
    private bool isLongPressActive = false;
    private float mousePressStartTime = 0f;
    private bool isMouseOverRightArea = false;

    private void Awake()
    {
        ghostPlayerImage = GetComponent<Image>();
        ghostOriginalPos = transform.localPosition;
        ghostKeyboard = Keyboard.current;
        InitWalkSequence();
        ghostRect = ghostImage.GetComponent<RectTransform>();
        playerRect = GetComponent<RectTransform>();
        ghostInitialPos = ghostImage.transform.localPosition;

        if (ghostForeground != null)
        {
            ghostForegroundInitialPos = ghostForeground.position;
        }
        if (ghostBackground != null)
        {
            ghostBackgroundInitialPos = ghostBackground.position;
        }

        if (flickerImage != null)
        {
            originalFlickerMaterial = flickerImage.material;
            originalFlickerColor = flickerImage.color;
            flickerImage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Unity calls Awake before OnEnable on the same component, so the paused sequence from Awake
    /// is still active here and is not rebuilt on the first enable.
    /// </summary>
    private void OnEnable()
    {
        // OnDisable kills the walk loop, so a re-enable builds it again.
        if (!ghostWalkSeq.IsActive()) InitWalkSequence();
        ResetGame();
        onEnabled.Invoke();
    }

    /// <summary>
    /// Sets the chase running again and clears any mouse press, so a press held through the black
    /// screen does not keep moving the player.
    /// </summary>
    private void ResetGame()
    {
        ghostImage.transform.localPosition = ghostInitialPos;
        transform.localPosition = ghostOriginalPos;

        if (ghostForeground != null)
        {
            ghostForeground.position = ghostForegroundInitialPos;
        }
        if (ghostBackground != null)
        {
            ghostBackground.position = ghostBackgroundInitialPos;
        }
        if (ghostBlackScreen != null)
        {
            ghostBlackScreen.color = Color.clear;
            ghostBlackScreen.gameObject.SetActive(false);
        }

        isChasing = true;
        if (flickerImage != null)
        {
            flickerImage.gameObject.SetActive(false);
        }

        // 重置鼠标状态
        isMouseRightPressed = false;
        isLongPressActive = false;
        isMouseOverRightArea = false;
    }

    /// <summary>
    /// Plays frames 1-2-3-4-3-2-1, each shown for ghostFrameInterval, and loops forever. At 0.1 s
    /// one loop lasts 0.7 s, and frame 1 is shown twice at the loop boundary. It is built paused,
    /// and UpdateGhostAnimation decides when it plays.
    /// </summary>
    private void InitWalkSequence()
    {
        ghostWalkSeq = DOTween.Sequence()
            .AppendCallback(() => ghostPlayerImage.sprite = ghostWalkFrame1).AppendInterval(ghostFrameInterval)
            .AppendCallback(() => ghostPlayerImage.sprite = ghostWalkFrame2).AppendInterval(ghostFrameInterval)
            .AppendCallback(() => ghostPlayerImage.sprite = ghostWalkFrame3).AppendInterval(ghostFrameInterval)
            .AppendCallback(() => ghostPlayerImage.sprite = ghostWalkFrame4).AppendInterval(ghostFrameInterval)
            .AppendCallback(() => ghostPlayerImage.sprite = ghostWalkFrame3).AppendInterval(ghostFrameInterval)
            .AppendCallback(() => ghostPlayerImage.sprite = ghostWalkFrame2).AppendInterval(ghostFrameInterval)
            .AppendCallback(() => ghostPlayerImage.sprite = ghostWalkFrame1).AppendInterval(ghostFrameInterval)
            .SetLoops(-1)
            .Pause();
    }

    /// <summary>
    /// Input runs first so the long-press state is current before movement reads it. Footsteps run
    /// after movement so they see this frame's speed.
    /// </summary>
    private void Update()
    {
        HandleMouseInput();
        HandleGhostMovement();
        CheckGhostZones();
        HandleGhostSteps();

        if (isChasing)
        {
            UpdateGhostChase();
            CheckGhostCatch();
        }
    }

    /// <summary>
    /// X accumulates every frame, while Y is recomputed from Time.time, so the float never drifts.
    /// At speed 1 and amount 0.5 the ghost swings ±0.5 around its start height over about 6.28 s.
    /// </summary>
    private void UpdateGhostChase()
    {
        Vector3 pos = ghostImage.transform.localPosition;
        pos.x += ghostChaseSpeed * Time.deltaTime;
        pos.y = ghostInitialPos.y + Mathf.Sin(Time.time * ghostFloatSpeed) * ghostFloatAmount;
        ghostImage.transform.localPosition = pos;
    }

    /// <summary>
    /// Uses corner 2 (top-right) of the ghost and corner 0 (bottom-left) of the player, so only
    /// their x values are compared and vertical overlap is ignored.
    /// </summary>
    private void CheckGhostCatch()
    {
        // 获取世界坐标角点
        Vector3[] ghostWorldCorners = new Vector3[4];
        ghostRect.GetWorldCorners(ghostWorldCorners);
        Vector3[] playerWorldCorners = new Vector3[4];
        playerRect.GetWorldCorners(playerWorldCorners);

        // 计算世界坐标与像素的转换比例
        float pixelSize = CalculatePixelSize();

        // 计算抓取偏移的世界坐标
        float offsetWorld = ghostCatchOffset * pixelSize;

        // 检测鬼魂右侧是否到达玩家左侧+偏移量
        if (ghostWorldCorners[2].x >= playerWorldCorners[0].x + offsetWorld)
        {
            PlayerCaught();
        }
    }

    /// <summary>
    /// Returns world units per boundary pixel, e.g. 19.2 world units across a 1920 pixel rect gives
    /// 0.01, so a -6 offset becomes -0.06. Without a boundary it returns 1, and the offset is then
    /// read as world units.
    /// </summary>
    private float CalculatePixelSize()
    {
        if (ghostBoundary == null)
        {
            return 1f;
        }

        Vector3[] boundaryCorners = new Vector3[4];
        ghostBoundary.GetWorldCorners(boundaryCorners);
        float worldWidth = boundaryCorners[2].x - boundaryCorners[0].x;
        return worldWidth / ghostBoundary.rect.width;
    }

    /// <summary>
    /// isChasing is cleared first so the catch check stops running on the following frames and
    /// cannot start the sequence again. Without a black screen, the reset happens in the same
    /// frame.
    /// </summary>
    private void PlayerCaught()
    {
        isChasing = false;

        if (ghostCatchSound != null)
        {
            AudioSource.PlayClipAtPoint(ghostCatchSound, Camera.main.transform.position);
        }

        TriggerFlickerEffect();

        if (ghostBlackScreen != null)
        {
            ghostBlackScreen.gameObject.SetActive(true);
            ghostBlackScreen.DOFade(1f, 0.5f).OnComplete(() =>
            {
                StartCoroutine(ResetAfterDelay());
            });
        }
        else
        {
            ResetGame();
        }
    }

    /// <summary>
    /// Together with the fades, the screen stays dark for 0.5 s in, ghostBlackScreenDuration held,
    /// and 0.5 s out, i.e. 2 s at the defaults. WaitForSeconds uses scaled time.
    /// </summary>
    private System.Collections.IEnumerator ResetAfterDelay()
    {
        yield return new WaitForSeconds(ghostBlackScreenDuration);

        if (ghostBlackScreen != null)
        {
            ghostBlackScreen.DOFade(0f, 0.5f).OnComplete(() =>
            {
                ghostBlackScreen.gameObject.SetActive(false);
                ResetGame();
            });
        }
        else
        {
            ResetGame();
        }
    }

    /// <summary>
    /// Cancels any running flicker before starting a new one, so repeated catches do not stack
    /// tweens.
    /// </summary>
    public void TriggerFlickerEffect()
    {
        if (flickerImage == null)
        {
            return;
        }

        flickerImage.DOKill();
        if (currentFlickerMaterial != null)
        {
            currentFlickerMaterial.DOKill();
            // The cancelled flicker never reaches its OnComplete, so its copy is destroyed here.
            Destroy(currentFlickerMaterial);
        }

        flickerImage.gameObject.SetActive(true);

        if (flickerMaterial != null)
        {
            currentFlickerMaterial = new Material(flickerMaterial);
            flickerImage.material = currentFlickerMaterial;
            flickerImage.color = originalFlickerColor;

            // Targeted at its material copy, so the DOKill above reaches it on the next call.
            Sequence flickerSeq = DOTween.Sequence().SetTarget(currentFlickerMaterial);

            // Each flash raises _Brightness from 1 to maxBrightness over 30% of flashDuration,
            // then lowers it back over 70%, with a gap between flashes. At the defaults this takes
            // 3 × 0.05 + 2 × 0.03 = 0.21 s, followed by 0.1 s of recovery. The getters return
            // constants, so each tween starts from a fixed value rather than the current one.
            for (int i = 0; i < flashCount; i++)
            {
                flickerSeq.Append(DOTween.To(
                    () => 1f,
                    x => currentFlickerMaterial.SetFloat("_Brightness", x),
                    maxBrightness,
                    flashDuration * 0.3f
                ).SetEase(Ease.OutQuad));

                flickerSeq.Append(DOTween.To(
                    () => maxBrightness,
                    x =>
                    {
                        currentFlickerMaterial.SetFloat("_Brightness", x);
                        // Alpha follows brightness. With maxBrightness 2 and minAlpha 0.1, x = 1.5
                        // gives 0.1 + 0.9 × 0.75 = 0.775, and the tween ends at x = 1 with alpha
                        // 0.55.
                        flickerImage.color = new Color(1, 1, 1, Mathf.Lerp(minAlpha, 1f, x / maxBrightness));
                    },
                    1f,
                    flashDuration * 0.7f
                ).SetEase(Ease.InQuad));

                if (i < flashCount - 1)
                {
                    flickerSeq.AppendInterval(flashInterval);
                }
            }

            // Tweens from 1 to 1, so it only holds brightness at 1 for recoveryDuration before
            // OnComplete restores the image.
            flickerSeq.Append(DOTween.To(
                () => 1f,
                x => currentFlickerMaterial.SetFloat("_Brightness", x),
                1f,
                recoveryDuration
            ));

            // Restores the material and colour saved in Awake and destroys the copy, so each
            // flicker leaves nothing behind.
            flickerSeq.OnComplete(() =>
            {
                flickerImage.material = originalFlickerMaterial;
                flickerImage.color = originalFlickerColor;
                if (currentFlickerMaterial != null)
                {
                    Destroy(currentFlickerMaterial);
                    currentFlickerMaterial = null;
                }
                flickerImage.gameObject.SetActive(false);
            });
        }
        else
        {
            // Targeted at flickerImage, so the DOKill at the top of the method also stops this
            // sequence on the next call.
            Sequence flickerSeq = DOTween.Sequence().SetTarget(flickerImage);
            flickerImage.material = originalFlickerMaterial;
            flickerImage.color = originalFlickerColor;

            for (int i = 0; i < flashCount; i++)
            {
                // DOColor to white also sets alpha to 1, and the following fade brings alpha alone
                // down to minAlpha. The closing DOColor returns to the original colour, including
                // its alpha.
                flickerSeq.Append(flickerImage.DOColor(Color.white, flashDuration * 0.3f).SetEase(Ease.OutQuad));
                flickerSeq.Append(flickerImage.DOFade(minAlpha, flashDuration * 0.7f).SetEase(Ease.InQuad));

                if (i < flashCount - 1)
                {
                    flickerSeq.AppendInterval(flashInterval);
                }
            }

            flickerSeq.Append(flickerImage.DOColor(originalFlickerColor, recoveryDuration));
            flickerSeq.OnComplete(() => flickerImage.gameObject.SetActive(false));
        }
    }

    /// <summary>
    /// A press counts only if it starts over the right area, but a release anywhere ends it. The
    /// release is handled before the hold check, so a press released in the same frame the hold
    /// time is reached never fires onLongPressStart. onLongPressEnd fires only if the start event
    /// did.
    /// </summary>
    private void HandleMouseInput()
    {
        if (Mouse.current == null)
        {
            return;
        }

        // 检查鼠标是否在右侧区域
        CheckMouseOverRightArea();

        // 鼠标左键按下
        if (Mouse.current.leftButton.wasPressedThisFrame && isMouseOverRightArea)
        {
            isMouseRightPressed = true;
            mousePressStartTime = Time.time;
        }

        // 鼠标左键释放
        if (Mouse.current.leftButton.wasReleasedThisFrame)
        {
            if (isMouseRightPressed && isLongPressActive)
            {
                onLongPressEnd.Invoke();
            }
            isMouseRightPressed = false;
            isLongPressActive = false;
        }

        // 检查长按
        if (isMouseRightPressed && !isLongPressActive)
        {
            // At 0.15 s the start event fires on the first frame at least 0.15 s after the press,
            // and only once per press.
            if (Time.time - mousePressStartTime >= longPressDuration)
            {
                isLongPressActive = true;
                onLongPressStart.Invoke();
            }
        }
    }

    /// <summary>
    /// Passing a null camera fits a Screen Space Overlay canvas. Only local x is tested, so any
    /// height, even outside the image, counts.
    /// </summary>
    private void CheckMouseOverRightArea()
    {
        if (playerRect == null)
        {
            return;
        }

        // 获取鼠标位置(屏幕坐标)
        Vector2 mouseScreenPos = Mouse.current.position.ReadValue();

        // 转换为本地坐标
        Vector2 localPoint2D;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(playerRect, mouseScreenPos, null, out localPoint2D);

        // 计算右侧区域: 本地x坐标大于 (宽度 - 右侧区域宽度), measured from the rect's left edge
        float rightAreaMinX = playerRect.rect.xMin + playerRect.rect.width * (1f - rightClickAreaRatio);
        // E.g. a width of 100 with a centred pivot gives xMin -50, and a ratio of 0.3 sets the
        // threshold at -50 + 70 = 20.
        isMouseOverRightArea = localPoint2D.x > rightAreaMinX;
    }

    /// <summary>
    /// Speed is either 0 or ghostMoveSpeed, and movement is only ever rightward. When CanGhostMove
    /// refuses, nothing scrolls and the bob stops updating, but the walk frames keep playing.
    /// </summary>
    private void HandleGhostMovement()
    {
        if (!ghostCanMove)
        {
            // Stopping mid-walk also stops the walk frames, once.
            if (ghostCurrentSpeed != 0f)
            {
                ghostCurrentSpeed = 0f;
                UpdateGhostAnimation();
            }
            return;
        }

        float targetSpeed = 0f;
        bool isMoving = false;

        // 键盘按下'd'或右箭头
        // Without a keyboard (Keyboard.current was null at Awake) only the mouse moves the player.
        bool rightKeyPressed = ghostKeyboard != null && (ghostKeyboard.dKey.isPressed || ghostKeyboard.rightArrowKey.isPressed);

        // 鼠标长按右侧区域
        bool rightMousePressed = isMouseRightPressed && isLongPressActive;

        // 只要有任意一个输入源就移动
        if (rightKeyPressed || rightMousePressed)
        {
            targetSpeed = ghostMoveSpeed;
            isMoving = true;
        }

        ghostCurrentSpeed = isMoving ? targetSpeed : 0f;

        if (Mathf.Abs(ghostCurrentSpeed) > 0.01f)
        {
            float moveAmount = ghostCurrentSpeed * Time.deltaTime;
            if (CanGhostMove(moveAmount))
            {
                // 移动前景和背景
                if (ghostForeground != null)
                {
                    ghostForeground.position += new Vector3(-moveAmount, 0, 0);
                }
                if (ghostBackground != null)
                {
                    ghostBackground.position += new Vector3(-moveAmount * ghostBgMoveRatio, 0, 0);
                }

                // 跳跃
                float jumpOffset = Mathf.Sin(Time.time * ghostBounceSpeed) * ghostBounceHeight;
                transform.localPosition = ghostOriginalPos + Vector3.up * jumpOffset;
            }
        }
        else
        {
            // Eases back to rest by a factor of deltaTime × 10 each frame, about 17% of the
            // remaining gap at 60 fps.
            transform.localPosition = Vector3.Lerp(transform.localPosition, ghostOriginalPos, Time.deltaTime * 10f);
        }

        UpdateGhostAnimation();
    }

    /// <summary>
    /// Projects this object's world position through Camera.main into the boundary's local space.
    /// Only the right limit is tested, so a zero or negative speed always passes.
    /// </summary>
    private bool CanGhostMove(float moveAmount)
    {
        if (ghostBoundary == null)
        {
            return true;
        }

        Vector2 localPoint2D;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            ghostBoundary,
            RectTransformUtility.WorldToScreenPoint(Camera.main, transform.position),
            Camera.main,
            out localPoint2D
        );

        // Treats half the width as the right edge, which holds for a horizontally centred pivot.
        // E.g. a width of 1000 with an offset of 100 gives a limit of 400.
        float boundaryWidthHalf = ghostBoundary.rect.width * 0.5f;
        float rightLimit = boundaryWidthHalf - ghostRightBoundOffset;

        // 只检查右边界
        if (ghostCurrentSpeed > 0 && localPoint2D.x + moveAmount > rightLimit)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Restart runs only when the sequence is not already playing, so frames continue across calls
    /// instead of resetting to frame 1 every frame. The 0.1 threshold is stricter than the 0.01
    /// used for scrolling.
    /// </summary>
    private void UpdateGhostAnimation()
    {
        if (Mathf.Abs(ghostCurrentSpeed) > 0.1f)
        {
            if (!ghostWalkSeq.IsPlaying())
            {
                ghostPlayerImage.sprite = ghostWalkFrame1;
                ghostWalkSeq.Restart();
            }
        }
        else
        {
            ghostWalkSeq.Pause();
            ghostPlayerImage.sprite = ghostIdleSprite;
        }
    }

    /// <summary>
    /// Uses the same projection as CanGhostMove, then adds half the width so x is measured from the
    /// boundary's left edge. With a centred pivot this gives 0 to width.
    /// </summary>
    private void CheckGhostZones()
    {
        if (ghostBoundary == null || ghostZones.Count == 0)
        {
            return;
        }

        Vector2 localPoint2D;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            ghostBoundary,
            RectTransformUtility.WorldToScreenPoint(Camera.main, transform.position),
            Camera.main,
            out localPoint2D
        );

        float boundaryWidthHalf = ghostBoundary.rect.width * 0.5f;
        float relativeX = localPoint2D.x + boundaryWidthHalf;

        foreach (var zone in ghostZones)
        {
            if (!zone.zoneActive)
            {
                continue;
            }

            float zoneLeftEdge = zone.zoneCenterX - zone.zoneWidth / 2f;
            float zoneRightEdge = zone.zoneCenterX + zone.zoneWidth / 2f;
            // E.g. a centre of 300 and a width of 50 covers 275 to 325, inclusive at both ends.
            bool isInZone = relativeX >= zoneLeftEdge && relativeX <= zoneRightEdge;

            if (isInZone && !zone.playerInZone)
            {
                // A once-only zone still records presence and still fires its exit event on every
                // exit; only the enter event is suppressed after the first time.
                if (!zone.zoneTriggered || !zone.zoneTriggerOnce)
                {
                    zone.onZoneEnter.Invoke();
                    zone.zoneTriggered = true;
                }
                zone.playerInZone = true;
            }
            else if (!isInZone && zone.playerInZone)
            {
                zone.onZoneExit.Invoke();
                zone.playerInZone = false;
            }
        }
    }

    /// <summary>
    /// The first step sounds immediately and the next follows after half an interval (0.175 s at
    /// 0.35). Later steps are spaced a full interval apart.
    /// </summary>
    private void HandleGhostSteps()
    {
        bool isMoving = ghostCanMove && Mathf.Abs(ghostCurrentSpeed) > 0.1f;

        // 刚开始走路的第一步
        if (isMoving && !ghostWasMoving)
        {
            PlayGhostStep(1);
            ghostNextStepTime = Time.time + ghostStepInterval * 0.5f;
        }

        // 走路过程中按间隔交替播放脚步
        else if (isMoving && Time.time >= ghostNextStepTime)
        {
            // 获取当前DOTween循环次数并计算交替阶段
            int phase = (ghostWalkSeq.CompletedLoops() % 2) + 1;
            PlayGhostStep(phase);
            ghostNextStepTime = Time.time + ghostStepInterval;
        }

        ghostWasMoving = isMoving;
    }

    private void PlayGhostStep(int phase)
    {
        // The clip depends on both the phase and the flag. With the flag false, phase 1 plays
        // footstep1 and sets the flag, so the next phase 1 plays footstep2.
        AudioClip stepClip = phase == 1
            ? (ghostLastStepFirst ? ghostFootstep2 : ghostFootstep1)
            : (ghostLastStepFirst ? ghostFootstep1 : ghostFootstep2);

        ghostLastStepFirst = !ghostLastStepFirst;

        if (stepClip != null)
        {
            // The volume varies between 80% and 120% of ghostFootstepVolume, e.g. 0.4 to 0.6 at
            // 0.5.
            AudioSource.PlayClipAtPoint(stepClip, Camera.main.transform.position,
                ghostFootstepVolume * Random.Range(0.8f, 1.2f));
        }
    }

    /// <summary>
    /// Kills the walk loop, which OnEnable rebuilds. The material copy is handled here because its
    /// sequence's OnComplete will not run once it is killed.
    /// </summary>
    private void OnDisable()
    {
        ghostWalkSeq.Kill();
        if (currentFlickerMaterial != null)
        {
            // The running flicker is stopped and the image given back its own material first.
            currentFlickerMaterial.DOKill();
            flickerImage.material = originalFlickerMaterial;
            Destroy(currentFlickerMaterial);
            currentFlickerMaterial = null;
        }
    }
}

/// <summary>
/// Serializable so the zone list can be edited in the Inspector. zoneCenterX and zoneWidth are in
/// the boundary's local units, measured from its left edge.
/// </summary>
[System.Serializable]
public class GhostTriggerZone
{
    [Tooltip("区域名称")]
    public string zoneName = "New Zone";

    [Tooltip("区域中心X坐标")]
    public float zoneCenterX = 0f;

    [Tooltip("区域宽度")]
    public float zoneWidth = 50f;

    [Tooltip("是否激活")]
    public bool zoneActive = true;

    [Tooltip("是否只触发一次")]
    public bool zoneTriggerOnce = true;

    [Tooltip("进入区域事件")]
    public UnityEvent onZoneEnter;

    [Tooltip("离开区域事件")]
    public UnityEvent onZoneExit;

    /// <summary>
    /// Runtime state set by CheckGhostZones. It is not cleared by ResetGame, so a once-only zone
    /// stays spent after a catch.
    /// </summary>
    [HideInInspector]
    public bool zoneTriggered;

    [HideInInspector]
    public bool playerInZone;
}
