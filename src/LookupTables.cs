namespace ixletor.MessageView
{
	/// <summary>
	/// Shared static tables that map a name to its case in a switch. Each stays null until the
	/// method that reads it builds it on first use.
	/// </summary>
	internal class LookupTables
	{
		internal static System.Collections.Hashtable SubTypeExtensions;
		internal static System.Collections.Hashtable HeaderParsers;
		internal static System.Collections.Hashtable HeaderDefaults;
	}
}
