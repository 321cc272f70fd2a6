/*
 * Extension that reports whether a non-generic collection is null or has a Count of zero.
 */
using System.Collections;

internal static class CollectionExtensions {
    public static bool IsNullOrEmpty(this ICollection collection) {
        return collection == null || collection.Count == 0;
    }
}
