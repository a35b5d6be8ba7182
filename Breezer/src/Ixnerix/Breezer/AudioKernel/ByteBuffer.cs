using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Ixnerix.Breezer.AudioKernel
{
    /// <summary>
    /// Implements circular byte buffer.
    /// </summary>
    public class ByteBuffer
    {
        /// <summary>
        /// Backing storage; its length is the fixed capacity, and stored bytes run from startIndex
        /// up to endIndex, wrapping past the end.
        /// </summary>
        private readonly byte[] innerBuffer;

        private int startIndex;
        private int endIndex;
        private bool isFull;

        /// <summary>
        /// Determines how many elements currently stored in circular buffer.
        /// </summary>
        public int Count
        {
            get
            {
                // Equal indices mean either empty or full; the isFull flag tells the two apart.
                if (endIndex > startIndex)
                {
                    return endIndex - startIndex;
                }
                else if (endIndex < startIndex)
                {
                    // Wrapped case: with capacity 8, start 6 and end 2, Count is 8 - 6 + 2 = 4.
                    return innerBuffer.Length - startIndex + endIndex;
                }
                else
                {
                    return this.isFull ? innerBuffer.Length : 0;
                }
            }
        }

        /// <summary>
        /// Creates new instance of <see cref="ByteBuffer"/> class.
        /// </summary>
        /// <param name="capacity">Buffer capacity.</param>
        public ByteBuffer(int capacity)
        {
            this.innerBuffer = new byte[capacity];
        }

        /// <summary>
        /// Writes bytes to buffer.
        /// </summary>
        /// <param name="data">Data to be written.</param>
        public void Write(byte[] data)
        {
            // Rejects the whole write before any bytes are copied, so a failed write leaves the
            // contents unchanged.
            if (this.Count + data.Length > this.innerBuffer.Length)
            {
                throw new ApplicationException("Buffer overflow");
            }

            // Using >= sends a write that ends exactly at the array end through this branch, so
            // endIndex becomes 0 rather than the array length.
            if (this.endIndex + data.Length >= this.innerBuffer.Length)
            {
                int restLen = this.innerBuffer.Length - this.endIndex;

                // With capacity 8, end 6 and 4 bytes, 2 go to indices 6-7 and 2 to indices 0-1,
                // leaving endIndex at 2.
                int rolloverLen = data.Length - restLen;

                Array.Copy(data, 0, this.innerBuffer, this.endIndex, restLen);

                Array.Copy(data, restLen, this.innerBuffer, 0, rolloverLen);

                this.endIndex = rolloverLen;
            }
            else
            {
                Array.Copy(data, 0, this.innerBuffer, this.endIndex, data.Length);
                this.endIndex += data.Length;
            }

            if (data.Length > 0 && this.endIndex == this.startIndex)
            {
                this.isFull = true;
            }
        }

        /// <summary>
        /// Reads specific number of bytes from buffer.
        /// </summary>
        /// <param name="len">Number of bytes to be read from buffer.</param>
        /// <param name="keepData">Indicates if bytes should be kept in buffer after reading.</param>
        /// <returns>Data from buffer.</returns>
        public byte[] Read(int len, bool keepData = false)
        {
            if (len > this.Count)
            {
                throw new ApplicationException("Not enough data in buffer");
            }

            var data = new byte[len];
            if (!keepData && len > 0)
            {
                this.isFull = false;
            }

            // Like Write, a read ending exactly at the array end takes this branch and moves
            // startIndex back to 0.
            if (this.startIndex + len >= this.innerBuffer.Length)
            {
                // With capacity 8, start 6 and len 4, this is 2: two bytes come from indices 6-7,
                // then two from indices 0-1.
                var rolloverIndex = len - (this.innerBuffer.Length - this.startIndex);

                Array.Copy(this.innerBuffer, this.startIndex, data, 0, len - rolloverIndex);

                Array.Copy(this.innerBuffer, 0, data, len - rolloverIndex, rolloverIndex);

                // With keepData set, the call only peeks and the same bytes can be read again.
                if (!keepData)
                {
                    this.startIndex = rolloverIndex;
                }

                return data;
            }
            else
            {
                Array.Copy(this.innerBuffer, this.startIndex, data, 0, len);

                if (!keepData)
                {
                    this.startIndex += len;
                }

                return data;
            }
        }

        /// <summary>
        /// Gets element of underlying buffer.
        /// </summary>
        /// <param name="index">Index of element.</param>
        /// <returns>Element of underlying buffer located on specific position.</returns>
        public byte this[int index]
        {
            get
            {
                if (index >= this.Count)
                {
                    throw new ArgumentOutOfRangeException();
                }

                // Index is relative to the oldest stored byte; the modulo wraps it past the array
                // end.
                return this.innerBuffer[(this.startIndex + index) % this.innerBuffer.Length];
            }
        }

        /// <summary>
        /// Enumeration of bytes in buffer.
        /// </summary>
        public IEnumerable Bytes
        {
            get
            {
                // Count is re-evaluated on every step, so writes or reads during enumeration
                // change which bytes are yielded.
                for (int i = 0; i < this.Count; i++)
                {
                    yield return this.innerBuffer[(this.startIndex + i) % this.innerBuffer.Length];
                }
            }
        }

        public void Clear()
        {
            this.startIndex = this.endIndex = 0;
            this.isFull = false;
        }
    }
}
