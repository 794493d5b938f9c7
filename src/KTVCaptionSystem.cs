/*
 * Plays karaoke-style captions in two groups. Each line has a fill image whose fillAmount rises
 * linearly from 0 to 1 over the line's fillDuration. Start finds a CanvasGroup for each group's
 * container, hides both groups and zeroes every fill, then starts LyricsSequence. That coroutine
 * shows group one, fills its lines one after another, and fades the group out. It then does the
 * same for group two and invokes onAllLyricsCompleted. The isPlaying flag and the stored coroutine
 * keep runs from overlapping, and ResetLyrics stops a run and clears all fills.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class KTVCaptionSystem : MonoBehaviour
{
    [System.Serializable]
    public class LyricLine
    {
        public Image backgroundImage;
        public Image fillImage;
        /// <summary>
        /// Range only limits the inspector slider; values set from code are not clamped.
        /// </summary>
        [Range(0.5f, 10f)]
        public float fillDuration = 2f;
        /// <summary>
        /// Waited after this line's fill finishes and before the next line of the group starts. It
        /// is skipped after the group's last line.
        /// </summary>
        public float delayAfterPrevious = 0.5f;
    }

    public List<LyricLine> group1Lines = new List<LyricLine>();
    public List<LyricLine> group2Lines = new List<LyricLine>();

    [Header("歌词组设置")]
    public Transform group1Container;
    public Transform group2Container;

    [Header("时间设置")]
    [Range(0.1f, 2f)]
    public float groupTransitionTime = 0.5f;
    [Range(0f, 5f)]
    public float startDelay = 0f;

    [Header("事件")]
    public UnityEngine.Events.UnityEvent onAllLyricsCompleted;

    // 歌词组容器CanvasGroup
    private CanvasGroup group1CanvasGroup;
    private CanvasGroup group2CanvasGroup;

    // 状态跟踪
    private bool isPlaying = false;
    private Coroutine lyricCoroutine;

    private void Start()
    {
        // 如果有容器组件且没有手动设置，尝试从第一句歌词获取
        if (group1Container == null && group1Lines.Count > 0 && group1Lines[0].backgroundImage != null)
        {
            // Falls back to the parent of the first line's background, so the CanvasGroup ends up
            // on the object that holds the lines.
            group1Container = group1Lines[0].backgroundImage.transform.parent;
        }

        if (group2Container == null && group2Lines.Count > 0 && group2Lines[0].backgroundImage != null)
        {
            group2Container = group2Lines[0].backgroundImage.transform.parent;
        }

        // 获取容器的CanvasGroup组件(如果没有则添加)
        group1CanvasGroup = GetOrCreateCanvasGroup(group1Container);
        group2CanvasGroup = GetOrCreateCanvasGroup(group2Container);

        // 初始化歌词状态
        InitializeLyrics();

        // 启动歌词播放
        if (startDelay > 0)
        {
            StartCoroutine(StartAfterDelay());
        }
        else
        {
            StartLyrics();
        }
    }

    private IEnumerator StartAfterDelay()
    {
        yield return new WaitForSeconds(startDelay);
        StartLyrics();
    }

    private CanvasGroup GetOrCreateCanvasGroup(Transform container)
    {
        if (container == null) return null;

        CanvasGroup canvasGroup = container.GetComponent<CanvasGroup>();
        if (canvasGroup == null)
        {
            // Added at runtime when missing, so a group's alpha, interaction and raycast blocking
            // can all be switched together.
            canvasGroup = container.gameObject.AddComponent<CanvasGroup>();
        }
        return canvasGroup;
    }

    private void InitializeLyrics()
    {
        // 默认隐藏所有歌词组
        HideAllGroups();

        // 初始化所有填充条的状态
        InitializeFillImages(group1Lines);
        InitializeFillImages(group2Lines);
    }

    private void HideAllGroups()
    {
        SetGroupVisibility(group1CanvasGroup, false);
        SetGroupVisibility(group2CanvasGroup, false);
    }

    private void SetGroupVisibility(CanvasGroup group, bool visible)
    {
        // Null groups are ignored, so a group without a container plays its lines with no show,
        // hide or fade.
        if (group == null) return;

        group.alpha = visible ? 1f : 0f;
        group.interactable = visible;
        group.blocksRaycasts = visible;
    }

    private void InitializeFillImages(List<LyricLine> lines)
    {
        foreach (var line in lines)
        {
            if (line.fillImage != null)
            {
                // 确保是Filled类型并从左到右填充
                SetFillMethod(line.fillImage, Image.FillMethod.Horizontal, Image.OriginHorizontal.Left);
                line.fillImage.fillAmount = 0f; // 初始状态为未填充
                line.fillImage.gameObject.SetActive(true);
            }
            if (line.backgroundImage != null)
            {
                line.backgroundImage.color = Color.white; // 重置背景为白色
                line.backgroundImage.gameObject.SetActive(true);
            }
        }
    }

    private void SetFillMethod(Image image, Image.FillMethod method, Image.OriginHorizontal origin)
    {
        if (image == null) return;

        // 确保Image类型为Filled
        image.type = Image.Type.Filled;
        image.fillMethod = method;
        image.fillOrigin = (int)origin;
    }

    /// <summary>
    /// 开始歌词播放(可通过代码或按钮调用)
    /// </summary>
    public void StartLyrics()
    {
        // Blocks a second start while a run is active. The flag clears only at the end of
        // LyricsSequence or in ResetLyrics.
        if (isPlaying) return;

        isPlaying = true;

        // 停止可能存在的旧协程
        if (lyricCoroutine != null)
        {
            StopCoroutine(lyricCoroutine);
        }

        lyricCoroutine = StartCoroutine(LyricsSequence());
    }

    private IEnumerator LyricsSequence()
    {
        // 确保所有组都是隐藏的
        HideAllGroups();

        // 显示第一组
        SetGroupVisibility(group1CanvasGroup, true);

        // 播放第一组的所有歌词
        yield return PlayLyricGroupSequentially(group1Lines);

        // 淡出第一组(如果需要)
        if (group1CanvasGroup != null)
        {
            // WaitForCompletion suspends the coroutine until the fade ends, so group two appears
            // only after group one has fully faded.
            yield return group1CanvasGroup.DOFade(0f, groupTransitionTime).WaitForCompletion();
            SetGroupVisibility(group1CanvasGroup, false);
        }

        // 显示第二组
        HideAllGroups(); // 确保第一组完全隐藏
        SetGroupVisibility(group2CanvasGroup, true);

        // 播放第二组的所有歌词
        yield return PlayLyricGroupSequentially(group2Lines);

        // 淡出第二组(如果需要)
        if (group2CanvasGroup != null)
        {
            yield return group2CanvasGroup.DOFade(0f, groupTransitionTime).WaitForCompletion();
            SetGroupVisibility(group2CanvasGroup, false);
        }
        onAllLyricsCompleted.Invoke();

        isPlaying = false;
    }

    /// <summary>
    /// 依次播放一组中的每句歌词（等前一句完成后再播放下一句）
    /// </summary>
    private IEnumerator PlayLyricGroupSequentially(List<LyricLine> lines)
    {
        if (lines == null || lines.Count == 0) yield break;

        // 依次播放每句歌词
        for (int i = 0; i < lines.Count; i++)
        {
            LyricLine line = lines[i];

            // 确保填充图片启用
            if (line.fillImage != null)
            {
                // A line with no fill image plays nothing but still waits its delayAfterPrevious.
                line.fillImage.gameObject.SetActive(true);

                // 先播放当前歌词，等待其填充动画完成
                yield return PlaySingleLine(line);
            }

            // 不是最后一句才需要额外延迟
            if (i < lines.Count - 1 && line.delayAfterPrevious > 0)
            {
                // With three lines of fillDuration 2 and delay 0.5, a group takes 2 + 0.5 + 2 +
                // 0.5 + 2 = 7 s, plus groupTransitionTime for its fade.
                yield return new WaitForSeconds(line.delayAfterPrevious);
            }
        }
    }

    private IEnumerator PlaySingleLine(LyricLine line)
    {
        // The linear ease advances the fill at a constant rate, so fillAmount reaches 1 exactly
        // after fillDuration seconds.
        if (line.fillImage == null) yield break;

        // 使用DOTween实现从左到右的填充动画
        var tween = line.fillImage.DOFillAmount(1f, line.fillDuration)
            .SetEase(Ease.Linear);

        // 等待动画完成
        yield return tween.WaitForCompletion();
    }

    /// <summary>
    /// 重置歌词系统
    /// </summary>
    public void ResetLyrics()
    {
        // 停止可能正在进行的协程
        if (lyricCoroutine != null)
        {
            // Stopping the coroutine does not stop a running fill or fade tween; those are killed
            // below.
            StopCoroutine(lyricCoroutine);
            lyricCoroutine = null;
        }

        // Clearing the flag lets the next StartLyrics call begin a new run.
        isPlaying = false;

        // 隐藏所有组
        if (group1CanvasGroup != null) group1CanvasGroup.DOKill();
        if (group2CanvasGroup != null) group2CanvasGroup.DOKill();
        HideAllGroups();

        // 重置所有填充图片
        ResetFillImages(group1Lines);
        ResetFillImages(group2Lines);
    }

    private void ResetFillImages(List<LyricLine> lines)
    {
        foreach (var line in lines)
        {
            if (line.fillImage != null)
            {
                // Killing the fill tween before zeroing keeps a running fill from pushing
                // fillAmount back up.
                line.fillImage.DOKill();
                line.fillImage.fillAmount = 0f; // 重置为未填充状态
            }
        }
    }

    // 测试用的上下文菜单方法
    [ContextMenu("测试歌词")]
    public void TestLyrics()
    {
        // Resetting first clears the isPlaying guard and sets the fills back to 0, so the run
        // starts from empty bars.
        ResetLyrics();
        StartLyrics();
    }

    [ContextMenu("重置歌词")]
    public void ResetLyricsCommand()
    {
        ResetLyrics();
    }

    [ContextMenu("显示所有歌词")]
    public void ShowAllLyrics()
    {
        // Shows both groups at once. The next LyricsSequence step or HideAllLyrics hides them
        // again.
        SetGroupVisibility(group1CanvasGroup, true);
        SetGroupVisibility(group2CanvasGroup, true);
    }

    [ContextMenu("隐藏所有歌词")]
    public void HideAllLyrics()
    {
        HideAllGroups();
    }
}
