/*
 * Only in rumble mode, this spawner brings in the current mission's characters one at a time as AI
 * bosses at its own position. Start registers it under an ID built from its position. FixedUpdate
 * then runs rumbleSpawner while the spawner waits and runs doSpawn once the state becomes
 * ST_SPAWN. rumbleSpawner switches to ST_SPAWN when its frame deadline passes, and several
 * conditions pull that deadline forward by zeroing endFrame. doSpawn heals the players, creates
 * the next character and registers it under the spawner ID plus spawnID, then goes back to
 * waiting.
 */
using UnityEngine;
public class RumbleSpawner : GameObj
{
    void Start()
    {
        // Outside rumble mode the spawner removes itself before registering anything.
        if (!GameUI.isRumble)
        {
            Destroy(gameObject);
            return;
        }
        base.Start();
        spawnID = 1;
        endFrame = Common.FrameCount() + 900;
        // Positions are truncated, so a spawner at (12.7, 0, -3.2) gets the ID "12_-3".
        objectID = (int)transform.position.x + "_" + (int)transform.position.z;
        setState(ST_RUMBLESPAWNER);
        MapManager.GetInstance().addObjectID(objectID, this);
    }
    void rumbleSpawner()
    {
        if (GameUI.state == GameUI.ST_GAMEOVER)
        {
            // Pushing the deadline forward by one each frame pauses the countdown during game
            // over.
            endFrame++;
            return;
        }
        if (stateFrame > 5)
        {
            // Once a boss drops below 60 HP, the next arrival comes at once.
            if (GameUI.bossList.Count > 0 && GameUI.getBossHP() < 60)
            {
                endFrame = 0;
            }
        }
        if (spawnID + 1 < GameUI.getPlayerCount() && stateFrame > 120)
        {
            endFrame = 0;
        }
        // This catches the spawner up when the shared wave counter is ahead of it.
        if (spawnID < GameUI.waveID)
        {
            endFrame = 0;
        }
        // When spawnID reaches the length of charList, no further arrivals are spawned.
        if (Common.FrameCount() > endFrame && spawnID < GameUI.currentMission.charList.Length)
        {
            // Only the master, or a single player, brings in the next arrival.
            if (PhotonNetwork.player.isMasterClient || !GameUI.isMulti)
            {
                setState(ST_SPAWN);
                sendAction();
            }
        }
    }
    void doSpawn()
    {
        endFrame = Common.FrameCount() + 780;
        GameObj go;
        for (int i = 0; i < GameUI.playerList.Count; i++)
        {
            go = (GameObj)GameUI.playerList[i];
            if (go)
            {
                // Every player regains 4 HP, capped at maxHP.
                go.hp += 4f;
                if (go.hp > go.maxHP)
                {
                    go.hp = go.maxHP;
                }
            }
        }
        //対象キャラ取得
        int charID = GameUI.getCharID("char" + GameUI.currentMission.charList[spawnID]);
        GameObject c = MapManager.GetInstance().charList[charID];
        GameObject chr = Instantiate(c, transform.position, transform.rotation);
        go = chr.GetComponent<GameObj>();
        go.isAI = true;
        go.teamID = 10 + Common.Rnd(10, this);
        go.isSpawn = true;
        go.isBoss = true;
        go.transform.parent = MapManager.rootRoom.transform;
        go.objectID = objectID + "_" + spawnID;
        // An arrival already here (brought by another client) is counted, not spawned again.
        if (MapManager.objectMap.ContainsKey(objectID + "_" + spawnID))
        {
            Destroy(chr);
            spawnID++;
            setState(ST_RUMBLESPAWNER);
            return;
        }
        MapManager.GetInstance().addObjectID(go.objectID, go);
        Common.PlayForcedSound(c.name + "name");
        GameUI.setBoss(go, "BATTLE ROYAL");
        go.introState = AI_RUMBLEINTRO;
        spawnID++;
        // waveID only rises, so it holds the highest arrival count seen.
        if (GameUI.waveID < spawnID)
        {
            GameUI.waveID = spawnID;
        }
        setState(ST_RUMBLESPAWNER);
    }
    void FixedUpdate()
    {
        stateFrame++;
        if (stateFrame > 0)
        {
            if (state == ST_RUMBLESPAWNER)
            {
                rumbleSpawner();
            }
            else if (state == ST_SPAWN)
            {
                doSpawn();
            }
        }
    }
}
