/*
 * Carries one header parameter as a name and its raw text, as a plain value type.
 */
namespace ixletor.MessageView.Headers
{
    internal struct HeaderPair
    {
        public string Key;
        public string Data;

        public HeaderPair(string key, string data)
        {
            this.Key = key;
            Data = data;
        }
    }
}
