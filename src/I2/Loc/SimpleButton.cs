/*
 * When a mouse press that began on this object's collider is released, sends OnClick to every
 * component on the same GameObject, such as dfSetLanguage.
 */
using UnityEngine;

namespace I2.Loc {
public class SimpleButton : MonoBehaviour
{
    public void OnMouseUp()
    {
        gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
    }
}
}
