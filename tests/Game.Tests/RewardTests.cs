/*
 * Runs the title's reward panels, the store and the ad callbacks against the saved game. Each test
 * boots the title with TitleUp, clicks buttons by their path under EnterReward, and waits with
 * Until for slow steps such as the time request. It then checks coins, outfits, character status,
 * continues and the PlayerPrefs keys the panels write. TimeServer answers the panels' time request
 * on this machine, so the date under test can be fixed and moved forward. Store purchases take
 * effect only for products first marked paid through Billing.
 */
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// The title's reward panels (daily bonus, monthly sign-in), the store's purchases and prices, and
// the ads' callbacks, run from the start.
public class RewardTests
{
    /// <summary>
    /// Read on each access, so it follows whatever instance the latest TitleUp made.
    /// </summary>
    static GameSave save { get { return GameSave.instance; } }

    static string Today()
    {
        // The device's date in the yyyyMMdd form compared with AgoDate.
        return DateTime.Now.ToString("yyyyMMdd");
    }

    /// <summary>
    /// A prefs string returned by an earlier Start.Game can be passed back to carry that run's
    /// saved values into the restart.
    /// </summary>
    static void TitleUp(string prefs = null)
    {
        Start.Game(prefs);
        Start.Frames(2);
    }

    static Transform Ui(string path)
    {
        // Paths are relative to the reward panel, e.g. DailyBonus/day3.
        return EnterReward.instance.transform.Find(path);
    }

    static void Click(Transform button)
    {
        // Invokes onClick directly, then runs one frame so any work the click starts takes effect
        // before the next assert.
        button.GetComponent<Button>().onClick.Invoke();
        Start.Frames(1);
    }

    static void Click(string path)
    {
        Click(Ui(path));
    }

    static void Until(Func<bool> done)
    {
        // Polls frame by frame, sleeping a millisecond each time so a background reply can arrive,
        // for up to 10 seconds of wall time. The last assert fails the test if done never turned
        // true.
        Stopwatch clock = Stopwatch.StartNew();
        while (!done() && clock.ElapsedMilliseconds < 10000)
        {
            Start.Frames(1);
            Thread.Sleep(1);
        }
        Assert.True(done());
    }

    // Opens the daily bonus and waits for its time request: GetTime ends by hiding the tip.
    static void OpenDaily()
    {
        // The tip is shown first so that its hiding marks the reply; if it started hidden, Until
        // would return at once.
        Ui("DailyBonus/Tip").gameObject.SetActive(true);
        Click("btnDailyBonus");
        Until(() => !Ui("DailyBonus/Tip").gameObject.activeSelf);
    }

    static bool Lit(Transform cell)
    {
        return cell.Find("HighLights").GetComponent<Image>().enabled;
    }

    static Transform Day(int day)
    {
        return Ui("DailyBonus/day" + day);
    }

    // Opens the sign-in calendar and waits until its month is built; gives the cell of a day.
    static Func<int, Transform> OpenSignIn()
    {
        Click("btnSignIn");
        Transform contre = Ui("SignInReward/Contre");
        Until(() => contre.childCount > 0);
        // The month's 31 day cells are the last children, after any leading cells, so day d is
        // child count − 31 + d − 1. With 38 children, day 5 is child 11.
        return day => contre.GetChild(contre.childCount - 31 + day - 1);
    }

    static string TipText(string panel)
    {
        return Ui(panel + "/Tip/TipText").GetComponent<Text>().text;
    }

    [Fact]
    public void TitleOpensTheRewardPanelAndTheDailyBonusCountsTheDeviceDayWhenTheTimeServerFails()
    {
        // No time server runs here, so the daily bonus counts the device's date: AgoDate becomes
        // today, LoginDay becomes 1, and only day 1 is lit.
        TitleUp();
        Assert.True(GameObject.Find("EnterReward/btnDailyBonus"));
        Assert.True(GameObject.Find("EnterReward/btnSignIn"));
        // Red dot 0 belongs to the daily bonus and is lit before anything is claimed.
        Assert.True(EnterReward.instance.redDot[0].GetComponent<Image>().enabled);

        OpenDaily();
        Assert.True(save.isDaily);
        Assert.Equal(Today(), PlayerPrefs.GetString("AgoDate"));
        Assert.Equal(1, PlayerPrefs.GetInt("LoginDay"));
        Assert.True(Lit(Day(1)));
        Assert.False(Lit(Day(2)));

        // Escape closes the open panel and does not quit the game.
        Input.PressKey(KeyCode.Escape);
        Start.Frames(1);
        Assert.False(Engine.quitRequested);
        Assert.False(Ui("DailyBonus").gameObject.activeSelf);
        Assert.False(save.isDaily);

        // Leaving the title for the heart panel hides the whole reward panel.
        GameUI.setState(GameUI.ST_HEARTPANEL);
        Start.Frames(1);
        Assert.False(EnterReward.instance.gameObject.activeSelf);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void ATimeReplyThatIsNoNumberCountsTheDeviceDayInBothPanels()
    {
        // The mapping sends the panels' time request to a local server whose reply is an HTML
        // page, not a number. The panels must fall back to the device's date, and the sign-in
        // calendar lights the device's current day.
        using (new LocalServer("config.example=127.0.0.1,www.hko.gov.hk=127.0.0.1:{0}") { answer = () => "<html>Service Unavailable</html>" })
        {
            TitleUp();
            OpenDaily();
            Assert.Equal(Today(), PlayerPrefs.GetString("AgoDate"));
            Assert.Equal(1, PlayerPrefs.GetInt("LoginDay"));
            Assert.True(Lit(Day(1)));
            Click("DailyBonus/btnReturn");
            Assert.True(Lit(OpenSignIn()(DateTime.Now.Day)));
            Assert.Empty(Engine.errors);
        }
    }

    [Fact]
    public void ClaimingDayOneAndDecliningTheAdTwiceGivesFiftyCoinsAndClearsTheRedDot()
    {
        TitleUp();
        OpenDaily();
        int coins = save.myCoin;

        // Claiming day 1 first offers the ad for double. Declining asks for confirmation, and only
        // the second decline pays 50 coins and sets isDayGot0, day 1 being index 0.
        Click(Day(1).Find("HighLights"));
        Assert.True(Ui("DailyBonus/Tip/Tip/BtnNo").gameObject.activeInHierarchy);
        Click("DailyBonus/Tip/Tip/BtnNo");
        Start.Frames(10);
        Assert.Equal("　　是否确定放弃观看广告获得双倍奖励?", TipText("DailyBonus/Tip"));
        Assert.Equal(coins, save.myCoin);
        Click("DailyBonus/Tip/Tip/BtnYes");

        Assert.Equal(coins + 50, save.myCoin);
        Assert.Equal(1, PlayerPrefs.GetInt("isDayGot0"));
        Assert.True(Day(1).Find("Got").GetComponent<Image>().enabled);
        Assert.False(Lit(Day(1)));
        // Confirm closes the tip, and with day 1 claimed, returning clears red dot 0.
        Click("DailyBonus/Tip/Tip/BtnConfirm");
        Assert.False(Ui("DailyBonus/Tip").gameObject.activeSelf);
        Click("DailyBonus/btnReturn");
        Assert.False(EnterReward.instance.redDot[0].GetComponent<Image>().enabled);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void WatchingTheAdAsksTheDeviceAndItsCallbackPaysDouble()
    {
        TitleUp();
        OpenDaily();
        int coins = save.myCoin;
        Click(Day(1).Find("HighLights"));
        // The count of native calls is noted so the ad request can be read: PlayVideoAd with "10".
        // No coins are paid until the callback.
        int calls = AndroidJavaObject.calls.Count;
        Click("DailyBonus/Tip/Tip/BtnYes");
        Assert.Equal("PlayVideoAd", AndroidJavaObject.calls[calls].methodName);
        Assert.Equal(new object[] { "10" }, AndroidJavaObject.calls[calls].args);
        Assert.Equal(coins, save.myCoin);

        // Dailycallback, sent as the device sends it after the ad, pays double the day-1 reward,
        // 100 coins, and marks the day claimed.
        GameObject.Find("DailyBonus").SendMessage("Dailycallback");
        Assert.Equal(coins + 100, save.myCoin);
        Assert.Equal(1, PlayerPrefs.GetInt("isDayGot0"));
    }

    [Fact]
    public void TheLoginDayGrowsOncePerNewDateUpToSeven()
    {
        // With the date fixed, reopening on the same day leaves LoginDay at 1. Each day moved
        // forward raises it by one and lights that day's cell.
        using (TimeServer time = new TimeServer(new DateTime(2024, 3, 30, 12, 0, 0)))
        {
            TitleUp();
            OpenDaily();
            Click("DailyBonus/btnReturn");
            OpenDaily();
            Assert.Equal(1, PlayerPrefs.GetInt("LoginDay"));
            Assert.Equal("20240330", PlayerPrefs.GetString("AgoDate"));
            Click("DailyBonus/btnReturn");

            time.now = time.now.AddDays(1);
            OpenDaily();
            Assert.Equal(2, PlayerPrefs.GetInt("LoginDay"));
            Assert.True(Lit(Day(2)));
            // Six more days would make 8, but LoginDay stops at 7. Since no day was claimed, the
            // red dot is lit again.
            for (int i = 0; i < 6; i++)
            {
                Click("DailyBonus/btnReturn");
                time.now = time.now.AddDays(1);
                OpenDaily();
            }
            Assert.Equal(7, PlayerPrefs.GetInt("LoginDay"));
            Click("DailyBonus/btnReturn");
            Assert.True(EnterReward.instance.redDot[0].GetComponent<Image>().enabled);
        }
    }

    /// <summary>
    /// Opens the daily bonus on three new dates in a row, closing it in between, so a fresh save's
    /// LoginDay climbs to 3. The first pass has no open panel to close.
    /// </summary>
    static void ReachDayThree(TimeServer time)
    {
        for (int i = 0; i < 3; i++)
        {
            if (i > 0)
            {
                Click("DailyBonus/btnReturn");
            }
            time.now = time.now.AddDays(1);
            OpenDaily();
        }
    }

    [Fact]
    public void DayThreeGivesOutfitTwoOrAHundredCoinsOnceItIsOwned()
    {
        using (TimeServer time = new TimeServer(new DateTime(2024, 5, 1, 12, 0, 0)))
        {
            TitleUp();
            int coins = save.myCoin;
            ReachDayThree(time);
            Click(Day(3).Find("HighLights"));
            // While outfit 2 is not owned, day 3 gives it and pays no coins.
            Assert.True(save.hasOutfit[2]);
            Assert.Equal(coins, save.myCoin);

            // After a restart with outfit 2 already owned, the day-3 cell shows the coin sprite
            // and a 100 label, and claiming it pays 100 coins.
            TitleUp();
            save.hasOutfit[2] = true;
            coins = save.myCoin;
            ReachDayThree(time);
            Assert.Equal("100金币", Day(3).Find("NumberText").GetComponent<Text>().text);
            Assert.Equal("coin", Day(3).Find("Image").GetComponent<Image>().sprite.name);
            Click(Day(3).Find("HighLights"));
            Assert.Equal(coins + 100, save.myCoin);
        }
    }

    [Fact]
    public void TheSignInCalendarMarksTodayAndPaysOnce()
    {
        using (new TimeServer(new DateTime(2024, 3, 5, 12, 0, 0)))
        {
            TitleUp();
            int coins = save.myCoin;
            Func<int, Transform> cell = OpenSignIn();
            // The fixed date makes the 5th today: cell 5 shows its number and is lit, the missed
            // 4th shows NoGot, and the future 6th shows neither.
            Assert.Equal("5", cell(5).Find("DayText").GetComponent<Text>().text);
            Assert.True(Lit(cell(5)));
            Assert.True(cell(4).Find("NoGot").gameObject.activeSelf);
            Assert.False(cell(6).Find("NoGot").gameObject.activeSelf);
            Assert.False(Lit(cell(6)));

            // Today's double offer taken but its ad skipped leaves a missed day's make-up offer
            // as it is: declined, it gives nothing; watched, it counts toward the month's ten.
            float xp = save.myXP;
            // isSignIn keys are zero-based, so day 4 is isSignIn3 and day 5 is isSignIn4.
            Click(cell(5).Find("HighLights"));
            Click("SignInReward/ReplenishTip/Tip/BtnYes");
            Click(cell(4).Find("NoGot"));
            Click("SignInReward/ReplenishTip/Tip/BtnNo");
            Assert.Equal(0, PlayerPrefs.GetInt("isSignIn3"));
            Assert.Equal(xp, save.myXP);
            Click(cell(4).Find("NoGot"));
            Click("SignInReward/ReplenishTip/Tip/BtnYes");
            // SignIncallback, sent as after a watched ad, counts the make-up in ReplenishNumber.
            GameObject.Find("SignInReward").SendMessage("SignIncallback");
            Assert.Equal(1, PlayerPrefs.GetInt("ReplenishNumber"));

            // Claiming today again offers the double. Declining pays the plain 50 coins, marks the
            // cell Got and, once the panel is left, clears red dot 1.
            Click(cell(5).Find("HighLights"));
            Assert.True(Ui("SignInReward/ReplenishTip/Tip/BtnYes").gameObject.activeInHierarchy);
            Click("SignInReward/ReplenishTip/Tip/BtnNo");
            Assert.Equal(coins + 50, save.myCoin);
            Assert.Equal(1, PlayerPrefs.GetInt("isSignIn4"));
            Assert.True(cell(5).Find("Got").gameObject.activeSelf);
            Assert.False(Lit(cell(5)));
            Click("SignInReward/ReplenishTip/Tip/BtnConfirm");
            Click("SignInReward/btnReturn");
            Assert.False(EnterReward.instance.redDot[1].GetComponent<Image>().enabled);

            // On reopening, today stays claimed and no second payment is made.
            Click("btnSignIn");
            Assert.False(Lit(cell(5)));
            Assert.True(cell(5).Find("Got").gameObject.activeSelf);
            Assert.Equal(coins + 50, save.myCoin);
            Assert.Empty(Engine.errors);
        }
    }

    [Fact]
    public void MakeUpDaysNeedAnAdAndStopAtTenUntilTheMonthTurns()
    {
        using (TimeServer time = new TimeServer(new DateTime(2024, 2, 20, 12, 0, 0)))
        {
            // The returned prefs are kept so the same save can be restarted in a new month.
            string prefs = Start.Game();
            Start.Frames(2);
            Func<int, Transform> cell = OpenSignIn();
            // February of a leap year has 29 days.
            Assert.True(cell(29).gameObject.activeSelf);
            Assert.False(cell(30).gameObject.activeSelf);
            // Each of days 1 to 10 is made up through an ad request with "11", its callback, and a
            // declined double, setting isSignIn0 to isSignIn9.
            for (int day = 1; day <= 10; day++)
            {
                Click(cell(day).Find("NoGot"));
                Click("SignInReward/ReplenishTip/Tip/BtnYes");
                Assert.Equal(new object[] { "11" }, AndroidJavaObject.calls[AndroidJavaObject.calls.Count - 1].args);
                GameObject.Find("SignInReward").SendMessage("SignIncallback");
                Click("SignInReward/ReplenishTip/Tip/BtnNo");
                Assert.Equal(1, PlayerPrefs.GetInt("isSignIn" + (day - 1)));
            }
            Assert.Equal(10, PlayerPrefs.GetInt("ReplenishNumber"));

            // The eleventh make-up is refused: the tip hides its Yes button and closes on its own
            // within 200 frames, leaving day 11 unset.
            Click(cell(11).Find("NoGot"));
            Assert.Equal("　　本月补签次数已上限", TipText("SignInReward/ReplenishTip"));
            Assert.False(Ui("SignInReward/ReplenishTip/Tip/BtnYes").gameObject.activeSelf);
            Start.Frames(200);
            Assert.False(Ui("SignInReward/ReplenishTip").gameObject.activeSelf);
            Assert.Equal(0, PlayerPrefs.GetInt("isSignIn10"));

            // Moving into the next month and restarting with the same prefs resets ReplenishNumber
            // and the sign-in flags. The new month has 31 cells and offers make-ups again.
            time.now = new DateTime(2024, 3, 2, 12, 0, 0);
            TitleUp(prefs);
            cell = OpenSignIn();
            Assert.Equal(0, PlayerPrefs.GetInt("ReplenishNumber"));
            Assert.Equal(0, PlayerPrefs.GetInt("isSignIn0"));
            Assert.True(cell(31).gameObject.activeSelf);
            Click(cell(1).Find("NoGot"));
            Assert.True(Ui("SignInReward/ReplenishTip/Tip/BtnYes").gameObject.activeSelf);
        }
    }

    [Fact]
    public void DayFourteenAsksTheStoreForSphinxOrPaysCoinsWhenHeIsOwned()
    {
        // Sphinx's index into charStatus.
        int sphinx = (int)Character.CharNames.Sphinx;
        using (new TimeServer(new DateTime(2024, 3, 14, 12, 0, 0)))
        {
            TitleUp();
            Func<int, Transform> cell = OpenSignIn();
            // While Sphinx is unowned, day 14 opens a store purchase instead of paying. Left
            // unpaid, Sphinx stays at status 0, yet the day is marked claimed in isSignIn13.
            Click(cell(14).Find("HighLights"));
            Start.Frames(1);
            Assert.Equal(0, save.charStatus[sphinx]);
            Assert.Equal(1, PlayerPrefs.GetInt("isSignIn13"));

            TitleUp();
            // With Sphinx at status 2, the cell reads x200 and claiming it pays 200 coins.
            save.charStatus[sphinx] = 2;
            int coins = save.myCoin;
            cell = OpenSignIn();
            Assert.Equal("x200", cell(14).Find("NumberText").GetComponent<Text>().text);
            Click(cell(14).Find("HighLights"));
            Click("SignInReward/ReplenishTip/Tip/BtnNo");
            Assert.Equal(coins + 200, save.myCoin);

            TitleUp();
            // Once the product is marked paid, the same claim sets Sphinx to status 2 and sets
            // hasPurchased.
            Billing.MarkPaid("bootclubsphinx");
            cell = OpenSignIn();
            Click(cell(14).Find("HighLights"));
            Assert.Equal(2, save.charStatus[sphinx]);
            Assert.True(GameUI.hasPurchased);
        }
    }

    [Fact]
    public void UnpaidPurchasesChangeNothing()
    {
        TitleUp();
        // Character statuses, coins, continues and full unlock are joined into one string, so a
        // single compare covers them all.
        string before = string.Join(",", save.charStatus) + save.myCoin + "/" + save.myContinue + save.isFullUnlock;
        // None of these products was marked paid, so buying them must leave the snapshot,
        // hasPurchased and the title state unchanged.
        foreach (string id in new[] { "bootclubeagle2", "bootclubsimon", Purchaser.kProductIDContinue, Purchaser.kProductIDPremiumPack, Purchaser.kProductIDAllChars })
        {
            Purchaser.GetInstance().BuyProductID(id);
        }
        Start.Frames(2);
        Assert.Equal(before, string.Join(",", save.charStatus) + save.myCoin + "/" + save.myContinue + save.isFullUnlock);
        Assert.False(GameUI.hasPurchased);
        Assert.Equal(GameUI.ST_TITLE, GameUI.state);
    }

    [Fact]
    public void PaidProductsReachTheGamesEntryPoints()
    {
        TitleUp();
        int coins = save.myCoin;
        int continues = save.myContinue;
        // A product pays only after Billing.MarkPaid: eagle2 then sets Eagle's status to 2.
        Billing.MarkPaid("bootclubeagle2");
        Purchaser.GetInstance().BuyProductID("bootclubeagle2");
        Start.Frames(1);
        Assert.Equal(2, save.charStatus[(int)Character.CharNames.Eagle]);
        Assert.True(GameUI.hasPurchased);

        // The premium pack sets full unlock and status 2 at index 29, and adds 10000 coins and 20
        // continues.
        Billing.MarkPaid(Purchaser.kProductIDPremiumPack);
        Purchaser.GetInstance().BuyProductID(Purchaser.kProductIDPremiumPack);
        Start.Frames(1);
        Assert.True(save.isFullUnlock);
        Assert.Equal(2, save.charStatus[29]);
        Assert.Equal(coins + 10000, save.myCoin);
        Assert.Equal(continues + 20, save.myContinue);

        // The continue product adds 20 more, 40 over the start, and switches GameUI to the
        // game-over state.
        Billing.MarkPaid(Purchaser.kProductIDContinue);
        Purchaser.GetInstance().BuyProductID(Purchaser.kProductIDContinue);
        Start.Frames(1);
        Assert.Equal(continues + 40, save.myContinue);
        Assert.Equal(GameUI.ST_GAMEOVER, GameUI.state);
    }

    [Fact]
    public void StorePriceShowsTheStoresPriceForItsProduct()
    {
        TitleUp();
        GameObject label = new GameObject("txtPrice");
        // Both labels start with the same text. Only the one naming a known product takes the
        // store's localized price; the unknown one keeps its text.
        label.AddComponent<Text>().text = "￥25";
        label.AddComponent<StorePrice>().IapName = Purchaser.kProductIDPremiumPack;
        GameObject other = new GameObject("txtPrice");
        other.AddComponent<Text>().text = "￥25";
        other.AddComponent<StorePrice>().IapName = "nosuchproduct";
        Start.Frames(2);
        Assert.Equal(Purchaser.m_StoreController.products.WithID(Purchaser.kProductIDPremiumPack).metadata.localizedPriceString, label.GetComponent<Text>().text);
        Assert.NotEqual("￥25", label.GetComponent<Text>().text);
        Assert.Equal("￥25", other.GetComponent<Text>().text);
    }

    [Fact]
    public void AdCallbacksRaisedByTheDeviceRunTheGamesRewards()
    {
        TitleUp();
        GameObject game = GameObject.Find("GameUI");
        int coins = save.myCoin;
        int continues = save.myContinue;
        // AdRewordWin pays 100 coins and counts WinNum.
        game.SendMessage("AdRewordWin");
        Assert.Equal(coins + 100, save.myCoin);
        Assert.Equal(1, PlayerPrefs.GetInt("WinNum"));

        // In earn mode, a skipped ad pays nothing and a finished one pays one continue.
        GameUI.msgBoxStatus = "earn";
        game.SendMessage("HandleShowResult", UnityEngine.Advertisements.ShowResult.Skipped, SendMessageOptions.RequireReceiver);
        Assert.Equal(continues, save.myContinue);
        game.SendMessage("HandleShowResult", UnityEngine.Advertisements.ShowResult.Finished, SendMessageOptions.RequireReceiver);
        Assert.Equal(continues + 1, save.myContinue);

        GameUI.msgBoxStatus = "earn";
        // A loaded event alone pays nothing. The hidden event pays a continue and asks for one
        // more rewarded interstitial load.
        int loads = AppLovin.rewardedInterstitialLoads;
        game.SendMessage("onAppLovinEventReceived", "LOADEDREWARDED", SendMessageOptions.RequireReceiver);
        Assert.Equal(continues + 1, save.myContinue);
        game.SendMessage("onAppLovinEventReceived", "HIDDENREWARDED", SendMessageOptions.RequireReceiver);
        Assert.Equal(continues + 2, save.myContinue);
        Assert.Equal(loads + 1, AppLovin.rewardedInterstitialLoads);

        // The coin reward shows on the world map for 3 s and the coins stay on the title.
        GameUI.setState(GameUI.ST_WORLDMAP);
        Start.Frames(3);
        coins = save.myCoin;
        // The coin reward falls between 50 and 100. txtMoney shows the total in four digits and
        // AddtxtMoney shows the gain, which is gone after 181 frames.
        game.SendMessage("AdRewordCoin");
        Assert.InRange(save.myCoin, coins + 50, coins + 100);
        Assert.Equal(save.myCoin.ToString("0000"), GameObject.Find("txtMoney").GetComponent<Text>().text);
        Assert.Equal("+" + (save.myCoin - coins), GameObject.Find("AddtxtMoney").GetComponent<Text>().text);
        Start.Frames(181);
        Assert.False(GameObject.Find("AddtxtMoney"));
        GameUI.setState(GameUI.ST_TITLE);
        Start.Frames(3);
        Assert.InRange(save.myCoin, coins + 50, coins + 100);
    }

    // The time server the reward panels ask, on this machine: it answers "0=" and the
    // milliseconds since 1970 of `now`.
    sealed class TimeServer : LocalServer
    {
        public DateTime now;

        /// <summary>
        /// The base mapping points the time request at this machine, with {0} taking the server's
        /// port.
        /// </summary>
        public TimeServer(DateTime now) : base("config.example=127.0.0.1,www.hko.gov.hk=127.0.0.1:{0}")
        {
            this.now = now;
            // The reply reads this.now on each request, so changing now moves the date that the
            // next request sees.
            answer = () => "0=" + new DateTimeOffset(this.now).ToUnixTimeMilliseconds();
        }
    }
}
