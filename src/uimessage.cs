using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A popup message with an OK button.
/// </summary>
public class uimessage : MonoBehaviour
{
    public Text txtMessage;

    public void setMessage(string message)
    {
        txtMessage.text = message;
    }
}
