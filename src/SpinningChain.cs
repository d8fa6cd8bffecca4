/*
 * Spins the chain of its parent Player while that player is in its default state. It sizes and
 * speeds the chain for certain owner names and shows an invisible area attack. On the first tick
 * it finds the owner and destroys itself if there is none.
 */
using UnityEngine;

public class SpinningChain : MonoBehaviour
{
	public Player objOwner;
	public GameObject objChain;
	public GameObject areaAttack;
	private float rotX;
	private float rotY;
	private bool isInit = false;
	private float scaleZ = 0.9f;
	private float rotSpeed = 3f;

	// Use this for initialization
	void Start()
	{


	}

	void FixedUpdate()
	{
		if (!isInit)
		{
			isInit = true;
			objOwner = transform.GetComponentInParent<Player>();
			if (!objOwner)
			{
				Destroy(gameObject);
				return;
			}
			if (objOwner.name == "charbrock" && objOwner.teamID < 20)
			{
				scaleZ = 0.6f;
				rotX = 30;
				rotSpeed = 6;
			}
			if (objOwner.name == "chardamien")
			{
				scaleZ = 1.4f;
				rotSpeed = 9;
			}
		}
		if (objOwner.state == objOwner.defaultState)
		{
			// rotY grows by rotSpeed degrees each physics tick; at 9 it makes one full turn every
			// 40 ticks.
			rotY += rotSpeed;
			objChain.transform.eulerAngles = new Vector3(rotX, rotY, 0);
			objChain.transform.localScale = new Vector3(1, 1, scaleZ);
			areaAttack.GetComponent<MeshRenderer>().enabled = false;
			areaAttack.SetActive(true);
			objChain.SetActive(true);
		}
		else
		{
			areaAttack.SetActive(false);
			objChain.transform.localScale = new Vector3(1, 1, 1);
		}
		// While players are frozen the chain is hidden, but the area attack keeps the state set
		// above.
		if (GameUI.freezePlayerFrame > Common.FrameCount())
		{
			objChain.SetActive(false);
		}
	}
}
