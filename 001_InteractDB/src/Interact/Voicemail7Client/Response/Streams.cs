using System.IO;

/// <summary>
/// A source of bytes, read in the Java manner that SliceBuffer uses.
/// </summary>
public abstract class InputStream
{
    public abstract int read(byte[] buffer, int offset, int length);
}

/// <summary>
/// A sink of bytes, written in the Java manner that SliceBuffer uses.
/// </summary>
public abstract class OutputStream
{
    public abstract void write(byte[] buffer, int offset, int length);
}

namespace Strings
{
    /// <summary>
    /// An OutputStream that collects what is written in memory.
    /// </summary>
    public class ByteArrayOutputStream : OutputStream
    {
        private readonly MemoryStream buffer;

        public ByteArrayOutputStream(int capacity)
        {
            this.buffer = new MemoryStream(capacity);
        }

        public override void write(byte[] data, int offset, int length)
        {
            this.buffer.Write(data, offset, length);
        }

        public byte[] toByteArray()
        {
            return this.buffer.ToArray();
        }
    }
}
