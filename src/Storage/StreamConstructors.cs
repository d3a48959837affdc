using System;
using System.IO;

namespace ixletor.MessageView.Storage
{
    internal abstract partial class IdentifiedStream
    {
        public IdentifiedStream(Stream inner, Guid id) : base(inner)
        {
            Id = id;
        }
    }

    internal partial class DiscardingStream
    {
        /// <summary>
        /// Counts from the given position; the inner stream is Stream.Null, so Flush and Close do
        /// nothing.
        /// </summary>
        public DiscardingStream(long position) : base(Stream.Null)
        {
            _position = position;
        }
    }

    internal partial class SeekableBackingStore
    {
        private partial class NonClosingStream
        {
            public NonClosingStream(Stream inner) : base(inner) {}
        }
    }
}
