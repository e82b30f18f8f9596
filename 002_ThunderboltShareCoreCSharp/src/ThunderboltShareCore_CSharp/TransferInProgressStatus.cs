namespace ThunderboltShare;

public enum TransferInProgressStatus
{
    eIdle,
    eStartPending,
    eStarted,
    eCancelPending
}
