// Stand-in for Unity's UI system, uGUI and its event system (Unity is not rebuilt; nothing is
// drawn): the components keep what the scripts set, buttons and dropdowns call their listeners.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // The listeners of both event kinds; a copy gets a list of its own.
    public abstract class UnityEventBase
    {
        internal List<Delegate> calls = new List<Delegate>();

        public void RemoveAllListeners() => calls.Clear();

        internal UnityEventBase Copy()
        {
            UnityEventBase copy = (UnityEventBase)MemberwiseClone();
            copy.calls = new List<Delegate>(calls);
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray())
                call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray())
                call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

        protected void OnEnable() => current = this;
    }

    public class PointerEventData
    {
        public int clickCount;

        public PointerEventData(EventSystem eventSystem)
        {
        }
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public float fillAmount = 1;
        public Sprite overrideSprite;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public ColorBlock colors;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            // Only interactable is checked; Unity's Button also ignores the click while it is not
            // active and enabled, and for any button but the left one.
            if (interactable)
                onClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        internal static InputField focused;

        public string text = string.Empty;

        public bool isFocused => focused == this;

        public void ActivateInputField() => focused = this;
    }

    // Setting value calls onValueChanged, as choosing an option does.
    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;

            public OptionData(string text) { this.text = text; }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        private int selected;

        public List<OptionData> options = new List<OptionData>();
        public Text captionText;
        public Text itemText;
        public DropdownEvent onValueChanged = new DropdownEvent();

        public int value
        {
            get => selected;
            set
            {
                // Any int is stored and the caption is left as it was; Unity's Dropdown clamps the
                // value to the range of the options and refreshes captionText.
                if (selected == value)
                    return;
                selected = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
    }

    public class Scrollbar : Selectable
    {
        public float value;
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        public Vector2 cellSize;
        public Vector2 spacing;
        public Constraint constraint;
        public int constraintCount;
        public RectOffset padding = new RectOffset();
    }
}
