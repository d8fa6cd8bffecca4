/*
 * Draws the immediate-mode GUI for the title-side screens and the in-game HUD, and fades a
 * full-screen mask each frame. Update moves opacityWhite toward targetOpacityWhite, and enterStage
 * pins both at 1. OnGUI runs on every GUI event and works as a state machine on state. It handles
 * pause-menu navigation, lobby controller indexing, the settings screen, and, during play, the
 * super-move overlay, alive counting, virtual joysticks, the boss bar, stage-clear and game-over
 * changes, floating health bars and respawn. The Lanrazo helpers add each control's rect to
 * btnList, which the next OnGUI pass uses to wrap controllerSelectedIndex.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine.UI;

public partial class GameUI : MonoBehaviour {
	void Update () {
		// The fade step is 0.8 per second of frame time, so a full change from 0 to 1 takes about
		// 1.25 seconds.
		float dist = Time.deltaTime * 0.8f;
		// The mask only steps while the gap is at least one step, so it cannot overshoot. For
		// example, opacity 0.5, target 1 and a 0.02 s frame give a step of 0.016, and the new
		// opacity is 0.516. Once the gap is smaller than one step, the mask object is switched
		// off.
		if (Mathf.Abs(opacityWhite-targetOpacityWhite) >= dist) {
			if (!uiMaskWhite.GetActive()) uiMaskWhite.SetActive(true);
			if (opacityWhite < targetOpacityWhite) opacityWhite += dist;
			if (opacityWhite > targetOpacityWhite) opacityWhite -= dist;
			imgsMaskWhite.color = new Color(0,0,0,opacityWhite);
		} else {
			if (uiMaskWhite.GetActive()) uiMaskWhite.SetActive(false);
		}
		// The image component is enabled only while opacity is at least one step, so a near-zero
		// mask draws nothing.
		if (opacityWhite <= dist && imgsMaskWhite.enabled) imgsMaskWhite.enabled = false;
		if (opacityWhite >= dist && !imgsMaskWhite.enabled) imgsMaskWhite.enabled = true;
	}
	/// <summary>
	/// Marks the game as rated and saves before opening the store page, so the flag persists even
	/// if the app loses focus.
	/// </summary>
	public static void doRate() {
		GameSave.instance.hasRated = true;
		saveRecord();
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.mooffgames.bootclub");
	}

	/// <summary>
	/// Fakes an outline by drawing the text in lineColor at offsets around r, then once more at the
	/// centre in the style's own colour. With strength 4, the side columns sit at x±4 with y
	/// offsets -4, -2, 0, 2, 4, giving 10 labels. The top and bottom rows use x offsets -3, -1, 1,
	/// 3, giving 8 labels. That makes 18 outline draws plus the centre draw.
	/// </summary>
	public static void DrawOutline(Rect r, string t, int strength, GUIStyle style, Color lineColor) {
		// The passed style is changed in place, so its original text colour must be restored
		// before the centre label is drawn and before the caller reuses the style.
		Color clearOriginal = style.normal.textColor;
		style.normal.textColor = lineColor;
		for (int i =  -strength; i <= strength; i+=2) {
			GUI.Label(new Rect(r.x - strength, r.y + i, r.width, r.height), t, style);
			GUI.Label(new Rect(r.x + strength, r.y + i, r.width, r.height), t, style);
		}
		for (int i = -strength+1; i <= strength-1; i+=2) {
			GUI.Label (new Rect (r.x + i, r.y - strength, r.width, r.height), t, style);
			GUI.Label (new Rect (r.x + i, r.y + strength, r.width, r.height), t, style);
		}
		style.normal.textColor = clearOriginal;
		GUI.Label(new Rect(r.x, r.y, r.width, r.height), t, style);
	}
	public static void DrawOutline(Rect r, string t, int strength, GUIStyle style) {
		// Uses black as the default outline colour.
		DrawOutline(r,t,strength,style,Color.black);
	}
	/// <summary>
	/// Sets both the current and target opacity to 1 so Update holds the mask fully on with no
	/// fade, then removes the background object.
	/// </summary>
	void enterStage() {
		opacityWhite = 1.0f; 
		targetOpacityWhite = 1.0f;
		Destroy(objBG);
	}
	void OnGUI () {
		// blockButtonCount counts OnGUI calls rather than frames, and OnGUI can run several times
		// per frame, so a block of 20 lasts fewer than 20 frames.
		if (blockButtonCount > 0) blockButtonCount--;
		if (isPaused) {
			if (blockButtonCount == 0) {
				if ((isControllerControl && Rewired.ReInput.isReady) || isKeyboardControl) {
					// tempBtn keeps the selection from before this input, so a change can be
					// detected and a null result can be reverted.
					Selectable tempBtn = selectedButton;
					if(!selectedButton) {
						selectedButton = GameObject.Find("btnResume").GetComponent<Button>();
					}
					// Up or left moves from any button to Resume, and from Resume to Change when
					// that button exists.
					if (getButtonDownAny("UP") || getButtonDownAny("LEFT")) {
						blockButtonCount = 20;
						if (selectedButton != GameObject.Find("btnResume").GetComponent<Button>()) {
							selectedButton = GameObject.Find("btnResume").GetComponent<Button>();
						} else if (GameObject.Find("btnChange")) {
							selectedButton = GameObject.Find("btnChange").GetComponent<Button>();
						}
					}
					// Down or right toggles between Resume and Quit.
					if (getButtonDownAny("DOWN") || getButtonDownAny("RIGHT")) {
						blockButtonCount = 20;
						if (selectedButton == GameObject.Find("btnResume").GetComponent<Button>()) {
							selectedButton = GameObject.Find("btnQuit").GetComponent<Button>();
						} else {
							selectedButton = GameObject.Find("btnResume").GetComponent<Button>();
						}
					}
					if (!selectedButton) {
						selectedButton = tempBtn;
					}
					// Select is called only when the selection changed, so the highlight moves
					// once per press.
					if (selectedButton != tempBtn) {
						selectedButton.Select();
					}
					if (getButtonDownAny("BtnA") || getButtonDownAny("SELECT")) {
						selectedButton.GetComponent<Button>().onClick.Invoke();
					}
				}
			}
			// GetKey is true for as long as Escape is held, so the 60-call block keeps one long
			// press from firing Resume repeatedly. This path is skipped while a popup overlay
			// exists.
			if (Input.GetKey(KeyCode.Escape) && (blockButtonCount <= 0) && !objPopupOverlay) { 
			 	selectedButton = GameObject.Find("btnResume").GetComponent<Button>();
				if(selectedButton) {
					selectedButton.GetComponent<Button>().onClick.Invoke();
					blockButtonCount = 60;
				}
			}
		}
		if (state == ST_LOBBY && isControllerControl == true) {
			// The index is wrapped using the button count from the previous pass. btnList is
			// cleared next and refilled by the Lanrazo draw helpers during this pass.
			if (btnList.Count <= controllerSelectedIndex) {
				controllerSelectedIndex = 0;
			}
			// A negative index wraps to the last control. For example, with 5 controls, -1 becomes
			// 4, and an index of 5 is reset to 0 by the check above.
			if (controllerSelectedIndex < 0) controllerSelectedIndex = btnList.Count - 1;

			btnList.Clear ();
			// Navigation input is read only on Layout events, not on every OnGUI event, and is
			// ignored while the on-screen keyboard is open.
			if (Event.current.type == EventType.Layout && Rewired.ReInput.isReady == true && isControllerControl == true  && isKeyboardOpened == false) {
				if (getButtonDownAny("UP")) {
					if (state != ST_GAME && state != ST_READY && state != ST_STAGECLEAR) Common.PlayForcedSound ("btnclick");
					controllerSelectedIndex--;
				}
				if (getButtonDownAny("DOWN")) {
					if (state != ST_GAME && state != ST_READY && state != ST_STAGECLEAR) Common.PlayForcedSound ("btnclick");
					controllerSelectedIndex++;
				}

				// Left and right move the index exactly as up and down do.
				if (getButtonDownAny("LEFT")) {
					if (state != ST_GAME && state != ST_READY && state != ST_STAGECLEAR) Common.PlayForcedSound ("btnclick");
					controllerSelectedIndex--;
				}
				if (getButtonDownAny("RIGHT")) {
					if (state != ST_GAME && state != ST_READY && state != ST_STAGECLEAR) Common.PlayForcedSound ("btnclick");
					controllerSelectedIndex++;
				}
			}
		}
		Texture tempTex;
		if (state == ST_SETTINGS) {
			// Textures are loaded by name on each call while the settings screen is shown.
			tempTex = Resources.Load ("settingsbg", typeof(Texture)) as Texture;
			GUI.DrawTexture (new Rect (0, 0, 960, 600), tempTex);
			tempTex = Resources.Load("btnback", typeof(Texture)) as Texture;
			if (GUI.Button(new Rect(5,5,70,70),tempTex,"")) 
			{
				Common.PlayForcedSound("btnclick");
				// The back button saves the settings before returning to the title.
				saveRecord();
				print ("saveSettings " + GameSave.instance.hasSound);
				setState(ST_TITLE);
			}
			tempTex = Resources.Load ("btnrestore", typeof(Texture)) as Texture;
			if (GUI.Button(new Rect(320,90,328,75),tempTex,"")) 
			{
			}
			tempTex = Resources.Load ("btnmoregames", typeof(Texture)) as Texture;
			if (GUI.Button(new Rect(60,430,150,160),tempTex,"")) 
			{
			}
			tempTex = Resources.Load ("btnveldazo", typeof(Texture)) as Texture;
			if (GUI.Button(new Rect(720,370,190,220),tempTex,"")) 
			{
			}
			tempTex = Resources.Load("btnsfx", typeof(Texture)) as Texture;
			// Each toggle is drawn at full alpha when on and faded when off.
			GUI.color = GameSave.instance.hasSound?alpha100:alpha30;
			if (GUI.Button(new Rect(530,220,120,120),tempTex,"")) 
			{
				GameSave.instance.hasSound = !GameSave.instance.hasSound;
			}
			tempTex = Resources.Load("btnmusic", typeof(Texture)) as Texture;
			GUI.color = GameSave.instance.hasMusic?alpha100:alpha30;
			if (GUI.Button(new Rect(690,220,120,120),tempTex,"")) 
			{
				GameSave.instance.hasMusic = !GameSave.instance.hasMusic;
			}
			GUI.color = alpha100;
			tempTex = Resources.Load ("btngraphics", typeof(Texture)) as Texture;
			// The quality marker is placed at x = 110 + level × 145, which gives 110, 255 and 400
			// for levels 0 to 2.
			GUI.DrawTexture (new Rect(110+GameSave.instance.qualityLevel*145,240,82,82),tempTex);
			// Three invisible 145-pixel-wide hit areas start at x 80. Choosing area j stores j and
			// applies quality level 6 + j, with expensive changes applied.
			for (int j = 0; j <= 2; j++) {
				if (GUI.Button (new Rect(80+j*145,210,145,150), "", GUIStyle.none)) {
					Common.PlayForcedSound ("btnclick");
					GameSave.instance.qualityLevel = j;
					QualitySettings.SetQualityLevel (6 + GameSave.instance.qualityLevel, true);
				}
			}
		}

		if (state == ST_LOBBY) {
			// The status line shows either connecting text, the localized name of the current
			// connection state followed by "...", or an empty-room hint once the lobby is joined.
			if (!PhotonNetwork.connected) {
				DrawOutline (new Rect (300, 50, 400, 40), ScriptLocalization.Get("CONNECTING LOBBY"), 4, mediumStyle);
			}
			else if (PhotonNetwork.connectionStateDetailed != ClientState.JoinedLobby) {
				DrawOutline (new Rect (300, 50, 400, 40), ScriptLocalization.Get(PhotonNetwork.connectionStateDetailed + "")+"...", 4, mediumStyle);
			}
			else if (PhotonNetwork.GetRoomList().Length == 0) {
				DrawOutline (new Rect (300, 50, 400, 40), ScriptLocalization.Get("Be the first to create a room"), 4, mediumStyle);
			}
			if (objOverlay && UICanvases.isPressOK) {
				Destroy (objOverlay);
			}

			tempTex = Resources.Load("btnback", typeof(Texture)) as Texture;
			if (GUI.Button(new Rect(5,5,70,70),tempTex,"")) 
			{
				Common.PlayForcedSound("btnclick");
				// Leaving the lobby disconnects from the network before the state returns to the
				// title.
				PhotonMenu.getInstance().Disconnect();
				setState(ST_TITLE);
			}

		}
		int aliveCount = 0;

		if ((state == ST_READY || state == ST_GAME || state == ST_GAMEOVER || state == ST_STAGECLEAR)) {
			// mapScale depends on mapID: 0.9 by default, 0.8 for map 2 and 0.6 for map 3. It
			// scales the player position into ofsX and ofsZ.
			float mapScale = 0.9f;
			if (mapID == 2) mapScale = 0.8f;
			if (mapID == 3) mapScale = 0.6f;
			// A nonzero freezeTime means the super-move overlay is playing. It dims the screen and
			// uses real time, so it keeps advancing however Time.timeScale is set.
			if (freezeTime > 0) {
				GUI.color = new Color (1f, 1f, 1f, 0.5f);
			tempTex = Resources.Load("maskblack", typeof(Texture)) as Texture;

			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),tempTex);
			GUI.color = alpha100;
				// The effect advances 20 frames per real second, and the texture index is capped
				// at 5. At 0.3 s, numSuper is 6 and the last texture is shown. At 1 s, numSuper
				// reaches 20, which ends the effect and restores the time scale.
				int numSuper = Mathf.FloorToInt((Time.realtimeSinceStartup - freezeTime) * 20);
				int frameSuper = numSuper;

						if (frameSuper > 5) frameSuper = 5;
						tempTex = Resources.Load ("fxsuper" + frameSuper, typeof(Texture)) as Texture;
						GUI.DrawTexture (new Rect (superX - 200, superY - 180, 400, 360), tempTex);
						if (numSuper >= 20) {
								freezeTime = 0;
								Time.timeScale = 1;
						}
						
			}

			if (!isMulti) {
				// In single player, map 1 counts living humans, and other maps count living
				// members of team 1.
				for (int j = 0; j < playerList.Count; j++) {
					GameObj tempObj = playerList[j] as GameObj;
					if (mapID == 1) {
						if (tempObj && tempObj.hp > 0 && tempObj.isHuman) aliveCount++;
					}
					else {
						if (tempObj && tempObj.hp > 0 && tempObj.teamID == 1) aliveCount++;
					}
				}
			}

			//check multi
			for (int i = 0; i < PhotonMenu.getInstance().playerList.Count; i++) {
				// Each network player whose object "p"+ID is in objectMap with hp above 0 adds to
				// the same aliveCount. In single player this adds to the count from the loop
				// above.
				PhotonPlayer tempPlayer = PhotonMenu.getInstance().playerList[i] as PhotonPlayer;
				string name = "p"+tempPlayer.ID;
				if (MapManager.objectMap.ContainsKey(name)) {
					GameObj tempObject = MapManager.objectMap[name] as GameObj;
					if (tempObject.hp > 0) {
						aliveCount++;
					}
				}
			}

			//draw hp
			float myX = 0;
			float myZ = 0;
			if (Player.GetMyPlayer() != null) {
				myX = Player.GetMyPlayer().transform.position.x;
				myZ = Player.GetMyPlayer().transform.position.z;
			}
			float ofsX = 150 - myX * mapScale;
			float ofsZ = 190 + myZ * mapScale;
			// The touch-button flags are cleared on every pass and set again only from this pass's
			// input.
			isTouchB = false;
			isTouchX = false;
			isTouchY = false;
			// mousePos.y is compared against Screen.height minus the button band, so isTouchY is
			// set for a press in the right-edge strip around the magic button.
			if (mousePressFrame0 == 1 && mousePos.y > Screen.height - (btnMagicPosY + btnHeight + 20)  && mousePos.y < Screen.height - (btnMagicPosY - 20) && mousePos.x > Screen.width - (btnWidth + 20)) isTouchY = true;
			// When no finger holds stick 0, every stick returns to rest, with zero distance and
			// the knob on its start point.
			if (touchID[0] > -1) {
			}
			else {
				for (int j = 0; j < MAX_JOY; j++) {
					joyDist[j] = 0;
					joyX[j] = joyStartX[j];
					joyY[j] = joyStartY[j];
				}
			}
			GUI.color = alpha100;
			bool foundLocalJoyController = false;

			for ( int i = 1; i < controllers.Length; i ++ ) {
				joyX[i] = joyStartX[i] = 200;
				joyY[i] = joyStartY[i] = Screen.height - 200;
			}

			// Without touch control, the keys place stick 0's knob 50 px from its rest point. With
			// a 600 px screen, the rest point is (200, 400), and W moves the knob to y 350. If
			// opposite keys are both held, down overrides up and right overrides left.
			if ( !isTouchControl ) { // Joypad movement
				for ( int i = 0; i < playerList.Count; i ++ ) {
					joyX[i] = joyStartX[i] = 200;
					joyY[i] = joyStartY[i] = Screen.height - 200;
				}

				joyX[0] = joyStartX[0] = 200;
				joyY[0] = joyStartY[0] = Screen.height - 200;

				if (Input.GetKey (KeyCode.UpArrow) || Input.GetKey(KeyCode.W)) {
					joyY[0] = joyStartY[0] - 50;
				}
				if (Input.GetKey (KeyCode.DownArrow) || Input.GetKey(KeyCode.S)) {
					joyY[0] = joyStartY[0] + 50;
				}
				if (Input.GetKey (KeyCode.LeftArrow) || Input.GetKey(KeyCode.A)) {
					joyX[0] = joyStartX[0] - 50;
				}
				if (Input.GetKey (KeyCode.RightArrow) || Input.GetKey(KeyCode.D)) {
					joyX[0] = joyStartX[0] + 50;
				}
				
			} //joypad movement

			//controller joystick
			if (Rewired.ReInput.isReady && isControllerControl) {
				for (int each = 0; each < controllers.Length; each ++) {
					if (controllerPlayer [each] != null) {
						float[] inputH = new float[1];
						float[] inputV = new float[1];

						inputH [0] = controllerPlayer [each].GetAxis ("Move Horizontal");
						inputV [0] = controllerPlayer [each].GetAxis ("Move Vertical");

						if (inputV [0] > 0.5f) {
							joyY [each] = joyStartY [each] - 50;
							foundLocalJoyController = true;
						}
						else if (inputV [0] < -0.5f) {
							joyY [each] = joyStartY [each] + 50;
							foundLocalJoyController = true;
						}
						if (inputH [0] < -0.5f) {
							joyX [each] = joyStartX [each] - 50;
							foundLocalJoyController = true;
						}
						else if (inputH [0] > 0.5f) {
							joyX [each] = joyStartX [each] + 50;
							foundLocalJoyController = true;
						}
					}
				}
			}

			if (!foundLocalJoyController) {
				for (int i=0; i<Input.touchCount; i++) {
					int touchForWhat = -1;
					
					Touch touch = Input.GetTouch(i);
					
					// On a new touch, a finger in the button columns at the right edge, away from
					// the top band, is recorded in touchID[2] or touchID[1]. The touch then claims
					// stick 1 if it lies in the right 40% of the screen, or stick 0 otherwise.
					// That stick is re-centred under the finger, with y flipped into GUI
					// coordinates.
					if (touch.phase == TouchPhase.Began) {
						if (touch.position.y < Screen.height - (btnHeight + 40)) {
							if (touch.position.x > Screen.width - (btnWidth*2 + 40f)) {
								if (touch.position.x < Screen.width - (btnWidth + 20)) {
									touchID[2] = touch.fingerId;
								}
							}
							if (touch.position.x > Screen.width - (btnWidth + 20)) {
								touchID[1] = touch.fingerId;
							}
						}
					
						touchForWhat = 0;
						if (touch.position.x > Screen.width*0.6f) {
							touchForWhat = 1;
						}
						joyDist[touchForWhat] = 0;
						joyX[touchForWhat] = joyStartX[touchForWhat] = touch.position.x;
						joyY[touchForWhat] = joyStartY[touchForWhat] = Screen.height - touch.position.y;
						touchID[touchForWhat] = touch.fingerId;
					}
					// If one finger matches both stick slots, slot 1 wins.
					if (touch.phase == TouchPhase.Moved) {
						if (touchID[0] == touch.fingerId) touchForWhat = 0;
						if (touchID[1] == touch.fingerId) touchForWhat = 1;
						if (touchForWhat >= 0) {
							// The finger offset is scaled by 5 and clamped to joySize - 20. With a
							// joySize of 100, a 10 px drag gives 50, and a 20 px drag is clamped
							// to 80. The knob is then placed that far along the angle.
							joyAngle[touchForWhat] = Mathf.Atan2(touch.position.x-joyStartX[touchForWhat],joyStartY[touchForWhat]-(Screen.height-touch.position.y));
							float dist = Common.getDist(touch.position.x-joyStartX[touchForWhat],(Screen.height-touch.position.y)-joyStartY[touchForWhat]);
							dist *= 5;
							if (dist > joySize - 20) dist = joySize - 20;
							joyDist[touchForWhat] = dist;
							joyX[touchForWhat] = joyStartX[touchForWhat] + Mathf.Sin(joyAngle[touchForWhat])*dist;
							joyY[touchForWhat] = joyStartY[touchForWhat] + Mathf.Cos(joyAngle[touchForWhat])*-dist;
						}
					}
					if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
						if (touchID[0] == touch.fingerId) touchForWhat = 0;
						if (touchID[1] == touch.fingerId) touchForWhat = 1;
						
						// Releasing a finger frees its button slot and stick slot. The stick is
						// parked at joySize + 10 across and 110% of the screen height minus
						// joySize + 10 down.
						if (touchID[2] == touch.fingerId) touchID[2] = -1;
						
						if (touchForWhat >= 0) {
							touchID[touchForWhat] = -1;
							
							joyX[touchForWhat] = joyStartX[touchForWhat] = joySize + 10f;
							joyY[touchForWhat] = joyStartY[touchForWhat] = Screen.height * 1.1f - (joySize + 10f);
						}
					}
				}
			} //joysticks=================================================================================================

			for ( int i = 0; i < MAX_JOY; i ++ ) {
				// The angle and distance of every stick are recomputed from the knob offset, so
				// keyboard and controller input feed the same values as touch. A knob to the right
				// gives an angle of π/2, and a knob above gives 0.
				joyAngle[i] = Mathf.Atan2(joyX[i]-joyStartX[i],joyStartY[i]-joyY[i]);
				joyDist[i] = Common.getDist(joyX[i]-joyStartX[i],joyStartY[i]-joyY[i]);
			}
			
			// Only stick 0 is drawn, and only while a finger holds it, as a faint base with a
			// smaller knob.
			if (touchID[0] > -1) {
				for (int each = 0; each < 1; each ++) {
					GUI.color = alpha10;
					tempTex = Resources.Load ("ball", typeof(Texture)) as Texture;
					GUI.DrawTexture (new Rect (joyStartX [each] - joySize, joyStartY [each] - joySize, joySize * 2, joySize * 2), tempTex);
					GUI.color = alpha20;
					GUI.DrawTexture (new Rect (joyX [each] - (joySize * 0.4f), joyY [each] - (joySize * 0.4f), joySize * 0.8f, joySize * 0.8f), tempTex);
				}
			}
			GUI.color = alpha100;
			// The boss bar appears after a 300-frame grace period. Boss HP at or below 0 switches
			// to stage clear and broadcasts it. The caption comes from the boss name on map 1, the
			// wave counter in rumble mode, or the mission name otherwise.
			if (bossList.Count > 0 && state != ST_STAGECLEAR && stateFrame > 300) {
				if (getBossHP () <= 0) {
					setState (ST_STAGECLEAR);
					Common.GetInstance ().sendStageClear ();
				}
				setActive (objUI.transform.Find ("uibossbar").gameObject, true);
				if (mapID == 1) {
					objUI.transform.Find ("uibossbar/txtname").GetComponent<Text> ().text = bossName;
				} else if (isRumble) {
					objUI.transform.Find ("uibossbar/txtname").GetComponent<Text> ().text = ScriptLocalization.Get ("BATTLE ROYAL") +" " +waveID+"/"+maxWaveID;
				} else {
					objUI.transform.Find ("uibossbar/txtname").GetComponent<Text> ().text = currentMission.name;
				}
				objUI.transform.Find ("uibossbar/uibossbar2").GetComponent<Image> ().fillAmount = getBossHP () / getBossMaxHP ();
			}
			// The stage is cleared when the team count drops to exactly 1 and this player's seat
			// still has members. prevTeamCount is updated on every pass so the drop is seen once.
			int teamCount = MapManager.getTeamCount();
			if (teamCount < prevTeamCount && teamCount == 1 && MapManager.getMemberCount(PhotonMenu.getInstance().mySeatID()) > 0) {
				setState(ST_STAGECLEAR);
				Common.GetInstance().sendStageClear();
				
			}
			prevTeamCount = teamCount;
			if (bossList.Count == 0) {
				//win
				if (currentRoomBound != null) {
					Bounds bounds = currentRoomBound.GetComponent<MeshRenderer>().bounds;
				}
				// Without bosses, this client's damage, rounded up, and its death count are stored
				// under its seat index.
				if (PhotonMenu.getInstance().mySeatID() >= 0) {
					playerDamage[PhotonMenu.getInstance().mySeatID()] = Mathf.CeilToInt(myDamage);
					playerDeath[PhotonMenu.getInstance().mySeatID()] = myDeath;
				}
			}
			
			foreach(DictionaryEntry item in MapManager.objectMap) {
				GameObj tempObj = item.Value as GameObj;
				Player tempPlayer = null;
				if (tempObj) {
					tempPlayer = tempObj.GetComponent<Player>();
				}
				if (tempPlayer && tempPlayer.maxHP > 0) {
					int colorID = tempPlayer.colorID;
					// A negative colour ID falls back to palette index 9.
					if (colorID < 0) colorID = 9;
					
					// The bar anchor is 2.5 units above the player along its up axis. It is
					// converted to GUI coordinates by flipping y, and shifted 50 px left to centre
					// the 100 px bar.
					Vector3 pos = Camera.main.WorldToScreenPoint(tempPlayer.transform.position + tempPlayer.transform.up*2.5f);
					pos.y = Screen.height - pos.y - 10f;
					pos.x -= 50f;
					// Bars show for team IDs below 20, or for anyone hurt within the last 300
					// frames. They are hidden while paused, during the freeze period, while large
					// text shows, or while the mask opacity is above 0.1.
					bool isShow = tempPlayer.teamID < 20;
					if (tempPlayer.hurtFrame + 300 > Common.FrameCount()) isShow = true;
					if (!isPaused && isShow && Common.FrameCount() > freezePlayerFrame && !objLargeText && opacityWhite <= 0.1f) {
						tempTex = Resources.Load ("uiplayerbar1", typeof(Texture)) as Texture;
						GUI.DrawTexture (new Rect( pos.x,pos.y, 100, 12), tempTex);
						// Negative HP is clamped to 0 on the player itself. The fill is hp/maxHP ×
						// 96, so 30 of 60 HP gives 48 px.
						if (tempPlayer.hp < 0) tempPlayer.hp = 0;
						if (tempPlayer.hp > 0)
							DrawQuad (new Rect( pos.x + 2,pos.y + 2, (tempPlayer.hp/tempPlayer.maxHP)* 96, 8), colors[colorID]);
						// A super charge bar, drawn in cyan from chargeRatioY, takes priority over
						// a combo bar, drawn in yellow from chargeRatioX.
						if (tempPlayer.isHuman && tempPlayer.item.hasSuper) {
							DrawQuad (new Rect( pos.x, pos.y + 12, 84, 7), Color.black);
							DrawQuad (new Rect( pos.x + 2, pos.y + 14, tempPlayer.chargeRatioY * 80, 3), Color.cyan);
						} else if (tempPlayer.isHuman && tempPlayer.item.hasCombo) {
							DrawQuad (new Rect( pos.x, pos.y + 12, 84, 7), Color.black);
							DrawQuad (new Rect( pos.x + 2, pos.y + 14, tempPlayer.chargeRatioX * 80, 3), Color.yellow);
						}
						if (tempPlayer.isHuman && !isPaused) {
							tempTex = Resources.Load ("arrow"+tempPlayer.colorID, typeof(Texture)) as Texture;
							GUI.DrawTexture (new Rect(pos.x+30,pos.y-20,40,20), tempTex);
						}

					}
				}
			}
		}
		//================================================================================================================ ST_GAME
		//================================================================================================================ ST_GAME
		//mini ui
		if (state == ST_GAME) {
			// The names are drawn only on Repaint. Each is 20 px below the last, starting at y 80,
			// and coloured by its list index.
			if ((Event.current.type == EventType.Repaint))
			{
				int yInc = 80;
				for (int i = 0; i < PhotonMenu.getInstance().playerList.Count; i++) {
					PhotonPlayer tempPlayer = PhotonMenu.getInstance().playerList[i] as PhotonPlayer;
					
					smallStyle.normal.textColor = colors[i];
					int tempDamage = playerDamage[i];
					int tempDeath = playerDeath[i];
					string name = "p" + tempPlayer.ID;
					GameObj tempObject = (GameObj)MapManager.objectMap[name];
					string text = "" +tempPlayer.name + "";
					DrawOutline(new Rect(20, yInc, 200, 20), "" +text, 1, smallStyle);
					yInc += 20;
				}
			}
			if (!Player.GetMyPlayer() && isMulti) {
				// A dead multiplayer player waits 900 frames, and the display shows the remaining
				// frames divided by 60. A delay of 300 leaves 600, which shows 10. At 0, the
				// player respawns with 180 frames of invulnerability on the first controller, and
				// the spawn is broadcast.
				int delay = Common.FrameCount() - playerDieFrame;
				int rDelay = 900 - delay;
				if (rDelay < 0) rDelay = 0;
				int rInt = rDelay / 60;

				DrawOutline(new Rect(Screen.width*0.5f-100, Screen.height*0.5f-10, 200, 20), "倒计时 "+ rInt, 3, bigStyle);
				if (rInt <= 0) {
					GameObj tempObj = MapManager.GetInstance().spawnPlayer(Common.getMyPlayerID(), PhotonNetwork.playerName, mySkinID);
					tempObj.invFrame = Common.FrameCount() + 180;
					tempObj.controllerID = getFirstControllerID();
					Common.GetInstance().sendSpawnPlayer(Common.getMyPlayerID(), PhotonNetwork.playerName);
				}
			}

			// After the 300-frame grace period, if nobody is alive, only the master client or a
			// single-player game declares game over and broadcasts it.
			if (stateFrame > 300 && state != ST_STAGECLEAR) {
			if (aliveCount <= 0)	{
					if (PhotonNetwork.player.isMasterClient || !isMulti) {
						setState(ST_GAMEOVER);
						Common.GetInstance().sendGameOver();
					}
				}
			}
		}
	}
	/// <summary>
	/// Only a positive count adds continues, saves, restores the normal time scale and returns to
	/// the game-over state with the message status set. A zero or negative count only logs.
	/// </summary>
	public void buyContinue(int count) {
		Debug.Log ("buyContinue" + count);
		if (count > 0) { 
			GameSave.instance.myContinue += count;
			saveRecord ();
			Time.timeScale = 1;
			msgBoxStatus = "continueWhoopsCancel";
			setState (ST_GAMEOVER);
		}
	}
	public void buyPlayer(string name) {
		CustomLog ("buyPlayer", new Dictionary<string, object> {
			{"getCharCount",getCharCount ()},
			{"name",name},
		});
		// The "2" variants resolve to their base character. Only the first charList entry with a
		// matching name is unlocked, with status 2 and level 1, and then saved.
		if (name == "chareagle2") name = "chareagle";
		if (name == "charlouise2") name = "charlouise";
		for (int i = 0; i < MapManager.GetInstance().charList.Length; i++) {
			GameObject tempObj = MapManager.GetInstance().charList[i];
			if (tempObj && tempObj.name == name) {
				GameSave.instance.charStatus[i] = 2;
				GameSave.instance.charLevel[i] = 1;
				saveRecord();
				break;
			}
		}

		// The button is looked up by the name without its first four characters and clicked, so
		// the purchase also selects it in the UI.
		GameObject tempBtn = GameObject.Find(name.Substring(4));
		if (tempBtn) {
			tempBtn.GetComponent<Button>().onClick.Invoke();
		}

		if (state == ST_SELECT) {
			setState(ST_BUYCHAR);
		}
	}

	public string LanrazoTextField(Rect position, string text, GUIStyle style)
	{
		// Each Lanrazo control records its rect so controller navigation can count and target it
		// on the next pass.
		btnList.Add(position);
		string returnValue = getKeyboardText(position, TouchScreenKeyboardType.EmailAddress);
		// Text from the on-screen keyboard replaces the field value only when it is non-empty.
		if (returnValue != string.Empty)
		{
			text = returnValue;
		}
		return GUI.TextField(position, text, style);
	}

	public string LanrazoPasswordField(Rect position, string password, char maskChar, GUIStyle style)
	{
		btnList.Add(position);
		// The password field reads the on-screen keyboard in the same way but uses the default
		// keyboard type.
		string returnValue = getKeyboardText(position, TouchScreenKeyboardType.Default);
		if (returnValue != string.Empty)
		{
			password = returnValue;
		}
		return GUI.PasswordField(position, password, maskChar, style);
	}

	public bool LanrazoButton(Rect position, Texture texture, string text)
	{
		btnList.Add(position);
		// The button reports a press from either a pointer click or a controller hit on its rect.
		return GUI.Button(position, texture, text) || isControllerHit(position);
	}

	public bool LanrazoButton(Rect position, string text, GUIStyle style)
	{
		btnList.Add(position);
		return GUI.Button(position, text, style) || isControllerHit(position);
	}
}
