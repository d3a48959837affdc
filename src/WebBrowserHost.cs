using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ixletor.MessageView
{
	/// <summary>
	/// Hosts the web browser ActiveX control that displays the message
	/// </summary>
	[System.ComponentModel.DefaultPropertyAttribute("Name")]
	[System.Windows.Forms.AxHost.ClsidAttribute("{8856f961-340a-11d0-a96b-00c04fd705a2}")]
	[System.ComponentModel.DesignTimeVisibleAttribute(true)]
	internal sealed class WebBrowserHost : System.Windows.Forms.AxHost 
	{
		/// <summary>
		/// Events published by the control
		/// </summary>
		public event EventHandler DownloadBegin;
		public event EventHandler NavigateError;
		public event EventHandler Closing;

		// the browser inside the control
		private IWebBrowser2 browser;

		// the view we report to
		private MessageView view;

		// the event connection
		private ConnectionPointCookie conn;

		// when set, links are opened in a new window instead of the message
		internal bool InterceptLinks = true;

		/// <summary>
		/// Creates the browser host
		/// </summary>
		public WebBrowserHost() : base("8856f961-340a-11d0-a96b-00c04fd705a2")
		{
		}

		public void BindView(MessageView mv)
		{
			// The view becomes the client site of the browser control, and its focus handlers get
			// the host's focus events.
			this.view = mv;
			((IOleObject)GetOcx()).SetClientSite((IOleClientSite)mv);
			this.GotFocus +=new EventHandler(view.ForwardGotFocus);
			this.Leave += new EventHandler(view.ForwardLeave);
			this.LostFocus +=new EventHandler(view.ForwardLostFocus);
		}

		/// <summary>
		/// Navigates the browser
		/// </summary>
		public void Navigate(string URL, [Optional] ref object Flags, [Optional] ref object TargetFrameName, [Optional] ref object PostData, [Optional] ref object Headers)
		{
			// browser stays null until AttachInterfaces succeeds, so calls before then throw.
			if(browser == null)
				throw new InvalidActiveXStateException("Navigate", ActiveXInvokeKind.MethodInvoke);

			browser.Navigate(URL, ref Flags, ref TargetFrameName, ref PostData, ref Headers);
		}

		/// <summary>
		/// Perform a refresh of the data
		/// </summary>
		public override void Refresh()
		{
			if(browser == null)
				throw new InvalidActiveXStateException("Refresh", ActiveXInvokeKind.MethodInvoke);

			browser.Refresh();
			base.Refresh ();
		}

		/// <summary>
		/// Gets the browser interface from the control
		/// </summary>
		protected override void AttachInterfaces()
		{
			// A failed cast leaves browser null, and Navigate and Refresh then throw.
			try 
			{
				browser = (IWebBrowser2)GetOcx(); //cast the inner object to the right interface
			} 
			catch {}
		}

		/// <summary>
		/// Wire in a listener
		/// </summary>
		protected override void CreateSink()
		{
			// Failures are dropped, so the host may get no browser events at all.
			try 
			{
				// create an events class
				conn = new ConnectionPointCookie(browser, new WebBrowserEventSink(this), typeof(DWebBrowserEvents2));
			} 
			catch {}
		}
		/// <summary>
		/// Disconnect
		/// </summary>
		protected override void DetachSink()
		{
			try 
			{
				// stop talking
				conn.Disconnect();
			} 
			catch {}
		}

		/// <summary>
		/// Published event
		/// </summary>
		public void RaiseDownloadBegin()
		{
			if(this.DownloadBegin != null)
				this.DownloadBegin(this, null);
		}

		/// <summary>
		/// Published event
		/// </summary>
		public void RaiseClosing()
		{
			if(this.Closing != null)
				this.Closing(this, null);
		}

		/// <summary>
		/// Published event
		/// </summary>
		public void RaiseNavigateError()
		{
			if(this.NavigateError != null)
				this.NavigateError(this, null);
		}
	}

	/// <summary>
	/// Receives the browser events and forwards the relevant ones to the host
	/// </summary>
	internal class WebBrowserEventSink : DWebBrowserEvents2
	{
		private WebBrowserHost host;
		/// <summary>
		/// Passed as the target frame so that outside links open in a new window.
		/// </summary>
		private Object newWindow = "_blank";

		public WebBrowserEventSink(WebBrowserHost host)
		{
			this.host = host;
		}

		public virtual void NavigateError(Object pDisp, ref Object URL, ref Object Frame, ref Object StatusCode, ref bool Cancel)
		{
			this.host.RaiseNavigateError();
			// Every navigation error is cancelled once the host has been told about it.
			Cancel = true;
		}

		public virtual void OnQuit()
		{
			this.host.RaiseClosing();
		}

		public virtual void DownloadBegin()
		{
			this.host.RaiseDownloadBegin();
		}

		public virtual void BeforeNavigate2(Object pDisp, ref Object URL, ref Object Flags, ref Object TargetFrameName, ref Object PostData, ref Object Headers, ref bool Cancel)
		{
			if(!this.host.InterceptLinks)
				return;

			try
			{
				// links other than embedded parts and blank pages open in a new window
				String s = ((String)URL).ToLower();
				// cid: links point to parts of this message and about:blank is the empty page;
				// only other URLs are sent to a new window and cancelled here.
				if(!s.StartsWith("cid:") && !s.StartsWith("about:blank"))
				{
					this.host.Navigate((String)URL, ref Flags, ref newWindow, ref PostData, ref Headers);
					Cancel = true;
				}
			} 
			catch {}
		}

		public virtual void StatusTextChange(String text)
		{
		}

		public virtual void ProgressChange(int first, int second)
		{
		}

		public virtual void CommandStateChange(int command, bool enable)
		{
		}

		public virtual void TitleChange(String text)
		{
		}

		public virtual void PropertyChange(String text)
		{
		}

		public virtual void NewWindow2(ref Object value, ref bool cancel)
		{
		}

		public virtual void NavigateComplete2(Object pDisp, ref Object URL)
		{
		}

		public virtual void DocumentComplete([MarshalAs(UnmanagedType.IDispatch)] Object pDisp, [In] ref Object URL)
		{
		}

		public virtual void OnVisible(bool value)
		{
		}

		public virtual void OnToolBar(bool value)
		{
		}

		public virtual void OnMenuBar(bool value)
		{
		}

		public virtual void OnStatusBar(bool value)
		{
		}

		public virtual void OnTheaterMode(bool value)
		{
		}

		public virtual void WindowSetLeft(int value)
		{
		}

		public virtual void WindowSetTop(int value)
		{
		}

		public virtual void WindowSetWidth(int value)
		{
		}

		public virtual void WindowSetHeight(int value)
		{
		}

		public virtual void WindowClosing(bool value, ref bool cancel)
		{
		}

		public virtual void ClientToHostWindow(ref int first, ref int second)
		{
		}

		public virtual void SetSecureLockIcon(int value)
		{
		}

		void DWebBrowserEvents2.FileDownload(ref bool value)
		{
		}

		public virtual void PrintTemplateInstantiation(Object value)
		{
		}

		public virtual void PrintTemplateTeardown(Object value)
		{
		}

		public virtual void UpdatePageStatus(Object value, ref Object first, ref Object second)
		{
		}

		public virtual void Undo()
		{
		}

		public virtual void Redo()
		{
		}

		public virtual void Measure(ref Object value, ref float x, ref float y)
		{
		}

		public virtual void MeasureEx(ref Object value, ref float x, ref float y, ref short unit)
		{
		}

		void DWebBrowserEvents2.Toggle(ref bool value)
		{
		}
	}
}
