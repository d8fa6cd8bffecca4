using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Online play: the lobby as the title's Multi and arcade buttons open it, a second client from the
// Photon stand-in, and Common's messages between them.
public class MultiplayerTests
{
    static PhotonClient peer;

    static void Click(string name)
    {
        Start.Click(name);
        Start.Frames(2);
    }

    static void Lobby(bool online = true, string prefs = null)
    {
        Start.Game(prefs);
        Start.Frames(70);
        PhotonServer.online = online;
        Click("btnMulti");
        Click("btnarcade");
        Start.Frames(2);
        Assert.Equal(GameUI.ST_LOBBY, GameUI.state);
    }

    static void Peer(string version = "1.0")
    {
        peer = new PhotonClient("Bob");
        peer.Connect(version, CloudRegionCode.us);
    }

    // The peer's room as the game makes one, with a stage chosen so that the lobby lists it.
    static void PeerRoom()
    {
        ExitGames.Client.Photon.Hashtable props = new ExitGames.Client.Photon.Hashtable { { "map", "stage6" }, { "rating", 1 }, { "maxPlayer", 4 }, { "gameMode", 0 } };
        peer.CreateRoom("Bob", new RoomOptions { MaxPlayers = 4, CustomRoomProperties = props, CustomRoomPropertiesForLobby = new string[] { "map", "rating", "maxPlayer", "gameMode" } });
    }

    static void Send(byte code, params object[] data)
    {
        peer.RaiseEvent(code, data, true, null);
        Start.Frames(1);
    }

    // The game hosts a room that the peer has joined, and a room is loaded as spawnMap makes one.
    static GameObj Hosting()
    {
        Lobby();
        Click("btnNewGame");
        Peer();
        peer.JoinRoom(PhotonNetwork.room.name);
        Start.Frames(2);
        peer.received.Clear();
        MapManager.rootRoom = new GameObject("room");
        return MapManager.GetInstance().spawnPlayer(Common.getMyPlayerID(), PhotonNetwork.playerName, 0);
    }

    [Fact]
    public void NewGameHostsARoomTheMasterMovesOnAndALostConnectionEndsAtTheTitle()
    {
        Lobby();
        Assert.Equal(ClientState.JoinedLobby, PhotonNetwork.connectionStateDetailed);
        Assert.Equal(3, GameUI.saveRecordID);
        Click("btnNewGame");
        Assert.Equal(GameUI.ST_WORLDMAP, GameUI.state);
        Assert.True(PhotonNetwork.player.isMasterClient);
        Assert.Equal("choosing", PhotonNetwork.room.customProperties["map"]);

        // Rooms still choosing a map stay out of the lobby's list, but one may join by name.
        Peer();
        Assert.Single(peer.GetRoomList());
        Assert.True(peer.JoinRoom(PhotonNetwork.playerName));
        Start.Frames(2);
        Assert.Equal(new[] { 1, 2 }, System.Array.ConvertAll(PhotonMenu.getInstance().playerList.ToArray(), p => ((PhotonPlayer)p).ID));
        Assert.False(peer.player.isMasterClient);
        // The master sends its status to the newcomer.
        object[] status = (object[])Assert.Single(peer.received)[1];
        Assert.Equal(GameUI.ST_WORLDMAP, status[0]);

        PhotonServer.online = false;
        Start.Frames(3);
        Assert.Equal(GameUI.ST_DISCONNECT, GameUI.state);
        Assert.Equal("CONNECTION LOST", GameObject.Find("txtMsg").GetComponent<Text>().text);
        Click("btnOK");
        Assert.Equal(GameUI.ST_TITLE, GameUI.state);
    }

    [Fact]
    public void AListedRoomIsJoinedAndTheMastersStatusTakesThePlayerIntoItsStage()
    {
        Lobby();
        Peer();
        PeerRoom();
        Start.Frames(1);
        Assert.Equal("房间0 关卡6 1人", GameObject.Find("txtRoom").GetComponent<Text>().text);
        Click("btnJoinRoom(Clone)");
        Assert.Equal(GameUI.ST_LOBBY, GameUI.state);
        Assert.False(PhotonNetwork.player.isMasterClient);
        Assert.Equal(2, PhotonMenu.getInstance().playerList.Count);

        Send(Common.EV_GAMESTATUS, GameUI.ST_GAME, 7, 55, 0f);
        Assert.Equal(GameUI.ST_READY, GameUI.state);
        Assert.Equal(7, GameUI.stageID);
        Assert.Equal(55, GameSave.instance.mapRndID);
        Assert.True(Common.hasGameStatus);
    }

    [Fact]
    public void TheNameTypedInTheLobbyIsKeptAndAnEmptyOneIsDrawnAtRandom()
    {
        Lobby();
        Click("btnName");
        InputField field = GameObject.Find("inputField").GetComponent<InputField>();
        Assert.Same(field.gameObject, UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);
        field.text = "Bob";
        field.onEndEdit.Invoke();

        Lobby(true, PlayerPrefs.path);
        field = GameObject.Find("inputField").GetComponent<InputField>();
        Assert.Equal("Bob", field.text);
        Assert.Equal("Bob", PhotonNetwork.playerName);
        field.text = string.Empty;
        field.onEndEdit.Invoke();
        Assert.StartsWith("玩家", field.text);
    }

    // The lobby retries a failed connection every 180 frames with the version it first gave, so
    // it meets the players who connected with that one.
    [Fact]
    public void TheLobbyRetriesWithTheSameGameVersion()
    {
        Lobby(false);
        Assert.False(PhotonNetwork.connected);
        PhotonServer.online = true;
        Peer("1.0");
        PeerRoom();
        Start.Frames(180);
        Assert.True(PhotonNetwork.connected);
        Assert.Equal("Bob", Assert.Single(PhotonNetwork.GetRoomList()).name);
        Assert.True(GameObject.Find("btnJoinRoom(Clone)"));
    }

    static object[] Received(byte code)
    {
        return (object[])peer.received.Find(e => (byte)e[0] == code)?[1];
    }

    [Fact]
    public void SendsCarryTheirStateAndWaitForBlockSendFrame()
    {
        Hosting();
        GameObj o = new GameObject("o").AddComponent<GameObj>();
        o.objectID = "o1";
        o.pos = new Vector3(1, 0, 2);
        o.vel = new Vector3(0.1f, 0, 0);
        o.angle = 1.5f;
        o.dirX = -1;
        Common.blockSendFrame = Common.FrameCount() + 10;
        Common.GetInstance().sendAction(o, GameObj.S_WALKTO);
        Start.Frames(1);
        Assert.Null(Received(Common.EV_ACTION));

        Common.blockSendFrame = 0;
        Common.GetInstance().sendAction(o, GameObj.S_WALKTO);
        Common.GetInstance().sendSpawnPlayer("p1", "me");
        Start.Frames(1);
        Assert.Equal(new object[] { "o1", GameObj.S_WALKTO, o.pos, o.vel, 1.5f, -1f }, Received(Common.EV_ACTION));
        Assert.Equal(new object[] { "p1", "me", GameUI.mySkinID }, Received(Common.EV_SPAWNPLAYER));
    }

    [Fact]
    public void EachMessageIsAppliedToTheGamesObjects()
    {
        GameObj me = Hosting();
        Send(Common.EV_SPAWNPLAYER, "p2", "Bob", 3);
        GameObj bob = (GameObj)MapManager.objectMap["p2"];
        Assert.True(bob.isOtherPlayer);
        Assert.Equal(3, bob.skinID);
        Assert.Equal(GameUI.MAX_JOY - 1, bob.controllerID);

        // A walk carries on at the sent velocity from the sent place.
        Start.Frames(2);
        Send(Common.EV_ACTION, "p2", GameObj.S_WALKTO, new Vector3(4, 0, 0), new Vector3(0.1f, 0, 0), Mathf.PI / 2, 1f);
        Start.Frames(10);
        Assert.Equal(GameObj.S_WALKTO, bob.state);
        Assert.InRange(bob.pos.x, 4.9f, 5.2f);
        Assert.Equal(90, bob.transform.eulerAngles.y, 1);

        Send(Common.EV_GRAB, "p2", me.objectID, GameObj.S_GRAB, bob.pos);
        Assert.Equal(me.objectID, bob.grabbedID);
        Assert.Equal(GameObj.S_GRABBED, me.state);
        Assert.Equal("p2", me.grabberID);

        GameObj item = new GameObject("itemsword").AddComponent<GameObj>();
        MapManager.GetInstance().addObjectID("pk1_1", item);
        Send(Common.EV_REMOVE, "pk1_1");
        Start.Frames(1);
        Assert.False(item);
        Assert.False(MapManager.objectMap.ContainsKey("pk1_1"));

        Send(Common.EV_ZONE, new Vector3(10, 0, 0), new Vector3(20, 10, 10), new Vector3(8, 0, 1));
        Assert.Equal(new Vector3(10, 0, 0), CameraBound.bounds.center);
        Assert.Equal(new Vector3(8, 0, 1), MapManager.defaultSpawnPos);

        GameObject zone = new GameObject("zone2");
        zone.AddComponent<MeshRenderer>();
        CameraBound cb = zone.AddComponent<CameraBound>();
        cb.boundID = 2;
        Start.Frames(1);
        Send(Common.EV_TRANSITION, "zone2", "street");
        Assert.Equal(cb, CameraBound.current);
        Assert.Equal(2, CameraBound.currentBoundID);
        Assert.Equal("street", cb.myTransition);

        Send(Common.EV_SCORE, "p2", 120, 3);
        Assert.Equal(120, GameUI.playerDamage[1]);
        Assert.Equal(3, GameUI.playerDeath[1]);

        GameUI.state = GameUI.ST_GAME;
        Send(Common.EV_STAGECLEAR);
        Assert.Equal(GameUI.ST_STAGECLEAR, GameUI.state);
        GameUI.state = GameUI.ST_GAME;
        Send(Common.EV_GAMEOVER);
        Assert.Equal(GameUI.ST_GAMEOVER, GameUI.state);
        Send(Common.EV_RESTARTMAP);
        Assert.Equal(GameUI.ST_READY, GameUI.state);
    }

    // The master restarts the map 180 frames after a game over, for everyone and itself.
    [Fact]
    public void TheMasterRestartsTheMapForEveryone()
    {
        Hosting();
        GameUI.setState(GameUI.ST_GAMEOVER);
        GameUI.stateFrame = 180;
        Start.Frames(2);
        Assert.NotNull(Received(Common.EV_RESTARTMAP));
        Assert.Equal(GameUI.ST_READY, GameUI.state);
    }

    // The master's stage, which the peer joins once the lobby lists it: the master's status names
    // the stage, both fighters are in it, the peer's walk moves its own, and the master's score
    // and game over reach the peer.
    [Fact]
    public void ThePeerPlaysTheMastersStage()
    {
        Lobby();
        Click("btnNewGame");
        Click("stage1");
        Click("btnFight");
        Click("btnStart");
        Start.Frames(125);
        Assert.Equal(GameUI.ST_GAME, GameUI.state);
        Peer();
        Assert.Equal("stage1", Assert.Single(peer.GetRoomList()).customProperties["map"]);
        peer.JoinRoom(PhotonNetwork.room.name);
        Start.Frames(2);
        Assert.Equal(new object[] { GameUI.ST_GAME, 1, GameSave.instance.mapRndID, CameraBound.checkPointID }, Received(Common.EV_GAMESTATUS));

        Send(Common.EV_SPAWNPLAYER, "p2", "Bob", 3);
        GameObj bob = (GameObj)MapManager.objectMap["p2"];
        Assert.True(Player.GetMyPlayer() && bob.isOtherPlayer);
        // From a lane beside the master's fighter, whose controller would stop a walk into it.
        Vector3 from = new Vector3(bob.pos.x, bob.pos.y, Player.GetMyPlayer().pos.z + 2);
        Send(Common.EV_ACTION, "p2", GameObj.S_WALKTO, from, new Vector3(0.1f, 0, 0), Mathf.PI / 2, 1f);
        float x = bob.pos.x;
        Start.Frames(180);
        Assert.True(bob.pos.x > x + 1);
        Assert.Equal(new object[] { "p1", 0, 0 }, Received(Common.EV_SCORE));

        // Both fall: the master ends the game for everyone.
        Player.GetMyPlayer().hp = bob.hp = 0;
        Start.Frames(2);
        Assert.Equal(GameUI.ST_GAMEOVER, GameUI.state);
        Assert.NotNull(Received(Common.EV_GAMEOVER));
        Assert.Empty(Engine.errors);
    }

    // In the peer's stage the master owns the AI, so this client decides only for the AI that
    // targets its player and otherwise follows the master's moves.
    [Fact]
    public void InTheMastersStageTheMasterOwnsTheAI()
    {
        Lobby();
        Peer();
        PeerRoom();
        Start.Frames(1);
        Click("btnJoinRoom(Clone)");
        Send(Common.EV_GAMESTATUS, GameUI.ST_GAME, 1, 5, 0f);
        Start.Frames(125);
        Assert.Equal(GameUI.ST_GAME, GameUI.state);
        Assert.Equal(new object[] { "p2", PhotonNetwork.playerName, GameUI.mySkinID }, Received(Common.EV_SPAWNPLAYER));
        Assert.Equal("p1", ((GameObj)MapManager.objectMap["sb0"]).ownerID);
    }
}
