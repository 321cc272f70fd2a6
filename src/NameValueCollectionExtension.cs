/*
 * Walks a NameValueCollection by index, either as a lazy sequence of key/value pairs or by
 * invoking a callback per entry. The count is read once at the start, and each value is fetched
 * through the key indexer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

internal static class NameValueCollectionExtension {
    /// <summary>
    /// The pairs are boxed KeyValuePair&lt;string, string&gt; items behind a non-generic
    /// IEnumerable, and nothing is read until the sequence is enumerated.
    /// </summary>
    public static IEnumerable Pairs(this NameValueCollection collection) {
        int count = collection.Count;

        for (int i = 0; i < count; i++) {
            string key   = collection.GetKey(i);
            // The indexer returns all values stored under the key joined by commas, so each key
            // appears once.
            string value = collection[key];

            yield return new KeyValuePair<string, string>(key, value);
        }
    }

    public static void ForEach(this NameValueCollection collection, Action<string, string> action) {
        int count = collection.Count;

        for (int i = 0; i < count; i++) {
            string key   = collection.GetKey(i);
            string value = collection[key];

            action.Invoke(key, value);
        }
    }
}
