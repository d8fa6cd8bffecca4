// Stand-in for Photon PUN classic (1.x): the lobby and room API that the game calls. Nothing
// connects yet: connection, rooms and players keep plain local state that starts disconnected.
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
    JoinedLobby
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

public class Room : RoomInfo
{
    public void SetCustomProperties(ExitGames.Client.Photon.Hashtable propertiesToSet, ExitGames.Client.Photon.Hashtable expectedValues = null, bool webForward = false)
    {
        // The caller may pass customProperties itself, so copy before merging.
        foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(propertiesToSet))
        {
            customProperties[pair.Key] = pair.Value;
        }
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

public static class PhotonNetwork
{
    public static ServerSettings PhotonServerSettings = new ServerSettings();

    public static bool connected { get; internal set; }

    public static ClientState connectionStateDetailed { get; internal set; } = ClientState.PeerCreated;

    public static NetworkingPeer networkingPeer { get; } = new NetworkingPeer();

    public static PhotonPlayer player { get; } = new PhotonPlayer(-1, string.Empty);

    public static string playerName
    {
        get { return player.name; }
        set { player.name = value; }
    }

    public static Room room { get; internal set; }

    public static PhotonPlayer[] playerList
    {
        get { return new PhotonPlayer[0]; }
    }

    public static bool automaticallySyncScene { get; set; }

    public static bool autoJoinLobby { get; set; } = true;

    public static bool ConnectUsingSettings(string gameVersion)
    {
        return false;
    }

    public static RoomInfo[] GetRoomList()
    {
        return new RoomInfo[0];
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers)
    {
        return false;
    }

    public static bool JoinRoom(string roomName)
    {
        return false;
    }

    public static void Disconnect()
    {
        connected = false;
    }
}

public static class GameObjectExtensions
{
    public static bool GetActive(this GameObject target)
    {
        return target.activeInHierarchy;
    }
}
