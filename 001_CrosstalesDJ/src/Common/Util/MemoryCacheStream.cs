using System;
using System.IO;

namespace Crosstales.Common.Util
{
   /// <summary>
   /// Memory stream with its own write end: writes are always appended at the end, while reads and
   /// seeks move the read position. It holds at most 'maxSize' bytes; beyond that the oldest bytes
   /// are dropped. Writer and reader may be on different threads.
   /// </summary>
   public class MemoryCacheStream : Stream
   {
      #region Variables

      private readonly object gate = new object();
      private readonly int maxSize;
      private byte[] buffer;
      private int length;
      private int position;

      #endregion


      #region Constructor

      /// <summary>Constructor.</summary>
      /// <param name="size">Initial size of the cache in bytes</param>
      /// <param name="maxSize">Maximal size of the cache in bytes</param>
      public MemoryCacheStream(int size, int maxSize)
      {
         this.maxSize = maxSize;
         buffer = new byte[Math.Min(Math.Max(size, 0), maxSize)];
      }

      #endregion


      #region Stream members

      public override bool CanRead => true;

      public override bool CanSeek => true;

      public override bool CanWrite => true;

      public override long Length
      {
         get
         {
            lock (gate)
               return length;
         }
      }

      public override long Position
      {
         get
         {
            lock (gate)
               return position;
         }
         set
         {
            lock (gate)
               position = (int)Math.Max(0, Math.Min(value, length));
         }
      }

      public override void Flush()
      {
         //nothing to do
      }

      public override long Seek(long offset, SeekOrigin origin)
      {
         lock (gate)
         {
            Position = origin == SeekOrigin.Begin ? offset : origin == SeekOrigin.Current ? position + offset : length + offset;
            return position;
         }
      }

      public override void SetLength(long value)
      {
         lock (gate)
         {
            length = (int)Math.Max(0, Math.Min(value, length));
            position = Math.Min(position, length);
         }
      }

      public override int Read(byte[] buffer, int offset, int count)
      {
         lock (gate)
         {
            int read = Math.Max(0, Math.Min(count, length - position));
            Array.Copy(this.buffer, position, buffer, offset, read);
            position += read;
            return read;
         }
      }

      public override void Write(byte[] buffer, int offset, int count)
      {
         lock (gate)
         {
            if (count > maxSize)
            {
               offset += count - maxSize;
               count = maxSize;
            }

            int drop = length + count - maxSize;
            if (drop > 0)
            {
               Array.Copy(this.buffer, drop, this.buffer, 0, length - drop);
               length -= drop;
               position = Math.Max(0, position - drop);
            }

            if (length + count > this.buffer.Length)
               Array.Resize(ref this.buffer, Math.Min(maxSize, Math.Max(length + count, this.buffer.Length * 2)));

            Array.Copy(buffer, offset, this.buffer, length, count);
            length += count;
         }
      }

      #endregion
   }
}
