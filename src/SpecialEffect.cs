/*
 * Plays a one-time hit effect on this Image as soon as it starts. A shake and a repeated bright
 * flash run together in one DOTween sequence, and a negative material and shutter sound switch in
 * partway through. At the end the original material returns and OnCompleteEvents fire. OnDestroy
 * restores the material if the object is removed before that.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(Image))]
public class SpecialEffect : MonoBehaviour
{
    [Header("References")]
    public AudioClip _shutterSound;
    public UnityEvent OnCompleteEvents;
    [SerializeField] private Material _negativeMaterial;
    private Image _targetImage;
    private Material _originalMaterial;
    private Color _originalColor;
    private Material _negativeInstance;

    [Header("Settings")]
    [SerializeField] private float _effectDuration = 0.8f;
    [SerializeField] private float _shakeStrength = 15f;
    [SerializeField] private float _flashIntensity = 3f;

    /// <summary>
    /// Seconds from the start of the sequence, not a fraction of it; with the defaults this is 0.2
    /// s into the 0.8-second run.
    /// </summary>
    [SerializeField][Range(0, 1)] private float _negativeTriggerTime = 0.2f;

    private void Awake()
    {
        _targetImage = GetComponent<Image>();
        _originalMaterial = _targetImage.material;
        _originalColor = _targetImage.color;
    }

    private void Start()
    {
        StartCoroutine(EffectRoutine());
    }

    private IEnumerator EffectRoutine()
    {
        // 创建负片材质实例
        _negativeInstance = new Material(_negativeMaterial);

        // 创建复合动画序列
        Sequence seq = DOTween.Sequence();

        // 1. 震动动画
        seq.Join(transform.DOShakePosition(
            duration: _effectDuration,
            strength: new Vector3(_shakeStrength, _shakeStrength, 0),
            vibrato: 20,
            randomness: 50,
            fadeOut: false
        ));

        // 2. 闪光动画
        seq.Join(_targetImage.DOColor(Color.white * _flashIntensity, 0.1f)
            .SetLoops(6, LoopType.Yoyo)
            .SetEase(Ease.Flash));



        // 3. 负片效果（在闪光高峰时触发）
        seq.InsertCallback(_negativeTriggerTime, () =>
        {
            _targetImage.material = _negativeInstance;
            AudioSource.PlayClipAtPoint(_shutterSound, Camera.main.transform.position, 0.8f);
            Debug.Log($"负片效果在 {_negativeTriggerTime} 秒触发");
        });

        // 动画完成时恢复
        seq.OnComplete(() =>
        {
            _targetImage.material = _originalMaterial;
            Destroy(_negativeInstance);
            OnCompleteEvents?.Invoke();
        });

        // 生命周期绑定
        seq.SetLink(gameObject);
        // The coroutine ends after one frame, and the sequence keeps running on its own. Its
        // length is the longer of the 0.8-second shake and the six 0.1-second flash loops (0.6 s).
        // The flash ends on the starting colour because the yoyo count is even.
        yield return null;
    }

    private void OnDestroy()
    {
        DOTween.Kill(this);
        // Also restores the material, and destroys the copy, if the object dies mid-effect before
        // OnComplete runs.
        _targetImage.material = _originalMaterial;
        if (_negativeInstance != null) Destroy(_negativeInstance);
    }
}
