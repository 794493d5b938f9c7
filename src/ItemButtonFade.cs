using UnityEngine;
using UnityEngine.UI; // 引入 UI 命名空间
using DG.Tweening; // 引入 DOTween 命名空间
using UnityEngine.Events;

/// <summary>
/// Swaps button A for B: A fades out over 1 s, the buttons swap, B fades in over 1 s, then after 1
/// s more the event fires, 3 s in all.
/// </summary>
public class ItemButtonFade : MonoBehaviour
{
    public Button buttonA; // 按钮 A（默认存在）
    public Button buttonB; // 按钮 B（第一次点击后出现）
    public Image imageA; // 按钮 A 上的图片
    public Image imageB; // 按钮 B 上的图片
    public UnityEvent onActionComplete; // 事件在动画完成后调用

    void Start()
    {
        // Only the object is hidden here; imageB needs alpha 0 for its fade-in to be visible.
        buttonB.gameObject.SetActive(false); // 按钮 B 在开始时不可见
    }

    // 当点击按钮 A 时执行
    public void OnButtonAClick()
    {
        // 第一次点击：执行渐变效果（从按钮 A 渐变到按钮 B）
        // A repeated click replaces the running fade, so only one chain reaches the event.
        imageA.DOKill();
        imageA.DOFade(0f, 1.0f).OnComplete(() => // 使用 DOFade 方法将图片透明度从 1 变到 0
        {
            buttonA.gameObject.SetActive(false); // 禁用按钮 A
            buttonB.gameObject.SetActive(true); // 启用按钮 B

            // 渐变按钮 B 上图片的透明度
            imageB.DOFade(1f, 1.0f).OnComplete(() =>
            {
                // 等待 1 秒后调用事件
                DOVirtual.DelayedCall(1.0f, () =>
                {
                    if (onActionComplete != null)
                    {
                        onActionComplete.Invoke(); // 调用事件
                    }
                });
            });
        });
    }
}
