/*
 * Offers argument-free English, French and Spanish switches for UI events. All of them go through
 * SetLanguage, which ignores names LocalizationManager lacks.
 */
using UnityEngine;

namespace I2.Loc {
public class tk2dChangeLanguage : MonoBehaviour
{
    public void SetLanguage_English( )     
    {
        SetLanguage("English");
    }
    
    public void SetLanguage_French( )     
    {
        SetLanguage("French");
    }
    
    public void SetLanguage_Spanish( )     
    {
        SetLanguage("Spanish");
    }
    
    public void SetLanguage( string LangName )     
    {
        if (LocalizationManager.HasLanguage( LangName ))
            LocalizationManager.CurrentLanguage = LangName;
    }	    
}
}
