using UnityEngine;

/// <summary>
/// The map's roster spawner; its counters restart with every map.
/// </summary>
public class spawnerBasic : MonoBehaviour
{
    public static int spawnID;
    public static int specialID;
}
