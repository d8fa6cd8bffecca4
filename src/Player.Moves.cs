/*
 * Per-state routines for a player character, each keyed on stateFrame: one-time setup runs when
 * stateFrame is 1, and later frames read input, timers or velocity. doStand checks input in a
 * fixed priority order, enters the next state through setState and usually broadcasts it with
 * sendAction. doStand and doClimb also share a throttle on network walk updates, built on
 * sendWalkTime and sentVel. The attack, combo, super, gesture and charge routines set damage,
 * knockback and animation, and some give AI players a pause through setDelay on a fixed frame.
 * doPlatformAI probes ground heights around the character to choose jumps and walk targets, and
 * returns whether its choices changed state.
 */
using CnControls;
using Photon;
using Rewired;
using UnityEngine;
using Object = UnityEngine.Object;

public partial class Player : Character
{
	/// <summary>
	/// Each branch below exits through setState and return, so the first match wins, in this order:
	/// crawl, controller jump-kick, weapon pickup, attack, jump. With no match, facing and the walk
	/// animation follow the current velocity.
	/// </summary>
	private void doStand()
	{
		if( stateFrame == 1 )
		{
			blockCount = 0;
			grav.y = -0.015f;
			sendWalkTime = 0;
			isCrawl = false;

			if( name != "charbrock" && name != "chardamien" )
				walkAnim = "charjimothyrun";

			Transform wep = transform.Find( "body/rightarm/rightelbow/weapon" );
			if( wep )
				wep.gameObject.SetActive( attackState == S_ATTACK );

			if( !GameUI.playerList.Contains( this ) )
				GameUI.playerList.Add( GetComponent<GameObj>() );
		}

		prevGroundHeight = pos.y;

		steer.x = walkSpeed;
		steer.z = walkSpeed * 1.4f;

		// The cosine of the stick angle is at most -0.3 when the angle is at least about 107
		// degrees from zero on either side.
		if ( isPlatformer && Mathf.Cos( GameUI.joyAngle[controllerID] ) <= -0.3f)
		{
			setState(S_CRAWL);
			return;
		}

		// ReInput.isReady is checked first so controllerPlayer is not queried before Rewired has
		// started.
		if ( GameUI.isControllerControl && ReInput.isReady && GameUI.controllerPlayer[controllerID].GetButtonDown( "JUMPKICK" ) )
		{
			setState(S_FLYKICKFORWARD);
			sendAction();
			return;
		}
		else if( kPressA == 1 && objPickup && objPickup.state == ST_PICKUPWEAPON )
		{
			// The ID is copied before objPickup is cleared, because sendGrab needs it after the
			// reference is gone.
			grabbedID = objPickup.objectID;
			objPickup = null;

			setState( S_PICKUP );
			Common.GetInstance().sendGrab( this, grabbedID );
			return;
		}
		else if( kPressA == 1 && Common.FrameCount() > GameUI.blockAttackFrame )
		{
			// Faces along X only: dirX 1 gives π/2 (90 degrees) and -1 gives -90 degrees.
			angle = dirX * Mathf.PI * 0.5f;
			transform.eulerAngles = new Vector3( 0, angle * 180f / Mathf.PI );
			playSound( "swoosh" + Common.Rnd(3) );
			setState( attackState );

			sendAction();
			return;
		}
		else if ( kPressB == 1)
		{
			playSound( "jump" + Common.Rnd(3) );
			setState( S_JUMP );
			vel.y = item.jumpVelY;
			sendAction();
			return;
		}
		else
		{
			if( control.isGrounded )
				vel.y = 0;

			// Atan2(x, z) measures from +Z, so velocity along +X gives 90 degrees. Below half of
			// walkSpeed the facing is left as it is.
			if( Common.getDist3( vel ) > walkSpeed * 0.5f )
			{
				angle = Mathf.Atan2( vel.x, vel.z );
				transform.eulerAngles = new Vector3( 0, angle * 180f / Mathf.PI );
				doAnim( walkAnim, 1 );
			}
			else if( stateFrame > 1 )
			{
				// While still, the walk clip is set to 0.2 seconds in, which gives a fixed pose.
				doAnim( walkAnim, 0 );
				GetComponent<Animation>()[walkAnim].time = 0.2f;
			}

			if( isPlatformer )
				angle = dirX * Mathf.PI * 0.5f;
		}

		// A change of more than 0.03 since the last broadcast resets sendWalkTime, which forces a
		// send on this frame.
		if( Common.getDist3( sentVel, vel ) > 0.03f )
			sendWalkTime = 0;

		// Only the local player sends. The next send is 60 frames away while moving and 120 when
		// speed is under 0.1; for example, at frame 500 while moving, the next send comes after
		// frame 560.
		if( Common.FrameCount() > sendWalkTime && GetMyPlayer() == this )
		{
			sendWalkTime = Common.FrameCount() + 60;
			if( Common.getDist3( vel ) < 0.1f )
				sendWalkTime = Common.FrameCount() + 120;

			sentVel = vel;
			sendAction( S_WALKTO );
		}
	}




	/// <summary>
	/// Locks steering and each frame snaps the rotation and Z position to the ladder. Leaves for
	/// defaultState when the character drops below the ladder base, stepping back 0.5 in Z, or when
	/// objLadder is gone, nudging forward 0.5.
	/// </summary>
	private void doClimb()
	{
		if( stateFrame == 1 )
		{
			lockSteer = true;
			canFlip = false;

			if( objLadder )
			{
				// Raises pos to the ladder base on entry; otherwise the exit check below would
				// fire on the first frame.
				if( pos.y < objLadder.transform.position.y )
				{
					pos.y = objLadder.transform.position.y;
					transform.position = pos;
				}
			}
		}

		// X and Y steering run at 70% of walkSpeed and Z steering is zero, so the character moves
		// only in the ladder's plane.
		steer.x = steer.y = walkSpeed * 0.7f;
		steer.z = 0;

		if( objLadder )
		{
			transform.eulerAngles = objLadder.transform.eulerAngles;
			pos.z = objLadder.transform.position.z;
			transform.position = pos;

			if( pos.y < objLadder.transform.position.y )
			{
				pos.z = objLadder.transform.position.z - 0.5f;
				transform.position = pos;
				setState( defaultState );
				return;
			}
		}
		if( !objLadder )
		{
			control.Move( Vector3.forward * 0.5f );
			// pos is read back after the move so the cached position matches the transform.
			pos = transform.position;
			setState( defaultState );
			return;
		}

		if( kPressB == 1 )
		{
			// objLadder is cleared before the jump so the ladder checks no longer apply; the jump
			// uses a fixed 0.18 upward velocity, not item.jumpVelY.
			objLadder = null;
			setState( S_JUMP );
			vel.y = 0.18f;
			sendAction();
			return;
		}
		else
		{
			if( Common.getDist3( vel ) > 0.01f )
			{
				GetComponent<Animation>().Play( climbAnim );
			}
			else if( stateFrame > 1 )
			{
				GetComponent<Animation>().Stop( climbAnim );
			}
		}

		// The same throttle as in doStand, but it broadcasts S_CLIMB.
		if( Common.getDist3( sentVel, vel ) > 0.03f )
			sendWalkTime = 0;

		if( Common.FrameCount() > sendWalkTime && GetMyPlayer() == this )
		{
			sendWalkTime = Common.FrameCount() + 60;
			if( Common.getDist3( vel ) < 0.1f )
				sendWalkTime = Common.FrameCount() + 120;

			sentVel = vel;
			sendAction( S_CLIMB );
		}
	}




	/// <summary>
	/// On entry, gravity is zeroed and the yaw in degrees becomes angle in radians (90 gives π/2).
	/// After the first frame, speed under 0.01 zeroes vel and stops every animation.
	/// </summary>
	private void doWalk()
	{
		if( stateFrame == 1 )
		{
			doAnim( walkAnim );

			grav = Vector3.zero;
			angle = transform.eulerAngles.y / 180f * Mathf.PI;
		}

		if( Common.getDist3( vel ) >= 0.01f )
		{
		}
		else if( stateFrame > 1 )
		{
			vel = Vector3.zero;
			GetComponent<Animation>().Stop();
		}
	}
	/// <summary>
	/// A basic attack at half of baseDamage. AI players get extra upward knockback, and a pause
	/// from item.aiAttackDelay on frame 3 when that delay is positive.
	/// </summary>
	private void doAttack()
	{
		if( stateFrame == 1 )
		{
			canFlip = true;
			shakeDelay = 5;
			fallDamage = 40;
			grav.y = -0.01f;
			if( isAI )
				hurtImpact.y = 0.05f;
			damage = baseDamage * 0.5f;
			doAnim( attackAnim );
		}
		if( isAI && item.aiAttackDelay > 0 && stateFrame == 3 )
		{
			setDelay( item.aiAttackDelay );
		}
	}
	private void doLowAttack()
	{
		if( stateFrame == 1 )
		{
			// Shrinks the box collider to 1.2 high, centred at 0.6, so it spans from 0 to 1.2
			// above the feet.
			GetComponent<BoxCollider>().center = new Vector3( 0, 0.6f, 0 );
			GetComponent<BoxCollider>().size = new Vector3( 1, 1.2f, 0.5f );
			canFlip = true;
			playSound( "swoosh" + Common.Rnd(3) );
			damage = baseDamage * 0.5f;
			doAnim( lowAttackAnim );
		}
	}





	/// <summary>
	/// Stops steering and velocity so the combo plays in place; AI players pause on frame 4.
	/// </summary>
	private void doCombo()
	{
		if( stateFrame == 1 )
		{
			playSound( comboSound );
			steer = Vector3.zero;
			vel = Vector3.zero;
			fallDamage = 100;
			doAnim( comboAnim );
		}
		if( isAI && item.aiComboDelay > 0 && stateFrame == 4 )
		{
			setDelay( item.aiComboDelay );
		}
	}

	private void doAirCombo()
	{
		if( stateFrame == 1 )
		{
			playSound( name + "aircombo" );
			doAnim( airComboAnim );
		}
	}

	/// <summary>
	/// Setup stores where the super effect goes on screen: a point 2 units above the character,
	/// with Y flipped to count from the top of the screen.
	/// </summary>
	private void doSuper()
	{
		if( stateFrame == 1 )
		{
			// chargeSpeedY is truncated to whole frames to set when aiSuperFrame falls due.
			aiSuperFrame = Common.FrameCount() + (int)item.chargeSpeedY;

			Vector3 p = Camera.main.WorldToScreenPoint( pos + Vector3.up * 2.0f );
			p.y = Screen.height - p.y;
			GameUI.superX = p.x;
			GameUI.superY = p.y;

			fallDamage = 100;
			damage = baseDamage * 0.7f;
			hurtImpact.x = 0.06f;
			hurtImpact.y = 0.09f;
			shakeDelay = 15;
			if( name != "charcrushinator" )
				isSpawnTrail = true;
			// The character is invulnerable for 30 frames from now.
			invFrame = Common.FrameCount() + 30;

			doAnim( superAnim );
		}

		if( stateFrame == 2 )
		{
			// timeScale 0 freezes all scaled time. freezeTime records real time, which keeps
			// running, so the freeze can be measured against realtimeSinceStartup.
			GameUI.freezeTime = Time.realtimeSinceStartup;
			Time.timeScale = 0;
			Common.PlayForcedSound( "supercharge" );
		}

		if( stateFrame == 5 )
			Common.PlayForcedSound( name + "super" );

		// The AI pause is set on frame 4, before the frame-5 voice line.
		if( isAI && item.aiSuperDelay > 0 && stateFrame == 4 )
		{
			setDelay( item.aiSuperDelay );
		}
	}
	/// <summary>
	/// Matches doSuper, except that it always spawns the trail, has no AI pause, and plays the
	/// voice on frame 3 through playSound.
	/// </summary>
	private void doAirSuper()
	{
		if( stateFrame == 1 )
		{
			aiSuperFrame = Common.FrameCount() + (int)item.chargeSpeedY;

			Vector3 p = Camera.main.WorldToScreenPoint( pos + Vector3.up * 2.0f );
			p.y = Screen.height - p.y;
			GameUI.superX = p.x;
			GameUI.superY = p.y;

			fallDamage = 100;
			damage = baseDamage * 0.7f;
			hurtImpact.x = 0.06f;
			hurtImpact.y = 0.09f;
			shakeDelay = 15;
			isSpawnTrail = true;
			invFrame = Common.FrameCount() + 30;

			doAnim( airSuperAnim );
		}

		if( stateFrame == 2 )
		{
			GameUI.freezeTime = Time.realtimeSinceStartup;
			Time.timeScale = 0;
			Common.PlayForcedSound( "supercharge" );
		}

		if( stateFrame == 3 )
			playSound( name + "super" );
	}





	private void doGesture()
	{
		if( stateFrame == 1 )
		{
			playSound( gestureSound );

			steer = Vector3.zero;
			vel = Vector3.zero;

			doAnim( gestureAnim );
		}
		if( isAI && item.aiGestureDelay > 0 && stateFrame == 4 )
		{
			setDelay( item.aiGestureDelay );
		}
	}

	private void doAirGesture()
	{
		if( stateFrame == 1 )
		{
			doAnim( airGestureAnim );
		}
	}




	private void doCharge()
	{
		if( stateFrame == 1 )
		{
			playSound( chargeSound );

			shakeDelay = 15;
			fallDamage = 100;

			doAnim( chargeAnim, 1 );
		}
		if( isAI && item.aiChargeDelay > 0 && stateFrame == 4 )
		{
			setDelay( item.aiChargeDelay );
		}
	}

	/// <summary>
	/// curState is saved first; the return compares it with the final state, so true means some
	/// branch changed state. Returns false at once with no target.
	/// </summary>
	private bool doPlatformAI()
	{
		int curState = state;

		if( !targetObj )
			return false;

		// Falling below y -20 puts the character back at spawnPos.
		if( pos.y < -20 )
		{
			transform.position = pos = spawnPos;
			print( name + " out of play!" );
		}


		grav.y = -0.010f;


		// A sign toward the target on each axis; equal coordinates give -1.
		dirX = targetObj.pos.x > pos.x ? 1 : -1;
		dirZ = targetObj.pos.z > pos.z ? 1 : -1;

		if( isPlatformer )
		{
			dirZ = 0;
			angle = dirX * Mathf.PI * 0.5f;
			transform.eulerAngles = new Vector3( 0f, dirX * 90f, 0f );
		}


		// Ground probes start 7 units up (2 for the far ones) at offsets along the facing
		// direction. The checks below compare each result with pos.y; hitFront keeps the higher of
		// the two front samples.
		float hitFront = Common.getGroundHeight( pos + transform.forward * 3.0f + Vector3.up * 7 );
		float hitFront2 = Common.getGroundHeight( pos + transform.forward * 3.0f + Vector3.up * 7 + Vector3.forward * 2 );
		float hitUp = Common.getGroundHeight( pos + Vector3.up * 7 + Vector3.forward * 2 );


		if( hitFront2 > hitFront )
			hitFront = hitFront2;

		float hitBack2 = Common.getGroundHeight( pos + transform.forward * -3.0f + Vector3.up * 7 + Vector3.forward * 2 );

		float hitFarFront = Common.getGroundHeight( pos + transform.forward * 8.0f + Vector3.up * 2 );
		float hitFarFront2 = Common.getGroundHeight( pos + transform.forward * 15.0f + Vector3.up * 2 );
		float hitFarBack = Common.getGroundHeight( pos + transform.forward * -8.0f + Vector3.up * 2 );
		float hitFarBack2 = Common.getGroundHeight( pos + transform.forward * -15.0f + Vector3.up * 2 );



		// These sample 1 unit to world left and right and pair with the sign of vel.x below.
		float hitFrontLow = Common.getGroundHeight( pos + Vector3.left * 1 + Vector3.up * 7 );
		float hitFrontLow2 = Common.getGroundHeight( pos + Vector3.right * 1 + Vector3.up * 7 );

		Vector3 walkDir = new Vector3( dirX, 0, dirZ );

		if( isPlatformer )
		{
			// Every 20 frames, if the target is over 3 units higher and a ledge rises more than 2
			// above, there is an 8% chance of a double jump toward it.
			if( stateFrame % 20 == 1 && targetObj.pos.y > pos.y + 3 && hitFront > pos.y + 2 && Common.Rnd(100, this) < 8 )
			{
				setState( AIDOUBLEJUMP );
				sendAction();
				vel = walkDir * defaultWalkSpeed * 1.2f;
				return true;
			}

			if( stateFrame % 20 == 1 && targetObj.pos.y > pos.y + 3 && hitFront2 > pos.y + 2 && Common.Rnd(100, this) < 8 )
			{
				setState( AIDOUBLEJUMP );
				sendAction();
				vel = walkDir * defaultWalkSpeed * 1.2f;
				return true;
			}


			// For a ledge overhead, the jump ends with zero velocity, so it goes straight up.
			if( stateFrame % 20 == 1 && targetObj.pos.y > pos.y + 3 && hitUp > pos.y + 2 && Common.Rnd(100, this) < 8 )
			{
				setState( AIDOUBLEJUMP );
				sendAction();
				vel = walkDir * defaultWalkSpeed * 0.5f;
				vel = Vector3.zero;
				return true;
			}

			// For a ledge behind, the jump goes backward at 0.6 times walk speed.
			if( stateFrame % 20 == 1 && targetObj.pos.y > pos.y + 3 && hitBack2 > pos.y + 2 && Common.Rnd(100, this) < 8 )
			{
				setState( AIDOUBLEJUMP );
				sendAction();
				vel = walkDir * defaultWalkSpeed * -0.6f;
				return true;
			}
		}
		else
		{
			float hitSideFL = Common.getGroundHeight( pos + Vector3.left * 4 + Vector3.up * 50 );
			float hitSideFR = Common.getGroundHeight( pos + Vector3.right * 4 + Vector3.up * 50 );


			// Every 10 frames, ground more than 3 below on one side gives a 40% chance of setting
			// targetAngle: negative for the left side, positive for the right.
			if( stateFrame % 10 == 1 && hitSideFL < pos.y - 3 && Common.Rnd( 100 ) < 40 )
			{
				targetAngle = -1 - Common.Rnd( 1.4f );
				walkSpeed = defaultWalkSpeed * 1f;
			}

			if( stateFrame % 10 == 1 && hitSideFR < pos.y - 3 && Common.Rnd( 100 ) < 40 )
			{
				targetAngle = 1 + Common.Rnd( 1.4f );
				walkSpeed = defaultWalkSpeed * 1f;
			}

			if( stateFrame % 20 == 1 && targetObj.pos.y > pos.y + 3 && hitFront > pos.y + 2 && Common.Rnd( 100, this ) < 8 )
			{
				setState( AIDOUBLEJUMP );
				sendAction();
				vel = walkDir * 0.08f;
				return true;
			}
		}



		// Short hops: a step 1 to 4 units high on the side of vel.x, or a gap more than 2 deep
		// with ground past it no lower than 2 below.
		if( targetObj.pos.y > pos.y - 1 && vel.x > 0 && hitFrontLow2 > pos.y + 1 && hitFrontLow2 < pos.y + 4 && Common.Rnd( 100, this ) < 10 )
		{
			setState( AI_SHORTJUMP );
			return true;
		}
		else if( targetObj.pos.y > pos.y - 1 && vel.x < 0 && hitFrontLow > pos.y + 1 && hitFrontLow < pos.y + 4 && Common.Rnd( 100, this ) < 10 )
		{
			setState( AI_SHORTJUMP );
			return true;
		}
		else if( targetObj.pos.y > pos.y - 1 && vel.x > 0 && hitFrontLow2 < pos.y - 2 && hitFarFront > pos.y - 2 && Common.Rnd( 100, this ) < 100 )
		{
			setState( AI_SHORTJUMP );
			return true;
		}
		else if( targetObj.pos.y > pos.y - 1 && vel.x < 0 && hitFrontLow < pos.y - 2 && hitFarFront > pos.y - 2 && Common.Rnd( 100, this ) < 100 )
		{
			setState( AI_SHORTJUMP );
			return true;
		}




		// Walk targets only change after aiLockWalkFrame. The descent branches set it, which locks
		// walking for 60 frames.
		if( Common.FrameCount() > aiLockWalkFrame )
		{
			if( targetObj.pos.y > pos.y - 1 && targetPos.x > pos.x && hitFrontLow2 < pos.y - 2 && Common.Rnd( 100, this ) < 30 )
			{
				vel = Vector3.zero;
				targetPos = pos + Vector3.left * 3;
			}

			if( targetObj.pos.y > pos.y - 1 && targetPos.x < pos.x && hitFrontLow < pos.y - 2 && Common.Rnd( 100, this ) < 30 )
			{
				vel = Vector3.zero;
				targetPos = pos + Vector3.right * 3;
			}



			if( targetObj.groundHeight > pos.y + 2 && hitFarFront > pos.y - 2 && Common.Rnd( 100, this ) < 8 )
			{
				targetPos = pos + transform.forward * 8;
				walkSpeed = defaultWalkSpeed * 0.8f;
			}

			if( targetObj.groundHeight > pos.y + 2 && hitBack2 > pos.y + 2 && Common.Rnd( 100, this ) < 8 )
			{
				targetPos = pos + transform.forward * -8;
				walkSpeed = defaultWalkSpeed * 0.8f;
			}


			// When the target is over 3 units lower, the AI walks toward a lower ledge that is
			// still above the target's level minus 2, and sets vel at once.
			if( targetObj.pos.y < pos.y - 3 && hitFarFront < pos.y - 2 && hitFarFront > targetObj.pos.y - 2 && Common.Rnd( 100, this ) < 30 )
			{
				aiLockWalkFrame = Common.FrameCount() + 60;
				targetPos = pos + transform.forward * 8;
				walkSpeed = defaultWalkSpeed * 0.8f;
				vel = transform.forward * walkSpeed;
			}

			if( targetObj.pos.y < pos.y - 3 && hitFarBack < pos.y - 2 && hitFarBack > targetObj.pos.y - 2 && Common.Rnd( 100, this ) < 30 )
			{
				aiLockWalkFrame = Common.FrameCount() + 60;
				targetPos = pos + transform.forward * -8;
				walkSpeed = defaultWalkSpeed * 0.8f;
				vel = transform.forward * -walkSpeed;
			}


			if( targetObj.pos.y < pos.y - 3 && hitFarFront2 < pos.y - 2 && hitFarFront2 > targetObj.pos.y - 2 && Common.Rnd( 100, this ) < 8 )
			{
				aiLockWalkFrame = Common.FrameCount() + 60;
				targetPos = pos + transform.forward * 15;
				walkSpeed = defaultWalkSpeed * 0.8f;
				vel = transform.forward * walkSpeed;
			}

			if( targetObj.pos.y < pos.y - 3 && hitFarBack2 < pos.y - 2 && hitFarBack2 > targetObj.pos.y - 2 && Common.Rnd( 100, this ) < 8 )
			{
				aiLockWalkFrame = Common.FrameCount() + 60;
				targetPos = pos + transform.forward * -15;
				walkSpeed = defaultWalkSpeed * 0.8f;
				vel = transform.forward * -walkSpeed;
			}
		}


		// Skipped while carrying or in dog mode. The closest bomb within 7 units in X of the
		// camera target becomes the walk target. Once that bomb is objPickup and grounded, it is
		// grabbed as in doStand.
		if( state != AI_CARRY && defaultState != ST_DOG )
		{
			GameObj bomb = PickupWeapon.getClosestBomb( pos );
			if( bomb && Mathf.Abs( bomb.pos.x - MapManager.targetCamPos.x ) < 7 )
				targetPos = bomb.pos;

			if( bomb == objPickup && objPickup && objPickup.control.isGrounded )
			{
				grabbedID = objPickup.objectID;
				objPickup = null;

				setState( S_PICKUP );
				Common.GetInstance().sendGrab( this, grabbedID );
			}
		}


		// In platformer mode the target is held on the character's own Z plane.
		if( isPlatformer )
			targetPos.z = pos.z;

		return state != curState;
	}
}
