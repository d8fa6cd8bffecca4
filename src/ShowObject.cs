/*
 * Turns on every MeshRenderer and SpriteRenderer on this object and its active children when it
 * starts, so renderers on inactive children are not reached.
 */
using UnityEngine;
public class ShowObject : MonoBehaviour
{
    void Start()
    {
        MeshRenderer[] rms = GetComponentsInChildren<MeshRenderer>();
        SpriteRenderer[] srs = GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < rms.Length; i++)
        {
            rms[i].enabled = true;
        }
        for (int i = 0; i < srs.Length; i++)
        {
            srs[i].enabled = true;
        }
    }
}
