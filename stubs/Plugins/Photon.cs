// Stand-in for Photon PUN classic (1.x), the online game's server, which is not rebuilt: a plain
// server kept in this process. A client connects with a game version and a region, and each pair
// has its own lobby, so only clients that give the same version string meet. Rooms carry their
// properties and players (ids from 1 in the order they join; the first player still in is the
// master), and events go between the players of a room. The game's own client is PhotonNetwork:
// its callbacks go by name to the scene's active objects, and its events to OnEventCall, at the end
// of the frame, as a server's answers come later. Stand-in only: a test or the host adds another
// client with new PhotonClient(name), and PhotonServer.online = false drops every client and
// refuses connections, as when the network goes.
using System;
using System.Collections.Generic;
using UnityEngine;

// An empty namespace does not reach another assembly, so it holds one internal marker type.
namespace Photon
{
    internal static class NamespaceMarker
    {
    }
}

namespace ExitGames.Client.Photon
{
    // Photon's Hashtable: a missing key reads as null.
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set
            {
                base[key] = value;
            }
        }
    }
}

public enum ClientState
{
    PeerCreated,
    JoinedLobby,
    Joined
}

public enum CloudRegionCode
{
    eu,
    us,
    asia,
    jp
}

public class ServerSettings
{
    public CloudRegionCode PreferredRegion;
}

public class NetworkingPeer
{
    public string ServerAddress { get; internal set; }
}

public class PhotonPlayer
{
    public PhotonPlayer(int id, string name)
    {
        ID = id;
        this.name = name;
    }

    public int ID { get; internal set; }

    public bool isMasterClient { get; internal set; }

    public string name { get; set; }
}

public class RoomInfo
{
    public string name { get; internal set; }

    public int playerCount { get; internal set; }

    public ExitGames.Client.Photon.Hashtable customProperties { get; internal set; } = new ExitGames.Client.Photon.Hashtable();
}

// One room on the server; every client in it sees this one object.
public class Room : RoomInfo
{
    internal string lobby;
    internal bool open;
    internal int maxPlayers;
    internal string[] lobbyKeys;
    internal int lastID;
    internal List<PhotonClient> members = new List<PhotonClient>();

    public void SetCustomProperties(ExitGames.Client.Photon.Hashtable propertiesToSet, ExitGames.Client.Photon.Hashtable expectedValues = null, bool webForward = false)
    {
        // The caller may pass customProperties itself, so copy before merging.
        ExitGames.Client.Photon.Hashtable changed = new ExitGames.Client.Photon.Hashtable();
        foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(propertiesToSet))
        {
            customProperties[pair.Key] = changed[pair.Key] = pair.Value;
        }
        foreach (PhotonClient member in members)
        {
            member.Call("OnPhotonCustomRoomPropertiesChanged", changed);
        }
        PhotonServer.ListChanged(lobby);
    }

    // What the lobby shows of the room: only the properties named for the lobby.
    internal RoomInfo Info()
    {
        RoomInfo info = new RoomInfo { name = name, playerCount = members.Count };
        foreach (string key in lobbyKeys ?? new string[0])
        {
            if (customProperties.ContainsKey(key))
            {
                info.customProperties[key] = customProperties[key];
            }
        }
        return info;
    }
}

public class RoomOptions
{
    public bool IsOpen { get; set; } = true;
    public byte MaxPlayers;
    public int PlayerTtl;
    public int EmptyRoomTtl;
    public ExitGames.Client.Photon.Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby;
}

public class TypedLobby
{
}

public enum ReceiverGroup
{
    Others,
    All
}

public class RaiseEventOptions
{
    public ReceiverGroup Receivers;
}

// Stand-in only: the server's state and its switch.
public static class PhotonServer
{
    internal static List<Room> rooms = new List<Room>();
    internal static List<PhotonClient> clients = new List<PhotonClient>();
    internal static PhotonClient game;
    static bool up = true;

    static PhotonServer()
    {
        Engine.ResetState += Reset;
        game = new PhotonClient(string.Empty) { scene = true };
    }

    static void Reset()
    {
        rooms.Clear();
        clients.Clear();
        up = true;
        PhotonNetwork.OnEventCall = null;
        game = new PhotonClient(string.Empty) { scene = true };
    }

    // False drops every connected client and refuses new connections until it is true again.
    public static bool online
    {
        get
        {
            return up;
        }
        set
        {
            up = value;
            if (!value)
            {
                foreach (PhotonClient client in clients.ToArray())
                {
                    client.Disconnect();
                }
            }
        }
    }

    // The clients in a lobby hear that its list of rooms changed.
    internal static void ListChanged(string lobby)
    {
        foreach (PhotonClient client in clients)
        {
            if (client.connected && client.room == null && client.lobby == lobby)
            {
                client.Call("OnReceivedRoomListUpdate");
            }
        }
    }
}

// One connection to the server. The game's own is PhotonNetwork's; a test or the host may add
// others, which keep the events they receive in received.
public class PhotonClient
{
    internal bool scene;
    internal string lobby;
    // This client's own copies of the room's players, by id.
    Dictionary<int, PhotonPlayer> players = new Dictionary<int, PhotonPlayer>();

    public PhotonPlayer player { get; private set; }
    public bool connected { get; private set; }
    public ClientState state { get; private set; } = ClientState.PeerCreated;
    public Room room { get; private set; }
    // Each event received: its code, its content and the sender's id.
    public List<object[]> received = new List<object[]>();

    public PhotonClient(string name)
    {
        player = new PhotonPlayer(-1, name);
        PhotonServer.clients.Add(this);
    }

    // A callback by name to the scene's active objects, for the game's client.
    internal void Call(string method, object arg = null)
    {
        if (!scene)
        {
            return;
        }
        Engine.Later(() =>
        {
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (go.activeInHierarchy)
                {
                    go.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
                }
            }
        });
    }

    public bool Connect(string version, CloudRegionCode region)
    {
        if (connected)
        {
            return false;
        }
        if (!PhotonServer.online)
        {
            Call("OnFailedToConnectToPhoton", "ExceptionOnConnect");
            return true;
        }
        connected = true;
        lobby = version + "/" + region;
        state = ClientState.JoinedLobby;
        Call("OnConnectedToPhoton");
        Call("OnReceivedRoomListUpdate");
        return true;
    }

    public RoomInfo[] GetRoomList()
    {
        List<RoomInfo> list = new List<RoomInfo>();
        foreach (Room r in PhotonServer.rooms)
        {
            if (connected && r.lobby == lobby)
            {
                list.Add(r.Info());
            }
        }
        return list.ToArray();
    }

    // A room named like one in the lobby fails, as an unknown, full or closed room fails to join.
    public bool CreateRoom(string roomName, RoomOptions options)
    {
        if (!connected || room != null)
        {
            return false;
        }
        if (Find(roomName) != null)
        {
            Call("OnPhotonCreateRoomFailed");
            return true;
        }
        Room r = new Room { name = roomName, lobby = lobby, open = options.IsOpen, maxPlayers = options.MaxPlayers, lobbyKeys = options.CustomRoomPropertiesForLobby };
        foreach (KeyValuePair<object, object> pair in options.CustomRoomProperties ?? new ExitGames.Client.Photon.Hashtable())
        {
            r.customProperties[pair.Key] = pair.Value;
        }
        PhotonServer.rooms.Add(r);
        Call("OnCreatedRoom");
        Enter(r);
        return true;
    }

    public bool JoinRoom(string roomName)
    {
        if (!connected || room != null)
        {
            return false;
        }
        Room r = Find(roomName);
        if (r == null || !r.open || (r.maxPlayers > 0 && r.members.Count >= r.maxPlayers))
        {
            Call("OnPhotonJoinRoomFailed");
            return true;
        }
        Enter(r);
        return true;
    }

    Room Find(string roomName)
    {
        return PhotonServer.rooms.Find(r => r.lobby == lobby && r.name == roomName);
    }

    void Enter(Room r)
    {
        room = r;
        state = ClientState.Joined;
        player.ID = ++r.lastID;
        foreach (PhotonClient other in r.members)
        {
            players[other.player.ID] = new PhotonPlayer(other.player.ID, other.player.name);
            PhotonPlayer seen = new PhotonPlayer(player.ID, player.name);
            other.players[player.ID] = seen;
            other.Call("OnPhotonPlayerConnected", seen);
        }
        players[player.ID] = player;
        r.members.Add(this);
        r.playerCount = r.members.Count;
        Masters(r);
        Call("OnJoinedRoom");
        PhotonServer.ListChanged(r.lobby);
    }

    // The master is the player who has been in the room longest.
    static void Masters(Room r)
    {
        foreach (PhotonClient member in r.members)
        {
            foreach (PhotonPlayer p in member.players.Values)
            {
                p.isMasterClient = p.ID == r.members[0].player.ID;
            }
        }
    }

    public PhotonPlayer[] PlayerList()
    {
        return room == null ? new PhotonPlayer[] { player } : new List<PhotonPlayer>(players.Values).ToArray();
    }

    // Delivers a copy of the content to the room's other players, or to all of them.
    public bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        if (room == null)
        {
            return false;
        }
        foreach (PhotonClient member in room.members)
        {
            if (member == this && (options == null || options.Receivers != ReceiverGroup.All))
            {
                continue;
            }
            object content = eventContent is Array ? ((Array)eventContent).Clone() : eventContent;
            int sender = player.ID;
            Engine.Later(() =>
            {
                if (member.scene)
                {
                    PhotonNetwork.OnEventCall?.Invoke(eventCode, content, sender);
                }
                else
                {
                    member.received.Add(new object[] { eventCode, content, sender });
                }
            });
        }
        return true;
    }

    // Leaves the room (its others hear it, and the room goes once empty) and the server.
    public void Disconnect()
    {
        if (!connected)
        {
            return;
        }
        connected = false;
        state = ClientState.PeerCreated;
        lobby = null;
        Room r = room;
        if (r != null)
        {
            r.members.Remove(this);
            r.playerCount = r.members.Count;
            foreach (PhotonClient other in r.members)
            {
                PhotonPlayer seen;
                if (other.players.TryGetValue(player.ID, out seen))
                {
                    other.players.Remove(player.ID);
                    other.Call("OnPhotonPlayerDisconnected", seen);
                }
            }
            if (r.members.Count == 0)
            {
                PhotonServer.rooms.Remove(r);
            }
            else
            {
                Masters(r);
            }
            room = null;
            players.Clear();
            player.ID = -1;
            player.isMasterClient = false;
            PhotonServer.ListChanged(r.lobby);
        }
        Call("OnDisconnectedFromPhoton");
    }
}

// The game's own client.
public static class PhotonNetwork
{
    public delegate void EventCallback(byte eventCode, object content, int senderId);

    public static ServerSettings PhotonServerSettings = new ServerSettings();

    public static EventCallback OnEventCall;

    public static bool connected
    {
        get { return PhotonServer.game.connected; }
    }

    public static ClientState connectionStateDetailed
    {
        get { return PhotonServer.game.state; }
    }

    public static NetworkingPeer networkingPeer { get; } = new NetworkingPeer();

    public static PhotonPlayer player
    {
        get { return PhotonServer.game.player; }
    }

    public static string playerName
    {
        get { return player.name; }
        set { player.name = value; }
    }

    public static Room room
    {
        get { return PhotonServer.game.room; }
    }

    public static PhotonPlayer[] playerList
    {
        get { return PhotonServer.game.PlayerList(); }
    }

    public static bool automaticallySyncScene { get; set; }

    public static bool autoJoinLobby { get; set; } = true;

    public static bool ConnectUsingSettings(string gameVersion)
    {
        networkingPeer.ServerAddress = PhotonServerSettings.PreferredRegion + " (in this process)";
        return PhotonServer.game.Connect(gameVersion, PhotonServerSettings.PreferredRegion);
    }

    public static RoomInfo[] GetRoomList()
    {
        return PhotonServer.game.GetRoomList();
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers)
    {
        return PhotonServer.game.CreateRoom(roomName, roomOptions);
    }

    public static bool JoinRoom(string roomName)
    {
        return PhotonServer.game.JoinRoom(roomName);
    }

    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        return PhotonServer.game.RaiseEvent(eventCode, eventContent, sendReliable, options);
    }

    public static void Disconnect()
    {
        PhotonServer.game.Disconnect();
    }
}

public static class GameObjectExtensions
{
    public static bool GetActive(this GameObject target)
    {
        return target.activeInHierarchy;
    }
}
