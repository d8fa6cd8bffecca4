/*
 * Plays a randomly chosen idle animation again whenever a randomized wait of at least 180 frames
 * has passed.
 */
using UnityEngine;

public class Civilian : MonoBehaviour {
	int endFrame = 0;

	void Start () {
		
	}
	
	void FixedUpdate () {
		if (Common.FrameCount() > endFrame) {
			endFrame = Common.FrameCount() + 30*6 + Common.Rnd(30*6);
			int pose = 1 + Common.Rnd(4);
			gameObject.GetComponent<Animation>().Play("charcivilianidle" + pose.ToString());
		}
	}
}
