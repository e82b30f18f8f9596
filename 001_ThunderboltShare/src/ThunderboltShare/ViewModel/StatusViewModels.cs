/*
 * Holds status state for the UI as observable view models; the toolkit generates a public property
 * for each marked field whose setter raises change notifications for bindings. Only the license
 * model derives a value, reporting whether its status is still being checked.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace ThunderboltShare.ViewModel;

using LicenseStatusType = LicenseStatus.LicenseStatusType;

public partial class TransferInProgressViewModel : ObservableObject
{
    /// <summary>Controls whether the Closed window button is enabled or disabled</summary>
    [ObservableProperty]
    private bool isInProgress;

    /// <summary>Controls when file transfer is active.</summary>
    [ObservableProperty]
    private bool fileTransferActive;

    /// <summary>Controls when the remote desktop is active.</summary>
    [ObservableProperty]
    private bool remoteDesktopActive;
}

public partial class LicenseStatusViewModel : ObservableObject
{
    /// <summary>
    /// Starts in the checking state, so IsCheckingStatus reads true until a real status is
    /// assigned.
    /// </summary>
    public LicenseStatusViewModel()
    {
        IsLicensed = false;
        LicenseStatus = LicenseStatusType.CheckingStatus;
        Description = "";
    }

    [ObservableProperty]
    private bool isLicensed;

    /// <summary>
    /// The computed IsCheckingStatus has no setter of its own, so the generated setter also raises
    /// its change notification.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsCheckingStatus))]
    private LicenseStatus.LicenseStatusType licenseStatus;

    public bool IsCheckingStatus => LicenseStatus == LicenseStatusType.CheckingStatus;

    [ObservableProperty]
    private string description;
}

public partial class ObsPluginServerViewModel : ObservableObject
{
    public ObsPluginServerViewModel()
    {
        Running = false;
        Active = false;
    }

    [ObservableProperty]
    private bool running;

    [ObservableProperty]
    private bool active;

}

public partial class WifiConnectionViewModel : ObservableObject
{
    public WifiConnectionViewModel()
    {
        LocalSecret = "";
        RemoteSecret = "";
        // The passcode length defaults to 8.
        PasscodeLength = 8;
    }

    [ObservableProperty]
    private string localSecret;

    [ObservableProperty]
    private string remoteSecret;

    [ObservableProperty]
    private int passcodeLength;

    /// <summary>
    /// The constructor leaves this unset, so it starts false.
    /// </summary>
    [ObservableProperty]
    private bool launchedByCableDetection;

}
