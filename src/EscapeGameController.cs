/*
 * Runs a reaction round. A coroutine plays an optional countdown clip, waits countdownBeforeScare
 * seconds, then shows the scare image, the timer slider and the pulsing escape button, and sets
 * gameActive. While gameActive is set, Update drains currentTime into the slider: reaching zero
 * ends the round as a failure, and an escape click ends it as a success. Both paths go through
 * GameOver, which clears gameActive first, stops the pulse, hides the play widgets and shows the
 * result. Only the failure result shows the retry button, whose handler hides everything, stops
 * the fail image's tweens and reruns the same coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

/// <summary>
/// 逃离游戏控制器 - 主要管理游戏流程和状态
/// 游戏流程:2秒倒计时 -> 显示惊吓图片和音效 -> 5秒内按逃跑按钮
/// 逃跑按钮有持续发光动画效果
/// </summary>
public class EscapeGameController : MonoBehaviour
{
    // =============== UI组件引用 ===============
    [Header("UI References")]
    public Image backgroundImage; // 背景图片
    public Image scareImage; // 惊吓图片
    public Slider timerSlider; // 5秒倒计时条
    public Button escapeButton; // 逃跑按钮（带发光效果）
    public Image successImage; // 成功图片
    public Image failImage; // 失败图片（一直到下班）
    public Button retryButton; // 重试按钮

    // =============== 音效资源 ===============
    [Header("Audio Clips")]
    public AudioClip countdownSound; // 初始倒计时2秒的音效
    public AudioClip scareSound; // 惊吓时的音效
    public AudioClip successSound; // 胜利音效
    public AudioClip failSound; // 失败音效

    // =============== 游戏设置参数 ===============
    [Header("Game Settings")]
    public float countdownBeforeScare = 2f; // 开始前的倒计时时间（秒）
    /// <summary>
    /// Becomes both the slider's maxValue and the starting currentTime, so the bar drains from full
    /// to empty; at 60 frames per second, 5 seconds lasts about 300 frames.
    /// </summary>
    public float gameDuration = 5f; // 游戏持续时间（秒）
    public float buttonPulseDuration = 0.5f; // 按钮发光动画时长（秒）
    public float scareEffectDuration = 0.5f; // 惊吓效果动画时长（秒）
    public float scareShakeStrength = 10f; // 惊吓摇晃强度
    public int scareShakeVibrato = 20; // 惊吓摇晃震动次数
    public float failEffectDuration = 0.8f; // 失败效果动画时长（秒）
    public float failShakeStrength = 15f; // 失败摇晃强度（更强烈）
    public int failShakeVibrato = 25; // 失败摇晃震动次数
    [Range(0f, 1f)] public float soundVolume = 0.8f; // 音效音量

    // =============== 事件回调 ===============
    [Header("Events")]
    public UnityEvent onGameSuccess; // 游戏成功时触发
    public UnityEvent onGameFail; // 游戏失败时触发
    public UnityEvent onGameStart; // 游戏开始时触发

    // =============== 内部变量 ===============
    private bool gameActive = false; // 游戏是否正在进行
    private float currentTime; // 当前剩余时间
    private Tween buttonPulseTween; // 按钮发光动画实例
    /// <summary>
    /// Points at a source on a temporary object that is scheduled to destroy itself after the clip;
    /// once Unity destroys it, the reference compares equal to null, which the check in
    /// StopCountdownSound handles.
    /// </summary>
    private AudioSource countdownAudioSource; // 倒计时音频源

    private void Start()
    {
        // Hides every round widget before the listeners and the routine start, so the first frames
        // show only the background.
        ResetGameState();
        escapeButton.onClick.AddListener(OnEscapeButtonClicked);
        retryButton.onClick.AddListener(OnRetryButtonClicked);
        StartCoroutine(StartGameRoutine());
    }

    /// <summary>
    /// 重置游戏状态
    /// </summary>
    void ResetGameState()
    {
        scareImage.gameObject.SetActive(false);
        timerSlider.gameObject.SetActive(false);
        escapeButton.gameObject.SetActive(false);
        successImage.gameObject.SetActive(false);
        failImage.gameObject.SetActive(false);
        retryButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// 协程：控制游戏流程的开始部分
    /// </summary>
    System.Collections.IEnumerator StartGameRoutine()
    {
        // 触发游戏开始事件
        onGameStart?.Invoke();

        // 播放倒计时音效
        if (countdownSound != null && Camera.main != null)
        {
            // A dedicated object is built instead of calling PlaySound so that this clip can be
            // stopped early through countdownAudioSource.
            GameObject audioObj = new GameObject("TempAudio");
            audioObj.transform.position = Camera.main.transform.position;
            countdownAudioSource = audioObj.AddComponent<AudioSource>();
            countdownAudioSource.clip = countdownSound;
            countdownAudioSource.volume = soundVolume;
            // A fully 3D source placed at the main camera's position.
            countdownAudioSource.spatialBlend = 1f;
            countdownAudioSource.Play();
            // The delayed Destroy removes the object when the clip ends, unless StopCountdownSound
            // removed it first.
            Destroy(audioObj, countdownSound.length);
        }

        // 等待2秒倒计时
        yield return new WaitForSeconds(countdownBeforeScare);

        // 显示惊吓图片
        scareImage.gameObject.SetActive(true);
        // 显示计时条图片
        timerSlider.gameObject.SetActive(true);
        // 显示逃跑按钮
        escapeButton.gameObject.SetActive(true);

        // 播放惊吓音效
        PlaySound(scareSound);
        // 惊吓图片动画
        ScareImageEffect();
        // 启动按钮发光动画
        StartButtonPulseEffect();

        // 开始游戏倒计时逻辑
        gameActive = true;
        // These run in the same frame that gameActive turns true, so the first active Update
        // already starts from the full duration.
        currentTime = gameDuration;
        timerSlider.maxValue = gameDuration;
        timerSlider.value = currentTime;
    }

    /// <summary>
    /// 播放指定音效
    /// </summary>
    void PlaySound(AudioClip clip)
    {
        if (clip != null && Camera.main != null)
        {
            // PlayClipAtPoint creates its own short-lived source, so clips played here cannot be
            // stopped by this class.
            AudioSource.PlayClipAtPoint(clip, Camera.main.transform.position, soundVolume);
        }
    }

    /// <summary>
    /// 停止倒计时音效
    /// </summary>
    void StopCountdownSound()
    {
        // A source whose clip has already finished is left alone here; its scheduled Destroy
        // removes it.
        if (countdownAudioSource != null && countdownAudioSource.isPlaying)
        {
            countdownAudioSource.Stop();
            Destroy(countdownAudioSource.gameObject);
        }
    }

    /// <summary>
    /// 惊吓图片动画效果（震动、闪烁）
    /// </summary>
    void ScareImageEffect()
    {
        // 重置图片位置
        scareImage.transform.localPosition = Vector3.zero;
        // 重置透明度
        scareImage.color = Color.white;
        
        // 摇晃动画
        scareImage.transform.DOShakePosition(
            scareEffectDuration,
            scareShakeStrength,
            scareShakeVibrato
        );

        // 闪烁效果
        scareImage.color = Color.red;
        // Both colour writes land in the same frame, so the image starts red and tweens back to
        // white with Ease.Flash over scareEffectDuration, while the shake runs alongside.
        scareImage.DOColor(Color.white, scareEffectDuration).SetEase(Ease.Flash);
    }

    /// <summary>
    /// 失败图片动画效果（更明显的震动和闪烁）
    /// </summary>
    void FailImageEffect()
    {
        // 重置图片位置
        failImage.transform.localPosition = Vector3.zero;
        // 重置透明度
        failImage.color = Color.white;
        
        // 更强烈的摇晃动画
        failImage.transform.DOShakePosition(
            failEffectDuration,
            failShakeStrength,
            failShakeVibrato
        );

        // 更明显的闪烁效果
        failImage.color = Color.red;
        // Same red-to-white flash as the scare image, but with the longer failure duration and a
        // stronger shake.
        failImage.DOColor(Color.white, failEffectDuration).SetEase(Ease.Flash);
    }

    /// <summary>
    /// 启动逃跑按钮的无限发光动画
    /// </summary>
    void StartButtonPulseEffect()
    {
        // Needs an Image on the escape button's own GameObject; the pulse fades that Image's alpha
        // between 1 and 0.3.
        Image buttonImage = escapeButton.GetComponent<Image>();
        // GameOver kills the pulse mid-fade, so each round starts it again from opaque.
        buttonImage.color = new Color(buttonImage.color.r, buttonImage.color.g, buttonImage.color.b, 1f);
        
        // 创建按钮发光动画（透明度循环变化）
        buttonPulseTween = buttonImage.DOFade(0.3f, buttonPulseDuration)
            .SetLoops(-1, LoopType.Yoyo) // -1表示无限循环，Yoyo表示往返动画
            .SetEase(Ease.InOutSine); // 使用正弦缓动，让动画更平滑
    }

    /// <summary>
    /// 游戏帧更新 - 递减倒计时
    /// </summary>
    void Update()
    {
        if (!gameActive) return;

        currentTime -= Time.deltaTime;
        // Slider clamps its value to its range, so a slightly negative currentTime on the last
        // frame shows as an empty bar.
        timerSlider.value = currentTime;

        if (currentTime <= 0)
        {
            // GameOver clears gameActive, so later frames stop at the guard and the failure fires
            // only once.
            GameOver(false);
        }
    }

    /// <summary>
    /// 逃跑按钮点击回调
    /// </summary>
    void OnEscapeButtonClicked()
    {
        // Clicks arriving while gameActive is false do nothing.
        if (gameActive)
        {
            // The countdown clip is stopped only on this path; a timeout leaves it to its own
            // scheduled Destroy.
            StopCountdownSound();
            GameOver(true);
        }
    }

    /// <summary>
    /// 重试按钮点击回调
    /// </summary>
    void OnRetryButtonClicked()
    {
        StopCountdownSound();
        ResetGameState();
        // Kills the fail image's effect, the only one still running after a timeout, and no other
        // object's tweens.
        failImage.DOKill();
        failImage.transform.DOKill();
        // Listeners were added once in Start, so restarting the routine needs no new
        // subscriptions.
        StartCoroutine(StartGameRoutine());
    }

    /// <summary>
    /// 游戏结束处理
    /// </summary>
    void GameOver(bool success)
    {
        // Cleared first so that neither Update nor the click handler can start a second GameOver.
        gameActive = false;
        buttonPulseTween?.Kill(); // 停止按钮动画

        // 隐藏游戏中组件
        scareImage.gameObject.SetActive(false);
        timerSlider.gameObject.SetActive(false);
        escapeButton.gameObject.SetActive(false);

        // 显示结果
        if (success)
        {
            // Success shows no retry button; starting another round from here needs StartGame.
            successImage.gameObject.SetActive(true);
            PlaySound(successSound);
            onGameSuccess?.Invoke();
        }
        else
        {
            failImage.gameObject.SetActive(true);
            retryButton.gameObject.SetActive(true);
            PlaySound(failSound);
            // Runs after the fail image is activated, and it resets the image's position and
            // colour before shaking it.
            FailImageEffect(); // 失败图片动画效果
            onGameFail?.Invoke();
        }
    }

    /// <summary>
    /// 销毁时清理资源和事件监听
    /// </summary>
    void OnDestroy()
    {
        StopCountdownSound();
        buttonPulseTween?.Kill();
        // Removes the listeners added in code, including the two added in Start.
        escapeButton.onClick.RemoveAllListeners();
        retryButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// 公共接口：重新开始游戏（可用于其他脚本调用）
    /// </summary>
    public void StartGame()
    {
        // Resets visibility and reruns the routine, but without the sound stop and tween kills
        // that the retry handler performs.
        ResetGameState();
        StartCoroutine(StartGameRoutine());
    }
}
