/*
 * Drives the game through its Everyplay recording panel and checks when recording starts, pauses,
 * resumes and stops, and what sharing a finished video pays in continues. Each test starts a fresh
 * game through Panel, then moves it with Start's frame, click and state helpers. It then reads
 * Everyplay's recording, pause and upload flags, the panel's own state and GameSave's continue
 * count.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Start;

public class EveryplayTests
{
    // Starts the game with the stored Everyplay setting (2 auto-records, 1 shows the panel).
    static uiEveryPlay Panel(int setting)
    {
        Start.Game();
        // The setting is stored before the three frames run, so the panel fetched afterwards
        // reflects it: 0 leaves it hidden and 2 turns on auto-recording.
        ZPlayerPrefs.SetInt("EVERYPLAY", setting);
        Start.Frames(3);
        return uiEveryPlay.GetInstance();
    }

    [Fact]
    public void EveryplayOnShowsThePanelWhoseStartButtonCountsDownThenRecords()
    {
        // With setting 0 the panel stays inactive until btnEveryPlayOn is called on it.
        uiEveryPlay panel = Panel(0);
        Assert.False(panel.gameObject.activeSelf);

        panel.btnEveryPlayOn();
        // In a stage the panel's start counts down over play.
        Stage(125);
        Assert.True(GameObject.Find("everyplayIcon"));
        Click("btnStart");
        Start.Frames(1);
        // Countdown trace: one frame after the click the label reads 3, and 238 frames later it
        // reads 1. One frame after that it is blank and recording has begun, 240 frames after the
        // click.
        Assert.Equal("3", GameObject.Find("CountDown").GetComponent<Text>().text);
        // The start button is gone while the countdown runs, so it can't be pressed twice.
        Assert.False(GameObject.Find("btnStart"));
        Start.Frames(238);
        Assert.Equal("1", GameObject.Find("CountDown").GetComponent<Text>().text);
        Assert.False(Everyplay.IsRecording());
        Start.Frames(1);
        Assert.True(Everyplay.IsRecording());
        Assert.True(Everyplay.hasThumbnail);
        Assert.Equal(string.Empty, GameObject.Find("CountDown").GetComponent<Text>().text);

        // A finished ad resumes a recording paused from the panel.
        Start.Frames(1);
        Click("btnPaused");
        Assert.True(Everyplay.IsPaused());
        GameUI.GetInstance().onAppLovinEventReceived("HIDDENREWARDED");
        Assert.False(Everyplay.IsPaused());

        // The manual panel's recording goes on through the title; only auto-recording stops there.
        GameUI.setState(GameUI.ST_TITLE);
        Start.Frames(2);
        Assert.True(Everyplay.IsRecording());
    }

    // Plays stage 6 for the frames given (121 reach ST_GAME).
    static void Stage(int frames)
    {
        GameUI.stageID = 6;
        GameUI.setState(GameUI.ST_READY);
        Start.Frames(frames);
    }

    [Fact]
    public void AutoRecordingStartsAtAStagesStep15FollowsItsPauseAndTheResultsReplayAndShareIt()
    {
        Panel(2);
        // Kept so the share at the end can be checked as paying exactly one continue.
        int continues = GameSave.instance.myContinue;
        // The stage's 15th step, while the gang comes in.
        Stage(14);
        Assert.False(Everyplay.IsRecording());
        // One frame later, on step 15, recording begins.
        Start.Frames(1);
        Assert.True(Everyplay.IsRecording());
        Start.Frames(110);

        // Escape opens the pause menu, which pauses the recording with the game; its Resume button
        // resumes both.
        Input.PressKey(KeyCode.Escape);
        Start.Frames(1);
        Assert.True(Everyplay.IsPaused());
        GameUI.objPauseMenu.transform.Find("btnResume").GetComponent<Button>().onClick.Invoke();
        Start.Frames(1);
        Assert.False(Everyplay.IsPaused());

        // The boss falls; the results offer the finished recording.
        ((GameObj)MapManager.objectMap["sb0"]).hp = 0;
        // The 1500-frame cap ends the wait if the results screen never comes, and the asserts
        // below then fail.
        for (int i = 0; i < 1500 && GameUI.state != GameUI.ST_RESULT; i++)
        {
            Start.Frames(1);
        }
        // One more frame lets the results screen stop the recording before it is offered.
        Start.Frames(1);
        Assert.False(Everyplay.IsRecording());
        Click("btnReplay");
        Assert.Equal("video", Everyplay.shown);
        Assert.True(GameObject.Find("btnShare/continue"));
        Click("btnShare");
        Everyplay.FinishUpload();
        Assert.Equal(continues + 1, GameSave.instance.myContinue);
    }

    [Fact]
    public void AutoRecordHidesTheControlsAndTheTitleStopsTheRecording()
    {
        uiEveryPlay panel = Panel(2);
        Assert.True(uiEveryPlay.shoudAutoRecord);
        Assert.True(panel.gameObject.activeSelf);
        Assert.False(panel.ghostPic.activeSelf);
        Assert.False(panel.everyplayIcon.activeSelf);

        // Calling StartRecording directly skips the countdown, so recording is on after a single
        // frame.
        panel.StartRecording();
        Start.Frames(1);
        Assert.True(panel.IsRecording());
        Assert.False(uiEveryPlay.isRecordingFinished);

        GameUI.setState(GameUI.ST_TITLE);
        Start.Frames(2);
        Assert.False(Everyplay.IsRecording());
        Assert.True(uiEveryPlay.isRecordingFinished);
    }

    [Fact]
    public void ASharedVideoPaysOneContinueOnlyOutsideTheHalfHourCooldown()
    {
        uiEveryPlay panel = Panel(2);
        // The upload status label traces each share: started, completed, then blank again.
        Text status = panel.transform.Find("uploadStatusLabel").GetComponent<Text>();
        int continues = GameSave.instance.myContinue;

        panel.StartRecording();
        panel.StopRecording();
        panel.btnShare();
        Assert.Equal("Upload started.", status.text);
        Everyplay.FinishUpload();
        Assert.Equal("Upload completed.", status.text);
        Assert.Equal(continues + 1, GameSave.instance.myContinue);
        // Once a share has paid, no further continue is on offer until the cooldown has passed.
        Assert.False(uiEveryPlay.hasContinueForShare());
        Start.Frames(1);
        // The free-continue popup appears one frame after the payment.
        Assert.True(GameObject.Find("freeContinuePopup(Clone)"));

        // The same video shared again pays nothing, whatever the cooldown.
        ZPlayerPrefs.SetDouble("cooldown_share", Common.getTimeSec() - 1801);
        panel.btnShare();
        Everyplay.FinishUpload();
        Assert.Equal(continues + 1, GameSave.instance.myContinue);

        // A new video pays once the cooldown has passed, and not within it.
        panel.StartRecording();
        panel.StopRecording();
        panel.btnShare();
        Everyplay.FinishUpload();
        // The third share pays because the video is new and the cooldown had passed. The fourth
        // pays nothing because that payment has just restarted the cooldown.
        Assert.Equal(continues + 2, GameSave.instance.myContinue);
        panel.StartRecording();
        panel.StopRecording();
        panel.btnShare();
        Everyplay.FinishUpload();
        Assert.Equal(continues + 2, GameSave.instance.myContinue);
        Assert.False(uiEveryPlay.isRecordingFinished);

        // After 310 frames the status label has cleared, and no engine error was logged during the
        // whole run.
        Start.Frames(310);
        Assert.Equal(string.Empty, status.text);
        Assert.Empty(Engine.errors);
    }
}
