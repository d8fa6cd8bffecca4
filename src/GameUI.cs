/*
 * Drives the game's top-level UI and player progress. It polls joysticks once per second, grants
 * rewards after an ad finishes according to the pending msgBoxStatus, applies purchase unlocks,
 * and tracks experience and level thresholds for the player and for each character. Awake sets up
 * the two preference stores before Start fills the shared tables (rare names, palette, GUI styles)
 * and publishes the instance in the static gameUI field. doCompare reconciles the two stores key
 * by key, keeping the higher value, then reloads GameSave from the merged result. Most state lives
 * in statics and in GameSave.instance, and saveRecord follows each change.
 */
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class GameUI : MonoBehaviour
{
    private int myColorID = 10;
    private Color alpha10 = new Color(1f, 1f, 1f, 0.1f);
    private Color alpha20 = new Color(1f, 1f, 1f, 0.2f);
    private Color alpha30 = new Color(1f, 1f, 1f, 0.3f);
    private Color alpha50 = new Color(1f, 1f, 1f, 0.5f);
    private Color alpha70 = new Color(2f, 2f, 1, 0.7f);
    private Color alpha100 = new Color(1f, 1f, 1f, 1f);
    private Color brown = new Color(0.3f, 0.2f, 0.1f, 1f);
    private Color darkYellow = new Color(0.8f, 0.7f, 0.5f, 1f);
    private Color darkGrey = new Color(0.25f, 0.25f, 0.25f, 1f);
    private Color transBlack = new Color(0f, 0f, 0f, 0.4f);

    /// <summary>
    /// Palette indexed by colour ID. There are 30 slots, but Start fills only 0 to 19, so slots 20
    /// to 29 keep the default all-zero colour.
    /// </summary>
    Color[] colors = new Color[30];
    Texture2D[] colorTexture = new Texture2D[30];
    List<Rect> btnList = new List<Rect>();
    /// <summary>
    /// Starts empty; a non-empty value marks a pending control name.
    /// </summary>
    string nextControlName = string.Empty;
    public Shader[] shader;
    public static bool isBlockFocusButton;
    public Image imgsMaskWhite;
    public GameObject objCampaign;
    public GameObject uiLetterBox;
    public GameObject uiMaskWhite;
    public GameObject objLoading;
    public GameObject objCharSelect;
    public GameObject objGameUI;
    public GameObject objDraft;
    public GameObject objTitle;
    public GameObject objTitleBG;
    public GameObject objWorldMap;
    public GameObject objWorldMapOverlay;
    public GameObject objStageSelect;
    public GameObject objOutfits;
    public GameObject objWeapons;
    public GameObject objOptions;
    public GameObject objIntro;
    public GameObject objIntroScene;
    public GameObject objComic;
    public GameObject objContinue;
    public GameObject objStageClear;
    public GameObject objPause;
    public GameObject objDialog;
    public static GameObject objPauseMenu;
    public static GameObject objLargeText;
    public GameObject objLobbyBG;
    public GameObject objCountDown;
    public GameObject objKO;
    public GameObject missionIcon;
    public GameObject objCharSelectCoin;
    public GameObject objCharSelectOrder;
    public GameObject objMulti;
    public AnimationClip[] animList;
    public GameObject uiReplayKit;
    public GameObject uiEveryPlayObj;
    public GameObject objRewired;
    public GameObject uiPromoteIAPObj;
    public GameObject uiPromoteIAPObj2;
    public GameObject uimessage;
    public GameObject reporter;
    public static GameObject uiPopupActive;
    public static bool isMouseControl;
    public static bool isTouchControl;
    public static bool hasIdleWait;
    public static Vector3 mousePosOld;
    public static Vector3 mousePos;
    public static int mouseMoveFrame;
    public static int mousePressFrame0;
    public static bool isNeedCompare;
    public static bool hasPurchased;
    public Material[] skyBoxList;
    public static int durationFrames;
    public static int winCount;
    public static int hitCount;
    public static int playMusicFrame;
    public static int blockAttackFrame;
    float oldWidth;
    float btnWidth;
    float btnHeight;
    public static int mapTurn;
    public static bool hasDraft;
    public static int prevTeamCount;
    public static int waveID;
    public static int maxWaveID;
    static float maxBossHP;
    static float maxMidBossHP;
    public static float chargeRatioX;
    public static float chargeRatioY;
    public static float comicX;
    public static float comicTargetX;
    public static float comicMorphRatio;
    public static int blockButtonFrame;
    public GameObject objVillage;
    public GameObject objTavern;
    public GameObject[] story;
    public static int mapSheetID;
    public static int missionID;
    public static int blockCursorMoveFrame;
    /// <summary>
    /// Mode and state flags shared as statics, so every instance and every static method sees the
    /// same values.
    /// </summary>
    public static bool is1V1, isFFA, isSurvival, isTimeAttack, isBombStage, isRumble, isPaused, isWin;

    private string runningTextStr;
    private static int runningTextFrame, runningTextX, runningTextY;
    public static int nextChallenge, nextBombs, nextRumble, nextFFA;
    public static int equippedStarCount;
    public static int continueCount;
    public static int killCount;
    int btnMagicPosY;
    int cheatPress;
    int erasePress;
    static int nextGangID;
    int missionCount;
    static int minGangID;
    static int maxMapID;
    static int nextAreaID;
    public static GameObject objGameButtons;
    public static Mission missionCampaign;
    public static bool isTraining;
    private int selectedItemID;
    public static int menuSelection;
    public static UnityEngine.UI.Selectable charSelectButton;
    public static UICanvases uiCanvases;

    public static int currentWeaponID;
    public static int currentOutfitID;
    public static float stageDamage;
    public static Mission currentMission;
    public static Item myItem;
    public static float freezeTime;
    public static float superX;
    public static float superY;
    public static float aspectRatio;
    public static bool isIPad;
    static int showBtnFrame;
    static int showMagicFrame;
    static int levelUpFrame;
    public static GameObject objBG;
    public static GameObject objUI;
    public static GameObject objOverlay;
    public static GameObject objPopupOverlay;
    public static bool isMulti;
    public static bool isShowContinue;
    public static int stateFrame;
    public static int stageID;
    public static int mapID;
    public static int sectionID;
    public static int myCharID;
    public static int mySkinID;
    public static float bossStunPercent;
    public static float aiCirclePercent;
    public static float aiPersuePercent;
    public static int crateFrame;
    public static int myPetID1;
    public static int myPetID2;
    public static int myHomingID;
    public static float bombAngle;
    public static string bossName;
    public static int playerCount;
    public static int saveRecordID;
    public static GameUI gameUI;
    /// <summary>
    /// Stays null until Start creates it, so nothing may touch it before Start has run.
    /// </summary>
    public Hashtable visibleMap;
    public static Mission beatMission;
    private Font myFont;
    private Texture2D imgPixel;
    private GameObject currentRoomBound;
    private bool connected;
    private TouchScreenKeyboard keyboard;
    private Rect keyboardTextBoxPos;
    private bool isKeyboardOpened;
    public static Vector3 lastSelectedButtonScale;

    /// <summary>
    /// Runs forever on a one-second wait. A change in the joystick count recaches the names and
    /// binds Rewired player i to each index i. When the count has not changed and is zero, the
    /// controller flags are cleared.
    /// </summary>
    IEnumerator CheckForControllers()
    {
        Debug.Log("CheckForControllers");
        while (true)
        {
            // Compares counts only, so swapping one pad for another between two polls goes
            // unnoticed. A drop from two pads to none first lands here with an empty array; the
            // next tick then takes the zero branch and clears the flags.
            if (controllers.Length != Input.GetJoystickNames().Length)
            {
                connected = true;
                controllers = Input.GetJoystickNames();
                UnityEngine.Debug.Log("Connected " + controllers.Length);
                isControllerControl = true;
                for (int i = 0; i < controllers.Length; i++)
                {
                    controllerPlayer[i] = ReInput.players.GetPlayer(i);
                    Debug.Log(controllers[i]);
                }
            }
            else if (controllers.Length == 0)
            {
                // Logs the disconnect only on the first empty poll after a connection, not on
                // every idle second.
                if (connected)
                {
                    UnityEngine.Debug.Log("Disconnected");
                }
                connected = false;
                isControllerControl = false;
            }
            yield return new WaitForSeconds(1);
        }
    }
    /// <summary>
    /// Assumes GetInstance returns an instance whose objLoading is assigned; the logs before the
    /// call print both values to help trace a null.
    /// </summary>
    public static void showLoading()
    {
        Debug.Log("GetInstance() = " + GameUI.GetInstance());
        Debug.Log("GetInstance().objLoading = " + GameUI.GetInstance().objLoading);
        GameUI.GetInstance().objLoading.SetActive(true);
    }
    public static void hideLoading()
    {
        Debug.Log("GetInstance() = " + GameUI.GetInstance());
        Debug.Log("GetInstance().objLoading = " + GameUI.GetInstance().objLoading);
        GameUI.GetInstance().objLoading.SetActive(false);   
    }
    /// <summary>
    /// Frees unused assets and then grants the pending reward at once through finishedAds; no ad is
    /// awaited here.
    /// </summary>
    public void showAd()
    {

        Resources.UnloadUnusedAssets();

        finishedAds();

    }
    /// <summary>
    /// Applies the reward selected by msgBoxStatus: "earnLife" or "earn" grants one continue,
    /// "earnCoins" grants 60 coins, and "tryCharConfirm" starts a character trial. Music volume is
    /// set to 0.5 on every call, whichever branch runs.
    /// </summary>
    private void finishedAds()
    {
        Common.music.volume = 0.5f;

        // Resumes a paused Everyplay recording only when a uiEveryPlay instance exists.
        if (Everyplay.IsPaused() && uiEveryPlay.GetInstance())
        {
            uiEveryPlay.GetInstance().ResumeRecording();
        }
        // The status is moved to "continue?" before the state checks. In ST_GAMEOVER it is moved
        // again to "continue" and time is unpaused, so a later check does not grant the reward
        // twice.
        if (msgBoxStatus == "earnLife" || msgBoxStatus == "earn")
        {
            msgBoxStatus = "continue?";
            GameSave.instance.myContinue++;
            saveRecord();
            // In the store, the shared popup is switched to its continue layout. The coin widgets
            // are hidden and the continue widgets shown, and the value is set to 1 to match the
            // single continue just granted.
            if (state == ST_STORE)
            {
                setOverlay(objUI.transform.Find("popup").gameObject, "btnOK");
                objUI.transform.Find("popup/txtCoins").gameObject.SetActive(false);
                objUI.transform.Find("popup/txtCoinsValue").gameObject.SetActive(false);
                objUI.transform.Find("popup/imageMoney").gameObject.SetActive(false);
                objUI.transform.Find("popup/txtContinue").gameObject.SetActive(true);
                objUI.transform.Find("popup/txtContinueValue").gameObject.SetActive(true);
                objUI.transform.Find("popup/imageContinue").gameObject.SetActive(true);

                objUI.transform.Find("popup/txtContinueValue").GetComponent<Text>().text = "1";
            }
            if (state == ST_GAMEOVER)
            {
                CustomLog("btnContinueAds");
                Time.timeScale = 1;
                msgBoxStatus = "continue";
            }
        }
        // Checked after the life branch, but that branch sets the status to "continue?" or
        // "continue", so one call never pays out both rewards.
        if (msgBoxStatus == "earnCoins")
        {
            msgBoxStatus = "continue";
            GameSave.instance.myCoin += 60;
            saveRecord();
            // Uses the same popup as the store branch with the opposite widgets switched on, so
            // both branches must set all six widgets.
            setOverlay(objUI.transform.Find("popup").gameObject, "btnOK");
            objUI.transform.Find("popup/txtCoins").gameObject.SetActive(true);
            objUI.transform.Find("popup/txtCoinsValue").gameObject.SetActive(true);
            objUI.transform.Find("popup/imageMoney").gameObject.SetActive(true);
            objUI.transform.Find("popup/txtContinue").gameObject.SetActive(false);
            objUI.transform.Find("popup/txtContinueValue").gameObject.SetActive(false);
            objUI.transform.Find("popup/imageContinue").gameObject.SetActive(false);

            objUI.transform.Find("popup/txtCoinsValue").GetComponent<Text>().text = "60";
        }
        // Every entry in charList whose object name equals myItem.name becomes status 3 at level
        // 1. The trial count is 1 for characters with three or more stars, else 2; for example a
        // 2-star character gets 2 tries.
        if (msgBoxStatus == "tryCharConfirm")
        {
            for (int i = 0; i < MapManager.GetInstance().charList.Length; i++)
            {
                GameObject obj = MapManager.GetInstance().charList[i];
                if (obj && obj.name == myItem.name)
                {
                    GameSave.instance.charStatus[i] = 3;
                    GameSave.instance.charTryCount[i] = myItem.starCount >= 3 ? 1 : 2;

                    GameSave.instance.charLevel[i] = 1;
                    saveRecord();

                }
            }

            // Requires myItem.name to have at least four characters and a scene object named by
            // the rest. For a name "charX" it looks up "X" and clicks that button before moving to
            // ST_BUYCHAR.
            GameObject iconOK = GameObject.Find(myItem.name.Substring(4));
            iconOK.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            setState(ST_BUYCHAR);
        }

    }
    /// <summary>
    /// Only a finished video grants the reward; a skip or a failure just logs, and msgBoxStatus
    /// stays as it was.
    /// </summary>
    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("Video completed. User rewarded.");
                finishedAds();
                break;
            case ShowResult.Skipped:
                Debug.LogWarning("Video was skipped.");
                break;
            case ShowResult.Failed:
                Debug.LogError("Video failed to show.");
                break;
        }
    }

    /// <summary>
    /// The continue and coin bonus is paid only while isFullUnlock is still false, so a repeat call
    /// grants no currency. The eight character slots are set to status 2 on every call.
    /// </summary>
    public void unlockPremiumPack()
    {
        if (!GameSave.instance.isFullUnlock)
        {
            GameSave.instance.myContinue += 20;
            GameSave.instance.myCoin += 10000;
        }
        GameSave.instance.charStatus[29] = 2;
        GameSave.instance.charStatus[21] = 2;
        GameSave.instance.charStatus[18] = 2;
        GameSave.instance.charStatus[16] = 2;
        GameSave.instance.charStatus[24] = 2;
        GameSave.instance.charStatus[12] = 2;
        GameSave.instance.charStatus[13] = 2;
        GameSave.instance.charStatus[32] = 2;
        GameSave.instance.isFullUnlock = true;
        saveRecord();

        // In character select a plain thanks popup is shown. Elsewhere the premium-pack popup is
        // shown only if objUI and that child both exist; otherwise nothing appears.
        if (state == ST_SELECT)
        {
            showPopupMessage(ScriptLocalization.Get("Thanks"));
        }
        else if (objUI && objUI.transform.Find("popupPremiumPack"))
        {
            setOverlay(objUI.transform.Find("popupPremiumPack").gameObject, "btnOK");
        }
    }

    /// <summary>
    /// Sets indices 0 to MAX_CHAR_ID - 1 to status 2, so charStatus must hold at least MAX_CHAR_ID
    /// entries.
    /// </summary>
    public void unlockAllChars()
    {
        for (int i = 0; i < MAX_CHAR_ID; i++)
        {
            GameSave.instance.charStatus[i] = 2;
        }
        saveRecord();
        showPopupMessage(ScriptLocalization.Get("Thanks"));
    }
    /// <summary>
    /// Instantiates a new copy of uimessage on each call, so repeated calls stack popups. The
    /// prefab must carry both the uipromoteIAP and uimessage components.
    /// </summary>
    public void showPopupMessage(string message)
    {
        GameObject obj = Instantiate(uimessage);
        if (obj)
        {
            obj.gameObject.SetActive(true);
            obj.SetActive(true);
            obj.GetComponent<uipromoteIAP>().FadeIn();
            obj.GetComponent<uimessage>().setMessage(message);
            setOverlay(obj.gameObject, "btnOK");
        }
    }

    /// <summary>
    /// Runs before any Start, so both preference stores are ready before Start and doCompare read
    /// them. Both stores get the same password and salt pair.
    /// </summary>
    void Awake()
    {
        ZPlayerPrefs.Initialize("PREFS_PASSWORD", "PREFS_SALT");
        IZPlayerPrefs.Initialize("PREFS_PASSWORD", "PREFS_SALT");
    }
    public static void incrementAchievement(string s, int i)
    {
    }
    public static void unlockAchievement(string s)
    {
    }
    public void ProcessAuthentication(bool success)
    {
        if (success)
        {
            Debug.Log("====> Authenticated achievements success.");
        }
        else
        {
            Debug.Log("====> Authenticated achievements fail.");
        }
    }
    /// <summary>
    /// Sets the virtual joystick size to 23% of the screen height; for example a height of 1080
    /// gives about 248 pixels.
    /// </summary>
    void Start()
    {
        Debug.Log("init AppLovin");
        Debug.Log("App version: " + Application.version);

        joySize = Screen.height * 0.23f;
        imgsMaskWhite.enabled = true;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        LocalizationManager.CurrentLanguageCode = "en";

        initEveryPlay();

        isTvOS = Application.platform == RuntimePlatform.tvOS;

        // Starts the endless joystick poll; it lives as long as this component.
        StartCoroutine(CheckForControllers());


        Application.targetFrameRate = 60;
        // Fixed table of 47 names at indices 0 to 46, so rareList must hold at least 47 entries.
        rareList[0] = "police";
        rareList[1] = "dindins";
        rareList[2] = "bandit";
        rareList[3] = "paul";
        rareList[4] = "louise";
        rareList[5] = "simon";
        rareList[6] = "ricky";
        rareList[7] = "pauline";
        rareList[8] = "sally";
        rareList[9] = "gillius";
        rareList[10] = "tom";
        rareList[11] = "zambarbone";
        rareList[12] = "jason";
        rareList[13] = "toby";
        rareList[14] = "stella";
        rareList[15] = "jennifer";
        rareList[16] = "shishima";
        rareList[17] = "macabre";
        rareList[18] = "saberwuuf";
        rareList[19] = "duberry";
        rareList[20] = "julius";
        rareList[21] = "hanger";
        rareList[22] = "angelica";
        rareList[23] = "bvulcrux";
        rareList[24] = "clementine";
        rareList[25] = "sphinx";
        rareList[26] = "bishop";
        rareList[27] = "smith";
        rareList[28] = "berfa";
        rareList[29] = "brock";
        rareList[30] = "frank";
        rareList[31] = "eagle";
        rareList[32] = "damien";
        rareList[33] = "lord";
        rareList[34] = "messenger";
        rareList[35] = "oldben";
        rareList[36] = "romario";
        rareList[37] = "bearwolf";
        rareList[38] = "abigail";
        rareList[39] = "buffy";
        rareList[40] = "gou";
        rareList[41] = "crushinator";
        rareList[42] = "envoy";
        rareList[43] = "nameless";
        rareList[44] = "jacob";
        rareList[45] = "shmeenis";
        rareList[46] = "raven";

        Item temp = new Item("jimothy");
        // Ensures character 7 is always at least status 2 (unlocked) on every launch, without
        // lowering a higher status.
        if (GameSave.instance.charStatus[7] < 2)
        {
            GameSave.instance.charStatus[7] = 2;
        }

        // A 4:3 screen gives 1.33 and counts as isIPad; a 16:9 screen gives 1.78 and does not.
        // Only isIPad moves the magic button, to Y 300 instead of 10.
        aspectRatio = (float)Screen.width / (float)Screen.height;
        isIPad = aspectRatio < 1.4f;

        btnMagicPosY = isIPad ? 300 : 10;
        colors[0] = new Color(1f, 0.2f, 0.2f, 1f);
        colors[1] = new Color(0.2f, 0.7f, 0.8f, 1f);
        colors[2] = new Color(0.3f, 1f, 0.2f, 1f);
        colors[3] = Color.yellow;
        colors[4] = new Color(0.6f, 0.3f, 1f, 1f);
        colors[5] = new Color(1f, 0.2f, 0.6f, 1f);
        colors[6] = new Color(1f, 0.5f, 0f, 1f);
        colors[7] = new Color(0f, 1f, 0.8f, 1f);
        colors[8] = new Color(0.7f, 0.5f, 0.2f, 1f);
        colors[9] = Color.white;

        colors[10] = new Color(0f, 0.83f, 1f, 1f);
        colors[11] = new Color(0.56f, 0.45f, 1f, 1f);
        colors[12] = new Color(1f, 1f, 0.3f, 1f);
        colors[13] = new Color(0.6f, 0f, 0f, 1f);
        colors[14] = new Color(0.6f, 0.6f, 0f, 1f);
        colors[15] = new Color(0f, 0.6f, 0f, 1f);
        colors[16] = new Color(0.3f, 0f, 0.4f, 1f);
        colors[17] = new Color(0.6f, 0f, 0.3f, 1f);
        colors[18] = new Color(0.6f, 0.3f, 0f, 1f);
        colors[19] = new Color(0f, 0.6f, 0.3f, 1f);

        // A 1x1 white texture that can be tinted to draw solid rectangles. Apply uploads the
        // pixel.
        imgPixel = new Texture2D(1, 1);
        imgPixel.SetPixel(0, 0, new Color(1, 1, 1, 1));
        imgPixel.Apply();
        myFont = (Font)Resources.Load("Boulder Regular");
        centerStyle.font = myFont;
        centerStyle.fontSize = 20;
        centerStyle.alignment = TextAnchor.UpperCenter;
        myStyle.font = myFont;
        myStyle.fontSize = 20;
        XLStyle.font = myFont;
        XLStyle.fontSize = 60;
        XLStyle.normal.textColor = Color.white;
        bigStyle.font = myFont;
        bigStyle.fontSize = 40;
        bigStyle.normal.textColor = Color.white;
        mediumStyle.font = myFont;
        mediumStyle.fontSize = 28;
        mediumStyle.normal.textColor = Color.white;
        smallStyle.font = myFont;
        smallStyle.fontSize = 16;
        smallStyle.normal.textColor = Color.white;

        myWeaponType = 5;
        visibleMap = new Hashtable();
        // The static instance is published only at the end of Start, so code that reads gameUI
        // before then sees null.
        gameUI = this;
        Debug.Log("start success");
        missionCampaign = new Mission(1);
    }
    /// <summary>
    /// Grows by 61 per character counted; for example 10 characters cost 500 + 610 = 1110.
    /// </summary>
    public static int getDraftCost()
    {
        int i = 500 + getCharCount() * 61;
        return i;
    }
    /// <summary>
    /// Reuses showDialog and then hides btnOK, so the dialog has no button to dismiss it.
    /// </summary>
    public static void showDialogNoBtn(string name, string msg)
    {
        showDialog(name, msg);
        objOverlay.transform.Find("btnOK").gameObject.SetActive(false);
    }
    /// <summary>
    /// Creates the dialog overlay only when none exists and reuses it afterwards. The portrait is
    /// loaded from "uichar" + name + "2", and btnOK gets focus with the ABXY buttons disabled.
    /// </summary>
    public static void showDialog(string name, string msg)
    {
        Item itemDialog = new Item("char" + name);
        if (!objOverlay)
        {
            objOverlay = GameObject.Instantiate(GameUI.GetInstance().objDialog, Vector3.zero, Quaternion.identity);
        }
        objOverlay.transform.Find("txtName").GetComponent<Text>().text = itemDialog.displayName.ToUpper();
        objOverlay.transform.Find("txtMsg").GetComponent<Text>().text = msg.ToUpper();
        objOverlay.transform.Find("charportrait").GetComponent<Image>().sprite = Resources.Load("uichar" + name + "2", typeof(Sprite)) as Sprite;

        UnityEngine.UI.Selectable btnOK = objOverlay.transform.Find("btnOK").GetComponent<UnityEngine.UI.Selectable>();
        selectedButton = btnOK;
        focusSelectedButton();
        doDisableABXY();
        UICanvases.isPressOK = false;
    }
    /// <summary>
    /// Below player level 3 the cap is 2, or 3 if any owned character (status not 0) has three or
    /// more stars. From level 3 the cap is 1 + ceil(level * 0.6), up to a maximum of 10. For
    /// example level 5 gives 1 + 3 = 4, and level 20 gives 13, which is clamped to 10.
    /// </summary>
    public static int getMaxStarCount()
    {
        int i = 2;
        for (int j = 0; j < MAX_CHAR_ID; j++)
        {
            // Needs a non-null charList entry for every index below MAX_CHAR_ID.
            Item temp = new Item(MapManager.GetInstance().charList[j].name);
            if (temp.starCount >= 3 && GameSave.instance.charStatus[j] != 0)
            {
                i = 3;
            }
        }
        if (GameSave.instance.myLevel >= 3)
        {
            i = 1 + Mathf.CeilToInt(GameSave.instance.myLevel * 0.6f);
        }

        if (i > 10)
        {
            i = 10;
        }
        return i;
    }
    /// <summary>
    /// At most one level is gained per call, and the excess XP carries over. For example at level 1
    /// with 350 XP, adding 100 gives 450, which is over 400, so the player reaches level 2 with 50
    /// XP.
    /// </summary>
    public static void addXP(float val)
    {
        GameSave.instance.myXP += val;
        // At the level cap XP is pinned to exactly the threshold, and the strict comparison below
        // then never levels past maxLevel.
        if (GameSave.instance.myLevel >= maxLevel)
        {
            GameSave.instance.myLevel = maxLevel;
            GameSave.instance.myXP = getMaxXP(GameSave.instance.myLevel);
        }
        if (GameSave.instance.myXP > getMaxXP(GameSave.instance.myLevel))
        {
            GameSave.instance.myXP -= getMaxXP(GameSave.instance.myLevel);
            GameSave.instance.myLevel++;
            if (GameSave.instance.myLevel >= 3)
            {
                unlockAchievement("ACHIEVEMENT_ID_LEVEL_3");
            }
            if (GameSave.instance.myLevel >= 12)
            {
                unlockAchievement("ACHIEVEMENT_ID_LEVEL_12");
            }
            saveRecord();
        }
    }
    /// <summary>
    /// Uses a strict comparison, one level per call, and carries the excess. At level 2 the
    /// threshold is 100, so 120 XP becomes level 3 with 20 XP.
    /// </summary>
    public static void addXPChar(int charID, float val)
    {
        GameSave.instance.charXP[charID] += val;
        if (GameSave.instance.charXP[charID] > getMaxCharXP(GameSave.instance.charLevel[charID]))
        {
            GameSave.instance.charXP[charID] -= getMaxCharXP(GameSave.instance.charLevel[charID]);
            GameSave.instance.charLevel[charID]++;
            saveRecord();
        }
    }
    private void showRunningText(string txt, int x, int y)
    {
        runningTextStr = txt;
        runningTextX = x;
        runningTextY = y;
        runningTextFrame = Common.FrameCount();
    }
    /// <summary>
    /// Level 1 needs 400 XP; every later level needs 200 per level, so level 3 needs 600.
    /// </summary>
    public static int getMaxXP(int lv)
    {
        int val = lv * 200;
        if (lv == 1)
        {
            val = 400;
        }
        return val;
    }

    public static int getMaxCharXP(int lv)
    {
        int val = lv * 50;
        return val;
    }

    /// <summary>
    /// In multiplayer each player in the Photon list adds maxLives; for example 3 players with
    /// maxLives 5 give 15.
    /// </summary>
    int getMaxLives()
    {
        if (!isMulti)
        {
            return maxLives;
        }
        else
        {
            int val = 0;
            //count life for each char
            for (int i = 0; i < PhotonMenu.getInstance().playerList.Count; i++)
            {
                PhotonPlayer player = (PhotonPlayer)PhotonMenu.getInstance().playerList[i];
                string tempName = "p" + player.ID;
                val += maxLives;
                if (MapManager.objectMap.ContainsKey(tempName))
                {

                    GameObj obj = (GameObj)MapManager.objectMap[tempName];

                }
            }
            return val;
        }
    }
    /// <summary>
    /// In multiplayer the remaining lives are summed as maxLives minus playerDeath[i]. The death
    /// count is matched by the player's position in the list, not by its ID.
    /// </summary>
    int getLivesCount()
    {
        if (!isMulti)
        {
            return maxLives - myDeath;
        }
        else
        {
            int val = 0;
            //count life for each char
            for (int i = 0; i < PhotonMenu.getInstance().playerList.Count; i++)
            {
                PhotonPlayer player = (PhotonPlayer)PhotonMenu.getInstance().playerList[i];
                string tempName = "p" + player.ID;
                if (MapManager.objectMap.ContainsKey(tempName))
                {
                    GameObj obj = (GameObj)MapManager.objectMap[tempName];
                }
                val += maxLives - playerDeath[i];

            }
            return val;
        }
    }
    /// <summary>
    /// Only raises isNeedCompare; the merge itself waits for doCompare, which clears the flag.
    /// </summary>
    void keyValueStoreDidChangeEvent(List<object> keys)
    {
        Debug.Log("====> iCloud save changed");
        isNeedCompare = true;
    }
    /// <summary>
    /// Merges the ZPlayerPrefs store with the IZPlayerPrefs store, whose keys carry a "_" prefix.
    /// Each merged key takes the higher value, ownership gaps are charged in coins, both stores are
    /// saved, and GameSave is reloaded.
    /// </summary>
    public static void doCompare()
    {
        Debug.Log("doCompare");
        // Remembers the larger coin count before merging, so it can be restored if the merge
        // drives coins negative.
        int prevMyCoin = ZPlayerPrefs.GetInt("myCoin");
        if (IZPlayerPrefs.GetInt("_myCoin") > prevMyCoin)
        {
            prevMyCoin = IZPlayerPrefs.GetInt("_myCoin");
        }
        if (GameSave.instance.myLevel < 1)
        {
            loadRecord();
        }

        mergeHighest("beatCampaign");
        mergeHighest("myContinue");
        mergeHighest("myLevel");
        mergeHighest("isFullUnlock");
        mergeHighestFloat("myXP");

        int totalMissionCleared = 0;
        // Each of the six stage slots gives -1 + m / 3 mission credits once m reaches 6. For
        // example m = 9 gives 2, m = 7 gives 1 through integer division, and m below 6 gives 0.
        for (int i = 0; i < 6; i++)
        {
            mergeHighest("unlockedStageID" + i);
            int m = ZPlayerPrefs.GetInt("unlockedStageID" + i);
            if (m >= 6)
            {
                totalMissionCleared += -1 + (m / 3);
            }
        }
        for (int i = 0; i < MAX_OUTFIT; i++)
        {
            mergeHighest("hasOutfit" + i);
        }
        for (int i = 0; i < MAX_WEAPON_ID; i++)
        {
            mergeHighest("weaponLevel" + i);
        }
        for (int i = 0; i < MAX_CHAR_ID; i++)
        {
            mergeHighest("charLevel" + i);
            mergeHighestFloat("charXP" + i);

            Item temp = myItem = new Item(MapManager.GetInstance().charList[i].name);
            // The unlock price is stars * 100, with an extra 100 from three stars up; for example
            // 2 stars cost 200 and 3 stars cost 400.
            int moneyNeeded = temp.starCount * 100;
            if (temp.starCount >= 3)
            {
                moneyNeeded = 100 + (temp.starCount * 100);
            }
            // A character owned in only one store is copied to the other. When no mission credit
            // is left, its price is first taken from the other store's coins. Every owned
            // character uses up one credit, even when both stores already agree.
            if (ZPlayerPrefs.GetInt("charStatus" + i) == 2)
            {
                if (IZPlayerPrefs.GetInt("_charStatus" + i) != 2 && totalMissionCleared <= 0)
                {
                    IZPlayerPrefs.SetInt("_myCoin", IZPlayerPrefs.GetInt("_myCoin") - moneyNeeded);
                    Debug.Log(" ==== FIX MERGE ==== ");
                }
                totalMissionCleared--;
                IZPlayerPrefs.SetInt("_charStatus" + i, ZPlayerPrefs.GetInt("charStatus" + i));
            }
            if (IZPlayerPrefs.GetInt("_charStatus" + i) == 2)
            {
                if (ZPlayerPrefs.GetInt("charStatus" + i) != 2 && totalMissionCleared <= 0)
                {
                    ZPlayerPrefs.SetInt("myCoin", ZPlayerPrefs.GetInt("myCoin") - moneyNeeded);
                    Debug.Log(" ==== FIX MERGE ==== ");
                }
                totalMissionCleared--;
                ZPlayerPrefs.SetInt("charStatus" + i, IZPlayerPrefs.GetInt("_charStatus" + i));
            }
        }
        // Coins are merged only after the ownership charges, so the higher balance wins after both
        // stores have paid.
        mergeHighest("myCoin");
        // If the merged balance is negative, both stores are reset to the larger balance recorded
        // before the merge.
        if (ZPlayerPrefs.GetInt("myCoin") < 0)
        {
            ZPlayerPrefs.SetInt("myCoin", prevMyCoin);
            IZPlayerPrefs.SetInt("_myCoin", prevMyCoin);
        }
        ZPlayerPrefs.Save();
        IZPlayerPrefs.Save();
        isNeedCompare = false;
        // Reloads after both saves so that GameSave reflects the merged values.
        loadRecord();
    }

    /// <summary>
    /// When the stores are equal, or the prefixed store is higher, its value is copied back into
    /// ZPlayerPrefs; otherwise the ZPlayerPrefs value overwrites it. Either way both stores end up
    /// holding the maximum.
    /// </summary>
    static void mergeHighest(string key)
    {
        if (ZPlayerPrefs.GetInt(key) > IZPlayerPrefs.GetInt("_" + key))
        {
            IZPlayerPrefs.SetInt("_" + key, ZPlayerPrefs.GetInt(key));
        }
        else
        {
            ZPlayerPrefs.SetInt(key, IZPlayerPrefs.GetInt("_" + key));
        }
    }

    /// <summary>
    /// Float version of mergeHighest, used for XP values; both stores end up holding the larger
    /// value.
    /// </summary>
    static void mergeHighestFloat(string key)
    {
        if (ZPlayerPrefs.GetFloat(key) > IZPlayerPrefs.GetFloat("_" + key))
        {
            IZPlayerPrefs.SetFloat("_" + key, ZPlayerPrefs.GetFloat(key));
        }
        else
        {
            ZPlayerPrefs.SetFloat(key, IZPlayerPrefs.GetFloat("_" + key));
        }
    }

}
