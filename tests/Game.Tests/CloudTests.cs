using System;
using System.IO;
using UnityEngine;
using Xunit;

public class CloudTests
{
    // Starts the game signed in, with the snapshot kept in the given file, and lets the sign-in and
    // the snapshot load answer.
    static void StartSignedIn(string snapshot)
    {
        Start.Game();
        GPGManager.path = snapshot;
        Start.Frames(5);
    }

    static string SnapshotFile()
    {
        return Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid() + ".snapshot");
    }

    static int Price(int charID)
    {
        int stars = new Item(MapManager.GetInstance().charList[charID].name).starCount;
        return stars >= 3 ? 100 + stars * 100 : stars * 100;
    }

    [Fact]
    public void SignedInSaveComesBackAfterTheLocalPrefsAreWiped()
    {
        string snapshot = SnapshotFile();
        StartSignedIn(snapshot);
        Assert.True(GooglePlaySaveManager.isSignedIn);
        Assert.True(GameObject.Find("btnGooglePlay"));
        GameSave save = GameSave.instance;
        save.myCoin = 500;
        GameUI.saveRecord();
        save.myCoin = 640;
        save.myLevel = 6;
        save.unlockedStageID[0] = 9;
        save.charStatus[10] = 2;
        save.charLevel[10] = 4;
        GameUI.saveRecord();
        Start.Frames(2);
        // The second save came under 5 seconds after the first, so it waits out the throttle.
        Assert.Equal(500, GameSave.FromBytes(File.ReadAllBytes(snapshot)).myCoin);
        Start.Frames(310);

        StartSignedIn(snapshot);
        save = GameSave.instance;
        Assert.Equal(640, save.myCoin);
        Assert.Equal(6, save.myLevel);
        Assert.Equal(9, save.unlockedStageID[0]);
        Assert.Equal(2, save.charStatus[10]);
        Assert.Equal(4, save.charLevel[10]);
        Assert.Empty(Engine.errors);
        File.Delete(snapshot);
    }

    [Fact]
    public void AnEmptyOrUnreadableSnapshotChangesNothing()
    {
        Assert.Null(GameSave.FromBytes(new byte[0]));
        GameSave cloud = new GameSave();
        cloud.myCoin = 900;
        byte[] bytes = cloud.ToBytes();
        byte[] truncated = bytes.AsSpan(0, bytes.Length / 2).ToArray();
        Assert.Null(GameSave.FromBytes(truncated));
        string snapshot = SnapshotFile();
        File.WriteAllBytes(snapshot, truncated);

        StartSignedIn(snapshot);
        Assert.Equal(80, GameSave.instance.myCoin);
        Assert.Equal(1, GameSave.instance.myLevel);
        File.Delete(snapshot);
    }

    [Fact]
    public void CloudCopyMergesTakingTheHigherValues()
    {
        Start.Game();
        Start.Frames(2);
        GameSave local = GameSave.instance;
        local.myLevel = 4;
        local.myCoin = 1000;
        local.hasOutfit[2] = true;
        local.charLevel[5] = 7;
        GameUI.saveRecord();

        GameSave cloud = new GameSave();
        cloud.myLevel = 6;
        cloud.myCoin = 300;
        cloud.myContinue = 9;
        cloud.weaponLevel[1] = 3;
        cloud.charLevel[5] = 2;
        cloud.charXP[5] = 30;
        for (int i = 0; i < GameUI.MAX_CHAR_ID; i++)
        {
            cloud.charLevel[i] = System.Math.Max(cloud.charLevel[i], 1);
        }
        // Owned only in the cloud: with no missions cleared, the local side pays its price.
        cloud.charStatus[10] = 2;
        local.Merge(GameSave.FromBytes(cloud.ToBytes()));

        GameSave merged = GameSave.instance;
        Assert.Equal(6, merged.myLevel);
        Assert.Equal(9, merged.myContinue);
        Assert.True(merged.hasOutfit[2]);
        Assert.Equal(3, merged.weaponLevel[1]);
        Assert.Equal(7, merged.charLevel[5]);
        Assert.Equal(30, merged.charXP[5]);
        Assert.Equal(2, merged.charStatus[10]);
        Assert.Equal(1000 - Price(10), merged.myCoin);
    }

    // The "FIX MERGE" rule: a character owned on one side only is paid for from the other side's
    // coins. Here the local side owns character 10; the cloud copy also owns Warden and Trump, as
    // every loaded save does, and character 11 if asked.
    static void MergeCloud(int localCoin, int cloudCoin, bool cloudOwns11)
    {
        GameSave local = GameSave.instance;
        local.myLevel = 3;
        local.myCoin = localCoin;
        local.charStatus[10] = 2;
        GameUI.saveRecord();
        GameSave cloud = new GameSave();
        cloud.myLevel = 3;
        cloud.myCoin = cloudCoin;
        cloud.charStatus[(int)Character.CharNames.Warden] = 2;
        cloud.charStatus[(int)Character.CharNames.Trump] = 2;
        cloud.charStatus[11] = cloudOwns11 ? 2 : 0;
        local.Merge(cloud.ToBytes());
        Assert.Equal(2, GameSave.instance.charStatus[10]);
    }

    [Fact]
    public void MergeRefundsNoPurchaseTheCloudCopyHasNotSeen()
    {
        Start.Game();
        Start.Frames(2);
        MergeCloud(1000 - Price(10), 1000, false);
        Assert.Equal(1000 - Price(10), GameSave.instance.myCoin);
    }

    [Fact]
    public void MergedCoinsNeverGoBelowZero()
    {
        Start.Game();
        Start.Frames(2);
        MergeCloud(50, 40, true);
        Assert.Equal(2, GameSave.instance.charStatus[11]);
        Assert.Equal(50, GameSave.instance.myCoin);
    }
}
