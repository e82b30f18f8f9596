/*
 * Turns a sync or migration outcome into a localized title, description, brush colour and glyph,
 * and formats byte counts, speeds and remaining-time estimates for display. The migration flag
 * swaps most resource keys for Migration-prefixed ones. The lost-connection and disk-space results
 * ignore that flag. ShowTimeEstimate wraps FormatRemainingSeconds in the "EstimatedTime" format
 * string and yields an empty string when no positive estimate exists.
 */
using Microsoft.UI;
using Microsoft.UI.Xaml.Media;
using System.Globalization;
using ThunderboltShare.ViewModel;

namespace ThunderboltShare.View.Display;

public static class SyncDisplay
{
    public static string ShowSyncResultTitle(CoreSyncResult syncResult, bool migration=false)
    {
        switch (syncResult)
        {
            case CoreSyncResult.USER_CANCELED:
                return ResourceLoaderUtil.LoadString(migration ? "MigrationCanceled_Title" : "SyncCanceled_Title");
            // Lost connection and low disk space use one key in both modes, because the migration
            // flag is not consulted here.
            case CoreSyncResult.PEER_LOST_CONNECTION:
                return ResourceLoaderUtil.LoadString("SyncFinishedLostConnection_Title");
            case CoreSyncResult.NOT_ENOUGH_DISK_SPACE:
                return ResourceLoaderUtil.LoadString("NotEnoughDiskSpace_Title");
            case CoreSyncResult.FINISHED_WITH_WARNINGS:
                return ResourceLoaderUtil.LoadString(migration ? "MigrationFinishedWithWarnings_Title" : "SyncFinishedWithWarnings_Title");
            case CoreSyncResult.FINISHED_WITH_ERRORS:
                return ResourceLoaderUtil.LoadString(migration ? "MigrationFinishedWithErrors_Title" : "SyncFinishedWithErrors_Title");
            case CoreSyncResult.FINISHED_SUCCESSFULLY:
                return ResourceLoaderUtil.LoadString(migration ? "MigrationFinishedSuccessfully_Title" : "SyncFinishedSuccessfully_Title");
            // Any result not listed above, in either mode, falls back to the generic other-error
            // title.
            default:
                return ResourceLoaderUtil.LoadString(migration ? "MigrationFinishedOtherError_Title" : "SyncFinishedOtherError_Title");
        }
    }

    public static string ShowSyncResultDescription(CoreSyncResult syncResult, string? errorMessage, bool migration=false)
    {
        switch (syncResult)
        {
            case CoreSyncResult.USER_CANCELED:
                return ResourceLoaderUtil.LoadString(migration ? "MigrationCanceled_Desc" : "SyncCanceled_Desc");
            case CoreSyncResult.PEER_LOST_CONNECTION:
                // Unlike the other cases, this description goes through the branded substitution
                // loader rather than plain LoadString.
                return ResourceLoaderUtil.LoadBrandedStringSubstitution("SyncFinishedLostConnection_Desc");
            case CoreSyncResult.NOT_ENOUGH_DISK_SPACE:
                // The disk-space description comes from the caller's errorMessage, not from a
                // resource, passed through StringUtil.GetNonNull before being returned.
                return StringUtil.GetNonNull(errorMessage);
            case CoreSyncResult.FINISHED_WITH_WARNINGS:
                return ResourceLoaderUtil.LoadString(migration ? "MigrationFinishedWithWarnings_Desc" : "SyncFinishedWithWarnings_Desc");
            case CoreSyncResult.FINISHED_WITH_ERRORS:
                return ResourceLoaderUtil.LoadString(migration ? "MigrationFinishedWithErrors_Desc" : "SyncFinishedWithErrors_Desc");
            case CoreSyncResult.FINISHED_SUCCESSFULLY:
                return ResourceLoaderUtil.LoadString(migration ? "MigrationFinishedSuccessfully_Desc" : "SyncFinishedSuccessfully_Desc");
            default:
                return ResourceLoaderUtil.LoadString(migration ? "MigrationFinishedOtherError_Desc" : "SyncFinishedOtherError_Desc");
        }
    }

    public static SolidColorBrush ShowSyncResultColor(CoreSyncResult syncResult)
    {
        switch (syncResult)
        {
            case CoreSyncResult.FINISHED_SUCCESSFULLY:
                return new SolidColorBrush(Colors.Green);
            // Cancellation is grouped with errors and warnings as gold, so only
            // FINISHED_SUCCESSFULLY is green. Lost connection, low disk space and unlisted results
            // are red.
            case CoreSyncResult.USER_CANCELED:
            case CoreSyncResult.FINISHED_WITH_ERRORS:
            case CoreSyncResult.FINISHED_WITH_WARNINGS:
                return new SolidColorBrush(Colors.Gold);
            default:
                return new SolidColorBrush(Colors.Red);
        }
    }

    public static string ShowSyncResultGlyph(CoreSyncResult syncResult)
    {
        // Source: https://learn.microsoft.com/en-gb/windows/apps/design/style/segoe-ui-symbol-font
        switch (syncResult)
        {
            case CoreSyncResult.FINISHED_SUCCESSFULLY:
                return "\uEC61";
            // Uses the same grouping as ShowSyncResultColor, so the glyph and colour always agree
            // for a result.
            case CoreSyncResult.USER_CANCELED:
            case CoreSyncResult.FINISHED_WITH_ERRORS:
            case CoreSyncResult.FINISHED_WITH_WARNINGS:
                return "\uE814";
            default:
                return "\uEB90";
        }
    }

    public static string ShowFileSummary(SyncReportViewModel viewModel, bool sending)
    {
        Util.IfNullThrow(viewModel);

        var summary = "";
        // The sending flag picks one direction: sent successes and bytes, or received successes
        // and bytes, never both.
        if (sending)
        {
            var fmt = ResourceLoaderUtil.LoadString("SyncSummaryFilesSentFmt");
            var str = CoreConverter.FormatByteSize((long)viewModel.SentBytes);
            summary = string.Format(fmt, viewModel.SendSuccesses, str);
        }
        else
        {
            var fmt = ResourceLoaderUtil.LoadString("SyncSummaryFilesReceivedFmt");
            var str = CoreConverter.FormatByteSize((long)viewModel.ReceivedBytes);
            summary = string.Format(fmt, viewModel.ReceiveSuccesses, str);
        }

        return summary;
    }

    public static string ShowFileSize(long bytes)
    {
        return CoreConverter.FormatByteSize(bytes);
    }

    public static string ShowNetworkSpeed(long speedInBytes)
    {
        return CoreConverter.FormatNetworkSpeed(speedInBytes);
    }

    public static string ShowTimeEstimate(double timeInSeconds)
    {
        // Zero or negative estimates return an empty string instead of a formatted label.
        if (timeInSeconds <= 0)
        {
            return "";
        }

        string formattedTime = FormatRemainingSeconds(timeInSeconds);
        return string.Format(ResourceLoaderUtil.LoadString("EstimatedTime"), formattedTime);
    }

    // Format seconds using app's localization strings.
    public static string FormatRemainingSeconds(double seconds, CultureInfo? culture = null)
    {
        if (culture == null)
        {
            culture = CultureInfo.CurrentUICulture;
        }

        // Clamping to the largest value TimeSpan can hold keeps TimeSpan.FromSeconds from
        // overflowing on huge estimates. Math.Max then turns negatives into zero.
        if (seconds > TimeSpan.MaxValue.TotalSeconds)
        {
            seconds = TimeSpan.MaxValue.TotalSeconds;
        }

        var ts = TimeSpan.FromSeconds(Math.Max(0, seconds));

        string resourceKey;
        object? n = null;

        // Each branch tests the next larger unit. For example, 45 s is under one minute, and 89 s
        // gives 1.48 minutes, which rounds to 1 and so reads as one minute.
        if (ts.TotalMinutes < 1)
        {
            resourceKey = "TimeRemaining_LessThanOneMinute";
            // no arg
        }
        else if (Math.Round(ts.TotalMinutes) < 2)
        {
            resourceKey = "TimeRemaining_OneMinute";
            // no arg
        }
        else if (ts.TotalHours < 1)
        {
            resourceKey = "TimeRemaining_Minutes";
            // For example, 150 s is 2.5 minutes, which Math.Round turns into 2, not 3.
            n = (int)Math.Round(ts.TotalMinutes);
        }
        else if (ts.TotalHours < 2)
        {
            resourceKey = "TimeRemaining_OneHour";
            // no arg
        }
        else if (ts.TotalDays < 1)
        {
            resourceKey = "TimeRemaining_Hours";
            // Hours round the same way, so 2.5 h gives 2 and 3.5 h gives 4.
            n = (int)Math.Round(ts.TotalHours);
        }
        else if (ts.TotalDays < 2)
        {
            resourceKey = "TimeRemaining_OneDay";
            // no arg
        }
        else
        {
            resourceKey = "TimeRemaining_Days";
            n = (int)Math.Round(ts.TotalDays);
        }

        var fmt = ResourceLoaderUtil.LoadString(resourceKey);
        // Only the counted keys go through string.Format. The single-unit keys are returned as
        // loaded.
        return n == null ? fmt : string.Format(fmt, n);
    }
}
