/*
 * Runs a timing game. After initialDelay the ghost fades in, a countdown from maxTimer starts, and
 * a hand marker sweeps back and forth across a grey bar that holds a randomly placed red zone. A
 * pointer press on this object locks the hand, plays a dip-and-return tween, then tests whether
 * the hand's horizontal world extent lies inside the red zone. A hit ends the round as a success;
 * a miss flashes the background and unlocks the hand for another try; a countdown reaching zero
 * ends the round as a failure and shows the retry button. The flags isPlaying, isGameEnded and
 * isChecking gate the countdown, the movement and the clicks, and InitializeGame resets them and
 * restarts the flow for both Start and RetryGame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using TMPro;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random; // 明确引用UnityEngine的Random类

/// <summary>
/// 鬼魂抓捕小游戏 - 主游戏类
/// 游戏流程: 显示背景 → 1秒后显示鬼魂 → 10秒倒计时 → 玩家点击抓捕
/// </summary>
[RequireComponent(typeof(Image))]
public class GhostCatchingGame : MonoBehaviour, IPointerDownHandler // 实现IPointerDownHandler接口
{
    // =============== UI组件引用 ===============
    [Header("UI References")]
    public Image backgroundImage; // 背景图片
    public Image ghostImage; // 鬼魂图片（1秒后显示）
    public TMP_Text timerText; // 倒计时文本（10秒倒数）
    public GameObject stanceBarParent; // 架势条挂件的父物体
    public Image shapeGrey; // 灰色横条（架势条底部）
    public Image shapeRed; // 红色横条（架势条区域）
    public Image shapeHand; // 手型（在灰色横条上移动）
    public Image successImage; // 成功图片
    public Image failImage; // 失败图片
    public Button retryButton; // 重试按钮（失败后显示）

    // =============== 音效资源 ===============
    [Header("Audio Clips")]
    public AudioClip ghostAppearSound; // 鬼魂出现时的音效
    public AudioClip timerSound; // 倒计时音效
    public AudioClip handClickSound; // 手型点击时的音效
    public AudioClip successSound; // 成功时的音效
    public AudioClip failSound; // 失败时的音效
    public AudioClip errorSound; // 击中失败时的音效

    // =============== 游戏设置参数 ===============
    [Header("Game Settings")]
    public float initialDelay = 1f; // 背景显示后的延迟时间（鬼魂出现时间）
    public float maxTimer = 10f; // 最大倒计时时间（10秒）
    public float handSpeed = 200f; // 手型移动速度（单位/秒）
    /// <summary>
    /// A fraction of the grey bar's width; with a grey bar 400 wide, 0.3 gives a red zone 120 wide.
    /// </summary>
    [Range(0.1f, 0.9f)] public float redZoneSize = 0.3f; // 红色区域大小（约占灰色横条宽度的比例）
    [Range(0f, 1f)] public float soundVolume = 1f; // 音效音量

    [Header("Feedback Settings")]
    public float handShakeDuration = 0.3f; // 手型下移回弹动画时长
    public float shakeDistance = 15f; // 手型下移抖动距离
    public float flashDuration = 0.3f; // 背景闪烁效果时长
    public Color successColor = Color.green; // 成功时背景闪烁颜色
    public Color failColor = Color.red; // 失败时背景闪烁颜色
    public float hitEffectDuration = 0.5f; // 击中效果总时长

    // =============== 事件回调 ===============
    [Header("Events")]
    public UnityEvent onGameSuccess; // 游戏成功时触发

    // =============== 内部变量 ===============
    private float currentTimer; // 当前倒计时剩余时间
    private bool isPlaying = false; // 游戏是否正在进行
    private bool timerRunning = false; // 倒计时是否运行
    private bool isGameEnded = false; // 游戏是否结束
    /// <summary>
    /// Set on a click and cleared only after a miss, so the hand stays still and further presses
    /// are ignored while the dip tween plays.
    /// </summary>
    private bool isChecking = false; // 是否正在进行击中检查
    /// <summary>
    /// Flipped only at the grey bar's edges in MoveShapeHand, and reset to rightward by
    /// InitializeGame.
    /// </summary>
    private int moveDirection = 1; // 移动方向（1为右，-1为左）
    private AudioSource timerAudioSource; // 倒计时音频源
    /// <summary>
    /// Re-read on every InitializeGame, so after a retry it holds wherever the hand was at that
    /// moment, not its first scene position.
    /// </summary>
    private Vector2 handOriginalPosition; // 手型初始位置（用于动画）
    /// <summary>
    /// Read just after the background is forced to white, so each flash returns to white.
    /// </summary>
    private Color originalBackgroundColor; // 背景初始颜色（用于闪烁效果）

    void Start()
    {
        InitializeGame();
    }

    /// <summary>
    /// 初始化游戏状态
    /// </summary>
    void InitializeGame()
    {
        // 初始化状态
        isPlaying = false;
        timerRunning = false;
        isGameEnded = false;
        isChecking = false;
        moveDirection = 1;

        // UI初始化
        ghostImage.gameObject.SetActive(false);
        timerText.gameObject.SetActive(false);
        successImage.gameObject.SetActive(false);
        failImage.gameObject.SetActive(false);
        retryButton.gameObject.SetActive(false);

        // 确保架势条父物体被隐藏
        if (stanceBarParent != null)
        {
            stanceBarParent.SetActive(false);
        }
        else
        {
            // 如果没有父物体，则单独隐藏各个元素
            shapeGrey.gameObject.SetActive(false);
            shapeRed.gameObject.SetActive(false);
            shapeHand.gameObject.SetActive(false);
        }

        // 设置初始颜色（准备闪烁效果）
        backgroundImage.color = Color.white;
        // Alpha starts at 0 so the fade in GameStartRoutine goes from invisible to opaque.
        ghostImage.color = new Color(1f, 1f, 1f, 0f);
        
        // 记录初始位置
        handOriginalPosition = shapeHand.rectTransform.anchoredPosition;
        originalBackgroundColor = backgroundImage.color;

        // Starting the flow here means Start and RetryGame both go through the same
        // reset-then-play path.
        StartCoroutine(GameStartRoutine());
    }

    /// <summary>
    /// 游戏初始流程
    /// </summary>
    IEnumerator GameStartRoutine()
    {
        // 1. 显示背景图片
        backgroundImage.gameObject.SetActive(true);
        
        // 2. 等待initialDelay秒（此时仍显示背景图片）
        yield return new WaitForSeconds(initialDelay);

        // 3. 显示鬼魂图片
        ghostImage.gameObject.SetActive(true);
        ghostImage.DOFade(1f, 0.2f).SetEase(Ease.OutQuad);
        // A 0.3 scale punch over 0.4 seconds with 7 vibrations and elasticity 0.5, running
        // alongside the 0.2 second fade.
        ghostImage.rectTransform.DOPunchScale(Vector3.one * 0.3f, 0.4f, 7, 0.5f);

        PlaySound(ghostAppearSound);

        // 4. 启动倒计时和架势条游戏
        StartTimer();
        // SetupStanceBar sets isPlaying last, so Update starts counting down and moving the hand
        // only once the bar is laid out.
        SetupStanceBar();
    }

    /// <summary>
    /// 启动倒计时
    /// </summary>
    void StartTimer()
    {
        currentTimer = maxTimer;
        timerText.gameObject.SetActive(true);
        // The format pads to two digits: 10 shows as "10" and 5 as "05".
        timerText.text = currentTimer.ToString("00");
        StartCoroutine(PlayTimerSound());
        timerRunning = true;
    }

    /// <summary>
    /// 倒计时音效协程
    /// </summary>
    IEnumerator PlayTimerSound()
    {
        if (timerSound != null)
        {
            // 创建一个新的AudioSource来播放倒计时音效
            timerAudioSource = gameObject.AddComponent<AudioSource>();
            // The source is added to this GameObject and set to loop the clip.
            timerAudioSource.clip = timerSound;
            timerAudioSource.volume = soundVolume;
            timerAudioSource.loop = true;
            timerAudioSource.Play();
        }

        while (timerRunning && currentTimer > 0)
        {
            yield return null;
        }

        // 停止音效
        if (timerAudioSource != null)
        {
            timerAudioSource.Stop();
            Destroy(timerAudioSource);
        }
    }

    /// <summary>
    /// 配置架势条（灰条、红区、手型）
    /// </summary>
    void SetupStanceBar()
    {
        if (stanceBarParent != null)
        {
            stanceBarParent.SetActive(true);
        }
        else
        {
            // 如果没有父物体，则单独显示各个元素
            shapeGrey.gameObject.SetActive(true);
            shapeRed.gameObject.SetActive(true);
            shapeHand.gameObject.SetActive(true);
        }

        // 根据灰色横条大小设置红区宽度（红条宽度为灰条宽度的指定比例）
        float greyWidth = shapeGrey.rectTransform.rect.width;
        float redWidth = greyWidth * redZoneSize;
        shapeRed.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, redWidth);

        // 随机设置红区起始位置（确保区域完全在灰条内）
        float halfZone = (greyWidth - redWidth) / 2f;
        // The float overload of Random.Range can return either end of the range.
        float randomRedX = Random.Range(-halfZone, halfZone);
        shapeRed.rectTransform.anchoredPosition = new Vector2(randomRedX, shapeRed.rectTransform.anchoredPosition.y);

        // 重置手型位置
        shapeHand.rectTransform.anchoredPosition = handOriginalPosition;

        // Set after the bar is configured so the first moving frame sees the final red zone and
        // hand position.
        isPlaying = true;
    }

    /// <summary>
    /// 游戏核心循环（倒计时更新+手型移动）
    /// </summary>
    void Update()
    {
        if (!isPlaying || isGameEnded) return;

        // 更新倒计时
        if (timerRunning)
        {
            currentTimer -= Time.deltaTime;
            // Ceiling keeps "10" on screen through the first second and shows "01" during the last
            // one; Max stops negative values from showing.
            timerText.text = Mathf.Max(0, Mathf.CeilToInt(currentTimer)).ToString("00");

            // 倒计时结束 = 失败
            if (currentTimer <= 0)
            {
                timerRunning = false;
                GameFail();
                // Returning skips hand movement on the frame the round fails.
                return;
            }
        }

        // 移动手型
        MoveShapeHand();
    }

    /// <summary>
    /// 移动手型（在灰色横条内左右循环）
    /// </summary>
    void MoveShapeHand()
    {
        if (!isPlaying || isGameEnded || isChecking) return;

        Vector2 pos = shapeHand.rectTransform.anchoredPosition;
        
        // 计算基于方向和速度的移动量
        float moveAmount = moveDirection * handSpeed * Time.deltaTime;
        // With a speed of 200 units per second, crossing a 400-wide bar takes 2 seconds each way.
        pos.x += moveAmount;

        // 检查并限制边界
        float minX = shapeGrey.rectTransform.rect.xMin; // 灰条左侧边界（本地空间）
        // These bounds are relative to the grey bar's pivot but are compared with the hand's
        // anchoredPosition, so the two line up when the hand's anchor sits at the grey bar's
        // pivot.
        float maxX = shapeGrey.rectTransform.rect.xMax; // 灰条右侧边界（本地空间）

        // 左右循环（更精确的边界控制）
        if (pos.x >= maxX)
        {
            // Clamping at the edge and reversing in the same frame keeps the hand inside the
            // bounds even when a large frame step overshoots.
            pos.x = maxX; // 确保不会超出边界
            moveDirection = -1; // 反向
        }
        else if (pos.x <= minX)
        {
            pos.x = minX; // 确保不会超出边界
            moveDirection = 1; // 正向
        }

        shapeHand.rectTransform.anchoredPosition = pos;
    }

    /// <summary>
    /// 处理玩家点击事件 - 兼容UI点击和屏幕空间点击
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        // Presses before the bar is set up, after the round ends, or during a check are ignored.
        if (isPlaying && !isGameEnded && !isChecking)
        {
            HandlePlayerClick();
        }
    }

    /// <summary>
    /// 处理玩家点击逻辑
    /// </summary>
    void HandlePlayerClick()
    {
        // Set before the tween starts so MoveShapeHand stops at once and the hand dips from where
        // it was pressed.
        isChecking = true;
        PlaySound(handClickSound);
        ShakeHand();
    }

    /// <summary>
    /// 手型抖动动画（下移后回弹）
    /// </summary>
    void ShakeHand()
    {
        // Captured at the press, so the hand returns to the exact spot it stopped at; the dip
        // takes twice handShakeDuration, 0.6 seconds by default.
        Vector2 originalPos = shapeHand.rectTransform.anchoredPosition;
        Vector2 downPos = originalPos + Vector2.down * shakeDistance; // 向下移动指定距离
        
        // 创建下移回弹动画序列 (targeted at this game, so retry and destroy can end it)
        Sequence shakeSequence = DOTween.Sequence().SetTarget(this);
        shakeSequence
            .Append(shapeHand.rectTransform.DOAnchorPos(downPos, handShakeDuration)) // 先下移
            .Append(shapeHand.rectTransform.DOAnchorPos(originalPos, handShakeDuration)) // 再回到原位
            .OnComplete(() => {
                // The test runs only after the hand is back in place, and the countdown keeps
                // running while the tween plays.
                CheckHandPosition();
            });
    }

    /// <summary>
    /// 检查手型是否完全在红色区域内
    /// </summary>
    void CheckHandPosition()
    {
        // 倒计时已结束则不再判定
        if (isGameEnded) return;

        // 获取手型和红区的世界坐标边界
        Vector3[] handCorners = new Vector3[4];
        // GetWorldCorners fills the corners as bottom-left, top-left, top-right, bottom-right, so
        // index 0 gives the left edge and index 3 the right.
        shapeHand.rectTransform.GetWorldCorners(handCorners);
        float handLeft = handCorners[0].x;
        float handRight = handCorners[3].x;

        Vector3[] redCorners = new Vector3[4];
        shapeRed.rectTransform.GetWorldCorners(redCorners);
        float redLeft = redCorners[0].x;
        float redRight = redCorners[3].x;

        // 判断手型是否完全在红区内
        if (handLeft >= redLeft && handRight <= redRight)
        {
            // 成功
            PlayHitEffect(true);
            // The success effects and sound start before GameSuccess sets isGameEnded, which stops
            // any further checks.
            GameSuccess();
        }
        else
        {
            // 失败（击中失败）
            PlayHitEffect(false);
            // Clearing the flag lets the hand move again and accepts another press, while the
            // countdown continues unchanged.
            isChecking = false; // 允许重试（如果游戏没结束）
        }
    }

    /// <summary>
    /// 击中反馈效果（背景闪烁+震动）
    /// </summary>
    void PlayHitEffect(bool isSuccess)
    {
        if (isSuccess)
        {
            // 成功效果：绿色背景闪烁 + 屏幕震动
            FlashBackground(successColor);
            // These shake arguments are duration, strength, vibrato, randomness and snapping;
            // camera tweens carry no target of this object, so DOTween.Kill(this) leaves them
            // running.
            Camera.main.DOShakePosition(0.3f, 0.5f, 10, 90, true);
            PlaySound(successSound);
        }
        else
        {
            // 失败效果：红色背景闪烁 + 屏幕震动
            FlashBackground(failColor);
            Camera.main.DOShakePosition(0.4f, 0.7f, 15, 90, true);
            PlaySound(errorSound);
        }
    }

    /// <summary>
    /// 背景闪烁效果
    /// </summary>
    void FlashBackground(Color flashColor)
    {
        // Targeted at this object so RetryGame and OnDestroy can end it; each half takes
        // flashDuration / 2, which is 0.15 seconds at the default 0.3.
        Sequence flashSequence = DOTween.Sequence().SetTarget(this);
        
        // 闪烁动画：原始背景色 → 目标颜色 → 原始背景色
        flashSequence
            .Append(backgroundImage.DOColor(flashColor, flashDuration / 2f))
            .Append(backgroundImage.DOColor(originalBackgroundColor, flashDuration / 2f));
    }

    /// <summary>
    /// 游戏成功处理
    /// </summary>
    void GameSuccess()
    {
        isPlaying = false;
        timerRunning = false;
        // Setting isGameEnded also makes any pending CheckHandPosition return without judging.
        isGameEnded = true;

        // 停止倒计时音效
        if (timerAudioSource != null)
        {
            timerAudioSource.Stop();
            Destroy(timerAudioSource);
        }

        // 显示成功结果
        successImage.gameObject.SetActive(true);
        successImage.rectTransform.DOPunchScale(Vector3.one * 0.3f, 0.3f, 5, 0.5f);

        onGameSuccess.Invoke();
    }

    /// <summary>
    /// 游戏失败处理
    /// </summary>
    void GameFail()
    {
        isPlaying = false;
        timerRunning = false;
        // Setting isGameEnded stops Update, the movement and presses until InitializeGame clears
        // it.
        isGameEnded = true;

        // 停止倒计时音效
        if (timerAudioSource != null)
        {
            timerAudioSource.Stop();
            Destroy(timerAudioSource);
        }

        // 显示失败结果
        failImage.gameObject.SetActive(true);
        failImage.rectTransform.DOPunchScale(Vector3.one * 0.3f, 0.4f, 7, 0.5f);

        PlaySound(failSound);

        // 显示重试按钮
        retryButton.gameObject.SetActive(true);
        retryButton.transform.localScale = Vector3.zero;
        // The button pops in from zero scale, and Ease.OutBack overshoots slightly before settling
        // at 1.
        retryButton.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);

        // Clearing first keeps exactly one RetryGame listener, however many times the round fails.
        retryButton.onClick.RemoveAllListeners();
        retryButton.onClick.AddListener(RetryGame);
    }

    /// <summary>
    /// 重试游戏
    /// </summary>
    public void RetryGame()
    {
        // Ends only this game's sequences, not other objects' tweens; completing them puts the hand
        // and background back at rest (the hand's check then sees the game has ended).
        DOTween.Kill(this, true);
        // Stops GameStartRoutine and PlayTimerSound if they are still waiting, so a retry cannot
        // reveal a ghost from the previous round.
        StopAllCoroutines();

        // 停止计时音效
        if (timerAudioSource != null)
        {
            Destroy(timerAudioSource);
        }

        // 重置游戏状态
        InitializeGame();
    }

    /// <summary>
    /// 播放指定音效
    /// </summary>
    void PlaySound(AudioClip clip)
    {
        if (clip != null)
        {
            // Falls back to the world origin when there is no main camera.
            Vector3 position = Camera.main != null ? Camera.main.transform.position : Vector3.zero;
            AudioSource.PlayClipAtPoint(clip, position, soundVolume);
        }
    }

    void OnDestroy()
    {
        // Kills only the sequences targeted at this object, without completing them.
        DOTween.Kill(this);
        if (timerAudioSource != null)
        {
            Destroy(timerAudioSource);
        }
    }
}
