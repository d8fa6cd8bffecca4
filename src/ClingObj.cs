using UnityEngine;

/// <summary>
/// Both methods are empty, so this component does nothing yet.
/// </summary>
public class ClingObj : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	void FixedUpdate () {
	
	}
}
