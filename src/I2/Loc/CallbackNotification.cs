/*
 * Replaces the "{PLAYER_COLOR}" placeholder in the current Localize.MainTranslation with the
 * translation of term "Color/Red", and skips empty text.
 */
using UnityEngine;
using I2.Loc;

namespace I2.Loc
{
    public class CallbackNotification : MonoBehaviour 
    {
	    public void OnModifyLocalization()
	    {
		    if (string.IsNullOrEmpty(Localize.MainTranslation))
			    return;

		    string Color = LocalizationManager.GetTermTranslation( "Color/Red" );
		    Localize.MainTranslation =  Localize.MainTranslation.Replace("{PLAYER_COLOR}", Color);
	    }
    }
}
