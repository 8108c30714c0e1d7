// Stand-in for the Unity engine's UI (UnityEngine.UI), its events (UnityEngine.Events) and pointer
// events (UnityEngine.EventSystems). Not the engine: a plain stand-in whose buttons, fields and
// lists hold their state and call their listeners.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Persistent listeners are what a scene wires in the editor: they are copied with their target
    /// moved to the clone on Instantiate. Listeners added at run time are not copied.
    /// </summary>
    public abstract class UnityEventBase
    {
        readonly List<(Object target, MethodInfo method)> m_Persistent = new List<(Object, MethodInfo)>();

        protected void AddPersistent(Delegate call) => m_Persistent.Add(((Object)call.Target, call.Method));

        protected void InvokePersistent(object[] args)
        {
            foreach (var (target, method) in m_Persistent.ToArray())
            {
                if (target == null) continue;
                try { method.Invoke(target, args); }
                catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }

        internal UnityEventBase CloneFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var (target, method) in m_Persistent)
                copy.m_Persistent.Add((target != null && map.TryGetValue(target, out var t) ? t : target, method));
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> m_Calls = new List<UnityAction>();
        public void AddPersistentListener(UnityAction call) => AddPersistent(call);
        public void AddListener(UnityAction call) => m_Calls.Add(call);
        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (var call in m_Calls.ToArray()) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();
        public void AddPersistentListener(UnityAction<T0> call) => AddPersistent(call);
        public void AddListener(UnityAction<T0> call) => m_Calls.Add(call);
        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (var call in m_Calls.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour { }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public Material material;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public static Selectable currentSelected { get; private set; }
        public void Select() => currentSelected = this;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public string text = string.Empty;
        public SubmitEvent onEndEdit = new SubmitEvent();

        /// <summary>What a user's typing ends in: the text is taken and onEndEdit fires.</summary>
        public void EndEdit(string value)
        {
            text = value;
            onEndEdit.Invoke(value);
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }

        public class DropdownEvent : UnityEvent<int> { }

        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        int m_Value;

        /// <summary>A new index, kept within the options, fires onValueChanged.</summary>
        public int value
        {
            get => m_Value;
            set
            {
                value = Mathf.Clamp(value, 0, Math.Max(0, options.Count - 1));
                if (value == m_Value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ScrollRect : Behaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        float m_Vertical;

        /// <summary>1 is the top, 0 the bottom; the content moves and onValueChanged fires.</summary>
        public float verticalNormalizedPosition
        {
            get => m_Vertical;
            set
            {
                m_Vertical = value;
                if (content != null)
                {
                    var pos = content.anchoredPosition;
                    // The viewport is taken as the screen height, and onValueChanged fires at once
                    // on every set, even for an unchanged value. Unity measures the viewport rect
                    // and raises the event from its own late update, only when the content has
                    // moved.
                    pos.y = -Math.Max(0, content.sizeDelta.y - Screen.height) * value;
                    content.anchoredPosition = pos;
                }
                onValueChanged.Invoke(new Vector2(0, value));
            }
        }
    }
}
