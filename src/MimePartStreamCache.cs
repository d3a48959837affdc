using System.IO;
using System.Collections;

using ixletor.MessageView.MimeParts;

namespace ixletor.MessageView
{
	/// <summary>
	/// A class to manage a pooled set of streams for the MimeParts
	/// </summary>
	internal class MimePartStreamCache
	{
		/// <summary>
		/// Holds the entry last found by AddReference or Release; it is overwritten on every call.
		/// </summary>
		private CacheEntry _data;

		/// <summary>
		/// true is this stream manager has a stream for the supplied mimepart
		/// </summary>
		/// <param name="mp">the mime part to check</param>
		/// <returns>true or false</returns>
		public bool Contains(MimePart mp)
		{
			return HasStreamData(mp);
		}

		/// <summary>
		/// gets the stream for a supplied mimepart
		/// </summary>
		/// <param name="mp">the mime part to retrieve a steram for</param>
		/// <returns>a stream</returns>
		public Stream OpenStream(MimePart mp)
		{
			// Every call wraps the shared stream in a new CachedStream, which adds one reference;
			// each must be closed to give it back.
			if(HasStreamData(mp))
			{
				// get the stream from the list
				return new CachedStream(this, GetStreamData(mp).Stream);
			}
			
			return null;
		}

		/// <summary>
		/// Associates a mime part with a metered stream
		/// </summary>
		/// <param name="mp">the mime part to associate</param>
		/// <param name="str">the stream to meter and associate</param>
		public void Add(MimePart mp, Stream str)
		{
			// A null stream is never recorded, so Contains stays false for that part.
			if(str != null)
				data.Add(new CacheEntry(mp, str));
		}

		#region helpers
		private bool HasStreamData(MimePart mp)
		{
			// check for null
			return GetStreamData(mp) != null;
		}

		/// <summary>
		/// Gets the entry used to track the stream and increase/decrease usage
		/// </summary>
		/// <param name="mp">the mime part to look for</param>
		/// <returns>the entry or null</returns>
		private CacheEntry GetStreamData(MimePart mp)
		{
			// Parts are matched by reference, and the first matching entry wins if a part was
			// added twice.
			foreach(CacheEntry sd in data)
			{
				// check match
				if(sd.Part == mp)
					return sd;
			}
			return null;
		}

		/// <summary>
		/// Gets the entry used to wrap the stream data and increase/decrease usage
		/// </summary>
		/// <param name="str">the stream to look for</param>
		/// <returns>the entry or null</returns>
		private CacheEntry GetStreamData(Stream str)
		{
			foreach(CacheEntry sd in data)
			{
				// check match
				if(sd.Stream == str)
					return sd;
			}
			return null;
		}
		#endregion

		/// <summary>
		/// Called by the CachedStream objects we creat, increase the use count
		/// </summary>
		/// <param name="str">the stream to increase</param>
		public void AddReference(Stream str)
		{
			// get the data
			this._data = GetStreamData(str);
			if(this._data != null)
				this._data.RefCount++;
		}

		/// <summary>
		/// Called by the CachedStream objects we creat, decreases the use count
		/// </summary>
		/// <param name="str">the stream to refer to</param>
		public void Release(Stream str)
		{
			// get the data
			this._data = GetStreamData(str);
			if(this._data != null)
			{
				// shorter here
				CacheEntry _sd = this._data;

				// check count
				if((_sd.RefCount-=1) == 0)
				{
					data.Remove(_data);
					str.Close();	// close the underlying stream as 
									// a) we were asked to and
									// b) we now have ZERO usage of this stream left
				}
			}
		}

		#region private class that wraps a mimePart to stream association and count
		/// <summary>
		/// The class that holds the stream data
		/// </summary>
		private class CacheEntry
		{
			public MimePart Part;
			public Stream Stream;
			public int RefCount;

			public CacheEntry(MimePart mimepart, Stream stream)
			{
				this.Part = mimepart;
				this.Stream = stream;
			}
		}
		#endregion
		/// <summary>
		/// Linear list of entries; lookups scan it in order.
		/// </summary>
		private ArrayList data = new ArrayList();
	}

	/// <summary>
	/// Implements a tracked stream that reports back to the stream cache
	/// </summary>
	internal class CachedStream : DelegatingStream
	{
		private MimePartStreamCache cache;

		/// <summary>
		/// Creates a new instance of this class
		/// </summary>
		/// <param name="cache">the cache that owns the stream</param>
		/// <param name="inner">the underlying stream</param>
		public CachedStream(MimePartStreamCache cache, Stream inner)
		: base(inner)
		{
			// telling the cache about us
			this.cache = cache;
			cache.AddReference(inner);
		}

		/// <summary>
		/// Tell the cache that this object has closed
		/// </summary>
		override public void Close()
		{
			// Closing only drops this reference, once however often it is closed; the shared
			// stream stays open while other CachedStreams use it.
			if(cache != null) cache.Release(inner);
			cache = null;
		}
	}
}
