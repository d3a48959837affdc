/*
 * Draws label text on one line, cut with an ellipsis when it does not fit, using a brush kept
 * between paints.
 */
using System;
using System.Drawing;

namespace System.Windows.Forms
{
	internal class TrimmedLabel : Label
	{
		private SolidBrush _txtBrush;

		public TrimmedLabel()
		{
			_txtBrush = new SolidBrush(this.ForeColor);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			using(var _format = new StringFormat(StringFormatFlags.NoWrap))
			{
				_format.Trimming = StringTrimming.EllipsisCharacter;
				e.Graphics.DrawString(this.Text, this.Font, _txtBrush, this.ClientRectangle, _format);
			}
		}

		protected override void OnForeColorChanged(EventArgs e)
		{
			// Keeps the cached brush in step with ForeColor.
			if(this.ForeColor != _txtBrush.Color)
				_txtBrush.Color = this.ForeColor;

			base.OnForeColorChanged (e);
		}
	}
}
