/*
 * On start, collects the MeshRenderers on this object and its children and prints how many it
 * found.
 */
using UnityEngine;
public class ShareMaterials : MonoBehaviour
{
    void Start()
    {
        MeshRenderer[] rms = GetComponentsInChildren<MeshRenderer >();
        print("list=" + rms.Length);
        for (int i = 0; i < rms.Length; i++)
        {
        }
    }
}
