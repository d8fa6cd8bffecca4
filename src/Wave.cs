using System.Collections;
using UnityEngine;

/// <summary>
/// Spawns a wave of enemies in its camera bound: once its bound is the current one (CameraBound
/// tags it through camBound, so it needs a trigger and a body), play is on, no wave is held off
/// and the fighters of the bound's earlier waves are down, each spawnerBasic under it brings in
/// the mission's next fighter. What a wave brings does not hold the camera in its bound.
/// </summary>
public class Wave : MonoBehaviour
{
    /// <summary>
    /// No wave fires before this frame.
    /// </summary>
    public static int blockWaveFrame;
    public CameraBound camBound;
    bool isDone;

    void FixedUpdate()
    {
        if (isDone || !camBound || camBound != CameraBound.current || GameUI.state != GameUI.ST_GAME || Common.FrameCount() < blockWaveFrame)
        {
            return;
        }
        foreach (DictionaryEntry pair in MapManager.objectMap)
        {
            GameObj obj = (GameObj)pair.Value;
            if (obj && obj.wave && obj.wave != this && obj.camBound == camBound && obj.hp > 0)
            {
                return;
            }
        }
        // The fighters it brings start next frame; till then no other wave comes.
        isDone = true;
        blockWaveFrame = Common.FrameCount() + 1;
        foreach (spawnerBasic spawner in GetComponentsInChildren<spawnerBasic>())
        {
            spawner.spawn(this);
        }
    }
}
