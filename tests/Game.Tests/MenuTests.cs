/*
 * Plays the game's menus frame by frame: title, story, world map, character select with its star
 * limit, and shop purchases of characters, outfits and weapons. It also covers options, store, the
 * versus chooser, the pause menu, dialogs, and pad or keyboard focus. Each test starts a fresh
 * game on the title with Title and jumps to a screen with Enter, which sets GameUI's state and
 * runs frames for the screen to build. It then clicks named objects and checks GameUI's state, the
 * save in GameSave.instance and the keys ZPlayerPrefs stored. A purchase takes two clicks, a buy
 * button and then the popup's buy, with a frame between them so the popup exists.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Start;

public class MenuTests
{
    static GameSave Save
    {
        // Read on every use rather than kept, so it always gives the current GameSave.instance
        // after a restart.
        get { return GameSave.instance; }
    }

    /// <summary>
    /// Three frames are enough for most screens to build; stages pass 125 so play has begun.
    /// </summary>
    static void Enter(int state, int frames = 3)
    {
        GameUI.setState(state);
        Start.Frames(frames);
    }

    static string Text(string name)
    {
        // Throws a null reference if no active object has that name or it has no Text.
        return GameObject.Find(name).GetComponent<Text>().text;
    }

    // Starts the game on the title with a pad plugged in when asked.
    static string Title(bool pad = false)
    {
        // The prefs path is returned so a test can start again on the same saved settings.
        string prefs = Start.Game();
        if (pad)
        {
            // The pad is named before the 70 title frames, so the title already runs under
            // controller control.
            Input.SetJoystickNames("Pad");
        }
        Start.Frames(70);
        return prefs;
    }

    static void Press(string action)
    {
        // One frame after the press lets the game read it.
        Rewired.ReInput.players.GetPlayer(0).Press(action);
        Start.Frames(1);
    }

    [Fact]
    public void PlayStartsTheStoryFirstThenOpensTheWorldMapAtTheFurthestStage()
    {
        Title();
        Click("btnPlay");
        // On a fresh save, Play opens the first story at stage 1.
        Assert.Equal(GameUI.ST_STORY0, GameUI.state);
        Assert.Equal(1, GameUI.stageID);
        Assert.True(UICanvases.pressPlayFrame > 0);

        // With stage 9 unlocked and saved, Play goes to the world map: stage 9 has focus and stage
        // 10 is locked. Story 1 is open and story 2 is still closed.
        Save.unlockedStageID[0] = 9;
        GameUI.saveRecord();
        Enter(GameUI.ST_TITLE);
        Click("btnPlay");
        Start.Frames(2);
        Assert.Equal(GameUI.ST_WORLDMAP, GameUI.state);
        Assert.False(GameObject.Find("stage10").GetComponent<Button>().enabled);
        Assert.Equal("stage9", GameUI.selectedButton.name);
        Assert.True(GameObject.Find("story1").GetComponent<Button>().enabled);
        Assert.False(GameObject.Find("story2").GetComponent<Button>().enabled);
    }

    [Fact]
    public void TheStoryRunsByTapsAndDialogsIntoTheWorldMapOnceTheCampaignIsBeaten()
    {
        Title();
        Save.beatCampaign = true;
        Click("btnPlay");
        // Each of the two story panels is shown for 56 frames and then tapped at the centre of the
        // screen.
        for (int panel = 0; panel < 2; panel++)
        {
            Start.Frames(56);
            Input.Click(new Vector2(640, 360));
            Start.Frames(1);
        }
        Start.Frames(62);
        Assert.Equal(GameUI.ST_STORY0 + 1, GameUI.state);
        Start.Frames(100);
        Assert.Equal("BETTY", Text("txtName"));
        Click("btnOK");
        Start.Frames(22);
        Click("btnOK");
        // Because the campaign is beaten, the story ends on the world map.
        Start.Frames(200);
        Assert.Equal(GameUI.ST_WORLDMAP, GameUI.state);

        // Story button 1 replays the chapter shown after stage 8.
        Save.unlockedStageID[0] = 9;
        Enter(GameUI.ST_WORLDMAP);
        Click("story1");
        Assert.Equal(GameUI.ST_STORY0 + 2, GameUI.state);
    }

    [Fact]
    public void AStagePreviewsItsMissionAndFightLeadsToSelect()
    {
        Title();
        Save.unlockedStageID[0] = 6;
        Enter(GameUI.ST_WORLDMAP);
        Click("stage4");
        Assert.Equal(4, GameUI.stageID);
        // currentMission is the very Mission held by the stage 4 button, while its charList
        // matches a freshly built Mission(4).
        Assert.Same(GameObject.Find("stage4").GetComponent<UICanvases>().mission, GameUI.currentMission);
        Assert.Equal(new Mission(4).charList, GameUI.currentMission.charList);
        Start.Frames(2);
        Assert.Equal(GameUI.ST_WORLDMAPOVERLAY, GameUI.state);
        Assert.Equal(new Mission(4).name, Text("txtEnemyName"));
        Click("btnBack");
        Start.Frames(2);
        Assert.Equal(GameUI.ST_WORLDMAP, GameUI.state);
        Click("stage2");
        Start.Frames(2);
        Click("btnFight");
        Start.Frames(3);
        Assert.Equal(GameUI.ST_SELECT, GameUI.state);
        Assert.True(GameObject.Find("jimothy"));
        Click("btnBack");
        // Back from select returns at once, without waiting for a frame.
        Assert.Equal(GameUI.ST_WORLDMAP, GameUI.state);
    }

    [Fact]
    public void APortraitJoinsOrLeavesTheGangWithinTheStarLimit()
    {
        Title();
        Enter(GameUI.ST_SELECT);
        Save.charStatus[(int)Character.CharNames.Jimothy] = 2;
        Save.charStatus[(int)Character.CharNames.Paul] = 2;
        Save.charStatus[(int)Character.CharNames.Simon] = 2;
        // Star trace: Jimothy has one star and Simon two, which together make the limit of three.
        Assert.Equal(3, GameUI.getMaxStarCount());
        Click("jimothy");
        Click("simon");
        Assert.Equal(new[] { "charjimothy", "charsimon" }, Save.equipListChar);
        Assert.Equal(3, GameUI.equippedStarCount);
        // With the gang full, Paul is only selected for viewing and is not added.
        Click("paul");
        Assert.Equal(2, Save.equipListChar.Count);
        Assert.Equal("charpaul", GameUI.myItem.name);
        // Simon leaves, Paul joins, then Jimothy leaves, so Paul stays alone.
        Click("simon");
        Click("paul");
        Click("jimothy");
        Assert.Equal(new[] { "charpaul" }, Save.equipListChar);
        // Clicking the last member keeps him: the gang never goes empty.
        Click("paul");
        Assert.Equal(new[] { "charpaul" }, Save.equipListChar);
        Assert.Equal("charpaul", ZPlayerPrefs.GetString("equipListChar0"));
        Assert.Equal(string.Empty, GameUI.msgBoxStatus);
        // An owned hero offers no purchase button.
        Assert.False(GameObject.Find("btnPurchase"));
    }

    [Fact]
    public void ACharacterIsBoughtWithCoinsRefusedWithoutAndAnEndedTrialIsDropped()
    {
        Title();
        Enter(GameUI.ST_SELECT);
        Save.myCoin = 150;
        // Status 1 marks a hero that can be bought. Louise costs 100 coins, so 150 leaves 50; she
        // is then owned (status 2), joins the gang, and after 8 frames the buy screen returns to
        // select.
        Save.charStatus[(int)Character.CharNames.Louise] = 1;
        Click("louise");
        Assert.Equal("buyChar?", GameUI.msgBoxStatus);
        Click("btnPurchase");
        Start.Frames(1);
        Assert.Equal("buyCharConfirm?", GameUI.msgBoxStatus);
        Assert.Equal("100", Text("popup/txtprice"));
        Click("popup/btnBuy");
        Assert.Equal(50, Save.myCoin);
        Assert.Equal(2, Save.charStatus[(int)Character.CharNames.Louise]);
        Assert.Contains("charlouise", Save.equipListChar);
        Assert.Equal(GameUI.ST_BUYCHAR, GameUI.state);
        Start.Frames(8);
        Assert.Equal(GameUI.ST_SELECT, GameUI.state);

        // 50 coins are not enough for Bandit, so the popup apologizes and his status stays 1.
        Save.charStatus[(int)Character.CharNames.Bandit] = 1;
        Click("bandit");
        Click("btnPurchase");
        Start.Frames(1);
        Assert.Equal("buyCharWhoops", GameUI.msgBoxStatus);
        Click("popupwhoops/btnOK");
        Start.Frames(1);
        Assert.Equal(string.Empty, GameUI.msgBoxStatus);
        Assert.False(GameObject.Find("popupwhoops"));
        Assert.Equal(1, Save.charStatus[(int)Character.CharNames.Bandit]);

        // Status 3 asks to buy Tom again; declining the expired trial drops him to 0.
        Save.charStatus[(int)Character.CharNames.Tom] = 3;
        Click("tom");
        Assert.Equal("purchaseChar?", GameUI.msgBoxStatus);
        Click("btnPurchase");
        Start.Frames(1);
        Assert.True(GameObject.Find("popupexpired"));
        Click("popupexpired/btnNo");
        Start.Frames(1);
        Assert.Equal(0, Save.charStatus[(int)Character.CharNames.Tom]);
        Assert.Equal(GameUI.ST_BUYCHAR, GameUI.state);
    }

    [Fact]
    public void TheDraftIsPaidAndTheDraftedHeroJoinsWhenItsOwnStarsFit()
    {
        Title();
        Enter(GameUI.ST_SELECT);
        foreach (string name in GameUI.rareList)
        {
            // Every rare hero except police is owned, which leaves police as the one the draft
            // gives.
            Save.charStatus[GameUI.getCharID("char" + name)] = name == "police" ? 0 : 2;
        }
        Save.charStatus[(int)Character.CharNames.Jimothy] = 2;
        Click("jimothy");
        // Ten coins above the draft cost, so exactly 10 remain after paying.
        Save.myCoin = GameUI.getDraftCost() + 10;
        Click("btnDraft");
        Assert.Equal(10, Save.myCoin);
        Assert.Equal(GameUI.ST_DRAFT, GameUI.state);
        // The draft plays out over 181 frames before the hero is added.
        Start.Frames(181);
        // Police has one star: with Jimothy's one it fits the limit of three.
        Assert.Equal(2, Save.charStatus[(int)Character.CharNames.Police]);
        Assert.Equal(new[] { "charjimothy", "charpolice" }, Save.equipListChar);
    }

    [Fact]
    public void AnOutfitIsBoughtWithEnoughCoinsWornAndRefusedWithout()
    {
        Title();
        Save.myCoin = 1000;
        Enter(GameUI.ST_OUTFITS);
        // Clicking an unowned outfit both previews it on Jimothy and prompts. Outfit 3 costs 800,
        // so 1000 leaves 200; the buy button then goes away, and clicking again wears it.
        Click("btnOutfit3");
        Assert.Equal("buyOutfit?", GameUI.msgBoxStatus);
        Assert.NotNull(GameUI.objBG.transform.Find("charjimothy/body/outfitbody"));
        Click("btnBuy");
        Start.Frames(1);
        Click("popup/btnBuy");
        Start.Frames(1);
        Assert.Equal(200, Save.myCoin);
        Assert.True(Save.hasOutfit[3]);
        Assert.Equal(1, ZPlayerPrefs.GetInt("hasOutfit3"));
        Assert.Equal(200, ZPlayerPrefs.GetInt("myCoin"));
        Assert.False(GameObject.Find("btnBuy"));
        Click("btnOutfit3");
        Assert.Equal(3, ZPlayerPrefs.GetInt("myOutfitID"));

        // Outfit 7 previews on the head; with 200 coins it is refused and the prompt comes back.
        Click("btnOutfit7");
        Assert.NotNull(GameUI.objBG.transform.Find("charjimothy/body/head/outfithead"));
        Click("btnBuy");
        Start.Frames(1);
        Assert.Equal("buyOutfitWhoops", GameUI.msgBoxStatus);
        Click("popupwhoops/btnOK");
        Start.Frames(1);
        Assert.Equal("buyOutfit?", GameUI.msgBoxStatus);
        Assert.False(GameObject.Find("popupwhoops"));
        Assert.Equal(200, Save.myCoin);
        Assert.False(Save.hasOutfit[7]);
    }

    [Fact]
    public void APadsFocusGoesFromTheOutfitsOnToBackAndBuy()
    {
        Title(true);
        Enter(GameUI.ST_OUTFITS);
        // Pad focus starts on the first outfit. Up goes to Back, Down from Back lands on outfit 12
        // and previews it, and Down again reaches Buy.
        Assert.Equal("btnOutfit0", GameUI.selectedButton.name);
        Press("UP");
        Assert.Equal("btnBack", GameUI.selectedButton.name);
        Press("DOWN");
        Assert.Equal("btnOutfit12", GameUI.selectedButton.name);
        Assert.Equal(12, GameUI.currentOutfitID);
        Press("DOWN");
        Assert.Equal("btnBuy", GameUI.selectedButton.name);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void AWeaponIsUpgradedForItsLevelTimesFourHundredUpToFive()
    {
        Title();
        Save.myLevel = 3;
        Save.myCoin = 10000;
        Enter(GameUI.ST_WEAPONS);
        for (int level = 1; level < GameUI.MAX_WEAPON_LV; level++)
        {
            Click("weapon2");
            Click("btnBuy");
            Start.Frames(1);
            Click("popup/btnBuy");
            Start.Frames(1);
            Assert.Equal(level + 1, Save.weaponLevel[2]);
        }
        // Upgrades from level 1 to 5 cost level times 400: 400 + 800 + 1200 + 1600 = 4000, leaving
        // 6000.
        Assert.Equal(10000 - 400 - 800 - 1200 - 1600, Save.myCoin);
        Assert.Equal(5, ZPlayerPrefs.GetInt("weaponLevel2"));
        Click("weapon2");
        // At level 5 the weapon offers no buy button.
        Assert.False(GameObject.Find("btnBuy"));
        Click("weapon3");
        Assert.False(GameObject.Find("btnBuy"));
        // Weapon 0 at level 1 costs 400, so 100 coins are refused and nothing changes.
        Save.myCoin = 100;
        Click("weapon0");
        Click("btnBuy");
        Start.Frames(1);
        Assert.True(GameObject.Find("popupwhoops"));
        Click("popupwhoops/btnOK");
        Start.Frames(1);
        Assert.Equal(1, Save.weaponLevel[0]);
        Assert.Equal(100, Save.myCoin);
    }

    [Fact]
    public void OptionsAreSavedOnBackAndReadBack()
    {
        string prefs = Title();
        Click("btnOptions");
        Start.Frames(3);
        // An alpha of 1 marks the chosen option and 0.5 one not chosen.
        Assert.Equal(1f, GameObject.Find("btnSFXon").GetComponent<Image>().color.a);
        Click("btnSFXoff");
        Click("btnMusicOff");
        Click("btnQuality2");
        Click("btnLayout1");
        Click("btnSize1");
        // The language button switches to Chinese (Simplified), so the title shown after Back has
        // no Facebook button.
        Click("btnLanguage");
        Assert.Equal("Chinese (Simplified)", I2.Loc.LocalizationManager.CurrentLanguage);
        Click("btnBack");
        Assert.Equal(GameUI.ST_TITLE, GameUI.state);
        Start.Frames(2);
        Assert.False(GameObject.Find("btnFacebook"));

        // Restarting on the same prefs file shows every option was saved: quality choice 2 gives
        // Unity quality level 8, and size 1 gives a 0.8 button scale.
        Start.Game(prefs);
        Start.Frames(3);
        Assert.False(Save.hasSound);
        Assert.False(Save.hasMusic);
        Assert.Equal(2, Save.qualityLevel);
        Assert.Equal(8, QualitySettings.GetQualityLevel());
        Assert.Equal(1, GameUI.btnLayoutID);
        Assert.Equal(0.8f, GameUI.btnScale);
        Click("btnOptions");
        Start.Frames(3);
        Assert.Equal(0.5f, GameObject.Find("btnSFXon").GetComponent<Image>().color.a);
        Assert.Equal(1f, GameObject.Find("btnSize1").GetComponent<Image>().color.a);
        Assert.Equal(0.5f, GameObject.Find("btnLayout0").GetComponent<Image>().color.a);
    }

    [Fact]
    public void TheStoreShowsItsPackPaysAnAdAndEscapeGoesBack()
    {
        Title();
        Click("btnStore");
        Start.Frames(2);
        // The store opens on 80 coins; the earn call adds 60, which makes 140.
        Assert.Equal("80", Text("txtCoinsValue"));
        Assert.Equal("bootclubpremiumpack", GameObject.Find("btnUpgradePack/txtPrice").GetComponent<StorePrice>().IapName);
        Assert.False(GameObject.Find("btnEarnCoinsShop"));
        // The earn button is hidden, so the test calls its handler directly.
        GameUI.objUI.GetComponent<UICanvases>().btnEarnShop("earnCoins");
        Assert.Equal(140, Save.myCoin);
        Click("popup/btnOK");
        Start.Frames(1);
        Assert.False(GameObject.Find("popup"));
        Input.PressKey(KeyCode.Escape);
        Start.Frames(1);
        Assert.Equal(GameUI.ST_TITLE, GameUI.state);
    }

    [Fact]
    public void TheVersusChooserSetsOnlineOrTraining()
    {
        Title();
        Click("btnMulti");
        Assert.True(UICanvases.pressMultiFrame > 0);
        Start.Frames(2);
        Click("btntraining");
        Assert.True(GameUI.isTraining);
        Assert.Equal(GameUI.ST_SELECT, GameUI.state);
        // Training always plays map 25.
        GameUI.initStage();
        Assert.Equal(25, GameUI.mapID);
        Start.Frames(3);
        Click("btnBack");
        Start.Frames(2);
        Assert.Equal(GameUI.ST_MULTI, GameUI.state);
        Click("btnarcade");
        // Arcade turns on multiplayer, clears training and goes to the lobby.
        Assert.True(GameUI.isMulti);
        Assert.False(GameUI.isTraining);
        Assert.Equal(GameUI.ST_LOBBY, GameUI.state);
    }

    [Fact]
    public void InAStagePausePressesTheHudsButtonWhoseMenuStopsTimeAndAPadMovesToQuit()
    {
        Title(true);
        Save.unlockedStageID[0] = 2;
        GameUI.stageID = 6;
        // 125 frames bring stage 6 into play before the pause.
        Enter(GameUI.ST_READY, 125);
        Press("PAUSE");
        Assert.True(GameUI.isPaused);
        Assert.Equal(0, Time.timeScale);
        // With time scale at 0 the game's frame count doesn't move over the next 60 frames.
        int step = Common.FrameCount();
        Start.Frames(60);
        Assert.Equal(step, Common.FrameCount());
        Press("DOWN");
        Assert.Equal("btnQuit", GameUI.selectedButton.name);
        Start.Frames(10);
        // Quitting from the pause menu goes to the world map, sets time running again, and removes
        // both the pause menu and the stage's root room.
        Press("BtnA");
        Assert.Equal(GameUI.ST_WORLDMAP, GameUI.state);
        Assert.False(GameUI.isPaused);
        Assert.Equal(1, Time.timeScale);
        Assert.False(GameUI.objPauseMenu);
        Assert.False(MapManager.rootRoom);

        // Escape presses it too.
        Enter(GameUI.ST_READY, 125);
        Input.PressKey(KeyCode.Escape);
        Start.Frames(1);
        // Change goes to character select and also sets time running again.
        Click("btnChange");
        Assert.Equal(GameUI.ST_SELECT, GameUI.state);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void DialogsConfirmAndPopupsFadeInAndClose()
    {
        Title();
        GameUI.showDialog("betty", "hello");
        Click("btnOK");
        Assert.True(UICanvases.isPressOK);
        // The test destroys the dialog overlay itself, so the popup that follows is the only
        // overlay.
        GameObject.Destroy(GameUI.objOverlay);

        GameUI.GetInstance().showPopupMessage("Thanks");
        GameObject message = GameUI.objPopupOverlay;
        Assert.Equal("Thanks", message.transform.Find("txtMessage").GetComponent<Text>().text);
        // The popup fades in from alpha 0 to 1 within 40 frames.
        Assert.Equal(0, message.GetComponent<Image>().color.a);
        Start.Frames(40);
        Assert.Equal(1, message.GetComponent<Image>().color.a);
        Click("uimessage(Clone)/btnOK");
        Start.Frames(1);
        // A destroyed Unity object compares as false, so this shows the popup was removed.
        Assert.False(message);
        Assert.False(GameUI.objPopupOverlay);

        // Reaching stage 6 shows the store promotion on character select.
        Save.unlockedStageID[0] = 6;
        Enter(GameUI.ST_SELECT, 4);
        Assert.True(GameUI.uiPopupActive);
        Click("Close");
        Start.Frames(1);
        Assert.Null(GameUI.uiPopupActive);
        Assert.False(GameObject.Find("Close"));
    }

    [Fact]
    public void KeyboardAndPadReachTheTitleButtons()
    {
        Title();
        // The first key press gives Play the focus, Down moves it to Multi, and Return presses
        // Multi.
        Input.PressKey(KeyCode.N);
        Start.Frames(2);
        Assert.Equal("btnPlay", GameUI.selectedButton.name);
        Input.PressKey(KeyCode.DownArrow);
        Start.Frames(1);
        Assert.Equal("btnMulti", GameUI.selectedButton.name);
        Input.PressKey(KeyCode.Return);
        Start.Frames(1);
        Assert.Equal(GameUI.ST_MULTI, GameUI.state);

        // Ten secret taps open the redeem popup; the pad's B answers it.
        Title(true);
        Assert.True(GameUI.isControllerControl);
        for (int i = 0; i < 10; i++)
        {
            Click("btnSecret");
        }
        Start.Frames(1);
        Assert.True(GameObject.Find("popupRedeem"));
        // The redeem popup also shows the reporter object.
        Assert.True(GameUI.GetInstance().reporter.activeSelf);
        Press("BtnB");
        Assert.False(GameObject.Find("popupRedeem"));
        Assert.Equal(GameUI.ST_TITLE, GameUI.state);
    }

    [Fact]
    public void TheSettingsScreenTogglesSoundAndMusicEachOnItsOwnButton()
    {
        Title();
        Enter(GameUI.ST_SETTINGS, 1);
        // The first click turns only sound off and the second turns only music off.
        Input.Click(new Vector2(590, 720 - 280));
        Start.Frames(1);
        Assert.False(Save.hasSound);
        Assert.True(Save.hasMusic);
        Input.Click(new Vector2(750, 720 - 280));
        Start.Frames(1);
        Assert.False(Save.hasMusic);
    }

    [Fact]
    public void AStageStartResetsEveryJoystick()
    {
        Title();
        GameUI.joyStartX[3] = 5;
        GameUI.crateFrame = int.MaxValue;
        Enter(GameUI.ST_READY, 1);
        // The screen's width changes after the stage's first frame.
        typeof(GameUI).GetField("oldWidth", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(GameUI.GetInstance(), 0f);
        Start.Frames(1);
        // The width change makes every joystick reset, so the one moved by hand returns to joySize
        // + 10.
        Assert.Equal(GameUI.joySize + 10, GameUI.joyStartX[3]);
    }
}
