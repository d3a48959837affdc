/*
 * Answers browser requests for one URL scheme by picking a source stream from the URL and handing
 * its bytes back in chunks. Start parses the URL. A 14-character command at index 4, followed by a
 * colon, selects a tracked image, an error page, the result of sending an error report or an
 * embedded resource; any other URL is looked up as a message part. Read reports the MIME type
 * once, copies data into the caller's buffer and signals completion. Terminate releases the sink
 * and closes the stream. ProtocolFactory wraps a new handler for each instance request.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Resources;

using ixletor.MessageView.MimeParts;

namespace ixletor.MessageView
{
	/// <summary>
	/// Serves message parts, images, resources and error pages to the browser.
	/// </summary>	
	internal class MessageProtocolHandler : IInternetProtocol
	{
		Stream dataStream					= null;
		string command						= null;
		string mimeType						= null;
		MimeMessageRFC822 message			= null;
		IInternetProtocolSink sink			= null;
		long totalBytesRead					= 0;
		long contentLength					= 0;
		bool downloadFinished				= false;
		bool mimeTypeReported				= false;
		byte[] readBuffer						= new byte[4096];

		public MessageProtocolHandler()
		{
		}

		#region IInternetProtocol implementation

		void IInternetProtocol.Start(string szUrl, IInternetProtocolSink pSink, IntPtr pOIBindInfo, int grfPI, IntPtr dwReserved)
		{
			sink = pSink;
			
			MimePart part = null;
			bool handled = false;
			
			/*
			 * Commands are 14 characters long, follow the four character scheme
			 * prefix and are terminated by a colon followed by the key.
			 */
			if (szUrl.Length > 18 && szUrl[18] == ':')
			{
				// For "xxx:load-mviewimag:K1", index 18 is the colon, the command is
				// "load-mviewimag" and the key from index 19 is "K1".
				command = szUrl.Substring(4, 14);
				handled = true;

				switch(command)
				{
					case "load-mviewimag":
						ImageStream image = (ImageStream)MessageView.ImageTracker[szUrl.Substring(19)];
						// ResetForReading throws unless the image was rewound by the Close of an
						// earlier request.
						image.ResetForReading();
						dataStream = image;
						mimeType = image.ContentType;
						break;
					case "show-exception":
						dataStream = new ErrorPageStream((MessageViewException)MessageView.ErrorLogger[szUrl.Substring(19)]);
						mimeType = "text/html";								
						break;
					case "send-exception":
						MessageViewException ex = (MessageViewException)MessageView.ErrorLogger[szUrl.Substring(19)];
						
						// A missing exception also yields the success page.
						if (ex == null || MessageViewException.TrySend(ex))
							dataStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ixletor.MessageView.Resources.SendSuccess.html");
						else
							dataStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ixletor.MessageView.Resources.SendError.html");
						mimeType = "text/html";
						break;							
					case "load-mresource":
						// Split gives scheme, command, MIME type and resource name, so
						// "xxx:load-mresource:image/png:Blank.png" serves the resource Blank.png
						// as image/png.
						string[] parts = szUrl.Split(':');	
						dataStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ixletor.MessageView.Resources." + parts[3]);
						mimeType = parts[2];
						break;
					default:
						handled = false;
						break;
				}
			}

			if (!handled)
			{
				// This is a MIME part request.
				string key = szUrl.Substring(4).Trim();
				// Any other URL is a part key: everything after the four-character prefix,
				// trimmed. The same key finds the message and then the part inside it; if either
				// is missing, the call fails with an object-not-found HRESULT.
				if ((message = (MimeMessageRFC822)MessageView.MessageTracker[key]) == null ||
					(part = message[key]) == null)
					/* Something has gone very wrong. */							
					Marshal.ThrowExceptionForHR(ComConstants.ErrorObjectNotFound);
				
				dataStream = part.GetStream();
				mimeType = part.ContentType.Value;
			}

			// A stream that cannot seek reports a content length of 0.
			contentLength = (dataStream.CanSeek)? dataStream.Length : 0;
			// All data is announced at once, so the browser starts calling Read.
			sink.ReportData(BSCF.DataFullyAvailable | BSCF.AvailableDataSizeUnknown, 0, 0);
		}

		void IInternetProtocol.Continue(ref int pProtocolData)
		{
			/* This never occurs. */
			Marshal.ThrowExceptionForHR(ComConstants.ErrorNotImplemented);
		}

		void IInternetProtocol.Abort(int hrReason, int dwOptions)
		{
			if (sink != null) sink.ReportResult(hrReason, 0, null);				
		}

		void IInternetProtocol.Terminate(int dwOptions)
		{
			if (sink != null) 
			{
				System.Runtime.InteropServices.Marshal.ReleaseComObject(sink);
				sink = null;
			}
			
			// Closing an ImageStream only rewinds it, so the same image can be requested again.
			if (dataStream != null) dataStream.Close();
			dataStream = null;			
		}

		void IInternetProtocol.Suspend()
		{
			Marshal.ThrowExceptionForHR(ComConstants.ErrorNotImplemented);
		}
		
		void IInternetProtocol.Resume()
		{
			Marshal.ThrowExceptionForHR(ComConstants.ErrorNotImplemented);
		}
		
		void IInternetProtocol.Seek(long dlibMove, int dwOrigin, out long plibNewPosition)
		{
			plibNewPosition = 0;
			Marshal.ThrowExceptionForHR(ComConstants.ErrorFail);
		}
		
		void IInternetProtocol.LockRequest(int dwOptions)
		{			
		}
		
		void IInternetProtocol.UnlockRequest()
		{
		}
		
		int IInternetProtocol.Read(IntPtr pv, int cb, out int pcbRead)
		{
			if (mimeTypeReported == false)
			{
				// The MIME type is reported once, before the first bytes.
				sink.ReportProgress(BINDSTATUS.MimeTypeAvailable, mimeType);
				sink.ReportProgress(BINDSTATUS.VerifiedMimeTypeAvailable, mimeType);
				mimeTypeReported = true;
			}
			
			// The buffer only grows, to fit the largest request seen so far.
			if (cb > readBuffer.Length) 
			{
				readBuffer = new byte[cb];
			}
			totalBytesRead+=	pcbRead = dataStream.Read(readBuffer, 0, cb);				
			
			// A full read signals more data with the running total, and a short read is taken as
			// the last chunk. For a 5000-byte stream and 4096-byte requests the reads return 4096
			// (intermediate), then 904 (last), then 0, which reports the result once and returns
			// S_FALSE.
			if (pcbRead > 0)
			{				
				if (pcbRead == cb)
				{
					sink.ReportData(BSCF.IntermediateDataNotification | BSCF.AvailableDataSizeUnknown, (uint)totalBytesRead, 0);					
				}
				else
				{
					sink.ReportData(BSCF.LastDataNotification | BSCF.AvailableDataSizeUnknown, (uint)contentLength, 0);
				}
				Marshal.Copy(readBuffer, 0, pv, pcbRead);
				return 0; //S_OK
			} 
			else
			{
				if (downloadFinished != true)
				{
					sink.ReportResult(0, 0, null);
					downloadFinished = true;
				}
				return 1; //S_FALSE
			}
		}

		#endregion

		public static System.Guid ClassId = typeof(MessageProtocolHandler).GUID;
		public static ProtocolFactory Factory = new ProtocolFactory();
	}

	internal class ProtocolFactory : IClassFactory
	{
		[DllImport("urlmon.dll", EntryPoint = "CoInternetGetSession", PreserveSig = false)]
		public static extern void CoInternetGetSession(uint dwSessionMode, out IInternetSession ppIInternetSession, uint dwReserved);

		void IClassFactory.CreateInstance(IntPtr pUnkOuter, ref Guid riid, out IntPtr ppvObject)
		{
			// handlerUnknown is cleared at the end of each successful call, so every instance
			// request wraps a new handler.
			if (handlerUnknown == IntPtr.Zero)
			{
				handlerUnknown = Marshal.GetIUnknownForObject(new MessageProtocolHandler());
			}
			Marshal.QueryInterface(handlerUnknown, ref riid, out ppvObject);
			if (ppvObject == IntPtr.Zero)
			{
				throw new InvalidCastException();
			}
			// Releases the reference that GetIUnknownForObject added, leaving the caller with only
			// the one from QueryInterface.
			Marshal.Release(handlerUnknown);
			handlerUnknown = IntPtr.Zero;
		}

		void IClassFactory.LockServer([MarshalAs(UnmanagedType.Bool)] bool fLock)
		{
		}

		private IntPtr handlerUnknown = IntPtr.Zero;

		public ProtocolFactory()
		{
		}
	}
}
