using System.IO;

internal static class ae
{
    /// <summary>
    /// Copies a stream into a new MemoryStream, returned at position 0
    /// </summary>
    public static MemoryStream hc(Stream stream)
    {
        var data = new MemoryStream();
        stream.CopyTo(data);
        data.Position = 0;
        return data;
    }
}
