/*
 * Wraps an unexpected internal exception with a fixed message and a random reference string, and
 * can post the wrapped exception's text to a fixed web address. The reference string survives
 * serialization through GetObjectData and the serialization constructor.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Forms;

namespace ixletor.MessageView
{
    [Serializable]
    public sealed class MessageViewException : ApplicationException
    {
        private string _refString;

        //Wraps an exception so that it can be reported with Send.
        internal MessageViewException(Exception value) : base("An unexpected error occured in MessageView. Please report the error by using the Send method of the MessageViewException.", value is MessageViewException ? value.InnerException : value)
        {
            // When the wrapped exception is itself a MessageViewException, its inner exception is
            // used, so wrapping twice adds no extra layer. The reference is a new GUID in "N"
            // form, 32 hex digits without hyphens.
            _refString = Guid.NewGuid().ToString("N");
        }

        private MessageViewException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Reads the same "ReferenceString" key that GetObjectData writes; the two names must
            // match.
            _refString = info.GetString("ReferenceString");
        }

        public void Send()
        {
            MessageViewException.TrySend(this);
        }
        
        /// <summary>Sets the SerializationInfo object. This is returned by base classes.</summary>
        /// <param name="info">The set of properties to be returned by GetObjectData.</param>
        /// <param name="context">The StreamingContext passed to GetObjectData.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("ReferenceString", _refString);
        }

        //PROPERTIES internal
        internal string ReferenceString { get { return _refString; } }

        //METHODS internal
        internal static bool TrySend(MessageViewException ex)
        {
            try
            {
                using (var _uploader = new WebClient())
                {
                    var _sendbody = new NameValueCollection();
                    _sendbody.Add("Product", "MessageView");
                    // Sends only the product name and the inner exception's text, encoded as
                    // ASCII, where characters outside ASCII become '?', then as base64. A null
                    // inner exception or any network error makes the method return false.
                    _sendbody.Add("Exception", Convert.ToBase64String(Encoding.ASCII.GetBytes(ex.InnerException.ToString())));

                    _uploader.UploadValues("http://www.reports.example/support/reporterror.php", "POST", _sendbody);
                }
                
                return(true);
            }
            catch
            {
                return(false);
            }
        }
    }
}
