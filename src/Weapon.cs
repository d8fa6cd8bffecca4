/*
 * Runs frame-stepped projectiles, area pulses, a turret and a shield effect. Start picks a
 * behavior code from the GameObject's name and stores it in both weaponType and state. FixedUpdate
 * then advances stateFrame, calls the matching do* routine, moves the object by vel, and applies
 * gravity and damping. Most routines set their launch velocity on frame 1 and adjust motion each
 * frame. When they time out, hit a wall or record an attack, they spawn objDie and hand the object
 * to MapManager for removal. Start adds each instance to the static weaponList, and OnDestroy
 * takes it out.
 */
using System.Collections;
using UnityEngine;

public class Weapon : GameObj
{
	/// <summary>
	/// Behavior codes: Start copies one into weaponType, and FixedUpdate compares weaponType
	/// against these fields in order, so the values must stay distinct or the first matching branch
	/// wins. Several codes share a routine; sallyBall, crushinatorSuperBall, buffyBall, bishopBall
	/// and turretShot all run doSallyBall.
	/// </summary>
	private int weaponShot = 0;
	private int weaponBolt = 1;
	private int jimothyBall = 2;
	private int rickyBall = 3;
	private int sallyBall = 4;
	private int paulineBall = 5;
	private int eagleBall = 6;
	private int hangerBall = 7;
	private int spongebobBall = 8;
	private int messengerBall = 9;
	private int envoyBall = 10;
	private int abigailBall = 11;
	private int romarioBall = 12;
	private int jacobBall = 13;
	private int damienBall = 14;
	private int buffyBall = 15;
	private int lordBall = 16;
	private int oldBenBall = 17;
	private int clementineBall = 18;
	private int tobyBall = 19;
	private int tobyBlast = 20;
	private int bishopBomb = 21;
	private int bishopBall = 22;
	private int bishopExplosion = 23;
	private int juliusFX = 24;
	private int juliusSuperFX = 25;
	private int fxBallHit = 26;
	private int crushinatorSuperBall = 27;
	private int spongebobSuperBall = 28;
	private int bombDie = 29;
	private int fireBomb = 30;
	private int turret = 31;
	private int turretShot = 32;
	private int shieldFX = 33;
	private int rocketBomb = 34;
	private int bearwolfRock = 35;
	private int buffySuper = 36;

	/// <summary>
	/// Sets defaults first and then matches the name, so a name with no match keeps paulineBall
	/// behavior and the defaults.
	/// </summary>
	void Start()
	{
		base.Start();

		// Registration comes before the early return, so components named "weapon..." also pass
		// through the list; OnDestroy removes them again.
		weaponList.Add(this);

		weaponType = this.paulineBall;

		// Default knockback; doLordBall and doBuffySuper override it.
		hurtImpact.y = 0.04f;
		reboundAnim = null;
		// A factor of 1 means no damping until a routine lowers a component, such as 0.93 per
		// frame on x from frame 15 for the arcing throws.
		velDamp = new Vector3(1, 1, 1);

		// Zero counts as unset; with hp 1, the first onAttack drops hp to 0 and zeroes damage.
		if (this.hp == 0) {
			this.hp = 1;
		}
		if (this.walkSpeed == 0) {
			this.walkSpeed = 0.13f;
		}
		// Destroy(this) removes only this component, not its GameObject, and the return skips the
		// name table below.
		if (this.name.StartsWith("weapon")) {
			Destroy(this);
			return;
		}

		// Each name test is a separate exact-match if, not else-if, so if two tests ever matched,
		// the later one would win. fallDamage and isFireball are set alongside weaponType.
		if (this.name == "itemrocketbomb") {
			weaponType = this.rocketBomb;
		}
		if (this.name == "itemshieldfx") {
			weaponType = this.shieldFX;
		}
		if (this.name == "itembombdie") {
			weaponType = this.bombDie;
			// The sound plays at spawn time, before the first FixedUpdate.
			Common.PlaySound("bomb");
			fallDamage = 100;
		}
		if (this.name == "itemturret") {
			weaponType = this.turret;
			fallDamage = 100;
		}
		if (this.name == "itemturretshot") {
			weaponType = this.turretShot;
			fallDamage = 100;
		}
		if (this.name == "itemtankshot") {
			weaponType = this.turretShot;
			fallDamage = 100;
		}
		if (this.name == "fxballhit") {
			weaponType = this.fxBallHit;
			isFireball = true;
		}

		if (this.name == "charbuffysuper") {
			weaponType = this.buffySuper;
			isFireball = true;
		}

		if (this.name == "charbearwolfrock") {
			weaponType = this.bearwolfRock;
			isFireball = true;
			// The chained assignment moves the transform and sets pos in one step: 4 units up and
			// -5 plus Common.Rnd(10, this) along x.
			pos = transform.position += (Vector3.up * 4 + Vector3.right * (-5 + Common.Rnd(10, this)));
		}

		if (this.name == "charjimothyball") {
			weaponType = this.jimothyBall;
			isFireball = true;
		}
		if (this.name == "charrickyball") {
			weaponType = this.rickyBall;
			isFireball = true;
		}
		if (this.name == "charspongebobsuperball") {
			weaponType = this.spongebobSuperBall;
			isFireball = true;
		}
		if (this.name == "charcrushinatorsuperball") {
			weaponType = this.crushinatorSuperBall;
			isFireball = true;
		}
		if (this.name == "charsallyball") {
			weaponType = this.sallyBall;
			isFireball = true;
		}
		if (this.name == "charpaulineball") {
			weaponType = this.paulineBall;
			isFireball = true;
		}
		if (this.name == "chareagleball") {
			weaponType = this.paulineBall;
			isFireball = true;
		}
		if (this.name == "charhangerball") {
			weaponType = this.hangerBall;
			isFireball = true;
		}
		if (this.name == "charspongebobball") {
			weaponType = this.spongebobBall;
			isFireball = true;
		}
		if (this.name == "charmessengerball") {
			weaponType = this.messengerBall;
			isFireball = true;
		}
		if (this.name == "charenvoyball") {
			weaponType = this.envoyBall;
			isFireball = true;
		}
		if (this.name == "charabigailball") {
			weaponType = this.abigailBall;
			isFireball = true;
		}
		if (this.name == "charromarioball") {
			weaponType = this.romarioBall;
			isFireball = true;
		}
		if (this.name == "charjacobball") {
			weaponType = this.jacobBall;
			isFireball = true;
		}
		if (this.name == "chardamienball") {
			weaponType = this.damienBall;
			isFireball = true;
		}
		if (this.name == "itemfirebombfx") {
			Common.PlayForcedSound("firebomb");
			weaponType = this.fireBomb;
			isFireball = true;
		}
		if (this.name == "charbuffyball") {
			weaponType = this.buffyBall;
			isFireball = true;
			// Fans the pair of shots apart. In non-platformer mode this one turns -10 degrees in
			// yaw and the "2" variant +10. In platformer mode only the "2" variant changes,
			// pitching -12 degrees.
			euler = this.transform.eulerAngles;
			if (isPlatformer) {
			} else {
				euler.y -= 10;
			}
			this.transform.eulerAngles = euler;
		}
		if (this.name == "charbuffyball2") {
			weaponType = this.buffyBall;
			isFireball = true;
			euler = this.transform.eulerAngles;
			if (isPlatformer) {
				euler.x -= 12;
			} else {
				euler.y += 10;
			}
			this.transform.eulerAngles = euler;
		}
		if (this.name == "charlordball") {
			weaponType = this.lordBall;
			isFireball = true;
		}
		if (this.name == "charoldbenball") {
			weaponType = this.oldBenBall;
			isFireball = true;
		}
		if (this.name == "charclementineball") {
			weaponType = this.clementineBall;
			isFireball = true;
		}
		if (this.name == "chartobyblast") {
			weaponType = this.tobyBlast;
			isFireball = true;
		}
		if (this.name == "charbishopball") {
			weaponType = this.bishopBall;
			isFireball = true;
		}
		if (this.name == "charbishopbomb") {
			weaponType = this.bishopBomb;
			isFireball = true;
		}
		if (this.name == "charbishopexplosion") {
			weaponType = this.bishopExplosion;
			isFireball = true;
		}
		if (this.name == "charstellaball") {
			weaponType = this.sallyBall;
			isFireball = true;
		}
		if (this.name == "charjuliusfx") {
			weaponType = this.juliusFX;
		}
		if (this.name == "charjuliussuperfx") {
			weaponType = this.juliusSuperFX;
		}
		// state mirrors weaponType; doSallyBall reads state to choose its speed.
		state = weaponType;
		// The "areaattack" child is optional here, but doDamienBall, doFireBomb, doBishopExplosion
		// and doTobyBlast call SetActive on areaAttack, so their prefabs need the child or those
		// calls throw.
		Transform found = this.transform.Find("areaattack");
		if (found != null) {
			areaAttack = found.gameObject;
		}
	}

	/// <summary>
	/// Static and shared by every Weapon; the untyped ArrayList holds the Weapon references added
	/// in Start.
	/// </summary>
	public static ArrayList weaponList = new ArrayList();

	/// <summary>
	/// Keeps weaponList from holding destroyed components.
	/// </summary>
	public void OnDestroy()
	{
		weaponList.Remove(this);
	}

	/// <summary>
	/// Each hit costs one hp, and the hit that reaches 0 zeroes damage so later contacts deal
	/// nothing; with hp 3, the third hit disarms it. Routines that recompute damage each frame
	/// (doTobyBlast, doBuffySuper) restore it on their next frame.
	/// </summary>
	public override void onAttack(GameObj objProne)
	{
		base.onAttack(objProne);
		if (hp > 0) {
			hp--;
			if (hp <= 0) {
				damage = 0;
			}
		}
		if (this.weaponType == this.rocketBomb) {
		}
		// attackSound may be null, in which case no sound plays.
		if (attackSound != null)
			Common.PlaySound(attackSound);
	}

	/// <summary>
	/// Fast straight shot: 0.8 units per frame along forward, with a 10-frame life unless endFrame
	/// was preset. It ends on reaching endFrame exactly, on attackFrame equaling the current frame
	/// count, or on side contact. While MapManager.rootRoom is null, no ending is handled and the
	/// shot keeps flying.
	/// </summary>
	private void doShot()
	{
		if (stateFrame == 1) {
			if (endFrame == 0) {
				endFrame = 10;
			}
			vel = transform.forward * 0.8f;
		}

		bool hitWall = (control.collisionFlags & CollisionFlags.Sides) != 0;
		bool hitSomething = (stateFrame == endFrame) || (Common.FrameCount() == attackFrame) || hitWall;

		if (hitSomething && MapManager.rootRoom != null) {
			GameObject split = Instantiate(objDie, transform.position, Quaternion.identity);
			GameObj newObj = split.GetComponent<GameObj>();
			newObj.teamID = teamID;
			// The burst inherits team and damage, so its hits count as the shot's.
			newObj.baseDamage = newObj.damage = damage;
			float scale = 0.4f;
			newObj.transform.localScale = new Vector3(scale, scale, scale);
			// Parented under the room, so the burst belongs to the room's hierarchy.
			split.transform.SetParent(MapManager.rootRoom.transform);
			MapManager.GetInstance().removeObject(this);
		}
	}

	/// <summary>
	/// Slow bolt at 0.12 per frame with a 150-frame default life. A hit spawns a 0.4-scale burst
	/// without copying team or damage. Running out of time destroys the GameObject directly instead
	/// of going through removeObject.
	/// </summary>
	private void doBolt()
	{
		if (stateFrame == 1) {
			if (endFrame == 0) {
				endFrame = 150;
			}
			vel = transform.forward * 0.12f;
		}

		bool hitSomething = (Common.FrameCount() == attackFrame) || ((control.collisionFlags & CollisionFlags.Sides) != 0);

		if (hitSomething && MapManager.rootRoom != null) {
			GameObject split = Instantiate(objDie, transform.position, Quaternion.identity);
			GameObj newObj = split.GetComponent<GameObj>();
			float scale = 0.4f;
			newObj.transform.localScale = new Vector3(scale, scale, scale);
			split.transform.SetParent(MapManager.rootRoom.transform);
			MapManager.GetInstance().removeObject(this);
		} else if (stateFrame > endFrame) {
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Only a lifetime of 300 frames; motion comes from whatever vel and grav already hold.
	/// </summary>
	private void doBearwolfRock()
	{
		if (stateFrame > 300) {
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Reapplied every frame, so onAttack zeroing damage lasts at most one frame. With baseDamage
	/// 10, damage is 6. The effect ends after 120 frames.
	/// </summary>
	private void doBuffySuper()
	{
		fallDamage = 100;
		damage = baseDamage * 0.6f;
		hurtImpact.x = 0.06f;
		hurtImpact.y = 0.09f;
		shakeDelay = 15;

		if (stateFrame > 120) {
			Destroy(gameObject);
		}
	}

	private void doHoming1()
	{
		if (stateFrame == 1) {
			targetObj = MapManager.getClosestEnemy(this);
			endFrame = 120;
			walkSpeed = 0.09f;
			if (weaponType == 37) {
				walkSpeed = 0.15f;
			}
		}

		if (stateFrame % 5 == 1) 
		{
			if (targetObj == null)
				targetObj = MapManager.getClosestEnemy(this);
			
			if (targetObj != null) 
			{
				float targetAngle = Mathf.Atan2(targetObj.pos.x - pos.x, targetObj.pos.z - pos.z);

				if (weaponType == 37) {
					angle = Common.turnTo(angle, targetAngle, walkSpeed * 1.5f);
				} else {
					angle = Common.turnTo(angle, targetAngle, walkSpeed);
				}
				transform.eulerAngles = new Vector3(90, angle * 180 / Mathf.PI, 0);
			}
		}

		if (weaponType == 37) {
			if (walkSpeed < 0.6f) {
				walkSpeed += 0.01f;
			}
		} else {
			walkSpeed += 0.003f;
		}

		vel.x = Mathf.Sin(angle) * walkSpeed;
		vel.z = Mathf.Cos(angle) * walkSpeed;

		bool hitSomething = (stateFrame == endFrame) || (Common.FrameCount() == attackFrame) || ((control.collisionFlags & CollisionFlags.Sides) != 0);
		if (hitSomething && MapManager.rootRoom != null) {
			MapManager.GetInstance().removeObject(this);
		}
	}

	/// <summary>
	/// Launches at 0.13 forward and -0.1 down, turned to 90 degrees yaw. From frame 15 the x/z
	/// damping of 0.93 per frame persists, so ten frames later the horizontal speed is about 0.13 ×
	/// 0.48 ≈ 0.063.
	/// </summary>
	private void doJimothyBall()
	{
		if (stateFrame == 1) {
			vel = transform.forward * 0.13f;
			vel.y = -0.1f;
			transform.eulerAngles = new Vector3(0, 90, 0);
		}

		if (stateFrame == 15) {
			velDamp.x = 0.93f;
			velDamp.z = 0.93f;
		}

		bool hitSomething = (control.collisionFlags & CollisionFlags.Sides) != 0;
		// Any recorded attack, 90 frames of life, or side contact ends it; the burst spawns one
		// unit along transform.up with its rotation zeroed.
		if (attackFrame > 0 || stateFrame > 90 || hitSomething) {
			if (objDie) {
				GameObject boom = Instantiate(objDie, transform.position + transform.up, transform.rotation);
				boom.transform.eulerAngles = Vector3.zero;
			}
			MapManager.GetInstance().removeObject(this);
		}
	}

	/// <summary>
	/// Straight throw at 0.09 per frame for up to 80 frames; this is also the behavior of any name
	/// with no match.
	/// </summary>
	private void doPaulineBall()
	{
		if (stateFrame == 1) {
			vel = transform.forward * 0.09f;
		}

		bool hitSomething = (control.collisionFlags & CollisionFlags.Sides) != 0;
		if (attackFrame > 0 || stateFrame > 80 || hitSomething) {
			if (objDie) {
				GameObject boom = Instantiate(objDie, transform.position + transform.up, transform.rotation);
				boom.transform.eulerAngles = Vector3.zero;
			}
			MapManager.GetInstance().removeObject(this);
		}
	}

	/// <summary>
	/// Arc: vel.y starts at 0.13, and FixedUpdate adds grav.y -0.009 each frame, so it rises for
	/// about 14 frames (0.13 / 0.009) before falling. Touching the ground also ends it.
	/// </summary>
	private void doRickyBall()
	{
		if (stateFrame == 1) {
			vel = transform.forward * 0.14f;
			vel.y = 0.13f;
			grav.y = -0.009f;
		}

		if (stateFrame == 15) {
			velDamp.x = 0.93f;
		}

		bool hitSomething = (control.collisionFlags & CollisionFlags.Sides) != 0;
		// Spins 20 degrees per frame about x, scaled by dirX, which also sets the yaw.
		transform.eulerAngles = new Vector3(stateFrame * dirX * 20, dirX * 90, 0);

		if (attackFrame > 0 || stateFrame > 90 || control.isGrounded || hitSomething) {
			if (objDie) {
				GameObject boom = Instantiate(objDie, transform.position, transform.rotation);
				boom.transform.eulerAngles = Vector3.zero;
			}
			MapManager.GetInstance().removeObject(this);
		}
	}

	/// <summary>
	/// Flatter arc than doRickyBall: 0.05 up with -0.008 gravity peaks after about 6 frames. The
	/// burst inherits baseDamage, damage and teamID, so objDie must carry a GameObj component.
	/// </summary>
	private void doRocketBomb()
	{
		if (stateFrame == 1) {
			vel = transform.forward * 0.14f;
			vel.y = 0.05f;
			grav.y = -0.008f;
		}

		if (stateFrame == 15) {
			velDamp.x = 0.93f;
		}

		bool hitSomething = (control.collisionFlags & CollisionFlags.Sides) != 0;
		transform.eulerAngles = new Vector3(stateFrame * dirX * 20, dirX * 90, 0);

		if (attackFrame > 0 || stateFrame > 90 || control.isGrounded || hitSomething) {
			if (objDie) {
				GameObject boom = Instantiate(objDie, transform.position, transform.rotation);
				boom.transform.eulerAngles = Vector3.zero;

				GameObj objBoom = boom.GetComponent<GameObj>();
				objBoom.baseDamage = baseDamage;
				objBoom.damage = damage;
				objBoom.teamID = teamID;
			}
			MapManager.GetInstance().removeObject(this);
		}
	}

    /// <summary>
    /// Arc of 0.06 up with -0.006 gravity, peaking after about 10 frames; the sprite spins about z
    /// instead of x.
    /// </summary>
    private void doAbigailBall()
    {
        if (stateFrame == 1)
        {
            vel = transform.forward * 0.14f;
            vel.y = 0.06f;
            grav.y = -0.006f;
        }

        if (stateFrame == 15)
        {
            velDamp.x = 0.93f;
        }

        bool hitSomething = (control.collisionFlags & CollisionFlags.Sides) != 0;
        transform.eulerAngles = new Vector3(0, 0, stateFrame * dirX * 20);

        if (attackFrame > 0 || stateFrame > 90 || control.isGrounded || hitSomething)
        {
            if (objDie)
            {
                GameObject boom = Instantiate(objDie, transform.position, transform.rotation);
                boom.transform.eulerAngles = Vector3.zero;
            }
            MapManager.GetInstance().removeObject(this);
        }
    }

	/// <summary>
	/// Straight shot whose speed depends on state, set from weaponType in Start: 0.2 by default,
	/// 0.3 for turretShot (names itemturretshot and itemtankshot), and 0.4 for
	/// crushinatorSuperBall. It lives at most 60 frames.
	/// </summary>
	private void doSallyBall()
	{
		if (stateFrame == 1) {
			vel = transform.forward * 0.2f;
			if (state == turretShot) {
				vel = transform.forward * 0.3f;
			}
			if (state == crushinatorSuperBall) {
				vel = transform.forward * 0.4f;
			}
			if (isPlatformer) {
			}
		}
		bool hitSomething = (control.collisionFlags & CollisionFlags.Sides) != 0;

		if (attackFrame > 0 || stateFrame > 60 || hitSomething) {
			if (objDie) {
				GameObject boom = Instantiate(objDie, transform.position, transform.rotation);
				boom.transform.eulerAngles = Vector3.zero;
			}
			MapManager.GetInstance().removeObject(this);
		}
	}

	/// <summary>
	/// Ground-hugging ball with its sprite hidden from frame 1. vel.y is overwritten every frame (0
	/// when grounded, -0.15 in the air), so gravity never builds up. It drops a puff from
	/// objSpawn[0] on frames 1, 6, 11 and so on, so objSpawn needs at least one entry.
	/// </summary>
	private void doHangerBall()
	{
		if (stateFrame == 1) {
			GetComponentInChildren<SpriteRenderer>().enabled = false;
			vel = transform.forward * 0.13f;
		}
		bool hitSomething = (control.collisionFlags & CollisionFlags.Sides) != 0;

		if (control.isGrounded) {
			vel.y = 0;
		} else { 
			vel.y = -0.15f;
		}

		if (stateFrame % 5 == 1) {
			GameObject puff = Instantiate(objSpawn[0], transform.position, transform.rotation);
			puff.transform.eulerAngles = new Vector3(0, 0, 0);
		}

		if (attackFrame > 0 || stateFrame > 60 || hitSomething) {
			if (objDie) {
				// The burst is raised half a unit, since the ball travels along the ground.
				GameObject boom = Instantiate(objDie, transform.position + Vector3.up * 0.5f, transform.rotation);
				boom.transform.eulerAngles = Vector3.zero;
			}
			MapManager.GetInstance().removeObject(this);
		}
	}

	/// <summary>
	/// Launches at 0.13, or 0.3 for the super variant, and spawns a trail puff on each call.
	/// </summary>
	private void doSpongebobBall()
	{
		if (stateFrame == 1) {
			vel = transform.forward * 0.13f;
			if (state == spongebobSuperBall) {
				vel = transform.forward * 0.3f;
			}
		}

		transform.eulerAngles = new Vector3(0, 0, 0);

		if (stateFrame % 1 == 0) {
			GameObject puff = Instantiate(objSpawn[0], transform.position, transform.rotation);
			// Each puff is jittered by -0.5 plus Common.Rnd(1f) on x and y, scaled by 0.3 plus
			// Common.Rnd(0.6f), and given 80% of the ball's velocity with 0.9 damping. The puff
			// prefab needs FX and SpriteRenderer components.
			puff.transform.position += Vector3.right * (-0.5f + Common.Rnd(1f));
			puff.transform.position += Vector3.up * (-0.5f + Common.Rnd(1f));
			puff.transform.eulerAngles = new Vector3(0, 0, 0);
			float scale = 0.3f + Common.Rnd(0.6f);
			puff.transform.localScale = new Vector3(scale, scale, scale);
			puff.GetComponent<FX>().vel = vel * 0.8f;
			puff.GetComponent<FX>().velDamp = new Vector3(0.9f, 0.9f, 0.9f);
			puff.GetComponentInChildren<SpriteRenderer>().color = new Color(1, 1, 1, 0.5f);
		}

		bool hitSomething = (control.collisionFlags & CollisionFlags.Sides) != 0;

		if (attackFrame > 0 || stateFrame > 80 || hitSomething) {
			if (objDie) {
				GameObject boom = Instantiate(objDie, transform.position, transform.rotation);
				boom.transform.eulerAngles = Vector3.zero;
			}
			MapManager.GetInstance().removeObject(this);
		}
	}

	/// <summary>
	/// Boomerang-style: walkVel keeps the launch direction. On frames 25 to 39, each frame
	/// subtracts 0.05 of that direction, so over those 15 frames the forward speed goes from 0.2 to
	/// 0.2 - 0.75 = -0.55 and the ball flies back.
	/// </summary>
	private void doJacobBall()
	{
		if (stateFrame == 1) {
			vel = transform.forward * 0.2f;
			vel.y = -0.1f;
			walkVel = transform.forward;
		}

		transform.eulerAngles = new Vector3(0, 0, 0);
		bool hitSomething = (control.collisionFlags & CollisionFlags.Sides) != 0;

		if (stateFrame > 24 && stateFrame < 40) {
			vel.x += walkVel.x * -0.05f;
			vel.z += walkVel.z * -0.05f;
		}

		if (attackFrame > 0 || stateFrame > 100 || hitSomething) {
			if (objDie) {
				GameObject boom = Instantiate(objDie, transform.position, transform.rotation);
				boom.transform.eulerAngles = Vector3.zero;
			}
			MapManager.GetInstance().removeObject(this);
		}
	}

	/// <summary>
	/// Reverses like doJacobBall, but only over frames 24 to 29: six steps of -0.05 take 0.15 to
	/// -0.15.
	/// </summary>
	private void doOldBenBall()
	{
		if (stateFrame == 1) {
			vel = transform.forward * 0.15f;
			vel.y = 0;
			walkVel = transform.forward;
		}

		transform.eulerAngles = new Vector3(0, 0, 0);
		bool hitSomething = (control.collisionFlags & CollisionFlags.Sides) != 0;

		// In platformer mode, upward gravity from frame 23 lifts the ball. On frame 28 the lift
		// stops and vertical damping of 0.8 bleeds off the rise.
		if (isPlatformer && stateFrame == 23) {
			grav.y = 0.06f;
		}
		if (isPlatformer && stateFrame == 28) {
			grav.y = 0;
			velDamp.y = 0.8f;
		}

		if (stateFrame > 23 && stateFrame < 30) {
			vel.x += walkVel.x * -0.05f;
			vel.z += walkVel.z * -0.05f;
		}

		if (attackFrame > 0 || stateFrame > 100 || hitSomething) {
			if (objDie) {
				GameObject boom = Instantiate(objDie, transform.position, transform.rotation);
				boom.transform.eulerAngles = Vector3.zero;
			}
			MapManager.GetInstance().removeObject(this);
		}
	}

	/// <summary>
	/// Nearly stationary area effect with hp 3. The hit zone switches on at frames 60 and 120, each
	/// time with a fresh areaAttackID, and off at 50 and 110 (10 frames before each on). It is
	/// removed after frame 150 regardless of hits.
	/// </summary>
	private void doDamienBall()
	{
		if (stateFrame == 1) {
			hp = 3;
			vel = transform.forward * 0.01f;
			vel.y = -0.1f;
		}

		if (stateFrame % 60 == 0) {
			areaAttackID ++;
			areaAttack.SetActive(true);
		}
		if (stateFrame % 60 == 50) {
			areaAttack.SetActive(false);
		}
		bool hitSomething = (control.collisionFlags & CollisionFlags.Sides) != 0;

		if (stateFrame > (3 * 50)) {
			if (objDie) {
				GameObject boom = Instantiate(objDie, transform.position, transform.rotation);
				boom.transform.eulerAngles = Vector3.zero;
			}
			MapManager.GetInstance().removeObject(this);
		}
	}

	/// <summary>
	/// Same pulse cycle as doDamienBall, but it lives for 240 frames, so the zone switches on at
	/// 60, 120, 180 and 240. The pulse at 240 gets one frame before removal.
	/// </summary>
	private void doFireBomb()
	{
		if (stateFrame == 1) {
			hp = 3;
			vel = transform.forward * 0.01f;
			vel.y = -0.1f;
		}

		if (stateFrame % 60 == 0) {
			areaAttackID ++;
			areaAttack.SetActive(true);
		}
		if (stateFrame % 60 == 50) {
			areaAttack.SetActive(false);
		}
		
		bool hitSomething = (control.collisionFlags & CollisionFlags.Sides) != 0;

		if (stateFrame > (3 * 80)) {
			if (objDie) {
				GameObject boom = Instantiate(objDie, transform.position, transform.rotation);
				boom.transform.eulerAngles = Vector3.zero;
			}
			MapManager.GetInstance().removeObject(this);
		}
	}

	/// <summary>
	/// Shorter 20-frame cycle: the zone is on at 20, 40 and 60, off at 17 and 37, and removed after
	/// frame 60.
	/// </summary>
	private void doBishopExplosion()
	{
		if (stateFrame == 1) {
			hp = 3;
			vel = transform.forward * 0.01f;
			vel.y = -0.1f;
		}

		if (stateFrame % 20 == 0) {
			areaAttackID ++;
			areaAttack.SetActive(true);
		}
		if (stateFrame % 20 == 17) {
			areaAttack.SetActive(false);
		}

		if (stateFrame > 3 * 20) {
			if (objDie) {
				GameObject boom = Instantiate(objDie, transform.position, transform.rotation);
				boom.transform.eulerAngles = Vector3.zero;
			}
			MapManager.GetInstance().removeObject(this);
		}
	}

	/// <summary>
	/// Straight, slightly falling throw at 0.13 for up to 80 frames, drawn unrotated.
	/// </summary>
	private void doMessengerBall()
	{
		if (stateFrame == 1) {
			vel = transform.forward * 0.13f;
			vel.y = -0.1f;
		}

		transform.eulerAngles = new Vector3(0, 0, 0);
		bool hitSomething = (control.collisionFlags & CollisionFlags.Sides) != 0;

		if (attackFrame > 0 || stateFrame > 80 || hitSomething) {
			if (objDie) {
				GameObject boom = Instantiate(objDie, transform.position, transform.rotation);
				boom.transform.eulerAngles = Vector3.zero;
			}
			MapManager.GetInstance().removeObject(this);
		}
	}

	/// <summary>
	/// Bounces between floor and ceiling: a ceiling contact sends it down at 0.07 and a floor
	/// contact up at 0.07. The floor check runs second, so it wins if both flags are set.
	/// </summary>
	private void doEnvoyBall()
	{
		if (stateFrame == 1) {
			vel = transform.forward * 0.11f;
			vel.y = -0.07f;
		}

		transform.eulerAngles = new Vector3(0, 0, 0);
		bool hitSomething = (control.collisionFlags & CollisionFlags.Sides) != 0;
		bool topGround = (control.collisionFlags & CollisionFlags.Above) != 0;
		bool bottomGround = (control.collisionFlags & CollisionFlags.Below) != 0;

		if (topGround) {
			vel.y = -0.07f;
		}
		if (bottomGround) {
			vel.y = 0.07f;
		}

		if (attackFrame > 0 || stateFrame > 80 || hitSomething) {
			if (objDie) {
				GameObject boom = Instantiate(objDie, transform.position, transform.rotation);
				boom.transform.eulerAngles = Vector3.zero;
			}
			MapManager.GetInstance().removeObject(this);
		}
	}

	/// <summary>
	/// Gentle arc of 0.05 up with -0.005 gravity, peaking after about 10 frames; a ceiling contact
	/// also ends it.
	/// </summary>
	private void doClementineBall()
	{
		if (stateFrame == 1) {
			vel = transform.forward * 0.1f;
			vel.y = 0.05f;
			grav.y = -0.005f;
		}

		transform.eulerAngles = new Vector3(0, 0, 0);
		bool hitSomething = (control.collisionFlags & CollisionFlags.Sides) != 0;
		bool topGround = (control.collisionFlags & CollisionFlags.Above) != 0;

		if (attackFrame > 0 || stateFrame > 80 || hitSomething || topGround) {
			if (objDie) {
				GameObject boom = Instantiate(objDie, transform.position, transform.rotation);
				boom.transform.eulerAngles = Vector3.zero;
			}
			MapManager.GetInstance().removeObject(this);
		}
	}

	/// <summary>
	/// Falls from -0.08 under gravity and bounces at 0.07 off the floor, peaking about 14 frames
	/// later (0.07 / 0.005). A ceiling contact pushes it down at 0.14.
	/// </summary>
	private void doRomarioBall()
	{
		if (stateFrame == 1) {
			vel = transform.forward * 0.1f;
			vel.y = -0.08f;
			grav.y = -0.005f;
		}

		transform.eulerAngles = new Vector3(0, 0, 0);

		bool hitSomething = (control.collisionFlags & CollisionFlags.Sides) != 0;
		bool topGround = (control.collisionFlags & CollisionFlags.Above) != 0;
		bool bottomGround = (control.collisionFlags & CollisionFlags.Below) != 0;

		if (topGround) {
			vel.y = -0.14f;
		}
		if (bottomGround) {
			vel.y = 0.07f;
		}

		if (attackFrame > 0 || stateFrame > 80 || hitSomething) {
			if (objDie) {
				GameObject boom = Instantiate(objDie, transform.position, transform.rotation);
				boom.transform.eulerAngles = Vector3.zero;
			}
			MapManager.GetInstance().removeObject(this);
		}
	}

	/// <summary>
	/// Slow drifting drop with 0.15 horizontal knockback; it faces the camera every frame.
	/// </summary>
	private void doLordBall()
	{
		if (stateFrame == 1) {
			vel = transform.forward * 0.03f;
			vel.y = -0.08f;
			grav.y = -0.004f;
			hurtImpact.y = 0.04f;
			hurtImpact.x = 0.15f;
		}

		transform.LookAt(MyCamera.getInstance().transform.position);

		bool topGround = (control.collisionFlags & CollisionFlags.Above) != 0;

		if (attackFrame > 0 || stateFrame > 80 || topGround) {
			if (objDie) {
				GameObject boom = Instantiate(objDie, transform.position, transform.rotation);
				boom.transform.eulerAngles = Vector3.zero;
			}
			MapManager.GetInstance().removeObject(this);
		}
	}

	/// <summary>
	/// Damage is reset to 40% of baseDamage every frame, and the zone pulses on a 20-frame cycle.
	/// It lives 30 frames, or 80 once attackFrame is set, which also triples its scale; duration is
	/// recomputed each frame, so the extension holds.
	/// </summary>
	private void doTobyBlast()
	{
		transform.LookAt(MyCamera.getInstance().transform.position);
		damage = baseDamage * 0.4f;
		if (stateFrame == 1) {
			hp = 3;
		}

		if (stateFrame % 20 == 0) {
			areaAttackID ++;
			areaAttack.SetActive(true);
		}
		if (stateFrame % 20 == 17) {
			areaAttack.SetActive(false);
		}

		int duration = 30;
		if (attackFrame > 0) {
			duration = 80;
			transform.localScale = new Vector3(3, 3, 3);
		}
		
		if (stateFrame > duration) {
			MapManager.GetInstance().removeObject(this);
		}
	}

	/// <summary>
	/// Lifetime only; the sound and fallDamage were set in Start.
	/// </summary>
	private void doBombDie()
	{
		if (stateFrame > 80) {
			MapManager.GetInstance().removeObject(this);
		}
	}

	/// <summary>
	/// Slow lob that faces the camera. It ignores attackFrame and ends only after 80 frames or on a
	/// ceiling contact. Its burst deals half of this bomb's baseDamage, and objDie must carry a
	/// GameObj component.
	/// </summary>
	private void doBishopBomb()
	{
		if (stateFrame == 1) {
			vel = transform.forward * 0.05f;
			vel.y = -0.02f;
			grav.y = -0.005f;
		}

		transform.LookAt(MyCamera.getInstance().transform.position);

		bool topGround = (control.collisionFlags & CollisionFlags.Above) != 0;

		if (stateFrame > 80 || topGround) {
			if (objDie) {
				GameObject boom = Instantiate(objDie, transform.position, transform.rotation);
				boom.transform.eulerAngles = Vector3.zero;
				boom.GetComponent<GameObj>().damage = baseDamage * 0.5f;
			}
			MapManager.GetInstance().removeObject(this);
		}
	}

	private void doJuliusFX()
	{
		transform.eulerAngles = Vector3.zero;
		if (stateFrame > 50) {
			MapManager.GetInstance().removeObject(this);
		}
	}

	/// <summary>
	/// Orbits spawnPos at radius 0.9 and 0.04 radians per frame, so the 70-frame life covers about
	/// 2.8 radians. x/z scale pulses between 0.5 and 0.9. pos is rebuilt from spawnPos each frame,
	/// so the vel move in FixedUpdate does not accumulate.
	/// </summary>
	private void doJuliusSuperFX()
	{
		transform.eulerAngles = Vector3.zero;
		float x = stateFrame * 0.04f;
		pos = spawnPos;
		pos.x += Mathf.Sin(x) * 0.9f;
		pos.z += Mathf.Cos(x) * 0.9f;
		float scale = 0.7f + Mathf.Sin(stateFrame * 0.2f) * 0.2f;
		transform.localScale = new Vector3(scale, 1, scale);
		transform.position = pos;
		if (stateFrame > 70) {
			MapManager.GetInstance().removeObject(this);
		}
	}

	/// <summary>
	/// The BoxCollider is live on frames 1 to 5 only. Nothing here removes the object.
	/// </summary>
	private void doFXBallHit()
	{
		if (stateFrame == 6) {
			GetComponent<BoxCollider>().enabled = false;
		}
	}

	/// <summary>
	/// Forces teamID 1 and recomputes baseDamage every frame: 8 plus 2 per level in weaponLevel[9],
	/// so level 3 gives 14. vel.y of -1 keeps it pressed down.
	/// </summary>
	private void doTurret()
	{
		teamID = 1;
		baseDamage = 8 + (GameSave.instance.weaponLevel[9] * 2);
		vel.y = -1;

		// On frames 1, 121, 241 and so on, it retargets and snaps the "turret" child's yaw to the
		// nearest multiple of π/4. For a target at 1.0 rad: 1.0 / 0.785 ≈ 1.27, which rounds to 1,
		// giving 45 degrees. With no target the angle stays 0.
		if (stateFrame % 120 == 1) {
			targetObj = MapManager.getClosestEnemy(this);

			GameObject turret = transform.Find("turret").gameObject;
			float personAngle = 0;
			if(targetObj)
				personAngle = Mathf.Atan2(targetObj.pos.x - pos.x, targetObj.pos.z - pos.z);
			float fAngle = 0.78539819f; 
			personAngle = Mathf.RoundToInt(personAngle / fAngle) * fAngle;
			turret.transform.eulerAngles = new Vector3(0, personAngle * 180 / Mathf.PI, 0);
		}

		// Two shots per 120-frame cycle, on cycle frames 15 and 25. Each spawns 1.3 up and 1.5
		// ahead of the barrel and inherits team and damage.
		if (stateFrame % 120 == 15 || stateFrame % 120 == 25) {
			
			GameObject turret = transform.Find("turret").gameObject;

			Vector3 shotPos = pos + Vector3.up * 1.3f + turret.transform.forward * 1.5f;
			GameObject bolt = Instantiate(objSpawn[0], shotPos, turret.transform.rotation);
			GameObj objBolt = bolt.GetComponent<GameObj>();
			objBolt.teamID = teamID;
			objBolt.fallDamage = 100;
			objBolt.damage = baseDamage;
		}
	}

	/// <summary>
	/// Follows objParent, offset back and up, and copies its scale. It pushes the parent's invFrame
	/// 20 frames ahead every frame, so invulnerability lasts as long as the shield. Duration is 720
	/// frames plus 90 per level of weaponLevel[8], so level 2 gives 900.
	/// </summary>
	private void doShieldFX()
	{
		// A missing parent ends the shield at once.
		if (objParent == null) {
			MapManager.GetInstance().removeObject(this);
			Destroy(gameObject);
			return;
		}
		transform.position = objParent.pos + Vector3.back + Vector3.up;
		transform.localScale = objParent.transform.localScale;
		objParent.invFrame = Common.FrameCount() + 20;
		
		float duration = 30 * 24 + (GameSave.instance.weaponLevel[8] * 30 * 3);
		
		if (stateFrame > duration) {
			MapManager.GetInstance().removeObject(this);
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// stateFrame is incremented first, so every routine sees 1 on its first call. If stateFrame is
	/// still at or below zero after the increment, the routine and the move are skipped, but
	/// gravity and damping still apply.
	/// </summary>
	void FixedUpdate()
	{
		stateFrame ++;
		if (stateFrame > 0) {
			// An else-if chain: each frame at most one routine runs, and a weaponType that matches
			// no branch still moves by vel below.
			if (weaponType == weaponShot) {
				doShot();
			} else if (weaponType == weaponBolt) {
				doBolt();
			} else if (weaponType == jimothyBall) {
				doJimothyBall();
			} else if (weaponType == rickyBall) {
				doRickyBall();
			} else if (weaponType == sallyBall || weaponType == crushinatorSuperBall) {
				doSallyBall();
			} else if (weaponType == paulineBall) {
				doPaulineBall();
			} else if (weaponType == hangerBall) {
				doHangerBall();
			} else if (weaponType == spongebobBall || weaponType == spongebobSuperBall) {
				doSpongebobBall();
			} else if (weaponType == messengerBall) {
				doMessengerBall();
			} else if (weaponType == envoyBall) {
				doEnvoyBall();
			} else if (weaponType == abigailBall) {
				doAbigailBall();
			} else if (weaponType == romarioBall) {
				doRomarioBall();
			} else if (weaponType == jacobBall) {
				doJacobBall();
			} else if (weaponType == fireBomb) {
				doFireBomb();
			} else if (weaponType == damienBall) {
				doDamienBall();
			} else if (weaponType == buffyBall) {
				doSallyBall();
			} else if (weaponType == lordBall) {
				doLordBall();
			} else if (weaponType == oldBenBall) {
				doOldBenBall();
			} else if (weaponType == clementineBall) {
				doClementineBall();
			} else if (weaponType == tobyBlast) {
				doTobyBlast();
			} else if (weaponType == tobyBall) {
				doSallyBall();
			} else if (weaponType == bishopBall) {
				doSallyBall();
			} else if (weaponType == bishopBomb) {
				doBishopBomb();
			} else if (weaponType == bishopExplosion) {
				doBishopExplosion();
			} else if (weaponType == juliusFX) {
				doJuliusFX();
			} else if (weaponType == juliusSuperFX) {
				doJuliusSuperFX();
			} else if (weaponType == fxBallHit) {
				doFXBallHit();
			} else if (weaponType == bombDie) {
				doBombDie();
			} else if (weaponType == turret) {
				doTurret();
			} else if (weaponType == turretShot) {
				doSallyBall();
			} else if (weaponType == shieldFX) {
				doShieldFX();
			} else if (weaponType == rocketBomb) {
				doRocketBomb();
			} else if (weaponType == bearwolfRock) {
				doBearwolfRock();
			} else if (weaponType == buffySuper) {
				doBuffySuper();
			}

			// When a controller is enabled, its Move sets the collisionFlags the routines read, so
			// their contact checks see the previous frame's move. Otherwise the transform is
			// shifted directly and no contacts are detected.
			if (control != null && control.enabled) {
				control.Move(vel);
			} else {
				transform.position += vel;
			}
		}

		// pos syncs after the move. Gravity and damping run last, so the velocity a routine sets
		// on frame 1 moves the object unaltered that frame.
		pos = transform.position;
		vel.y += grav.y;
		vel.x *= velDamp.x;
		vel.y *= velDamp.y;
		vel.z *= velDamp.z;
	}
}
