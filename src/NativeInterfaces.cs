/*
 * Declares the COM interfaces, enums and structures used to host the browser control and to report
 * a download's progress to it. The interfaces are bound by their GUIDs and called through IUnknown
 * vtables, so the native side calls each method by its position, not its name. The structures copy
 * the native layouts field by field, and the enum values are the native codes. Their order and
 * numbers must therefore stay as they are.
 */
namespace ixletor.MessageView
{
	#region Using Directives
	using System;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;
	#endregion

	/// <summary>
	/// Declared by hand for COM interop; the method order must match the interface's vtable and
	/// must not be changed.
	/// </summary>
	[ComImport(),InterfaceType(ComInterfaceType.InterfaceIsIUnknown),Guid("00000112-0000-0000-C000-000000000046")]
	internal interface IOleObject
	{
		/// <summary>
		/// SetClientSite must stay first, as the first slot after the three IUnknown methods.
		/// </summary>
		void SetClientSite(IOleClientSite pClientSite);
		void GetClientSite(ref IOleClientSite ppClientSite);
		void SetHostNames(object szContainerApp,object szContainerObj);
		void Close(uint dwSaveOption);
		void SetMoniker(uint dwWhichMoniker,object pmk);
		void GetMoniker(uint dwAssign,uint dwWhichMoniker,object ppmk);
		void InitFromData(IDataObject pDataObject,bool fCreation,uint dwReserved);
		void GetClipboardData(uint dwReserved,ref IDataObject ppDataObject);
		void DoVerb(uint iVerb,uint lpmsg,object pActiveSite,uint lindex,uint hwndParent,uint lprcPosRect);
		void EnumVerbs(ref object ppEnumOleVerb);
		void Update();
		void IsUpToDate();
		void GetUserClassId(uint pClsid);
		void GetUserType(uint dwFormOfType,uint pszUserType);
		void SetExtent(uint dwDrawAspect,uint psizel);
		void GetExtent(uint dwDrawAspect,uint psizel);
		void Advise(object pAdvSink,uint pdwConnection);
		void Unadvise(uint dwConnection);
		void EnumAdvise(ref object ppenumAdvise);
		void GetMiscStatus(uint dwAspect,uint pdwStatus);
		void SetColorScheme(object pLogpal);
	}

	/// <summary>
	/// Used for Exec calls on the command target that the context menu receives.
	/// </summary>
	[ComImport(),InterfaceType(ComInterfaceType.InterfaceIsIUnknown),Guid("B722BCCB-4E68-101B-A2BC-00AA00404770")]
	internal interface IOleCommandTarget
	{
		/// <summary>
		/// SizeParamIndex=1 tells the marshaller that cCmds gives the number of OLECMD entries in
		/// prgCmds.
		/// </summary>
		void QueryStatus(ref Guid pguidCmdGroup,uint cCmds,[MarshalAs(UnmanagedType.LPArray,SizeParamIndex=1)] OLECMD prgCmds,ref OLECMDTEXT pCmdText);
		void Exec(ref Guid pguidCmdGroup,long nCmdID,long nCmdexecopt,ref object pvaIn,ref object pvaOut);
	}
	
	internal struct OLECMDTEXT
	{
		public uint Flags;
		public uint Actual;
		public uint BufferSize;
		/// <summary>
		/// Text holds only the first character of the native variable-length buffer; BufferSize
		/// gives that buffer's size in characters.
		/// </summary>
		public char Text;
	}
	
	/// <summary>
	/// Method order must match the vtable. The PreserveSig methods return their HRESULT directly;
	/// the others signal results by throwing COMException.
	/// </summary>
	[ComImport(),InterfaceType(ComInterfaceType.InterfaceIsIUnknown),Guid("BD3F23C0-D43E-11CF-893B-00AA00BDCE1A")]
	internal interface IDocHostUIHandler
	{
		void ShowContextMenu(uint dwID,ref POINT ppt,[MarshalAs(UnmanagedType.IUnknown)] object pcmdtReserved,[MarshalAs(UnmanagedType.IDispatch)] object pdispReserved);
		void GetHostInfo(ref DOCHOSTUIINFO pInfo);
		void ShowUI(uint dwID,ref object pActiveObject,ref object pCommandTarget,ref object pFrame,ref object pDoc);
		void SaveObject();
		void ShowObject();
		void EnableModeless(int fEnable);
		void OnDocWindowActivate(int fActivate);
		void OnFrameWindowActivate(int fActivate);
		void ResizeBorder(ref RECT prcBorder,int pUIWindow,int fRameWindow);
		/// <summary>
		/// TranslateAccelerator returns its HRESULT instead of throwing, so an implementation can
		/// return S_FALSE to let the browser handle the key itself.
		/// </summary>
		[PreserveSig()] uint TranslateAccelerator(ref MSG lpMsg,ref Guid pguidCmdGroup,uint nCmdID);
		void GetOptionKeyPath([MarshalAs(UnmanagedType.BStr)] ref string pchKey,uint dw);
		object GetContainer(ref object pDropTarget);
		object RequestNewObjectLayout();
		/// <summary>
		/// TranslateUrl also keeps its HRESULT; returning S_FALSE leaves the URL unchanged.
		/// </summary>
		[PreserveSig()] uint TranslateUrl(uint dwTranslate,[MarshalAs(UnmanagedType.BStr)] string pchURLIn,[MarshalAs(UnmanagedType.BStr)] ref string ppchURLOut);
		IDataObject FilterDataObject(IDataObject pDO);
	}
	
	/// <summary>
	/// The flags combine; for example, LastDataNotification | DataFullyAvailable is 12.
	/// </summary>
	[Flags]
	internal enum BSCF:int
	{
		IntermediateDataNotification=2,
		LastDataNotification=4,
		DataFullyAvailable=8,
		AvailableDataSizeUnknown=16
	}
	
	/// <summary>
	/// Only the two codes used to report a MIME type are listed, with their native values.
	/// </summary>
	internal enum BINDSTATUS:int
	{
		MimeTypeAvailable=13,
		VerifiedMimeTypeAvailable=22
	}
	
	internal struct RECT
	{
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;
	}
	
	internal struct POINT
	{
		public int X;
		public int Y;
	}
	
	/// <summary>
	/// The field order follows the native MSG, so the structure can be passed by ref to
	/// TranslateAccelerator.
	/// </summary>
	internal struct MSG
	{
		public IntPtr Handle;
		public uint Message;
		public uint WParam;
		public int LParam;
		public uint Time;
		public POINT Point;
	}
	
	/// <summary>
	/// Method order must match the vtable of the client-site interface, whose GUID is given above.
	/// </summary>
	[ComImport(),InterfaceType(ComInterfaceType.InterfaceIsIUnknown),Guid("00000118-0000-0000-C000-000000000046")]
	internal interface IOleClientSite
	{
		void SaveObject();
		void GetMoniker(uint dwAssign,uint dwWhichMoniker,ref object ppmk);
		void GetContainer(ref object ppContainer);
		void ShowObject();
		void OnShowWindow(bool fShow);
		void RequestNewObjectLayout();
	}
	
	/// <summary>
	/// Lets the host take over the browser's message boxes and help.
	/// </summary>
	[ComImport(),InterfaceType(ComInterfaceType.InterfaceIsIUnknown),Guid("C4D244B0-D43E-11CF-893B-00AA00BDCE1A")]
	internal interface IDocHostShowUI
	{
		/// <summary>
		/// plResult returns the result that the host chose for the message box.
		/// </summary>
		void ShowMessage([In()] ref object hwnd, [MarshalAs(UnmanagedType.LPWStr)] string lpstrText, [MarshalAs(UnmanagedType.LPWStr)] string lpstrCaption, uint dwType, [MarshalAs(UnmanagedType.LPWStr)] string lpstrHelpFile, uint dwHelpContext, out int plResult);
		void ShowHelp([In()] ref object hwnd, [MarshalAs(UnmanagedType.LPWStr)] string pszHelpFile, uint uCommand, uint dwData,POINT ptMouse, [MarshalAs(UnmanagedType.IDispatch)] object pDispatchObjectHit);
	}
}
