/*
 * Converts between DateTime and Unix milliseconds or seconds counted from a UTC epoch, and between
 * DateTime and a fixed 14-digit year, month, day, hour, minute, second string.
 */
using System;

public class DateTimeUtils
{
    private static readonly DateTime UnixEpoch =
        new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static long GetCurrentUnixTimestampMillis()
    {
        // The cast truncates the fraction, so 1500.9 milliseconds gives 1500.
        return (long)(DateTime.UtcNow - UnixEpoch).TotalMilliseconds;
    }

    public static DateTime DateTimeFromUnixTimestampMillis(long millis)
    {
        return UnixEpoch.AddMilliseconds(millis);
    }

    public static long GetCurrentUnixTimestampSeconds()
    {
        return (long)(DateTime.UtcNow - UnixEpoch).TotalSeconds;
    }

    public static DateTime DateTimeFromUnixTimestampSeconds(long seconds)
    {
        return UnixEpoch.AddSeconds(seconds);
    }
    /// <summary>
    /// yyyyMMddHHmmss
    /// </summary>
	public static DateTime DateTimeFromString(string source)
	{
		// Fields are read by position: four digits of year, then two each of month, day, hour,
		// minute and second; a short string, non-digits or an impossible date yields default
		// DateTime instead.
		try
		{
			int year = int.Parse(source.Substring(0,4));
			int mon = int.Parse(source.Substring(4,2));
			int day = int.Parse(source.Substring(6,2));
			int hou = int.Parse(source.Substring(8,2));
			int min = int.Parse(source.Substring(10,2));
			int sec = int.Parse(source.Substring(12,2));
			return new DateTime(year, mon, day, hou, min,sec);
		} 
		catch (Exception ex) {
			return new DateTime ();
		}
	}

	public static string DateTimeToStr(DateTime dateTime)
	{
        // Zero padding keeps the exact layout that DateTimeFromString reads back.
        return string.Format("{0:0000}{1:00}{2:00}{3:00}{4:00}{5:00}", dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second);
    }
}
