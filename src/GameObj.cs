/*
 * A Unity component that holds the shared state of one game object (character, enemy, projectile
 * or mount) and runs its combat bookkeeping. Integer codes name its states, and setState resets
 * the per-state motion, timers, one-shot animations and collider each time it changes state.
 * OnTriggerEnter turns trigger contacts between different teams into onGrabbed, or into onHurt
 * followed by onAttack. onHurt applies block, damage, hit effects and the choice of hurt, fall or
 * die state, and sendAction passes the new state to Common. Some timers store an absolute frame
 * from Common.FrameCount(), while shakeFrame, delayFrame and flashFrame count down only when
 * updateShake, updateDelay and updateFlash run.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Xft;

public class GameObj : MonoBehaviour
{
	/// <summary>
	/// State codes stored in state, defaultState, hurtState and similar fields. The S_, ST_ and AI
	/// codes share one int space, and all the values listed here are distinct, so a new code must
	/// not reuse any of them.
	/// </summary>
	public static int S_WALKTO = 1;

	public static int S_JUMP = 2;

	public static int S_DOUBLEJUMP = 3;

	public static int S_DROP = 4;

	public static int S_HURT = 5;

	public static int S_FALL = 6;

	public static int S_CRAWLTO = 7;

	public static int S_TRAIL = 8;

	public static int S_STAND = 9;

	public static int S_BLOCK = 10;

	public static int S_DIE = 11;

	public static int S_ACTIVATE = 12;

	public static int S_WAIT = 13;

	public static int S_SPLAT = 14;

	public static int S_CLIMB = 15;

	public static int S_CRAWL = 16;

	public static int S_GRABBED = 17;

	public static int S_GRAB = 18;

	public static int S_FLY = 19;

	public static int S_ATTACK = 20;

	public static int S_JUMPATTACK = 21;

	public static int S_LOWATTACK = 22;

	public static int S_SUPER = 23;

	public static int S_COMBO = 24;

	public static int S_CHARGE = 25;

	public static int S_GESTURE = 26;

	public static int S_AIRCOMBO = 27;

	public static int S_AIRGESTURE = 28;

	public static int S_AIRSUPER = 29;

	public static int S_SPECIAL1 = 30;

	public static int S_SPECIAL2 = 31;

	public static int S_SPECIAL3 = 32;

	public static int S_SPECIAL4 = 33;

	public static int S_FLYKICKFORWARD = 34;

	public static int S_REBOUND = 40;

	public static int S_LAND = 41;

	public static int S_LAUNCH = 42;

	public static int S_PICKUP = 43;

	public static int S_CARRY = 44;

	public static int S_CARRIED = 45;

	public static int S_THROW = 46;

	public static int S_CARRYTO = 47;

	/// <summary>
	/// ST_ codes continue the same numbering, from 50 to 93.
	/// </summary>
	public static int ST_CRATE = 50;

	public static int ST_CRATEDIE = 51;

	public static int ST_PICKUPWEAPON = 52;

	public static int ST_SWORD = 53;

	public static int ST_POLE = 54;

	public static int ST_GUN = 55;

	public static int ST_ROCKET = 56;

	public static int ST_DOG = 57;

	public static int ST_DOGATTACK = 58;

	public static int ST_BIKE = 60;

	public static int ST_BIKEDIE = 61;

	public static int ST_TANK = 62;

	public static int ST_TANKDIE = 63;

	public static int ST_SETWEAPON = 70;

	public static int ST_BOMBSPAWNER = 91;

	public static int ST_RUMBLESPAWNER = 92;

	public static int ST_SPAWN = 93;

	/// <summary>
	/// AI codes start at 1000, above every S_ and ST_ code; AI_BIKEFALL is the state a mount is
	/// forced into when its rider is knocked off.
	/// </summary>
	public static int AIWALK = 1000;

	public static int AIJUMP = 1001;

	public static int AIDOUBLEJUMP = 1002;

	public static int AIROLL = 1003;

	public static int AIBVULCRUX = 1004;

	public static int AIIDLE = 1005;

	public static int AI_BIKE = 1006;

	public static int AI_BIKEFALL = 1007;

	public static int AI_BIKESPAWNER = 1010;

	public static int AI_DOBIKESPAWN = 1011;

	public static int AI_BROCK = 1012;

	public static int AI_BERFA = 1013;

	public static int AI_DICKSPAWNER = 1020;

	public static int AI_DODICKSPAWN = 1021;

	public static int AI_MACABRE = 1022;

	public static int AI_EAGLE = 1023;

	public static int AI_EAGLEINTRO = 1024;

	public static int AI_EAGLEWAIT = 1025;

	public static int AIJUMPFORWARD = 1026;

	public static int AI_SMITH = 1027;

	public static int AI_SMITHINTRO = 1028;

	public static int AI_SPONGEBOB = 1031;

	public static int AI_DONATELLO = 1032;

	public static int AI_GRAB = 1033;

	public static int AI_AIRCOMBO = 1034;

	public static int AI_AIRGESTURE = 1035;

	public static int AI_AIRSUPER = 1036;

	public static int AI_SHORTJUMP = 1037;

	public static int AI_DOUBLEJUMPFORWARD = 1038;

	public static int AI_CARRY = 1039;

	public static int AI_RUMBLEINTRO = 1040;

	public static int AI_SOMERSAULT = 1042;

	public static int AI_RAVEN = 1100;

	public static int AI_SHMEENIS = 1120;

	public static int AI_JACOB = 1130;

	public static int AI_NAMELESS = 1140;

	public static int AI_LORD = 1150;

	public static int AI_ENVOY = 1160;

	public static int AI_BEARWOLF = 1170;

	public static int AI_MESSENGER = 1180;

	public static int AI_CRUSHINATOR = 1190;

	public static int AI_HANGER = 1200;

	public static int AI_MIDJUMPER = 1210;

	public static int AI_MIDSHOOTER = 1220;

	public static int AI_MIDBOSS = 1230;

	public static int AI_TRASHSHOOTER = 1240;

	public static int AI_TRASHJUMPER = 1250;

	public static int AI_TRASHVIGILANTE = 1260;

	public GameObject[] objSpawn;

	public GameObject objDie;

	public bool isBoss;

	public bool isMidBoss;

	/// <summary>
	/// Mount being ridden; setState detaches it when this object enters a hurt, fall, die or
	/// grabbed state.
	/// </summary>
	public Mount objMount;

	public GameObject[] objLink;

	/// <summary>
	/// Team 1 counts toward GameUI.stageDamage and gets Player.initDamage. Teams 10 and up are
	/// written to MapManager.deadMap on death. A negative team never lands hits in OnTriggerEnter,
	/// which is why a detached mount is set to -1.
	/// </summary>
	public int teamID;

	public int controllerID;

	public bool isAI;

	public bool isChar;

	public bool isEnemyImmune;

	public bool isSpecial;

	public bool isHuman;

	public int ammo;

	public int weaponHP;

	public Vector3 sentPos;

	public Vector3 oldPos;

	public Vector3 sentVel;

	public Vector3 validPos;

	/// <summary>
	/// Set to maxHP in Start, lowered in onHurt and forced to 0 when the die state is entered.
	/// </summary>
	public float hp;

	public float maxHP;

	public int[] stats = new int[4];

	public int hurtTime = 20;

	/// <summary>
	/// Multiplies incoming damage; a blocked hit takes 0.3 of it.
	/// </summary>
	public float hurtRatio = 1f;

	/// <summary>
	/// Set by onHurt to -1 or 1 by the attacker's side; forced to 1 when it is 0, before effects
	/// are rotated by dirX * 90 degrees.
	/// </summary>
	public float dirX;

	public float dirZ;

	/// <summary>
	/// Reset to baseDamage by every setState.
	/// </summary>
	public float damage;

	public float baseDamage;

	public float scale;

	public int charID;

	public int helpTeamID;

	public int skinID;

	/// <summary>
	/// Lowered by each attacker's fallDamage; at 0 or below onHurt picks fallState instead of
	/// hurtState.
	/// </summary>
	public int fallPoint;

	public int maxFallPoint;

	public int fallDamage;

	public int spawnFrame;

	public int spawnID;

	public int endFrame;

	public int groundFrame;

	public int idleTime = 2;

	public int enemyType = -1;

	public string animName = string.Empty;

	public Vector3 hurtImpact;

	public Vector3 hurtVel;

	public Vector3 victimVel;

	public Vector3 startEuler;

	/// <summary>
	/// Ring of four recent attack keys, so that one area attack hits this object only once.
	/// </summary>
	public string[] attackerList = new string[4];

	public bool isFireball;

	public bool isBullet;

	public bool hasAirCombo;

	public bool hasAirGesture;

	public bool hasAirSuper;

	/// <summary>
	/// A hit from an attacker with this set gives the victim 160 frames of invulnerability and
	/// empties its fallPoint; setState clears it.
	/// </summary>
	public bool isInvFall;

	public int attackFrame;

	public int hurtFrame;

	/// <summary>
	/// Frame number up to which OnTriggerEnter ignores hits on this object (hits pass only once
	/// invFrame &lt; current frame).
	/// </summary>
	public int invFrame;

	public int lockStateFrame;

	/// <summary>
	/// Invulnerability length in frames after a survived hit; it also sets the flash length.
	/// </summary>
	public int invFrameHurt;

	public int attackState;

	public int blockLadderFrame;

	public float alpha = 1f;

	public string walkAnim = string.Empty;

	public string hurtAnim = string.Empty;

	public string climbAnim = string.Empty;

	public string jumpAnim = string.Empty;

	public string flipAnim = string.Empty;

	public string attackAnim = string.Empty;

	public string lowAttackAnim = string.Empty;

	public string jumpAttackAnim = string.Empty;

	public string comboAnim = string.Empty;

	public string chargeAnim = string.Empty;

	public string gestureAnim = string.Empty;

	public string superAnim = string.Empty;

	public string airComboAnim = string.Empty;

	public string airGestureAnim = string.Empty;

	public string airSuperAnim = string.Empty;

	public string crawlAnim = string.Empty;

	public string rideAnim = string.Empty;

	public string objectID;

	public string ownerID;

	public string targetID;

	public string nickName;

	public string headText;

	public string grabberID;

	public string grabbedID;

	public string hurtSound;

	public string dieSound;

	public string introSound;

	public string attackSound;

	public string chargeSound = string.Empty;

	public string comboSound = string.Empty;

	public string gestureSound = string.Empty;

	public string carryAnim = string.Empty;

	public string throwAnim = string.Empty;

	public string[] specialAnim = new string[5];

	public int flashFrame;

	public int crippleFrame;

	public int headTextFrame;

	public int shakeFrame;

	/// <summary>
	/// setState sets this to 10 unless the new state is hurt, fall or die. When this object
	/// attacks, the value is both its own shake length and the victim's.
	/// </summary>
	public int shakeDelay;

	public int delayFrame;

	public int aiSuperFrame;

	public float shakeAnimSpeed;

	/// <summary>
	/// Used to restore the clip speed after a shake or delay, as animSpeed / clip length; for
	/// example, 1 over a 0.5-second clip gives normalizedSpeed 2.
	/// </summary>
	public float animSpeed;

	public float chargeRatioX;

	public float chargeRatioY;

	public bool isIdle;

	public bool isBlockReady;

	public bool canFlip;

	public bool isHitFireball;

	public bool isSpawn;

	public bool isEnemy;

	public bool isGrab;

	public bool isPlatformer;

	public bool isSpawnTrail;

	public bool lockSteer;

	public Vector3 hurtPos;

	public Vector3 shakePos;

	public float myDamage;

	public float radius;

	/// <summary>
	/// A non-empty grabAnim makes OnTriggerEnter try a grab instead of a hit; setState clears it
	/// unless the new state is S_GRAB.
	/// </summary>
	public string grabAnim;

	/// <summary>
	/// A non-null reboundAnim skips the attacker's own shake and sends it to S_REBOUND after it
	/// hits; cleared outside S_REBOUND.
	/// </summary>
	public string reboundAnim;

	public string landAnim;

	public string launchAnim;

	public MeshRenderer[] render;

	public Color[] colorList;

	/// <summary>
	/// Restored onto the BoxCollider by setState, except in S_LOWATTACK or S_BLOCK and only when
	/// standBoxSize.x &gt; 0.
	/// </summary>
	public Vector3 standBoxCenter;

	public Vector3 standBoxSize;

	public int attackListID;

	public int wakeFrame;

	public Item item;

	public int thinkInterval;

	public int blockGrabFrame;

	public GameObj enemyLeft;

	public GameObj enemyRight;

	public GameObj objAttacker;

	public Ladder objLadder;

	public CameraBound camBound;

	public AreaPlatformer areaPlatformer;

	public MovingPlatform objPlatform;

	public GameObject objSwoosh1;

	public GameObject objSwoosh2;

	public int blockCount;

	/// <summary>
	/// Block chance compared with Common.Rnd(100), and used only while isBlockReady is set.
	/// </summary>
	public float aiBlockPercent;

	public float groundHeight;

	public int blockPickupFrame;

	public int state;

	public int prevState;

	public int baseState;

	public int defaultState;

	public int stateFrame;

	/// <summary>
	/// A value of 0 disables that reaction. An object with hurtState 0 is skipped entirely as a
	/// target in OnTriggerEnter.
	/// </summary>
	public int hurtState;

	public int fallState;

	public int dieState;

	public int introState;

	public int phaseFrame;

	public int waitState;

	public int prevDefaultState;

	public int idleState;

	public Vector3 spawnPos;

	public Vector3 pos;

	public Vector3 vel;

	public Vector3 walkVel;

	public Vector3 walkVelDamp;

	public Vector3 velDamp;

	public Vector3 euler;

	public Vector3 grav;

	public Vector3 steer;

	public Vector3 targetPos;

	public Vector3 spin;

	public Vector3 grow;

	public Vector3 worldPos;

	public int weaponType;

	public int weaponLV;

	public int rndID;

	public float angle;

	public float walkSpeed;

	public float targetAngle;

	public float targetDist;

	public float fadeSpeed;

	public float startAngle;

	public float defaultWalkSpeed;

	public GameObj targetObj;

	public int petType1;

	public int petType2;

	public int homingType;

	public int level;

	public GameObj objParent;

	public Wave wave;

	/// <summary>
	/// Hit volume; setState deactivates it on every state change, and its presence decides whether
	/// onHurt spawns damage numbers and hit effects.
	/// </summary>
	public GameObject areaAttack;

	public GameObject charDummy;

	/// <summary>
	/// Combined with objectID into the key that onHurt dedupes with; 0 turns deduping off.
	/// </summary>
	public int areaAttackID;

	public int weaponID;

	public int areaAttackFrame;

	/// <summary>
	/// Fetched in Start; onHurt reads isGrounded from it.
	/// </summary>
	public CharacterController control;

	public bool isInit;

	/// <summary>
	/// Marks a remote player's copy, which takes no local damage and reacts only to the local
	/// player's hits.
	/// </summary>
	public bool isOtherPlayer;

	/// <summary>
	/// Named OnDestroyed rather than Unity's OnDestroy, so it runs only when called explicitly; it
	/// removes this object from MapManager.
	/// </summary>
	public void OnDestroyed()
	{
		MapManager.GetInstance().removeObject(this);
	}

	public void Start()
	{
		control = GetComponent<CharacterController>();
		// Trims the instance name at the first '(' and then the first space, so "Enemy (Clone)"
		// becomes "Enemy"; setState and OnTriggerEnter compare name with "chareagle" and "trail".
		name = name.Split('(')[0];
		name = name.Split(' ')[0];
		hp = maxHP;
		spawnPos = worldPos = transform.position;
		pos = transform.position;
		// Converts the Y rotation from degrees to radians, so 90 becomes π/2.
		startAngle = transform.eulerAngles.y / 180f * (float)Math.PI;
		spawnFrame = Common.FrameCount() + 1;
	}

	/// <summary>
	/// Gathers the mesh renderers under this object into render, which the flash and the
	/// recolouring of a "trail" effect act on.
	/// </summary>
	public void initFlash()
	{
		render = GetComponentsInChildren<MeshRenderer>();
	}

	/// <summary>
	/// Sends the current state; call it after setState so the new state is the one sent.
	/// </summary>
	public void sendAction()
	{
		sendAction(state);
	}

	public void sendAction(int s)
	{
		Common.GetInstance().sendAction(this, s);
	}

	public void setState(int newState)
	{
		// Entering S_PICKUP before blockPickupFrame has passed is redirected to defaultState.
		if (newState == S_PICKUP && blockPickupFrame > Common.FrameCount())
		{
			newState = defaultState;
			UnityEngine.Debug.Log("hack fix pickup loop");
		}
		// Saved before state is overwritten, so they hold the state being left.
		prevState = state;
		prevDefaultState = defaultState;
		// If the first renderer is hidden, every renderer is shown again, except on an object
		// named "chareagle".
		if (render != null && render.Length > 0 && render[0] != null && !render[0].enabled && name != "chareagle")
		{
			for (int i = 0; i < render.Length; i++)
			{
				if (render[i])
				{
					render[i].enabled = true;
				}
			}
		}
		if (newState != hurtState && newState != fallState && newState != dieState)
		{
			shakeDelay = 10;
		}
		if (animName != string.Empty)
		{
			GetComponent<Animation>().Stop();
		}
		if (areaAttack)
		{
			areaAttack.SetActive(false);
		}
		// One-shot animations survive only into their matching state. Without this, a stale
		// grabAnim would keep turning hits into grabs and a stale reboundAnim would keep sending
		// attackers to S_REBOUND.
		if (newState != S_GRAB)
		{
			grabAnim = null;
		}
		if (newState != S_REBOUND)
		{
			reboundAnim = null;
		}
		if (newState != S_LAND)
		{
			landAnim = null;
		}
		if (newState != S_LAUNCH)
		{
			launchAnim = null;
		}
		// Clears every per-state motion and timer, so each state starts from rest with default
		// damping, fall damage 50 and a 0.09 knock-back impact.
		lockStateFrame = 0;
		isInvFall = false;
		isSpawnTrail = false;
		state = newState;
		vel = Vector3.zero;
		lockSteer = false;
		canFlip = false;
		walkVel = Vector3.zero;
		delayFrame = 0;
		stateFrame = 0;
		fallDamage = 50;
		damage = baseDamage;
		isBlockReady = false;
		isHitFireball = false;
		steer = Vector3.zero;
		grav = Vector3.zero;
		victimVel = new Vector3(0.1f, 0.1f, 0f);
		velDamp = new Vector3(1f, 1f, 1f);
		walkVelDamp = new Vector3(1f, 1f, 1f);
		hurtImpact = new Vector3(0.09f, 0.09f, 0f);
		// Runs after damage was reset to baseDamage, so a team-1 Player's own damage calculation
		// overrides it.
		if (teamID == 1 && GetComponent<Player>())
		{
			GetComponent<Player>().initDamage();
		}
		// The trail's mesh object is destroyed along with the swoosh object.
		if (objSwoosh1)
		{
			Destroy(objSwoosh1.GetComponent<XWeaponTrail>().mMeshObj);
			Destroy(objSwoosh1);
		}
		if (objSwoosh2)
		{
			Destroy(objSwoosh2.GetComponent<XWeaponTrail>().mMeshObj);
			Destroy(objSwoosh2);
		}
		if (state != S_LOWATTACK && state != S_BLOCK && standBoxSize.x > 0f)
		{
			GetComponent<BoxCollider>().center = standBoxCenter;
			GetComponent<BoxCollider>().size = standBoxSize;
		}
		// Knocked off a mount: the mount falls, joins team -1 so it deals no hits, moves under the
		// room root, and this object leaves it if it was parented there.
		if (state == hurtState || state == dieState || state == fallState || state == S_GRABBED)
		{
			if (objMount)
			{
				if (objMount.state != AI_BIKEFALL)
				{
					objMount.setState(AI_BIKEFALL);
				}
				objMount.teamID = -1;
				objMount.transform.parent = MapManager.rootRoom.transform;
				if (transform.parent == objMount.transform)
				{
					transform.parent = objMount.transform.parent;
				}
				objMount = null;
			}
		}
		// Attack moves get a short immunity: at frame 100, invFrame becomes 101, so hits are
		// ignored on frames 100 and 101 and pass again from 102.
		if (state == S_COMBO || state == S_CHARGE || state == S_GESTURE || state == S_SUPER)
		{
			invFrame = Common.FrameCount() + 1;
		}
		// Back in the default state, blocks are forgotten. AI damage becomes 10 × aiDamageRatio (a
		// ratio of 1.5 gives 15), and a boss is registered with GameUI.
		if (state == defaultState && defaultState > 0)
		{
			blockCount = 0;
			if (isAI)
			{
				baseDamage = (damage = 10f * GameUI.aiDamageRatio);
				if (isBoss)
				{
					GameUI.setBoss(this, nickName);
				}
			}
			GetComponent<BoxCollider>().gameObject.SetActive(true);
			if (isBoss)
			{
				GameUI.setBoss(this, nickName);
			}
		}
		// Entering the die state plays the sound and zeroes hp; teams 10 and up are recorded in
		// deadMap once per objectID.
		if (dieState > 0 && state == dieState)
		{
			Common.PlayDieSound(dieSound);
			hp = 0f;
			if (teamID >= 10 && !MapManager.deadMap.ContainsKey(objectID))
			{
				MapManager.deadMap.Add(objectID, true);
			}
		}
	}

	public virtual void onGrabbed(GameObj objAttack)
	{
		// Needs an attacker with a grabAnim. A remote copy is never grabbed here, and a remote
		// attacker may grab only the local player.
		if (objAttack.grabAnim == null || isOtherPlayer || (Player.GetMyPlayer() != this && objAttack.isOtherPlayer))
		{
			return;
		}
		hurtFrame = Common.FrameCount() + 1;
		objAttack.grabbedID = objectID;
		grabberID = objAttack.objectID;
		// The attacker enters S_GRAB first; because setState keeps grabAnim in that state, the
		// link it holds stays valid.
		objAttack.setState(S_GRAB);
		setState(S_GRABBED);
		if (objAttack.teamID == 1)
		{
			GameUI.stageDamage += objAttack.damage;
		}
		// Knock-back points away from the attacker: a dirX of 1 with impact 0.09 gives -0.09.
		hurtVel.x = dirX * (0f - objAttack.hurtImpact.x);
		hurtVel.y = objAttack.hurtImpact.y;
		Common.GetInstance().sendGrab(objAttack, objectID);
	}

	public virtual void onHurt(GameObj objAttack)
	{
		if (GameUI.state == GameUI.ST_GAMEOVER)
		{
			return;
		}
		// String key, for example objectID "enemy3" and areaAttackID 2 give "enemy32".
		string attackKey = objAttack.objectID + objAttack.areaAttackID;
		if (objAttack.areaAttackID > 0)
		{
			for (int i = 0; i < attackerList.Length; i++)
			{
				if (attackerList[i] == attackKey)
				{
					return;
				}
			}
			// The index advances before writing, so the first key lands in slot 1; a fifth
			// distinct key overwrites the oldest.
			attackListID = (attackListID + 1) % attackerList.Length;
			attackerList[attackListID] = attackKey;
		}
		// A zero-damage attack stops here, after its key was recorded.
		if (objAttack.damage <= 0f)
		{
			return;
		}
		// Single player only: counts the local player's hits and takes a thumbnail on the first.
		if (!GameUI.isMulti && objAttack == Player.GetMyPlayer())
		{
			GameUI.hitCount++;
			if (GameUI.hitCount == 1 && Everyplay.IsSupported() && uiEveryPlay.GetInstance() != null)
			{
				uiEveryPlay.GetInstance().TakeThumbnail();
			}
		}
		hurtFrame = Common.FrameCount() + 1;
		objAttacker = objAttack;
		if (objAttack.reboundAnim == null)
		{
			objAttack.setShake(objAttack.shakeDelay);
		}
		shakeDelay = objAttack.shakeDelay;
		hurtVel.y = objAttack.hurtImpact.y;
		// With the attacker at x 2 and this object at x 5, dirX is -1. hurtVel.x is then -1 ×
		// -impact × 0.8, for example 0.072 with impact 0.09, which pushes away from the attacker.
		dirX = (objAttack.pos.x < pos.x) ? -1 : 1;
		dirZ = (objAttack.pos.z < pos.z) ? -1 : 1;
		hurtVel.x = dirX * (0f - objAttack.hurtImpact.x) * 0.8f;
		bool applyHit = true;
		// applyHit controls whether hp is changed and the new state sent; a remote player's copy takes
		// no local damage, as its owner applies it.
		if (isOtherPlayer)
		{
			applyHit = false;
		}
		// A remote copy reacts only to hits from the local player.
		if (isOtherPlayer && objAttack != Player.GetMyPlayer())
		{
			return;
		}
		// Blocking needs isBlockReady and a roll under aiBlockPercent; while crawling or already
		// blocking, every hit is blocked.
		bool isBlocked = isBlockReady && Common.Rnd(100) < aiBlockPercent;
		GameObject hitArea = objAttack.areaAttack;
		// An active spinning chain replaces areaAttack as the place where effects spawn.
		if (objAttack.GetComponent<SpinningChain>() != null && objAttack.GetComponent<SpinningChain>().areaAttack.GetActive())
		{
			hitArea = objAttack.GetComponent<SpinningChain>().areaAttack;
		}
		if (state == S_CRAWL || state == S_BLOCK)
		{
			isBlocked = true;
		}
		// A blocked hit costs 30%, so damage 20 with hurtRatio 1 takes 6 hp. If hp stays above 0
		// it returns here; otherwise the code continues to the full hit below.
		if (isBlocked)
		{
			Common.PlaySound("block0");
			setState(S_BLOCK);
			vel.x = hurtVel.x * 1.1f;
			if (item != null)
			{
				vel.x *= item.aiSlideRatio;
			}
			sendAction();
			if (applyHit)
			{
				hp -= objAttack.damage * hurtRatio * 0.3f;
			}
			if (hp > 0f)
			{
				if (objAttack.areaAttack != null)
				{
					GameObject blockFx = Instantiate(MapManager.GetInstance().fxList[1], hitArea.transform.position + Vector3.back + Vector3.up * 0.5f, Quaternion.identity);
					if (dirX == 0f)
					{
						dirX = 1f;
					}
					blockFx.transform.eulerAngles = new Vector3(0f, dirX * 90f, 0f);
				}
				if (objAttack.reboundAnim != null)
				{
					objAttack.setState(S_REBOUND);
				}
				return;
			}
		}
		// Each hit that is not fully blocked uses up one point of weaponHP.
		weaponHP--;
		if (applyHit && objAttack.teamID == 1)
		{
			// Targets with maxHP of 1 or less add a flat 10 to the stage damage total.
			if (maxHP <= 1f)
			{
				GameUI.stageDamage += 10f;
			}
			else
			{
				GameUI.stageDamage += objAttack.damage;
			}
		}
		if (objAttack.areaAttack != null)
		{
			// Damage popup rounded up, so 12.3 shows "13"; on a team-1 victim it uses colour 1.
			GameObject obj = Instantiate(MapManager.GetInstance().spawnList[7], pos + Vector3.up * 2f, Quaternion.identity);
			obj.GetComponentInChildren<TMPro.TextMeshPro>().text = string.Empty + Mathf.CeilToInt(objAttack.damage);
			if (teamID == 1)
			{
				obj.GetComponent<FloatingText>().colorID = 1;
			}
			// A hit dealing at least 2.5 × baseDamage (25 when base is 10) gets fxList[2].
			// Otherwise a 30% roll picks fxList[5 + Common.Rnd(7)], and the rest get fxList[4].
			if (objAttack.damage >= objAttack.baseDamage * 2.5f)
			{
				obj = Instantiate(MapManager.GetInstance().fxList[2], hitArea.transform.position + Vector3.back + Vector3.up * 0.5f, Quaternion.identity);
			}
			else if (Common.Rnd(100) < 30)
			{
				obj = Instantiate(MapManager.GetInstance().fxList[5 + Common.Rnd(7)], hitArea.transform.position + Vector3.back + Vector3.up * 0.5f, Quaternion.identity);
			}
			else
			{
				obj = Instantiate(MapManager.GetInstance().fxList[4], hitArea.transform.position + Vector3.back + Vector3.up * 0.5f, Quaternion.identity);
			}
			if (dirX == 0f)
			{
				dirX = 1f;
			}
			obj.transform.eulerAngles = new Vector3(0f, dirX * 90f, 0f);
		}
		// When a remote attacker hits anything but the local player, only the visual effects above
		// are shown.
		if (objAttack.isOtherPlayer && Player.GetMyPlayer() != this)
		{
			return;
		}
		if (objAttack.attackSound != null && !isFireball)
		{
			Common.PlaySound("hit" + Common.Rnd(4));
		}
		if (objMount)
		{
			objMount.setState(AI_BIKEFALL);
			objMount.sendAction();
		}
		hurtPos = objAttack.transform.position;
		if (applyHit)
		{
			hp -= objAttack.damage * hurtRatio;
			if (Player.GetMyPlayer() == objAttack)
			{
				GameUI.myDamage += objAttack.damage * hurtRatio;
			}
		}
		// Falls through to S_REBOUND for attackers that rebound, even when this hit kills.
		fallPoint -= objAttack.fallDamage;
		if (objAttack.reboundAnim != null)
		{
			objAttack.setState(S_REBOUND);
		}
		// A killing blow adds 0.05 lift and a depth push by dirZ.
		if (hp <= 0f)
		{
			hurtVel.x = dirX * (0f - objAttack.hurtImpact.x);
			hurtVel.y = objAttack.hurtImpact.y + 0.05f;
			hurtVel.z = dirZ * (0f - objAttack.hurtImpact.x);
			if (dieState > 0)
			{
				// Every fifth local kill of a character increments both achievements by 5 and
				// restarts the count.
				if (objAttack == Player.GetMyPlayer() && isChar)
				{
					GameUI.killCount++;
					if (GameUI.killCount >= 5)
					{
						GameUI.killCount = 0;
						GameUI.incrementAchievement("ACHIEVEMENT_ID_1", 5);
						GameUI.incrementAchievement("ACHIEVEMENT_ID_2", 5);
					}
				}
				setState(dieState);
				sendAction();
			}
		}
		else
		{
			// Survived hit: with invFrameHurt 23, integer division gives 23 / 5 × 5 = 20, so the
			// flash is 22 frames. It is added only when the previous flash has almost run out.
			invFrame = Common.FrameCount() + invFrameHurt;
			int flashLength = 2 + invFrameHurt / 5 * 5;
			if (flashFrame <= 2)
			{
				flashFrame += flashLength;
			}
			if (objAttack.isInvFall)
			{
				invFrame = Common.FrameCount() + 160;
				fallPoint = 0;
			}
			// A boss that wins the roll against bossStunPercent keeps the damage but enters no
			// hurt or fall state.
			if (isBoss && Common.Rnd(100, this) > GameUI.bossStunPercent)
			{
				return;
			}
			if (fallState > 0 && fallPoint <= 0)
			{
				hurtVel.x = dirX * (0f - objAttack.hurtImpact.x);
				setState(fallState);
				vel = hurtVel;
				if (applyHit)
				{
					sendAction();
				}
				return;
			}
			if (hurtState > 0 && objAttack.damage > 0f)
			{
				setState(hurtState);
				vel = hurtVel;
				if (item != null)
				{
					vel.x *= item.aiSlideRatio;
				}
				// Grounded victims keep no upward push.
				if (control.isGrounded)
				{
					vel.y = 0f;
				}
				if (applyHit)
				{
					sendAction();
				}
			}
		}
	}

	/// <summary>
	/// Marks the frame after the hit as the attack frame; subclasses may override.
	/// </summary>
	public virtual void onAttack(GameObj objProne)
	{
		attackFrame = Common.FrameCount() + 1;
	}

	/// <summary>
	/// Counts down the flash started in onHurt.
	/// </summary>
	public void updateFlash()
	{
		flashFrame--;
	}

	/// <summary>
	/// Counts of 0 or less are ignored; otherwise the current clip freezes until updateShake
	/// reaches 0.
	/// </summary>
	public void setShake(int frames)
	{
		if (frames >= 1)
		{
			shakeFrame = frames;
			shakePos = pos;
			if (animName != string.Empty)
			{
				GetComponent<Animation>()[animName].normalizedSpeed = 0f;
			}
		}
	}

	/// <summary>
	/// Freezes the current clip, if any, until updateDelay counts down to 0.
	/// </summary>
	public void setDelay(int frames)
	{
		if (frames >= 1)
		{
			delayFrame = frames;
			if (animName != string.Empty)
			{
				Animation anim = GetComponent<Animation>();
				if (anim)
				{
					anim[animName].normalizedSpeed = 0f;
				}
			}
		}
	}

	/// <summary>
	/// At 0, the clip speed is set back from animSpeed, or kept at 0 when animSpeed is 0.
	/// </summary>
	public void updateDelay()
	{
		delayFrame--;
		if (delayFrame <= 0 && animName != string.Empty)
		{
			if (animSpeed == 0f)
			{
				GetComponent<Animation>()[animName].normalizedSpeed = 0f;
			}
			else
			{
				GetComponent<Animation>()[animName].normalizedSpeed = animSpeed / GetComponent<Animation>()[animName].length;
			}
		}
	}

	/// <summary>
	/// The decremented count jitters the transform: starting at 4, it goes 3 offset, 2 home, 1
	/// offset, 0 home, and the clip speed is restored at 0. It moves the transform only, not pos.
	/// </summary>
	public void updateShake()
	{
		shakeFrame--;
		if (shakeFrame % 2 < 1)
		{
			transform.position = shakePos;
		}
		else
		{
			transform.position = shakePos + Vector3.right * 0.05f;
		}
		if (shakeFrame <= 0 && animName != string.Empty)
		{
			if (animSpeed == 0f)
			{
				GetComponent<Animation>()[animName].normalizedSpeed = 0f;
			}
			else
			{
				GetComponent<Animation>()[animName].normalizedSpeed = animSpeed / GetComponent<Animation>()[animName].length;
			}
		}
	}

	public void OnTriggerEnter(Collider col)
	{
		// Reacts only to trigger colliders.
		if (!col.isTrigger)
		{
			return;
		}
		GameObj other = col.gameObject.GetComponent<GameObj>();
		Player player = col.gameObject.GetComponent<Player>();
		Ladder ladder = col.gameObject.GetComponent<Ladder>();
		// Catches a ladder, unless it is one-way and this object is more than 4 units above the
		// ladder's origin.
		if (hp > 0f && ladder && (!ladder || !ladder.isOneWay || !(transform.position.y > ladder.transform.position.y + 4f)))
		{
			objLadder = ladder;
		}
		// Fireballs of different teams cancel each other: both are marked as attacking, and each
		// one that is a fireball loses its collider.
		if (other && (isHitFireball || isFireball) && (other && other.isFireball && other.teamID != teamID))
		{
			other.attackFrame = Common.FrameCount() + 1;
			attackFrame = Common.FrameCount() + 1;
			BoxCollider box = GetComponent<BoxCollider>();
			if (isFireball)
			{
				box.enabled = false;
			}
			box = other.GetComponent<BoxCollider>();
			if (other.isFireball)
			{
				box.enabled = false;
			}
		}
		else
		{
			// Skips missing or self targets and targets with no hurtState. It also skips a
			// fireball hit by a non-fireball unless this object can hit fireballs, and
			// enemy-immune targets when this object is an enemy.
			if (!other || other == this || other.hurtState == 0 || (!isHitFireball && other.isFireball && !isFireball) || (other.isEnemyImmune && isEnemy))
			{
				return;
			}
			if (other.teamID != teamID && other.invFrame < Common.FrameCount() && teamID >= 0 && name != "trail")
			{
				BoxCollider otherBox = other.GetComponent<BoxCollider>();
				if (!otherBox || !otherBox.enabled)
				{
					return;
				}
				// A grab attempt on a target with maxHP of at least 5 never falls back to a normal
				// hit, even when the grab conditions fail.
				if (grabAnim != null && grabAnim != string.Empty && other.maxHP >= 5f)
				{
					// player is the Player on the same object; the grab needs it to be a
					// character and past its blockGrabFrame.
					if (player && player.isChar && Common.FrameCount() > player.blockGrabFrame)
					{
						player.onGrabbed(this);
					}
				}
				else
				{
					// The victim's onHurt runs before onAttack, so the attacker's state changes
					// made inside onHurt come first.
					other.onHurt(this);
					onAttack(other);
				}
			}
		}
	}

	/// <summary>
	/// Leaving the ladder being held clears it and sets blockLadderFrame 20 frames ahead.
	/// </summary>
	private void OnTriggerExit(Collider col)
	{
		Ladder ladder = col.gameObject.GetComponent<Ladder>();
		if (objLadder == ladder)
		{
			blockLadderFrame = Common.FrameCount() + 20;
			objLadder = null;
		}
	}
}
