/*
 * Holds progress state for a long-running operation: ticks completed out of a total, estimated
 * seconds remaining, a status text and a three-state finish flag. Each of these raises change
 * notifications through the toolkit's generated properties. A new instance starts indeterminate
 * with a total of 100. Reset returns to that state and also detaches every Finished handler, so
 * listeners must subscribe again after each reset.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Windows.Foundation;

namespace ThunderboltShare.ViewModel;

public partial class CoreProgressViewModel : ObservableObject
{
    [ObservableProperty]
    public partial uint TicksCompleted { get; set; }

    [ObservableProperty]
    public partial uint TotalTicks { get; set; }

    [ObservableProperty]
    public partial double TimeRemainingSeconds { get; set; }

    [ObservableProperty]
    public partial string Status { get; set; }

    /// <summary>
    /// Null after construction or Reset, until something assigns true or false.
    /// </summary>
    [ObservableProperty]
    public partial bool? FinishedStatus { get; set; }

    [ObservableProperty]
    public partial bool IsIndeterminate { get; set; }

    public CoreProgressViewModel()
    {
        TotalTicks = 100;
        IsIndeterminate = true;
    }

    public void Reset()
    {
        TicksCompleted = 0;
        TotalTicks = 100;
        Status = "";
        FinishedStatus = null;
        // Assigning null inside the declaring class drops all handlers at once.
        Finished = null;
        IsIndeterminate = true;
    }

    public event TypedEventHandler<object, bool> Finished;

    /// <summary>
    /// Passes this view model as the sender and does nothing when no handler is attached.
    /// </summary>
    public void RaiseFinishedEvent(bool result)
    {
        Finished?.Invoke(this, result);
    }
}
