/*
 * Makes a UI element bob up and down around the anchored position it had at Start, using one
 * endless DOTween sequence. Start records that position and builds the sequence. OnDisable pauses
 * it, OnEnable moves the element back and restarts it, and OnDestroy kills it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening; // 必须引入DOTween命名空间

/// <summary>
/// UGUI物体上下漂浮脚本
/// 控制物体在Y轴方向平滑循环上下移动，模拟漂浮效果
/// </summary>
// 确保物体上挂载了RectTransform组件（UGUI物体必须挂载，否则会自动添加）
[RequireComponent(typeof(RectTransform))]
public class FloatingObject : MonoBehaviour
{
    [Header("漂浮设置")]
    [SerializeField] private float floatHeight = 20f; // 上下漂浮的最大高度（像素）
    [SerializeField] private float floatDuration = 2f; // 单次上下移动的时长（秒）
    [SerializeField] private Ease floatEase = Ease.InOutSine; // 漂浮动画缓动类型（正弦曲线更自然）

    private Vector2 originalPosition; // 物体的初始位置（用于计算漂浮范围）
    private RectTransform rectTransform; // UGUI的核心组件，管理物体位置
    /// <summary>
    /// The legs go up to y+floatHeight, then down to y-floatHeight, and Yoyo replays them in
    /// reverse; from y 0 with a height of 20, the path is 0, 20, -20, 20, 0, 20, and so on, each
    /// leg lasting floatDuration.
    /// </summary>
    private Sequence floatSequence; // DOTween序列，用于控制无限循环的漂浮动画

    private void Start()
    {
        // 初始化核心数据
        rectTransform = GetComponent<RectTransform>(); // 获取RectTransform
        originalPosition = rectTransform.anchoredPosition; // 记录初始位置（确保漂浮围绕初始位置进行）

        // 启动无限循环的漂浮动画
        SetupFloatingAnimation();
    }

    /// <summary>
    /// 配置并启动DOTween动画
    /// </summary>
    private void SetupFloatingAnimation()
    {
        // 创建漂浮动画序列（确保循环流畅，无中断）
        floatSequence = DOTween.Sequence()
            .Append(rectTransform.DOAnchorPosY(originalPosition.y + floatHeight, floatDuration).SetEase(floatEase)) // 第一步：向上移动floatHeight像素
            .Append(rectTransform.DOAnchorPosY(originalPosition.y - floatHeight, floatDuration).SetEase(floatEase)) // 第二步：向下移动floatHeight像素（回到超过初始位置的下方，形成循环）
            .SetLoops(-1, LoopType.Yoyo) // 核心：-1表示无限循环，Yoyo表示往返循环（如果改成Restart会变成从头再来，无上下动画）
            .SetAutoKill(false); // 禁用自动销毁（物体未被销毁时，动画一直循环）

        // 播放动画
        floatSequence.Play();
    }

    // 可选：物体激活时自动播放动画（防止物体被禁用后动画停止）
    private void OnEnable()
    {
        // On the first enable this runs before Start, so the sequence is still null and Start
        // launches it; later enables find it paused by OnDisable.
        if (floatSequence != null && !floatSequence.IsPlaying())
        {
            // 重置位置到初始位置（可选，保证每次激活都从初始位置开始漂浮）
            rectTransform.anchoredPosition = originalPosition;
            floatSequence.Restart();
        }
    }

    // 可选：物体禁用时暂停动画（节省性能）
    private void OnDisable()
    {
        if (floatSequence != null)
        {
            floatSequence.Pause();
        }
    }

    // 可选：物体销毁时，清理动画（避免内存泄漏）
    private void OnDestroy()
    {
        if (floatSequence != null)
        {
            floatSequence.Kill();
        }
    }
}
