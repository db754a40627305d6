// Stand-in for the Unity engine's UI package (UnityEngine.UI: Text, Image, Slider, Toggle) and its
// events (UnityEngine.Events): a plain replacement, not the engine. Nothing is drawn; the renderer's
// stand-in in EngineHost prints what these hold.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// A list of listeners called with one value.
    /// </summary>
    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// Base of the drawn UI parts.
    /// </summary>
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    /// <summary>
    /// A line of text.
    /// </summary>
    public class Text : Graphic
    {
        public string text = "";
        public TextAnchor alignment;
        public HorizontalWrapMode horizontalOverflow;
        public VerticalWrapMode verticalOverflow;
        public float lineSpacing = 1f;

        internal override string Describe()
        {
            return "Text «" + text.Replace("\n", " / ") + "» " + color;
        }
    }

    /// <summary>
    /// A picture, or a plain coloured rectangle without a sprite.
    /// </summary>
    public class Image : Graphic
    {
        public Sprite sprite;

        internal override string Describe()
        {
            return enabled ? $"Image {sprite?.name ?? "—"} α {color.a:0.00}" : null;
        }
    }

    /// <summary>
    /// A value from minValue to maxValue; a change made through value notifies the listeners.
    /// </summary>
    public class Slider : Behaviour
    {
        public float minValue;
        public float maxValue = 1f;
        public readonly UnityEvent<float> onValueChanged = new UnityEvent<float>();
        private float current;

        public float value
        {
            get => current;
            set
            {
                float old = current;
                SetValueWithoutNotify(value);

                if (current != old)
                {
                    onValueChanged.Invoke(current);
                }
            }
        }

        public void SetValueWithoutNotify(float input)
        {
            current = Mathf.Clamp(input, minValue, maxValue);
        }

        internal override string Describe()
        {
            return $"Slider {current:0.00}";
        }
    }

    /// <summary>
    /// On or off; a change made through isOn notifies the listeners.
    /// </summary>
    public class Toggle : Behaviour
    {
        public readonly UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        private bool current;

        public bool isOn
        {
            get => current;
            set
            {
                if (current != value)
                {
                    current = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        public void SetIsOnWithoutNotify(bool value)
        {
            current = value;
        }

        internal override string Describe()
        {
            return "Toggle " + (current ? "вкл" : "выкл");
        }
    }
}
