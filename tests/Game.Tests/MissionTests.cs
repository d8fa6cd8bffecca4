/*
 * Checks that the mission, gang and item tables come out right through their constructors. A
 * Mission built from a stage number must report its map, fighter roster, mode flags, reward and
 * boss. A Gang must report its boss and trash lists, and an Item the animation and AI fields it
 * takes from its name.
 */
using Xunit;

public class MissionTests
{
    [Fact]
    public void StagesGiveTheirMapRosterAndMode()
    {
        Mission first = new Mission(1);
        Assert.Equal(1, first.mapID);
        Assert.Equal(new[] { "bvulcrux", "paul", "sally", "ricky" }, first.charList);
        Assert.True(first.isMob);
        Assert.False(first.is1V1);
        Assert.Equal(105, first.reward);

        Mission duel = new Mission(9);
        Assert.True(duel.is1V1);
        Assert.Equal(duel.charList[0], duel.bossName);

        // A rumble puts its boss last: stage 14's julius swaps places with gillius.
        Mission rumble = new Mission(14);
        Assert.True(rumble.isRumble);
        Assert.Equal("gillius", rumble.charList[0]);
        Assert.Equal("julius", rumble.charList[rumble.charList.Length - 1]);

        Mission finale = new Mission(41);
        Assert.Equal(23, finale.mapID);
        Assert.Equal(50, finale.reward);
        Assert.Equal("shmeenis", finale.bossName);
    }

    [Fact]
    public void GangsHaveTiersAndItemsTheirFighterStats()
    {
        Gang punks = new Gang(0);
        Assert.Equal(new[] { "bvulcrux" }, punks.bossList);
        Assert.Equal(new[] { "ricky" }, punks.trashList);
        Assert.Equal("bvulcrux", punks.bossName);

        // Built from a name rather than an index, the gang holds only that boss and no trash.
        Gang single = new Gang("gou");
        Assert.Equal(new[] { "gou" }, single.bossList);
        Assert.Empty(single.trashList);

        Item jimothy = new Item("charjimothy");
        Assert.True(jimothy.isChar);
        Assert.Equal("charjimothyjump", jimothy.jumpAnim);
        // The easy Jimothy grabs with Jimothy's own charge.
        Assert.Equal("charjimothycharge", new Item("charjimothy_easy").aiGrabAnim);
        // Even an unknown name must yield an AI list whose first entry is walking.
        Assert.Equal(GameObj.AIWALK, new Item("nobody").aiList[0]);
        Assert.False(new Item("dog").isChar);
    }
}
