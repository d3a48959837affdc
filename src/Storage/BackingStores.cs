/*
 * Provides IBackingStore implementations that give each MimePart a stream to write its content
 * into (Create) and later hand it back for reading (Open), matched by the part's UniqueID. The
 * memory, temp-file and hybrid stores keep one IdentifiedStream per part in a cache; Open finds
 * it, calls Reopen to make it readable and returns that same object. The hybrid stream starts in
 * memory and moves to a temp file once a write would pass the memory capacity.
 * SeekableBackingStore instead discards writes and reads back from a seekable source, and
 * SafeBackingStore wraps any store so failures come back as null.
 */
using System;
using System.Collections;
using System.IO;
using Microsoft.Win32;

namespace ixletor.MessageView.Storage
{
    [Serializable]
    internal abstract partial class IdentifiedStream : DelegatingStream
    {
        /// <summary>
        /// Matched against MimePart.UniqueID when a store's Open looks for the part's stream.
        /// </summary>
        public Guid Id;
        /// <summary>
        /// Set by MemoryBackedStream.Close after the bytes are copied out, so a later Close does
        /// not copy again.
        /// </summary>
        public bool isDetached;

        /// <summary>
        /// Called by the stores' Open to end writing and leave the stream readable from its start.
        /// </summary>
        public abstract void Reopen();

        public override void Close()
        {
            base.Close();
        }
    }

    [Serializable]
    internal class HybridStream : IdentifiedStream, IDisposable
    {
        private bool _isDisposed = false;
        /// <summary>
        /// Starts in a MemoryBackedStream whose capacity is size bytes, which is 8192 through
        /// HybridBackingStore's default constructor.
        /// </summary>
        public HybridStream(Guid guid, int size) : base(new MemoryBackedStream(guid, size), guid) { }

        public override void Write(byte[] buffer, int index, int count)
        {
            // A write that the current stream cannot take is dropped without an error.
            if(!CanWrite)
                return;

            if(inner is MemoryBackedStream)
            {
                // Moves to disk when the write would end past the memory capacity: with capacity
                // 8192, Position 8000 and count 500, 8500 > 8192, so the first 8000 bytes are
                // copied to a new temp file, which then takes this write and all later ones.
                if((inner.Position + count) > ((MemoryBackedStream)inner).GetCapacity())
                {
                    Stream _temp = new TempFileStream(Id);
                    _temp.Write(((MemoryBackedStream)inner).GetBuffer(), 0, (int)inner.Position);

                    inner = _temp;
                }
            }

            base.Write(buffer, index, count);
        }

        /// <summary>
        /// Closes only the current inner stream and keeps the reference, so Reopen can still reach
        /// the memory snapshot or the temp file name.
        /// </summary>
        public override void Close()
        {
            inner.Close(); 
        }

        public override void Reopen()
        {
            ((IdentifiedStream)inner).Reopen();
        }

        ~HybridStream()
        {
            ReleaseStore();
        }

        /// <summary>
        /// Because the class lists IDisposable again, this public method is what
        /// IDisposable.Dispose calls, which is how HybridBackingStore's dispose loop reaches it.
        /// </summary>
        public new void Dispose()
        {
            ReleaseStore();
            GC.SuppressFinalize(this);
        }

        private void ReleaseStore()
        {
            // Disposes the inner store once: a temp file is deleted, or a memory snapshot is
            // dropped.
            if(_isDisposed == false)
            {
                ((IDisposable)inner).Dispose();
            }

            _isDisposed = true;
        }
    }

    [Serializable]
    internal class MemoryBackedStream : IdentifiedStream, IDisposable
    {
        private bool _isDisposed = false;
        private byte[] _snapshot;

        /// <summary>
        /// Parts stored by MemoryBackingStore start with 2048 bytes of capacity, and the
        /// MemoryStream grows past that.
        /// </summary>
        public MemoryBackedStream(Guid guid) : this(guid, 2048) {}

        public MemoryBackedStream(Guid guid, int size) : base(new MemoryStream(size), guid) {}

        /// <summary>
        /// On the first Close the written bytes are copied into _snapshot and the memory stream is
        /// released; while detached, further calls return at once.
        /// </summary>
        public override void Close()
        {
            if(isDetached) 
                return;

            _snapshot = new byte[inner.Length];
            // GetBuffer returns the whole array, which can be longer than the data, so only Length
            // bytes are copied.
            Buffer.BlockCopy(((MemoryStream)inner).GetBuffer(), 0, _snapshot, 0, _snapshot.Length);

            inner.Close();
            inner = null;

            isDetached = true;
        }

        /// <summary>
        /// Gives HybridStream the raw array to copy into the temp file; it can hold unused bytes
        /// past Position.
        /// </summary>
        public byte[] GetBuffer()
        {
            return(((MemoryStream)(inner)).GetBuffer());
        }

        public override void Reopen()
        {
            Close();

            // The snapshot is served through a read-only MemoryStream; the last argument keeps
            // GetBuffer allowed, so a later Reopen can snapshot it again.
            inner = new MemoryStream(_snapshot, 0, _snapshot.Length, false, true);
            isDetached = false;
        }

		public override long Length
		{
			get
			{ 
				// Once detached, the length comes from the snapshot, so it stays known after
				// Close.
				if(inner != null)
					return(inner.Length);
				else
					return(_snapshot.Length);
			}
		}

        /// <summary>
        /// HybridStream compares Position plus the write size with this value to decide when to
        /// move to a temp file.
        /// </summary>
        public int GetCapacity()
        {
            return((((MemoryStream)inner)).Capacity);
        }

        ~MemoryBackedStream()
        {
            Dispose(false);
        }

        public new void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// An explicit Dispose drops the snapshot; from the finalizer only the flag is set.
        /// </summary>
        private new void Dispose(bool disposing)
        {
            if(_isDisposed == false)
            {
                if(disposing == true)
                {
                    _snapshot = null;
                }
            }

            _isDisposed = true;
        }
    }

    [Serializable]
    internal partial class DiscardingStream : DelegatingStream
    {
        //PROPERTIES overridden
        private long _position;
        /// <summary>
        /// Position is kept here and not forwarded, so reading and writing only move this counter.
        /// </summary>
        public override long Position
        {
            get
            {
                return(_position);
            }
            set
            {
                _position = value;
            }
        }

        //METHODS overridden
        public override long Seek(long offset, SeekOrigin origin)
        {
            // Begin and Current move the counter; End throws NotSupportedException.
            switch(origin)
            {
                case SeekOrigin.Begin:
                    Position = offset;
                    break; 
                
                case SeekOrigin.Current:
                    Position += offset;
                    break;

                default:
                    throw (new NotSupportedException());
            }

            return(Position);
        }

        /// <summary>
        /// Reports count bytes read and advances the counter without filling buffer, so callers can
        /// skip over data.
        /// </summary>
        public override int Read(byte[] buffer, int index, int count)
        {
            Position += count;
            return (count);
        }

        /// <summary>
        /// Discards the data and only advances the counter, e.g. writing 300 bytes at Position 1000
        /// leaves Position 1300.
        /// </summary>
        public override void Write(byte[] buffer, int index, int count)
        {
            Position += count;
        }

        //PROPERTIES @base
        public override bool CanRead { get { return(true); } }
        public override bool CanSeek { get { return(true); } }
        public override bool CanWrite { get { return(true); } }
    }

    [Serializable]
    internal class TempFileStream : IdentifiedStream, IDisposable
    {
        private bool _isDisposed = false;
        private string _fileName;

        /// <summary>
        /// Path.GetTempFileName creates a new empty file, which is opened for writing.
        /// </summary>
        public TempFileStream(Guid guid) : base(File.OpenWrite(Path.GetTempFileName()), guid)
        {
        }

        /// <summary>
        /// Records the file name before closing so Reopen and ReleaseStore can still find the file;
        /// a second Close finds inner null and does nothing.
        /// </summary>
        public override void Close()
        { 
            if(inner != null)
            {
                _fileName = ((FileStream)inner).Name;
                inner.Close();
            }

            inner = null;
        }

        public override void Reopen()
        {
            // Closing first ends any writing; the file is then opened read-only from its start.
            Close(); //reopen "reopens" the stream by making it readable via file

            if(_fileName != null)
                inner = File.OpenRead(_fileName);
        }

        ~TempFileStream()
        {
            ReleaseStore();
        }

        public new void Dispose()
        {
            ReleaseStore();
            GC.SuppressFinalize(this);
        }

        private void ReleaseStore()
        {
            // A stream still open is closed first, which also gives the file name to delete.
            Close();
            // Deletes the file at most once, and not at all if no file name was recorded.
            if(_isDisposed == false && _fileName != null)
            {
                File.Delete(_fileName);
            }

            _isDisposed = true;
        }
    }

    /// <summary>
    /// Wraps another store so that a null store, an exception, or a stream that cannot write
    /// (Create) or cannot read (Open) all come back as null.
    /// </summary>
    internal class SafeBackingStore : IBackingStore
    {
        private IBackingStore _realStore;
        /// <summary>
        /// Holds the last stream returned by the wrapped store.
        /// </summary>
        private Stream _backingStore;

        public SafeBackingStore(IBackingStore realStore)
        {
            _realStore = realStore;
        }

        public Stream Create(MimeParts.MimePart mimePart)
        {
            if(_realStore != null)
            {
                try
                {
                    _backingStore = _realStore.Create(mimePart);

                    if((_backingStore != null) && (_backingStore.CanWrite))
                        return(_backingStore);

                    return(null);
                }
                catch
                {
                    return(null);
                }
            }
            else
                return(null);
        }

        public Stream Open(MimeParts.MimePart mimePart)
        {
            if(_realStore != null)
            {
                try
                {
                    _backingStore = _realStore.Open(mimePart);

                    if((_backingStore != null) && (_backingStore.CanRead))
                        return(_backingStore);

                    return(null);
                }
                catch
                {
                    return(null);
                }
            }
            else
                return(null);
        }
    }

    [Serializable]
    [System.Runtime.InteropServices.GuidAttribute("8E0DD2C0-6D91-4a8f-BE14-857005B360C0")]
    public sealed class HybridBackingStore : IBackingStore, IDisposable
    {
        private bool _isDisposed = false;
        /// <summary>
        /// Per-part memory capacity in bytes before a HybridStream moves to a temp file.
        /// </summary>
        private int _size;

        /// <summary>
        /// Created on the first Create; holds every stream handed out, in creation order.
        /// </summary>
        private ArrayList _cache; 
        private HybridStream _current;

        public HybridBackingStore() : this(8192)
        {
        }

        public HybridBackingStore(int size)
        {
            _size = size;
        }

        //IBackingStore hooks
        public Stream Create(MimeParts.MimePart mimePart)
        {
            try
            {
                if(_cache == null)
                    _cache = new ArrayList();

                // Each call adds a new stream, even for a UniqueID already present, and Open
                // returns the first match.
                _cache.Add(_current = new HybridStream(mimePart.UniqueID, _size));
                return(_current);
            }
            catch
            {
                return(null);
            }
        }

        public Stream Open(MimeParts.MimePart mimePart)
        {
            try
            {
                if(_cache != null)
                {
                    // Searches the cache linearly and returns, after Reopen, the same stream
                    // object that was written; no match or any exception gives null.
                    foreach(IdentifiedStream _outStream in _cache)
                    {
                        if(_outStream.Id == mimePart.UniqueID)
                        {
                            _outStream.Reopen();
                            return(_outStream);
                        }
                    }
                }
            }
            catch{}

            return(null);
        }

        //IDisposable pattern
        ~HybridBackingStore()
        {
            // Dispose(false) releases nothing here; each HybridStream's own finalizer releases its
            // store.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if(_isDisposed == false)
            {
                if(disposing == true)
                {
                    if(_cache != null)
                    {
                        foreach(IDisposable _disposable in _cache)
                        {
                            // Disposing each stream deletes any temp files created when memory ran
                            // out.
                            _disposable.Dispose();
                        }

                        _isDisposed = true;
                    }
                }
            }
        }
    }

    [Serializable]
    [System.Runtime.InteropServices.GuidAttribute("55A06233-E389-48f0-84AF-4F5936660FD5")]
    public sealed class MemoryBackingStore : IBackingStore, IDisposable
    {
        private bool _isDisposed = false;
        private ArrayList _cache;
        private MemoryBackedStream _current;

        public MemoryBackingStore()
        {
        }

        public Stream Create(MimeParts.MimePart mimePart)
        {
            try
            {
                if(_cache == null)
                    _cache = new ArrayList();

                _cache.Add(_current = new MemoryBackedStream(mimePart.UniqueID));
                return(_current);
            }
            catch
            {
                return(null);
            }
        }

        public Stream Open(MimeParts.MimePart mimePart)
        {
            try
            {
                if(_cache != null)
                {
                    foreach(IdentifiedStream _outStream in _cache)
                    {
                        if(_outStream.Id == mimePart.UniqueID)
                        {
                            _outStream.Reopen();
                            return(_outStream);
                        }
                    }
                }
            }
            catch{}

            return(null);
        }

        ~MemoryBackingStore()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if(_isDisposed == false)
            {
                if(disposing == true)
                {
                    if(_cache != null)
                    {
                        // Drops each stream's memory snapshot.
                        foreach(MemoryBackedStream _disposable in _cache)
                        {
                            _disposable.Dispose();
                        }

                        _isDisposed = true;
                    }
                }
            }
        }
    }

    [Serializable]
    internal partial class SeekableBackingStore : IBackingStore
    {
        private NonClosingStream _backingStore;

        public SeekableBackingStore(Stream source)
        {
            // The source must support seeking, or construction throws ArgumentException.
            if(source.CanSeek == false)
                throw (new ArgumentException("The input stream does not support seeking", "stream"));

            _backingStore = new NonClosingStream(source);
        }

        public Stream Create(MimeParts.MimePart mimePart)
        {
            // Each part gets a new DiscardingStream given the source's current position, so writes
            // cost nothing and only the position is tracked.
            return(new DiscardingStream(_backingStore.Position));
        }

        public Stream Open(MimeParts.MimePart mimePart)
        {
            // Every part gets the same wrapped source stream.
            return(_backingStore);
        }

        [Serializable]
        private partial class NonClosingStream : DelegatingStream
        {
            /// <summary>
            /// Does nothing, so closing the stream after reading one part leaves the shared source
            /// open for the next.
            /// </summary>
            public override void Close()
            {
            }
        }
    }

    [Serializable]
    [System.Runtime.InteropServices.GuidAttribute("E3E747E8-A52D-429a-92DF-3CD68D65B33E")]
    public sealed class TempFileBackingStore : IBackingStore, IDisposable
    {
        private bool _isDisposed = false;
        private ArrayList _cache;
        private TempFileStream _current;

        public TempFileBackingStore()
        {
        }

        public Stream Create(MimeParts.MimePart mimePart)
        {
            try
            {
                if(_cache == null)
                    _cache = new ArrayList();

                // Each part gets its own temp file, deleted when this store is disposed.
                _cache.Add(_current = new TempFileStream(mimePart.UniqueID));
                return(_current);
            }
            catch
            {
                return(null);
            }
        }

        public Stream Open(MimeParts.MimePart mimePart)
        {
            try
            {
                if(_cache != null)
                {
                    foreach(IdentifiedStream _outStream in _cache)
                    {
                        if(_outStream.Id == mimePart.UniqueID)
                        {
                            _outStream.Reopen();
                            return(_outStream);
                        }
                    }
                }
            }
            catch{}

            return(null);
        }

        ~TempFileBackingStore()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if(_isDisposed == false)
            {
                if(disposing == true)
                {
                    if(_cache != null)
                    {
                        foreach(TempFileStream _disposable in _cache)
                        {
                            _disposable.Dispose();
                        }

                        _isDisposed = true;
                    }
                }
            }
        }
    }
}
