/*
 * Declares the entry points of a native telemetry library that the test program calls to start
 * networking, create a node, join a net, send requests, and then leave and clean up. Each C# name
 * is mapped through EntryPoint to a differently named native export, and every call returns an int
 * status. All of them use Cdecl and Unicode, so StringBuilder arguments travel as wide-character
 * buffers that the native side can write into. SetLastError is false, so Marshal.GetLastWin32Error
 * says nothing about these calls.
 */
using System.Text;
using System.Runtime.InteropServices;


namespace VALVANIA.TM.Test
{
    class DK_NetAPI
    {

        /// <summary>
        /// DK_NetStartup binds to the export TL_NetCommStartup; calling it by the export's name
        /// would not resolve.
        /// </summary>
        [DllImport("TelemetryDataCollectionManager.dll",
            EntryPoint = "TL_NetCommStartup", CharSet = CharSet.Unicode, SetLastError = false, ThrowOnUnmappableChar = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int DK_NetStartup();

        [DllImport("TelemetryDataCollectionManager.dll",
            EntryPoint = "TL_NetCommCleanup", CharSet = CharSet.Unicode, SetLastError = false, ThrowOnUnmappableChar = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int DK_NetCleanup();

        /// <summary>
        /// The StringBuilder is passed as a wide-character buffer whose size is its capacity.
        /// </summary>
        [DllImport("TelemetryDataCollectionManager.dll",
            EntryPoint = "TL_NetCreateNode", CharSet = CharSet.Unicode, SetLastError = false, ThrowOnUnmappableChar = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CreateNode(StringBuilder type);

        /// <summary>
        /// NetName and ProcessName come with explicit buffer sizes, so the native side may write
        /// into them; the size passed should not exceed each StringBuilder's capacity.
        /// </summary>
        [DllImport("TelemetryDataCollectionManager.dll",
            EntryPoint = "TL_NetJoinNet", CharSet = CharSet.Unicode, SetLastError = false, ThrowOnUnmappableChar = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int JoinNet(StringBuilder NetLogin,
                                     StringBuilder NetPassword,
                                     StringBuilder HostName,
                                     StringBuilder ServiceName,
                                     StringBuilder NetName,
                                     uint NetNameBufSize,
                                     StringBuilder ProcessName,
                                     uint ProcessNameBufSize);
        [DllImport("TelemetryDataCollectionManager.dll",
            EntryPoint = "TL_NetLeaveNet", CharSet = CharSet.Unicode, SetLastError = false, ThrowOnUnmappableChar = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int LeaveNet();

        [DllImport("TelemetryDataCollectionManager.dll",
            EntryPoint = "TL_NetDeleteNode", CharSet = CharSet.Unicode, SetLastError = false, ThrowOnUnmappableChar = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int DeleteNode();

        /// <summary>
        /// The content array is marshalled as a pointer to its first byte with no length of its
        /// own, so contentLength should not exceed content.Length; requestUID is filled by the
        /// native call.
        /// </summary>
        [DllImport("TelemetryDataCollectionManager.dll",
            EntryPoint = "TL_NetSendRequest", CharSet = CharSet.Unicode, SetLastError = false, ThrowOnUnmappableChar = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SendRequest(StringBuilder destination,
                                            StringBuilder request,
                                            StringBuilder contentType,
                                            uint contentLength,
                                            byte[] content,
                                            out ulong requestUID);


    }
}
