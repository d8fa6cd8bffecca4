using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A popup that fades in: the store promotion and the message popup.
/// </summary>
public class uipromoteIAP : MonoBehaviour
{
    // Half a second from clear to shown.
    const float fadeSeconds = 0.5f;
    float opacity = 1;
    Graphic[] graphics;
    float[] alphas;

    void OnEnable()
    {
        FadeIn();
    }

    // Starts the popup clear; Update brings every graphic back up to its own alpha.
    public void FadeIn()
    {
        if (graphics == null)
        {
            graphics = GetComponentsInChildren<Graphic>(true);
            alphas = new float[graphics.Length];
            for (int i = 0; i < graphics.Length; i++)
            {
                alphas[i] = graphics[i].color.a;
            }
        }
        opacity = 0;
        apply();
    }

    void Update()
    {
        if (opacity < 1)
        {
            opacity = Mathf.Clamp(opacity + Time.deltaTime / fadeSeconds, 0, 1);
            apply();
        }
    }

    void apply()
    {
        for (int i = 0; i < graphics.Length; i++)
        {
            Color color = graphics[i].color;
            color.a = alphas[i] * opacity;
            graphics[i].color = color;
        }
    }
}
