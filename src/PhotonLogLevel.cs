/// <summary>
/// Available logging levels for PhotonNetwork.logLevel.
/// </summary>
public enum PhotonLogLevel
{
    /// <summary>Shows errors only.</summary>
    ErrorsOnly,

    /// <summary>Shows some info.</summary>
    Informational,

    /// <summary>Shows all info.</summary>
    Full

}
