/*
 * Plays a configured list of UI image reveals as one DOTween sequence, with fades and one-shot
 * sounds. StartAnimationSequence hides every listed image and sets its alpha to 0. It then
 * appends, for each item, a wait, an optional hide of another image, a show, and an optional later
 * hide. The show and hide steps are callbacks that start their own fade tweens. _isPlaying blocks
 * restarts until the sequence completes or StopAnimationSequence kills it, which OnDisable also
 * does.
 */
using UnityEngine;
using UnityEngine.UI; // 使用UI Image
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.Events;

public class HorrorImageAnimation : MonoBehaviour
{
    /// <summary>
    /// Delays are counted from the end of the previous item's steps, not from the start of the
    /// sequence.
    /// </summary>
    [System.Serializable]
    public class ImageAnimationItem
    {
        [Header("显示设置")]
        public Image imageToShow;             // 要显示的UI Image
        public float showDelay;              // 显示延迟
        
        [Header("隐藏设置")]
        public Image imageToHide;            // 要隐藏的UI Image
        public float hideDelay;              // 隐藏延迟
        
        [Header("音效设置")]
        public AudioClip showSound;          // 显示音效
        public AudioClip hideSound;          // 隐藏音效
        [Range(0f, 1f)]
        public float soundVolume = 1f;       // 音量
        
        [Header("动画效果")]
        public float fadeDuration = 0.2f;    // 渐变持续时间
        public Ease fadeEase = Ease.Linear;  // 渐变缓动函数
    }

    [Space(10)]
    public List<ImageAnimationItem> animationSequence = new List<ImageAnimationItem>();
    [Space(10)]
    public UnityEvent onSequenceStart;       // 开始事件
    public UnityEvent onSequenceComplete;    // 完成事件

    private Sequence _animationSequence;     // 主动画序列
    private bool _isPlaying = false;         // 是否正在播放

    public void StartAnimationSequence()
    {
        // A second call while playing is ignored rather than restarting the sequence.
        if (_isPlaying) return;
        _isPlaying = true;

        ResetAllImages();
        onSequenceStart?.Invoke();

        _animationSequence = DOTween.Sequence();

        // 构建动画序列
        foreach (ImageAnimationItem item in animationSequence)
        {
            // An item without an image to show is skipped whole, including its hide.
            if (item.imageToShow == null) continue;

            // 处理显示
            _animationSequence.AppendInterval(item.showDelay);
            
            // 如果同时需要隐藏，先隐藏
            if (item.imageToHide != null && item.hideDelay <= item.showDelay)
            {
                // When hideDelay is not after showDelay, the hide runs first and the show follows
                // 0.1 s later, so both share the showDelay wait.
                _animationSequence.AppendCallback(() => HideImage(
                    item.imageToHide,
                    item.fadeDuration,
                    item.fadeEase,
                    item.hideSound,
                    item.soundVolume
                ));
                _animationSequence.AppendInterval(0.1f); // 短暂间隔让淡出效果明显
            }
            
            // The callback only starts the fade, and the sequence moves on at once, so the next
            // wait overlaps the fade rather than following it.
            _animationSequence.AppendCallback(() => ShowImage(
                item.imageToShow,
                item.fadeDuration,
                item.fadeEase,
                item.showSound,
                item.soundVolume
            ));

            // 处理延迟隐藏
            if (item.imageToHide != null && item.hideDelay > item.showDelay)
            {
                // Only the difference is waited: showDelay 1 and hideDelay 3 give wait 1, show,
                // wait 2, hide, so the hide lands 3 s after the item began.
                _animationSequence.AppendInterval(item.hideDelay - item.showDelay);
                _animationSequence.AppendCallback(() => HideImage(
                    item.imageToHide,
                    item.fadeDuration,
                    item.fadeEase,
                    item.hideSound,
                    item.soundVolume
                ));
            }
        }

        // Clears the guard and raises the event only on natural completion; killing the sequence
        // skips both.
        _animationSequence.OnComplete(() => {
            _isPlaying = false;
            onSequenceComplete?.Invoke();
        });
    }

    /// <summary>
    /// Activates the image, drops its alpha to 0 and fades it to 1, keeping its RGB. When a clip is
    /// set, the sound plays at the main camera position, so a camera tagged MainCamera must exist.
    /// </summary>
    private void ShowImage(Image image, float duration, Ease ease, AudioClip sound, float volume)
    {
        if (image == null) return;

        // 确保图片处于激活状态
        image.gameObject.SetActive(true);
        
        // 设置初始透明度为0
        image.color = new Color(image.color.r, image.color.g, image.color.b, 0f);

        // 淡入效果
        image.DOFade(1f, duration)
            .SetEase(ease);

        // 播放音效
        if (sound != null)
        {
            AudioSource.PlayClipAtPoint(sound, Camera.main.transform.position, volume);
        }
    }

    /// <summary>
    /// The GameObject is deactivated only after the fade reaches 0.
    /// </summary>
    private void HideImage(Image image, float duration, Ease ease, AudioClip sound, float volume)
    {
        // An image that is already inactive is left alone and its hide sound is not played, so
        // hiding an image that was never shown stays silent.
        if (image == null || !image.gameObject.activeSelf) return;

        // 淡出效果
        image.DOFade(0f, duration)
            .SetEase(ease)
            .OnComplete(() => image.gameObject.SetActive(false));

        // 播放音效
        if (sound != null)
        {
            AudioSource.PlayClipAtPoint(sound, Camera.main.transform.position, volume);
        }
    }

    public void StopAnimationSequence()
    {
        // The guard clears only when a live sequence is killed; fades already started by callbacks
        // keep running.
        if (_animationSequence != null && _animationSequence.IsActive())
        {
            _animationSequence.Kill();
            _isPlaying = false;
        }
    }

    /// <summary>
    /// Both the shown and the hidden image of each item end inactive with alpha 0, so every item
    /// starts from invisible.
    /// </summary>
    public void ResetAllImages()
    {
        foreach (ImageAnimationItem item in animationSequence)
        {
            if (item.imageToShow != null)
            {
                item.imageToShow.gameObject.SetActive(false);
                Color c = item.imageToShow.color;
                item.imageToShow.color = new Color(c.r, c.g, c.b, 0f);
            }
            if (item.imageToHide != null)
            {
                item.imageToHide.gameObject.SetActive(false);
                Color c = item.imageToHide.color;
                item.imageToHide.color = new Color(c.r, c.g, c.b, 0f);
            }
        }
    }

    void OnDisable()
    {
        // Images stay in whatever state the sequence had reached.
        StopAnimationSequence();
    }

    // 公共访问方法
    public bool IsPlaying()
    {
        return _isPlaying;
    }
}
