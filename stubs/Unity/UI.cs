// Stand-in for Unity's UI, events and event system (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems):
// not Unity. Components hold their state; the console (TouchConsole) presses, types and slides them; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T>(T arg);

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction a) => listeners.Add(a);
        public void Invoke() { foreach (var a in listeners.ToArray()) a(); }
    }

    public class UnityEvent<T> : UnityEventBase
    {
        readonly List<UnityAction<T>> listeners = new List<UnityAction<T>>();
        public void AddListener(UnityAction<T> a) => listeners.Add(a);
        public void Invoke(T arg) { foreach (var a in listeners.ToArray()) a(arg); }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }
    public class PointerEventData : BaseEventData { }

    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IScrollHandler { void OnScroll(PointerEventData eventData); }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick }

    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent : Events.UnityEvent<BaseEventData> { }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public Sprite overrideSprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public void Select() { }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public Graphic targetGraphic;
    }

    public class InputField : Selectable
    {
        /// <summary>
        /// Setting text fires no event here, unlike Unity's InputField, which invokes
        /// onValueChanged.
        /// </summary>
        public string text = "";
    }

    public class Toggle : Selectable
    {
        /// <summary>
        /// A plain field here, so setting it fires no event, unlike Unity's Toggle, whose isOn
        /// setter invokes onValueChanged.
        /// </summary>
        public bool isOn;
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        public List<OptionData> options = new List<OptionData>();
        int val;
        /// <summary>
        /// Clamps as Unity does but fires no event, whereas Unity's Dropdown invokes onValueChanged
        /// when the value changes.
        /// </summary>
        public int value { get => val; set => val = Math.Max(0, Math.Min(value, options.Count - 1)); }
        public void ClearOptions() { options.Clear(); val = 0; }
        public void AddOptions(List<string> list) => options.AddRange(list.Select(s => new OptionData(s)));
    }

    public class Slider : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged = new SliderEvent();
        public Direction direction;
        /// <summary>
        /// Defaults to true in this stub, unlike Unity's Slider, where wholeNumbers starts false.
        /// </summary>
        public bool wholeNumbers = true;
        float min, max = 1, val;

        public float minValue { get => min; set { min = value; Set(val); } }
        public float maxValue { get => max; set { max = value; Set(val); } }
        public float value { get => val; set => Set(value); }

        void Set(float v)
        {
            v = Math.Max(min, Math.Min(max, v));
            if (wholeNumbers) v = Mathf.Round(v);
            if (v == val) return;
            val = v;
            onValueChanged.Invoke(v);
        }

        public void SetDirection(Direction d, bool includeRectLayouts) => direction = d;
    }

    public class Scrollbar : Selectable
    {
        public float value;
    }

    public class ScrollRect : Behaviour
    {
        public bool vertical = true;
        /// <summary>
        /// Empty here, so drags and the scroll wheel move nothing, unlike Unity's ScrollRect.
        /// </summary>
        public void OnBeginDrag(PointerEventData e) { }
        public void OnDrag(PointerEventData e) { }
        public void OnEndDrag(PointerEventData e) { }
        public void OnScroll(PointerEventData e) { }
    }

    public class CanvasScaler : Behaviour
    {
        public float scaleFactor = 1;
    }

    public class AspectRatioFitter : Behaviour
    {
        public float aspectRatio = 1;
    }

    public class GridLayoutGroup : Behaviour
    {
        public Vector2 cellSize;
    }
}

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }
}
