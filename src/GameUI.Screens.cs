/*
 * Runs the game's front-end and match flow as a frame-stepped state machine in Unity's fixed
 * update. Each step first refreshes the input-mode flags, frame counters and controller idle
 * deadlines. Then exactly one branch of the `state` chain runs: connection-loss dialogs, story and
 * comic cutscenes, title, store, draft, result, options, outfits, weapons, world map, character
 * select, versus menus, lobby, game over and stage clear. Each branch builds its UI when
 * `stateFrame` is 1 and later keys timing off that counter. Button handlers outside this method
 * write `msgBoxStatus` strings or `UICanvases.isPressOK`, and these branches advance the resulting
 * popup flows. The shared in-game block and a `doDisableABXY` call run after the chain.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;
using Rewired;

public partial class GameUI: MonoBehaviour
{
	/// <summary>
	/// Every timing in this method counts fixed steps, not rendered frames. This covers the
	/// `stateFrame` thresholds, `blockButtonCount` and the `Common.FrameCount()` deadlines. Several
	/// branches `return` early, which also skips the shared in-game block and the final
	/// `doDisableABXY` call for that step.
	/// </summary>
	public void FixedUpdate ()
	{
		// Pressing any of these navigation or action keys switches the UI into keyboard mode.
		// Later branches test `isKeyboardControl` to move focus and accept `isKeyboardClicked`
		// presses. The same press clears the escape-only flag.
		if (Input.GetKeyDown (KeyCode.N) ||
			Input.GetKeyDown (KeyCode.Space) ||
			Input.GetKeyDown (KeyCode.A) ||
			Input.GetKeyDown (KeyCode.M) ||
			Input.GetKeyDown (KeyCode.B) ||
			Input.GetKeyDown (KeyCode.X) ||
			Input.GetKeyDown (KeyCode.Y) ||
			Input.GetKeyDown (KeyCode.Return) ||
			Input.GetKeyDown (KeyCode.UpArrow) ||
			Input.GetKeyDown (KeyCode.DownArrow) ||
			Input.GetKeyDown (KeyCode.LeftArrow) ||
			Input.GetKeyDown (KeyCode.RightArrow)
		) {
			isKeyboardControl = true;
			isEscapeOnly = false;
		}
		// Escape on its own sets `isEscapeOnly` only while keyboard mode has not yet been entered.
		// Once any key from the list above is pressed, Escape no longer sets it.
		if (Input.GetKeyDown (KeyCode.Escape) && isKeyboardControl == false) {
			isEscapeOnly = true;
		}
		// `durationFrames` only grows. `stateFrame` is the clock every branch reads, and several
		// branches set it back to 1 to restart their own timing.
		durationFrames ++;
		stateFrame ++;
		mousePos = Input.mousePosition;
		// `mouseMoveFrame` stores the global frame of the last step in which the pointer moved at
		// all, since any nonzero distance counts.
		if (Common.getDist3 (mousePos - mousePosOld) > 0) {
			mouseMoveFrame = Common.FrameCount ();
		}
		// Touch mode is recomputed every step from the platform, so it is true only on Android and
		// iOS players.
		isTouchControl = Application.platform == RuntimePlatform.Android || Application.platform ==  RuntimePlatform.IPhonePlayer;
		mousePosOld = mousePos;
		// Releasing any button on a controller pushes that controller's idle deadline 1800 steps
		// ahead. The world map drops controllers from the joined set once the frame count passes
		// this deadline.
		for (int i = 0; i < controllers.Length; i++) {
			if (controllerPlayer[i].GetAnyButtonUp ()) {
				controllerIdleTime [i] = Common.FrameCount () + 1800;
			}
		}
		// Shows the connection-lost dialog on the state's first step. It sets `blockButtonCount`
		// to 60 so the dismiss checks below stay closed until the count falls to zero.
		if (state == ST_DISCONNECTLOBBY) {
			if (stateFrame == 1) {
				showDialog ("paul", I2.Loc.ScriptLocalization.Get ("CONNECTION LOST"));
				blockButtonCount = 60;
			}
			// Escape, BACK and SELECT dismiss the dialog only after the block count runs out.
			// `UICanvases.isPressOK`, set by the dialog's own button, is honoured at once. Either
			// way the overlay is destroyed and the title screen loads.
			if ((Input.GetKey (KeyCode.Escape) && blockButtonCount <= 0) || (getButtonDownAny("BACK") && blockButtonCount <= 0) || (getButtonDownAny("SELECT") && blockButtonCount <= 0) || UICanvases .isPressOK) {
				GameObject.Destroy (objOverlay);
				setState (ST_TITLE);
			}
		}
		// Leaving a multiplayer match waits until Photon reports a disconnect and more than 30
		// steps have passed. Only then does it return to the lobby, so the lobby never starts
		// while the old connection is still up.
		if (state == ST_LEAVEGAMEMULTI) {
			if (PhotonNetwork.connected == false) {
				if (stateFrame > 30) {
					setState (ST_LOBBY);
				}
			}
		}
		// Leaves the lobby the same way. Once disconnected and past 30 steps, the lobby UI and
		// background are destroyed before the title rebuilds its own.
		if (state == ST_LEAVELOBBY) {
			print ("leaveLobby " + stateFrame);
			if (PhotonNetwork.connected == false) {
				if (stateFrame > 30) {
					GameObject.Destroy (objUI);
					GameObject.Destroy (objBG);
					setState (ST_TITLE);
					print ("back to title");
				}
			}
		}
		// Unity's overloaded bool makes a destroyed overlay read as false. The dialog is therefore
		// re-created on any step where the overlay is gone, and each re-creation restarts the
		// 60-step input block.
		if (state == ST_DISCONNECT) {
			if (objOverlay == false) {
				print ("ST_DISCONNECT");
				showDialog ("paul", I2.Loc.ScriptLocalization.Get ("CONNECTION LOST"));
				blockButtonCount = 60;
			}
			if ((Input.GetKey (KeyCode.Escape) && blockButtonCount <= 0) || (getButtonDownAny("BACK") && blockButtonCount <= 0) || (getButtonDownAny("SELECT") && blockButtonCount <= 0) || UICanvases .isPressOK) {
				GameObject.Destroy (objOverlay);
				setState (ST_TITLE);
			}
			// With no input, the screen starts fading to white at step 541 and is forced back to
			// the title after step 600.
			if (stateFrame > 540) {
				targetOpacityWhite = 1;
			}
			if (stateFrame > 600) {
				GameObject.Destroy (objOverlay);
				setState (ST_TITLE);
			}
		}
		//story
		if (state == ST_STORY0) {
			// Resets the camera to the fixed framing the comic and title screens use. This is
			// position zero, a 26-degree pitch and an 18-degree field of view.
			if (stateFrame == 1) {
				dialogID = "opening";

				MyCamera.getInstance ().transform.position = Vector3.zero;
				MyCamera.getInstance ().transform.eulerAngles = new Vector3 (26, 0, 0);
				MyCamera.getInstance ().GetComponentInChildren<Camera> ().fieldOfView = 18;
			}
			// The first opening panel plays its strip animation at quarter speed for 50 steps and
			// then freezes it. Input is accepted only after step 50, so the opening press cannot
			// skip the animation.
			if (dialogID == "opening") {
				if (stateFrame == 1) {
					GameObject.Destroy (objUI);
					objUI = Instantiate (Resources.Load ("uibootclubstrip1"), new Vector3 (-0.5f, -13.5f, 26f), Quaternion.identity) as GameObject;
					objUI.GetComponent<Animation> () ["bootclubstrip1anim"].normalizedSpeed = 0.25f;
				}
				if (stateFrame == 50) {
					objUI.GetComponent<Animation> () ["bootclubstrip1anim"].normalizedSpeed = 0;
				}
				if (stateFrame > 50) {      
					// Touch, mouse, controller A/SELECT and keyboard presses all feed the one
					// shared `UICanvases.isPressOK` flag. That flag is then checked once.
					if (Input.touchCount > 0 || Input.GetMouseButton (0)) {
						UICanvases.isPressOK = true;
					}
					if (ReInput.isReady && isControllerControl) {
						if (getButtonDownAny ("BtnA") || getButtonDownAny ("SELECT")) {
							UICanvases.isPressOK = true;
						}
					}
					if (isKeyboardControl && isKeyboardClicked ()) {
						UICanvases.isPressOK = true;
					}
					// A press advances to the next panel, resumes the animation and resets
					// `stateFrame` to 1 so the next panel's 55-step window starts fresh. The flag
					// is cleared so the same press is not read twice.
					if (UICanvases .isPressOK) {
						dialogID = "opening_2";
						objUI.GetComponent<Animation> () ["bootclubstrip1anim"].normalizedSpeed = 0.25f;
						stateFrame = 1;
						UICanvases.isPressOK = false;
					}
				}
			}
			if (dialogID == "opening_2") {
				// The second panel lets the animation run 55 steps before freezing it. Its input
				// window opens after the same count.
				if (stateFrame == 55) {
					objUI.GetComponent<Animation> () ["bootclubstrip1anim"].normalizedSpeed = 0;
				}
				if (stateFrame > 55) {
					if (Input.touchCount > 0 || Input.GetMouseButton (0)) {
						UICanvases.isPressOK = true;
					}
					if (ReInput.isReady && isControllerControl) {
						if (getButtonDownAny ("BtnA") || getButtonDownAny ("SELECT")) {
							UICanvases.isPressOK = true;
						}
					}
					if (isKeyboardControl && isKeyboardClicked ()) {
						UICanvases.isPressOK = true;
					}
					if (UICanvases .isPressOK) {
						dialogID = "opening_3";
						
						stateFrame = 1;
						objUI.GetComponent<Animation> () ["bootclubstrip1anim"].normalizedSpeed = 0.25f;
						UICanvases.isPressOK = false;
					}
				}
			}
			// The third panel has no input. After 60 more steps the overlay and strip are
			// destroyed and the story moves on to the next story state.
			if ((dialogID == "opening_3") && stateFrame > 60) {
				GameObject.Destroy (objOverlay);
				GameObject.Destroy (objUI);
				setState (ST_STORY0 + 1);
			}
		}
		//story 1
		else if (state == ST_STORY0 + 1) {
			// Returning here leaves the whole method for this step, including the in-game block
			// and `doDisableABXY`.
			if (stateFrame < 1) {
				return;
			}
			// On the first step, the letterbox fades in and the intro scene prefab replaces the
			// background. The camera moves to its raised side view, and the dialog sequence starts
			// at `intro_1`.
			if (stateFrame == 1) {
				uiLetterBox.SetActive (true);
				uiLetterBox.GetComponent<Animation> ().Play ("fadeinLetterbox");
				GameObject.Destroy (objBG);
				objBG = Instantiate (Resources.Load ("bootclubintro"), Vector3.zero, Quaternion.identity) as GameObject;
				MyCamera.getInstance ().transform.position = new Vector3 (0, 13, -18);
				MyCamera.getInstance ().transform.eulerAngles = new Vector3 (26, 0, 0);
				MyCamera.getInstance ().GetComponentInChildren<Camera> ().fieldOfView = 18;
				dialogID = "intro_1";
			}
			// These lookups run every step. The intro prefab must contain objects named
			// `charbetty`, `dog` and `charjimothy` with `Player` components, or the calls below
			// fail.
			Player charBetty = GameObject.Find ("charbetty").GetComponent<Player> ();
			Player dog = GameObject.Find ("dog").GetComponent<Player> ();
			Player charJimothy = GameObject.Find ("charjimothy").GetComponent<Player> ();
			dog.doAnim ("dogpuff", 1f);
			if (dialogID == "intro_1") {
				// The walk covers steps 30 to 100 inclusive. That is 71 steps at 0.03 units each,
				// about 2.1 units to the right, before the bend animation and the first line.
				if (stateFrame >= 30 && stateFrame <= 100) {
					charBetty.doAnim ("charbettywalk", 0.6f);
					charBetty.vel.x = 0.03f;
				}
				if (stateFrame == 100) {
					charBetty.vel.x = 0;
					charBetty.doAnim ("charbettybend");
					showDialog("betty", I2.Loc.ScriptLocalization.Get("we cant keep feeding him junk you know, we've been hiding for days without food, I’m sneaking out"));
				}
				// Unlike the comic panels, touch and mouse are not polled in this dialog. Only
				// controller and keyboard presses, or an `isPressOK` set elsewhere, can advance
				// it.
				if (ReInput.isReady && isControllerControl) {
					if (getButtonDownAny ("BtnA") || getButtonDownAny ("SELECT")) {
						UICanvases.isPressOK = true;
					}
				}
				if (isKeyboardControl && isKeyboardClicked ()) {
					UICanvases.isPressOK = true;
				}
				// The press counts only from step 100 on, once the dialog is on screen. A press
				// held over from the walk is consumed as soon as the dialog appears.
				if (UICanvases.isPressOK && stateFrame >= 100) {
					dialogID = "intro_2";
					stateFrame = 1;
					UICanvases.isPressOK = false;
				}
			}
			if (dialogID == "intro_2") {
				if (stateFrame == 1) {
					charJimothy.doAnim ("charjimothyintro1");
					showDialog ("jimothy", I2.Loc.ScriptLocalization.Get ("Bootclub has taken our neighborhood and still no word from our friends. I'm sick of hiding..."));
				}
				if (ReInput.isReady && isControllerControl) {
					if (getButtonDownAny ("BtnA") || getButtonDownAny ("SELECT")) {
						UICanvases.isPressOK = true;
					}
				}
				if (isKeyboardControl && isKeyboardClicked ()) {
					UICanvases.isPressOK = true;
				}
				// The second line needs more than 20 steps on screen before a press closes it. The
				// dialog overlay is destroyed as the walk-off begins.
				if (UICanvases.isPressOK && stateFrame > 20) {
					dialogID = "intro_3";
					stateFrame = 1;
					UICanvases.isPressOK = false;
					GameObject.Destroy (objOverlay);
				}
			}
			// The walk-off reapplies its velocity and facing every step. At step 80 the white fade
			// and letterbox fade-out start together.
			if (dialogID == "intro_3") {
				charBetty.doAnim ("charbettywalk", 0.8f);
				charBetty.transform.eulerAngles = new Vector3 (0, 5, 0);
				charBetty.vel.z = 0.07f;
				charBetty.vel.x = 0.02f;
				if (stateFrame == 80) {
					targetOpacityWhite = 1;
					uiLetterBox.GetComponent<Animation> ().Play ("fadeoutLetterbox");
				}
				// The scene ends once at least 90 steps have passed and the white fade is within
				// 0.05 of its target. A finished campaign goes to the world map with the fade
				// cleared. Otherwise play starts directly in `ST_READY` and this step returns.
				if (stateFrame >= 90 && Mathf.Abs (targetOpacityWhite - opacityWhite) <= 0.05f) {
					GameObject.Destroy (objBG);
					if (GameSave.instance.beatCampaign) {
						GameObject.Destroy (objUI);
						targetOpacityWhite = 0;
						setState (ST_WORLDMAP);
					} else {
						setState (ST_READY);
						return;
					}
				}
			}
		}
		//story 2-6
		else if (state >= ST_STORY0 + 2 && state <= ST_STORY0 + 7) {
			// `groupID` runs from 0 to 5 across the six comic states. Each panel is 12 units wide,
			// and this picks the first and last panel of the group. Group 0 covers panels 0–4 and
			// group 1 covers 4–7. Groups 2, 3 and 4 start one panel earlier than `groupID * 4`, at
			// 7, 11 and 15. Group 4 spans five panels, to 20, and group 5 replays everything from
			// 0 to 22.
			int groupID = state - (ST_STORY0 + 2);
			float storyStartID = groupID * 4;
			if (groupID >= 2) {
				storyStartID += -1;
			}
			float storyEndID = storyStartID + 4;
			if (groupID == 1) {
				storyEndID = storyStartID + 3;
			}
			if (groupID == 4) {
				storyEndID = storyStartID + 5;
			}
			if (groupID == 5) {
				storyStartID = 0;
				storyEndID = 22;
			}
			if (stateFrame == 1) {
				GameObject.Destroy (objUI);
				GameObject.Destroy (objOverlay);
				UICanvases.isPressOK = false;
				MyCamera.getInstance ().transform.position = Vector3.zero;
				MyCamera.getInstance ().transform.eulerAngles = new Vector3 (26, 0, 0);
				MyCamera.getInstance ().GetComponentInChildren<Camera> ().fieldOfView = 18;
				// The comic strip is created fresh. Its target X is the first panel's offset, for
				// example -84 for group 2's panel 7. Its current X starts 5 units to the right so
				// the strip slides into place.
				objUI = Instantiate (Resources.Load ("comic"), new Vector3 (0, -9.8f, 20), Quaternion.identity) as GameObject;
				objUI.transform.eulerAngles = new Vector3 (26, 0, 0);
				comicTargetX = storyStartID * -12;
				comicX = comicTargetX + 5;
				comicMorphRatio = 0;
				opacityWhite = targetOpacityWhite = 0;
			}
			// The exit position is the last panel's offset. Group 4 extends it by two more panels,
			// giving 20 × -12 − 24 = −264.
			float comicEndX = storyEndID * -12;
			if (groupID == 4) {
				comicEndX -= 12 * 2;
			}
			// Reaching the exit fades to white. After more than 40 steps and a settled fade, it
			// records `nextStoryPercent` as 40 + 20 × group, so group 0 gives 40 and group 5 gives
			// 140. It then saves and leaves to the draft, the multiplayer exit or the world map.
			if (comicTargetX <= comicEndX) {
				targetOpacityWhite = 1;
				if (stateFrame > 40 && Mathf.Abs (targetOpacityWhite - opacityWhite) <= 0.05f) {
					GameSave.instance.nextStoryPercent = 40 + groupID * 20;
					targetOpacityWhite = 0;
					if (hasDraft) {
						saveRecord();
						setState (ST_DRAFT);

					} else {
						saveRecord();
						if (isMulti) {
							Common.music.Stop ();
							setState (ST_LEAVEGAMEMULTI);
						} else {
							setState (ST_WORLDMAP);
						}
					}
				}
			} else {
				// Eases toward the target. The blend ratio grows by 0.005 per step until it
				// reaches about 0.2. Each step closes that fraction of the remaining gap, so a new
				// panel starts slow and then settles quickly.
				if (comicMorphRatio < 0.2f) {
					comicMorphRatio += 0.005f;
				}
				comicX += (comicTargetX - comicX) * comicMorphRatio;
				objUI.transform.position = new Vector3 (comicX, -9.8f, 20);
				if (stateFrame > 50) {
					if (Input.touchCount > 0 || Input.GetMouseButton (0)) {
						UICanvases.isPressOK = true;
					}
					if (ReInput.isReady && isControllerControl) {
						if (getButtonDownAny ("BtnA") || getButtonDownAny ("SELECT")) {
							UICanvases.isPressOK = true;
						}
					}
					if (isKeyboardControl && isKeyboardClicked ()) {
						UICanvases.isPressOK = true;
					}
					// Each press shifts the target one panel (12 units) left and restarts the ease
					// and the 50-step input delay.
					if (UICanvases.isPressOK) {
						stateFrame = 1;
						comicMorphRatio = 0;
						comicTargetX -= 12;
						// In group 4, the ending music starts once the target is within one panel
						// of the exit.
						if (groupID == 4 && comicTargetX <= comicEndX + 12) {
							Common.PlayMusic ("bgmending");
						}
						UICanvases.isPressOK = false;
					}
				}
			}
		}
		//title
		else if (state == ST_TITLE) {
			// Entering the title resets the session. It clears training and multiplayer flags,
			// disconnects Photon, and resets the continue count and checkpoint. It destroys pause,
			// background and UI objects and removes map rooms, then rebuilds the title scene and
			// reloads the save.
			if (stateFrame == 1) {
				secretTapCount = 0;
				isTraining = false;
				saveRecordID = 0;
				stopEveryPlayRecording ();
				isMulti = false;
				PhotonMenu.getInstance ().Disconnect ();
				menuSelection = 0;
				continueCount = 1;
				CameraBound.checkPointID = 0;
				GameObject.Destroy (objPauseMenu);
				GameObject.Destroy (objBG);
				GameObject.Destroy (objUI);
				MapManager.removeRooms ();
				objBG = Instantiate (Resources.Load ("maptitle"), new Vector3 (3.3f, -19.7f, 39), Quaternion.identity) as GameObject;
				objUI = GameObject.Instantiate (objTitle, Vector3.zero, Quaternion.identity);
				EnterReward.instance.ShowSelf ();
				myDeath = 0;
				loadRecord();
				Common.rndID = GameSave.instance.mapRndID;
				// Once the first save slot has reached stage 41, the campaign object reference is
				// dropped.
				if (GameSave.instance.unlockedStageID [0] >= 41) {
					objCampaign = null;
				}
				Common.LoadMusic ("bgmclear");
				Common.LoadMusic ("bgmtransition");

				// The saved quality setting is stored as an offset from quality level 6.
				QualitySettings.SetQualityLevel (6 + GameSave.instance.qualityLevel, true);

				saveRecordID = 0;
				opacityWhite = 1;
				targetOpacityWhite = 0f;
				MyCamera.getInstance ().transform.position = Vector3.zero;
				MyCamera.getInstance ().transform.eulerAngles = new Vector3 (26, 0, 0);
				MyCamera.getInstance ().GetComponentInChildren<Camera> ().fieldOfView = 18;
				for (int i = 0; i < controllers.Length; i++) {
					controllerJoined [i] = false;
				}

				objUI.transform.Find ("tvoshelp").gameObject.SetActive (false);
				// With Simplified Chinese selected, the three social-network buttons are hidden.
				if (I2.Loc.LocalizationManager.CurrentLanguage == "Chinese (Simplified)") {
					objUI.transform.Find ("btnFacebook").gameObject.SetActive (false);
					objUI.transform.Find ("btnTwitter").gameObject.SetActive (false);
					objUI.transform.Find ("btnYoutube").gameObject.SetActive (false);
				}
			}
			// The Google Play button's visibility tracks the current sign-in state on every step,
			// not only at setup.
			if (objUI != null && objUI.transform.Find ("btnGooglePlay")) {
				objUI.transform.Find ("btnGooglePlay").gameObject.SetActive (GooglePlaySaveManager.isSignedIn);
			}
			// With `&&` binding tighter than `||`, each of Escape, BACK and PAUSE needs the block
			// count at zero and no popup open. The app quits only if neither the sign-in nor the
			// daily flag in the save is set.
			if (Input.GetKey (KeyCode.Escape) && blockButtonCount <= 0 && (objPopupOverlay == false) || (getButtonDownAny ("BACK") && blockButtonCount <= 0 && (objPopupOverlay == false) || getButtonDownAny ("PAUSE") && blockButtonCount <= 0 && (objPopupOverlay == false))) {
				UnityEngine.Debug.Log ("111");
				if (GameSave.instance.isSignIn == false && GameSave.instance.isDaily == false) {
					Application.Quit ();
				}
			}

			// When focus is lost (a destroyed button also reads as false), controller or keyboard
			// mode puts it back on the Play button if that button exists.
			if (isControllerControl && selectedButton == false) {
				if (GameObject.Find ("btnPlay")) {
					selectedButton = GameObject.Find ("btnPlay").GetComponent<Button> ();
					selectedButton.Select ();
				}
			}
			if (isKeyboardControl && selectedButton == false) {
				if (GameObject.Find ("btnPlay")) {
					selectedButton = GameObject.Find ("btnPlay").GetComponent<Button> ();
					selectedButton.Select ();
				}
			}

			if (isNeedCompare) {
				doCompare ();
			}
			// When `isCheat` is set, reaching exactly 3600 steps (60 × 60) after the Play press
			// wipes the save. It clears PlayerPrefs, outfits, weapons, characters and stages, and
			// restores the starting roster of characters 3, 4 and 7. It sets 150 coins and 3
			// continues, picks a new map seed and saves. The equality test makes this fire on one
			// step only.
			int waitSeconds = 60;
			if (isCheat && UICanvases.pressPlayFrame > 0 && Common.FrameCount () == UICanvases.pressPlayFrame + waitSeconds * 60) {
				Common.PlayForcedSound ("laugh");
				opacityWhite = 1;
				PlayerPrefs.DeleteAll ();
				GameSave.instance.hasRated = false;
				for (int i = 0; i < MAX_OUTFIT; i++) {
					GameSave.instance.hasOutfit [i] = false;
				}
				for (int i = 0; i < MAX_WEAPON_ID; i++) {
					GameSave.instance.weaponLevel [i] = 0;
				}
				for (int i = 0; i < MAX_CHAR_ID; i++) {
					GameSave.instance.charLevel [i] = 1;
					GameSave.instance.charStatus [i] = 0;
				}
				for (int i = 0; i < 4; i++) {
					GameSave.instance.unlockedStageID [i] = 0;
				}
				nextFFA = 0;
				nextRumble = 0;
				nextChallenge = 0;
				nextBombs = 0;
				mapTurn = 0;
				nextGangID = 0;
				nextMapID = 4;
				GameSave.instance.myContinue = 3;
				dialogID = "mapIntro";
				stageID = 1;
				GameSave.instance.charStatus [3] = 2;
				GameSave.instance.charStatus [4] = 2;
				GameSave.instance.charStatus [7] = 2;
				GameSave.instance.myCoin = 150;
				GameSave.instance.mapRndID = Common.RndReal (1000);
				GameSave.instance.nextStoryPercent = 20;
				GameSave.instance.myOutfitID = -1;
				GameSave.instance.hasFirstChallenge = false;
				GameSave.instance.beatCampaign = false;
				GameSave.instance.myLevel = 1;
				mapSheetID = 1;
				GameSave.instance.myXP = 0;
				GameSave.instance.myOutfitID = -1;
				GameSave.instance.isFullUnlock = false;



				GameSave.instance.equipListChar.Clear ();
				GameSave.instance.equipListChar.Add ("charjimothy");

				Common.rndID = GameSave.instance.mapRndID;
				saveRecord ();
			}
			// The same timer after the Multi press resets progress without clearing PlayerPrefs.
			// It unlocks stage 6 in all four slots, marks the campaign beaten, enables music and
			// grants 2000 coins with no continues.
			if (isCheat && UICanvases.pressMultiFrame > 0 && Common.FrameCount () == UICanvases.pressMultiFrame + waitSeconds * 60) {
				Common.PlayForcedSound ("charrickydeath");
				opacityWhite = 1;
				for (int i = 0; i < MAX_OUTFIT; i++) {
					GameSave.instance.hasOutfit [i] = false;
				}
				for (int i = 0; i < MAX_CHAR_ID; i++) {
					GameSave.instance.charLevel [i] = 1;
					GameSave.instance.charStatus [i] = 0;
				}
				for (int i = 0; i < MAX_WEAPON_ID; i++) {
					GameSave.instance.weaponLevel [i] = 0;
				}
				nextFFA = 0;
				nextRumble = 0;
				nextChallenge = 0;
				nextBombs = 0;
				mapTurn = 0;
				nextGangID = 0;
				nextMapID = 4;
				for (int i = 0; i < 4; i++) {
					GameSave.instance.unlockedStageID [i] = 6;
				}
				GameSave.instance.mapRndID = Common.RndReal (1000);
				GameSave.instance.hasMusic = true;
				GameSave.instance.charStatus [3] = 2;
				GameSave.instance.charStatus [4] = 2;
				GameSave.instance.charStatus [7] = 2;
				GameSave.instance.beatCampaign = true;
				GameSave.instance.hasFirstChallenge = false;
				GameSave.instance.myLevel = 1;
				GameSave.instance.myXP = 0;
				GameSave.instance.nextStoryPercent = 20;
				GameSave.instance.myCoin = 2000;
				GameSave.instance.myContinue = 0;
				mapSheetID = 1;

				GameSave.instance.equipListChar.Clear ();
				GameSave.instance.equipListChar.Add ("charjimothy");

				Common.rndID = GameSave.instance.mapRndID;
				saveRecord ();
			}

			// Ten counted taps open the redeem popup and enable the reporter object. The counter
			// resets so the next ten taps open it again.
			if (secretTapCount == 10) {
				secretTapCount = 0;
				Common.PlayForcedSound ("laugh");
				opacityWhite = 1;
				setOverlay (objUI.transform.Find ("popupRedeem").gameObject, "btnOK");
				reporter.SetActive(true);
			}
			// Directional input moves focus through Unity's navigation graph. The last matching
			// direction pressed this step wins.
			if (stateFrame > 30 && ReInput.isReady && isControllerControl) {
				Selectable next = null;
				if (getButtonDownAny ("UP"))
					next = selectedButton.FindSelectableOnUp ();
				if (getButtonDownAny ("DOWN"))
					next = selectedButton.FindSelectableOnDown ();
				if (getButtonDownAny ("RIGHT"))
					next = selectedButton.FindSelectableOnRight ();
				if (getButtonDownAny ("LEFT"))
					next = selectedButton.FindSelectableOnLeft ();
				// Inside a popup with no vertical neighbours, UP and DOWN fall back to left and
				// right. This lets two-button popups be navigated with any direction.
				if (next == null) { //for popup left right
					if (objPopupOverlay) {
						if (getButtonDownAny ("RIGHT") || getButtonDownAny ("DOWN")) {
							next = selectedButton.FindSelectableOnRight ();
						}
						if (getButtonDownAny ("LEFT") || getButtonDownAny ("UP")) {
							next = selectedButton.FindSelectableOnLeft ();
						}
					}
				}
				// With a popup open, focus moves only to selectables inside it, so navigation
				// cannot reach title buttons behind the overlay.
				if (next) {
					if (!objPopupOverlay) {
						selectedButton = next;
					} else if (next.transform.IsChildOf (objPopupOverlay.transform) == true) {
						selectedButton = next;
					}
				}
				if (selectedButton) {
					selectedButton.Select ();
				}
				// The controller that pressed A, or SELECT if A was not pressed, is marked as
				// joined before the focused button is clicked. Character select uses the joined
				// set to decide which cursors appear.
				int joinControllerBtnID = getButtonDownAnyID ("BtnA");
				if (joinControllerBtnID == -1) {
					joinControllerBtnID = getButtonDownAnyID ("SELECT");
				}
				if (joinControllerBtnID > -1) {
					controllerJoined [joinControllerBtnID] = true;
					Button slectedBtn = selectedButton.GetComponent<Button> ();
					slectedBtn.onClick.Invoke ();
				}
				// If a No button exists it takes focus first and then gets clicked.
				if (getButtonDownAny ("BtnB")) {
					if (GameObject.Find ("btnNo") != null)
						selectedButton = GameObject.Find ("btnNo").GetComponent<Button> ();
					Button btn = selectedButton.GetComponent<Button> ();
					if (btn) {
						btn.onClick.Invoke ();
					}
				}
			}
		}
		//store
		else if (state == ST_STORE) {
			// The store opens with a white flash and fresh UI. It hides restore-purchases, shows
			// ad-reward buttons only while an ad is ready, and starts controller or keyboard focus
			// on the upgrade pack.
			if (stateFrame == 1) {
				hasPurchased = false;
				opacityWhite = 1;
				targetOpacityWhite = 0;
				GameObject.Destroy (objUI);
				objUI = Instantiate (Resources.Load ("uiStore"), Vector3.zero, Quaternion.identity) as GameObject;
				(objUI.transform.Find ("btnUpgradePack/txtPrice")).GetComponent<UnityEngine.UI.Text> ().text = "￥25";
				objUI.transform.Find ("btnRestorePurchases").gameObject.SetActive (false);
				objUI.transform.Find ("btnEarnContinueShop").gameObject.SetActive (isAdsReady ());
				objUI.transform.Find ("btnEarnCoinsShop").gameObject.SetActive (isAdsReady ());
				if (isControllerControl || isKeyboardControl) {
					selectedButton = (objUI.transform.Find ("btnUpgradePack")).GetComponent<UnityEngine.UI.Button> ();
				}
			}
			(objUI.transform.Find ("txtCoinsValue")).GetComponent<UnityEngine.UI.Text> ().text = GameSave.instance.myCoin + "";
			(objUI.transform.Find ("txtContinueValue")).GetComponent<UnityEngine.UI.Text> ().text = GameSave.instance.myContinue + "";
			(objUI.transform.Find ("btnUpgradePack")).gameObject.SetActive (!GameSave.instance.isFullUnlock);
			(objUI.transform.Find ("objPremiumUpgraded")).gameObject.SetActive (GameSave.instance.isFullUnlock);
			// A confirm press from a store popup closes the overlay and flashes white.
			if (UICanvases .isPressOK) {
				UICanvases.isPressOK = false;
				removeOverlay ();
				opacityWhite = 1;
				targetOpacityWhite = 0;
			}
			// Escape returns to the screen that opened the store. If the previous state was the
			// store itself, it falls back to the title.
			if (Input.GetKey (KeyCode.Escape) && blockButtonCount <= 0 && (objPopupOverlay == false)) {
				blockButtonCount = 60;
				if (prevState != ST_STORE) {
					setState (prevState);
				} else {
					setState (ST_TITLE);
				}
			}
			doControllerUI ();
		}
		//draft
		else if (state == ST_DRAFT) {
			// The draft scene loads its own background and intermission music. It uses the raised
			// camera framing the intro used.
			if (stateFrame == 1) {
				Common.PlayMusic ("bgmintermission");
				opacityWhite = 1;
				targetOpacityWhite = 0;
				MapManager.removeRooms ();
				GameObject.Destroy (objBG);
				GameObject.Destroy (objUI);
				objBG = Instantiate (Resources.Load ("bootclubdraft"), Vector3.zero, Quaternion.identity) as GameObject;
				MyCamera.getInstance ().transform.position = new Vector3 (0, 13, -18);
				MyCamera.getInstance ().transform.eulerAngles = new Vector3 (26, 0, 0);
				MyCamera.getInstance ().GetComponentInChildren<Camera> ().fieldOfView = 18;
			}
			// This is a slot-machine shuffle. A new character spawns every third step before step
			// 120, and also every twentieth step before 180, which adds steps 20, 40, 80, 100, 140
			// and 160. A final roll happens at step 180.
			if ((stateFrame < 120 && stateFrame % 3 == 0) || (stateFrame < 180 && stateFrame % 20 == 0) || (stateFrame == 180)) {
				// `hasDraft` is cleared on the first roll so that finishing the comic does not
				// re-enter the draft.
				hasDraft = false;
				Player charInCabin = (objBG.transform.Find ("draftSpawner")).GetComponentInChildren<Player> ();
				if (charInCabin) {
					
					GameObject.Destroy (charInCabin.gameObject);
				} 
				// Higher gang levels widen the random range: level 3 gives 25 + 6 = 31, capped at
				// `MAX_CHAR_ID`. The roll is then folded into `rareList` with a modulo.
				int maxRareCharID = 25 + Mathf.RoundToInt (GameSave.instance.myLevel * 2);
				if (maxRareCharID > MAX_CHAR_ID) {
					maxRareCharID = MAX_CHAR_ID;
				}
				int rareIndex = (Common.RndReal (maxRareCharID)) % rareList.Length;
				// The very first draft ignores that roll and picks from indexes 13 to 26 of
				// `rareList`. It marks the first challenge as used.
				if (!GameSave.instance.hasFirstChallenge) {
					GameSave.instance.hasFirstChallenge = true;
					rareIndex = 13 + Common.Rnd (14);
				}
				// Skips owned characters (status 2) by stepping forward through `rareList`,
				// wrapping at the end. The scan runs a fixed number of passes, so if every entry
				// is owned the index ends wherever the last pass left it.
				for (int i = 0; i < rareList.Length + 2; i++) {
					int charID = getCharID ("char" + rareList [rareIndex]);
					if (GameSave.instance.charStatus [charID] == 2) {
						rareIndex = (rareIndex + 1) % rareList.Length;
					}
				}
				string charName = "char" + rareList [rareIndex];
				int draftCharID = getCharID (charName);
				// The rolled character is spawned under the spawner, turned to face the camera and
				// scaled up 10 percent. Its depth is flattened to 0.3.
				GameObject go = Instantiate (MapManager.GetInstance ().charList [draftCharID], (objBG.transform.Find ("draftSpawner")));
				go.transform.localPosition = Vector3.zero;
				go.transform.eulerAngles = new Vector3 (0, 180, 0);
				Vector3 localScale = go.transform.localScale;
				localScale.x *= 1.1f;
				localScale.y *= 1.1f;
				localScale.z = 0.3f;
				go.transform.localScale = localScale;
				// Only the roll at step 180 grants the character, and only if it is not already
				// owned. That pass counts owned heroes for the 5- and 20-hero achievements. It
				// equips the character if the star budget allows, logs the draft and saves.
				if (stateFrame == 180 && GameSave.instance.charStatus [draftCharID] != 2) {
					GameSave.instance.charStatus [draftCharID] = 2;
					int heroCount = 0;
					for (int i = 0; i < MAX_CHAR_ID; i++) {
						if (GameSave.instance.charStatus [i] == 2) {
							heroCount++;
						}
					}
					if (heroCount >= 5) {
						unlockAchievement ("YOUR_ACHIEVEMENT_ID_1");
					}
					if (heroCount >= 20) {
						unlockAchievement ("YOUR_ACHIEVEMENT_ID_2");
					}
					myItem = new Item (charName);
					if (equippedStarCount + myItem.starCount <= getMaxStarCount ()) {
						GameSave.instance.equipListChar.Add (charName);
					}

					CustomLog ("draft", new Dictionary<string, object> {
						{ "getCharCount", getCharCount() }, { "charName", charName }
					});

					saveRecord ();
				}
			}
			// The garage door rises 0.1 units per step for steps 241 to 339, about 9.9 units in
			// all.
			if (stateFrame > 240 && stateFrame < 340) {
				(objBG.transform.Find ("garagedoor")).position += Vector3.up * 0.1f;
			}
			if (stateFrame == 300) {
				Player ch = (objBG.transform.Find ("draftSpawner")).GetComponentInChildren<Player> ();
				ch.GetComponent<Animation> ().Play (ch.walkAnim);
			}
			// The drafted character walks toward the camera for 120 steps at 0.06 units each, 7.2
			// units in all. At step 420 it stops, plays its name sound and the fade-out begins.
			if (stateFrame >= 300 && stateFrame < 420) {
				Player ch = (objBG.transform.Find ("draftSpawner")).GetComponentInChildren<Player> ();
				ch.transform.position += Vector3.back * 0.06f;
			}
			if (stateFrame == 420) {
				Player ch = (objBG.transform.Find ("draftSpawner")).GetComponentInChildren<Player> ();
				Common.PlaySound (ch.name + "name");
				ch.GetComponent<Animation> ().Stop ();
				targetOpacityWhite = 1;
			}
			// After the fade settles, the draft returns to character select if it was entered from
			// there. Otherwise it goes to the world map.
			if (stateFrame > 420 && Mathf.Abs (targetOpacityWhite - opacityWhite) <= 0.05f) {
				if (prevState == ST_SELECT) {
					setState (ST_SELECT);
				} else {
					setState (ST_WORLDMAP);
				}
			}
		}
		//result
		else if (state == ST_RESULT) {
			// The payout is recomputed every step because the count-up below compares against it.
			// The reward is `stageDamage` × 0.2 rounded up, so 1000 damage gives 200. A loss pays
			// 80 percent (160). Rumble pays by waves cleared, so 3 of 5 waves gives 200 × 3 / 5 =
			// 120.
			currentMission.reward = Mathf.CeilToInt (stageDamage * 0.2f);
			float payout = isWin ? currentMission.reward : currentMission.reward * 0.8f;
			if (isRumble) {
				payout = Mathf.CeilToInt (currentMission.reward * waveID / maxWaveID);
			}
			if (stateFrame == 1) {
				stopEveryPlayRecording ();
				targetOpacityWhite = 0;
				prevReward = 0;
				MapManager.removeRooms ();
				GameObject.Destroy (objUI);
				objUI = Instantiate (Resources.Load ("uiStageClear"), Vector3.zero, Quaternion.identity) as GameObject;
				// The stage-clear prefab carries its own 3D room. It is detached from the UI and
				// kept as the background at unit scale.
				Transform roomCopy = objUI.transform.Find ("room");
				roomCopy.parent = null;
				objBG = roomCopy.gameObject;
				objBG.transform.localScale = new Vector3 (1, 1, 1);

				// A win with the full unlock adds one continue, up to 20. A loss only relabels the
				// heading.
				if (isWin) {
					if (GameSave.instance.isFullUnlock) {
						if (GameSave.instance.myContinue < 20) {
							GameSave.instance.myContinue += 1;
						}
					}
				} else {
					GameObject.Find ("txtStageCleared").GetComponent<UnityEngine.UI.Text> ().text = I2.Loc.ScriptLocalization.Get ("YOUR GANG LOST");
				}
				UnityEngine.Debug.Log ("milly2:" + payout + "/" + (int)payout);
				// XP and coins are granted once here, on the first step. The later steps only
				// animate the numbers.
				addXP (payout);
				GameSave.instance.myCoin += (int)payout;
				// Seeds the XP bar's start point. With no previous value and at least 50 XP, the
				// bar starts 50 below the current value. If the previous value exceeds the current
				// one, as after a level wrap, it restarts from zero.
				if (prevXP == 0 && GameSave.instance.myXP >= 50) {
					prevXP = GameSave.instance.myXP - 50;
				}
				if (prevXP > GameSave.instance.myXP) {
					prevXP = 0;
				}
				if (GameSave.instance.myLevel >= maxLevel) {
					GameObject.Find ("txtGangRewards").GetComponent<UnityEngine.UI.Text> ().text = "";
				} else {
					GameObject.Find ("txtGangRewards").GetComponent<UnityEngine.UI.Text> ().text = I2.Loc.ScriptLocalization.Get ("next unlock") + I2.Loc.ScriptLocalization.Get ("Lv.") + (GameSave.instance.myLevel + 1) + ": " + getGangReward (GameSave.instance.myLevel + 1);
				}
				// The gang row is centred on up to seven members. With three members, the UI layer
				// sits at 470 − 2 × 79 = 312 and the 3D layer at 5 − 2 × 0.87 = 3.26.
				int count = GameSave.instance.equipListChar.Count;
				if (count > 7) {
					count = 7;
				}
				GameObject.Find ("gangLayer").GetComponent<RectTransform> ().localPosition = (470 - (count - 1) * 79) * Vector3.right;
				GameObject.Find ("charLayer").GetComponent<RectTransform> ().localPosition = (5 - (count - 1) * 0.87f) * Vector3.right;
				for (int i = 0; i < 7; i++) {
					if (i < GameSave.instance.equipListChar.Count) {
						GameObject uichar = GameObject.Find ("char" + i);
						for (int j = 0; j < MapManager.GetInstance ().charList.Length; j++) {
							if (GameSave.instance.equipListChar[i] == MapManager.GetInstance().charList[j].name) {
								// Each gang member earns the payout divided by five, rounded up,
								// times its star count, halved on a loss. A payout of 160 gives
								// 32, so a 3-star member gets 96 on a win and 48 on a loss.
								float xp = Mathf.CeilToInt (payout / 5);
								Item item = new Item(GameSave.instance.equipListChar[i]);
								float starXP = 0;
								if (isWin) {
									starXP = xp * item.starCount;
								} else {
									starXP = xp * item.starCount * 0.5f;
								}
								addXPChar (j, starXP);
								GameObject.Find ("uichar" + i + "/charxpbar2").GetComponent<UnityEngine.UI.Image> ().fillAmount = GameSave.instance.charXP [j] / getMaxCharXP (GameSave.instance.charLevel [j]);
								GameObject.Find ("uichar" + i + "/txtcharlv").GetComponent<UnityEngine.UI.Text> ().text =
										I2.Loc.ScriptLocalization.Get ("Lv.") + GameSave.instance.charLevel [j];
								// A copy of the character's prefab is placed in the slot and
								// parented to it. The prefab's own scale is restored after
								// parenting.
								GameObject charModel = Instantiate (MapManager.GetInstance ().charList [j], uichar.transform.position, uichar.transform.rotation);
								charModel.transform.parent = uichar.transform;
								charModel.transform.localScale = MapManager.GetInstance ().charList [j].transform.localScale;
							}
						}
					} else {
						GameObject.Find ("char" + i).SetActive (false);
						GameObject.Find ("uichar" + i).SetActive (false);
					}
				}
				// Replay and share appear only in single-player with auto-record on and a finished
				// recording. Otherwise both are hidden. The active state is changed only when it
				// differs.
				GameObject replayBtn = (objUI.transform.Find ("btnReplay")).gameObject;
				GameObject shareBtn = (objUI.transform.Find ("btnShare")).gameObject;
				if (replayBtn && shareBtn) {
					if (!isMulti && uiEveryPlay.shoudAutoRecord && uiEveryPlay.isRecordingFinished) {
						shareBtn.gameObject.transform.Find ("continue").gameObject.SetActive (uiEveryPlay.isRecordingFinished && uiEveryPlay.hasContinueForShare ());
						if ((replayBtn.gameObject.GetActive ()) != uiEveryPlay.isRecordingFinished) {
							replayBtn.gameObject.SetActive (uiEveryPlay.isRecordingFinished);
						}
						if ((shareBtn.gameObject.GetActive ()) != uiEveryPlay.isRecordingFinished) {
							shareBtn.gameObject.SetActive (uiEveryPlay.isRecordingFinished);
						}
					} else {
						if ((replayBtn.gameObject.GetActive ())) {
							replayBtn.gameObject.SetActive (false);
						}
						if ((shareBtn.gameObject.GetActive ())) {
							shareBtn.gameObject.SetActive (false);
						}
					}
				}
				saveRecord ();
			}
			// After step 10, the XP bar and coin count climb by 2 per step toward their targets.
			// The XP sound plays every 25 steps while the bar moves.
			if (stateFrame > 10) {
				if (prevXP < GameSave.instance.myXP) {
					if (stateFrame % 25 == 1) {
						Common.PlayForcedSound ("xp1");
					}
					prevXP += 2;
				}
				if (prevReward < payout) {
					prevReward += 2;
				}
			}
			GameObject.Find ("txtRewardMoney").GetComponent<UnityEngine.UI.Text> ().text = "" + Mathf.RoundToInt (prevReward);
			// The percentage shown is the counted coins over the current level's XP requirement,
			// not the XP bar's own value.
			float ratio = prevReward / getMaxXP (GameSave.instance.myLevel);
			int percent = Mathf.RoundToInt (ratio * 100);
			GameObject.Find ("txtRewardXP").GetComponent<UnityEngine.UI.Text> ().text = percent + "%";
			GameObject.Find ("txtGangLvl").GetComponent<UnityEngine.UI.Text> ().text = I2.Loc.ScriptLocalization.Get ("Gang") + " "
					+ I2.Loc.ScriptLocalization.Get ("Lv.") + GameSave.instance.myLevel;
			(objUI.transform.Find ("imageganglevel2")).GetComponent<UnityEngine.UI.Image> ().fillAmount = prevXP / getMaxXP (GameSave.instance.myLevel);
			updateCoinUI ();
			// This block runs when a controller is in use after step 20 with Rewired ready, or at
			// any step in keyboard mode. It forces focus onto OK and clicks it on A or SELECT.
			if (stateFrame > 20 && ReInput.isReady && isControllerControl || isKeyboardControl) {
				selectedButton = GameObject.Find ("btnOK").GetComponent<Selectable> ();
				focusSelectedButton ();
				if (getButtonDownAny ("BtnA") || getButtonDownAny ("SELECT")) {
					(GameObject.Find ("btnOK").GetComponent<Button> ().onClick).Invoke ();
				}
			}
		}
		//preferences
		else if (state == ST_OPTIONS) {
			// The options screen uses the Simplified Chinese label and starts focus on the button
			// matching the saved quality level. It hides restore-purchases.
			if (stateFrame == 1) {
				GameObject.Destroy (objUI);
				objUI = GameObject.Instantiate (objOptions, Vector3.zero, Quaternion.identity);
				GameObject.Find ("txtLanguage").GetComponent<UnityEngine.UI.Text> ().text = "简体中文";
				GameObject uiObject = GameObject.Find ("btnQuality" + GameSave.instance.qualityLevel);
				selectedButton = uiObject.GetComponent<UnityEngine.UI.Button>();
				selectedButton.Select();
				objUI.transform.Find ("btnRestorePurchases").gameObject.SetActive (false);
			}
			initEveryPlayUI ();
			initReplayKitUI ();
			// On the second step, the buttons matching the saved quality, sound, music, layout and
			// size are clicked. This lets each button's handler set its toggle visuals. A
			// `btnScale` of exactly 1 maps to size button 2.
			if (stateFrame == 2) {
				(GameObject.Find("btnQuality" + GameSave.instance.qualityLevel)).GetComponent<UnityEngine.UI.Button> ().onClick.Invoke ();
				if (GameSave.instance.hasSound) {
					(GameObject.Find("btnSFXon")).GetComponent<UnityEngine.UI.Button> ().onClick.Invoke ();
				}
				if (GameSave.instance.hasSound == false) {
					(GameObject.Find("btnSFXoff")).GetComponent<UnityEngine.UI.Button> ().onClick.Invoke ();
				}
				if (GameSave.instance.hasMusic) {
					(GameObject.Find("btnMusicOn")).GetComponent<UnityEngine.UI.Button> ().onClick.Invoke ();
				}
				if (GameSave.instance.hasMusic == false) {
					(GameObject.Find("btnMusicOff")).GetComponent<UnityEngine.UI.Button> ().onClick.Invoke ();
				}
				(GameObject.Find("btnLayout" + btnLayoutID)).GetComponent<UnityEngine.UI.Button> ().onClick.Invoke ();
				//size
				if (btnScale == 1f) {
					(GameObject.Find("btnSize2")).GetComponent<UnityEngine.UI.Button> ().onClick.Invoke ();
				} else {
					(GameObject.Find("btnSize1")).GetComponent<UnityEngine.UI.Button> ().onClick.Invoke ();
				}
			}
			// Each move falls back to the previous selection when there is no neighbour in that
			// direction. `Select()` is called only when focus actually changed.
			Selectable prevSelectedButton = selectedButton;
			//controller
			if (stateFrame > 20 && ReInput.isReady) {
				if (isControllerControl || isKeyboardControl) {
					if (getButtonDownAny ("UP"))
						selectedButton = selectedButton.FindSelectableOnUp ();
					if (getButtonDownAny ("DOWN"))
						selectedButton = selectedButton.FindSelectableOnDown ();
					if (getButtonDownAny ("LEFT"))
						selectedButton = selectedButton.FindSelectableOnLeft ();
					if (getButtonDownAny ("RIGHT"))
						selectedButton = selectedButton.FindSelectableOnRight ();
					if (selectedButton == false) {
						selectedButton = prevSelectedButton;
					}
					if (selectedButton != prevSelectedButton) {
						selectedButton.Select ();
					}
					if (getButtonDownAny ("BtnB")) {
						GameObject obj = GameObject.Find ("btnBack");
						if (obj) {
							obj.GetComponent<UnityEngine.UI.Button> ().onClick.Invoke ();
						}
					}
					if (getButtonDownAny ("BtnA") || getButtonDownAny ("SELECT")) {
						(selectedButton.GetComponent<UnityEngine.UI.Button> ().onClick).Invoke ();
					}
				}
			}
			if (Input.GetKey (KeyCode.Escape) && blockButtonCount <= 0 && (objPopupOverlay == false)) {
				GameObject obj = GameObject.Find ("btnBack");
				if (obj) {
					obj.GetComponent<UnityEngine.UI.Button> ().onClick.Invoke ();
				}
				blockButtonCount = 60;
			}
		}
		//cosmetic
		else if (state == ST_OUTFITS) {
			// The outfit screen hides Buy until an outfit is chosen. It detaches its 3D room as
			// the background and starts focus on the first outfit.
			if (stateFrame == 1) {
				GameObject.Destroy (objUI);
				objUI = Instantiate (Resources.Load ("uiOutfit"), Vector3.zero, Quaternion.identity) as GameObject;
				(objUI.transform.Find ("btnBuy")).gameObject.SetActive (false);
				Transform roomCopy = objUI.transform.Find ("worldmaproom");
				roomCopy.parent = null;
				objBG = roomCopy.gameObject;
				objBG.transform.localScale = new Vector3 (1, 1, 1);
				GameObject btn = GameObject.Find ("btnOutfit0");
				selectedButton = btn.GetComponent<UnityEngine.UI.Button> ();
			}
			// The cursor follows the focused button's image and is visible only while focus is on
			// an outfit button.
			if (selectedButton != null) {
				GameObject cursor = GameObject.Find ("cursor");
				if (cursor && selectedButton) {
					cursor.GetComponent<UnityEngine.UI.Image> ().transform.position = selectedButton.GetComponent<UnityEngine.UI.Image> ().transform.position;
				}
				cursor.GetComponent<UnityEngine.UI.Image> ().enabled = selectedButton.name.StartsWith ("btnOut");
				selectedButton.Select ();
			}
			updateCoinUI ();
			// Runs the buy flow that the outfit buttons start. The price is 500 + 100 × outfit ID,
			// so outfit 3 costs 800. Each `return` ends the step right after a status change, so
			// the new status is handled on the next step.
			if (msgBoxStatus != string.Empty) {
				int selectedPrice = 500 + currentOutfitID * 100;
				if (isControllerControl) {
					if (msgBoxStatus == "buyOutfit?") {
						if (getButtonDownAny ("BtnA") || getButtonDownAny ("SELECT")) {
							msgBoxStatus = "buyOutfits";
							return;
						}
					}
					if ((msgBoxStatus == "buyOutfitConfirm?") && getButtonDownAny ("BtnB")) {
						msgBoxStatus = "buyOutfitsCancel";
						return;
					}
					if (msgBoxStatus == "buyOutfitWhoops") {
						if (getButtonDownAny ("BtnA") || getButtonDownAny ("SELECT")) {
							msgBoxStatus = "buyOutfitsCancel";
						}
					}
				}
				// Cancelling closes the popup and returns to the ask state. A confirm deducts
				// coins, marks the outfit owned, saves and hides Buy.
				if (msgBoxStatus == "buyOutfitsCancel") {
					removeOverlay ();
					msgBoxStatus = "buyOutfit?";
				}
				if (msgBoxStatus == "buyOutfitsConfirm") {
					removeOverlay ();
					msgBoxStatus = string.Empty;
					GameSave.instance.myCoin -= selectedPrice;
					GameSave.instance.hasOutfit [currentOutfitID] = true;
					saveRecord ();
					(objUI.transform.Find ("btnBuy")).gameObject.SetActive (false);
				}
				// The buy request checks coins first and shows the "whoops" popup if they are
				// short. Otherwise it opens the confirm popup with the outfit's name and price.
				if (msgBoxStatus == "buyOutfits") {
					if (GameSave.instance.myCoin < selectedPrice) {
						setOverlay (objUI.transform.Find ("popupwhoops").gameObject, "btnOK");
						msgBoxStatus = "buyOutfitWhoops";
						return;
					}
					msgBoxStatus = "buyOutfitConfirm?";
					setOverlay(objUI.transform.Find("popup").gameObject, "btnBuy");
					(objUI.transform.Find ("popup/txtname")).GetComponent<UnityEngine.UI.Text> ().text = "买 " + getOutfitName (currentOutfitID);
					(objUI.transform.Find ("popup/txtprice")).GetComponent<UnityEngine.UI.Text> ().text = "" + selectedPrice;
				}
			}
			if (Input.GetKey (KeyCode.Escape) && blockButtonCount <= 0 && (objPopupOverlay == false)) {
				GameObject obj = GameObject.Find ("btnBack");
				if (obj) {
					obj.GetComponent<UnityEngine.UI.Button> ().onClick.Invoke ();
				}
				blockButtonCount = 60;
			}

			if (ReInput.isReady && isControllerControl) {
				// With a popup open, all four directions map onto left and right between its
				// buttons. A or SELECT clicks the focused one.
				if (objPopupOverlay) {
					Selectable preselected = selectedButton;
					if (getButtonDownAny ("LEFT") || getButtonDownAny ("UP"))
						selectedButton = selectedButton.FindSelectableOnLeft ();
					if (getButtonDownAny ("RIGHT") || getButtonDownAny ("DOWN"))
						selectedButton = selectedButton.FindSelectableOnRight ();
					if (getButtonDownAny ("BtnA")  || getButtonDownAny ("SELECT")) {
						Button btn = selectedButton.GetComponent<Button> ();
						if (btn) {
							btn.onClick.Invoke ();
						}
					}
					if (selectedButton == false) {
						selectedButton = preselected;
					}
				}
				
				if (objPopupOverlay == false) {
					Selectable pre = selectedButton;
					if (getButtonDownAny ("UP"))
						selectedButton = selectedButton.FindSelectableOnUp ();
					if (getButtonDownAny ("DOWN"))
						selectedButton = selectedButton.FindSelectableOnDown ();
					if (getButtonDownAny ("LEFT"))
						selectedButton = selectedButton.FindSelectableOnLeft ();
					if (getButtonDownAny ("RIGHT"))
						selectedButton = selectedButton.FindSelectableOnRight ();
					if (getButtonDownAny ("BtnA") || getButtonDownAny ("SELECT")) {
						Button btn = selectedButton.GetComponent<Button> ();
						if (btn) {
							btn.onClick.Invoke ();
						}
					}
					if (selectedButton == false) {
						selectedButton = pre;
					}
					// Moving focus closes any open popup. Landing on an outfit button previews
					// that outfit.
					if (selectedButton != pre) {
						if (objPopupOverlay) {
							removeOverlay ();
						}
						
						// Only btnOutfitN hovers an outfit, read from its name past the nine
						// characters of btnOutfit; Back and Buy take the focus as they are.
						if (selectedButton.name.StartsWith ("btnOutfit")) {
							int outfitID = int.Parse(selectedButton.name.Substring (9));
							(objUI.GetComponent<UICanvases> ()).btnOutfitHover (outfitID);
						}
					}
				}
			}
			// Owned outfits are shown at full brightness and unowned ones dimmed to 60 percent.
			for (int i = 0; i < MAX_OUTFIT; i++) {
				if (GameSave.instance.hasOutfit [i]) {
					(objUI.transform.Find ("btnOutfit" + i)).GetComponent<UnityEngine.UI.Image> ().color = new Color (1, 1, 1, 1);
				} else {
					(objUI.transform.Find ("btnOutfit" + i)).GetComponent<UnityEngine.UI.Image> ().color = new Color (0.6f, 0.6f, 0.6f, 1);
				}
			}
			if (isControllerControl && getButtonDownAny ("BtnB")) {
				GameObject goButton = GameObject.Find ("btnBack");
				(goButton.GetComponent<UnityEngine.UI.Button> ().onClick).Invoke ();
			}
		}
		//weapons
		else if (state == ST_WEAPONS) {
			if (stateFrame == 1) {
				GameObject.Destroy (objUI);
				objUI = Instantiate (Resources.Load ("uiWeapon"), Vector3.zero, Quaternion.identity) as GameObject;
				// The next weapon unlock needs an even gang level: 2 + ⌊level / 2⌋ × 2, so level 5
				// shows 6.
				int levelReq = 2 + Mathf.FloorToInt (GameSave.instance.myLevel / 2) * 2;
				(objUI.transform.Find ("txtInfo")).GetComponent<UnityEngine.UI.Text> ().text = "下一个武器解锁需要枪的"
							+ I2.Loc.ScriptLocalization.Get ("Lv.") + (levelReq);
				Transform roomCopy = objUI.transform.Find ("worldmaproom");
				roomCopy.parent = null;
				objBG = roomCopy.gameObject;
				objBG.transform.localScale = new Vector3 (1, 1, 1);
			}
			// On the second step, the first weapon is clicked so the detail panel is filled before
			// any input.
			if (stateFrame == 2) {
				GameObject btn0 = GameObject.Find ("weapon0");
                selectedButton = btn0.GetComponent<UnityEngine.UI.Button>();
				if (selectedButton) {
					(selectedButton.GetComponent<UnityEngine.UI.Button> ().onClick).Invoke ();
				}
			}
			if (selectedButton != null) {
				GameObject cursor = GameObject.Find ("cursor");
				if (cursor && selectedButton) {
					cursor.GetComponent<UnityEngine.UI.Image> ().transform.position = (selectedButton.GetComponentInChildren<UnityEngine.UI.Image> ().transform.position);
				}
				cursor.GetComponent<UnityEngine.UI.Image> ().enabled = (selectedButton.name.StartsWith ("weapon"));
				selectedButton.Select ();
			}
			// Weapon `i` unlocks at gang level `i + 1`. An unlocked weapon still at level 0 is
			// raised to 1 in the save data. Its bar fills by level over `MAX_WEAPON_LV` and its
			// label reads the level, or the max text at the cap.
			for (int i = 0; i < MAX_WEAPON_ID; i++) {
				(objUI.transform.Find ("weapon" + i + "/txtMoney (2)")).GetComponent<UnityEngine.UI.Text> ().text = "";
				bool isLocked = GameSave.instance.myLevel < (i + 1);
				if (isLocked == false && GameSave.instance.weaponLevel [i] < 1) {
					GameSave.instance.weaponLevel [i] = 1;
				}
				if (isLocked == false) {
					(objUI.transform.Find ("weapon" + i + "/imageWeapon")).GetComponent<UnityEngine.UI.Image> ().color
						= new Color (1, 1, 1, 1);
					(objUI.transform.Find ("weapon" + i + "/imageWeapon (2)")).GetComponent<UnityEngine.UI.Image> ().fillAmount
						= (float)GameSave.instance.weaponLevel [i] / (float)MAX_WEAPON_LV;
					if (GameSave.instance.weaponLevel [i] >= MAX_WEAPON_LV) {
						(objUI.transform.Find ("weapon" + i + "/txtMoney (2)")).GetComponent<UnityEngine.UI.Text> ().text
							= I2.Loc.ScriptLocalization.Get ("Lv.") + "最大";
					} else {
						(objUI.transform.Find ("weapon" + i + "/txtMoney (2)")).GetComponent<UnityEngine.UI.Text> ().text
							= I2.Loc.ScriptLocalization.Get ("Lv.") + GameSave.instance.weaponLevel [i];
					}

				}
			}
			if (Input.GetKey (KeyCode.Escape) && blockButtonCount <= 0 && (objPopupOverlay == false)) {
				GameObject backButton = GameObject.Find ("btnBack");
				if (backButton && backButton.GetComponent<UnityEngine.UI.Button> ()) {
					(backButton.GetComponent<UnityEngine.UI.Button> ().onClick).Invoke ();
				}
				blockButtonCount = 60;
			}
			if (ReInput.isReady && isControllerControl && selectedButton) {
				Selectable prev = selectedButton;
				if (getButtonDownAny ("UP"))
					selectedButton = selectedButton.FindSelectableOnUp ();
				if (getButtonDownAny ("DOWN"))
					selectedButton = selectedButton.FindSelectableOnDown ();
				if (getButtonDownAny ("LEFT"))
					selectedButton = selectedButton.FindSelectableOnLeft ();
				if (getButtonDownAny ("RIGHT"))
					selectedButton = selectedButton.FindSelectableOnRight ();
				if (selectedButton == false) {
					selectedButton = prev;
				}
				// Without a popup, moving onto a weapon clicks it to preview it. A or SELECT
				// presses Buy if Buy is showing, otherwise the focused button.
				if (objPopupOverlay == false) {
					if (selectedButton != prev) {
						if (selectedButton.name.StartsWith ("weapon")) {
							(selectedButton.GetComponent<UnityEngine.UI.Button> ().onClick).Invoke ();
						}
					}
					if (getButtonDownAny ("BtnA") || getButtonDownAny ("SELECT")) {
						GameObject goButton = GameObject.Find ("btnBuy");
						if (goButton && goButton.GetComponent<UnityEngine.UI.Button> ()) {
						
							(goButton.GetComponent<UnityEngine.UI.Button> ().onClick).Invoke ();
						} else {
							Button btn = selectedButton.GetComponent<Button> ();
							if (btn) {
								btn.onClick.Invoke ();
							}
						}
					
					}

					if (getButtonDownAny ("BtnB")) {
						GameObject goButton = GameObject.Find ("btnBack");
						if (goButton && goButton.GetComponent<UnityEngine.UI.Button> ()) {
							(goButton.GetComponent<UnityEngine.UI.Button> ().onClick).Invoke ();
						}
					}
				} else {
					
					if (getButtonDownAny ("BtnA") || getButtonDownAny ("SELECT")) {
						Button btn = selectedButton.GetComponent<Button> ();
						if (btn) {
							btn.onClick.Invoke ();
						}
					}
				}
			}
			updateCoinUI ();
			if (msgBoxStatus != string.Empty) {
				// The upgrade price is the current weapon level × 400, so level 2 costs 800. The
				// flow mirrors the outfit flow. Confirming plays the upgrade sound, deducts coins,
				// raises the level by one and saves.
				int selectedPrice = GameSave.instance.weaponLevel [currentWeaponID] * 400;
				if (isControllerControl) {
					if ((msgBoxStatus == "buyWeaponsConfirm?") && getButtonDownAny ("BtnB")) {
						msgBoxStatus = "buyWeaponsCancel";
						return;
					}
					if (msgBoxStatus == "buyWeaponsWhoops") {
						if (getButtonDownAny ("BtnA") || getButtonDownAny ("SELECT")) {
							msgBoxStatus = "buyWeaponsCancel";
						}
					}
				}
				if (msgBoxStatus == "buyWeaponsCancel") {
					removeOverlay ();
					msgBoxStatus = "buyWeapon?";
				}
				if (msgBoxStatus == "buyWeaponsConfirm") {
					Common.PlayForcedSound ("upgrade");
					removeOverlay ();
					msgBoxStatus = string.Empty;
					GameSave.instance.myCoin -= selectedPrice;
					GameSave.instance.weaponLevel [currentWeaponID]++;
					saveRecord ();
					(objUI.transform.Find ("btnBuy")).gameObject.SetActive (false);
				}
				if (msgBoxStatus == "buyWeapons") {
					if (GameSave.instance.myCoin < selectedPrice) {
						setOverlay (objUI.transform.Find ("popupwhoops").gameObject, "btnOK");
						msgBoxStatus = "buyWeaponsWhoops";
						return;
					}
					msgBoxStatus = "buyWeaponsConfirm?";
					setOverlay(objUI.transform.Find("popup").gameObject, "btnBuy");
					(objUI.transform.Find ("popup/txtname")).GetComponent<UnityEngine.UI.Text> ().text = "升级 " + (objUI.transform.Find ("weapon"+currentWeaponID+"/txtMoney (1)")).GetComponent<UnityEngine.UI.Text> ().text.ToUpper() ;
					(objUI.transform.Find ("popup/txtprice")).GetComponent<UnityEngine.UI.Text> ().text = "" + selectedPrice;
				}
			}



		}
		//world map
		else if (state == ST_WORLDMAPOVERLAY) {
			// Builds the mission preview. `initStage` runs first so `currentMission` and the rule
			// flags are set before they are read.
			if (stateFrame == 1) {
				opacityWhite = 1;
				GameObject.Destroy (objUI);
				objUI = Instantiate (Resources.Load ("uiWorldMapOverlay"), Vector3.zero, Quaternion.identity) as GameObject;
				initStage ();
				int enemyCount = 0;
				// Enemy icons 1 to 4 start hidden. Icon 0 is not touched here because the loop
				// below always fills it with the boss.
				for (int i = 1; i < 5; i++) {
					(objUI.transform.Find ("imageuienemy" + i)).gameObject.SetActive (false);
				}
				// Up to five enemy icons are filled. Each name is taken before any underscore in
				// the mission's list, and the first slot uses the boss's map name.
				for (int i = 0; i < currentMission.charList.Length && enemyCount < 5; i++,enemyCount++) {
					string charName = currentMission.charList [i].Split (new char[]{ '_'
					}) [0];
					if (i == 0) {
						charName = currentMission.bossMapName;
					}
					(objUI.transform.Find ("imageuienemy" + enemyCount)).gameObject.SetActive (true);
					(objUI.transform.Find ("imageuienemy" + enemyCount)).GetComponent<UnityEngine.UI.Image> ().sprite = Resources.Load ("uichar" + charName, typeof(Sprite)) as Sprite;
				}
				// The thumbnail name comes from the map URL after its first 8 characters, cut at
				// the first '1' and then at the first '2'. Map 1 overrides it for stages 1 to 5.
				string mapImage = "uimap" + getMapURL (mapID).Substring (8);
				mapImage = mapImage.Split (new char[]{ '1'
				}) [0];
				mapImage = mapImage.Split (new char[]{ '2'
				}) [0];
				if (mapID == 1 && stageID == 1) {
					mapImage = "uimapstation";
				}
				if (mapID == 1 && stageID == 2) {
					mapImage = "uimapsubway";
				}
				if (mapID == 1 && stageID == 3) {
					mapImage = "uimaptrain";
				}
				if (mapID == 1 && stageID == 4) {
					mapImage = "uimapmountain";
				}
				if (mapID == 1 && stageID == 5) {
					mapImage = "uimapoffice";
				}
				(GameObject.Find ("imageuiworldmapthumb")).GetComponent<UnityEngine.UI.Image> ().sprite = Resources.Load (mapImage, typeof(Sprite)) as Sprite;
				// The rule label keeps the last matching check. A rumble mission shows RUMBLE even
				// if it is also free-for-all or a 2D map.
				string rule = string.Empty;
				if (is2dMap (mapID)) {
					rule = I2.Loc.ScriptLocalization.Get ("PLATFORM FIGHT");
				}
				if (isFFA) {
					rule = I2.Loc.ScriptLocalization.Get ("FREE FOR ALL");
				}
				if (isBombStage) {
					rule = I2.Loc.ScriptLocalization.Get ("BOMB ZONE");
				}
				if (is1V1) {
					rule = I2.Loc.ScriptLocalization.Get ("1 ON 1 DUEL");
				}
				if (currentMission.isMob) {
					rule = I2.Loc.ScriptLocalization.Get ("MOB FIGHT");
				}
				if (isRumble) {
					rule = I2.Loc.ScriptLocalization.Get ("RUMBLE");
				}
				(objUI.transform.Find ("txtEnemyName")).GetComponent<UnityEngine.UI.Text> ().text = currentMission.name;
				(objUI.transform.Find ("txtMapName")).GetComponent<UnityEngine.UI.Text> ().text = getMapName (currentMission.mapID);
				(objUI.transform.Find ("txtFightRules")).GetComponent<UnityEngine.UI.Text> ().text = rule;
			}
			if (isControllerControl || isKeyboardControl) {
				if (selectedButton == false) {
					if (GameObject.Find ("btnFight")) {
						selectedButton = (objUI.transform.Find ("btnFight")).GetComponent<UnityEngine.UI.Button> ();
						selectedButton.Select ();
					}
				}
			}
			doControllerUI ();
			// B and A are read here without a controller-mode check, so any controller's press
			// clicks Back or the focused button.
			if (getButtonDownAny ("BtnB")) {
				GameObject goButton = GameObject.Find ("btnBack");
				(goButton.GetComponent<UnityEngine.UI.Button> ().onClick).Invoke ();
			}
			if (getButtonDownAny ("BtnA") || getButtonDownAny ("SELECT")) {
				(selectedButton.GetComponent<UnityEngine.UI.Button> ().onClick).Invoke ();
			}
			if (Input.GetKey (KeyCode.Escape) && blockButtonCount <= 0 && (objPopupOverlay == false)) {
				GameObject goButton = GameObject.Find ("btnBack");
				(goButton.GetComponent<UnityEngine.UI.Button> ().onClick).Invoke ();
				blockButtonCount = 60;
			}

		}
		//worldmap
		else if (state == ST_WORLDMAP) {

			// Recording stops on entry to the world map.
			if (stateFrame == 1) {
				stopEveryPlayRecording ();
			}
			if (stateFrame == 1) {
				// Controllers whose idle deadline has passed are dropped from the joined set. They
				// have to press a button again to rejoin.
				for (int i = 0; i < controllers.Length; i++) {
					if (Common.FrameCount () > controllerIdleTime [i]) {
						controllerJoined [i] = false;
					}
				}
				GameObject.Destroy (objUI);
				GameObject.Destroy (objOverlay);
				GameObject.Destroy (objBG);
				objOverlay = null;
				dialogID = string.Empty;
				opacityWhite = 1;
				targetOpacityWhite = 0;
				MapManager.removeRooms ();
				Common.PlayMusic ("bgmmap");
				Common.rndID = mapTurn;
				CameraBound.checkPointID = 0;
				// The starting stage is the active slot's highest unlocked stage, capped at
				// `MAX_STAGE_ID`. A slot below 1 is raised to 1 after this read.
				stageID = GameSave.instance.unlockedStageID [saveRecordID];
				if (stageID > MAX_STAGE_ID) {
					stageID = MAX_STAGE_ID;
				}
				opacityWhite = 1;
				objUI = Instantiate (Resources.Load ("uiWorldMapLinear"), Vector3.zero, Quaternion.identity) as GameObject;
				updateCoinUI ();
				if (GameSave.instance.myOutfitID > -1 && !GameSave.instance.hasOutfit [GameSave.instance.myOutfitID]) {
					GameSave.instance.myOutfitID = -1;
				}
				if (GameSave.instance.unlockedStageID [saveRecordID] < 1) {
					GameSave.instance.unlockedStageID [saveRecordID] = 1;
				}

				// Stages above the unlocked count are greyed and their Button components disabled.
				// The focus ends on the last enabled stage, which is the highest unlocked one.
				for (int i = 1; i <= MAX_STAGE_ID; i++) {
					GameObject stageButton = GameObject.Find ("stage" + i);
					if (GameSave.instance.unlockedStageID [saveRecordID] < i) {
						stageButton.GetComponent<UnityEngine.UI.Image> ().color = new Color (0.5f, 0.5f, 0.5f, 1);
						stageButton.GetComponent<Button> ().enabled = false;
					} else {
						selectedButton = (stageButton.GetComponent < UnityEngine.UI.Button> ());
					}
				}
				// Story button `i` is enabled only when more stages are unlocked than its
				// threshold: 0, 8, 14, 27, 34 or `MAX_STAGE_ID`. With 10 unlocked, story 0 and
				// story 1 are usable and story 2 onward is faded.
				for (int i = 0; i < 6; i++) {
					GameObject storyButton = GameObject.Find ("story" + i);
					int unlockedCount = 0;
					if (i == 1) {
						unlockedCount = 8;
					} 
					if (i == 2) {
						unlockedCount = 14;
					} 
					if (i == 3) {
						unlockedCount = 27;
					}
					if (i == 4) {
						unlockedCount = 34;
					}
					if (i == 5) {
						unlockedCount = MAX_STAGE_ID;
					}
					if (GameSave.instance.unlockedStageID [saveRecordID] <= unlockedCount) {
						storyButton.GetComponent<UnityEngine.UI.Image> ().color = new Color (1, 1, 1, 0.5f);
						storyButton.GetComponent<Button> ().enabled = false;
					}
				}
			}
			// The mission cursor tracks the focused button and pulses between scales 0.94 and
			// 1.06. One cycle takes about 21 steps, since 2π / 0.3 ≈ 20.9.
			Transform pointer = objUI.transform.Find ("missionCursor");
			if (pointer && selectedButton) {
				pointer.GetComponent<UnityEngine.UI.Image> ().transform.position = selectedButton.GetComponent<UnityEngine.UI.Image> ().transform.position;
				float cursorScale = 1f + Mathf.Sin (stateFrame * 0.3f) * 0.06f;
				pointer.GetComponent<UnityEngine.UI.Image> ().transform.localScale = new Vector3 (cursorScale, cursorScale, cursorScale);
			}
			if (stateFrame > 20 && dialogID == string.Empty && Input.GetKey (KeyCode.Escape) && blockButtonCount <= 0 && (objPopupOverlay == false)) {
				GameObject backButton = GameObject.Find ("btnBack");
				if (backButton && backButton.GetComponent<UnityEngine.UI.Button> ()) {
					(backButton.GetComponent<UnityEngine.UI.Button> ().onClick).Invoke ();
				}
				blockButtonCount = 60;
			}

			if (stateFrame > 20 && dialogID == string.Empty) {
				if (ReInput.isReady) {
					if (isControllerControl || isKeyboardControl) {
						Selectable next = null;
						if (getButtonDownAny ("UP"))
							next = selectedButton.FindSelectableOnUp ();
						if (getButtonDownAny ("DOWN"))
							next = selectedButton.FindSelectableOnDown ();
						if (getButtonDownAny ("LEFT"))
							next = selectedButton.FindSelectableOnLeft ();
						if (getButtonDownAny ("RIGHT"))
							next = selectedButton.FindSelectableOnRight ();
						// A disabled Button reports `IsActive()` false, so locked stages are never
						// entered. Focus is redirected by the direction it came from. From above
						// or the side it goes to Weapons, from the right to Outfits, and from
						// below to the highest unlocked stage when leaving Weapons, or to Select
						// otherwise.
						if (next && next.GetComponent<Button> () && next.GetComponent<Button> ().IsActive () == false) {
							if (selectedButton == next.FindSelectableOnUp ()) {
								next = GameObject.Find ("btnWeapons").GetComponent<Button> ();
							} else if (selectedButton == next.FindSelectableOnDown ()) {
								if (selectedButton.name == "btnWeapons") {
									next = GameObject.Find ("stage" + GameSave.instance.unlockedStageID [saveRecordID]).GetComponent<Button> ();
								} else {
									next = (GameObject.Find ("btnSelect")).GetComponent<UnityEngine.UI.Button> ();
								}
							} else if (selectedButton == next.FindSelectableOnLeft ()) {
								next = GameObject.Find ("btnWeapons").GetComponent<Button> ();
							} else if (selectedButton == next.FindSelectableOnRight ()) {
								next = GameObject.Find ("btnOutfits").GetComponent<Button> ();
							} else {
								next = GameObject.Find ("btnWeapons").GetComponent<Button> ();
							}
						}
						if (next) {
							selectedButton = next;
						}
						if (selectedButton) {
							// Focusing a stage button makes its attached mission the current one.
							// The preview and fight therefore use whatever stage the cursor rests
							// on.
							if (selectedButton.GetComponent<UICanvases> ()) {
								currentMission = selectedButton.GetComponent<UICanvases> ().mission;
							}
						}
						if (getButtonDownAny ("BtnB")) {
							(GameObject.Find ("btnBack").GetComponent<Button> ().onClick).Invoke ();
						}
						if (getButtonDownAny ("BtnA") || getButtonDownAny ("SELECT")) {
							(selectedButton.GetComponent<UnityEngine.UI.Button> ().onClick).Invoke ();
						}
						if (getButtonDownAny ("BtnX")) {
							(GameObject.Find ("btnOutfits").GetComponent<Button> ().onClick).Invoke ();
						}
						if (getButtonDownAny ("BtnY")) {
							(GameObject.Find ("btnWeapons").GetComponent<Button> ().onClick).Invoke ();
						}

					}
				}
			}
		}
		//buychar
		else if (state == ST_BUYCHAR) {
			// This transient state tears down the screen and, after 5 steps, re-enters character
			// select. The select screen rebuilds with updated ownership.
			if (stateFrame == 1) {
				GameObject.Destroy (objUI);
				GameObject.Destroy (objBG);
			}
			if (stateFrame >= 5) {
				setState (ST_SELECT);
			}
		}
		//inventory
		else if (state == ST_SELECT && stateFrame > 0) {
			// Setup is split across steps. Step 1 destroys the old objects, and step 2 builds the
			// new screen with its own named UI and detached camera.
			if (stateFrame == 1) {
				GameObject.Destroy (objBG);
				GameObject.Destroy (objUI);
				objUI = null;
				objBG = null;
			}
			if (stateFrame == 2) {
				MyCamera.getInstance ().transform.position = Vector3.left * 30;
				opacityWhite = 1;
				if (prevState == ST_BUYCHAR) {
					opacityWhite = 0.5f;
				}
				targetOpacityWhite = 0;
				equippedStarCount = 0;
				GameObject.Destroy (objBG);
				GameObject.Destroy (objUI);
				objUI = Instantiate (Resources.Load ("uiCharSelectNew"), Vector3.zero, Quaternion.identity) as GameObject;
				objUI.name = "uiCharSelectNew" + Time.time;
				uiCanvases = objUI.GetComponent<UICanvases>();
				Transform cam = objUI .transform.Find ("charselectcamera");
				cam.parent = null;
				objBG = cam.gameObject;
				objBG.transform.localScale = new Vector3 (1, 1, 1);
				GameObject.Find ("txtGangInfo").GetComponent<UnityEngine.UI.Text> ().text = I2.Loc.ScriptLocalization.Get ("Your gang can support up to") + " " + getMaxStarCount () + " " + I2.Loc.ScriptLocalization.Get ("stars");
				GameObject.Find ("txtDraftCost").GetComponent<UnityEngine.UI.Text> ().text = "" + getDraftCost ();
				for (int i = 0; i < MapManager.GetInstance().charList.Length; i++) {
					GameObject go = MapManager.GetInstance().charList[i];

					//hide chars whose trial has expired
					if (i < MAX_CHAR_ID && GameSave.instance.charStatus [i] == 3 && GameSave.instance.charTryCount [i] <= 0 && GameSave.instance.equipListChar.Contains (go.name)) {
						print ("trial over " + go.name);
						for (int j = 0; j < controllers.Length; j++) {
							if (controllerCharID [j] != null && controllerCharID [j].StartsWith (go.name)) {
								print ("remove controller char");
								controllerCharID [j] = "charjimothy";
							}
						}
						GameSave.instance.equipListChar.Remove (go.name);
					}
					if (go) {
						// The UI node name is the prefab name without its four-character "char"
						// prefix. Owned characters are shown fully opaque. Status 1 is 60 percent
						// opaque with a coin badge, and the rest are 40 percent.
						string charName = go.name.Substring (4);
						Transform uiChar = objUI.transform.Find ("charpanel/" + charName);
						if (uiChar) {
							if (GameSave.instance.charStatus [i] >= 2) {
								(uiChar.GetComponent<UnityEngine.UI.Image> ()).color = new Color (1, 1, 1, 1);
							} else {
								if (GameSave.instance.charStatus [i] == 1) {
									(uiChar.GetComponent<UnityEngine.UI.Image> ()).color = new Color (1, 1, 1, 0.6f);
									GameObject coinImage = GameObject.Instantiate (objCharSelectCoin, Vector3.zero, Quaternion.identity);
									coinImage.transform.position = uiChar.position + new Vector3 (17, -17, 0);
									coinImage.transform.parent = uiChar.parent.transform;
									coinImage.transform.localScale = new Vector3 (1.2f, 1.2f, 1.2f);
								} else {
									(uiChar.GetComponent<UnityEngine.UI.Image> ()).color = new Color (1, 1, 1, 0.4f);
								}
							}
						}
					}
				}
				GameObject btnJimothy = GameObject.Find ("jimothy");
				if (btnJimothy && isKeyboardControl) {
					selectedButton = btnJimothy.GetComponent<UnityEngine.UI.Button> ();
					selectedButton.Select ();
				}
				GameObject cursor = GameObject.Find ("cursor");
				// Each controller gets its own cursor clone named cursor0, cursor1 and so on. The
				// template cursor is hidden.
				for (int i = 0; i < controllers.Length; i++) {
					UnityEngine.Debug.Log ("make cursor" + i);
					controllerDone [i] = false;
					GameObject cursorClone = GameObject.Instantiate (cursor, cursor.transform.position, Quaternion.identity);
					cursorClone.name = "cursor" + i;
					cursorClone.transform.parent = cursor.transform.parent;
					cursorClone.transform.localScale = new Vector3 (1, 1, 1);
				}
				cursor.GetComponent<UnityEngine.UI.Image> ().enabled = false;
				// Each controller's cursor starts on its last chosen character, or charjimothy if
				// it has none.
				for (int i = 0; i < controllers.Length; i++) {
					if (controllerCharID [i] == null) {
						controllerCharID [i] = "charjimothy";
					}
					print ("cursor on " + controllerCharID [i]);
					selectedBtn [i] = GameObject.Find (controllerCharID [i].Substring (4)).GetComponent<UnityEngine.UI.Button> ();
					selectedBtn [i].Select ();
				}
				doDisableABXY ();
				// The Draft button is removed once every character is owned.
				if (getCharCount () == MAX_CHAR_ID) {
					GameObject btnDraft = GameObject.Find ("btnDraft");
					if (btnDraft) {
						btnDraft.SetActive (false);
					}
				}
			}
			// At most one promotion per state visit, on step 3 and only with a network connection.
			// Stage 6 in the slot always shows it. Otherwise `Random.Range` excludes its upper
			// bound, so a chance setting of 4 shows it one time in four, and only from the
			// configured stage on.
			if (Application.internetReachability != NetworkReachability.NotReachable && stateFrame == 3 && hadPopedInCurrentState == false) {
				hadPopedInCurrentState = true;

				if (StartupSettings.IAP_POPUP_CHANCE != 0) {
					if (GameSave.instance.unlockedStageID [saveRecordID] == 6){
						promoteIAP ();
					}
					else if (UnityEngine.Random.Range(0, StartupSettings.IAP_POPUP_CHANCE) == 0 
						&& GameSave.instance.unlockedStageID [saveRecordID] >= StartupSettings.IAP_POPUP_STAGE) {
						
						promoteIAP ();
					}
				}
			}

			if (stateFrame % 60 == 2) {
				updateCoinUI ();
				updateCoolDownUI ();
			}
			// These are the character popup flows that the panel buttons start.
			// `blockCursorMoveFrame` holds the cursors for two steps so the press that opened a
			// popup does not also move them.
			if (msgBoxStatus != string.Empty) {
				if (Input.GetKey (KeyCode.Escape) && blockButtonCount <= 0 && (objPopupOverlay == false)) {
					GameObject obj = GameObject.Find ("btnBack");
					if (obj) {
						obj.GetComponent<UnityEngine.UI.Button> ().onClick.Invoke ();
					}
					blockButtonCount = 60;
				}
				if (isControllerControl) {
					if (msgBoxStatus == "buyCharWhoops") {
						if (getButtonDownAny ("BtnA") || getButtonDownAny ("SELECT")) {
							msgBoxStatus = "buyCharCancel";
						}
					}
					if (msgBoxStatus == "buyChar?" && getButtonDownAny ("BtnY")) {
						msgBoxStatus = "buyChar";
					}
					if (msgBoxStatus == "tryChar?" && getButtonDownAny ("BtnY")) {
						msgBoxStatus = "tryChar";
					}
					if (msgBoxStatus == "purchaseChar?" && getButtonDownAny ("BtnY")) {
						msgBoxStatus = "purchaseChar";
					}
					if (msgBoxStatus == "tryCharConfirm?") {
						blockCursorMoveFrame = Common.FrameCount () + 2;
						if (getButtonDownAny ("BtnB")) {
							msgBoxStatus = "buyCharCancel";
							return;
						}
						int joinControllerBtnID = getButtonDownAnyID ("BtnA");
						if (joinControllerBtnID == -1) {
							joinControllerBtnID = getButtonDownAnyID ("SELECT");
						}
						if (joinControllerBtnID > -1) {
							// In the trial prompt, the controller that confirms takes the trial
							// character as its own pick.
							controllerCharID [joinControllerBtnID] = myItem.name;
							msgBoxStatus = "tryCharConfirm";
							return;
						}
					}
				}
				// Cancelling a purchase reverts a trial character to unowned at level 1 and saves.
				// It re-enters the screen through `ST_BUYCHAR` so the panels redraw.
				if (msgBoxStatus == "cancelPurchaseChar") {
					removeOverlay ();
					for (int i = 0; i < MapManager.GetInstance().charList.Length; i++) {
						GameObject go = MapManager.GetInstance().charList[i];
						if (go && go.name == myItem.name && GameSave.instance.charStatus [i] == 3) {
							GameSave.instance.charStatus [i] = 0;
							GameSave.instance.charLevel [i] = 1;
							saveRecord ();
							setState (ST_BUYCHAR);
						}
					}
					msgBoxStatus = string.Empty;
					return;
				} else if (msgBoxStatus == "confirmPurchaseChar") {
					(objUI.transform.Find ("popupexpired").gameObject).SetActive (false);
					// The store product ID is "bootclub" plus the character name without "char".
					// Two characters use a "2" suffix. The status then waits for the purchase
					// result.
					string productID = "bootclub" + myItem.name.Substring (4);
					if (productID == "bootclubeagle") {
						productID = "bootclubeagle2";
					}
					if (productID == "bootclublouise") {
						productID = "bootclublouise2";
					}
					Purchaser.GetInstance().BuyProductID(productID);
					msgBoxStatus = "confirmPurchaseWait";
					return;

				} else if (msgBoxStatus == "purchaseChar") {

					int charID = getCharID (myItem.name);
					// The purchase popup applies only to trial (3) or unowned (0) characters. Any
					// other status clears the flow.
					if (GameSave.instance.charStatus [charID] != 3 && GameSave.instance.charStatus [charID] != 0) {
						UnityEngine.Debug.Log (GameSave.instance.charStatus [charID]);
						msgBoxStatus = string.Empty;
						return;
					}
					blockCursorMoveFrame = Common.FrameCount () + 2;
					if (!objPopupOverlay) {
						setOverlay (objUI.transform.Find ("popupexpired").gameObject, "btnBuy");
					}
					(objUI.transform.Find ("popupexpired/txtHeading")).GetComponent<UnityEngine.UI.Text> ().text = I2.Loc.ScriptLocalization.Get ("CHARACTER TRIAL ENDED");
					
					string productID = "bootclub" + myItem.name.Substring (4);
					if (productID == "bootclublouise") {
						productID += "2";
					}
					if (productID == "bootclubeagle") {
						productID += "2";
					}
					UnityEngine.Debug.LogWarning("productID: " + productID);
					if (Purchaser.m_StoreController != null) {
						string priceStr = "￥1.0";
						(objUI.transform.Find ("popupexpired/txtprice")).GetComponent<UnityEngine.UI.Text> ().text = "" + I2.Loc.ScriptLocalization.Get ("PURCHASE FOR") + " " + priceStr;
						if (GameSave.instance.charStatus [charID] == 0) {
							(objUI.transform.Find ("popupexpired/txtHeading")).GetComponent<UnityEngine.UI.Text> ().text = string.Empty;
						}
					}
					(objUI.transform.Find ("popupexpired/txtname")).GetComponent<UnityEngine.UI.Text> ().text
						= I2.Loc.ScriptLocalization.Get ("BUY") + " " + myItem.displayName + "?";
					
					//controller
					if (ReInput.isReady && isControllerControl) {
						Selectable pre = selectedButton;
						if (getButtonDownAny ("LEFT") || getButtonDownAny ("UP")) {
							selectedButton = selectedButton.FindSelectableOnLeft ();
						}
						if (getButtonDownAny ("RIGHT") || getButtonDownAny ("DOWN")) {
							selectedButton = selectedButton.FindSelectableOnRight ();
						}
						//select previous Selectable
						if (selectedButton == false) {
							selectedButton = pre;
						}
						//then select new selectable
						if (selectedButton != pre) {
							selectedButton.Select ();
						}
					}
					if (isControllerControl && getButtonDownAny ("BtnB")) {
						msgBoxStatus = "cancelPurchaseChar";
						return;
					}
					
					if (isControllerControl && (getButtonDownAny ("BtnA") || getButtonDownAny ("SELECT"))) {
						selectedButton.GetComponent<UnityEngine.UI.Button> ().onClick.Invoke ();
						return;
					}
					// While this prompt is open, every path returns. The rest of the select logic
					// is skipped until the status changes.
					return;
				} else if (msgBoxStatus == "buyCharCancel") {
					removeOverlay ();
					(objUI.transform.Find ("popuptry")).gameObject.SetActive (false);
					(objUI.transform.Find ("popupexpired")).gameObject.SetActive (false);
					(objUI.transform.Find ("popupwhoops")).gameObject.SetActive (false);
					msgBoxStatus = string.Empty;
				} else if (msgBoxStatus == "tryCharConfirm") {
					// On the first step of a confirmed trial, an ad is shown, the trial popup
					// hidden and a cooldown set for that character. Each later step returns
					// without repeating this.
					if ((objUI.transform.Find ("popuptry")).gameObject.GetActive ()) {
						showAd ();
						(objUI.transform.Find ("popuptry")).gameObject.SetActive (false);
						setCoolDownTime (myItem.name);
					}
					return;
				} else if (msgBoxStatus == "tryChar") {
					msgBoxStatus = "tryCharConfirm?";

					(objUI.transform.Find ("popuptry")).gameObject.SetActive (true);
					(objUI.transform.Find ("popuptry/txtname")).GetComponent<UnityEngine.UI.Text> ().text = myItem.displayName;
					(objUI.transform.Find ("popuptry/txtearn")).GetComponent<UnityEngine.UI.Text> ().text = I2.Loc.ScriptLocalization.Get ("EARN 2 TRIES");
					// Characters with 3 or more stars earn one trial instead of two.
					if (myItem.starCount >= 3) {
						(objUI.transform.Find ("popuptry/txtearn")).GetComponent<UnityEngine.UI.Text> ().text = I2.Loc.ScriptLocalization.Get ("EARN 1 TRY");
					}
				} else if (msgBoxStatus == "buyChar") {
					// Buying costs 100 per star, plus 100 extra from 3 stars up. So 2 stars cost
					// 200 and 3 stars cost 400.
					int selectedPrice = myItem.starCount * 100;
					if (myItem.starCount >= 3) {
						selectedPrice = 100 + myItem.starCount * 100;
					}
					if (GameSave.instance.myCoin < selectedPrice) {
						setOverlay (objUI.transform.Find ("popupwhoops").gameObject, "btnOK");
						msgBoxStatus = "buyCharWhoops";
						return;
					}
					msgBoxStatus = "buyCharConfirm?";
					setOverlay (objUI.transform.Find ("popup").gameObject, "btnBuy");
					(objUI.transform.Find ("popup/txtname")).GetComponent<UnityEngine.UI.Text> ().text = myItem.displayName;
					(objUI.transform.Find ("popup/txtprice")).GetComponent<UnityEngine.UI.Text> ().text = "" + selectedPrice;
				}
			}
			bool isBackPressed = Input.GetKey (KeyCode.Escape);
			if (isBackPressed == false && ReInput.isReady && isControllerControl)
			{
				// While any popup is up, every controller drives one shared `selectedButton`. On
				// step 2 a promotion popup starts focus on its Close button.
				if (objPopupOverlay || uiPopupActive != null) {
					if (stateFrame == 2 && objPopupOverlay != null && objPopupOverlay.name.StartsWith("uipromoteIAP"))
					{
						GameObject closeBtn = GameObject.Find("Close");
						if (closeBtn)
						{
							selectedButton = closeBtn.GetComponent<UnityEngine.UI.Button>();
							selectedButton.Select();
							focusSelectedButton();
						}
					}

					for (int i = 0; i < controllers.Length; i++) {
						if (controllerPlayer [i].GetButtonDown ("BtnB")) {
							isBackPressed = true;
						}
						if (Common.FrameCount () > blockCursorMoveFrame) {
							Selectable next = null;
							if (controllerPlayer [i].GetButtonDown ("UP"))
								next = selectedButton.FindSelectableOnUp ();
							if (controllerPlayer [i].GetButtonDown ("DOWN"))
								next = selectedButton.FindSelectableOnDown ();
							if (controllerPlayer [i].GetButtonDown ("LEFT"))
								next = selectedButton.FindSelectableOnLeft ();
							if (controllerPlayer [i].GetButtonDown ("RIGHT"))
								next = selectedButton.FindSelectableOnRight ();
							if (next) {
								selectedButton = next;
							}
						}
						if (controllerPlayer [i].GetButtonDown ("BtnA") || controllerPlayer [i].GetButtonDown ("SELECT")) {
							(selectedButton.GetComponent<UnityEngine.UI.Button> ().onClick).Invoke ();
							UnityEngine.Debug.LogError(selectedButton.name);

						}
					}
				}
			}
			// Back is resolved in order: an overlay's OK (or Close for a promotion), then an
			// active popup's Close, then the screen's Back. Each path sets the 60-step block.
			if (isBackPressed && blockButtonCount <= 0 && (objPopupOverlay != null)) {
				GameObject btn = GameObject.Find ("btnOK");
				if ((objPopupOverlay).name.StartsWith ("uipromoteIAP")) {
					btn = GameObject.Find ("Close");
				}
				if (btn) {
					(btn.GetComponent<UnityEngine.UI.Button> ().onClick).Invoke ();
				}
				blockButtonCount = 60;

			} else if (isBackPressed && blockButtonCount <= 0 && (uiPopupActive != null)) {
				GameObject btn = GameObject.Find ("Close");
				if (btn) {
					(btn.GetComponent<UnityEngine.UI.Button> ().onClick).Invoke ();
				}
				blockButtonCount = 60;
			} else if (isBackPressed && blockButtonCount <= 0 && (objPopupOverlay == null)) {
				GameObject btn = GameObject.Find ("btnBack");
				if (btn) {
					(btn.GetComponent<UnityEngine.UI.Button> ().onClick).Invoke ();
				}
				blockButtonCount = 60;
			}
			if (ReInput.isReady && isControllerControl && uiPopupActive == null && objPopupOverlay == false)
			{
				for (int i = 0; i < controllers.Length; i++) {
					Selectable pre = selectedBtn [i];
					Selectable next = null;
					// A controller that has finished choosing listens only for B to un-ready. That
					// B returns at once, which also skips the Back handling below for this step.
					if (controllerDone [i] == true) {
						if (controllerPlayer [i].GetButtonDown ("BtnB")) {
							controllerDone [i] = false;
							return;
						}
					} else if (controllerJoined [i] == true) {
						if (Common.FrameCount () > blockCursorMoveFrame) {
							if (controllerPlayer [i].GetButtonDown ("UP"))
								next = selectedBtn [i].FindSelectableOnUp ();
							if (controllerPlayer [i].GetButtonDown ("DOWN"))
								next = selectedBtn [i].FindSelectableOnDown ();
							if (controllerPlayer [i].GetButtonDown ("LEFT"))
								next = selectedBtn [i].FindSelectableOnLeft ();
							if (controllerPlayer [i].GetButtonDown ("RIGHT"))
								next = selectedBtn [i].FindSelectableOnRight ();
						}
							
							
						if (next) {
							selectedBtn [i] = next;
						}
							
							
						// A clicks the button under this controller's own cursor. If it is an
						// owned character (status 2 or more), that character becomes the
						// controller's pick, and in local co-op the controller is marked done.
						if (controllerPlayer [i].GetButtonDown ("BtnA") || controllerPlayer [i].GetButtonDown ("SELECT")) {
							(selectedBtn [i].GetComponent<UnityEngine.UI.Button> ().onClick).Invoke ();
							for (int j = 0; j < MapManager.GetInstance().charList.Length; j++) {
							if (MapManager.GetInstance().charList[j].name == "char" + selectedBtn[i].name && GameSave.instance.charStatus[j] >= 2) {


									if (isLocalCoop ()) {
										controllerDone [i] = true;
									}
									controllerCharID [i] = "char" + selectedBtn [i].name;
								}
							}
						}
						
						// Moving a cursor onto a character (not a "btn" button) closes any whoops
						// popup and shows that character's details.
						if (pre != selectedBtn [i] && selectedBtn [i] && !selectedBtn [i].name.StartsWith ("btn")) {
							removeOverlay ();
							(objUI.transform.Find ("popupwhoops")).gameObject.SetActive (false);
							msgBoxStatus = string.Empty;


							objUI.GetComponent<UICanvases> ().updateCharDisplay ("char" + selectedBtn [i].name);
						}
					}
					if (selectedBtn [i] != null) {
						GameObject cursor = GameObject.Find ("cursor" + i);
						if (cursor) {
							if (selectedBtn [i]) {
								cursor.GetComponent<UnityEngine.UI.Image> ().transform.position = (selectedBtn [i].GetComponent<UnityEngine.UI.Image> ().transform.position);
							}

							// A done controller's cursor is dimmed to grey.
							if (controllerDone [i]) {
								cursor.GetComponent<UnityEngine.UI.Image> ().color = new Color (0.6f, 0.6f, 0.6f, 1);
							} else {

								cursor.GetComponent<UnityEngine.UI.Image> ().color = new Color (1f, 1, 1, 1);
							}
						}
					}
				}
				for (int i = 0; i < controllers.Length; i++) {
					if (controllerPlayer [i].GetButtonDown ("BtnB")) {
						if (controllerDone [i] == false) {
							GameObject backButton = GameObject.Find ("btnBack");
							(backButton.GetComponent<UnityEngine.UI.Button> ().onClick).Invoke ();
						}
					}
				}
				int joined = 0;
				for (int i = 0; i < controllers.Length; i++) {
					if (controllerJoined [i]) {
						joined++;
					}
				}
				int done = 0;
				for (int i = 0; i < controllers.Length; i++) {
					if (controllerDone [i]) {
						done++;
					}
				}
				// The match starts on X, or once at least one controller is done and every joined
				// controller is done. Two joined with two done starts, while two joined with one
				// done waits.
				if (getButtonDownAny ("BtnX") || (done > 0 && done >= joined)) {
					if (isLocalCoop ()) {
						GameSave.instance.equipListChar.Clear ();
						for (int j = 0; j < 50; j++) {
							// `&&` binds tighter than `||`, so a pick is replaced when it is an
							// expired trial or has status 1 or below. Each such pick falls back to
							// charjimothy before the gang is rebuilt from the joined controllers
							// in order.
							if (GameSave.instance.charStatus [j] == 3 && GameSave.instance.charTryCount [j] <= 0 || GameSave.instance.charStatus [j] <= 1) {
								for (int i = 0; i < controllers.Length; i++) {
									if (controllerCharID [i] == MapManager.GetInstance().charList[j].name) {
										print ("cant use expired " + j + " " + controllerCharID [i] + " status=" + GameSave.instance.charStatus [j]);
										controllerCharID [i] = "charjimothy";
									}
								}
							}
						}
						for (int i = 0; i < controllers.Length; i++) {
							if (controllerJoined [i]) {
								GameSave.instance.equipListChar.Add (controllerCharID [i]);
							}
						}
					}
					GameObject btn = GameObject.Find ("btnStart");
					(btn.GetComponent<UnityEngine.UI.Button> ().onClick).Invoke ();
				}
			}
			// Any of A, SELECT or a direction pressed on a controller joins it.
			int anyKeyControllerID = getButtonDownAnyID ("BtnA");
			if (anyKeyControllerID == -1) {
				anyKeyControllerID = getButtonDownAnyID ("SELECT");
			}
			if (anyKeyControllerID == -1) {
				anyKeyControllerID = getButtonDownAnyID ("LEFT");
			}
			if (anyKeyControllerID == -1) {
				anyKeyControllerID = getButtonDownAnyID ("RIGHT");
			}
			if (anyKeyControllerID == -1) {
				anyKeyControllerID = getButtonDownAnyID ("UP");
			}
			if (anyKeyControllerID == -1) {
				anyKeyControllerID = getButtonDownAnyID ("DOWN");
			}
			if (anyKeyControllerID > -1) {
				if (controllerJoined [anyKeyControllerID] == false) {
					print (" controller joined " + anyKeyControllerID);
					controllerJoined [anyKeyControllerID] = true;
				}
			}
			// Cursors show only for joined controllers and hide over the "btn" buttons. The shared
			// focus prefers Start over Back over Draft, and falls back to the last controller's
			// cursor.
			if (objPopupOverlay == false && uiPopupActive == null) {
				if (stateFrame >= 2) {
					bool hasStart = false;
					bool hasBack = false;
					bool hasDraft = false;
					for (int i = 0; i < controllers.Length; i++) {
						GameObject cursorON = (objUI.transform.Find ("charpanel/cursor" + i)).gameObject;
						if (cursorON) {
							cursorON.SetActive (controllerJoined [i]);
						}

						if (selectedBtn [i].name.StartsWith ("btn")) {
							cursorON.SetActive (false);
						}
						if ("btnStart" == selectedBtn [i].name) {
							hasStart = true;
						}
						if ("btnBack" == selectedBtn [i].name) {
							hasBack = true;
						}
						if ("btnDraft" == selectedBtn [i].name) {
							hasDraft = true;
						}
						selectedButton = selectedBtn [i];
					}
					if (hasDraft && GameObject.Find ("btnDraft")) {
						selectedButton = GameObject.Find ("btnDraft").GetComponent<UnityEngine.UI.Button> ();
					}
					if (hasBack && GameObject.Find ("btnBack")) {
						selectedButton = GameObject.Find ("btnBack").GetComponent<UnityEngine.UI.Button> ();
					}
					if (hasStart && GameObject.Find ("btnStart")) {
						selectedButton = GameObject.Find ("btnStart").GetComponent<UnityEngine.UI.Button> ();
					}
					// The BUYCHAR button presses Purchase directly when it exists.
					if (getButtonDownAny ("BUYCHAR") && GameObject.Find ("btnPurchase")) {
						selectedButton = GameObject.Find ("btnPurchase").GetComponent<UnityEngine.UI.Button> ();
						Button btnPurchase = selectedButton.GetComponent<UnityEngine.UI.Button> ();
						if (btnPurchase) {
							btnPurchase.onClick.Invoke ();
						}
					}
				}
			}
		}
		//versus setting
		else if (state == ST_MULTI) {
			// The versus menu starts focus on the arcade button. All directions map to left and
			// right along its row.
			if (stateFrame == 1) {
				GameObject.Destroy (objUI);
				objUI = GameObject.Instantiate (objMulti, Vector3.zero, Quaternion.identity);
				selectedButton = GameObject.Find ("btnarcade").GetComponent<UnityEngine.UI.Button> ();
			}
			if (ReInput.isReady && isControllerControl) {
				Selectable pre = selectedButton;
				if (getButtonDownAny ("LEFT") || getButtonDownAny ("UP"))
					selectedButton = selectedButton.FindSelectableOnLeft ();
				if (getButtonDownAny ("RIGHT") || getButtonDownAny ("DOWN"))
					selectedButton = selectedButton.FindSelectableOnRight ();
				if (getButtonDownAny ("BtnA") || getButtonDownAny ("SELECT")) {
					Button btn = selectedButton.GetComponent<Button> ();
					if (btn) {
						btn.onClick.Invoke ();
					}
				}
				for (int i = 0; i < controllers.Length; i++) {
					if (controllerPlayer [i].GetButtonDown ("BtnB")) {
						if (controllerDone [i] == false) {
							GameObject backButton = GameObject.Find ("btnBack");
							(backButton.GetComponent<UnityEngine.UI.Button> ().onClick).Invoke ();
						}
					}
				}
				if (selectedButton == false) {
					selectedButton = pre;
				}
				GameObject cursor = GameObject.Find ("cursor");
				if (cursor && selectedButton) {
					cursor.GetComponent<UnityEngine.UI.Image> ().transform.position = (selectedButton.GetComponent<UnityEngine.UI.Image> ().transform.position);
				}
			}
		}
		//versus lobby setting - multiplayer
		else if (state == ST_LOBBY) {
			// The lobby uses save slot 3 and guarantees a non-empty gang. The first gang member
			// sets both the character and skin IDs.
			if (stateFrame == 1) {
				saveRecordID = 3;
				if (GameSave.instance.equipListChar.Count <= 0) {
					GameSave.instance.equipListChar.Clear ();
					GameSave.instance.equipListChar.Add ("charjimothy");
				}

				myItem = new Item (GameSave.instance.equipListChar [0]);
				for (int i = 0; i < MapManager.GetInstance ().charList.Length; i++) {


					if (GameSave.instance.equipListChar [0] == MapManager.GetInstance ().charList [i].name) {
						myCharID = mySkinID = i;
					}
				}
				print ("lobby mySkinID=" + mySkinID);
					
				isRumble = false;
				isFFA = false;
				is1V1 = false;
				isBombStage = false;
				Common.hasGameStatus = false;
				opacityWhite = 1;
				targetOpacityWhite = 0;

				GameObject.DestroyImmediate (objUI);
				objUI = Instantiate (objLobbyBG, Vector3.zero, Quaternion.identity);
				(objUI.transform.Find ("uiLobby/imagePlayer")).GetComponent<UnityEngine.UI.Image> ().sprite = Resources.Load ("ui" + GameSave.instance.equipListChar [0], typeof(Sprite)) as Sprite;
				objUI.SetActive (true);
				PhotonMenu.getInstance().StartLobby();
				Vector3 normalScale = new Vector3 (1, 1, 1);
				Vector3 selectedScale = new Vector3 (1.4f, 1.4f, 1.4f);
				Color visibleColor = new Color (1, 1, 1, 1);
				Color dimmedColor = new Color (0.6f, 0.6f, 0.6f, 1);
				Transform[] serversList = new Transform[] {
					objUI.transform.Find ("uiLobby/btnUSA"),
					objUI.transform.Find ("uiLobby/btnChina"),
					objUI.transform.Find ("uiLobby/btnJapan"),
					objUI.transform.Find ("uiLobby/btnUK")
				};
				// The saved region's server button is enlarged to 1.4 and kept bright. The other
				// regions are dimmed.
				for (int i = 0; i < serversList.Length; i++) {
					if (GameSave.instance.regionID == i) {
						((serversList [i]).transform).localScale = selectedScale;
						(serversList [i]).GetComponent<UnityEngine.UI.Image> ().color = visibleColor;
					} else {
						((serversList [i]).transform).localScale = normalScale;
						(serversList [i]).GetComponent<UnityEngine.UI.Image> ().color = dimmedColor;
					}
				}

				selectedButton = objUI.transform.Find ("uiLobby/btnNewGame").GetComponent<Selectable> ();
				focusSelectedButton ();
				
			}
			// While disconnected, the lobby retries the connection every 180 steps.
			if (!PhotonNetwork.connected && stateFrame % 180 == 0) {
				PhotonMenu.getInstance ().connectFailed = false;
				PhotonNetwork.ConnectUsingSettings ("1.0");
			}
			//controller
			if (isControllerControl && stateFrame > 20) {
				if (getButtonDownAny ("BtnB")) {
					GameObject backButton = GameObject.Find ("btnBack");
					(backButton.GetComponent<UnityEngine.UI.Button> ().onClick).Invoke ();
				}
			}
			doControllerUI ();
			if (Input.GetKey (KeyCode.Escape) && blockButtonCount <= 0 && (objPopupOverlay == false)) {
				GameObject btn = GameObject.Find ("btnBack");
				if (btn) {
					(btn.GetComponent<UnityEngine.UI.Button> ().onClick).Invoke ();
				}
				blockButtonCount = 60;
			}
		}
		//game over
		else if (state == ST_GAMEOVER) {
			// A loss is logged once. It records a continue prompt when continues are allowed, or
			// the stage and full roster otherwise. `isWin` is cleared for the result screen.
			if (stateFrame == 1) {
				loseCount ++;
				Common.oldMusicURL = string.Empty;
				Common.blockSendFrame = Common.FrameCount () + 2;
				if (!isMulti && continueCount > 0) {
					CustomLog ("continue?", new Dictionary<string, object> {
						{ "stage", stageID }
					});
				} else if (!isMulti) {
					Dictionary<string, object> charRoster = new Dictionary<string, object> {
						{ "stageID", stageID }
					};
					for (int i = 0; i < GameSave.instance.equipListChar.Count; i++) {
						string charName = GameSave.instance.equipListChar [i];
						charRoster.Add ("equipListChar" + i, charName);
						CustomLog ("loseChar_" + charName);
					}
					CustomLog ("stageLose", charRoster);
				}
				isWin = false;
				GameObject.Destroy (objOverlay);
			}
			// At step 30, the continue overlay appears. The coins are zero-padded to four digits,
			// so 7 shows as 0007 and 45 as 0045. Focus starts on the ad button when an ad is
			// ready, otherwise on Continue.
			if (stateFrame == 30 && (!isMulti && continueCount > 0)) {
				objOverlay = Instantiate (objContinue, Vector3.zero, Quaternion.identity);
				msgBoxStatus = "continue?";
				if (GameSave.instance.myCoin < 10) {
					(objOverlay.transform.Find ("txtMoney")).GetComponent<UnityEngine.UI.Text> ().text = "000" + GameSave.instance.myCoin;
				} else if (GameSave.instance.myCoin < 100) {
					(objOverlay.transform.Find ("txtMoney")).GetComponent<UnityEngine.UI.Text> ().text = "00" + GameSave.instance.myCoin;
				} else if (GameSave.instance.myCoin < 1000) {
					(objOverlay.transform.Find ("txtMoney")).GetComponent<UnityEngine.UI.Text> ().text = "0" + GameSave.instance.myCoin;
				} else {
					(objOverlay.transform.Find ("txtMoney")).GetComponent<UnityEngine.UI.Text> ().text = "" + GameSave.instance.myCoin;
                }

				GameObject.Find ("btnEarn").SetActive (isAdsReady());
				if (GameObject.Find ("btnEarn") && GameObject.Find ("btnEarn").GetActive ()) {
					selectedButton = GameObject.Find ("btnEarn").GetComponent<Selectable> ();
					selectedButton.GetComponent<UnityEngine.UI.Button> ().Select ();
				} else {
					selectedButton = GameObject.Find ("btnContinue").GetComponent<Selectable> ();
					selectedButton.GetComponent<UnityEngine.UI.Button> ().Select ();
				}
			} 
			// In multiplayer, the master client restarts the map after 180 steps. It resets
			// `state` to 0 and the wave, then sends the restart.
			if (isMulti) {
				if (PhotonNetwork.player.isMasterClient) {
					if (stateFrame > 180) {
						state = 0;
						waveID = 1;
						Common.GetInstance ().sendRestartMap ();
					}
				}
			}
			// The Continue button shows the remaining count with a heart. With none left, it
			// offers to buy 20.
			if (stateFrame >= 30 && objOverlay && objOverlay.transform.Find("btnContinue/txt") ) {
				if (GameSave.instance.myContinue > 0) {
					(objOverlay.transform.Find("btnContinue/txt")).GetComponent<UnityEngine.UI.Text> ().text = I2.Loc.ScriptLocalization.Get("Continue       x") + GameSave.instance.myContinue;
					(objOverlay.transform.Find("btnContinue/btnIconHeart")).gameObject.SetActive (true);
				} else {
					(objOverlay.transform.Find("btnContinue/txt")).GetComponent<UnityEngine.UI.Text> ().text = I2.Loc.ScriptLocalization.Get("BUY 20 CONTINUE");
					(objOverlay.transform.Find("btnContinue/btnIconHeart")).gameObject.SetActive (false);
				}
			}
			GameObject gobtnEarn = GameObject.Find ("btnEarn");
			if (gobtnEarn) {
				gobtnEarn.SetActive (isAdsReady ());
			}
			// After the campaign is beaten and `continueCount` is spent, the game fades after step
			// 180 and goes to the result screen.
			if (GameSave.instance.beatCampaign && continueCount <= 0) {
				if (stateFrame == 180) {
					targetOpacityWhite = 1;
				}
				if (stateFrame > 180 && Mathf.Abs (targetOpacityWhite - opacityWhite) <= 0.05f) {
					GameObject.Destroy (objOverlay);
					msgBoxStatus = string.Empty;
					saveRecord ();
					setState (ST_RESULT);
				}
			}
			if (msgBoxStatus != string.Empty) {
				// The whoops popup closes back to the continue prompt on A or SELECT.
				if (msgBoxStatus == "continueWhoopsCancel") {
					msgBoxStatus = "continue?";
					(objOverlay.transform.Find ("popupwhoops")).gameObject.SetActive (false);
				}
				if (msgBoxStatus == "continueWhoops") {
					if (getButtonDownAny ("BtnA") || getButtonDownAny ("SELECT")) {
						msgBoxStatus = "continueWhoopsCancel";
					}
				}
				// Earning a life shows an ad and then waits in `earnLife` for the ad's outcome.
				if (msgBoxStatus == "earn") {
					showAd ();
					msgBoxStatus = "earnLife";
				} else if (msgBoxStatus == "continue") {
					// With no continues left, this hands off to the Android activity to play an ad
					// once and waits on the continue prompt again.
					if (GameSave.instance.myContinue <= 0) {
						print ("continue");
						msgBoxStatus = "continue?";
						AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
						AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
						jo.Call("PlayVideoAd", "3");
						return;
					} else {
						// A continue is spent. The separate `continueCount` only drops after the
						// campaign is beaten.
						GameSave.instance.myContinue--;
						if (GameSave.instance.beatCampaign) {
							continueCount--;
						}
						msgBoxStatus = string.Empty;
						GameObject.Destroy (objOverlay);
						// `state` is assigned directly, so `stateFrame` is left as is and the
						// in-game setup for step 1 does not rerun.
						state = ST_GAME;
						saveRecord ();
						// If the player's fighter is gone, the fighters are respawned using the
						// same three patterns as `ST_READY`: local co-op, solo modes, or a gang
						// with AI partners.
						if (!Player.GetMyPlayer ()) {
							if (isLocalCoop ()) {
								playerList.Clear ();
								int playerCount = 0;
								for (int i = 0; i < controllers.Length; i++) {
									if (controllerJoined [i]) {
										// Co-op players take gang members in join order, wrapping
										// around. With a 2-member gang and three joined
										// controllers, they get members 0, 1 and 0.
										string charName = GameSave.instance.equipListChar [playerCount % GameSave.instance.equipListChar.Count];
										playerCount++;
										int charID = getCharID (charName);
										string playerID = Common.getMyPlayerID ();
										if (playerCount > 0) {
											playerID = Common.getMyPlayerID () + "_" + playerCount;
										}
										GameObj gameObj = MapManager.GetInstance ().spawnPlayer (playerID, PhotonNetwork.playerName, charID);
										gameObj.invFrame = Common.FrameCount () + 60;
										playerList.Add (gameObj);

										gameObj.transform.position = gameObj.pos = CameraBound.current.getRndPos ();
										gameObj.controllerID = i;
										gameObj.GetComponent<Player> ().setHumanPlayer();
										gameObj.teamID = 1;
										gameObj.isOtherPlayer = false;
										gameObj.GetComponent<Player> ().colorID = playerCount;
										if (mapID == 25) {
											gameObj.teamID = playerCount + 1;
										}
									}
								}
							} else if (is1V1 || isRumble || isFFA) {
								playerList.Clear ();
								GameObj gameObj = MapManager.GetInstance ().spawnPlayer (Common.getMyPlayerID (), PhotonNetwork.playerName, mySkinID);
								gameObj.controllerID = getFirstControllerID ();
								gameObj.invFrame = Common.FrameCount () + 60;
								gameObj.GetComponent<Player> ().colorID = 0;
								playerList.Add (gameObj);
							} else {
								playerList.Clear ();
								for (int i = 0; i < GameSave.instance.equipListChar.Count; i++) {
									string charName = GameSave.instance.equipListChar [i];
									for (int j = 0; j < MapManager.GetInstance().charList.Length; j++) {
										GameObject go = MapManager.GetInstance().charList[j];
										if (go && go.name == charName) {
											string playerID = Common.getMyPlayerID ();
											if (i > 0) {
												playerID = Common.getMyPlayerID () + "_" + i;
											}
											GameObj gameObj = MapManager.GetInstance ().spawnPlayer (playerID, PhotonNetwork.playerName, j);
											playerList.Add (gameObj);
											gameObj.invFrame = Common.FrameCount () + 60;
											gameObj.GetComponent<Player> ().colorID = 0;
											if (i == 0) {
												gameObj.controllerID = getFirstControllerID ();
											} else {
												gameObj.isAI = true;
												gameObj.teamID = 1;
												gameObj.isOtherPlayer = false;
											}
										}
									}
								}
							}
						}
					}
				}
				// Declining returns to `ST_READY` before the campaign is beaten, or to the result
				// screen after.
				if (msgBoxStatus == "dontContinue") {
					GameObject.Destroy (objOverlay);
					msgBoxStatus = string.Empty;
					saveRecord ();
					if (!GameSave.instance.beatCampaign) {
						setState (ST_READY);
					} else {
						setState (ST_RESULT);
					}
				}
			}
		}
		//stage clear
		else if (state == ST_STAGECLEAR) {
			doStageClear ();
		}
		//ingame
		if (state == ST_READY) {
			if (stateFrame == 1) {
				initStage ();

				// Attacks are blocked for 60 steps after the stage starts.
				blockAttackFrame = Common.FrameCount () + 60;
				if (is1V1) {
					dialogID = "challenger";
				}

				// Map 1 always plays mission 1, with its difficulty refreshed and the second
				// team's outfit cleared.
				if (mapID == 1) {
					currentMission = new Mission (1);
					updateDiff ();
					teamOutfit [1] = -1;
				}
				hitCount = 0;
				waveID = 1;
				// The gang's first is the player's own fighter, as the lobby sets it for online
				// play; an empty gang is Jimothy alone.
				if (GameSave.instance.equipListChar.Count <= 0) {
					GameSave.instance.equipListChar.Add ("charjimothy");
				}
				myItem = new Item (GameSave.instance.equipListChar [0]);
				myCharID = mySkinID = getCharID (GameSave.instance.equipListChar [0]);
				// Map 1 from its start plays in silence. Otherwise the stage music starts 10 steps
				// later in the shared block.
				if (mapID == 1 && CameraBound.checkPointID == 0) {
					Common.music.Stop ();
				} else {
					playMusicFrame = Common.FrameCount () + 10;
				}
				for (int i = 0; i < 10; i++) {
					Common.audios [i].Stop ();
				}
				// The white overlay starts at 1.5 and fades toward 0.
				opacityWhite = 1.5f;
				targetOpacityWhite = 0f;
				GameObject.Destroy (objUI);
				objUI = null;
				// Each trial character in the gang uses up one try per stage start, and the save
				// is written after each.
				for (int i = 0; i < GameSave.instance.equipListChar.Count; i++) {
					string charName = GameSave.instance.equipListChar [i];
					int charID = getCharID (charName);
					if (GameSave.instance.charTryCount [charID] > 0) {
						GameSave.instance.charTryCount [charID]--;
						saveRecord ();
						UnityEngine.Debug.Log ("charTryCount " + charName + GameSave.instance.charTryCount [charID]);
					}
				}
				for (int i = 0; i < 2; i++) {
					touchID [i] = -1;
				}
				for (int i = 0; i < 4; i++) {
					joyX [i] = joyY [i] = joyStartX [i] = joyStartY [i] = 0;
				}
				if (!isMulti) {
					if (currentMission.introMsg.Length > 0) {
						
						showDialog (currentMission.charList [0], currentMission.introMsg);
					}
				}
			}
			//scroll speed
			
			MapManager.maxScrollSpeed = 100;
			// The AI freeze deadline is pushed 20 steps ahead on every ready step, so enemies stay
			// frozen until play starts.
			freezeAIFrame = Common.FrameCount () + 20;
			// The map spawns on step 10. The master client also publishes the stage name to the
			// room.
			if (stateFrame == 10) {
				MapManager.GetInstance ().spawnMap ();
				if (PhotonNetwork.player.isMasterClient) {
					PhotonMenu.getInstance ().setMapName ("stage" + stageID);
				}
			}
			//spawn player
			if (stateFrame > 10 && stateFrame % 30 == 0) {


				if (isMulti) {
					GameObj gameObj = MapManager.GetInstance ().spawnPlayer (Common.getMyPlayerID (), PhotonNetwork.playerName, mySkinID);
					gameObj.invFrame = Common.FrameCount () + 60;
					gameObj.controllerID = getFirstControllerID ();
					playerList.Clear ();
					playerList.Add (gameObj);
					Common.GetInstance ().sendSpawnPlayer (Common.getMyPlayerID (), PhotonNetwork.playerName);
				}
				if (!Player.GetMyPlayer ()) {
					if (isLocalCoop ()) {
						playerList.Clear ();
						int playerCount = 0;
						for (int i = 0; i < controllers.Length; i++) {
							if (controllerJoined [i]) {
								string charName = GameSave.instance.equipListChar [playerCount % GameSave.instance.equipListChar.Count];
								playerCount++;
								int charID = getCharID (charName);
								string playerID = Common.getMyPlayerID ();
								// Co-op fighter IDs take suffixes _1, _2 and so on in join order.
								// Each gets its controller and its own colour on team 1, while map
								// 25 gives each player a separate team.
								if (playerCount > 0) {
									playerID = Common.getMyPlayerID () + "_" + playerCount;
								}
								GameObj gameObj = MapManager.GetInstance ().spawnPlayer (playerID, PhotonNetwork.playerName, charID);
								gameObj.invFrame = Common.FrameCount () + 60;
								playerList.Add (gameObj);
								gameObj.transform.position = gameObj.pos = CameraBound.current.getRndPos ();
								gameObj.controllerID = i;
								gameObj.GetComponent<Player> ().setHumanPlayer();
								gameObj.teamID = 1;
								gameObj.isOtherPlayer = false;
								gameObj.GetComponent<Player> ().colorID = playerCount;
								if (mapID == 25) {
									gameObj.teamID = playerCount + 1;
								}
							}
						}
					} else if (is1V1 || isRumble || isFFA || mapID == 25) {
						playerList.Clear ();
						GameObj gameObj = MapManager.GetInstance ().spawnPlayer (Common.getMyPlayerID (), PhotonNetwork.playerName, mySkinID);
						gameObj.invFrame = Common.FrameCount () + 60;
						gameObj.GetComponent<Player> ().colorID = 0;
						gameObj.controllerID = getFirstControllerID ();
							playerList.Add (gameObj);
					} else {
						playerList.Clear ();
						for (int i = 0; i < GameSave.instance.equipListChar.Count; i++) {
							string charName = GameSave.instance.equipListChar [i];
							for (int j = 0; j < MapManager.GetInstance().charList.Length; j++) {
								GameObject go = MapManager.GetInstance().charList[j];
								if (go && go.name == charName) {
									string playerID = Common.getMyPlayerID ();
									if (i > 0) {
										playerID = Common.getMyPlayerID () + "_" + i;
									}
									GameObj gameObj = MapManager.GetInstance ().spawnPlayer (playerID, PhotonNetwork.playerName, j);
									gameObj.transform.position = gameObj.pos = CameraBound.current.getRndPos ();
									playerList.Add (gameObj);
									gameObj.invFrame = Common.FrameCount () + 60;
									gameObj.GetComponent<Player> ().colorID = 1;
									if (i == 0) {
										gameObj.controllerID = getFirstControllerID ();
									} else {
										gameObj.isAI = true;
										gameObj.teamID = 1;
										gameObj.isOtherPlayer = false;
									}
								}
							}
						}
					}
				}
			}
			// The challenger banner freezes the player until A, SELECT or a dialog press. Jumping
			// `stateFrame` to 35 then skips the spawn waits already passed.
			if (dialogID == "challenger") {
				
				freezePlayerFrame = Common.FrameCount () + 2;
				if (getButtonDownAny ("BtnA") || getButtonDownAny ("SELECT")) {
					UICanvases .isPressOK = true;
				}
				if (UICanvases .isPressOK) {
					dialogID = string.Empty;
					GameObject.Destroy (objOverlay);
					stateFrame = 35;
					if (Player.GetMyPlayer ()) {
						Player.GetMyPlayer ().setState(Player.GetMyPlayer ().defaultState);
					}
					freezePlayerFrame = 0;
				}
			}
			// Play begins after step 120 once no overlay is open. The large text is removed and
			// the player display refreshed.
			if (stateFrame > 120 && objOverlay == false) {
				state = ST_GAME;
				GameObject.Destroy(objLargeText);
				updatePlayerDisplay ();
			}
		}
		if (stateFrame > 0) {

			// This is the shared setup for both ready and play, run on their first step.
			if (state == ST_GAME || state == ST_READY) {
				if (stateFrame == 1) {
					showLoading ();
					// The on-screen joystick is 23 percent of the screen height times the button
					// scale. A 1080-pixel screen at scale 1 gives 248.4 pixels.
					joySize = Screen.height * 0.23f * btnScale;
					// Map 1 keeps its checkpoint and camera bounds unless this is a fresh ready
					// step at checkpoint 0. Every other map resets them.
					bool hardReset = true;
					if (mapID == 1) {
						hardReset = state == ST_READY && CameraBound.checkPointID == 0;
					}
					GameObject.Destroy (objBG);
					GameObject.Destroy (objUI);
					Wave.blockWaveFrame = Common.FrameCount () + 120;
					currentRoomBound = null;
					objUI = Instantiate (objGameUI, Vector3.zero, Quaternion.identity);
					(objUI.transform.Find ("uimulti")).gameObject.SetActive (isMulti);
					// The stage label shows the checkpoint number for stage 1 and never shows less
					// than 1.
					int stID = stageID;
					if (stID == 1) {
						stID = (int)CameraBound.checkPointID;
					}
					if (stID < 1) {
						stID = 1;
					}
					(objUI.transform.Find ("uimulti/txtStage")).GetComponent<UnityEngine.UI.Text> ().text = 
					I2.Loc.ScriptLocalization.Get("STAGE_PRE") + " " + stID + I2.Loc.ScriptLocalization.Get("STAGE_POST") + "/" + MAX_STAGE_ID;

					//initialize ui layout
					for (int i = 0; i < 3; i++) {
						objUI.transform.Find ("gamebuttons/l" + i).gameObject.SetActive (i == btnLayoutID);
						objUI.transform.Find ("gamebuttons/l" + i).localScale = Vector3.one * btnScale;
					}
						objUI.GetComponent<UICanvases>().btnList [0] = (objUI.transform.Find ("gamebuttons/l"+btnLayoutID+"/btnGameA")).gameObject;
						objUI.GetComponent<UICanvases>().btnList [1] = (objUI.transform.Find ("gamebuttons/l"+btnLayoutID+"/btnGameB")).gameObject;
						objUI.GetComponent<UICanvases>().btnList [2] = (objUI.transform.Find ("gamebuttons/l"+btnLayoutID+"/btnGameX")).gameObject;
						objUI.GetComponent<UICanvases>().btnList [3] = (objUI.transform.Find ("gamebuttons/l"+btnLayoutID+"/btnGameY")).gameObject;
						objUI.GetComponent<UICanvases>().btnList [5] = (objUI.transform.Find ("gamebuttons/l"+btnLayoutID+"/btnGameX/chargex")).gameObject;
						objUI.GetComponent<UICanvases>().btnList [6] = (objUI.transform.Find ("gamebuttons/l"+btnLayoutID+"/btnGameY/chargey")).gameObject;
						objUI.GetComponent<UICanvases>().btnList [7] = (objUI.transform.Find ("gamebuttons/l"+btnLayoutID+"/btnGameY/btnchargesuper")).gameObject;
					if (hardReset) {
						CameraBound.checkPointID = 0;
						CameraBound.currentBoundID = 0;
						MapManager.defaultSpawnPos = Vector3.zero;
						MapManager.checkPointPos = Vector3.zero;
						if (CameraBound.current != null) {
							CameraBound.bounds.center = Vector3.zero;
							CameraBound.bounds.extents = new Vector3 (10, 10, 10);
						}
						// Map 1 stages 2 to 5 start at their matching checkpoint after a hard
						// reset.
						if (mapID == 1 && stageID == 2) {
							CameraBound.checkPointID = 2;
							print ("goto brock");
						}
						if (mapID == 1 && stageID == 3) {
							CameraBound.checkPointID = 3;
						}
						if (mapID == 1 && stageID == 4) {
							CameraBound.checkPointID = 4;
						}
						if (mapID == 1 && stageID == 5) {
							CameraBound.checkPointID = 5;
						}
					}
					PickupWeapon.bombList.Clear ();
					stageDamage = 0;
					maxBossHP = 0;
					bossList.Clear ();
					// The first crate arrives after 1000 to 3400 steps, or after 600 to 3600 on
					// map 1. After that, one arrives every 2400 steps.
					crateFrame = Common.FrameCount () + 1000 + Common.Rnd (2400);
					if (mapID == 1) {
						crateFrame = Common.FrameCount () + 600 + Common.Rnd (3000);
					}
			
				}
				if(state == ST_READY && stateFrame == 60 && mapID == 1 && freezePlayerFrame != 0){
					uiLetterBox.SetActive (true);
					uiLetterBox.GetComponent<Animation> ().Play ("fadeinLetterbox");
				}

				hasIdleWait = false;
				if (mapID == 1 || mapID == 10 || mapID == 11 || mapID == 20 || mapID == 23) {
					hasIdleWait = true;
				}
				// Once the player freeze ends, the UI and letterbox fade-out run. The X/Y charge
				// fills track the fighter, and the super button shows only at full Y charge.
				if (Common.FrameCount () > freezePlayerFrame) {
					if (objUI && (objUI.GetActive ()) == false) {
						objUI.SetActive (true);
					}
					if (uiLetterBox.GetActive () && uiLetterBox.GetComponent<Animation>().isPlaying == false) {
						uiLetterBox.GetComponent<Animation>().Play ("fadeoutLetterbox");
					}
					Player player = Player.GetMyPlayer ();
					if (myItem != null && player && objUI && (objUI.GetComponent<UICanvases> ())) {
						objUI.GetComponent<UICanvases>().btnList [5].GetComponent<UnityEngine.UI.Image> ().fillAmount = player.chargeRatioX;
						objUI.GetComponent<UICanvases>().btnList [6].GetComponent<UnityEngine.UI.Image> ().fillAmount = player.chargeRatioY;
						setActive((objUI.GetComponent<UICanvases>().btnList [3]), (myItem.hasSuper || myItem.hasGesture));
						setActive((objUI.GetComponent<UICanvases>().btnList [6]), myItem.hasSuper);
						setActive((objUI.GetComponent<UICanvases>().btnList [7]), myItem.hasSuper && player.chargeRatioY >= 1);
					}
				}
				// The delayed stage music starts on the exact step set at ready, as long as a
				// camera bound exists.
				if (Common.FrameCount () == playMusicFrame && CameraBound.current) {
					Common.PlayMusic (getBGM (mapID, CameraBound.currentBoundID));
				}
				
				// The controller's PAUSE or Escape clicks the on-screen pause button when it
				// exists. The 60-step block stops a held Escape from toggling it back.
				if ((isControllerControl && ReInput.isReady && getButtonDownAny ("PAUSE")) || (Input.GetKey (KeyCode.Escape) && blockButtonCount <= 0 && (objPopupOverlay == false))) {
					if (GameObject.Find ("btnPause") && GameObject.Find ("btnPause").GetComponent<UnityEngine.UI.Button> ()) {
						(GameObject.Find ("btnPause").GetComponent<UnityEngine.UI.Button> ().onClick).Invoke ();
						blockButtonCount = 60;
					}
				}
				// For each human fighter, holding A past 10 steps shows a charge effect above it.
				// On release, a hold longer than 20 steps schedules the charged release for the
				// next step.
				for (int i = 0; i < playerList.Count; i++) {
					GameObj gameObj = (GameObj)playerList [i];
					Player player = null;
					if (gameObj) {
						player = gameObj.GetComponent<Player> ();
					}
					if (player && player.isAI == false) {
						int controllerID = player.controllerID;
						if (player.kPressA > 10) {
							chargeFrame [controllerID] = player.kPressA;
							if (!player.objCharge) {
								player.objCharge = GameObject.Instantiate (MapManager.GetInstance ().fxList [13], player.pos, Quaternion.identity);
								player.objCharge.transform.parent = player.transform;
							}
							player.objCharge.transform.position = player.pos + Vector3.up * 1.5f + Vector3.back;
						} else {
							if (player.objCharge) {
								GameObject.Destroy (player.objCharge);
							}
							if (chargeFrame [controllerID] > 20) {
								chargeFrame [controllerID] = 0;
								releaseChargeFrame [controllerID] = Common.FrameCount () + 1;
							}
						}
					}
				}
				
				// While an overlay is open, the game UI is hidden and waves are held back.
				if (objUI) {
					if (objOverlay) {
						Wave.blockWaveFrame = Common.FrameCount () + 2;
					}
					setActive(objUI,  objOverlay == null);
				}
				if (Common.FrameCount () >= crateFrame && isBombStage == false && isMulti == false) {
					crateFrame += 2400;
					spawnCrate ();
				}
				// A change in screen width recentres both joysticks. At 1080 pixels high and scale
				// 1, they sit at x = 258.4 and y = 1188 − 258.4 = 929.6.
				if (stateFrame > 1 && oldWidth != Screen.width) {
					joySize = Screen.height * 0.23f * btnScale;
					touchID [0] = -1;
					touchID [1] = -1;
					for (int i = 0; i < MAX_JOY; i++) {
						joyX [i] = joyStartX [i] = joySize + 10;
						joyY [i] = joyStartY [i] = Screen.height * 1.1f - (joySize + 10);
					}
				}
				if (Input.GetMouseButton (0)) {
					mousePressFrame0++;
				} else {
					mousePressFrame0 = 0;
				}
				oldWidth = Screen.width;
				// The score is sent every 180 global steps, on those where the step count mod 180
				// is 10.
				if(Common.FrameCount () % 180 == 10){
					Common.GetInstance().sendScore();
				}
				// Screen recording is paused and resumed to match the game's pause state.
				if (isPaused && Everyplay.IsPaused () == false) {
					if (uiEveryPlay.GetInstance ()) {
						uiEveryPlay.GetInstance ().PauseRecording ();
					}
				}
				if (isPaused == false && Everyplay.IsPaused () == true) {
					if (uiEveryPlay.GetInstance ()) {
						uiEveryPlay.GetInstance ().ResumeRecording ();
					}
				}
				// On step 15, the loading screen hides and recording starts.
				if (stateFrame == 15) {
					hideLoading ();
					startEveryPlayRecording ();
				}
			}
		}
		// On the first step of any state, `doDisableABXY` runs last, after that state's UI is
		// built. Steps that returned early never reach this call.
		if (stateFrame == 1) {
			doDisableABXY ();
		}
	}
}
