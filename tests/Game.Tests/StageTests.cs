using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Stages run from ST_READY as the program runs them: the map from MapManager.spawnMap, the gang
// from GameUI, the HUD and the stage's fighters. Attacks whose hit boxes only a clip's events
// would switch on are raised here as the clip would (Hit); code-driven hits land by themselves.
public class StageTests
{
    static GameSave Save
    {
        get { return GameSave.instance; }
    }

    // Starts the game, then the stage, and lets it run the frames given (121 reach ST_GAME).
    static Player Stage(int stageID, int frames = 125)
    {
        Start.Game();
        Start.Frames(70);
        GameUI.stageID = stageID;
        GameUI.setState(GameUI.ST_READY);
        Start.Frames(frames);
        return Player.GetMyPlayer();
    }

    // What an attack clip does: the attacker's hit box comes on in front of it for a new swing.
    static void Hit(Player attacker, GameObj victim)
    {
        victim.transform.position = victim.pos = attacker.pos + attacker.transform.forward * 1.2f;
        attacker.areaAttackID++;
        attacker.areaAttack.SetActive(true);
        Start.Frames(1);
        attacker.areaAttack.SetActive(false);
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
        GameObject.Find(name).GetComponent<Button>().onClick.Invoke();
        Start.Frames(1);
    }

    // The local player falls to a hit from the boss's clip.
    static void Lose(Player me)
    {
        me.hp = 1;
        Hit((Player)Find("sb0"), me);
        Assert.Equal(GameObj.S_DIE, me.state);
        Until(GameUI.ST_GAMEOVER);
    }

    static GameObj Find(string objectID)
    {
        return (GameObj)MapManager.objectMap[objectID];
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
    public void WavesBringTheMissionsFightersInTurnWhileNoWaveIsHeld()
    {
        // Stage 8: Damien's mob of 11 on map 2, four to a wave; Damien, the first, is the boss.
        Stage(8);
        GameObj damien = Find("sb0");
        Assert.Equal("chardamien", damien.name);
        Assert.True(damien.isBoss && damien.isAI);
        Assert.Equal(20, damien.teamID);
        Assert.Equal(4, spawnerBasic.spawnID);
        Assert.Same(CameraBound.current, damien.camBound);
        // A wave's fighters do not hold the camera in their bound.
        Assert.Equal(0, MapManager.getEnemyCountInBound(CameraBound.current));

        Wave.blockWaveFrame = Common.FrameCount() + 30;
        for (int i = 0; i < 4; i++)
        {
            Find("sb" + i).hp = 0;
        }
        Start.Frames(20);
        Assert.Equal(4, spawnerBasic.spawnID);
        Start.Frames(15);
        Assert.Equal(8, spawnerBasic.spawnID);
        Assert.Equal("charjacket", Find("sb7").name);
        Assert.False(Find("sb4").isBoss);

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
        boss.hp = 5;
        Hit(me, boss);
        Assert.Equal(0, boss.hp);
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
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void AContinueSpendsOneAndRespawnsTheGangGivingUpRetriesTheStage()
    {
        Player me = Stage(6, 200);
        Lose(me);
        Start.Frames(31);
        Assert.Equal("Continue       x3", GameObject.Find("btnContinue/txt").GetComponent<Text>().text);
        Click("btnContinue");
        Assert.Equal(GameUI.ST_GAME, GameUI.state);
        Assert.Equal(2, Save.myContinue);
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
    }

    [Fact]
    public void OnceTheCampaignIsBeatenAStageHasOneContinueThenEndsInALoss()
    {
        Start.Game();
        Start.Frames(70);
        Save.beatCampaign = true;
        GameUI.stageID = 6;
        GameUI.setState(GameUI.ST_READY);
        Start.Frames(200);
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
}
