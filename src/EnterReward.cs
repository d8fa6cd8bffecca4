using UnityEngine;

/// <summary>
/// The title screen's reward entry: it opens the daily bonus and the sign-in calendar, and
/// redDot[0] (daily) and redDot[1] (sign-in) mark a reward still to take.
/// </summary>
public class EnterReward : MonoBehaviour
{
    public static EnterReward instance;
    public GameObject[] redDot;

    void Awake()
    {
        instance = this;
    }

    public void ShowSelf()
    {
        gameObject.SetActive(true);
    }

    public void onHideSelf()
    {
        gameObject.SetActive(false);
    }
}
