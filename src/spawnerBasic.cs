using UnityEngine;

/// <summary>
/// A spawn point of a map. It brings in the mission's next fighter (spawnID counts them through
/// GameUI.currentMission.charList), or the fighter it names, a special (specialID counts those);
/// both counters restart with every map. Under a Wave it spawns when the wave comes; on its own it
/// spawns as the map loads, and the fighter waits idle until the players come near. The mission's
/// fighters are enemies on team 20, a boss when the spawner says so or when the mission's boss is
/// the first of the list; in a free-for-all each fights for a team of its own, 6 and up; in a
/// rumble, where the RumbleSpawner brings the rest, every fighter is a boss.
/// </summary>
public class spawnerBasic : MonoBehaviour
{
    public static int spawnID;
    public static int specialID;
    /// <summary>
    /// The named fighter's name without "char"; empty brings the mission's next.
    /// </summary>
    public string charName = string.Empty;
    public bool isBoss;

    void Start()
    {
        if (!GetComponentInParent<Wave>())
        {
            spawn(null);
        }
    }

    public GameObj spawn(Wave wave)
    {
        Mission mission = GameUI.currentMission;
        string name = charName;
        bool boss = isBoss;
        int teamID = 20;
        string objectID;
        if (name == string.Empty)
        {
            // The mission's boss, the first of its list, comes with the map's last wave, so the
            // earlier waves come before its fall clears the stage.
            int listID = spawnID;
            if (wave && mission.charList[0] == mission.bossMapName && !GameUI.isFFA && !GameUI.isRumble && !MapManager.objectMap.ContainsKey("sb0"))
            {
                Wave[] waves = MapManager.rootRoom.GetComponentsInChildren<Wave>();
                listID = wave == waves[waves.Length - 1] ? 0 : spawnID + 1;
            }
            if (listID >= mission.charList.Length)
            {
                return null;
            }
            name = mission.charList[listID];
            boss |= listID == 0 && name == mission.bossMapName && !GameUI.isFFA || GameUI.isRumble;
            if (GameUI.isFFA)
            {
                teamID = 6 + spawnID;
            }
            objectID = "sb" + listID;
            spawnID++;
        }
        else
        {
            objectID = "sp" + specialID;
            specialID++;
        }
        GameObject go = Instantiate(MapManager.GetInstance().charList[GameUI.getCharID("char" + name)], transform.position, transform.rotation);
        go.transform.parent = MapManager.rootRoom.transform;
        Player p = go.GetComponent<Player>();
        p.isAI = true;
        p.teamID = teamID;
        p.isBoss = boss;
        p.nickName = new Item("char" + name).displayName;
        p.wave = wave;
        if (wave)
        {
            p.camBound = wave.camBound;
        }
        MapManager.GetInstance().addObjectID(objectID, p);
        return p;
    }
}
