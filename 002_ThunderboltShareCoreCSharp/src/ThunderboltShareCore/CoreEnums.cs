namespace ThunderboltShare;

public enum CoreResult
{
    OK,
    /// <summary>
    /// Success is the same value as OK, not a separate result.
    /// </summary>
    Success = OK,
    Failure,
    NotFound,
    NotSupported,
    DeviceNotConnected
}

public enum CoreSyncResult
{
    FINISHED_SUCCESSFULLY,
    FINISHED_WITH_WARNINGS,
    FINISHED_WITH_ERRORS,
    USER_CANCELED,
    PEER_LOST_CONNECTION,
    NOT_ENOUGH_DISK_SPACE,
    // the engine stopped the transfer itself (not the user): the wizard waits for it to resume
    Canceled,
    // the link dropped during a migration: it resumes once the link is back
    TransferDelayed
}

public enum CoreSyncDirection
{
    SyncBoth,
    LeftToRight,
    RightToLeft
}

public enum CoreConflictResolution
{
    Ask,
    NothingOrUseLast,
    /// <summary>
    /// These aliases share a value, so a switch cannot have a case for both names.
    /// </summary>
    Nothing = NothingOrUseLast,
    MakeCopies,
    LeftWins,
    Left = LeftWins,
    RightWins,
    NewestWins,
    Cancel
}

// ToNewComputer: this computer is the source, the other computer gets the data
public enum CoreMigrationDirection
{
    ToNewComputer,
    /// <summary>
    /// LocalToRemote, Source2Destination and ToNewComputer are one value, and so are RemoteToLocal
    /// and ToOldComputer.
    /// </summary>
    Source2Destination = ToNewComputer,
    LocalToRemote = ToNewComputer,
    ToOldComputer,
    RemoteToLocal = ToOldComputer
}

// A drive has one type bit; Local and Optical are masks of the types a folder picker shows
[Flags]
public enum CoreDriveType
{
    FIXED = 0x01,
    DRIVE_REMOVABLE = 0x02,
    DRIVE_NETWORK = 0x04,
    DRIVE_CDROM = 0x08,
    DRIVE_RAMDISK = 0x10,
    /// <summary>
    /// Local is 0x13 and Optical is 0x1B. DRIVE_NETWORK is in neither mask.
    /// </summary>
    Local = FIXED | DRIVE_REMOVABLE | DRIVE_RAMDISK,
    Optical = Local | DRIVE_CDROM
}

public enum CoreFolderFilterType
{
    FolderOnly,
    Files
}

public enum CoreOperatingSystemType
{
    None,
    Windows,
    Linux,
    MacOS
}

public enum CoreSystemIcon
{
    Folder,
    FolderClosed,
    FolderDesktop,
    FolderDownload,
    FolderMusic,
    FolderPicture,
    FolderVideo,
    ICID_DRIVEFIXED,
    ICID_DRIVEREMOVABLE,
    ICID_DRIVENET,
    ICID_DRIVECD,
    ICID_DRIVERAM
}

public enum CoreReconnectScenario
{
    None,
    MigrationServer,
    MigrationClient
}

public enum CoreExtendedDisplayMonitorMode
{
    Extend,
    Duplicate,
    /// <summary>
    /// Mirror is the same value as Duplicate.
    /// </summary>
    Mirror = Duplicate
}

// Same order as ElementTheme
public enum CoreApplicationTheme
{
    /// <summary>
    /// Settings store these as an int, so reordering the members changes the theme that saved
    /// values map to.
    /// </summary>
    Default,
    Light,
    Dark
}

public enum CoreSoundPlayerMode
{
    On,
    Off,
    /// <summary>
    /// Settings store this as an int, and Disabled reads back as Off.
    /// </summary>
    Disabled = Off
}

public enum ThunderboltAppBrand
{
    ThunderboltShare,
    Express
}

public enum ToastEventType
{
    SyncConnected,
    SyncSelect,
    SyncStarted,
    TransferSelect,
    RemoteDesktopConnected,
    RemoteDesktopStarted
}

public enum CoreMetricsEventCode
{
    OnInstall,
    OnUninstall,
    ApplicationUpdated,
    CurrentLocale,
    NavigatePage,
    LicenseStatusLicensed,
    RemoteDesktopRequest,
    DragDropRequest,
    SyncRequest,
    MigrateRequest,
    SecondScreenMetricId
}
