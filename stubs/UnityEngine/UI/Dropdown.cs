// Stand-in for UnityEngine.UI.Dropdown: it holds its options and the chosen index (kept within
// the options). No list is shown.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }
        }

        private int m_Value;

        public List<OptionData> options { get; set; } = new List<OptionData>();

        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || options.Count == 0)
                {
                    return;
                }
                m_Value = Mathf.Clamp(value, 0, options.Count - 1);
            }
        }
    }
}
