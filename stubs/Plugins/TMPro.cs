// Stand-in for TextMesh Pro: text components that hold what the game writes into them.
using UnityEngine;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        Center
    }

    public abstract class TMP_Text : MonoBehaviour
    {
        public string text { get; set; }

        public TextAlignmentOptions alignment { get; set; }

        public float fontSize { get; set; } = 36;

        public Color color { get; set; } = Color.white;
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
