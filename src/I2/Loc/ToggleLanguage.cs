/*
 * Starting three seconds after Start, switches to the next available language every three seconds,
 * wrapping at the end, through a self-rescheduling Invoke.
 */
using UnityEngine;
using System.Collections.Generic;

namespace I2.Loc
{
    public class ToggleLanguage : MonoBehaviour 
    {
        void Start ()
        {
		    Invoke("test", 3);
	    }


        void test()
        {
            List<string> AllLanguages = LocalizationManager.GetAllLanguages();
            int index = AllLanguages.IndexOf(LocalizationManager.CurrentLanguage);
            // A current language that is not in the list restarts at index 0. Otherwise the index
            // advances with wrap-around; for example, index 2 of 3 languages becomes 0.
            if (index < 0) 
                index = 0;
            else
            index = (index+1) % AllLanguages.Count;
            LocalizationManager.CurrentLanguage = AllLanguages[index];

            Invoke("test", 3);
        }
    }
}
