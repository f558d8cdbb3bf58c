// Stand-in for TextMeshPro: TextMeshPro (in the world) and TextMeshProUGUI (on a canvas) keep the
// text, colour, size and alpha the game sets, so that they can be read back and shown; nothing is drawn.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text;
        public Color color = Color.white;
        public float fontSize = 36f;

        public float alpha
        {
            get { return color.a; }
            set { color = new Color(color.r, color.g, color.b, value); }
        }
    }

    public class TextMeshPro : TMP_Text { }

    public class TextMeshProUGUI : TMP_Text { }
}
