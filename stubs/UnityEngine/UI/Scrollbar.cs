// Stand-in for UnityEngine.UI.Scrollbar: its value is kept between 0 and 1.
namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        public enum Direction
        {
            LeftToRight = 0
        }

        private float m_Value;

        public Direction direction { get; set; }

        public float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp01(value); }
        }
    }
}
