/*
 * Declares managed views of the browser control's COM contracts: IWebBrowser2 for driving
 * navigation and window state, DWebBrowserEvents2 for the events the control raises, and
 * IDocHostUIHandler2 for extending the host UI handler. The two dispatch interfaces are bound
 * through IDispatch, so calls and incoming events are matched by their DispIds. The handler
 * interface is bound by slot order instead. Optional arguments cross as boxed VARIANTs passed by
 * reference, and booleans cross as VARIANT_BOOL. Doc-comment warning 1591 is turned off for the
 * file and restored at its end.
 */
#pragma warning disable 1591

namespace ixletor.MessageView
{
    using System.Runtime.InteropServices;
    using System;
    using System.Reflection;

    /// <summary>
    /// Late-bound through IDispatch: each member is resolved by its DispId, not by its place in
    /// the declaration, so changing a DispId rebinds the call to another member even if the .NET
    /// name stays the same.
    /// </summary>
    [ComImport, DefaultMember("Name"), TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    internal interface IWebBrowser2
    {
        /// <summary>
        /// Moves one entry back in the navigation history; CommandStateChange below reports whether
        /// back and forward are currently enabled.
        /// </summary>
        [DispId(100)]
        void GoBack();

        [DispId(101)]
        void GoForward();

        [DispId(102)]
        void GoHome();

        [DispId(103)]
        void GoSearch();

        /// <summary>
        /// The url goes as a BSTR, while the four optional arguments are VARIANT pointers marked
        /// In, so the control reads them but nothing it writes is copied back into the boxed
        /// objects.
        /// </summary>
        [DispId(104)]
        void Navigate([MarshalAs(UnmanagedType.BStr)] string url, [In] ref object flags, [In] ref object targetFrameName, [In] ref object postData, [In] ref object headers);

        /// <summary>
        /// A negative DispId is one of the standard ids reserved by COM, so it does not follow the
        /// numbering of the neighbouring members.
        /// </summary>
        [DispId(-550)]
        void Refresh();

        /// <summary>
        /// Like Refresh, but the level VARIANT selects how thoroughly the page is reloaded.
        /// </summary>
        [DispId(105)]
        void Refresh2([In] ref object level);

        [DispId(106)]
        void Stop();

        [DispId(300)]
        void Quit();

        /// <summary>
        /// Width and height go in and come back, so the caller receives the size the browser
        /// actually applied.
        /// </summary>
        [DispId(301)]
        void ClientToWindow([In, Out] ref int width, [In, Out] ref int height);

        /// <summary>
        /// Stores a value under a string key on the browser object; GetProperty returns it later by
        /// the same key.
        /// </summary>
        [DispId(302)]
        void PutProperty([MarshalAs(UnmanagedType.BStr)] string property, object value);

        [DispId(303)]
        object GetProperty([MarshalAs(UnmanagedType.BStr)] string property);

        /// <summary>
        /// Unlike Navigate, the url itself is a VARIANT, so values other than a plain string can be
        /// passed as the target.
        /// </summary>
        [DispId(500)]
        void Navigate2([In] ref object url, [In] ref object flags, [In] ref object targetFrameName, [In] ref object postData, [In] ref object headers);

        /// <summary>
        /// The result is a set of OLECMDF bit flags, so test individual bits rather than comparing
        /// the whole value.
        /// </summary>
        [DispId(501)]
        int QueryStatusWB(int command);

        /// <summary>
        /// Only output is marked Out, so it is the one argument copied back after the call, and
        /// input stays read-only to the control.
        /// </summary>
        [DispId(502)]
        void ExecWB(int command, int options, [In] ref object input, [In, Out] ref object output);

        [DispId(503)]
        void ShowBrowserBar([In] ref object classId, [In] ref object show, [In] ref object size);

        /// <summary>
        /// VariantBool marks the getter's return as VARIANT_BOOL, where true travels as -1 rather
        /// than 1.
        /// </summary>
        [DispId(555)]
        bool AddressBar { [return: MarshalAs(UnmanagedType.VariantBool)] get; set; }

        /// <summary>
        /// These object-typed getters hand back IDispatch pointers, so their members can only be
        /// reached late-bound or by casting to a declared COM interface.
        /// </summary>
        [DispId(200)]
        object Application { [return: MarshalAs(UnmanagedType.IDispatch)] get; }

        [DispId(212)]
        bool Busy { [return: MarshalAs(UnmanagedType.VariantBool)] get; }

        [DispId(202)]
        object Container { [return: MarshalAs(UnmanagedType.IDispatch)] get; }

        [DispId(203)]
        object Document { [return: MarshalAs(UnmanagedType.IDispatch)] get; }

        [DispId(400)]
        string FullName { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(407)]
        bool FullScreen { [return: MarshalAs(UnmanagedType.VariantBool)] get; set; }

        [DispId(209)]
        int Height { get; set; }

        /// <summary>
        /// Another standard negative DispId; the window handle comes back as a 32-bit int.
        /// </summary>
        [DispId(-515)]
        int HWND { get; }

        [DispId(206)]
        int Left { get; set; }

        [DispId(210)]
        string LocationName { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(211)]
        string LocationURL { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(406)]
        bool MenuBar { [return: MarshalAs(UnmanagedType.VariantBool)] get; set; }

        /// <summary>
        /// DispId 0 is the dispatch default member, which agrees with the DefaultMember attribute
        /// on the interface, so a default property read on the object returns Name.
        /// </summary>
        [DispId(0)]
        string Name { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(550)]
        bool Offline { [return: MarshalAs(UnmanagedType.VariantBool)] get; set; }

        [DispId(201)]
        object Parent { [return: MarshalAs(UnmanagedType.IDispatch)] get; }

        [DispId(401)]
        string Path { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(-525)]
        int ReadyState { get; }

        [DispId(552)]
        bool RegisterAsBrowser { [return: MarshalAs(UnmanagedType.VariantBool)] get; set; }

        [DispId(553)]
        bool RegisterAsDropTarget { [return: MarshalAs(UnmanagedType.VariantBool)] get; set; }

        [DispId(556)]
        bool Resizable { [return: MarshalAs(UnmanagedType.VariantBool)] get; set; }

        /// <summary>
        /// When true, the control suppresses its own dialog boxes.
        /// </summary>
        [DispId(551)]
        bool Silent { [return: MarshalAs(UnmanagedType.VariantBool)] get; set; }

        [DispId(403)]
        bool StatusBar { [return: MarshalAs(UnmanagedType.VariantBool)] get; set; }

        [DispId(404)]
        string StatusText { [return: MarshalAs(UnmanagedType.BStr)] get; set; }

        [DispId(554)]
        bool TheaterMode { [return: MarshalAs(UnmanagedType.VariantBool)] get; set; }

        /// <summary>
        /// Unlike the other bar switches, this is an int rather than a VariantBool, so it is read
        /// and written as a number.
        /// </summary>
        [DispId(405)]
        int ToolBar { get; set; }

        [DispId(207)]
        int Top { get; set; }

        [DispId(204)]
        bool TopLevelContainer { [return: MarshalAs(UnmanagedType.VariantBool)] get; }

        [DispId(205)]
        string Type { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(402)]
        bool Visible { [return: MarshalAs(UnmanagedType.VariantBool)] get; set; }

        [DispId(208)]
        int Width { get; set; }
    }

    /// <summary>
    /// Member order defines the vtable layout: the inherited IDocHostUIHandler slots come first and
    /// GetOverrideKeyPath follows them, so nothing may be reordered or inserted.
    /// </summary>
    [ComImport, Guid("3050f6d0-98b5-11cf-bb82-00aa00bdce0b")]
    internal interface IDocHostUIHandler2 : IDocHostUIHandler
    {
        /// <summary>
        /// The key is passed by reference as a BSTR so the host can hand back a different registry
        /// path for the control to read its settings from.
        /// </summary>
        void GetOverrideKeyPath([MarshalAs(UnmanagedType.BStr)] ref string key, uint reserved);
    }

    /// <summary>
    /// Source interface for events: the connection point calls a sink through IDispatch.Invoke, and
    /// the DispId picks the sink's method, so each id must match its event exactly or the callback
    /// reaches the wrong method or none.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D")]
    internal interface DWebBrowserEvents2
    {
        [DispId(102)]
        void StatusTextChange([MarshalAs(UnmanagedType.BStr)] string text);

        [DispId(108)]
        void ProgressChange(int progress, int progressMax);

        [DispId(105)]
        void CommandStateChange(int command, [MarshalAs(UnmanagedType.VariantBool)] bool enable);

        [DispId(106)]
        void DownloadBegin();

        [DispId(113)]
        void TitleChange([MarshalAs(UnmanagedType.BStr)] string text);

        [DispId(112)]
        void PropertyChange([MarshalAs(UnmanagedType.BStr)] string property);

        /// <summary>
        /// Raised before each navigation, frames included; cancel is in and out, so setting it true
        /// in the handler stops the navigation and leaving it false lets it go ahead.
        /// </summary>
        [DispId(250)]
        void BeforeNavigate2([MarshalAs(UnmanagedType.IDispatch)] object source, [In] ref object url, [In] ref object flags, [In] ref object targetFrameName, [In] ref object postData, [In] ref object headers, [In, Out, MarshalAs(UnmanagedType.VariantBool)] ref bool cancel);

        /// <summary>
        /// Both arguments are in and out: a handler can return another browser's Application object
        /// in target to host the new window, or set cancel to block it.
        /// </summary>
        [DispId(251)]
        void NewWindow2([In, Out, MarshalAs(UnmanagedType.IDispatch)] ref object target, [In, Out, MarshalAs(UnmanagedType.VariantBool)] ref bool cancel);

        [DispId(252)]
        void NavigateComplete2([MarshalAs(UnmanagedType.IDispatch)] object source, [In] ref object url);

        /// <summary>
        /// Source names the frame or top-level browser that finished, so a page with frames can
        /// raise this more than once.
        /// </summary>
        [DispId(259)]
        void DocumentComplete([MarshalAs(UnmanagedType.IDispatch)] object source, [In] ref object url);

        [DispId(253)]
        void OnQuit();

        [DispId(254)]
        void OnVisible([MarshalAs(UnmanagedType.VariantBool)] bool value);

        [DispId(255)]
        void OnToolBar([MarshalAs(UnmanagedType.VariantBool)] bool value);

        [DispId(256)]
        void OnMenuBar([MarshalAs(UnmanagedType.VariantBool)] bool value);

        [DispId(257)]
        void OnStatusBar([MarshalAs(UnmanagedType.VariantBool)] bool value);

        [DispId(260)]
        void OnTheaterMode([MarshalAs(UnmanagedType.VariantBool)] bool value);

        [DispId(264)]
        void WindowSetLeft(int value);

        [DispId(265)]
        void WindowSetTop(int value);

        [DispId(266)]
        void WindowSetWidth(int value);

        [DispId(267)]
        void WindowSetHeight(int value);

        /// <summary>
        /// Setting cancel to true keeps the window open.
        /// </summary>
        [DispId(263)]
        void WindowClosing([MarshalAs(UnmanagedType.VariantBool)] bool isChildWindow, [In, Out, MarshalAs(UnmanagedType.VariantBool)] ref bool cancel);

        /// <summary>
        /// Width and height arrive as the client size, and the handler may overwrite them with the
        /// outer window size to use.
        /// </summary>
        [DispId(268)]
        void ClientToHostWindow([In, Out] ref int width, [In, Out] ref int height);

        [DispId(269)]
        void SetSecureLockIcon(int value);

        /// <summary>
        /// Setting cancel to true stops the download before it begins.
        /// </summary>
        [DispId(270)]
        void FileDownload([In, Out, MarshalAs(UnmanagedType.VariantBool)] ref bool cancel);

        /// <summary>
        /// statusCode is a VARIANT that holds the failure code; setting cancel to true suppresses
        /// the control's own error page.
        /// </summary>
        [DispId(271)]
        void NavigateError([MarshalAs(UnmanagedType.IDispatch)] object source, [In] ref object url, [In] ref object frame, [In] ref object statusCode, [In, Out, MarshalAs(UnmanagedType.VariantBool)] ref bool cancel);

        [DispId(225)]
        void PrintTemplateInstantiation([MarshalAs(UnmanagedType.IDispatch)] object source);

        [DispId(226)]
        void PrintTemplateTeardown([MarshalAs(UnmanagedType.IDispatch)] object source);

        [DispId(227)]
        void UpdatePageStatus([MarshalAs(UnmanagedType.IDispatch)] object source, [In] ref object page, [In] ref object done);

        [DispId(-2147405824)]
        void Undo();

        [DispId(-2147405823)]
        void Redo();

        [DispId(-2147405818)]
        void Measure([In, Out] ref object target, [In, Out] ref float width, [In, Out] ref float height);

        [DispId(-2147405817)]
        void MeasureEx([In, Out] ref object target, [In, Out] ref float width, [In, Out] ref float height, [In, Out] ref short unit);

        [DispId(-2147405816)]
        void Toggle([In, Out, MarshalAs(UnmanagedType.VariantBool)] ref bool value);
    }
}
#pragma warning restore
