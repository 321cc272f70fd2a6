/*
 * Shortens a string to at most count characters on a word boundary and appends a suffix.
 */
using System;
using System.Text.RegularExpressions;

internal static class StringExtensions {
    public static string Truncate(this string @this, int count, string end_string = "...") {
        if (@this.Length <= count)
            return @this;

        var words = Regex.Split(@this.Substring(0, count), @"\W+");
        var num = words.Length;

        // The last piece may be a cut word, so it is dropped; "hello world" at 8 gives "hello...".
        if (num > 1)
            num--;

        return string.Join(" ", words, 0, num) + end_string;
    }
}
