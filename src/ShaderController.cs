/*
 * Lets two toggles switch a glow and a CRT material on fixed post-processing layers 10 and 11, and
 * steps aside while any other layer holds an entry. Each frame it checks the other layers. When
 * one appears, both effects are cleared and the toggles shown off, and when they empty, the
 * toggles and effects return to the saved choices. userGlowEnabled and userCrtEnabled hold the
 * user's choice apart from what is displayed. The tokens returned by SetLayer are kept so each
 * layer can be cleared on its own, with -1 meaning nothing is applied.
 */
using UnityEngine;
using Nova;
using UnityEngine.UI;

[RequireComponent(typeof(PostProcessing))]
public class ShaderController : MonoBehaviour
{
    [Header("UI控件")]
    public Toggle glowToggle;

    public Toggle crtToggle;


    [Header("效果材质")]
    public Material glowMaterial;
    public Material crtMaterial;

    // 层级定义
    private const int GlowLayerID = 10;
    private const int CrtLayerID = 11;

    private PostProcessing postProcessing;

    // 层级令牌（用于独立移除）
    private int glowToken = -1;
    private int crtToken = -1;

    // 状态管理
    private bool userGlowEnabled;
    private bool userCrtEnabled;
    private bool isPaused = false;

    void Start()
    {
        postProcessing = GetComponent<PostProcessing>();

        // 初始化用户设置状态
        userGlowEnabled = glowToggle.isOn;
        userCrtEnabled = crtToggle.isOn;

        // 绑定事件
        glowToggle.onValueChanged.AddListener(OnGlowToggled);
        crtToggle.onValueChanged.AddListener(OnCRTToggled);

        // 初始应用效果
        UpdateShaderEffects();
    }

    void Update()
    {
        CheckPauseState();

        // 动态更新发光时间参数
        if (!isPaused && glowToggle.isOn && glowToken != -1)
        {
            UpdateGlowTimeParameter();
        }
    }

    #region 核心暂停逻辑
    void CheckPauseState()
    {
        bool hasOtherEffects = HasOtherEffects();

        if (hasOtherEffects && !isPaused)
        {
            // isPaused is set before PauseEffects so that switching the toggles off there is
            // ignored by the toggle handlers and the saved choices survive.
            isPaused = true;
            PauseEffects();
        }
        else if (!hasOtherEffects && isPaused)
        {
            // RestoreEffects runs while isPaused is still true, so the toggle handlers skip their
            // own update and the effects are reapplied once.
            RestoreEffects();
            isPaused = false;
        }
    }

    // 检查是否存在非当前控制层级
    private bool HasOtherEffects()
    {
        // Any non-null entry at an index other than 10 or 11 counts as another effect.
        for (int i = 0; i < postProcessing.layers.Count; i++)
        {
            if (i == GlowLayerID || i == CrtLayerID) continue;
            if (postProcessing.layers[i] != null)
                return true;
        }
        return false;
    }

    // 暂停效果
    void PauseEffects()
    {
        // 保存用户意愿
        userGlowEnabled = glowToggle.isOn;
        userCrtEnabled = crtToggle.isOn;

        // 强制清除当前层级
        ClearLayer(GlowLayerID, glowToken);
        ClearLayer(CrtLayerID, crtToken);
        glowToken = -1;
        crtToken = -1;

        // 仅更新UI显示状态（不改变用户选择）
        glowToggle.isOn = false;
        crtToggle.isOn = false;
    }

    // 恢复效果
    void RestoreEffects()
    {
        // 恢复UI显示状态
        glowToggle.isOn = userGlowEnabled;
        crtToggle.isOn = userCrtEnabled;

        // 重新应用效果
        UpdateShaderEffects();
    }
    #endregion

    #region 事件处理
    void OnGlowToggled(bool isOn)
    {
        if (!isPaused)
        {
            userGlowEnabled = isOn; // 更新用户意愿
            UpdateShaderEffects();
        }
    }

    void OnCRTToggled(bool isOn)
    {
        if (!isPaused)
        {
            userCrtEnabled = isOn; // 更新用户意愿
            UpdateShaderEffects();
        }
    }
    #endregion

    #region 核心效果管理
    /// <summary>
    /// Both layers are cleared and then set again from the saved choices rather than from the
    /// toggles.
    /// </summary>
    void UpdateShaderEffects()
    {
        // 清除当前可控层级
        ClearLayer(GlowLayerID, glowToken);
        ClearLayer(CrtLayerID, crtToken);
        glowToken = -1;
        crtToken = -1;

        // 应用用户设置
        if (userGlowEnabled)
        {
            glowToken = postProcessing.SetLayer(GlowLayerID, glowMaterial);
        }

        if (userCrtEnabled)
        {
            crtToken = postProcessing.SetLayer(CrtLayerID, crtMaterial);
        }

        UpdateGlowTimeParameter();
    }

    void UpdateGlowTimeParameter()
    {
        // _T rises from 0 to 1 over five seconds and falls back over the next five; at Time.time
        // 7, PingPong(1.4, 1) gives 0.6.
        if (glowMaterial && userGlowEnabled && glowToken != -1)
        {
            // 计算呼吸时间参数
            float t = Mathf.PingPong(Time.time * 0.2f, 1);
            glowMaterial.SetFloat("_T", t);
        }
    }

    // 层级清除
    private void ClearLayer(int layerID, int token)
    {
        if (token != -1)
        {
            postProcessing.ClearLayer(layerID, token);
        }
    }
    #endregion
}
