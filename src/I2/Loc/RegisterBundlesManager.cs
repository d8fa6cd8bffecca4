/*
 * Registers itself with ResourceManager as a bundle loader while enabled and unregisters when
 * disabled. Its LoadFromBundle always returns null.
 */
using UnityEngine;

namespace I2.Loc
{
    public class RegisterBundlesManager : MonoBehaviour, IResourceManager_Bundles
    {
	    /// <summary>
	    /// The Contains check stops repeated enables from adding duplicate entries.
	    /// </summary>
	    public void OnEnable()
	    {
            // Register this class as a Resources Manager
            if (!ResourceManager.pInstance.mBundleManagers.Contains(this))
                ResourceManager.pInstance.mBundleManagers.Add(this);
	    }
	    public void OnDisable()
	    {
		    ResourceManager.pInstance.mBundleManagers.Remove( this );
	    }

        public T LoadFromBundle<T>(string path) where T : UnityEngine.Object
        {
            return null;
        }
    }
}
