/*
 * Copies bytes from one stream to another through a 64 KiB buffer, either until the source ends or
 * up to a byte limit, then flushes the destination.
 */
using System;
using System.IO;

internal static class StreamExtension {
    public static void Copy(this Stream source, Stream destination, long size = -1) {
        if (destination == null) {
            throw new ArgumentNullException("destination");
        }

        int read = 0;
        var buffer = new byte[0x10000];

        // A negative size means copy everything until Read returns zero.
        if (size < 0) {
            while ((read = source.Read(buffer, 0, buffer.Length)) > 0) {
                destination.Write(buffer, 0, read);
            }
        } else {
            long total = 0;

            while (total < size) {
                // The read is capped by the bytes remaining, so size 100000 reads 65536 then
                // 34464; the cast is safe because the value never exceeds the buffer length.
                read = source.Read(buffer, 0, (int)Math.Min(buffer.Length, size - total));
                // A source that ends early stops the copy short of size without error.
                if (read <= 0)
                    break;
                destination.Write(buffer, 0, read);
                total += read;
            }
        }

        destination.Flush();
    }
}
