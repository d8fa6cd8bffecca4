using UnityEngine;

/// <summary>
/// A trigger area that puts the fighters in it into 2-D platformer play, and takes them out of it
/// as they leave.
/// </summary>
public class AreaPlatformer : MonoBehaviour
{
    void OnTriggerStay(Collider col)
    {
        GameObj obj = col.GetComponent<GameObj>();
        if (obj)
        {
            obj.isPlatformer = true;
            obj.areaPlatformer = this;
        }
    }

    void OnTriggerExit(Collider col)
    {
        GameObj obj = col.GetComponent<GameObj>();
        if (obj && obj.areaPlatformer == this)
        {
            obj.isPlatformer = false;
            obj.areaPlatformer = null;
        }
    }
}
