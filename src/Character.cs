using UnityEngine;

/// <summary>
/// Adds no behaviour; all behaviour comes from GameObj. CharNames lists the fighters in
/// MapManager.charList order, so (int)CharNames.X is X's index there and in GameSave's
/// per-character arrays; the first MAX_CHAR_ID are the ones a player can own.
/// </summary>
public class Character : GameObj {
	public enum CharNames {
		Police, Dindins, Bandit, Simon, Paul, Louise, Ricky, Jimothy,
		Pauline, Sally, Gillius, Tom, Zambarbone, Jason, Toby, Stella,
		Jennifer, Shishima, Macabre, Saberwuuf, Duberry, Julius, Hanger, Angelica,
		Bvulcrux, Clementine, Bishop, Berfa, Brock, Frank, Eagle, Damien,
		Lord, Messenger, Oldben, Romario, Bearwolf, Abigail, Buffy, Gou,
		Sphinx, Crushinator, Envoy, Nameless, Jacob, Smith, Shmeenis, Raven,
		Warden, Trump, Bitey, Brown, Cap, Dick, Fatthug, Jacket,
		Mask, Ninja, Vest
	}
}
