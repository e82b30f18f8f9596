/*
 * Delegate types for the events the core raises: link status, network interface updates, remote
 * cancellation, transfers and updates. Only ControlVirtualMonitorWindowHandler returns a value, a
 * bool, to its raiser.
 */
namespace ThunderboltShare;

public delegate void NetworkInterfaceUpdatedHandler(uint totalWaitTimeMs);

public delegate void CoreGenericEventHandler();

public delegate void ConnectionStatusChangedEventHandler(bool connected, bool isAuthenticatedChannel, ConnectionSubstatus subStatus);

public delegate void RemotelyCanceledEventHandler();

public delegate bool ControlVirtualMonitorWindowHandler(bool start);

public delegate void TransferInProgressEventHandler(bool canceled, TransferInProgressStatus oldStatus, TransferInProgressStatus newStatus);

public delegate void UpdateAvailableEventHandler();
