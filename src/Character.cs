using UnityEngine;

/// <summary>
/// Adds no members; all behaviour comes from GameObj.
/// </summary>
public class Character : GameObj {
}
