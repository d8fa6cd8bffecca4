using Rewired;
using UnityEngine;

/// <summary>
/// The fighter's start from its Item, its step (input, state dispatch, movement) and the hurt,
/// fall, die, fly and wait states.
/// </summary>
public partial class Player : Character
{
	/// <summary>
	/// Frames between AI decisions at aiThinkRatio 1 ("With 20 the actor decides on stateFrame 1,
	/// 21, 41"); never below 2, since stateFrame % 1 is never 1.
	/// </summary>
	const int THINK_FRAMES = 20;
	/// <summary>
	/// Frames a knocked-down fighter lies on the ground before it gets up.
	/// </summary>
	const int LIE_FRAMES = 60;
	/// <summary>
	/// Frames a dead fighter stays before it is removed, when it has no corpse to leave.
	/// </summary>
	const int DIE_FRAMES = 90;
	/// <summary>
	/// A virtual stick pushed less than this (of 50 for a full push) counts as centred.
	/// </summary>
	const float STICK_DEAD = 10f;

	int kPressX, kPressY;
	float stickX, stickZ;

	/// <summary>
	/// Everything named after the fighter comes from the Item of its name ("charjimothy(Clone)"
	/// reads Item "charjimothy"): an empty Item animation falls back to name + move. A maxHP
	/// already set (by a prefab or a spawner) is kept; otherwise it is the Item's hp, scaled by
	/// the difficulty for enemies. AI starts idle and wakes into the Item's AI state.
	/// </summary>
	new void Start()
	{
		string n = name.Split('(')[0].Split(' ')[0];
		item = new Item(n);
		walkAnim = pick(item.walkAnim, n, "walk");
		hurtAnim = pick(item.hurtAnim, n, "hurt");
		climbAnim = pick(item.climbAnim, n, "climb");
		jumpAnim = pick(item.jumpAnim, n, "jump");
		flipAnim = pick(item.flipAnim, n, "flip");
		attackAnim = pick(item.attackAnim, n, "attack");
		lowAttackAnim = pick(item.lowAttackAnim, n, "lowattack");
		jumpAttackAnim = pick(item.jumpAttackAnim, n, "jumpattack");
		comboAnim = pick(item.comboAnim, n, "combo");
		chargeAnim = pick(item.chargeAnim, n, "charge");
		gestureAnim = pick(item.gestureAnim, n, "gesture");
		superAnim = pick(item.superAnim, n, "super");
		airComboAnim = pick(item.airComboAnim, n, "aircombo");
		airGestureAnim = pick(item.airGestureAnim, n, "airgesture");
		airSuperAnim = pick(item.airSuperAnim, n, "airsuper");
		crawlAnim = pick(item.crawlAnim, n, "crawl");
		carryAnim = pick(item.carryAnim, n, "carry");
		throwAnim = pick(item.throwAnim, n, "throw");
		rideAnim = n + "ride";
		hurtSound = n + "hurt";
		dieSound = n + "die";
		introSound = n + "intro";
		attackSound = n + "attack";
		chargeSound = n + "charge";
		comboSound = n + "combo";
		gestureSound = n + "gesture";
		isChar = item.isChar;
		hasAirCombo = item.hasAirCombo;
		hasAirGesture = item.hasAirGesture;
		hasAirSuper = item.hasAirSuper;
		defaultWalkSpeed = walkSpeed = isAI ? item.aiWalkSpeed : item.walkSpeed;
		aiBlockPercent = item.aiBlockPercent;
		fallPoint = maxFallPoint = item.aiFallPoint;
		attackState = S_ATTACK;
		hurtState = S_HURT;
		fallState = S_FALL;
		dieState = S_DIE;
		thinkInterval = System.Math.Max(2, (int)(THINK_FRAMES * GameUI.aiThinkRatio));
		// 20 frames of safety after a hit for humans (a 22-frame flash), 12 for the AI.
		invFrameHurt = isHuman ? 20 : 12;
		bool enemy = isAI && teamID != 1;
		if (maxHP == 0)
		{
			maxHP = item.aiHP * (!enemy ? 1 : isBoss ? GameUI.bossHPRatio : isMidBoss ? GameUI.midBossHPRatio : GameUI.aiHPRatio);
		}
		// An enemy stays stunned longer on easier settings.
		if (enemy)
		{
			hurtTime = Mathf.RoundToInt(hurtTime * GameUI.aiStunRatio);
		}
		BoxCollider box = GetComponent<BoxCollider>();
		if (box)
		{
			standBoxCenter = box.center;
			standBoxSize = box.size;
		}
		initDamage();
		base.Start();
		if (isAI)
		{
			// One client owns each AI, and only it (or the client whose player the AI targets)
			// decides and sends its moves: online the room's master, offline this client.
			ownerID = Common.getMyPlayerID();
			foreach (PhotonPlayer p in PhotonNetwork.playerList)
			{
				if (p.isMasterClient)
				{
					ownerID = "p" + p.ID;
				}
			}
			defaultState = item.aiList[0];
			setState(AIIDLE);
		}
	}

	static string pick(string value, string name, string move)
	{
		return value != string.Empty ? value : name + move;
	}

	/// <summary>
	/// One step. A hit-pause (shake) or an AI delay freezes the whole step, timers included.
	/// Then: stateFrame, oldPos, the local human's input and moves, a lock that ran out, the
	/// state's handler (from stateFrame 1, so a state entered this step starts next step), the
	/// stick's steering, and the move through the controller.
	/// </summary>
	void FixedUpdate()
	{
		if (flashFrame > 0)
		{
			updateFlash();
		}
		if (shakeFrame > 0)
		{
			updateShake();
			return;
		}
		if (delayFrame > 0)
		{
			updateDelay();
			return;
		}
		stateFrame++;
		oldPos = pos;
		bool local = isHuman && !isOtherPlayer;
		if (local)
		{
			readInput();
			doHumanMoves();
		}
		// A lock that runs out abandons its state, e.g. a grab whose hand animation never lets go.
		if (lockStateFrame > 0 && Common.FrameCount() > lockStateFrame)
		{
			setState(defaultState);
		}
		if (state > 0 && stateFrame > 0)
		{
			doState();
		}
		if (local)
		{
			doSteer();
		}
		vel += grav;
		Vector3 motion = vel + walkVel;
		if (control && control.enabled)
		{
			control.Move(motion);
		}
		else
		{
			transform.position += motion;
		}
		vel.x *= velDamp.x;
		vel.y *= velDamp.y;
		vel.z *= velDamp.z;
		walkVel = Vector3.Scale(walkVel, walkVelDamp);
		pos = transform.position;
		groundHeight = prevGroundHeight;
	}

	void doState()
	{
		int s = state;
		if (s == S_STAND) doStand();
		else if (s == S_WALKTO) doWalk();
		else if (s == S_JUMP || s == S_DOUBLEJUMP || s == S_FLYKICKFORWARD || s == S_DROP) doJump();
		else if (s == S_JUMPATTACK) doJumpAttack();
		else if (s == S_CRAWL) doCrawl();
		else if (s == S_CRAWLTO) doCrawlTo();
		else if (s == S_CLIMB) doClimb();
		else if (s == S_ATTACK) doAttack();
		else if (s == S_LOWATTACK) doLowAttack();
		else if (s == S_COMBO) doCombo();
		else if (s == S_AIRCOMBO) doAirCombo();
		else if (s == S_SUPER) doSuper();
		else if (s == S_AIRSUPER) doAirSuper();
		else if (s == S_GESTURE) doGesture();
		else if (s == S_AIRGESTURE) doAirGesture();
		else if (s == S_CHARGE) doCharge();
		else if (s == S_BLOCK) doBlock();
		else if (s == S_GRAB) doGrab();
		else if (s == S_GRABBED) doGrabbed();
		else if (s == S_REBOUND) doRebound();
		else if (s == S_LAND) doLand();
		else if (s == S_LAUNCH) doLaunch();
		else if (s == S_TRAIL) doTrail();
		else if (s == ST_SWORD) doSword();
		else if (s == ST_POLE) doPole();
		else if (s == ST_GUN) doGun();
		else if (s == ST_ROCKET) doRocket();
		else if (s == ST_DOG) doDog();
		else if (s == ST_DOGATTACK) doDogAttack();
		else if (s == ST_BIKE) doBike();
		else if (s == ST_TANK) doTank();
		else if (s == S_PICKUP) doPickup();
		else if (s == S_CARRY) doCarry();
		else if (s == S_CARRYTO) doCarryTo();
		else if (s == S_THROW) doThrow();
		else if (s == S_HURT) doHurt();
		else if (s == S_FALL) doFall();
		else if (s == S_DIE) doDie();
		else if (s == S_FLY) doFly();
		else if (s == S_WAIT) doWait();
		// doPickup enters ST_SETWEAPON + weapon id; the weapon is put on at the state's second
		// frame, which setWeapon answers by returning to the default state.
		else if (s >= ST_SETWEAPON && s < ST_BOMBSPAWNER)
		{
			if (stateFrame == 2)
			{
				setWeapon(s - ST_SETWEAPON);
			}
		}
		else if (s >= AIWALK && isAI) doAI();
	}

	/// <summary>
	/// The held frames of A (attack), B (jump), X and Y from the keys setMyPlayer maps, the
	/// Rewired pad of controllerID and the touch buttons; the direction from the keys, else the
	/// virtual stick of controllerID; and the charge meters, X towards a combo and Y towards a
	/// super. A frozen player (GameUI.freezePlayerFrame) presses nothing.
	/// </summary>
	void readInput()
	{
		bool free = GameUI.freezePlayerFrame <= Common.FrameCount();
		Rewired.Player pad = GameUI.isControllerControl && ReInput.isReady ? GameUI.controllerPlayer[controllerID] : null;
		kPressA = free && (Input.GetKey(keyBtnA) || GameUI.isTouchA || pad != null && pad.GetButton("BtnA")) ? kPressA + 1 : 0;
		kPressB = free && (Input.GetKey(keyBtnB) || Input.GetKey(keySpace) || GameUI.isTouchB || pad != null && pad.GetButton("BtnB")) ? kPressB + 1 : 0;
		kPressX = free && (Input.GetKey(keyBtnX) || GameUI.isTouchX || pad != null && pad.GetButton("BtnX")) ? kPressX + 1 : 0;
		kPressY = free && (Input.GetKey(keyBtnY) || GameUI.isTouchY || pad != null && pad.GetButton("BtnY")) ? kPressY + 1 : 0;
		if (kPressA == 1)
		{
			kPressAFrame = Common.FrameCount();
		}
		float x = (Input.GetKey(keyRight) ? 1 : 0) - (Input.GetKey(keyLeft) ? 1 : 0);
		float z = (Input.GetKey(keyUp) || Input.GetKey(keyBtnUp) ? 1 : 0) - (Input.GetKey(keyDown) || Input.GetKey(keyBtnDown) ? 1 : 0);
		float a = Mathf.Atan2(x, z);
		if (x == 0 && z == 0)
		{
			a = GameUI.joyAngle[controllerID];
		}
		bool pushed = free && (x != 0 || z != 0 || GameUI.joyDist[controllerID] > STICK_DEAD);
		stickX = pushed ? Mathf.Sin(a) : 0;
		stickZ = pushed ? Mathf.Cos(a) : 0;
		chargeRatioX = System.Math.Min(1f, chargeRatioX + 1f / item.chargeSpeedX);
		if (item.hasSuper)
		{
			chargeRatioY = System.Math.Min(1f, chargeRatioY + 1f / item.chargeSpeedY);
		}
	}

	/// <summary>
	/// What a standing or jumping human starts besides doStand's and doJump's moves: X a combo on
	/// a full X meter, Y a super on a full Y meter or else a gesture (their air forms in a jump),
	/// an attack held past 20 frames and let go a charge (GameUI.releaseChargeFrame), and up at a
	/// ladder a climb.
	/// </summary>
	void doHumanMoves()
	{
		bool air = state == S_JUMP || state == S_DOUBLEJUMP;
		if (state != S_STAND && !air)
		{
			return;
		}
		int next = 0;
		if (kPressX == 1 && chargeRatioX >= 1 && (air ? hasAirCombo : item.hasCombo))
		{
			chargeRatioX = 0;
			next = air ? S_AIRCOMBO : S_COMBO;
		}
		else if (kPressY == 1 && chargeRatioY >= 1 && (air ? hasAirSuper : item.hasSuper))
		{
			chargeRatioY = 0;
			next = air ? S_AIRSUPER : S_SUPER;
		}
		else if (kPressY == 1 && (air ? hasAirGesture : item.hasGesture))
		{
			next = air ? S_AIRGESTURE : S_GESTURE;
		}
		else if (!air && item.hasCharge && GameUI.releaseChargeFrame[controllerID] == Common.FrameCount())
		{
			next = S_CHARGE;
		}
		else if (!air && objLadder && Common.FrameCount() > blockLadderFrame && stickZ > 0.3f)
		{
			next = S_CLIMB;
		}
		if (next > 0)
		{
			setState(next);
			sendAction();
		}
	}

	/// <summary>
	/// The stick drives each axis the state steers (steer is its top speed; an unsteered axis
	/// keeps its velocity): x, z (not on a platformer's line) and, on a ladder, y by the stick's
	/// up and down. dirX follows the stick unless the steering is locked, and a state that can
	/// flip turns round with it.
	/// </summary>
	void doSteer()
	{
		if (!lockSteer && Mathf.Abs(stickX) > 0.3f)
		{
			float side = stickX > 0 ? 1 : -1;
			bool flip = canFlip && side != dirX;
			dirX = side;
			if (flip)
			{
				snapAngle();
			}
		}
		if (steer.x != 0)
		{
			vel.x = stickX * steer.x;
		}
		if (steer.y != 0)
		{
			vel.y = stickZ * steer.y;
		}
		if (steer.z != 0 && !isPlatformer)
		{
			vel.z = stickZ * steer.z;
		}
	}

	/// <summary>
	/// Knocked back by the hit (onHurt sets vel), paused by the hit's shake, then back to the
	/// default state after hurtTime frames once on the ground.
	/// </summary>
	void doHurt()
	{
		if (stateFrame == 1)
		{
			doAnim(hurtAnim, 1);
			Common.PlaySound(hurtSound);
			grav.y = -0.015f;
			velDamp.x = velDamp.z = 0.9f;
			setShake(shakeDelay);
		}
		if (stateFrame > hurtTime && control.isGrounded)
		{
			setState(defaultState);
		}
	}

	/// <summary>
	/// Knocked down: thrown up and back by the hit, lies LIE_FRAMES after landing, then gets up
	/// with a full fallPoint meter; wakeFrame opens the AI's counter-attack window. A fighter
	/// that is down cannot be hit.
	/// </summary>
	void doFall()
	{
		if (stateFrame == 1)
		{
			doAnim(hurtAnim, 1);
			Common.PlaySound(hurtSound);
			grav.y = -0.01f;
			groundFrame = 0;
			setShake(shakeDelay);
		}
		invFrame = Common.FrameCount() + 2;
		if (stateFrame > 1 && groundFrame == 0 && control.isGrounded)
		{
			groundFrame = Common.FrameCount();
			vel = Vector3.zero;
		}
		if (groundFrame > 0 && Common.FrameCount() > groundFrame + LIE_FRAMES)
		{
			fallPoint = maxFallPoint;
			wakeFrame = Common.FrameCount();
			setState(defaultState);
		}
	}

	/// <summary>
	/// Death (setState has set hp 0 and played dieSound): the local player's death is counted
	/// for the scoreboard and the respawn countdown. The body is thrown by the last hit and
	/// removed; a fighter with a corpse (objDie) leaves it at once, carrying the hit.
	/// </summary>
	void doDie()
	{
		if (stateFrame == 1)
		{
			if (this == player)
			{
				GameUI.myDeath++;
				GameUI.playerDieFrame = Common.FrameCount();
			}
			doAnim(hurtAnim, 1);
			vel = hurtVel;
			grav.y = -0.01f;
			if (objDie)
			{
				Corpse corpse = Instantiate(objDie, transform.position, transform.rotation).GetComponent<Corpse>();
				if (corpse)
				{
					// Corpse velocities are a second's worth of this per-step velocity.
					corpse.vel = hurtVel * 60;
					corpse.hurtPos = hurtPos;
				}
				MapManager.GetInstance().removeObject(this);
				return;
			}
		}
		invFrame = Common.FrameCount() + 2;
		if (stateFrame > 1 && control.isGrounded)
		{
			vel.x = vel.z = 0;
		}
		if (stateFrame > DIE_FRAMES)
		{
			MapManager.GetInstance().removeObject(this);
		}
	}

	/// <summary>
	/// Thrown or launched (releaseVictim sets vel): flies under gravity and is knocked down
	/// where it lands.
	/// </summary>
	void doFly()
	{
		if (stateFrame == 1)
		{
			doAnim(hurtAnim, 1);
			grav.y = -0.01f;
		}
		if (stateFrame > 1 && control.isGrounded)
		{
			setState(fallState);
		}
	}

	/// <summary>
	/// A cut-scene (CameraBound) walks the fighter by transVel and plays its walk; the fighter
	/// itself holds still.
	/// </summary>
	void doWait()
	{
		vel = Vector3.zero;
	}
}
