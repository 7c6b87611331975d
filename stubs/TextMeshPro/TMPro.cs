// Stand-in for TextMeshPro: text, input field and dropdown state; the host reads and sets `text` and `value`.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        public string text { get; set; } = "";
    }

    public class TMP_Dropdown : Selectable
    {
        private int _value;
        public List<OptionData> options { get; set; } = new List<OptionData>();

        /// <summary>Clamped to the options.</summary>
        public int value
        {
            get => _value;
            // Setting value raises no onValueChanged event here, unlike TextMeshPro's dropdown,
            // which invokes it when the value changes.
            set
            {
                if (options.Count > 0)
                    _value = Mathf.Clamp(value, 0, options.Count - 1);
            }
        }

        public class OptionData
        {
            public string text { get; set; }
            public Sprite image { get; set; }

            public OptionData(string text, Sprite image = null)
            {
                this.text = text;
                this.image = image;
            }
        }
    }
}
