/*
 * Per-state update routines for the player, each keyed on stateFrame, with the stateFrame==1
 * branch doing one-time entry setup such as animations, damage values and physics tuning. doGrab
 * and doGrabbed form a pair: each side looks the other up in MapManager.objectMap by ID, and the
 * held side releases itself once the grabber leaves S_GRAB. doDog drives a pet with its own AI,
 * retargeting the closest enemy and claiming a left or right slot on it. doBike and doTank read
 * the stick and buttons for human riders and pulse an area-attack hitbox on a 60-frame cycle.
 */
using UnityEngine;
using System;

public partial class Player : Character
{
	void doBlock()
	{
		if(stateFrame==1){ // Blocking code
			blockCount++;
			// blockCount rises on each block entry, so from the sixth block onward every block
			// grants 120 frames of invincibility.
			if(blockCount>=6){ // Too many blocks, go invincible for a while
				invFrame = Common.FrameCount()+120;
			}
			isBlockReady = true;
			doAnim(crawlAnim, 0.0f);
			blockGrabFrame=0;
			// Atan2(dirX,-1) turns the player diagonally away: dirX=1 gives 135 degrees and
			// dirX=-1 gives -135 degrees.
			angle = Mathf.Atan2(dirX,-1);
			transform.eulerAngles = new Vector3(0,angle*180/Mathf.PI,0);
			velDamp.x = 0.9f;
			velDamp.z = 0.9f;
			grav.y = -0.02f;
			setShake(shakeDelay);
		}
		// If the player has horizontal velocity but did not move since last frame, the attacker is
		// in the way, so its controller is shoved by the opposite of vel.x.
		if(vel.x!=0 && oldPos.x==pos.x && objAttacker && objAttacker.control){ // Pushing enemy away
			objAttacker.control.Move(Vector3.right * -vel.x);
		}
		if(stateFrame>10 && control.isGrounded ){
			// The cosine of the stick angle is its z component (doBike adds it to vel.z), so -0.3
			// or less means the stick points toward negative z.
			if(isHuman && Mathf.Cos(GameUI.joyAngle[controllerID]) <= -0.3f){
				setState(GameObj.S_CRAWL); // Hold back to crawl
			}else{
				setState(defaultState);
			}
		}
	}

	void doGrab()
	{
		if(stateFrame==1){ // Grabbing code
			isAutoInv = true; // Invincible while grabbing
			playSound("grab");
			GetComponent<Animation>().Play(grabAnim);
			GetComponent<Animation>()[hurtAnim].normalizedTime = 1;
			// Cleared after playing, so each grab animation is used only once.
			grabAnim = null;
			fallDamage=100;
			damage = baseDamage*2;
			lockStateFrame = Common.FrameCount()+120; // Lock in couple of seconds, in case missing hand animation
		}
		GameObj grabbed = null;
		if(grabbedID!=null){
			grabbed = (GameObj)MapManager.objectMap[grabbedID];
		}
		// Only characters can be held; grabbing anything else ends the grab right away.
		if(grabbed && !grabbed.isChar){ // Stop grabbing for some objects
			setState(defaultState);
			return;
		}
		if(grabbed){
			if(stateFrame==1){
				grabbed.lockStateFrame = Common.FrameCount()+120;
			}
			if(isPlatformer){
				grabbed.pos.z = pos.z;
				grabbed.transform.position=grabbed.pos;
			}
			// The offset from the held object to charDummy is applied through its controller,
			// which can be stopped by collisions, so pos is then read back from the transform.
			Vector3 grabPos = charDummy.transform.position-grabbed.transform.position;
			grabbed.control.Move(grabPos);
			grabbed.pos = grabbed.transform.position; // Force the thing to be at grab location
			grabbed.transform.eulerAngles = charDummy.transform.eulerAngles;
			// Zeroing its own motion keeps the held object's physics from pulling it out of the
			// hold before the next frame.
			grabbed.vel = Vector3.zero;
			grabbed.grav = Vector3.zero;
			grabbed.steer = Vector3.zero;
		}
		if(isAutoInv){ // Invincible while grabbing
			// Refreshed every frame, so invincibility lasts for the whole grab and about 10 frames
			// after it.
			invFrame = Common.FrameCount()+10;
		}
	}

	void doGrabbed()
	{
		if(stateFrame==1){
			GetComponent<Animation>().Play(hurtAnim);
			GetComponent<Animation>()[hurtAnim].normalizedTime = 1;
		}
		invFrame = Common.FrameCount()+10; // This can't be overriden
		GameObj grabber = null;
		if(grabberID!=null){
			grabber = (GameObj)MapManager.objectMap[grabberID];
		}
		// This is the counterpart to doGrab: the held side ends itself, so the grabber never has
		// to release it explicitly.
		if(!grabber || grabber.state != GameObj.S_GRAB ){ // Stop grabbed if the grabber is gone or no longer grabbing
			setState(defaultState);
		}
	}

	void doRebound()
	{
		if(stateFrame==1){
			doAnim(reboundAnim,1);
			reboundAnim = null;  // One shot
		}
	}

	void doLand()
	{
		if(stateFrame==1){
			doAnim(landAnim,1);			
		}
	}

	void doLaunch()
	{
		if(stateFrame==1){
			doAnim(launchAnim,1);
		}
	}

	void doTrail()
	{
		// Trail objects destroy themselves after 120 frames in this state.
		if(stateFrame>120){
			Destroy(gameObject);
		}
	}

	void doSword()
	{
		if(stateFrame==1){
			shakeDelay = 3;
			fallDamage = 50;
			doAnim("itemswordattack",1);
		}
	}

	void doPole()
	{
		if(stateFrame==1){
			shakeDelay = 3;
			fallDamage = 50;
			doAnim("itempoleattack",1);
		}
	}

	void doGun()
	{
		if(stateFrame==1){
			doAnim("itemgunattack",1);
			Common.PlaySound("gunrapid");
			if(isHuman){
				// Only human players spend ammo; at zero the weapon is dropped and plain attacks
				// are restored.
				ammo--;
				if(ammo<=0){
					attackState = GameObj.S_ATTACK;
					setWeapon2(-1);
				}
			}
		}
	}

	void doRocket()
	{
		if(stateFrame==1){
			Common.PlaySound("rocketlauncher1");
			doAnim("itemgunattack",1);
			if(isHuman){
				ammo--;
				if(ammo<=0){
					attackState = GameObj.S_ATTACK;
					setWeapon2(-1);
				}
			}
		}
	}

	void doDogAttack()
	{
		if(stateFrame==1){
			doAnim("dogattack",1);
		}
	}

	void doDog()
	{
		if(stateFrame==1){
			isBlockReady = true;
			grav.y = -0.01f; // Less bouncing
		}
		
		// Renewed every frame, so the pet cannot be hurt while in this state.
		invFrame=Common.FrameCount()+100;
		
		// The walk animation speed follows the distance moved since the last frame, times 15.
		doAnim(walkAnim,Common.getDist3(pos,oldPos)*15);
		// Runs on frames 1, 31, 61 and so on.
		if(stateFrame%30==1){ // The pet is friendly, AI based on the closet enemy
			targetObj = MapManager.getClosestEnemy(this);
			if(targetObj){
				targetID = targetObj.objectID;
			}
		}
		if(targetObj==null || targetObj.hp<=0){ // If can't find enemy, just stay near the owner
			doAIFollow();
			return;
		}
		// A target beyond aiRemoveRange on x or y makes the pet remove itself from the map.
		if(Mathf.Abs(targetObj.pos.y-pos.y)>item.aiRemoveRange.y || Mathf.Abs(targetObj.pos.x-pos.x)>item.aiRemoveRange.x){
			MapManager.GetInstance().removeObject(this);	
			return;
		}

		// Only the owner's client sends this periodic sync.
		if(stateFrame%200==1 && ownerID==Common.getMyPlayerID()){ // Force sync
			sendAction(); // Random sync, to make sure enemies are targeting the right thing after a while							
		}
		if(stateFrame%150==1 && targetObj){ // Pick a random distance around the enemy to attack
			dirX = (pos.x<targetObj.pos.x)?1:-1;
			dirZ = (pos.z<targetObj.pos.z)?1:-1;
			angle = Mathf.Atan2(targetObj.pos.x-pos.x,targetObj.pos.z-pos.z);
			// Adds a random offset to the direct angle toward the target.
			targetAngle = angle+(-1+Common.Rnd(2f,this));
			walkSpeed = defaultWalkSpeed*GameUI.aiWalkRatio*1.2f;
			targetDist = 2+Common.Rnd(2);
			if(isPlatformer){
				targetDist = 2+Common.Rnd(2);
			}
			doAnim(walkAnim, 0.8f);
			if(Common.Rnd(100,this)<50){ // Side attack
				targetAngle = Mathf.Atan2(dirX,dirZ*0.3f);
				targetDist = item.aiAttackRange.x-0.5f;
				walkSpeed = defaultWalkSpeed*GameUI.aiWalkRatio;
			}
			// Its own speed bonus
			if(Common.Rnd(100,this)<15){
				walkSpeed = defaultWalkSpeed*1.5f;
				targetAngle+=3;
			}

			// Some mechanism to make sure more than one enemy will not attack the player from the same angle
			if(!targetObj.enemyRight && dirX==-1){
				targetObj.enemyRight = this;
			}else if(!targetObj.enemyLeft && dirX==1){
				targetObj.enemyLeft = this;
			}else if(!targetObj.enemyRight){
				targetObj.enemyRight = this;
				dirX=-1;
			}else if(!targetObj.enemyLeft){
				targetObj.enemyLeft = this;
				dirX=1;
			}
			if(targetObj.enemyLeft==this || targetObj.enemyRight==this){
				// The small z factor keeps the approach mostly along x: dirX=1 and dirZ=1 give
				// Atan2(1,0.3), about 73 degrees.
				targetAngle = Mathf.Atan2(dirX,dirZ*0.3f);
				targetDist = item.aiAttackRange.x-0.5f;
				walkSpeed = defaultWalkSpeed*GameUI.aiWalkRatio;
			}
		}
		
		if(control.isGrounded){
			vel.y = -0.1f; // Stay on the ground
		}

		if(stateFrame%20==1){
			if(targetObj.state==S_FALL || targetObj.state==S_FLY){
				// A falling or flying target is approached from farther away, 8 plus a random
				// amount.
				targetDist = 8+Common.Rnd(6);
			}

			angle = Common.turnTo(angle, targetAngle, 1);
			if(Common.FrameCount()> aiLockWalkFrame){
				// The goal point sits targetDist behind the target along angle, with the z offset
				// scaled by 0.8.
				targetPos = targetObj.pos+new Vector3 (Mathf.Sin(angle)*(-targetDist),0,Mathf.Cos(angle)*(-targetDist)*0.8f);
			}
		}
		// When the platform AI handles this frame, the ground steering below is skipped.
		if(doPlatformAI()){
			return;	
		}
		if(isPlatformer){
			targetPos.z = pos.z; // Just keep 2D AI
		}

		// Velocity is rebuilt each frame; the pet moves on an axis only while it is more than
		// walkSpeed from the goal, and z runs 1.3 times faster.
		vel.x=vel.z=0;
		if(pos.x+walkSpeed<targetPos.x){
			vel.x = walkSpeed;
		}
		if(pos.x-walkSpeed>targetPos.x){
			vel.x = -walkSpeed;
		}
		if(pos.z+walkSpeed< targetPos.z){
			vel.z = walkSpeed*1.3f;
		}
		if(pos.z-walkSpeed> targetPos.z){
			vel.z = -walkSpeed*1.3f;
		}

		angle = Mathf.Atan2(targetObj.pos.x-pos.x,targetObj.pos.z-pos.z);
		transform.eulerAngles = new Vector3(0, angle*180/Mathf.PI, 0);

		if(stateFrame % thinkInterval == 1 && control.isGrounded){ // Dog decides based on distance
			// Attack decisions are made only on the owner's or the target's client, then shared
			// with sendAction.
			if(ownerID == Common.getMyPlayerID() || targetID== Common.getMyPlayerID()){
				if(Mathf.Abs(targetObj.pos.y-pos.y)<item.aiAttackRange.x && Mathf.Abs(targetObj.pos.x-pos.x)<item.aiAttackRange.x && Mathf.Abs(targetObj.pos.z-pos.z)<item.aiAttackRange.z && Common.Rnd(100,this)<item.aiAttackPercent){
					setState(item.aiAttack);
					sendAction();
					return;
				}
			}
		}
	}

	public void doBike()
	{
		// These ride settings are reapplied every frame, overriding whatever the previous state
		// set.
		doAnim(rideAnim);
		damage = baseDamage;
		fallDamage=100;
		isInvFall = true;
		shakeDelay=6;
		velDamp.x = velDamp.z = 0.96f;
		grav.y=-0.014f;
		// The bike always faces along its current velocity.
		angle = Mathf.Atan2(vel.x,vel.z);
		transform.eulerAngles = new Vector3(0,angle*180/Mathf.PI,0);

		if(isHuman){
			// weaponHP serves as fuel; when it runs out the player drops the vehicle and returns
			// to standing.
			if(weaponHP<=0){ // Out of fuel, going out
				defaultState = GameObj.S_STAND;
				setWeapon2(-1);
				setState(defaultState);
				return;
			}
			Transform bike = transform.Find("weaponLoaded");
			if(GameUI.joyDist[controllerID]>STICK_DEAD){ // Activate flame
				bike.GetComponent<Animation>().Play("itembikeanim");
				vel.x+=Mathf.Sin(GameUI.joyAngle[controllerID])*0.007f;
				if(!isPlatformer){
					vel.z+=Mathf.Cos(GameUI.joyAngle[controllerID])*0.007f;
				}
			}else{
				bike.GetComponent<Animation>().Stop();
			}
			// kPressB==1 triggers only on the frame the button is first pressed, not while it is
			// held.
			if(control.isGrounded && kPressB==1){ // Jump
				vel.y = 0.28f;
			}
		}

		// Area attack
		if(stateFrame%60==0){
			areaAttackID++;
			areaAttack.transform.localPosition = new Vector3(0,1,0.6f);
			areaAttack.transform.localScale = new Vector3(1,1,1);
			areaAttack.transform.localEulerAngles = Vector3.zero;
			areaAttack.SetActive(true);
		}
		if(stateFrame%60==55){
			areaAttack.SetActive(false);
		}
	}
	
	public void doTank()
	{
		doAnim(rideAnim);
		damage = baseDamage;
		fallDamage=100;
		isInvFall = true;
		shakeDelay=6;
		velDamp.x = velDamp.z = 0.8f;
		grav.y=-0.01f;
		angle = Mathf.Atan2(vel.x,vel.z);
		// Heading follows velocity but is applied only on the ground, so the tank keeps its
		// orientation while airborne.
		if(control.isGrounded){
			transform.eulerAngles = new Vector3(0,angle*180/Mathf.PI,0);
		}
		
		if(isHuman){
			if(weaponHP<=0){ // Out of fuel, going out
				defaultState = GameObj.S_STAND;
				setWeapon2(-1);
				setState(defaultState);
				return;
			}
			if(GameUI.joyDist[controllerID]>STICK_DEAD){ // Accelerate
				vel.x+=Mathf.Sin(GameUI.joyAngle[controllerID])*0.02f;
				if(!isPlatformer){
					vel.z+=Mathf.Cos(GameUI.joyAngle[controllerID])*0.02f;
				}
			}
			if(control.isGrounded && kPressB==1){ // Jump
				vel.y = 0.25f;
				sendAction();
			}
			// blockShootFrame sets a 40-frame cooldown between shells.
			if(kPressA==1 && Common.FrameCount()> blockShootFrame){ // Fire
				if(!control.isGrounded){ // In the air, aim a little higher
					transform.eulerAngles = new Vector3(20,angle*180/Mathf.PI,0);					
				}
				blockShootFrame = Common.FrameCount()+40;
				Vector3 spawnPos = pos+Vector3.up*2+transform.forward*1.5f;
				// The shell is spawnList[4] and copies this rider's team and damage.
				GameObject shell = Instantiate(MapManager.GetInstance().spawnList[4], spawnPos, transform.rotation);
				GameObj gameObj = shell.GetComponent<GameObj>();
				gameObj.teamID = teamID;
				gameObj.fallDamage = 100;
				gameObj.damage = baseDamage;
				Common.PlaySound("tankshoot");
			}
		}

		// Area attack
		if(stateFrame%60==0){
			areaAttackID++;
			areaAttack.transform.localPosition = new Vector3(0,1,0.5f);
			// The hitbox is wider than the bike's, at 1.7 on x and z.
			areaAttack.transform.localScale = new Vector3(1.7f,1,1.7f);
			areaAttack.transform.localEulerAngles = Vector3.zero;
			areaAttack.SetActive(true);
		}
		if(stateFrame%60==55){
			areaAttack.SetActive(false);
		}
	}

	public void snapAngle()
	{
		// Snaps the facing to pure left or right: dirX=1 gives 90 degrees and dirX=-1 gives -90
		// degrees.
		angle = dirX*Mathf.PI*0.5f;
		transform.eulerAngles = new Vector3(0,angle*180/Mathf.PI,0);
	}
}
