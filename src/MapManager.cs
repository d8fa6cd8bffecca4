/*
 * Keeps a static table from object ID to GameObj, loads a level prefab under one root object, and
 * steers the camera on each physics step. spawnMap clears the previous level through removeRooms,
 * instantiates the map, picks the checkpoint camera bound and places the camera at spawn plus
 * offset. spawnPlayer and spawnWeapon then create objects under that root, and spawnPlayer
 * registers its characters through addObjectID. The query methods and FixedUpdate all scan the
 * same objectMap, so an object counts for targeting, team tallies and camera framing only while it
 * is in that table.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Xft;

public class MapManager : MonoBehaviour
{
	/// <summary>
	/// Keys are object ID strings and values are GameObj components. Every query below walks this
	/// whole table, and removeRooms replaces it with an empty one.
	/// </summary>
	public static Hashtable objectMap = new Hashtable ();
	public static GameObject rootRoom;
	public GameObject[] mapList;
	public GameObject[] charList;
	public GameObject[] weaponList;
	public GameObject[] fxList;
	public GameObject[] spawnList;
	public GameObject[] outfitList;
	public GameObject lightDirection;
	public static GameObject skyBox;
	public static int joinFrame;
	/// <summary>
	/// Records object IDs passed to addDead, each mapped to true; it is reset by Start and
	/// removeRooms.
	/// </summary>
	public static Hashtable deadMap;
	public static Bounds cameraBound;
	/// <summary>
	/// Added to the framed point to get the camera position. spawnMap and FixedUpdate overwrite y
	/// and z from the camera bound, while x stays 0.
	/// </summary>
	public static Vector3 camOffset = new Vector3 (0.0f, 16.0f, -32.0f);
	/// <summary>
	/// FixedUpdate recomputes y and z from camOffset; x stays the fixed margin added to the bound's
	/// min.x when clamping.
	/// </summary>
	public static Vector3 camMin = new Vector3 (6.0f, 8.0f, -25.0f);
	public static Vector3 camMax = new Vector3 (-6.0f, 11.0f, -32.0f);
	/// <summary>
	/// FixedUpdate resets this to 0.1 at the end of every step, so a larger value set elsewhere
	/// affects only the next camera move.
	/// </summary>
	public static float maxScrollSpeed = 0.1f;
	public static ArrayList trashList = new ArrayList ();
	public static ArrayList midList = new ArrayList ();
	public static ArrayList bossList = new ArrayList ();
	public static ArrayList trashListCurrent = new ArrayList ();
	public static ArrayList midListCurrent = new ArrayList ();
	public static ArrayList bossListCurrent = new ArrayList ();
	static MapManager mapManager;
	public static int activeEnemyCount;
	public static int enemyCountInBound;
	public static Vector3 defaultSpawnPos;
	public static Vector3 teleportPos;
	public static Vector3 checkPointPos;
	public static Vector3 targetCamPos;
	public static Vector3 scrollVel;

	/// <summary>
	/// Stores the instance that GetInstance returns; code calling GetInstance before this Awake
	/// gets null.
	/// </summary>
	void Awake(){
		mapManager = this;
	}

	void Start ()
	{
		// Start replaces the dead list, resets the current bound ID to 0 and clears any level left
		// in the static fields.
		deadMap = new Hashtable ();
		CameraBound.currentBoundID = 0;

		removeRooms ();
	}

	public static MapManager GetInstance() {
		if (mapManager == null) {
			// Only logs; the null is still returned, so callers must check it themselves.
			Debug.Log ("MapManager NULL");
		}
		return mapManager;
	}

	/// <summary>
	/// The loop has to run before objectMap is replaced, because it reaches the trail meshes of
	/// objSwoosh1 through the registered objects. rootRoom is destroyed as a whole, so every object
	/// parented under it goes with it.
	/// </summary>
	public static void removeRooms ()
	{
		foreach (DictionaryEntry pair in objectMap) {
			GameObj obj = (GameObj)pair.Value;
			if (obj && obj.objSwoosh1) {
				XWeaponTrail trail = obj.objSwoosh1.GetComponent<XWeaponTrail> ();
				Destroy (trail.mMeshObj);
			}
		}
		GameUI.playerList.Clear ();
		CameraBound.camBoundMap = new Hashtable ();
		GameUI.bossList = new ArrayList ();

		Destroy (MapManager.rootRoom);
		deadMap = new Hashtable ();
		objectMap = new Hashtable ();
		// Frees assets that are no longer referenced once the old level and its objects have been
		// destroyed.
		Resources.UnloadUnusedAssets ();
	}

	public void spawnMap ()
	{
		CameraBound.currentBoundID = CameraBound.checkPointID;
		CameraBound.currentTransition = string.Empty;

		// Seeds the shared random ID from the save before any map objects are created.
		Common.setRndID (GameSave.instance.mapRndID);

		removeRooms ();

		spawnerBasic.spawnID = 0;
		spawnerBasic.specialID = 0;

		// A fresh root is created after removeRooms has destroyed the old one; spawnPlayer and
		// spawnWeapon return null while it is missing.
		rootRoom = new GameObject();

		GameObject mapObj = null;
		// For mapID 1, a cached campaign object on GameUI is cloned instead of being loaded from
		// Resources.
		if (GameUI.mapID == 1 && GameUI.GetInstance ().objCampaign) {
			mapObj = Instantiate (GameUI.GetInstance ().objCampaign, Vector2.zero, Quaternion.identity);
			print ("load campaign from cache");
		} else {
			mapObj = (GameObject)Instantiate (Resources.Load (GameUI.getMapURL (GameUI.mapID)), Vector3.zero, Quaternion.identity);
		}
		mapObj.transform.SetParent (rootRoom.transform);
		// Strips the seven-character "(Clone)" suffix that Unity appends to instantiated objects,
		// so the map keeps its prefab name.
		mapObj.name = mapObj.name.Substring (0, mapObj.name.Length - 7);

		if (!CameraBound.current) {
			CameraBound.current = mapObj.GetComponentInChildren<CameraBound> ();
			CameraBound.bounds = CameraBound.current.GetComponent<MeshRenderer> ().bounds;
		}
		// Picks the bound whose boundID equals the checkpoint ID; if several match, the last one
		// wins. If none matches, checkPointPos stays zero, and the spawn point of the first
		// CameraBound found is used instead.
		CameraBound[] camBounds = mapObj.GetComponentsInChildren<CameraBound> ();
		checkPointPos = Vector3.zero;
		for (int i = 0; i < camBounds.Length; i ++) {
			if (camBounds[i].boundID == CameraBound.checkPointID) {
				CameraBound.current = camBounds [i];
				CameraBound.bounds = camBounds[i].GetComponent<MeshRenderer> ().bounds;
				checkPointPos = CameraBound.current.spawnBound.transform.position;
			}
		}
		if (checkPointPos == Vector3.zero) {
			checkPointPos = mapObj.GetComponentInChildren<CameraBound> ().spawnBound.transform.position;
		}
		defaultSpawnPos = checkPointPos;
		
		// The offset and field of view are taken from the first CameraBound in the map, not from
		// the checkpoint bound. FixedUpdate replaces them with the current bound's values on its
		// next step.
		camOffset.y = mapObj.GetComponentInChildren<CameraBound> ().camOffsetY;
		camOffset.z = mapObj.GetComponentInChildren<CameraBound> ().camOffsetZ;
		MyCamera.getInstance().GetComponentInChildren<Camera>().fieldOfView = mapObj.GetComponentInChildren<CameraBound>().fieldOfView;
		
		Vector3 p = defaultSpawnPos + new Vector3(camOffset.x, camOffset.y, camOffset.z);
		// The camera is placed directly at spawn plus offset, so the level does not open with a
		// capped-speed scroll.
		MyCamera.getInstance ().transform.position = p;

		targetCamPos = p;
	}

	/// <summary>
	/// Among living, non-idle characters of another positive team that are not fireballs, it
	/// returns the one with the smallest biased distance. A target left unhurt for more than 300,
	/// 600 or 900 frames loses 2 units of distance for each threshold it passes, and the local
	/// player loses another 2. For example, an enemy 10 units away and unhurt for 700 frames scores
	/// 6. Returns null when nothing qualifies.
	/// </summary>
	public static GameObj getClosestEnemy (GameObj obj) {
		if (obj == null) {
			return null;
		}
		float minDist = 99999;
		GameObj minObj = null;
		foreach (DictionaryEntry pair in objectMap) {
			GameObj o = (GameObj)pair.Value;
			if (o) {
				Character c = o.GetComponent<Character>();
				if (c != null) {
					bool isEnemy = o.teamID != obj.teamID;
					if (o != null && o.hp > 0 && o.teamID > 0 && isEnemy && !o.isFireball && !o.isIdle && o.isChar) {
						float d = Common.getDist3 (obj.transform.position, o.transform.position);
						if (o == Player.GetMyPlayer ()) {
							d -= 2;
						}
						int tHit = Common.FrameCount() - o.hurtFrame;
						if (tHit > 300) {
							d -= 2f;
						}
						if (tHit > 600) {
							d -= 2f;
						}
						if (tHit > 900) {
							d -= 2f;
						}
						if (d < minDist) {
							minObj = o;
							minDist = d;
						}
					}
				}
			}
		}
		return minObj;
	}

	/// <summary>
	/// Same scan as getClosestEnemy, but limited to objects with a Weapon component flagged
	/// isFireball on another positive team, using plain distance.
	/// </summary>
	public static GameObj getClosestFireball (GameObj obj) {
		if (obj == null) {
			return null;
		}
		float minDist = 99999;
		GameObj minObj = null;
		foreach (DictionaryEntry pair in objectMap) {
			GameObj o = (GameObj)pair.Value;
			if (o) {
				Weapon c = o.GetComponent<Weapon>();
				if (c != null) {
					bool isEnemy = o.teamID != obj.teamID;
					if (o != null && o.teamID > 0 && isEnemy && o.isFireball) {
						float d = Common.getDist3 (obj.transform.position, o.transform.position);
						if (d < minDist) {
							minObj = o;
							minDist = d;
						}
					}
				}
			}
		}
		return minObj;
	}

	public static void nuke (int teamID) {
		nuke (teamID, false);
	}

	/// <summary>
	/// Kills every living member of the team that has a dieState, skipping idle members and those
	/// in their intro state. The hp they had left is added to stageDamage, and with isSend each
	/// killed object also calls sendAction.
	/// </summary>
	public static void nuke (int teamID, bool isSend) {
		foreach (DictionaryEntry pair in objectMap) {
			GameObj o = (GameObj)pair.Value;
			if (o && o.teamID == teamID && o.hp > 0 && o.dieState > 0) {
				if (!o.isIdle && o.state != o.introState) {
					GameUI.stageDamage += o.hp;
					o.hp = 0;
					o.setState (o.dieState);
					if (isSend) {
						o.sendAction ();
					}
				}
			}
		}
	}

	public void removeObject(string objectID) {
		GameObj obj = (GameObj)objectMap[objectID];
		// The entry is removed before the null check, so a stale key for an already destroyed
		// object is still dropped from the table.
		objectMap.Remove (objectID);
		if (!obj) {
			return;
		}
		if (obj.objSwoosh1) {
			XWeaponTrail trail = obj.objSwoosh1.GetComponent<XWeaponTrail> ();
			Destroy (trail.mMeshObj);
			Destroy (obj.objSwoosh1);
		}
		if (obj.objSwoosh2) {
			XWeaponTrail trail2 = obj.objSwoosh2.GetComponent<XWeaponTrail> ();
			Destroy (trail2.mMeshObj);
			Destroy (obj.objSwoosh2);
		}
		print ("removeObject1 " + obj.name);
		Destroy (obj.gameObject);
	}

	public void removeObject(GameObj obj) {
		objectMap.Remove (obj.objectID);
		Destroy (obj.gameObject);
	}

	/// <summary>
	/// A duplicate ID is logged and ignored, leaving the first object registered. When rndID is 0,
	/// it is derived from the local position: at (3.7, 0, -10.2) the sum is -6.5, the int cast
	/// gives -6 and Abs gives 6.
	/// </summary>
	public void addObjectID(string objectID, GameObj obj) {
		if (objectMap.ContainsKey (objectID)) {
			print ("objectID conflict " + objectID + " " + obj.name);
			return;
		}
		objectMap.Add (objectID, obj);	
		obj.objectID = objectID;
		if (obj.rndID == 0) {
			obj.rndID = Mathf.Abs ((int)(obj.transform.localPosition.x + obj.transform.localPosition.y + obj.transform.localPosition.z));
		}
	}
	
	/// <summary>
	/// Unlike the GameObj overload, this one ignores duplicates silently and never sets rndID.
	/// </summary>
	public void addObjectID(string objectID, GameObject gameObject) {
		GameObj obj = gameObject.GetComponent<GameObj> ();
		if (objectMap.ContainsKey (objectID)) {
			return;
		}
		objectMap.Add (objectID, obj);	
		obj.objectID = objectID;
	}

	public GameObj spawnWeapon (GameObj objParent, Vector3 pos, int type) {
		if (rootRoom == null) {
			return null;
		}
		// The weapon copies team, side, damage and facing from its parent. The parent's yaw in
		// degrees is turned into radians for angle, so 90 degrees becomes about 1.571.
		GameObject newWeapon = Instantiate(weaponList[type], pos, Quaternion.identity);
		newWeapon.transform.parent = rootRoom.transform;
		GameObj m = newWeapon.GetComponent<GameObj>();
		m.isOtherPlayer = objParent.isOtherPlayer;
		m.teamID = objParent.teamID;
		m.angle = objParent.transform.eulerAngles.y / 180.0f * Mathf.PI;
		newWeapon.transform.eulerAngles = objParent.transform.eulerAngles;
		m.objParent = objParent;
		m.weaponType = type;
		m.baseDamage = objParent.baseDamage;
		m.damage = objParent.damage;
		return m;
	}

	public GameObj spawnPlayer (string objectID, string name, int skinID) {
		if (rootRoom == null) {
			print ("no root room");
			return null;
		}

		int charID = skinID;

		// An ID that is already registered returns the existing object, so repeated spawn calls
		// create no second character.
		if (objectMap.ContainsKey(objectID)) {
			return (GameObj)objectMap[objectID];
		}

		Vector3 pos = defaultSpawnPos;
		GameObject newChar = Instantiate(charList[skinID], pos, Quaternion.identity);
		newChar.transform.parent = rootRoom.transform;
		Player m = newChar.GetComponent<Player>();
		m.transform.eulerAngles = new Vector3(0, 150.0f, 0);
		m.charID = charID;
		m.teamID = 1;
		// colorID is the player's index in the Photon player list, matched on the "p" + player ID
		// form of objectID.
		for (int i = 0; i < PhotonMenu.getInstance().playerList.Count; i++) {
			PhotonPlayer p = (PhotonPlayer) PhotonMenu.getInstance().playerList[i];
			string pid = "p" + p.ID;
			if (objectID == pid) {
				m.colorID = i;
				m.setHumanPlayer();
			}
		}
		m.isChar = true;
		m.pos = pos;
		m.transform.position = pos;
		m.nickName = name;
		m.charID = charID;
		m.skinID = skinID;

		m.isOtherPlayer = objectID != Common.getMyPlayerID();
		addObjectID(objectID, m);
		if (objectID == "p" + PhotonNetwork.player.ID) {
			// this is MY player
			m.setMyPlayer();
			if (GameUI.isMulti) {
				GameUI.playerList.Clear ();
				GameUI.playerList.Add (newChar.GetComponent<GameObj> ());
				m.controllerID = GameUI.getFirstControllerID();
			}
		}
		// In multiplayer, every character other than the local player is given the last controller
		// slot, MAX_JOY - 1.
		if (GameUI.isMulti) {
			if (m != Player.GetMyPlayer()) {
				m.controllerID = GameUI.MAX_JOY - 1;
			}
		}
		return newChar.GetComponent<GameObj>();
	}
	public void addDead(string objectID) {
		// Duplicate IDs are ignored, so each object is recorded once.
		if (!deadMap.ContainsKey(objectID)) {
			deadMap.Add(objectID, true);
		}
	}
	/// <summary>
	/// Counts the distinct teams, with IDs 1 to 29, that still have a living member; objects with
	/// team IDs outside that range are not counted.
	/// </summary>
	public static int getTeamCount () {
		int c = 0;
		int[] teams = new int [30];
		foreach (DictionaryEntry pair in objectMap) {
			GameObj p = (GameObj)pair.Value;
			if (p && p.teamID > 0 && p.teamID < 30 && p.hp > 0) {
				teams[p.teamID] ++;
			}
		}
		for (int i = 0; i < 30; i ++) {
			if (teams[i] > 0) {
				c ++;
			}
		}
		return c;
	}
	public static int getMemberCount (int teamID) {
		int c = 0;
		foreach (DictionaryEntry pair in objectMap) {
			GameObj p = (GameObj)pair.Value;
			if (p && p.teamID == teamID && p.hp > 0) {
				c ++;
			}
		}
		return c;
	}

	/// <summary>
	/// Team IDs of 20 and above are treated as enemies here and in the two bound counts below.
	/// </summary>
	public static int getActiveEnemy () {
		int c = 0;
		foreach (DictionaryEntry pair in objectMap) {
			GameObj p = (GameObj)pair.Value;
			if (p && p.teamID >= 20 && p.hp > 0 && !p.isIdle) {
				c ++;
			}
		}
		return c;
	}

	public static int getEnemyCountInBound (CameraBound camBound) {
		int c = 0;
		foreach (DictionaryEntry pair in objectMap) {
			GameObj p = (GameObj)pair.Value;
			// Members of a wave are left out, as they are in getIdleCountInBound.
			if (p && p.teamID >= 20 && p.hp > 0 && p.camBound == camBound && !p.wave) {
				c ++;
			}
		}
		return c;
	}

	public static int getIdleCountInBound (CameraBound camBound) {
		int c = 0;
		foreach (DictionaryEntry pair in objectMap) {
			GameObj p = (GameObj)pair.Value;
			if (p && p.teamID >= 20 && p.isIdle && p.hp > 0 && p.camBound == camBound && !p.wave) {
				c ++;
			}
		}
		return c;
	}

	void FixedUpdate () {
		Player player = Player.GetMyPlayer ();

		// The target starts at the camera's own position, so the camera stays where it is unless
		// framing or clamping moves the target.
		targetCamPos = MyCamera.getInstance ().transform.position;

		if (!rootRoom || GameUI.state == GameUI.ST_TITLE) {
			return;
		}
		int count = 0;
		Vector3 camPos = MyCamera.pos;
		// mi gathers per-axis minimums and ma per-axis maximums of objects with maxHP above 5; both
		// start inverted, as miNotIdle and maNotIdle do.
		Vector3 ma = new Vector3 (-9999, -9999, -9999);
		Vector3 mi = new Vector3 (9999, 9999, 9999);
		
		Vector3 miNotIdle = mi;
		Vector3 maNotIdle = ma;

		foreach (DictionaryEntry pair in objectMap) {
			GameObj o = (GameObj)pair.Value;
			// Only living characters take part, and objects in the AI_BIKE state are skipped. Idle
			// characters count only in 1V1.
			if (o && o.state != GameObj.AI_BIKE && o.isChar && o.hp > 0) {
				if (!o.isIdle || GameUI.is1V1) {
					// The fighter box (miNotIdle/maNotIdle) takes team 1, or every qualifying
					// character in 1V1 or on a 2D map without idle wait; count tracks how many
					// entered it.
					if (o.teamID == 1 || GameUI.is1V1 || (GameUI.is2dMap(GameUI.mapID) && !GameUI.hasIdleWait)) {
						count ++;
						if (o.pos.x < miNotIdle.x) {
							miNotIdle.x = o.pos.x;
						}
						if (o.pos.y < miNotIdle.y) {
							miNotIdle.y = o.pos.y;
						}
						if (o.pos.z < miNotIdle.z) {
							miNotIdle.z = o.pos.z;
						}
						if (o.pos.x > maNotIdle.x) {
							maNotIdle.x = o.pos.x;
						}
						if (o.pos.y > maNotIdle.y) {
							maNotIdle.y = o.pos.y;
						}
						if (o.pos.z > maNotIdle.z) {
							maNotIdle.z = o.pos.z;
						}
					}
					if (o.maxHP > 5) {
						if (o.pos.x < mi.x) {
							mi.x = o.pos.x;
						}
						if (o.pos.y < mi.y) {
							mi.y = o.pos.y;
						}
						if (o.pos.z < mi.z) {
							mi.z = o.pos.z;
						}
						if (o.pos.x > ma.x) {
							ma.x = o.pos.x;
						}
						if (o.pos.y > ma.y) {
							ma.y = o.pos.y;
						}
						if (o.pos.z > ma.z) {
							ma.z = o.pos.z;
						}
					}
				}
			}
			
			// This block sits inside the foreach, so the clamp runs after every object; with one
			// object it matches a post-loop pass, and in the else branch mi and ma end as the
			// fighter box, which stays inverted (±9999) when no fighter qualified.
			if (GameUI.is1V1 || (!GameUI.hasIdleWait && GameUI.is2dMap(GameUI.mapID))) {
				if (mi.x < miNotIdle.x - 3) {
					mi.x = miNotIdle.x - 3;
				}
				if (mi.y < miNotIdle.y) {
					mi.y = miNotIdle.y;
				}
				if (mi.z < miNotIdle.z) {
					mi.z = miNotIdle.z;
				}
				if (ma.x > maNotIdle.x + 3) {
					ma.x = maNotIdle.x + 3;
				}
				if (ma.y > maNotIdle.y) {
					ma.y = maNotIdle.y;
				}
				if (ma.z > maNotIdle.z) {
					ma.z = maNotIdle.z;
				}
			} else {
				mi = miNotIdle;
				ma = maNotIdle;
			}
		}

		// The target is the centre of the box plus the offset; for example, characters at x 2 and
		// x 10 give a centre x of 6. With no counted characters, or on map 30, the target stays as
		// set above.
		if (count > 0 && GameUI.mapID != 30) {
			if (GameUI.state != GameUI.ST_STAGECLEAR || GameUI.hasIdleWait) {
				targetCamPos = (ma * 0.5f) + (mi * 0.5f) + camOffset;
			}
		}

		if (player) {
			// While a teleport is pending, the player is pinned to it until within 2 units. The
			// return skips the enemy counts and the camera move for that step.
			if (teleportPos != Vector3.zero) {
				if (Common.getDist3 (player.transform.position, teleportPos) < 2) {
					teleportPos = Vector3.zero;
				} else {
					player.transform.position = player.oldPos = player.pos = teleportPos;
				}
				return;
			}
		}

		// adjust camera based on enemy
		if (Common.FrameCount() % 30 == 1 || GameUI.stateFrame == 2) {
			activeEnemyCount = getActiveEnemy();
		}
		if (Common.FrameCount() % 2 == 1) {
			enemyCountInBound = getEnemyCountInBound (CameraBound.current);
		}
		if (CameraBound.current) {
			camOffset.y = CameraBound.current.camOffsetY;
			camOffset.z = CameraBound.current.camOffsetZ;
			MyCamera.getInstance().GetComponentInChildren<Camera>().fieldOfView = CameraBound.current.fieldOfView;

			// The limits follow the offset: with y 16 and z -32, camMin becomes (6, 16, -25) and
			// camMax becomes (-6, 10.5, -32). These are added to the bound's min and max when
			// clamping.
			camMin.y = camOffset.y;
			camMax.y = camOffset.y - 5.5f;
			camMin.z = camOffset.z + 7;
			camMax.z = camOffset.z;
		}

		Bounds b = CameraBound.bounds;
		// On map 30, the target x advances on its own by 0.005 per step and is capped at the
		// bound's max.x plus camMax.x. Past x 10 it gains another 0.08 per step and lowers y
		// toward 6.5; before that, y is held at 8.
		if (GameUI.mapID == 30) {
			targetCamPos.x += 0.005f;
			if (targetCamPos.x > b.max.x + camMax.x) {
				targetCamPos.x = b.max.x + camMax.x;
			}
			if (targetCamPos.x > 10) {
				targetCamPos.x += 0.08f;
				if (targetCamPos.y > 6.5f) {
					targetCamPos.y -= 0.06f;
				}
			} else {
				targetCamPos.y = 8;
			}
		} else if (CameraBound.current && CameraBound.currentTransition == string.Empty) {
						if (targetCamPos.x < b.min.x + camMin.x) {
								targetCamPos.x = b.min.x + camMin.x;
						}
						if (targetCamPos.x > b.max.x + camMax.x) {
								targetCamPos.x = b.max.x + camMax.x;
						}
						if (targetCamPos.y > b.max.y + camMax.y) {
								targetCamPos.y = b.max.y + camMax.y;
						} 
						if (targetCamPos.y < b.min.y + camMin.y) {
								targetCamPos.y = b.min.y + camMin.y;
						}
						if (targetCamPos.z < b.min.z + camMin.z) {
								targetCamPos.z = b.min.z + camMin.z;
						}
						if (targetCamPos.z > b.max.z + camMax.z) {
								targetCamPos.z = b.max.z + camMax.z;
						}
				}

		MyCamera.pos = MyCamera.getInstance().transform.position;
		// Each axis moves at most maxScrollSpeed per step; a target 1.0 ahead in x takes ten steps
		// to reach at 0.1.
		Vector3 spd = targetCamPos - MyCamera.pos;
		if (spd.x > maxScrollSpeed) spd.x = maxScrollSpeed;
		if (spd.y > maxScrollSpeed) spd.y = maxScrollSpeed;
		if (spd.z > maxScrollSpeed) spd.z = maxScrollSpeed;
		
		if (spd.x < -maxScrollSpeed) spd.x = -maxScrollSpeed;
		if (spd.y < -maxScrollSpeed) spd.y = -maxScrollSpeed;
		if (spd.z < -maxScrollSpeed) spd.z = -maxScrollSpeed;
		MyCamera.pos += spd;

		// scrollVel is the change from the camera position read at the top of the step.
		scrollVel = MyCamera.pos - camPos;

		MyCamera.getInstance ().transform.position = MyCamera.pos;
		// The camera aims at the framed point, raised by 1.2 units.
		MyCamera.getInstance ().transform.LookAt (MyCamera.pos - camOffset + (Vector3.up * 1.2f));

		maxScrollSpeed = 0.1f;
	}

}
