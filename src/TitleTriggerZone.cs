/*
 * Holds the Inspector settings for one trigger zone: a horizontal band given by centre X and
 * width, the object it controls, the display effect and its timings, and a debug colour. It has no
 * behaviour of its own.
 */
using UnityEngine;

[System.Serializable]
public class TitleTriggerZone
{
    [Tooltip("触发器名称（用于标识）")]
    public string titleZoneName = "New Zone";
    
    [Tooltip("区域中心在背景中的局部X位置")]
    public float titleCenterX;
    
    [Tooltip("区域宽度")]
    public float titleWidth = 50f;
    
    [Tooltip("要控制的物体")]
    public GameObject titleTargetObject;
    
    [Tooltip("物体显示效果")]
    public EffectType titleEffectType;
    
    [Tooltip("触发颜色（用于场景视图调试）")]
    public Color titleDebugColor = new Color(1f, 0f, 0f, 0.3f);

    /// <summary>
    /// Public but hidden from the Inspector, so it is still serialized without being editable
    /// there.
    /// </summary>
    [HideInInspector]
    public bool titleHasTriggered;
    
    [HideInInspector] 
    public Vector3 titleOriginalLocalPosition;
    
    [Tooltip("是否激活此触发器")]
    public bool titleIsActive = true;
    
    [Tooltip("物体显示后停留的时间（秒）")]
    public float titleStayDuration = 2f;
    
    [Tooltip("上升动画持续时间（秒）")]
    public float titleRiseDuration = 1f;
    
    [Tooltip("下降动画持续时间（秒）")]
    public float titleFallDuration = 1f;

    public enum EffectType
    {
        FadeInOut,
        RiseFromBottom
    }
}
