/*
 * On OnClick, for example from SimpleButton, switches to the inspector-set Language when
 * LocalizationManager knows it, and otherwise does nothing.
 */
using UnityEngine;

namespace I2.Loc {
public class dfSetLanguage : MonoBehaviour
{
    public string Language;

    void OnClick()
    {
        if (LocalizationManager.HasLanguage(Language))
            LocalizationManager.CurrentLanguage = Language;
    }		    
}
}
