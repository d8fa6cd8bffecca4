/*
 * Instantiates objSpawn once at start and prints how many MeshRenderers its hierarchy contains.
 */
using UnityEngine;

public class Test : MonoBehaviour {
	public GameObject objSpawn;
	// Use this for initialization
	void Start () {
		GameObject spawner = Instantiate(objSpawn);

		var list = spawner.GetComponentsInChildren<MeshRenderer>();
		print("list=" + list.Length);
		for (var i=0;i<list.Length;i++)
		{
		}
	}
	
	void FixedUpdate () {
	
	}
}
