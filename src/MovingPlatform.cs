/*
 * Carries players that ride this trigger volume. On entry, a moving player is parented to the
 * platform so it follows the platform. While the player stays above it, the player is pinned to
 * its z and marked as platforming. On exit, the player is re-parented to the room root only if
 * this platform is still the one recorded on the player.
 */
using UnityEngine;
public class MovingPlatform : GameObj {

	// Use this for initialization
   public MovingPlatform() { }
	void Start () {

        Rigidbody rb = this.gameObject.AddComponent<Rigidbody>();
        rb.freezeRotation = true;
        rb.useGravity = false;

	}
	
    void FixedUpdate() {
    }

    void OnTriggerEnter(Collider col) {
        Player p = col.gameObject.GetComponent<Player>();
        if (p && p.isIdle == false) {
            p.objPlatform = this;
            p.transform.parent = this.transform;
        }
    }

    void OnTriggerStay(Collider col) {
        Player p = col.gameObject.GetComponent<Player>();
        // Only applies when the player is above the platform's origin. Idle players keep their z,
        // but are still marked as platforming.
        if (p && (p.pos.y > this.transform.position.y)) {
            if (p.isIdle == false) {
                p.pos.z = this.transform.position.z;
                p.transform.position = p.pos;
            }
            if (this.transform.position.y > 0 && p == Player.GetMyPlayer())
                print("player stay " + p.name + " " + this.gameObject.name);
            p.isPlatformer = true;
        }
    }

    void OnTriggerExit(Collider col) {
        Player p = col.gameObject.GetComponent<Player>();
        // This check stops leaving one platform from detaching a player who has already been taken
        // over by another platform.
        if (p && p.objPlatform == this) {
            p.objPlatform = null;
            p.transform.parent = MapManager.rootRoom.transform;            
        }
    }

}
