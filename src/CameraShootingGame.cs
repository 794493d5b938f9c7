/*
 * Runs a shutter timing mini-game on a UI image. A looping tween ramps the image's blur up to
 * `_maxBlurStrength`, snaps it back into focus, and briefly sets `_isClearPhase`. A shutter press
 * during that window pauses the loop, plays a flash and a sound, waits, raises `_onShutterSuccess`
 * and then resumes. A press outside the window plays a shake-and-tint penalty. `_isProcessing`
 * ignores presses while a success is still being handled.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class CameraShootingGame : MonoBehaviour
{
    [Header("UI References")]
    [SerializeField] private Image _shootingBackground;
    [SerializeField] private Button _shutterButton;
    [SerializeField] private AudioClip _shutterSound;

    [Header("Game Timing (Optimal Settings)")]
    [SerializeField, Range(1.5f, 3f)] private float _blurDuration = 2.2f;
    /// <summary>
    /// The clear flag stays up for `_clearWindow - 0.15` seconds after focusing. The range's
    /// minimum of 0.2 keeps that interval positive.
    /// </summary>
    [SerializeField, Range(0.2f, 0.5f)] private float _clearWindow = 0.35f;
    [SerializeField] private float _maxBlurStrength = 12f;

    [Header("Penalty Effects")]
    [SerializeField] private Color _penaltyColor = new Color(1f, 0.3f, 0.3f, 0.6f);
    [SerializeField] private float _penaltyShakeStrength = 25f;

    [Header("Reward Effects")]
    [SerializeField] private float _shutterDelay = 0.4f;
    [SerializeField] private float _flashIntensity = 2.5f;

    [Header("Game Events")]
    [SerializeField] private UnityEvent _onShutterSuccess;

    private Material _blurMaterial;
    private bool _isClearPhase;
    private Sequence _gameLoop;
    private Sequence _penaltySequence;
    private bool _isProcessing;
    private Color _originalBackgroundColor;
    private Camera _mainCamera;

    /// <summary>
    /// Caching the property IDs avoids a string lookup on every `SetFloat` call from the tweens.
    /// </summary>
    private static readonly int BlurAmountID = Shader.PropertyToID("_BlurAmount");
    private static readonly int FlashIntensityID = Shader.PropertyToID("_FlashIntensity");

    void Start()
    {
        _mainCamera = Camera.main;
        _originalBackgroundColor = _shootingBackground.color;
        
        // 创建新的模糊材质
        Shader blurShader = Shader.Find("Custom/BlurCamera");
        // If the shader is missing, Start returns before the loop and the button listener are set
        // up. The shutter button then does nothing.
        if (blurShader == null) {
            Debug.LogError("BlurCamera shader not found! Please make sure the shader exists.");
            return;
        }
        
        // Each instance gets its own material, so tweening its floats never changes a shared
        // asset. `OnDestroy` destroys this material.
        _blurMaterial = new Material(blurShader);
        _shootingBackground.material = _blurMaterial;
        
        SetupGameLoop();
        _shutterButton.onClick.AddListener(OnShutterPressed);
    }

    private void SetupGameLoop()
    {
        // With the defaults, one cycle is 2.2 s of blurring, 0.15 s of refocusing, and 0.2 s in
        // the clear phase, for a total of 2.55 s. The cycle repeats forever and is killed along
        // with this GameObject.
        _gameLoop = DOTween.Sequence()
            // 精确的模糊时间线
            .Append(
                DOTween.To(() => 0f, x => _blurMaterial.SetFloat(BlurAmountID, x),
                    _maxBlurStrength, _blurDuration)
                      .SetEase(Ease.InOutSine))
            .Append(
                DOTween.To(() => _maxBlurStrength, x => _blurMaterial.SetFloat(BlurAmountID, x),
                    0, 0.15f) // 模拟对焦
                      .SetEase(Ease.OutBack))
            .AppendCallback(() => _isClearPhase = true)
            .AppendInterval(_clearWindow - 0.15f)
            .AppendCallback(() => _isClearPhase = false)
            // 流畅的无限循环
            .SetLoops(-1)
            .SetLink(gameObject);
    }

    private void OnShutterPressed()
    {
        if (_isProcessing) return;

        if (_isClearPhase)
        {
            StartCoroutine(ProcessSuccessfulShot());
        }
        else
        {
            ProcessFailedShot();
        }
    }

    private IEnumerator ProcessSuccessfulShot()
    {
        _isProcessing = true;
        // Pausing freezes both the blur and the flag. `Play` continues from the paused point, so
        // any clear time left in the window is still open after resuming.
        _gameLoop.Pause();

        try
        {
            // 视觉效果
            _blurMaterial.SetFloat(FlashIntensityID, _flashIntensity);
            // The flash fades from `_flashIntensity` to 0 over 0.3 s and runs while the coroutine
            // waits.
            DOTween.To(() => _flashIntensity, x => _blurMaterial.SetFloat(FlashIntensityID, x),
                0, 0.3f).SetEase(Ease.OutExpo);

            // 使用指定的快门音效
            if (_shutterSound != null && _mainCamera != null)
            {
                AudioSource.PlayClipAtPoint(_shutterSound, _mainCamera.transform.position, 0.8f);
            }

            yield return new WaitForSeconds(_shutterDelay);
            _onShutterSuccess.Invoke();
        }
        finally
        {
            _isProcessing = false;
            // The loop is resumed only if it still exists and has not been killed.
            if (_gameLoop != null && _gameLoop.IsActive())
            {
                _gameLoop.Play();
            }
        }
    }

    private void ProcessFailedShot()
    {
        // A miss shakes the button and tints the background, then fades back to the colour saved
        // at Start. A penalty still playing is completed first, so the next shake starts from rest.
        _penaltySequence.Kill(true);
        _penaltySequence = DOTween.Sequence()
            .Append(_shutterButton.transform.DOShakePosition(0.5f,
                    new Vector3(_penaltyShakeStrength, _penaltyShakeStrength * 0.6f, 0)))
            .Join(_shootingBackground.DOColor(_penaltyColor, 0.1f))
            .Append(_shootingBackground.DOColor(_originalBackgroundColor, 0.4f))
            .SetLink(gameObject)
            .Play();
    }

    private void OnDestroy()
    {
        // The loop is killed explicitly before the runtime material it writes to is destroyed.
        _gameLoop?.Kill();
        if (_blurMaterial != null)
        {
            Destroy(_blurMaterial);
        }
    }
}
