/// <summary>
/// Extension that reports whether an object array is null or has zero elements.
/// </summary>
internal static class ArrayExtensions {
    public static bool IsNullOrEmpty(this object[] array) {
        return array == null || array.Length == 0;
    }
}
