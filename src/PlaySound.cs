/*
 * Forwards a sound file name to Common.PlayForcedSound when Play runs.
 */
using UnityEngine;

public class PlaySound : MonoBehaviour {

	void Play(string file) {
		Common.PlayForcedSound(file);
	}
}
