// Stand-in for the Unity engine, not the engine: the UI controls hold their values; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        [field: SerializeField] public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }

    public class Image : Graphic
    {
        [field: SerializeField] public Sprite sprite { get; set; }
    }

    public class Text : Graphic
    {
        [field: SerializeField] public string text { get; set; } = "";
    }

    public class Selectable : Behaviour
    {
        [field: SerializeField] public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent
        {
            event Action itsListeners;

            public void AddListener(Action theListener) => itsListeners += theListener;

            public void Invoke() => itsListeners?.Invoke();
        }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string theText)
            {
                text = theText;
            }

            public string text { get; }
        }

        public class DropdownEvent
        {
            event Action<int> itsListeners;

            public void AddListener(Action<int> theListener) => itsListeners += theListener;

            public void Invoke(int theValue) => itsListeners?.Invoke(theValue);
        }

        int itsValue;

        public List<OptionData> options { get; } = new List<OptionData>();

        public DropdownEvent onValueChanged { get; } = new DropdownEvent();

        // A pick of another value sets it and reaches the handlers; a pick of the value it has does nothing.
        public int value
        {
            get { return itsValue; }
            set { Set(value, true); }
        }

        public void SetValueWithoutNotify(int theValue)
        {
            Set(theValue, false);
        }

        void Set(int theValue, bool theNotify)
        {
            if (theValue != itsValue && 0 < options.Count) {
                itsValue = Mathf.Clamp(theValue, 0, options.Count - 1);
                if (theNotify) {
                    onValueChanged.Invoke(itsValue);
                }
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            itsValue = 0;
        }

        public void AddOptions(List<string> theOptions)
        {
            theOptions.ForEach(theText => options.Add(new OptionData(theText)));
        }
    }
}
