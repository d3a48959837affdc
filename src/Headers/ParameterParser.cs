/*
 * Joins RFC 2231 parameter sections: ApplyHeaderValue files each name*n or name*n* value under its
 * base name in order, and ToListDictionary joins each name's sections and re-reads them in their
 * charset. All sections must be applied before the output is built.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;

namespace ixletor.MessageView.Headers
{
	/// <summary>
	/// Collects parameter sections (name*0, name*1*, ...) and joins them
	/// into a list of decoded parameter values.
	/// </summary>
	internal class ParameterParser
	{
		private string[] _split;
		private ParamValues temp;
		private ParamCollection parameters = new ParamCollection();

		public ParameterParser() {}

		public void ApplyHeaderValue(HeaderPair e)
		{
			try
			{
				int _order = -1;
				bool _datatdecoded = false;
				bool _encoded = false;

				_split = e.Key.Split('*');

				// A key ending in '*' marks a percent-encoded value; only an unnumbered key or
				// section 0 may start with the charset'language' prefix.
				if(_split[_split.Length - 1] == string.Empty)
				{
					e.Data.ToCharArray();
					_datatdecoded = true;
					_encoded = true;
				}

				if((_split.Length >= 2) && (_split[1] != string.Empty))
				{
					try
					{
						_order = int.Parse(_split[1]);
					}
					catch {}

					if(_order != 0) _datatdecoded = false;
				}

				if(_datatdecoded)
				{
					temp = parameters.GetOrCreate(_split[0]);

					if(_order == -1) _order = temp.Count;

					// Splits into at most three parts, e.g. "utf-8'en'abc" gives charset "utf-8"
					// and value "abc".
					string[] _cset = e.Data.Split(new char[] { '\'' }, 3);

					if(_cset.Length > 0)
					{
						temp.Charset = _cset[0];

						if(_cset.Length > 1) e.Data = _cset[_cset.Length - 1];
					}
				}

				// The value is percent-decoded once the charset'language' prefix is split off, so
				// an encoded apostrophe stays in the value.
				if(_encoded) e.Data = QuotedPrintableDecoder.DecodeToString(e.Data, '%');

				if(_order != -1)
				{
					temp = parameters.GetOrCreate(_split[0]);
					// Out-of-order sections still end up sorted: 0, 2, 1 go in at index 0, then
					// min(2, 1) = 1, then min(1, 2) = 1, giving 0, 1, 2.
					temp.Insert(Math.Min(_order, temp.Count), e.Data);
				}
			}
			catch {}
		}

		public ListDictionary ToListDictionary()
		{
			ListDictionary output = new ListDictionary();

			try
			{
				foreach(string key in parameters.Keys)
				{
					temp = parameters.GetOrCreate(key);

					string _value = string.Concat((string[])temp.ToArray(typeof(string)));

                    Encoding _userEncoding;

                    try
                    {
                        _userEncoding = Encoding.GetEncoding(temp.Charset);
                    }
                    catch
                    {
                        _userEncoding = Encoding.Default;
                    }

                    // Turns the joined text back into bytes with Encoding.Default and reads them
                    // in the declared charset; a missing or unknown charset uses Encoding.Default
                    // both ways.
                    _value = _userEncoding.GetString(Encoding.Default.GetBytes(_value));

					output.Add(key, _value);
				}
			}
			catch {}

			return(output);
		}

		private class ParamValues : ArrayList
		{
			public string Charset;
		}

		private class ParamCollection : NameObjectCollectionBase
		{
			private ParamValues temp;

			/// <summary>
			/// NameObjectCollectionBase compares keys without regard to case by default, so "Title"
			/// and "title" share one list.
			/// </summary>
			public ParamValues GetOrCreate(string key)
			{
				temp = (ParamValues)BaseGet(key);

				if(temp == null)
					BaseAdd(key, temp = new ParamValues());

				return(temp);
			}
		}
	}
}
