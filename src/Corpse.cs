/*
 * Throws every child rigidbody of a ragdoll with the given velocity plus random jitter as it
 * starts, then destroys the whole object once Common.FrameCount passes the lifespan.
 */
using UnityEngine;

public class Corpse : MonoBehaviour {

    private Vector3 worldDir;
    private Vector3 hurtDir;
    public Vector3 hurtPos;
    public Vector3 vel;
    public float lifeSpan = 10;

    private Rigidbody[] list;

    private int endFrame;
    private int frameCount;

    private void Start () {
        // lifeSpan is multiplied by 60 to get a frame count, so the default 10 ends 600 frames
        // after the current count.
        endFrame = Common.FrameCount() + (int)(lifeSpan * 60);
        list = GetComponentsInChildren<Rigidbody>();
        for (int a = 0; a < list.Length; a++){
            Vector3 dir = vel;
            dir.x += -5 + Common.Rnd(10);
            dir.y += -5 + Common.Rnd(10);
            dir.z += -5 + Common.Rnd(10);
            list[a].AddTorque(dir);
            list[a].drag = 0.1f;
            list[a].velocity = dir;
        }
    }

    private void FixedUpdate () {
        frameCount ++;
        if (Common.FrameCount() > endFrame){
            Destroy(gameObject);
        }
    }
}
