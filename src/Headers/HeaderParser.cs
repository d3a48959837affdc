/*
 * Decodes header values: RFC 2047 encoded words, address lists and dates. DecodeMimeWords and
 * ParseDate catch their own errors and fall back to the input or DateTime.MinValue, and
 * ParseAddresses keeps the addresses read before a failure. Date text goes through RemoveComments,
 * ConvertToWhitespace and ConvertIllegalChars in that order before AddressParser reads it.
 */
using System;
using System.Collections;
using System.Text;

namespace ixletor.MessageView.Headers
{
	/// <summary>
	/// Helpers for decoding header values.
	/// </summary>
	internal class HeaderParser
	{
		private HeaderParser() {}

        public static string DecodeMimeWords(string value)
        {
            int _start, _end;

            try 
            {
                // Finds '=?' and then three more '?' marks: after the charset, after the encoding
                // letter and before the closing '?='. Trace for "=?x?Q?ab?=": _start is 0, then
                // '?' is found at 3, at 5 and at 8, so _end is 8.
                _start = value.IndexOf("=?");
              
                if(_start == -1)  
                    return value;

                _end = value.IndexOf('?', _start + 2);
              
                if(_end == -1)  
                    return value;
              
                _end = value.IndexOf('?', _end + 1);
              
                if(_end == -1)  
                    return value;

                _end = value.IndexOf("?", _end + 1);
              
                if(_end == -1)  
                    return value;

                StringBuilder decoded = new StringBuilder();
              
                if(_start > 0)
                    decoded.Append(value.Substring(0, _start));

                // Takes _end - _start + 2 characters so the closing '?=' is included, here all 10;
                // stripping '=?' and '?=' leaves "x?Q?ab", split into charset "x", encoding "Q"
                // and text "ab".
                string encoded = value.Substring(_start, _end - _start + 2);
                string[] split = encoded.Substring(2, encoded.Length - 4).Split('?');

                byte[] raw;

                // Only "b" in either case means base64; every other letter is treated as Q
                // encoding, where '_' stands for a space.
                switch(split[1].ToLower())
                {
                    case "b":
                        raw = Convert.FromBase64String(split[2]);
                        break;

                    default:
                        raw = QuotedPrintableDecoder.DecodeBytes(split[2].Replace('_', ' '));
                        break;
                }

                Encoding _userEncoding;

                try
                {
                    // A charset may carry an RFC 2231 language after '*', which is cut off; an
                    // unknown charset name such as "x" falls back to Encoding.Default.
                    _userEncoding = Encoding.GetEncoding(split[0].Split('*')[0]);
                }
                catch
                {
                    _userEncoding = Encoding.Default;
                }

                decoded.Append(_userEncoding.GetString(raw));
                // Recurses on the text after '?=' so each later encoded word is decoded too, with
                // the text between words kept as it is; any exception returns the whole original
                // value.
                return decoded.Append(DecodeMimeWords(value.Substring(_end + 2))).ToString();
            } 
            catch 
            {
                return value;
            }
        }
        
        public static string TrimAngleBrackets(string value)
        {
            // Removes every leading '<' and trailing '>', so "<<id>>" gives "id".
            return value.TrimStart(new char[] {'<'}).TrimEnd(new char[] { '>' });
        }

        public static AddressCollection ParseAddresses(string value)
        {
            var _parser = new AddressParser(value);
            ArrayList _addresses = new ArrayList(4);

            try
            {
                do
                {
                    // Reads addresses while a comma follows; an exception ends the loop and the
                    // addresses already added are still returned.
                    _addresses.Add(_parser.ParseAddress());
                }
                while(_parser.ExpectChar(',', false));
            }
            catch
            {
            }

            return new AddressCollection(_addresses);
        }

        public static DateTime ParseDate(string value)
        {
            try
            {
                value = ConvertIllegalChars(ConvertToWhitespace(RemoveComments(value)));

                // Drops everything up to the first comma, which removes a leading day name.
                int _start = value.IndexOf(',');

                if(_start > -1)
                { //pull off the day, if there is one, and it can't parse
                    value = value.Substring(_start + 1);
                }

                var _parser = new AddressParser(value);
                return _parser.ReadDate();
            }
            catch
            {
                // DateTime.MinValue marks a date that could not be read.
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Removes the first comment, with nested parentheses, then recurses for later ones. For "a
        /// (b (c)) d" the depth goes 1, 2, 1, 0, so characters 2 to 8 go and "a  d" is left. A
        /// backslash skips the next character, so an escaped parenthesis is not counted.
        /// </summary>
        private static string RemoveComments(string value)
        {
            try
            {
                int _parens = 0;
                
                int _start = -1; //index of the first (
                int _end = -1; //index of the final )

                char _char;
                
                for(int i = 0; i < value.Length; i++)
                {
                    _char = value[i];
                    
                    if(_char == '(')
                    {
                        _parens++;
                    
                        if(_start == -1)
                            _start = i;
                    }

                    if(_char == ')')
                    {
                        _parens--;

                        if(_parens == 0)
                        {
                            _end = i;
                            break;
                        }
                    }
                    
                    if(_char == '\\')
                    {
                        i++;
                    }
                }

                if(_start > -1)
                {
                    // An unclosed comment is removed up to the end of the string.
                    if(_end <= _start)
                        _end = value.Length - 1;

                    StringBuilder _builder = new StringBuilder(value);
                    _builder.Remove(_start, _end - _start + 1);

                    return RemoveComments(_builder.ToString());
                }
            }
            catch
            {
                //not expected, but if it does happen we just want the raw string
            }

            return value;
        }

        /// <summary>
        /// Turns every whitespace character, such as tabs and line breaks, into a plain space so
        /// the colon step only has to handle spaces.
        /// </summary>
        private static string ConvertToWhitespace(string value)
        {
            StringBuilder builder = new StringBuilder(value);

            for(int i = 0; i < builder.Length; i++)
            {
                if(Char.IsWhiteSpace(builder[i]))
                    builder[i] = ' ';
            }

            return builder.ToString();
        }

        private static string ConvertIllegalChars(string value)
        {
            if((value.IndexOf(": ") > -1) || (value.IndexOf(" :") > -1))
            {
                // Each Replace pass removes one space per colon, so the loops repeat; "10  : 00"
                // becomes "10  :00", then "10 :00", then "10:00".
                StringBuilder builder = new StringBuilder(value);

                while(builder.ToString().IndexOf(": ") > -1) builder.Replace(": ", ":");
                while(builder.ToString().IndexOf(" :") > -1) builder.Replace(" :", ":");

                return builder.ToString();
            }

            return value;
        }
    }
}
