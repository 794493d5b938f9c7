/*
 * Reveals an image for each of two floating buttons when clicked and raises onBothPicked once both
 * reveals finish; in single-button mode only button A is used and onSingleButtonComplete fires a
 * second after its reveal. Start records each button's anchored position, wires the click
 * listeners and, when floatHeight is above zero, builds looping float sequences around those
 * positions. Each pick coroutine disables its button, fades the button's CanvasGroup (if any) out
 * while fading its image in, and sets its picked flag only after that fade. ResetSystem restores
 * flags, alpha and positions and rebuilds the floats, while OnEnable, OnDisable and OnDestroy
 * play, pause and kill them.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TwoButtonPicks : MonoBehaviour
{
    [Header("Button References")] [SerializeField]
    private Button buttonA;

    [SerializeField] private Button buttonB;

    [Header("Image References")] [SerializeField]
    private Image imageA;

    [SerializeField] private Image imageB;

    /// <summary>
    /// Shared by the button fade-out and the image fade-in, which run side by side.
    /// </summary>
    [Header("Animation Settings")] [SerializeField] [Tooltip("动画持续时间（秒）")] [Range(0.1f, 2f)]
    public float animationDuration = 0.5f;

    /// <summary>
    /// The float reaches floatHeight above and below the saved position, so 20 gives 40 units of
    /// travel; zero disables floating.
    /// </summary>
    [SerializeField] [Tooltip("按钮浮动高度")] [Range(5f, 50f)]
    public float floatHeight = 20f;

    /// <summary>
    /// Each of the two legs of a float sequence lasts this long, so one pass takes twice this.
    /// </summary>
    [SerializeField] [Tooltip("浮动周期时间")] [Range(1f, 5f)]
    public float floatDuration = 2f;

    [SerializeField] [Tooltip("浮动动画曲线")]
    public Ease floatEase = Ease.InOutSine;

    [Header("Audio Settings")] [SerializeField]
    private AudioClip buttonClickSound;

    [SerializeField] private AudioClip bothCompleteSound;
    [SerializeField] [Range(0f, 1f)] public float volume = 0.7f;

    [SerializeField]
    [Header("Completion Event")]
    public UnityEvent onBothPicked;
    [Header("Single Button Mode")] [Tooltip("是否启用单按钮模式")] public bool isSingleButtonMode = false;
    [Tooltip("单按钮模式完成事件")] public UnityEvent onSingleButtonComplete;
    // 原始位置
    private Vector2 originalPosA;
    private Vector2 originalPosB;

    // 浮动动画序列
    private Sequence floatSequenceA;
    private Sequence floatSequenceB;

    // 状态跟踪
    private bool aPicked = false;
    private bool bPicked = false;

    private void Start()
    {
        // 初始化图片透明度为0
        SetImageAlpha(imageA, 0f);
        if (imageB != null)
            SetImageAlpha(imageB, 0f);

        // 保存按钮的原始位置
        if (buttonA != null)
        {
            RectTransform rectTransformA = buttonA.GetComponent<RectTransform>();
            originalPosA = rectTransformA.anchoredPosition;
        }

        if (buttonB != null)
        {
            RectTransform rectTransformB = buttonB.GetComponent<RectTransform>();
            originalPosB = rectTransformB.anchoredPosition;
        }

        // floatHeight is zeroed before CreateFloatAnimations runs, so neither button floats in
        // this mode, and it stays zero after a reset.
        if (isSingleButtonMode)
        {
            if (buttonB != null)
                buttonB.gameObject.SetActive(false);

            floatHeight = 0f;
        }
        else
        {
            // 设置按钮点击事件
            if (buttonA != null)
                buttonA.onClick.AddListener(() => StartCoroutine(PickButtonA()));

            if (buttonB != null)
                buttonB.onClick.AddListener(() => StartCoroutine(PickButtonB()));
        }

        // 创建浮动动画
        CreateFloatAnimations();
        // Added after the float setup; in single-button mode this is button A's only click
        // handler.
        if (isSingleButtonMode && buttonA != null)
        {
            buttonA.onClick.AddListener(() => StartCoroutine(SingleButtonPick()));
        }
    }

    // 单按钮模式
    private IEnumerator SingleButtonPick()
    {
        if (aPicked) yield break;

        PlaySound(buttonClickSound);

        // Turning interactable off blocks further clicks during the fade, since aPicked is not yet
        // set.
        if (buttonA != null)
            buttonA.interactable = false;

        // 动画过程
        Sequence seq = DOTween.Sequence();

        if (buttonA != null)
        {
            CanvasGroup canvasGroupA = buttonA.GetComponent<CanvasGroup>();
            if (canvasGroupA != null)
                seq.Join(canvasGroupA.DOFade(0f, animationDuration));
        }

        if (imageA != null)
            seq.Join(imageA.DOFade(1f, animationDuration));

        yield return seq.WaitForCompletion();
        aPicked = true;
        // An extra one-second pause after the reveal before the completion event.
        yield return new WaitForSeconds(1f);

        if (onSingleButtonComplete != null)
        {
            onSingleButtonComplete.Invoke();
        }
    }

    // 创建浮动动画
    private void CreateFloatAnimations()
    {
        // 为按钮A创建浮动动画
        if (buttonA != null && floatHeight > 0)
        {
            RectTransform rectTransformA = buttonA.GetComponent<RectTransform>();
            if (rectTransformA != null)
            {
                floatSequenceA = DOTween.Sequence();
                floatSequenceA.Append(rectTransformA
                    .DOAnchorPosY(originalPosA.y + floatHeight, floatDuration)
                    .SetEase(floatEase));
                floatSequenceA.Append(rectTransformA
                    .DOAnchorPosY(originalPosA.y - floatHeight, floatDuration)
                    .SetEase(floatEase));
                // Infinite yoyo looping plays the two-leg sequence forward, then backward, on
                // alternate loops.
                floatSequenceA.SetLoops(-1, LoopType.Yoyo);
            }
        }

        // 为按钮B创建浮动动画
        if (buttonB != null && floatHeight > 0 && !isSingleButtonMode)
        {
            RectTransform rectTransformB = buttonB.GetComponent<RectTransform>();
            if (rectTransformB != null)
            {
                floatSequenceB = DOTween.Sequence();
                floatSequenceB.Append(rectTransformB
                    .DOAnchorPosY(originalPosB.y + floatHeight, floatDuration)
                    .SetEase(floatEase));
                floatSequenceB.Append(rectTransformB
                    .DOAnchorPosY(originalPosB.y - floatHeight, floatDuration)
                    .SetEase(floatEase));
                floatSequenceB.SetLoops(-1, LoopType.Yoyo);
            }
        }
    }

    private IEnumerator PickButtonA()
    {
        if (aPicked) yield break;

        // 播放点击音效
        PlaySound(buttonClickSound);

        // 禁用按钮交互
        if (buttonA != null)
            buttonA.interactable = false;

        // 执行动画
        Sequence seq = DOTween.Sequence();

        // 按钮淡出同时图片淡入
        if (buttonA != null)
        {
            CanvasGroup canvasGroupA = buttonA.GetComponent<CanvasGroup>();
            if (canvasGroupA != null)
                seq.Join(canvasGroupA.DOFade(0f, animationDuration));
        }

        if (imageA != null)
            seq.Join(imageA.DOFade(1f, animationDuration));

        yield return seq.WaitForCompletion();
        aPicked = true;

        // 检查是否两个按钮都已点击
        CheckBothPicked();
    }

    private IEnumerator PickButtonB()
    {
        if (bPicked) yield break;

        // 播放点击音效
        PlaySound(buttonClickSound);

        // 禁用按钮交互
        if (buttonB != null)
            buttonB.interactable = false;

        // 执行动画
        Sequence seq = DOTween.Sequence();

        // 按钮淡出同时图片淡入
        if (buttonB != null)
        {
            CanvasGroup canvasGroupB = buttonB.GetComponent<CanvasGroup>();
            if (canvasGroupB != null)
                seq.Join(canvasGroupB.DOFade(0f, animationDuration));
        }

        if (imageB != null)
            seq.Join(imageB.DOFade(1f, animationDuration));

        yield return seq.WaitForCompletion();
        bPicked = true;

        // 检查是否两个按钮都已点击
        CheckBothPicked();
    }

    private void CheckBothPicked()
    {
        // Whichever pick finishes second triggers the sound and event; the first finds the other
        // flag still false.
        if (aPicked && bPicked)
        {
            PlaySound(bothCompleteSound);

            // 调用两次通过后的事件
            if (onBothPicked != null)
                onBothPicked.Invoke();
        }
    }

    private void PlaySound(AudioClip clip)
    {
        if (clip != null && Camera.main != null)
            AudioSource.PlayClipAtPoint(clip, Camera.main.transform.position, volume);
    }

    private void SetImageAlpha(Image image, float alpha)
    {
        if (image != null)
        {
            // Color is a struct, so it is copied, edited and assigned back.
            Color color = image.color;
            color.a = alpha;
            image.color = color;
        }
    }

    // 重置系统
    public void ResetSystem()
    {
        // Clearing the flags lets the pick coroutines' guards accept clicks again.
        aPicked = false;
        bPicked = false;

        // 重置按钮状态
        if (buttonA != null)
        {
            buttonA.interactable = true;
            CanvasGroup canvasGroupA = buttonA.GetComponent<CanvasGroup>();
            if (canvasGroupA != null)
                canvasGroupA.alpha = 1f;

            // 重置位置
            RectTransform rectTransformA = buttonA.GetComponent<RectTransform>();
            if (rectTransformA != null)
                rectTransformA.anchoredPosition = originalPosA;
        }

        if (buttonB != null && !isSingleButtonMode)
        {
            buttonB.interactable = true;
            CanvasGroup canvasGroupB = buttonB.GetComponent<CanvasGroup>();
            if (canvasGroupB != null)
                canvasGroupB.alpha = 1f;

            // 重置位置
            RectTransform rectTransformB = buttonB.GetComponent<RectTransform>();
            if (rectTransformB != null)
                rectTransformB.anchoredPosition = originalPosB;
        }

        // 重置图片状态
        if (imageA != null)
            SetImageAlpha(imageA, 0f);

        if (imageB != null)
            SetImageAlpha(imageB, 0f);

        // 重置动画
        if (floatSequenceA != null)
            floatSequenceA.Kill();

        if (floatSequenceB != null)
            floatSequenceB.Kill();

        CreateFloatAnimations();

        if (isSingleButtonMode && buttonA != null)
        {
            buttonA.gameObject.SetActive(true);
        }
    }

    private void OnDisable()
    {
        // Pausing rather than killing lets OnEnable resume from the same point.
        if (floatSequenceA != null)
            floatSequenceA.Pause();

        if (floatSequenceB != null)
            floatSequenceB.Pause();
    }

    private void OnEnable()
    {
        // On the first enable this runs before Start, when the sequences are still null, so the
        // checks skip it.
        if (floatSequenceA != null && !floatSequenceA.IsPlaying())
            floatSequenceA.Play();

        if (floatSequenceB != null && !floatSequenceB.IsPlaying())
            floatSequenceB.Play();
    }

    private void OnDestroy()
    {
        // 确保动画被清理
        if (floatSequenceA != null)
            floatSequenceA.Kill();

        if (floatSequenceB != null)
            floatSequenceB.Kill();
    }
}
