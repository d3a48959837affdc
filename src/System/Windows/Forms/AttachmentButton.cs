/*
 * Draws a flat button that lists a message's attachments in a context menu. SetMessage rebuilds
 * the menu and enables the button only when there are attachments; a click shows the menu at the
 * button's bottom-right corner. Hover and press states are drawn by hand: OnMouseEnter and
 * OnMouseLeave draw straight onto the control, and OnPaint repeats the same looks on each repaint.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace System.Windows.Forms
{
	internal class AttachmentButton : Button
	{
        private bool _contextClick = false;
		private ixletor.MessageView.MimeMessageRFC822 _message;
		private Graphics _g;
		private ContextMenu _cMenu;

		public AttachmentButton()
		{
			// Repaints the whole button when its size changes.
			this.ResizeRedraw = true;
			_cMenu = new System.Windows.Forms.ContextMenu();
		}

		public void SetMessage(ixletor.MessageView.MimeMessageRFC822 value)
		{
			_message = value;

			// A null message or one without attachments disables the button, and the old menu
			// items stay until the next rebuild.
			if(_message != null && _message.Attachments.Count > 0)
			{
				if(_cMenu == null)
					_cMenu = new  System.Windows.Forms.ContextMenu();

				_cMenu.MenuItems.Clear();

				var _allMenu = new ixletor.MessageView.SaveAttachmentsMenuItem();

				foreach(ixletor.MessageView.MimeParts.MimePart _mimeSubPart in _message.Attachments)
				{
                    _cMenu.MenuItems.Add(new ixletor.MessageView.AttachmentMenuItem(_mimeSubPart));
                    _allMenu.AddPart(_mimeSubPart);
                }

                // Adds a separator, then one item that collects every attachment part, after the
                // single-attachment items.
                _cMenu.MenuItems.Add("-");
				_cMenu.MenuItems.Add(_allMenu);

				this.Enabled = true;
			}
			else
				this.Enabled = false;

			this.Invalidate();
		}

		protected override void OnClick(EventArgs e)
		{
			if(this.Enabled)
			{
				// The flag is true only while Show runs, so a mouse-leave raised while the menu is
				// open does not flatten the button.
				_contextClick = true;
				_cMenu.Show(this, new Point(this.Width, this.Height));
				_contextClick = false;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			_g = e.Graphics;

			if(this.Enabled)
			{
				if(this.Capture) // This is the "down" button state
				{
					// Pressed with the pointer still inside: a border with white left and top
					// edges and gray right and bottom edges, and the image in full color;
					// otherwise the flat look with a greyed image.
					if(this.ClientRectangle.Contains(this.PointToClient(Control.MousePosition)))
					{
						using (SolidBrush back = new SolidBrush(this.BackColor)) _g.FillRectangle(back, 1, 1, this.ClientSize.Width - 1, this.ClientSize.Height - 1);

						ControlPaint.DrawBorder(_g, new Rectangle(0, 0, this.Width, this.Height), 
							Color.White, 1, ButtonBorderStyle.Solid, Color.White, 1, ButtonBorderStyle.Solid,
							Color.Gray, 1, ButtonBorderStyle.Solid, Color.Gray, 1, ButtonBorderStyle.Solid);

						_g.DrawImage(this.Image, 4, 3, 32, 32);
						return;
					}
				}

				using (SolidBrush back = new SolidBrush(this.BackColor)) _g.FillRectangle(back, 0, 0, this.ClientSize.Width, this.ClientSize.Height);
				ControlPaint.DrawImageDisabled(_g, this.Image, 4, 3, this.BackColor);
			}
			else
				using (SolidBrush back = new SolidBrush(this.BackColor)) _g.FillRectangle(back, 0, 0, this.ClientSize.Width, this.ClientSize.Height);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			if(this.Enabled)
			{
				// Draws directly instead of invalidating, so the next repaint, e.g. after a
				// resize, shows the flat look again.
				_g = this.CreateGraphics();

				ControlPaint.DrawBorder(_g, new Rectangle(0, 0, this.Width, this.Height), 
					Color.White, 1, ButtonBorderStyle.Solid, Color.White, 1, ButtonBorderStyle.Solid,
					Color.Gray, 1, ButtonBorderStyle.Solid, Color.Gray, 1, ButtonBorderStyle.Solid);
				
				_g.DrawImage(this.Image, 4, 3, 32, 32);
				_g.Dispose();
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			if(this.Enabled && !_contextClick)
			{
				_g = this.CreateGraphics();

				using (SolidBrush back = new SolidBrush(this.BackColor)) _g.FillRectangle(back, 0, 0, this.ClientSize.Width, this.ClientSize.Height);
				ControlPaint.DrawImageDisabled(_g, this.Image, 4, 3, this.BackColor);
				_g.Dispose();
			}
		}
	}
}
