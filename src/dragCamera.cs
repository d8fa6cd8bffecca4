using UnityEngine;

/// <summary>
/// Drags the video recorder's camera preview; the recording buttons restart its count.
/// </summary>
public class dragCamera : MonoBehaviour
{
    public static int stateFrame;
}
