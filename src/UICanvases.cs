using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits on the menu and HUD views and takes their buttons' clicks.
/// </summary>
public class UICanvases : MonoBehaviour
{
    /// <summary>
    /// Set when a dialog is confirmed; GameUI takes it back to false once it has acted on it.
    /// </summary>
    public static bool isPressOK;
    public static int pressPlayFrame;
    public static int pressMultiFrame;
    /// <summary>
    /// The HUD's buttons: A, B, X, Y, unused, charge X, charge Y, super.
    /// </summary>
    public GameObject[] btnList = new GameObject[8];
    /// <summary>
    /// On a world map stage button: the mission it starts.
    /// </summary>
    public Mission mission;

    void Start()
    {
        // A world map stage button is named "stage" and its stage number.
        if (name.StartsWith("stage"))
        {
            mission = new Mission(int.Parse(name.Substring(5)));
        }
    }

    // Screens are left with no popup answer pending.
    static void go(int state)
    {
        GameUI.msgBoxStatus = string.Empty;
        GameUI.setState(state);
    }

    // Where a stage and its screens lead back to: the versus chooser in training, else the world map.
    static int home()
    {
        return GameUI.isTraining ? GameUI.ST_MULTI : GameUI.ST_WORLDMAP;
    }

    // Title. Play starts the story while no stage is unlocked yet, and opens the world map after.
    public void btnPlay()
    {
        pressPlayFrame = Common.FrameCount();
        if (GameSave.instance.unlockedStageID[GameUI.saveRecordID] < 1)
        {
            GameUI.stageID = 1;
            go(GameUI.ST_STORY0);
        }
        else
        {
            go(GameUI.ST_WORLDMAP);
        }
    }

    public void btnMulti()
    {
        pressMultiFrame = Common.FrameCount();
        go(GameUI.ST_MULTI);
    }

    public void btnOptions()
    {
        go(GameUI.ST_OPTIONS);
    }

    public void btnStore()
    {
        go(GameUI.ST_STORE);
    }

    public void btnSecret()
    {
        GameUI.secretTapCount++;
    }

    // Back on every screen: the world map, the versus chooser and the options (which save) lead to
    // the title; the other screens lead home.
    public void btnBack()
    {
        int state = GameUI.state;
        if (state == GameUI.ST_OPTIONS)
        {
            GameUI.saveRecord();
        }
        go(state == GameUI.ST_WORLDMAP || state == GameUI.ST_MULTI || state == GameUI.ST_OPTIONS ? GameUI.ST_TITLE : home());
    }

    // World map. A stage button previews its mission in the overlay.
    public void btnStage()
    {
        GameUI.currentMission = mission;
        GameUI.stageID = int.Parse(name.Substring(5));
        go(GameUI.ST_WORLDMAPOVERLAY);
    }

    // Story button 0 replays the opening; button n the chapter shown after the stage that unlocks it.
    public void btnStory(int storyID)
    {
        go(storyID == 0 ? GameUI.ST_STORY0 : GameUI.ST_STORY0 + 1 + storyID);
    }

    public void btnWeapons()
    {
        go(GameUI.ST_WEAPONS);
    }

    public void btnOutfits()
    {
        go(GameUI.ST_OUTFITS);
    }

    // The world map's gang button and the overlay's Fight both lead to character select.
    public void btnSelect()
    {
        go(GameUI.ST_SELECT);
    }

    // Character select: shows the character and what its status offers: coins for status 1, the
    // store for status 0 or an ended trial (an ad try while btnTry is up).
    public void updateCharDisplay(string charName)
    {
        GameUI.myItem = new Item(charName);
        int charID = GameUI.getCharID(charName);
        int status = GameSave.instance.charStatus[charID];
        GameUI.GetInstance().updateCoolDownUI();
        Transform btnTry = transform.Find("btnTry");
        GameUI.msgBoxStatus = string.Empty;
        if (status == 1)
        {
            GameUI.msgBoxStatus = "buyChar?";
        }
        else if (status == 0 || status == 3 && GameSave.instance.charTryCount[charID] <= 0)
        {
            GameUI.msgBoxStatus = btnTry.gameObject.activeSelf && btnTry.GetComponent<Button>().interactable ? "tryChar?" : "purchaseChar?";
        }
        transform.Find("btnPurchase").gameObject.SetActive(GameUI.msgBoxStatus != string.Empty);
        transform.Find("txtCharName").GetComponent<Text>().text = GameUI.myItem.displayName;
    }

    // A portrait: shows the character; one the player may use joins the gang while its stars fit,
    // or leaves it (the gang keeps one).
    public void btnChar(string charName)
    {
        charName = "char" + charName;
        updateCharDisplay(charName);
        int charID = GameUI.getCharID(charName);
        int status = GameSave.instance.charStatus[charID];
        if (status == 2 || status == 3 && GameSave.instance.charTryCount[charID] > 0)
        {
            List<string> gang = GameSave.instance.equipListChar;
            countStars();
            if (gang.Contains(charName))
            {
                if (gang.Count > 1)
                {
                    gang.Remove(charName);
                }
            }
            else if (GameUI.equippedStarCount + GameUI.myItem.starCount <= GameUI.getMaxStarCount())
            {
                gang.Add(charName);
            }
            countStars();
            GameUI.saveRecord();
        }
    }

    static void countStars()
    {
        GameUI.equippedStarCount = 0;
        foreach (string charName in GameSave.instance.equipListChar)
        {
            GameUI.equippedStarCount += new Item(charName).starCount;
        }
    }

    public void btnPurchase()
    {
        if (GameUI.msgBoxStatus == "buyChar?")
        {
            GameUI.msgBoxStatus = "buyChar";
        }
        else if (GameUI.msgBoxStatus == "purchaseChar?" || GameUI.msgBoxStatus == "tryChar?")
        {
            GameUI.msgBoxStatus = "purchaseChar";
        }
    }

    // The coin purchase popup's Buy: pays the price GameUI asked and hands the character over.
    public void btnBuyChar()
    {
        int price = GameUI.myItem.starCount * 100 + (GameUI.myItem.starCount >= 3 ? 100 : 0);
        GameSave.instance.myCoin -= price;
        GameUI.removeOverlay();
        GameUI.msgBoxStatus = string.Empty;
        GameUI.GetInstance().buyPlayer(GameUI.myItem.name);
    }

    // The draft is paid here; the drafted character is given by ST_DRAFT.
    public void btnDraft()
    {
        if (GameSave.instance.myCoin < GameUI.getDraftCost())
        {
            GameUI.setOverlay(transform.Find("popupwhoops").gameObject, "btnOK");
            GameUI.msgBoxStatus = "buyCharWhoops";
            return;
        }
        GameSave.instance.myCoin -= GameUI.getDraftCost();
        countStars();
        go(GameUI.ST_DRAFT);
    }

    public void btnStart()
    {
        go(GameUI.ST_READY);
    }

    // Outfits: the preview wears outfit N and an unowned one is offered for sale.
    public void btnOutfitHover(int outfitID)
    {
        GameUI.currentOutfitID = outfitID;
        bool owned = GameSave.instance.hasOutfit[outfitID];
        GameUI.msgBoxStatus = owned ? string.Empty : "buyOutfit?";
        transform.Find("btnBuy").gameObject.SetActive(!owned);
        GameUI.setOutfit(GameUI.objBG.transform.Find("charjimothy").gameObject, outfitID);
    }

    // An outfit button: previews it, and an owned one is worn from now on.
    public void btnOutfit(int outfitID)
    {
        btnOutfitHover(outfitID);
        if (GameSave.instance.hasOutfit[outfitID])
        {
            GameSave.instance.myOutfitID = outfitID;
            GameUI.saveRecord();
        }
    }

    // Weapons: shows the weapon and offers its next level while it is unlocked and below the top.
    public void btnWeapon(int weaponID)
    {
        GameUI.currentWeaponID = weaponID;
        bool canBuy = GameSave.instance.myLevel >= weaponID + 1 && GameSave.instance.weaponLevel[weaponID] < GameUI.MAX_WEAPON_LV;
        GameUI.msgBoxStatus = canBuy ? "buyWeapon?" : string.Empty;
        transform.Find("btnBuy").gameObject.SetActive(canBuy);
        transform.Find("txtDesc").GetComponent<Text>().text = GameUI.getWeaponDescription(weaponID);
    }

    // Popup buttons answer GameUI's question by setting msgBoxStatus to the answer it waits for.
    public void setMsgBoxStatus(string status)
    {
        GameUI.msgBoxStatus = status;
    }

    // A dialog's OK.
    public void btnOK()
    {
        isPressOK = true;
    }

    // Closes the open popup; a popup that is a view of its own goes.
    public void btnClose()
    {
        GameObject popup = GameUI.objPopupOverlay;
        GameUI.removeOverlay();
        if (GameUI.uiPopupActive == gameObject)
        {
            GameUI.uiPopupActive = null;
        }
        if (popup == gameObject)
        {
            Destroy(gameObject);
        }
    }

    public void btnBuyProduct(string productID)
    {
        Purchaser.GetInstance().BuyProductID(productID);
    }

    // The store's ad buttons: the ad's end pays what the status names (GameUI.finishedAds).
    public void btnEarnShop(string status)
    {
        GameUI.msgBoxStatus = status;
        GameUI.GetInstance().showAd();
    }

    // Options. Each choice is marked on its button; back saves them.
    public void btnQuality(int level)
    {
        GameSave.instance.qualityLevel = level;
        QualitySettings.SetQualityLevel(6 + level, true);
        for (int i = 0; i < 3; i++)
        {
            mark("btnQuality" + i, i == level);
        }
    }

    public void btnSFX(bool on)
    {
        GameSave.instance.hasSound = on;
        mark("btnSFXon", on);
        mark("btnSFXoff", !on);
    }

    public void btnMusic(bool on)
    {
        GameSave.instance.hasMusic = on;
        // With music off this stops the track; on, the playing track carries on.
        Common.PlayMusic(Common.oldMusicURL);
        mark("btnMusicOn", on);
        mark("btnMusicOff", !on);
    }

    public void btnLayout(int layoutID)
    {
        GameUI.btnLayoutID = layoutID;
        for (int i = 0; i < 3; i++)
        {
            mark("btnLayout" + i, i == layoutID);
        }
    }

    public void btnSize(float scale)
    {
        GameUI.btnScale = scale;
        mark("btnSize1", scale != 1f);
        mark("btnSize2", scale == 1f);
    }

    public void btnRate()
    {
        GameUI.doRate();
    }

    // Everyplay on or off: the video panel's own handlers, the choice marked like the others.
    public void btnEveryPlay(bool on)
    {
        if (on)
        {
            uiEveryPlay.GetInstance().btnEveryPlayOn();
        }
        else
        {
            uiEveryPlay.GetInstance().btnEveryPlayOff();
        }
        mark("btnEveryPlayon", on);
        mark("btnEveryPlayoff", !on);
    }

    // Results: the last recording plays, or the sharing modal opens.
    public void btnReplay()
    {
        uiEveryPlay.GetInstance().btnPlayLastRecording();
    }

    public void btnShare()
    {
        uiEveryPlay.GetInstance().btnShare();
    }

    void mark(string buttonName, bool chosen)
    {
        transform.Find(buttonName).GetComponent<Image>().color = new Color(1, 1, 1, chosen ? 1 : 0.5f);
    }

    // The versus chooser: online play through the lobby, or training on the training map.
    public void btnArcade()
    {
        GameUI.isMulti = true;
        GameUI.isTraining = false;
        go(GameUI.ST_LOBBY);
    }

    public void btnTraining()
    {
        GameUI.isTraining = true;
        GameUI.isMulti = false;
        go(GameUI.ST_SELECT);
    }

    // In play: the HUD's pause button opens the pause menu (GameUI.objPause); time stands still
    // unless others play along online.
    public void btnPause()
    {
        Destroy(GameUI.objPauseMenu);
        GameUI.isPaused = true;
        if (!GameUI.isMulti)
        {
            Time.timeScale = 0;
        }
        GameUI.selectedButton = null;
        GameUI.objPauseMenu = Instantiate(GameUI.GetInstance().objPause);
    }

    public void btnResume()
    {
        GameUI.isPaused = false;
        Time.timeScale = 1;
        Destroy(GameUI.objPauseMenu);
    }

    // Leaves the stage to pick the gang again.
    public void btnChange()
    {
        leaveStage();
        go(GameUI.ST_SELECT);
    }

    public void btnQuit()
    {
        leaveStage();
        if (GameUI.isMulti)
        {
            PhotonMenu.getInstance().Disconnect();
            go(GameUI.ST_LEAVEGAMEMULTI);
        }
        else
        {
            go(home());
        }
    }

    void leaveStage()
    {
        btnResume();
        MapManager.removeRooms();
        Player.player = null;
    }
}
