/*
 * Exposes the Win32 MessageBox function from user32.dll to managed code; callers combine the uint
 * flags below with bitwise OR for the type argument and compare the int result with the ID
 * constants.
 */
using System;
using System.Runtime.InteropServices;

namespace ThunderboltShare.Misc;

// Provides a C#-like wrapper function over the native Win32 API MessageBox function.
// https://docs.microsoft.com/en-us/windows/win32/api/winuser/nf-winuser-messageboxa
// https://docs.microsoft.com/en-us/windows/win32/winmsg/using-dialog-boxes#strings-in-dialog-templates
public static class WindowsUtil
{
    /// <summary>
    /// Button and icon flags sit in separate bits, so MB_YESNO | MB_ICONWARNING gives 0x34.
    /// </summary>
    public const uint MB_OK = 0x00000000;
    public const uint MB_OKCANCEL = 0x00000001;
    public const uint MB_YESNO = 0x00000004;
    public const uint MB_ICONERROR = 0x00000010;
    public const uint MB_ICONWARNING = 0x00000030;
    public const uint MB_ICONINFORMATION = 0x00000040;
    /// <summary>
    /// MessageBox returns one of these to identify the button the user pressed.
    /// </summary>
    public const int IDOK = 1;
    public const int IDCANCEL = 2;
    public const int IDYES = 6;
    public const int IDNO = 7;

    /// <summary>
    /// With CharSet.Unicode, strings are marshalled as UTF-16, and the runtime resolves the entry
    /// point to MessageBoxW.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "MessageBox", CharSet = CharSet.Unicode)]
    public static extern int MessageBox(IntPtr hWnd, string text, string caption, uint type);
}
