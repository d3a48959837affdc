/*
 * Shows the From, To and Subject of a message in a fixed-height strip, with a button for the
 * message's attachments. MessageViewPanel can bind to a MessageView and redraws the headers each
 * time that view's current message changes, while MessageHeaderPanel lays the header labels out.
 * Attachment menu items draw their own row with the shell icon for the file's extension, taken
 * from a shared cache of the last 16 extensions. Clicking an item writes the part to the internet
 * cache folder and opens it; the save item writes every added part to a chosen folder.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ixletor.MessageView;
using ixletor.MessageView.MimeParts;

namespace ixletor.MessageView
{
	/// <summary>
	/// <see cref="MessageView" />'s accompanying panel control which can show a specific message.
	/// </summary>
	public sealed class MessageViewPanel : System.Windows.Forms.UserControl
	{
		private MessageHeaderPanel messageViewPanelCore1;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The shared icon cache
		/// </summary>
		internal static IconCache SharedIconCache = new IconCache();

		private MessageView boundMessageView;

		/// <summary>
		/// Kept as a single delegate instance so the unsubscribe in BoundMessageView removes
		/// exactly the handler that was added.
		/// </summary>
		private EventHandler messageViewCurrentMessageChanged;


		/// <summary>
		/// Initializes a new message view panel.
		/// </summary>
		public MessageViewPanel() 
		{
			InitializeComponent();

			this.messageViewCurrentMessageChanged = new EventHandler(this.messageView_CurrentMessageChanged);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null) 
			{
				components.Dispose();
			}
			// A disposed panel no longer listens to its view.
			if (disposing)
			{
				// Going through the property detaches the handler from the bound view.
				this.BoundMessageView = null;
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.messageViewPanelCore1 = new MessageHeaderPanel();
			this.SuspendLayout();
			// 
			// messageViewPanelCore1
			// 
			this.messageViewPanelCore1.BackColor = System.Drawing.SystemColors.Control;
			this.messageViewPanelCore1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.messageViewPanelCore1.Location = new System.Drawing.Point(0, 0);
			this.messageViewPanelCore1.Name = "messageViewPanelCore1";
			this.messageViewPanelCore1.Size = new System.Drawing.Size(360, 40);
			this.messageViewPanelCore1.TabIndex = 0;
			// 
			// MessageViewPanel
			// 
			this.Controls.Add(this.messageViewPanelCore1);
			this.Name = "MessageViewPanel";
			this.Size = new System.Drawing.Size(360, 40);
			this.Resize += new EventHandler(this.messageViewPanel_Resize);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Displays a specific message.
		/// </summary>
		/// <param name="message">The message to display.</param>
		public void Show(MimeMessageRFC822 message)
		{
			this.messageViewPanelCore1.ShowMessageHeaders(message);
		}

		/// <summary>
		/// Gets or sets the MessageView control which this panel is bound to.
		/// </summary>
		/// <value>The MessageView control to which this panel is bound.</value>
		public MessageView BoundMessageView
		{
			get
			{
				return this.boundMessageView;
			}
			// Unsubscribes from the old view before subscribing to the new one, so rebinding never
			// leaves two views feeding this panel; setting null simply detaches.
			set
			{
				// remove existing handlers
				if (this.boundMessageView != null)
				{
					this.boundMessageView.CurrentMessageChanged -= this.messageViewCurrentMessageChanged;
				}

				// update binding
				this.boundMessageView = value;
				
				// add new handlers
				if (this.boundMessageView != null)
				{
					this.boundMessageView.CurrentMessageChanged += this.messageViewCurrentMessageChanged;
				}
			}
		}

		private void messageView_CurrentMessageChanged(object sender, EventArgs e)
		{
			// The sender is cast to MessageView, so this handler must only be attached to
			// MessageView events.
			this.messageViewPanelCore1.ShowMessageHeaders(((MessageView)sender).CurrentMessage);
		}

		private void messageViewPanel_Resize(object sender, EventArgs e)
		{
			// Pins the height at 40 after any resize; only the width follows the container.
			this.Height = 40;
		}
	}

	internal class MessageHeaderPanel : System.Windows.Forms.Control
	{
		private AttachmentButton button1;
		private System.Windows.Forms.Label fromLabel;
		private System.Windows.Forms.Label toLabel;
		private System.Windows.Forms.Label subjectLabel;
		private TrimmedLabel subjectData;
		private TrimmedLabel toData;
		private TrimmedLabel fromData;
		
		private System.ComponentModel.Container components = null;

		public MessageHeaderPanel()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MessageHeaderPanel));
			this.subjectData = new TrimmedLabel();
			this.toData = new TrimmedLabel();
			this.fromData = new TrimmedLabel();
			this.subjectLabel = new Label();
			this.toLabel = new Label();
			this.fromLabel = new Label();
			this.button1 = new AttachmentButton();
			this.SuspendLayout();
			// 
			// fromData
			// 
			this.fromData.Location = new System.Drawing.Point(48, 4);
			this.fromData.Name = "fromData";
			this.fromData.TabIndex = 10;
			this.fromData.Size = new System.Drawing.Size(100, 14);
			// 
			// toData
			// 
			this.toData.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.toData.Size = new System.Drawing.Size(100, 14);
			this.toData.TabIndex = 12;
			this.toData.Location = new System.Drawing.Point(253, 4);
			this.toData.Name = "toData";
			// 
			// subjectData
			// 
			this.subjectData.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.subjectData.Size = new System.Drawing.Size(296, 14);
			this.subjectData.TabIndex = 14;
			this.subjectData.Location = new System.Drawing.Point(60, 22);
			this.subjectData.Name = "subjectData";
			// 
			// subjectLabel
			// 
			this.subjectLabel.AutoSize = true;
			this.subjectLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.subjectLabel.Location = new System.Drawing.Point(5, 22);
			this.subjectLabel.Name = "subjectLabel";
			this.subjectLabel.TabIndex = 13;
			this.subjectLabel.Text = "Subject:";
			this.subjectLabel.Size = new System.Drawing.Size(49, 16);
			// 
			// toLabel
			// 
			this.toLabel.AutoSize = true;
			this.toLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.toLabel.Location = new System.Drawing.Point(146, 4);
			this.toLabel.Name = "toLabel";
			this.toLabel.TabIndex = 11;
			this.toLabel.Text = "To:";
			this.toLabel.Size = new System.Drawing.Size(22, 16);
			// 
			// fromLabel
			// 
			this.fromLabel.AutoSize = true;
			this.fromLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.fromLabel.Location = new System.Drawing.Point(5, 4);
			this.fromLabel.Name = "fromLabel";
			this.fromLabel.TabIndex = 9;
			this.fromLabel.Text = "From:";
			this.fromLabel.Size = new System.Drawing.Size(36, 16);
			// 
			// button1
			// 
			this.button1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.button1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.button1.Image = ((System.Drawing.Image)(resources.GetObject("button1.Image")));
			this.button1.Location = new System.Drawing.Point(404, 1);
			this.button1.SetMessage(null);
			this.button1.Name = "button1";
			this.button1.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.button1.Size = new System.Drawing.Size(42, 38);
			this.button1.TabIndex = 8;
			// 
			// MessageHeaderPanel
			// 
			this.Controls.Add(this.button1);
			this.Controls.Add(this.fromLabel);
			this.Controls.Add(this.fromData);
			this.Controls.Add(this.toLabel);
			this.Controls.Add(this.toData);
			this.Controls.Add(this.subjectLabel);
			this.Controls.Add(this.subjectData);
			this.Resize += new EventHandler(this.messageViewerPanel_Resize);
			this.Size = new System.Drawing.Size(448, 40);
			this.ResumeLayout(false);
		}
		#endregion

		private void button1_MouseDown(object sender, MouseEventArgs e)
		{			
			if (e.Button == MouseButtons.Left)
			{
				this.button1.ContextMenu.Show(this, new System.Drawing.Point(this.button1.Left, this.button1.Top + this.button1.Height));				
			}		
		}

		public void ShowMessageHeaders(MimeMessageRFC822 message)
		{
			// A null message leaves the previous headers on screen.
			if (message == null) return;
			// The panel stays hidden while the labels are moved and resized.
			this.Visible = false;

			// AutoSize lets the label grow to fit its text so its natural width can be read. That
			// width is then clamped to half the panel less the label's left edge: at width 448 and
			// Left 48 the limit is 176, so a 250-pixel address is cut to 176.
			this.fromData.AutoSize = true;
			this.fromData.Text = message.From.ToString();
			int width = Math.Min(this.fromData.Width, this.Width/2-this.fromData.Left);
			this.fromData.AutoSize = false;
			this.fromData.Width = width;
			// The To label and its value each follow 8 pixels after the item before them. With a
			// From width of 176 and a To label width of 22, the label sits at 232 and the value at
			// 262, leaving 404 - 262 = 142 pixels before the button.
			this.toLabel.Left = this.fromData.Left + this.fromData.Width + 8;
			this.toData.Left = this.toLabel.Left + this.toLabel.Width + 8;
			this.toData.Width = this.button1.Left - this.toData.Left;
			this.toData.Text = message.To.ToString();
			
			// The subject runs from its fixed left edge up to the attachment button.
			this.subjectData.Width = this.button1.Left - this.subjectData.Left;
			this.subjectData.Text = message.Subject;

			this.Visible = true;

			// The button gets the same message, so its menu matches the headers shown.
			this.button1.SetMessage(message);
			this.ResumeLayout(true);			
		}

		private void messageViewerPanel_Resize(object sender, EventArgs e)
		{
		}		
	}
	#region Attachment Menu Stuff

	/// <summary>
	/// Contains methods for preview attachments. Acts like a singleton.
	/// </summary>
	internal class IconCache
	{
		// Constants that we need in the function call
		private const uint SHGFI_ICON = 0x100;
		private const uint SHGFI_LARGEICON = 0x0; // 'Large icon
		private const uint SHGFI_SMALLICON = 0x1; // 'Small icon
		private const uint SHGFI_USEFILEATTRIBUTES = 16;

		// This structure will contain information about the file
		private struct ShellFileInfo
		{
			// Handle to the icon representing the file
			public IntPtr IconHandle;
			// Index of the icon within the image list
			public IntPtr IconIndex;
			// Various attributes of the file
			public uint Attributes;
			// Path to the file
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=260)]
			public string DisplayName;
			// File type
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=80)]
			public string TypeName;
		};
	
		// Gets information about an object
		[DllImport("shell32.dll")]
		private static extern IntPtr SHGetFileInfo(string pszPath,
			uint dwFileAttributes,ref ShellFileInfo psfi,
			uint cbfileInfo,uint uFlags);

		// Destroys an icon and frees any memory the icon occupied
		[DllImport("user32.dll")]
		private static extern bool DestroyIcon(IntPtr hIcon);

		/// <summary>
		/// bmp, hImgSmall and shinfo are reused by every lookup instead of being locals, and bmp is
		/// cleared at the start of each one.
		/// </summary>
		private System.Drawing.Bitmap bmp;
		
		private IntPtr hImgSmall;

		private ShellFileInfo shinfo = new ShellFileInfo();

		/// <summary>
		/// Holds up to 16 CacheEntry pairs of icon and lowercase extension, in insertion order; a
		/// growth factor of 1 is the smallest a Queue accepts.
		/// </summary>
		System.Collections.Queue extensionRecords = new System.Collections.Queue(16,1);

		public IconCache() {}

		public Bitmap this[string file]
		{
			get
			{	
				bmp = null;
				
				// check our extension cache. We do this because
				// getting the icon is a (very) costly operation.
				string extension = new System.IO.FileInfo(file).Extension.ToLower();
				// A linear search that compares at most 16 entries.
				foreach(CacheEntry record in extensionRecords)
				{	
					if (record.Key == extension)
					{
						bmp = (Bitmap)record.Value;
						break;
					}
				}
				// if we didn't find it in the cache, get icon manually
				if (bmp == null)
				{
					// Get the file's information
					hImgSmall = SHGetFileInfo(file,0,
						ref shinfo,
						(uint)Marshal.SizeOf(shinfo),
						SHGFI_ICON|
						SHGFI_SMALLICON|
						SHGFI_USEFILEATTRIBUTES);
			
					// SHGFI_USEFILEATTRIBUTES makes the shell answer from the name alone, so the
					// file does not have to exist. The icon handle it places in shinfo is turned
					// into a Bitmap here.
					bmp = Bitmap.FromHicon(shinfo.IconHandle);
					// The icon handle is freed once the Bitmap has been built from it.
					DestroyIcon(shinfo.IconHandle);

					// When the queue is full the oldest extension is dropped first, so the 17th
					// distinct extension evicts the first one cached.
					if (extensionRecords.Count==16) extensionRecords.Dequeue();
					extensionRecords.Enqueue(new CacheEntry(bmp, extension));
				}
				return bmp;
			}
		}
	}

	internal class AttachmentMenuItem : System.Windows.Forms.MenuItem
	{
		public MimePart mimePart;
		private System.Drawing.Image image;

		public AttachmentMenuItem(MimePart part)
		{
			this.mimePart = part;
			string file = part.Filename;
						
			// Invalid characters are stripped because Path.GetFileName below throws on them. Each
			// one is first replaced by a null character and the nulls are then removed, so
			// "a<b.txt" becomes "a\0b.txt" and then "ab.txt".
			if (file.IndexOfAny(System.IO.Path.InvalidPathChars) > -1)
			{
				System.Text.StringBuilder basePath = new System.Text.StringBuilder(file);
				//remove invalid path chars from basePath
				foreach(char invalidChar in System.IO.Path.InvalidPathChars)
				{
					// The removal loop that follows steps i back after each removal, so a
					// character that shifts into the freed slot is checked too, as with two
					// adjacent nulls.
					basePath.Replace(invalidChar, '\0');
				}
				// remove nulls
				for(int i=0; i<basePath.Length; i++)
					if (basePath[i]=='\0')
						basePath.Remove(i--, 1);
			
				file = basePath.ToString();
			}

			// The menu text is the bare file name, and OnClick also uses it as the name of the
			// file it writes.
			this.Text = System.IO.Path.GetFileName(file);					
			// Icons come from the shared cache keyed by extension, so parts with the same
			// extension share one Bitmap.
			this.image = MessageViewPanel.SharedIconCache[file];
			this.DrawItem += new DrawItemEventHandler(this.PreviewMenu_DrawItem);
			this.MeasureItem += new MeasureItemEventHandler(this.PreviewMenu_MeasureItem);
			// Owner drawing makes the two handlers above responsible for the item's size and
			// painting.
			this.OwnerDraw = true;
		}

		private void PreviewMenu_DrawItem(object sender, DrawItemEventArgs e)
		{
			System.Drawing.Font menuFont = System.Windows.Forms.SystemInformation.MenuFont;
			System.Drawing.SolidBrush TextBrush = null;

			// Set Brush color depending on property of menu
			if( !this.Enabled )
				TextBrush = new SolidBrush(System.Drawing.SystemColors.GrayText); 
			else if( (e.State & DrawItemState.Selected) > 0 )
				TextBrush = new SolidBrush(System.Drawing.SystemColors.HighlightText);
			else
				TextBrush = new SolidBrush(System.Drawing.SystemColors.MenuText);
    
			// Set String format flags
			System.Drawing.StringFormat strFormat = new System.Drawing.StringFormat();
			strFormat.LineAlignment = System.Drawing.StringAlignment.Center;

			// The icon sits 4 pixels in from the left and is centred vertically, so in a 24-pixel
			// row a 16-pixel icon starts 4 pixels down.
			Rectangle imageRect = e.Bounds;
			imageRect.Width = this.image.Width;
			imageRect.Height = this.image.Height;
			imageRect.X = imageRect.X + 4;
			imageRect.Y = imageRect.Y + (e.Bounds.Height - imageRect.Height) / 2;
				
			Rectangle textRect = e.Bounds;
			// With bounds starting at X 0 and a 16-pixel icon, the text begins at 0 + 4 + 16 + 4 =
			// 24.
			textRect.X = textRect.X + imageRect.X + imageRect.Width + 4;
				
			// Draw item background
			if( (e.State & DrawItemState.Selected) > 0 )
			{
				e.Graphics.FillRectangle(System.Drawing.SystemBrushes.Highlight, e.Bounds);
			}
			else
			{
				e.Graphics.FillRectangle(System.Drawing.SystemBrushes.Menu, e.Bounds);
			}
	    
			// Draw icon
			e.Graphics.DrawImage(this.image, imageRect);
	    		
			// Draw string
			e.Graphics.DrawString(this.Text, menuFont, TextBrush, textRect, strFormat);
			// The brush and format are created for each paint and disposed here; the menu font
			// comes from SystemInformation and is left alone.
			TextBrush.Dispose();
			strFormat.Dispose();
		}

		private void PreviewMenu_MeasureItem(object sender, MeasureItemEventArgs e)
		{
			System.Drawing.Font menuFont = System.Windows.Forms.SystemInformation.MenuFont;
			System.Drawing.StringFormat strFormat = new System.Drawing.StringFormat();
			System.Drawing.SizeF size = e.Graphics.MeasureString(Text, menuFont, 1000, strFormat);
			strFormat.Dispose();
			// Width is the text width plus the icon width plus 16 pixels of padding, and height is
			// the taller of text and icon plus 8. Text of 80.3 by 13.6 with a 16-pixel icon gives
			// 81 + 16 + 16 = 113 by 16 + 8 = 24.
			e.ItemWidth = (int)Math.Ceiling(size.Width) + image.Width + 16;
			e.ItemHeight = Math.Max((int)Math.Ceiling(size.Height), image.Height) + 8;
		}

		protected override void OnClick(EventArgs e)
		{
			// Any failure while writing or opening the file is caught and dropped, and the Click
			// event is still raised afterwards.
			try
			{
				// The file is written to the internet cache folder under the menu text as its name
				// and then opened through the shell.
				string path = Environment.GetFolderPath(Environment.SpecialFolder.InternetCache) + @"\" + this.Text;
				mimePart.WriteToFile(path);
				System.Diagnostics.Process.Start(path);
			}
			catch
			{
				// this isn't fantastic, but things go wrong and it doesn't detract from the message and can usually be saved some other way				
			}
			base.OnClick (e);
		}
	}

	internal class SaveAttachmentsMenuItem : MenuItem
	{
		System.Collections.ArrayList parts = new System.Collections.ArrayList();

		public SaveAttachmentsMenuItem()
		{
			this.Text = "Save attachments...";
		}

		public void AddPart(MimePart part)
		{
			parts.Add(part);
		}

		protected override void OnClick(EventArgs e)
		{
			System.Windows.Forms.FolderBrowserDialog fbd = new FolderBrowserDialog();
			fbd.ShowDialog();
			
			// An empty path, as when no folder was chosen, writes nothing.
			if (fbd.SelectedPath != null && fbd.SelectedPath.Length > 0)
			{
				// Adds a trailing backslash so the file name can be appended directly.
				if (fbd.SelectedPath[fbd.SelectedPath.Length-1] != '\\')
				{
					fbd.SelectedPath = fbd.SelectedPath + '\\';
				}
				foreach(MimePart part in parts)
				{
					part.WriteToFile(fbd.SelectedPath + AttachmentFileName(part.Filename));
				}
			}
			fbd.Dispose();
            			
			base.OnClick (e);
		}

		/// <summary>
		/// Removes invalid path characters and then keeps only the last path segment, so directory
		/// parts in the name are dropped: "..\x&lt;y.doc" becomes "xy.doc".
		/// </summary>
		private static string AttachmentFileName(string filename)
		{
			System.Text.StringBuilder name = new System.Text.StringBuilder(filename);
			foreach(char invalidChar in System.IO.Path.InvalidPathChars)
			{
				name.Replace(invalidChar.ToString(), string.Empty);
			}
			return System.IO.Path.GetFileName(name.ToString());
		}
	}
	#endregion
}
