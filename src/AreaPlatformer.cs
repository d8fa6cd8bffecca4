using UnityEngine;

/// <summary>
/// A trigger area that puts the fighters in it into 2-D platformer play.
/// </summary>
public class AreaPlatformer : MonoBehaviour
{
}
