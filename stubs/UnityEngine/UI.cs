// Stand-in for Unity's UI package (UnityEngine.UI): Graphic, Image, Text, Slider, Button.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    public class Image : Graphic
    {
        private float fill = 1f;

        public float fillAmount
        {
            get { return fill; }
            set { fill = Mathf.Clamp01(value); }
        }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    // The value is kept within minValue..maxValue.
    public class Slider : MonoBehaviour
    {
        private float min;
        private float max = 1f;
        private float current;

        public float minValue
        {
            get { return min; }
            set { min = value; this.value = current; }
        }

        public float maxValue
        {
            get { return max; }
            set { max = value; this.value = current; }
        }

        public float value
        {
            get { return current; }
            set { current = Mathf.Clamp(value, min, max); }
        }
    }

    /// <summary>
    /// Empty here, while Unity's Button has an onClick event that fires when it is clicked.
    /// </summary>
    public class Button : MonoBehaviour
    {
    }
}
