/*
 * Wraps several data sources as read-only streams for the browser. StreamAdapter refuses writes.
 * ErrorPageStream fills an embedded HTML template with an exception's details. ImageStream saves
 * an image into a buffer stream and reports its MIME type. ImageStream's Close only rewinds, so
 * one tracked image can be served again and again, and ResetForReading checks that it sits at
 * position 0 before each use.
 */
using System;
using System.Text;
using System.IO;
using IO=System.IO;

using ixletor.MessageView.Storage;

namespace ixletor.MessageView
{
	#region Work Horse Stream

	internal class StreamAdapter : DelegatingStream
	{
	
		public StreamAdapter(Stream s) : base(s){}

		public override bool CanRead
		{
			get
			{
				return true;
			}
		}

		public override bool CanWrite
		{
			get
			{
				return false;
			}
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException();
		}
	}
		
	#endregion

	#region Exception Stream
	internal class ErrorPageStream: DelegatingStream
	{
		private Exception exception;
		public ErrorPageStream(MessageViewException ex) : base(IO.Stream.Null)
		{
			// With a null exception the base's null stream stays the source, so reads return
			// nothing.
			if ((exception = ex) == null) return;

			System.Text.StringBuilder html;
			using (IO.StreamReader reader = new IO.StreamReader(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ixletor.MessageView.Resources.ErrorPage.html")))
			{
				html = new System.Text.StringBuilder(reader.ReadToEnd());
			}
			
			// Each placeholder token is replaced everywhere it occurs in the template; e.g.
			// MESSAGEVIEWEXCEPTIONTYPE becomes the exception's short type name.
			html.Replace("MESSAGEVIEWEXCEPTIONTYPE", ex.GetType().Name);
			html.Replace("MESSAGEVIEWEXCEPTIONINFO", ex.ToString());
			html.Replace("MESSAGEVIEWEXCEPTIONGUID", ex.ReferenceString);

			inner = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(html.ToString()));			
		}
	}
	#endregion

	#region Image Stream	
	internal class ImageStream : StreamAdapter, IDisposable
	{
		protected string mimeType;
		public ImageStream() : base(null) {}
		public ImageStream(System.Drawing.Image image) : base(new HybridStream(System.Guid.Empty,8192))
		{
			// A null image leaves the buffer empty and ContentType null.
			if (image != null) image.Save(this.inner, image.RawFormat);			
			this.inner.Close();
			((HybridStream)this.inner).Reopen();
			if (image != null) mimeType = MimeUtil.MimeTypeForImage(image.RawFormat);
		}

		/// <summary>
		/// Rewinds instead of closing, so the buffer stays readable for the next request that
		/// serves the same image.
		/// </summary>
		public override void Close()
		{
			this.inner.Seek(0, IO.SeekOrigin.Begin);
		}

		public void ResetForReading()
		{
			// Only checks and never rewinds; it throws if the previous reader did not call Close,
			// which does the rewinding.
			if (this.inner.Position != 0) throw new NotSupportedException("Stream must be closed before resetting");
		}
		
		public string ContentType
		{			
			get
			{
				return mimeType;
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			((HybridStream)this.inner).Dispose();
		}
		#endregion
	}

	/// <summary>
	/// The default background image, a blank placeholder shipped as the resource Blank.png.
	/// </summary>
	internal class BlankImageStream : ImageStream
	{
		public BlankImageStream() : base(System.Drawing.Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ixletor.MessageView.Resources.Blank.png")))
		{
		}
	}
	#endregion
}
