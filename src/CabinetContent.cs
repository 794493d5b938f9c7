/*
 * Runs the closing of an opened cabinet panel. The exit button plays a sound and starts a timed
 * sequence: the panel fades out, the shared mask and cabinet image fade in and back out, then the
 * code reports to CabinetInteractionSystem and destroys itself. Pulse settings, mask, image and
 * volume all come from the first CabinetInteractionSystem found in the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using System.Collections;

/// <summary>
/// 挂载到柜子的普遍内容，处理关闭逻辑（返回）
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class CabinetContent : MonoBehaviour
{
    [Header("按钮设置")]
    [SerializeField] private Button _exitButton;          // 退出按钮（返回按钮）

    [SerializeField] private bool _enablePulseEffect = true; // 是否启用按钮脉动效果

    [SerializeField] private AudioClip _closeSound;       // 关闭音效（可选）

    private CabinetInteractionSystem _mainSystem;         // 主系统引用
    private CanvasGroup _canvasGroup;                     // 用于淡出动画
    /// <summary>
    /// Set once a close starts and never cleared, because the object is destroyed at the end of the
    /// sequence.
    /// </summary>
    public bool _isClosing = false;                       // 防止重复触发
    private AudioClip _openSound;                         // 打开音效（从主系统获取）
    // 当内容关闭时触发的事件
    public UnityEvent OnEnd;

    void Awake()
    {
        // 参考主系统和CanvasGroup
        _mainSystem = FindObjectOfType<CabinetInteractionSystem>();
        _canvasGroup = GetComponent<CanvasGroup>();

        // 从主系统获取对应柜子的音效
        if (_mainSystem != null && _mainSystem.CurrentCabinetImage != null)
        {
            // Awake runs inside the system's Instantiate call, after its current index is set. So
            // this returns the cabinet being opened, and its open sound becomes the fallback close
            // sound.
            var cabinet = _mainSystem.GetCurrentCabinet();
            if (cabinet != null)
            {
                _openSound = cabinet.openSound;


            }
        }

        InitExitButton();
    }

    void InitExitButton()
    {
        // 自动查找退出按钮（如果未在Inspector中赋值）
        if (_exitButton == null)
        {
            _exitButton = GetComponentInChildren<Button>();
            if (_exitButton == null)
            {
                return;
            }
        }

        // 绑定退出按钮点击事件
        _exitButton.onClick.AddListener(ExitCabinet);

        // 设置按钮脉动效果
        if (_enablePulseEffect && _mainSystem != null)
        {
            // Loops forever as a yoyo, e.g. scale 1 to 1.05 and back every 1.2 s with the
            // defaults; ExitCabinet kills it.
            _exitButton.transform.DOScale(_mainSystem.PulseScale, _mainSystem.PulseDuration)
                .SetLoops(-1, LoopType.Yoyo)
                .SetEase(Ease.InOutSine);
        }


    }

    public void ExitCabinet()
    {
        // Without the system there is no mask, image or close callback to drive.
        if (_isClosing || _mainSystem == null) return;

        _isClosing = true;

        // 停止退出按钮动画
        _exitButton?.transform.DOKill();

        // 播放关闭音效（优先使用自身关闭音效，否则使用打开音效）
        PlaySound(_closeSound != null ? _closeSound : _openSound);

        // 开始关闭流程
        StartCoroutine(CloseRoutine());
    }

    /// <summary>
    /// The waits total 0.25 + 0.5 + 0.3 = 1.05 s. Tweens are started without being awaited, so the
    /// waits set the pace.
    /// </summary>
    IEnumerator CloseRoutine()
    {
        // 1. 内容淡出
        _canvasGroup.DOFade(0, 0.25f);

        // 2. 柜子遮罩显示
        if (_mainSystem.SharedMaskObject != null)
        {
            _mainSystem.SharedMaskObject.SetActive(true);
            _mainSystem.SharedMaskObject.GetComponent<Image>().DOFade(1, 0.25f);
        }

        // 等待内容淡出完成
        yield return new WaitForSeconds(0.25f);

        // 3. 柜子图像显示
        GameObject cabinetImage = _mainSystem.CurrentCabinetImage;
        if (cabinetImage != null)
        {
            cabinetImage.SetActive(true);
            cabinetImage.GetComponent<Image>().DOFade(1, 0.3f);
        }

        // 等待柜子图像完全显示
        yield return new WaitForSeconds(0.5f);

        // 4. 柜子图像淡出
        if (cabinetImage != null)
        {
            // The image fade-out (0.3 s) and mask fade-out (0.25 s) run in parallel, and the last
            // 0.3 s wait covers both.
            cabinetImage.GetComponent<Image>().DOFade(0, 0.3f)
                .OnComplete(() => cabinetImage.SetActive(false));
        }

        // 5. 遮罩淡出
        if (_mainSystem.SharedMaskObject != null)
        {
            // Hidden once clear, as after opening, so the mask does not block clicks beneath it.
            _mainSystem.SharedMaskObject.GetComponent<Image>().DOFade(0, 0.25f)
                .OnComplete(() => _mainSystem.SharedMaskObject.SetActive(false));
        }

        // 等待遮罩淡出完成
        yield return new WaitForSeconds(0.3f);
        // OnEnd fires before CloseCurrentContent, which clears the system's content record and
        // releases its interaction lock.
        OnEnd?.Invoke();
        // 通知主系统关闭完成
        _mainSystem.CloseCurrentContent();

        // 销毁自身
        Destroy(gameObject);
    }

    void PlaySound(AudioClip clip)
    {
        if (clip != null)
            AudioSource.PlayClipAtPoint(clip, Camera.main.transform.position, _mainSystem.volume);
    }
}
