namespace ThunderboltShare;

public enum ConnectionSubstatus
{
    eConnectedDirect,
    eConnectedIndirectUnknown,
    eConnectedIndirectNat,
    eConnectedIndirectTcpRelay,
    eConnectedIndirectCloudRelay
}
