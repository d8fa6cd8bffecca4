/*
 * Drives menu navigation for GameUI. Keyboard arrows and Rewired controller buttons move a shared
 * static selectedButton across uGUI Selectables. focusSelectedButton enlarges whatever the
 * EventSystem has selected, and blockButtonCount debounces repeated presses. setOverlay saves the
 * previous selection and limits controller moves to the popup's children until removeOverlay
 * restores it, while two IMGUI helpers highlight the controller-selected Rect in btnList and
 * report presses or finished on-screen keyboard text. The file also holds static game state,
 * tuning ratios and per-joystick arrays, plus handlers for pause and quit, analytics events, local
 * notifications, recording, ad callbacks and rewards.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;


public partial class GameUI : MonoBehaviour {
    public static bool isCheat=true;
	public static int secretTapCount=0;
	public static int btnLayoutID=0;
	public static float btnScale=1;

	public static Dictionary<string, int> achievementTarget= new Dictionary<string, int>();
	/// <summary>
	/// Debounce counter: doKeyboardUI and isKeyboardClicked ignore input while it is above zero,
	/// and the code here sets it to 3, 30 or 60 after a press.
	/// </summary>
	public static int blockButtonCount=0;
    public static int MAX_WEAPON_ID=12;
    public static int MAX_CHAR_ID=50;
    public static int MAX_WEAPON_LV=5;
    public static int MAX_OUTFIT=18;
    public static int MAX_STAGE_ID=41;
    public static bool isSaveToServer=true;
    public static int loseCount=0;
    public static string dialogID=string.Empty;
	public static string[] controllerCharID=new string[10];
	public static int[] controllerIdleTime=new int[10];

	public static bool[] controllerJoined=new bool[10];
	/// <summary>
	/// Static initializers run in textual order, so MAX_CHAR_ID is already 50 here and this array
	/// gets 50 entries; declared above MAX_CHAR_ID it would get 0.
	/// </summary>
	public static bool[] controllerDone=new bool[MAX_CHAR_ID];
	public static ArrayList playerList=new ArrayList();

    public static float prevMapControl=0;
    public static float mapControl=0.1f;
    public static float prevXP= 0;
	public static float prevReward=0;

    /// <summary>
    /// Holds four Rewired players, while the other per-controller arrays above have 10 slots.
    /// </summary>
    public static Rewired.Player[] controllerPlayer = new Rewired.Player[4];
    public static bool isControllerControl=false;
    public static bool isKeyboardControl = false;
    public static bool isEscapeOnly = false;
	/// <summary>
	/// Returns on-screen keyboard text for the IMGUI box at position, but only on the call where
	/// the keyboard opened for that same Rect reports done; every other call returns empty. Opening
	/// needs all of these: the Rect is the controller-selected btnList entry, SELECT, A or B is
	/// pressed during Layout, nextControlName is set and no keyboard is open. btnList.IndexOf
	/// compares Rect values, so two boxes with identical rects resolve to the first index.
	/// </summary>
	private string getKeyboardText(Rect position, TouchScreenKeyboardType keyboardType)
	{
		// Guards a stale index after btnList shrinks; with 3 entries and index 3 it returns empty
		// before IndexOf is used.
		if (btnList.Count <= controllerSelectedIndex)
		{
			return string.Empty;
		}
		if (Rewired.ReInput.isReady && isControllerControl &&  btnList.IndexOf(position)==controllerSelectedIndex)
		{
			Texture tex=(Texture)Resources.Load("uiselect2", typeof(Texture));
			// Index 0 gets a wide 250x73 highlight shifted up and left, any other index a 70x70
			// square at the rect origin.
			if (controllerSelectedIndex==0)
			{
				GUI.DrawTexture(new Rect(position.x-40, position.y-21, 250, 73), tex);
			}else
			{
				GUI.DrawTexture(new Rect(position.x, position.y, 70, 70), tex);
			}
			
			// OnGUI runs several times per frame, and a button-down stays true for the whole
			// frame; polling only during Layout handles each press once.
			if (Event.current.type == EventType.Layout)
			{
				if (getButtonDownAny("SELECT") || getButtonDownAny("BtnA") || getButtonDownAny("BtnB"))
				{
					if (nextControlName!=string.Empty && isKeyboardOpened==false)
					{
						isKeyboardOpened=true;
						keyboardTextBoxPos=position;
						GUI.FocusControl(nextControlName);
						nextControlName=string.Empty;
						
						// Opens with empty text, no autocorrection and single line; the fifth
						// argument turns on secure entry only for the Default keyboard type.
						keyboard = TouchScreenKeyboard.Open("", keyboardType, false, false, keyboardType==TouchScreenKeyboardType.Default);
					}
				}
			}	
		}
		// The position check hands the text only to the box recorded at opening, and
		// isKeyboardOpened is cleared so the text is returned just once.
		if (isKeyboardOpened && position==keyboardTextBoxPos && keyboard.done)
		{
			isKeyboardOpened=false;
			return keyboard.text;
		}
		return string.Empty;
	}
	public static UnityEngine.UI.Selectable selectedButton=null;
    public static UnityEngine.UI.Selectable backSelectedButton = null;
    public static UnityEngine.UI.Selectable[] selectedBtn = new UnityEngine.UI.Selectable[MAX_CHAR_ID];
	private bool isControllerHit(Rect position)
	{
		if (btnList.Count <= controllerSelectedIndex)
		{
			return false;
		}
		if (Rewired.ReInput.isReady && isControllerControl &&  btnList.IndexOf(position)==controllerSelectedIndex)
		{	
			// Equivalent to "paused, or not in a gameplay state": during game, ready, stage clear
			// and game over, the highlight and presses work only while paused.
			if (((state==ST_GAME || state==ST_READY || state==ST_STAGECLEAR || state==ST_GAMEOVER) && isPaused)
			    	|| (!(state==ST_GAME || state==ST_READY || state==ST_STAGECLEAR || state==ST_GAMEOVER)))
			{
				Texture tex=(Texture)Resources.Load("uiselect2", typeof(Texture));
				// Highlight geometry by index: index 1 frames the rect, index 2 sits at a fixed
				// spot near the bottom-left of the screen whatever the rect, and others get a
				// 390-wide bar shifted 90 right.
				if (controllerSelectedIndex==1)
				{
					GUI.DrawTexture(new Rect(position.x, position.y-10, 200, 93), tex);
				}else if (controllerSelectedIndex==2)
				{
					GUI.DrawTexture(new Rect(120, Screen.height-110+8, 175, 60), tex);
				}else
				{
					GUI.DrawTexture(new Rect(position.x+90, position.y, 390, 32), tex);
				}
				if (Event.current.type == EventType.Layout)
				{
					if (getButtonDownAny("SELECT") || getButtonDownAny("BtnA") || getButtonDownAny("BtnB"))
					{
						return true;
					}	
				}	
			}
		}
		return false;
	}

	/// <summary>
	/// Keyboard navigation over uGUI. Arrows follow each Selectable's navigation neighbours, Space
	/// or Return clicks the selection, and Escape on an open overlay cancels it. Nothing runs while
	/// blockButtonCount is above zero.
	/// </summary>
	public static void doKeyboardUI()
	{
		if (blockButtonCount<=0)
		{
			// Kept so a move with no neighbour (null) leaves the selection in place. Several
			// arrows in one frame apply in sequence, each starting from the button the previous
			// one reached.
			Selectable tmpSelectedButton=selectedButton;
			if (selectedButton)
			{
				if (Input.GetKeyDown(KeyCode.UpArrow) )
				{
					selectedButton=selectedButton.FindSelectableOnUp();
				}
				if (Input.GetKeyDown(KeyCode.DownArrow))
				{
					selectedButton=selectedButton.FindSelectableOnDown();
				}
				if (Input.GetKeyDown(KeyCode.LeftArrow))
				{
					selectedButton=selectedButton.FindSelectableOnLeft();
				}	
				if (Input.GetKeyDown(KeyCode.RightArrow))
				{
					selectedButton=selectedButton.FindSelectableOnRight();
				}

                if (selectedButton == null)
                {
                    selectedButton = tmpSelectedButton;
                }

				if (selectedButton)
				{
                    if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return))
					{
						if (selectedButton.GetComponent<Button>())
						{
							selectedButton.GetComponent<Button>().onClick.Invoke();
						}
						// Blocks keyboard input until the counter returns to zero or below, so one
						// press cannot click twice.
						blockButtonCount=3;
					}
				}
			}


            // Sits outside the selectedButton check, so Escape works even with nothing selected.
            // It presses btnNo if the overlay has one, else btnOK.
            if (objPopupOverlay && objPopupOverlay.gameObject.GetActive() && Input.GetKeyDown(KeyCode.Escape))
            {                
                blockButtonCount = 30;

                if (objPopupOverlay.transform.Find("btnNo"))
                {
                    selectedButton =objPopupOverlay.transform.Find("btnNo").GetComponent<Selectable>();
                    if (selectedButton.GetComponent<Button>())
                    {
                        selectedButton.GetComponent<Button>().onClick.Invoke();
                    }
                }
                else if (objPopupOverlay.transform.Find("btnOK"))
                {
                    selectedButton = objPopupOverlay.transform.Find("btnOK").GetComponent<Selectable>();
                    if (selectedButton.GetComponent<Button>())
                    {
                        selectedButton.GetComponent<Button>().onClick.Invoke();
                    }
                }   
            }
		}
	}
	

	/// <summary>
	/// The object currently shown enlarged; lastSelectedButtonScale keeps its original scale for
	/// restoring when focus moves.
	/// </summary>
	public static GameObject lastSelectedButton=null;
	private static bool hadPopedInCurrentState=false;
	/// <summary>
	/// Acts only under controller or keyboard control, with a selection and with neither
	/// isBlockFocusButton nor isEscapeOnly set. It selects selectedButton in the EventSystem and
	/// draws the focused object 0.1 larger in x and y than its stored scale.
	/// </summary>
	public static void focusSelectedButton()
	{
        if ((isControllerControl && selectedButton && !isBlockFocusButton && !isEscapeOnly) || (isKeyboardControl && selectedButton && !isBlockFocusButton && !isEscapeOnly))
        {
			selectedButton.Select();

			// When focus lands on a vertical scrollbar, it moves sideways to the neighbour chosen
			// by the previous object's name: left after btnChina, btnName or btnNewGame, right
			// otherwise. This path reads lastSelectedButton.name, so a previous selection must
			// exist.
			if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject && UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name=="Scrollbar Vertical")
			{
				if (lastSelectedButton.name=="btnBack")
				{
					selectedButton=selectedButton.FindSelectableOnRight();
				}else if (lastSelectedButton.name=="btnChina")
				{
					selectedButton=selectedButton.FindSelectableOnLeft();
				}else if (lastSelectedButton.name=="btnName")
				{
					selectedButton=selectedButton.FindSelectableOnLeft();
				}else if (lastSelectedButton.name=="btnNewGame")
				{
					selectedButton=selectedButton.FindSelectableOnLeft();
				}else
				{
					selectedButton=selectedButton.FindSelectableOnRight();
				}
				
				selectedButton.Select();
			}

			// Scale is captured only when focus changes, so the +0.1 never compounds. Example: a
			// button at (1,1,1) is stored, shown at (1.1,1.1,1), then set back to (1,1,1) when
			// focus leaves.
			if (!lastSelectedButton || lastSelectedButton!=UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject)
			{
				if (lastSelectedButton)
				{
					lastSelectedButton.transform.localScale=lastSelectedButtonScale;
				}
				lastSelectedButton=UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
				lastSelectedButtonScale=lastSelectedButton.transform.localScale;
			}

			if (lastSelectedButton)
			{
				lastSelectedButton.transform.localScale=lastSelectedButtonScale+new Vector3(0.1f,0.1f,0);
			}
		}
	}

	/// <summary>
	/// Shows obj as the active popup, saves the current selection in backSelectedButton and selects
	/// the child named btnName, then calls doDisableABXY. A second call before removeOverlay
	/// replaces backSelectedButton with the first popup's button.
	/// </summary>
	public static void setOverlay(GameObject obj, string btnName)
	{
        Debug.Log("setOverlay");
		objPopupOverlay=obj;
		objPopupOverlay.SetActive(true);

		backSelectedButton = selectedButton;
		selectedButton=objPopupOverlay.transform.Find(btnName).GetComponent<Selectable>();
		if (selectedButton)
		{
			focusSelectedButton();
		}
        
		doDisableABXY();
	}

	/// <summary>
	/// Hides the overlay and the UI's "popup" child, then restores and refocuses the selection
	/// saved by setOverlay. Clearing objPopupOverlay lifts the overlay-only limit on controller
	/// moves in doControllerUI.
	/// </summary>
	public static void removeOverlay()
	{
		if (objPopupOverlay)
		{			
			objPopupOverlay.SetActive(false);
		}
		if (objUI && objUI.transform.Find("popup"))
		{			
			objUI.transform.Find("popup").gameObject.SetActive(false);
		}

        selectedButton = backSelectedButton;
		focusSelectedButton();

		objPopupOverlay=null;
	}

	/// <summary>
	/// Controller navigation, active once stateFrame exceeds 20 with Rewired ready, controller
	/// control on and a selection. Directions are checked up, down, right, left, so when several
	/// are pressed in one frame the later check wins.
	/// </summary>
	public static void doControllerUI()
	{
		if (stateFrame>20 && Rewired.ReInput.isReady && isControllerControl && selectedButton)
		{
			Selectable nextButton=null;
			if (getButtonDownAny("UP"))
			{
				nextButton=selectedButton.FindSelectableOnUp();
			}
			if (getButtonDownAny("DOWN"))
			{
				nextButton=selectedButton.FindSelectableOnDown();
			}
			if (getButtonDownAny("RIGHT"))
			{
				nextButton=selectedButton.FindSelectableOnRight();
			}
			if (getButtonDownAny("LEFT"))
			{
				nextButton=selectedButton.FindSelectableOnLeft();
			}

			// A move is accepted with no overlay open, or when the target is inside the overlay,
			// which keeps focus from escaping a popup.
			if (nextButton)
			{
				if (!objPopupOverlay)
				{
					selectedButton=nextButton;
				}else if (nextButton.transform.IsChildOf(objPopupOverlay.transform))
				{
					selectedButton=nextButton;
				}
			}

			if (selectedButton)
			{
				focusSelectedButton();
			}

			// A or SELECT clicks the selection and sets a 60 block. This method does not check
			// blockButtonCount itself.
			if (getButtonDownAny("BtnA") || getButtonDownAny("SELECT"))
			{
				if (selectedButton.GetComponent<Button>())
				{
					selectedButton.GetComponent<Button>().onClick.Invoke();
				}
				blockButtonCount=60;
			}

			// On tvOS, B also confirms.
			if (isTvOS && getButtonDownAny("BtnB"))
			{
				if (selectedButton.GetComponent<Button>())
				{
					selectedButton.GetComponent<Button>().onClick.Invoke();
				}
				blockButtonCount=60;
			}
		}
	}
    /// <summary>
    /// Declared before the arrays sized from it; static initializers run in textual order, so they
    /// get 10 slots.
    /// </summary>
    public static int MAX_JOY=10;
    public static int[] releaseChargeFrame=new int[MAX_JOY];
	public static bool isTouchA=false;
	public static bool isTouchB=false;
	public static bool isTouchX=false;
	public static bool isTouchY=false;
    public static int freezePlayerFrame=0;
    public static int freezeAIFrame=0;
    public static bool isTvOS = false;
    public static string[] controllers=new string[0];
    public static int controllerSelectedIndex=0;
	/// <summary>
	/// Current screen id, compared against the ST_ values; both state and prevState start at 7, the
	/// value of ST_TITLE.
	/// </summary>
	public static int state=7;
	public static int prevState=7;
    public static int ST_LOBBY=1;
    public static int ST_GAME=3;
    public static int ST_GAMEOVER=4;
    public static int ST_READY=5;
    public static int ST_STAGECLEAR=6;
    public static int ST_TITLE=7;
    public static int ST_SELECT=8;
    public static int ST_WORLDMAP=9;
    public static int ST_WORLDMAPOVERLAY=10;
    public static int ST_LEAVELOBBY=17;
    public static int ST_LEAVEGAMEMULTI=18;
    public static int ST_DISCONNECTLOBBY=19;
    public static int ST_DISCONNECT=20;
    public static int ST_HEARTPANEL=21;
    public static int ST_SETTINGS=22;
    public static int ST_HELP=23;
    public static int ST_WEAPONS=24;
    public static int ST_OUTFITS=25;
    public static int ST_BUYCHAR=26;
    public static int ST_OPTIONS=27;
    public static int ST_TRAINING=28;
    public static int ST_LOGIN=29;
    public static int ST_RESULT=30;
    public static int ST_MULTI=31;
    public static int ST_DRAFT=32;
    public static int ST_STORE=33;
    public static int ST_STORY0=100;

	public static float aiThinkRatio=1;
    public static float aiHPRatio=1;
    public static float aiWalkRatio=0.3f;
	public static float aiStunRatio=1;
	public static float bossStunRatio=1;
	public static float aiBaseDamageRatio=1;
    /// <summary>
    /// Copied once at static initialization, giving 1; later changes to aiBaseDamageRatio do not
    /// flow into it.
    /// </summary>
    public static float aiDamageRatio=aiBaseDamageRatio;
    public static float bossHPRatio=1;
    public static float midBossHPRatio=0.6f;
    public static float aiJumpSpeedRatio=1;

    public static int myWeaponType=0;
    public static int myWeaponLV=0;
    public static float myDamage=0;
    public static int myDeath=0;
    public static int[] playerDeath=new int[10];
    public static int[] playerDamage=new int[10];
	public static float[] joyStartX=new float[MAX_JOY];
    public static float[] joyStartY=new float[MAX_JOY];
    public static float[] joyX=new float[MAX_JOY];
    public static float[] joyY=new float[MAX_JOY];
    public static float[] joyAngle=new float[MAX_JOY];
    public static float[] joyDist=new float[MAX_JOY];
    public static int[] joyPress=new int[MAX_JOY];
    public static int[] joyRelease=new int[MAX_JOY];
    public static int[] touchID= new int[MAX_JOY];
    public static float joySize=110;
    public static int maxLevel=17;
    public static int maxLives=9;
    public static float opacityWhite=0;
    public static float targetOpacityWhite=0;
    public static string msgBoxStatus=string.Empty;
    public static int playerDieFrame=0;
    public static int[] teamOutfit=new int[2];
    private static int ffaMapID=10;
    private static int nextMapID=4;
    public static int[] chargeFrame=new int[MAX_JOY];
    public static string[] rareList=new string[47];
    public static ArrayList bossList=new ArrayList();
    public static ArrayList midBossList=new ArrayList();

    public static GUIStyle centerStyle=new GUIStyle();
    public static GUIStyle myStyle=new GUIStyle();
    public static GUIStyle bigStyle=new GUIStyle();
    public static GUIStyle XLStyle=new GUIStyle();
    public static GUIStyle mediumStyle=new GUIStyle();
    public static GUIStyle smallStyle=new GUIStyle();

    /// <summary>
    /// Shows the loading panel only on the title screen; hideLoadingGamedata works in any state.
    /// </summary>
    public static void showLoadingGamedata()
    {
        Debug.Log("showLoadingGamedata");
        if (state==ST_TITLE && objUI && objUI.transform.Find("loadingGamedata"))
        {
            objUI.transform.Find("loadingGamedata").gameObject.SetActive(true);
        }
    }

    public static void hideLoadingGamedata()
    {
        if (objUI && objUI.transform.Find("loadingGamedata")!=null)
        {
            objUI.transform.Find("loadingGamedata").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Adds AppVer to the caller's dictionary before sending; Dictionary.Add throws if the key is
    /// already present, so reusing one dictionary for two calls fails.
    /// </summary>
    public static void CustomLog(string str, Dictionary<string, object> dic)
    {        
        dic.Add("AppVer", UnityEngine.Application.version);
        
        UnityEngine.Analytics.Analytics.CustomEvent(str, dic);
    }
    public static void CustomLog(string str)
    {
        UnityEngine.Analytics.Analytics.CustomEvent(str, new Dictionary<string, object>
        {
            { "AppVer", UnityEngine.Application.version }
        });
    }
	/// <summary>
	/// Schedules a ready notification for each character whose status is not 2 and whose cooldown,
	/// stored in ZPlayerPrefs under "cooldown_" plus the name, is still running with a wait of at
	/// least 300 s. Example: wait 600 s, elapsed 200 s gives a notice in 400 s. Substring(4) drops
	/// the first four characters of the name. Ten daily reminders follow.
	/// </summary>
	private static void ScheduleNotification()
	{	
		for (int i=0;i<MAX_CHAR_ID;i++)
		{
			if (GameSave.instance.charStatus[i]!=2)
			{
				string charName=MapManager.GetInstance().charList[i].name;
				
				double prevTime=ZPlayerPrefs.GetDouble("cooldown_"+charName);
				double elapseTime=Common.getTimeSec()-prevTime;
				
				// Does not depend on i, so every character uses the same wait.
				int waitTime=getWaitTime();
				
				if (elapseTime<waitTime && waitTime>=60*5)
				{
					Common.ScheduleNotification(waitTime-(int)elapseTime, charName.Substring(4).ToUpper()+" "+I2.Loc.ScriptLocalization.Get("IS READY"));
				}
			}
		}
		
		int secPerDay=60*60*24;
		for (int i=1;i<=10;i++)
		{
			// Time.time is seconds since startup, so with 3600 s elapsed the first reminder comes
			// in 86400-3600 = 82800 s.
			Common.ScheduleNotification((int)(secPerDay*i-Time.time), I2.Loc.ScriptLocalization.Get("SMASH CLUB NEEDS YOU TO DEFEAT SHMEENIS"));
		}
	}

	/// <summary>
	/// Multiplayer disconnects from Photon on both pause and resume. Pausing during gameplay
	/// presses the in-game pause button, logs a Session event, resets the counters and reschedules
	/// notifications. Resuming cancels every pending notification.
	/// </summary>
	void OnApplicationPause(bool pauseStatus) 
    {		
        if (isMulti)
        {
            PhotonMenu.getInstance().Disconnect();
        }

        if (state==ST_GAME && pauseStatus
            	&& GameObject.Find("btnPause")
            	&& GameObject.Find("btnPause").GetComponent<Button>())
        {
            GameObject.Find("btnPause").GetComponent<Button>().onClick.Invoke();
            blockButtonCount=60;
        }
		
        if (pauseStatus)
        {            
            // Counts 3600 frames as a minute, with integer division; 5000 frames logs 1.
            int mins=durationFrames/(60*60);
            CustomLog("Session",
                new Dictionary<string, object>
                            {
                            { "duration_mins", mins },
                            { "winCount", winCount },
                            { "loseCount", loseCount },
                            { "state", state },
                            { "msgBoxStatus", msgBoxStatus }
            });   
                                
            winCount=0;
            loseCount=0;
            durationFrames=0;
            Common.CancelAllNotification();
            ScheduleNotification();
        }else
        {
            Common.CancelAllNotification();
        }
	}

    /// <summary>
    /// True once for M, N, Return or Space while not blocked, then blocks for 30.
    /// </summary>
    private bool isKeyboardClicked()
    {
        if (blockButtonCount<=0)
        {
            if (Input.GetKeyDown(KeyCode.M) 
                        || Input.GetKeyDown(KeyCode.N)
                        || Input.GetKeyDown(KeyCode.Return)
                        || Input.GetKeyDown(KeyCode.Space)
                )
            {
                blockButtonCount=30;
                return true;
            }else
            {
                return false;
            }
        }else
        {
            return false;
        }
    }

    /// <summary>
    /// Counts charStatus entries equal to 2 across indices 0 to MAX_CHAR_ID-1; promoteIAP compares
    /// this count.
    /// </summary>
    public static int getCharCount()
    {
        int count=0;
        for (int i=0;i<MAX_CHAR_ID;i++)
        {
            if (GameSave.instance.charStatus[i]==2)
            {
                count+=1;
            }
        }
        return count;
    }

    private void startEveryPlayRecording()
    {
        // Auto-recording is limited to supported devices, single-player and shoudAutoRecord;
        // stopping checks IsRecording first.
        if (Everyplay.IsSupported() && !isMulti && uiEveryPlay.shoudAutoRecord)
        {
            if (uiEveryPlay.GetInstance())
            {
              uiEveryPlay.GetInstance().StartRecording();
            }
        }
    }


    private void stopEveryPlayRecording()
    {        
        if (Everyplay.IsSupported() && !isMulti && uiEveryPlay.shoudAutoRecord)
        {
            if (uiEveryPlay.GetInstance())
            {
                if (uiEveryPlay.GetInstance().IsRecording())
                {
                    uiEveryPlay.GetInstance().StopRecording();
                }
            }
        }
    }

    public void OnReadyForRecording(bool enabled) {             
        if(enabled)
        {   
            uiEveryPlay.SetUpRecording();
        }
     }
    void initEveryPlay()
    {
        // Subscribes the ready callback, then replaces the uiEveryPlayObj field with an
        // instantiated copy when recording is supported.
        Everyplay.ReadyForRecording += OnReadyForRecording;		
        uiEveryPlay.SetUpRecording();
        
        if (Everyplay.IsSupported())
        {
            uiEveryPlayObj=GameObject.Instantiate(uiEveryPlayObj);
        }
    }

    void initEveryPlayUI()
    {
        // Runs only when stateFrame is 2, once per state entry. With auto-record off, it clicks
        // btnEveryPlayon when recording is enabled and the UI is active, or btnEveryPlayoff when
        // disabled and the UI is inactive.
        if (stateFrame==2)
        {
            if (Everyplay.IsSupported() && uiEveryPlay.shoudAutoRecord==false)
            {
                if (uiEveryPlay.isEveryplayEnabled)
                {
                    if (uiEveryPlay.GetInstance() && uiEveryPlay.GetInstance().gameObject.GetActive())
                    {
					    GameObject.Find("btnEveryPlayon").GetComponent<Button>().onClick.Invoke();
                    }
                }else
                {
                    if (uiEveryPlay.GetInstance() && !uiEveryPlay.GetInstance().gameObject.GetActive())
                    {
				        GameObject.Find("btnEveryPlayoff").GetComponent<Button>().onClick.Invoke();
                    }
                }
            }
        }
    }

    void initReplayKit()
    {
    }

    void initReplayKitUI()
    {
        if (stateFrame==1)
        {   
            // GameObject.Find returns only active objects, so BtnReplayKit must be active on frame
            // 1 to be found.
            GameObject.Find("BtnReplayKit").SetActive(false);
        }
    }

    void promoteIAP()
    {
        // With MAX_CHAR_ID at 50, no promo shows once 30 or more characters have status 2.
        if (getCharCount()>=MAX_CHAR_ID-20)
        {
            return;
        }
        // If any of these eight characters has status 2, the second promo is always shown.
        if (GameSave.instance.charStatus[29]==2
            || GameSave.instance.charStatus[21]==2
            || GameSave.instance.charStatus[18]==2
            || GameSave.instance.charStatus[16]==2
            || GameSave.instance.charStatus[24]==2
            || GameSave.instance.charStatus[12]==2
            || GameSave.instance.charStatus[13]==2
            || GameSave.instance.charStatus[32]==2)
        {
            Debug.Log("already got some char in premium pack");
            uiPopupActive=GameObject.Instantiate(uiPromoteIAPObj2);
            setOverlay(uiPopupActive, "Close");
        }else
        {
            // Integer Random.Range excludes its maximum, giving 0 or 1, an even pick between the
            // two promos.
            if (UnityEngine.Random.Range(0,2)==0)
            {
                uiPopupActive=GameObject.Instantiate(uiPromoteIAPObj);
            }else
            {
                 uiPopupActive=GameObject.Instantiate(uiPromoteIAPObj2);
            }

            setOverlay(uiPopupActive, "Close");
        }
    }

    public void onAppLovinEventReceived(string ev) {
        Debug.Log(ev);
        // Branches are tried in order and only HIDDENREWARDED acts: it grants the reward through
        // finishedAds and loads the next rewarded interstitial.
        if (ev.Contains("REWARDAPPROVEDINFO")) 
        {
        }else if (ev.Contains("LOADEDREWARDED"))
        {
            
        }else if (ev.Contains("LOADREWARDEDFAILED"))
        {

        }else if (ev.Contains("HIDDENREWARDED"))
        {
            finishedAds();
            AppLovin.LoadRewardedInterstitial();
        }
        
    }

    public void AdRewordCoin()
    {
        //显示几个随机的金币数
        int random = Random.Range(50, 101);
        print("随机的金币数randrom：" + random);
        print("增加金币之前的金币：" + GameSave.instance.myCoin);
        GameSave.instance.myCoin += random;
        GameSave.instance.isAddCoin = true;
        // GetInt returns 0 for a missing key, so the first reward stores 1.
        PlayerPrefs.SetInt("CoinNum", PlayerPrefs.GetInt("CoinNum") + 1);
        updateCoinUI();
        objUI.transform.Find("AddtxtMoney").GetComponent<Text>().text = "+" + random;
        objUI.transform.Find("AddtxtMoney").gameObject.SetActive(true);
        // Invoke calls by method name, so the string must match closeText; the "+N" label hides
        // after 3 seconds.
        Invoke("closeText", 3);
        print("添加后当前的金币2：" + GameSave.instance.myCoin);
    }

    private void closeText()
    {
        objUI.transform.Find("AddtxtMoney").gameObject.SetActive(false);
    }

    public void AdRewordWin()
    {
        // Grants 100 XP and 100 coins and counts the reward in WinNum; unlike AdRewordCoin it does
        // not call updateCoinUI.
        addXP(100);
        GameSave.instance.myCoin += 100;
        PlayerPrefs.SetInt("WinNum", PlayerPrefs.GetInt("WinNum") + 1);
    }

    public void AdRewordContinue()
    {  
        // Sets msgBoxStatus, shows popupwhoops focused on btnOK, then starts the purchase of the
        // "bootclubcontinue" product and logs it.
        msgBoxStatus="continueWhoops";
        setOverlay(objOverlay.transform.Find("popupwhoops").gameObject, "btnOK");

        Purchaser.GetInstance().BuyProductID("bootclubcontinue");
        CustomLog("buyContinue");
    }

    void OnApplicationQuit()
    {
        // Stores the local date at quit as three PlayerPrefs integers.
        PlayerPrefs.SetInt("year", System.DateTime.Now.Year);
        PlayerPrefs.SetInt("month", System.DateTime.Now.Month);
        PlayerPrefs.SetInt("day", System.DateTime.Now.Day);
        Debug.Log("222");
    }
}
