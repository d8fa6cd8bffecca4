using UnityEngine;

/// <summary>
/// Spawns a wave of enemies in its camera bound.
/// </summary>
public class Wave : MonoBehaviour
{
    /// <summary>
    /// No wave fires before this frame.
    /// </summary>
    public static int blockWaveFrame;
    public CameraBound camBound;
}
