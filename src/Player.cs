/*
 * Runs a fighter's per-frame state handlers and the callbacks that switch between them: jumping,
 * crawling, picking up, carrying, throwing, spawning projectiles and mounting weapons. Each
 * handler uses stateFrame 1 to set up its state, then reads the press counters kPressA and kPressB
 * and control.isGrounded to pick the next state through setState. Grabbed or carried objects are
 * looked up by grabbedID in MapManager.objectMap on every call, so a removed object sends the
 * fighter back to defaultState. Movement updates for the local player go out through sendAction,
 * throttled by sendWalkTime and sentVel.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;


public partial class Player : Character
{
	/// <summary>
	/// The local player's fighter.
	/// </summary>
	public static Player player;
	/// <summary>
	/// Frames the attack and jump buttons have been held; 1 on the frame they go down.
	/// </summary>
	public int kPressA, kPressB;
	/// <summary>
	/// onCycleComplete compares this with the frame count: when this value plus 10 is below the
	/// current frame, a human fighter drops back to its default state.
	/// </summary>
	int kPressAFrame;
	/// <summary>
	/// Index into GameUI.colors and the "arrow" textures; below 0 means 9.
	/// </summary>
	public int colorID;
	/// <summary>
	/// The step a cut-scene moves this fighter by each frame.
	/// </summary>
	public Vector3 transVel;
	public GameObject objCharge;
	/// <summary>
	/// The pickup within reach, set and cleared by PickupWeapon.
	/// </summary>
	public GameObj objPickup;
	/// <summary>
	/// Destroyed on the first frame of doPickup.
	/// </summary>
	GameObject objPickupCursor;
	/// <summary>
	/// Set when doCrawl starts; onCycleComplete reads it to decide between leaving the crawl and
	/// entering it.
	/// </summary>
	bool isCrawl;
	/// <summary>
	/// Cleared by setInv.
	/// </summary>
	bool isAutoInv;
	/// <summary>
	/// Frame count after which the next movement update may be sent; setting it to 0 makes the next
	/// check send at once.
	/// </summary>
	int sendWalkTime;
	/// <summary>
	/// Recorded as the current height on every crawl frame.
	/// </summary>
	float prevGroundHeight;
	int aiLockWalkFrame;
	int blockShootFrame;
	/// <summary>
	/// Bound by setMyPlayer.
	/// </summary>
	KeyCode keyLeft, keyRight, keyUp, keyDown, keyBtnA, keyBtnB, keyBtnX, keyBtnY, keyBtnUp, keyBtnDown, keySpace;

	/// <summary>
	/// Plays clip at speed (0 holds it): a clip already playing carries on, so a call every frame
	/// only changes its speed.
	/// </summary>
	public void doAnim(string clip, float speed = 1)
	{
		Animation anim = GetComponent<Animation>();
		if (!anim || string.IsNullOrEmpty(clip))
			return;
		if (clip != animName || !anim[clip].enabled)
			anim.Play(clip);
		// animName has to be updated before setAnimSpeed runs, because that method ignores any
		// clip other than animName.
		animName = clip;
		setAnimSpeed(clip, speed);
	}

	/// <summary>
	/// Sets the speed of the playing clip only; during a shake or a delay the clip stays frozen
	/// and updateShake or updateDelay gives it this speed afterwards.
	/// </summary>
	void setAnimSpeed(string clip, float speed)
	{
		Animation anim = GetComponent<Animation>();
		if (!anim || string.IsNullOrEmpty(clip) || clip != animName)
			return;
		animSpeed = speed;
		if (shakeFrame <= 0 && delayFrame <= 0)
			anim[clip].normalizedSpeed = speed / anim[clip].length;
	}

	/// <summary>
	/// With no live target the AI walks back to within 3 units of its owner's fighter, or of the
	/// main player when the owner has none here; an AI carrying an object keeps it overhead.
	/// </summary>
	void doAIFollow()
	{
		// An owner id with no entry in the map falls through to the main player.
		GameObj owner = ownerID != null ? (GameObj)MapManager.objectMap[ownerID] : null;
		if (!owner)
			owner = GetMainPlayer();
		// Horizontal velocity is zeroed first, so the AI stands still unless the owner is more
		// than 3 units away.
		vel.x = vel.z = 0;
		if (owner && owner != this && Common.getDist(owner.pos.x - pos.x, owner.pos.z - pos.z) > 3)
		{
			// Atan2(dx, dz) gives a heading measured from +z toward +x, which matches the y
			// rotation set below. With the owner 4 units along +x, the angle is π/2, vel.x becomes
			// defaultWalkSpeed, vel.z is about 0, and the fighter turns to 90°.
			angle = Mathf.Atan2(owner.pos.x - pos.x, owner.pos.z - pos.z);
			vel.x = Mathf.Sin(angle) * defaultWalkSpeed;
			vel.z = Mathf.Cos(angle) * defaultWalkSpeed;
			transform.eulerAngles = new Vector3(0, angle / Mathf.PI * 180f, 0);
		}
		if (control.isGrounded)
			vel.y = -0.1f;
		GameObj carried = state == AI_CARRY && grabbedID != null ? (GameObj)MapManager.objectMap[grabbedID] : null;
		if (carried)
			carried.transform.position = carried.pos = transform.position + Vector3.up * 2.2f * transform.localScale.y;
	}

	/// <summary>
	/// A team-1 fighter's damage: 10, and a point more for each level its character has.
	/// </summary>
	public void initDamage()
	{
		// Both values are set, so later setDamage multipliers start from this base. At level 3
		// both become 13.
		baseDamage = damage = 10f + level;
	}

	/// <summary>
	/// Creates a spawned object at the "chardummy" child. In the gun state it uses spawnList[1]. In
	/// the rocket state it uses spawnList[2], placed one unit ahead, and only for spawnType 0; any
	/// other type returns without spawning. All other states use objSpawn[spawnType]. The new
	/// object gets this fighter's team, damage and direction and is registered as objectID + "_s" +
	/// spawnID; for example, the third spawn of "p1" becomes "p1_s3".
	/// </summary>
	void doSpawn(int spawnType)
	{
		Transform dummy = transform.Find("chardummy");

		GameObject obj = null;
		if (state == ST_GUN)
		{
			obj = Instantiate(MapManager.GetInstance().spawnList[1], dummy.position, dummy.rotation);
		}
		else if(state == ST_ROCKET)
		{
			if (spawnType == 0)
			{
				obj = Instantiate(MapManager.GetInstance().spawnList[2], dummy.position + dummy.forward, dummy.rotation);
			}
			else
				return;
		}
		else
		{
			obj = Instantiate(objSpawn[spawnType], dummy.position, dummy.rotation);
		}
		// The spawn's scale follows both the dummy's scale and the fighter's own y scale, so
		// larger fighters produce larger spawns.
		obj.transform.localScale = dummy.localScale * transform.localScale.y;
			
		obj.transform.parent = transform.parent;
		GameObj go = obj.GetComponent<GameObj>();
		Player ply = obj.GetComponent<Player>();
		if (go)
		{
			// spawnID is incremented before the id is built, so each spawn of this fighter gets a
			// new suffix.
			spawnID++;
			go.objParent = this;
			go.isSpawn = true;
			go.isInvFall = isInvFall;
			go.objectID = objectID + "_s" + spawnID;
			go.teamID = teamID;
			if (ply)
			{
				ply.colorID = this.colorID;
			}
			go.isPlatformer = isPlatformer;
			go.fallDamage = fallDamage;
			go.baseDamage = baseDamage;

			go.rndID = spawnID;
			go.damage = damage;
			go.dirX = dirX;
			go.hurtImpact = hurtImpact;

			MapManager.GetInstance().addObjectID(go.objectID, go);
		}
	}
	/// <summary>
	/// Like doSpawn, but it prefers the "chardummy2" child and always uses objSpawn. It does not
	/// set objParent, isSpawn, isPlatformer or rndID on the spawned object.
	/// </summary>
	void doSpawn2(int spawnType)
	{
		Transform dummy = transform.Find("chardummy2");
		if (!dummy)
			dummy = transform.Find("chardummy");
		   		
		GameObject obj = Instantiate(objSpawn[spawnType], dummy.position, dummy.rotation);
		obj.transform.localScale = dummy.localScale * transform.localScale.y;

		obj.transform.parent = transform.parent;
		GameObj go = obj.GetComponent<GameObj>();
		Player ply = obj.GetComponent<Player>();
		if (go)
		{
			spawnID++;
			go.isInvFall = isInvFall;
			go.objectID = objectID + "_s" + spawnID;
			go.teamID = teamID;
			if (ply)
			{
				ply.colorID = this.colorID;
			}
			go.damage = damage;
			go.fallDamage = fallDamage;
			go.baseDamage = baseDamage;
			go.dirX = dirX;
			go.hurtImpact = hurtImpact;
			MapManager.GetInstance().addObjectID(go.objectID, go);
		}
	}


	/// <summary>
	/// invFrame becomes a frame count that many frames ahead: frames 30 at frame 1000 gives 1030.
	/// </summary>
	void setInv(int frames)
	{
		isAutoInv = false;
		invFrame = Common.FrameCount() + frames;
	}
	void setInvFall()
	{
		isInvFall = true;
	}
	void setReboundAnim(string str)
	{
		reboundAnim = str;
	}

	/// <summary>
	/// The velocity is saved before setState and restored after it, so entering the drop keeps the
	/// current motion. The gravity is assigned after setState so the new value stands.
	/// </summary>
	void onAnimComplete()
	{
		Vector3 savedVel = vel;
		setState(S_DROP);
		grav.y = -0.013f;
		vel = savedVel;
	}
	/// <summary>
	/// Decides, once per cycle of an attack, whether the attack goes on. Each check in turn can end
	/// it by switching state; only when none applies does the swoosh play and shakeDelay become 5.
	/// </summary>
	void onCycleComplete()
	{
		if (GameUI.freezePlayerFrame > Common.FrameCount())
		{
			setState(defaultState);
			return;
		}
		// A joystick angle whose cosine is above -0.3 ends the crawl. A cosine of -0.3 or less, an
		// angle between about 107° and 253°, starts one for a platformer human.
		if (isHuman && isCrawl && Mathf.Cos(GameUI.joyAngle[controllerID]) > -0.3f)
		{
			setState(defaultState);
			return;
		}
		if (isPlatformer && isHuman && !isCrawl && Mathf.Cos(GameUI.joyAngle[controllerID]) <= -0.3f)
		{
			setState(S_CRAWL);
			return;
		}
		if (isHuman && kPressAFrame+10 < Common.FrameCount() && !isOtherPlayer)
		{		
			setState(defaultState);
			return;
		}
		// An AI goes on attacking only when its roll is no greater than item.aiRapidPercent.
		if (isAI && Common.Rnd(100, this) > item.aiRapidPercent)
		{
			setState(defaultState);
			return;
		}
		playSound("swoosh"+Common.Rnd(3));
		shakeDelay = 5;
	}

	void playSound(string soundName)
	{
		Common.PlayForcedSound(soundName);
	}

	void setGrabAnim(string animName)
	{
		grabAnim = animName;
	}
	/// <summary>
	/// Lets go of the grabbed fighter. In the throw state it launches the victim as a projectile
	/// with this fighter's team and damage; otherwise it deals damage directly and knocks the
	/// victim back.
	/// </summary>
	void releaseVictim()
	{
		GameObj victim = null;
		if (grabbedID != null)
			victim = (GameObj)MapManager.objectMap[grabbedID];

		if (!victim)
		{
			setState(defaultState);
			return;
		}
		if (isPlatformer)
		{
			// On a platformer level the victim is put on the thrower's depth line, so it cannot
			// drift off that plane.
			victim.pos.z = pos.z;
			victim.vel.z = 0;
			victim.transform.position = victim.pos;

		}		
		grabbedID = null;

		if (state == S_THROW)
		{
			victim.setState(S_FLY);
			victim.teamID = teamID;
			victim.euler = victim.transform.eulerAngles;
			victim.euler.x += 30;
			victim.transform.eulerAngles = victim.euler;
			
			// The thrown victim carries the thrower's damage and a fallDamage of 100.
			victim.damage = victim.baseDamage = damage;
			victim.fallDamage = 100;
			
			victim.vel = (transform.forward) + (transform.up * 0.1f);
			victim.pos = victim.transform.position;
		}
		else
		{
			// The damage number is shown with the spawnList[7] object, using colorID 1 when the
			// victim is on team 1.
			victim.hp -= damage;
			victim.hurtPos = pos;
			GameObject obj = Instantiate(MapManager.GetInstance().spawnList[7], victim.pos, Quaternion.identity);
			obj.GetComponentInChildren<TextMeshPro>().text = "" + Mathf.CeilToInt(damage);
			if (victim.teamID == 1)
			{
				obj.GetComponent<FloatingText>().colorID = 1;
			}
			
			if (victim.hp <= 0)
			{
				victim.hp = 0;
				// A fatal hit uses 1.6 times the victimVel knockback as its hurt velocity.
				victim.hurtVel.x = dirX * victimVel.x*1.6f;
				victim.hurtVel.y = victimVel.y*1.6f;
				victim.setState(victim.dieState);
				if (this == player)
				{					
					// Every fifth kill by the local player resets the counter and adds 5 to each
					// of two achievements.
					GameUI.killCount++;
					if (GameUI.killCount >= 5)
					{
						GameUI.killCount = 0;
						GameUI.incrementAchievement("ACHIEVEMENT_ID_1", 5);
						GameUI.incrementAchievement("ACHIEVEMENT_ID_2", 5);
					}
				}
			}
			else
			{
				victim.setState(S_FLY);
			}
			// The velocity is applied after the victim's setState call, so the knockback holds in
			// the new state.
			victim.vel.y = victimVel.y;
			victim.vel.x = dirX * victimVel.x;
		}
	}
	private void setVictimVelX(float val)
	{
		victimVel.x = val;
	}
	private void setVictimVelY(float val)
	{
		victimVel.y = val;
	}

	private void setHurtImpactX(float val)
	{
		hurtImpact.x = val;
	}
	private void setHurtImpactY(float val)
	{
		hurtImpact.y = val;
	}
	private void setHitFireball()
	{
		isHitFireball = true;
	}
	private void setDamage(float val)
	{
		// Scales from baseDamage, not from the current damage: base 13 with val 1.5 gives 19.5,
		// however often it is called.
		damage = baseDamage * val;
	}

	private void setFallDamage(int val)
	{
		fallDamage = val;
	}
	private void setShakeDelay(int val)
	{
		shakeDelay = val;
	}
	private void setSteerX(float x)
	{
		// The same steering value is used on both horizontal axes. Zero also sets the horizontal
		// damping to 0.8.
		steer.x = x;
		steer.z = x;
		if (x == 0)
		{
			velDamp.x = 0.8f;
			velDamp.z = 0.8f;
		}
	}
	private void setVelX(float x)
	{
		// Pushes along the facing direction: at 90° vel.x becomes x. Platformer levels leave vel.z
		// alone, so the fighter stays on its depth line.
		angle = transform.eulerAngles.y / 180f * Mathf.PI;
		vel.x = Mathf.Sin(angle) * x;
		if (!isPlatformer)
		{
			vel.z = Mathf.Cos(angle) * x;
		}
	}
	private void setTeleportX(float x)
	{
		// Moves the controller straight away by x along dirX, without going through vel.
		control.Move(Vector3.right * dirX * x);
	}
	private void setVelY(float y)
	{
		vel.y = y;
		
	}
	private void setGravY(float y)
	{
		grav.y = y;
	}
	private void setVelDampX(float x)
	{
		velDamp.x = x;
		velDamp.z = x;
	}
	private void setVelDampY(float y)
	{
		velDamp.y = y;
	}

	/// <summary>
	/// Makes this fighter the local one, with keyboard bindings; H serves as both keyBtnX and
	/// keyBtnUp. The static player is assigned last.
	/// </summary>
	public void setMyPlayer()
	{
		setHumanPlayer();
		keyLeft = KeyCode.A;
		keyRight = KeyCode.D;
		keyUp = KeyCode.W;
		keyDown = KeyCode.S;
		keyBtnA = KeyCode.N;
		keyBtnB = KeyCode.M;
		keyBtnX = KeyCode.H;
		keyBtnY = KeyCode.J;
		keyBtnUp = KeyCode.H;
		keyBtnDown = KeyCode.B;
		keySpace = KeyCode.Space;
		player = this;
	}

	public void setHumanPlayer()
	{
		// Runs the base Start first, then reads the level saved for charID before entering the
		// stand state.
		base.Start();
		isHuman = true;
		level = GameSave.instance.charLevel[charID];
		defaultState = S_STAND;
		setState(defaultState);		
	}

	public static Player GetMyPlayer()
	{
		return player;
	}
	/// <summary>
	/// Falls back to the first entry of GameUI.playerList whose hp is above 0, and returns null
	/// when there is none.
	/// </summary>
	public static Player GetMainPlayer()
	{
		if (player)
			return player;

		for (int i = 0; i < GameUI.playerList.Count; i++)
		{
			Player ply = (Player)GameUI.playerList[i];
			if (ply)
			{
				if (ply.hp > 0)
					return ply;
			}
		}

		return null;
	}

	private void doJump()
	{
		// Setup on entry: a jump-sized collider and gravity, plus air steering for a fighter
		// controlled on this machine. A flying kick instead gets a fixed horizontal speed in dirX
		// and no steering.
		if (stateFrame == 1)
		{
			GetComponent<BoxCollider>().center = new Vector3(0, 0.8f, 0);
			GetComponent<BoxCollider>().size = new Vector3(1, 1.2f, 0.5f);
			grav.y = item.jumpGravY;

			if (!isAI && !isOtherPlayer)
			{
				steer.x = walkSpeed * 0.9f;
				steer.z = walkSpeed * 0.8f;
			}
			if (state == S_FLYKICKFORWARD)
			{
				vel.y = 0.2f;
				steer.x = 0;
				vel.x = dirX * walkSpeed * 0.9f;
			}
			
			if (state == S_DOUBLEJUMP)
			{
				doAnim(flipAnim, 1);
			}
			else
			{
				doAnim(jumpAnim, 0);
			}
			sentVel = vel;
		}
		if (stateFrame == 35)
		{
			doAnim(jumpAnim, 0);
		}
		if (state == S_FLYKICKFORWARD)
		{
			if (stateFrame == 18)
			{
				doAnim(jumpAnim, 0.8f);
			}
		}
		else if (isHuman)
		{
			// kPressB equals 1 only on the frame the button goes down, so holding it gives one
			// double jump, and only from S_JUMP.
			if (kPressB == 1 && state == S_JUMP)
			{
				//jump again
				playSound("jump"+Common.Rnd(3));
				setState(S_DOUBLEJUMP);
				vel.y = 0.2f;
				sendAction();
				return;
			}
			else if (kPressA == 1 && state != S_DROP)
			{
				playSound("swoosh"+Common.Rnd(3));
				// The velocity is kept across setState so the jump attack goes on with the jump's
				// momentum.
				Vector3 savedVel = vel;
				setState(S_JUMPATTACK);
				vel = savedVel;
				sendAction();
				return;
			}
		}
		// stateFrame must be above 1, so being grounded on the take-off frame does not end the
		// jump at once.
		if (stateFrame > 1 && control.isGrounded)
		{
			if (isHuman)
			{
				playSound("land"+Common.Rnd(3));
				Instantiate(MapManager.GetInstance().fxList[12], pos, transform.rotation);
			}
			setState(defaultState);
		}
		// A change of more than 0.1 from the last sent velocity forces a send at the next check.
		if (Common.getDist3(sentVel, vel) > 0.1f)
		{
			sendWalkTime = 0;
		}
		// The local player resends every 60 frames, or every 120 when nearly still: at frame 500
		// the next send is after 560. Flying kicks are never resent here.
		if (state != S_FLYKICKFORWARD && (Common.FrameCount() > sendWalkTime && GetMyPlayer() == this))
		{
			sendWalkTime = Common.FrameCount() + 60;
			if (Common.getDist3(vel) < 0.1f)
			{
				sendWalkTime = Common.FrameCount() + 120;
			}
			sentVel = vel;
			sendAction();
		}
	}
	private void doJumpAttack()
	{
		if (stateFrame == 1)
		{
			GetComponent<BoxCollider>().center = new Vector3(0, 0.8f, 0);
			GetComponent<BoxCollider>().size = new Vector3(1, 1.2f, 0.5f);
			grav.y = -0.009f;
			
			steer.x = walkSpeed * 0.9f;
			steer.z = walkSpeed * 0.8f;
			
			doAnim(jumpAnim, 1);
		}
		// Landing only counts after frame 10, so the first frames in the air cannot end the
		// attack.
		if (stateFrame > 10 && control.isGrounded)
		{
			setState(defaultState);
		}
	}

	/// <summary>
	/// Plays the crawl clip with gravity off. Once the velocity falls below 0.01 after the first
	/// frame, it stops both the motion and the animation.
	/// </summary>
	private void doCrawlTo()
	{
		if (stateFrame == 1)
		{
			doAnim(crawlAnim);
			grav = Vector3.zero;
			angle = transform.eulerAngles.y / 180f * Mathf.PI;
		}
		if (Common.getDist3(vel) >= 0.01f)		
			return;

		// Stop moving when we can't move anymore
		if (stateFrame > 1)		
		{
			vel = Vector3.zero;
			GetComponent<Animation>().Stop();
		}
	}

	private void doCrawl()
	{
		if (stateFrame == 1)
		{
			blockCount = 0;
			sendWalkTime = 0;
			isCrawl = true;
			
			grav.y = -0.015f;
			
			doAnim(crawlAnim);
		}
		prevGroundHeight = pos.y;
		steer.x = walkSpeed * 0.6f;
		steer.z = walkSpeed * 0.8f;

		// Crawling lasts only while the joystick angle's cosine stays at -0.3 or below.
		if (Mathf.Cos(GameUI.joyAngle[controllerID]) > -0.3f)
		{
			setState(S_STAND);
			return;
		}
		// A low attack is refused until the frame count passes GameUI.blockAttackFrame.
		if (kPressA == 1 && Common.FrameCount() > GameUI.blockAttackFrame)
		{
			playSound("swoosh"+Common.Rnd(3));
			setState(S_LOWATTACK);
			sendAction();
			return;
		}
		if (kPressB == 1)
		{
			playSound("jump"+Common.Rnd(3));
			setState(S_JUMP);
			vel.y = item.jumpVelY;
			sendAction();
			return;
		}
		
		if (control.isGrounded)
			vel.y = 0;

		// The clip plays only above a tenth of walkSpeed and is frozen otherwise, so the crawl
		// animates only while moving.
		if (Common.getDist3(vel) > walkSpeed * 0.1f)
		{
			angle = Mathf.Atan2(vel.x, vel.z);
			setAnimSpeed(crawlAnim, 1);
		}
		else if (stateFrame > 1)
		{
			setAnimSpeed(crawlAnim, 0);
		}
		if (isPlatformer)
		{
			// On a platformer level the fighter faces ±90°: dirX 1 gives an angle of π/2, which is
			// 90°.
			angle = dirX * Mathf.PI / 2f;
		}
		transform.eulerAngles = new Vector3(0, angle / Mathf.PI * 180f, 0f);

		if (Common.getDist3(sentVel, vel) > 0.03f)
		{
			sendWalkTime = 0;
		}
		if (Common.FrameCount() > sendWalkTime && GetMyPlayer() == this)
		{
			sendWalkTime = Common.FrameCount() + 60;
			if (Common.getDist3(vel) < 0.1f)
			{
				sendWalkTime = Common.FrameCount() + 120;
			}
			sentVel = vel;
			// Updates are sent as S_CRAWLTO, the state that replays the crawl without reading
			// input.
			sendAction(S_CRAWLTO);
		}
	}
	/// <summary>
	/// A negative w removes any loaded weapon from three places and restores S_ATTACK. Otherwise it
	/// creates weaponList[w], registers it under objectID + "_" + spawnID, adds a weapon2 mount on
	/// the right elbow if there is none, and chooses the parent and attackState from the prefix of
	/// the instance's name.
	/// </summary>
	private void setWeapon2(int w)
	{
		Transform dummy;
		if (w < 0)
		{
			dummy = transform.Find("weaponLoaded");
			if (dummy)
				Destroy(dummy.gameObject);
			dummy = transform.Find("body/rightarm/rightelbow/weapon2/weaponLoaded");
			if (dummy)
				Destroy(dummy.gameObject);
			dummy = transform.Find("body/leftarm/leftelbow/weapon2/weaponLoaded");
			if (dummy)
				Destroy(dummy.gameObject);
			attackState = S_ATTACK;
			return;
		}

		GameObject obj = Instantiate(MapManager.GetInstance().weaponList[w], pos, transform.rotation);
		GameObj go = obj.GetComponent<GameObj>();
		spawnID++;
		go.objectID = objectID + "_" + spawnID;
		MapManager.GetInstance().addObjectID(go.objectID, go);
		go.objParent = this;
		
		go.vel = go.grav = Vector3.zero;
		go.grabberID = objectID;
		if (!transform.Find("body/rightarm/rightelbow/weapon2"))
		{
			GameObject weaponMount = new GameObject("weapon2");
			weaponMount.transform.parent = transform.Find("body/rightarm/rightelbow");
			weaponMount.transform.localPosition = new Vector3(0, 0, 0);
			weaponMount.transform.localScale = new Vector3(1, 1, 1);
			weaponMount.transform.localEulerAngles = new Vector3(0, 0, 0);
		}

		// A name starting with "weapon" returns here, with the object registered but not mounted.
		if (go.name.StartsWith("weapon"))
		{
			return;
		}
		if (go.name.StartsWith("itemsword"))
		{
			attackState = ST_SWORD;
			go.transform.parent = transform.Find("body/rightarm/rightelbow/weapon2");
			go.setState(ST_SWORD);
		}
		if (go.name.StartsWith("itempole"))
		{
			attackState = ST_POLE;
			go.transform.parent = transform.Find("body/rightarm/rightelbow/weapon2");
			go.setState(ST_SWORD);
		}
		if (go.name.StartsWith("itembomb"))
		{
			go.setState(S_CARRIED);
		}
		if (go.name.StartsWith("firebomb"))
		{
			go.setState(S_CARRIED);
		}
		if (go.name.StartsWith("itembike") || go.name.StartsWith("tank"))
		{
			go.transform.parent = transform;
			go.setState(0);
		}
		if (go.name.StartsWith("itemrocket"))
		{
			attackState = ST_ROCKET;
			go.transform.parent = transform.Find("body/rightarm/rightelbow/weapon2");
			go.setState(ST_SWORD);
		}
		if (go.name.StartsWith("itemgun"))
		{
			attackState = ST_GUN;
			go.transform.parent = transform.Find("body/rightarm/rightelbow/weapon2");
			go.setState(ST_SWORD);
		}

		Destroy(go.GetComponent<BoxCollider>());
		Destroy(go.GetComponent<BoxCollider>());
		Destroy(go.GetComponent<Rigidbody>());
		
		go.transform.localEulerAngles = Vector3.zero;
		go.transform.localPosition = new Vector3(0, 0, -0.25f);
		
		if (go.name.StartsWith("itembike"))
		{
			go.transform.localPosition = new Vector3(0, 0, 0.2f);
			go.setState(ST_SWORD);
		}
		if (go.name.StartsWith("tank"))
		{
			go.transform.localPosition = new Vector3(0, 0, 0f);
			go.setState(ST_SWORD);
		}
		go.transform.localScale = new Vector3(1, 1, 1);
		// Any earlier "weaponLoaded" under the same parent is destroyed, and the new object takes
		// that name, so the w < 0 branch and later calls can find it.
		dummy = go.transform.parent.Find("weaponLoaded");
		if (dummy)
			Destroy(dummy.gameObject);
		go.name = "weaponLoaded";
		Destroy(go.GetComponent<CharacterController>());
		objPickup = null;
	}
	private void setWeapon(int w)
	{
		weaponID = w;
		// Each pickup gives 20 frames of invFrame; the bike and tank raise this to 120.
		invFrame = Common.FrameCount()+20;
		if (weaponID == 0)	//rock?
		{					
			Common.PlaySound("pickupsword");
			if (isHuman)
				weaponHP = 3;
			setWeapon2(weaponID);
		}
		if (weaponID == 1)	//sword
		{					
			Common.PlaySound("pickupsword");
			if (isHuman)
				weaponHP = 3;
			setWeapon2(weaponID);
		}
		if (weaponID == 2)	//bomb
		{					
			Common.PlaySound("pickupbomb");
			if (isHuman)
				setState(S_CARRY);
			else
				setState(S_CARRYTO);
			// An AI ends in AI_CARRY, which overrides the S_CARRYTO set just above.
			if (isAI)
				setState(AI_CARRY);
			return;
		}
		if (weaponID == 4)	//bike
		{					
			Common.PlayForcedSound("bike1");
			if (isHuman)
				weaponHP = 3;
			defaultState = ST_BIKE;
			
			setState(ST_BIKE);
			invFrame = Common.FrameCount() + 120;
			setWeapon2(weaponID);
			return;
		}		
		if (weaponID == 6)	//flame
		{					
			Common.PlaySound("pickupsword");
			if (isHuman)
				ammo = 6;
			setWeapon2(weaponID);
			
		}		
		if (weaponID == 7)	//bomb
		{					
			Common.PlaySound("pickupbomb");
			if (isHuman)
				setState(S_CARRY);
			else
				setState(S_CARRYTO);
			return;
		}
		if (weaponID == 8)	//shield
		{					
			Common.PlaySound("pickupshield");

			GameObject obj = Instantiate(MapManager.GetInstance().spawnList[3], pos, 
			                             Quaternion.identity);
			obj.GetComponent<GameObj>().objParent = this;
			
		}
		if (weaponID == 10)	//gun
		{					
			if (isHuman)
				ammo = 3;
			
			setWeapon2(weaponID);
		}
		if (weaponID == 11)	//tank
		{					
			Common.PlaySound("tank1");
			if (isHuman)
				weaponHP = 3;
			defaultState = ST_TANK;

			invFrame = Common.FrameCount() + 120;
			setWeapon2(weaponID);
		}	
		
		// Branches that do not return go back to the default state when the call comes on
		// stateFrame 2.
		if (stateFrame == 2)
			setState(defaultState);
	}
	private void doPickup()
	{		
		// Looks up the pickup on every frame. If it has been removed, or another fighter has set
		// grabberID, the pickup is abandoned.
		GameObj obj = (GameObj)MapManager.objectMap[grabbedID];
		if (!obj)
		{
			setState(defaultState);
			return;
		}
		invFrame = Common.FrameCount()+20;
		if (stateFrame == 1)
		{	
			blockPickupFrame = Common.FrameCount() + 60;
			
			obj.grabberID = objectID;	//prevent multiple grabbing
			doAnim(crawlAnim, 0);
			
			if (isHuman)
			{
				weaponHP = ammo = 0;
			}
			float dirAngle = Mathf.Atan2(obj.pos.x - pos.x, obj.pos.z - pos.z);
			transform.eulerAngles = new Vector3(0, dirAngle/Mathf.PI*180f, 0);
			
			//Destroy pickup cursor
			Destroy(objPickupCursor);
		}
		if (obj.grabberID != objectID)
		{
			setState(defaultState);
			return;
		}
		// Pushed 2 frames ahead on every frame, so the lock holds until the pickup ends.
		lockStateFrame = Common.FrameCount()+2;

		if (stateFrame > 10)
		{			
			// Names are compared exactly. Weapon pickups move to ST_SETWEAPON plus their weaponID,
			// and are removed locally and over the network; the bike always uses 4.
			if (obj.name == "itemsword")
			{
				setState(ST_SETWEAPON+obj.weaponID);
				MapManager.GetInstance().removeObject(obj);
				Common.GetInstance().sendRemove(grabbedID);
				sendAction();
			}
			else if (obj.name == "itempole")
			{
				setState(ST_SETWEAPON+obj.weaponID);
				MapManager.GetInstance().removeObject(obj);
				Common.GetInstance().sendRemove(grabbedID);
				sendAction();
			}
			else if (obj.name == "itemfoodburger")
			{				
				Common.PlaySound("pickupfood");
				setState(defaultState);
				
				// The heal is 20% of maxHP plus 10 per level of weaponLevel[3]: maxHP 100 at level
				// 2 heals 40, capped at maxHP.
				float addAmount = maxHP*0.2f+GameSave.instance.weaponLevel[3]*10;
				hp += addAmount;
				GameObject healText = Instantiate(MapManager.GetInstance().spawnList[7], 
				                              pos+Vector3.up, 
				                              Quaternion.identity);
				healText.GetComponentInChildren<TextMeshPro>().text = "+"+Mathf.CeilToInt(addAmount);
				healText.GetComponent<FloatingText>().colorID = 2;
				if (hp > maxHP)
					hp = maxHP;
				
				MapManager.GetInstance().removeObject(obj);
				Common.GetInstance().sendRemove(grabbedID);
				sendAction();
			}
			else if (obj.name == "itemshield")
			{
				setState(ST_SETWEAPON+obj.weaponID);
				MapManager.GetInstance().removeObject(obj);
				Common.GetInstance().sendRemove(grabbedID);
				sendAction();
			}
			else if (obj.name == "tank")
			{
				setState(ST_SETWEAPON+obj.weaponID);
				MapManager.GetInstance().removeObject(obj);
				Common.GetInstance().sendRemove(grabbedID);
				sendAction();
			}
			else if (obj.name == "itembike")
			{
				setState(ST_SETWEAPON+4);
				MapManager.GetInstance().removeObject(obj);
				Common.GetInstance().sendRemove(grabbedID);
				sendAction();
			}
			else if (obj.name == "itemrocket")
			{
				setState(ST_SETWEAPON+obj.weaponID);
				MapManager.GetInstance().removeObject(obj);
				Common.GetInstance().sendRemove(grabbedID);
				sendAction();
			}
			else if (obj.name == "itemgun")
			{
				setState(ST_SETWEAPON+obj.weaponID);
				MapManager.GetInstance().removeObject(obj);
				Common.GetInstance().sendRemove(grabbedID);
				sendAction();
			}
			else
			{
				// Any other name is carried rather than removed.
				obj.setState(S_CARRIED);
				setState(ST_SETWEAPON+obj.weaponID);
			}
		}
	}

	/// <summary>
	/// Holds the object 2.2 units overhead with no input. This is the state that carried movement
	/// is sent as.
	/// </summary>
	private void doCarryTo()
	{
		GameObj obj = (GameObj)MapManager.objectMap[grabbedID];
		if (!obj)
		{
			setState(defaultState);
			return;
		}
		if (stateFrame == 1)
		{
			doAnim(carryAnim);
		}
		obj.transform.position = obj.pos = (transform.position + Vector3.up * 2.2f);
		obj.transform.eulerAngles = transform.eulerAngles;
	}
	/// <summary>
	/// Carries the object overhead with slower gravity. B jumps by 0.2 on the press frame while
	/// grounded, and A switches to the throw.
	/// </summary>
	private void doCarry()
	{
		GameObj obj = (GameObj)MapManager.objectMap[grabbedID];
		if (!obj)
		{
			setState(defaultState);
			return;
		}
		if (stateFrame == 1)
		{
			doAnim(carryAnim);
			steer.x = walkSpeed * 1;
			steer.z = walkSpeed * 1.4f;
			grav.y = -0.01f;
		}

		if (control.isGrounded)
		{
			vel.y = -0.1f;
			if (kPressB == 1)
			{
				vel.y = 0.2f;
				sendAction();
			}
		}

		if (kPressA == 1)
		{
			setState(S_THROW);
			sendAction();
			return;
		}
		obj.transform.position = obj.pos = (transform.position + Vector3.up * 2.2f* transform.localScale.y);
		obj.transform.eulerAngles = transform.eulerAngles;

		if (Common.getDist3(sentVel, vel) > 0.03f)
		{
			sendWalkTime = 0;
		}
		if (Common.FrameCount() > sendWalkTime  && GetMyPlayer() == this)
		{
			sendWalkTime = Common.FrameCount() + 60;
			if (Common.getDist3(vel) < 0.1f)
			{
				sendWalkTime = Common.FrameCount() + 120;
			}
			sentVel = vel;
			// Sent as S_CARRYTO, using the same 60/120-frame throttle as the jump.
			sendAction(S_CARRYTO);
		}
	}
	/// <summary>
	/// Holds the victim behind the fighter's head while the throw plays: 0.5 units back before
	/// frame 10, then 0.1. releaseVictim does the launch itself.
	/// </summary>
	private void doThrow()
	{
		GameObj victim = null;
		if (grabbedID != null)
			victim = (GameObj)MapManager.objectMap[grabbedID];

		if (!victim)
		{
			setState(defaultState);
			return;
		}
		if (stateFrame == 1)
		{
			Common.PlaySound(name+"grabbed");
			// Damage is reset to base so an earlier setDamage multiplier does not carry into the
			// throw.
			damage = baseDamage;
			
			doAnim(throwAnim);
		}
		lockStateFrame = Common.FrameCount()+2;

		if (stateFrame < 10)
		{
			victim.transform.position = victim.pos = (transform.position + Vector3.up * 2.2f + transform.forward * -0.5f);
		}
		else
		{
			victim.transform.position = victim.pos = (transform.position + Vector3.up * 2.2f + transform.forward * -0.1f);
		}
	}	
}
