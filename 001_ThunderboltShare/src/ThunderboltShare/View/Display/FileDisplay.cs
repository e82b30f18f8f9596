namespace ThunderboltShare.View.Display;

public static class FileDisplay
{
    /// <summary>
    /// Builds an Explorer-style label from the volume name or a drive-type fallback, plus the
    /// upper-cased drive root. Throws when drive is null, while volInfo may be null.
    /// </summary>
    public static string GetDriveDisplayName(CoreDriveInfo? drive, CoreVolumeInformation? volInfo)
    {
        Util.IfNullThrow(drive);

        // Standardized drive label which mimics Windows File Explorer display, e.g. "Local Disk (C:)". Windows Explorer shows
        //
        //   label: eg "Local Disk"            - obtained from GetVolumeInfo
        //   letter: eg "(C:)"                 - obtained from drive.DriveRoot
        //
        // We apply the same formula.

        var label = "";
        // A whitespace-only volume name counts as unnamed, so it falls through to the drive-type
        // label.
        if (volInfo != null && !string.IsNullOrWhiteSpace(volInfo.Name))
        {
            label = volInfo.Name;
        }

        if (string.IsNullOrEmpty(label))
        {
            // No name was specified for this drive, which can happen if the user has never given the volume
            // a label - so just apply some generic for the drive type, or a generic label if not known.
            label = drive.DriveType switch
            {
                CoreDriveType.DRIVE_REMOVABLE => ResourceLoaderUtil.Localize("RemoveableDrive"),
                CoreDriveType.DRIVE_NETWORK => ResourceLoaderUtil.Localize("NetworkDrive"),
                CoreDriveType.DRIVE_CDROM => ResourceLoaderUtil.Localize("DiscDrive"),
                CoreDriveType.DRIVE_RAMDISK => ResourceLoaderUtil.Localize("RamDrive"),
                _ => ResourceLoaderUtil.Localize("FixedDrive"),
            };
        }

        var letter = drive.DriveRoot.ToUpper();
        return string.Format(ResourceLoaderUtil.Localize("DriveLabel"), label, letter);
    }

    public static nint GetDriveHICON(CoreDriveInfo? drive)
    {
        Util.IfNullThrow(drive);

        // Unknown drive types get the fixed-drive icon, the same fallback the label switch uses.
        switch (drive.DriveType)
        {
            case CoreDriveType.DRIVE_REMOVABLE: return AppState.Main.Core.GetSystemIcon(CoreSystemIcon.ICID_DRIVEREMOVABLE);
            case CoreDriveType.DRIVE_NETWORK: return AppState.Main.Core.GetSystemIcon(CoreSystemIcon.ICID_DRIVENET);
            case CoreDriveType.DRIVE_CDROM: return AppState.Main.Core.GetSystemIcon(CoreSystemIcon.ICID_DRIVECD);
            case CoreDriveType.DRIVE_RAMDISK: return AppState.Main.Core.GetSystemIcon(CoreSystemIcon.ICID_DRIVERAM);
            default: return AppState.Main.Core.GetSystemIcon(CoreSystemIcon.ICID_DRIVEFIXED);
        }
    }
}
