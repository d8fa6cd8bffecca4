/*
 * Runs the online lobby on Photon: it connects to a saved region, names the player, lists open
 * rooms as buttons, and creates or joins rooms. Room settings live in four room custom properties.
 * The setters push these to the server, and OnPhotonCustomRoomPropertiesChanged copies them back
 * into fields on every client. PUN callbacks drive screen changes through GameUI, turning enabled
 * off when leaving the menu and back on after failures. playerList holds the room's players sorted
 * by ID, and a player's seat is their index in it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PhotonMenu:MonoBehaviour {
	/// <summary>
	/// The connectX methods set this before a deliberate disconnect so OnDisconnectedFromPhoton
	/// ignores that one disconnect. It is cleared there, or on any connect success or failure.
	/// </summary>
	public static bool switchServer;
	public GUISkin Skin;
	/// <summary>
	/// Room members as PhotonPlayer, kept in ascending ID order by sortPlayerList; each player's
	/// index is their seat number.
	/// </summary>
	public ArrayList playerList;
	public bool connectFailed;
	/// <summary>
	/// Room join buttons in display order; null while the list is being rebuilt.
	/// </summary>
	public GameObject[] buttonList;

	public Vector2 WidthAndHeight = new Vector2 (500, 500);
	string roomName = "myRoom";
	public string roomMap = "myMap";
	public int roomMinRating = -1;
	public int roomGameMode = -1;
	int roomMaxPlayer = 4;
	string errorDialog;
	double timeToClearDialog;
	/// <summary>
	/// A non-empty message sets timeToClearDialog to four seconds after the current Time.time; null
	/// or empty leaves the old value.
	/// </summary>
	public string ErrorDialog {
		get { return this.errorDialog; }
		private set {
			this.errorDialog = value;
			if (!string.IsNullOrEmpty (value)) {
				this.timeToClearDialog = Time.time + 4.0f;
			}
		}        
	}

	/// <summary>
	/// Returns 0 outside multiplayer, otherwise the local player's index in playerList, or -1 if
	/// they are not in it.
	/// </summary>
	public int mySeatID () {
		if (!GameUI.isMulti)
			return 0;
		for (int i = 0; i < playerList.Count; i++) {
			PhotonPlayer player = (PhotonPlayer)playerList [i];
			if (PhotonNetwork.player.ID == player.ID) {
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Matches object IDs of the form "p" plus player ID: "p7" finds the player with ID 7 and
	/// returns that player's index. Returns 0 outside multiplayer and -1 when nothing matches.
	/// </summary>
	public int getSeatID (string objectID) {
		if (!GameUI.isMulti)
			return 0;
		for (int i = 0; i < playerList.Count; i++) {
			PhotonPlayer player = (PhotonPlayer)playerList [i];
			string s = "p" + player.ID;
			if (s == objectID) {
				return i;
			}
		}
		return -1;
	}

	public static PhotonMenu photonMenu = null;
	public static PhotonMenu getInstance () {
		return photonMenu;
	}

	public void Awake () {
		// Awake publishes the instance and creates playerList, so the seat lookups never see a
		// null list.
		photonMenu = this;
		playerList = new ArrayList ();
	}
	public void FixedUpdate () {
		if (GameUI.isControllerControl) {
			int i = getScrollButtonID ();
			if (i >= 0) {
				ScrollRect scrollRect = GameUI.objUI.transform.Find ("uiLobby/ScrollView").GetComponent<ScrollRect> ();
				// Keeps the selected button in view: with 10 buttons, index 4 gives 1 - 4/9 ≈
				// 0.56. With 20 buttons, index 19 gives 1 - 19/18, which is below zero, so it is
				// clamped to 0.
				scrollRect.verticalNormalizedPosition = 1.0f - i / (buttonList.Length * 0.9f);
				if (scrollRect.verticalNormalizedPosition < 0)
					scrollRect.verticalNormalizedPosition = 0;
			}
		}
	}
	public void StartLobby () {
		PhotonNetwork.automaticallySyncScene = true;
		PhotonNetwork.autoJoinLobby = true;
		playerList = new ArrayList ();
		PhotonNetwork.automaticallySyncScene = true;
		// Only a freshly created peer picks a region and connects; otherwise just the name is
		// refreshed.
		if (PhotonNetwork.connectionStateDetailed == ClientState.PeerCreated) {
			// Each check either sets the matching PreferredRegion or dims that region's button, so
			// the saved region's button is the only one left undimmed. A regionID outside 0–3 dims
			// all four and leaves PreferredRegion unchanged.
			if (GameSave.instance.regionID == 0) {
				PhotonNetwork.PhotonServerSettings.PreferredRegion = CloudRegionCode.us;
			}
			else
				updateCountryIcon (GameUI.objUI.transform.Find ("uiLobby/btnUSA").GetComponent<Button> (), true);
			if (GameSave.instance.regionID == 1) {
				PhotonNetwork.PhotonServerSettings.PreferredRegion = CloudRegionCode.asia;
			}
			else
				updateCountryIcon (GameUI.objUI.transform.Find ("uiLobby/btnChina").GetComponent<Button> (), true);
			if (GameSave.instance.regionID == 2) {
				PhotonNetwork.PhotonServerSettings.PreferredRegion = CloudRegionCode.jp;
			}
			else
				updateCountryIcon (GameUI.objUI.transform.Find ("uiLobby/btnJapan").GetComponent<Button> (), true);
			if (GameSave.instance.regionID == 3) {
				PhotonNetwork.PhotonServerSettings.PreferredRegion = CloudRegionCode.eu;
			}
			else
				updateCountryIcon (GameUI.objUI.transform.Find ("uiLobby/btnUK").GetComponent<Button> (), true);

			PhotonNetwork.ConnectUsingSettings ("1.0");
		}
		if (string.IsNullOrEmpty (PhotonNetwork.playerName)) {
			// Random.Range with ints excludes the upper bound, so the suffix runs from 1 to 9998;
			// checkPlayerName below replaces this name anyway.
			PhotonNetwork.playerName = "玩家" + Random.Range (1, 9999);
		}
		checkPlayerName ();

	}

	/// <summary>
	/// A saved name wins; without one, each call makes a new random name and does not save it.
	/// Names longer than 12 characters are cut to the first 12, and the input field shows the
	/// result.
	/// </summary>
	public void checkPlayerName () {
		if (string.IsNullOrEmpty (PlayerPrefs.GetString ("playerName"))) {
			PhotonNetwork.playerName = "玩家" + Random.Range (1, 9999);
		} else {
			PhotonNetwork.playerName = PlayerPrefs.GetString ("playerName");
		}
		if (PhotonNetwork.playerName.Length > 12)
			PhotonNetwork.playerName = PhotonNetwork.playerName.Substring (0, 12);
		GameUI.objUI.transform.Find ("uiLobby/inputField").GetComponent<InputField> ().text = PhotonNetwork.playerName;
	}

	public void setStatus (string s) {
		GameUI.objUI.transform.Find ("uiLobby/txtStatus").GetComponent<Text> ().text = s;
	}

	public void updateCountryIcon (Button button, bool isDim) {
		// ColorBlock is a struct, so the edited copy must be assigned back to button.colors.
		// Dimmed buttons get 0.7 grey, others full white.
		ColorBlock cb = button.colors;
		if (!isDim) {
			cb.normalColor = new Color (1, 1, 1, 1);
		} else {
			cb.normalColor = new Color (0.7f, 0.7f, 0.7f, 1);
		}
		button.colors = cb;

	}


	public void Disconnect () {
		if (PhotonNetwork.connected)
			PhotonNetwork.Disconnect ();
	}

	//create room
	public void newGame ()
	{
		// The room is named after the player, so a second room from a player with the same name
		// fails and ends in OnPhotonCreateRoomFailed.
		roomName = PhotonNetwork.playerName;
		string[] propName = new string[]{"map", "rating", "maxPlayer", "gameMode"};
		// "choosing" marks a room still picking its map; OnReceivedRoomListUpdate hides such rooms
		// until setMapName replaces the value.
		ExitGames.Client.Photon.Hashtable custom = new ExitGames.Client.Photon.Hashtable (){
			{ "map", "choosing" },
			{ "rating", 1 },
			{ "maxPlayer", roomMaxPlayer },
			{ "gameMode", 0 }
		};

		// propName lists the keys that lobby clients can read, which the room list and joinRoom
		// rely on.
		RoomOptions roomOption = new RoomOptions () {IsOpen = true, MaxPlayers = (byte)roomMaxPlayer, PlayerTtl = 1000, EmptyRoomTtl = 1000, CustomRoomProperties = custom, CustomRoomPropertiesForLobby = propName};
		TypedLobby lobby = new TypedLobby ();
		PhotonNetwork.CreateRoom (roomName, roomOption, lobby, null);
	}

	public void back () {
		Common.PlayForcedSound ("click1");
		GameUI.setState (GameUI.ST_LEAVELOBBY);
		Disconnect ();

		GameUI.saveRecord ();
		print ("photonBack ST_LEAVELOBBY " + GameUI.state);
	}


	public void connectUS () {
		// The flag is set first so the disconnect that follows is swallowed. regionID is what
		// StartLobby reads to pick PreferredRegion on the next connect.
		switchServer = true;
		GameSave.instance.regionID = 0;
		enabled = false;
		Disconnect ();
		GameUI.setState (GameUI.ST_LOBBY);
	}

	public void connectHK () {
		switchServer = true;
		GameSave.instance.regionID = 1;
		enabled = false;
		Disconnect ();
		GameUI.setState (GameUI.ST_LOBBY);
	}

	public void connectJP ()     {
		switchServer = true;
		GameSave.instance.regionID = 2;
		enabled = false;
		Disconnect ();
		GameUI.setState (GameUI.ST_LOBBY);
	}
	public void connectUK () {
		switchServer = true;
		GameSave.instance.regionID = 3;
		enabled = false;
		Disconnect ();
		GameUI.setState (GameUI.ST_LOBBY);
	}

	/// <summary>
	/// Returns the index of the currently selected UI element in buttonList. Returns -1 when
	/// nothing is selected, the list is null, or the selection is some other control.
	/// </summary>
	public int getScrollButtonID () {
		GameObject currentSelection = EventSystem.current.currentSelectedGameObject;
		if (buttonList != null && currentSelection != null) {
			for (int i = 0; i < buttonList.Length; i++) {
				if (buttonList [i] == currentSelection)
					return i;
			}
		}
		return -1;
	}
	public void OnReceivedRoomListUpdate ()
	{

		// The selected index is saved before the buttons are destroyed and clamped to the last
		// room, so the selection stays on the same row after the rebuild.
		int selectID = getScrollButtonID ();
		if (selectID >= 0) {
			if (selectID >= PhotonNetwork.GetRoomList ().Length)
				selectID = PhotonNetwork.GetRoomList ().Length - 1;
			GameUI.selectedButton = null;
		}

		removeAllRoomButton ();
		// Sized for every room; rooms that are skipped leave trailing null slots.
		buttonList = new GameObject[PhotonNetwork.GetRoomList ().Length];
		int j = 0;

		int roomCount = 0;
		foreach (RoomInfo roomInfo in PhotonNetwork.GetRoomList ()) {
			if (roomInfo.customProperties ["map"].ToString () == "choosing")
				continue;
			// Unboxing cast: the property must hold an int.
			int gameMode = (int)roomInfo.customProperties ["gameMode"];

			int count = roomInfo.playerCount;
			string mapName = (string)roomInfo.customProperties ["map"];
			// Substring(5) drops the first five characters, so a map value such as "level12" shows
			// as "12"; a value shorter than five characters throws.
			mapName = "关卡" + mapName.Substring (5);
			string rm = "房间" + roomCount + " " + mapName + " " + roomInfo.playerCount + "人";
			// Rooms with five or more players get a full label without the count.
			if (count >= 5)
				rm = "房间" + roomCount + " " + mapName + "已满";
			Debug.Log ("(string)roomInfo.customProperties= " + (string)roomInfo.customProperties ["map"]);
			GameObject btn = addRoomButton (rm, roomInfo, gameMode);
			btn.SetActive (true);
			// j counts only the rooms shown, so it lines up with the saved selection index.
			if (j == selectID) {
				GameUI.selectedButton = btn.GetComponent<Selectable> ();
			}
			buttonList [j++] = btn;
			roomCount++;
		}
	}

	public void removeAllRoomButton () {
		// Clearing buttonList first makes getScrollButtonID return -1 during the rebuild; Destroy
		// takes effect at the end of the frame.
		buttonList = null;
		if (!GameUI.objUI.transform.Find ("uiLobby/ScrollView/Viewport/Content")) {
			Debug.LogError ("add roon button null");
			return;
		}
		foreach (Transform child in GameUI.objUI.transform.Find("uiLobby/ScrollView/Viewport/Content")) {
			Destroy (child.gameObject);
		}

	}
	public void joinRoom (RoomInfo roomInfo) {
		print ("joinRoom " + roomInfo.name);
		// Capacity is checked locally against the "maxPlayer" custom property; a full room shows a
		// dialog and sends no join request.
		if (roomInfo.playerCount >= (int)roomInfo.customProperties ["maxPlayer"]) {
			GameUI.showDialog ("jimothy", "Too many people");
		} else {
			PhotonNetwork.JoinRoom (roomInfo.name);
		}
	}
	/// <summary>
	/// Returns null if the content container is missing. The lambda captures this room's RoomInfo
	/// so each button joins its own room. gameMode 1 and 2 swap the sprite; any other mode keeps
	/// the prefab's sprite.
	/// </summary>
	public GameObject addRoomButton (string btnName, RoomInfo roomInfo, int gameMode) {
		if (!GameUI.objUI.transform.Find ("uiLobby/ScrollView/Viewport/Content")) {
			Debug.LogError ("add roon button null");
			return null;
		}
		GameObject obj = (GameObject)Instantiate (Resources.Load ("btnJoinRoom"), GameUI.objUI.transform.Find ("uiLobby/ScrollView/Viewport/Content").transform);
		obj.transform.localScale = new Vector3 (1, 1, 1);
		obj.GetComponent<Button> ().onClick.AddListener (() => {
			joinRoom (roomInfo);
		});

		Text t = obj.transform.Find ("txtRoom").GetComponent<Text> ();
		t.text = btnName;
		if (gameMode == 1) {
			obj.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("btnorangesquare");
		}
		if (gameMode == 2) {
			obj.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("btnredsquare");
		}
		return obj;
	}

	public void rename () {
		// Focuses and activates the name field and sets isBlockFocusButton until EndReName clears
		// it.
		GameUI.selectedButton = GameUI.objUI.transform.Find ("uiLobby/inputField").GetComponent<Selectable> ();
		GameUI.objUI.transform.Find ("uiLobby/inputField").GetComponent<InputField> ().Select ();
		GameUI.objUI.transform.Find ("uiLobby/inputField").GetComponent<InputField> ().ActivateInputField ();
		GameUI.isBlockFocusButton = true;

	}

	public void EndReName () {
		// Saves the raw text, then checkPlayerName reloads it, cuts it to 12 characters and writes
		// the result back to the field.
		PlayerPrefs.SetString ("playerName", GameUI.objUI.transform.Find ("uiLobby/inputField").GetComponent<InputField> ().text);
		checkPlayerName ();
		GameUI.saveRecord ();
		GameUI.selectedButton = GameUI.objUI.transform.Find ("uiLobby/btnName").GetComponent<Selectable> ();
		GameUI.isBlockFocusButton = false;
	}
	public void setMapName (string mapName) {
		// Acts only inside a room: it updates the local field and sends the whole property table,
		// and other clients pick up the change in OnPhotonCustomRoomPropertiesChanged. Replacing
		// "choosing" makes the room visible in other lobbies.
		if (PhotonNetwork.room != null) {
			roomMap = mapName;
			ExitGames.Client.Photon.Hashtable custom = PhotonNetwork.room.customProperties;
			custom ["map"] = mapName;
			PhotonNetwork.room.SetCustomProperties (custom);
		}


	}

	public void setMinRating (int rating) {
		if (PhotonNetwork.room != null) {
			roomMinRating = rating;
			ExitGames.Client.Photon.Hashtable custom = PhotonNetwork.room.customProperties;
			custom ["rating"] = rating;
			PhotonNetwork.room.SetCustomProperties (custom);
		}
	}

	public void setMaxPlayer (int count) {
		if (PhotonNetwork.room != null) {
			roomMaxPlayer = count;
			ExitGames.Client.Photon.Hashtable custom = PhotonNetwork.room.customProperties;
			custom ["maxPlayer"] = count;
			PhotonNetwork.room.SetCustomProperties (custom);
		}

	}
	public void setGameMode (int gameMode) {
		if (PhotonNetwork.room != null) {
			roomGameMode = gameMode;
			ExitGames.Client.Photon.Hashtable custom = PhotonNetwork.room.customProperties;
			custom ["gameMode"] = gameMode;
			PhotonNetwork.room.SetCustomProperties (custom);
		}

	}

	/// <summary>
	/// Selection sort by ascending player ID that moves each minimum from playerList into a new
	/// list: IDs [3,1,2] become [1,2,3].
	/// </summary>
	void sortPlayerList () {
		ArrayList newList = new ArrayList ();
		int count = playerList.Count;
		for (int i = 0; i < count; i++) {
			int selectID = 99999;
			int sid = -1;
			for (int k = 0; k < playerList.Count; k++) {
				PhotonPlayer player = (PhotonPlayer)playerList [k];
				if (player.ID < selectID) {
					selectID = player.ID;
					sid = k;

				}
			}
			if (sid >= 0) {
				PhotonPlayer player = (PhotonPlayer)playerList [sid];
				newList.Add (player);
				playerList.RemoveAt (sid);
			}
		}
		playerList = newList;
	}
	public void OnJoinedRoom ()
	{
		// Leaves the menu and sends the master client on to the world map. It then adds every room
		// member, the local player included, and sorts them into seats.
		enabled = false;

		if (PhotonNetwork.player.isMasterClient) {
			GameUI.setState (GameUI.ST_WORLDMAP);
		}

		for (int i = 0; i < PhotonNetwork.playerList.Length; i++) {

			PhotonPlayer player = PhotonNetwork.playerList [i];

			playerList.Add (player);

		}
		sortPlayerList ();
	}

	/// <summary>
	/// Each failure callback sets ErrorDialog, which starts its four-second timer, and re-enables
	/// the menu.
	/// </summary>
	public void OnPhotonCreateRoomFailed () {
		ErrorDialog = "Error: Can't create room (room name maybe already used).";
		Debug.Log ("OnPhotonCreateRoomFailed got called. This can happen if the room exists (even if not visible). Try another room name.");
		enabled = true;
	}

	public void OnPhotonJoinRoomFailed () {
		ErrorDialog = "Error: Can't join room (full or unknown room name).";
		Debug.Log ("OnPhotonJoinRoomFailed got called. This can happen if the room is not existing or full or closed.");
		enabled = true;
	}

	public void OnPhotonRandomJoinFailed () {
		ErrorDialog = "Error: Can't join random room (none found).";
		Debug.Log ("OnPhotonRandomJoinFailed got called. Happens if no room is available (or all full or invisible or closed). JoinrRandom filter-options can limit available rooms.");
		enabled = true;
	}

	public void OnCreatedRoom () {

		Debug.Log ("OnCreatedRoom");
		enabled = false;

	}
	public void OnPhotonPlayerDisconnected (PhotonPlayer otherPlayer) {
		string id = "p" + otherPlayer.ID;
		print ("playerLeft " + id + " " + otherPlayer.name);
		// Drops the leaving player from playerList, then removes their "p"+ID object from the map.
		for (int i = 0; i < playerList.Count; i++) {
			PhotonPlayer player = (PhotonPlayer)playerList [i];
			if (player.ID == otherPlayer.ID) {
				playerList.RemoveAt (i);
			}
		}
		MapManager.GetInstance ().removeObject (id);
	}
	public void OnPhotonPlayerConnected (PhotonPlayer newPlayer) {



		print ("playerJoined " + newPlayer.ID + " " + newPlayer.name);
		playerList.Add (newPlayer);

		sortPlayerList ();

		// After the seat list is re-sorted, the master client resends the game status so the
		// newcomer gets the current state.
		if (PhotonNetwork.player.isMasterClient) {
			Common.GetInstance ().sendGameStatus ();
		}


	}

	public void OnDisconnectedFromPhoton () {
		Debug.Log ("Disconnected from Photon. " + GameUI.state);
		// A disconnect flagged by switchServer is used up once and ignored. Otherwise the menu is
		// re-enabled. The leaving states and the other listed states stop here; a multiplayer
		// disconnect in the lobby goes to ST_DISCONNECTLOBBY, and one in any other state goes to
		// ST_DISCONNECT.
		if (switchServer) {
			switchServer = false;
			return;
		}
		enabled = true;
		if (GameUI.state == GameUI.ST_LEAVEGAMEMULTI || GameUI.state == GameUI.ST_LEAVELOBBY || GameUI.state == GameUI.ST_SELECT || GameUI.state == GameUI.ST_STORY0 + 6)
			return;
		if (GameUI.isMulti && GameUI.state == GameUI.ST_LOBBY) {
			GameUI.setState (GameUI.ST_DISCONNECTLOBBY);
			return;
		}
		if (GameUI.isMulti && GameUI.state != GameUI.ST_LOBBY) {
			GameUI.setState (GameUI.ST_DISCONNECT);
		}
	}

	public void OnConnectedToPhoton ()
	{
		Debug.Log ("OnConnectedToPhoton");
		switchServer = false;
	}

	public void OnFailedToConnectToPhoton (object parameters) {
		// Clears the region-switch flag, sets connectFailed and re-enables the menu.
		switchServer = false;
		connectFailed = true;
		Debug.Log ("OnFailedToConnectToPhoton. StatusCode: " + parameters + " ServerAddress: " + PhotonNetwork.networkingPeer.ServerAddress);
		enabled = true;
	}
	public void OnPhotonCustomRoomPropertiesChanged () {
		// Unboxing casts: all four keys must exist, "map" must hold a string and the other three
		// must hold ints.
		roomMap = (string)PhotonNetwork.room.customProperties ["map"];
		roomMinRating = (int)PhotonNetwork.room.customProperties ["rating"];
		roomMaxPlayer = (int)PhotonNetwork.room.customProperties ["maxPlayer"];
		roomGameMode = (int)PhotonNetwork.room.customProperties ["gameMode"];
	}
}
