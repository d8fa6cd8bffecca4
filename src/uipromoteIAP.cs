using UnityEngine;

/// <summary>
/// A popup that fades in: the store promotion and the message popup.
/// </summary>
public class uipromoteIAP : MonoBehaviour
{
    public void FadeIn()
    {
    }
}
