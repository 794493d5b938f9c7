/*
 * Spins the assigned image about its local z axis forever at rotationSpeed degrees per second.
 * With the default of 30, one turn takes 360 / 30 = 12 seconds at constant speed.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RotateTitleCircle : MonoBehaviour
{
    [Tooltip("旋转速度（度/秒）")]
    public float rotationSpeed = 30f;

    public Image image;

    private void Start()
    {
        if (image == null)
        {
            Debug.LogError("请在Inspector中指定要旋转的Image组件！");
            return;
        }

        StartRotation();
    }

    /// <summary>
    /// 启动持续旋转动画
    /// </summary>
    private void StartRotation()
    {
        image.transform.DORotate(
            new Vector3(0, 0, 360), // 目标角度
            360 / rotationSpeed, // 旋转1圈需要的时间 = 总角度 ÷ 速度
            RotateMode.LocalAxisAdd // 绕本地轴累加旋转
        )
        .SetLoops(-1, LoopType.Restart) // 无限次循环
        .SetEase(Ease.Linear); // 线性匀速旋转
    }
}
