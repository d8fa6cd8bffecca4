using UnityEngine;

/// <summary>
/// A damage or heal number that floats up over a fighter and then removes itself.
/// </summary>
public class FloatingText : MonoBehaviour
{
    /// <summary>
    /// 0 by default, 1 when the fighter hit is on team 1, 2 for a heal.
    /// </summary>
    public int colorID;
    /// <summary>
    /// The number rises RISE a frame for LIFE_FRAMES frames.
    /// </summary>
    const int LIFE_FRAMES = 45;
    const float RISE = 0.03f;
    static readonly Color[] colors = { Color.white, new Color(1, 0, 0, 1), new Color(0, 1, 0, 1) };
    int frame;

    void Start()
    {
        TMPro.TextMeshPro text = GetComponentInChildren<TMPro.TextMeshPro>();
        if (text)
        {
            text.color = colors[colorID];
        }
    }

    void FixedUpdate()
    {
        transform.position += Vector3.up * RISE;
        frame++;
        if (frame > LIFE_FRAMES)
        {
            Destroy(gameObject);
        }
    }
}
