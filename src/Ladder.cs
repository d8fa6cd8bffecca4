using UnityEngine;

/// <summary>
/// A climbable trigger: its position is the ladder's foot, its facing the climber's.
/// </summary>
public class Ladder : MonoBehaviour
{
    /// <summary>
    /// Taken only from below: a body more than 4 units above the foot passes by.
    /// </summary>
    public bool isOneWay;
}
