/// <summary>Region codes of the Photon Cloud.</summary>
public enum CloudRegionCode
{
    /// <summary>
    /// Values are explicit and do not follow declaration order: none is 4 and au is 5.
    /// </summary>
    eu = 0,
    us = 1,
    asia = 2,
    jp = 3,
    au = 5,
    none = 4
}

/// <summary>High level connection state of the client.</summary>
public enum ConnectionState
{
    Disconnected,
    Connecting,
    Connected,
    Disconnecting,
    InitializingApplication
}

/// <summary>Options for the custom authentication provider.</summary>
public enum CustomAuthenticationType : byte
{
    Custom = 0,
    Steam = 1,
    Facebook = 2,
    /// <summary>
    /// None is 255, so a zero-initialized value reads as Custom, not None.
    /// </summary>
    None = byte.MaxValue
}

/// <summary>Implemented by components that sync their state through a PhotonView.</summary>
public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

internal enum JoinType
{
    CreateGame,
    JoinGame,
    JoinRandomGame,
    JoinOrCreateOnDemand
}

/// <summary>Types of lobbies.</summary>
public enum LobbyType : byte
{
    /// <summary>
    /// No member has the value 1; casting 1 yields an unnamed LobbyType.
    /// </summary>
    Default = 0,
    SqlLobby = 2
}

/// <summary>Options for matchmaking rules of a random join.</summary>
public enum MatchmakingMode : byte
{
    FillRoom = 0,
    SerialMatching = 1,
    RandomMatching = 2
}

public enum OnSerializeRigidBody
{
    OnlyVelocity,
    OnlyAngularVelocity,
    All
}

public enum OnSerializeTransform
{
    OnlyPosition,
    OnlyRotation,
    OnlyScale,
    PositionAndRotation,
    All
}

/// <summary>Defines how ownership of a PhotonView may change.</summary>
public enum OwnershipOption
{
    /// <summary>
    /// Fixed is 0, so an unset OwnershipOption field holds Fixed.
    /// </summary>
    Fixed,
    Takeover,
    Request
}

/// <summary>Kinds of servers the client may be connected to.</summary>
public enum ServerConnection
{
    MasterServer,
    GameServer,
    NameServer
}

/// <summary>How a PhotonView synchronizes its observed component.</summary>
public enum ViewSynchronization
{
    Off,
    ReliableDeltaCompressed,
    Unreliable,
    UnreliableOnChange
}
