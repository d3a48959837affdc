using System;
using System.Collections;
using ixletor.MessageView.MimeParts;

namespace ixletor.MessageView.MimeParts {
	/// <summary>
	/// The <see cref="AttachmentCollection"/> class describes a collection of <see cref="MimePart"/> objects.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Objects of this type are returned by calling the <see cref="MimeMessageRFC822.GetAttachments()"/> method.
	/// </para>
	/// </remarks>
	[Serializable]
	public sealed class AttachmentCollection : ICollection {
		ArrayList att;
		internal AttachmentCollection() {
			att = new ArrayList(1);
		}

		internal AttachmentCollection(MimePart[] att) {
			// Copies the array into a new list, so later changes to the source array do not affect
			// the collection.
			this.att = new ArrayList(att);
		}

		/// <summary>
		/// Returns the item at the specified array index.
		/// </summary>
		public MimePart this[int index] {
			get { return (MimePart)att[index]; }
		}

		/// <summary>
		/// Gets a part with the specified Content-ID.
		/// </summary>
		/// <param name="contentID">The Content-ID to retrieve.</param>
		/// <value>The <see cref="MimePart"/> with the specified Content-ID or <see langword="null"/> if no such part exists.</value>
		public MimePart this[string contentID] {
			get {
				foreach(MimePart mp in this.att) {
					// Uses ordinal string equality, and the first match wins. Passing null returns
					// the first part whose ContentID is null.
					if(mp.ContentID == contentID) return mp;
				}
				return null;
			}
		}

		/// <summary>
		/// Gets a valued that indicates whether access to the <see cref="AttachmentCollection"/> collection is synchronized.
		/// </summary>
		/// <value>
		/// Always returns <see langword="false"/>.  Access is not synchronized.
		/// </value>
		public bool IsSynchronized {
			get { return false; }
		}

		/// <summary>
		/// Gets the number of elements contained in the <see cref="AttachmentCollection"/> instance.
		/// </summary>
		/// <value>
		/// The number of children that this <see cref="AttachmentCollection"/> has.
		/// </value>
		public int Count {
			get { return this.att.Count; }
		}

		/// <summary>
		/// Copies the entire contents of the <see cref="AttachmentCollection"/> instance to a
		/// compatible one-dimensional array, starting at the specified index of the array.
		/// </summary>
		/// <param name="array">The array that is the destination of elements copied from the <see cref="AttachmentCollection"/>.</param>
		/// <param name="index">The index where copying will begin.</param>
		public void CopyTo(Array array, int index) {
			att.CopyTo(array, index);
		}

		/// <summary>
		/// Copies the entire contents of the <see cref="AttachmentCollection"/> instance to a
		/// compatible one-dimensional <see cref="MimePart"/> array, starting at the specified
		/// index of the array.
		/// </summary>
		/// <param name="array">The array that is the destination of elements copied from the <see cref="AttachmentCollection"/>.</param>
		/// <param name="index">The index where copying will begin.</param>
		public void CopyTo(MimePart[] array, int index) {
			att.CopyTo(array, index);
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the <see cref="AttachmentCollection"/>.
		/// </summary>
		/// <value>
		/// This instance.
		/// </value>
		/// <remarks>
		/// <para>
		/// Access to the multipart through acquiring a <see langword="lock"/> on this object is desirable
		/// because enumeration is not synchronized.
		/// </para>
		/// </remarks>
		public object SyncRoot {
			get { return this; }
		}

		/// <summary>
		/// Gets a <see cref="IEnumerator"/> that supports simple iteration of the child collection of the <see cref="AttachmentCollection"/>.
		/// </summary>
		/// <returns>The <see cref="IEnumerator"/> of the child collection.</returns>
		public IEnumerator GetEnumerator() {
			return att.GetEnumerator();
		}
	}
}
