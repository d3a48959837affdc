using System.Runtime.CompilerServices;
using System.IO;
using ixletor.MessageView.MimeParts;

namespace ixletor.MessageView.Storage 
{
	/// <summary>
	/// A simple backing store that abstracts away how MessageView backs up attachments.
	/// </summary>
	public interface IBackingStore 
	{
		/// <summary>
		/// Creates a backing store stream for the given part.
		/// </summary>
		System.IO.Stream Create( MimePart mimePart );

		/// <summary>
		/// Opens a reading stream for a given part.
		/// </summary>
		System.IO.Stream Open( MimePart mimePart );
	}
}
