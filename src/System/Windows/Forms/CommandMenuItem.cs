namespace System.Windows.Forms
{
	/// <summary>
	/// A menu item that carries the ID of the browser command it runs.
	/// </summary>
	internal class CommandMenuItem : MenuItem
	{
		public int CommandId;

		public CommandMenuItem(int commandId)
		{
			CommandId = commandId;
		}
	}
}
