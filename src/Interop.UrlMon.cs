#pragma warning disable 1591
namespace ixletor.MessageView
{
    using System.Runtime.InteropServices;
    using System;

    /// <summary>
    /// Single-bit values, meant to be combined with bitwise OR.
    /// </summary>
    internal enum ViewFlags : uint
    {
        Scrollable = 0x8,
        SuppressPrompt = 0x200000
    }

    internal enum LoadState
    {
        Idle = 0
    }

    /// <summary>
    /// Sequential layout with BSTR fields must match the native struct byte for byte; reordering
    /// the fields or changing their types breaks the marshaling.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ItemDescriptor
    {
        public uint Flags;
        public uint Index;
        public uint Count;
        [MarshalAs(UnmanagedType.BStr)]
        public string Title;
        [MarshalAs(UnmanagedType.BStr)]
        public string Description;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ByteRange
    {
        /// <summary>
        /// Offset is signed while Length is unsigned, matching the native pair; an offset can be
        /// negative but a length cannot.
        /// </summary>
        public long Offset;
        public ulong Length;
    }

    /// <summary>
    /// IUnknown-based interface: calls go through the vtable by position, so the declaration order
    /// must match the native interface.
    /// </summary>
    [ComImport, Guid("79eac9e5-baf9-11ce-8c82-00aa004ba90b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IItemBinder
    {
        void GetId([In] ref int id);
        void SetName(HostKeyCode code, [MarshalAs(UnmanagedType.LPWStr)] string name);
        void SetRange(HostFlags flags, uint start, uint end);
        void SetLabel(int kind, uint index, [MarshalAs(UnmanagedType.LPWStr)] string label);
    }

    [ComImport, Guid("79eac9e4-baf9-11ce-8c82-00aa004ba90b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDownloadCallback
    {
        void Start([MarshalAs(UnmanagedType.LPWStr)] string url, IItemBinder binder, IntPtr context, int flags, IntPtr reserved);
        void GetProgress([In] ref int progress);
        void OnProgress(int current, int maximum);
        void OnStateChanged(int state);
        void Begin();
        void Finish();
        /// <summary>
        /// PreserveSig returns the raw HRESULT instead of throwing, so the caller must check
        /// success and non-error codes itself, together with the out count.
        /// </summary>
        [PreserveSig]
        int Read(IntPtr buffer, int size, out int read);
        void ReadLong(long offset, int origin, out long position);
        void Abort(int reason);
        void Cancel();
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("79eac9e7-baf9-11ce-8c82-00aa004ba90b")]
    internal interface IAsyncMessageLoader
    {
        /// <summary>
        /// The names array marshals as an array of wide-string pointers; count must equal its
        /// length.
        /// </summary>
        void Load([MarshalAs(UnmanagedType.Interface)] IInstanceFactory factory, ref Guid classId, [MarshalAs(UnmanagedType.LPWStr)] string protocol, uint count, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] names, uint flags);
        void Bind(IntPtr target, [MarshalAs(UnmanagedType.LPWStr)] string name);
        void BindTo(IntPtr target, ref Guid classId, [MarshalAs(UnmanagedType.LPWStr)] string name);
        void Unbind(IntPtr target, [MarshalAs(UnmanagedType.LPWStr)] string name);
        void Begin(IntPtr context, [MarshalAs(UnmanagedType.LPWStr)] string url, IntPtr sink, IntPtr info, IDownloadCallback callback, uint flags);
        void Post(uint code, IntPtr data, uint size, uint flags);
        void Notify(uint code, IntPtr data, uint size, uint flags);
    }

    /// <summary>
    /// This GUID is the standard IClassFactory identifier, so the two methods must keep that
    /// interface's order and signatures.
    /// </summary>
    [ComImport, Guid("00000001-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IInstanceFactory
    {
        /// <summary>
        /// Instance is a raw interface pointer carrying its own reference, which the receiver has
        /// to release.
        /// </summary>
        void Create(IntPtr outer, ref Guid interfaceId, out IntPtr instance);
        void LockServer([MarshalAs(UnmanagedType.Bool)] bool flag);
    }

}
#pragma warning restore
