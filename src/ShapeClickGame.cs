/*
 * Runs a timing game on its own Image: a hand marker slides back and forth across a grey bar, and
 * a press stops it. The hand then dips down and back, after which its horizontal span is compared
 * with a red zone. Success leaves the game stopped, while failure flashes, plays a sound and lets
 * the hand move again. The three child RectTransforms are found by name in Start, and the game
 * only runs once all three were found.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.Events;

[RequireComponent(typeof(Image))]
public class ShapeClickGame : MonoBehaviour, IPointerDownHandler
{
    [Header("游戏区域")]
    public string shapeGreyName = "ShapeGrey";
    public string shapeRedName = "ShapeRed";
    public string shapeHandName = "ShapeHand";

    [Header("移动设置")]
    public float moveSpeed = 200f;
    [Tooltip("是否自动开始游戏")]
    public bool autoStart = true;
    /// <summary>
    /// isMoving drives the sweep in Update, and isChecking blocks further presses from the press
    /// until a failure, StartGame or ResetGame clears it.
    /// </summary>
    private bool isMoving = true;
    private int moveDirection = 1;

    [Header("抖动设置")]
    public float shakeDistance = 15f;
    public float shakeDuration = 0.1f;

    [Header("闪烁设置")]
    public float flashDuration = 0.3f;
    public Color successColor = Color.green;
    public Color failColor = Color.red;

    [Header("音效设置")]
    public AudioClip shakeSound;
    public AudioClip successSound;
    public AudioClip failSound;
    [Range(0f, 1f)] public float soundVolume = 0.7f;

    [Header("游戏事件")]
    public UnityEvent onGameStart;
    public UnityEvent onSuccess;
    public UnityEvent onFail;

    private RectTransform shapeGrey;
    private RectTransform shapeRed;
    private RectTransform shapeHand;
    private Image shapeButtom;

    private Vector2 handOriginalPosition;
    private Color originalButtomColor;
    private bool isChecking = false;

    private bool isInitialized = false;

    void Start()
    {
        InitializeComponents();

        if (isInitialized && autoStart)
        {
            StartGame();
        }
    }

    void InitializeComponents()
    {
        // 获取ShapeButtom对象（当前脚本组件）
        shapeButtom = GetComponent<Image>();
        originalButtomColor = shapeButtom.color;

        // 查找子物体
        shapeGrey = FindChildRectTransform(shapeGreyName);
        shapeRed = FindChildRectTransform(shapeRedName);
        shapeHand = FindChildRectTransform(shapeHandName);

        if (shapeGrey != null && shapeRed != null && shapeHand != null)
        {
            handOriginalPosition = shapeHand.anchoredPosition;
            isInitialized = true;
        }
        else
        {
            Debug.LogError("无法找到所有必需的UI组件，请检查子物体名称设置");
        }
    }

    RectTransform FindChildRectTransform(string childName)
    {
        // 首先尝试直接查找子物体
        Transform childTransform = transform.Find(childName);
        // transform.Find only matches direct children or a slash path. Failing that, every
        // descendant is searched, inactive ones included, and the first name match in hierarchy
        // order wins.
        if (childTransform != null)
        {
            return childTransform.GetComponent<RectTransform>();
        }

        // 如果直接子级找不到，尝试在所有子孙级查找
        foreach (Transform child in GetComponentsInChildren<Transform>(true))
        {
            if (child.name == childName)
            {
                return child.GetComponent<RectTransform>();
            }
        }

        Debug.LogError($"找不到子物体: {childName}");
        return null;
    }


    // 开始游戏
    public void StartGame()
    {
        if (!isInitialized) return;

        // Restores colour and hand position and clears both flags, so this also restarts a game
        // that ended in success.
        isMoving = true;
        moveDirection = 1;
        isChecking = false;
        shapeButtom.color = originalButtomColor;
        shapeHand.anchoredPosition = handOriginalPosition;
        onGameStart?.Invoke();
    }

    void Update()
    {
        if (isInitialized && isMoving)
        {
            MoveShapeHand();
        }
    }

    void MoveShapeHand()
    {
        Vector2 handPos = shapeHand.anchoredPosition;
        // Example: moveSpeed 200 at 0.02 s per frame moves the hand 4 units.
        float moveAmount = moveDirection * moveSpeed * Time.deltaTime;
        handPos.x += moveAmount;

        // The limits come from the grey shape's own rect and are applied to the hand's anchored x.
        float grayLeftX = shapeGrey.rect.xMin;
        float grayRightX = shapeGrey.rect.xMax;

        // Overshooting either limit clamps to it and reverses direction, so the hand stays between
        // the two ends.
        if (handPos.x >= grayRightX)
        {
            handPos.x = grayRightX;
            moveDirection = -1;
        }
        else if (handPos.x <= grayLeftX)
        {
            handPos.x = grayLeftX;
            moveDirection = 1;
        }

        shapeHand.anchoredPosition = handPos;
    }

    // Button的点击事件
    public void OnPointerDown(PointerEventData eventData)
    {
        if (isInitialized && isMoving && !isChecking)
        {
            // Movement stops at once so that the position tested after the dip is the one the
            // press caught.
            isMoving = false;
            isChecking = true;

            // 播放抖动音效
            PlayShakeSound();

            ShakeHand();
        }
    }

    void ShakeHand()
    {
        Vector2 originalPos = shapeHand.anchoredPosition;
        // The dip goes shakeDistance down and back, taking shakeDuration each way, before the
        // position is checked.
        Vector2 shakeOffset = Vector2.down * shakeDistance;

        // 垂直抖动
        Sequence shakeSequence = DOTween.Sequence();
        shakeSequence.Append(shapeHand.DOAnchorPos(originalPos + shakeOffset, shakeDuration))
                    .Append(shapeHand.DOAnchorPos(originalPos, shakeDuration))
                    .OnComplete(() => CheckPosition());
    }

    void CheckPosition()
    {
        Vector3[] corners = new Vector3[4];
        shapeHand.GetWorldCorners(corners);
        // GetWorldCorners lists bottom-left first and bottom-right last, so entries 0 and 3 give
        // the left and right x.
        float handLeftX = corners[0].x;
        float handRightX = corners[3].x;

        Vector3[] redCorners = new Vector3[4];
        shapeRed.GetWorldCorners(redCorners);
        float redLeftX = redCorners[0].x;
        float redRightX = redCorners[3].x;

        // Success needs the whole hand inside the red zone horizontally. With red spanning 100 to
        // 200, a hand at 110–150 succeeds and one at 90–130 fails.
        if (handLeftX >= redLeftX && handRightX <= redRightX)
        {
            FlashButtom(successColor);
            PlaySuccessSound();
            // isMoving and isChecking stay as they are, so the hand stays still and presses are
            // ignored until StartGame or ResetGame.
            onSuccess?.Invoke();
        }
        else
        {
            FlashButtom(failColor);
            PlayFailSound();
            onFail?.Invoke();
            // 失败时自动重新开始
            isMoving = true;
            isChecking = false;
        }
    }

    // 闪烁ShapeButtom
    void FlashButtom(Color flashColor)
    {
        // Goes to the flash colour in half of flashDuration and back to the original colour in the
        // other half.
        Sequence flashSequence = DOTween.Sequence();
        flashSequence.Append(shapeButtom.DOColor(flashColor, flashDuration / 2))
                    .Append(shapeButtom.DOColor(originalButtomColor, flashDuration / 2));
    }

    // 音效播放方法
    void PlayShakeSound()
    {
        if (shakeSound != null)
        {
            AudioSource.PlayClipAtPoint(
                shakeSound,
                Camera.main.transform.position,
                soundVolume
            );
        }
    }

    void PlaySuccessSound()
    {
        if (successSound != null)
        {
            AudioSource.PlayClipAtPoint(
                successSound,
                Camera.main.transform.position,
                soundVolume
            );
        }
    }

    void PlayFailSound()
    {
        if (failSound != null)
        {
            AudioSource.PlayClipAtPoint(
                failSound,
                Camera.main.transform.position,
                soundVolume
            );
        }
    }

    /// <summary>
    /// Unlike StartGame, this leaves the hand stopped and raises no event.
    /// </summary>
    public void ResetGame()
    {
        if (!isInitialized) return;

        isMoving = false;
        isChecking = false;
        shapeButtom.color = originalButtomColor;
        shapeHand.anchoredPosition = handOriginalPosition;
    }
}
