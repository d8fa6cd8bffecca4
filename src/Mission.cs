/*
 * Builds the setup for one campaign stage from a stage number. The constructor picks a fixed
 * opponent roster, a map, a difficulty value and mode flags, and looks display strings up as I2
 * localization terms. The stage branches only assign values. The tail that follows depends on
 * their result: it computes the one-on-one flag, fills the boss names from the first roster entry,
 * reorders rumble rosters, and falls back to the boss name as the title. All results are left in
 * public fields for callers to read after construction.
 */
using UnityEngine;
using com.ootii.Messages;
using System;
using I2.Loc;

public class Mission {
    /// <summary>
    /// Opponent identifiers for the stage, and entries may repeat (stage 5 lists "brown" three
    /// times). The list is never empty: it starts as a one-entry placeholder and every branch
    /// assigns at least one name, which the tail relies on when it reads charList[0].
    /// </summary>
    public string[] charList;   
    public string fightRules;
    /// <summary>
    /// Stays empty unless a stage sets it. The tail then copies charList[0] into it, so only stage
    /// 41 names a boss who is not in its roster.
    /// </summary>
    public string bossName = string.Empty;
    /// <summary>
    /// Filled the same way as bossName. For rumble stages, the tail also writes this value into the
    /// last roster slot.
    /// </summary>
    public string bossMapName = string.Empty;
    /// <summary>
    /// The default 1 only survives for stage numbers above 41, which match no branch.
    /// </summary>
    public int mapID = 1;
    public int outfitID = -1;
    public string introMsg = string.Empty;
    public string endMsg = string.Empty;
    public bool isMob = false;
    /// <summary>
    /// The default 3.0 remains only for stage numbers above 41; stage 16 and others set 3.0
    /// explicitly.
    /// </summary>
    public float diff = 3.0f;
    public int areaID;
    public int endTurn;
    public string name;
    public int reward;
    public bool isFFA;
    public bool isBeat;    
    public bool isBombs = false;
    public bool isRumble = false;
    public bool is1V1 = false;

    public Mission(int stageID) {

        // Linear in the stage number. For example, stage 20 gives 100 + 20 * 5 = 200. Stage 41
        // later replaces this value.
        reward = 100 + (stageID * 5);
        name = string.Empty;
        // Stage numbers above 41 keep this placeholder, map 1 and diff 3.0. They then end up
        // one-on-one, with boss "empty" and a title looked up from "EMPTY".
        charList = new string[] { "empty" };

        // Uses <= so that zero and negative stage numbers also get the first stage. The branches
        // are separate ifs rather than else-ifs, but their conditions never overlap, so at most
        // one of them runs.
        if (stageID <= 1) {
            mapID = 1;
            isMob = true;
            name = I2.Loc.ScriptLocalization.Get("THE PUNKS");
            charList = new string[] { "bvulcrux", "paul", "sally", "ricky" };
            diff = 1.0f;
        }
        if (stageID == 2) {
            mapID = 1;
            isMob = true;            
            name = I2.Loc.ScriptLocalization.Get("THE SUBWAY BOYS");
            charList = new string[] { "brock", "simon", "ricky", "paul" };
            diff = 1.0f;
        }
        if (stageID == 3) {
            mapID = 1;
            isMob = true;
            name = I2.Loc.ScriptLocalization.Get("THE CHEEKY GIRLS");
            charList = new string[] { "berfa", "pauline", "louise", "sally" };
            diff = 1.0f;
        }
        if (stageID == 4) {
            mapID = 1;
            isMob = true;
            name = I2.Loc.ScriptLocalization.Get("THE WARRIORS");
            charList = new string[] { "eagle", "macabre", "tom", "dick" };
            diff = 1.0f;
        }
        if (stageID == 5) {
            mapID = 1;
            isMob = true;
            name = I2.Loc.ScriptLocalization.Get("THE DEALERS");
            // Repeated identifiers are intentional roster entries, and each one counts toward the
            // roster length.
            charList = new string[] {"smith", "brown", "brown", "brown" };
            diff = 1.0f;
        }        
        if (stageID == 6) {
            mapID = 5;            
            diff = 2.0f;
            name = I2.Loc.ScriptLocalization.Get("THE CHEEKY GIRLS");
            charList = new string[] { "shishima", "angelica", "clementine"};
        }
        if (stageID == 7) {
            name = I2.Loc.ScriptLocalization.Get("HIGHWAY MEN");
            charList = new string[] { "messenger", "ninja", "ninja", "macabre", "ninja", "brown", "sally", "dick", "ninja", "dick", "dick" };
            isMob = true;
            mapID = 30;
            diff = 1.0f;
        }        

        if (stageID == 8) {
            name = I2.Loc.ScriptLocalization.Get("DAMIENS MOB");
            charList = new string[] {
                    "damien", "mask", "pauline", "macabre", "mask", "brown", "sally", "jacket", "jacket", "cap", "cap" };
            isMob = true;
            mapID = 2;
            diff = 1.2f;
        }

        // Stage 9 sets no name, so the tail derives it from "hanger" as the term "HANGER". This is
        // the only stage that sets endMsg.
        if (stageID == 9) {
            mapID = 29;            
            charList = new string[] { "hanger" };
            introMsg = I2.Loc.ScriptLocalization.Get("Well well theres a new boy in town");
            endMsg = I2.Loc.ScriptLocalization.Get("I HATE YOU!");
            diff = 1.0f;
        }

        if (stageID == 10) {
            name = I2.Loc.ScriptLocalization.Get("THE SHADOW GANG");
            isMob = true;
            mapID = 10;
            charList = new string[] { "abigail", "brock", "shishima" };            
            diff = 1.0f;
        }

        if (stageID == 11) {
            name = I2.Loc.ScriptLocalization.Get("THE BRO BROTHERS");
            mapID = 16;
            charList = new string[] { "romario", "fatthug", "cap", "cap" };
            diff = 2.0f;
        }

        if (stageID == 12) {
            name = I2.Loc.ScriptLocalization.Get("HOOLIGANS");
            mapID = 9;
            // isFFA is set only by stages 12, 17, 28 and 35, and nothing else in the constructor
            // reads it.
            isFFA = true;
            charList = new string[] { "jason", "vest", "ricky", "jacket", "mask", "zambarbone" };
            diff = 2.0f;
        }

        if (stageID == 13) {
            introMsg = I2.Loc.ScriptLocalization.Get("OK lets see what you've got");
            name = I2.Loc.ScriptLocalization.Get("THE PUB FIGHTER");
            mapID = 28;
            charList = new string[] { "duberry" };            
            diff = 2.2f;
        }

        if (stageID == 14) {
            name = I2.Loc.ScriptLocalization.Get("THE ROYAL RUCKUSS");            
            mapID = 3;
            // This flag makes the tail swap the first and last roster entries.
            isRumble = true;
            charList = new string[] { "julius", "jennifer", "shishima", "zambarbone", "toby", "angelica", "pauline", "hanger", "romario", "gillius" };            
            diff = 1.0f;
        }

        if (stageID == 15) {
            name = I2.Loc.ScriptLocalization.Get("THE BIG SALLIES");            
            mapID = 7;            
            isMob = true;
            charList = new string[] { "berfa", "pauline", "pauline", "brown", "sphinx", "clementine", "sally", "sally", "brown", "clementine", "pauline" };
            diff = 2.0f;
        }

        if (stageID == 16) {
            name = I2.Loc.ScriptLocalization.Get("TECHY SHOWDOWN");
            mapID = 5;
            charList = new string[] { "jennifer", "hanger", "angelica" };
            diff = 3.0f;
        }

        if (stageID == 17) {
            name = I2.Loc.ScriptLocalization.Get("PUB BIG BOSH");
            mapID = 8;
            isFFA = true;
            charList = new string[] { "messenger", "frank", "duberry", "clementine", "bvulcrux", "fatthug", "jacket", "gillius", "sphinx" };
            diff = 3.0f;
        }

        if (stageID == 18) {
            name = I2.Loc.ScriptLocalization.Get("BEAR A GRUDGE");            
            mapID = 6;            
            introMsg = I2.Loc.ScriptLocalization.Get("BEAR SMELLS HONEY");
            charList = new string[] { "bearwolf" };            
            diff = 2.0f;
        }

        if (stageID == 19) {
            name = I2.Loc.ScriptLocalization.Get("THE BEAUTYPUFF GIRLS");            
            mapID = 22;
            charList = new string[] { "angelica", "clementine", "sally" };
            diff = 2.5f;
        }

        if (stageID == 20) {
            name = I2.Loc.ScriptLocalization.Get("THE WOOFERS");
            isMob = true;
            mapID = 12;
            charList = new string[] { "saberwuuf", "bitey", "dindins", "bitey", "bandit", "bitey", "bvulcrux", "tom", "dindins", "bandit", "dindins", "dindins", "bitey" };            
            diff = 2.7f;
        }

        if (stageID == 21) {
            name = I2.Loc.ScriptLocalization.Get("SPHINX SHOWDOWN");
            mapID = 29;            
            charList = new string[] { "sphinx", "toby", "berfa" };
            diff = 3.0f;
        }

        if (stageID == 22) {
            name = I2.Loc.ScriptLocalization.Get("THE ENVOY OF DEATH");            
            mapID = 27;
            introMsg = I2.Loc.ScriptLocalization.Get("WOOO~~ I BRING A MESSAGE FROM THE DARK GOD");
            charList = new string[] { "envoy" };            
            diff = 4.0f;
        }

        // Stage 23 has no name either. Because the roster holds two entries, the stage is not
        // one-on-one, and the title comes from "EAGLE".
        if (stageID == 23) {            
            mapID = 17;
            charList = new string[] { "eagle", "eagle" };            
            diff = 2.0f;
        }

        if (stageID == 24) {
            name = I2.Loc.ScriptLocalization.Get("THE MOB");
            mapID = 11;
            isMob = true;
            charList = new string[] { "smith", "brock", "brown", "pauline", "pauline", "ricky", "ricky", "cap", "cap", "macabre",
                "eagle", "brown", "brown" };
            diff = 3.0f;
        }

        if (stageID == 25) {
            // The name is explicitly empty, so the tail titles this stage with the term "ABIGAIL".
            name = string.Empty;            
            mapID = 14;
            charList = new string[] { "abigail" };
            introMsg = I2.Loc.ScriptLocalization.Get("GRRRR");            
            diff = 3.5f;
        }

        if (stageID == 26) {
            name = I2.Loc.ScriptLocalization.Get("THE HIGH FLYERS");
            mapID = 12;
            isMob = true;
            charList = new string[] { "frank", "pauline", "ricky", "julius", "duberry", "clementine", "ricky", "pauline", "pauline", "toby", "ricky" };
            diff = 3.0f;
        }

        if (stageID == 27) {
            name = I2.Loc.ScriptLocalization.Get("CRUSHINATOR");
            mapID = 6;
            charList = new string[] { "crushinator", "hanger" };
            diff = 3.0f;
        }

        if (stageID == 28) {
            name = I2.Loc.ScriptLocalization.Get("MACDOOGLES PARTY");
            mapID = 7;
            isFFA = true;
            charList = new string[] { "stella", "romario", "sphinx", "crushinator", "jennifer", "berfa", "damien" };
            diff = 3.0f;
        }

        if (stageID == 29) {
            name = I2.Loc.ScriptLocalization.Get("GOU");
            mapID = 27;            
            charList = new string[] { "gou", "macabre", "eagle" };
            diff = 3.0f;
        }

        if (stageID == 30) {
            name = I2.Loc.ScriptLocalization.Get("THE BOY BREAKER");            
            mapID = 26;
            introMsg = I2.Loc.ScriptLocalization.Get("LET ME CLEANSE YOU OF EVIL");
            charList = new string[] { "nameless" };            
            diff = 3.0f;
        }

        if (stageID == 31) {
            name = I2.Loc.ScriptLocalization.Get("SUBWAY MOB");
            mapID = 19;
            isMob = true;
            charList = new string[] { "brock", "brock", "brown", "duberry", "vest", "vest", "mask", "mask", "mask", "jason" };
            diff = 3.0f;
        }

        if (stageID == 32) {
            name = I2.Loc.ScriptLocalization.Get("CITY STOMPERS");
            mapID = 11;
            isMob = true;
            charList = new string[] { "crushinator", "hanger", "jennifer", "police", "police", "bandit", "bandit", "hanger", "angelica", "bandit", "jennifer", "bandit", "hanger" };
            diff = 3.5f;
        }

        if (stageID == 33) {
            name = I2.Loc.ScriptLocalization.Get("THE BEASTIE BOYS");
            mapID = 9;
            charList = new string[] { "bearwolf", "brock", "romario" };
            diff = 3.3f;
        }

        if (stageID == 34) {
            name = I2.Loc.ScriptLocalization.Get("JON JACOB");
            mapID = 5;
            charList = new string[] { "jacob", "bearwolf" };
            diff = 4.0f;
        }

        if (stageID == 35) {
            name = I2.Loc.ScriptLocalization.Get("JUGGERNAUTS SHOWDOWN");
            mapID = 12;
            isFFA = true;
            charList = new string[] { "hanger", "crushinator", "abigail", "bearwolf", "envoy" };
            diff = 5.0f;
        }

        if (stageID == 36) {
            name = I2.Loc.ScriptLocalization.Get("OLD BEN");
            mapID = 28;
            charList = new string[] { "oldben", "jacob" };
            diff = 5.0f;
        }

        if (stageID == 37) {
            name = I2.Loc.ScriptLocalization.Get("LORD OF THE OWLS");
            mapID = 6;
            charList = new string[] { "lord", "bearwolf" };
            diff = 3.5f;
        }

        if (stageID == 38) {
            name = I2.Loc.ScriptLocalization.Get("MARATHON RUMBLE");
            mapID = 3;
            isRumble = true;
            charList = new string[] { "envoy", "duberry", "messenger", "hanger", "romario", "pauline", "bvulcrux", "damien", "buffy", "jacob", "stella", "sphinx", "crushinator", "police", "berfa" };
            diff = 4.3f;
        }

        if (stageID == 39) {
            name = I2.Loc.ScriptLocalization.Get("MINIONS OF DEATH");
            mapID = 27;
            charList = new string[] { "buffy", "messenger" };
            diff = 4.7f;
        }

        if (stageID == 40) {
            name = I2.Loc.ScriptLocalization.Get("THE RISEN");            
            mapID = 29;
            introMsg = I2.Loc.ScriptLocalization.Get("SO YOU'VE COME TO CHALLENGE ME BOY?");
            charList = new string[] { "raven" };            
            diff = 5.0f;
        }

        if (stageID == 41) {
            diff = 4.4f;
            name = I2.Loc.ScriptLocalization.Get("SUPREME LEADER SHMEENIS");
            isMob = true;
            mapID = 23;
            // Overrides the formula above, which would have given 100 + 41 * 5 = 305.
            reward = 50;
            // Setting both boss fields here stops the tail from replacing them with charList[0],
            // which is "smith".
            bossMapName = "shmeenis";
            bossName = "shmeenis";
            charList = new string[] { "smith", "brown", "pauline", "paul", "jacket", "jacket", "jacket" };
        }

        // True only for one-entry rosters, such as stages 9, 13, 18, 22, 25, 30, 40 and the
        // placeholder. This must run after the branches because it depends on the final roster
        // length.
        is1V1 = charList.Length == 1;

        // Runs before the rumble swap, so the boss is the roster's original first entry.
        if (bossName == string.Empty) bossName = charList[0];
        if (bossMapName == string.Empty) bossMapName = charList[0];

        // Swaps the ends of the roster. In stage 14, "julius" starts first and "gillius" last;
        // afterwards "gillius" is first and "julius", taken from bossMapName, is last. With a
        // one-entry roster, both writes hit the same slot.
        if (isRumble) {
            charList[0] = charList[charList.Length - 1];
            charList[charList.Length - 1] = bossMapName;
        }

        // Falls back to the boss identifier, uppercased with the current culture, as the
        // localization term. For example, stage 9 looks up "HANGER".
        if (name.Length < 1) name = I2.Loc.ScriptLocalization.Get(bossName.ToUpper());

    }

}
