/*
 * Checks the helpers on Common: the step counter, seeded rolls, angle turning, and the sound and
 * music calls. FrameCount advances in proportion to Time.timeScale. Rnd repeats its sequence after
 * setRndID is given the same seed. Objects sharing an rndID get equal rolls. turnTo moves by at
 * most the given step. Plays are counted through AudioSource.played against the sound and music
 * flags in GameSave.
 */
using UnityEngine;
using Xunit;

public class CommonTests
{
    [Fact]
    public void FrameCountStepsSixtyASecondAndStopsAtTimeScaleZero()
    {
        Start.Game();
        Start.Frames(60);
        Assert.Equal(60, Common.FrameCount());
        Time.timeScale = 0.5f;
        Start.Frames(60);
        // At half speed 60 steps add only 30 to the count, so 60 + 30 = 90; at scale zero it stays
        // at 90.
        Assert.Equal(90, Common.FrameCount());
        Time.timeScale = 0;
        Start.Frames(60);
        Assert.Equal(90, Common.FrameCount());
    }

    [Fact]
    public void SeededRollsRepeatAndStayInRange()
    {
        GameObj a = new GameObject("a").AddComponent<GameObj>();
        GameObj b = new GameObject("b").AddComponent<GameObj>();
        // Both objects share rndID 42, so each pair of rolls made with a and b must match.
        a.rndID = b.rndID = 42;
        Common.setRndID(7);
        int[] first = new int[50];
        for (int i = 0; i < first.Length; i++)
        {
            first[i] = Common.Rnd(100);
            Assert.Equal(Common.Rnd(6, a), Common.Rnd(6, b));
        }
        Common.setRndID(7);
        bool[] seen = new bool[100];
        for (int i = 0; i < first.Length; i++)
        {
            int roll = Common.Rnd(100);
            Assert.Equal(first[i], roll);
            Assert.InRange(roll, 0, 99);
            seen[roll] = true;
        }
        // More than 25 distinct values among the 50 rolls shows the sequence spreads over the
        // range rather than repeating a few numbers.
        Assert.True(System.Array.FindAll(seen, s => s).Length > 25);
        float f = Common.Rnd(2f, a);
        Assert.InRange(f, 0f, 2f);
    }

    [Fact]
    public void TurnToTakesTheShortWayRound()
    {
        // From just under +pi to just over -pi is a small step across pi, not most of a circle.
        float turned = Common.turnTo(3.0f, -3.0f, 0.1f);
        Assert.Equal(3.1f, turned, 3);
        Assert.Equal(1.0f, Common.turnTo(0.5f, 1.0f, 1f), 5);
        Assert.Equal(-0.2f, Common.turnTo(0f, -1f, 0.2f), 5);
    }

    [Fact]
    public void SoundAndMusicFollowTheSettings()
    {
        Start.Game();
        Start.Frames(2);
        AudioSource.played.Clear();
        Common.PlaySound("bgmclear");
        Common.PlaySound("bgmclear");
        Common.PlayForcedSound("bgmclear");
        // Only two of the three calls reach the audio source, so the repeated PlaySound of the
        // same clip adds no play while PlayForcedSound does.
        Assert.Equal(2, AudioSource.played.Count);

        Common.PlayMusic("bgmmap");
        Common.PlayMusic("bgmmap");
        Assert.Equal(3, AudioSource.played.Count);
        Assert.True(Common.music.isPlaying);
        // Clearing oldMusicURL makes PlayMusic treat the same clip as new, so it plays a fourth
        // time, whereas the repeat just above added nothing.
        Common.oldMusicURL = string.Empty;
        Common.PlayMusic("bgmmap");
        Assert.Equal(4, AudioSource.played.Count);

        GameSave.instance.hasSound = false;
        GameSave.instance.hasMusic = false;
        Common.PlayForcedSound("bgmclear");
        Common.PlayMusic("bgmboss1");
        // With both flags off, neither the forced sound nor the new music plays, and the music
        // source is not left playing.
        Assert.Equal(4, AudioSource.played.Count);
        Assert.False(Common.music.isPlaying);
    }
}
