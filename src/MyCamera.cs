/*
 * Keeps a static reference to the most recently started camera component, which getInstance
 * returns.
 */
using UnityEngine;

public class MyCamera : MonoBehaviour {

    public static MyCamera myCamera;
    public GameObject camera;
    public GameObject[] wallPaper;
    public static Vector3 pos;

	void Start () {
        myCamera = this;
        	
	}

    /// <summary>
    /// Returns null until Start has run on some instance.
    /// </summary>
    public static MyCamera getInstance( ){ return myCamera; }
}
