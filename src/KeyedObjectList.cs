/*
 * Keeps small lists of values under string keys and finds them by a linear search. The abstract
 * base wraps each value in a CacheEntry inside an ArrayList. Add makes a new GUID key for the
 * value, while AddWithKey uses the key the caller gives. ExceptionCache keys each exception by its
 * reference string. DisposableCache disposes a value as it is removed and starts with one blank
 * image stream. MessageCache stores messages unwrapped and finds one by any MIME part it contains.
 */
using System;
using System.Resources;


using System.Collections;

namespace ixletor.MessageView
{
	internal abstract class KeyedObjectList
	{
		protected internal ArrayList items;
		/// <summary>
		/// Only Add sets this, and only so the generated key can be returned to the caller.
		/// </summary>
		private CacheEntry lastEntry;

		public KeyedObjectList(int capacity)
		{
			items = new ArrayList(capacity);
		}

		public virtual string AddWithKey(object value, string key)
		{
			if (value == null) return null;
			items.Add(new CacheEntry(value, key));
			return key;
		}

		public virtual string Add(object value)
		{
			if (value == null) return null;
			items.Add(lastEntry = new CacheEntry(value));
			return lastEntry.Key;
		}

		public virtual void Remove(object value)
		{
			if (value != null)
			{
				foreach (CacheEntry entry in items)
				{
					// Values are compared by reference, so an equal but distinct object stays in
					// the list. Returning straight after the removal stops the foreach from going
					// on over a list that has just changed.
					if (entry.Value == value)
					{
						items.Remove(entry);
						return;
					}
				}
			}
		}

		public virtual void RemoveKey(string key)
		{
			if (key != null)
			{
				foreach (CacheEntry entry in items)
				{
					if (entry.Key == key)
					{
						items.Remove(entry);
						return;
					}
				}
			}
		}

		public virtual object this[string key]
		{
			get
			{
				if (key != null)
				{
					foreach (CacheEntry entry in items)
					{
						if (entry.Key == key) return entry.Value;
					}
				}
				return null;
			}
		}
	}

	internal class ExceptionCache : KeyedObjectList
	{
		public ExceptionCache() : base(1)
		{
		}

		public override string Add(object value)
		{
			return base.AddWithKey(value, ((MessageViewException)value).ReferenceString);
		}
	}

	internal class DisposableCache : KeyedObjectList
	{
		public DisposableCache() : base(2)
		{
			// The blank image is stored under a fixed key so it can be fetched before any other
			// image has been added.
			base.AddWithKey(new BlankImageStream(), "320C067B957A428C95671F646CCF87D9");
		}

		public override void Remove(object value)
		{
			((IDisposable)value).Dispose();
			// The value is disposed first, whether or not a matching entry is then found and
			// removed.
			base.Remove(value);
		}
	}

	internal class MessageCache : KeyedObjectList
	{
		public MessageCache() : base(4)
		{
		}

		public override string Add(object value)
		{
			// Messages are stored directly, not wrapped in a CacheEntry, and the key returned is
			// the message's ContentID.
			items.Add(value);
			return ((MimeMessageRFC822)value).ContentID;
		}

		public override string AddWithKey(object value, string key)
		{
			throw new NotSupportedException();
		}

		public override void Remove(object value)
		{
			items.Remove(value);
		}

		public override void RemoveKey(string key)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// The items here are messages rather than CacheEntry pairs, so the base lookup cannot be
		/// used. The first message that contains a part with this content ID is returned.
		/// </summary>
		public override object this[string key]
		{
			get
			{
				foreach (MimeMessageRFC822 message in items)
				{
					if (message.ContainsMimePart(key)) return message;
				}
				return null;
			}
		}
	}

	internal class CacheEntry
	{
		public object Value;
		public string Key;

		public CacheEntry(object value, string key)
		{
			this.Value = value;
			this.Key = key;
		}

		public CacheEntry(object value)
		{
			this.Value = value;
			// Format "N" gives 32 hex digits with no hyphens.
			this.Key = Guid.NewGuid().ToString("N");
		}
	}
}
