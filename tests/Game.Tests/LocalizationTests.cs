/*
 * Checks the game's I2 Localization terms, language switching by buttons and by a timer, and the
 * title's language-dependent buttons. It also checks the startup settings fetch and its cache. The
 * constructor captures everything the game prints to Console so tests can assert on log text, and
 * Dispose puts back the console, the GAME_HOSTS variable and any loopback server. Settings tests
 * point the game's settings host at a LocalServer through Serve. They then wait for printed
 * markers with Until, because the fetch ends after some variable number of frames.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LocalizationTests : IDisposable
{
    /// <summary>
    /// Read when the test class is built, so Dispose can restore whatever Serve or the failed-fetch
    /// theory changed.
    /// </summary>
    readonly string hosts = Environment.GetEnvironmentVariable("GAME_HOSTS");
    readonly TextWriter console = Console.Out;
    readonly StringWriter output = new StringWriter();
    LocalServer server;

    public LocalizationTests()
    {
        // The synchronized wrapper lets writes from more than one thread land safely in the one
        // buffer that Until reads between frames.
        Console.SetOut(TextWriter.Synchronized(output));
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Environment.SetEnvironmentVariable("GAME_HOSTS", hosts);
        if (server != null)
        {
            server.Dispose();
        }
    }

    [Fact]
    public void TheGameShowsItsTermsInEnglish()
    {
        Start.Game();
        Start.Frames(5);

        Assert.Equal("en", LocalizationManager.CurrentLanguageCode);
        Assert.Equal("English", LocalizationManager.CurrentLanguage);
        Assert.DoesNotContain("Name null", output.ToString());
        Item simon = new Item("charsimon");
        Assert.Equal("SIMON", simon.displayName);
        Assert.Equal("DOUBLE PUFFER KICK", simon.skillList[0]);
        Assert.Equal("OFFICER JONES", new Item("charpolice").displayName);
        Assert.Equal("FRANK", new Item("charfrank_easy").displayName);
        // Stage 9 has no title of its own: its boss's name stands in.
        Assert.Equal("HANGER", new Mission(9).name);
        Assert.Equal("STAGE", ScriptLocalization.Get("STAGE_PRE"));
        // An existing term may translate to empty text; this differs from a missing term only in
        // that nothing is printed.
        Assert.Equal(string.Empty, ScriptLocalization.Get("STAGE_POST"));

        // A name the source lacks reads empty, which Item's own check reports.
        Assert.Equal(string.Empty, new Item("charnobody").displayName);
        // The printed message carries the id without its char prefix, in capitals.
        Assert.Contains("Name null NOBODY", output.ToString());
    }

    [Fact]
    public void LanguageButtonsSwitchToKnownLanguagesOnly()
    {
        Start.Game();
        Start.Frames(2);
        // One object holds SimpleButton, dfSetLanguage, Text and Localize, so a single click
        // exercises clicking, switching and relabelling together.
        GameObject button = new GameObject("btnFrench");
        button.AddComponent<SimpleButton>();
        dfSetLanguage setter = button.AddComponent<dfSetLanguage>();
        setter.Language = "French";
        Text label = button.AddComponent<Text>();
        button.AddComponent<Localize>().Term = "BUY";
        Start.Frames(1);
        // Localize fills the label within one frame of being added.
        Assert.Equal("BUY", label.text);
        label.text = "stale";

        // Unity sends OnMouseUp on a click; SimpleButton hands it on as OnClick.
        button.SendMessage("OnMouseUp");
        Assert.Equal("French", LocalizationManager.CurrentLanguage);
        Assert.Equal("fr", LocalizationManager.CurrentLanguageCode);
        // French has no text of its own for the term: the English one shows, and the label is
        // localized again.
        Assert.Equal("BUY", ScriptLocalization.Get("BUY"));
        Assert.Equal("BUY", label.text);

        // An unknown language name is ignored and the current language is kept.
        setter.Language = "Klingon";
        button.SendMessage("OnMouseUp");
        Assert.Equal("French", LocalizationManager.CurrentLanguage);

        // tk2dChangeLanguage keeps the same rule: a named shortcut switches, an unknown name
        // changes nothing.
        tk2dChangeLanguage tk2d = button.AddComponent<tk2dChangeLanguage>();
        tk2d.SetLanguage_Spanish();
        Assert.Equal("Spanish", LocalizationManager.CurrentLanguage);
        tk2d.SetLanguage("Klingon");
        Assert.Equal("Spanish", LocalizationManager.CurrentLanguage);
    }

    [Fact]
    public void ChineseHidesTheTitlesSocialButtons()
    {
        Start.Game();
        Start.Frames(5);
        Assert.True(GameObject.Find("btnTwitter"));

        // The language is set directly and the title entered again, so the title is built afresh
        // with it.
        LocalizationManager.CurrentLanguage = "Chinese (Simplified)";
        GameUI.setState(GameUI.ST_TITLE);
        Start.Frames(3);
        Assert.False(GameObject.Find("btnTwitter"));
        Assert.True(GameObject.Find("btnPlay"));
    }

    [Fact]
    public void CallbackRewritesTheTranslationAndBundlesRegisterWhileEnabled()
    {
        Start.Game();
        GameObject label = new GameObject("label");
        CallbackNotification notification = label.AddComponent<CallbackNotification>();
        // EventCallback calls the named method on its target, passing the label object.
        EventCallback callback = new EventCallback { Target = notification, MethodName = "OnModifyLocalization" };

        // MainTranslation is static, so the callback rewrites the shared translation in place: the
        // placeholder becomes Red.
        Localize.MainTranslation = "{PLAYER_COLOR} team";
        callback.Execute(label);
        Assert.Equal("Red team", Localize.MainTranslation);

        label.AddComponent<RegisterBundlesManager>();
        // Adding the component registers its manager once, and a disable-then-enable cycle doesn't
        // add a second entry.
        Assert.Single(ResourceManager.pInstance.mBundleManagers);
        label.SetActive(false);
        label.SetActive(true);
        Assert.Single(ResourceManager.pInstance.mBundleManagers);
        label.SetActive(false);
        // Disabling the object takes its manager off the list.
        Assert.Empty(ResourceManager.pInstance.mBundleManagers);
    }

    [Fact]
    public void TheHiddenHostRunsCoroutinesAndTheToggleTakesTheNextLanguageEveryThreeSeconds()
    {
        Start.Game();
        int steps = 0;
        // The local iterator yields once per step and stops at three, so steps shows how many
        // frames the hidden host advanced it.
        System.Collections.IEnumerator Count()
        {
            for (; steps < 3; steps++)
            {
                yield return null;
            }
        }
        I2.CoroutineManager.Start(Count());
        new GameObject("toggle").AddComponent<ToggleLanguage>();
        // 420 frames are seven seconds at sixty frames a second, enough for two three-second
        // toggles.
        Start.Frames(60 * 7);

        Assert.Equal(3, steps);
        Assert.Equal("Spanish", LocalizationManager.CurrentLanguage);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void StartupSettingsFetchUpdatesAndThenUsesTheCache()
    {
        // Each value comes back both as a StartupSettings field and as a ZPlayerPrefs key with the
        // SS_ prefix.
        Serve("{\"UPDATE_INTERVEL\": 600, \"ADSRATIO\": {\"UNITY\": 4, \"APPLOVIN\": 6}, \"IAP_POPUP_STAGE\": 9, \"IAP_POPUP_CHANCE\": 2}");
        string prefs = Start.Game();
        Until("ADSRATIO_UNITY");

        Assert.Equal(1, server.requests);
        Assert.Equal(9, StartupSettings.IAP_POPUP_STAGE);
        Assert.Equal(2, StartupSettings.IAP_POPUP_CHANCE);
        Assert.Equal(9, ZPlayerPrefs.GetInt("SS_IAP_POPUP_STAGE"));
        Assert.Equal(600, ZPlayerPrefs.GetInt("SS_UPDATE_INTERVEL"));
        // The fetch time is recorded within the last minute, which starts the 600 interval.
        Assert.InRange(ZPlayerPrefs.GetDouble("SS_LASTTIME"), Common.getTimeSec() - 60, Common.getTimeSec());

        // Within the interval the next start keeps the cached values and asks nothing.
        PlayerPrefs.Save();
        Start.Game(prefs);
        Until("use cached server settings");
        Assert.Equal(1, server.requests);
        Assert.Equal(9, StartupSettings.IAP_POPUP_STAGE);
        Assert.Equal(2, StartupSettings.IAP_POPUP_CHANCE);
    }

    [Theory]
    [InlineData("{\"IAP_POPUP_STAGE\": 9,")]
    [InlineData(null)]
    public void StartupSettingsKeepTheCacheOnAFailedFetch(string served)
    {
        if (served != null)
        {
            Serve(served);
        }
        else
        {
            // No server is started on the chosen port, so the fetch gets no answer at all.
            Environment.SetEnvironmentVariable("GAME_HOSTS", "config.example=http://127.0.0.1:" + LocalServer.FreePort());
        }
        // A new temp file gives each run a cache holding only the two keys written here.
        string prefs = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid() + ".json");
        PlayerPrefs.path = prefs;
        ZPlayerPrefs.SetInt("SS_IAP_POPUP_STAGE", 12);
        // A last fetch time of 1000 lies far in the past, so the interval is over and the game
        // does try to fetch.
        ZPlayerPrefs.SetDouble("SS_LASTTIME", 1000);
        PlayerPrefs.Save();
        Start.Game(prefs);
        // The same marker appears after a failed fetch, so the wait ends in both cases.
        Until("ADSRATIO_UNITY");

        Assert.Equal(12, StartupSettings.IAP_POPUP_STAGE);
        Assert.Equal(12, ZPlayerPrefs.GetInt("SS_IAP_POPUP_STAGE"));
        // A failed fetch leaves both the cached value and the last fetch time untouched.
        Assert.Equal(1000, ZPlayerPrefs.GetDouble("SS_LASTTIME"));
    }

    // Answers every request with the given body on a loopback port that the game's settings host
    // is pointed at.
    void Serve(string body)
    {
        // The lambda captures body, so every request gets the same text; the instance is kept for
        // request counts and for Dispose.
        server = new LocalServer("config.example=http://127.0.0.1:{0}") { answer = () => body };
    }

    // Runs frames until the game has printed the text, for at most ten seconds.
    void Until(string printed)
    {
        Stopwatch watch = Stopwatch.StartNew();
        // The ten-second cap bounds the wait, and the short sleep gives work outside the frame
        // loop time to finish between frames.
        while (!output.ToString().Contains(printed) && watch.Elapsed.TotalSeconds < 10)
        {
            Start.Frames(1);
            Thread.Sleep(2);
        }
        // After a timeout this assert fails and shows the captured output.
        Assert.Contains(printed, output.ToString());
    }
}
