/*
 * Handles several GameUI jobs: it dresses character models with outfit prefabs, switches game
 * states, scales AI and boss difficulty from mission difficulty, player count and game mode, runs
 * a cooldown-gated try button, and updates coin and level text. It also moves the gamepad
 * selection on the game-over continue box and plays the stage-clear sequence. Much of it shares
 * static state. setState zeroes stateFrame, and doStageClear acts only at particular stateFrame
 * values (1, 30, 80, 120 and the continue frame). Cooldown timestamps are saved through
 * ZPlayerPrefs under "cooldown_" plus an item name, and getCoolDownTime compares them with
 * getWaitTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public partial class GameUI : MonoBehaviour {

	/// <summary>
	/// First removes any attached outfit and shows the bare body mesh again. Then, for a
	/// non-negative outfitID, it instantiates outfitList[outfitID] and attaches it by its name
	/// prefix: "outfithead" prefabs go under the head and "outfitbody" prefabs under the body.
	/// </summary>
	public static void setOutfit(GameObject obj,int outfitID){
		Transform trHead = obj.transform.Find("body/head");
		Transform trBody = obj.transform.Find("body");
		// A model without a "body" child is left untouched.
		if(!trBody) {
			return;
		}
		Transform trOutfitHead = obj.transform.Find("body/head/outfithead");
		Transform trOutfitBody = obj.transform.Find("body/outfitbody");
		if(trOutfitHead) {
			Destroy(trOutfitHead.gameObject);
		}
		if(trOutfitBody) {
			Destroy(trOutfitBody.gameObject);
		}
		trBody.GetComponent<MeshRenderer>().enabled = true;
		// A negative outfitID means no outfit, so after the cleanup above the model keeps its
		// plain body.
		if(outfitID < 0) {
			return;
		}
		// Setting transform.parent keeps the world position, so each branch below resets the local
		// position, rotation and scale to seat the outfit exactly on its parent's origin.
		GameObject objOutfit = Instantiate(MapManager.GetInstance().outfitList[outfitID],Vector3.zero,Quaternion.identity);
		if(objOutfit.name.StartsWith("outfithead")) {
			objOutfit.transform.parent = trHead;
			objOutfit.transform.localPosition = Vector3.zero;
			objOutfit.transform.localEulerAngles = Vector3.zero;
			objOutfit.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
			// Instantiate adds "(Clone)" to the name. Renaming to the exact child name lets the
			// Find calls above locate and remove this outfit on the next call.
			objOutfit.name = "outfithead";
		}
		// A head outfit has just been renamed to "outfithead", so it cannot also match this
		// prefix, and at most one branch runs.
		if(objOutfit.name.StartsWith("outfitbody")) {
			objOutfit.transform.parent = trBody;
			trBody.GetComponent<MeshRenderer>().enabled = false;
			// In the outfit screen the body renderer is only disabled, which leaves it for a later
			// call to re-enable. Elsewhere the component is removed outright.
			if(state != ST_OUTFITS) {
				Destroy(trBody.GetComponent<MeshRenderer>());
			}
			objOutfit.transform.localPosition = Vector3.zero;
			objOutfit.transform.localEulerAngles = Vector3.zero;
			objOutfit.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
			objOutfit.name = "outfitbody";
		}
	}

	public static void setState(int newState){
		// hadPopedInCurrentState is cleared only on a real change of state, so setting the same
		// state again keeps it.
		if (state != newState){
			hadPopedInCurrentState = false;
		}
		runningTextFrame = 0;
		// Either way prevState ends up holding the outgoing state, and the store check below
		// relies on that to log whether anything was bought before leaving the store.
		if (prevState != state) {
			prevState = state;
		}
		if (prevState == ST_STORE) {
			if (!hasPurchased) {
				CustomLog("storeNothing");
			}
			if (hasPurchased) {
				CustomLog("storeSomething");
			}
		}
		// Entering any state also unpauses, restarts the frame counter, turns the camera on and
		// hides every wallpaper sprite.
		state = newState;
		isPaused = false;
		stateFrame = 0;
		MyCamera.getInstance().GetComponentInChildren<Camera>().enabled = true;
		for (int i=0;i<MyCamera.getInstance().wallPaper.Length;i++){
			if (MyCamera.getInstance().wallPaper[i]){
				MyCamera.getInstance().wallPaper[i].GetComponent<SpriteRenderer>().enabled = false;
			}
		}
		if (GetInstance().uiLetterBox.GetActive()){
			GetInstance().uiLetterBox.GetComponent<Animation>().Play("fadeoutLetterbox");
		}

		if (GooglePlaySaveManager.isSignedIn) {
			if(state == ST_WORLDMAP || state == ST_TITLE) {
				Debug.Log("setState loadSnapshot");
			}
		}
		// The Rewired object is switched off only in the ready state without controller control,
		// and switched on for every other case.
		if (state == ST_READY && !isControllerControl) {
			if (GetInstance().objRewired) {
				GetInstance().objRewired.SetActive(false);
			}
		} else {
			if (GetInstance().objRewired) {
				GetInstance().objRewired.SetActive(true);
			}
		}
	}

	public static void updateDiff(){
		// Diff 1 maps to 0 and diff 5 maps to 1, and each player beyond the first adds 0.15. For
		// example, diff 3 with two players gives 0.5 + 0.15 = 0.65. Diff 5 with three players
		// would give 1.3, which is capped to 1.2.
		float automatic_ratio = (currentMission.diff - 1) / 4.0f;
		float extraPlayers = getPlayerCount() - 1;
		automatic_ratio += (extraPlayers) * 0.15f;
		if (automatic_ratio > 1.2f){
			automatic_ratio = 1.2f;
		}
		aiCirclePercent = 5;
		aiPersuePercent = 12;
		aiJumpSpeedRatio = 0.6f + automatic_ratio * 0.8f;
		bossStunRatio = 1.0f;
		// Each extra player takes 20 points off the boss stun percent, down to a floor of 40. With
		// four players this gives 100 - 60 = 40.
		bossStunPercent = 100-extraPlayers * 20;
		if (bossStunPercent < 40){
			bossStunPercent = 40;
		}
		aiStunRatio = 1.5f - automatic_ratio * 0.6f;
		aiWalkRatio = 0.35f + automatic_ratio * 0.3f;
		aiThinkRatio = 4f - automatic_ratio * 3f;
		aiBaseDamageRatio = aiDamageRatio = 0.6f + automatic_ratio * 0.4f;
		aiHPRatio = 1f + automatic_ratio * 1.2f + extraPlayers * 0.1f;
		bossHPRatio = 1f + automatic_ratio * 1.5f;
		// This overwrites the bossStunRatio of 1.0 set above: 1 minus 0.2 per extra player,
		// floored at 0.5.
		bossStunRatio = 1 - extraPlayers * 0.2f;
		if (bossStunRatio < 0.5f){
			bossStunRatio = 0.5f;
		}
		if (mapID == 23){
			aiHPRatio = 0.8f + automatic_ratio * 1.0f + extraPlayers*0.1f;
		}
		// The mode blocks below run in order and each one overwrites the values it sets. If
		// several flags are true, the last matching block wins for those fields.
		if (is2dMap(currentMission.mapID)){
			aiBaseDamageRatio = aiDamageRatio = 0.6f + automatic_ratio * 1f;
			aiStunRatio = 1.2f - automatic_ratio * 0.4f;
			aiWalkRatio = 0.3f + automatic_ratio * 1f;
			aiThinkRatio = 3f - automatic_ratio * 0.6f;
			bossHPRatio = 1.2f + automatic_ratio * 1.8f + extraPlayers * 0.2f;
		}
		if (is1V1){
			bossHPRatio = 1.3f + automatic_ratio * 2.2f + extraPlayers * 0.2f;
			aiHPRatio = 0.9f + automatic_ratio * 1f + extraPlayers * 0.1f;
			aiBaseDamageRatio = aiDamageRatio = 0.7f + automatic_ratio * 1.5f;
			aiStunRatio = 1.2f - automatic_ratio * 0.6f;
			aiWalkRatio = 0.7f + automatic_ratio * 1.4f;
			aiThinkRatio = 4f - automatic_ratio * 3f - extraPlayers * 0.2f;
			bossStunPercent = 100-extraPlayers * 25;
			if (bossStunPercent < 40){
				bossStunPercent = 40;
			}
			bossStunRatio = 1.2f - extraPlayers * 0.15f;
			if (bossStunRatio < 0.5f){
				bossStunRatio = 0.5f;
			}
		}
		if (isFFA){
			bossHPRatio = 1.4f + automatic_ratio * 1.1f;
			aiHPRatio = 0.5f;
			aiBaseDamageRatio = aiDamageRatio = 0.6f + automatic_ratio * 0.8f;
			aiStunRatio = 1.2f - automatic_ratio * 0.4f;
			aiWalkRatio = 0.4f + automatic_ratio * 0.4f;
			aiThinkRatio = 4f - automatic_ratio * 1f;
		}
		// Bomb FFA first takes the FFA values above and then replaces every ratio that block set.
		if (isBombStage && isFFA){
			bossHPRatio = 0.7f + automatic_ratio * 0.7f;
			aiHPRatio = 0.6f;
			aiBaseDamageRatio = aiDamageRatio = 0.8f + automatic_ratio * 0.8f;
			aiStunRatio = 1.2f - automatic_ratio * 0.4f;
			aiWalkRatio = 0.6f + automatic_ratio * 0.4f;
			aiThinkRatio = 3f - automatic_ratio * 1f;
		}
		if (isRumble){
			bossHPRatio = 1f + automatic_ratio * 1.2f;
			// A single player (extraPlayers 0) gets aiHPRatio 0.5; three players give 0.5 + 2*0.1 =
			// 0.7.
			aiHPRatio = 0.5f + extraPlayers * 0.1f;
			aiBaseDamageRatio = aiDamageRatio = 0.7f + automatic_ratio * 0.4f + extraPlayers * 0.05f;
			aiStunRatio = 1.5f - automatic_ratio * 0.5f;
			aiWalkRatio = 0.3f + automatic_ratio*0.2f;
			aiThinkRatio = 5f - automatic_ratio*1.5f;
			bossStunPercent = 100;
			bossStunRatio = 1;
		}
		// Some modes can push aiThinkRatio below zero. For example, 1v1 with ratio 1.2 and three
		// extra players gives 4 - 3.6 - 0.6 = -0.2, which this clamps to 0.1.
		if (aiThinkRatio < 0.1f){
			aiThinkRatio = 0.1f;
		}
	}

	private bool isAdsReady() {
		return false;
	}

	public void updateCoolDownUI(){
		if (!objUI){
			return;
		}
		GameObject objTry = objUI.transform.Find("btnTry").gameObject;
		if (myItem != null && objTry){
			if (!isAdsReady()){
				objTry.SetActive(false);
			}
			//show normal + cool down
			string cd = getCoolDownTime(myItem.name);
			if (cd == "TRY"){
				objTry.transform.Find("txtBuy").GetComponent<Text>().text = I2.Loc.ScriptLocalization.Get(cd);
			} else {
				objTry.transform.Find("txtBuy").GetComponent<Text>().text = cd;
			}
			//workaround
			if (!objTry.GetComponent<Button>().interactable && cd == "TRY"){
				GameUI.doDisableABXY();
			}
			objTry.GetComponent<Button>().interactable = cd == "TRY";
			objTry.transform.Find("imageMoney").gameObject.SetActive(!objTry.GetComponent<Button>().IsInteractable());
			objTry.transform.Find("imageMoney").gameObject.SetActive(objTry.GetComponent<Button>().IsInteractable());
		}
	}



	static int getWaitTime(){
		// The wait is 180 seconds plus 300 seconds for each unlocked stage, capped at 10800
		// seconds (three hours). For example, five unlocked stages give 180 + 1500 = 1680 seconds.
		// The cap first applies at 36 stages, which would give 10980 seconds.
		int waitTime = 180 + GameSave.instance.unlockedStageID[GameUI.saveRecordID] * 60 * 5;
		if (waitTime > 180 * 60){
			waitTime = 180 * 60;
		}
		return waitTime;
	}

	string getCoolDownTime(string name){
		// remainTime is really the time elapsed since the timestamp was saved. The wait left is
		// waitTime minus that value.
		double savedTime = ZPlayerPrefs.GetDouble("cooldown_" + name);
		double remainTime = (Common.getTimeSec() - savedTime);
		double waitTime = getWaitTime();
		if (remainTime < waitTime){
			// The format depends on the largest unit: "h:m" when an hour or more is left, "m:s"
			// when minutes are left, else seconds. For example, a 1680-second wait with 100
			// seconds elapsed leaves 1580 seconds, shown as " 26m:20s".
			TimeSpan t = TimeSpan.FromSeconds(waitTime - remainTime);
			string answer = string.Empty;
			if (t.Hours > 0){
				answer = I2.Loc.ScriptLocalization.Get("Buy Now or Try Again in") + string.Format(" {0:D2}h:{1:D2}m", t.Hours, t.Minutes);
			}else if (t.Hours == 0 && t.Minutes > 0){
				answer = I2.Loc.ScriptLocalization.Get("Buy Now or Try Again in") + string.Format(" {0:D2}m:{1:D2}s", t.Minutes, t.Seconds);
			}else if (t.Hours == 0 && t.Minutes == 0){
				answer = I2.Loc.ScriptLocalization.Get("Buy Now or Try Again in") + string.Format(" {0:D2}s", t.Seconds);
			}else{
				Debug.LogError("cool down time error");
				answer = "TRY";
			}
			return answer;
		}
		return "TRY";
	}

	void setCoolDownTime(string name){
		// An empty name is skipped, so no bare "cooldown_" key is written.
		if (name != string.Empty){
			ZPlayerPrefs.SetDouble("cooldown_" + name, Common.getTimeSec());
		}
	}

	void updateCoinUI(){
		if (!objUI){
			return;
		}
		if (objUI.transform.Find("txtGangLv")){
			objUI.transform.Find("txtGangLv").GetComponent<Text>().text = I2.Loc.ScriptLocalization.Get("Gang") + " " + I2.Loc.ScriptLocalization.Get("Lv.") + GameSave.instance.myLevel;
			objUI.transform.Find("imagelevelbar2").GetComponent<Image>().fillAmount = GameSave.instance.myXP / getMaxXP(GameSave.instance.myLevel);
		}
		// Coins are padded with zeros to four digits: 7 shows "0007" and 42 shows "0042". From
		// 1000 up the number is shown as it is.
		if (GameSave.instance.myCoin < 10){
			objUI.transform.Find("txtMoney").GetComponent<Text>().text = "000" + GameSave.instance.myCoin;
		}else if (GameSave.instance.myCoin < 100){
			objUI.transform.Find("txtMoney").GetComponent<Text>().text = "00" + GameSave.instance.myCoin;
		}else if (GameSave.instance.myCoin < 1000){
			objUI.transform.Find("txtMoney").GetComponent<Text>().text = "0" + GameSave.instance.myCoin;
		}else{
				objUI.transform.Find("txtMoney").GetComponent<Text>().text = "" + GameSave.instance.myCoin;
		}
		if (objUI.transform.Find("txtContinue")){
			objUI.transform.Find("txtContinue").GetComponent<Text>().text = "" + GameSave.instance.myContinue;
		}
	}

	public void LateUpdate () {
		// Runs after every Update, so pausedUpdate and the keyboard handling see input and state
		// changes made earlier in the same frame.
		pausedUpdate();
		doKeyboardUI();
		focusSelectedButton();
	}

	public static void doDisableABXY(){
		// The A/B/X/Y button icons are hidden when the controller is not in use, or when keyboard
		// or escape-only control is active.
		if (!isControllerControl || isKeyboardControl || isEscapeOnly){
			disableObjsWithName("btnIconA");
			disableObjsWithName("btnIconB");
			disableObjsWithName("btnIconX");
			disableObjsWithName("btnIconY");
		}
	}

	public static void enableObjsWithName(string a_name) {
		// FindObjectsOfTypeAll also returns inactive objects, which this method needs because the
		// objects it re-activates are inactive. The disable method below can use
		// FindObjectsOfType, which returns only active objects.
		var gos = Resources.FindObjectsOfTypeAll<GameObject>().Where(obj => obj.name == a_name);
		foreach(GameObject go in gos) {
			go.SetActive(true);
		}
	}

	public static void disableObjsWithName(string a_name){
		GameObject[] objs = (GameObject[])FindObjectsOfType(typeof(GameObject));
		foreach (GameObject obj in objs) {
			if (obj.name == a_name){
				obj.SetActive(false);
			}
		}
	}

	public IEnumerator LoadCampaign() {
		// A coroutine: objCampaign stays unset until the load finishes, and it becomes null if the
		// asset is missing or is not a GameObject.
		ResourceRequest request = Resources.LoadAsync("bootclubcampaign");
		yield return request;
		objCampaign = request.asset as UnityEngine.GameObject;
		print("objCampaign="+objCampaign);
	}

	void pausedUpdate () {
		if (state != ST_TITLE){
			EnterReward.instance.onHideSelf ();
		}
		if (state == ST_GAMEOVER) {
			
			Selectable prevButton = selectedButton;
			if (msgBoxStatus == "continue?" && ReInput.isReady && isControllerControl) {

				// A direction with no neighbour falls back to a perpendicular neighbour of the
				// button selected at the start of this frame: up to left, down to right, left to
				// up, right to down. If nothing is found, the selection stays where it was.
				if (getButtonDownAny("UP")){
					selectedButton = selectedButton.FindSelectableOnUp();
					if (!selectedButton){
						selectedButton = prevButton.FindSelectableOnLeft();
					}
				}
				if (getButtonDownAny("DOWN")){
					selectedButton = selectedButton.FindSelectableOnDown();
					if (!selectedButton){
						selectedButton = prevButton.FindSelectableOnRight();
					}
				}
				if (getButtonDownAny("LEFT")){
					selectedButton = selectedButton.FindSelectableOnLeft();
					if (!selectedButton){
						selectedButton = prevButton.FindSelectableOnUp();
					}
				}
				if (getButtonDownAny("RIGHT")){
					selectedButton = selectedButton.FindSelectableOnRight();
					if (!selectedButton){
						selectedButton = prevButton.FindSelectableOnDown();
					}
				}
				if (!selectedButton){
					selectedButton = prevButton;
				}
				// Select is called only when the selection actually moved.
				if (selectedButton != prevButton){
					selectedButton.Select();
				}

				if (getButtonDownAny("BtnB")){
					GameObject btnBack = GameObject.Find("btnBack");
					if (btnBack){
						btnBack.GetComponent<Button>().onClick.Invoke();
					}
				}

				if (getButtonDownAny("BtnA") || getButtonDownAny("SELECT")){
					selectedButton.GetComponent<Button>().onClick.Invoke();
				}
			}
		}
	}

	void doStageClear() {
		// Frame 1 of the clear sequence. It counts the win, runs at half speed except on map 23,
		// hides the UI and calls MapManager.nuke for id 20, plus ids 6 to 19 in FFA.
		if(stateFrame == 1) {
			winCount++;
			if (mapID != 23){
				Time.timeScale = 0.5f;
			}
			isWin = true;
			objUI.SetActive(false);
			MapManager.nuke(20);
			if(isFFA) {
				for(int i = 6; i < 20; i++) {
					MapManager.nuke(i);
				}
			}
			if (isMulti){
				GameUI.incrementAchievement("ACHIEVEMENT_ID_1", 1);
				GameUI.incrementAchievement("ACHIEVEMENT_ID_2", 1);
				// In multiplayer, a character with status 0 or 3 whose try count is used up is
				// swapped back to charjimothy in both the equip list and the character and skin
				// ids.
				if (GameSave.instance.charStatus[myCharID] == 0 || GameSave.instance.charStatus[myCharID] == 3){
					if (GameSave.instance.charTryCount[myCharID] <= 0){
						GameSave.instance.equipListChar.Clear();
						GameSave.instance.equipListChar.Add("charjimothy");
						print("char expired");
						myCharID = mySkinID = getCharID("charjimothy");
					}
				}
			}
			if (mapID == 1){
				if ((int)CameraBound.checkPointID == 5){
					unlockAchievement("ACHIEVEMENT_ID_3");
				}
			}
			if (stageID == 14){
				unlockAchievement("ACHIEVEMENT_ID_4");
			}
			if (stageID == 22){
				unlockAchievement("ACHIEVEMENT_ID_5");
			}
			if (stageID == 34){
				unlockAchievement("ACHIEVEMENT_ID_6");
			}
			if (stageID == MAX_STAGE_ID){
				unlockAchievement("ACHIEVEMENT_ID_7");
			}
			CameraBound.current.setTransition(CameraBound.current.endTransition);
			// The analytics payload holds stageID plus one "equipListChar" key per equipped
			// character (equipListChar0, equipListChar1, and so on), and each character also gets
			// its own winChar_ event.
			Dictionary<string, object> parameters_stageWin = new Dictionary<string, object>{
				{"stageID", stageID}
			};
			for(int i = 0; i < GameSave.instance.equipListChar.Count; i++) {
				string temp = GameSave.instance.equipListChar[i];
				parameters_stageWin.Add("equipListChar" + i, temp);
				CustomLog("winChar_" + temp);
			}
			CustomLog("stageWin", parameters_stageWin);
			CustomLog("stageWin_" + stageID);
		}
		// At frame 30 the KO text, letterbox and reward layer appear, except on map 23. The reward
		// layer is shown only in multiplayer.
		if(stateFrame == 30) {
			Destroy(objLargeText);
			objUI.SetActive(false);
			if (mapID != 23){
				objLargeText = Instantiate(objKO,Vector3.zero,Quaternion.identity);
				uiLetterBox.SetActive(true);
				uiLetterBox.GetComponent<Animation>().Play("fadeinLetterbox");
				GameObject.Find("rewardlayer").SetActive(isMulti);
				if (isMulti){
					//reward
					GameSave.instance.myCoin += Mathf.CeilToInt(currentMission.reward * 0.6f);
					//xp
					addXP(currentMission.reward * 0.6f);
					addXPChar(myCharID,prevReward * 0.2f);
					// The percentage shown is the full reward over the XP needed for the current
					// level. For example, 50 out of 200 shows "25%".
					float rewardXPRatio = (float)currentMission.reward / getMaxXP(GameSave.instance.myLevel);
					int percent = Mathf.RoundToInt(rewardXPRatio * 100);
					GameObject.Find("txtRewardXP").GetComponent<Text>().text = percent + "%";
					GameObject.Find("txtRewardMoney").GetComponent<Text>().text = "" + currentMission.reward;
					GameUI.saveRecord();
				}
				Common.PlayForcedSound("ko");
			}
		}
		if(stateFrame == 80 && mapID != 23) {
			Common.PlayMusic("bgmintermission");
			Time.timeScale = 1f;
			if (mapID == 1){
				// On map 1, reaching checkpoints 1 to 5 unlocks stages 2 to 6. These checks only
				// raise the record and never lower it.
				if ((int)CameraBound.checkPointID == 1 && GameSave.instance.unlockedStageID[GameUI.saveRecordID] < 2){
					GameSave.instance.unlockedStageID[GameUI.saveRecordID] = 2;
				}
				if ((int)CameraBound.checkPointID == 2 && GameSave.instance.unlockedStageID[GameUI.saveRecordID] < 3){
					GameSave.instance.unlockedStageID[GameUI.saveRecordID] = 3;
				}
				if ((int)CameraBound.checkPointID == 3 && GameSave.instance.unlockedStageID[GameUI.saveRecordID] < 4){
					GameSave.instance.unlockedStageID[GameUI.saveRecordID] = 4;
				}
				if ((int)CameraBound.checkPointID == 4 && GameSave.instance.unlockedStageID[GameUI.saveRecordID] < 5){
					GameSave.instance.unlockedStageID[GameUI.saveRecordID] = 5;
				}
				if ((int)CameraBound.checkPointID == 5 && GameSave.instance.unlockedStageID[GameUI.saveRecordID] < 6){
					GameSave.instance.unlockedStageID[GameUI.saveRecordID] = 6;
				}
				GameUI.saveRecord();
			}
		}
		// After frame 120 this is pushed two frames ahead on every call, so it always lies in the
		// future while the clear screen stays up.
		if (stateFrame > 120){
			Common.blockSendFrame = Common.FrameCount() + 2;
		}
		if(stateFrame == 120) {
			if(currentMission.endMsg.Length > 0 && !isMulti) {
				showDialog(currentMission.charList[0], currentMission.endMsg);
			}
			UnityEngine.Object.Destroy(objLargeText);
			if (mapID != 23){
				// Team-1 players are healed by a full maxHP and clamped, which always leaves them
				// at full health.
				foreach(DictionaryEntry myDE in MapManager.objectMap) {
					GameObj obj = (GameObj)myDE.Value;
					Player player = null;
					if(obj) {
						player = obj.GetComponent<Player>();
					}
					if(player && player.teamID == 1) {
						player.hp += player.maxHP * 1f;
						if(player.hp > player.maxHP) {
							player.hp = player.maxHP;
						}
					}
				}
			}
			if(!isMulti && mapID == 1 && isLocalCoop()) {
				for(int q = 0; q < controllers.Length; q++) {
					if(controllerJoined[q]) {
						GameObj objPlayer = (GameObj)playerList[q];
						if(!objPlayer) {
							// Each joined controller without a player gets the character at its
							// own index in the equip list, or the first entry when the list is
							// shorter.
							string charSkin = GameSave.instance.equipListChar[0];
							if(q < GameSave.instance.equipListChar.Count) {
								charSkin = GameSave.instance.equipListChar[q];
							}
							for(int i = 0; i < MapManager.GetInstance().charList.Length; i++) {
								GameObject charObj = MapManager.GetInstance().charList[i];
								if(charObj && charObj.name == charSkin) {
									string id = Common.getMyPlayerID();
									// The first controller uses the plain player id, and each
									// later controller adds "_" and its index, for example "id_2".
									if(q > 0) {
										id = Common.getMyPlayerID() + "_" + q;
									}
									objPlayer = MapManager.GetInstance().spawnPlayer(id,PhotonNetwork.playerName,i);
									playerList[q] = objPlayer;
									objPlayer.teamID = 1;
									objPlayer.GetComponent<Player>().colorID = q;
									objPlayer.GetComponent<Player>().setHumanPlayer();
									objPlayer.isOtherPlayer = false;
									objPlayer.controllerID = q;
								}
							}
						}
					}
				}
			} else if(!Player.GetMyPlayer() && mapID == 1) {
				GameObj myPlayer = MapManager.GetInstance().spawnPlayer(Common.getMyPlayerID(),PhotonNetwork.playerName,GameUI.mySkinID);
				// A player respawned on map 1 gets 120 frames of invulnerability, and the spawn is
				// also sent over the network.
				myPlayer.invFrame = Common.FrameCount() + 120;
				Common.GetInstance().sendSpawnPlayer(Common.getMyPlayerID(),PhotonNetwork.playerName);
				
			}
		}
		bool doContinue = false;
		// While an overlay is up (outside map 1), players are frozen for two frames at a time,
		// joystick input is zeroed and every player is reset to its default state. Pressing A or
		// SELECT removes the overlay and continues.
		if(objOverlay && mapID != 1) {
			freezePlayerFrame = Common.FrameCount() + 2;
			for(int q = 0; q < playerList.Count; q++) {
				joyX[q] = joyY[q] = 0;
				GameObj objPlayer = (GameObj)playerList[q];
				if(objPlayer) {
					objPlayer.setState(objPlayer.defaultState);
				}
			}
			for(int q = 0; q < controllers.Length; q++){
				if (getButtonDownAny("BtnA") || getButtonDownAny("SELECT")){
					UICanvases.isPressOK = true;
				}
			}
			if (UICanvases.isPressOK){
				doContinue = true;
				UnityEngine.Object.Destroy(objOverlay);
			}
		}
		// Without an overlay, the sequence continues on its own at frame 420 in multiplayer or
		// frame 180 in single player.
		int continueFrame = isMulti ? 420 : 180;
		if(stateFrame == continueFrame && !objOverlay) {
			doContinue = true;
		}

		// In multiplayer the generic continue is cancelled; progress happens only at frame 425,
		// after the fade from 390.
		// The campaign map returns early until boundary 5 is reached.
		if (isMulti){
			if (mapID == 1 && CameraBound.currentBoundID < 5){
				return;
			}
			doContinue = false;
			// Frame 390 in multiplayer, 30 frames before the continue frame.
			if (stateFrame == -30 + continueFrame){
				targetOpacityWhite = 1.0f;
			}
			if (stateFrame == continueFrame + 5){
				// Unlocks the next stage only if the record is lower, so replaying an earlier
				// stage never lowers progress.
				if (GameSave.instance.unlockedStageID[saveRecordID] < stageID + 1){
					GameSave.instance.unlockedStageID[saveRecordID] = stageID + 1;
				}
				GameUI.saveRecord();
				if (mapID == 23){
					if (CameraBound.currentBoundID >= 4){
						print("END!");
						UnityEngine.Object.Destroy(objUI);
						MapManager.removeRooms();
						Player.player = null;
						setState(ST_STORY0 + 6);
						PhotonMenu.getInstance().Disconnect();
					}else{
						print("continue casino " + CameraBound.currentBoundID);
						// Assigning state directly, instead of calling setState, keeps stateFrame
						// and the other values setState would reset, while play goes back to the
						// next casino section.
						state = ST_GAME;
						bossList.Clear();
						return;
					}
				}else{
					UnityEngine.Object.Destroy(objUI);
					MapManager.removeRooms();
					Player.player = null;
					print("continue multi");
					// The next multiplayer stage is never below 6: stage 3 moves to 4 and is
					// raised to 6, while stage 6 moves to 7.
					stageID++;
					if (stageID <= 6){
						stageID = 6;
					}
					initStage();
					setState(ST_READY);
				return;
				}

			}
		}
		if(doContinue) {
			bool doUnlockStage = true;
			// On map 1 the stage is unlocked only after boundary 5 has been passed, which also
			// marks the campaign as beaten.
			if (mapID == 1){
				//do not update record if not beat last checkpoint
				if (CameraBound.currentBoundID >= 5){
					GameSave.instance.beatCampaign = true;
					doUnlockStage = true;
				}else{
					doUnlockStage = false;
				}
			}
			if (mapID == 23){
				if (CameraBound.currentBoundID >= 4){
					print("END SOLO!");
					UnityEngine.Object.Destroy(objUI);
					MapManager.removeRooms();
					Player.player = null;
					setState(ST_STORY0 + 6);
				}else{
					print("continue casino solo " + CameraBound.currentBoundID);
					state = ST_GAME;
					bossList.Clear();
					return;
				}
			}
			if (doUnlockStage){
				if (GameSave.instance.unlockedStageID[saveRecordID] < stageID + 1){
					GameSave.instance.unlockedStageID[saveRecordID] = stageID + 1;
					// hasDraft is set only when one of these stages newly unlocks the next stage,
					// not when the stage is replayed.
					if(stageID == 6 || stageID == 13 || stageID == 22 || stageID == 32) {
						hasDraft = true;
					}
				}
				MapManager.removeRooms();
                // Finishing stages 8, 14, 27, 34 or the last stage leads to a story state. Every
                // other stage goes to the result screen.
                if (stageID == 8) {
					setState(ST_STORY0 + 2);
				} else if (stageID == 14) {
					setState(ST_STORY0 + 3);
				} else if (stageID == 27) {
					setState(ST_STORY0 + 4);
				} else if (stageID == 34) {
					setState(ST_STORY0 + 5);
				} else if (stageID == MAX_STAGE_ID) {
					setState(ST_STORY0 + 6);
				} else {
					setState(ST_RESULT);
				}
				// Once the state has moved on, the full mission reward is added as both XP and
				// coins.
				if (state != ST_STAGECLEAR) {
					Debug.Log("valvito:" + currentMission.reward + "/" + currentMission.reward);
					addXP(currentMission.reward);
					GameSave.instance.myCoin += currentMission.reward;
				}
			}
    		// The record is saved on every continue, even when the stage was not unlocked.
    		saveRecord();
		}
	}
}
