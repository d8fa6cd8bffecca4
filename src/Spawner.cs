/*
 * Builds enemy bike waves for one area. Start registers the spawner in MapManager, adds a
 * gravity-free trigger body and hides its child meshes. FixedUpdate advances stateFrame and sends
 * the AI_BIKESPAWNER state to doBikeSpawner and the AI_DOBIKESPAWN state to doBikeSpawn.
 * doBikeSpawner waits until this spawner's camera bound is current and the count of children
 * allows it. It then raises GameUI.waveID and switches to the spawn state. doBikeSpawn creates one
 * bike with its rider as a child, registers both IDs and switches back.
 */
using UnityEngine;
using com.ootii.Messages;
using I2.Loc;

public class Spawner : GameObj
{
	private int startCount;
	void Start()
	{
		base.Start();

		// Recorded before any bikes are parented here, so later childCount checks compare against
		// this baseline.
		startCount = transform.childCount;
		if (name == "bikespawner")
		{
			Destroy(gameObject);
		}
		if (name == "dickspawner")
		{
			setState(AI_DICKSPAWNER);
		}

		// The casts cut toward zero, so a position of (12.7, 0, -3.4) gives the ID "12_-3".
		// Spawned IDs are built from this one.
		objectID = ((int)transform.position.x) + "_" + ((int)transform.position.z);

		MapManager.GetInstance().addObjectID(objectID, this);
		gameObject.AddComponent<Rigidbody>();
		GetComponent<Rigidbody>().useGravity = false;
		GetComponent<Rigidbody>().freezeRotation = true;
		gameObject.AddComponent<BoxCollider>();
		GetComponent<BoxCollider>().isTrigger = true;

		var list = GetComponentsInChildren<MeshRenderer>();
		for (var i = 0; i < list.Length; i++)
		{
			list[i].enabled = false;
		}

	}

	void doBikeSpawner()
	{
		// Runs on stateFrame 1 and removes the body and trigger that Start added.
		if (stateFrame == 1)
		{
			Destroy(GetComponent<Rigidbody>());
			Destroy(GetComponent<BoxCollider>());
		}
		if (camBound && CameraBound.current == camBound && Common.FrameCount() > GameUI.freezePlayerFrame)
		{ //최초 등장
			// Runs once every 120 frames counted from spawnFrame, when the remainder is 1. If the
			// owner can't be found, or the state has run past 300 frames, ownership passes to the
			// local player.
			if ((Common.FrameCount() - spawnFrame) % 120 == 1)
			{
				GameObj owner_obj = null;
				if (ownerID != null)
				{
					owner_obj = (GameObj)MapManager.objectMap[ownerID];
				}

				if (!owner_obj || stateFrame > 300)
					ownerID = Common.getMyPlayerID();
			}

			Wave.blockWaveFrame = Common.FrameCount() + 30;
			// Lets a client follow once waveID has moved past this spawner's own count.
			if (stateFrame > 50 && spawnID < GameUI.waveID)
			{ //적 등장
				setState(AI_DOBIKESPAWN);
			}
			if (stateFrame > 60)
			{
				// Only the master client, or a single-player game, advances waves.
				if ((PhotonNetwork.player.isMasterClient) || (!GameUI.isMulti))
				{
					if (spawnID == 0)
					{
						GameUI.waveID = spawnID + 1;
						setState(AI_DOBIKESPAWN);
						sendAction();
					}
					// Wave 2 waits until the children fall back to the baseline. Waves 3 to 5
					// allow one leftover child; with a baseline of 2, that means childCount ≤ 3.
					if (spawnID == 1 && transform.childCount <= startCount)
					{
						GameUI.waveID = spawnID + 1;
						setState(AI_DOBIKESPAWN);
						sendAction();
					}
					if (spawnID >= 2 && transform.childCount <= startCount + 1 && spawnID < 5)
					{
						GameUI.waveID = spawnID + 1;
						setState(AI_DOBIKESPAWN);
						sendAction();
					}
					// State 0 makes FixedUpdate skip all work, so the spawner stops after
					// activating objLink[0].
					if (spawnID >= 5 && transform.childCount <= startCount + 1)
					{
						if (objLink[0])
						{
							objLink[0].SetActive(true);
						}
						setState(0);
						sendAction();
					}
				}
			}
		}
	}

	void doBikeSpawn()
	{
		Wave.blockWaveFrame = Common.FrameCount() + 30;
		// Sides alternate. An even spawnID places the bike 10 units to the right at yaw -60; an
		// odd one places it to the left at yaw 60.
		euler.y = (spawnID % 2 < 1) ? -60 : 60;
		var pos = (spawnID % 2 < 1) ? spawnPos + Vector3.right * 10f : spawnPos + Vector3.right * -10f;
		// Incremented before the IDs are built, so the first pair is "_s1" and "_bike1".
		spawnID += 1;

		var strPlayerID = this.objectID + "_s" + spawnID;
		var strBikeID = this.objectID + "_bike" + spawnID;

		// Returning early leaves the state unchanged, so the next tick tries again with spawnID
		// one higher.
		if (MapManager.objectMap.ContainsKey(strPlayerID) || MapManager.objectMap.ContainsKey(strBikeID)) return;

		GameObject bike = Instantiate(objSpawn[0], pos, transform.rotation);
		Mount m = bike.GetComponent<Mount>();

		m.transform.eulerAngles = euler;
		Player p = m.gameObject.GetComponentInChildren<Player>();
		p.ownerID = Common.getMyPlayerID();
		m.ownerID = Common.getMyPlayerID();

		// Parenting the bike here makes it count in the childCount checks of doBikeSpawner.
		m.transform.parent = transform;
		if (spawnID < 3)
			p.hp = p.maxHP = 5f;


		p.isSpawn = true;
		p.objectID = strPlayerID;
		m.isSpawn = true;
		m.objectID = strBikeID;

		MapManager.GetInstance().addObjectID(strPlayerID, p);
		MapManager.GetInstance().addObjectID(strBikeID, m);

		setState(AI_BIKESPAWNER);
	}

	void FixedUpdate()
	{
		stateFrame += 1;
		if (state > 0 && stateFrame > 0)
		{
			if (state == AI_BIKESPAWNER)
			{
				doBikeSpawner();
			}
			else if (state == AI_DOBIKESPAWN)
			{
				doBikeSpawn();
			}
		}
	}
}
