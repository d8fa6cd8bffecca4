using UnityEngine;

/// <summary>
/// Sits on the menu and HUD views and takes their buttons' clicks.
/// </summary>
public class UICanvases : MonoBehaviour
{
    /// <summary>
    /// Set when a dialog is confirmed; GameUI takes it back to false once it has acted on it.
    /// </summary>
    public static bool isPressOK;
    public static int pressPlayFrame;
    public static int pressMultiFrame;
    /// <summary>
    /// The HUD's buttons: A, B, X, Y, unused, charge X, charge Y, super.
    /// </summary>
    public GameObject[] btnList = new GameObject[8];
    /// <summary>
    /// On a world map stage button: the mission it starts.
    /// </summary>
    public Mission mission;

    public void updateCharDisplay(string charName)
    {
    }

    public void btnOutfitHover(int outfitID)
    {
    }
}
