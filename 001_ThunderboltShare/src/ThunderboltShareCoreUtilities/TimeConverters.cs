/*
 * Millisecond constants and converters built on unsigned multiplication, plus current UTC year
 * helpers.
 */
namespace ThunderboltShareCore
{

public static class Milliseconds
{
    public const uint Second = 1000;
    public const uint Minute = 60 * Second;
    public const uint Hour = 60 * Minute;
    public const uint Day = 24 * Hour;
    public const uint Week = 7 * Day;
    public const uint Month = 30 * Day;
    /// <summary>
    /// Twelve 30-day months are 31,104,000,000 ms, which exceeds uint, hence ulong.
    /// </summary>
    public const ulong Year = 12UL * Month;

    public static uint Seconds(uint x)
    {
        return x * Second;
    }

    public static uint Minutes(uint x)
    {
        return x * Minute;
    }

    public static uint Hours(uint x)
    {
        return x * Hour;
    }

    public static uint Days(uint x)
    {
        // An x above 49 exceeds uint range and wraps in an unchecked context.
        return x * Day;
    }
}

public class DateTimeUtil
{
    public static string GetCurrentYearStr()
    {
        return DateTime.UtcNow.Year.ToString();
    }

    public static int GetCurrentYear()
    {
        return DateTime.UtcNow.Year;
    }
}
}
