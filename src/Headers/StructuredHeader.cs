/*
 * Common base that holds a header's main value and its parameters, both filled by subclass
 * constructors. The implicit string conversion lets a header stand where its value is expected,
 * and it throws NullReferenceException when the header is null.
 */
using ixletor.MessageView.Headers.Params;
using System;

namespace ixletor.MessageView.Headers
{
	/// <summary>
	/// Base class for all structured headers.
	/// </summary>
	[System.Serializable]
	public abstract class StructuredHeader 
	{
		internal string value;
		internal ParameterCollection parameters;
	
		internal StructuredHeader()
		{}

		public static implicit operator string(StructuredHeader header)
		{
			return header.Value;
		}

		public virtual string Value
		{
			get {return value;}
		}

		public virtual ParameterCollection Params
		{
			get {return parameters;}
		}

		public override string ToString()
		{
			return value;
		}
	}
}
