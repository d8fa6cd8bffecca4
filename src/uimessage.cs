using UnityEngine;

/// <summary>
/// A popup message with an OK button.
/// </summary>
public class uimessage : MonoBehaviour
{
    public void setMessage(string message)
    {
    }
}
