using System;
using System.IO;
using System.Collections;

namespace ixletor.MessageView.MimeParts.Multipart {
	/// <summary>
	/// The <see cref="MimeMultipart"/> class describes a multipart MIME message.
	/// </summary>
	/// <remarks>
	/// <para>
	/// In MPEF, all multipart MIME messages are represented in inherited forms of this class.
	/// </para>
	/// </remarks>
	[Serializable]
	public abstract partial class MimeMultipart : MimePart, ICollection {
		/// <summary>
		/// Holds the children in the order they appear in the message. Count treats a null array as
		/// empty, but the other members index or enumerate it directly.
		/// </summary>
		internal MimePart[] parts;

		internal override MimePart GetDisplayPart(IDisplayPartSelector selector) {
			// Only the first child is consulted. An empty multipart yields null.
			if(parts.Length > 0) return parts[0].GetDisplayPart(selector);
			return null;
		}

		internal override MimePart GetMimePartForContentID(string contentID) {
			// The multipart's own Content-ID first, then depth-first in child order; the first
			// match wins. The result is null when neither it nor a descendant carries the ID.
			MimePart retval = base.GetMimePartForContentID(contentID);
			if(retval != null) return retval;
			foreach(MimePart mp in parts) {
				if((retval = mp.GetMimePartForContentID(contentID)) != null) return retval;
			}
			return retval;
		}

		internal override void GetAttachments(ArrayList list) {
			foreach(MimePart part in parts)
				part.GetAttachments(list);
		}

		internal override void Finish() {
			foreach(MimePart mimePart in parts)
				mimePart.Finish();
		}

		internal override void GetAllMimeParts(ArrayList list) {
			foreach(MimePart mimePart in parts)
				mimePart.GetAllMimeParts(list);
		}

		/// <summary>
		/// Gets a child of the MIME multipart based on the array index.
		/// </summary>
		/// <value>
		/// The <see cref="MimePart"/> object at the specified <paramref name="index"/>.
		/// </value>
		public MimePart this[int index] {
			get { return parts[index]; }
		}

		/// <summary>
		/// Gets a <see cref="Stream"/> object that wraps the original message stream covering this multipart.
		/// </summary>
		/// <returns>A <see cref="Stream"/> object over the range of the original message stream covered by this multipart.</returns>
		public override Stream GetStream() {
			// The returned stream covers only bodyStart through bodyEnd of the root's original
			// stream, not a re-encoded copy.
			return new BufferedRangeStream(messageRoot.GetOriginalStream(), bodyStart, bodyEnd);
		}

		/// <summary>
		/// Gets a valued that indicates whether access to the <see cref="MimeMultipart"/> collection is synchronized.
		/// </summary>
		/// <value>
		/// Always returns <see langword="false"/>.  Access is not synchronized.
		/// </value>
		public bool IsSynchronized {
			get { return false; }
		}

		/// <summary>
		/// Gets the number of elements contained in the <see cref="MimeMultipart"/> instance.
		/// </summary>
		/// <value>
		/// The number of children that this <see cref="MimeMultipart"/> has.
		/// </value>
		public int Count {
			// Returns 0 when parts is null, so Count is safe to call before the children are set.
			get { return parts != null ? parts.Length : 0; }
		}

		/// <summary>
		/// Copies the entire contents of the <see cref="MimeMultipart"/> instance to a
		/// compatible one-dimensional array, starting at the specified index of the array.
		/// </summary>
		/// <param name="array">The array that is the destination of elements copied from the <see cref="MimeMultipart"/>.</param>
		/// <param name="index">The index where copying will begin.</param>
		public void CopyTo(Array array, int index) {
			parts.CopyTo(array, index);
		}

		/// <summary>
		/// Copies the entire contents of the <see cref="MimeMultipart"/> instance to a
		/// compatible one-dimensional <see cref="MimePart"/> array, starting at the specified
		/// index of the array.
		/// </summary>
		/// <param name="array">The array that is the destination of elements copied from the <see cref="MimeMultipart"/>.</param>
		/// <param name="index">The index where copying will begin.</param>
		public void CopyTo(MimePart[] array, int index) {
			parts.CopyTo(array, index);
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the <see cref="MimeMultipart"/>.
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
			// This returns the multipart itself, so callers locking on SyncRoot contend with any
			// other lock taken on this object.
			get { return this; }
		}

		/// <summary>
		/// Gets a <see cref="IEnumerator"/> that supports simple iteration of the child collection of the <see cref="MimeMultipart"/>.
		/// </summary>
		/// <returns>The <see cref="IEnumerator"/> of the child collection.</returns>
		public IEnumerator GetEnumerator() {
			return parts.GetEnumerator();
		}
	}
}
