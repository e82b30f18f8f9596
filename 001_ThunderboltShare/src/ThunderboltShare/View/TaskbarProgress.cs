/*
 * Drives the progress indicator on a window's taskbar button through the shell's COM taskbar list
 * object. One instance is created and initialized in the static constructor and shared by every
 * call. Each public method resolves the native handle of a WinUI window and forwards to that
 * instance.
 */
using System.Runtime.InteropServices;

namespace ThunderboltShare.View;

public static partial class TaskbarProgress
{
    public enum TBPFLAG
    {
        TBPF_NOPROGRESS = 0,
        TBPF_INDETERMINATE = 1,
        TBPF_NORMAL = 2,
        TBPF_ERROR = 4,
        TBPF_PAUSED = 8
    }


    /// <summary>
    /// COM calls through this interface are dispatched by declaration position, so the members must
    /// stay in this order; nothing past SetProgressState is declared.
    /// </summary>
    [ComImport]
    [Guid("EA1AFB91-9E28-4B86-90E9-9E9F8A5EEFAF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    private interface ITaskbarList3
    {
        void HrInit();
        void AddTab(nint hwnd);
        void DeleteTab(nint hwnd);
        void ActivateTab(nint hwnd);
        void SetActiveAlt(nint hwnd);
        void MarkFullscreenWindow(
            nint hwnd,
            [MarshalAs(UnmanagedType.Bool)] bool fFullscreen);

        void SetProgressValue(nint hwnd, ulong ullCompleted, ulong ullTotal);
        void SetProgressState(nint hwnd, TBPFLAG tbpFlags);
    }

    [ComImport]
    [Guid("56FDF344-FD6D-11d0-958A-006097C9A090")]
    [ClassInterface(ClassInterfaceType.None)]
    private class CTaskbarList
    {
    }

    private static readonly ITaskbarList3 _taskbar;

    static TaskbarProgress()
    {
        _taskbar = (ITaskbarList3)new CTaskbarList();
        // HrInit runs once, before any other method can reach the shared object.
        _taskbar.HrInit();
    }

    private static nint HwndFor(Microsoft.UI.Xaml.Window window)
    {
        return WinRT.Interop.WindowNative.GetWindowHandle(window);
    }

    public static void SetState(Microsoft.UI.Xaml.Window window, TBPFLAG state)
    {
        _taskbar.SetProgressState(HwndFor(window), state);
    }

    public static void SetValue(Microsoft.UI.Xaml.Window window, ulong completed, ulong total)
    {
        // The filled fraction is completed over total, e.g. 30 of 120 shows a quarter.
        _taskbar.SetProgressValue(HwndFor(window), completed, total);
    }

    public static void Clear(Microsoft.UI.Xaml.Window window)
    {
        _taskbar.SetProgressState(HwndFor(window), TBPFLAG.TBPF_NOPROGRESS);
    }
}
