using System.IO;

internal static class StreamHelper
{
    /// <summary>
    /// Copies a stream into a new MemoryStream, returned at position 0
    /// </summary>
    public static MemoryStream ToMemoryStream(Stream stream)
    {
        var data = new MemoryStream();
        // Copies from the source's current position; the source is neither rewound nor disposed.
        stream.CopyTo(data);
        // Rewound so readers start at the first byte.
        data.Position = 0;
        return data;
    }
}
