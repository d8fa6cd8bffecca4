// Stand-in for uGUI's drawn components (UnityEngine.UI): Graphic and its Image and Text. Nothing
// is rendered; they hold what the game sets, for the host's screen and the tests to read.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        Sprite m_OverrideSprite;
        float m_FillAmount = 1;

        public Sprite sprite { get; set; }

        // Shown instead of sprite while set; reads back sprite when not set.
        public Sprite overrideSprite
        {
            get { return m_OverrideSprite != null ? m_OverrideSprite : sprite; }
            set { m_OverrideSprite = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp(value, 0, 1); }
        }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = string.Empty;
    }
}
