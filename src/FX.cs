/*
 * Runs short-lived visual effects: Start picks per-effect motion, growth and fade settings by the
 * object's exact name, and FixedUpdate applies them each physics step. Each step the object
 * rotates by spin, scales by grow, moves by vel, and then has gravity and per-axis damping applied
 * to vel for the next step. The fading alpha is written into the sprite and mesh materials. The
 * object is destroyed when alpha falls to 0.01 or, if endFrame is positive, once Common.FrameCount
 * passes it.
 */
using UnityEngine;

public class FX : GameObj {

    private MeshRenderer[] meshRender;
    private SpriteRenderer spriteRender;

    public void Start () {
        // GameObj's setup runs first, so the values assigned below replace anything it set for the
        // same fields.
        base.Start();
        
        //-speed-----------------------------------------------------------

        pos = transform.position;
        // Default fade: alpha 0.5 falling by 0.01 per step reaches the 0.01 destroy threshold
        // after about 49 steps.
        fadeSpeed = -0.01f;
        alpha = 0.5f;
        velDamp = new Vector3(1f, 1f, 1f);
        spin = new Vector3(0, 10, 0);
        grow = new Vector3(1.01f, 1.01f, 1.01f);
        // Names are compared exactly, so any other name keeps the defaults above.
        if (name == "fxblood"){
            spin = Vector3.zero;
            grow = new Vector3(1, 1, 1);
            fadeSpeed = -0.006f;
            Rigidbody[] pieces = GetComponentsInChildren<Rigidbody>();
            for (int a = 0; a < pieces.Length; a ++){
                // Each piece is pushed outward from the parent's origin with a slight upward lift.
                // A piece sitting at the origin normalizes to zero and gets only the 0.3 upward
                // part, scaled by 70.
                Vector3 dir = Vector3.Normalize(pieces[a].transform.localPosition) + Vector3.up * 0.3f;
                pieces[a].AddForce(dir * 70);
            }
        }
        if (name == "charbuffyheart"){
            transform.LookAt(MyCamera.getInstance().transform.position);
            spin = Vector3.zero;
            vel.y = 0.1f;
            vel.x = -0.1f;
            fadeSpeed = -0.02f;
        }
        if (name == "charspongebobballfx"){
            spin = Vector3.zero;
            fadeSpeed = -0.02f;
        }
        if (name == "charhangersonicfx"){
            fadeSpeed = -0.01f;
            spin = new Vector3(0, 0, 0);
            // vel is a world-space offset per step. The 0.98 damping shrinks it by 2% on every
            // step.
            vel = transform.forward * 0.1f;
            velDamp = new Vector3(0.98f, 0.98f, 0.98f);
            grow = new Vector3(1.03f, 1.03f, 1.03f);
        }
        if (name == "fxringred"){
            fadeSpeed = -0.02f;
            spin = new Vector3(0, 10, 0);
            grow = new Vector3(1.02f, 1.02f, 1.02f);
        }
        if (name == "fxringyellow" || name == "fxringblue"){
            fadeSpeed = -0.05f;
            spin = new Vector3(0, 30, 0);
            grow = new Vector3(1.04f, 1.04f, 1.04f);
        }

        //-trail-----------------------------------------------------------

        if (name == "trail"){
            teamID = -1;
            spin = Vector3.zero;
            grow = new Vector3(1.002f, 1.002f, 1.002f);
            initFlash();
            // Caps the trail at 300 frames on Common.FrameCount, checked in FixedUpdate alongside
            // the alpha threshold.
            endFrame = Common.FrameCount() + 60 * 5;
            if (render != null){
                for (int b = 0; b < render.Length; b++){
                    for (int c = 0; c < render[b].materials.Length; c ++){
                        Color col = render[b].materials[c].color;
                        // Color does not clamp, so components can leave the 0..1 range. White
                        // (1,1,1) becomes (0.2, -0.5, 1.2). The 0.6 alpha is replaced on the first
                        // FixedUpdate by the alpha field.
                        render[b].materials[c].color = new Color(col.r - 0.8f, col.g - 1.5f, col.b + 0.2f, 0.6f);
                    }
                }
            }
        }

        //-bvulcrux======================================================== 

        if (name == "charbvulcruxflame"){
            fadeSpeed = -0.04f;
            // Starting above 1 lengthens the fade: at -0.04 per step alpha crosses 0.01 after 28
            // steps.
            alpha = 1.1f;
            vel.x = dirX * 0.4f;
            vel.y = -0.06f;
            grav.y = 0.004f;
            // Only x is damped. On y, gravity of 0.004 cancels the starting -0.06 after 15 steps,
            // and the flame then rises.
            velDamp.x = 0.9f;
            spin = new Vector3(20, 0, 0);
            grow = new Vector3(1.06f, 1.06f, 1.06f);
            pos.x += -0.2f + Common.Rnd(0.4f);
            pos.y += -0.2f + Common.Rnd(0.4f);
            float size = 1 + Common.Rnd(0.5f);
            transform.localScale = new Vector3(size, size, size);
        }
        
        if (name == "charangelicaflame"){
            fadeSpeed = -0.06f;
            alpha = 1.1f;
            // vel is read from forward before LookAt turns the object, so the flame travels along
            // its spawn facing, not toward the camera.
            vel = transform.forward * 0.3f;
            grav.y = 0.004f;
            velDamp.x = 0.7f;
            velDamp.z = 0.7f;
            transform.LookAt(MyCamera.getInstance().transform.position);
            spin = new Vector3(0, 0, 20);
            grow = new Vector3(1.07f, 1.07f, 1.07f);
            pos.x += -0.2f + Common.Rnd(0.4f);
            pos.y += -0.2f + Common.Rnd(0.4f);
            // The random roll is applied after LookAt, so it spins the sprite about the axis that
            // faces the camera.
            euler = transform.eulerAngles;
            euler.z = Common.Rnd(360);
            transform.eulerAngles = euler;
            float size = 1 + Common.Rnd(0.5f);
            transform.localScale = new Vector3(size, size, size);
        }
    }

    //----------------------------------------------------------------------
    public void FixedUpdate () {
        stateFrame ++;
        // Renderers are cached on the first step, so stateFrame must reach 1 here before the mesh
        // loop below uses meshRender.
        if (stateFrame == 1){
            spriteRender = GetComponentInChildren<SpriteRenderer>();
            meshRender = GetComponentsInChildren<MeshRenderer>();
        }

        transform.eulerAngles += spin;
        // Growth compounds: at 1.01 per step the scale is about 1.64 times larger after 50 steps.
        transform.localScale = new Vector3(transform.localScale.x * grow.x, transform.localScale.y * grow.y, transform.localScale.z * grow.z);

        alpha += fadeSpeed;
        
        // Position moves with the current velocity first, so the gravity and damping below only
        // take effect on the next step.
        pos += vel;
        vel += grav;
        vel.x *= velDamp.x;
        vel.y *= velDamp.y;
        vel.z *= velDamp.z;
        transform.position = pos;
   
        if (spriteRender){
            // Reading .material gives this renderer its own material instance, so the alpha change
            // does not reach other objects that share the asset.
            Color col = spriteRender.material.color;
            spriteRender.material.color = new Color(col.r, col.g, col.b, alpha);
        }

        for (int a = 0; a < meshRender.Length; a ++){
            if (meshRender[a]){
                Color col = meshRender[a].material.color;
                meshRender[a].material.color = new Color(col.r, col.g, col.b, alpha);
            }
        }

        // This is the main end condition for every effect, because alpha always changes by
        // fadeSpeed.
        if (alpha <= 0.01f){
            Destroy(gameObject);
        }
        if (endFrame > 0 && Common.FrameCount() > endFrame){
            Destroy(gameObject);
        }
    }
}
