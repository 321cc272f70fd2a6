/*
 * Extension that treats Guid.Empty as the empty case; a Guid struct cannot be null.
 */
using System;

internal static class GuidExtensions {
    public static bool IsNullOrEmpty(this Guid guid) {
        return Guid.Empty == guid;
    }
}
