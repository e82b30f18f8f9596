/*
 * Holds the observable figures of a sync or migration report: result, error text, begin and end
 * times, bytes each way, and success and failure counts each way. It also holds the log file name.
 * The parameterless constructor leaves every value at its default. The other constructor copies
 * each field from a CoreSyncReport, unless that report is null. Setting LogFileName also raises a
 * change for the derived IsLogFilePresent.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;

namespace ThunderboltShare.ViewModel;

public partial class SyncReportViewModel : ObservableObject
{
    [ObservableProperty]
    public partial CoreSyncResult SyncResult { get; set; }

    [ObservableProperty]
    public partial string ErrorMessage { get; set; }

    [ObservableProperty]
    public partial DateTime BeginTime { get; set; }

    [ObservableProperty]
    public partial DateTime EndTime { get; set; }

    [ObservableProperty]
    public partial ulong SentBytes { get; set; }

    [ObservableProperty]
    public partial ulong ReceivedBytes { get; set; }

    [ObservableProperty]
    public partial uint SendSuccesses { get; set; }

    [ObservableProperty]
    public partial uint SendFailures { get; set; }

    [ObservableProperty]
    public partial uint ReceiveSuccesses { get; set; }

    [ObservableProperty]
    public partial uint ReceiveFailures { get; set; }

    /// <summary>
    /// Without this, bindings to IsLogFilePresent would not refresh when the name changes.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsLogFilePresent))]
    public partial string LogFileName { get; set; }

    /// <summary>
    /// False for both null and empty names.
    /// </summary>
    public bool IsLogFilePresent => !string.IsNullOrEmpty(LogFileName);

    public SyncReportViewModel()
    {
    }

    public SyncReportViewModel(CoreSyncReport report)
    {
        // A null report leaves the same defaults as the parameterless constructor.
        if (report != null)
        {
            BeginTime = report.BeginTime;
            EndTime = report.EndTime;
            ErrorMessage = report.ErrorMessage;
            LogFileName = report.LogFileName;
            ReceivedBytes = report.ReceivedBytes;
            ReceiveFailures = report.ReceiveFailures;
            ReceiveSuccesses = report.ReceiveSuccesses;
            SendFailures = report.SendFailures;
            SendSuccesses = report.SendSuccesses;
            SentBytes = report.SentBytes;
            SyncResult = report.SyncResult;
        }
    }
}
