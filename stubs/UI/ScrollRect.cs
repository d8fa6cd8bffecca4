// Stand-in for uGUI's ScrollRect (UnityEngine.UI): only the scroll position, which the game sets
// to keep the selected row in view. Nothing is laid out.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        // 1 is the top of the content, 0 the bottom; a scroll view starts at the top.
        public float verticalNormalizedPosition { get; set; } = 1;
    }
}
