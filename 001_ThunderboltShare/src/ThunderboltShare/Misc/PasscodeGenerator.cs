using System.Security.Cryptography;

namespace ThunderboltShare;

// The code one computer shows and the user types on the other, to pair them over Wi-Fi/LAN
public static class PasscodeGenerator
{
    public static string GeneratePasscode(int length)
    {
        var digits = new char[length];
        for (int i = 0; i < length; i++)
        {
            digits[i] = (char)('0' + RandomNumberGenerator.GetInt32(10));
        }
        return new string(digits);
    }
}
