/*
 * Writes the string into a memory stream with StreamWriter's default UTF-8 encoding, then rewinds
 * it so callers read from the start.
 */
using System.IO;

namespace Veldedor.Core.Helpers
{
    public static class StringToStream
    {
        public static Stream GenerateStreamFromString(string s)
        {
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            writer.Write(s);
            // The writer is flushed but not disposed, since disposing it would also close the
            // returned stream.
            writer.Flush();
            stream.Position = 0;
            return stream;
        }
    }
}
