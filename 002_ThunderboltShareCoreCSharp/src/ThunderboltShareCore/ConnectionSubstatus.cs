namespace ThunderboltShare;

public enum ConnectionSubstatus
{
    eConnectedDirect,
    eConnectedIndirectUnknown,
    eConnectedIndirectNat,
    eConnectedIndirectTcpRelay,
    eConnectedIndirectCloudRelay,
    // session states raised with ConnectionStatusChanged
    Connected = 100,
    /// <summary>
    /// Numbered from 101 onward, continuing after Connected at 100. This keeps them apart from the
    /// link kinds numbered 0 to 4.
    /// </summary>
    Unlicensed,
    UpdateRequired,
    PendingAuthError,
    PendingOtherFailure,
    RemoteSideIsBad
}
