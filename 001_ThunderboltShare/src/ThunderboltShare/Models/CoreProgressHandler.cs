/*
 * Relays progress callbacks from a worker onto the UI thread. Each ICoreProgress method except Log
 * posts a closure to the DispatcherQueue. That closure writes into the shared
 * CoreProgressViewModel and, when a window was supplied, mirrors the state on that window's
 * taskbar progress indicator. SetTotalTicks takes the bar out of indeterminate mode,
 * TicksCompleted reads the total back from the view model, and Finished raises the view model's
 * finished event and clears the taskbar indicator.
 */
using ThunderboltShare.Models;
using ThunderboltShare.ViewModel;
using Microsoft.UI.Dispatching;
using ThunderboltShare.View;
using Windows.UI.Notifications;
using Windows.Storage;

namespace ThunderboltShare.Models
{
    public class CoreProgressHandler : ICoreProgress
    {
        private CoreProgressViewModel m_ViewModel;
        private DispatcherQueue m_DispatcherQueue;
        /// <summary>
        /// May be null; every taskbar call below is guarded, so progress then shows only through
        /// the view model.
        /// </summary>
        private BaseWindow? m_TaskbarProgressWindow;

        public CoreProgressHandler(CoreProgressViewModel viewModel, DispatcherQueue dispatcherQueue, BaseWindow? taskbarProgressWindow)
        {
            Util.IfNullThrow(viewModel);
            Util.IfNullThrow(dispatcherQueue);

            m_ViewModel = viewModel;
            m_DispatcherQueue = dispatcherQueue;
            m_TaskbarProgressWindow = taskbarProgressWindow;
        }

        #region ICoreProgress Implementation

        public void SetTotalTicks(uint totalTicks)
        {
            // View model properties are written only inside queued closures, so they change on the
            // dispatcher's thread rather than the caller's.
            m_DispatcherQueue.TryEnqueue(() => 
            {
                m_ViewModel.IsIndeterminate = false;
                m_ViewModel.TotalTicks = totalTicks;
                if (m_TaskbarProgressWindow != null)
                {
                    m_TaskbarProgressWindow.SetTaskbarProgressState(TaskbarProgress.TBPFLAG.TBPF_NORMAL);
                }
            });
        }

        public void TicksCompleted(uint totalTicksCompleted)
        {
            m_DispatcherQueue.TryEnqueue(() =>
            {
                m_ViewModel.TicksCompleted = totalTicksCompleted;
                if (m_TaskbarProgressWindow != null)
                {
                    // The total comes from the view model, not a parameter, so it is whatever
                    // SetTotalTicks last stored; for example 50 of 200 ticks fills a quarter of
                    // the bar.
                    m_TaskbarProgressWindow.SetTaskbarProgressValue(m_ViewModel.TicksCompleted, m_ViewModel.TotalTicks);
                }
            });
        }

        public void TimeRemaining(double timeInSeconds)
        {
            m_DispatcherQueue.TryEnqueue(() =>
            {
                m_ViewModel.TimeRemainingSeconds = timeInSeconds;
            });
        }

        public void Log(string text)
        {
        }

        public void StatusUpdate(string text)
        {
            m_DispatcherQueue.TryEnqueue(() =>
            {
                m_ViewModel.Status = text;
            });
        }

        public void Finished(bool succeeded)
        {
            m_DispatcherQueue.TryEnqueue(() =>
            {
                m_ViewModel.FinishedStatus = succeeded;
                // FinishedStatus is set before the event is raised, so handlers of the event can
                // already read the outcome from the view model.
                m_ViewModel.RaiseFinishedEvent(succeeded); 
                if (m_TaskbarProgressWindow != null)
                {
                    m_TaskbarProgressWindow.ClearTaskbarProgress();
                }
            });
        }
        #endregion
    }

}
