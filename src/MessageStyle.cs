/*
 * Holds the view's font, colours and background-image settings and turns them into the host CSS
 * string that MessageView hands to the browser from GetHostInfo. Every setter marks the CSS dirty,
 * and GetCss rebuilds it lazily on the next read, so a batch of changes costs one rebuild. The two
 * public flags are not part of the CSS; the host reads them directly and turns them into browser
 * UI flags.
 */
namespace ixletor.MessageView
{
	#region Using Directives
	using System;
	using System.Text;
	using System.Drawing;
	#endregion
	
	[Serializable()]
	internal class MessageStyle
	{
		public MessageStyle()
		{
			// Takes default values
			this.show3DBorderEnabled=true;
			this.autoScrollEnabled=true;
		}
		
		private System.Drawing.Font font;
		private System.String css;
		private System.Drawing.Color textColor;
		private System.Drawing.Color backColor;
		private System.String backgroundSource;
		/// <summary>
		/// Starts true so the first GetCss call builds the string; only BuildCss clears it.
		/// </summary>
		private System.Boolean cssDirty=true;
		private ixletor.MessageView.RepeatMode repeatMode=ixletor.MessageView.RepeatMode.Repeat;
		public System.Boolean show3DBorderEnabled;
		/// <summary>
		/// Neither flag changes the CSS, so assigning them leaves cssDirty untouched.
		/// </summary>
		public System.Boolean autoScrollEnabled;
		
		// Methods
		private void BuildCss()
		{
			// Build the CSS string
			StringBuilder csstemp=new StringBuilder(this.BuildBodyCss());
			// Body colours come first, then the font rule for the same selector. BuildFontCss
			// reads the font, so a font must be set before the first GetCss call.
			csstemp.Append(this.BuildFontCss("body"));
			this.cssDirty=false;
			this.css=csstemp.ToString();
		}

		// Properties
		public System.String GetCss()
		{
			// Create if needed
			if (this.cssDirty)
			{
				this.BuildCss();
			}
			return this.css;
		}

		public System.String GetBackgroundSource()
		{
			return this.backgroundSource;
		}

		public void SetBackgroundSource(System.String value)
		{
			this.backgroundSource=value;
			this.cssDirty=true;
		}

		public ixletor.MessageView.RepeatMode GetRepeatMode()
		{
			return this.repeatMode;
		}

		public void SetRepeatMode(ixletor.MessageView.RepeatMode value)
		{
			this.repeatMode=value;
			this.cssDirty=true;
		}
		
		public System.Drawing.Font GetFont()
		{
			return this.font;
		}

		public void SetFont(System.Drawing.Font value)
		{
			this.font=value;
			this.cssDirty=true;
		}
		
		public System.Drawing.Color GetTextColor()
		{
			return this.textColor;
		}

		public void SetTextColor(System.Drawing.Color value)
		{
			this.textColor=value;
			this.cssDirty=true;
		}
		
		public System.Drawing.Color GetBackColor()
		{
			return this.backColor;
		}

		public void SetBackColor(System.Drawing.Color value)
		{
			this.backColor=value;
			this.cssDirty=true;
		}
		
		/// <summary>
		/// Indexed by the RepeatMode value, so its order must match the enum: Repeat=0 gives
		/// "repeat", NoRepeat=1 gives "no-repeat", RepeatY=3 gives "repeat-y".
		/// </summary>
		private static readonly System.String[] RepeatCss={"repeat","no-repeat","repeat-x","repeat-y"};

		private System.String BuildBodyCss()
		{
			StringBuilder csstemp = new StringBuilder("body{word-wrap:break-word;");
			// Black text adds no colour rule. Any other colour is written as six hex digits, e.g.
			// R=255,G=0,B=0 gives "color:#FF0000;".
			if (this.textColor!=Color.Black)
			{
				csstemp.Append("color:#"+this.textColor.R.ToString("X2")+this.textColor.G.ToString("X2")+this.textColor.B.ToString("X2")+";");
			}
			// The back colour, repeat mode and background source make the rule; without a source
			// the default image's key is used, e.g. "background:#FFFFFF no-repeat url(...K...)".
			csstemp.Append("background:#"+this.backColor.R.ToString("X2")+this.backColor.G.ToString("X2")+this.backColor.B.ToString("X2")+" "+RepeatCss[(int)this.repeatMode]+" url(\"cid:load-mviewimag:"+(this.backgroundSource==null ? "320C067B957A428C95671F646CCF87D9" : this.backgroundSource)+"\");");
			csstemp.Append("}");
			return csstemp.ToString();
		}
		
		private System.String BuildFontCss(System.String selector)
		{
			StringBuilder csstemp=new StringBuilder(selector);
			// The invariant culture keeps a point as the decimal separator on every locale, e.g.
			// 10.5F gives "font-size:10.5pt;".
			csstemp.Append(" {font-size:"+this.font.SizeInPoints.ToString(System.Globalization.CultureInfo.InvariantCulture)+"pt;");
			if ((this.font.Style & FontStyle.Bold)==FontStyle.Bold)
			{
				csstemp.Append("font-weight:bold;");
			}
			if ((this.font.Style & FontStyle.Italic)==FontStyle.Italic)
			{
				csstemp.Append("font-style:italic;");
			}
			// A font both struck out and underlined gets both in one text-decoration rule.
			if ((this.font.Style & (FontStyle.Strikeout | FontStyle.Underline))==(FontStyle.Strikeout | FontStyle.Underline))
			{
				csstemp.Append("text-decoration:line-through underline;");
			}
			else if ((this.font.Style & FontStyle.Strikeout)==FontStyle.Strikeout)
			{
				csstemp.Append("text-decoration:line-through;");
			}
			else if ((this.font.Style & FontStyle.Underline)==FontStyle.Underline)
			{
				csstemp.Append("text-decoration:underline;");
			}
			// Regular Courier New at 10pt ends as "body {font-size:10pt;font-family:'Courier
			// New',monospace}", with monospace as the fallback family.
			csstemp.Append("font-family:'" + this.font.FontFamily.Name + "',monospace");
			csstemp.Append("}");
			return csstemp.ToString();
		}
	}
}
