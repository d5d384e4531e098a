// Stand-in for Unity's UnityEngine.UI: the Text, Image, Button and Toggle parts that the scripts read.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Text : Component { public string text; }

    public class Image : Component { public Sprite sprite; }

    public class Button : Component { public bool interactable = true; }

    public class Toggle : Component
    {
        bool value;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        /// <summary>Calls the onValueChanged listeners only when the value changes.</summary>
        public bool isOn
        {
            get { return value; }
            set
            {
                if (this.value == value) return;
                this.value = value;
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>A copied toggle starts with no listeners.</summary>
        internal override Component Copy()
        {
            Toggle copy = (Toggle)base.Copy();
            copy.onValueChanged = new UnityEvent<bool>();
            return copy;
        }
    }
}
