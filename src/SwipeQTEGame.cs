/*
 * Runs a timed swipe quick-time event on a UI panel. After a delay a warning image flashes, then
 * the interaction panel and countdown slider appear, and the player must drag far enough
 * (optionally in a randomly chosen direction) before the timer runs out. The GameFlow coroutine
 * sets up each round and finally turns on isActive, which Update uses to count down and which the
 * pointer handlers check before judging a drag. A qualifying drag ends the round through
 * HandleSwipeSuccess; a timeout ends it through HandleFailure, which shows the retry button, and
 * RestartGame stops the round's sequences and coroutine before StartGame begins another.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SwipeQTEGame : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    [Header("UI Elements")]
    public Image imageA; // 警告/提示图片
    public Image imageB; // QTE交互图片
    public Image imageF; // 失败图片
    public Slider timerSlider; // QTE倒计时条
    public GameObject panelB; // QTE交互区域
    public RectTransform successBanner; // 成功时的飘带
    public Button retryButton; // 重试按钮

    [Header("Base Settings")] public float triggerDelay = 3f; // 从创建到激活的延迟时间
    public float escapeDuration = 5f; // 滑动逃脱的时间
    public float minSwipeDistance = 150f; // 最小滑动距离

    [Header("Direction Settings")] public bool requireSpecificDirection = true; // 是否需要特定方向
    public SwipeDirection requiredDirection = SwipeDirection.Right; // 要求的方向
    [Range(0.1f, 1f)] public float directionTolerance = 0.3f; // 方向容差（点积阈值）

    [Header("Swipe Visuals")] public RectTransform swipeVisual; // 滑动视觉效果对象
    public Image swipeIndicator; // 滑动指示器（可以是箭头或其他图形）
    public float swipeVisualOffset = 30f; // 滑动视觉对象的偏移距离

    [Header("Audio Clips")] public AudioClip ghostAppearSound; // 物体出现时的音效
    public AudioClip swipeSuccessSound; // 滑动成功音效
    public AudioClip swipeFailSound; // 滑动失败音效
    public AudioClip gameFailSound; // 游戏失败音效
    public AudioClip directionErrorSound; // 方向错误音效

    [Header("Events")] public UnityEvent OnEventA; // 物体出现的事件
    public UnityEvent OnSucceed; // 成功事件
    public UnityEvent OnBadEnd; // 失败事件
    public UnityEvent OnEnd; // 结束事件

    /// <summary>
    /// True only while the swipe window is open; it gates Update's countdown, the pointer handlers
    /// and HandleSwipeSuccess, so one round can end only once.
    /// </summary>
    private bool isActive;
    /// <summary>
    /// Seconds left in the window, counted down in Update from escapeDuration and mirrored into
    /// timerSlider.
    /// </summary>
    private float timer;
    /// <summary>
    /// Press point in this object's RectTransform local space; OnDrag measures every delta from it
    /// and UpdateSwipeVisual places the visual relative to it.
    /// </summary>
    private Vector2 startPosition;
    /// <summary>
    /// Set on press and cleared by ResetSwipeVisual, so after a wrong-direction response or a
    /// release OnDrag ignores input until the next press.
    /// </summary>
    private bool isDragging;
    private RectTransform rectTransform;
    /// <summary>
    /// Handle of the running GameFlow so StartGame and RestartGame can stop it before starting
    /// another.
    /// </summary>
    private Coroutine gameFlow;

    // 滑动方向枚举
    public enum SwipeDirection
    {
        /// <summary>
        /// SetRandomDirection casts a random index straight to this enum, so members must keep
        /// their default values counting up from zero; GetDirectionVector maps each to a unit
        /// vector.
        /// </summary>
        Up,
        Down,
        Left,
        Right
    }

    private void Start()
    {
        // Pointer positions are converted into this RectTransform's local space, which is also the
        // space startPosition and the swipe visual use.
        rectTransform = GetComponent<RectTransform>();

        // 初始化滑动指示器（如果没有设置的话）
        if (swipeVisual != null && swipeIndicator == null)
        {
            swipeIndicator = swipeVisual.GetComponent<Image>();
        }

        InitializeUI();
        // The listener is added once here; RestartGame does not add it again, so each click
        // restarts once.
        retryButton.onClick.AddListener(RestartGame);
        StartGame();
    }

    private void InitializeUI()
    {
        imageA.gameObject.SetActive(true);
        imageA.color = Color.white;
        imageB.gameObject.SetActive(false);
        imageF.gameObject.SetActive(false);
        panelB.SetActive(false);
        timerSlider.gameObject.SetActive(false);
        successBanner.gameObject.SetActive(false);
        successBanner.localScale = Vector3.one;
        retryButton.gameObject.SetActive(false);

        // 初始化滑动视觉效果
        if (swipeVisual != null)
        {
            swipeVisual.gameObject.SetActive(false);
            swipeVisual.localPosition = Vector3.zero;
        }

        if (swipeIndicator != null)
        {
            swipeIndicator.color = Color.white;
        }
    }

    private void StartGame()
    {
        // Stopping the previous run keeps two GameFlow coroutines from both opening the panel and
        // resetting the timer.
        if (gameFlow != null)
        {
            StopCoroutine(gameFlow);
        }

        // Cleared before the delay so input and the countdown stay off until GameFlow opens the
        // window.
        isActive = false;
        isDragging = false;
        gameFlow = StartCoroutine(GameFlow());
    }

    private IEnumerator GameFlow()
    {
        InitializeUI();

        // During this wait only imageA shows and isActive is false, so Update and the pointer
        // handlers do nothing.
        yield return new WaitForSeconds(triggerDelay);
        OnEventA.Invoke();

        // 播放物体出现音效
        PlaySoundAtCamera(ghostAppearSound);

        // 保持图片可见一段时间
        imageA.color = Color.white;
        // A white-then-clear flash of 0.1 s each, so the panel appears 0.2 s after OnEventA.
        yield return new WaitForSeconds(0.1f);
        imageA.color = Color.clear;
        yield return new WaitForSeconds(0.1f);

        imageA.gameObject.SetActive(false);
        imageB.gameObject.SetActive(true);
        panelB.SetActive(true);
        timerSlider.gameObject.SetActive(true);

        // 随机方向（如果需要特定方向）
        if (requireSpecificDirection)
        {
            // A new direction each round overrides the Inspector value of requiredDirection.
            SetRandomDirection();
        }

        // 开始QTE
        isActive = true;
        // Max and value are set together so the slider starts full; with escapeDuration 5 it reads
        // 5 of 5.
        timer = escapeDuration;
        timerSlider.maxValue = escapeDuration;
        timerSlider.value = escapeDuration;

        // 重置滑动视觉效果
        ResetSwipeVisual();
    }

    private void PlaySoundAtCamera(AudioClip clip, float volume = 1f)
    {
        // Does nothing if the clip is unassigned or no camera is tagged MainCamera.
        if (clip != null && Camera.main != null)
        {
            AudioSource.PlayClipAtPoint(clip, Camera.main.transform.position, volume);
        }
    }

    private void SetRandomDirection()
    {
        // 随机选择一个方向
        int directionCount = Enum.GetValues(typeof(SwipeDirection)).Length;
        // The integer overload excludes the upper bound, so with four members this yields 0 to 3,
        // each equally likely.
        int randomIndex = UnityEngine.Random.Range(0, directionCount);
        requiredDirection = (SwipeDirection)randomIndex;
    }

    private void Update()
    {
        if (!isActive)
        {
            return;
        }

        // 更新计时器
        timer -= Time.deltaTime;
        // Clamping hides the negative value the timer can reach on its last frame.
        timerSlider.value = Mathf.Clamp(timer, 0, escapeDuration);

        // Uses <= because deltaTime steps rarely land exactly on zero; clearing isActive first
        // makes HandleFailure run once.
        if (timer <= 0)
        {
            isActive = false;
            HandleFailure();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // The panelB check also blocks input during the delay and after the round ends, when the
        // panel is hidden.
        if (!isActive || !panelB.activeSelf)
        {
            return;
        }

        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            rectTransform, eventData.position, eventData.pressEventCamera, out startPosition);
        isDragging = true;

        // 显示滑动视觉效果
        ShowSwipeVisual(startPosition);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!isDragging || !isActive || !panelB.activeSelf)
        {
            return;
        }

        Vector2 currentPosition;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            rectTransform, eventData.position, eventData.pressEventCamera, out currentPosition);

        // Measured from the press point, not the previous frame, so the whole gesture so far is
        // judged on each drag event.
        Vector2 delta = currentPosition - startPosition;

        // 更新滑动视觉效果
        UpdateSwipeVisual(delta);

        // A correct direction succeeds at half minSwipeDistance, while a wrong one is answered
        // only at the full distance: with 150 and Right required, an 80-unit rightward drag
        // succeeds, an 80-unit upward drag does nothing yet, and at 150 upward it triggers
        // HandleWrongDirection.
        if (delta.magnitude >= minSwipeDistance * 0.5f)
        {
            if (requireSpecificDirection)
            {
                // 检查方向是否正确
                if (IsDirectionCorrect(delta))
                {
                    HandleSwipeSuccess();
                }
                // 当滑动距离足够但方向错误时，触发错误效果
                else if (delta.magnitude >= minSwipeDistance)
                {
                    HandleWrongDirection();
                }
            }
            else
            {
                // 不需要特定方向，只要滑动距离足够即可
                if (delta.magnitude >= minSwipeDistance)
                {
                    HandleSwipeSuccess();
                }
            }
        }
    }

    private bool IsDirectionCorrect(Vector2 delta)
    {
        // 标准化滑动方向
        Vector2 normalizedDelta = delta.normalized;
        Vector2 targetDirection = GetDirectionVector(requiredDirection);

        // 计算点积，确定方向是否接近期望方向
        float dotProduct = Vector2.Dot(normalizedDelta, targetDirection);

        // directionTolerance是点积的阈值，越接近1表示方向越精确
        // 例如0.3容差意味着>=0.7的点积是可接受的(1-0.3)
        return dotProduct >= (1 - directionTolerance);
    }

    private Vector2 GetDirectionVector(SwipeDirection direction)
    {
        switch (direction)
        {
            case SwipeDirection.Up:
                return Vector2.up;
            case SwipeDirection.Down:
                return Vector2.down;
            case SwipeDirection.Left:
                return Vector2.left;
            case SwipeDirection.Right:
                return Vector2.right;
            // A zero vector makes the dot product 0, which passes only when directionTolerance is
            // 1.
            default:
                return Vector2.zero;
        }
    }

    /// <summary>
    /// Releasing hides the visual and clears isDragging without touching the timer, so the player
    /// can try again while time remains.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        // 重置滑动视觉效果
        ResetSwipeVisual();
    }

    private void HandleWrongDirection()
    {
        // 视觉反馈 - 摇晃错误
        transform.DOShakePosition(0.3f, 5, 10, 90, false, true);

        // 播放方向错误音效
        PlaySoundAtCamera(directionErrorSound, 0.7f);

        // 滑动指示器短暂变红示错
        if (swipeIndicator != null)
        {
            // Targeting the sequence at this component lets RestartGame complete it together with
            // the round's other sequences.
            var seq = DOTween.Sequence().SetTarget(this);
            seq.Append(swipeIndicator.DOColor(new Color(1, 0.5f, 0.5f), 0.1f));
            seq.Append(swipeIndicator.DOColor(Color.white, 0.2f));
        }

        // 重置滑动相关变量
        ResetSwipeVisual();
        isDragging = false;
    }

    // 滑动视觉效果方法
    private void ShowSwipeVisual(Vector2 position)
    {
        // Unity's implicit bool treats both unassigned and destroyed objects as missing.
        if (!swipeVisual)
        {
            return;
        }

        swipeVisual.gameObject.SetActive(true);
        // localPosition is relative to the parent, so this lines up with the press point when
        // swipeVisual's parent is this object.
        swipeVisual.localPosition = position;
    }

    private void UpdateSwipeVisual(Vector2 delta)
    {
        if (!swipeVisual)
        {
            return;
        }

        // 根据滑动距离和方向更新视觉效果
        float distance = Mathf.Min(delta.magnitude, minSwipeDistance * 1.5f);
        Vector2 normalizedDelta = delta.normalized;

        // 更新位置 - 沿着滑动方向移动
        swipeVisual.localPosition = startPosition + normalizedDelta * distance;
    }

    // 重置滑动视觉效果
    private void ResetSwipeVisual()
    {
        // Clearing isDragging here means every caller that resets the visual also ends the current
        // drag.
        isDragging = false;

        if (swipeVisual)
        {
            swipeVisual.gameObject.SetActive(false);
            swipeVisual.localPosition = Vector3.zero;

            if (swipeIndicator != null)
            {
                swipeIndicator.color = Color.white;
            }
        }
    }

    private void HandleSwipeSuccess()
    {
        // Keeps a second call in the same round from replaying the sound and restarting the
        // banner.
        if (!isActive)
        {
            return;
        }

        // 播放滑动成功音效
        PlaySoundAtCamera(swipeSuccessSound);

        // Cleared before the animation so the countdown stops and a timeout cannot fire during the
        // banner.
        isActive = false;

        // 重置滑动视觉效果
        ResetSwipeVisual();

        panelB.SetActive(false);
        timerSlider.gameObject.SetActive(false);
        successBanner.gameObject.SetActive(true);
        // Banner grows from zero with overshoot for 0.5 s, then shakes for 0.3 s, so the events
        // below fire about 0.8 s after the swipe.
        successBanner.localScale = Vector3.zero;

        Sequence seq = DOTween.Sequence().SetTarget(this);
        seq.Append(successBanner.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack))
            .Append(successBanner.DOShakeScale(0.3f, 0.5f, 10, 90, true))
            .OnComplete(() =>
            {
                // Fires only when the sequence completes, with OnSucceed always before OnEnd.
                OnSucceed.Invoke();
                OnEnd.Invoke();
            });
    }

    private void HandleFailure()
    {
        // 播放游戏失败音效
        PlaySoundAtCamera(gameFailSound);

        isActive = false;
        panelB.SetActive(false);
        timerSlider.gameObject.SetActive(false);
        imageB.gameObject.SetActive(false);
        imageF.gameObject.SetActive(true);
        // Retry shows immediately, while OnBadEnd waits for the one-second shake to complete.
        retryButton.gameObject.SetActive(true);

        Sequence seq = DOTween.Sequence().SetTarget(this);
        seq.Append(imageF.transform.DOShakePosition(1f, 20, 30))
            .OnComplete(() => { OnBadEnd.Invoke(); });
    }

    /// <summary>
    /// Wired to retryButton in Start and public for other callers.
    /// </summary>
    public void RestartGame()
    {
        // Completes only this game's sequences, so a retry during the failure shake still fires
        // OnBadEnd and leaves imageF in place; other objects' tweens keep running.
        DOTween.Kill(this, true);
        if (gameFlow != null)
        {
            StopCoroutine(gameFlow);
        }

        InitializeUI();
        // StartGame finds gameFlow already stopped, and the new GameFlow calls InitializeUI once
        // more before its delay.
        StartGame();
    }
}
