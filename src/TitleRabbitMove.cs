/*
 * Bobs the assigned UI image forever: from its starting anchored Y it moves moveDistance up and
 * back at constant speed, each leg taking moveSpeed seconds, and nothing stops the tween.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TitleRabbitMove : MonoBehaviour
{
    public Image image;

    public float moveDistance=100f;
    public float moveSpeed = 1f;
    void Start()
    {
        if (image == null)
        {
            Debug.LogError("请在Inspector中指定要移动的Image组件！");
            return;
        }
        StartMove();

    }
    void StartMove()
    {
        // 获取当前位置
        float currentYPos = image.rectTransform.anchoredPosition.y;
        // 垂直移动一段距离
        image.rectTransform.DOAnchorPosY(currentYPos + moveDistance, moveSpeed)
            .SetLoops(-1, LoopType.Yoyo) // 无限循环来回运动
            .SetEase(Ease.Linear); // 设置缓动类型为匀速
    }
}
