namespace Fensatix.Interact.Server
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Simple buffer of a bunch of smaller byte buffers.
    /// </summary>
    public class SliceBuffer
    {
        /// <summary>
        /// The raw audio buffer slices.
        /// </summary>
        private List<byte[]> audioBuffers;

        /// <summary>
        /// The total number of bytes in this array.
        /// </summary>
        private int sizeInBytes;

        /// <summary>
        /// The size of each slice, 128 KB.
        /// </summary>
        private const int SLICE_SIZE = 131072;

        public SliceBuffer()
        {
            this.audioBuffers = new List<byte[]>();
            this.sizeInBytes = 0;
        }

        /// <summary>
        /// Appends the given bytes into slices appended to this instance.
        /// </summary>
        /// <param name="data">byte array to copy</param>
        /// <returns>this instance</returns>
        public SliceBuffer appendByCopy( byte[] data )
        {
            // Data is split into slices of at most 131072 bytes: 300000 bytes become 131072,
            // 131072 and 37856. Empty data adds nothing.
            int index = 0;
            while (index < data.Length)
            {
                int copyLength = Math.Min(data.Length - index, SLICE_SIZE);
                byte[] toCopy = new byte[copyLength];
                Array.Copy(data, index, toCopy, 0, copyLength);
                this.append(toCopy);
                index += copyLength;
            }

            return this;
        }

        /// <summary>
        /// Appends a slice onto the end of this instance.
        /// </summary>
        /// <param name="newSlice">array to append</param>
        /// <returns>this instance</returns>
        public SliceBuffer append( byte[] newSlice )
        {
            // The array is stored by reference, so the caller must not change it afterwards. The
            // total is kept in an int.
            this.audioBuffers.Add(newSlice);
            this.sizeInBytes += newSlice.Length;
            return this;
        }

        /// <summary>
        /// Gets the total number of bytes in this instance.
        /// </summary>
        /// <returns>byte size of all slices</returns>
        public int size()
        {
            return this.sizeInBytes;
        }

        /// <summary>
        /// Gets the range of data from the buffer from the given start point for the given length.
        /// </summary>
        /// <param name="offset">start position of the range, >= 0</param>
        /// <param name="length">length of the range, offset + length &lt;= size()</param>
        /// <returns>copy of the range to the buffer</returns>
        public byte[] getRange(int offset, int length)
        {
            var outputStream = new Strings.ByteArrayOutputStream(length);
            this.writeToStream(offset, length, outputStream);
            return outputStream.toByteArray();
        }

        /// <summary>
        /// Copies the given input stream to the back of the buffer based on the given size.
        /// </summary>
        /// <param name="stream">stream whose read() method will shift length bytes to the back of the buffer</param>
        /// <param name="length">number of bytes to read from the stream</param>
        /// <returns>this instance</returns>
        public SliceBuffer appendFromStream(global::InputStream stream, int length)
        {
            // Stops early when read returns zero or less, so fewer than length bytes may be
            // appended.
            int remaining = length;
            while (remaining > 0)
            {
                int amount = Math.Min(remaining, SLICE_SIZE);
                byte[] audioToAdd = new byte[amount];
                amount = stream.read(audioToAdd, 0, amount);
                if (amount <= 0)
                {
                    break;
                }

                // Trims a short read so the stored slice holds only the bytes actually read.
                Array.Resize(ref audioToAdd, amount);
                this.append(audioToAdd);
                remaining -= amount;
            }

            return this;
        }

        /// <summary> Copies the entire contents of this buffer to the given stream.
        /// </summary>
        /// <param name="stream">the stream to write to</param>
        public void writeAllToStream(OutputStream stream)
        {
            this.writeToStream(0, this.size(), stream);
        }

        /// <summary> Shifts the requested range to the given stream.
        /// </summary>
        /// <param name="offset">a non-negative offset</param>
        /// <param name="length">number of bytes to shift, always positive, </param>
        /// <param name="stream">the stream to write to</param>
        public void writeToStream(int offset, int length, OutputStream stream)
        {
            int size = this.size();
            if (offset < 0)
            {
                throw new Exception("Offset must be positive.");
            }

            // A zero length is rejected as well, so callers must not ask for an empty range.
            if (length < 1)
            {
                throw new Exception("Length must positive.");
            }

            if (offset + length > size)
            {
                throw new Exception("Offset and length exceed buffer size.");
            }

            //
            // Grab the first slice
            //
            int slice = 0;
            int mul = 0;
            // Skips the slices that end at or before the offset, empty ones included. Because
            // offset < size, the index stays in range.
            while (mul + this.audioBuffers[slice].Length <= offset)
            {
                mul += this.audioBuffers[slice].Length;
                slice++;
            }

            if (mul > offset)
            {
                throw new Exception("Logic Difficulty ...");
            }

            //
            // now - mul = offset
            //
            int amountRemaining = length;
            // The position inside the first slice. With 131072-byte slices, offset 200000 gives
            // slice 1 and start 68928.
            int start = offset - mul;
            do
            {
                var currentSlice = this.audioBuffers[slice];
                int amountToCopy = (currentSlice.Length - start);
                amountToCopy = Math.Min(amountToCopy, amountRemaining);
                stream.write(currentSlice, start, amountToCopy);

                // Every slice after the first is read from its beginning.
                start = 0;
                slice++;
                amountRemaining -= amountToCopy;
            }
            while (amountRemaining > 0);
        }

        /// <summary>
        /// Appends all of the slices of the given buffer to this instance.
        /// </summary>
        /// <param name="buffer">buffer to append</param>
        /// <returns>this instance</returns>
        public SliceBuffer append(SliceBuffer buffer)
        {
            // The other buffer's arrays are shared, not copied.
            foreach (byte[] slice in buffer.audioBuffers)
            {
                this.append(slice);
            }

            return this;
        }

        /// <summary>
        /// Gets a copy of the list of slices this instance maintains.
        /// </summary>
        /// <returns>audio raw</returns>
        public List<byte[]> getSlices()
        {
            // A new list that holds the same arrays, so changing a slice's bytes also changes this
            // buffer.
            List<byte[]> audio = new List<byte[]>(audioBuffers.Count);
            foreach (byte[] buffer in audioBuffers)
            {
                audio.Add(buffer);
            }

            return audio;
        }
    }
}
