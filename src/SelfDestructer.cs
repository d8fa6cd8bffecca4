/*
 * Destroys its object once lifeSpan seconds have passed, counting 60 frames per second, so the
 * default of 10 gives 600 frames.
 */
using UnityEngine;
public class SelfDestructer : MonoBehaviour
{
    private int endFrame;
    public float lifeSpan = 10f;
    void Start()
    {
        endFrame = Common.FrameCount() + (int)(lifeSpan * 60f);
    }
    public void FixedUpdate()
    {
        if (Common.FrameCount() > endFrame)
        {
            Destroy(gameObject);
        }
    }
}
