namespace System.Windows.Forms
{
	/// <summary>
	/// A menu item that carries the index of the attachment it refers to.
	/// </summary>
	internal class IndexedMenuItem : MenuItem
	{
		public int AttachmentIndex;

		public IndexedMenuItem(int index)
		{
			AttachmentIndex = index;
		}
	}
}
