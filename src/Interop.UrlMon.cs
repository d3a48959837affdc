/*
 * Declares UrlMon and host-UI interop types used to plug a custom protocol handler into the
 * browser's internet session and to describe host UI options. IInternetSession registers a class
 * factory under a protocol name, the factory creates IInternetProtocol objects, and those report
 * progress and data back through an IInternetProtocolSink. These interfaces derive from IUnknown,
 * so each member's place in the declaration is its vtable slot and must not change.
 */
#pragma warning disable 1591
namespace ixletor.MessageView
{
    using System.Runtime.InteropServices;
    using System;

    /// <summary>
    /// Bit values combined with OR into DOCHOSTUIINFO.Flags; for example, ScrollNo |
    /// No3DOuterBorder gives 0x200008, which hides the scrollbars and the outer 3D border.
    /// </summary>
    internal enum DOCHOSTUIFLAG : uint
    {
        ScrollNo = 0x8,
        No3DOuterBorder = 0x200000
    }

    internal enum LoadState
    {
        Idle = 0
    }

    /// <summary>
    /// Sequential layout keeps the native field order; Size is expected to hold the structure's
    /// byte size, and both strings are marshaled as BSTRs.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct DOCHOSTUIINFO
    {
        public uint Size;
        public uint Flags;
        public uint DoubleClick;
        [MarshalAs(UnmanagedType.BStr)]
        public string HostCss;
        [MarshalAs(UnmanagedType.BStr)]
        public string HostNamespaces;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct OLECMD
    {
        public long CommandId;
        public ulong Flags;
    }

    [ComImport, Guid("79eac9e5-baf9-11ce-8c82-00aa004ba90b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IInternetProtocolSink
    {
        void Switch([In] ref int protocolData);
        void ReportProgress(BINDSTATUS status, [MarshalAs(UnmanagedType.LPWStr)] string statusText);
        void ReportData(BSCF flags, uint progress, uint progressMax);
        void ReportResult(int result, uint error, [MarshalAs(UnmanagedType.LPWStr)] string resultText);
    }

    [ComImport, Guid("79eac9e4-baf9-11ce-8c82-00aa004ba90b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IInternetProtocol
    {
        void Start([MarshalAs(UnmanagedType.LPWStr)] string url, IInternetProtocolSink sink, IntPtr bindInfo, int flags, IntPtr reserved);
        void Continue([In] ref int protocolData);
        void Abort(int reason, int options);
        void Terminate(int options);
        void Suspend();
        void Resume();
        /// <summary>
        /// PreserveSig returns the HRESULT as an int instead of throwing, so success codes such as
        /// S_FALSE, which signals the end of data, reach the caller and must be checked.
        /// </summary>
        [PreserveSig]
        int Read(IntPtr buffer, int size, out int read);
        void Seek(long offset, int origin, out long position);
        void LockRequest(int options);
        void UnlockRequest();
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("79eac9e7-baf9-11ce-8c82-00aa004ba90b")]
    internal interface IInternetSession
    {
        /// <summary>
        /// The patterns array marshals as an array of wide-string pointers; count must equal its
        /// length.
        /// </summary>
        void RegisterNameSpace([MarshalAs(UnmanagedType.Interface)] IClassFactory factory, ref Guid classId, [MarshalAs(UnmanagedType.LPWStr)] string protocol, uint count, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] patterns, uint reserved);
        void UnregisterNameSpace(IntPtr factory, [MarshalAs(UnmanagedType.LPWStr)] string protocol);
        void RegisterMimeFilter(IntPtr factory, ref Guid classId, [MarshalAs(UnmanagedType.LPWStr)] string type);
        void UnregisterMimeFilter(IntPtr factory, [MarshalAs(UnmanagedType.LPWStr)] string type);
        void CreateBinding(IntPtr bindContext, [MarshalAs(UnmanagedType.LPWStr)] string url, IntPtr outer, IntPtr unknown, IInternetProtocol protocol, uint option);
        void SetSessionOption(uint option, IntPtr buffer, uint length, uint reserved);
        void GetSessionOption(uint option, IntPtr buffer, uint length, uint reserved);
    }

    [ComImport, Guid("00000001-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IClassFactory
    {
        /// <summary>
        /// Returns a raw interface pointer that the caller owns and must release; outer is non-null
        /// only when aggregating.
        /// </summary>
        void CreateInstance(IntPtr outer, ref Guid interfaceId, out IntPtr instance);
        void LockServer([MarshalAs(UnmanagedType.Bool)] bool flag);
    }

}
#pragma warning restore
