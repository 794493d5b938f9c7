using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

/// <summary>
/// 幽灵游戏玩法A的主控制类
/// 实现游戏流程：触发 -> 幽灵出现 -> 玩家逃脱 -> 结局
/// </summary>
public class GhostGame_A : MonoBehaviour
{
    [Header("Base Settings")]
    public float triggerDelay = 3f;

    public float escapeDuration = 5f;

    [Header("UI Elements")]
    public Image imageA;

    public Image imageB;

    public Image imageF;

    public Slider timerSlider;

    public GameObject panelB;

    public Button escapeButton;

    public RectTransform successBanner;

    public Button retryButton;

    [Header("Events")]
    public UnityEvent OnEventA;

    public UnityEvent OnSucceed;

    public UnityEvent OnBadEnd;

    public UnityEvent OnEnd;

    // 当前游戏状态
    bool isActive;
    float timer;

    /// <summary>
    /// 游戏启动时调用
    /// </summary>
    void Start()
    {
        // 初始化UI
        InitializeUI();

        // 绑定按钮事件
        escapeButton.onClick.AddListener(HandleSuccess);
        retryButton.onClick.AddListener(RestartGame);

        // 开始游戏流程
        StartCoroutine(GameFlow());
    }

    /// <summary>
    /// 重置UI状态，初始时隐藏大多数元素
    /// </summary>
    void InitializeUI()
    {
        imageA.gameObject.SetActive(true);
        imageB.gameObject.SetActive(false);
        imageF.gameObject.SetActive(false);
        panelB.SetActive(false);
        timerSlider.gameObject.SetActive(false);
        successBanner.gameObject.SetActive(false);
        retryButton.gameObject.SetActive(false);
        retryButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// 游戏流程协程
    /// 包含：延迟 -> 显示幽灵A -> 闪烁幽灵A -> 切换到幽灵B -> 启动逃脱计时器
    /// </summary>
    IEnumerator GameFlow()
    {
        // 等待初始延迟
        yield return new WaitForSeconds(triggerDelay);

        // 调用事件A
        OnEventA.Invoke();

        // 播放音效
        SoundManager.instance.PlaySound("Music/SE/sound_Showlaugh", 1f);
        // 通过将颜色设为白色来显示图片
        imageA.color = Color.white;

        // 等待短暂停顿
        yield return new WaitForSeconds(0.1f);

        // 恢复到初始状态
        imageA.color = Color.clear;

        // 切换到下一阶段
        imageA.gameObject.SetActive(false);
        imageB.gameObject.SetActive(true);
        panelB.SetActive(true);
        timerSlider.gameObject.SetActive(true);

        // 开始计时器
        isActive = true;
        // Both the timer and the slider's maximum are reset from escapeDuration on every run, so a
        // changed duration takes effect on the next attempt.
        timer = escapeDuration;
        timerSlider.maxValue = escapeDuration;
        timerSlider.value = escapeDuration;
    }

    /// <summary>
    /// 每帧更新，处理计时器逻辑
    /// </summary>
    void Update()
    {
        // Update does nothing until GameFlow has revealed the escape phase, and nothing again
        // after success or failure.
        if (!isActive) return;

        // 减少计时器
        timer -= Time.deltaTime;

        // 更新滑块（限制在0-最大值范围内）
        timerSlider.value = Mathf.Clamp(timer, 0, escapeDuration);

        // 时间用完，玩家失败
        if (timer <= 0)
        {
            // Cleared before HandleFailure so the failure sequence starts only once, even though
            // Update keeps running.
            isActive = false;
            // The slider is already clamped to 0 here, since timer may dip slightly below zero on
            // the last frame.
            HandleFailure();
        }
    }

    /// <summary>
    /// 玩家逃脱成功的处理流程
    /// </summary>
    public void HandleSuccess()
    {
        // 停止计时器和隐藏相关UI
        isActive = false;
        panelB.SetActive(false);
        timerSlider.gameObject.SetActive(false);

        // 显示逃脱成功横幅
        successBanner.gameObject.SetActive(true);
        // The banner starts at zero scale so that the OutBack ease grows it in, overshoots, and
        // then the shake plays around full size.
        successBanner.localScale = Vector3.zero;
        Sequence sequence = DOTween.Sequence().SetTarget(this);
        sequence.Append(successBanner.DOScale(Vector3.one, duration: 0.5f)
                .SetEase(Ease.OutBack))
        .Append(successBanner.DOShakeScale(duration: 0.3f, strength: 0.5f, vibrato: 10, randomness: 90, fadeOut: true));
        // 添加动画完成回调，调用成功事件
        sequence.OnComplete(() =>
        {
            // OnSucceed and OnEnd fire only after the 0.8 s sequence (0.5 s scale plus 0.3 s
            // shake) completes; a RestartGame before then completes it at once.
            OnSucceed.Invoke();
            OnEnd.Invoke();
        });
    }

    /// <summary>
    /// 玩家逃脱失败的处理流程
    /// </summary>
    void HandleFailure()
    {
        // 隐藏游戏元素
        panelB.SetActive(false);
        timerSlider.gameObject.SetActive(false);
        imageB.gameObject.SetActive(false);

        // 显示失败图片并闪烁
        imageF.gameObject.SetActive(true);
        retryButton.gameObject.SetActive(true);
        SoundManager.instance.PlaySound("Music/SE/sound_kickattack", 1f);
        Sequence failSequence = DOTween.Sequence().SetTarget(this);
        // One loop is 0.6 s (red 0.3 s, back to white 0.3 s); three loops make OnBadEnd fire about
        // 1.8 s after the timeout.
        failSequence.Append(imageF.DOColor(Color.red, 0.3f))
                .Append(imageF.DOColor(Color.white, 0.3f))
                .SetLoops(3)
                .OnComplete(() =>
                {
                    // 调用失败事件
                    OnBadEnd.Invoke();
                });
        // 显示重置按钮
        retryButton.gameObject.SetActive(true);
        retryButton.interactable = true;

    }

    /// <summary>
    /// 重启游戏，恢复到初始状态
    /// </summary>
    public void RestartGame()
    {
        // 停止所有协程和动画
        StopAllCoroutines();
        // Completes only this game's sequences (so OnBadEnd still fires on a quick retry); other
        // objects' tweens keep running.
        DOTween.Kill(this, true);

        // 重置UI
        InitializeUI();

        // 重新开始游戏流程
        StartCoroutine(GameFlow());
        //停止所以协程
        StopAllCoroutines();
        DOTween.Kill(this, true);

        //初始化
        // imageA goes back to clear, its state before GameFlow flashes it white.
        imageA.color = Color.clear;
        imageA.gameObject.SetActive(true);
        imageB.gameObject.SetActive(false);
        imageF.gameObject.SetActive(false);
        panelB.SetActive(false);
        timerSlider.gameObject.SetActive(false);
        successBanner.gameObject.SetActive(false);
        retryButton.gameObject.SetActive(false);
        isActive = false;
        // isActive is false here, so Update stays idle until the restarted GameFlow finishes its
        // triggerDelay and flash.
        timer = escapeDuration;
        StartCoroutine(GameFlow());


    }
}
