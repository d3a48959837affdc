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
    internal interface IMessageViewer
    {
        [DispId(100)]
        void Show();

        [DispId(101)]
        void Hide();

        [DispId(102)]
        void Refresh();

        [DispId(103)]
        void Print();

        /// <summary>
        /// The optional arguments are passed by reference as object so they marshal as VARIANT
        /// pointers; pass a boxed empty or missing value rather than null when an argument is
        /// unused.
        /// </summary>
        [DispId(104)]
        void Navigate([MarshalAs(UnmanagedType.BStr)] string url, [In] ref object flags, [In] ref object targetFrameName, [In] ref object postData, [In] ref object headers);

        /// <summary>
        /// Negative DispIds are reserved standard dispatch ids, not numbers this interface chose;
        /// keep them as they are.
        /// </summary>
        [DispId(-550)]
        void Close();

        [DispId(105)]
        void Attach([In] ref object target);

        [DispId(106)]
        void Reset();

        [DispId(300)]
        void Activate();

        /// <summary>
        /// Width and height go in and come back, so the caller receives the size the viewer
        /// actually applied.
        /// </summary>
        [DispId(301)]
        void Resize([In, Out] ref int width, [In, Out] ref int height);

        /// <summary>
        /// The value is marshaled as a VARIANT, so it must be a type that COM can convert.
        /// </summary>
        [DispId(302)]
        void AddHeader([MarshalAs(UnmanagedType.BStr)] string name, object value);

        [DispId(303)]
        object GetHeader([MarshalAs(UnmanagedType.BStr)] string name);

        [DispId(500)]
        void Execute([In] ref object target, [In] ref object flags, [In] ref object targetFrameName, [In] ref object postData, [In] ref object headers);

        [DispId(501)]
        int ReadStatus(int command);

        [DispId(502)]
        void SelectRange(int command, int options, [In] ref object input, [In, Out] ref object output);

        [DispId(503)]
        void Transfer([In] ref object source, [In] ref object target, [In] ref object size);

        /// <summary>
        /// VariantBool marshals true as -1 and false as 0; without the attribute the return would
        /// be read as a four-byte Win32 BOOL.
        /// </summary>
        [DispId(555)]
        bool Visible { [return: MarshalAs(UnmanagedType.VariantBool)] get; set; }

        /// <summary>
        /// These getters return IDispatch references, which a caller can only use through late
        /// binding or a cast to a known interface.
        /// </summary>
        [DispId(200)]
        object Parent { [return: MarshalAs(UnmanagedType.IDispatch)] get; }

        [DispId(212)]
        bool IsLoaded { [return: MarshalAs(UnmanagedType.VariantBool)] get; }

        [DispId(202)]
        object Owner { [return: MarshalAs(UnmanagedType.IDispatch)] get; }

        [DispId(203)]
        object Document { [return: MarshalAs(UnmanagedType.IDispatch)] get; }

        [DispId(400)]
        string Title { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(407)]
        bool Enabled { [return: MarshalAs(UnmanagedType.VariantBool)] get; set; }

        [DispId(209)]
        int Zoom { get; set; }

        [DispId(-515)]
        int Left { get; }

        [DispId(206)]
        int Top { get; set; }

        [DispId(210)]
        string Caption { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(211)]
        string Status { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(406)]
        bool AutoScroll { [return: MarshalAs(UnmanagedType.VariantBool)] get; set; }

        /// <summary>
        /// DispId 0 is the default member, the one a client reads when it uses the object itself as
        /// a value.
        /// </summary>
        [DispId(0)]
        string Text { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(550)]
        bool Selected { [return: MarshalAs(UnmanagedType.VariantBool)] get; set; }

        [DispId(201)]
        object Context { [return: MarshalAs(UnmanagedType.IDispatch)] get; }

        [DispId(401)]
        string Source { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(-525)]
        int Handle { get; }

        [DispId(552)]
        bool Locked { [return: MarshalAs(UnmanagedType.VariantBool)] get; set; }

        [DispId(553)]
        bool Focused { [return: MarshalAs(UnmanagedType.VariantBool)] get; set; }

        [DispId(556)]
        bool Modal { [return: MarshalAs(UnmanagedType.VariantBool)] get; set; }

        [DispId(551)]
        bool Resizable { [return: MarshalAs(UnmanagedType.VariantBool)] get; set; }

        [DispId(403)]
        bool Editable { [return: MarshalAs(UnmanagedType.VariantBool)] get; set; }

        [DispId(404)]
        string Label { [return: MarshalAs(UnmanagedType.BStr)] get; set; }

        [DispId(554)]
        bool Printable { [return: MarshalAs(UnmanagedType.VariantBool)] get; set; }

        [DispId(405)]
        int Columns { get; set; }

        [DispId(207)]
        int Rows { get; set; }

        [DispId(204)]
        bool IsDirty { [return: MarshalAs(UnmanagedType.VariantBool)] get; }

        [DispId(205)]
        string Path { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(402)]
        bool Marked { [return: MarshalAs(UnmanagedType.VariantBool)] get; set; }

        [DispId(208)]
        int Index { get; set; }
    }

    /// <summary>
    /// Member order defines the vtable layout: the inherited IDocHostUiHandler slots come first and
    /// Seek follows them, so nothing may be reordered or inserted.
    /// </summary>
    [ComImport, Guid("3050f6d0-98b5-11cf-bb82-00aa00bdce0b")]
    internal interface IHtmlWindowHost : IDocHostUiHandler
    {
        /// <summary>
        /// The key is passed by reference as a BSTR, so the callee may replace it and the caller
        /// must read the updated string afterwards.
        /// </summary>
        void Seek([MarshalAs(UnmanagedType.BStr)] ref string key, uint reserved);
    }

    /// <summary>
    /// Dispatch-only interface: calls go through IDispatch::Invoke by DispId, so member order here
    /// does not matter but the DispIds do.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D")]
    internal interface IEditorCommands
    {
        [DispId(102)]
        void Insert([MarshalAs(UnmanagedType.BStr)] string text);

        [DispId(108)]
        void MoveCursor(int x, int y);

        [DispId(105)]
        void SetFlag(int flag, [MarshalAs(UnmanagedType.VariantBool)] bool enabled);

        [DispId(106)]
        void Save();

        [DispId(113)]
        void Rename([MarshalAs(UnmanagedType.BStr)] string name);

        [DispId(112)]
        void Delete([MarshalAs(UnmanagedType.BStr)] string name);

        /// <summary>
        /// The cancel flag is in/out; setting it to true during the call tells the source to stop
        /// the pending action.
        /// </summary>
        [DispId(250)]
        void Invoke([MarshalAs(UnmanagedType.IDispatch)] object source, [In] ref object url, [In] ref object flags, [In] ref object targetFrameName, [In] ref object postData, [In] ref object headers, [In, Out, MarshalAs(UnmanagedType.VariantBool)] ref bool cancel);

        [DispId(251)]
        void Apply([In, Out, MarshalAs(UnmanagedType.IDispatch)] ref object target, [In, Out, MarshalAs(UnmanagedType.VariantBool)] ref bool cancel);

        [DispId(252)]
        void OnPropertyChanged([MarshalAs(UnmanagedType.IDispatch)] object source, [In] ref object url);

        [DispId(259)]
        void Open([MarshalAs(UnmanagedType.IDispatch)] object source, [In] ref object url);

        [DispId(253)]
        void Quit();

        [DispId(254)]
        void SetModified([MarshalAs(UnmanagedType.VariantBool)] bool value);

        [DispId(255)]
        void SetRootVisible([MarshalAs(UnmanagedType.VariantBool)] bool value);

        [DispId(256)]
        void SetReadOnly([MarshalAs(UnmanagedType.VariantBool)] bool value);

        [DispId(257)]
        void SetDirection([MarshalAs(UnmanagedType.VariantBool)] bool value);

        [DispId(260)]
        void SetHidden([MarshalAs(UnmanagedType.VariantBool)] bool value);

        [DispId(264)]
        void SetMode(int value);

        [DispId(265)]
        void SetLevel(int value);

        [DispId(266)]
        void SetOrder(int value);

        [DispId(267)]
        void SetDepth(int value);

        [DispId(263)]
        void TryChange([MarshalAs(UnmanagedType.VariantBool)] bool value, [In, Out, MarshalAs(UnmanagedType.VariantBool)] ref bool cancel);

        [DispId(268)]
        void Swap([In, Out] ref int first, [In, Out] ref int second);

        [DispId(269)]
        void SetTone(int value);

        [DispId(270)]
        void Confirm([In, Out, MarshalAs(UnmanagedType.VariantBool)] ref bool cancel);

        [DispId(271)]
        void OnNewWindow([MarshalAs(UnmanagedType.IDispatch)] object source, [In] ref object url, [In] ref object frame, [In] ref object statusCode, [In, Out, MarshalAs(UnmanagedType.VariantBool)] ref bool cancel);

        [DispId(225)]
        void Select([MarshalAs(UnmanagedType.IDispatch)] object item);

        [DispId(226)]
        void Unselect([MarshalAs(UnmanagedType.IDispatch)] object item);

        [DispId(227)]
        void Connect([MarshalAs(UnmanagedType.IDispatch)] object source, [In] ref object first, [In] ref object second);

        /// <summary>
        /// These large negative DispIds lie in a reserved range of the dispatch id space, and must
        /// match the server exactly or the call will not bind.
        /// </summary>
        [DispId(-2147405824)]
        void Undo();

        [DispId(-2147405823)]
        void Redo();

        [DispId(-2147405818)]
        void Measure([In, Out] ref object target, [In, Out] ref float width, [In, Out] ref float height);

        /// <summary>
        /// The unit is in/out alongside width and height, so the measurement can come back in a
        /// different unit than the one requested.
        /// </summary>
        [DispId(-2147405817)]
        void MeasureEx([In, Out] ref object target, [In, Out] ref float width, [In, Out] ref float height, [In, Out] ref short unit);

        [DispId(-2147405816)]
        void Toggle([In, Out, MarshalAs(UnmanagedType.VariantBool)] ref bool value);
    }
}
#pragma warning restore
