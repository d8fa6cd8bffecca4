/*
 * Sets up a world object from its GameObject name on Start: bombs, objects named pickup..., and
 * held swords or poles. FixedUpdate then advances stateFrame and hands control to a handler for
 * the current state. A carried object switches to flying when its grabber goes missing or leaves a
 * carrying state, and a flight ends in either death or rest. The static bombList is shared by
 * every instance and is read by the static lookups. Trigger events either go to the base attack
 * handling or offer the object to a touching Player.
 */
using UnityEngine;
using System.Collections;

public class PickupWeapon : GameObj {
	string oldName;

	void Start () {
		spawnPos = this.transform.position;
		startEuler = this.transform.eulerAngles;

		// The ID uses the position rounded to one decimal, so an object at the same place gets the
		// same ID again. For example, x=3.14 gives RoundToInt(31.4)=31, which is 3.1; z=-2.06
		// gives -21, which is -2.1; the ID is then "pk3.1_-2.1".
		float x = Mathf.RoundToInt(transform.position.x*10)/10f;
		float z = Mathf.RoundToInt(transform.position.z*10)/10f;
		if (objectID==null || objectID == string.Empty ) {
			objectID = "pk" + x + "_"+z;
			// An ID listed in deadMap belongs to an object that has already died, so this copy
			// removes itself instead of registering.
			if (MapManager.deadMap.ContainsKey(objectID)) {
				Destroy(this.gameObject);
				return;
			}

			MapManager.GetInstance().addObjectID(objectID, this);
		}

		hp = maxHP = 30;
		hurtState = 0;
		teamID = 19;
		// Clone names such as "itembomb (3)" or "itembomb(Clone)" both reduce to "itembomb", so
		// the name checks below match.
		name = name.Split(' ')[0]; //for networked clone names w/ instance#
		name = name.Split('(')[0]; //for networked clone names w/ instance#
		oldName = name;
		Debug.Log("dbg2:"+name);
		if (name == "itembike") {
			Destroy(this.gameObject);
		}
		if (name == "itembomb") {
			hp = 1;
			fallDamage = 100;
			damage = baseDamage * 3;
			bombList.Add(this);
		}

		if (name.StartsWith("pickup")) {
			hp = 30;
			fallDamage = 100;
			damage = baseDamage * 2;
			bombList.Add(this);
			weaponID = 2;
			gameObject.layer =  LayerMask.NameToLayer("pickup");
		}

		if (name == "itemfirebomb") {
			hp = 1;
			damage = baseDamage * 3;
		}

		// Names that start with weapon, except weaponLoaded, lose their box colliders, their
		// controller and this component, which leaves a plain static object.
		if (name != "weaponLoaded" && name.StartsWith("weapon")) {
			state = 0;
			BoxCollider[] colliders = this.GetComponents<BoxCollider>();
			for (int i = 0; i < colliders.Length; i++) {
				Destroy(colliders[i]);
			}
			Destroy(this.GetComponent<CharacterController>());
			Destroy(this);
			return;
		}

		if (name == "itembike" && GameUI.state == GameUI.ST_GAME) {
			this.transform.eulerAngles = Vector3.up*90;
		}

		if (objParent!=null) { //sword, which can only be held when its parent is held
			defaultState = state = ST_SWORD;
		} else {
			defaultState = state = ST_PICKUPWEAPON;
		}

		// A child named areaattack is reused if present; otherwise spawnList[5] is instantiated.
		// The loop fits it to the last solid box. It stays hidden and inactive until doFly enables
		// it.
		Transform temp = this.transform.Find("areaattack");

		if (temp==null) {
			areaAttack = Instantiate(MapManager.GetInstance().spawnList[5], this.transform.position, this.transform.rotation);
			areaAttack.transform.parent = this.transform;
			BoxCollider[] boxes = this.GetComponents<BoxCollider>();
			for (int i = 0; i < boxes.Length; i++) {
				if (!boxes[i].isTrigger) {
					areaAttack.transform.localPosition = boxes[i].center;
					areaAttack.transform.localScale = boxes[i].size;
				}
			}

			areaAttack.GetComponent<MeshRenderer>().enabled = false;
			areaAttack.SetActive(false);
		} else {
			areaAttack = temp.gameObject;
			areaAttack.GetComponent<MeshRenderer>().enabled = false;
		}

		// When no CharacterController exists, one is added and fitted to the last non-trigger box,
		// keeping a narrow radius.
		control = this.GetComponent<CharacterController>();
		if (!control) {
			control = this.gameObject.AddComponent<CharacterController>();
			BoxCollider[] boxes = this.GetComponents<BoxCollider>();
			for (int i = 0; i < boxes.Length; i++) {
				if (!boxes[i].isTrigger) {
					control.center = boxes[i].center;
					control.height = boxes[i].size.y;
					control.radius = 0.1f; //control radius different since it checks feet
				}
			}
		}


	}


	/// <summary>
	/// Holds bombs and pickup-named objects, stored untyped and cast back to GameObj by the
	/// readers.
	/// </summary>
	public static ArrayList bombList = new ArrayList();


	public static int getBombCount() {
		int count = 0;
		for (int i = 0; i < bombList.Count; i++) {
			GameObj gameObj = (GameObj)bombList[i];
			// The Unity bool check also skips destroyed objects that are still in the list.
			if (gameObj && gameObj.name == "itembomb")
				count++;
		}
		return count;
	}


	/// <summary>
	/// Skips entries that are flying or grabbed. Returns null when no entry qualifies or when every
	/// candidate is 999999 or farther away.
	/// </summary>
	public static GameObj getClosestBomb(Vector3 pos) {
		GameObj closest = null;
		float closestDist = 999999;

		for (int i = 0; i<bombList.Count; i++)
		{
			GameObj gameObj = (GameObj)bombList[i];
			if (gameObj!=null) {
				if (gameObj.state!=S_FLY && gameObj.grabberID == null) {
					float dist = Common.getDist3(pos, gameObj.pos);
					if (dist < closestDist) {
						closest = gameObj;
						closestDist = dist;
					}
				}
			}
		}

		return closest;
	}


	void OnDestroy() {
		bombList.Remove(this);
	}

	void doFly() {
		// On the first flight frame, physics moves from the controller to a new Rigidbody, and vel
		// becomes a force. Each flight costs 10 hp, so a 30 hp pickup reaches 0 on its third
		// flight, while a bomb at 1 hp reaches it on its first.
		if (stateFrame == 1) {
			control.enabled = false;
			hp -= 10;
			isInvFall = true;
			grabberID = null;
			Destroy(gameObject.GetComponent<Rigidbody>());
			Destroy(gameObject.GetComponent<Rigidbody>());
			Rigidbody rb = gameObject.AddComponent<Rigidbody>();
			if (rb) {
				rb.AddForce(vel*400);
				rb.AddTorque(new Vector3(1000,0,0));
			}
			vel = Vector3.zero;
			grav = Vector3.zero;
			if (areaAttack) {
				areaAttack.SetActive(false);
			}
		}


		{
			// A small downward push is added on every flight tick, on top of gravity.
			Rigidbody rb = GetComponent<Rigidbody>();
			if (rb) {
				rb.AddForce(Vector3.down*5);
			}
		}

		// Hits are enabled only from frame 15 of the flight.
		if (stateFrame == 15) {
			BoxCollider[] boxes = GetComponents<BoxCollider>();
			for (int i = 0; i < boxes.Length; i++) {
				if (boxes[i].isTrigger) {
					boxes[i].enabled = true;
				}
			}
			if (areaAttack) {
				areaAttack.SetActive(true);
			}
		}

		// Death is checked on the frame after an attack, or once the object has nearly stopped,
		// which is less than 0.05 of movement since the last tick.
		if (Common.FrameCount() == attackFrame+1 || Common.getDist3(oldPos, this.transform.position) < 0.05f) {

			if (hp <= 0) {
				Destroy(gameObject.GetComponent<Rigidbody>());
				setState(S_DIE);
				return;
			}
		}

		// After frame 20, a near-still object rests as a pickup again and does no damage.
		if (stateFrame > 20 && Common.getDist3(oldPos, this.transform.position) < 0.01f) {
			Destroy(gameObject.GetComponent<Rigidbody>());
			if (areaAttack) {
				areaAttack.SetActive(false);
			}
			grabberID = null;
			BoxCollider[] boxes = GetComponents<BoxCollider>();
			for (int i = 0; i < boxes.Length; i++) {
				if (boxes[i].isTrigger) {
					boxes[i].enabled = true;
				}
			}
			setState(ST_PICKUPWEAPON);
			damage = baseDamage = 0;


		}
		// Stored last, so the next tick compares consecutive positions.
		oldPos = this.transform.position;

	}

	void doDie() {
		// Frame 1 records pickup deaths in deadMap, spawns the objDie effect carrying this
		// object's damage, and removes the object from the map. After 2400 frames the object is
		// restored at its spawn pose.
		if (stateFrame == 1) {

			if (name.StartsWith("pickup")) {
				if (!MapManager.deadMap.ContainsKey(objectID))
					MapManager.deadMap.Add(objectID, true);
				Common.PlaySound("breakwood");
			}

			if (objDie) {
				GameObject particle = Instantiate(objDie, transform.position, transform.rotation);
				if (particle.GetComponent<GameObj>()) {
					particle.GetComponent<GameObj>().damage = damage;
					particle.GetComponent<GameObj>().baseDamage = baseDamage;
				}
			}
			MapManager.GetInstance().removeObject(this);

		}

		if (stateFrame > 2400) {
			hp = maxHP;
			transform.position = pos = spawnPos;
			transform.eulerAngles = startEuler;
			MeshRenderer[] rends = GetComponentsInChildren<MeshRenderer>();
			for (int i = 0; i < rends.Length; i++) {
				rends[i].enabled = true;
			}
			BoxCollider[] boxes = GetComponents<BoxCollider>();
			for (int i = 0; i < boxes.Length; i++) {
				boxes[i].enabled = true;
			}
			setState(defaultState);

		}
	}


	void doCarried() {
		if (control) {
			control.enabled = false;
		}
		// If the grabber is missing, the object is released into flight.
		GameObj g = ((GameObj)MapManager.objectMap[grabberID]);
		if (!g) {
			grabberID = null;
			setState(S_FLY);
			return;
		}
		int attackerState = g.state;
		// After a two-frame grace period, any grabber state outside this list releases the object.
		if (stateFrame > 2 && attackerState != S_CARRY && attackerState !=S_CARRYTO 
		    && attackerState != S_PICKUP && attackerState != S_THROW  
		    && attackerState != AI_CARRY && attackerState != AI_SHORTJUMP && attackerState != AIDOUBLEJUMP && attackerState != AIJUMP) {
			grabberID = null;
			setState(S_FLY);
			return;
		}

	}

	void doSwordCarry() {
		Player g = (Player)MapManager.objectMap[grabberID];

		if (!g) {
			MapManager.GetInstance().removeObject(this);
			return;
		}


		int attackerState = g.state;


		// The first two frames, and the holder's default state, also count as carrying.
		bool isCarry = stateFrame <= 2 || attackerState == g.defaultState || attackerState == S_CARRY || attackerState ==S_CARRYTO 
			|| attackerState == S_PICKUP || attackerState == S_THROW 
				|| attackerState == AI_CARRY || attackerState == AI_SHORTJUMP || attackerState == AIDOUBLEJUMP || attackerState == AIJUMP;

		// With ammo and weapon hp both spent, the held weapon is removed and the holder's attack
		// state is set so a pickup does not take the queue.
		if (g.ammo <= 0 && g.weaponHP<=0 && isCarry) { //gun
			g.attackState = S_ATTACK; //bugfix: otherwise pickup takes queue
			MapManager.GetInstance().removeObject(this);
			return;
		}
		// The holder's objPickup is cleared during the first ten frames.
		if (stateFrame < 10)
			g.objPickup = null;


	}

	void doBikeRide() {
	}

	void FixedUpdate() {
		stateFrame++;

		if (stateFrame > 0 ) {

			if (state == ST_PICKUPWEAPON) {
				pos = this.transform.position;

				// A resting object with an enabled controller sinks 0.1 per tick. Once it is
				// grounded after frame 60, the controller is switched off, so the object stays
				// put.
				if (control && control.enabled) {
					vel.y = -0.1f;
					control.Move(vel);
					if (control.isGrounded && stateFrame > 60) { //check if landed on ground, do not tumble off cliffs
						control.enabled = false;
						vel.y = 0;
					}
				} else
					vel.y = 0;


			}
			if (state==S_CARRIED) {
				doCarried();
			}
			if (state==S_FLY) {
				doFly();
			}
			if (state==S_DIE) {
				doDie();
			}
			if (state==ST_SWORD || state == ST_POLE) {
				doSwordCarry();
			}
			if (state==ST_BIKE) {
				doBikeRide();
			}
		}



	}

	void OnTriggerEnter(Collider col) {

		// While the area attack is active, contacts are treated as hits; otherwise a touching
		// Player is offered this object.
		if (areaAttack && areaAttack.GetActive())	{
			base.OnTriggerEnter(col);
		} else {
			Player go = col.gameObject.GetComponent<Player>();
			if (go) {
				go.objPickup = this;
			}
		}
	}

	void OnTriggerExit(Collider col) {
		Player go = col.gameObject.GetComponent<Player>();
		// The Player's objPickup is cleared only when it still points here, so a newer offer from
		// another object survives.
		if (go && go.objPickup == this) {
			go.objPickup = null;
		}
	}


}
