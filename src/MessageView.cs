/*
 * A Windows Forms control that shows an RFC 822 message in a hosted web browser and serves as that
 * browser's UI handler and client site. At runtime the constructor builds the browser, binds
 * itself as host and registers a "cid" namespace, so message parts, the background image and error
 * pages are all reached through "cid:" navigations. ShowMessage parses a stream directly or
 * through a MessageLoader, and DisplayMessage picks the part to show and navigates to it.
 * ClearView blanks the browser when a load starts, is aborted or fails, or a style property
 * changes.
 */
namespace ixletor.MessageView
{
	#region Using Directives
	using System;
	using System.IO;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;
	using System.Runtime.CompilerServices;
	using ixletor.MessageView.MimeParts;

	using ixletor.MessageView.Security;
	
	using ixletor.MessageView.Storage;
	#endregion

	[LicenseProvider(typeof(BetaLicenseProvider))]
	public sealed class MessageView:System.Windows.Forms.UserControl,IDocHostUIHandler,IOleClientSite,IDocHostShowUI
	{
		#region Component Designer generated code
		private System.ComponentModel.Container components=null;
		internal System.ComponentModel.LicenseUsageMode licenseUsageMode=System.ComponentModel.LicenseUsageMode.Runtime;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.CommandMenuItem copyMenuItem;
		private System.Windows.Forms.CommandMenuItem printMenuItem;
		private System.Windows.Forms.CommandMenuItem selectAllMenuItem;
		#endregion

		/// <summary>
		/// The COM stubs below throw COMException with one of these codes, so the browser receives
		/// that code instead of success; HResultDefaultAction asks the browser to do its own
		/// default handling.
		/// </summary>
		private const int HResultFalse=1;
		private const int HResultNotImplemented=-2147467263;
		private const int HResultNoInterface=-2147467262;
		private const int HResultFail=-2147467259;
		private const int HResultDefaultAction=-2146697199;

		// Fields
		private DisplayMode displayMode=ixletor.MessageView.DisplayMode.Html;
		private ixletor.MessageView.MimeParts.MimePart displayPart=null;
		private ContextMenuMode contextMenuMode=ixletor.MessageView.ContextMenuMode.MessageView;
		private ixletor.MessageView.Security.DownloadControlSet downloadControlSet=ixletor.MessageView.Security.DownloadControlSet.MediumTemplate;
		private ixletor.MessageView.WebBrowserHost browser;
		private System.ComponentModel.CancelEventHandler abortedHandler;
		private System.EventHandler currentMessageChangedHandler;
		private ixletor.MessageView.IOleCommandTarget commandTarget;
		private ixletor.MessageView.IInternetSession internetSession;
		private ixletor.MessageView.MessageStyle style;
		private ixletor.MessageView.MimeMessageRFC822 currentMessage;
		private ixletor.MessageView.MessageLoader messageLoader;
		internal static ixletor.MessageView.BetaLicense sharedHelper;

		/// <summary>
		/// These are static, so every view shares them; each view removes only the message and the
		/// image it registered itself.
		/// </summary>
		internal static readonly MessageCache MessageTracker=new MessageCache();
		internal static readonly ExceptionCache ErrorLogger=new ExceptionCache();
		internal static readonly DisposableCache ImageTracker=new DisposableCache();

		#region  Public Events

		public event System.ComponentModel.CancelEventHandler Aborted
		{
			// Synchronized locks the instance for each subscribe and unsubscribe, so concurrent
			// changes cannot lose a handler from the delegate.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.abortedHandler+=value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.abortedHandler-=value;
			}
		}

		public event System.EventHandler CurrentMessageChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.currentMessageChangedHandler+=value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.currentMessageChangedHandler-=value;
			}
		}
		#endregion

		// Constructor
		public MessageView()
		{
			// Validation runs outside the try block, so a license failure reaches the caller as it
			// is, without the MessageViewException wrapper.
			LicenseManager.Validate(typeof(MessageView),this);
			try
			{
				// Style settings
				this.style=new MessageStyle();
				
				if (this.licenseUsageMode==LicenseUsageMode.Runtime)
				{
					// Runtime: add browser object to form
					this.InitializeBrowser();
					this.browser.BindView(this);
				}
				else
				{
					this.InitializeDesignMode();
				}
				
				// Register "cid" protocol
				ProtocolFactory.CoInternetGetSession(0,out this.internetSession,0);
				this.internetSession.RegisterNameSpace(MessageProtocolHandler.Factory,ref MessageProtocolHandler.ClassId,"cid",0,null,0);
				
				// Init object
				this.ClearView();
			}
			catch (System.Exception ex)
			{
				// Any failure while building the control reaches the caller as one
				// MessageViewException that wraps the cause.
				throw new MessageViewException(ex);
			}
		}

		protected override void Dispose( bool disposing )
		{
			// Cleanup runs only for an explicit Dispose, not from a finalizer.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				// The view stops its loader and gives back what it registered in the shared
				// trackers.
				if(this.messageLoader != null)
				{
					this.messageLoader.Stop();
				}
				if(this.currentMessage != null)
				{
					MessageTracker.Remove(this.currentMessage);
				}
				if(this.style.GetBackgroundSource() != null)
				{
					// The image entry is found by the style's background key, the same key the
					// BackgroundImage setter stored.
					ImageTracker.Remove(ImageTracker[this.style.GetBackgroundSource()]);
				}
			}
			base.Dispose( disposing );
		}
		
		/// <summary>
		/// Builds the runtime UI: a docked browser and a three-item context menu. Each item carries
		/// an MSHTML command id that OnMenuItemClick sends.
		/// </summary>
		private void InitializeBrowser()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MessageView));
			this.browser=new WebBrowserHost();
			this.contextMenu1=new ContextMenu();
			this.copyMenuItem=new CommandMenuItem(ComConstants.CommandCopy);
			this.printMenuItem=new CommandMenuItem(ComConstants.CommandPrint);
			this.selectAllMenuItem=new CommandMenuItem(ComConstants.CommandSelectAll);
			((System.ComponentModel.ISupportInitialize)(this.browser)).BeginInit();
			this.SuspendLayout();
			this.browser.Dock=DockStyle.Fill;
			this.browser.Location=new System.Drawing.Point(0,0);
			this.browser.Name="axWebBrowser1";
			// The ActiveX control's persisted state comes from the resources embedded for this
			// type.
			this.browser.OcxState=((System.Windows.Forms.AxHost.State)(resources.GetObject("axWebBrowser1.OcxState")));
			this.browser.Size=new System.Drawing.Size(392,272);
			this.browser.TabIndex=0;
			// A navigation error clears the view.
			this.browser.NavigateError+=new EventHandler(this.OnNavigateError);
			this.contextMenu1.MenuItems.AddRange(new MenuItem[] {this.copyMenuItem,this.printMenuItem,this.selectAllMenuItem});
			this.copyMenuItem.Index=0;
			this.copyMenuItem.Shortcut=Shortcut.CtrlC;
			this.copyMenuItem.Text="Copy";
			this.copyMenuItem.Click+=new EventHandler(this.OnMenuItemClick);
			this.printMenuItem.Index=1;
			this.printMenuItem.Text="Print";
			this.printMenuItem.Click+=new EventHandler(this.OnMenuItemClick);
			this.selectAllMenuItem.Index=2;
			this.selectAllMenuItem.Text="Select All";
			this.selectAllMenuItem.Click+=new EventHandler(this.OnMenuItemClick);
			// These assignments go through this class's overrides. They seed the style with a
			// white background, black text and Courier New 10pt; black text emits no CSS colour
			// rule.
			this.BackColor=Color.White;
			this.Controls.Add(this.browser);
			this.Font=new Font("Courier New",10F);
			this.ForeColor=Color.Black;
			this.Name="MessageView";
			this.Size=new System.Drawing.Size(392,272);
			((System.ComponentModel.ISupportInitialize)(this.browser)).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Design-time layout: a logo and two labels stand in for the browser, so on this path the
		/// browser field stays null.
		/// </summary>
		private void InitializeDesignMode()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MessageView));
			this.label1=new System.Windows.Forms.Label();
			this.pictureBox1=new System.Windows.Forms.PictureBox();
			this.label2=new System.Windows.Forms.Label();
			this.SuspendLayout();

			this.label1.AutoSize=true;
			this.label1.Font=new System.Drawing.Font("Courier New",9.75F,FontStyle.Regular,GraphicsUnit.Point,((byte)(0)));
			this.label1.Location=new System.Drawing.Point(8,40);
			this.label1.Name="label1";
			this.label1.Size=new System.Drawing.Size(141,18);
			this.label1.TabIndex=0;
			this.label1.Text="(Designtime mode)";

			this.pictureBox1.Image=((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location=new System.Drawing.Point(16,8);
			this.pictureBox1.Name="pictureBox1";
			this.pictureBox1.Size=new System.Drawing.Size(233,32);
			this.pictureBox1.SizeMode=PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex=1;
			this.pictureBox1.TabStop=false;
			
			this.label2.Location=new System.Drawing.Point(8,72);
			this.label2.Name="label2";
			this.label2.Size=new System.Drawing.Size(344,168);
			this.label2.TabIndex=2;
			this.label2.Text="This is a BETA version.\r\n\r\nDo not use this software on production systems.\r\n\r\nPlease report any errors to error@vendor.example.\r\n\r\nFor more information visit http://www.vendor.example.";
			
			// This uses the same overrides as the runtime path, so the style holds a font before
			// any GetCss call.
			this.BackColor=Color.White;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.label1);
			this.Font=new Font("Courier New",10F);
			this.ForeColor=Color.Black;
			this.Name="MessageView";
			this.Size=new System.Drawing.Size(392,272);
			this.ResumeLayout(false);
		}
		
		// Methods

		public void ShowMessage(System.IO.Stream stream)
		{
			// The shorter overloads default to temp-file caching and a synchronous load.
			ShowMessage(stream,CacheMode.TempFile,false);
		}
		
		public void ShowMessage(System.IO.Stream stream,System.Boolean async)
		{
			ShowMessage(stream,CacheMode.TempFile,async);
		}

		public void ShowMessage(System.IO.Stream stream,ixletor.MessageView.CacheMode mode)
		{
			ShowMessage(stream,mode,false);
		}

		public void ShowMessage(System.IO.Stream stream,ixletor.MessageView.CacheMode mode,System.Boolean async)
		{
			// The null check comes before the try, so a null stream throws to the caller instead
			// of appearing as an error page.
			if (stream==null)
				{
				throw new System.ArgumentNullException("stream");
			}
			try
			{
				// Clearing first also stops any loader still running from an earlier asynchronous
				// call.
				this.ClearView();
				ixletor.MessageView.Storage.IBackingStore store;
				switch (mode)
				{
					case CacheMode.Memory:
						store=new ixletor.MessageView.Storage.MemoryBackingStore();
						break;
					case CacheMode.TempFile:
						store=new ixletor.MessageView.Storage.TempFileBackingStore();
						break;
					case CacheMode.Hybrid:
						store=new ixletor.MessageView.Storage.HybridBackingStore();
						break;
					// CacheMode.None, or any value not listed, passes a null store to the message
					// or the loader.
					default:
						store=null;
						break;
				}

				if (async)
				{
					// Each asynchronous call replaces the loader field; ClearView above has
					// already stopped the previous loader.
					this.messageLoader=new MessageLoader();
					this.messageLoader.Start(this,stream,store);
				}
				else
				{
					this.DisplayMessage(new MimeMessageRFC822(stream,store));
				}
			}
			catch (System.Exception ex)
			{
				// Parse and setup failures are shown as an error page in the browser rather than
				// thrown.
				this.ShowException(ex);
			}
		}
		
		public void ShowMessage(ixletor.MessageView.MimeMessageRFC822 message)
		{
			this.DisplayMessage(message);
		}

		/// <summary>
		/// Shared by the synchronous path and the public overload that takes a parsed message.
		/// </summary>
		private void DisplayMessage(ixletor.MessageView.MimeMessageRFC822 message)
		{
			if (message==null)
			{
				throw new System.ArgumentNullException("stream");
			}
			try
			{
				// The previous message is removed from the tracker before the new one is added, so
				// each view keeps one tracked message.
				if (this.currentMessage!=null)
				{
					MessageTracker.Remove(this.currentMessage);
				}
				MessageTracker.Add(message);
				this.currentMessage=message;
				// Handlers see the new CurrentMessage before the display part is chosen or
				// navigated to.
				this.RaiseCurrentMessageChanged();
				// DisplayMode is read only here, so changing it affects the next message shown,
				// not the current one.
				if (this.displayMode==ixletor.MessageView.DisplayMode.Html)
				{
					this.displayPart=this.currentMessage.GetDisplayPart(MimeUtil.CreateHtmlOrPlainSelector());
				}
				else
				{
					this.displayPart=this.currentMessage.GetDisplayPart(MimeUtil.PlainTextSelector);
				}
				// The part's content id becomes a "cid:" URL, which the namespace registered in
				// the constructor serves.
				this.browser.Navigate("cid:"+this.displayPart.ContentID,ref MimeUtil.NoArgument,ref MimeUtil.NoArgument,ref MimeUtil.NoArgument,ref MimeUtil.NoArgument);
			}
			catch (System.Exception ex)
			{
				this.ShowException(ex);
			}
		}

		public void Abort()
		{
			// A handler that sets Cancel leaves the view as it is. With no handler, or a handler
			// that throws, the view is cleared.
			if (!this.RaiseAborted())
			{
				this.ClearView();
			}
		}

		// Private methods
		private void ClearView()
		{
			// Every failure is swallowed, so property setters and error paths that call this never
			// throw from it.
			try
			{
				if (this.messageLoader!=null) {
					this.messageLoader.Stop();
				}
				// Only the runtime path creates a browser to blank.
				if (this.licenseUsageMode==LicenseUsageMode.Runtime) {
					this.browser.Navigate("about:blank",ref MimeUtil.NoArgument,ref MimeUtil.NoArgument,ref MimeUtil.NoArgument,ref MimeUtil.NoArgument);
				}
			}
			catch {}
		}
		
		private void ShowException(System.Exception ex)
		{
			// The wrapper is logged in the shared ErrorLogger, and its reference string goes into
			// the URL that is navigated to. A failure in either step is swallowed, so reporting an
			// error never throws.
			MessageViewException wrapped=new MessageViewException(ex);
			try
			{
				ErrorLogger.Add(wrapped);
				this.browser.Navigate("cid:show-exception:"+wrapped.ReferenceString,ref MimeUtil.NoArgument,ref MimeUtil.NoArgument,ref MimeUtil.NoArgument,ref MimeUtil.NoArgument);
			}
			catch {}
		}

		// Properties
		public DisplayMode DisplayMode
		{
			get
			{
				return this.displayMode;
			}
			set
			{
				this.displayMode=value;
			}
		}
		
		public DownloadControlSet DownloadControlSet
		{
			get
			{
				return this.downloadControlSet;
			}
			set
			{
				// Null is rejected, and the field starts as MediumTemplate, so AmbientDlControl
				// can call GetFlags without a check.
				if (value==null)
				{
					throw new System.ArgumentNullException("value");
				}
				this.downloadControlSet=value;
			}
		}
		
		public ContextMenuMode ContextMenuMode
		{
			get
			{
				return this.contextMenuMode;
			}
			set
			{
				this.contextMenuMode=value;
			}
		}

		public Boolean OpenNewWindow
		{
			get
			{
				// Passes straight through to the browser host's InterceptLinks setting.
				return this.browser.InterceptLinks;
			}
			set
			{
				this.browser.InterceptLinks=value;
			}
		}

		public MimeMessageRFC822 CurrentMessage
		{
			get
			{
				return this.currentMessage;
			}
		}

		/// <summary>
		/// The border and scroll flags are not CSS. GetHostInfo turns them into host UI flags.
		/// </summary>
		public System.Boolean Show3DBorder
		{
			get
			{
				return this.style.show3DBorderEnabled;
			}
			set
			{
				this.style.show3DBorderEnabled=value;
				this.ClearView(); // Changes CSS specs
			}
		}
		
		public override System.Boolean AutoScroll
		{
			get
			{
				return this.style.autoScrollEnabled;
			}
			set
			{
				this.style.autoScrollEnabled=value;
				this.ClearView(); // Changes CSS specs
			}
		}
		
		public RepeatMode BackgroundImageRepeat
		{
			get
			{
				return this.style.GetRepeatMode();
			}
			set
			{
				this.style.SetRepeatMode(value);
				this.ClearView(); // Changes CSS specs
			}
		}
		
		public override System.Drawing.Image BackgroundImage
		{
			get
			{
				return base.BackgroundImage;
			}
			set
			{
				// The old image leaves the tracker before a new one is registered, so swapping
				// images repeatedly keeps one entry per view.
				if (this.style.GetBackgroundSource()!=null)
				{
					ImageTracker.Remove(ImageTracker[this.style.GetBackgroundSource()]);
				}
				
				if (value==null)
				{
					// A null key makes the CSS fall back to the built-in default source.
					this.style.SetBackgroundSource(null);
				}
				else
				{
					// ImageTracker.Add returns the key that the style then places in the
					// background url.
					this.style.SetBackgroundSource(ImageTracker.Add(new ImageStream(value)));
				}
				
				base.BackgroundImage=value;
				this.ClearView(); // Changes CSS specs
			}
		}
		
		public override System.Drawing.Font Font
		{
			get
			{
				return this.style.GetFont();
			}
			set
			{
				// The style is updated before base.Font, so the overridden getter already returns
				// the new font while the base setter runs.
				this.style.SetFont(value);
				this.ClearView(); // Changes CSS specs
				base.Font=value;
			}
		}

		public override System.Drawing.Color ForeColor
		{
			get
			{
				return this.style.GetTextColor();
			}
			set
			{
				this.style.SetTextColor(value);
				this.ClearView(); // Changes CSS specs
				base.ForeColor=value;
			}
		}

		public override System.Drawing.Color BackColor
		{
			get
			{
				return this.style.GetBackColor();
			}
			set
			{
				this.style.SetBackColor(value);
				this.ClearView(); // Changes CSS specs
				base.BackColor=value;
			}
		}

		private void RaiseCurrentMessageChanged()
		{
			// Handler exceptions are swallowed, so a subscriber cannot stop DisplayMessage from
			// navigating.
			if (this.currentMessageChangedHandler!=null)
			{
				try	{this.currentMessageChangedHandler(this,System.EventArgs.Empty);}
				catch {}
			}
		}

		private System.Boolean RaiseAborted()
		{
			if (this.abortedHandler!=null)
			{
				CancelEventArgs e=new CancelEventArgs(false);
				// Returns the Cancel value the handlers leave. If a handler throws, the method
				// falls through and returns false.
				try	{this.abortedHandler(this,e);return(e.Cancel);}
				catch {}
			}
			
			return(false);
		}
		
		private void OnMenuItemClick(System.Object sender,System.EventArgs e)
		{
			try
			{
				// commandTarget comes from the latest ShowContextMenu call. Any failure is
				// swallowed, including a click before a target has been stored.
				CommandMenuItem item=(CommandMenuItem)sender;
				this.commandTarget.Exec(ref ComConstants.MshtmlCommandGroup,item.CommandId,0L,ref MimeUtil.NoArgument,ref MimeUtil.NoArgument);
			}
			catch {}
		}
		
		void IDocHostUIHandler.ShowContextMenu(uint dwID,ref POINT ppt,[MarshalAs(UnmanagedType.IUnknown)] object pcmdtReserved,[MarshalAs(UnmanagedType.IDispatch)] object pdispReserved)
		{
			switch (this.contextMenuMode)
			{
				case ContextMenuMode.MessageView:
					// The browser supplies screen coordinates, which are converted to client
					// coordinates for ContextMenu.Show. The browser's command target is kept for
					// the menu's clicks.
					try{this.contextMenu1.Show(this,base.PointToClient(new Point(ppt.X,ppt.Y)));this.commandTarget=(IOleCommandTarget)pcmdtReserved;}
					catch {Marshal.ThrowExceptionForHR(HResultDefaultAction);}
					break;
				case ContextMenuMode.None:
					// A normal return reports the menu as handled, so no menu appears at all.
					return;
				case ContextMenuMode.Standard:
					Marshal.ThrowExceptionForHR(HResultDefaultAction);
					break;
				default:
					return;
			}
		}

		void IDocHostUIHandler.GetHostInfo(ref DOCHOSTUIINFO pInfo)
		{
			if (!this.style.show3DBorderEnabled)
			{
				// Flags are OR-ed into the value the browser passed in, so its other flags are
				// kept.
				pInfo.Flags=pInfo.Flags | (uint)DOCHOSTUIFLAG.No3DOuterBorder;
			}
			if (!this.style.autoScrollEnabled)
			{
				pInfo.Flags=pInfo.Flags | (uint)DOCHOSTUIFLAG.ScrollNo;
			}
			pInfo.DoubleClick=0;
			// The style's CSS goes to the browser here; it is rebuilt only if a style setter has
			// run since the last call.
			pInfo.HostCss=this.style.GetCss();
			pInfo.Size=(uint)Marshal.SizeOf(typeof(DOCHOSTUIINFO));
		}

		void IDocHostUIHandler.ShowUI(uint dwID,ref object pActiveObject,ref object pCommandTarget,ref object pFrame,ref object pDoc)
		{
			// The false code tells the browser the host showed no menus or toolbars of its own.
			throw new COMException(string.Empty,HResultFalse);
		}

		void IDocHostUIHandler.SaveObject()
		{
			throw new COMException(string.Empty,HResultNotImplemented);
		}

		/// <summary>
		/// Succeeds without doing anything.
		/// </summary>
		void IDocHostUIHandler.ShowObject()
		{
		}

		void IDocHostUIHandler.EnableModeless(int fEnable)
		{
			throw new COMException(string.Empty,HResultNotImplemented);
		}

		void IDocHostUIHandler.OnDocWindowActivate(int fActivate)
		{
			throw new COMException(string.Empty,HResultNotImplemented);
		}

		void IDocHostUIHandler.OnFrameWindowActivate(int fActivate)
		{
			throw new COMException(string.Empty,HResultNotImplemented);
		}

		void IDocHostUIHandler.ResizeBorder(ref RECT prcBorder,int pUIWindow,int fRameWindow)
		{
			throw new COMException(string.Empty,HResultNotImplemented);
		}

		uint IDocHostUIHandler.TranslateAccelerator(ref MSG lpMsg,ref Guid pguidCmdGroup,uint nCmdID)
		{
			throw new COMException(string.Empty,HResultNotImplemented);
		}

		void IDocHostUIHandler.GetOptionKeyPath([MarshalAs(UnmanagedType.BStr)] ref string pchKey,uint dw)
		{
			throw new COMException(string.Empty,HResultNotImplemented);
		}

		object IDocHostUIHandler.GetContainer(ref object pDropTarget)
		{
			throw new COMException(string.Empty,HResultNotImplemented);
		}

		object IDocHostUIHandler.RequestNewObjectLayout()
		{
			throw new COMException(string.Empty,HResultNotImplemented);
		}

		uint IDocHostUIHandler.TranslateUrl(uint dwTranslate,[MarshalAs(UnmanagedType.BStr)] string pchURLIn,[MarshalAs(UnmanagedType.BStr)] ref string ppchURLOut)
		{
			throw new COMException(string.Empty,HResultNotImplemented);
		}

		IDataObject IDocHostUIHandler.FilterDataObject(IDataObject pDO)
		{
			throw new COMException(string.Empty,HResultFalse);
		}
		
		void IOleClientSite.SaveObject()
		{
			// Every IOleClientSite method here reports a failure code, so this site supplies no
			// moniker, container or layout change.
			throw new COMException(string.Empty,HResultFail);
		}

		void IOleClientSite.GetMoniker(uint dwAssign,uint dwWhichMoniker,ref object ppmk)
		{
			throw new COMException(string.Empty,HResultNotImplemented);
		}

		void IOleClientSite.GetContainer(ref object ppContainer)
		{
			throw new COMException(string.Empty,HResultNoInterface);
		}

		void IOleClientSite.ShowObject()
		{
			throw new COMException(string.Empty,HResultNotImplemented);
		}

		void IOleClientSite.OnShowWindow(bool fShow)
		{
			throw new COMException(string.Empty,HResultNotImplemented);
		}

		void IOleClientSite.RequestNewObjectLayout()
		{
			throw new COMException(string.Empty,HResultNotImplemented);
		}
		
		void IDocHostShowUI.ShowMessage([In()] ref object hwnd, [MarshalAs(UnmanagedType.LPWStr)] string lpstrText, [MarshalAs(UnmanagedType.LPWStr)] string lpstrCaption, uint dwType, [MarshalAs(UnmanagedType.LPWStr)] string lpstrHelpFile, uint dwHelpContext, out int plResult)
		{
			// A zero result with a normal return tells the browser the message was handled, so it
			// shows no message box of its own.
			plResult=0;
		}
		
		void IDocHostShowUI.ShowHelp([In()] ref object hwnd, [MarshalAs(UnmanagedType.LPWStr)] string pszHelpFile, uint uCommand, uint dwData,POINT ptMouse, [MarshalAs(UnmanagedType.IDispatch)] object pDispatchObjectHit)
		{
		}

		/// <summary>
		/// The ambient download-control property, through which the browser reads the
		/// DownloadControlSet flags.
		/// </summary>
		[DispId(ComConstants.AmbientDownloadControl)]
		public int AmbientDlControl()
		{
			// The browser reads this ambient value through the client site's dispatch id, so the
			// current flag set applies to whatever the page downloads.
			return (int)this.DownloadControlSet.GetFlags();
		}
		
		private void OnNavigateError(System.Object sender,System.EventArgs e)
		{
			// A failed navigation sends the browser back to a blank page and stops any running
			// loader.
			this.ClearView();
		}

		internal void ForwardGotFocus(System.Object sender,System.EventArgs e)
		{
			// The Forward methods match EventHandler, so they can be subscribed to another
			// object's focus events; each one raises this control's own matching event.
			base.OnGotFocus(e);
		}
		
		internal void ForwardLeave(System.Object sender,System.EventArgs e)
		{
			base.OnLeave(e);
		}
		
		internal void ForwardLostFocus(System.Object sender,System.EventArgs e)
		{
			base.OnLostFocus(e);
		}
	}
}
