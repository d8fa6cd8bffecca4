/*
 * Runs coroutines for code that has no MonoBehaviour of its own, on a hidden, unsaved host object
 * created on first use and kept across scene loads in play mode.
 */
using UnityEngine;
using System.Collections;

namespace I2
{
    public class CoroutineManager : MonoBehaviour
    {
		static CoroutineManager mInstance = null;

        public static UnityEngine.Coroutine Start (IEnumerator coroutine)
        {
			if (mInstance == null)
			{
				GameObject go = new GameObject ("_Coroutiner");
				go.hideFlags = HideFlags.HideAndDontSave;
				mInstance = go.AddComponent<CoroutineManager> ();
				
				if (Application.isPlaying)
					DontDestroyOnLoad (go);
			}
			
			return mInstance.StartCoroutine(coroutine);
		}	
	}
}
