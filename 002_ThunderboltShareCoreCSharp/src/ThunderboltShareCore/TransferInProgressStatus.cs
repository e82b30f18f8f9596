namespace ThunderboltShare;

[Flags]
public enum TransferInProgressStatus
{
    /// <summary>
    /// The low values are states. The 0x10 and 0x20 bits combine with them.
    /// </summary>
    eIdle,
    eStartPending,
    eStarted,
    eCancelPending,
    // what the wizard on the other computer is doing
    FileTransfer = 0x10,
    RemoteDesktop = 0x20
}
