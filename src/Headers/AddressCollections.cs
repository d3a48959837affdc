/*
 * Read-only, ArrayList-backed address collections that implement ICollection and add typed
 * indexers and joined display strings. Items arrive only through the internal constructors, which
 * copy the given array or list; nothing here adds or removes items afterwards.
 */
using System.Collections;

namespace ixletor.MessageView.Headers
{
	/// <summary>
	/// Base class for AddressCollection and MailboxCollection.
	/// </summary>
	[System.Serializable]
	public abstract class AddressCollectionBase : System.Collections.ICollection
	{
		private ArrayList innerList;

		internal AddressCollectionBase() : this(new ArrayList(1))
		{
		}

		internal AddressCollectionBase(Address[] array) 
		{
			innerList = new ArrayList(array);
		}

		/// <summary>
		/// Converts through an Address array, so the list must hold only Address objects; otherwise
		/// ToArray throws InvalidCastException.
		/// </summary>
		internal AddressCollectionBase(ArrayList list) : this((Address[])list.ToArray(typeof(Address)))
		{
		}

		public virtual int Count
		{
			get	{return innerList.Count;}
		}

		/// <summary>
		/// Joins each entry's Display with a bare ',' and no spaces, for example "Ann,b@c".
		/// </summary>
		public override string ToString()
		{
			return string.Join(",", ToDisplayStrings());
		}

		public virtual string ToString(string separator)
		{
			if (separator == null)
			{
				throw new System.ArgumentNullException("separator is a null reference (Nothing in Visual Basic).");
			}
			return string.Join(separator, ToDisplayStrings());
		}

		protected System.Collections.ArrayList InnerList
		{
			get {return innerList;}
		}

		/// <summary>
		/// Keeps the list order. A Group contributes only its name, not its members.
		/// </summary>
		internal string[] ToDisplayStrings()
		{
			int index = 0;
			string[] results = new string[innerList.Count];

			foreach (Address addr in innerList)
			{
				results[index++] = addr.Display;
			}

			return results;
		}

		public virtual void CopyTo(System.Array array, int index)
		{
			innerList.CopyTo(array, index);
		}

		public virtual void CopyTo(Address[] array, int index) 
		{
			innerList.CopyTo(array, index);
		}

		public virtual bool IsSynchronized
		{
			get {return false;}
		}

		public virtual object SyncRoot
		{
			get {return this;}
		}

		public virtual System.Collections.IEnumerator GetEnumerator()
		{
			return innerList.GetEnumerator();
		}
	}

	/// <summary>
	/// Represents a collection of Address objects.
	/// </summary>
	[System.Serializable]
	public sealed class AddressCollection : AddressCollectionBase
	{
		internal AddressCollection(ArrayList list) : base(list)
		{}

		internal AddressCollection()
		{
		}

		public Address this[int index]
		{
			get {return (Address)InnerList[index];}
		}
	}
}
