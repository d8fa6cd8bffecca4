using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Stages run from ST_READY as the program runs them: the map from MapManager.spawnMap, the gang
// from GameUI, the HUD and the stage's fighters. Attacks whose hit boxes only a clip's events
// would switch on are raised here as the clip would (Start.Hit); code-driven hits land by
// themselves.
public class StageTests
{
    static GameSave Save
    {
        get { return GameSave.instance; }
    }

    // Starts the game, then the stage, and lets it run the frames given (121 reach ST_GAME).
    static Player Stage(int stageID, int frames = 125, bool start = true)
    {
        if (start)
        {
            Title();
        }
        // The map's random seed, which a new save draws at random: the same layout every run.
        Save.mapRndID = 1;
        GameUI.stageID = stageID;
        GameUI.setState(GameUI.ST_READY);
        Start.Frames(frames);
        return Player.GetMyPlayer();
    }

    static void Title()
    {
        Start.Game();
        Start.Frames(70);
    }

    // Lets frames pass until the screen state is the one given (stage clear runs at half speed).
    static void Until(int state, int frames = 1200)
    {
        for (int i = 0; i < frames && GameUI.state != state; i++)
        {
            Start.Frames(1);
        }
        Assert.Equal(state, GameUI.state);
    }

    static void Click(string name)
    {
        Start.Click(name);
        Start.Frames(1);
    }

    // The local player falls to a hit from the boss's clip.
    static void Lose(Player me)
    {
        me.hp = 1;
        Start.Hit((Player)Find("sb0"), me);
        Assert.Equal(GameObj.S_DIE, me.state);
        Until(GameUI.ST_GAMEOVER);
    }

    static GameObj Find(string objectID)
    {
        return (GameObj)MapManager.objectMap[objectID];
    }

    // Steps beside the pickup at x, z and presses attack there, once the last pickup's block
    // (60 frames) is over.
    static void Take(Player me, float x, float z)
    {
        Start.Frames(40);
        me.transform.position = me.pos = new Vector3(x - 1, 0, z);
        Start.Frames(2);
        Input.PressKey(KeyCode.N);
        Start.Frames(20);
    }

    [Fact]
    public void ReadyLoadsTheMapSpawnsTheGangAndTheHudThenPlayBegins()
    {
        Player me = Stage(6, 40);
        Assert.Equal(GameUI.ST_READY, GameUI.state);
        Assert.Equal("bootclubhongkong", MapManager.rootRoom.transform.GetChild(0).name);
        Assert.Equal("charjimothy", me.name);
        Assert.True(me.isHuman);
        // On the bound's spawn area (x -14 to -10), on the floor.
        Assert.InRange(me.pos.x, -14, -10);
        Assert.True(me.control.isGrounded);
        UICanvases hud = GameUI.objUI.GetComponent<UICanvases>();
        Assert.Equal("btnGameA", hud.btnList[0].name);
        Assert.Equal("btnchargesuper", hud.btnList[7].name);
        Start.Frames(85);
        Assert.Equal(GameUI.ST_GAME, GameUI.state);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void WavesBringTheMissionsFightersInTurnAndTheBossWithTheLast()
    {
        // Stage 8: Damien's mob of 11 on map 2, four to a wave; Damien, the first and the boss,
        // comes with the last wave.
        Stage(8);
        GameObj mask = Find("sb1");
        Assert.Equal("charmask", mask.name);
        Assert.True(mask.isAI && !mask.isBoss);
        Assert.Equal(20, mask.teamID);
        Assert.Null(Find("sb0"));
        Assert.Equal(4, spawnerBasic.spawnID);
        Assert.Same(CameraBound.current, mask.camBound);
        // A wave's fighters do not hold the camera in their bound.
        Assert.Equal(0, MapManager.getEnemyCountInBound(CameraBound.current));

        for (int wave = 1; wave < 3; wave++)
        {
            for (int i = wave * 4 - 3; i <= wave * 4; i++)
            {
                Find("sb" + i).hp = 0;
            }
            Start.Frames(2);
            Assert.Equal(GameUI.ST_GAME, GameUI.state);
        }
        Assert.Equal(11, spawnerBasic.spawnID);
        Assert.Equal("charjacket", Find("sb8").name);
        GameObj damien = Find("sb0");
        Assert.Equal("chardamien", damien.name);
        Assert.True(damien.isBoss);
        Assert.Equal("charcap", Find("sb10").name);

        // A retry loads the map again and counts from the mission's first.
        GameUI.setState(GameUI.ST_READY);
        Start.Frames(11);
        Assert.Equal(0, spawnerBasic.spawnID);
    }

    [Fact]
    public void InAFreeForAllEachFighterHasATeamOfItsOwnAndNoneIsBoss()
    {
        Stage(12);
        for (int i = 0; i < 4; i++)
        {
            Assert.Equal(6 + i, Find("sb" + i).teamID);
            Assert.False(Find("sb" + i).isBoss);
        }
        Assert.Equal(5, MapManager.getTeamCount());
    }

    [Fact]
    public void KillingTheBossClearsTheStageUnlocksTheNextAndPaysTwice()
    {
        // Stage 6: Shishima leads three on map 5; a win pays the mission's reward (130) as the
        // stage ends, then a fifth of the damage dealt on the results.
        Player me = Stage(6, 200);
        GameObj boss = Find("sb0");
        Assert.Contains(boss, GameUI.bossList.ToArray());
        int coins = Save.myCoin;
        boss.hp = 1;
        Start.Hit(me, boss);
        Assert.Equal(0, boss.hp);
        // It leaves its corpse in its place.
        Start.Frames(1);
        Assert.True(GameObject.Find("corpse(Clone)").GetComponent<Corpse>());
        Until(GameUI.ST_STAGECLEAR);
        Start.Frames(70);
        Assert.True(GameObject.Find("objKO(Clone)"));
        Assert.True(GameUI.GetInstance().uiLetterBox.activeSelf);
        Until(GameUI.ST_RESULT);
        Start.Frames(2);
        Assert.Equal(7, Save.unlockedStageID[0]);
        Assert.True(GameUI.hasDraft);
        Assert.True(GameUI.isWin);
        int reward = Mathf.CeilToInt(GameUI.stageDamage * 0.2f);
        Assert.True(reward > 0);
        Assert.Equal(coins + 130 + reward, Save.myCoin);
        Assert.Equal(130 + reward, Save.myXP);
        // Each of the gang gets a fifth of the reward, rounded up, for each of its stars.
        Item jimothy = new Item("charjimothy");
        Assert.Equal(Mathf.CeilToInt(reward / 5f) * jimothy.starCount, Save.charXP[(int)Character.CharNames.Jimothy]);
        Assert.True(GameObject.Find("uichar0"));
        Assert.False(GameObject.Find("uichar1"));
        Click("btnOK");
        Assert.Equal(GameUI.ST_WORLDMAP, GameUI.state);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void AContinueSpendsOneAndRespawnsTheGangGivingUpRetriesTheStage()
    {
        Player me = Stage(6, 200);
        Lose(me);
        Start.Frames(31);
        Assert.Equal("continue?", GameUI.msgBoxStatus);
        Assert.Equal("Continue       x3", GameObject.Find("btnContinue/txt").GetComponent<Text>().text);
        Click("btnContinue");
        Assert.Equal(GameUI.ST_GAME, GameUI.state);
        Assert.Equal(2, Save.myContinue);
        Assert.Equal(2, ZPlayerPrefs.GetInt("myContinue"));
        Player again = Player.GetMyPlayer();
        Assert.NotSame(me, again);
        Assert.True(again.hp > 0);
        Assert.InRange(again.invFrame - Common.FrameCount(), 55, 60);

        Start.Frames(60);
        Lose(again);
        Start.Frames(31);
        Click("btnBack");
        Assert.Equal(GameUI.ST_READY, GameUI.state);
        Assert.Equal(2, Save.myContinue);

        // With none left, Continue asks the device for an ad once and waits on its prompt.
        Start.Frames(125);
        Save.myContinue = 0;
        Lose(Player.GetMyPlayer());
        Start.Frames(31);
        Assert.Equal("BUY 20 CONTINUE", GameObject.Find("btnContinue/txt").GetComponent<Text>().text);
        int calls = AndroidJavaObject.calls.Count;
        Click("btnContinue");
        Start.Frames(10);
        Assert.Equal(calls + 1, AndroidJavaObject.calls.Count);
        Assert.Equal(new object[] { "3" }, AndroidJavaObject.calls[calls].args);
        Assert.Equal("continue?", GameUI.msgBoxStatus);
        Assert.Equal(GameUI.ST_GAMEOVER, GameUI.state);
    }

    [Fact]
    public void OnceTheCampaignIsBeatenAStageHasOneContinueThenEndsInALoss()
    {
        Title();
        Save.beatCampaign = true;
        Stage(6, 200, false);
        Lose(Player.GetMyPlayer());
        Start.Frames(31);
        Click("btnContinue");
        Assert.Equal(0, GameUI.continueCount);
        Start.Frames(60);
        Lose(Player.GetMyPlayer());
        Start.Frames(31);
        Assert.False(GameObject.Find("btnContinue"));
        Until(GameUI.ST_RESULT, 400);
        Start.Frames(1);
        Assert.False(GameUI.isWin);
        Assert.Equal("YOUR GANG LOST", GameObject.Find("txtStageCleared").GetComponent<Text>().text);
    }

    [Fact]
    public void TheCampaignTakesItsBoundsInTurnAndAClearWalksTheGangOnToTheNextPart()
    {
        Player me = Stage(1);
        Transform map = MapManager.rootRoom.transform.Find("bootclubcampaign");
        // The street's start scene hides the parts ahead.
        Assert.False(map.Find("bootclubsubwaytrain").gameObject.activeSelf);
        Assert.False(map.Find("office").gameObject.activeSelf);
        GameObj bvulcrux = Find("sb0");
        Assert.True(bvulcrux.isBoss && bvulcrux.isIdle);
        Assert.True(Find("sp0").isBoss);
        Assert.Equal("charbrock", Find("sp0").name);

        me.transform.position = me.pos = new Vector3(26, 0, 0);
        Start.Frames(2);
        Assert.Equal(1, CameraBound.currentBoundID);
        Assert.Equal(1, CameraBound.checkPointID);
        Assert.Equal("bound1", CameraBound.current.name);
        // The street's gang wakes as the player comes near; walking on along the back lane stops
        // at the street's end, on its floor. The boss's fall clears stage 1 and unlocks stage 2.
        me.transform.position = me.pos = new Vector3(40, 0, 0);
        Start.Frames(90);
        Assert.False(bvulcrux.isIdle);
        me.transform.position = me.pos = new Vector3(54, 0, 5);
        Input.HoldKey(KeyCode.D);
        Start.Frames(150);
        Input.ReleaseKey(KeyCode.D);
        Assert.InRange(me.pos.x, 58, 60);
        Assert.Equal(0, me.pos.y, 2);
        // Past the stage's first 300 frames the boss bar names the boss.
        Assert.Equal("THE BVULCRUX", GameUI.objUI.transform.Find("uibossbar/txtname").GetComponent<Text>().text);
        NoSpawnBoxes();
        bvulcrux.hp = 1;
        Start.Hit(me, bvulcrux);
        Until(GameUI.ST_STAGECLEAR);
        Start.Frames(2);
        Assert.Equal("station", CameraBound.currentTransition);
        Until(GameUI.ST_GAME, 1500);
        Assert.Equal(2, Save.unlockedStageID[0]);
        Assert.True(map.Find("bootclubsubwaytrain").gameObject.activeSelf);
        Start.Frames(60);
        Assert.InRange(me.pos.y, -5.1f, -4.9f);
        Assert.Equal(2, CameraBound.currentBoundID);
        Assert.False(map.Find("bootclubstreet").gameObject.activeSelf);
        Assert.Empty(Engine.errors);

        // Stage 2 starts from its own checkpoint.
        me = Stage(2);
        Assert.Equal("bound2", CameraBound.current.name);
        Assert.InRange(me.pos.x, 62, 66);
    }

    // Zones without a spawn box, which take the map's default spawn point when entered.
    static void NoSpawnBoxes()
    {
        foreach (CameraBound bound in MapManager.rootRoom.GetComponentsInChildren<CameraBound>())
        {
            bound.spawnBound = null;
        }
    }

    [Fact]
    public void TheForestHoldsTheCameraInItsZoneAndHandsOnToTheCliffsSceneWithoutSpawnBoxes()
    {
        // Stage 3 clears at Berfa into the forest, which walks the gang out of the train's zone.
        Player me = Stage(3);
        Bounds train = CameraBound.current.b;
        NoSpawnBoxes();
        GameObj berfa = null;
        foreach (System.Collections.DictionaryEntry entry in MapManager.objectMap)
        {
            if (((GameObj)entry.Value).name == "charberfa")
            {
                berfa = (GameObj)entry.Value;
            }
        }
        me.transform.position = me.pos = berfa.pos + Vector3.left * 3;
        Start.Frames(90);
        berfa.hp = 1;
        Start.Hit(me, berfa);
        Until(GameUI.ST_STAGECLEAR);
        Start.Frames(2);
        Assert.Equal("forest", CameraBound.currentTransition);
        // For the scene's first 320 steps the camera keeps to the zone's depth.
        for (int start = Common.FrameCount(); Common.FrameCount() < start + 315;)
        {
            Start.Frames(1);
            Assert.InRange(MyCamera.getInstance().transform.position.z, train.min.z + MapManager.camMin.z, train.max.z + MapManager.camMax.z);
        }
        // It ends in the cliff's zone, whose own scene hides the train left behind.
        Until(GameUI.ST_GAME);
        Start.Frames(2);
        Assert.Equal("bound4", CameraBound.current.name);
        Assert.False(MapManager.rootRoom.transform.Find("bootclubcampaign/bootclubsubwaytrain").gameObject.activeSelf);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void TheRumbleBringsItsFightersOneByOneOnlyFromTheMasterAndNoneTwice()
    {
        // Stage 14: ten on map 3. The ring's first waits for the player; the RumbleSpawner brings
        // the next at once, as the first has under 60 hp.
        Stage(14, 200);
        GameObj first = Find("sb0");
        GameObj spawner = Find("16_0");
        GameObj second = Find("16_0_1");
        Assert.Equal("chargillius", first.name);
        Assert.Equal("charjennifer", second.name);
        Assert.True(first.isBoss && second.isBoss);
        Assert.InRange(second.teamID, 10, 19);
        Assert.Equal(GameObj.AI_RUMBLEINTRO, second.introState);
        Assert.Equal(2, GameUI.waveID);
        // A single player's rumble gives its fighters half their hp.
        Assert.Equal(0.5f, GameUI.aiHPRatio);
        while (GameUI.stateFrame <= 301)
        {
            Start.Frames(1);
        }
        Assert.Equal("BATTLE ROYAL " + GameUI.waveID + "/10", GameUI.objUI.transform.Find("uibossbar/txtname").GetComponent<Text>().text);

        // Online, only the master client brings the next one.
        int arrived = spawner.spawnID;
        GameUI.isMulti = true;
        spawner.endFrame = 0;
        Start.Frames(2);
        Assert.Equal(arrived, spawner.spawnID);
        GameUI.isMulti = false;
        // One already brought by another client is counted, not brought again.
        MapManager.objectMap["16_0_" + arrived] = first;
        int bosses = GameUI.bossList.Count;
        spawner.endFrame = 0;
        Start.Frames(2);
        Assert.Equal(arrived + 1, spawner.spawnID);
        Assert.Equal(GameObj.ST_RUMBLESPAWNER, spawner.state);
        Assert.Equal(bosses, GameUI.bossList.Count);
        Assert.False(GameObject.Find("char" + GameUI.currentMission.charList[arrived]));
    }

    [Fact]
    public void TheBikeSpawnerSendsRidersWhoFallOffWhenHitAndHoldsTheWavesMeanwhile()
    {
        // Stage 7, the highway: bikes first, the mob's waves after.
        Player me = Stage(7, 125);
        Player rider = (Player)Find("-20_0_s1");
        Mount bike = (Mount)Find("-20_0_bike1");
        Assert.Same(bike, rider.objMount);
        Assert.Equal(GameObj.AI_BIKE, rider.state);
        Assert.Equal(5, rider.maxHP);
        Assert.Equal(0, spawnerBasic.spawnID);
        Start.Frames(20);
        Assert.NotEqual(Vector3.zero, bike.vel);
        // The rider rides at the bike's place: the bike is brought in front of the player's swing.
        bike.transform.position = bike.pos = me.pos + me.transform.forward * 1.2f;
        Start.Hit(me, bike);
        Assert.Equal(GameObj.AI_BIKEFALL, bike.state);
        Assert.Null(rider.objMount);
        Start.Frames(185);
        Assert.False(bike);
        Assert.Equal(0, spawnerBasic.spawnID);
    }

    [Fact]
    public void ACrateIsTakenCarriedAndThrownAndATankIsRiddenAndFires()
    {
        // Training (map 25): a tank at x -8 and a crate at x -3 on the floor.
        Title();
        GameUI.isTraining = true;
        Player me = Stage(6, 200, false);
        GameObj crate = Find("pk-3_0");
        me.transform.position = me.pos = new Vector3(-4.5f, 0, 0);
        Start.Frames(2);
        Assert.Same(crate, me.objPickup);
        Input.PressKey(KeyCode.N);
        Start.Frames(20);
        Assert.Equal(GameObj.S_CARRY, me.state);
        Assert.Equal(me.pos.y + 2.2f, crate.pos.y, 1);
        Input.PressKey(KeyCode.N);
        Start.Frames(3);
        Assert.Equal(GameObj.S_THROW, me.state);
        // The throw clip lets go of it.
        me.SendMessage("releaseVictim", SendMessageOptions.RequireReceiver);
        Assert.Equal(GameObj.S_FLY, crate.state);
        Assert.Equal(1, crate.teamID);
        Start.Frames(120);
        Assert.Equal(GameObj.ST_PICKUPWEAPON, crate.state);
        Assert.Equal(20, crate.hp);
        Assert.InRange(crate.transform.position.y, -0.1f, 0.1f);

        me.transform.position = me.pos = new Vector3(-9.5f, 0, 0);
        Start.Frames(2);
        Input.PressKey(KeyCode.N);
        Start.Frames(20);
        Assert.Equal(GameObj.ST_TANK, me.state);
        Assert.False(Find("pk-8_0"));
        GameObject target = (GameObject)Object.Instantiate(MapManager.GetInstance().charList[(int)Character.CharNames.Vest], me.pos + me.transform.forward * 4, Quaternion.identity);
        Player vest = target.GetComponent<Player>();
        vest.isAI = true;
        vest.teamID = 20;
        Start.Frames(2);
        vest.setState(GameObj.S_STAND);
        Input.PressKey(KeyCode.N);
        Start.Frames(15);
        Assert.True(vest.hp < vest.maxHP);

        // A shot in the air just above the floor tilts the tank, its box into the floor: the
        // floor still holds it.
        Start.Frames(25);
        me.transform.position = me.pos = me.pos + Vector3.up;
        Start.Frames(1);
        me.transform.position = me.pos = new Vector3(me.pos.x, 0.02f, me.pos.z);
        Input.PressKey(KeyCode.N);
        Start.Frames(2);
        Assert.InRange(me.pos.y, -0.01f, 0.03f);
    }

    [Fact]
    public void TrainingsPickupsHealMountAndAreCarried()
    {
        // Training's rows beyond the crate: a burger at (2, 3), a sword at (6, 3), a bomb at (2, -3).
        Title();
        GameUI.isTraining = true;
        Player me = Stage(6, 200, false);
        Save.weaponLevel[3] = 1;
        me.hp = me.maxHP - 5;
        Take(me, 2, 3);
        Assert.Equal(me.maxHP, me.hp);
        Assert.Equal("+" + Mathf.CeilToInt(me.maxHP * 0.2f + 10), Object.FindObjectOfType<FloatingText>().GetComponentInChildren<TMPro.TextMeshPro>().text);
        Assert.False(Find("pk2_3"));

        Take(me, 6, 3);
        Assert.Equal(GameObj.ST_SWORD, me.attackState);
        Assert.False(Find("pk6_3"));

        Take(me, 2, -3);
        Assert.Equal(GameObj.S_CARRY, me.state);
        Assert.Equal(GameObj.S_CARRIED, Find("pk2_-3").state);
    }

    [Fact]
    public void AnAreaMakesItsFightersPlatformersAndALadderIsThereToClimb()
    {
        // Stage 11, map 16: a 2-D mall with a ladder up to a ledge.
        Player me = Stage(11, 125);
        Assert.True(me.isPlatformer);
        Assert.NotNull(me.areaPlatformer);
        me.transform.position = me.pos = new Vector3(-4.5f, 0, 0);
        Start.Frames(2);
        Assert.NotNull(me.objLadder);
        me.transform.position = me.pos = new Vector3(-4.5f, 20, 0);
        Start.Frames(2);
        Assert.False(me.isPlatformer);
        Assert.Null(me.objLadder);
    }

    [Fact]
    public void TheHudShowsTheBossBarAndTheChargeAndAHitItsRisingNumber()
    {
        Player me = Stage(6, 310);
        Transform bar = GameUI.objUI.transform.Find("uibossbar");
        Assert.True(bar.gameObject.activeSelf);
        Assert.Equal(GameUI.currentMission.name, bar.Find("txtname").GetComponent<Text>().text);
        Assert.Equal(1, bar.Find("uibossbar2").GetComponent<Image>().fillAmount);

        // Holding attack past 10 frames shows the charge over the fighter.
        Input.HoldKey(KeyCode.N);
        Start.Frames(12);
        Assert.Equal("fxcharge", me.objCharge.name);
        Input.ReleaseKey(KeyCode.N);
        Start.Frames(2);
        Assert.False(me.objCharge);

        // A hit on a gang member shows its damage in red, rising until it is gone.
        Start.Hit((Player)Find("sb0"), me);
        FloatingText number = Object.FindObjectOfType<FloatingText>();
        Assert.Equal(1, number.colorID);
        Start.Frames(1);
        Assert.Equal(new Color(1, 0, 0, 1), number.GetComponentInChildren<TMPro.TextMeshPro>().color);
        float y = number.transform.position.y;
        Start.Frames(10);
        Assert.True(number.transform.position.y > y);
        Start.Frames(40);
        Assert.False(number);
    }

    [Fact]
    public void ResultsPayAFifthOfTheDamageLessOnALossAndARumbleByTheShareOfItsArrivals()
    {
        Title();
        int coins = Save.myCoin;
        GameUI.stageID = 6;
        GameUI.initStage();
        GameUI.stageDamage = 300;
        GameUI.isWin = false;
        GameUI.setState(GameUI.ST_RESULT);
        Start.Frames(2);
        Assert.Equal(coins + 48, Save.myCoin);

        GameUI.stageID = 14;
        GameUI.initStage();
        GameUI.waveID = 3;
        GameUI.isWin = true;
        GameUI.setState(GameUI.ST_RESULT);
        Start.Frames(2);
        Assert.Equal(coins + 48 + 18, Save.myCoin);
    }
}
