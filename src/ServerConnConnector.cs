/*
 * Enumerations for server roles, connection states, authentication, room joining, lobbies,
 * matchmaking, log detail, property scope and message receivers; several use byte as their base
 * type.
 */
using System;

public enum ServerConnection
{
    MasterServer,
    GameServer,
    NameServer
}

public enum ConnectionState
{
    Disconnected,
    Connecting,
    Connected,
    Disconnecting,
    InitializingApplication
}

public enum CustomAuthenticationType : byte {
    Custom = 0,
    Steam = 1,
    Facebook = 2,
    /// <summary>
    /// None is byte.MaxValue (255), so it stays clear of the low values used by the named
    /// providers.
    /// </summary>
    None = byte.MaxValue
}

public enum JoinMode : byte
{
    Default,
    CreateIfNotExists,
    JoinOrRejoin,
    RejoinOnly
}

internal enum JoinType
{
    CreateRoom,
    JoinRoom,
    JoinRandomRoom,
    JoinOrCreateRoom
}

public enum LobbyType : byte
{
    Default,
    /// <summary>
    /// SqlLobby is set to 2, so AsyncRandomLobby continues implicitly at 3 and no member has 1.
    /// </summary>
    SqlLobby = 2,
    AsyncRandomLobby
}

public enum MatchmakingMode : byte
{
    FillRoom,
    SerialMatching,
    RandomMatching
}

public enum PhotonLogLevel
{
    ErrorsOnly,
    Informational,
    Full
}

[Flags]
public enum PropertyTypeFlag : byte
{
    None = 0,
    Game = 1,
    Actor = 2,
    /// <summary>
    /// Flags combine by bitwise OR, so GameAndActor is 3 and tests positive for both Game and Actor
    /// bits.
    /// </summary>
    GameAndActor = Game | Actor
}

public enum ReceiverGroup : byte
{
    Others,
    All,
    MasterClient
}
