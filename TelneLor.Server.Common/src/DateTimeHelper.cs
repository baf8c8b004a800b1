/*
 * Turns a TimeSpan into readable text that starts at its largest non-zero unit and lists every
 * smaller unit down to seconds.
 */
using System;

namespace TelneLor.Server.Common
{
    public static class DateTimeHelper
    {
        public static string GetFriendlyTimeSpan(TimeSpan timeSpan)
        {
            // Example: 90 seconds gives Days 0, Hours 0, Minutes 1, so the result is "1 minute(s),
            // 30 second(s)"; a span under one second falls through to the milliseconds line.
            if (timeSpan.Days > 0)
            {
                return string.Format("{0} day(s), {1} hour(s), {2} minute(s), {3} second(s)", timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
            }
            else if (timeSpan.Hours > 0)
            {
                return string.Format("{0} hour(s), {1} minute(s), {2} second(s)", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
            }
            else if (timeSpan.Minutes > 0)
            {
                return string.Format("{0} minute(s), {1} second(s)", timeSpan.Minutes, timeSpan.Seconds);
            }
            else if (timeSpan.Seconds > 0)
            {
                return string.Format("{0} second(s)", timeSpan.Seconds);
            }
            return string.Format("{0} millisecond(s)", timeSpan.Milliseconds);
        }
    }
}
