using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using ixletor.MessageView.Storage;

namespace ixletor.MessageView.Example
{
	/// <summary>
	/// Shows an .eml file the way a host program does: the header panel docked on top, bound to
	/// the message view that fills the rest of the window.
	/// </summary>
	internal static class Program
	{
		[STAThread]
		private static void Main(string[] args)
		{
			Form form = new Form();
			form.Text = "MessageView example - " + args[0];
			form.Size = new System.Drawing.Size(640, 400);
			MessageViewPanel panel = new MessageViewPanel();
			panel.Dock = DockStyle.Top;
			try
			{
				MessageView view = new MessageView();
				view.Dock = DockStyle.Fill;
				form.Controls.Add(view);
				panel.BoundMessageView = view;
				view.ShowMessage(File.OpenRead(args[0]));
			}
			catch (LicenseException refusal)
			{
				// The view refuses with its licence: its message stands in the view's place, and
				// the panel is given the message itself.
				Label label = new Label();
				label.Dock = DockStyle.Fill;
				label.Text = refusal.Message;
				form.Controls.Add(label);
				panel.Show(new MimeMessageRFC822(File.OpenRead(args[0]), new TempFileBackingStore()));
			}
			form.Controls.Add(panel);
			Application.Run(form);
		}
	}
}
