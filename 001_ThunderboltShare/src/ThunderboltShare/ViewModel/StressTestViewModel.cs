/*
 * Holds stress-test status for display: a running flag plus per-second and total byte counts, sent
 * and received, each raising a property-change notification when set.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace ThunderboltShare.ViewModel
{
    public partial class StressTestViewModel : ObservableObject
    {
        [ObservableProperty]
        public partial bool IsRunning { get; set; }

        /// <summary>
        /// A per-second rate, kept apart from the running totals BytesSent and BytesReceived.
        /// </summary>
        [ObservableProperty]
        public partial long BytesSentPerSec { get; set; }

        [ObservableProperty]
        public partial long BytesReceivedPerSec { get; set; }

        [ObservableProperty]
        public partial long BytesSent { get; set; }

        [ObservableProperty]
        public partial long BytesReceived { get; set; }

        /// <summary>
        /// Resets all four counters to zero and marks the test stopped. Only values that actually
        /// change raise a notification.
        /// </summary>
        public void Clear()
        {
            BytesSentPerSec = 0;
            BytesReceivedPerSec = 0;
            BytesSent = 0;
            BytesReceived = 0;
            IsRunning = false;
        }

    }
}
