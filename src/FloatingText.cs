using UnityEngine;

/// <summary>
/// A damage or heal number that floats up over a fighter.
/// </summary>
public class FloatingText : MonoBehaviour
{
    /// <summary>
    /// 0 by default, 1 when the fighter hit is on team 1, 2 for a heal.
    /// </summary>
    public int colorID;
}
