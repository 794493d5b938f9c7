// Stand-in for UnityEngine.Events, UnityEngine.EventSystems, UnityEngine.UI, the Input System and
// TextMeshPro: the members src/ calls, with the state and rules of shared/STANDIN.md.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> listeners = new List<Delegate>();
        internal UnityEventBase Copy()
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            copy.listeners.AddRange(listeners);
            return copy;
        }
        public void RemoveAllListeners() => listeners.Clear();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void Invoke() { foreach (UnityAction a in listeners.ToList()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in listeners.ToList()) a(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
    }

    public class PointerEventData
    {
        /// <summary>
        /// The event system argument is ignored here; Unity's constructor stores it.
        /// </summary>
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
        public Camera pressEventCamera { get; set; }
        public bool used { get; private set; }
        public void Use() => used = true;
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public Material material { get; set; }
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public enum OriginHorizontal { Left, Right }
        float _fillAmount = 1f;
        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; }
        public int fillOrigin { get; set; }
        public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        /// <summary>
        /// Found with GetComponent on the button's own object, whereas Unity returns the target
        /// graphic cast to Image.
        /// </summary>
        public Image image => GetComponent<Image>();

        /// <summary>
        /// Only the button's own flag is checked; Unity also requires the left pointer button and
        /// honours an enclosing CanvasGroup's interactable.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable) onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        float _value;
        public float minValue { get; set; } = 0f;
        public float maxValue { get; set; } = 1f;
        /// <summary>
        /// Clamped when set, with no event; Unity's Slider also raises onValueChanged and re-clamps
        /// the value when minValue or maxValue changes.
        /// </summary>
        public float value { get => _value; set => _value = Mathf.Clamp(value, minValue, maxValue); }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        bool _isOn;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public bool isOn
        {
            get => _isOn;
            set { if (_isOn == value) return; _isOn = value; onValueChanged.Invoke(value); }
        }
    }

    public class CanvasScaler : MonoBehaviour
    {
        public float matchWidthOrHeight { get; set; }
    }
}

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        float _alpha = 1f;
        public float alpha { get => _alpha; set => _alpha = Mathf.Clamp01(value); }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}

namespace UnityEngine.InputSystem
{
    public class InputControl
    {
        static readonly List<InputControl> all = new List<InputControl>();
        protected InputControl() { all.Add(this); }
        internal virtual void Clear() { }
        internal static void ReleaseAll() { foreach (var c in all) c.Clear(); }
    }

    /// <summary>A key or button: isPressed until Release; the was... flags hold in the next frame only.</summary>
    public class ButtonControl : InputControl
    {
        int pressedFrame = -1, releasedFrame = -1;
        public bool isPressed { get; private set; }
        public bool wasPressedThisFrame => Time.frameCount == pressedFrame;
        public bool wasReleasedThisFrame => Time.frameCount == releasedFrame;
        public void Press() { isPressed = true; pressedFrame = Time.frameCount + 1; }
        public void Release() { isPressed = false; releasedFrame = Time.frameCount + 1; }
        internal override void Clear() { isPressed = false; pressedFrame = releasedFrame = -1; }
    }

    public class KeyControl : ButtonControl { }

    public class Vector2Control : InputControl
    {
        Vector2 value;
        public Vector2 ReadValue() => value;
        public void Set(Vector2 v) => value = v;
        internal override void Clear() => value = Vector2.zero;
    }

    public class Keyboard
    {
        internal static readonly Keyboard connected = new Keyboard();
        /// <summary>Null on a device with no keyboard: a run may set it so; Host.Reset plugs it back.</summary>
        public static Keyboard current { get; set; } = connected;
        public KeyControl aKey { get; } = new KeyControl();
        public KeyControl dKey { get; } = new KeyControl();
        public KeyControl leftArrowKey { get; } = new KeyControl();
        public KeyControl rightArrowKey { get; } = new KeyControl();
    }

    public class Mouse
    {
        public static Mouse current { get; } = new Mouse();
        public ButtonControl leftButton { get; } = new ButtonControl();
        public Vector2Control position { get; } = new Vector2Control();
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text { get; set; } = "";
    }
}
