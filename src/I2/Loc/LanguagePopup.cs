/*
 * Only holds a LanguageSource reference set in the inspector; it has no behaviour of its own.
 */
using UnityEngine;


namespace I2.Loc
{
	public class LanguagePopup : MonoBehaviour
	{
		public LanguageSource Source;
	}
}
