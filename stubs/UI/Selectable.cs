// Stand-in for uGUI's selectable controls (UnityEngine.UI): Selectable with its navigation, and
// Button and InputField. Keyboard and pad navigation follow explicit neighbours set in a view,
// else the nearest control on screen in that direction.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        // Explicit neighbours (set in a view with #path); null means "find the nearest".
        public Selectable selectOnUp;
        public Selectable selectOnDown;
        public Selectable selectOnLeft;
        public Selectable selectOnRight;

        public bool interactable { get; set; } = true;
        public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white };

        public bool IsInteractable()
        {
            return interactable;
        }

        public void Select()
        {
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }

        public Selectable FindSelectableOnUp()
        {
            return selectOnUp != null ? selectOnUp : FindSelectable(0, 1);
        }

        public Selectable FindSelectableOnDown()
        {
            return selectOnDown != null ? selectOnDown : FindSelectable(0, -1);
        }

        public Selectable FindSelectableOnLeft()
        {
            return selectOnLeft != null ? selectOnLeft : FindSelectable(-1, 0);
        }

        public Selectable FindSelectableOnRight()
        {
            return selectOnRight != null ? selectOnRight : FindSelectable(1, 0);
        }

        // Among the other active, interactable controls ahead in direction (dx, dy), the one with
        // the least distance / cos(angle) = distance² / dot, so ones in line beat nearer ones off
        // to the side. Positions are world x (right) and y (up).
        Selectable FindSelectable(float dx, float dy)
        {
            Vector3 from = transform.position;
            Selectable best = null;
            float bestScore = float.MaxValue;
            foreach (Selectable other in (Selectable[])FindObjectsOfType(typeof(Selectable)))
            {
                if (other == this || !other.IsInteractable())
                {
                    continue;
                }
                Vector3 to = other.transform.position;
                float x = to.x - from.x;
                float y = to.y - from.y;
                float dot = x * dx + y * dy;
                if (dot <= 0)
                {
                    continue;
                }
                float score = (x * x + y * y) / dot;
                if (score < bestScore)
                {
                    best = other;
                    bestScore = score;
                }
            }
            return best;
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent { }

        public string text { get; set; } = string.Empty;

        // Raised when typing ends; the host's keyboard raises it.
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        // Would open the field for typing; there is no keyboard here, so text changes only when
        // the game or the host sets it.
        public void ActivateInputField() { }
    }
}
