using System;
using UnityEngine;
using uLink;

/// <summary>
///     Class used to deal with time management.
/// </summary>
public class TimeUtils : uLink.MonoBehaviour
{
    /// <summary>Converts the given DateTime to seconds since the Unix epoch.</summary>
    public static double DateTimeToUnixTimestamp(DateTime dateTime)
    {
        DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        // Local or unspecified input is converted to UTC first, so the result is UTC-based.
        return (dateTime.ToUniversalTime() - unixEpoch).TotalSeconds;
    }

    /// <summary>Converts seconds since the Unix epoch to a DateTime.</summary>
    public static DateTime UnixTimestampToDateTime(double seconds)
    {
        DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        // The result is in the machine's local time zone.
        return unixEpoch.AddSeconds(seconds).ToLocalTime();
    }
}
