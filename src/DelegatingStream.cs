/*
 * Forms an abstract Stream that forwards reads, writes, flushing, length, position and closing to
 * a wrapped stream, so subclasses change only what they override. Subclasses may replace the
 * protected inner stream at any time, and every forwarded call then goes to the new one.
 */
using System.IO;

namespace ixletor.MessageView
{
    internal abstract class DelegatingStream : Stream
    {
        protected Stream inner;

        public DelegatingStream(Stream inner)
        {
            this.inner = inner;
        }

        public override void Close()
        {
            inner.Close();
        }

        public override bool CanRead { get { return inner.CanRead; } }

        public override bool CanSeek { get { return inner.CanSeek; } }

        public override bool CanWrite { get { return inner.CanWrite; } }

        public override void Flush()
        {
            inner.Flush();
        }

        public override long Length { get { return inner.Length; } }

        public override long Position
        {
            get
            {
                return inner.Position;
            }
            set
            {
                inner.Position = value;
            }
        }

        public override int Read(byte[] buffer, int index, int count)
        {
            return inner.Read(buffer, index, count);
        }

        /// <summary>
        /// Seek works through the Position property instead of inner.Seek, so a subclass that
        /// overrides Position also controls seeking; e.g. Length 100 and Seek(-10, End) sets
        /// Position to 90. An unknown origin leaves the position as it was.
        /// </summary>
        public override long Seek(long offset, SeekOrigin origin)
        {
            switch(origin)
            {
                case SeekOrigin.Begin:
                    Position = offset;
                    break;

                case SeekOrigin.Current:
                    Position += offset;
                    break;

                case SeekOrigin.End:
                    Position = Length + offset;
                    break;
            }

            return Position;
        }

        public override void SetLength(long value)
        {
            inner.SetLength(value);
        }

        public override void Write(byte[] buffer, int index, int count)
        {
            inner.Write(buffer, index, count);
        }
    }
}
