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
	internal class MessageProtocolHandler : IDownloadCallback
	{
		Stream dataStreamGen = null;
		string commandGen = null;
		string mimeTypeGen = null;
		MimeMessageRFC822 messageGen			= null;
		IItemBinder sinkGen						= null;
		long totalBytesBufferPopulatedGen		= 0;
		long contentLengthGen					= 0;
		bool downloadFinishedGen				= false;
		bool beginProtocolStartGen				= false;
		byte[] readBuffer						= new byte[4096];

		public MessageProtocolHandler()
		{
		}

		#region IDownloadCallback implementation

		void IDownloadCallback.Start(string szUrl, IItemBinder pSink, IntPtr pOIBindInfo, int grfPI, IntPtr dwReserved)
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
			sinkGen.SetRange(HostFlags.Option8 | HostFlags.Option16, 0, 0);
		}

		void IDownloadCallback.GetProgress(ref int pProtocolData)
		{
			/* This never occurs. */
			Marshal.ThrowExceptionForHR(-2147467263);
		}

		void IDownloadCallback.OnProgress(int hrReason, int dwOptions)
		{
			if (sinkGen != null) sinkGen.SetLabel(hrReason, 0, null);				
		}

		void IDownloadCallback.OnStateChanged(int dwOptions)
		{
			if (sinkGen != null) 
			{
				System.Runtime.InteropServices.Marshal.ReleaseComObject(sinkGen);
				sinkGen = null;
			}
			
			if (dataStreamGen != null) dataStreamGen.Close();
			dataStreamGen = null;			
		}

		void IDownloadCallback.Begin()
		{
			Marshal.ThrowExceptionForHR(-2147467263);
		}
		
		void IDownloadCallback.Finish()
		{
			Marshal.ThrowExceptionForHR(-2147467263);
		}
		
		void IDownloadCallback.ReadLong(long dlibMove, int dwOrigin, out long plibNewPosition)
		{
			plibNewPosition = 0;
			Marshal.ThrowExceptionForHR(-2147467259);
		}
		
		void IDownloadCallback.Abort(int dwOptions)
		{			
		}
		
		void IDownloadCallback.Cancel()
		{
		}
		
		int IDownloadCallback.Read(IntPtr pv, int cb, out int pcbRead)
		{
			if (beginProtocolStartGen == false)
			{
				sinkGen.SetName(HostKeyCode.Enter, mimeTypeGen);
				sinkGen.SetName(HostKeyCode.Ime, mimeTypeGen);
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
					sinkGen.SetRange(HostFlags.Option2 | HostFlags.Option16, (uint)totalBytesBufferPopulatedGen, 0);					
				}
				else
				{
					sinkGen.SetRange(HostFlags.Option4 | HostFlags.Option16, (uint)contentLengthGen, 0);
				}
				Marshal.Copy(readBuffer, 0, pv, pcbRead);
				return 0; //S_OK
			} 
			else
			{
				if (downloadFinishedGen != true)
				{
					sinkGen.SetLabel(0, 0, null);
					downloadFinishedGen = true;
				}
				return 1; //S_FALSE
			}
		}

		#endregion

		public static System.Guid ClassId = typeof(MessageProtocolHandler).GUID;
		public static ProtocolFactory Factory = new ProtocolFactory();
	}

	internal class ProtocolFactory : IInstanceFactory
	{
		[DllImport("urlmon.dll", EntryPoint = "CoInternetGetSession", PreserveSig = false)]
		public static extern void CoInternetGetSession(uint dwSessionMode, out IAsyncMessageLoader ppIInternetSession, uint dwReserved);

		void IInstanceFactory.Create(IntPtr pUnkOuter, ref Guid riid, out IntPtr ppvObject)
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

		void IInstanceFactory.LockServer([MarshalAs(UnmanagedType.Bool)] bool fLock)
		{
		}

		private IntPtr handlerUnknown = IntPtr.Zero;

		public ProtocolFactory()
		{
		}
	}
}
