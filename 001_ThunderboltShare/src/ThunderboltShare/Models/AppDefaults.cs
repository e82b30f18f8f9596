namespace ThunderboltShare.Models;

/// General defaults used across the app.
public static class AppDefaults
{
    /// Passcode length used to create and verify codes.
    public const int PasscodeDefaultLength = 8;
}
