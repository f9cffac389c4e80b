// Stand-in for TextMesh Pro: only the text components and alignment the game sets.
using UnityEngine;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight
    }

    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text = "";
        public float fontSize = 36f;
        public TextAlignmentOptions alignment;
    }

    public class TMP_InputField : MonoBehaviour
    {
        public string text = "";
    }
}
