using System;
using System.Collections.Specialized;

namespace ixletor.MessageView.Headers.Params {
	/// <summary>
	/// The <see cref="ParameterCollection"/> class holds a list of key-value pairs that represents
	/// a set of semi-colon delimited headers with optional quoting.
	/// </summary>
	/// <remarks>
	/// <para>
	/// In the MIME standard, many headers provide key-value combinations, or <i>parameters</i>.  These
	/// parameters typically follow the format of Value1; Value2="Value2Quoted"; Value3 = "Value3 Quoted".
	/// MPEF provides a generic collection and derived classes for processing such header types.
	/// </para>
	/// </remarks>
	[Serializable]
	public class ParameterCollection {
		/// <summary>
		/// Keys are matched exactly as stored, and a missing key reads as null.
		/// </summary>
		private ListDictionary att;

		/// <summary>
		/// Initializes a new instance of the <see cref="ParameterCollection"/> class.
		/// </summary>
		internal ParameterCollection() {
			att = new ListDictionary();
		}

		/// <summary>
		/// The given dictionary is kept, not copied, so later changes to it show through.
		/// </summary>
		internal ParameterCollection(System.Collections.Specialized.ListDictionary att) {
			this.att = att;
		}

		/// <summary>
		/// Gets the value of a parameter.
		/// </summary>
		/// <value>
		/// The <see cref="string"/> that represents the requested <paramref name="parameterName"/>.
		/// </value>
		public virtual string this[string parameterName] {
			get { return (string)att[parameterName]; }
		}

		/// <summary>
		/// Gets the internal representation of the collection.
		/// </summary>
		/// <value>
		/// A <see cref="ListDictionary"/> instance.
		/// </value>
		/// <remarks>
		/// <para>
		/// The <see cref="ListDictionary"/> object contained in this property is the actual data storage for
		/// the elements contained in this collection.  You can access this property to further describe
		/// a <see cref="ParameterCollection"/>.
		/// </para>
		/// </remarks>
		protected ListDictionary InnerListDictionary {
			get { return att; }
		}
	}

	/// <summary>
	/// The <see cref="ContentTypeParams"/> class holds a list of key-value pairs that
	/// represents a standard <c>content-type</c> header.
	/// </summary>
	/// <remarks>
	/// <para>
	/// All content types have certain properties that apply to generic media handlers.  These
	/// include attachment names, whose value is the common operating semantic for content type handlers and
	/// the Charset, which is also needed by many content types.
	/// </para>
	/// </remarks>
	[Serializable]
	public class ContentTypeParams : ParameterCollection {
		string
			charset,
			name;

		internal ContentTypeParams(System.Collections.Specialized.ListDictionary att)
			: base(att) {
			charset = (string)att["charset"]; name = (string)att["name"];
			// A missing or empty charset becomes iso-8859-1, so Charset is never null or empty.
			if(charset == string.Empty || charset == null) charset = "iso-8859-1";
		}

		/// <summary>
		/// Gets the value of the charset parameter.
		/// </summary>
		/// <value>
		/// A <see cref="string"/> that represents the character set of the contents represented by the content type.
		/// </value>
		public string Charset {
			get { return charset; }
		}

		/// <summary>
		/// Gets the value of the attachment name parameter.
		/// </summary>
		/// <value>
		/// A <see cref="string"/> that represents the assumed file name of the contents represented by the content type.
		/// </value>
		public string Name {
			get { return name; }
		}
	}

	/// <summary>
	/// The <see cref="MessageParams"/> class describes a set of RFC822-defined key-value pairs for
	/// a specific message subtype.
	/// </summary>
	/// <remarks>
	/// <para>
	/// The subtypes of the <c>message</c>/<c>*</c> type of content types each have certain properties that apply
	/// to them explicitly.  This class is used to hold the generic content type parameters of
	/// the subtype, typically <c>rfc822</c>.
	/// </para>
	/// </remarks>
	[Serializable]
	public abstract class MessageParams : ContentTypeParams {
		internal MessageParams(System.Collections.Specialized.ListDictionary att)
			: base(att) {}
	}

	/// <summary>
	/// The <see cref="MessageExternalBodyParams"/> class holds a list of key-value pairs that
	/// represents a list of external body references.
	/// </summary>
	/// <remarks>
	/// <para>
	/// External body references are special content types that provide data about out of band
	/// pointers to relevant data.
	/// </para>
	/// </remarks>
	[Serializable]
	public sealed class MessageExternalBodyParams : MessageParams {
		string
			accessType,
			permission,
			site,
			directory;
		DateTime expiration;
		int size;

		internal MessageExternalBodyParams(System.Collections.Specialized.ListDictionary att)
			: base(att) {
			accessType = (string)att["access-type"];
			expiration = HeaderParser.ParseDate((string)att["expiration"]);
			// A missing or non-numeric size leaves Size at 0.
			if(att["size"] != null) {
				try {
					size = Int32.Parse((string)att["size"]);
				}
				catch {}
			}
			permission = (string)att["permission"];
			site = (string)att["site"];
			directory = (string)att["directory"];
		}

		/// <summary>
		/// Gets the access-type of the out-of-band reference location.
		/// </summary>
		/// <value>
		/// A string that represents the specified access-type which can either be a mnemonic
		/// string or a URI.
		/// </value>
		public string AccessType {
			get { return accessType; }
		}

		/// <summary>
		/// Gets the date that this pointer expires.
		/// </summary>
		/// <value>
		/// A <see cref="DateTime"/> object containing the out-of-band stream expiration date.
		/// </value>
		public DateTime Expiration {
			get { return expiration; }
		}

		/// <summary>
		/// Gets the expected size of the out-of-band content.
		/// </summary>
		/// <value>
		/// An <see cref="int"/> containing the expected size of the out-of-band content.
		/// </value>
		public int Size {
			get { return size; }
		}

		/// <summary>
		/// Gets the permission of the out-of-band stream.
		/// </summary>
		/// <value>
		/// A <see cref="string"/> containing the permission governing the out-of-band stream.
		/// </value>
		public string Permission {
			get { return permission; }
		}

		/// <summary>
		/// Gets the site of the out-of-band reference.
		/// </summary>
		/// <value>
		/// A <see cref="string"/> containing the site URI of the out-of-band reference.
		/// </value>
		public string Site {
			get { return site; }
		}
	}

	/// <summary>
	/// The <see cref="MessagePartialParams"/> class describes a parameter list for
	/// message/partial structures.
	/// </summary>
	/// <remarks>
	/// <para>
	/// The message/partial structure corresponds to a grouped set of mail-in-parts
	/// that when coelesced, describe an entire message.
	/// </para>
	/// </remarks>
	[Serializable]
	public sealed class MessagePartialParams : MessageParams {
		string id;
		int number, total;

		internal MessagePartialParams(System.Collections.Specialized.ListDictionary att)
			: base(att) {
			id = (string)att["id"];
			// Number and Total each stay 0 when missing or not an integer, independently of each
			// other.
			try {
				number = Int32.Parse((string)att["number"]);
			}
			catch{}
			try {
				total = Int32.Parse((string)att["total"]);
			}
			catch{}
		}

		/// <summary>
		/// Gets the identifier of the message/partial message.
		/// </summary>
		/// <value>
		/// A <see cref="string"/> containing the id of the message/partial sequence.
		/// </value>
		public string ID {
			get { return id; }
		}

		/// <summary>
		/// Gets the positional number of this part.
		/// </summary>
		/// <value>
		/// An <see cref="int"/> that represents the number of this part.
		/// </value>
		public int Number {
			get { return number; }
		}

		/// <summary>
		/// Gets the total number of parts that are in this message/partial sequence.
		/// </summary>
		/// <value>
		/// An <see cref="int"/> that represents the total number of associated parts.
		/// </value>
		public int Total {
			get { return total; }
		}
	}

	/// <summary>
	/// The <see cref="MultipartParams"/> class describes the structure of a multipart body's
	/// parameters.  It is the basis for all multipart structures.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Multipart structures differ from most MIME structures in that the boundary information contained in
	/// the header is used for content stream identification.
	/// </para>
	/// </remarks>
	[Serializable]
	public class MultipartParams : ContentTypeParams {
		internal readonly string delimiter, closeDelimiter;
		private string boundary = string.Empty;

		internal MultipartParams(System.Collections.Specialized.ListDictionary att)
			: base(att) {
			// Surrounding double quotes are trimmed. For a boundary written as "abc" in quotes,
			// Boundary is abc, the delimiter is --abc and the close delimiter is --abc--. With no
			// boundary, the delimiter is just --.
			if(att["boundary"] != null)
				boundary = ((string)att["boundary"]).Trim(new char[]{'"'});

			delimiter = "--" + boundary;
			closeDelimiter = delimiter + "--";
		}

		/// <summary>
		/// Gets the boundary contained in this parameter list.
		/// </summary>
		/// <value>
		/// A <see cref="string"/> that represents the boundary of this multipart structure.
		/// </value>
		public string Boundary {
			get { return boundary; }
		}

		internal bool IsDelimiter(string content) {
			// A null token counts as both a delimiter and a close delimiter.
			return content == null || content == delimiter || content == closeDelimiter;
		}

		internal bool IsCloseDelimiter(string content) {
			return content == null || content == closeDelimiter;
		}
	}

	/// <summary>
	/// The <see cref="MultipartSecurityParams"/> class describes a set of parameters for both the
	/// multipart-signed and multipart-encrypted formats.
	/// </summary>
	[Serializable]
	public abstract class MultipartSecurityParams : MultipartParams {
		string encryptionType;
		internal MultipartSecurityParams(System.Collections.Specialized.ListDictionary att)
			: base(att) {
			// This is null when the protocol parameter is absent.
			this.encryptionType = base["protocol"];
		}

		/// <summary>
		/// Gets the protocol specified by the structure.
		/// </summary>
		/// <value>
		/// A <see cref="string"/> that represents the protocol of this multipart structure.
		/// </value>
		public string Protocol {
			get { return encryptionType; }
		}
	}

	/// <summary>
	/// The <see cref="MultipartEncryptedParams"/> class is used to describe parameters of a multipart/encrypted message.
	/// </summary>
	[Serializable]
	public sealed class MultipartEncryptedParams : MultipartSecurityParams {
		internal MultipartEncryptedParams(System.Collections.Specialized.ListDictionary att)
			: base(att) {}
	}

	/// <summary>
	/// The <see cref="MultipartSignedParams"/> class describes the parameters of a multipart/signed message.
	/// </summary>
	[Serializable]
	public sealed class MultipartSignedParams : MultipartSecurityParams {
		string micalg;
		internal MultipartSignedParams(System.Collections.Specialized.ListDictionary att)
			: base(att) {
			this.micalg = (string)att["micalg"];
		}

		/// <summary>
		/// Gets the MIC algorithm used when signing the attached message.
		/// </summary>
		/// <value>A <see cref="string"/> that defines the encryption type.</value>
		/// <remarks>
		/// <para>
		/// This property has a value that describes how the attached data part was signed.
		/// </para>
		/// </remarks>
		public string Micalg {
			get { return micalg; }
		}
	}

	/// <summary>
	/// The <c>MultipartRelatedParams</c> class describes the parameters of a multipart/related message.
	/// </summary>
	[Serializable]
	public sealed class MultipartRelatedParams : MultipartParams {
		string type, start;
		string[] startInfo;
		internal MultipartRelatedParams(System.Collections.Specialized.ListDictionary att)
			: base(att) {
			this.type = base["type"];
			this.start = base["start"];
			// Split(null) splits on whitespace, so "a b" gives { "a", "b" }. StartInfo stays null
			// when the parameter is absent.
			if(base["start-info"] != null) startInfo = base["start-info"].Split(null);
		}

		/// <summary>
		/// Gets the type parameter of this multipart structure (if any).
		/// </summary>
		/// <value>A <see cref="string"/> containing the type of the root portion.</value>
		/// <remarks>
		/// <para>
		/// This property returns <see langword="null"/> if no type is specified.
		/// </para>
		/// </remarks>
		public string Type {
			get { return type; }
		}

		/// <summary>
		/// Gets the Content-ID of the root portion for this multipart structure (if any).
		/// </summary>
		/// <value>A <see cref="string"/> containing Content-ID of the root portion.</value>
		/// <remarks>
		/// <para>
		/// This property returns <see langword="null"/> if no root is specified for parsing.
		/// </para>
		/// </remarks>
		public string Start {
			get { return start; }
		}

		/// <summary>
		/// Gets the list of types for this multipart structure (if any).
		/// </summary>
		/// <value>An array of <see cref="string"/> instances containing metadata regarding the
		/// multipart structure.</value>
		/// <remarks>
		/// <para>
		/// This property returns <see langword="null"/> if no metadata is provided in the master entity.
		/// </para>
		/// </remarks>
		public string[] StartInfo {
			get { return startInfo; }
		}
	}

	/// <summary>
	/// The <see cref="ContentDispositionParams"/> class holds a list of key-value pairs that
	/// represents a standard <c>content-disposition</c> header.
	/// </summary>
	[Serializable]
	public sealed class ContentDispositionParams : ParameterCollection {
		string filename;
		/// <summary>
		/// -1 means the size is absent or not a valid integer.
		/// </summary>
		int size = -1;

		internal ContentDispositionParams(System.Collections.Specialized.ListDictionary att)
			: base(att) {
			// An empty filename is treated as absent, and Filename then stays null.
			if(base["filename"] != string.Empty)
				filename = base["filename"];
			try {
				if(base["size"] != null)
					size = Int32.Parse(base["size"]);
			}
			catch {}
		}

		/// <summary>
		/// Gets the value of the filename parameter.
		/// </summary>
		/// <value>
		/// A <see cref="string"/> that represents the assumed file name of the contents represented by the content type.
		/// </value>
		public string Filename {
			get { return filename; }
		}

		/// <summary>
		/// Gets the value of the size parameter.
		/// </summary>
		/// <value>
		/// An <see cref="int"/> that represents the amount of space occupied, in bytes, of this content type.
		/// </value>
		public int Size {
			get { return size; }
		}
	}

	internal class ParameterDictionary : System.Collections.Specialized.ListDictionary {
		public ParameterDictionary() {}

		/// <summary>
		/// Add throws if a key is already present in this dictionary.
		/// </summary>
		internal void AddParameters(System.Collections.Specialized.ListDictionary att) {
			foreach(string key in att.Keys) {
				base.Add(key, (string)att[key]);
			}
		}
	}
}
