/*
 * Converts a DateTime to whole milliseconds elapsed since the Unix epoch.
 */
using System;

internal static class DateTimeExtension {
    public static double ToUnixTimestamp(this DateTime datetime) {
        var jan_1_1970 = new DateTime(1970, 1, 1, 0, 0, 0, 0);

        // The subtraction ignores DateTimeKind, so a local time yields a value offset by its zone,
        // and the result is floored to whole milliseconds.
        return Math.Floor((datetime - jan_1_1970)
                              .TotalMilliseconds);
    }
}
