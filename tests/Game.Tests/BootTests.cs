/*
 * Boots the game with Start.Game, steps frames with Start.Frames, and checks what the boot leaves
 * behind. A first run reaches the title with starting values in GameSave.instance and a prefs file
 * written. Escape on the title asks the engine to quit. Values written with GameUI.saveRecord come
 * back when Start.Game is given the earlier run's prefs path. Each test relies on Start.Game
 * returning the path of the prefs file it uses.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void FirstRunReachesTheTitleWithTheFirstRunRecordSaved()
    {
        // With no argument Start.Game begins a fresh run and returns its prefs path, and the file
        // at that path must exist once the first-run record is saved.
        string prefs = Start.Game();
        Start.Frames(5);

        Assert.Equal(GameUI.ST_TITLE, GameUI.state);
        Assert.True(GameObject.Find("btnPlay"));
        Assert.False(GameObject.Find("tvoshelp"));
        Assert.True(GameObject.Find("maptitle(Clone)"));
        Assert.Equal(1, GameSave.instance.myLevel);
        Assert.Equal(80, GameSave.instance.myCoin);
        Assert.Equal(3, GameSave.instance.myContinue);
        Assert.True(GameSave.instance.hasSound);
        Assert.Equal(2, GameSave.instance.charStatus[(int)Character.CharNames.Warden]);
        Assert.True(File.Exists(prefs));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void EscapeOnTheTitleQuits()
    {
        Start.Game();
        Start.Frames(70);
        // Escape is pressed only after 70 steps on the title, and one more step is enough for it
        // to set Engine.quitRequested.
        Input.PressKey(KeyCode.Escape);
        Start.Frames(1);
        Assert.True(Engine.quitRequested);
    }

    [Fact]
    public void SecondRunLoadsWhatTheFirstSaved()
    {
        string prefs = Start.Game();
        Start.Frames(2);
        GameSave save = GameSave.instance;
        save.myCoin = 1234;
        save.myLevel = 5;
        save.myXP = 77.5f;
        save.unlockedStageID[3] = 12;
        save.hasOutfit[17] = true;
        save.weaponLevel[11] = 4;
        save.charStatus[20] = 3;
        save.charLevel[20] = 6;
        save.charTryCount[20] = 2;
        save.charXP[20] = 40;
        save.equipListChar.Clear();
        save.equipListChar.Add("charsimon");
        save.equipListChar.Add("charpaul");
        save.hasSound = false;
        save.isFullUnlock = true;
        // This single call is what writes every field changed above before the reload.
        GameUI.saveRecord();

        // Passing the first run's prefs path makes this boot load that file rather than start
        // fresh.
        Start.Game(prefs);
        Start.Frames(2);
        // GameSave.instance is fetched again rather than reusing the reference from the first run.
        save = GameSave.instance;
        Assert.Equal(1234, save.myCoin);
        Assert.Equal(5, save.myLevel);
        Assert.Equal(77.5f, save.myXP);
        Assert.Equal(12, save.unlockedStageID[3]);
        Assert.True(save.hasOutfit[17]);
        Assert.Equal(4, save.weaponLevel[11]);
        Assert.Equal(3, save.charStatus[20]);
        Assert.Equal(6, save.charLevel[20]);
        Assert.Equal(2, save.charTryCount[20]);
        Assert.Equal(40, save.charXP[20]);
        Assert.Equal(new[] { "charsimon", "charpaul" }, save.equipListChar);
        Assert.False(save.hasSound);
        Assert.True(save.isFullUnlock);
    }
}
