/*
 * Turns its Image into a press-and-hold prompt: pointer down starts a timed hold, and releasing or
 * leaving the image before holdDuration has passed cancels it. While the hold lasts, a coroutine
 * fills the optional slider from 0 to 1, an optional looping shake moves another image, and an
 * optional sound repeats on a timer. Completing the hold stops those and plays a shake-and-flash
 * strike on this image, and onComplete fires when that finishes. The isHolding flag ties these
 * together: it blocks a second start, makes repeated end calls harmless and ends the sound loop.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using DG.Tweening;
using UnityEngine.Events;

[RequireComponent(typeof(Image))]
public class QTElongclick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    public Slider progressSlider;
    [Header("长按设置")]
    public float holdDuration = 2f;
    
    [Header("打击效果")]
    public float shakeDuration = 0.15f;
    public float shakeStrength = 5f;
    public int shakeVibrato = 10;
    public float flashDuration = 0.1f;
    public Color flashColor = new Color(1f, 1f, 1f, 0.8f);
    
    [Header("物品抖动效果")]
    public bool enableItemShake = false;
    public Image itemToShake;
    [Tooltip("抖动方向模式")]
    public ShakeDirection shakeDirection = ShakeDirection.Random;
    [Space(5)]
    public float itemShakeStrength = 3f;
    public float itemShakeDuration = 0.1f;
    public int itemShakeVibrato = 10;
    public float itemShakeRandomness = 90f;
    
    [Header("抖动音效")]
    public bool enableShakeSound = false;
    public AudioClip shakeSound;
    [Range(0f, 1f)] public float soundVolume = 0.7f;
    [Tooltip("音效循环间隔 (0=每次抖动都播放)")]
    public float soundInterval = 0.2f;

    // 完成事件
    [Header("完成事件")]
    public UnityEvent onComplete;

    private Coroutine holdCoroutine;
    private Coroutine soundCoroutine;
    private bool isHolding = false;
    /// <summary>
    /// These are the rest position and colour captured in Start, and the strike effect resets to
    /// them before and after playing.
    /// </summary>
    private Vector3 originalPosition;
    private Vector3 itemOriginalPosition;
    private Image targetImage;
    private Sequence effectSequence;
    private Sequence itemShakeSequence;
    private Color originalColor;

    public enum ShakeDirection
    {
        Random,     // 四方向随机抖动
        Vertical,   // 垂直抖动
        Horizontal  // 水平抖动
    }

    void Start()
    {
        targetImage = GetComponent<Image>();
        originalPosition = transform.localPosition;
        originalColor = targetImage.color;
        
        // The item's rest position is only captured when itemToShake is already assigned by the
        // time Start runs.
        if (itemToShake != null)
        {
            itemOriginalPosition = itemToShake.transform.localPosition;
        }
        
        if (progressSlider != null)
        {
            // The slider stays hidden until a hold begins, and its 0–1 range matches the fraction
            // HoldRoutine writes.
            progressSlider.gameObject.SetActive(false);
            progressSlider.minValue = 0f;
            progressSlider.maxValue = 1f;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        StartHold();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        EndHold(false);
    }

    void StartHold()
    {
        if (!isHolding)
        {
            isHolding = true;
            
            if (progressSlider != null)
            {
                progressSlider.gameObject.SetActive(true);
                progressSlider.value = 0f;
            }
            
            StartItemShake();
            StartShakeSound(); // 开始播放音效
            holdCoroutine = StartCoroutine(HoldRoutine());
        }
    }

    void EndHold(bool success = false)
    {
        // Pointer exit followed by pointer up both call this, so the guard turns the second call
        // into a no-op.
        if (!isHolding) return;
        
        isHolding = false;
        
        if (progressSlider != null)
        {
            progressSlider.gameObject.SetActive(false);
        }
        
        if (holdCoroutine != null)
        {
            StopCoroutine(holdCoroutine);
        }
        
        StopShakeSound(); // 停止音效
        StopItemShake();
        
        // Only a hold that reached holdDuration plays the strike, while a cancel just tidies up.
        if (success)
        {
            PlayStrikeEffect();
        }
    }

    IEnumerator HoldRoutine()
    {
        float elapsedTime = 0f;
        
        // Example: holdDuration 2 with 0.5 s elapsed sets the slider to 0.25. With holdDuration
        // zero or less the loop is skipped and the hold succeeds straight away.
        while (elapsedTime < holdDuration)
        {
            elapsedTime += Time.deltaTime;
            
            if (progressSlider != null)
            {
                progressSlider.value = Mathf.Clamp01(elapsedTime / holdDuration);
            }
            
            yield return null;
        }
        
        EndHold(true);
    }

    // 音效管理方法
    void StartShakeSound()
    {
        // The first sound plays at once. With soundInterval above zero it then repeats every
        // interval until the hold ends, and with zero or less it plays only that once.
        if (!enableShakeSound || shakeSound == null) return;
        
        // 立即播放第一个音效
        PlayShakeSound();
        
        // 启动循环播放协程（如果设置了间隔）
        if (soundInterval > 0)
        {
            soundCoroutine = StartCoroutine(ShakeSoundRoutine());
        }
    }

    void StopShakeSound()
    {
        if (soundCoroutine != null)
        {
            StopCoroutine(soundCoroutine);
            soundCoroutine = null;
        }
    }

    IEnumerator ShakeSoundRoutine()
    {
        // Besides being stopped from EndHold, the loop ends once isHolding turns false, and
        // PlayShakeSound checks the flag again after each wait.
        while (isHolding)
        {
            yield return new WaitForSeconds(soundInterval);
            PlayShakeSound();
        }
    }

    void PlayShakeSound()
    {
        if (!isHolding || !enableShakeSound || shakeSound == null) return;
        
        // Each sound is a one-shot at the main camera's position, so stopping the coroutine does
        // not cut off a sound already started.
        AudioSource.PlayClipAtPoint(
            shakeSound, 
            Camera.main.transform.position, 
            soundVolume
        );
    }

    void StartItemShake()
    {
        if (!enableItemShake || itemToShake == null) return;
        
        itemToShake.transform.localPosition = itemOriginalPosition;
        
        Vector3 shakeVector = Vector3.zero;
        switch (shakeDirection)
        {
            // Random gives equal x and y strength so itemShakeRandomness varies the direction,
            // while the other modes zero one axis.
            case ShakeDirection.Random:
                shakeVector = new Vector3(itemShakeStrength, itemShakeStrength, 0);
                break;
            case ShakeDirection.Vertical:
                shakeVector = new Vector3(0, itemShakeStrength, 0);
                break;
            case ShakeDirection.Horizontal:
                shakeVector = new Vector3(itemShakeStrength, 0, 0);
                break;
        }
        
        // Fade-out is off, so the shake keeps full strength, and the sequence loops without end
        // until StopItemShake kills it.
        itemShakeSequence = DOTween.Sequence()
            .Append(itemToShake.transform.DOShakePosition(
                itemShakeDuration, 
                shakeVector,
                itemShakeVibrato, 
                itemShakeRandomness,
                false,
                false
            ))
            .SetLoops(-1, LoopType.Restart)
            .SetEase(Ease.Linear);
    }

    void StopItemShake()
    {
        if (!enableItemShake || itemToShake == null) return;
        
        // After the loop is killed the item is put back, since the shake leaves it wherever its
        // last frame moved it.
        if (itemShakeSequence != null && itemShakeSequence.IsActive())
        {
            itemShakeSequence.Kill();
        }
        
        itemToShake.transform.localPosition = itemOriginalPosition;
    }

    void PlayStrikeEffect()
    {
        // A strike that is still running is killed and the image reset first, so a new strike
        // always starts from rest.
        if (effectSequence != null && effectSequence.IsActive())
        {
            effectSequence.Kill();
        }
        
        transform.localPosition = originalPosition;
        targetImage.color = originalColor;

        // The position shake and the colour flash run together. The flash reaches flashColor in
        // half of flashDuration and yoyos back, so 0.1 gives 0.05 s each way. Once both finish,
        // onComplete fires and then position and colour are restored.
        effectSequence = DOTween.Sequence()
            .Append(transform.DOShakePosition(
                shakeDuration, 
                new Vector3(shakeStrength, shakeStrength, 0f),
                shakeVibrato, 
                90, 
                false
            ))
            .Join(targetImage.DOColor(flashColor, flashDuration / 2)
                .SetEase(Ease.OutQuad)
                .SetLoops(2, LoopType.Yoyo)
            )
            .OnComplete(() => 
            {
                onComplete?.Invoke();
                transform.localPosition = originalPosition;
                targetImage.color = originalColor;
            });
    }

    /// <summary>
    /// Leaving the image while held cancels the hold.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        EndHold(false);
    }
}
