/*
 * Manages a list of cabinets, each with an image, a hand icon position and a content prefab.
 * Activation states are keyed by cabinet id. Showing a hand icon destroys the previous icon and
 * makes that cabinet current, so at most one icon exists. Clicking the icon or calling
 * OpenCabinetById runs InteractionRoutine under a lock: the cabinet image fades in, the shared
 * mask covers the screen, the content prefab is instantiated, and the mask fades away.
 * CabinetContent later calls CloseCurrentContent, which destroys the content and releases the
 * lock.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

/// <summary>
/// 柜子交互管理系统
/// </summary>
public class CabinetInteractionSystem : MonoBehaviour
{
    [Header("基础设置")]
    [Tooltip("小手图标预制体")]
    [SerializeField] private GameObject _handIconPrefab;      // 小手预制体

    [Header("内容设置")]
    [Tooltip("内容显示的父物体")]
    [SerializeField] private Transform _contentParent;            // 内容父物体（挂载截图物体）

    [Tooltip("脉冲动画的缩放大小")]
    [SerializeField] private float _pulseScale = 1.05f;       // 脉冲动画缩放大小
    [Tooltip("脉冲动画的持续时间")]
    [SerializeField] private float _pulseDuration = 1.2f;     // 脉冲动画持续时间

    [Header("柜子列表")]
    [Tooltip("所有可交互的柜子项")]
    [SerializeField] private List<CabinetItem> _cabinetList = new List<CabinetItem>(); // 柜子列表

    [Tooltip("打开动画持续时间")]
    [SerializeField] private float _openAnimDuration = 1f;    // 打开动画持续时间
    [Tooltip("过渡动画持续时间")]
    [SerializeField] private float _transitionDuration = 0.5f; // 过渡动画持续时间

    [Header("遮罩设置")]
    [Tooltip("共享的遮罩对象")]
    [SerializeField]
    private GameObject _sharedMaskObject;                    // 共用遮罩对象

    public GameObject SharedMaskObject => _sharedMaskObject;

    // 当前柜子的图像对象
    public GameObject CurrentCabinetImage =>
        _currentCabinetIndex < 0 ? null : _cabinetList[_currentCabinetIndex].displayImageObject;

    public float PulseScale => _pulseScale;

    public float PulseDuration => _pulseDuration;

    // 图标出现音效
    [Header("音效设置")]
    [Tooltip("图标出现音效")]
    [SerializeField] private AudioClip _iconAppearSound;   // 图标出现音效
    [Tooltip("音量大小")][Range(0, 1)] public float volume = 0.5f; // 音量大小
    [Header("调试")]
    [Tooltip("调试模式")] public bool debugMode = true;           // 调试模式

    [Tooltip("当内容加载时触发的事件")]
    public UnityEvent onContentLoaded;

    public UnityEvent onContentUnloaded; // 内容卸载事件

    private Image _currentHandIcon;           // 当前显示的小手图标
    private GameObject _currentContent;       // 当前打开的内容（挂载CabinetContent）
    /// <summary>
    /// Only -1 until the first icon or open. It is never set back to -1, so it keeps pointing at
    /// the last cabinet shown or opened.
    /// </summary>
    private int _currentCabinetIndex = -1;    // 当前交互的柜子索引（-1表示无）
    /// <summary>
    /// Keyed by cabinet id, not list index. Activate, Deactivate and OpenCabinetById ignore ids
    /// missing from it.
    /// </summary>
    private Dictionary<int, bool> _cabinetActivationStates = new Dictionary<int, bool>(); // 柜子激活状态
    /// <summary>
    /// Set for the whole open sequence and cleared at its end or by CloseCurrentContent. While it
    /// is set, icon clicks and OpenCabinetById are ignored.
    /// </summary>
    private bool _isInteracting;              // 交互锁 (防止交互开始之后再响应)

    [System.Serializable]
    public class CabinetItem
    {
        public int id;                                  // 柜子的唯一ID
        public GameObject displayImageObject;           // 柜子图片（含遮罩）
        public GameObject contentPrefab;                // 挂载CabinetContent的内容预制体
        public Vector3 handIconLocalPosition;           // 小手图像的局部坐标
        public Vector3 contentLocalPosition;            // 内容在父物体中的局部坐标
        public AudioClip openSound;                     // 该柜子打开音效
        public bool isActiveByDefault = false;          // 是否初始激活
        [Header("内容事件")]
        public UnityEvent onContentLoaded;
    }
    void Awake()
    {
        InitializeCabinets();
    }

    private void InitializeCabinets()
    {
        // 验证所有必要的引用
        ValidateReferences();

        // 隐藏所有柜子图像，并设置激活状态
        foreach (var cabinet in _cabinetList)
        {
            if (cabinet.displayImageObject != null)
                cabinet.displayImageObject.SetActive(false);

            // With duplicate ids, the later entry's default overwrites the earlier one here, while
            // GetCabinetIndexById returns the first match.
            _cabinetActivationStates[cabinet.id] = cabinet.isActiveByDefault;

            if (cabinet.isActiveByDefault)
            {
                // Each call replaces the previous icon. With several cabinets active by default,
                // only the last one in the list keeps its icon and becomes current.
                ShowHandIcon(cabinet.id);
            }
        }

        // 隐藏共用遮罩
        if (_sharedMaskObject != null)
            _sharedMaskObject.SetActive(false);
    }

    private void ValidateReferences()
    {
        if (_handIconPrefab == null) Debug.LogError("未分配小手预制体");
        if (_contentParent == null) Debug.LogError("未分配ContentParent");

        // 检查重复ID和无效内容
        HashSet<int> cabinetIds = new HashSet<int>();
        foreach (var cabinet in _cabinetList)
        {
            // Duplicates are only logged, and initialization continues.
            if (cabinetIds.Contains(cabinet.id))
                Debug.LogError($"重复的柜子ID: {cabinet.id}");

            cabinetIds.Add(cabinet.id);

            if (cabinet.contentPrefab == null)
                Debug.LogError($"柜子ID {cabinet.id} 未分配内容预制体");
        }
    }

    /// <summary>
    /// 激活指定ID的柜子
    /// </summary>
    public void ActivateCabinet(int cabinetId)
    {
        if (!_cabinetActivationStates.ContainsKey(cabinetId)) return;
        _cabinetActivationStates[cabinetId] = true;
        // Activating an already active cabinet still rebuilds the icon and makes this cabinet
        // current.
        ShowHandIcon(cabinetId);
    }

    /// <summary>
    /// 禁用指定ID的柜子
    /// </summary>
    public void DeactivateCabinet(int cabinetId)
    {
        if (!_cabinetActivationStates.ContainsKey(cabinetId)) return;
        _cabinetActivationStates[cabinetId] = false;
        // The icon is removed only when this cabinet is the current one; an icon belonging to
        // another cabinet stays.
        if (_currentCabinetIndex != -1 && _cabinetList[_currentCabinetIndex].id == cabinetId)
        {
            HideHandIcon();
        }
    }

    /// <summary>
    /// 获取当前打开的柜子信息
    /// </summary>
    public CabinetItem GetCurrentCabinet()
    {
        // Bounds-checked, whereas CurrentCabinetImage only tests for -1.
        return (_currentCabinetIndex >= 0 && _currentCabinetIndex < _cabinetList.Count)
            ? _cabinetList[_currentCabinetIndex]
            : null;
    }

    void ShowHandIcon(int cabinetId)
    {
        int index = GetCabinetIndexById(cabinetId);
        if (index == -1) return;

        // 创建小手图标并设置位置、动画
        HideHandIcon();
        // Showing an icon selects its cabinet, which is the one OnHandIconClicked opens.
        _currentCabinetIndex = index;
        _currentHandIcon = Instantiate(_handIconPrefab, _contentParent)
            .GetComponent<Image>();

        // 设置局部坐标
        _currentHandIcon.transform.localPosition = _cabinetList[index].handIconLocalPosition;

        // 脉冲动画
        _currentHandIcon.transform.DOScale(_pulseScale, _pulseDuration)
            .SetLoops(-1, LoopType.Yoyo);

        Button btn = _currentHandIcon.GetComponent<Button>();
        if (btn != null)
        {
            btn.onClick.AddListener(OnHandIconClicked);
        }
        // 播放图标出现音效
        PlaySound(_iconAppearSound);
    }

    void HideHandIcon()
    {
        if (_currentHandIcon != null)
        {
            Destroy(_currentHandIcon.gameObject);
            _currentHandIcon = null; // 确保引用置空
        }
    }

    void OnHandIconClicked()
    {
        if (_isInteracting) return;

        // 强制关闭当前已打开的内容, as OpenCabinetById does
        if (_currentContent != null) CloseCurrentContent();

        // Opens the current cabinet, i.e. the one whose icon was shown. Unlike OpenCabinetById,
        // the activation state is not rechecked here.
        StartCoroutine(InteractionRoutine());
    }

    // 交互流程协程
    IEnumerator InteractionRoutine()
    {
        _isInteracting = true;

        // 隐藏小手图标
        HideHandIcon();


        // 柜子打开动画
        yield return StartCoroutine(PlayCabinetOpen());

        // 内容显示
        yield return StartCoroutine(ShowContent());

        // Cleared as soon as ShowContent returns, while the mask fade-out it started is still
        // running.
        _isInteracting = false;
    }

    public void OpenCabinetById(int cabinetId)
    {
        // 检查当前是否处于交互锁状态
        if (_isInteracting)
        {
            return;
        }

        int index = GetCabinetIndexById(cabinetId);
        if (index == -1)
        {
            return;
        }

        // 检查柜子是否处于激活状态（存在性和激活性双重验证）
        if (!_cabinetActivationStates.ContainsKey(cabinetId))
        {
            return;
        }

        // A deactivated cabinet cannot be opened by id, even if its icon was shown earlier.
        if (!_cabinetActivationStates[cabinetId])
        {
            return;
        }

        // 强制关闭当前已打开的内容
        if (_currentContent != null)
        {
            // Replaced content is destroyed at once, without its own CabinetContent close
            // sequence.
            CloseCurrentContent();
        }

        // 更新当前柜子索引
        _currentCabinetIndex = index;
        // 启动交互流程
        StartCoroutine(InteractionRoutine());
    }

    IEnumerator PlayCabinetOpen()
    {
        if (_currentCabinetIndex == -1) yield break;

        CabinetItem cabinet = _cabinetList[_currentCabinetIndex];

        // 显示柜子图像（保持透明度为1，确保遮罩显示）
        if (cabinet.displayImageObject != null)
        {
            cabinet.displayImageObject.SetActive(true);
            Image cabinetImage = cabinet.displayImageObject.GetComponent<Image>();
            if (cabinetImage != null)
            {
                // From(0f) restarts the alpha at 0 and fades to 1 over 0.3 s. The wait below uses
                // _openAnimDuration regardless, 1 s by default.
                cabinetImage.DOFade(1, 0.3f).From(0f);
            }
        }
        PlaySound(cabinet.openSound); // 播放当前柜子打开音效

        yield return new WaitForSeconds(_openAnimDuration);
    }

    IEnumerator ShowContent()
    {
        if (_currentCabinetIndex == -1) yield break;

        // 遮罩显示
        if (_sharedMaskObject != null)
        {
            _sharedMaskObject.SetActive(true);
            Image maskImage = _sharedMaskObject.GetComponent<Image>();
            if (maskImage != null)
            {
                // Half the transition on each side: with the default 0.5 s, 0.25 s to cover, then
                // 0.25 s to uncover after the content appears.
                maskImage.DOFade(1, _transitionDuration / 2).From(0f);
            }
        }

        // 等待遮罩显示完成
        yield return new WaitForSeconds(_transitionDuration / 2);

        // 隐藏柜子图像
        GameObject cabinetImage = _cabinetList[_currentCabinetIndex].displayImageObject;
        // The image is hidden only after the wait, when the mask is fully opaque, so the swap to
        // content is covered.
        if (cabinetImage != null)
        {
            cabinetImage.SetActive(false);
        }

        // 实例化内容
        _currentContent = Instantiate(
            _cabinetList[_currentCabinetIndex].contentPrefab,
            _contentParent
        );

        // 恢复内容局部坐标
        _currentContent.transform.localPosition = _cabinetList[_currentCabinetIndex]
            .contentLocalPosition;
        // 调用当前柜子的内容加载事件
        _cabinetList[_currentCabinetIndex].onContentLoaded?.Invoke();
        // 调用全局内容加载事件
        onContentLoaded?.Invoke();
        // 遮罩隐藏（遮罩确保覆盖其他游戏物体）
        if (_sharedMaskObject != null)
        {
            Image maskImage = _sharedMaskObject.GetComponent<Image>();
            if (maskImage != null)
            {
                // Deactivated once transparent, so the mask no longer sits over the new content.
                maskImage.DOFade(0, _transitionDuration / 2)
                    .OnComplete(() => _sharedMaskObject.SetActive(false));
            }
        }
    }

    // 辅助方法：根据ID获取索引
    int GetCabinetIndexById(int id)
    {
        // Returns -1 when no cabinet has the id; with duplicate ids, the first in list order.
        return _cabinetList.FindIndex(c => c.id == id);
    }

    void PlaySound(AudioClip clip)
    {
        // Needs a camera tagged MainCamera; the clip plays at its position at the shared volume.
        if (clip != null)
            AudioSource.PlayClipAtPoint(clip, Camera.main.transform.position, volume);
    }

    public void CloseCurrentContent()
    {
        // With no content, no unload event fires, so repeated calls do nothing.
        if (_currentContent == null) return;

        // 获取当前柜子
        CabinetItem currentCabinet = _cabinetList[_currentCabinetIndex];


        // 通知所有订阅者
        onContentUnloaded?.Invoke();

        // 调试输出
        if (debugMode)
        {
            Debug.Log($"柜子{currentCabinet.id}内容已卸载，触发Unloaded事件");
        }

        // 销毁内容
        Destroy(_currentContent);
        _currentContent = null;
        // Releases the lock so another cabinet can be opened, both after a CabinetContent close
        // and after a forced replacement.
        _isInteracting = false;
    }


}
