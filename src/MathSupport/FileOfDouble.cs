using System;
using System.IO;
using System.Runtime.InteropServices;

namespace MathSupport
{
    /// <summary>
    /// A file of doubles read and written one value at a time at a current position, through one
    /// buffered block; the length is kept here so that no get asks the system for it.
    /// </summary>
    public class FileOfDouble : IDisposable
    {
        const int BLOCK = 8192;

        protected FileStream file;
        protected double[] buffer = new double[BLOCK];
        protected long block = -1;
        protected bool dirty;
        protected long length;
        protected long position;

        /// <summary>
        /// create true makes the file new and empty, false opens the existing file.
        /// </summary>
        public FileOfDouble(string name, bool create)
        {
            file = new FileStream(name, create ? FileMode.Create : FileMode.Open,
                FileAccess.ReadWrite, FileShare.None, 1);
            length = file.Length / sizeof(double);
        }

        /// <summary>
        /// Number of values of the buffered block that lie inside the file.
        /// </summary>
        protected int blockLength()
        {
            return (int)Math.Min(BLOCK, length - block * BLOCK);
        }

        protected void flush()
        {
            if (dirty) {
                file.Position = block * BLOCK * sizeof(double);
                file.Write(MemoryMarshal.AsBytes(buffer.AsSpan(0, blockLength())));
                dirty = false;
            }
        }

        protected void load(long b)
        {
            flush();
            block = b;
            file.Position = block * BLOCK * sizeof(double);
            file.ReadExactly(MemoryMarshal.AsBytes(buffer.AsSpan(0, blockLength())));
        }

        public void put(double x)
        {
            if (position / BLOCK != block) {
                load(position / BLOCK);
            }
            buffer[position % BLOCK] = x;
            dirty = true;
            if (++position > length) {
                length = position;
            }
        }

        /// <summary>
        /// The value at the current position, or -1.0 at the end of the file.
        /// </summary>
        public double get()
        {
            if (position >= length) {
                return -1.0;
            }
            if (position / BLOCK != block) {
                load(position / BLOCK);
            }
            return buffer[position++ % BLOCK];
        }

        public void seek(long index)
        {
            position = index;
        }

        public void rewrite()
        {
            dirty = false;
            block = -1;
            file.SetLength(0);
            length = position = 0;
        }

        public void Dispose()
        {
            flush();
            file.Dispose();
        }
    }
}
