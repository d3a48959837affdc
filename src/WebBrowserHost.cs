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
		public event EventHandler Loaded;
		public event EventHandler NewWindowRequested;
		public event EventHandler Closing;

		// the browser inside the control
		private IMessageViewer browser;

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
			((IEmbeddedObject)GetOcx()).SetClientSite((IClientSite)mv);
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

			browser.Close();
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
				browser = (IMessageViewer)GetOcx(); //cast the inner object to the right interface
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
				conn = new ConnectionPointCookie(browser, new WebBrowserEventSink(this), typeof(IEditorCommands));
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
		public void RaiseLoaded()
		{
			if(this.Loaded != null)
				this.Loaded(this, null);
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
		public void RaiseNewWindowRequested()
		{
			if(this.NewWindowRequested != null)
				this.NewWindowRequested(this, null);
		}
	}

	/// <summary>
	/// Receives the browser events and forwards the relevant ones to the host
	/// </summary>
	internal class WebBrowserEventSink : IEditorCommands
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

		public virtual void OnNewWindow(Object pDisp, ref Object URL, ref Object Flags, ref Object TargetFrameName, ref bool Cancel)
		{
			this.host.RaiseNewWindowRequested();
			// Every new-window request is cancelled once the host has been told about it.
			Cancel = true;
		}

		public virtual void OnClosing()
		{
			this.host.RaiseClosing();
		}
		void IEditorCommands.Quit()
		{
			this.OnClosing();
		}

		public virtual void Save()
		{
			this.host.RaiseLoaded();
		}

		public virtual void Invoke(Object pDisp, ref Object URL, ref Object Flags, ref Object TargetFrameName, ref Object PostData, ref Object Headers, ref bool Cancel)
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

		public virtual void Delete(String text)
		{
		}
		/// <summary>
		/// The interface method is mapped onto a differently named virtual method; the names do not
		/// match across this class.
		/// </summary>
		void IEditorCommands.Insert(String text) 
		{
			this.Delete(text);
		}

		public virtual void MoveCursor(int first, int second)
		{
		}

		public virtual void SetFlag(int command, bool enable)
		{
		}

		public virtual void Rename(String text)
		{
		}

		public virtual void Insert(String text)
		{
		}
		void IEditorCommands.Delete(String text) 
		{
			this.Insert(text);
		}

		public virtual void Apply(ref Object value, ref bool cancel)
		{
		}

		public virtual void OnPropertyChanged(Object pDisp, ref Object URL)
		{
		}

		public virtual void Open([MarshalAs(UnmanagedType.IDispatch)] Object pDisp, [In] ref Object URL)
		{
		}

		public virtual void SetReadOnly(bool value)
		{
		}
		void IEditorCommands.SetModified(bool value) 
		{
			this.SetReadOnly(value);
		}

		public virtual void OnRootVisibilityChanged(bool value)
		{
		}
		void IEditorCommands.SetRootVisible(bool value) 
		{
			this.OnRootVisibilityChanged(value);
		}

		public virtual void OnDialogVisibleChanged(bool value)
		{
		}
		void IEditorCommands.SetReadOnly(bool value) 
		{
			this.OnDialogVisibleChanged(value);
		}

		public virtual void OnDirectionChanged(bool value)
		{
		}
		void IEditorCommands.SetDirection(bool value) 
		{
			this.OnDirectionChanged(value);
		}

		public virtual void SetHidden(bool value)
		{
		}

		public virtual void SetDepth(int value)
		{
		}
		void IEditorCommands.SetMode(int value) 
		{
			this.SetDepth(value);
		}

		public virtual void SetLevel(int value)
		{
		}

		public virtual void SetOrder(int value)
		{
		}

		public virtual void SetMode(int value)
		{
		}
		void IEditorCommands.SetDepth(int value) 
		{
			this.SetMode(value);
		}

		public virtual void TryChange(bool value, ref bool cancel)
		{
		}

		public virtual void Swap(ref int first, ref int second)
		{
		}

		public virtual void SetTone(int value)
		{
		}

		void IEditorCommands.Confirm(ref bool value)
		{
		}

		public virtual void Select(Object value)
		{
		}

		public virtual void Unselect(Object value)
		{
		}

		public virtual void Connect(Object value, ref Object first, ref Object second)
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

		void IEditorCommands.Toggle(ref bool value)
		{
		}
	}
}
