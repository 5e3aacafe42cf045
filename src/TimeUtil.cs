/*
 * Time helpers: milliseconds since the Unix epoch taken from UTC now, the local zone's UTC offset
 * in hours, and a seconds-to-milliseconds conversion.
 */
using System;
using UnityEngine;

public class TimeUtil
{
	private static readonly DateTime Jan1St1970 = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	public static long Millis { 
		get { return (long)(DateTime.UtcNow - TimeUtil.Jan1St1970).TotalMilliseconds; }
	}
	public static int TimeZoneOffset {
		get {
			// .Hours drops the minutes, so a +5:30 offset returns 5.
			return TimeZone.CurrentTimeZone.GetUtcOffset (DateTime.Now).Hours;
		}
	}

	public static long Miliis (double seconds)
	{
		// The cast truncates toward zero, so 1.2345 seconds gives 1234.
		return (long)(seconds * 1000);
	}
}
