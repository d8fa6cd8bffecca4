/*
 * Gives code outside a MonoBehaviour a component to start coroutines on. pInstance lazily creates
 * a hidden, unsaved object carrying this class and reuses it afterwards.
 */
using UnityEngine;

namespace I2.Loc
{
	public class CoroutineManager : MonoBehaviour
	{
		public static CoroutineManager pInstance 
		{ 
			get 
			{
				if (mInstance==null)
				{
                    GameObject GO = new GameObject ("GoogleTranslation");
		    		GO.hideFlags = HideFlags.HideAndDontSave;
					mInstance = GO.AddComponent<CoroutineManager>();
				}
				
				return mInstance;
			} 
		}
		static CoroutineManager mInstance = null;
	}
}
