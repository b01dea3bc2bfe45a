// Stand-in for PUN classic's small types (global namespace): targets, causes and client states,
// the PunRPC attribute, RPC message info, the serialization stream, room options, lobby,
// authentication values and the server settings asset.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public enum DisconnectCause
{
    DisconnectByServerUserLimit = 1042, ExceptionOnConnect = 1023, DisconnectByServerTimeout = 1041,
    DisconnectByServerLogic = 1043, Exception = 1026, InvalidAuthentication = 32767, MaxCcuReached = 32757,
    InvalidRegion = 32756, SecurityExceptionOnConnect = 1022, DisconnectByClientTimeout = 1040,
    InternalReceiveException = 1039, AuthenticationTicketExpired = 32753
}

public enum ClientState
{
    Uninitialized, PeerCreated, Queued, Authenticated, JoinedLobby, DisconnectingFromMasterserver,
    ConnectingToGameserver, ConnectedToGameserver, Joining, Joined, Leaving, DisconnectingFromGameserver,
    ConnectingToMasterserver, QueuedComingFromGameserver, Disconnecting, Disconnected, ConnectedToMaster,
    ConnectingToNameServer, ConnectedToNameServer, DisconnectingFromNameServer, Authenticating
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly double timestamp;
    public readonly PhotonView photonView;

    public PhotonMessageInfo(PhotonPlayer player, double timestamp, PhotonView view)
    {
        sender = player;
        this.timestamp = timestamp;
        photonView = view;
    }

    public override string ToString() => $"[PhotonMessageInfo: Sender='{sender}' Senttime={timestamp}]";
}

// The stream OnPhotonSerializeView writes to or reads from, in order.
public class PhotonStream
{
    readonly List<object> data;
    int readIndex;

    public PhotonStream(bool write, object[] incomingData)
    {
        isWriting = write;
        data = incomingData == null ? new List<object>() : new List<object>(incomingData);
    }

    public bool isWriting { get; }
    public bool isReading => !isWriting;
    public int Count => data.Count;

    public void SendNext(object obj) => data.Add(obj);
    public object ReceiveNext() => readIndex < data.Count ? data[readIndex++] : null;
    public object[] ToArray() => data.ToArray();

    public void Serialize<T>(ref T value)
    {
        if (isWriting) data.Add(value);
        else if (readIndex < data.Count) value = (T)data[readIndex++];
    }
}

public class RoomOptions
{
    public byte maxPlayers;
    public bool isVisible = true;
    public bool isOpen = true;
    public Hashtable customRoomProperties;
    public string[] customRoomPropertiesForLobby = new string[0];
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
    public string Name = string.Empty;
}

public class AuthenticationValues
{
    // The project's own CustomAuthenticationType (src/ServerConnConnector.cs) is assigned here; the
    // stand-in library cannot name that type, so it keeps the value as an Enum.
    public Enum AuthType { get; set; }
    public string AuthGetParameters { get; set; }
    public object AuthPostData { get; set; }
    public string UserId { get; set; }

    public void AddAuthParameter(string key, string value)
    {
        string pair = Uri.EscapeDataString(key) + "=" + Uri.EscapeDataString(value ?? string.Empty);
        AuthGetParameters = string.IsNullOrEmpty(AuthGetParameters) ? pair : AuthGetParameters + "&" + pair;
    }

    public override string ToString() => $"AuthenticationValues UserId: {UserId}, GetParameters: {AuthGetParameters} Type: {AuthType}";
}

// The PhotonServerSettings asset: where the client would connect. The stand-in only records it.
public class ServerSettings
{
    public string ServerAddress = string.Empty;
    public int ServerPort = 5055;
    public string AppID = string.Empty;
}
