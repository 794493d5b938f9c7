/*
 * Runs a timed four-stage image scare. Awake hides each stage image at zero alpha, and Start
 * launches a coroutine that starts the stages one after another after fixed gaps. Each stage
 * builds its own DOTween sequence that waits, plays a sound and fades the image in. Even-indexed
 * stages then hold and fade out, while odd-indexed stages hold and stay visible. Before each odd
 * stage, the image of the last stage that ran is destroyed. After the final stage, the coroutine
 * waits the longest single-stage time and then raises OnCompleteEvents.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;


public class HorrorSequence : MonoBehaviour
{
    [System.Serializable]
    public class StageConfig
    {
        public Image targetImage;
        [Tooltip("图片显示时长")] public float showDuration = 0.2f;
        [Tooltip("出现延迟时间")] public float appearDelay = 0.1f;
    }

    [Header("阶段配置")]
    [SerializeField] private StageConfig[] _stages = new StageConfig[4];

    [Header("音效配置")]
    public AudioClip _shortSoundEffect;
    public AudioClip _longSoundEffect;

    [Header("事件配置")]
    public UnityEvent OnCompleteEvents;

    private int _currentStageIndex = -1;
    /// <summary>
    /// Gaps waited before each stage, counted from the previous stage's start, so stages begin
    /// about 0, 0.3, 0.9 and 1.8 s in. It has four entries, the same count ValidateComponents
    /// checks.
    /// </summary>
    private readonly float[] _recommendedDelays = { 0f, 0.3f, 0.6f, 0.9f };

    #region 生命周期方法
    private void Awake()
    {
        ValidateComponents();
        InitializeImages();
    }

    private void Start()
    {
        StartCoroutine(PlaySequence());
    }
    #endregion

    #region 核心逻辑
    private void InitializeImages()
    {
        // 隐藏所有图片并重置透明度
        foreach (var stage in _stages)
        {
            if (stage.targetImage != null)
            {
                stage.targetImage.gameObject.SetActive(false);
                stage.targetImage.color = new Color(1f, 1f, 1f, 0f);
            }
        }
    }

    private IEnumerator PlaySequence()
    {
        for (int i = 0; i < _stages.Length; i++)
        {
            yield return new WaitForSeconds(_recommendedDelays[i]);

            // A stage with no image is skipped without updating _currentStageIndex, so the next
            // odd stage destroys the last image that actually played.
            if (_stages[i].targetImage == null) continue;


            // 奇数阶段销毁上一阶段的图片
            if (i % 2 == 1 && _currentStageIndex >= 0)
            {
                SafeDestroyPrevious(_currentStageIndex);
            }

            PlayStage(i);
            _currentStageIndex = i;
        }

       
        // 等待所有动画完成
        yield return new WaitForSeconds(GetLongestDuration());
        OnCompleteEvents?.Invoke();
    }

    private void PlayStage(int index)
    {
        Image currentImage = _stages[index].targetImage;
        currentImage.gameObject.SetActive(true);

        Sequence seq = DOTween.Sequence();

        seq.AppendInterval(_stages[index].appearDelay)
            .AppendCallback(() => PlaySoundEffect(index))
            .Append(currentImage.DOFade(1f, 0.2f).SetEase(Ease.OutQuad));

        // 根据阶段类型处理
        if (IsShortStage(index))
        {
            // Even stages hold for showDuration, fade out over 0.2 s and then deactivate. With
            // defaults that totals 0.1 + 0.2 + 0.2 + 0.2 = 0.7 s.
            seq.AppendInterval(_stages[index].showDuration)
                .Append(
                currentImage.DOFade(0f, 0.2f)
                    .SetEase(Ease.InQuad)
            ).OnComplete(() => currentImage.gameObject.SetActive(false));
        }
        else
        {
            seq.AppendInterval(_stages[index].showDuration);
        }

        seq.SetLink(gameObject);
    }

    private void PlaySoundEffect(int index)
    {
        // Even stages get the short clip at volume 0.8 and odd stages the long clip at 1, played
        // as a one-shot at the main camera's position.
        AudioClip clip = IsShortStage(index) ? _shortSoundEffect : _longSoundEffect;
        if (clip != null)
        {
            AudioSource.PlayClipAtPoint(
                clip,
                Camera.main.transform.position,
                index % 2 == 0 ? 0.8f : 1f);
        }
    }

    private void SafeDestroyPrevious(int index)
    {
        Image prevImage = _stages[index].targetImage;
        if (prevImage != null)
        {
            Destroy(prevImage.gameObject);
        }
    }

    /// <summary>
    /// The longest stage run: appearDelay, the 0.2 s fade-in and showDuration.
    /// </summary>
    private float GetLongestDuration()
    {
        float maxDuration = 0;
        foreach (var stage in _stages)
        {
            // With default values each stage gives 0.1 + 0.2 + 0.2 = 0.5 s.
            maxDuration = Mathf.Max(maxDuration, stage.appearDelay + 0.2f + stage.showDuration);
        }
        return maxDuration;
    }
    #endregion

    #region 辅助方法
    private void ValidateComponents()
    {
        if (_stages.Length != 4)
        {
            Debug.LogError("阶段配置必须包含4个元素！");
            enabled = false;
        }
    }

    private void OnDestroy()
    {
        DOTween.Kill(this);
    }
    private bool IsShortStage(int index) => index % 2 == 0; // 1和3为短暂阶段
    #endregion
}
