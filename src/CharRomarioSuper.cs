/*
 * Temporarily enlarges its parent: the parent's scale grows by 0.01 per axis each physics step
 * early on, shrinks back after frame 900, and this object then destroys itself.
 */
using UnityEngine;

public class CharRomarioSuper : GameObj {

	// Use this for initialization
	void Start () {
	}
	
	void FixedUpdate () {

		stateFrame++;
		if (objParent == null) {
			Destroy(this.gameObject);
			return;
		}
		Vector3 objScale = objParent.transform.localScale;
		if (stateFrame < 100) {
			// Only the magnitude of x changes, so its sign, possibly the facing direction, is
			// kept.
			if (objScale.x > 0 && objScale.x < 2.1f) objScale.x += 0.01f;
			if (objScale.x < 0 && objScale.x > -2.1f) objScale.x -= 0.01f;
			if (objScale.y < 2.2f) objScale.y += 0.01f;
			if (objScale.z < 2.1f) objScale.z += 0.01f;
			objParent.transform.localScale = objScale;
		}
		if (stateFrame > 900) {
			if (objScale.x > 1.5f) objScale.x -= 0.01f;
			if (objScale.x < -1.5f) objScale.x += 0.01f;
			if (objScale.y > 1.6f) objScale.y -= 0.01f;
			if (objScale.z > 1.5f) objScale.z -= 0.01f;
			objParent.transform.localScale = objScale;
		}
		if (stateFrame > 1020) {
			Destroy(this.gameObject);
		}
	}
}
