using System;
using ATL;

namespace ThunderboltShare;

internal class TimeConverter
{
    /// <summary>
    /// The pointer must be non-null and point to a readable CTime, since it is dereferenced
    /// directly.
    /// </summary>
    public static unsafe DateTime CTimeToDateTime(CTime* ctime)
    {
        // The first 8 bytes of the CTime are read as signed seconds since the Unix epoch.
        long ftime = *(long*)ctime;
        // Seconds are added to UTC midnight of the epoch and then converted to local time, so
        // 86400 gives one day later. AddSeconds throws if the result is out of range.
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(ftime).ToLocalTime();
    }
}
