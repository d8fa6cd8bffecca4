/*
 * Drives a mount object that moves itself each physics step instead of using Rigidbody forces.
 * FixedUpdate freezes while the parent object shakes. Otherwise it applies velocity plus walk
 * velocity, damps velocity, adds gravity for the next step, and runs the bike-fall routine while
 * that state is active. The fall spins and slides the object, then removes it from the map.
 */
using UnityEngine;
public class Mount : GameObj {

	// Use this for initialization
   public Mount() { }
	void Start () {

        base.Start();

        // The Rigidbody has gravity and rotation disabled, so the position changes only through
        // the manual movement in FixedUpdate.
        this.gameObject.AddComponent<Rigidbody>();
        this.GetComponent<Rigidbody>().useGravity = false;
        this.GetComponent<Rigidbody>().freezeRotation = true;

	}

    void doBikeFall() {
        // Initialization runs once because stateFrame is incremented before this method is called.
        // The object is tilted 60 degrees on z and pushed along its facing direction at 0.09 per
        // step. For example, a yaw of 90 degrees gives vel.x 0.09 and vel.z 0.
        if (this.stateFrame == 1) {

            this.euler = this.transform.eulerAngles;
            this.euler.z = 60;

            float radians = (this.euler.y / 180) * Mathf.PI;
            this.vel.x = Mathf.Sin(radians) * 0.09f;
            this.vel.z = Mathf.Cos(radians) * 0.09f;
            this.velDamp.x = 0.98f;
            this.velDamp.z = 0.98f;
            this.spin.y = 7.0f;
            this.teamID = 0;

            }
                
            // Spin decays by 5% per step, starting at 7. The total added yaw therefore approaches
            // 7 / 0.05 = 140 degrees.
            this.euler.y += this.spin.y;
            this.spin.y *= 0.95f;
            this.transform.eulerAngles = this.euler;

            // After 180 steps in this state, the object is removed from the map.
            if (this.stateFrame > 180) MapManager.GetInstance().removeObject(this);

        }

    void FixedUpdate() {

        // While the parent shakes, the whole step is skipped, including stateFrame, so the fall
        // timing pauses as well.
        if (objParent && objParent.shakeFrame > 0) {
            return;
        }

        this.stateFrame++;
        this.oldPos = this.pos;

        if (this.vel.x != 0 || this.vel.y != 0 || this.vel.z != 0 || this.walkVel.x != 0 || this.walkVel.z != 0 || this.walkVel.y != 0) {
            
            // Without an enabled controller, the transform is moved directly; otherwise the move
            // goes through control.Move.
            if (this.control == null) {                
                this.transform.position += (this.vel + this.walkVel);                
            } else if (this.control.enabled == false) {
                this.transform.position += (this.vel + this.walkVel); 
            } else {
                this.control.Move(this.vel + this.walkVel);                
            }

            // Only vel is damped; walkVel is left unchanged.
            this.vel.x *= this.velDamp.x;
            this.vel.y *= this.velDamp.y;
            this.vel.z *= this.velDamp.z;
            
        }

        this.pos = this.transform.position;
        // Gravity is added after the move, so it affects the next step. It also makes vel non-zero
        // again, so the movement block runs again.
        this.vel += this.grav;

        if (this.state > 0 && stateFrame > 0) {

            if (this.state == GameObj.AI_BIKEFALL) doBikeFall();

        }

    }
}
