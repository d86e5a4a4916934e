/*
 * Declares value sets for server connection and event handling: auth modes, region codes and
 * region bit flags, connection states, auth providers, disconnect causes, encryption keys and
 * modes, and event caching. Members with explicit numbers mean those numbers, not their
 * declaration order.
 */
using System;

public enum AuthModeOption
{
    Auth,
    AuthOnce,
    AuthOnceWss
}

public enum CloudRegionCode
{
    eu = 0,
    us = 1,
    asia = 2,
    jp = 3,
    au = 5,
    usw = 6,
    sa = 7,
    cae = 8,
    kr = 9,
    @in = 10,
    ru = 11,
    rue = 12,
    /// <summary>
    /// none is declared last but holds 4, the slot left between jp (3) and au (5), so the codes do
    /// not follow declaration order.
    /// </summary>
    none = 4
}

/// <summary>
/// Each region owns one bit in declaration order, so regions combine with bitwise or, e.g. eu | jp
/// = 1 + 8 = 9. Bit positions do not match CloudRegionCode values: au is code 5 but bit 4.
/// </summary>
[Flags]
public enum CloudRegionFlag
{
    eu = 1 << 0,
    us = 1 << 1,
    asia = 1 << 2,
    jp = 1 << 3,
    au = 1 << 4,
    usw = 1 << 5,
    sa = 1 << 6,
    cae = 1 << 7,
    kr = 1 << 8,
    @in = 1 << 9,
    ru = 1 << 10,
    rue = 1 << 11
}

public enum ConnectionState
{
    Disconnected,
    Connecting,
    Connected,
    Disconnecting,
    InitializingApplication
}

public enum CustomAuthenticationType : byte
{
    Custom = 0,
    Steam = 1,
    Facebook = 2,
    Oculus = 3,
    PlayStation = 4,
    Xbox = 5,
    None = byte.MaxValue
}

public enum DisconnectCause
{
    DisconnectByServerUserLimit = 1042,
    ExceptionOnConnect = 1023,
    DisconnectByServerTimeout = 1041,
    DisconnectByServerLogic = 1043,
    Exception = 1026,
    InvalidAuthentication = 32767,
    MaxCcuReached = 32757,
    InvalidRegion = 32756,
    SecurityExceptionOnConnect = 1022,
    DisconnectByClientTimeout = 1040,
    InternalReceiveException = 1039,
    AuthenticationTicketExpired = 32753
}

public static class EncryptionDataParameters
{
    public const byte Mode = 0;
    public const byte Secret1 = 1;
    public const byte Secret2 = 2;
}

public enum EncryptionMode
{
    PayloadEncryption,
    DatagramEncryption = 10
}

public enum EventCaching : byte
{
    DoNotCache = 0,
    [Obsolete]
    MergeCache = 1,
    [Obsolete]
    ReplaceCache = 2,
    [Obsolete]
    RemoveCache = 3,
    AddToRoomCache = 4,
    AddToRoomCacheGlobal = 5,
    RemoveFromRoomCache = 6,
    RemoveFromRoomCacheForActorsLeft = 7,
    SliceIncreaseIndex = 10,
    SliceSetIndex = 11,
    SlicePurgeIndex = 12,
    SlicePurgeUpToIndex = 13
}
