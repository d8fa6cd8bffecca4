/*
 * Computer control for Player actors: doAI is called once per tick and drives a state machine kept
 * in shared fields such as state, stateFrame, defaultState, pos, vel, grav, angle, targetObj,
 * targetPos and endFrame. Each call first measures the z gap to the current target, stops
 * everything on game over and refreshes the target every 30 state frames, then runs the block for
 * the current state. The walking blocks set velocity and facing on every tick but take decisions
 * only on think frames, and only on the owning client or the one whose player is targeted; that
 * client then calls sendAction so the others follow. Decisions enter short action states through
 * setState, and the jump, roll and air blocks here send the actor back to defaultState when they
 * land or time out.
 */
using UnityEngine;

public partial class Player : Character
{
	/// <summary>
	/// Runs once per tick for a computer-controlled actor and branches on state. The branches are
	/// separate ifs, not else-ifs. A branch that changes state without returning can therefore let
	/// a later branch for the new state run in the same call. Keep that in mind before reordering
	/// blocks or removing a return.
	/// </summary>
	void doAI() {
		// This is measured before the target refresh below. On a refresh frame it still holds the
		// z gap to the previous target, and every attack gate that reads it uses that value for
		// the whole call.
		float targetDistZ = 0;
		// When no target was held before this call, the gap stays 0. A target first picked by the
		// refresh below then passes every targetDistZ < 2 gate on this call, whatever its real z
		// distance.
		if (targetObj) {
			targetDistZ = Mathf.Abs(targetObj.pos.z - pos.z);	
		}
		
		// On game over every actor stops and its current animation is frozen at speed 0; no state
		// logic runs after this.
		if (GameUI.state == GameUI.ST_GAMEOVER) {
			vel = new Vector3(0,0,0);
			setAnimSpeed(animName, 0);
			return;
		}
		
		// Re-picks the closest enemy on stateFrame 1, 31, 61 and so on, and on the first frame
		// after the AI freeze ends. If no enemy is found, targetID keeps its old value while
		// targetObj becomes empty.
		if (stateFrame % 30 == 1 || Common.FrameCount() == GameUI.freezeAIFrame+1) {
			// The result can be empty when no enemy is found. The state blocks below test
			// targetObj before using it.
			targetObj = MapManager.getClosestEnemy(this);
			if (targetObj) {
				// targetID is what the decision gates compare with Common.getMyPlayerID(). It is
				// only overwritten when a target is found, so it can outlive targetObj.
				targetID = targetObj.objectID;
			}
		}
		// Waiting spawn: stays hidden and inert until players come near, then moves on to
		// introState or defaultState.
		if (state == GameObj.AIIDLE) {
			// The wait's setup runs once, on the first idle frame.
			if (stateFrame == 1) {
				isIdle = true;
				// isIdle stays true from here until one of the wake paths below clears it.
				doAnim(item.idleAnim, 1);
				// Renderers are hidden only on the first idle frame and not on the result screen.
				// This block never turns them back on.
				if (GameUI.state != GameUI.ST_RESULT && render != null) {
					for (int i=0; i<render.Length; i++) {
						render[i].enabled = false;
					}
				}
			}		
			// Faces 225° (toward −x) by default, or 135° (toward +x) when the main player is on
			// the +x side.
			transform.eulerAngles = new Vector3(0,225,0);
			// Without a main player the default 225° facing is kept.
			Player mainPlayer = GetMainPlayer();
			if (mainPlayer && mainPlayer.pos.x > pos.x) {
				transform.eulerAngles = new Vector3(0,135,0);
			}
			
			// The camera position is read once per call and shared by every player checked in the
			// countdown loop below.
			Vector3 camPos = MyCamera.getInstance().transform.position;
			
			// Wake box around the camera; platform stages use a shallow z depth of 2 against 8
			// otherwise. Without idle wait all three limits become 100, so almost any player
			// position starts the countdown at once.
			float distX = isPlatformer ? 7 : 5;
			// Both branches give 7, so the vertical limit does not depend on the stage type.
			float distY = isPlatformer ? 7 : 7;
			float distZ = isPlatformer ? 2 : 8;	
			if (!GameUI.hasIdleWait) {
				float idleDist = 100;
				distZ = idleDist;
				distX = idleDist;
				distY = idleDist;
			}
			// The countdown starts only once, when all of these hold: endFrame is still 0, the
			// round is past frame 10, this state is past frame 5, the player shares camBound, and
			// the player freeze has ended.
			for (int i=0; i<GameUI.playerList.Count; i++) {
				// Entries in playerList that are not GameObj become null through the cast and are
				// skipped by the obj check.
				GameObj obj = GameUI.playerList[i] as GameObj;
				if (obj && GameUI.stateFrame > 10 && stateFrame > 5 && camBound == obj.camBound) {
					// The box is centred 15 units below the camera height, not at the camera
					// itself.
					if (Mathf.Abs(camPos.x - pos.x) < distX && Mathf.Abs(camPos.y-15 - pos.y) < distY && Mathf.Abs(obj.pos.z-pos.z) < distZ 
						&& GameUI.freezePlayerFrame < Common.FrameCount() && endFrame == 0)
					{
						// idleTime is multiplied by 30 to give frames; idleTime 2 waits 60 frames
						// before defaultState.
						endFrame = Common.FrameCount() + idleTime*30;
					}				
				}
			}
			
			// invFrame is renewed to two frames ahead on every idle tick. It stays in the future
			// while the actor waits and lapses two frames after it leaves.
			invFrame = Common.FrameCount()+2;
						
			// Any started countdown clears isIdle at once. An endFrame more than 99999 frames
			// ahead does not count as started, here or in the target check below.
			if (endFrame > 0 && endFrame < Common.FrameCount() + 99999) {
				isIdle = false;
			}
			
			// Countdown expired: go to defaultState. introState is only used by the target-driven
			// wake below.
			if (endFrame > 0 && Common.FrameCount() > endFrame) {
				// Example: a countdown started at FrameCount 1000 with idleTime 2 sets endFrame
				// 1060. isIdle is false from frame 1000, and the state changes on frame 1061, the
				// first with FrameCount above 1060.
				setState(defaultState);
			}

			// Team 1 actors never keep waiting; they leave idle once the round is 60 frames in,
			// whatever the distances.
			if (teamID == 1 && GameUI.stateFrame > 60) {
				isIdle = false;
				// This setState does not return, so the target check below can still replace
				// defaultState with introState in the same call. The last setState made in this
				// block is the one that stands.
				setState(defaultState);					
			}
			
			// Second wake path, driven by the target rather than the camera. A target inside the
			// same box wakes the actor at once into introState (when positive) or defaultState,
			// without waiting for the countdown. With idle wait off, camBound is not compared.
			for (int i=0; i<GameUI.playerList.Count; i++) {
				// Each player that passes the gates repeats the same test against targetObj. With
				// several players, setState can therefore be called more than once in one call,
				// always with the same value.
				GameObj obj = GameUI.playerList[i] as GameObj;
				if (obj && GameUI.stateFrame > 10) {
					if (!GameUI.hasIdleWait || camBound == obj.camBound) {
						// Distances here run from the actor to targetObj, not from the camera, and
						// have no 15-unit offset. An empty targetObj never wakes the actor this
						// way.
						if (targetObj && Mathf.Abs(targetObj.pos.x - pos.x) < distX && Mathf.Abs(targetObj.pos.y - pos.y) < distY && Mathf.Abs(targetObj.pos.z-pos.z) < distZ 
							&& endFrame < Common.FrameCount() + 99999 && GameUI.freezePlayerFrame < Common.FrameCount())
						{
							isIdle = false;
							// An introState of 0 or below counts as none, and the actor goes
							// straight to defaultState.
							if (introState > 0) {
								setState(introState);
							}
							else {
								setState(defaultState);
							}
						}
					}
				}
			}
			// Idle never falls through to the other state blocks.
			return;
		}
		
		// Intro: walks forward at 1.5 times walkSpeed under light gravity, keeping invFrame 30
		// frames ahead.
		if (state == GameObj.AI_RUMBLEINTRO) {
			if (stateFrame == 1) {
				// The walk animation plays at 1.5, matching the 1.5 × walkSpeed used for the
				// velocity.
				doAnim(walkAnim, 1.5f);
				// Velocity follows the facing left by the idle block. Example: at yaw 135° forward
				// is about (0.71, 0, −0.71), so the actor heads toward +x and −z at 1.5 ×
				// walkSpeed.
				vel = transform.forward * walkSpeed * 1.5f;
				grav.y = -.01f;
			}
			invFrame = Common.FrameCount() + 30;
			// Moving less than 0.01 in a frame after frame 10 counts as blocked, and the actor
			// switches to a forward double jump.
			if (Common.getDist3(oldPos, pos) < 0.01f && stateFrame > 10) {
				// AI_DOUBLEJUMPFORWARD's block comes further down this method, so it runs in this
				// same call with the new state.
				setState(GameObj.AI_DOUBLEJUMPFORWARD);
				// The walking speed is reapplied after the state change.
				vel = transform.forward * walkSpeed * 1.5f;
			}
		}
		
		// Riding: this actor steers objMount, a separate GameObj, by writing the mount's velocity
		// and heading every frame.
		if (state == GameObj.AI_BIKE) {
			// The ride's setup runs once, on stateFrame 1. The mount is checked, takes the rider's
			// team and a damage value derived from the rider, gets its fall and hurt settings, and
			// takes its heading from its current yaw.
			if (stateFrame == 1) {
				// Without a mount this state cannot run. It falls back to defaultState and shares
				// that change before doing anything else.
				if (!objMount) {
					setState(defaultState);
					sendAction();
					return;
				}
				// endFrame is set to the current frame, so the steering tick at stateFrame 11
				// finds it expired and turns the mount toward the target.
				endFrame = Common.FrameCount();
				objMount.teamID = teamID;
				// Collision damage is 70% of the rider's baseDamage; 20 becomes 14.
				objMount.damage = baseDamage*.7f;
				objMount.isInvFall = true;
				objMount.fallDamage = 100;
				objMount.hurtImpact.x = 0.1f;
				objMount.hurtImpact.y = 0.1f;
				fallPoint = 10;
				// Converts the mount's yaw from degrees to radians; 90° becomes π/2. angle and
				// targetAngle start equal, so no turn happens until a new target angle is set.
				objMount.angle = objMount.targetAngle = objMount.transform.eulerAngles.y/180*Mathf.PI;
				// The starting x speed follows the yaw: 0.1 at 90°, −0.1 at 270° and 0 at 0°. A
				// mount facing along z therefore starts with no x motion.
				objMount.vel.x = Mathf.Sin(objMount.angle) * 0.1f;
			}
			
			// At frame 40 the heading snaps to pure ±x along the current x velocity: π/2 for +x,
			// −π/2 for −x.
			if (stateFrame == 40) {
				// A vel.x of exactly 0 counts as −x here.
				dirX = (objMount.vel.x > 0) ? 1 : -1;	
				objMount.targetAngle = dirX * Mathf.PI * 0.5f;
			}
			
			// These two damping values are written on every frame of the ride, so they override
			// whatever other code sets in between.
			objMount.velDamp.x = 0.9f;
			objMount.velDamp.z = 0.96f;
			// The ride animation, the steering and the mount's facing are refreshed only every 10
			// frames.
			if (stateFrame % 10 == 1) {
				// The ride animation is played on the Animation component directly, not through
				// doAnim, and the call is repeated every 10 frames.
				GetComponent<Animation>().Play(rideAnim);
				// While riding, defaultState is reset to the first entry of item.aiList, so
				// leaving the bike returns to that state.
				defaultState = item.aiList[0];
				// The overshoot timer is read only on these ticks. An expiry between ticks
				// therefore waits up to 9 frames for the next one.
				if (endFrame > 0 && Common.FrameCount() > endFrame) {
					endFrame = 0;
					if (targetObj) {
						// π/2 drives toward +x and 3π/2 toward −x, because the thrust below uses
						// sin(angle) on x.
						if (pos.x < targetObj.pos.x) {
							// With equal x neither branch runs, and the target angle stays as it
							// was.
							objMount.targetAngle =  Mathf.PI * 0.5f;
						}
						if (pos.x > targetObj.pos.x) {
							objMount.targetAngle = Mathf.PI * 1.5f;	
						}
					}
				}				
				// The turn toward targetAngle is applied only on steering ticks, with a step
				// argument of 0.5.
				objMount.angle = Common.turnTo(objMount.angle, objMount.targetAngle, 0.5f);
				// Converts radians back to degrees for the yaw: π/2 gives 90°. The mount's model
				// then faces the way the thrust below pushes it, since both take x from the sine
				// of the angle.
				objMount.transform.eulerAngles = new Vector3(0, objMount.angle/Mathf.PI*180, 0);
			}
			// Only the owning client resends the mount and rider state, every 100 frames.
			if (stateFrame % 100 == 1 && ownerID == Common.getMyPlayerID()) {
				objMount.sendAction();
				sendAction();
			}
			
			// The rider is held at its parent's origin; its world position follows whatever it is
			// attached to.
			transform.localPosition = Vector3.zero;
			
			// While vel.x is exactly 0, dirX keeps its previous value.
			if (objMount.vel.x > 0) {
				dirX = 1;	
			}
			if (objMount.vel.x < 0) {
				dirX = -1;	
			}
			// Probes the ground 6 units ahead along x, starting 50 units up. A step more than 3 up
			// or a drop more than 2 down turns the heading back: moving +x (dirX 1) gives −π/2,
			// which points toward −x.
			float groundHeight = Common.getGroundHeight(pos + Vector3.right * dirX * 6 + Vector3.up * 50);
			if (groundHeight > pos.y + 3 || groundHeight < pos.y - 2) {
				objMount.targetAngle = dirX * Mathf.PI * -0.5f;
			}
			
			
			// Once the mount is at or past the target and not already heading back, it gets 240
			// frames of overshoot before a steering tick turns it round.
			if (targetObj) {
				if (endFrame == 0) {
					if (pos.x > targetObj.pos.x && objMount.vel.x >= 0)  {
						// Example: a mount at x 10 still moving +x past a target at x 8 gets
						// endFrame now + 240. The first steering tick after that sets its target
						// angle to 3π/2 and resets endFrame to 0, which re-arms this check.
						endFrame = Common.FrameCount() + 240;
					}
					if (pos.x < targetObj.pos.x && objMount.vel.x <= 0) {
						endFrame = Common.FrameCount() + 240;
					}
				}
				// While closing in along x, the mount's z is nudged toward the target's lane by
				// 0.008 per frame.
				if (pos.x < targetObj.pos.x && objMount.vel.x > 0) {
					// With equal z no nudge is applied.
					if (pos.z < targetObj.pos.z) {
						objMount.vel.z += 0.008f;
					}
					if (pos.z > targetObj.pos.z) {
						objMount.vel.z -= 0.008f;
					}
				}
				if (pos.x > targetObj.pos.x && objMount.vel.x < 0) {
					if (pos.z < targetObj.pos.z) {
						objMount.vel.z += 0.008f;
					}
					if (pos.z > targetObj.pos.z) {
						objMount.vel.z -= 0.008f;
					}
				}				
			}
			// Thrust follows the heading every frame, with x pushed twice as hard as z. At angle
			// π/2 that is +0.018 on x and nothing on z.
			objMount.vel.x += Mathf.Sin(objMount.angle) * 0.018f;
			// At angle 3π/2 the push is −0.018 on x and about 0 on z. At π/4 it is about 0.0127 on
			// x and 0.0064 on z.
			objMount.vel.z += Mathf.Cos(objMount.angle) * 0.009f;
			
			// The area attack runs on a 100-frame cycle: it switches on at 100, 200 and so on, and
			// off at 95, 195 and so on. It is active for 95 frames and off for 5, starting from
			// frame 100; areaAttackID changes at each switch-on.
			if (stateFrame % 100 == 0) {
				areaAttackID++;
				// Each switch-on resets the area attack's local offset, scale and rotation on the
				// rider before enabling it, so it always starts from the same place in front of
				// the rider.
				areaAttack.transform.localPosition = new Vector3(0,1,0.6f);
				areaAttack.transform.localScale = new Vector3(1,1,1);
				areaAttack.transform.localEulerAngles = Vector3.zero;
				areaAttack.SetActive(true);
			}
			if (stateFrame % 100 == 95) {
				areaAttack.SetActive(false);
			}
		}
		
		// Air attacks: a short hop, then at frame 10 the matching S_ attack state takes over in
		// the air.
		if (state == GameObj.AI_AIRCOMBO || state == GameObj.AI_AIRGESTURE || state == GameObj.AI_AIRSUPER) {
			if (stateFrame == 1) {
				// With gravity −0.009 a frame, vel.y falls from 0.3 to about 0.21 by frame 10, so
				// the S_ attack starts while the actor is still rising.
				grav.y = -.009f;
				vel.y = 0.3f;
				// The jump animation is set at speed 0, which holds it while the actor rises.
				doAnim(jumpAnim, 0);
			}
			if (stateFrame == 10) {
				// Only the three AI_ air states reach this block, so exactly one of these setState
				// calls runs.
				if (state == GameObj.AI_AIRCOMBO) {
					setState(GameObj.S_AIRCOMBO);
				}
				if (state == GameObj.AI_AIRGESTURE) {
					setState(GameObj.S_AIRGESTURE);
				}
				if (state == GameObj.AI_AIRSUPER) {
					setState(GameObj.S_AIRSUPER);
				}
			}
			// stateFrame > 1 skips the take-off frame, when the actor is still on the ground.
			if (stateFrame > 1 && control.isGrounded) {
				setState(defaultState);
			}			
		}
		// Jump family. AIJUMP keeps whatever horizontal velocity it already has. AIJUMPFORWARD
		// replaces vel.x, and AI_SHORTJUMP replaces the whole velocity vector on its first frame.
		if (state == GameObj.AI_SHORTJUMP || state == GameObj.AIJUMP || state == GameObj.AIJUMPFORWARD) {
			if (stateFrame == 1) {
				// Every airborne block in this method sets the same collider centre and size on
				// entry: the jumps, the somersault and the double jump.
				GetComponent<BoxCollider>().center = new Vector3(0, 0.8f, 0);
				GetComponent<BoxCollider>().size = new Vector3(1f,1.2f,.5f);
				// A 3-frame invFrame covers the take-off.
				invFrame = Common.FrameCount() + 3;
				// Gravity scales with the square of aiJumpSpeedRatio and launch speed with the
				// ratio itself, so the peak height v²/2g stays the same while airtime changes.
				// Ratio 2 doubles vel.y, quadruples gravity and halves the time in the air.
				grav.y = item.jumpGravY * GameUI.aiJumpSpeedRatio * GameUI.aiJumpSpeedRatio;
				vel.y = item.jumpVelY * GameUI.aiJumpSpeedRatio;
				// Direction comes from facing: a yaw under 180° points toward +x.
				dirX = (transform.eulerAngles.y < 180) ? 1 : -1;
				if (state == GameObj.AIJUMPFORWARD) {
					// The forward jump's x speed scales with the ratio while airtime shrinks by
					// it. Ratio 2 gives 0.14 on x for half the time in the air, so the distance
					// covered stays about the same.
					vel.x = dirX * 0.07f * GameUI.aiJumpSpeedRatio;
				}
				if (state == GameObj.AI_SHORTJUMP) {
					// transform.forward includes z, so a hop made while facing diagonally drifts
					// in both axes. The ground distance is about 0.09 × 2 × 0.2 / 0.012 = 3 units
					// at any ratio, because speed grows by the ratio and airtime shrinks by it.
					vel = transform.forward * 0.09f * GameUI.aiJumpSpeedRatio;
					// Short hop: the peak is about 0.2² / (2 × 0.012) ≈ 1.7 units, and stays the
					// same at any ratio.
					grav.y = -.012f * GameUI.aiJumpSpeedRatio * GameUI.aiJumpSpeedRatio;
					vel.y = 0.2f * GameUI.aiJumpSpeedRatio;
				}
				// The jump animation starts paused at speed 0 and is resumed below.
				doAnim(jumpAnim, 0);
			}
			// Resumes the animation past item.flyKickFrame when the target is within
			// aiAttackRange.x and within 1 unit of the height this actor will reach 7 frames from
			// now.
			if (stateFrame > item.flyKickFrame && targetObj && Common.getDist3(targetObj.pos - pos) < item.aiAttackRange.x && Mathf.Abs(targetObj.pos.y - (pos.y + vel.y * 7)) < 1) {
				setAnimSpeed(animName, 1);
			}
			// Fallback: the animation resumes at frame 30 even with no target in reach.
			if (stateFrame == 30) {
				setAnimSpeed(animName, 1);
			}
			if (stateFrame > 1 && control.isGrounded) {
				setState(defaultState);
			}
		}
		
		// Somersault arc: about 2 × 0.2 / 0.009 ≈ 44 frames in the air, and roughly 6 units along
		// x if vel.x is left alone.
		if (state == GameObj.AI_SOMERSAULT) {
			if (stateFrame == 1) {
				GetComponent<BoxCollider>().center = new Vector3(0, 0.8f, 0);
				GetComponent<BoxCollider>().size = new Vector3(1f,1.2f,.5f);
				grav.y = -.009f;
				vel.y = 0.2f;
				vel.x = dirX * 0.14f;
				doAnim(flipAnim, 1);
			}
			if (stateFrame > 1 && control.isGrounded) {
				setState(defaultState);
			}
		}
		// Two-stage jump: a normal take-off, then a second upward impulse of 0.22 with the flip
		// animation.
		if (state == GameObj.AIDOUBLEJUMP || state == GameObj.AI_DOUBLEJUMPFORWARD) {
			if (stateFrame == 1) {
				GetComponent<BoxCollider>().center = new Vector3(0, 0.8f, 0);
				GetComponent<BoxCollider>().size = new Vector3(1f,1.2f,.5f);
				// Unlike AIJUMP, these values are not scaled by GameUI.aiJumpSpeedRatio.
				grav.y = item.jumpGravY;
				vel.y = item.jumpVelY;
				// AIDOUBLEJUMP leaves vel.x as it was on entry, so a caller can set it right after
				// setState. AIBVULCRUX does this for its 0.16 double jump.
				if (state == GameObj.AI_DOUBLEJUMPFORWARD) {
					vel.x = dirX * 0.07f;
				}
				doAnim(jumpAnim, 0);
			}
			// The forward version flips earlier, at frame 12 instead of 16.
			int flipFrame = (state == GameObj.AI_DOUBLEJUMPFORWARD) ? 12 : 16;
			if (stateFrame == flipFrame) {
				// The second impulse replaces vel.y rather than adding to it. Its height therefore
				// does not depend on the vertical speed at the flip frame.
				vel.y = 0.22f;
				doAnim(flipAnim, 1);
			}
			if (stateFrame == 60) {
				// From frame 60 the current animation runs at speed 1, even if the reach test
				// below never passes.
				setAnimSpeed(animName, 1);
			}
			// After the flip, switches back to the jump animation and plays it when the target is
			// within 4 units and within 2 of item.jumpAttackOffsetY above this actor.
			if (stateFrame > flipFrame && targetObj && Mathf.Abs(targetObj.pos.y - (pos.y + item.jumpAttackOffsetY))<2 && Common.getDist3(pos,targetObj.pos)< 4){
				// The actor returns from the flip animation only when needed, so doAnim is not
				// called again while the jump animation is already current.
				if (animName != jumpAnim) {
					doAnim(jumpAnim,1);
				}
				setAnimSpeed(animName, 1);
			}
			if (stateFrame > 1 && control.isGrounded) {
				setState(defaultState);
			}
		}
		
		// AI_GRAB only starts item.aiGrabAnim on entry. This method has no exit from it.
		if (state == GameObj.AI_GRAB) {
			if (stateFrame == 1) {
				doAnim(item.aiGrabAnim, 1);
			}
		}
		
		// Roll: gravity and vertical speed are zeroed, and the roll lasts 30 frames. A caller that
		// already set vel.x keeps that speed; otherwise 0.16 along dirX is used.
		if (state == GameObj.AIROLL) {
			if (stateFrame == 1) {
				doAnim(flipAnim, 1);
				vel.y = 0;
				grav.y = 0;
				if (vel.x == 0) {
					vel.x = dirX * 0.16f;
				}
			}
			// invFrame is renewed two frames ahead for the whole roll.
			invFrame = Common.FrameCount() + 2;
			// stateFrame > 30 ends the roll on its 31st frame.
			if (stateFrame > 30) {
				setState(defaultState);
			}
		}
		// Carry: holds the grabbed object overhead, circles the target and throws the object at
		// mid range.
		if (state == GameObj.AI_CARRY) {
			// The carry animation is requested on every frame of the state, with no speed passed.
			doAnim(carryAnim);
			// Gravity is set again on every tick while carrying.
			grav.y = -.01f;
			GameObj grabbedObj = null;
			// The object is found through MapManager.objectMap by grabbedID. Carrying ends if the
			// object is gone or its grabberID names another actor.
			if (grabbedID != null) {
				// grabbedID is looked up fresh each tick, so an object removed from the map ends
				// the carry on the next call.
				grabbedObj = (GameObj)MapManager.objectMap[grabbedID];	
			}
			if (!grabbedObj) {
				setState(defaultState);
				return;
			}
			if (grabbedObj.grabberID != objectID) {
				setState(defaultState);
				return;
			}
			// With no live target the actor follows instead, still holding the object.
			if (targetObj == null || targetObj.hp <= 0) {
				doAIFollow();
				return;
			}

			// Every 200 state frames the owning client resends the carry, so the other clients
			// keep the same state.
			if (stateFrame % 200 == 1 && ownerID == Common.getMyPlayerID()) {
				sendAction();
			}

			// The object is held 2.2 units above the feet, scaled with the actor: at localScale.y
			// 1.5 that is 3.3 units. Both its transform and its pos field are written.
			Vector3 carryPos = transform.position + new Vector3(0, 2.2f, 0) * transform.localScale.y;
			grabbedObj.transform.position = carryPos;
			grabbedObj.pos = carryPos;
			grabbedObj.transform.eulerAngles = transform.eulerAngles;
			// vel.y is zeroed on the ground so that gravity does not keep adding to it while the
			// actor stands.
			if (control.isGrounded) {
				vel.y = 0;
			}
			// Every 150 frames the actor picks a new approach at a random angle around the line to
			// the target, 5 plus Common.Rnd(3) units out. On a 40% roll it closes along x to just
			// inside attack range at 1.5 times speed. On a 15% roll it swings about 3 radians
			// round to circle.
			if (stateFrame % 150 == 1 && targetObj){
				dirX = (pos.x < targetObj.pos.x) ? 1 : -1;
				dirZ = (pos.z < targetObj.pos.z) ? 1 : -1;		
				angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);
				// The free approach angle is the direct line to the target, turned by up to about
				// one radian to either side.
				targetAngle = angle + -1 + Common.Rnd(2f, this);
				// The free approach runs at 80% of the scaled walk speed.
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio * 0.8f;
				targetDist = 5 + Common.Rnd(3);
				if (Common.Rnd(100, this) < 40) {
					// Scaling dirZ by 0.3 makes the approach mostly along x. dirX 1 and dirZ 1
					// give Atan2(1, 0.3) ≈ 1.28 rad (about 73°), and dirZ −1 gives about 107°.
					targetAngle = Mathf.Atan2(dirX, dirZ * 0.3f);	
					targetDist = item.aiAttackRange.x-0.5f;
					walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio * 1.5f;
				}
				if (Common.Rnd(100, this) < 15) {
					// The two rolls are independent, so both can succeed. This speed then replaces
					// the 1.5 × scaled speed and leaves out GameUI.aiWalkRatio.
					walkSpeed = defaultWalkSpeed * 1.5f;
					// 3 radians is about 172°, so sin(angle + 3) ≈ −sin(angle). The stand-off
					// point then moves to roughly the opposite side of the target.
					targetAngle += 3;
				}
			}
			// targetObj is known to be present here, because the check above returns otherwise.
			if (stateFrame % 20 == 1) {
				if (targetObj.state == GameObj.S_FALL) {
					// A target in S_FALL gets a larger stand-off, so the actor backs off while the
					// target is down.
					targetDist = 5+Common.Rnd(6);
				}
				// angle eases toward targetAngle through Common.turnTo on every 20-frame tick. The
				// stand-off point below follows the eased angle, not targetAngle itself.
				angle = Common.turnTo(angle, targetAngle, 1);
				if (Common.FrameCount() > aiLockWalkFrame) {
					// Stand-off point: targetDist back from the target along angle, with the z
					// part shortened to 80%. With angle π/2 (target toward +x) and targetDist 5,
					// the point is 5 units on the −x side of the target at the same z.
					targetPos = targetObj.pos + new Vector3(Mathf.Sin(angle) * -targetDist, 0, Mathf.Cos(angle) * -targetDist * 0.8f);
				}
			}
			// doPlatformAI can take over movement for this frame; when it returns true nothing
			// below runs.
			if (doPlatformAI()) {
				return;	
			}
			if (isPlatformer) {
				// On platform stages the stand-off point shares the actor's z, so the actor never
				// walks in depth.
				targetPos.z = pos.z;
			}
			// Velocity is set only when the actor is more than one step from the point, so it
			// stops rather than oscillating across it. z moves 1.3 times as fast as x: walkSpeed
			// 0.1 gives vel.z 0.13.
			vel.x = vel.z = 0;
			if (pos.x + walkSpeed < targetPos.x) {
				vel.x = walkSpeed;
			}					
			if (pos.x - walkSpeed > targetPos.x) {
				vel.x = -walkSpeed;
			}					
			if (pos.z + walkSpeed < targetPos.z) {
				vel.z = walkSpeed * 1.3f;
			}
			if (pos.z - walkSpeed > targetPos.z) {
				vel.z = -walkSpeed * 1.3f;
			}
			// Speed goes back to normal once the actor is within one step on both axes.
			if (Mathf.Abs(pos.x - targetPos.x) < walkSpeed && Mathf.Abs(pos.z - targetPos.z) < walkSpeed) {
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
			}   
			// Facing always points at the target, independent of the walking direction.
			angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);	
			transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);
			
			// Decisions are taken only on grounded frames where stateFrame % thinkInterval is 1,
			// so thinkInterval must be at least 2. With 1 the remainder is always 0 and no
			// decision is ever made. With 20 the actor decides on stateFrame 1, 21, 41 and so on.
			if (stateFrame % thinkInterval == 1 && control.isGrounded) {
				// Only the owner, or the client whose player is targeted, decides. The choice is
				// then sent with sendAction so other clients follow it.
				if (ownerID == Common.getMyPlayerID() || targetID == Common.getMyPlayerID()) {
					GameObj fireball = MapManager.getClosestFireball(this);
					// dist is measured on the ground plane, from x and z only. Height is tested on
					// its own through distY.
					float dist = Common.getDist(targetObj.pos.x - pos.x, targetObj.pos.z - pos.z);
					float distY = Mathf.Abs(targetObj.pos.y - pos.y);
					// Throws on a 30% roll when the target is 2 to 5 units away on the ground
					// plane, no more than 2 units higher, and within 5 vertically.
					if (distY < 5 && targetObj.pos.y < pos.y+2 && dist > 2 && dist < 5 && Common.Rnd(100, this) < 30) {
						// The throw is sent at once and the call ends, so nothing else is decided
						// this tick.
						setState(GameObj.S_THROW);
						sendAction();
						return;
					}
				}
			}			
		}
		
		// Standard walker. The enemy and boss states further down reuse its approach, stand-off
		// and movement steps with their own numbers.
		if (state == GameObj.AIWALK) {
			if (stateFrame == 1) {
				// isBlockReady is set on entry, as in every walking state below.
				isBlockReady = true;
				grav.y = -.01f;
				// Entering this state destroys any leftover mount.
				if (objMount) {
					Destroy(objMount.gameObject);	
				}
			}
			// Walk animation speed is the distance covered last frame times 15, so 0.1 units per
			// frame plays at 1.5.
			doAnim(walkAnim, Common.getDist3(pos,oldPos)*15);
			// Without a live target the actor follows instead, because the rest of the block reads
			// targetObj.
			if (targetObj == null || targetObj.hp <= 0) {
				doAIFollow();
				return;
			}

			// An actor that falls outside item.aiRemoveRange of its target on x or y is removed
			// from the map, and nothing after this runs.
			if (Mathf.Abs(targetObj.pos.y - pos.y) > item.aiRemoveRange.y || Mathf.Abs(targetObj.pos.x - pos.x) > item.aiRemoveRange.x) {
				MapManager.GetInstance().removeObject(this);
				return;
			}


			// The owner resends its state every 200 frames.
			if (stateFrame % 200 == 1 && ownerID == Common.getMyPlayerID()) {
				sendAction();
			}
			
			// Every 150 state frames the actor replans: side, approach angle, speed and stand-off
			// distance are chosen again from the target's current position.
			if (stateFrame % 150 == 1 && targetObj){
				dirX = (pos.x < targetObj.pos.x) ? 1 : -1;
				dirZ = (pos.z < targetObj.pos.z) ? 1 : -1;		
				angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);
				targetAngle = angle + -1 + Common.Rnd(2f, this);
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio * 0.8f;
				// The free stand-off is 4 plus Common.Rnd(3) units. Platform stages use the closer
				// 2 plus Common.Rnd(2), since depth is not used there.
				targetDist = 4 + Common.Rnd(3);
				if (isPlatformer) {
					targetDist = 2 + Common.Rnd(2);
				}
				// The actor pursues only when it is the target's closest enemy, with
				// GameUI.aiPersuePercent chance.
				if (MapManager.getClosestEnemy(targetObj) == this && Common.Rnd(100, this) < GameUI.aiPersuePercent) {
					// Pursuit uses Atan2(dirX, dirZ × 0.3), about 73° from z, and a stand-off just
					// inside aiAttackRange.x. A range of 2 gives a stand-off of 1.5 units.
					targetAngle = Mathf.Atan2(dirX, dirZ * 0.3f);	
					targetDist = item.aiAttackRange.x-0.5f;
					walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
				}
				// This roll is independent of the pursuit roll, so a pursuing actor can still be
				// sent circling. The speed then becomes 1.5 × defaultWalkSpeed without
				// GameUI.aiWalkRatio, and the angle swings by 3 radians.
				if (Common.Rnd(100, this) < GameUI.aiCirclePercent) {
					walkSpeed = defaultWalkSpeed * 1.5f;
					targetAngle += 3;
				}
				// Flank slots. An actor left of the target (dirX 1) takes enemyLeft, and one on
				// the right takes enemyRight. If its own side is taken, it takes the free side and
				// switches dirX to match. This block only fills the slots.
				if (!targetObj.enemyRight && dirX == -1) {
					targetObj.enemyRight = this;
				}
				else if (!targetObj.enemyLeft && dirX == 1) {
					targetObj.enemyLeft = this;
				}
				else if (!targetObj.enemyRight) {
					targetObj.enemyRight = this;
					dirX = -1;
				}
				else if (!targetObj.enemyLeft) {
					targetObj.enemyLeft = this;
					dirX = 1;
				}
				// Slot holders approach almost along x, at Atan2(dirX, dirZ × 0.2) ≈ 79° from z,
				// and stop just inside attack range.
				if (targetObj.enemyLeft == this || targetObj.enemyRight == this) {
					targetAngle = Mathf.Atan2(dirX, dirZ * 0.2f);	
					targetDist = item.aiAttackRange.x-0.5f;
					walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
				}
				
			}
			if (control.isGrounded) {
				// While grounded, the trash walkers hold vel.y at −0.1; the boss walkers further
				// down hold it at 0.
				vel.y = -0.1f;		
			}
			if (stateFrame % 20 == 1) {
				// A falling or flying target is given room: 8 plus Common.Rnd(6) units.
				if (targetObj.state == GameObj.S_FALL || targetObj.state == GameObj.S_FLY) {
					targetDist = 8+Common.Rnd(6);
				}
				// The angle eases toward targetAngle on each 20-frame tick, so a new plan is
				// reached gradually rather than at once.
				angle = Common.turnTo(angle, targetAngle, 1);
				// Until aiLockWalkFrame passes, the stand-off point stays fixed while the angle
				// keeps turning.
				if (Common.FrameCount() > aiLockWalkFrame) {
					// Example: a target at (10, 0, 0), an angle of about 1.37 rad (the 79° slot
					// approach) and targetDist 1.5 give sin ≈ 0.98 and cos ≈ 0.20. The point is
					// then about (8.53, 0, −0.24).
					targetPos = targetObj.pos + new Vector3(Mathf.Sin(angle) * -targetDist, 0, Mathf.Cos(angle) * -targetDist * 0.8f);
				}
			}
			// When doPlatformAI returns true the call ends before movement, facing and decisions,
			// so on those frames the platform logic alone moves the actor.
			if (doPlatformAI()) {
				return;	
			}
			if (isPlatformer) {
				targetPos.z = pos.z;
			}
			vel.x = vel.z = 0;
			// One-step deadband on x: with walkSpeed 0.08, pos.x 3 and targetPos.x 3.05, neither
			// test passes and vel.x stays 0.
			if (pos.x + walkSpeed < targetPos.x) {
				vel.x = walkSpeed;
			}					
			if (pos.x - walkSpeed > targetPos.x) {
				vel.x = -walkSpeed;
			}					
			if (pos.z + walkSpeed < targetPos.z) {
				vel.z = walkSpeed * 1.3f;
			}
			if (pos.z - walkSpeed > targetPos.z) {
				vel.z = -walkSpeed * 1.3f;
			}

			// Unlike the carry block, this one does not reset walkSpeed on arrival; the other
			// trash walkers and AIBVULCRUX work the same way. A circling speed of 1.5 × therefore
			// lasts until the next replan.
			angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);	
			transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);
			
			if (stateFrame % thinkInterval == 1 && control.isGrounded) {
				// This is the same decision gate as in the carry block. Every option below ends
				// with sendAction and return, so at most one choice is made per think frame.
				if (ownerID == Common.getMyPlayerID() || targetID == Common.getMyPlayerID()) {
					// Attacks need the target's z gap under 2 (measured at the top of the call)
					// and its height within 2.5. The actor then uses aiAttack with
					// item.aiAttackPercent inside the range box, or a 3% creative attack within 4
					// units.
					if (targetDistZ < 2 && Mathf.Abs(targetObj.pos.y - pos.y) < 2.5f) {
						// The x and z ranges are checked separately against item.aiAttackRange, so
						// the reach is a box rather than a circle.
						if (Mathf.Abs(targetObj.pos.x - pos.x) < item.aiAttackRange.x && Mathf.Abs(targetObj.pos.z - pos.z) < item.aiAttackRange.z && Common.Rnd(100, this) < item.aiAttackPercent) {
							// snapAngle is called before the attack state is set, so the attack
							// starts from a fresh facing.
							snapAngle();
							setState(item.aiAttack);
							sendAction();
							return;
						}
						// This is checked only after the attack roll fails. With aiAttackPercent
						// 30 and both ranges met, the creative attack comes out on about 0.7 × 3%
						// ≈ 2.1% of think frames.
						if (Common.getDist3(pos, targetObj.pos) < 4 && Common.Rnd(100, this) < 3) {
							snapAngle();	
							setState(item.aiCreativeAttack);
							sendAction();
							return;
						}
					}
				}
			}
			// The block always returns, so no later state block runs in the same call.
			return;
		}
		
		// Chaser along x only: it keeps targetDist from the target on its own side, double-jumps
		// up to ledges and somersaults over drops.
		if (state == GameObj.AI_TRASHVIGILANTE) {
			if (stateFrame == 1) {
				isBlockReady = true;
				grav.y = -.01f;
			}
			// Without a live target this state stands in place; unlike the other walkers it does
			// not fall back to doAIFollow.
			if (targetObj == null || targetObj.hp <= 0) {
				return;
			}
			// The walk animation is updated only after the target check, so this block leaves the
			// animation speed untouched while the actor stands without a target.
			doAnim(walkAnim, Common.getDist3(pos,oldPos)*15);

			// The removal range is the same as for the other trash walkers.
			if (Mathf.Abs(targetObj.pos.y - pos.y) > item.aiRemoveRange.y || Mathf.Abs(targetObj.pos.x - pos.x) > item.aiRemoveRange.x) {
				MapManager.GetInstance().removeObject(this);
				return;
			}

			if (stateFrame % 200 == 1 && ownerID == Common.getMyPlayerID()) {
				sendAction();
			}

			if (control.isGrounded) {
				vel.y = -0.1f;		
			}
			
			// targetDist is assigned only here, to 1.5 when the target is falling or flying.
			// Otherwise it keeps the value it had on entering the state.
			if (stateFrame % 30 == 1){
				if (targetObj.state == GameObj.S_FALL || targetObj.state == GameObj.S_FLY) {
					targetDist = 1.5f;
				}
			}
			if (targetObj) {
				// dirX is recomputed every frame from the target's side, which keeps the point
				// targetDist short of the target on the actor's own side.
				dirX = (targetObj.pos.x > pos.x) ? 1 : -1;
				// z is never steered in this state.
				targetPos.x = targetObj.pos.x + dirX * -targetDist;
			}
			// vel.z is zeroed every frame and never set again in this block, so the actor only
			// moves along x.
			vel.x = vel.z = 0;
			// Uses a 2-unit deadband instead of one step, so the actor stops anywhere within 2 of
			// the point.
			if (pos.x + 2 < targetPos.x) {
				// walkSpeed is not set in this state, so the actor moves at whatever speed it had
				// on entry.
				vel.x = walkSpeed;
			}					
			if (pos.x - 2 > targetPos.x) {
				vel.x = -walkSpeed;
			}
			
			if (stateFrame % 20 == 1) {
				// Every 20 frames it probes 1.5 units ahead, 2 further in +z and 5 up. A surface
				// more than 3 up, with the target more than 3 up and within 5 on x, starts a
				// double jump.
				float groundHeight = Common.getGroundHeight(pos + transform.forward * 1.5f + Vector3.up * 5 + Vector3.forward * 2);
				
				if (Mathf.Abs(targetObj.pos.x - pos.x) < 5 && targetObj.pos.y > pos.y + 3 && groundHeight > pos.y + 3) {
					// The double jump is entered without sendAction, unlike the choices at the end
					// of this block.
					setState(GameObj.AIDOUBLEJUMP);
					return;
				}
			}
			// On every odd frame it probes just ahead; a drop of more than 2 starts a somersault.
			// No return follows, so the rest of this block still runs this frame.
			if (stateFrame % 2 == 1) {
				float groundHeight = Common.getGroundHeight(pos + transform.forward * 1.5f + Vector3.up * 2);
				if (groundHeight < pos.y - 2) {
					// AI_SOMERSAULT's block comes earlier in this method, so the somersault itself
					// runs from the next call. The facing and decision steps below still run now,
					// and a decision there can replace it.
					setState(GameObj.AI_SOMERSAULT);
				}				
			}
			
			// Facing follows the full ground-plane direction to the target, even though movement
			// here is along x only.
			angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);	
			transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);
			
			if (stateFrame % thinkInterval == 1 && control.isGrounded) {
				if (ownerID == Common.getMyPlayerID() || targetID == Common.getMyPlayerID()) {
					if (targetDistZ < 2 && Mathf.Abs(targetObj.pos.y - pos.y) < 2.5f) {
						// The plain attack waits 60 frames after the target's hurtFrame, then
						// fires at a flat 50%.
						if (Common.FrameCount() > targetObj.hurtFrame+60 && Mathf.Abs(targetObj.pos.x - pos.x) < item.aiAttackRange.x && Mathf.Abs(targetObj.pos.z - pos.z) < item.aiAttackRange.z && Common.Rnd(100, this) < 50) {
							snapAngle();
							setState(item.aiAttack);
							sendAction();
							return;
						}
						// Example at close range, with the target hurt more than 60 frames ago:
						// attack 50%, then forward jump 0.5 × 4% = 2%, then somersault about 0.5 ×
						// 0.96 × 6% ≈ 2.9%, then creative attack about 2.3%.
						if (Common.getDist3(pos, targetObj.pos) < 4 && Common.Rnd(100, this) < 4) {
							setState(GameObj.AIJUMPFORWARD);
							sendAction();
							return;
						}
						if (Common.getDist3(pos, targetObj.pos) < 6 && Common.Rnd(100, this) < 6) {
							setState(GameObj.AI_SOMERSAULT);
							sendAction();
							return;
						}
						if (Common.getDist3(pos, targetObj.pos) < 4 && Common.Rnd(100, this) < 5) {
							snapAngle();	
							setState(item.aiCreativeAttack);
							sendAction();
							return;
						}
					}
				}
			}
			// The block always returns, so no later state block runs in the same call.
			return;
		}

		// Walker variant that adds forward jumps and double jumps to the attack choices.
		if (state == GameObj.AI_TRASHJUMPER) {
			if (stateFrame == 1) {
				isBlockReady = true;
				grav.y = -.01f;
			}
			doAnim(walkAnim, Common.getDist3(pos,oldPos)*15);
			if (targetObj == null || targetObj.hp <= 0) {
				doAIFollow();
				return;
			}

			if (Mathf.Abs(targetObj.pos.y - pos.y) > item.aiRemoveRange.y || Mathf.Abs(targetObj.pos.x - pos.x) > item.aiRemoveRange.x) {
				MapManager.GetInstance().removeObject(this);
				return;
			}

			if (stateFrame % 200 == 1 && ownerID == Common.getMyPlayerID()) {
				sendAction();
			}
			
			if (stateFrame % 150 == 1 && targetObj){
				dirX = (pos.x < targetObj.pos.x) ? 1 : -1;
				dirZ = (pos.z < targetObj.pos.z) ? 1 : -1;		
				angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);
				targetAngle = angle + -1 + Common.Rnd(2f, this);
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio * 0.8f;
				targetDist = 4 + Common.Rnd(3);
				if (isPlatformer) {
					targetDist = 2 + Common.Rnd(2);
				}
				if (MapManager.getClosestEnemy(targetObj) == this && Common.Rnd(100, this) < GameUI.aiPersuePercent) {
					// Pursuit here uses the 0.2 slot angle, about 79°, instead of the 0.3 used by
					// AIWALK.
					targetAngle = Mathf.Atan2(dirX, dirZ * 0.2f);	
					targetDist = item.aiAttackRange.x-0.5f;
					walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
				}
				if (Common.Rnd(100, this) < GameUI.aiCirclePercent) {
					walkSpeed = defaultWalkSpeed * 1.5f;
					targetAngle += 3;
				}
				if (!targetObj.enemyRight && dirX == -1) {
					targetObj.enemyRight = this;
				}
				else if (!targetObj.enemyLeft && dirX == 1) {
					targetObj.enemyLeft = this;
				}
				else if (!targetObj.enemyRight) {
					targetObj.enemyRight = this;
					dirX = -1;
				}
				else if (!targetObj.enemyLeft) {
					targetObj.enemyLeft = this;
					dirX = 1;
				}
				if (targetObj.enemyLeft == this || targetObj.enemyRight == this) {
					targetAngle = Mathf.Atan2(dirX, dirZ * 0.2f);	
					targetDist = item.aiAttackRange.x-0.5f;
					walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
				}								
				
			}
			if (control.isGrounded) {
				vel.y = -0.1f;		
			}
			if (stateFrame % 20 == 1) {
				if (targetObj.state == GameObj.S_FALL || targetObj.state == GameObj.S_FLY) {
					targetDist = 8+Common.Rnd(6);
				}
				angle = Common.turnTo(angle, targetAngle, 1);
				if (Common.FrameCount() > aiLockWalkFrame) {
					targetPos = targetObj.pos + new Vector3(Mathf.Sin(angle) * -targetDist, 0, Mathf.Cos(angle) * -targetDist * 0.8f);
				}
			}
			if (doPlatformAI()) {
				return;	
			}
			if (isPlatformer) {
				targetPos.z = pos.z;
			}
			vel.x = vel.z = 0;
			if (pos.x + walkSpeed < targetPos.x) {
				vel.x = walkSpeed;
			}					
			if (pos.x - walkSpeed > targetPos.x) {
				vel.x = -walkSpeed;
			}					
			if (pos.z + walkSpeed < targetPos.z) {
				vel.z = walkSpeed * 1.3f;
			}
			if (pos.z - walkSpeed > targetPos.z) {
				vel.z = -walkSpeed * 1.3f;
			}

			angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);	
			transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);
			
			if (stateFrame % thinkInterval == 1 && control.isGrounded) {
				if (ownerID == Common.getMyPlayerID() || targetID == Common.getMyPlayerID()) {
					if (targetDistZ < 2 && Mathf.Abs(targetObj.pos.y - pos.y) < 2.5f) {
						if (Mathf.Abs(targetObj.pos.x - pos.x) < item.aiAttackRange.x && Mathf.Abs(targetObj.pos.z - pos.z) < item.aiAttackRange.z && Common.Rnd(100, this) < item.aiAttackPercent) {
							snapAngle();
							setState(item.aiAttack);
							sendAction();
							return;
						}
						// After a failed attack roll the actor tries, in order, a forward jump at
						// 3% within 4 units, a forward double jump at 4% within 6 units, and the
						// creative attack. Each is tried only when the one before it failed.
						if (Common.getDist3(pos, targetObj.pos) < 4 && Common.Rnd(100, this) < 3) {
							setState(GameObj.AIJUMPFORWARD);	
							sendAction();
							return;
						}
						if (Common.getDist3(pos, targetObj.pos) < 6 && Common.Rnd(100, this) < 4) {
							setState(GameObj.AI_DOUBLEJUMPFORWARD);	
							sendAction();
							return;
						}
						if (Common.getDist3(pos, targetObj.pos) < 4 && Common.Rnd(100, this) < 3) {
							snapAngle();	
							setState(item.aiCreativeAttack);
							sendAction();
							return;
						}
					}
				}
			}
			// The block always returns, so no later state block runs in the same call.
			return;
		}

		// Walker variant that adds a shot, item.aiBallAttack, between 3 and 8 units.
		if (state == GameObj.AI_TRASHSHOOTER) {
			if (stateFrame == 1) {
				isBlockReady = true;
				grav.y = -.01f;
			}
			doAnim(walkAnim, Common.getDist3(pos,oldPos)*15);
			if (targetObj == null || targetObj.hp <= 0) {
				doAIFollow();
				return;
			}

			if (Mathf.Abs(targetObj.pos.y - pos.y) > item.aiRemoveRange.y || Mathf.Abs(targetObj.pos.x - pos.x) > item.aiRemoveRange.x) {
				MapManager.GetInstance().removeObject(this);
				return;
			}

			if (stateFrame % 200 == 1 && ownerID == Common.getMyPlayerID()) {
				sendAction();
			}

			if (stateFrame % 150 == 1 && targetObj){
				dirX = (pos.x < targetObj.pos.x) ? 1 : -1;
				dirZ = (pos.z < targetObj.pos.z) ? 1 : -1;		
				angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);
				targetAngle = angle + -1 + Common.Rnd(2f, this);
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio * 0.8f;
				// The free stand-off is 5 plus Common.Rnd(3) units, one unit farther than AIWALK.
				targetDist = 5 + Common.Rnd(3);
				if (isPlatformer) {
					targetDist = 2 + Common.Rnd(2);
				}
				if (MapManager.getClosestEnemy(targetObj) == this && Common.Rnd(100, this) < GameUI.aiPersuePercent) {
					targetAngle = Mathf.Atan2(dirX, dirZ * 0.2f);	
					targetDist = item.aiAttackRange.x-0.5f;
					walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
				}
				if (Common.Rnd(100, this) < GameUI.aiCirclePercent) {
					walkSpeed = defaultWalkSpeed * 1.5f;
					targetAngle += 3;
				}
				if (!targetObj.enemyRight && dirX == -1) {
					targetObj.enemyRight = this;
				}
				else if (!targetObj.enemyLeft && dirX == 1) {
					targetObj.enemyLeft = this;
				}
				else if (!targetObj.enemyRight) {
					targetObj.enemyRight = this;
					dirX = -1;
				}
				else if (!targetObj.enemyLeft) {
					targetObj.enemyLeft = this;
					dirX = 1;
				}
				if (targetObj.enemyLeft == this || targetObj.enemyRight == this) {
					targetAngle = Mathf.Atan2(dirX, dirZ * 0.2f);	
					targetDist = item.aiAttackRange.x-0.5f;
					walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
				}		
			}
			if (control.isGrounded) {
				vel.y = -0.1f;		
			}
			if (stateFrame % 20 == 1) {
				if (targetObj.state == GameObj.S_FALL || targetObj.state == GameObj.S_FLY) {
					targetDist = 8+Common.Rnd(6);
				}
				angle = Common.turnTo(angle, targetAngle, 1);
				if (Common.FrameCount() > aiLockWalkFrame) {
					targetPos = targetObj.pos + new Vector3(Mathf.Sin(angle) * -targetDist, 0, Mathf.Cos(angle) * -targetDist * 0.8f);
				}
			}
			if (doPlatformAI()) {
				return;	
			}
			if (isPlatformer) {
				targetPos.z = pos.z;
			}
			vel.x = vel.z = 0;
			if (pos.x + walkSpeed < targetPos.x) {
				vel.x = walkSpeed;
			}					
			if (pos.x - walkSpeed > targetPos.x) {
				vel.x = -walkSpeed;
			}					
			if (pos.z + walkSpeed < targetPos.z) {
				vel.z = walkSpeed * 1.3f;
			}
			if (pos.z - walkSpeed > targetPos.z) {
				vel.z = -walkSpeed * 1.3f;
			}

			angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);	
			transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);
			
			if (stateFrame % thinkInterval == 1 && control.isGrounded) {
				if (ownerID == Common.getMyPlayerID() || targetID == Common.getMyPlayerID()) {
					if (targetDistZ < 2 && Mathf.Abs(targetObj.pos.y - pos.y) < 2.5f) {
						if (Mathf.Abs(targetObj.pos.x - pos.x) < item.aiAttackRange.x && Mathf.Abs(targetObj.pos.z - pos.z) < item.aiAttackRange.z && Common.Rnd(100, this) < item.aiAttackPercent) {
							snapAngle();
							setState(item.aiAttack);
							sendAction();
							return;
						}
						// distTo is a 3D distance, so height counts toward the shooting range.
						float distTo = Common.getDist3(pos, targetObj.pos);
						// The shot is tried only after the melee option. When the target is
						// outside the melee box, the melee roll is never made and the shot gets
						// its full item.aiShootPercent. Inside the box, a 40% shot after a failed
						// 30% melee roll comes out on 28% of think frames.
						if (distTo > 3 && distTo < 8 && Common.Rnd(100, this) < item.aiShootPercent) {
							snapAngle();	
							setState(item.aiBallAttack);
							sendAction();
							return;
						}
						if (distTo < 4 && Common.Rnd(100, this) < 3) {
							snapAngle();	
							setState(item.aiCreativeAttack);
							sendAction();
							return;	
						}
					}
				}
			}
			return;
		}

		// Boss walker that dodges projectiles; it has no removal range and no flank slots.
		if (state == GameObj.AIBVULCRUX) {
			if (stateFrame == 1) {
				isBlockReady = true;
				grav.y = -.01f;
				// On entry invFrame is capped at 5 frames ahead, so a longer value carried over
				// from another state is cut short.
				if (invFrame > Common.FrameCount() + 5) {
					invFrame = Common.FrameCount() + 5;
				}
			}
			doAnim(walkAnim, Common.getDist3(pos,oldPos)*15);
			if (targetObj == null || targetObj.hp <= 0) {
				doAIFollow();
				return;
			}
			
			if (control.isGrounded) {
				vel.y = 0;		
			}
			
			if (stateFrame % 150 == 1 && targetObj){
				dirX = (pos.x < targetObj.pos.x) ? 1 : -1;
				dirZ = (pos.z < targetObj.pos.z) ? 1 : -1;		
				angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);
				targetAngle = angle + -1 + Common.Rnd(2f, this);
				// Walk speed is the plain scaled speed here, without the 0.8 slowdown of the trash
				// walkers.
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
				targetDist = 4 + Common.Rnd(3);
				// This fixed 0.8 animation speed is set for this call only. The next call's
				// distance-based doAnim passes a new speed.
				doAnim(walkAnim, 0.8f);
				// The direct approach comes on a 30% roll at 1.2 × speed, and circling on 10%.
				if (Common.Rnd(100, this) < 30) {
					targetAngle = Mathf.Atan2(dirX, dirZ * 0.2f);	
					targetDist = item.aiAttackRange.x-0.5f;
					walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio*1.2f;
				}				
				if (Common.Rnd(100, this) < 10) {
					walkSpeed = defaultWalkSpeed * 1.5f;
					targetAngle += 3;
				}
			}
			if (stateFrame % 20 == 1) {
				// Only S_FALL widens the stand-off here. S_FLY does not, unlike in the trash
				// walkers.
				if (targetObj.state == GameObj.S_FALL) {
					targetDist = 5+Common.Rnd(6);
				}
				angle = Common.turnTo(angle, targetAngle, 1);
				if (Common.FrameCount() > aiLockWalkFrame) {
					targetPos = targetObj.pos + new Vector3(Mathf.Sin(angle) * -targetDist, 0, Mathf.Cos(angle) * -targetDist * 0.8f);
				}
			}
			if (doPlatformAI()) {
				return;	
			}
			if (isPlatformer) {
				targetPos.z = pos.z;
			}
			vel.x = vel.z = 0;
			if (pos.x + walkSpeed < targetPos.x) {
				vel.x = walkSpeed;
			}					
			if (pos.x - walkSpeed > targetPos.x) {
				vel.x = -walkSpeed;
			}					
			if (pos.z + walkSpeed < targetPos.z) {
				vel.z = walkSpeed * 1.3f;
			}
			if (pos.z - walkSpeed > targetPos.z) {
				vel.z = -walkSpeed * 1.3f;
			}

			angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);	
			transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);

			if (stateFrame % thinkInterval == 1 && control.isGrounded) {
				if (ownerID == Common.getMyPlayerID() || targetID == Common.getMyPlayerID()) {
					GameObj fireball = MapManager.getClosestFireball(this);
					// Dodge: projects the projectile 3 frames ahead on x. Within 4 units on x and
					// within 2 on y and z, the actor jumps toward the target at 1.2 times walk
					// speed on a 40% roll.
					if (fireball && Mathf.Abs(fireball.pos.x + fireball.vel.x * 3 - pos.x) < 4 && Mathf.Abs(fireball.pos.y - pos.y) < 2 && Mathf.Abs(fireball.pos.z - pos.z) < 2 && Common.Rnd(100, this) < 40) {
						setState(GameObj.AIJUMP);
						if (!isPlatformer) {
							// The dodge jump also moves in depth toward the target's side, at
							// defaultWalkSpeed. Platform stages keep z still.
							vel.z = dirZ * defaultWalkSpeed;
						}
						// Example: defaultWalkSpeed 0.1 and ratio 1 give vel.x 0.12 toward the
						// target, which AIJUMP keeps as its horizontal speed.
						vel.x = dirX * defaultWalkSpeed * 1.2f * GameUI.aiJumpSpeedRatio;
						sendAction();
						return;
					}
					// Lagging more than 6 units behind the camera target on x triggers a
					// somersault.
					if (pos.x < MapManager.targetCamPos.x-6)  {
						setState(GameObj.AI_SOMERSAULT);
						sendAction();
						return;
					}
					// From here on the lane and height gate applies, using targetDistZ as measured
					// at the top of the call.
					if (targetDistZ < 2 && Mathf.Abs(targetObj.pos.y - pos.y) < 2.5f) {
						// Counter-attacks only within two frames of wakeFrame, with
						// item.aiWakePercent chance.
						if (wakeFrame+2 >= Common.FrameCount() && Mathf.Abs(targetObj.pos.x - pos.x) < item.aiAttackRange.x && Mathf.Abs(targetObj.pos.z - pos.z) < 2 && Common.Rnd(100, this) < item.aiWakePercent) {
							// This state sets its choices without calling snapAngle first, unlike
							// the trash walkers.
							setState(item.aiCounterAttack);
							sendAction();
							return;
						}
						// The plain attack comes after the wake counter. When the counter's window
						// also holds, its chance applies only to the frames whose counter roll
						// failed.
						if (Mathf.Abs(targetObj.pos.x - pos.x) < item.aiAttackRange.x && Mathf.Abs(targetObj.pos.z - pos.z) < item.aiAttackRange.z && Common.Rnd(100, this) < item.aiAttackPercent) {
							setState(item.aiAttack);
							sendAction();
							return;
						}			
						// The creative attack reaches as far as 8 on x and fires on 8%.
						if (Mathf.Abs(targetObj.pos.x - pos.x) < 8 && Mathf.Abs(targetObj.pos.z - pos.z) < 2 && Common.Rnd(100, this) < 8) {
							setState(item.aiCreativeAttack);
							sendAction();
							return;
						}
						if (item.hasSuper && Mathf.Abs(targetObj.pos.x - pos.x) < 7 && Mathf.Abs(targetObj.pos.z - pos.z) < 1 && Common.Rnd(100, this) < 5) {
							// invFrame is set 30 frames ahead before the super starts.
							invFrame = Common.FrameCount() + 30;
							setState(GameObj.S_SUPER);
							sendAction();
							return;
						}	
						// Far targets draw jumps: beyond 6 on x a double jump at 0.16 along dirX,
						// or between 6 and 12 a single jump at 0.13.
						if (Mathf.Abs(targetObj.pos.x - pos.x) > 6 && Mathf.Abs(targetObj.pos.z - pos.z) < 4 && Common.Rnd(100, this) < 7) {
							setState(GameObj.AIDOUBLEJUMP);	
							// AIDOUBLEJUMP's entry does not set vel.x, so this 0.16 carries
							// through the whole double jump.
							vel.x = dirX * 0.16f;
							sendAction();
							return;
						}
						// Tried only when the double-jump option did not fire. With both windows
						// met this jump comes out on about 0.93 × 9% ≈ 8.4%, and with z between 4
						// and 5, where the double jump never rolls, on the full 9%.
						if (Mathf.Abs(targetObj.pos.x - pos.x) > 6 && Mathf.Abs(targetObj.pos.x - pos.x) < 12 && Mathf.Abs(targetObj.pos.z - pos.z) < 5 && Common.Rnd(100, this) < 9) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * 0.1f;
							}
							vel.x = dirX * 0.13f * GameUI.aiJumpSpeedRatio;
							sendAction();
							return;
						}
					}
				}
			}			
		}		

		// Same layout as AIBVULCRUX, with creative attacks at 30% and rarer jumps.
		if (state == GameObj.AI_BROCK) {
			if (stateFrame == 1) {
				isBlockReady = true;
				grav.y = -.01f;
			}
			doAnim(walkAnim, Common.getDist3(pos,oldPos)*15);
			if (targetObj == null || targetObj.hp <= 0) {
				doAIFollow();
				return;
			}
			
			if (control.isGrounded) {
				vel.y = 0;		
			}
			
			if (stateFrame % 150 == 1 && targetObj){
				dirX = (pos.x < targetObj.pos.x) ? 1 : -1;
				dirZ = (pos.z < targetObj.pos.z) ? 1 : -1;		
				angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);
				targetAngle = angle + -1 + Common.Rnd(2f, this);
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
				// The free stand-off is 4 plus Common.Rnd(4), with a 40% direct approach and 15%
				// circling.
				targetDist = 4 + Common.Rnd(4);
				doAnim(walkAnim, 0.8f);
				if (Common.Rnd(100, this) < 40) {
					targetAngle = Mathf.Atan2(dirX, dirZ * 0.2f);	
					targetDist = item.aiAttackRange.x-0.5f;
					walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio*1.2f;
				}				
				if (Common.Rnd(100, this) < 15) {
					walkSpeed = defaultWalkSpeed * 1.5f;
					targetAngle += 3;
				}
			}
			if (stateFrame % 20 == 1) {
				if (targetObj.state == GameObj.S_FALL) {
					targetDist = 5+Common.Rnd(6);
				}
				angle = Common.turnTo(angle, targetAngle, 1);
				if (Common.FrameCount() > aiLockWalkFrame) {
					targetPos = targetObj.pos + new Vector3(Mathf.Sin(angle) * -targetDist, 0, Mathf.Cos(angle) * -targetDist * 0.8f);
				}
			}
			if (doPlatformAI()) {
				return;	
			}
			if (isPlatformer) {
				targetPos.z = pos.z;
			}
			vel.x = vel.z = 0;
			if (pos.x + walkSpeed < targetPos.x) {
				vel.x = walkSpeed;
			}					
			if (pos.x - walkSpeed > targetPos.x) {
				vel.x = -walkSpeed;
			}					
			if (pos.z + walkSpeed < targetPos.z) {
				vel.z = walkSpeed * 1.3f;
			}
			if (pos.z - walkSpeed > targetPos.z) {
				vel.z = -walkSpeed * 1.3f;
			}
			// Once within one step of the point on both axes, speed returns to normal, which ends
			// any 1.2 × or 1.5 × speed-up from the replan.
			if (Mathf.Abs(pos.x - targetPos.x) < walkSpeed && Mathf.Abs(pos.z - targetPos.z) < walkSpeed) {
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
			}   

			angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);	
			transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);

			if (stateFrame % thinkInterval == 1 && control.isGrounded) {
				if (ownerID == Common.getMyPlayerID() || targetID == Common.getMyPlayerID()) {
					GameObj fireball = MapManager.getClosestFireball(this);
					if (fireball && Mathf.Abs(fireball.pos.x + fireball.vel.x * 3 - pos.x) < 4 && Mathf.Abs(fireball.pos.y - pos.y) < 2 && Mathf.Abs(fireball.pos.z - pos.z) < 2 && Common.Rnd(100, this) < 40) {
						setState(GameObj.AIJUMP);
						if (!isPlatformer) {
							vel.z = dirZ * defaultWalkSpeed;
						}
						vel.x = dirX * defaultWalkSpeed * 1.2f * GameUI.aiJumpSpeedRatio;
						sendAction();
						return;
					}
					if (pos.x < MapManager.targetCamPos.x-6)  {
						setState(GameObj.AI_SOMERSAULT);
						sendAction();
						return;
					}
					if (targetDistZ < 2 && Mathf.Abs(targetObj.pos.y - pos.y) < 2.5f) {
						// The wake counter here uses a fixed 2.5 units on x instead of
						// aiAttackRange.x.
						if (wakeFrame+2 >= Common.FrameCount() && Mathf.Abs(targetObj.pos.x - pos.x) < 2.5f && Mathf.Abs(targetObj.pos.z - pos.z) < 2 && Common.Rnd(100, this) < item.aiWakePercent) {
							snapAngle();
							setState(item.aiCounterAttack);
							sendAction();
							return;
						}
						// In this state snapAngle comes before each melee choice but not before
						// the jump.
						if (Mathf.Abs(targetObj.pos.x - pos.x) < item.aiAttackRange.x && Mathf.Abs(targetObj.pos.z - pos.z) < item.aiAttackRange.z && Common.Rnd(100, this) < item.aiAttackPercent) {
							snapAngle();
							setState(item.aiAttack);
							sendAction();
							return;
						}			
						if (Mathf.Abs(targetObj.pos.x - pos.x) < 8 && Mathf.Abs(targetObj.pos.z - pos.z) < 2 && Common.Rnd(100, this) < 30) {
							snapAngle();
							setState(item.aiCreativeAttack);
							sendAction();
							return;
						}
						// The mid-range jump fires on only 4%, and only after every other option
						// failed.
						if (Mathf.Abs(targetObj.pos.x - pos.x) > 6 && Mathf.Abs(targetObj.pos.x - pos.x) < 12 && Mathf.Abs(targetObj.pos.z - pos.z) < 5 && Common.Rnd(100, this) < 4) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * 0.1f;
							}
							vel.x = dirX * 0.13f * GameUI.aiJumpSpeedRatio;
							sendAction();
							return;
						}
					}
				}
			}			
		}

		// Boss walker with two projectile dodges, an anti-air and frequent shots.
		if (state == GameObj.AI_BERFA) {
			if (stateFrame == 1) {
				isBlockReady = true;
				grav.y = -.01f;
			}
			doAnim(walkAnim, Common.getDist3(pos,oldPos)*15);
			if (targetObj == null || targetObj.hp <= 0) {
				doAIFollow();
				return;
			}
			
			if (control.isGrounded) {
				vel.y = 0;		
			}
			
			if (stateFrame % 150 == 1 && targetObj){
				dirX = (pos.x < targetObj.pos.x) ? 1 : -1;
				dirZ = (pos.z < targetObj.pos.z) ? 1 : -1;		
				angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);
				targetAngle = angle + -1 + Common.Rnd(2f, this);
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
				// The free stand-off is 3 plus Common.Rnd(5) units.
				targetDist = 3 + Common.Rnd(5);
				doAnim(walkAnim, 0.8f);
				if (Common.Rnd(100, this) < 40) {
					targetAngle = Mathf.Atan2(dirX, dirZ * 0.3f);	
					targetDist = item.aiAttackRange.x-0.5f;
					walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio*1.2f;
				}				
				if (Common.Rnd(100, this) < 15) {
					walkSpeed = defaultWalkSpeed * 1.5f;
					targetAngle += 3;
				}
			}
			if (stateFrame % 20 == 1) {
				if (targetObj.state == GameObj.S_FALL) {
					targetDist = 5+Common.Rnd(6);
				}
				angle = Common.turnTo(angle, targetAngle, 1);
				if (Common.FrameCount() > aiLockWalkFrame) {
					targetPos = targetObj.pos + new Vector3(Mathf.Sin(angle) * -targetDist, 0, Mathf.Cos(angle) * -targetDist * 0.8f);
				}
			}
			if (doPlatformAI()) {
				return;	
			}
			if (isPlatformer) {
				targetPos.z = pos.z;
			}
			vel.x = vel.z = 0;
			if (pos.x + walkSpeed < targetPos.x) {
				vel.x = walkSpeed;
			}					
			if (pos.x - walkSpeed > targetPos.x) {
				vel.x = -walkSpeed;
			}					
			if (pos.z + walkSpeed < targetPos.z) {
				vel.z = walkSpeed * 1.3f;
			}
			if (pos.z - walkSpeed > targetPos.z) {
				vel.z = -walkSpeed * 1.3f;
			}
			if (Mathf.Abs(pos.x - targetPos.x) < walkSpeed && Mathf.Abs(pos.z - targetPos.z) < walkSpeed) {
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
			}   

			angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);	
			transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);

			if (stateFrame % thinkInterval == 1 && control.isGrounded) {
				if (ownerID == Common.getMyPlayerID() || targetID == Common.getMyPlayerID()) {
					GameObj fireball = MapManager.getClosestFireball(this);
					// Two dodges, in order. First a 40% jump toward the target when the projectile
					// will be within 4 units. If that roll fails, an 80% jump straight up (vel.x
					// 0) within 3 units.
					if (fireball && Mathf.Abs(fireball.pos.x + fireball.vel.x * 3 - pos.x) < 4 && Mathf.Abs(fireball.pos.y - pos.y) < 2 && Mathf.Abs(fireball.pos.z - pos.z) < 2 && Common.Rnd(100, this) < 40) {
						setState(GameObj.AIJUMP);
						if (!isPlatformer) {
							vel.z = dirZ * defaultWalkSpeed;
						}
						vel.x = dirX * defaultWalkSpeed * 1.2f * GameUI.aiJumpSpeedRatio;
						sendAction();
						return;
					}
					// When both dodge windows apply, the actor jumps on 0.4 + 0.6 × 0.8 = 88% of
					// think frames.
					if (fireball && Mathf.Abs(fireball.pos.x + fireball.vel.x * 3 - pos.x) < 3 && Mathf.Abs(fireball.pos.y - pos.y) < 2 && Mathf.Abs(fireball.pos.z - pos.z) < 2 && Common.Rnd(100, this) < 80) {
						setState(GameObj.AIJUMP);
						// Only vel.x is cleared here; vel.z is not touched.
						vel.x = 0;
						sendAction();
						return;
					}
					// Anti-air fires when the target is within 4 on x and its height is within 2
					// of a point 3 units above this actor's feet.
					if (Mathf.Abs(targetObj.pos.x - pos.x) < 4 && Mathf.Abs(targetObj.pos.z - pos.z) < 2 && Mathf.Abs(targetObj.pos.y - (pos.y + 3)) < 2 && Common.Rnd(100, this) < 25) {
						setState(item.aiAntiAir);
						sendAction();
						return;
					}
					// The options inside this gate are tried in order: wake counter, attack,
					// creative attack, shot, jump and super. Each is tried only when all before it
					// failed.
					if (targetDistZ < 2 && Mathf.Abs(targetObj.pos.y - pos.y) < 2.5f) {
						if (wakeFrame+2 >= Common.FrameCount() && Mathf.Abs(targetObj.pos.x - pos.x) < 2.5f && Mathf.Abs(targetObj.pos.z - pos.z) < 2 && Common.Rnd(100, this) < item.aiWakePercent) {
							snapAngle();
							setState(item.aiCounterAttack);
							sendAction();
							return;
						}
						if (Mathf.Abs(targetObj.pos.x - pos.x) < item.aiAttackRange.x && Mathf.Abs(targetObj.pos.z - pos.z) < item.aiAttackRange.z && Common.Rnd(100, this) < item.aiAttackPercent) {
							setState(item.aiAttack);
							sendAction();
							return;
						}			
						if (Mathf.Abs(targetObj.pos.x - pos.x) < 5 && Mathf.Abs(targetObj.pos.z - pos.z) < 2 && Common.Rnd(100, this) < 12) {
							setState(item.aiCreativeAttack);
							sendAction();
							return;
						}
						// Shoots at 45% between 4 and 10 units, which is checked before the jump
						// and super options.
						if (Mathf.Abs(targetObj.pos.x - pos.x) > 4 && Mathf.Abs(targetObj.pos.x - pos.x) < 10 && Mathf.Abs(targetObj.pos.z - pos.z) < 3 && Common.Rnd(100, this) < 45) {
							setState(item.aiBallAttack);
							sendAction();
							return;
						}
						// Uses the same 4 to 10 range as the shot but a wider z window of 5. Where
						// both windows hold, the shot's 45% comes first, so this jump fires on
						// about 0.55 × 7% ≈ 3.9%. With z between 3 and 5 the shot never rolls and
						// the jump gets its full 7%.
						if (Mathf.Abs(targetObj.pos.x - pos.x) > 4 && Mathf.Abs(targetObj.pos.x - pos.x) < 10 && Mathf.Abs(targetObj.pos.z - pos.z) < 5 && Common.Rnd(100, this) < 7) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * 1.2f * GameUI.aiJumpSpeedRatio;
							sendAction();
							return;
						}
						// The super needs item.hasSuper, a close lane under 1 and a 4% roll, and
						// comes last in the list.
						if (item.hasSuper && Mathf.Abs(targetObj.pos.x - pos.x) < 5 && Mathf.Abs(targetObj.pos.z - pos.z) < 1 && Common.Rnd(100, this) < 4) {
							setState(GameObj.S_SUPER);
							sendAction();
							return;
						}	
					}
				}
			}			
		}

		// Boss walker that also rolls and hops at mid range.
		if (state == GameObj.AI_MACABRE) {
			if (stateFrame == 1) {
				isBlockReady = true;
				grav.y = -.01f;
				// The starting dirX comes from the current angle: sin(angle) > 0 means facing +x.
				dirX = (Mathf.Sin(angle) > 0) ? 1 : -1;
			}
			doAnim(walkAnim, Common.getDist3(pos,oldPos)*15);
			if (targetObj == null || targetObj.hp <= 0) {
				doAIFollow();
				return;
			}
			
			if (control.isGrounded) {
				vel.y = 0;		
			}
			
			if (stateFrame % 150 == 1 && targetObj){
				dirX = (pos.x < targetObj.pos.x) ? 1 : -1;
				dirZ = (pos.z < targetObj.pos.z) ? 1 : -1;		
				angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);
				targetAngle = angle + -1 + Common.Rnd(2f, this);
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
				// The free stand-off is 5 plus Common.Rnd(6), wider than for most bosses.
				targetDist = 5 + Common.Rnd(6);
				doAnim(walkAnim, 0.8f);
				if (Common.Rnd(100, this) < 30) {
					targetAngle = Mathf.Atan2(dirX, dirZ * 0.3f);	
					targetDist = item.aiAttackRange.x-0.5f;
					walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio*1.2f;
				}				
				if (Common.Rnd(100, this) < 15) {
					walkSpeed = defaultWalkSpeed * 1.5f;
					targetAngle += 3;
				}
			}
			// The stand-off point is refreshed every 10 frames and ignores aiLockWalkFrame.
			if (stateFrame % 10 == 1) {
				if (targetObj.state == GameObj.S_FALL) {
					targetDist = 5+Common.Rnd(6);
				}
				angle = Common.turnTo(angle, targetAngle, 1);
				targetPos = targetObj.pos + new Vector3(Mathf.Sin(angle) * -targetDist, 0, Mathf.Cos(angle) * -targetDist * 0.8f);
			}
			if (doPlatformAI()) {
				return;	
			}
			if (isPlatformer) {
				targetPos.z = pos.z;
			}
			vel.x = vel.z = 0;
			if (pos.x + walkSpeed < targetPos.x) {
				vel.x = walkSpeed;
			}					
			if (pos.x - walkSpeed > targetPos.x) {
				vel.x = -walkSpeed;
			}					
			if (pos.z + walkSpeed < targetPos.z) {
				vel.z = walkSpeed * 1.3f;
			}
			if (pos.z - walkSpeed > targetPos.z) {
				vel.z = -walkSpeed * 1.3f;
			}
			if (Mathf.Abs(pos.x - targetPos.x) < walkSpeed && Mathf.Abs(pos.z - targetPos.z) < walkSpeed) {
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
			}   

			angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);	
			transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);

			if (stateFrame % thinkInterval == 1 && control.isGrounded) {
				if (ownerID == Common.getMyPlayerID() || targetID == Common.getMyPlayerID()) {
					GameObj fireball = MapManager.getClosestFireball(this);
					// The dodge jump fires on 50% here, above AIBVULCRUX's 40%.
					if (fireball && Mathf.Abs(fireball.pos.x + fireball.vel.x * 3 - pos.x) < 4 && Mathf.Abs(fireball.pos.y - pos.y) < 2 && Mathf.Abs(fireball.pos.z - pos.z) < 2 && Common.Rnd(100, this) < 50) {
						setState(GameObj.AIJUMP);
						if (!isPlatformer) {
							vel.z = dirZ * defaultWalkSpeed;
						}
						vel.x = dirX * defaultWalkSpeed * 1.2f * GameUI.aiJumpSpeedRatio;
						sendAction();
						return;
					}
					// Anti-air fires on 20% when the target is 1 to 5 units above this actor's
					// feet.
					if (Mathf.Abs(targetObj.pos.x - pos.x) < 4 && Mathf.Abs(targetObj.pos.z - pos.z) < 2 && Mathf.Abs(targetObj.pos.y - (pos.y + 3)) < 2 && Common.Rnd(100, this) < 20) {
						setState(item.aiAntiAir);
						sendAction();
						return;
					}
					if (targetDistZ < 2 && Mathf.Abs(targetObj.pos.y - pos.y) < 2.5f) {
						if (wakeFrame+2 >= Common.FrameCount() && Mathf.Abs(targetObj.pos.x - pos.x) < 2.5f && Mathf.Abs(targetObj.pos.z - pos.z) < 2 && Common.Rnd(100, this) < item.aiWakePercent) {
							snapAngle();
							setState(item.aiCounterAttack);
							sendAction();
							return;
						}
						if (Mathf.Abs(targetObj.pos.x - pos.x) < item.aiAttackRange.x && Mathf.Abs(targetObj.pos.z - pos.z) < item.aiAttackRange.z && Common.Rnd(100, this) < item.aiAttackPercent) {
							setState(item.aiAttack);
							sendAction();
							return;
						}			
						// The shot fires on 7% between 4 and 8 on x.
						if (Mathf.Abs(targetObj.pos.x - pos.x) > 4 && Mathf.Abs(targetObj.pos.x - pos.x) < 8 && Mathf.Abs(targetObj.pos.z - pos.z) < 4 && Common.Rnd(100, this) < 7) {
							setState(item.aiBallAttack);
							sendAction();
							return;
						}
						if (Mathf.Abs(targetObj.pos.x - pos.x) > 3 && Mathf.Abs(targetObj.pos.x - pos.x) < 5 && Mathf.Abs(targetObj.pos.z - pos.z) < 2 && Common.Rnd(100, this) < 5) {
							setState(item.aiCreativeAttack);
							sendAction();
							return;
						}
						// Short hop at 0.09 on x and 0.05 on z for targets 3 to 6 units away.
						if (Mathf.Abs(targetObj.pos.x - pos.x) > 3 && Mathf.Abs(targetObj.pos.x - pos.x) < 6 && Mathf.Abs(targetObj.pos.z - pos.z) < 5 && Common.Rnd(100, this) < 9) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * 0.05f;
							}
							vel.x = dirX * 0.09f * GameUI.aiJumpSpeedRatio;
							sendAction();
							return;
						}
						// The roll fires on 13% anywhere within 10 on x, and only after all hop
						// rolls failed.
						if (Mathf.Abs(targetObj.pos.x - pos.x) < 10 && Mathf.Abs(targetObj.pos.z - pos.z) < 4 && Common.Rnd(100, this) < 13) {
							setState(GameObj.AIROLL);
							sendAction();
							return;
						}
						// The super comes last, on 4%, within 5 on x and 1 on z.
						if (item.hasSuper && Mathf.Abs(targetObj.pos.x - pos.x) < 5 && Mathf.Abs(targetObj.pos.z - pos.z) < 1 && Common.Rnd(100, this) < 4) {
							setState(GameObj.S_SUPER);
							sendAction();
							return;
						}						
					}
				}
			}			
		}	
		
		// Waits hidden, facing 210°, with objLink[0] switched off on every frame of the wait.
		if (state == GameObj.AI_EAGLEWAIT) {
			// invFrame is renewed 10 frames ahead on every waiting frame.
			invFrame = Common.FrameCount()+10;
			transform.eulerAngles = new Vector3(0,210,0);
			// With nothing linked there is no rider intro, so the actor goes straight to AI_EAGLE.
			if (objLink.Length == 0) {
				setState(GameObj.AI_EAGLE);
				return;	
			}
			isIdle = true;
			// objLink[0] is switched off on every frame of the wait. AI_EAGLEINTRO turns it back
			// on at its frame 100.
			objLink[0].SetActive(false);
			MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
			// Renderers are hidden on every waiting frame, so anything that shows them in between
			// is undone on the next call.
			for (int i=0; i<renderers.Length; i++) {
				renderers[i].enabled = false;
			}
		}

		// The intro reads objLink[0] without a length check, so it needs a linked object that
		// carries a GameObj.
		if (state == GameObj.AI_EAGLEINTRO) {
			invFrame = Common.FrameCount()+10;
			transform.eulerAngles = new Vector3(0,210,0);
			// The linked object's GameObj is fetched again on every frame of the intro.
			GameObj objEagle = objLink[0].GetComponent<GameObj>();
			// Frame 100 shows the actor and puts the linked object back at its spawn height.
			if (stateFrame == 100) {
				isIdle = false;
				// Its pos.y is reset to spawnPos.y here, before the descent below starts.
				objEagle.pos.y = objEagle.spawnPos.y;
				objEagle.gameObject.SetActive(true);
				MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
				for (int i=0; i<renderers.Length; i++) {
					renderers[i].enabled = true;
				}
			}
			if (stateFrame == 100) {
				// The intro sound plays once, on the frame the actor appears.
				Common.PlayForcedSound("chareagleintro");	
			}
			// Frames 101 to 479 lower the linked object 0.025 per frame, 379 × 0.025 ≈ 9.5 units
			// in all, with the actor pinned to its y and z.
			if (stateFrame > 100 && stateFrame < 480) {
				// Example: from a spawn height of 20 the linked object reaches about 10.5 by frame
				// 479. Between frames 480 and 500 both hold still.
				objEagle.pos.y -= 0.025f;
				pos.y = objEagle.pos.y;
				pos.z = objEagle.pos.z;
			}
			// After frame 500 the actor returns to spawnPos and switches to platform movement
			// before taking defaultState.
			if (stateFrame > 500) {
				// pos jumps back to spawnPos at once, whatever height the descent reached.
				pos = spawnPos;
				isPlatformer = true;
				if (isBoss) {
					GameUI.setBoss(this, nickName);
				}
				// When defaultState's block lies further down this method, that block also runs in
				// this same call.
				setState(defaultState);
			}
			// Transforms are written from pos on every intro frame, so the actor and the linked
			// object follow their pos fields even on frames where neither moves.
			transform.position = pos;
			objEagle.transform.position = objEagle.pos;
		}
		
		// Boss walker with counter, anti-air, shots, rolls and jumps.
		if (state == GameObj.AI_EAGLE) {
			if (stateFrame == 1) {		
				// objLink's length is checked here, unlike in AI_EAGLEINTRO.
				if (objLink.Length > 0) {
					GameObj objEagle = objLink[0].GetComponent<GameObj>();
					// On entry the linked object is put 10 units below its spawn height; the later
					// boss states repeat this.
					objEagle.pos.y = objEagle.spawnPos.y - 10;
				}
				isBlockReady = true;
				grav.y = -.01f;
				// Renderers are turned back on, undoing the hiding done by AI_EAGLEWAIT.
				MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
				for (int i=0; i<renderers.Length; i++) {
					renderers[i].enabled = true;
				}					
			}
			doAnim(walkAnim, Common.getDist3(pos,oldPos)*15);
			if (targetObj == null || targetObj.hp <= 0) {
				doAIFollow();
				return;
			}
			
			if (control.isGrounded) {
				vel.y = 0;		
			}
			
			if (stateFrame % 150 == 1 && targetObj){
				dirX = (pos.x < targetObj.pos.x) ? 1 : -1;
				dirZ = (pos.z < targetObj.pos.z) ? 1 : -1;		
				angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);
				targetAngle = angle + -1 + Common.Rnd(2f, this);
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
				// The free stand-off is 2 plus Common.Rnd(7), from very close out to 9 units.
				targetDist = 2 + Common.Rnd(7);
				doAnim(walkAnim, 0.8f);
				if (Common.Rnd(100, this) < 30) {
					targetAngle = Mathf.Atan2(dirX, dirZ * 0.3f);	
					targetDist = item.aiAttackRange.x-0.5f;
					walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio*1.2f;
				}				
				if (Common.Rnd(100, this) < 15) {
					walkSpeed = defaultWalkSpeed * 1.5f;
					targetAngle += 3;
				}
			}
			if (stateFrame % 20 == 1) {
				if (targetObj.state == GameObj.S_FALL) {
					targetDist = 5+Common.Rnd(6);
				}
				angle = Common.turnTo(angle, targetAngle, 1);
				// Refreshed every 20 frames without the aiLockWalkFrame gate.
				targetPos = targetObj.pos + new Vector3(Mathf.Sin(angle) * -targetDist, 0, Mathf.Cos(angle) * -targetDist * 0.8f);
			}
			if (doPlatformAI()) {
				return;	
			}
			if (isPlatformer) {
				targetPos.z = pos.z;
			}
			vel.x = vel.z = 0;
			if (pos.x + walkSpeed < targetPos.x) {
				vel.x = walkSpeed;
			}					
			if (pos.x - walkSpeed > targetPos.x) {
				vel.x = -walkSpeed;
			}					
			if (pos.z + walkSpeed < targetPos.z) {
				vel.z = walkSpeed * 1.3f;
			}
			if (pos.z - walkSpeed > targetPos.z) {
				vel.z = -walkSpeed * 1.3f;
			}
			if (Mathf.Abs(pos.x - targetPos.x) < walkSpeed && Mathf.Abs(pos.z - targetPos.z) < walkSpeed) {
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
			}   
			
			angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);	
			transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);
			
			if (stateFrame % thinkInterval == 1 && control.isGrounded) {
				if (ownerID == Common.getMyPlayerID() || targetID == Common.getMyPlayerID()) {
					GameObj fireball = MapManager.getClosestFireball(this);
					if (fireball && Mathf.Abs(fireball.pos.x + fireball.vel.x * 3 - pos.x) < 4 && Mathf.Abs(fireball.pos.y - pos.y) < 2 && Mathf.Abs(fireball.pos.z - pos.z) < 2 && Common.Rnd(100, this) < 50) {
						setState(GameObj.AIJUMP);
						if (!isPlatformer) {
							vel.z = dirZ * defaultWalkSpeed;
						}
						vel.x = dirX * defaultWalkSpeed * 1.2f * GameUI.aiJumpSpeedRatio;
						sendAction();
						return;
					}
					// The wake counter is checked before the lane and height gate, and needs the
					// target within 2 of a point 1 unit above this actor.
					if (wakeFrame+2 >= Common.FrameCount() && Mathf.Abs(targetObj.pos.x - pos.x) < 2.5f && Mathf.Abs(targetObj.pos.y - (pos.y + 1)) < 2 && Mathf.Abs(targetObj.pos.z - pos.z) < 2 && Common.Rnd(100, this) < item.aiWakePercent) {
						setState(item.aiCounterAttack);
						sendAction();
						return;
					}					
					// Anti-air fires on 25% for a target 1 to 5 units above this actor's feet.
					if (Mathf.Abs(targetObj.pos.x - pos.x) < 4 && Mathf.Abs(targetObj.pos.z - pos.z) < 2 && Mathf.Abs(targetObj.pos.y - (pos.y + 3)) < 2 && Common.Rnd(100, this) < 25) {
						setState(item.aiAntiAir);
						sendAction();
						return;
					}
					if (targetDistZ < 2 && Mathf.Abs(targetObj.pos.y - pos.y) < 2.5f) {
						if (Mathf.Abs(targetObj.pos.x - pos.x) < item.aiAttackRange.x && Mathf.Abs(targetObj.pos.z - pos.z) < item.aiAttackRange.z && Common.Rnd(100, this) < item.aiAttackPercent) {
							setState(item.aiAttack);
							sendAction();
							return;
						}			
						if (Mathf.Abs(targetObj.pos.x - pos.x) < 6 && Mathf.Abs(targetObj.pos.z - pos.z) < 2 && Common.Rnd(100, this) < 15) {
							setState(item.aiCreativeAttack);
							sendAction();
							return;
						}
						// The shot fires on 30% between 4 and 11 on x, after failed attack and
						// creative rolls.
						if (Mathf.Abs(targetObj.pos.x - pos.x) > 4 && Mathf.Abs(targetObj.pos.x - pos.x) < 11 && Mathf.Abs(targetObj.pos.z - pos.z) < 4 && Common.Rnd(100, this) < 30) {
							setState(item.aiBallAttack);
							sendAction();
							return;
						}
						// The roll fires on 15% within 10 on x and 4 on z.
						if (Mathf.Abs(targetObj.pos.x - pos.x) < 10 && Mathf.Abs(targetObj.pos.z - pos.z) < 4 && Common.Rnd(100, this) < 15) {
							setState(GameObj.AIROLL);
							sendAction();
							return;
						}
						if (Mathf.Abs(targetObj.pos.x - pos.x) > 4 && Mathf.Abs(targetObj.pos.x - pos.x) < 10 && Mathf.Abs(targetObj.pos.z - pos.z) < 5 && Common.Rnd(100, this) < 8) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * 0.1f;
							}
							vel.x = dirX * 0.13f * GameUI.aiJumpSpeedRatio;
							sendAction();
							return;
						}
						if (item.hasSuper && Mathf.Abs(targetObj.pos.x - pos.x) < 5 && Mathf.Abs(targetObj.pos.z - pos.z) < 1 && Common.Rnd(100, this) < 4) {
							setState(GameObj.S_SUPER);
							sendAction();
							return;
						}						
					}
				}
			}			
		}			

		// Mid-boss shooter that dodges incoming projectiles by jumping or countering them.
		if (state == GameObj.AI_MIDSHOOTER) {
			if (stateFrame == 1) {
				// defaultState is set to this state, so any attack or jump that later returns to
				// defaultState resumes this AI rather than the one the actor spawned with.
				defaultState = state;
				isBlockReady = true;
				grav.y = -.01f;
				MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
				for (int i=0; i<renderers.Length; i++) {
					renderers[i].enabled = true;
				}					
			}
			doAnim(walkAnim, Common.getDist3(pos,oldPos)*15);
			if (targetObj == null || targetObj.hp <= 0) {
				doAIFollow();
				return;
			}
			
			if (control.isGrounded) {
				vel.y = 0;		
			}
			
			if (stateFrame % 150 == 1 && targetObj){
				dirX = (pos.x < targetObj.pos.x) ? 1 : -1;
				dirZ = (pos.z < targetObj.pos.z) ? 1 : -1;		
				angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);
				targetAngle = angle + -1 + Common.Rnd(2f, this);
				// The factor of 1 leaves walk speed at the plain scaled value.
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio*1;
				targetDist = 4 + Common.Rnd(4);
				// Pursuit uses GameUI.aiPersuePercent without the closest-enemy test of the trash
				// walkers, at 1.5 × speed.
				if (Common.Rnd(100, this) < GameUI.aiPersuePercent) {
					targetAngle = Mathf.Atan2(dirX, dirZ * 0.3f);	
					targetDist = item.aiAttackRange.x-0.5f;
					walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio*1.5f;
				}
				if (Common.Rnd(100, this) < GameUI.aiCirclePercent) {
					walkSpeed = defaultWalkSpeed * 1.5f;
					targetAngle += 3;
				}
			}
			if (stateFrame % 20 == 1) {
				if (targetObj.state == GameObj.S_FALL) {
					targetDist = 5+Common.Rnd(6);
				}
				angle = Common.turnTo(angle, targetAngle, 1);
				if (Common.FrameCount() > aiLockWalkFrame) {
					targetPos = targetObj.pos + new Vector3(Mathf.Sin(angle) * -targetDist, 0, Mathf.Cos(angle) * -targetDist * 0.8f);
				}
			}
			if (doPlatformAI()) {
				return;	
			}
			if (isPlatformer) {
				targetPos.z = pos.z;
			}
			vel.x = vel.z = 0;
			if (pos.x + walkSpeed < targetPos.x) {
				vel.x = walkSpeed;
			}					
			if (pos.x - walkSpeed > targetPos.x) {
				vel.x = -walkSpeed;
			}					
			if (pos.z + walkSpeed < targetPos.z) {
				vel.z = walkSpeed * 1.3f;
			}
			if (pos.z - walkSpeed > targetPos.z) {
				vel.z = -walkSpeed * 1.3f;
			}
			if (Mathf.Abs(pos.x - targetPos.x) < walkSpeed && Mathf.Abs(pos.z - targetPos.z) < walkSpeed) {
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
			}   
			
			angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);	
			transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);
			
			if (stateFrame % thinkInterval == 1 && control.isGrounded) {
				if (ownerID == Common.getMyPlayerID() || targetID == Common.getMyPlayerID()) {
					GameObj fireball = MapManager.getClosestFireball(this);
					float dist = Common.getDist(targetObj.pos.x - pos.x, targetObj.pos.z - pos.z);
					float distY = Mathf.Abs(targetObj.pos.y - pos.y);
					// Incoming projectile test: more than 2.5 away 2 frames from now but within 5
					// at 5 frames from now, so it is closing in but not yet on top. On that, the
					// actor jumps on a 60% roll, otherwise uses aiAntiBall.
					if (fireball && Common.getDist3(fireball.pos + fireball.vel * 2 - pos) > 2.5f && Common.getDist3(fireball.pos + fireball.vel * 5 - pos) < 5f && Mathf.Abs(fireball.pos.y - pos.y) < 2 && Common.Rnd(100, this) < 40) {
						// Of all think frames with a closing projectile, 0.4 × 0.6 = 24% become
						// jumps and 0.4 × 0.4 = 16% become aiAntiBall.
						if (Common.Rnd(100, this) < 60) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * 1.2f * GameUI.aiJumpSpeedRatio;
						}
						else {
							setState(item.aiAntiBall);
						}
						sendAction();
						return;
					}
					// stateFrame == 1 can only hold on the first frame of this state. This counter
					// therefore fires, if at all, on entering or re-entering the state, never
					// while walking.
					if (stateFrame == 1 && dist < 2.3f && Mathf.Abs(targetObj.pos.y - (pos.y + 1)) < 2 && Common.Rnd(100, this) < 15) {
						setState(item.aiCounterAttack);
						sendAction();
						return;
					}
					// Anti-air: aiAntiAir on a 70% roll, otherwise a plain jump.
					if (dist < 4 && Mathf.Abs(targetObj.pos.y - (pos.y + 3)) < 2 && Common.Rnd(100, this) < 15) {
						if (Common.Rnd(100, this) < 70) {
							setState(item.aiAntiAir);
						}
						else {
							setState(GameObj.AIJUMP);	
						}
						sendAction();
						return;
					}
					if (targetDistZ < 2 && distY < 2.5f) {
						// dist here is the ground-plane distance, compared with aiAttackRange.x
						// only.
						if (dist < item.aiAttackRange.x && Common.Rnd(100, this) < item.aiAttackPercent) {
							// attackState is set first, then replaced by S_LOWATTACK when the
							// target is lower or on a 40% roll.
							setState(attackState);
							if (targetObj.pos.y < pos.y || Common.Rnd(100, this) < 40) {
								setState(GameObj.S_LOWATTACK);
							}
							sendAction();
							return;
						}			
						// The shot fires on 8% between 4 and 7 units.
						if (dist > 4 && dist < 7 && Common.Rnd(100, this) < 8) {
							setState(item.aiBallAttack);
							sendAction();
							return;
						}
						if (dist < 4 && Common.Rnd(100, this) < 3) {
							setState(item.aiCreativeAttack);
							sendAction();
							return;
						}
					}
				}
			}			
		}	

		// First of two alternating phases: AI_RAVEN and the state one above it. Each has a 10%
		// chance per decision to switch to the other.
		if (state == GameObj.AI_RAVEN) {
			if (stateFrame == 1) {
				// defaultState is set to this phase on every entry, so an action that returns to
				// defaultState resumes the phase entered last.
				defaultState = state;
				if (objLink.Length > 0) {
					GameObj objWings = objLink[0].GetComponent<GameObj>();
					objWings.pos.y = objWings.spawnPos.y - 10;
				}
				isBlockReady = true;
				grav.y = -.01f;
				MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
				for (int i=0; i<renderers.Length; i++) {
					renderers[i].enabled = true;
				}					
			}
			doAnim(walkAnim, Common.getDist3(pos,oldPos)*15);
			if (targetObj == null || targetObj.hp <= 0) {
				doAIFollow();
				return;
			}
			
			if (control.isGrounded) {
				vel.y = 0;		
			}
			
			if (stateFrame % 150 == 1 && targetObj){
				dirX = (pos.x < targetObj.pos.x) ? 1 : -1;
				dirZ = (pos.z < targetObj.pos.z) ? 1 : -1;		
				angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);
				targetAngle = angle + -1 + Common.Rnd(2f, this);
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio*1.2f;
				// The free stand-off is 1 plus Common.Rnd(5), the closest of these states, walked
				// at 1.2 × speed.
				targetDist = 1 + Common.Rnd(5);
				doAnim(walkAnim, 0.8f);
				if (Common.Rnd(100, this) < 40) {
					targetAngle = Mathf.Atan2(dirX, dirZ * 0.3f);	
					targetDist = item.aiAttackRange.x-0.5f;
					walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio*1.5f;
				}				
				if (Common.Rnd(100, this) < 15) {
					walkSpeed = defaultWalkSpeed * 1.5f;
					targetAngle += 3;
				}
			}
			if (stateFrame % 20 == 1) {
				if (targetObj.state == GameObj.S_FALL) {
					targetDist = 5+Common.Rnd(6);
				}
				angle = Common.turnTo(angle, targetAngle, 1);
				if (Common.FrameCount() > aiLockWalkFrame) {
					targetPos = targetObj.pos + new Vector3(Mathf.Sin(angle) * -targetDist, 0, Mathf.Cos(angle) * -targetDist * 0.8f);
				}
			}
			if (doPlatformAI()) {
				return;	
			}
			if (isPlatformer) {
				targetPos.z = pos.z;
			}
			vel.x = vel.z = 0;
			if (pos.x + walkSpeed < targetPos.x) {
				vel.x = walkSpeed;
			}					
			if (pos.x - walkSpeed > targetPos.x) {
				vel.x = -walkSpeed;
			}					
			if (pos.z + walkSpeed < targetPos.z) {
				vel.z = walkSpeed * 1.3f;
			}
			if (pos.z - walkSpeed > targetPos.z) {
				vel.z = -walkSpeed * 1.3f;
			}
			if (Mathf.Abs(pos.x - targetPos.x) < walkSpeed && Mathf.Abs(pos.z - targetPos.z) < walkSpeed) {
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
			}   
			
			angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);	
			transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);
			
			if (stateFrame % thinkInterval == 1 && control.isGrounded) {
				if (ownerID == Common.getMyPlayerID() || targetID == Common.getMyPlayerID()) {
					GameObj fireball = MapManager.getClosestFireball(this);
					float dist = Common.getDist(targetObj.pos.x - pos.x, targetObj.pos.z - pos.z);
					float distY = Mathf.Abs(targetObj.pos.y - pos.y);
					// A projectile within 1.5 units triggers a block at once; this path does not
					// call sendAction.
					if (fireball && Common.getDist3(fireball.pos - pos) < 1.5f) {
						setState(GameObj.S_BLOCK);
						shakeDelay = 0;
						return;
					}
					if (fireball && Common.getDist3(fireball.pos + fireball.vel * 2 - pos) > 2.5f && Common.getDist3(fireball.pos + fireball.vel * 5 - pos) < 5f && Mathf.Abs(fireball.pos.y - pos.y) < 2 && Common.Rnd(100, this) < 60) {
						// Of the frames that pass the outer 60% roll, 60% jump. With hasAirCombo,
						// 24% take AI_AIRCOMBO and 16% the creative attack, so 36%, 14.4% and 9.6%
						// of all qualifying frames. Without it the last 24% all go to the creative
						// attack.
						if (Common.Rnd(100, this) < 60) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * 1.2f * GameUI.aiJumpSpeedRatio;
						}
						else if (item.hasAirCombo && Common.Rnd(100, this) < 60) {
							setState(GameObj.AI_AIRCOMBO);
						}
						else {
							setState(item.aiCreativeAttack);
						}
						sendAction();
						return;
					}
					// The entry-frame counter fires on 30% within 2.3 units.
					if (stateFrame == 1 && dist < 2.3f && Mathf.Abs(targetObj.pos.y - (pos.y + 1)) < 2 && Common.Rnd(100, this) < 30) {
						setState(item.aiCounterAttack);
						sendAction();
						return;
					}
					if (dist < 4 && Mathf.Abs(targetObj.pos.y - (pos.y + 3)) < 2 && Common.Rnd(100, this) < 30) {
						if (Common.Rnd(100, this) < 60) {
							setState(item.aiAntiAir);
						}
						else {
							setState(GameObj.AIJUMP);	
						}
						sendAction();
						return;
					}
					if (targetDistZ < 2 && distY < 2.5f) {
						// Grabbing needs a non-empty item.aiGrabAnim.
						if (item.aiGrabAnim != "" && dist < 2 && Common.Rnd(100, this) < 30) {
							setState(GameObj.AI_GRAB);
							sendAction();
							return;
						}
						// The super is allowed only after aiSuperFrame.
						if (Common.FrameCount() > aiSuperFrame && item.hasSuper && dist < 4 && Common.Rnd(100, this) < 10) {
							setState(GameObj.S_SUPER);
							sendAction();
							return;
						}
						// In this phase a fixed 30% replaces item.aiAttackPercent.
						if (dist < item.aiAttackRange.x && Common.Rnd(100, this) < 30) {
							setState(attackState);
							// The attack becomes S_LOWATTACK on half of the remaining rolls, or
							// always when the target stands lower.
							if (targetObj.pos.y < pos.y || Common.Rnd(100, this) < 50) {
								setState(GameObj.S_LOWATTACK);
							}
							sendAction();
							return;
						}			
						if (dist > 4 && dist < 6 && Common.Rnd(100, this) < 20) {
							setState(item.aiBallAttack);
							sendAction();
							return;
						}
						if (dist < 5 && Common.Rnd(100, this) < 12) {
							setState(item.aiCreativeAttack);
							sendAction();
							return;
						}	
						// There are two air-combo windows, 4 to 6 units and under 3 units, and
						// both need item.hasAirCombo.
						if (item.hasAirCombo && dist > 4 && dist < 6 && Common.Rnd(100, this) < 15) {
							setState(GameObj.AI_AIRCOMBO);
							sendAction();
							return;
						}
						if (item.hasAirCombo && dist < 3 && Common.Rnd(100, this) < 10) {
							setState(GameObj.AI_AIRCOMBO);
							sendAction();
							return;
						}	
						// The jump toward the target fires on 18% within 6 units, at 1.2 × walk
						// speed.
						if (dist < 6 && Common.Rnd(100, this) < 18) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * 1.2f * GameUI.aiJumpSpeedRatio;
							sendAction();
							return;
						}
						if (dist < 6 && Common.Rnd(100, this) < 12) {
							setState(GameObj.AIROLL);
							sendAction();
							return;
						}
						if (dist < 6 && Common.Rnd(100, this) < 8) {
							// Turning by π before the roll makes it carry the actor away from the
							// target.
							angle += Mathf.PI;
							transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);
							setState(GameObj.AIROLL);
							sendAction();
							return;
						}
						if (dist < 5 && Common.Rnd(100, this) < 7) {
							setState(GameObj.AIJUMP);
							sendAction();
							return;
						}				
						// Reached only after every option above failed its range or roll. The 10%
						// phase switch closes the option list.
						if (Common.Rnd(100, this) < 10) {
							// The phase switch takes effect without sendAction or return, and the
							// rest of this call continues.
							setState(GameObj.AI_RAVEN + 1);
						}
					}
				}
			}			
		}			

		// Second phase: keeps its distance more and shoots far more often.
		if (state == GameObj.AI_RAVEN + 1) {
			// This block follows AI_RAVEN's, so a phase switch made there is handled here in the
			// same call.
			if (stateFrame == 1) {
				defaultState = state;
				if (objLink.Length > 0) {
					GameObj objWings = objLink[0].GetComponent<GameObj>();
					objWings.pos.y = objWings.spawnPos.y - 10;
				}
				isBlockReady = true;
				grav.y = -.01f;
				MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
				for (int i=0; i<renderers.Length; i++) {
					renderers[i].enabled = true;
				}					
			}
			doAnim(walkAnim, Common.getDist3(pos,oldPos)*15);
			if (targetObj == null || targetObj.hp <= 0) {
				doAIFollow();
				return;
			}
			
			if (control.isGrounded) {
				vel.y = 0;		
			}
			
			if (stateFrame % 150 == 1 && targetObj){
				dirX = (pos.x < targetObj.pos.x) ? 1 : -1;
				dirZ = (pos.z < targetObj.pos.z) ? 1 : -1;		
				angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);
				targetAngle = angle + -1 + Common.Rnd(2f, this);
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
				// The free stand-off is 4 plus Common.Rnd(3f) units, farther than AI_RAVEN's 1
				// plus Common.Rnd(5).
				targetDist = 4f + Common.Rnd(3f);
				doAnim(walkAnim, 0.8f);
				if (Common.Rnd(100, this) < 30) {
					targetAngle = Mathf.Atan2(dirX, dirZ * 0.3f);	
					targetDist = item.aiAttackRange.x-0.5f;
					walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio*1.2f;
				}				
				if (Common.Rnd(100, this) < 15) {
					walkSpeed = defaultWalkSpeed * 1.5f;
					targetAngle += 3;
				}
			}
			if (stateFrame % 20 == 1) {
				if (targetObj.state == GameObj.S_FALL) {
					targetDist = 5+Common.Rnd(6);
				}
				angle = Common.turnTo(angle, targetAngle, 1);
				if (Common.FrameCount() > aiLockWalkFrame) {
					targetPos = targetObj.pos + new Vector3(Mathf.Sin(angle) * -targetDist, 0, Mathf.Cos(angle) * -targetDist * 0.8f);
				}
			}
			if (doPlatformAI()) {
				return;	
			}
			if (isPlatformer) {
				targetPos.z = pos.z;
			}
			vel.x = vel.z = 0;
			if (pos.x + walkSpeed < targetPos.x) {
				vel.x = walkSpeed;
			}					
			if (pos.x - walkSpeed > targetPos.x) {
				vel.x = -walkSpeed;
			}					
			if (pos.z + walkSpeed < targetPos.z) {
				vel.z = walkSpeed * 1.3f;
			}
			if (pos.z - walkSpeed > targetPos.z) {
				vel.z = -walkSpeed * 1.3f;
			}
			if (Mathf.Abs(pos.x - targetPos.x) < walkSpeed && Mathf.Abs(pos.z - targetPos.z) < walkSpeed) {
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
			}   
			
			angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);	
			transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);
			
			if (stateFrame % thinkInterval == 1 && control.isGrounded) {
				if (ownerID == Common.getMyPlayerID() || targetID == Common.getMyPlayerID()) {
					GameObj fireball = MapManager.getClosestFireball(this);
					float dist = Common.getDist(targetObj.pos.x - pos.x, targetObj.pos.z - pos.z);
					float distY = Mathf.Abs(targetObj.pos.y - pos.y);
					if (fireball && Common.getDist3(fireball.pos - pos) < 1.5f) {
						setState(GameObj.S_BLOCK);
						shakeDelay = 0;
						return;
					}
					if (fireball && Common.getDist3(fireball.pos + fireball.vel * 2 - pos) > 2.5f && Common.getDist3(fireball.pos + fireball.vel * 5 - pos) < 5f && Mathf.Abs(fireball.pos.y - pos.y) < 2 && Common.Rnd(100, this) < 60) {
						if (Common.Rnd(100, this) < 60) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * 1.2f * GameUI.aiJumpSpeedRatio;
						}
						else if (item.hasAirCombo && Common.Rnd(100, this) < 60) {
							setState(GameObj.AI_AIRCOMBO);
						}
						else {
							// In this phase the fallback is a plain double jump instead of the
							// creative attack.
							setState(GameObj.AIDOUBLEJUMP);
						}
						sendAction();
						return;
					}
					if (stateFrame == 1 && dist < 2.5f && Mathf.Abs(targetObj.pos.y - (pos.y + 1)) < 2 && Common.Rnd(100, this) < 60) {
						setState(item.aiCounterAttack);
						sendAction();
						return;
					}
					// The anti-air distance here is in 3D, unlike the ground-plane dist used by
					// AI_RAVEN.
					if (Common.getDist3(targetObj.pos - pos) < 4 && Mathf.Abs(targetObj.pos.y - (pos.y + 3)) < 2 && Common.Rnd(100, this) < 25) {
						if (Common.Rnd(100, this) < 60) {
							setState(item.aiAntiAir);
						}
						else {
							setState(GameObj.AIJUMP);	
						}
						sendAction();
						return;
					}
					if (targetDistZ < 2 && distY < 2.5f) {
						if (item.aiGrabAnim != "" && dist < 2 && Common.Rnd(100, this) < 30) {
							setState(GameObj.AI_GRAB);
							sendAction();
							return;
						}
						if (Common.FrameCount() > aiSuperFrame && item.hasSuper && dist < 4 && Common.Rnd(100, this) < 10) {
							setState(GameObj.S_SUPER);
							sendAction();
							return;
						}
						if (dist < item.aiAttackRange.x && Common.Rnd(100, this) < 20) {
							setState(attackState);
							// The low attack is used only for a lower target; this phase has no
							// random switch.
							if (targetObj.pos.y < pos.y) {
								setState(GameObj.S_LOWATTACK);
							}
							sendAction();
							return;
						}
						// Shoots at 60% anywhere within 6 units.
						if (dist < 6 && Common.Rnd(100, this) < 60) {
							setState(item.aiBallAttack);
							sendAction();
							return;
						}			
						if (item.hasAirCombo && dist > 4 && dist < 7 && Common.Rnd(100, this) < 35) {
							setState(GameObj.AI_AIRCOMBO);
							sendAction();
							return;
						}
						if (dist < 6 && Common.Rnd(100, this) < 12) {
							setState(GameObj.AIROLL);
							sendAction();
							return;
						}
						if (dist < 6 && Common.Rnd(100, this) < 8) {
							angle += Mathf.PI;
							transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);
							setState(GameObj.AIROLL);
							sendAction();
							return;
						}			
						// AI_RAVEN's block comes earlier in this method, so the switch back takes
						// effect from the next call.
						if (Common.Rnd(100, this) < 10) {
							setState(GameObj.AI_RAVEN);
						}
					}
				}
			}			
		}

		// Boss walker that mixes blocks, grabs and frequent hops.
		if (state == GameObj.AI_BEARWOLF) {
			if (stateFrame == 1) {
				defaultState = state;
				if (objLink.Length > 0) {
					GameObj objPack = objLink[0].GetComponent<GameObj>();
					objPack.pos.y = objPack.spawnPos.y - 10;
				}
				isBlockReady = true;
				grav.y = -.01f;
				MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
				for (int i=0; i<renderers.Length; i++) {
					renderers[i].enabled = true;
				}					
			}
			doAnim(walkAnim, Common.getDist3(pos,oldPos)*15);
			if (targetObj == null || targetObj.hp <= 0) {
				doAIFollow();
				return;
			}
			
			if (control.isGrounded) {
				vel.y = 0;		
			}
			
			if (stateFrame % 150 == 1 && targetObj){
				dirX = (pos.x < targetObj.pos.x) ? 1 : -1;
				dirZ = (pos.z < targetObj.pos.z) ? 1 : -1;		
				angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);
				targetAngle = angle + -1 + Common.Rnd(2f, this);
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio*1;
				// The free stand-off is 3 plus Common.Rnd(4). The direct approach and the circling
				// both use 1.3 × speed instead of 1.5.
				targetDist = 3 + Common.Rnd(4);
				doAnim(walkAnim, 0.8f);
				if (Common.Rnd(100, this) < 30) {
					targetAngle = Mathf.Atan2(dirX, dirZ * 0.3f);	
					targetDist = item.aiAttackRange.x-0.5f;
					walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio*1.3f;
				}				
				if (Common.Rnd(100, this) < 15) {
					walkSpeed = defaultWalkSpeed * 1.3f;
					targetAngle += 3;
				}
			}
			if (stateFrame % 20 == 1) {
				if (targetObj.state == GameObj.S_FALL) {
					targetDist = 5+Common.Rnd(6);
				}
				angle = Common.turnTo(angle, targetAngle, 1);
				if (Common.FrameCount() > aiLockWalkFrame) {
					targetPos = targetObj.pos + new Vector3(Mathf.Sin(angle) * -targetDist, 0, Mathf.Cos(angle) * -targetDist * 0.8f);
				}
			}
			if (doPlatformAI()) {
				return;	
			}
			if (isPlatformer) {
				targetPos.z = pos.z;
			}
			vel.x = vel.z = 0;
			if (pos.x + walkSpeed < targetPos.x) {
				vel.x = walkSpeed;
			}					
			if (pos.x - walkSpeed > targetPos.x) {
				vel.x = -walkSpeed;
			}					
			if (pos.z + walkSpeed < targetPos.z) {
				vel.z = walkSpeed * 1.3f;
			}
			if (pos.z - walkSpeed > targetPos.z) {
				vel.z = -walkSpeed * 1.3f;
			}
			if (Mathf.Abs(pos.x - targetPos.x) < walkSpeed && Mathf.Abs(pos.z - targetPos.z) < walkSpeed) {
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
			}   
			
			angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);	
			transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);
			
			if (stateFrame % thinkInterval == 1 && control.isGrounded) {
				if (ownerID == Common.getMyPlayerID() || targetID == Common.getMyPlayerID()) {
					GameObj fireball = MapManager.getClosestFireball(this);
					float dist = Common.getDist(targetObj.pos.x - pos.x, targetObj.pos.z - pos.z);
					float distY = Mathf.Abs(targetObj.pos.y - pos.y);
					// A projectile within 2 units is answered with aiAntiBall or a block, at even
					// odds.
					if (fireball && Common.getDist3(fireball.pos - pos) < 2) {
						if (Common.Rnd(100, this) < 50) {
							setState(item.aiAntiBall);
						}
						else {
							setState(GameObj.S_BLOCK);
						}
						shakeDelay = 0;
						return;
					}
					// A closing projectile is answered on 60%, with a jump on 60% of those and
					// aiAntiBall otherwise. This runs only when no projectile is already within 2.
					if (fireball && Common.getDist3(fireball.pos + fireball.vel * 2 - pos) > 2.5f && Common.getDist3(fireball.pos + fireball.vel * 5 - pos) < 5f && Mathf.Abs(fireball.pos.y - pos.y) < 2 && Common.Rnd(100, this) < 60) {
						if (Common.Rnd(100, this) < 60) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * 1.2f * GameUI.aiJumpSpeedRatio;
						}
						else {
							setState(item.aiAntiBall);
						}
						sendAction();
						return;
					}
					if (stateFrame == 1 && dist < 2.3f && Mathf.Abs(targetObj.pos.y - (pos.y + 1)) < 2 && Common.Rnd(100, this) < 25) {
						setState(item.aiCounterAttack);
						sendAction();
						return;
					}					
					// The anti-air window is a point 2 above the feet with a 1.8 margin, so
					// targets 0.2 to 3.8 units higher qualify, on 30%.
					if (dist < 4 && Mathf.Abs(targetObj.pos.y - (pos.y + 2)) < 1.8f && Common.Rnd(100, this) < 30) {
						if (Common.Rnd(100, this) < 60) {
							setState(item.aiAntiAir);
						}
						else {
							setState(GameObj.AIJUMP);	
						}
						sendAction();
						return;
					}
					// The super is checked before the lane and height gate, so it can fire with
					// the target out of lane.
					if (Common.FrameCount() > aiSuperFrame && item.hasSuper && dist < 6 && Common.Rnd(100, this) < 50) {
						setState(GameObj.S_SUPER);
						sendAction();
						return;
					}
					if (targetDistZ < 2 && distY < 2.5f) {
						// Grab chance comes from item.aiGrabPercent and needs a height gap under
						// 2.
						if (distY < 2 && item.aiGrabAnim != "" && dist < 3 && Common.Rnd(100, this) < item.aiGrabPercent) {
							setState(GameObj.AI_GRAB);
							sendAction();
							return;
						}
						// There are two shot windows: 2 to 4 units at 20%, before the jumps, and 2
						// to 7 units at 13%, after the attack.
						if (dist > 2 && dist < 4 && Common.Rnd(100, this) < 20) {
							setState(item.aiBallAttack);
							sendAction();
							return;
						}
						// A jump toward the target at plain defaultWalkSpeed (factor 1) fires on
						// 25% within 4 units, ahead of the plain attack.
						if (dist < 4 && Common.Rnd(100, this) < 25) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * 1f * GameUI.aiJumpSpeedRatio;
							sendAction();
							return;
						}
						if (dist < item.aiAttackRange.x && Common.Rnd(100, this) < item.aiAttackPercent) {
							setState(attackState);
							if (targetObj.pos.y < pos.y || Common.Rnd(100, this) < 40) {
								setState(GameObj.S_LOWATTACK);
							}
							sendAction();
							return;
						}
						if (dist > 2 && dist < 7 && Common.Rnd(100, this) < 13) {
							setState(item.aiBallAttack);
							sendAction();
							return;
						}
						if (dist < 6 && Common.Rnd(100, this) < 15) {
							setState(item.aiCreativeAttack);
							sendAction();
							return;
						}	
						if (dist < 5 && Common.Rnd(100, this) < 20) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * 1f * GameUI.aiJumpSpeedRatio;
							sendAction();
							return;
						}
						// A plain jump; no velocity is written here.
						if (dist < 5 && Common.Rnd(100, this) < 4) {
							setState(GameObj.AIJUMP);
							sendAction();
							return;
						}						
					}
				}
			}			
		}		
		
		
		// Boss walker that dodges with the short hop and also hops backward.
		if (state == GameObj.AI_LORD) {
			if (stateFrame == 1) {
				defaultState = state;
				if (objLink.Length > 0) {
					GameObj objPack = objLink[0].GetComponent<GameObj>();
					objPack.pos.y = objPack.spawnPos.y - 10;
				}
				isBlockReady = true;
				grav.y = -.01f;
				MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
				for (int i=0; i<renderers.Length; i++) {
					renderers[i].enabled = true;
				}					
			}
			doAnim(walkAnim, Common.getDist3(pos,oldPos)*15);
			if (targetObj == null || targetObj.hp <= 0) {
				doAIFollow();
				return;
			}
			
			if (control.isGrounded) {
				vel.y = 0;		
			}
			
			if (stateFrame % 150 == 1 && targetObj){
				dirX = (pos.x < targetObj.pos.x) ? 1 : -1;
				dirZ = (pos.z < targetObj.pos.z) ? 1 : -1;		
				angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);
				targetAngle = angle + -1 + Common.Rnd(2f, this);
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio*1;
				// The free stand-off is 3 plus Common.Rnd(4), with a 40% direct approach at 1.5 ×
				// speed.
				targetDist = 3 + Common.Rnd(4);
				if (Common.Rnd(100, this) < 40) {
					targetAngle = Mathf.Atan2(dirX, dirZ * 0.3f);	
					targetDist = item.aiAttackRange.x-0.5f;
					walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio*1.5f;
				}				
				if (Common.Rnd(100, this) < 15) {
					walkSpeed = defaultWalkSpeed * 1.5f;
					targetAngle += 3;
				}
			}
			if (stateFrame % 20 == 1) {
				if (targetObj.state == GameObj.S_FALL) {
					targetDist = 5+Common.Rnd(6);
				}
				angle = Common.turnTo(angle, targetAngle, 1);
				if (Common.FrameCount() > aiLockWalkFrame) {
					targetPos = targetObj.pos + new Vector3(Mathf.Sin(angle) * -targetDist, 0, Mathf.Cos(angle) * -targetDist * 0.8f);
				}
			}
			if (doPlatformAI()) {
				return;	
			}
			if (isPlatformer) {
				targetPos.z = pos.z;
			}
			vel.x = vel.z = 0;
			if (pos.x + walkSpeed < targetPos.x) {
				vel.x = walkSpeed;
			}					
			if (pos.x - walkSpeed > targetPos.x) {
				vel.x = -walkSpeed;
			}					
			if (pos.z + walkSpeed < targetPos.z) {
				vel.z = walkSpeed * 1.3f;
			}
			if (pos.z - walkSpeed > targetPos.z) {
				vel.z = -walkSpeed * 1.3f;
			}
			if (Mathf.Abs(pos.x - targetPos.x) < walkSpeed && Mathf.Abs(pos.z - targetPos.z) < walkSpeed) {
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
			}   
			
			angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);	
			transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);
			
			if (stateFrame % thinkInterval == 1 && control.isGrounded) {
				if (ownerID == Common.getMyPlayerID() || targetID == Common.getMyPlayerID()) {
					GameObj fireball = MapManager.getClosestFireball(this);
					float dist = Common.getDist(targetObj.pos.x - pos.x, targetObj.pos.z - pos.z);
					float distY = Mathf.Abs(targetObj.pos.y - pos.y);
					if (fireball && Common.getDist3(fireball.pos - pos) < 2) {
						// A projectile within 2 always gets an answer: aiAntiBall on 30%,
						// otherwise a block.
						if (Common.Rnd(100, this) < 30) {
							setState(item.aiAntiBall);
						}
						else {
							setState(GameObj.S_BLOCK);
						}
						shakeDelay = 0;
						return;
					}
					// The closing projectile test rolls only 30% here.
					if (fireball && Common.getDist3(fireball.pos + fireball.vel * 2 - pos) > 2.5f && Common.getDist3(fireball.pos + fireball.vel * 5 - pos) < 5f && Mathf.Abs(fireball.pos.y - pos.y) < 2 && Common.Rnd(100, this) < 30) {
						if (Common.Rnd(100, this) < 60) {
							// The short hop's first frame sets the whole velocity.
							setState(GameObj.AI_SHORTJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * 1.2f * GameUI.aiJumpSpeedRatio;
						}
						else {
							setState(item.aiAntiBall);
						}
						sendAction();
						return;
					}
					// The wake counter is checked before the lane and height gate.
					if (wakeFrame+2 >= Common.FrameCount() && Mathf.Abs(targetObj.pos.x - pos.x) < 2.5f && Mathf.Abs(targetObj.pos.z - pos.z) < 2 && Common.Rnd(100, this) < item.aiWakePercent) {
						snapAngle();
						setState(item.aiCounterAttack);
						sendAction();
						return;
					}
					// The entry-frame counter fires on 10%, tried after the wake counter.
					if (stateFrame == 1 && dist < 2.3f && Mathf.Abs(targetObj.pos.y - (pos.y + 1)) < 2 && Common.Rnd(100, this) < 10) {
						setState(item.aiCounterAttack);
						sendAction();
						return;
					}					
					if (dist < 4 && Mathf.Abs(targetObj.pos.y - (pos.y + 2)) < 1.8f && Common.Rnd(100, this) < 15) {
						if (Common.Rnd(100, this) < 60) {
							setState(item.aiAntiAir);
						}
						else {
							setState(GameObj.AIJUMP);	
						}
						sendAction();
						return;
					}
					if (targetDistZ < 2 && distY < 2.5f) {
						// The super fires on 40% between 2 and 5 units, once aiSuperFrame has
						// passed.
						if (Common.FrameCount() > aiSuperFrame && item.hasSuper && dist > 2 && dist < 5 && Common.Rnd(100, this) < 40) {
							setState(GameObj.S_SUPER);
							sendAction();
							return;
						}
						if (distY < 2 && item.aiGrabAnim != "" && dist < 2.5f && Common.Rnd(100, this) < item.aiGrabPercent) {
							setState(GameObj.AI_GRAB);
							sendAction();
							return;
						}
						if (dist < 5 && Common.Rnd(100, this) < 7) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * 1.2f * GameUI.aiJumpSpeedRatio;
							sendAction();
							return;
						}
						if (dist < item.aiAttackRange.x && Common.Rnd(100, this) < item.aiAttackPercent) {
							setState(attackState);
							if (targetObj.pos.y < pos.y || Common.Rnd(100, this) < 40) {
								setState(GameObj.S_LOWATTACK);
							}
							sendAction();
							return;
						}
						if (dist > 3 && dist < 5 && Common.Rnd(100, this) < 15) {
							setState(item.aiBallAttack);
							sendAction();
							return;
						}
						if (dist < 6 && Common.Rnd(100, this) < 4) {
							setState(item.aiCreativeAttack);
							sendAction();
							return;
						}	
						// S_LOWATTACK is chosen directly on 8% within 7 units.
						if (dist < 7 && Common.Rnd(100, this) < 8) {
							setState(GameObj.S_LOWATTACK);
							sendAction();
							return;
						}						
						if (dist < 6 && Common.Rnd(100, this) < 5) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * 1f * GameUI.aiJumpSpeedRatio;
							sendAction();
							return;
						}
						if (dist < 4 && Common.Rnd(100, this) < 4) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							// Backward hop: vel.x points away from the target.
							vel.x = dirX * defaultWalkSpeed * -1 * GameUI.aiJumpSpeedRatio;
							sendAction();
							return;
						}
						if (dist < 5 && Common.Rnd(100, this) < 4) {
							setState(GameObj.AIJUMP);
							sendAction();
							return;
						}									
						if (dist < 6 && Common.Rnd(100, this) < 3) {
							angle += Mathf.PI;
							transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);
							setState(GameObj.AIROLL);
							sendAction();
							return;
						}
					}
				}
			}			
		}	

		// Mid-boss walker with low odds on every option other than the plain attack.
		if (state == GameObj.AI_MIDBOSS) {
			if (stateFrame == 1) {
				defaultState = state;
				if (objLink.Length > 0) {
					GameObj objPack = objLink[0].GetComponent<GameObj>();
					objPack.pos.y = objPack.spawnPos.y - 10;
				}
				isBlockReady = true;
				grav.y = -.01f;
				MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
				for (int i=0; i<renderers.Length; i++) {
					renderers[i].enabled = true;
				}					
			}
			doAnim(walkAnim, Common.getDist3(pos,oldPos)*15);
			if (targetObj == null || targetObj.hp <= 0) {
				doAIFollow();
				return;
			}
			
			if (control.isGrounded) {
				vel.y = 0;		
			}
			
			if (stateFrame % 150 == 1 && targetObj){
				dirX = (pos.x < targetObj.pos.x) ? 1 : -1;
				dirZ = (pos.z < targetObj.pos.z) ? 1 : -1;		
				angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);
				targetAngle = angle + -1 + Common.Rnd(2f, this);
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio*1;
				// The free stand-off is 3 plus Common.Rnd(4), with pursuit and circling taken from
				// the GameUI percentages.
				targetDist = 3 + Common.Rnd(4);
				if (Common.Rnd(100, this) < GameUI.aiPersuePercent) {
					targetAngle = Mathf.Atan2(dirX, dirZ * 0.3f);	
					targetDist = item.aiAttackRange.x-0.5f;
					walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio*1.5f;
				}
				if (Common.Rnd(100, this) < GameUI.aiCirclePercent) {
					walkSpeed = defaultWalkSpeed * 1.5f;
					targetAngle += 3;
				}
			}
			if (stateFrame % 20 == 1) {
				if (targetObj.state == GameObj.S_FALL) {
					targetDist = 5+Common.Rnd(6);
				}
				angle = Common.turnTo(angle, targetAngle, 1);
				if (Common.FrameCount() > aiLockWalkFrame) {
					targetPos = targetObj.pos + new Vector3(Mathf.Sin(angle) * -targetDist, 0, Mathf.Cos(angle) * -targetDist * 0.8f);
				}
			}
			if (doPlatformAI()) {
				return;	
			}
			if (isPlatformer) {
				targetPos.z = pos.z;
			}
			vel.x = vel.z = 0;
			if (pos.x + walkSpeed < targetPos.x) {
				vel.x = walkSpeed;
			}					
			if (pos.x - walkSpeed > targetPos.x) {
				vel.x = -walkSpeed;
			}					
			if (pos.z + walkSpeed < targetPos.z) {
				vel.z = walkSpeed * 1.3f;
			}
			if (pos.z - walkSpeed > targetPos.z) {
				vel.z = -walkSpeed * 1.3f;
			}
			if (Mathf.Abs(pos.x - targetPos.x) < walkSpeed && Mathf.Abs(pos.z - targetPos.z) < walkSpeed) {
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
			}   
			
			angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);	
			transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);
			
			if (stateFrame % thinkInterval == 1 && control.isGrounded) {
				if (ownerID == Common.getMyPlayerID() || targetID == Common.getMyPlayerID()) {
					GameObj fireball = MapManager.getClosestFireball(this);
					float dist = Common.getDist(targetObj.pos.x - pos.x, targetObj.pos.z - pos.z);
					float distY = Mathf.Abs(targetObj.pos.y - pos.y);
					// A closing projectile is answered on 40%, with a short hop on 60% of those
					// and aiAntiBall otherwise.
					if (fireball && Common.getDist3(fireball.pos + fireball.vel * 2 - pos) > 2.5f && Common.getDist3(fireball.pos + fireball.vel * 5 - pos) < 5f && Mathf.Abs(fireball.pos.y - pos.y) < 2 && Common.Rnd(100, this) < 40) {
						if (Common.Rnd(100, this) < 60) {
							setState(GameObj.AI_SHORTJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * 1.2f * GameUI.aiJumpSpeedRatio;
						}
						else {
							setState(item.aiAntiBall);
						}
						sendAction();
						return;
					}
					if (stateFrame == 1 && dist < 2.3f && Mathf.Abs(targetObj.pos.y - (pos.y + 1)) < 2 && Common.Rnd(100, this) < 15) {
						setState(item.aiCounterAttack);
						sendAction();
						return;
					}					
					if (dist < 4 && Mathf.Abs(targetObj.pos.y - (pos.y + 2)) < 1.8f && Common.Rnd(100, this) < 15) {
						if (Common.Rnd(100, this) < 60) {
							setState(item.aiAntiAir);
						}
						else {
							setState(GameObj.AIJUMP);	
						}
						sendAction();
						return;
					}
					if (targetDistZ < 2 && distY < 2.5f) {
						// A rare 3% jump is tried before the plain attack, so the attack's chance
						// applies only to the remaining 97%.
						if (dist < 4 && Common.Rnd(100, this) < 3) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * 1f * GameUI.aiJumpSpeedRatio;
							sendAction();
							return;
						}
						if (dist < item.aiAttackRange.x && Common.Rnd(100, this) < item.aiAttackPercent) {
							setState(attackState);
							if (targetObj.pos.y < pos.y || Common.Rnd(100, this) < 40) {
								setState(GameObj.S_LOWATTACK);
							}
							sendAction();
							return;
						}
						// Every option after the attack rolls 5% or less.
						if (dist > 4 && dist < 6 && Common.Rnd(100, this) < 3) {
							setState(item.aiBallAttack);
							sendAction();
							return;
						}
						if (dist < 5 && Common.Rnd(100, this) < 5) {
							setState(item.aiCreativeAttack);
							sendAction();
							return;
						}	
						if (dist < 6 && Common.Rnd(100, this) < 2) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * 1f * GameUI.aiJumpSpeedRatio;
							sendAction();
							return;
						}
						if (dist < 7 && Common.Rnd(100, this) < 2) {
							setState(GameObj.AIROLL);
							sendAction();
							return;
						}			
						if (dist < 6 && Common.Rnd(100, this) < 2) {
							angle += Mathf.PI;
							transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);
							setState(GameObj.AIROLL);
							sendAction();
							return;
						}					
					}
				}
			}			
		}	

		// Mid-boss walker like AI_MIDBOSS, with a closer stand-off distance.
		if (state == GameObj.AI_MIDJUMPER) {
			if (stateFrame == 1) {
				defaultState = state;
				if (objLink.Length > 0) {
					GameObj objPack = objLink[0].GetComponent<GameObj>();
					objPack.pos.y = objPack.spawnPos.y - 10;
				}
				isBlockReady = true;
				grav.y = -.01f;
				MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
				for (int i=0; i<renderers.Length; i++) {
					renderers[i].enabled = true;
				}					
			}
			doAnim(walkAnim, Common.getDist3(pos,oldPos)*15);
			if (targetObj == null || targetObj.hp <= 0) {
				doAIFollow();
				return;
			}
			
			if (control.isGrounded) {
				vel.y = 0;		
			}
			
			if (stateFrame % 150 == 1 && targetObj){
				dirX = (pos.x < targetObj.pos.x) ? 1 : -1;
				dirZ = (pos.z < targetObj.pos.z) ? 1 : -1;		
				angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);
				targetAngle = angle + -1 + Common.Rnd(2f, this);
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio*1;
				// The free stand-off is 2 plus Common.Rnd(3), closer than AI_MIDBOSS's 3 plus
				// Common.Rnd(4).
				targetDist = 2 + Common.Rnd(3);
				if (Common.Rnd(100, this) < GameUI.aiPersuePercent) {
					targetAngle = Mathf.Atan2(dirX, dirZ * 0.3f);	
					targetDist = item.aiAttackRange.x-0.5f;
					walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio*1.5f;
				}
				if (Common.Rnd(100, this) < GameUI.aiCirclePercent) {
					walkSpeed = defaultWalkSpeed * 1.5f;
					targetAngle += 3;
				}
			}
			if (stateFrame % 20 == 1) {
				if (targetObj.state == GameObj.S_FALL) {
					targetDist = 5+Common.Rnd(6);
				}
				angle = Common.turnTo(angle, targetAngle, 1);
				if (Common.FrameCount() > aiLockWalkFrame) {
					targetPos = targetObj.pos + new Vector3(Mathf.Sin(angle) * -targetDist, 0, Mathf.Cos(angle) * -targetDist * 0.8f);
				}
			}
			if (doPlatformAI()) {
				return;	
			}
			if (isPlatformer) {
				targetPos.z = pos.z;
			}
			vel.x = vel.z = 0;
			if (pos.x + walkSpeed < targetPos.x) {
				vel.x = walkSpeed;
			}					
			if (pos.x - walkSpeed > targetPos.x) {
				vel.x = -walkSpeed;
			}					
			if (pos.z + walkSpeed < targetPos.z) {
				vel.z = walkSpeed * 1.3f;
			}
			if (pos.z - walkSpeed > targetPos.z) {
				vel.z = -walkSpeed * 1.3f;
			}
			if (Mathf.Abs(pos.x - targetPos.x) < walkSpeed && Mathf.Abs(pos.z - targetPos.z) < walkSpeed) {
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
			}   
			
			angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);	
			transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);
			
			if (stateFrame % thinkInterval == 1 && control.isGrounded) {
				if (ownerID == Common.getMyPlayerID() || targetID == Common.getMyPlayerID()) {
					GameObj fireball = MapManager.getClosestFireball(this);
					float dist = Common.getDist(targetObj.pos.x - pos.x, targetObj.pos.z - pos.z);
					float distY = Mathf.Abs(targetObj.pos.y - pos.y);
					// The projectile roll is 60% here, against AI_MIDBOSS's 40%.
					if (fireball && Common.getDist3(fireball.pos + fireball.vel * 2 - pos) > 2.5f && Common.getDist3(fireball.pos + fireball.vel * 5 - pos) < 5f && Mathf.Abs(fireball.pos.y - pos.y) < 2 && Common.Rnd(100, this) < 60) {
						if (Common.Rnd(100, this) < 60) {
							setState(GameObj.AI_SHORTJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * 1.2f * GameUI.aiJumpSpeedRatio;
						}
						else {
							setState(item.aiAntiBall);
						}
						sendAction();
						return;
					}
					// The entry-frame counter fires on 18% within 2.3 units.
					if (stateFrame == 1 && dist < 2.3f && Mathf.Abs(targetObj.pos.y - (pos.y + 1)) < 2 && Common.Rnd(100, this) < 18) {
						setState(item.aiCounterAttack);
						sendAction();
						return;
					}					
					if (dist < 4 && Mathf.Abs(targetObj.pos.y - (pos.y + 2)) < 1.8f && Common.Rnd(100, this) < 15) {
						if (Common.Rnd(100, this) < 60) {
							setState(item.aiAntiAir);
						}
						else {
							setState(GameObj.AIJUMP);	
						}
						sendAction();
						return;
					}
					if (targetDistZ < 2 && distY < 2.5f) {
						if (dist < 4 && Common.Rnd(100, this) < 3) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * 1f * GameUI.aiJumpSpeedRatio;
							sendAction();
							return;
						}
						if (dist < item.aiAttackRange.x && Common.Rnd(100, this) < item.aiAttackPercent) {
							setState(attackState);
							if (targetObj.pos.y < pos.y || Common.Rnd(100, this) < 40) {
								setState(GameObj.S_LOWATTACK);
							}
							sendAction();
							return;
						}
						if (dist < 5 && Common.Rnd(100, this) < 4) {
							setState(item.aiCreativeAttack);
							sendAction();
							return;
						}	
						if (dist < 6 && Common.Rnd(100, this) < 4) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * 1f * GameUI.aiJumpSpeedRatio;
							sendAction();
							return;
						}
						if (dist < 7 && Common.Rnd(100, this) < 3) {
							setState(GameObj.AIROLL);
							sendAction();
							return;
						}						
						if (dist < 6 && Common.Rnd(100, this) < 3) {
							angle += Mathf.PI;
							transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);
							setState(GameObj.AIROLL);
							sendAction();
							return;
						}
					}
				}
			}			
		}

		// Boss walker with a close-range block, super, grab and frequent jumps.
		if (state == GameObj.AI_NAMELESS) {
			if (stateFrame == 1) {
				defaultState = state;
				if (objLink.Length > 0) {
					GameObj objTail = objLink[0].GetComponent<GameObj>();
					objTail.pos.y = objTail.spawnPos.y - 10;
				}
				isBlockReady = true;
				grav.y = -.01f;
				MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
				for (int i=0; i<renderers.Length; i++) {
					renderers[i].enabled = true;
				}					
			}
			doAnim(walkAnim, Common.getDist3(pos,oldPos)*15);
			if (targetObj == null || targetObj.hp <= 0) {
				doAIFollow();
				return;
			}
			
			if (control.isGrounded) {
				vel.y = 0;		
			}
			
			if (stateFrame % 150 == 1 && targetObj){
				dirX = (pos.x < targetObj.pos.x) ? 1 : -1;
				dirZ = (pos.z < targetObj.pos.z) ? 1 : -1;		
				angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);
				targetAngle = angle + -1 + Common.Rnd(2f, this);
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio*1;
				targetDist = 3 + Common.Rnd(4);
				doAnim(walkAnim, 0.8f);
				if (Common.Rnd(100, this) < 40) {
					targetAngle = Mathf.Atan2(dirX, dirZ * 0.3f);	
					targetDist = item.aiAttackRange.x-0.5f;
					walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio*1.5f;
				}
				if (Common.Rnd(100, this) < 15) {
					walkSpeed = defaultWalkSpeed * 1.5f;
					targetAngle += 3;
				}
			}
			if (stateFrame % 20 == 1) {
				if (targetObj.state == GameObj.S_FALL) {
					targetDist = 5+Common.Rnd(6);
				}
				angle = Common.turnTo(angle, targetAngle, 1);
				if (Common.FrameCount() > aiLockWalkFrame) {
					targetPos = targetObj.pos + new Vector3(Mathf.Sin(angle) * -targetDist, 0, Mathf.Cos(angle) * -targetDist * 0.8f);
				}
			}
			if (doPlatformAI()) {
				return;	
			}
			if (isPlatformer) {
				targetPos.z = pos.z;
			}
			vel.x = vel.z = 0;
			if (pos.x + walkSpeed < targetPos.x) {
				vel.x = walkSpeed;
			}					
			if (pos.x - walkSpeed > targetPos.x) {
				vel.x = -walkSpeed;
			}					
			if (pos.z + walkSpeed < targetPos.z) {
				vel.z = walkSpeed * 1.3f;
			}
			if (pos.z - walkSpeed > targetPos.z) {
				vel.z = -walkSpeed * 1.3f;
			}
			if (Mathf.Abs(pos.x - targetPos.x) < walkSpeed && Mathf.Abs(pos.z - targetPos.z) < walkSpeed) {
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
			}   
			
			angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);	
			transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);
			
			if (stateFrame % thinkInterval == 1 && control.isGrounded) {
				if (ownerID == Common.getMyPlayerID() || targetID == Common.getMyPlayerID()) {
					GameObj fireball = MapManager.getClosestFireball(this);
					float dist = Common.getDist(targetObj.pos.x - pos.x, targetObj.pos.z - pos.z);
					float distY = Mathf.Abs(targetObj.pos.y - pos.y);
					// A projectile within 2 always gets an answer: aiAntiBall on 30%, otherwise a
					// block.
					if (fireball && Common.getDist3(fireball.pos - pos) < 2) {
						if (Common.Rnd(100, this) < 30) {
							setState(item.aiAntiBall);
						}
						else {
							setState(GameObj.S_BLOCK);
						}
						shakeDelay = 0;
						return;
					}
					if (fireball && Common.getDist3(fireball.pos + fireball.vel * 2 - pos) > 2.5f && Common.getDist3(fireball.pos + fireball.vel * 5 - pos) < 5f && Mathf.Abs(fireball.pos.y - pos.y) < 2 && Common.Rnd(100, this) < 60) {
						if (Common.Rnd(100, this) < 60) {
							setState(GameObj.AI_SHORTJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * 1.2f * GameUI.aiJumpSpeedRatio;
						}
						else {
							setState(item.aiAntiBall);
						}
						sendAction();
						return;
					}
					if (wakeFrame+2 >= Common.FrameCount() && Mathf.Abs(targetObj.pos.x - pos.x) < 2.5f && Mathf.Abs(targetObj.pos.z - pos.z) < 2 && Common.Rnd(100, this) < item.aiWakePercent) {
						snapAngle();
						setState(item.aiCounterAttack);
						sendAction();
						return;
					}
					// Anti-air fires on 40%, split 60/40 between aiAntiAir and a jump, which gives
					// 24% and 16% of qualifying think frames.
					if (dist < 4 && Mathf.Abs(targetObj.pos.y - (pos.y + 2)) < 1.8f && Common.Rnd(100, this) < 40) {
						if (Common.Rnd(100, this) < 60) {
							setState(item.aiAntiAir);
						}
						else {
							setState(GameObj.AIJUMP);	
						}
						sendAction();
						return;
					}
					if (targetDistZ < 2 && distY < 2.5f) {
						// The super fires on 40% between 2 and 5 units after aiSuperFrame.
						if (Common.FrameCount() > aiSuperFrame && item.hasSuper && dist > 2 && dist < 5 && Common.Rnd(100, this) < 40) {
							setState(GameObj.S_SUPER);
							sendAction();
							return;
						}						
						if (distY < 2 && item.aiGrabAnim != "" && dist < 2.5f && Common.Rnd(100, this) < item.aiGrabPercent) {
							setState(GameObj.AI_GRAB);
							sendAction();
							return;
						}
						// A jump at 20% within 4 units is tried before the plain attack.
						if (dist < 4 && Common.Rnd(100, this) < 20) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * 1.2f * GameUI.aiJumpSpeedRatio;
							sendAction();
							return;
						}
						if (dist < item.aiAttackRange.x && Common.Rnd(100, this) < item.aiAttackPercent) {
							setState(attackState);
							if (targetObj.pos.y < pos.y || Common.Rnd(100, this) < 40) {
								setState(GameObj.S_LOWATTACK);
							}
							sendAction();
							return;
						}
						if (dist > 3 && dist < 6 && Common.Rnd(100, this) < 15) {
							setState(item.aiBallAttack);
							sendAction();
							return;
						}
						if (dist < 7 && Common.Rnd(100, this) < 12) {
							setState(item.aiCreativeAttack);
							sendAction();
							return;
						}	
						// Another jump toward the target fires on 10% within 7 units, after the
						// shot and creative rolls.
						if (dist < 7 && Common.Rnd(100, this) < 10) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * 1.2f * GameUI.aiJumpSpeedRatio;
							sendAction();
							return;
						}
						if (dist < 5 && Common.Rnd(100, this) < 6) {
							setState(GameObj.AIJUMP);
							sendAction();
							return;
						}															
						if (dist < 7 && Common.Rnd(100, this) < 10) {
							setState(GameObj.AIROLL);
							sendAction();
							return;
						}												
						if (dist < 6 && Common.Rnd(100, this) < 4) {
							angle += Mathf.PI;
							transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);
							setState(GameObj.AIROLL);
							sendAction();
							return;
						}
					}
				}
			}			
		}	


		// Boss walker like AI_NAMELESS, with shots favoured between 3 and 6 units.
		if (state == GameObj.AI_SHMEENIS) {
			if (stateFrame == 1) {
				defaultState = state;
				if (objLink.Length > 0) {
					GameObj objPack = objLink[0].GetComponent<GameObj>();
					objPack.pos.y = objPack.spawnPos.y - 10;
				}
				isBlockReady = true;
				grav.y = -.01f;
				MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
				for (int i=0; i<renderers.Length; i++) {
					renderers[i].enabled = true;
				}					
			}
			doAnim(walkAnim, Common.getDist3(pos,oldPos)*15);
			if (targetObj == null || targetObj.hp <= 0) {
				doAIFollow();
				return;
			}
			
			if (control.isGrounded) {
				vel.y = 0;		
			}
			
			if (stateFrame % 150 == 1 && targetObj){
				dirX = (pos.x < targetObj.pos.x) ? 1 : -1;
				dirZ = (pos.z < targetObj.pos.z) ? 1 : -1;		
				angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);
				targetAngle = angle + -1 + Common.Rnd(2f, this);
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio*1;
				targetDist = 3 + Common.Rnd(4);
				doAnim(walkAnim, 0.8f);
				if (Common.Rnd(100, this) < 40) {
					targetAngle = Mathf.Atan2(dirX, dirZ * 0.3f);	
					targetDist = item.aiAttackRange.x-0.5f;
					walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio*1.5f;
				}
				if (Common.Rnd(100, this) < 15) {
					walkSpeed = defaultWalkSpeed * 1.5f;
					targetAngle += 3;
				}
			}
			if (stateFrame % 20 == 1) {
				if (targetObj.state == GameObj.S_FALL) {
					targetDist = 5+Common.Rnd(6);
				}
				angle = Common.turnTo(angle, targetAngle, 1);
				if (Common.FrameCount() > aiLockWalkFrame) {
					targetPos = targetObj.pos + new Vector3(Mathf.Sin(angle) * -targetDist, 0, Mathf.Cos(angle) * -targetDist * 0.8f);
				}
			}
			if (doPlatformAI()) {
				return;	
			}
			if (isPlatformer) {
				targetPos.z = pos.z;
			}
			vel.x = vel.z = 0;
			if (pos.x + walkSpeed < targetPos.x) {
				vel.x = walkSpeed;
			}					
			if (pos.x - walkSpeed > targetPos.x) {
				vel.x = -walkSpeed;
			}					
			if (pos.z + walkSpeed < targetPos.z) {
				vel.z = walkSpeed * 1.3f;
			}
			if (pos.z - walkSpeed > targetPos.z) {
				vel.z = -walkSpeed * 1.3f;
			}
			if (Mathf.Abs(pos.x - targetPos.x) < walkSpeed && Mathf.Abs(pos.z - targetPos.z) < walkSpeed) {
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
			}   
			
			angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);	
			transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);
			
			if (stateFrame % thinkInterval == 1 && control.isGrounded) {
				if (ownerID == Common.getMyPlayerID() || targetID == Common.getMyPlayerID()) {
					GameObj fireball = MapManager.getClosestFireball(this);
					float dist = Common.getDist(targetObj.pos.x - pos.x, targetObj.pos.z - pos.z);
					float distY = Mathf.Abs(targetObj.pos.y - pos.y);
					if (fireball && Common.getDist3(fireball.pos - pos) < 2) {
						if (Common.Rnd(100, this) < 30) {
							setState(item.aiAntiBall);
						}
						else {
							setState(GameObj.S_BLOCK);
						}
						shakeDelay = 0;
						return;
					}
					// The closing projectile test rolls 35% here.
					if (fireball && Common.getDist3(fireball.pos + fireball.vel * 2 - pos) > 2.5f && Common.getDist3(fireball.pos + fireball.vel * 5 - pos) < 5f && Mathf.Abs(fireball.pos.y - pos.y) < 2 && Common.Rnd(100, this) < 35) {
						if (Common.Rnd(100, this) < 60) {
							setState(GameObj.AI_SHORTJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * 1.2f * GameUI.aiJumpSpeedRatio;
						}
						else {
							setState(item.aiAntiBall);
						}
						sendAction();
						return;
					}
					if (wakeFrame+2 >= Common.FrameCount() && Mathf.Abs(targetObj.pos.x - pos.x) < 2.5f && Mathf.Abs(targetObj.pos.z - pos.z) < 2 && Common.Rnd(100, this) < item.aiWakePercent) {
						snapAngle();
						setState(item.aiCounterAttack);
						sendAction();
						return;
					}					
					// The anti-air window reaches 4.5 units, but only 30% of its 30% roll becomes
					// aiAntiAir. That is 9% anti-air and 21% jumps.
					if (dist < 4.5f && Mathf.Abs(targetObj.pos.y - (pos.y + 2)) < 1.8f && Common.Rnd(100, this) < 30) {
						if (Common.Rnd(100, this) < 30) {
							setState(item.aiAntiAir);
						}
						else {
							setState(GameObj.AIJUMP);	
						}
						sendAction();
						return;
					}
					if (targetDistZ < 2 && distY < 2.5f) {
						// The super fires on 30% between 3 and 6 units after aiSuperFrame.
						if (Common.FrameCount() > aiSuperFrame && item.hasSuper && dist > 3 && dist < 6 && Common.Rnd(100, this) < 30) {
							setState(GameObj.S_SUPER);
							sendAction();
							return;
						}						
						if (distY < 2 && item.aiGrabAnim != "" && dist < 2.5f && Common.Rnd(100, this) < item.aiGrabPercent) {
							setState(GameObj.AI_GRAB);
							sendAction();
							return;
						}
						if (dist < 4 && Common.Rnd(100, this) < 13) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * 1.2f * GameUI.aiJumpSpeedRatio;
							sendAction();
							return;
						}
						if (dist < item.aiAttackRange.x && Common.Rnd(100, this) < item.aiAttackPercent) {
							setState(attackState);
							if (targetObj.pos.y < pos.y || Common.Rnd(100, this) < 40) {
								setState(GameObj.S_LOWATTACK);
							}
							sendAction();
							return;
						}
						// The shot fires on 23% between 3 and 6 units.
						if (dist > 3 && dist < 6 && Common.Rnd(100, this) < 23) {
							setState(item.aiBallAttack);
							sendAction();
							return;
						}
						if (dist < 5 && Common.Rnd(100, this) < 10) {
							setState(item.aiCreativeAttack);
							sendAction();
							return;
						}	

						if (dist < 6 && Common.Rnd(100, this) < 8) {
							setState(GameObj.AI_SHORTJUMP);	
							if (!isPlatformer) {
								// This short hop adds z drift only; the hop's first frame sets its
								// own velocity.
								vel.z = dirZ * defaultWalkSpeed * GameUI.aiJumpSpeedRatio;
							}
							sendAction();
							return;
						}
						if (dist < 5 && Common.Rnd(100, this) < 4) {
							setState(GameObj.AIJUMP);
							sendAction();
							return;
						}											
						if (dist < 7 && Common.Rnd(100, this) < 3) {
							setState(GameObj.AIROLL);
							sendAction();
							return;
						}												
						if (dist < 6 && Common.Rnd(100, this) < 3) {
							angle += Mathf.PI;
							transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);
							setState(GameObj.AIROLL);
							sendAction();
							return;
						}
					}
				}
			}			
		}	

		// Boss walker that favours its super and shots from a wider stand-off.
		if (state == GameObj.AI_HANGER) {
			if (stateFrame == 1) {
				defaultState = state;
				if (objLink.Length > 0) {
					GameObj objPack = objLink[0].GetComponent<GameObj>();
					objPack.pos.y = objPack.spawnPos.y - 10;
				}
				isBlockReady = true;
				grav.y = -.01f;
				MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
				for (int i=0; i<renderers.Length; i++) {
					renderers[i].enabled = true;
				}					
			}
			doAnim(walkAnim, Common.getDist3(pos,oldPos)*15);
			if (targetObj == null || targetObj.hp <= 0) {
				doAIFollow();
				return;
			}
			
			if (control.isGrounded) {
				vel.y = 0;		
			}
			
			if (stateFrame % 150 == 1 && targetObj){
				dirX = (pos.x < targetObj.pos.x) ? 1 : -1;
				dirZ = (pos.z < targetObj.pos.z) ? 1 : -1;		
				angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);
				targetAngle = angle + -1 + Common.Rnd(2f, this);
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
				// The free stand-off is 4 plus Common.Rnd(4).
				targetDist = 4 + Common.Rnd(4);
				doAnim(walkAnim, 0.8f);
				if (Common.Rnd(100, this) < 40) {
					targetAngle = Mathf.Atan2(dirX, dirZ * 0.3f);	
					targetDist = item.aiAttackRange.x-0.5f;
					walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio*1.5f;
				}
				if (Common.Rnd(100, this) < 15) {

					walkSpeed = defaultWalkSpeed * 1.5f;
					targetAngle += 3;
				}
			}
			if (stateFrame % 20 == 1) {
				if (targetObj.state == GameObj.S_FALL) {
					targetDist = 5+Common.Rnd(6);
				}
				angle = Common.turnTo(angle, targetAngle, 1);
				if (Common.FrameCount() > aiLockWalkFrame) {
					targetPos = targetObj.pos + new Vector3(Mathf.Sin(angle) * -targetDist, 0, Mathf.Cos(angle) * -targetDist * 0.8f);
				}
			}
			if (doPlatformAI()) {
				return;	
			}
			if (isPlatformer) {
				targetPos.z = pos.z;
			}
			if (isPlatformer) {
				targetPos.z = pos.z;
			}
			vel.x = vel.z = 0;
			if (pos.x + walkSpeed < targetPos.x) {
				vel.x = walkSpeed;
			}					
			if (pos.x - walkSpeed > targetPos.x) {
				vel.x = -walkSpeed;
			}					
			if (pos.z + walkSpeed < targetPos.z) {
				vel.z = walkSpeed * 1.3f;
			}
			if (pos.z - walkSpeed > targetPos.z) {
				vel.z = -walkSpeed * 1.3f;
			}
			if (Mathf.Abs(pos.x - targetPos.x) < walkSpeed && Mathf.Abs(pos.z - targetPos.z) < walkSpeed) {
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
			}   
			
			angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);	
			transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);
			
			if (stateFrame % thinkInterval == 1 && control.isGrounded) {
				if (ownerID == Common.getMyPlayerID() || targetID == Common.getMyPlayerID()) {
					GameObj fireball = MapManager.getClosestFireball(this);
					float dist = Common.getDist(targetObj.pos.x - pos.x, targetObj.pos.z - pos.z);
					float distY = Mathf.Abs(targetObj.pos.y - pos.y);
					if (fireball && Common.getDist3(fireball.pos - pos) < 2) {
						if (Common.Rnd(100, this) < 30) {
							setState(item.aiAntiBall);
						}
						else {
							setState(GameObj.S_BLOCK);
						}
						shakeDelay = 0;
						return;
					}
					// The closing projectile test rolls only 22% here.
					if (fireball && Common.getDist3(fireball.pos + fireball.vel * 2 - pos) > 2.5f && Common.getDist3(fireball.pos + fireball.vel * 5 - pos) < 5f && Mathf.Abs(fireball.pos.y - pos.y) < 2 && Common.Rnd(100, this) < 22) {
						if (Common.Rnd(100, this) < 60) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * 1.2f * GameUI.aiJumpSpeedRatio;
						}
						else {
							setState(item.aiAntiBall);
						}
						sendAction();
						return;
					}
					// The wake counter uses ground-plane dist under 2.3 and a height window of 2
					// around a point 1 above the feet.
					if (wakeFrame+2 >= Common.FrameCount() && dist < 2.3f && Mathf.Abs(targetObj.pos.y - (pos.y + 1)) < 2 && Common.Rnd(100, this) < item.aiWakePercent) {
						setState(item.aiCounterAttack);
						sendAction();
						return;
					}					
					// Anti-air fires on 10%, and 70% of those use aiAntiAir: 7% anti-air and 3%
					// jumps.
					if (dist < 4 && Mathf.Abs(targetObj.pos.y - (pos.y + 3)) < 2 && Common.Rnd(100, this) < 10) {
						if (Common.Rnd(100, this) < 70) {
							setState(item.aiAntiAir);
						}
						else {
							setState(GameObj.AIJUMP);	
						}
						sendAction();
						return;
					}
					// The super needs the z gap under 2 but no height check.
					if (targetDistZ < 2 && Common.FrameCount() > aiSuperFrame && item.hasSuper && dist < 4 && Common.Rnd(100, this) < 50) {
						setState(GameObj.S_SUPER);
						sendAction();
						return;
					}
					if (targetDistZ < 2 && distY < 2.5f) {
						if (distY < 2 && item.aiGrabAnim != "" && dist < 2.5f && Common.Rnd(100, this) < item.aiGrabPercent) {
							setState(GameObj.AI_GRAB);
							sendAction();
							return;
						}
						if (dist < 4 && Common.Rnd(100, this) < 7) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							// Backward hop: vel.x points away from the target.
							vel.x = dirX * defaultWalkSpeed * -1 * GameUI.aiJumpSpeedRatio;
							sendAction();
							return;
						}
						if (dist < item.aiAttackRange.x && Common.Rnd(100, this) < item.aiAttackPercent) {
							setState(attackState);
							if (targetObj.pos.y < pos.y || Common.Rnd(100, this) < 40) {
								setState(GameObj.S_LOWATTACK);
							}
							sendAction();
							return;
						}
						// The shot fires on 24% between 2 and 7 units.
						if (dist > 2 && dist < 7 && Common.Rnd(100, this) < 24) {
							setState(item.aiBallAttack);
							sendAction();
							return;
						}
						if (dist < 5 && Common.Rnd(100, this) < 5) {
							setState(item.aiCreativeAttack);
							sendAction();
							return;
						}	
						// A forward jump at plain speed fires on 9% between 5 and 7 units.
						if (dist > 5 && dist < 7 && Common.Rnd(100, this) < 9) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * 1 * GameUI.aiJumpSpeedRatio;
							sendAction();
							return;
						}
						// The plain jump between 3 and 6 units is the last option, on 4%.
						if (dist > 3 && dist < 6 && Common.Rnd(100, this) < 4) {
							setState(GameObj.AIJUMP);
							sendAction();
							return;
						}							
					}
				}
			}			
		}		

		// Boss walker like AI_HANGER, with fewer shots and more rolls.
		if (state == GameObj.AI_JACOB) {
			if (stateFrame == 1) {
				defaultState = state;
				if (objLink.Length > 0) {
					GameObj objPack = objLink[0].GetComponent<GameObj>();
					objPack.pos.y = objPack.spawnPos.y - 10;
				}
				isBlockReady = true;
				grav.y = -.01f;
				MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
				for (int i=0; i<renderers.Length; i++) {
					renderers[i].enabled = true;
				}					
			}
			doAnim(walkAnim, Common.getDist3(pos,oldPos)*15);
			if (targetObj == null || targetObj.hp <= 0) {
				doAIFollow();
				return;
			}
			
			if (control.isGrounded) {
				vel.y = 0;		
			}
			
			if (stateFrame % 150 == 1 && targetObj){
				dirX = (pos.x < targetObj.pos.x) ? 1 : -1;
				dirZ = (pos.z < targetObj.pos.z) ? 1 : -1;		
				angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);
				targetAngle = angle + -1 + Common.Rnd(2f, this);
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
				targetDist = 4 + Common.Rnd(4);
				doAnim(walkAnim, 0.8f);
				if (Common.Rnd(100, this) < 40) {
					targetAngle = Mathf.Atan2(dirX, dirZ * 0.3f);	
					targetDist = item.aiAttackRange.x-0.5f;
					walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio*1.5f;
				}
				if (Common.Rnd(100, this) < 15) {
					walkSpeed = defaultWalkSpeed * 1.5f;
					targetAngle += 3;
				}
			}
			if (stateFrame % 20 == 1) {
				if (targetObj.state == GameObj.S_FALL) {
					targetDist = 5+Common.Rnd(6);
				}
				angle = Common.turnTo(angle, targetAngle, 1);
				if (Common.FrameCount() > aiLockWalkFrame) {
					targetPos = targetObj.pos + new Vector3(Mathf.Sin(angle) * -targetDist, 0, Mathf.Cos(angle) * -targetDist * 0.8f);
				}
			}
			if (doPlatformAI()) {
				return;	
			}
			if (isPlatformer) {
				targetPos.z = pos.z;
			}
			vel.x = vel.z = 0;
			if (pos.x + walkSpeed < targetPos.x) {
				vel.x = walkSpeed;
			}					
			if (pos.x - walkSpeed > targetPos.x) {
				vel.x = -walkSpeed;
			}					
			if (pos.z + walkSpeed < targetPos.z) {
				vel.z = walkSpeed * 1.3f;
			}
			if (pos.z - walkSpeed > targetPos.z) {
				vel.z = -walkSpeed * 1.3f;
			}
			if (Mathf.Abs(pos.x - targetPos.x) < walkSpeed && Mathf.Abs(pos.z - targetPos.z) < walkSpeed) {
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
			}   
			
			angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);	
			transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);
			
			if (stateFrame % thinkInterval == 1 && control.isGrounded) {
				if (ownerID == Common.getMyPlayerID() || targetID == Common.getMyPlayerID()) {
					GameObj fireball = MapManager.getClosestFireball(this);
					float dist = Common.getDist(targetObj.pos.x - pos.x, targetObj.pos.z - pos.z);
					float distY = Mathf.Abs(targetObj.pos.y - pos.y);
					if (fireball && Common.getDist3(fireball.pos - pos) < 2) {
						if (Common.Rnd(100, this) < 30) {
							setState(item.aiAntiBall);
						}
						else {
							setState(GameObj.S_BLOCK);
						}
						shakeDelay = 0;
						return;
					}
					if (fireball && Common.getDist3(fireball.pos + fireball.vel * 2 - pos) > 2.5f && Common.getDist3(fireball.pos + fireball.vel * 5 - pos) < 5f && Mathf.Abs(fireball.pos.y - pos.y) < 2 && Common.Rnd(100, this) < 22) {
						if (Common.Rnd(100, this) < 60) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * 1.2f * GameUI.aiJumpSpeedRatio;
						}
						else {
							setState(item.aiAntiBall);
						}
						sendAction();
						return;
					}
					if (wakeFrame+2 >= Common.FrameCount() && dist < 2.3f && Mathf.Abs(targetObj.pos.y - (pos.y + 1)) < 2 && Common.Rnd(100, this) < item.aiWakePercent) {
						setState(item.aiCounterAttack);
						sendAction();
						return;
					}					
					if (dist < 4 && Mathf.Abs(targetObj.pos.y - (pos.y + 3)) < 2 && Common.Rnd(100, this) < 10) {
						// Only 30% of anti-air triggers use aiAntiAir here; the other 70% jump.
						if (Common.Rnd(100, this) < 30) {
							setState(item.aiAntiAir);
						}
						else {
							setState(GameObj.AIJUMP);	
						}
						sendAction();
						return;
					}
					if (targetDistZ < 2 && distY < 2.5f) {
						if (Common.FrameCount() > aiSuperFrame && item.hasSuper && dist < 4 && Common.Rnd(100, this) < 50) {
							setState(GameObj.S_SUPER);
							sendAction();
							return;
						}
						if (distY < 2 && item.aiGrabAnim != "" && dist < 2.5f && Common.Rnd(100, this) < item.aiGrabPercent) {
							setState(GameObj.AI_GRAB);
							sendAction();
							return;
						}
						if (dist < 4 && Common.Rnd(100, this) < 7) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							// The backward hop fires on 7% within 4 units.
							vel.x = dirX * defaultWalkSpeed * -1 * GameUI.aiJumpSpeedRatio;
							sendAction();
							return;
						}
						if (dist < item.aiAttackRange.x && Common.Rnd(100, this) < item.aiAttackPercent) {
							setState(attackState);
							if (targetObj.pos.y < pos.y || Common.Rnd(100, this) < 40) {
								setState(GameObj.S_LOWATTACK);
							}
							sendAction();
							return;
						}
						// The shot fires on 14% between 2 and 7 units.
						if (dist > 2 && dist < 7 && Common.Rnd(100, this) < 14) {
							setState(item.aiBallAttack);
							sendAction();
							return;
						}
						if (dist < 5 && Common.Rnd(100, this) < 7) {
							setState(item.aiCreativeAttack);
							sendAction();
							return;
						}	
						if (dist > 5 && dist < 7 && Common.Rnd(100, this) < 4) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * 1 * GameUI.aiJumpSpeedRatio;
							sendAction();
							return;
						}
						if (dist > 3 && dist < 6 && Common.Rnd(100, this) < 3) {
							setState(GameObj.AIJUMP);
							sendAction();
							return;
						}											
						// The roll fires on 5%, then a retreat roll on 4%, both within 6 units.
						if (dist < 6 && Common.Rnd(100, this) < 5) {
							setState(GameObj.AIROLL);
							sendAction();
							return;
						}		
						if (dist < 6 && Common.Rnd(100, this) < 4) {
							angle += Mathf.PI;
							transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);
							setState(GameObj.AIROLL);
							sendAction();
							return;
						}
					}
				}
			}			
		}				
		// Boss walker that adds frequent low attacks at mid range.
		if (state == GameObj.AI_MESSENGER) {
			if (stateFrame == 1) {
				defaultState = state;
				if (objLink.Length > 0) {
					GameObj objPack = objLink[0].GetComponent<GameObj>();
					objPack.pos.y = objPack.spawnPos.y - 10;
				}
				isBlockReady = true;
				grav.y = -.01f;
				MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
				for (int i=0; i<renderers.Length; i++) {
					renderers[i].enabled = true;
				}					
			}
			doAnim(walkAnim, Common.getDist3(pos,oldPos)*15);
			if (targetObj == null || targetObj.hp <= 0) {
				doAIFollow();
				return;
			}
			
			if (control.isGrounded) {
				vel.y = 0;		
			}
			
			if (stateFrame % 150 == 1 && targetObj){
				dirX = (pos.x < targetObj.pos.x) ? 1 : -1;
				dirZ = (pos.z < targetObj.pos.z) ? 1 : -1;		
				angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);
				targetAngle = angle + -1 + Common.Rnd(2f, this);
				// The free stand-off is 4 plus Common.Rnd(4). Unlike AI_JACOB, this replan does
				// not set a 0.8 walk animation speed.
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
				targetDist = 4 + Common.Rnd(4);
				if (Common.Rnd(100, this) < 40) {
					targetAngle = Mathf.Atan2(dirX, dirZ * 0.3f);	
					targetDist = item.aiAttackRange.x-0.5f;
					walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio*1.5f;
				}
				if (Common.Rnd(100, this) < 15) {
					walkSpeed = defaultWalkSpeed * 1.5f;
					targetAngle += 3;
				}
			}
			if (stateFrame % 20 == 1) {
				if (targetObj.state == GameObj.S_FALL) {
					targetDist = 5+Common.Rnd(6);
				}
				angle = Common.turnTo(angle, targetAngle, 1);
				if (Common.FrameCount() > aiLockWalkFrame) {
					targetPos = targetObj.pos + new Vector3(Mathf.Sin(angle) * -targetDist, 0, Mathf.Cos(angle) * -targetDist * 0.8f);
				}
			}
			if (doPlatformAI()) {
				return;	
			}
			if (isPlatformer) {
				targetPos.z = pos.z;
			}
			vel.x = vel.z = 0;
			if (pos.x + walkSpeed < targetPos.x) {
				vel.x = walkSpeed;
			}					
			if (pos.x - walkSpeed > targetPos.x) {
				vel.x = -walkSpeed;
			}					
			if (pos.z + walkSpeed < targetPos.z) {
				vel.z = walkSpeed * 1.3f;
			}
			if (pos.z - walkSpeed > targetPos.z) {
				vel.z = -walkSpeed * 1.3f;
			}
			if (Mathf.Abs(pos.x - targetPos.x) < walkSpeed && Mathf.Abs(pos.z - targetPos.z) < walkSpeed) {
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
			}   
			
			angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);	
			transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);
			
			if (stateFrame % thinkInterval == 1 && control.isGrounded) {
				if (ownerID == Common.getMyPlayerID() || targetID == Common.getMyPlayerID()) {
					GameObj fireball = MapManager.getClosestFireball(this);
					float dist = Common.getDist(targetObj.pos.x - pos.x, targetObj.pos.z - pos.z);
					float distY = Mathf.Abs(targetObj.pos.y - pos.y);
					if (fireball && Common.getDist3(fireball.pos - pos) < 2) {
						if (Common.Rnd(100, this) < 30) {
							setState(item.aiAntiBall);
						}
						else {
							setState(GameObj.S_BLOCK);
						}
						shakeDelay = 0;
						return;
					}
					if (fireball && Common.getDist3(fireball.pos + fireball.vel * 2 - pos) > 2.5f && Common.getDist3(fireball.pos + fireball.vel * 5 - pos) < 5f && Mathf.Abs(fireball.pos.y - pos.y) < 2 && Common.Rnd(100, this) < 22) {
						if (Common.Rnd(100, this) < 60) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * 1.2f * GameUI.aiJumpSpeedRatio;
						}
						else {
							setState(item.aiAntiBall);
						}
						sendAction();
						return;
					}
					if (wakeFrame+2 >= Common.FrameCount() && dist < 2.3f && Mathf.Abs(targetObj.pos.y - (pos.y + 1)) < 2 && Common.Rnd(100, this) < item.aiWakePercent) {
						setState(item.aiCounterAttack);
						sendAction();
						return;
					}					
					// Anti-air fires on 15%, and 70% of those use aiAntiAir.
					if (dist < 4 && Mathf.Abs(targetObj.pos.y - (pos.y + 3)) < 2 && Common.Rnd(100, this) < 15) {
						if (Common.Rnd(100, this) < 70) {
							setState(item.aiAntiAir);
						}
						else {
							setState(GameObj.AIJUMP);	
						}
						sendAction();
						return;
					}
					if (targetDistZ < 2 && distY < 2.5f) {
						// The super fires on 15% within 5 units.
						if (Common.FrameCount() > aiSuperFrame && item.hasSuper && dist < 5 && Common.Rnd(100, this) < 15) {
							setState(GameObj.S_SUPER);
							sendAction();
							return;
						}						
						if (distY < 2 && item.aiGrabAnim != "" && dist < 2.5f && Common.Rnd(100, this) < item.aiGrabPercent) {
							setState(GameObj.AI_GRAB);
							sendAction();
							return;
						}
						if (dist < 4 && Common.Rnd(100, this) < 5) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							// The backward hop fires on 5% within 4 units.
							vel.x = dirX * defaultWalkSpeed * -1 * GameUI.aiJumpSpeedRatio;
							sendAction();
							return;
						}
						if (dist < item.aiAttackRange.x && Common.Rnd(100, this) < item.aiAttackPercent) {
							setState(attackState);
							if (targetObj.pos.y < pos.y || Common.Rnd(100, this) < 40) {
								setState(GameObj.S_LOWATTACK);
							}
							sendAction();
							return;
						}
						if (dist > 2 && dist < 7 && Common.Rnd(100, this) < 14) {
							setState(item.aiBallAttack);
							sendAction();
							return;
						}						
						// Low attack on an 18% roll anywhere within 7 units.
						if (dist < 7 && Common.Rnd(100, this) < 18) {
							setState(GameObj.S_LOWATTACK);
							sendAction();
							return;
						}
						if (dist < 6 && Common.Rnd(100, this) < 6) {
							setState(item.aiCreativeAttack);
							sendAction();
							return;
						}
						if (dist > 5 && dist < 7 && Common.Rnd(100, this) < 4) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * 1 * GameUI.aiJumpSpeedRatio;
							sendAction();
							return;
						}
						if (dist > 3 && dist < 6 && Common.Rnd(100, this) < 3) {
							setState(GameObj.AIJUMP);
							sendAction();
							return;
						}											
					}
				}
			}			
		}				
		// Same choices as AI_MESSENGER, with no linked object to reset on entry.
		if (state == GameObj.AI_ENVOY) {
			if (stateFrame == 1) {
				defaultState = state;
				isBlockReady = true;
				grav.y = -.01f;
				MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
				for (int i=0; i<renderers.Length; i++) {
					renderers[i].enabled = true;
				}					
			}
			doAnim(walkAnim, Common.getDist3(pos,oldPos)*15);
			if (targetObj == null || targetObj.hp <= 0) {
				doAIFollow();
				return;
			}
			
			if (control.isGrounded) {
				vel.y = 0;		
			}
			
			if (stateFrame % 150 == 1 && targetObj){
				dirX = (pos.x < targetObj.pos.x) ? 1 : -1;
				dirZ = (pos.z < targetObj.pos.z) ? 1 : -1;		
				angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);
				targetAngle = angle + -1 + Common.Rnd(2f, this);
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
				targetDist = 4 + Common.Rnd(4);
				if (Common.Rnd(100, this) < 40) {
					targetAngle = Mathf.Atan2(dirX, dirZ * 0.3f);	
					targetDist = item.aiAttackRange.x-0.5f;
					walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio*1.5f;
				}
				if (Common.Rnd(100, this) < 15) {
					walkSpeed = defaultWalkSpeed * 1.5f;
					targetAngle += 3;
				}
			}
			if (stateFrame % 20 == 1) {
				if (targetObj.state == GameObj.S_FALL) {
					targetDist = 5+Common.Rnd(6);
				}
				angle = Common.turnTo(angle, targetAngle, 1);
				if (Common.FrameCount() > aiLockWalkFrame) {
					targetPos = targetObj.pos + new Vector3(Mathf.Sin(angle) * -targetDist, 0, Mathf.Cos(angle) * -targetDist * 0.8f);
				}
			}
			if (doPlatformAI()) {
				return;	
			}
			if (isPlatformer) {
				targetPos.z = pos.z;
			}
			vel.x = vel.z = 0;
			if (pos.x + walkSpeed < targetPos.x) {
				vel.x = walkSpeed;
			}					
			if (pos.x - walkSpeed > targetPos.x) {
				vel.x = -walkSpeed;
			}					
			if (pos.z + walkSpeed < targetPos.z) {
				vel.z = walkSpeed * 1.3f;
			}
			if (pos.z - walkSpeed > targetPos.z) {
				vel.z = -walkSpeed * 1.3f;
			}
			if (Mathf.Abs(pos.x - targetPos.x) < walkSpeed && Mathf.Abs(pos.z - targetPos.z) < walkSpeed) {
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
			}   
			
			angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);	
			transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);
			
			if (stateFrame % thinkInterval == 1 && control.isGrounded) {
				if (ownerID == Common.getMyPlayerID() || targetID == Common.getMyPlayerID()) {
					GameObj fireball = MapManager.getClosestFireball(this);
					float dist = Common.getDist(targetObj.pos.x - pos.x, targetObj.pos.z - pos.z);
					float distY = Mathf.Abs(targetObj.pos.y - pos.y);
					if (fireball && Common.getDist3(fireball.pos - pos) < 2) {
						if (Common.Rnd(100, this) < 30) {
							setState(item.aiAntiBall);
						}
						else {
							setState(GameObj.S_BLOCK);
						}
						shakeDelay = 0;
						return;
					}
					if (fireball && Common.getDist3(fireball.pos + fireball.vel * 2 - pos) > 2.5f && Common.getDist3(fireball.pos + fireball.vel * 5 - pos) < 5f && Mathf.Abs(fireball.pos.y - pos.y) < 2 && Common.Rnd(100, this) < 22) {
						if (Common.Rnd(100, this) < 60) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * 1.2f * GameUI.aiJumpSpeedRatio;
						}
						else {
							setState(item.aiAntiBall);
						}
						sendAction();
						return;
					}
					if (wakeFrame+2 >= Common.FrameCount() && dist < 2.3f && Mathf.Abs(targetObj.pos.y - (pos.y + 1)) < 2 && Common.Rnd(100, this) < item.aiWakePercent) {
						setState(item.aiCounterAttack);
						sendAction();
						return;
					}					
					if (dist < 4 && Mathf.Abs(targetObj.pos.y - (pos.y + 3)) < 2 && Common.Rnd(100, this) < 15) {
						if (Common.Rnd(100, this) < 70) {
							setState(item.aiAntiAir);
						}
						else {
							setState(GameObj.AIJUMP);	
						}
						sendAction();
						return;
					}
					if (targetDistZ < 2 && distY < 2.5f) {
						if (Common.FrameCount() > aiSuperFrame && item.hasSuper && dist < 5 && Common.Rnd(100, this) < 15) {
							setState(GameObj.S_SUPER);
							sendAction();
							return;
						}						
						if (distY < 2 && item.aiGrabAnim != "" && dist < 2.5f && Common.Rnd(100, this) < item.aiGrabPercent) {
							setState(GameObj.AI_GRAB);
							sendAction();
							return;
						}
						if (dist < 4 && Common.Rnd(100, this) < 5) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * -1 * GameUI.aiJumpSpeedRatio;
							sendAction();
							return;
						}
						if (dist < item.aiAttackRange.x && Common.Rnd(100, this) < item.aiAttackPercent) {
							setState(attackState);
							if (targetObj.pos.y < pos.y || Common.Rnd(100, this) < 40) {
								setState(GameObj.S_LOWATTACK);
							}
							sendAction();
							return;
						}
						// The shot and the low attack each fire on 10% within 7, the low attack
						// only after the shot roll failed. With both in range, the low attack
						// comes out on about 0.9 × 10% = 9% of the frames that reach the shot.
						if (dist > 2 && dist < 7 && Common.Rnd(100, this) < 10) {
							setState(item.aiBallAttack);
							sendAction();
							return;
						}						
						if (dist < 7 && Common.Rnd(100, this) < 10) {
							setState(GameObj.S_LOWATTACK);
							sendAction();
							return;
						}
						if (dist < 5 && Common.Rnd(100, this) < 4) {
							setState(item.aiCreativeAttack);
							sendAction();
							return;
						}
						if (dist > 5 && dist < 7 && Common.Rnd(100, this) < 6) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * 1 * GameUI.aiJumpSpeedRatio;
							sendAction();
							return;
						}
						if (dist > 3 && dist < 6 && Common.Rnd(100, this) < 4) {
							setState(GameObj.AIJUMP);
							sendAction();
							return;
						}											
					}
				}
			}			
		}				
		// Boss walker that adds an air combo at mid range.
		if (state == GameObj.AI_CRUSHINATOR) {
			if (stateFrame == 1) {
				defaultState = state;
				if (objLink.Length > 0) {
					GameObj objPack = objLink[0].GetComponent<GameObj>();
					objPack.pos.y = objPack.spawnPos.y - 10;
				}
				isBlockReady = true;
				grav.y = -.01f;
				MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
				for (int i=0; i<renderers.Length; i++) {
					renderers[i].enabled = true;
				}					
			}
			doAnim(walkAnim, Common.getDist3(pos,oldPos)*15);
			if (targetObj == null || targetObj.hp <= 0) {
				doAIFollow();
				return;
			}
			
			if (control.isGrounded) {
				vel.y = 0;		
			}
			
			if (stateFrame % 150 == 1 && targetObj){
				dirX = (pos.x < targetObj.pos.x) ? 1 : -1;
				dirZ = (pos.z < targetObj.pos.z) ? 1 : -1;		
				angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);
				targetAngle = angle + -1 + Common.Rnd(2f, this);
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
				// The free stand-off is 3 plus Common.Rnd(4).
				targetDist = 3 + Common.Rnd(4);
				if (Common.Rnd(100, this) < 40) {
					targetAngle = Mathf.Atan2(dirX, dirZ * 0.3f);	
					targetDist = item.aiAttackRange.x-0.5f;
					walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio*1.5f;
				}
				if (Common.Rnd(100, this) < 15) {
					walkSpeed = defaultWalkSpeed * 1.5f;
					targetAngle += 3;
				}
			}
			if (stateFrame % 20 == 1) {
				if (targetObj.state == GameObj.S_FALL) {
					targetDist = 5+Common.Rnd(6);
				}
				angle = Common.turnTo(angle, targetAngle, 1);
				if (Common.FrameCount() > aiLockWalkFrame) {
					targetPos = targetObj.pos + new Vector3(Mathf.Sin(angle) * -targetDist, 0, Mathf.Cos(angle) * -targetDist * 0.8f);
				}
			}
			if (doPlatformAI()) {
				return;	
			}
			if (isPlatformer) {
				targetPos.z = pos.z;
			}
			vel.x = vel.z = 0;
			if (pos.x + walkSpeed < targetPos.x) {
				vel.x = walkSpeed;
			}					
			if (pos.x - walkSpeed > targetPos.x) {
				vel.x = -walkSpeed;
			}					
			if (pos.z + walkSpeed < targetPos.z) {
				vel.z = walkSpeed * 1.3f;
			}
			if (pos.z - walkSpeed > targetPos.z) {
				vel.z = -walkSpeed * 1.3f;
			}
			if (Mathf.Abs(pos.x - targetPos.x) < walkSpeed && Mathf.Abs(pos.z - targetPos.z) < walkSpeed) {
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
			}   
			
			angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);	
			transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);
			
			if (stateFrame % thinkInterval == 1 && control.isGrounded) {
				if (ownerID == Common.getMyPlayerID() || targetID == Common.getMyPlayerID()) {
					GameObj fireball = MapManager.getClosestFireball(this);
					float dist = Common.getDist(targetObj.pos.x - pos.x, targetObj.pos.z - pos.z);
					float distY = Mathf.Abs(targetObj.pos.y - pos.y);
					if (fireball && Common.getDist3(fireball.pos - pos) < 2) {
						if (Common.Rnd(100, this) < 30) {
							setState(item.aiAntiBall);
						}
						else {
							setState(GameObj.S_BLOCK);
						}
						shakeDelay = 0;
						return;
					}
					// The closing projectile test rolls 30% here.
					if (fireball && Common.getDist3(fireball.pos + fireball.vel * 2 - pos) > 2.5f && Common.getDist3(fireball.pos + fireball.vel * 5 - pos) < 5f && Mathf.Abs(fireball.pos.y - pos.y) < 2 && Common.Rnd(100, this) < 30) {
						if (Common.Rnd(100, this) < 60) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * 1.2f * GameUI.aiJumpSpeedRatio;
						}
						else {
							setState(item.aiAntiBall);
						}
						sendAction();
						return;
					}
					if (wakeFrame+2 >= Common.FrameCount() && dist < 2.3f && Mathf.Abs(targetObj.pos.y - (pos.y + 1)) < 2 && Common.Rnd(100, this) < item.aiWakePercent) {
						setState(item.aiCounterAttack);
						sendAction();
						return;
					}					
					if (dist < 4 && Mathf.Abs(targetObj.pos.y - (pos.y + 3)) < 2 && Common.Rnd(100, this) < 25) {
						if (Common.Rnd(100, this) < 70) {
							setState(item.aiAntiAir);
						}
						else {
							setState(GameObj.AIJUMP);	
						}
						sendAction();
						return;
					}
					if (targetDistZ < 2 && distY < 2.5f) {
						// The super fires on 15% between 2 and 5 units.
						if (Common.FrameCount() > aiSuperFrame && item.hasSuper && dist > 2 && dist < 5 && Common.Rnd(100, this) < 15) {
							setState(GameObj.S_SUPER);
							sendAction();
							return;
						}
						if (distY < 2 && item.aiGrabAnim != "" && dist < 2.5f && Common.Rnd(100, this) < item.aiGrabPercent) {
							setState(GameObj.AI_GRAB);
							sendAction();
							return;
						}
						if (dist < 4 && Common.Rnd(100, this) < 5) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * 1 * GameUI.aiJumpSpeedRatio;
							sendAction();
							return;
						}
						// Vertical jump with z drift only, within 3 units.
						if (dist < 3 && Common.Rnd(100, this) < 4) {
							setState(GameObj.AIJUMP);
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							sendAction();
							return;
						}			
						// The backward hop fires on 3% within 4 units.
						if (dist < 4 && Common.Rnd(100, this) < 3) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * -1 * GameUI.aiJumpSpeedRatio;
							sendAction();
							return;
						}							
						if (dist < item.aiAttackRange.x && Common.Rnd(100, this) < item.aiAttackPercent) {
							setState(attackState);
							if (targetObj.pos.y < pos.y || Common.Rnd(100, this) < 40) {
								setState(GameObj.S_LOWATTACK);
							}
							sendAction();
							return;
						}		
						// The air combo fires on 15% between 4 and 7 units, only with
						// item.hasAirCombo, and is tried before the shot.
						if (item.hasAirCombo && dist > 4 && dist < 7 && Common.Rnd(100, this) < 15) {
							setState(GameObj.AI_AIRCOMBO);
							sendAction();
							return;
						}
						// The shot fires on 23% between 3 and 7 units.
						if (dist > 3 && dist < 7 && Common.Rnd(100, this) < 23) {
							setState(item.aiBallAttack);
							sendAction();
							return;
						}
						if (dist < 5 && Common.Rnd(100, this) < 7) {
							setState(item.aiCreativeAttack);
							sendAction();
							return;
						}	
						if (dist > 5 && dist < 7 && Common.Rnd(100, this) < 8) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * defaultWalkSpeed;
							}
							vel.x = dirX * defaultWalkSpeed * 1 * GameUI.aiJumpSpeedRatio;
							sendAction();
							return;
						}
						if (dist > 3 && dist < 6 && Common.Rnd(100, this) < 5) {
							setState(GameObj.AIJUMP);
							sendAction();
							return;
						}									
					}
				}
			}			
		}

		// Boss walker whose ranges use full 3D distance and a height gate only.
		if (state == GameObj.AI_SPONGEBOB) {
			if (stateFrame == 1) {
				// Unlike the states from AI_MIDSHOOTER to AI_CRUSHINATOR, entry here leaves
				// defaultState unchanged.
				if (objLink.Length > 0) {
					GameObj objPants = objLink[0].GetComponent<GameObj>();
					objPants.pos.y = objPants.spawnPos.y - 10;
				}
				isBlockReady = true;
				grav.y = -.01f;
				MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
				for (int i=0; i<renderers.Length; i++) {
					renderers[i].enabled = true;
				}					
			}
			// While GameUI.freezeAIFrame is ahead and this is the default state, the actor does
			// nothing after its entry setup. States reached from elsewhere still run.
			if (GameUI.freezeAIFrame > Common.FrameCount() && state == defaultState) {
				return;	
			}
			// The walk animation uses a factor of 8 instead of 15, so it plays slower for the same
			// speed.
			doAnim(walkAnim, Common.getDist3(pos,oldPos)*8);
			if (targetObj == null || targetObj.hp <= 0) {
				doAIFollow();
				return;
			}
			
			if (control.isGrounded) {
				vel.y = 0;		
			}
			
			if (stateFrame % 150 == 1 && targetObj){
				dirX = (pos.x < targetObj.pos.x) ? 1 : -1;
				dirZ = (pos.z < targetObj.pos.z) ? 1 : -1;		
				angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);
				targetAngle = angle + -1 + Common.Rnd(2f, this);
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
				// The free stand-off is 2 plus Common.Rnd(7).
				targetDist = 2 + Common.Rnd(7);
				doAnim(walkAnim, 0.8f);
				if (Common.Rnd(100, this) < 40) {
					targetAngle = Mathf.Atan2(dirX, dirZ * 0.3f);	
					targetDist = item.aiAttackRange.x-0.5f;
					walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio*1.2f;
				}
				if (Common.Rnd(100, this) < 15) {
					walkSpeed = defaultWalkSpeed * 1.5f;
					targetAngle += 3;
				}
			}
			if (stateFrame % 20 == 1) {
				if (targetObj.state == GameObj.S_FALL) {
					targetDist = 5+Common.Rnd(6);
				}
				angle = Common.turnTo(angle, targetAngle, 1);
				if (Common.FrameCount() > aiLockWalkFrame) {
					targetPos = targetObj.pos + new Vector3(Mathf.Sin(angle) * -targetDist, 0, Mathf.Cos(angle) * -targetDist * 0.8f);
				}
			}
			if (doPlatformAI()) {
				return;	
			}
			if (isPlatformer) {
				targetPos.z = pos.z;
			}
			vel.x = vel.z = 0;
			if (pos.x + walkSpeed < targetPos.x) {
				vel.x = walkSpeed;
			}					
			if (pos.x - walkSpeed > targetPos.x) {
				vel.x = -walkSpeed;
			}					
			if (pos.z + walkSpeed < targetPos.z) {
				vel.z = walkSpeed * 1.3f;
			}
			if (pos.z - walkSpeed > targetPos.z) {
				vel.z = -walkSpeed * 1.3f;
			}
			if (Mathf.Abs(pos.x - targetPos.x) < walkSpeed && Mathf.Abs(pos.z - targetPos.z) < walkSpeed) {
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
			}   
			
			angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);	
			transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);
			
			if (stateFrame % thinkInterval == 1 && control.isGrounded) {
				if (ownerID == Common.getMyPlayerID() || targetID == Common.getMyPlayerID()) {
					// dist is 3D here, so height counts toward every range below.
					float dist = Common.getDist3(targetObj.pos, pos);
					GameObj fireball = MapManager.getClosestFireball(this);
					// The dodge projects the projectile 3 frames ahead on x, as in AIBVULCRUX, and
					// rolls 50%.
					if (fireball && Mathf.Abs(fireball.pos.x + fireball.vel.x * 3 - pos.x) < 4 && Mathf.Abs(fireball.pos.y - pos.y) < 2 && Mathf.Abs(fireball.pos.z - pos.z) < 2 && Common.Rnd(100, this) < 50) {
						setState(GameObj.AIJUMP);
						if (!isPlatformer) {
							vel.z = dirZ * defaultWalkSpeed;
						}
						vel.x = dirX * defaultWalkSpeed * 1.2f * GameUI.aiJumpSpeedRatio;
						sendAction();
						return;
					}
					// The counter fires on 20% within 2.5 units in 3D, with the target near a
					// point 1 above the feet. No wake timing is needed.
					if (dist < 2.5f && Mathf.Abs(targetObj.pos.y - (pos.y+1)) < 2 && Common.Rnd(100, this) < 20) {
						setState(item.aiCounterAttack);
						sendAction();
						return;
					}					
					// Anti-air fires on 18% within 4 units in 3D.
					if (dist < 4 && Mathf.Abs(targetObj.pos.y - (pos.y+3)) < 2 && Common.Rnd(100, this) < 18) {
						setState(item.aiAntiAir);
						sendAction();
						return;
					}
					// There is no z-lane gate in this state, only the height gap.
					if (Mathf.Abs(targetObj.pos.y - pos.y) < 2.5f) {
						if (dist < item.aiAttackRange.x && Common.Rnd(100, this) < item.aiAttackPercent) {
							setState(item.aiAttack);
							sendAction();
							return;
						}			
						if (dist < 6 && Common.Rnd(100, this) < 9) {
							setState(item.aiCreativeAttack);
							sendAction();
							return;
						}
						// The shot fires on 18% between 4 and 11 units.
						if (dist > 4 && dist < 11 && Common.Rnd(100, this) < 18) {
							setState(item.aiBallAttack);
							sendAction();
							return;
						}	
						// The roll fires on 10% within 10 units.
						if (dist < 10 && Common.Rnd(100, this) < 10) {
							setState(GameObj.AIROLL);
							sendAction();
							return;
						}
						if (dist > 4 && dist < 10 && Common.Rnd(100, this) < 8) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * 0.1f;
							}
							vel.x = dirX * 0.13f  * GameUI.aiJumpSpeedRatio;
							sendAction();
							return;
						}																
						// The super comes last, on 3% within 5 units.
						if (item.hasSuper && dist < 5 && Common.Rnd(100, this) < 3) {
							setState(GameObj.S_SUPER);
							sendAction();
							return;
						}						
					}
				}
			}			
		}

		// Boss walker like AI_SPONGEBOB, refreshing its stand-off point every 10 frames.
		if (state == GameObj.AI_DONATELLO) {
			if (stateFrame == 1) {
				isBlockReady = true;
				grav.y = -.01f;
				// The starting dirX comes from the current angle: sin(angle) > 0 means facing +x.
				dirX = (Mathf.Sin(angle) > 0) ? 1 : -1;
			}
			// As in AI_SPONGEBOB, in defaultState the actor waits until GameUI.freezeAIFrame has
			// passed.
			if (GameUI.freezeAIFrame > Common.FrameCount() && state == defaultState) {
				return;	
			}
			doAnim(walkAnim, Common.getDist3(pos,oldPos)*8);
			if (targetObj == null || targetObj.hp <= 0) {
				doAIFollow();
				return;
			}
			
			if (control.isGrounded) {
				vel.y = 0;		
			}
			
			if (stateFrame % 150 == 1 && targetObj){
				dirX = (pos.x < targetObj.pos.x) ? 1 : -1;
				dirZ = (pos.z < targetObj.pos.z) ? 1 : -1;		
				angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);
				targetAngle = angle + -1 + Common.Rnd(2f, this);
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
				// The free stand-off is 4 plus Common.Rnd(7).
				targetDist = 4 + Common.Rnd(7);
				doAnim(walkAnim, 0.8f);
				if (Common.Rnd(100, this) < 40) {
					targetAngle = Mathf.Atan2(dirX, dirZ * 0.3f);	
					targetDist = item.aiAttackRange.x-0.5f;
					walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio*1.2f;
				}
				if (Common.Rnd(100, this) < 15) {
					walkSpeed = defaultWalkSpeed * 1.5f;
					targetAngle += 3;
				}
			}
			// The stand-off point is refreshed every 10 frames here, still gated by
			// aiLockWalkFrame.
			if (stateFrame % 10 == 1) {
				if (targetObj.state == GameObj.S_FALL) {
					targetDist = 5+Common.Rnd(6);
				}
				angle = Common.turnTo(angle, targetAngle, 1);
				if (Common.FrameCount() > aiLockWalkFrame) {
					targetPos = targetObj.pos + new Vector3(Mathf.Sin(angle) * -targetDist, 0, Mathf.Cos(angle) * -targetDist * 0.8f);
				}
			}
			if (doPlatformAI()) {
				return;	
			}
			if (isPlatformer) {
				targetPos.z = pos.z;
			}
			vel.x = vel.z = 0;
			if (pos.x + walkSpeed < targetPos.x) {
				vel.x = walkSpeed;
			}					
			if (pos.x - walkSpeed > targetPos.x) {
				vel.x = -walkSpeed;
			}					
			if (pos.z + walkSpeed < targetPos.z) {
				vel.z = walkSpeed * 1.3f;
			}
			if (pos.z - walkSpeed > targetPos.z) {
				vel.z = -walkSpeed * 1.3f;
			}
			if (Mathf.Abs(pos.x - targetPos.x) < walkSpeed && Mathf.Abs(pos.z - targetPos.z) < walkSpeed) {
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
			}   
			
			angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);	
			transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);
			
			if (stateFrame % thinkInterval == 1 && control.isGrounded) {
				if (ownerID == Common.getMyPlayerID() || targetID == Common.getMyPlayerID()) {
					GameObj fireball = MapManager.getClosestFireball(this);
					if (fireball && Mathf.Abs(fireball.pos.x + fireball.vel.x * 3 - pos.x) < 4 && Mathf.Abs(fireball.pos.y - pos.y) < 2 && Mathf.Abs(fireball.pos.z - pos.z) < 2 && Common.Rnd(100, this) < 50) {
						setState(GameObj.AIJUMP);
						if (!isPlatformer) {
							vel.z = dirZ * defaultWalkSpeed;
						}
						vel.x = dirX * defaultWalkSpeed * 1.2f * GameUI.aiJumpSpeedRatio;
						sendAction();
						return;
					}
					// dist is 3D, including height.
					float dist = Common.getDist3(targetObj.pos, pos);
					// Anti-air uses separate x and z limits instead of dist, and fires on 17%.
					if (Mathf.Abs(targetObj.pos.x - pos.x) < 4 && Mathf.Abs(targetObj.pos.z - pos.z) < 2 && Mathf.Abs(targetObj.pos.y - (pos.y + 3)) < 2 && Common.Rnd(100, this) < 17) {
						setState(item.aiAntiAir);
						sendAction();
						return;
					}
					if (Mathf.Abs(targetObj.pos.y - pos.y) < 2.5f) {
						// Inside the height gate the counter needs only dist under 2.5, and fires
						// on 20%.
						if (dist < 2.5f && Common.Rnd(100, this) < 20) {
							setState(item.aiCounterAttack);
							sendAction();
							return;
						}	
						if (dist < item.aiAttackRange.x && Common.Rnd(100, this) < item.aiAttackPercent) {
							setState(item.aiAttack);
							sendAction();
							return;
						}			
						if (dist > 4 && dist < 8 && Common.Rnd(100, this) < 8) {
							setState(item.aiBallAttack);
							sendAction();
							return;
						}
						if (dist > 3 && dist < 5 && Common.Rnd(100, this) < 5) {
							setState(item.aiCreativeAttack);
							sendAction();
							return;
						}	
						// A hop at 0.09 on x and 0.05 on z fires on 8% between 3 and 6 units.
						if (dist > 3 && dist < 6 && Common.Rnd(100, this) < 8) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * 0.05f;
							}
							vel.x = dirX * 0.09f  * GameUI.aiJumpSpeedRatio;
							sendAction();
							return;
						}
						if (dist < 10 && Common.Rnd(100, this) < 10) {
							setState(GameObj.AIROLL);
							sendAction();
							return;
						}						
						if (item.hasSuper && dist < 5 && Common.Rnd(100, this) < 4) {
							setState(GameObj.S_SUPER);
							sendAction();
							return;
						}						
					}
				}
			}			
		}	

		// Boss intro: sets the boss bar, turns the linked object, then walks in.
		if (state == GameObj.AI_SMITHINTRO) {
			if (stateFrame == 1) {
				// The boss bar is set on the first intro frame.
				GameUI.setBoss(this, nickName);
			}
			// objLink[0] turns −2° per frame for frames 1 to 64, 128° in all, then holds its
			// angle.
			euler = objLink[0].transform.eulerAngles;
			if (stateFrame < 65) {
				euler.y-=2;
			}
			// euler is a field that is read from objLink[0] each frame and written back, so the
			// turn builds up on the linked object's own rotation.
			objLink[0].transform.eulerAngles = euler;
			// At frame 80 the actor faces 150° and walks slowly toward −z; the intro ends after
			// frame 200.
			if (stateFrame == 80) {
				transform.eulerAngles = new Vector3(0,150,0);
				doAnim(walkAnim,0.5f);
				// The drift per frame is 0.03 toward −z and 0.003 toward −x. If the velocity is
				// left unchanged, that is about 3.6 and 0.36 units by frame 200.
				vel.z = -0.03f;
				vel.x = -0.003f;
			}
			if (stateFrame > 200) {
				// AI_SMITH's block comes next in this method, so when defaultState is AI_SMITH it
				// runs in this same call.
				setState(defaultState);
			}

			
		}	
		// Boss walker that keeps its distance, shoots often and rolls away.
		if (state == GameObj.AI_SMITH) {
			if (stateFrame == 1) {
				isBlockReady = true;
				grav.y = -.01f;
			}
			doAnim(walkAnim, Common.getDist3(pos,oldPos)*15);
			if (targetObj == null || targetObj.hp <= 0) {
				doAIFollow();
				return;
			}
			
			if (control.isGrounded) {
				vel.y = 0;		
			}
			
			if (stateFrame % 150 == 1 && targetObj){
				dirX = (pos.x < targetObj.pos.x) ? 1 : -1;
				dirZ = (pos.z < targetObj.pos.z) ? 1 : -1;		
				angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);
				targetAngle = angle + -1 + Common.Rnd(2f, this);
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
				// Stand-off of 7 plus Common.Rnd(5) units, the widest of these states.
				targetDist = 7 + Common.Rnd(5);
				doAnim(walkAnim, 0.8f);
				if (Common.Rnd(100, this) < 40) {
					targetAngle = Mathf.Atan2(dirX, dirZ * 0.3f);	
					targetDist = item.aiAttackRange.x-0.5f;
					walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio*1.2f;
				}
				if (Common.Rnd(100, this) < 15) {
					walkSpeed = defaultWalkSpeed * 1.5f;
					targetAngle += 3;
				}
			}
			if (stateFrame % 20 == 1) {
				if (targetObj.state == GameObj.S_FALL) {
					targetDist = 5+Common.Rnd(6);
				}
				angle = Common.turnTo(angle, targetAngle, 1);
				if (Common.FrameCount() > aiLockWalkFrame) {
					targetPos = targetObj.pos + new Vector3(Mathf.Sin(angle) * -targetDist, 0, Mathf.Cos(angle) * -targetDist * 0.8f);
				}
			}
			if (doPlatformAI()) {
				return;	
			}
			if (isPlatformer) {
				targetPos.z = pos.z;
			}
			vel.x = vel.z = 0;
			if (pos.x + walkSpeed < targetPos.x) {
				vel.x = walkSpeed;
			}					
			if (pos.x - walkSpeed > targetPos.x) {
				vel.x = -walkSpeed;
			}					
			if (pos.z + walkSpeed < targetPos.z) {
				vel.z = walkSpeed * 1.3f;
			}
			if (pos.z - walkSpeed > targetPos.z) {
				vel.z = -walkSpeed * 1.3f;
			}
			if (Mathf.Abs(pos.x - targetPos.x) < walkSpeed && Mathf.Abs(pos.z - targetPos.z) < walkSpeed) {
				walkSpeed = defaultWalkSpeed * GameUI.aiWalkRatio;
			}   
			
			angle = Mathf.Atan2(targetObj.pos.x-pos.x, targetObj.pos.z-pos.z);	
			transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);
			
			if (stateFrame % thinkInterval == 1 && control.isGrounded) {
				if (ownerID == Common.getMyPlayerID() || targetID == Common.getMyPlayerID()) {
					// dirX is refreshed before the decisions so the jumps and the retreat roll use
					// the current side.
					dirX = (pos.x < targetObj.pos.x) ? 1 : -1;
					GameObj fireball = MapManager.getClosestFireball(this);
					// Projects the projectile 6 frames ahead and checks it within 3 on x and 2 on
					// z, with no height test.
					if (fireball && Mathf.Abs(fireball.pos.x + fireball.vel.x * 6 - pos.x) < 3 && Mathf.Abs(fireball.pos.z - pos.z) < 2 && Common.Rnd(100, this) < 40) {
						setState(GameObj.AIJUMP);
						if (!isPlatformer) {
							// The dodge jump moves 0.1 toward the target on x and, off platform
							// stages, in depth.
							vel.z = dirZ * 0.1f;
						}
						vel.x = dirX * 0.1f * GameUI.aiJumpSpeedRatio;
						sendAction();
						return;
					}
					// Anti-air fires on 15% for a target 1 to 5 units above the feet, with
					// snapAngle called first.
					if (Mathf.Abs(targetObj.pos.x - pos.x) < 4 && Mathf.Abs(targetObj.pos.z - pos.z) < 2 && Mathf.Abs(targetObj.pos.y - (pos.y + 3)) < 2 && Common.Rnd(100, this) < 15) {
						snapAngle();
						setState(item.aiAntiAir);
						sendAction();
						return;
					}
					if (targetDistZ < 2 && Mathf.Abs(targetObj.pos.y - pos.y) < 2.5f) {
						// The wake counter reaches 2.8 on x, a little farther than the 2.5 of the
						// other bosses.
						if (wakeFrame+2 >= Common.FrameCount() && Mathf.Abs(targetObj.pos.x - pos.x) < 2.8f && Mathf.Abs(targetObj.pos.z - pos.z) < 2 && Common.Rnd(100, this) < item.aiWakePercent) {
							snapAngle();
							setState(item.aiCounterAttack);
							sendAction();
							return;
						}
						if (Mathf.Abs(targetObj.pos.x - pos.x) < item.aiAttackRange.x && Mathf.Abs(targetObj.pos.z - pos.z) < item.aiAttackRange.z && Common.Rnd(100, this) < item.aiAttackPercent) {
							snapAngle();
							setState(item.aiAttack);
							sendAction();
							return;
						}			
						// The creative attack fires on 10% within 6 on x.
						if (Mathf.Abs(targetObj.pos.x - pos.x) < 6 && Mathf.Abs(targetObj.pos.z - pos.z) < 2 && Common.Rnd(100, this) < 10) {
							snapAngle();
							setState(item.aiCreativeAttack);
							sendAction();
							return;
						}
						// Shoots on a 50% roll between 4 and 12 units on x.
						if (Mathf.Abs(targetObj.pos.x - pos.x) > 4 && Mathf.Abs(targetObj.pos.x - pos.x) < 12 && Mathf.Abs(targetObj.pos.z - pos.z) < 4 && Common.Rnd(100, this) < 50) {
							snapAngle();
							setState(item.aiBallAttack);
							sendAction();
							return;
						}
						if (Mathf.Abs(targetObj.pos.x - pos.x) < 8 && Mathf.Abs(targetObj.pos.z - pos.z) < 8 && Common.Rnd(100, this) < 12) {
							// Retreat roll: velocity points away from the target and facing
							// follows it. dirX 1 and dirZ 1 give vel (−0.2, −0.06) and an angle of
							// about −1.86 rad (about −107°). The roll keeps this vel.x because it
							// is non-zero.
							setState(GameObj.AIROLL);
							vel.x = dirX * -0.2f;
							vel.z = dirZ * -0.06f;
							angle = Mathf.Atan2(vel.x, vel.z);
							transform.eulerAngles = new Vector3(0, angle/Mathf.PI*180, 0);
							sendAction();
							return;
						}		
						// A jump toward the target fires on 7% between 4 and 10 on x.
						if (Mathf.Abs(targetObj.pos.x - pos.x) > 4 && Mathf.Abs(targetObj.pos.x - pos.x) < 10 && Mathf.Abs(targetObj.pos.z - pos.z) < 5 && Common.Rnd(100, this) < 7) {
							setState(GameObj.AIJUMP);	
							if (!isPlatformer) {
								vel.z = dirZ * 0.1f;
							}
							vel.x = dirX * 0.13f  * GameUI.aiJumpSpeedRatio;
							sendAction();
							return;
						}
						// The super comes last, on 3%, within 5 on x and 1 on z.
						if (item.hasSuper && Mathf.Abs(targetObj.pos.x - pos.x) < 5 && Mathf.Abs(targetObj.pos.z - pos.z) < 1 && Common.Rnd(100, this) < 3) {
							setState(GameObj.S_SUPER);
							sendAction();
							return;
						}									
					}
				}
			}			
		}
	}
}
