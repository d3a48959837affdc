/*
 * Holds a message's header values as name/value strings in a ListDictionary, filled only through
 * AddHeader and read by name or by enumeration. Names are matched case-sensitively.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

namespace ixletor.MessageView.Headers
{
    [Serializable]
	public sealed class HeaderCollection : ICollection
	{
		private ListDictionary _headers = new ListDictionary();

		internal HeaderCollection() {}

        public bool Contains(string header)
        {
            return (_headers.Contains(header));
        }

        public string this[string header]
        {
            // Returns null for a header that was never added.
            get
            {
                return ((string)_headers[header]);
            }
        }

        public int Count
        {
            get
            { 
                return (_headers.Count);
            }
        }

        public ICollection Headers
        {
            get
            {
                return (_headers.Keys);
            }
        }

        public ICollection Values
        {
            get
            {
                return (_headers.Values);
            }
        }

        /// <summary>
        /// ListDictionary.Add throws ArgumentException if the name is already present, so a second
        /// header with the same name fails here.
        /// </summary>
        internal void AddHeader(string header, string value)
        {
            _headers.Add(header, value);
        }

        public bool IsSynchronized
        {
            get
            {
                return true;
            }
        }

        public void CopyTo(Array array, int index)
        {
            _headers.CopyTo(array, index);
        }

        /// <summary>
        /// Copies only the values, while CopyTo(Array) copies DictionaryEntry items.
        /// </summary>
        public void CopyTo(string[] array, int index)
        {
            _headers.Values.CopyTo(array, index);
        }

        public object SyncRoot
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Enumerates DictionaryEntry items with the name as Key and the value as Value.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _headers.GetEnumerator();
        }
    }
}
