/// <summary>
/// Shared static tables. Nothing shown here creates them, so they stay null until other code
/// assigns them.
/// </summary>
internal class ObjectCaches
{
	internal static System.Collections.Hashtable ServiceTable;
	internal static System.Collections.Hashtable ControlTable;
	internal static System.Collections.Hashtable ClassTable;
}
