/*
 * Saves and loads the player's progress and settings, and holds the lookup tables and shared-state
 * helpers the rest of GameUI uses. saveRecord and loadRecord use the same key names, and
 * loadRecord repairs out-of-range values and calls saveRecord to seed a new profile.
 * saveRecordToICloud writes a given GameSave under underscore-prefixed keys through IZPlayerPrefs.
 * Lookup methods turn numeric map, outfit, weapon, difficulty and reward IDs into localized I2
 * text, music cue names, map identifiers, price multipliers and a 2D flag. setBoss and setMidBoss
 * fill shared lists that the HP getters sum, and the controller helpers read the shared
 * controllers, controllerPlayer and controllerJoined arrays.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System;
using Rewired;

public partial class GameUI : MonoBehaviour
{
    /// <summary>
    /// Writes the GameSave singleton's fields and two button settings to storage, then may upload
    /// them online. The keys must match the ones loadRecord reads. btnLayoutID and btnScale go
    /// through plain PlayerPrefs and everything else through ZPlayerPrefs, so moving a key to the
    /// other store means changing both methods.
    /// </summary>
    public static void saveRecord()
    {
        // When isNeedCompare is set, doCompare runs before any value is written.
        if (isNeedCompare)
        {
            doCompare();
        }
        PlayerPrefs.SetInt("btnLayoutID", btnLayoutID);
        PlayerPrefs.SetFloat("btnScale", btnScale);
        ZPlayerPrefs.SetInt("regionID", GameSave.instance.regionID);
        ZPlayerPrefs.SetInt("qualityLevel", GameSave.instance.qualityLevel);
        ZPlayerPrefs.SetInt("hasRated", GameSave.instance.hasRated ? 1 : 0);
        ZPlayerPrefs.SetInt("hasSound", GameSave.instance.hasSound ? 1 : 0);
        ZPlayerPrefs.SetInt("hasMusic", GameSave.instance.hasMusic ? 1 : 0);
        ZPlayerPrefs.SetInt("hasFirstChallenge", GameSave.instance.hasFirstChallenge ? 1 : 0);
        ZPlayerPrefs.SetInt("beatCampaign", GameSave.instance.beatCampaign ? 1 : 0);
        ZPlayerPrefs.SetInt("playCount", GameSave.instance.playCount);
        ZPlayerPrefs.SetInt("myCoin", GameSave.instance.myCoin);
        ZPlayerPrefs.SetInt("myContinue", GameSave.instance.myContinue);
        ZPlayerPrefs.SetInt("myLevel", GameSave.instance.myLevel);
        ZPlayerPrefs.SetFloat("myXP", GameSave.instance.myXP);
        ZPlayerPrefs.SetInt("myOutfitID", GameSave.instance.myOutfitID);
        ZPlayerPrefs.SetInt("mapRndID", GameSave.instance.mapRndID);
        ZPlayerPrefs.SetInt("nextStoryPercent", GameSave.instance.nextStoryPercent);
        // Exactly four stage slots are written, so unlockedStageID must hold at least four
        // entries.
        for (int i = 0; i < 4; i++)
        {
            ZPlayerPrefs.SetInt("unlockedStageID" + (i), GameSave.instance.unlockedStageID[i]);
        }
        // Five equip slots are written, and slots past the end of the list get the marker "empty",
        // which loadRecord skips. This way a shorter list overwrites names left behind by a longer
        // one. For example, two equipped names fill slots 0–1 and slots 2–4 become "empty".
        for (int i = 0; i < 5; i++)
        {
            if (i < GameSave.instance.equipListChar.Count)
            {
                ZPlayerPrefs.SetString("equipListChar" + (i), GameSave.instance.equipListChar[i]);
            }
            else
            {
                ZPlayerPrefs.SetString("equipListChar" + (i), "empty");
            }
        }
        // Each array indexed in these loops must be at least as long as its MAX_ constant, or the
        // loop throws IndexOutOfRangeException.
        for (int i = 0; i < MAX_OUTFIT; i++)
        {
            ZPlayerPrefs.SetInt("hasOutfit" + i, GameSave.instance.hasOutfit[i] ? 1 : 0);
        }
        for (int i = 0; i < MAX_WEAPON_ID; i++)
        {
            ZPlayerPrefs.SetInt("weaponLevel" + i, GameSave.instance.weaponLevel[i]);
        }
        for (int i = 0; i < MAX_CHAR_ID; i++)
        {
            ZPlayerPrefs.SetInt("charLevel" + i, GameSave.instance.charLevel[i]);
            ZPlayerPrefs.SetInt("charStatus" + i, GameSave.instance.charStatus[i]);
            ZPlayerPrefs.SetInt("charTryCount" + i, GameSave.instance.charTryCount[i]);
            ZPlayerPrefs.SetFloat("charXP" + i, GameSave.instance.charXP[i]);
        }
        ZPlayerPrefs.SetInt("isFullUnlock", GameSave.instance.isFullUnlock ? 1 : 0);
        ZPlayerPrefs.Save();

        // The upload runs only when isSaveToServer is true. loadRecord clears this flag around its
        // own call so that a freshly seeded profile stays local.
        if (isSaveToServer)
            GooglePlaySaveManager.SaveOnline();
    }

    /// <summary>
    /// Writes a given GameSave, not the singleton, through IZPlayerPrefs under the same names with
    /// an underscore prefix, so these keys never collide with the ones saveRecord uses. Unlike
    /// saveRecord, it does not run doCompare, writes no button settings and never uploads online.
    /// </summary>
    public static void saveRecordToICloud(GameSave gs)
    {
        IZPlayerPrefs.SetInt("_regionID", gs.regionID);
        IZPlayerPrefs.SetInt("_qualityLevel", gs.qualityLevel);
        IZPlayerPrefs.SetInt("_hasRated", gs.hasRated ? 1 : 0);
        IZPlayerPrefs.SetInt("_hasSound", gs.hasSound ? 1 : 0);
        IZPlayerPrefs.SetInt("_hasMusic", gs.hasMusic ? 1 : 0);
        IZPlayerPrefs.SetInt("_hasFirstChallenge", gs.hasFirstChallenge ? 1 : 0);
        IZPlayerPrefs.SetInt("_beatCampaign", gs.beatCampaign ? 1 : 0);
        IZPlayerPrefs.SetInt("_playCount", gs.playCount);
        IZPlayerPrefs.SetInt("_myCoin", gs.myCoin);
        IZPlayerPrefs.SetInt("_myContinue", gs.myContinue);
        IZPlayerPrefs.SetInt("_myLevel", gs.myLevel);
        IZPlayerPrefs.SetFloat("_myXP", gs.myXP);
        IZPlayerPrefs.SetInt("_myOutfitID", gs.myOutfitID);
        IZPlayerPrefs.SetInt("_mapRndID", gs.mapRndID);
        IZPlayerPrefs.SetInt("_nextStoryPercent", gs.nextStoryPercent);
        for (int i = 0; i < 4; i++)
        {
            IZPlayerPrefs.SetInt("_unlockedStageID" + (i), gs.unlockedStageID[i]);
        }
        // Ten equip slots are written here, padded with "empty" past the end of the list, which
        // matches the ten slots loadRecord scans.
        for (int i = 0; i < 10; i++)
        {
            if (i < gs.equipListChar.Count)
            {
                IZPlayerPrefs.SetString("_equipListChar" + (i), gs.equipListChar[i]);
            }
            else
            {
                IZPlayerPrefs.SetString("_equipListChar" + (i), "empty");
            }
        }
        for (int i = 0; i < MAX_OUTFIT; i++)
        {
            IZPlayerPrefs.SetInt("_hasOutfit" + i, gs.hasOutfit[i] ? 1 : 0);
        }
        for (int i = 0; i < MAX_WEAPON_ID; i++)
        {
            IZPlayerPrefs.SetInt("_weaponLevel" + i, gs.weaponLevel[i]);
        }
        for (int i = 0; i < MAX_CHAR_ID; i++)
        {
            IZPlayerPrefs.SetInt("_charLevel" + i, gs.charLevel[i]);
            IZPlayerPrefs.SetInt("_charStatus" + i, gs.charStatus[i]);
            IZPlayerPrefs.SetInt("_charTryCount" + i, gs.charTryCount[i]);
            IZPlayerPrefs.SetFloat("_charXP" + i, gs.charXP[i]);
        }
        IZPlayerPrefs.SetInt("_isFullUnlock", gs.isFullUnlock ? 1 : 0);
        IZPlayerPrefs.Save();
    }

    public static void updatePlayerDisplay()
    {
    }

    /// <summary>
    /// Returns the localized display name for a map ID. Map 1 also depends on the shared stageID:
    /// stages 1–5 give five names, and any other stage falls out of the chain to the empty string.
    /// IDs 18–21 reuse the names of map 1's stages 1–3 and 5, 27 reuses map 2's name, 28 map 8's
    /// and 30 map 17's. Unknown IDs give the empty string.
    /// </summary>
    string getMapName(int mapID)
    {
        if (mapID == 1)
        {
            if (stageID == 1)
            {
                return I2.Loc.ScriptLocalization.Get("The Station");
            }
            else if (stageID == 2)
            {
                return I2.Loc.ScriptLocalization.Get("The Subway");
            }
            else if (stageID == 3)
            {
                return I2.Loc.ScriptLocalization.Get("The Train");
            }
            else if (stageID == 4)
            {
                return I2.Loc.ScriptLocalization.Get("The Base");
            }
            else if (stageID == 5)
            {
                return I2.Loc.ScriptLocalization.Get("The Office");
            }
        }
        else if (mapID == 2)
        {
            return I2.Loc.ScriptLocalization.Get("Night Life");
        }
        else if (mapID == 3)
        {
            return I2.Loc.ScriptLocalization.Get("The Ring");
        }
        else if (mapID == 4)
        {
            return I2.Loc.ScriptLocalization.Get("The Garage");
        }
        else if (mapID == 5)
        {
            return I2.Loc.ScriptLocalization.Get("Old Bridge");
        }
        else if (mapID == 6)
        {
            return I2.Loc.ScriptLocalization.Get("Bearadise Fair");
        }
        else if (mapID == 7)
        {
            return I2.Loc.ScriptLocalization.Get("Macdoogle's");
        }
        else if (mapID == 8)
        {
            return I2.Loc.ScriptLocalization.Get("The Pawn Pub");
        }
        else if (mapID == 9)
        {
            return I2.Loc.ScriptLocalization.Get("Football Pitch");
        }
        else if (mapID == 10)
        {
            return I2.Loc.ScriptLocalization.Get("The Store");
        }
        else if (mapID == 11)
        {
            return I2.Loc.ScriptLocalization.Get("Bank Street");
        }
        else if (mapID == 12)
        {
            return I2.Loc.ScriptLocalization.Get("Bank Rooftop");
        }
        else if (mapID == 13)
        {
            return I2.Loc.ScriptLocalization.Get("Fight Club");
        }
        else if (mapID == 14)
        {
            return I2.Loc.ScriptLocalization.Get("Garage Sparring");
        }
        else if (mapID == 15)
        {
            return I2.Loc.ScriptLocalization.Get("The Mall");
        }
        else if (mapID == 16)
        {
            return I2.Loc.ScriptLocalization.Get("Star Blocks Coffee");
        }
        else if (mapID == 17)
        {
            return I2.Loc.ScriptLocalization.Get("Highway Truck");
        }
        else if (mapID == 18)
        {
            return I2.Loc.ScriptLocalization.Get("The Station");
        }
        else if (mapID == 19)
        {
            return I2.Loc.ScriptLocalization.Get("The Subway");
        }
        else if (mapID == 20)
        {
            return I2.Loc.ScriptLocalization.Get("The Train");
        }
        else if (mapID == 21)
        {
            return I2.Loc.ScriptLocalization.Get("The Office");
        }
        else if (mapID == 22)
        {
            return I2.Loc.ScriptLocalization.Get("Shopping Showdown");
        }
        else if (mapID == 23)
        {
            return I2.Loc.ScriptLocalization.Get("The Casino");
        }
        else if (mapID == 24)
        {
            return I2.Loc.ScriptLocalization.Get("The Playground");
        }
        else if (mapID == 25)
        {
            return I2.Loc.ScriptLocalization.Get("Training");
        }
        else if (mapID == 26)
        {
            return I2.Loc.ScriptLocalization.Get("Mountains");
        }
        else if (mapID == 27)
        {
            return I2.Loc.ScriptLocalization.Get("Night Life");
        }
        else if (mapID == 28)
        {
            return I2.Loc.ScriptLocalization.Get("The Pawn Pub");
        }
        else if (mapID == 29)
        {
            return I2.Loc.ScriptLocalization.Get("The turf");
        }
        else if (mapID == 30)
        {
            return I2.Loc.ScriptLocalization.Get("Highway Truck");
        }
        return string.Empty;
    }

    /// <summary>
    /// Returns a price multiplier that starts at 1. Maps 7, 8, 10 and 11 add 0.2, maps 6, 13, 14
    /// and 15 subtract 0.2, and map 23 triples it. Each ID matches at most one branch, so the
    /// result is 0.8, 1.2, 3 or 1. For example, map 7 gives 1.2, map 23 gives 3 and map 2 stays at
    /// 1.
    /// </summary>
    private float getMapVal(int mapID)
    {
        float mapPrice = 1f;
        if (mapID == 6)
            mapPrice -= 0.2f;//BF
        if (mapID == 7)
            mapPrice += 0.2f;//McDoogles
        if (mapID == 8)
            mapPrice += 0.2f;//The Pawn Pub
        if (mapID == 10)
            mapPrice += 0.2f;//The Store
        if (mapID == 11)
            mapPrice += 0.2f;//Bank Street
        if (mapID == 13)
            mapPrice -= 0.2f;
        if (mapID == 14)
            mapPrice -= 0.2f;
        if (mapID == 15)
            mapPrice -= 0.2f;//The Mall
        if (mapID == 23)
            mapPrice *= 3f;//Casino

        return mapPrice;
    }

    string getMapDescription(int mapID)
    {
        return string.Empty;
    }

    /// <summary>
    /// Draws a solid rectangle by tinting the imgPixel texture through GUI.color, then restores the
    /// previous colour so later IMGUI draws are not tinted. Like any GUI call, it belongs inside
    /// OnGUI.
    /// </summary>
    void DrawQuad(Rect position, Color color)
    {
        Color savedColor = GUI.color;
        GUI.color = color;
        GUI.DrawTexture(position, imgPixel);
        GUI.color = savedColor;
    }

    /// <summary>
    /// Fills the GameSave singleton and several static GameUI fields from storage, repairing
    /// out-of-range values along the way. Besides the keys saveRecord writes, it also reads static
    /// progression fields such as nextGangID, mapTurn and mapSheetID.
    /// </summary>
    private static void loadRecord()
    {
        Debug.Log("LoadRecord");
        // Clearing comes first because the loop below appends names. Without it, a second load
        // would duplicate every equipped character.
        GameSave.instance.equipListChar.Clear();
        GameSave.instance.regionID = ZPlayerPrefs.GetInt("regionID");
        GameSave.instance.qualityLevel = ZPlayerPrefs.GetInt("qualityLevel");
        GameSave.instance.hasRated = ZPlayerPrefs.GetInt("hasRated") > 0;
        GameSave.instance.hasSound = ZPlayerPrefs.GetInt("hasSound") > 0;
        GameSave.instance.hasMusic = ZPlayerPrefs.GetInt("hasMusic") > 0;
        GameSave.instance.hasFirstChallenge = ZPlayerPrefs.GetInt("hasFirstChallenge") > 0;
        GameSave.instance.beatCampaign = ZPlayerPrefs.GetInt("beatCampaign") > 0;
        GameSave.instance.playCount = ZPlayerPrefs.GetInt("playCount");
        // isAddCoin is a one-shot flag. When it is set, the coin total already in memory is kept
        // instead of the stored one and the flag is cleared, so the next load reads the stored
        // value again.
        if (!GameSave.instance.isAddCoin)
        {
            GameSave.instance.myCoin = ZPlayerPrefs.GetInt("myCoin");
        }
        else
        {
            GameSave.instance.isAddCoin = false;
        }
        GameSave.instance.myContinue = ZPlayerPrefs.GetInt("myContinue");
        GameSave.instance.myLevel = ZPlayerPrefs.GetInt("myLevel");
        GameSave.instance.myXP = ZPlayerPrefs.GetFloat("myXP");
        GameSave.instance.myOutfitID = ZPlayerPrefs.GetInt("myOutfitID");
        nextGangID = ZPlayerPrefs.GetInt("nextGangID");
        nextMapID = ZPlayerPrefs.GetInt("nextMapID");
        ffaMapID = ZPlayerPrefs.GetInt("ffaMapID");
        nextChallenge = ZPlayerPrefs.GetInt("nextChallenge");
        nextBombs = ZPlayerPrefs.GetInt("nextBombs");
        nextRumble = ZPlayerPrefs.GetInt("nextRumble");
        nextFFA = ZPlayerPrefs.GetInt("nextFFA");
        mapTurn = ZPlayerPrefs.GetInt("mapTurn");
        mapSheetID = ZPlayerPrefs.GetInt("mapSheetID");
        btnLayoutID = PlayerPrefs.GetInt("btnLayoutID");
        btnScale = PlayerPrefs.GetFloat("btnScale");
        // A scale of zero or below becomes 1, which covers an unset key, since
        // PlayerPrefs.GetFloat returns 0 by default.
        if (btnScale <= 0)
            btnScale = 1;

        GameSave.instance.mapRndID = ZPlayerPrefs.GetInt("mapRndID");
        GameSave.instance.nextStoryPercent = ZPlayerPrefs.GetInt("nextStoryPercent");
        // The story percentage is clamped to 20..100. For example, a stored 0 becomes 20 and a
        // stored 150 becomes 100.
        if (GameSave.instance.nextStoryPercent < 20)
            GameSave.instance.nextStoryPercent = 20;
        if (GameSave.instance.nextStoryPercent > 100)
            GameSave.instance.nextStoryPercent = 100;

        for (int i = 0; i < 4; i++)
        {
            GameSave.instance.unlockedStageID[i] = ZPlayerPrefs.GetInt("unlockedStageID" + (i));
        }

        // Ten slots are scanned, and values that are "empty", null or an empty string are skipped.
        // equipListChar therefore ends up with only real names, in slot order and without gaps.
        for (int i = 0; i < 10; i++)
        {
            string charName = ZPlayerPrefs.GetString("equipListChar" + (i));
            if (charName != "empty" && charName != null && charName != string.Empty)
            {
                GameSave.instance.equipListChar.Add(charName);
            }
        }

        for (int i = 0; i < MAX_OUTFIT; i++)
        {
            GameSave.instance.hasOutfit[i] = ZPlayerPrefs.GetInt("hasOutfit" + i) > 0;
        }

        for (int i = 0; i < MAX_WEAPON_ID; i++)
        {
            GameSave.instance.weaponLevel[i] = ZPlayerPrefs.GetInt("weaponLevel" + i);
        }

        for (int i = 0; i < MAX_CHAR_ID; i++)
        {
            GameSave.instance.charLevel[i] = ZPlayerPrefs.GetInt("charLevel" + i);
            GameSave.instance.charStatus[i] = ZPlayerPrefs.GetInt("charStatus" + i);
            GameSave.instance.charTryCount[i] = ZPlayerPrefs.GetInt("charTryCount" + i);
            GameSave.instance.charXP[i] = ZPlayerPrefs.GetFloat("charXP" + i);
            // XP is capped at getMaxXP of the character's loaded level, so the level must be read
            // before this check.
            if (GameSave.instance.charXP[i] > getMaxXP(GameSave.instance.charLevel[i]))
            {
                GameSave.instance.charXP[i] = getMaxXP(GameSave.instance.charLevel[i]);
            }
        }
        // Warden and Trump are set to status 2 on every load, whatever was stored.
        GameSave.instance.charStatus[(int)Character.CharNames.Warden] = 2;
        GameSave.instance.charStatus[(int)Character.CharNames.Trump] = 2;

        GameSave.instance.isFullUnlock = ZPlayerPrefs.GetInt("isFullUnlock") > 0;
        // A level below 1 is treated as a profile with no usable save. It is seeded with defaults
        // and written immediately: level 1 for the player and every character, zero character XP,
        // 3 continues, 80 coins, sound and music on, and a random mapRndID from
        // Common.RndReal(1000).
        if (GameSave.instance.myLevel < 1)
        {
            GameSave.instance.myOutfitID = -1;
            GameSave.instance.myLevel = 1;
            for (int i = 0; i < MAX_CHAR_ID; i++)
            {
                GameSave.instance.charLevel[i] = 1;
                GameSave.instance.charXP[i] = 0;
            }
            GameSave.instance.mapRndID = Common.RndReal(1000);
            mapSheetID = 1;
            GameSave.instance.myContinue = 3;
            GameSave.instance.beatCampaign = false;
            GameSave.instance.hasSound = true;
            GameSave.instance.hasMusic = true;
            GameSave.instance.qualityLevel = 0;
            GameSave.instance.myCoin = 80;
            GameSave.instance.isFullUnlock = false;
            // isSaveToServer is cleared around the seeding save so it stays local. Afterwards it
            // is set to true regardless of its earlier value.
            isSaveToServer = false;
            saveRecord();
            isSaveToServer = true;
        }
    }

    /// <summary>
    /// In 1v1, rumble and FFA modes, only the first equipped character is returned. Because this
    /// reads element 0, an empty equipListChar throws ArgumentOutOfRangeException in those modes.
    /// Other modes return a new array holding every equipped name.
    /// </summary>
    public static string[] getCharListActive()
    {
        if (is1V1 || isRumble || isFFA)
        {
            return new string[] { GameSave.instance.equipListChar[0] };
        }
        else
        {
            return GameSave.instance.equipListChar.ToArray();
        }
    }

    /// <summary>
    /// Finds a character's index in MapManager's charList by GameObject name, skipping null or
    /// destroyed entries. A name that is not found returns 0, the same value as a match at index 0.
    /// </summary>
    public static int getCharID(string charName)
    {
        for (int i = 0; i < MapManager.GetInstance().charList.Length; i++)
        {
            GameObject go = MapManager.GetInstance().charList[i];
            if (go && go.name == charName)
                return i;
        }
        return 0;
    }

    /// <summary>
    /// Returns true when any controller player pressed the named Rewired action this frame, and
    /// false when controller control is off or Rewired is not ready. The loop bound comes from
    /// controllers but the loop indexes controllerPlayer, so the two arrays must have matching
    /// lengths.
    /// </summary>
    public static bool getButtonDownAny(string name)
    {
        if (isControllerControl && ReInput.isReady)
        {
            for (int i = 0; i < controllers.Length; i++)
            {
                if (controllerPlayer[i].GetButtonDown(name))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Does the same scan but returns the index of the first controller that pressed the action, or
    /// -1 when none did or input is unavailable.
    /// </summary>
    public static int getButtonDownAnyID(string name)
    {
        if (isControllerControl && ReInput.isReady)
        {
            for (int i = 0; i < controllers.Length; i++)
            {
                if (controllerPlayer[i].GetButtonDown(name))
                {
                    return i;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Registers a boss only once; a repeat call for the same object returns before touching
    /// bossName. The boss music starts only when this call adds the first entry to bossList on map
    /// 1, 10 or 30. Later bosses only overwrite bossName.
    /// </summary>
    public static void setBoss(GameObj obj, string name)
    {
        if (bossList.Contains(obj))
            return;

        obj.isBoss = true;
        bossName = name;
        bossList.Add(obj);

        if (bossList.Count == 1)
        {
            if (mapID == 1 || mapID == 10 || mapID == 30)
            {
                Common.PlayMusic("bgmboss1");
            }
        }
    }

    /// <summary>
    /// Tracks a mid-boss in its own list without setting isBoss. It writes the same bossName field
    /// as setBoss, so the most recent call to either method decides the name.
    /// </summary>
    public static void setMidBoss(GameObj obj, string name)
    {
        if (midBossList.Contains(obj))
            return;
        bossName = name;

        midBossList.Add(obj);
    }

    /// <summary>
    /// Sums the current hp of non-null bosses, counting only positive values, so a boss at 0 or
    /// below adds nothing. For example, bosses at 120 and -5 give 120.
    /// </summary>
    public static float getBossHP()
    {
        float hp = 0;
        for (int i = 0; i < bossList.Count; i++)
        {
            GameObj obj = (GameObj)bossList[i];
            if (obj != null)
                if (obj.hp > 0)
                    hp += obj.hp;
        }
        if (hp < 0)
            hp = 0;
        return hp;
    }

    /// <summary>
    /// Sums positive maxHP values, raises the total to at least 1, and returns the largest total
    /// seen so far through maxBossHP rather than the current sum. For example, bosses with 500 and
    /// 300 give 800. If one entry later becomes null, the sum drops to 500 but 800 is still
    /// returned, so a bar of getBossHP over this value keeps its scale.
    /// </summary>
    public static float getBossMaxHP()
    {
        float hp = 0;
        for (int i = 0; i < bossList.Count; i++)
        {
            GameObj obj = (GameObj)bossList[i];
            if (obj != null)
                if (obj.maxHP > 0)
                    hp += obj.maxHP;
        }
        if (hp < 1)
            hp = 1;
        if (hp >= maxBossHP)
            maxBossHP = hp;
        return maxBossHP;
    }

    /// <summary>
    /// Mid-boss counterpart of getBossHP, reading midBossList.
    /// </summary>
    public static float getMidBossHP()
    {
        float hp = 0;
        for (int i = 0; i < midBossList.Count; i++)
        {
            GameObj obj = (GameObj)midBossList[i];
            if (obj != null)
                if (obj.hp > 0)
                    hp += obj.hp;
        }
        if (hp < 0)
            hp = 0;
        return hp;
    }

    /// <summary>
    /// Mid-boss counterpart of getBossMaxHP, keeping its high-water mark in maxMidBossHP. The
    /// result is never below 1, so dividing by it cannot divide by zero.
    /// </summary>
    public static float getMidBossMaxHP()
    {
        float hp = 0;
        for (int i = 0; i < midBossList.Count; i++)
        {
            GameObj obj = (GameObj)midBossList[i];
            if (obj != null)
                if (obj.maxHP > 0)
                    hp += obj.maxHP;
        }
        if (hp < 1)
            hp = 1;

        if (hp >= maxMidBossHP)
            maxMidBossHP = hp;
        return maxMidBossHP;
    }

    /// <summary>
    /// In online play this counts Photon's player list; otherwise it returns the number of
    /// controller slots, falling back to 1 when there are none. Controller slots are counted
    /// whether or not they have joined.
    /// </summary>
    public static int getPlayerCount()
    {
        if (isMulti)
        {
            return PhotonMenu.getInstance().playerList.Count;
        }

        if (controllers.Length > 0)
        {
            return controllers.Length;
        }
        return 1;
    }

    /// <summary>
    /// Difficulty labels for 1..5 are fixed English strings that are not passed through
    /// localization. Any other value gives the empty string.
    /// </summary>
    string getDiffName(int diff)
    {
        if (diff == 1)
            return "NORMAL";
        if (diff == 2)
            return "HARD";
        if (diff == 3)
            return "VERY HARD";
        if (diff == 4)
            return "GAMER";
        if (diff == 5)
            return "DEATH";
        return string.Empty;
    }

    /// <summary>
    /// Outfit names for IDs 0..17 are looked up through I2 localization, using the English name as
    /// the key. Other IDs give the empty string.
    /// </summary>
    public static string getOutfitName(int outfitID)
    {
        if (outfitID == 0)
            return I2.Loc.ScriptLocalization.Get("Blue Vest");
        if (outfitID == 1)
            return I2.Loc.ScriptLocalization.Get("Green Vest");
        if (outfitID == 2)
            return I2.Loc.ScriptLocalization.Get("Puffer Jacket");
        if (outfitID == 3)
            return I2.Loc.ScriptLocalization.Get("Red Vest");
        if (outfitID == 4)
            return I2.Loc.ScriptLocalization.Get("Tuxedo");
        if (outfitID == 5)
            return I2.Loc.ScriptLocalization.Get("Yellow Vest");
        if (outfitID == 6)
            return I2.Loc.ScriptLocalization.Get("Beard");
        if (outfitID == 7)
            return I2.Loc.ScriptLocalization.Get("Black Cap");
        if (outfitID == 8)
            return I2.Loc.ScriptLocalization.Get("Blue Cap");
        if (outfitID == 9)
            return I2.Loc.ScriptLocalization.Get("Crown");
        if (outfitID == 10)
            return I2.Loc.ScriptLocalization.Get("Goggles");
        if (outfitID == 11)
            return I2.Loc.ScriptLocalization.Get("Guy Mask");
        if (outfitID == 12)
            return I2.Loc.ScriptLocalization.Get("Halo");
        if (outfitID == 13)
            return I2.Loc.ScriptLocalization.Get("Smiley");
        if (outfitID == 14)
            return I2.Loc.ScriptLocalization.Get("Heart Glasses");
        if (outfitID == 15)
            return I2.Loc.ScriptLocalization.Get("Santa Hat");
        if (outfitID == 16)
            return I2.Loc.ScriptLocalization.Get("Sun Glasses");
        if (outfitID == 17)
            return I2.Loc.ScriptLocalization.Get("Top Hat");
        return string.Empty;
    }

    /// <summary>
    /// Descriptions cover weapon IDs 0..11 and are localized the same way. Other IDs give the empty
    /// string.
    /// </summary>
    public static string getWeaponDescription(int weaponID)
    {
        if (weaponID == 0)
        {
            return I2.Loc.ScriptLocalization.Get("The legendary chopper");
        }
        if (weaponID == 1)
        {
            return I2.Loc.ScriptLocalization.Get("Long distance wacking enjoyment");
        }
        if (weaponID == 2)
        {
            return I2.Loc.ScriptLocalization.Get("Bring out the big booms");
        }
        if (weaponID == 3)
        {
            return I2.Loc.ScriptLocalization.Get("Macdoogles 100% Black Angus beef");
        }
        if (weaponID == 4)
        {
            return I2.Loc.ScriptLocalization.Get("VROOM! the deadly scooter!");
        }
        if (weaponID == 5)
        {
            return I2.Loc.ScriptLocalization.Get("Unleash your pup");
        }
        if (weaponID == 6)
        {
            return I2.Loc.ScriptLocalization.Get("Tommy gun");
        }
        if (weaponID == 7)
        {
            return I2.Loc.ScriptLocalization.Get("Home made petrol bomb");
        }
        if (weaponID == 8)
        {
            return I2.Loc.ScriptLocalization.Get("20 second Invincibility");
        }
        if (weaponID == 9)
        {
            return I2.Loc.ScriptLocalization.Get("Auto targetting cannon");
        }
        if (weaponID == 10)
        {
            return I2.Loc.ScriptLocalization.Get("Close range rocket launcher");
        }
        if (weaponID == 11)
        {
            return I2.Loc.ScriptLocalization.Get("Get inside a tank!");
        }
        return string.Empty;
    }

    /// <summary>
    /// Reward names for levels 1..12 follow the order of the weapon descriptions shifted by one, so
    /// level n names the item described for weapon n-1. For example, level 1 gives Chopper, and
    /// weapon 0 describes the chopper.
    /// </summary>
    public static string getGangReward(int lv)
    {
        if (lv == 1)
        {
            return I2.Loc.ScriptLocalization.Get("Chopper");
        }
        if (lv == 2)
        {
            return I2.Loc.ScriptLocalization.Get("Pipe");
        }
        if (lv == 3)
        {
            return I2.Loc.ScriptLocalization.Get("Bomb");
        }
        if (lv == 4)
        {
            return I2.Loc.ScriptLocalization.Get("Burger");
        }
        if (lv == 5)
        {
            return I2.Loc.ScriptLocalization.Get("Scooter");
        }
        if (lv == 6)
        {
            return I2.Loc.ScriptLocalization.Get("Dog");
        }
        if (lv == 7)
        {
            return I2.Loc.ScriptLocalization.Get("Tommy Gun");
        }
        if (lv == 8)
        {
            return I2.Loc.ScriptLocalization.Get("Petrol Bomb");
        }
        if (lv == 9)
        {
            return I2.Loc.ScriptLocalization.Get("Invincibility");
        }
        if (lv == 10)
        {
            return I2.Loc.ScriptLocalization.Get("Cannon");
        }
        if (lv == 11)
        {
            return I2.Loc.ScriptLocalization.Get("Rocket Launcher");
        }
        if (lv == 12)
        {
            return I2.Loc.ScriptLocalization.Get("Tank");
        }
        return string.Empty;
    }

    /// <summary>
    /// Picks a music cue name for a map. boundID is floored first, so 3.7 counts as 3, and only map
    /// 1 uses it, with bounds 1..5 choosing a cue. Map 1 with any other bound, maps 28 and 30, and
    /// unknown IDs all fall through to "bgmtheme". For example, getBGM(1, 3.7) gives "bgmhk".
    /// </summary>
    string getBGM(int mapID, float boundID)
    {
        boundID = Mathf.FloorToInt(boundID);
        if (mapID == 1)
        {
            if (boundID == 1)
            {
                return "bgmtheme";
            }
            else if (boundID == 2)
            {
                return "bgmnightlife";
            }
            else if (boundID == 3)
            {
                return "bgmhk";
            }
            else if (boundID == 4)
            {
                return "bgmtheme";
            }
            else if (boundID == 5)
            {
                return "bgmcasino";
            }
        }
        if (mapID == 2)
        {
            return "bgmnightlife";
        }
        else if (mapID == 3)
        {
            return "bgmring";
        }
        else if (mapID == 4)
        {
            return "bgmring";
        }
        else if (mapID == 5)
        {
            return "bgmhk";
        }
        else if (mapID == 6)
        {
            return "bgmbearadise";
        }
        else if (mapID == 7)
        {
            return "bgmbearadise";
        }
        else if (mapID == 8)
        {
            return "bgmfootball";
        }
        else if (mapID == 9)
        {
            return "bgmfootball";
        }
        else if (mapID == 10)
        {
            return "bgmtheme";
        }
        else if (mapID == 11)
        {
            return "bgmtheme";
        }
        else if (mapID == 12)
        {
            return "bgmtheme";
        }
        else if (mapID == 13)
        {
            return "bgmring";
        }
        else if (mapID == 14)
        {
            return "bgmring";
        }
        else if (mapID == 15)
        {
            return "bgmbearadise";
        }
        else if (mapID == 16)
        {
            return "bgmbearadise";
        }
        else if (mapID == 17)
        {
            return "bgmhk";
        }
        else if (mapID == 18)
        {
            return "bgmtheme";//station
        }
        else if (mapID == 19)
        {
            return "bgmnightlife";
        }
        else if (mapID == 20)
        {
            return "bgmhk";//train
        }
        else if (mapID == 21)
        {
            return "bgmcasino";
        }
        else if (mapID == 22)
        {
            return "bgmbearadise";
        }
        else if (mapID == 23)
        {
            return "bgmcasino";
        }
        else if (mapID == 24)
        {
            return "bgmbearadise";
        }
        else if (mapID == 25)
        {
            return "bgmtraining";
        }
        else if (mapID == 26)
        {
            return "bgmring";
        }
        else if (mapID == 27)
        {
            return "bgmring";
        }
        else if (mapID == 29)
        {
            return "bgmring";
        }
        return "bgmtheme";
    }

    /// <summary>
    /// Returns true for maps 5, 6, 15, 16, 17 and 22, and for every ID of 26 or more. For example,
    /// 30 and 100 both count as 2D, while 25 does not.
    /// </summary>
    public static bool is2dMap(int mapID)
    {
        if (mapID == 5)
        {
            return true;
        }
        if (mapID == 6)
        {
            return true;
        }
        if (mapID == 15)
        {
            return true;
        }
        if (mapID == 16)
        {
            return true;
        }
        if (mapID == 17)
        {
            return true;
        }
        if (mapID == 22)
        {
            return true;
        }
        if (mapID >= 26)
        {
            return true;
        }
        return false;
    }



    /// <summary>
    /// Maps IDs 1..30 to fixed identifier strings. Other IDs give the empty string.
    /// </summary>
    public static string getMapURL(int mapID)
    {
        if (mapID == 1)
        {
            return "bootclubcampaign";
        }
        if (mapID == 2)
        {
            return "bootclubnightlife";
        }
        if (mapID == 3)
        {
            return "bootclubring";
        }
        if (mapID == 4)
        {
            return "bootclubgarage";
        }
        if (mapID == 5)
        {
            return "bootclubhongkong";
        }
        if (mapID == 6)
        {
            return "bootclubbearadise2d";
        }
        if (mapID == 7)
        {
            return "bootclubmcdonalds";
        }
        if (mapID == 8)
        {
            return "bootclubpub";
        }
        if (mapID == 9)
        {
            return "bootclubfootball";
        }
        if (mapID == 10)
        {
            return "bootclubstore";
        }
        if (mapID == 11)
        {
            return "bootclubstreet";
        }
        if (mapID == 12)
        {
            return "bootclubroof";
        }
        if (mapID == 13)
        {
            return "bootclubring2d";
        }
        if (mapID == 14)
        {
            return "bootclubgarage2d";
        }
        if (mapID == 15)
        {
            return "bootclubmall";
        }
        if (mapID == 16)
        {
            return "bootclubmall2d";
        }
        if (mapID == 17)
        {
            return "bootclubhighway";
        }
        if (mapID == 18)
        {
            return "bootclubstation";
        }
        if (mapID == 19)
        {
            return "bootclubsubway";
        }
        if (mapID == 20)
        {
            return "bootclubtrain";
        }
        if (mapID == 21)
        {
            return "bootcluboffice";
        }
        if (mapID == 22)
        {
            return "bootclubmall1v1";
        }
        if (mapID == 23)
        {
            return "bootclubcasino";
        }
        if (mapID == 24)
        {
            return "bootclubbearadise";
        }
        if (mapID == 25)
        {
            return "bootclubtraining";
        }
        if (mapID == 26)
        {
            return "bootclubmountain";
        }
        if (mapID == 27)
        {
            return "bootclubnightlife2d";
        }
        if (mapID == 28)
        {
            return "bootclubpub2d";
        }
        if (mapID == 29)
        {
            return "bootclubmountain2";
        }
        if (mapID == 30)
        {
            return "bootclubhighway2";
        }
        return string.Empty;
    }

    /// <summary>
    /// Returns the static gameUI field, which stays null until something assigns it.
    /// </summary>
    public static GameUI GetInstance()
    {
        return gameUI;
    }

    /// <summary>
    /// Builds currentMission from stageID and copies the map, mode flags and wave count from it, so
    /// stageID must be set before this call.
    /// </summary>
    public static void initStage()
    {
        currentMission = new Mission(stageID);
        mapID = currentMission.mapID;
        is1V1 = currentMission.is1V1;
        isFFA = currentMission.isFFA;
        isRumble = currentMission.isRumble;
        isBombStage = currentMission.isBombs;
        // There is one wave for each entry in the mission's charList.
        maxWaveID = currentMission.charList.Length;
        continueCount = 1;
        // Both team outfits start at -1, then the player's outfit fills slot 0 and the mission's
        // fills slot 1. If the two match, slot 1 is reset so the teams never share an outfit. For
        // example, both at 4 gives {4, -1}.
        teamOutfit[0] = teamOutfit[1] = -1;
        if (GameSave.instance.myOutfitID > -1)
            teamOutfit[0] = GameSave.instance.myOutfitID;
        if (currentMission.outfitID > -1)
            teamOutfit[1] = currentMission.outfitID;
        if (teamOutfit[1] == teamOutfit[0])
        {
            teamOutfit[1] = -1;
        }

        // Training overrides only mapID, setting it to 25 after the mission's value was copied.
        // The mode flags copied above stay as the mission set them.
        if (isTraining)
        {
            mapID = 25;
        }
        // updateDiff runs last, after every field above has been set.
        updateDiff();
    }

    /// <summary>
    /// Returns the index of the first joined controller. With none joined it returns 0, the same
    /// value as when controller 0 has joined.
    /// </summary>
    public static int getFirstControllerID()
    {
        for (int i = 0; i < controllers.Length; i++)
        {
            if (controllerJoined[i])
                return i;
        }
        return 0;
    }

    /// <summary>
    /// Local co-op means at least two controllers have joined.
    /// </summary>
    public static bool isLocalCoop()
    {
        int count = 0;
        for (int i = 0; i < controllers.Length; i++)
        {
            if (controllerJoined[i])
                count++;
        }
        return count >= 2;
    }

    /// <summary>
    /// Spawns the first spawnList prefab at a random point: either the default spawn position or 12
    /// units above one of up to nine non-idle characters. The array holds ten positions and count
    /// starts at 1 for the default, so any further characters are ignored. The chosen index comes
    /// from Common.Rnd(count).
    /// </summary>
    public static void spawnCrate()
    {
        int count = 0;
        Vector3[] spawnPosList = new Vector3[10];
        spawnPosList[0] = MapManager.defaultSpawnPos;
        count++;
        // Every objectMap value is cast to GameObj, so a value of any other type throws
        // InvalidCastException.
        foreach (DictionaryEntry dE in MapManager.objectMap)
        {
            GameObj obj = (GameObj)dE.Value;
            if (obj.isChar)
            {
                if (!obj.isIdle)
                {
                    if (count < 10)
                    {
                        spawnPosList[count] = obj.transform.position;
                        spawnPosList[count].y += 12;
                        count++;
                    }
                }
            }
        }

        Vector3 spawnPos = spawnPosList[Common.Rnd(count)];
        GameObject newObj = Instantiate(MapManager.GetInstance().spawnList[0], spawnPos, Quaternion.identity);
        // The new crate is parented to rootRoom when one exists; otherwise it stays at the scene
        // root.
        if (MapManager.rootRoom != null && newObj)
        {
            newObj.transform.parent = MapManager.rootRoom.transform;
        }
    }

    /// <summary>
    /// SetActive is called only when GetActive reports a different state, so repeated calls with
    /// the same value do nothing.
    /// </summary>
    public static void setActive(GameObject obj, bool isActive)
    {
        if (obj.GetActive() != isActive)
        {
            obj.SetActive(isActive);
        }
    }
}
