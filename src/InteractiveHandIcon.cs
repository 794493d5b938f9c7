/*
 * Animates a UI button icon with DOTween and plays sounds for it. Enabling the object resets its
 * scale, starts an endless pulse and plays the appear clip, while disabling kills that pulse. A
 * click pauses the pulse, runs a shrink-and-restore sequence that resumes it, plays the interact
 * clip and raises OnInteracted. Show and Hide only toggle the object, which drives the enable and
 * disable path.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

[RequireComponent(typeof(Image), typeof(Button))]
public class InteractiveHandIcon : MonoBehaviour
{
    [Header("音效设置")]
    [Tooltip("出现时的音效")]
    [SerializeField] private AudioClip _appearSound = null;
    [Tooltip("交互时的音效")]
    [SerializeField] private AudioClip _interactSound = null;

    [Header("动画设置")]
    [Tooltip("脉冲动画的缩放大小")]
    [SerializeField] private float _pulseScale = 1.05f;
    [Tooltip("脉冲动画的持续时间")]
    [SerializeField] private float _pulseDuration = 1.2f;
    [Tooltip("点击动画的缩放大小")]
    [SerializeField] private float _clickScale = 0.95f;
    [Tooltip("点击动画的持续时间")]
    [SerializeField] private float _clickAnimDuration = 0.3f;
    [Tooltip("音量大小")]
    [Range(0f, 1f)]
    public float volume = 0.5f;

    [Header("事件")]
    [Tooltip("当图标被交互时触发")]
    public UnityEvent OnInteracted;

    private bool _isInteracting;
    private Tween _pulseTween;

    private void Awake()
    {
        // Adding the listener here rather than in OnEnable keeps show and hide cycles from
        // stacking duplicate listeners.
        InitializeAnimation();
    }

    private void OnEnable()
    {
        PlayAppearAnimation();
        PlaySound(_appearSound);
    }

    private void OnDisable()
    {
        StopAnimation();
    }

    private void InitializeAnimation()
    {
        var btn = GetComponent<Button>();
        btn.onClick.AddListener(() =>
        {
            // The flag is true only while HandleInteraction runs, so it blocks only a click raised
            // from inside an OnInteracted listener.
            if (!_isInteracting)
            {
                PlayClickAnimation();
                HandleInteraction();
            }
        });
    }

    private void PlayAppearAnimation()
    {
        transform.localScale = Vector3.one;
        
        // A loop count of -1 repeats forever, and Yoyo scales from 1 to 1.05 and back, taking 1.2
        // seconds each way with the defaults.
        _pulseTween = transform.DOScale(_pulseScale, _pulseDuration)
            .SetLoops(-1, LoopType.Yoyo)
            .SetEase(Ease.InOutSine);
    }

    private void PlayClickAnimation()
    {
        _pulseTween?.Pause();

        Sequence clickSequence = DOTween.Sequence();
        // Each half takes half the duration: with 0.3, it shrinks to 0.95 over 0.15 seconds, then
        // returns to 1 over 0.15 seconds.
        clickSequence.Append(transform.DOScale(_clickScale, _clickAnimDuration / 2f).SetEase(Ease.OutQuad))
               .Append(transform.DOScale(1f, _clickAnimDuration / 2f).SetEase(Ease.InQuad))
               .OnComplete(() => _pulseTween?.Play());
    }

    private void StopAnimation()
    {
        _pulseTween?.Kill();
        _pulseTween = null;
    }

    private void HandleInteraction()
    {
        _isInteracting = true;
        PlaySound(_interactSound);
        OnInteracted?.Invoke();
        _isInteracting = false;
    }

    private void PlaySound(AudioClip clip)
    {
        if (clip != null)
        {
            AudioSource.PlayClipAtPoint(clip, Camera.main.transform.position, volume);
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
