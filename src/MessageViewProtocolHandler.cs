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
		Stream dataStreamGen = null;
		string commandGen = null;
		string mimeTypeGen = null;
		MimeMessageRFC822 messageGen			= null;
		IInternetProtocolSink sinkGen						= null;
		long totalBytesBufferPopulatedGen		= 0;
		long contentLengthGen					= 0;
		bool downloadFinishedGen				= false;
		bool beginProtocolStartGen				= false;
		byte[] readBuffer						= new byte[4096];

		public MessageProtocolHandler()
		{
		}

		#region IInternetProtocol implementation

		void IInternetProtocol.Start(string szUrl, IInternetProtocolSink pSink, IntPtr pOIBindInfo, int grfPI, IntPtr dwReserved)
		{
			sinkGen = pSink;
			
			MimePart part = null;
			bool handled = false;
			
			/*
			 * Commands are 14 characters long, follow the four character scheme
			 * prefix and are terminated by a colon followed by the key.
			 */
			if (szUrl.Length > 18 && szUrl[18] == ':')
			{
				commandGen = szUrl.Substring(4, 14);
				handled = true;

				switch(commandGen)
				{
					case "load-mviewimag":
						ImageStream image = (ImageStream)MessageView.loadController[szUrl.Substring(19)];
						image.ResetForReading();
						dataStreamGen = image;
						mimeTypeGen = image.ContentType;
						break;
					case "show-exception":
						dataStreamGen = new ErrorPageStream((MessageViewException)MessageView.ErrorLogger[szUrl.Substring(19)]);
						mimeTypeGen = "text/html";								
						break;
					case "send-exception":
						MessageViewException ex = (MessageViewException)MessageView.ErrorLogger[szUrl.Substring(19)];
						
						if (ex == null || MessageViewException.TrySend(ex))
							dataStreamGen = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ixletor.MessageView.Resources.SendSuccess.html");
						else
							dataStreamGen = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ixletor.MessageView.Resources.SendError.html");
						mimeTypeGen = "text/html";
						break;							
					case "load-mresource":
						string[] parts = szUrl.Split(':');	
						dataStreamGen = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ixletor.MessageView.Resources." + parts[3]);
						mimeTypeGen = parts[2];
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
				if ((messageGen = (MimeMessageRFC822)MessageView.MessageTracker[key]) == null ||
					(part = messageGen[key]) == null)
					/* Something has gone very wrong. */							
					Marshal.ThrowExceptionForHR(-2146697210);
				
				dataStreamGen = part.GetStream();
				mimeTypeGen = part.ContentType.Value;
			}

			contentLengthGen = (dataStreamGen.CanSeek)? dataStreamGen.Length : 0;
			sinkGen.ReportData(BSCF.DataFullyAvailable | BSCF.AvailableDataSizeUnknown, 0, 0);
		}

		void IInternetProtocol.Continue(ref int pProtocolData)
		{
			/* This never occurs. */
			Marshal.ThrowExceptionForHR(-2147467263);
		}

		void IInternetProtocol.Abort(int hrReason, int dwOptions)
		{
			if (sinkGen != null) sinkGen.ReportResult(hrReason, 0, null);				
		}

		void IInternetProtocol.Terminate(int dwOptions)
		{
			if (sinkGen != null) 
			{
				System.Runtime.InteropServices.Marshal.ReleaseComObject(sinkGen);
				sinkGen = null;
			}
			
			if (dataStreamGen != null) dataStreamGen.Close();
			dataStreamGen = null;			
		}

		void IInternetProtocol.Suspend()
		{
			Marshal.ThrowExceptionForHR(-2147467263);
		}
		
		void IInternetProtocol.Resume()
		{
			Marshal.ThrowExceptionForHR(-2147467263);
		}
		
		void IInternetProtocol.Seek(long dlibMove, int dwOrigin, out long plibNewPosition)
		{
			plibNewPosition = 0;
			Marshal.ThrowExceptionForHR(-2147467259);
		}
		
		void IInternetProtocol.LockRequest(int dwOptions)
		{			
		}
		
		void IInternetProtocol.UnlockRequest()
		{
		}
		
		int IInternetProtocol.Read(IntPtr pv, int cb, out int pcbRead)
		{
			if (beginProtocolStartGen == false)
			{
				sinkGen.ReportProgress(BINDSTATUS.MimeTypeAvailable, mimeTypeGen);
				sinkGen.ReportProgress(BINDSTATUS.VerifiedMimeTypeAvailable, mimeTypeGen);
				beginProtocolStartGen = true;
			}
			
			if (cb > readBuffer.Length) 
			{
				readBuffer = new byte[cb];
			}
			totalBytesBufferPopulatedGen+=	pcbRead = dataStreamGen.Read(readBuffer, 0, cb);				
			
			if (pcbRead > 0)
			{				
				if (pcbRead == cb)
				{
					sinkGen.ReportData(BSCF.IntermediateDataNotification | BSCF.AvailableDataSizeUnknown, (uint)totalBytesBufferPopulatedGen, 0);					
				}
				else
				{
					sinkGen.ReportData(BSCF.LastDataNotification | BSCF.AvailableDataSizeUnknown, (uint)contentLengthGen, 0);
				}
				Marshal.Copy(readBuffer, 0, pv, pcbRead);
				return 0; //S_OK
			} 
			else
			{
				if (downloadFinishedGen != true)
				{
					sinkGen.ReportResult(0, 0, null);
					downloadFinishedGen = true;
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
			if (handlerUnknown == IntPtr.Zero)
			{
				handlerUnknown = Marshal.GetIUnknownForObject(new MessageProtocolHandler());
			}
			Marshal.QueryInterface(handlerUnknown, ref riid, out ppvObject);
			if (ppvObject == IntPtr.Zero)
			{
				throw new InvalidCastException();
			}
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
