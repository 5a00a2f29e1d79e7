/*
 * Decides whether the current process's user is in the administrators group. It first walks the
 * group list of the current WindowsIdentity; if that finds no match or throws, it queries the
 * process token through native calls. Exceptions from either path are logged and the method then
 * returns false.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Zalvodor.Core;

namespace Zalvodor.Utils
{
    public class UserAdminHelper
    {
        /// <summary>
        /// Sequential layout of a pointer and an int so PtrToStructure can read each token group
        /// entry; Marshal.SizeOf of this struct sets the stride of the walk.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct _SID_AND_ATTRIBUTES
        {
            public IntPtr Sid;
            public int Attributes;
        };

        [DllImport("kernel32.dll")]
        static extern IntPtr GetCurrentProcess();

        [DllImport("kernel32.dll")]
        static extern bool CloseHandle(IntPtr hObject);

        [DllImport("advapi32")]
        static extern bool OpenProcessToken(IntPtr ProcessHandle,
            int DesiredAccess, ref IntPtr TokenHandle);

        [DllImport("advapi32")]
        static extern bool GetTokenInformation(IntPtr hToken, uint tokenInfoClass, IntPtr TokenInformation, int tokeInfoLength, ref int reqLength);

        [DllImport("advapi32")]
        static extern bool IsWellKnownSid(IntPtr pSid, int sidType);

        public static bool IsAdmin()
        {
            LogHelper.Log("IsAdmin: Entering");

            // first try to use .NET - this is most accurate, since it uses
            // the groups of local admin group, rather than SID itself.

            try
            {
                // Compares each group SID's string form with one fixed SID string, by exact string
                // equality, and returns at the first match.
                IdentityReferenceCollection groups =
                    WindowsIdentity.GetCurrent().Groups;

                for (int jj = 0; jj < groups.Count; ++jj)
                {
                    if (groups[jj].Value == "S-1-5-32-544")
                        return true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("IsAdmin: " + ex);
            }


            // old method, still here just in case.

            try
            {
                IntPtr hToken = IntPtr.Zero;
                // Opens the current process token with the given access mask into hToken; a failure
                // is only logged and the code carries on.
                OpenProcessToken(GetCurrentProcess(), 0x0008, ref hToken);
                if (hToken == IntPtr.Zero)
                {
                    LogHelper.Log("IsAdmin: Failed to OpenProcessToken");
                }
                int tokenInformationLength = 0;
                // The first call passes no buffer so it only reports the needed size in
                // tokenInformationLength; the second call fills a buffer of that size.
                GetTokenInformation(hToken, 2, IntPtr.Zero, 0, ref tokenInformationLength);
                IntPtr buf = Marshal.AllocHGlobal(tokenInformationLength);
                if (!GetTokenInformation(hToken, 2, buf, tokenInformationLength, ref tokenInformationLength))
                {
                    LogHelper.Log("IsAdmin: Failed to GetTokenInformation");
                }
                // Reads the entry count from the buffer's first 32 bits and starts the walk at the
                // first entry, which is aligned to the pointer size.
                int sidAndAttribsCount = Marshal.ReadInt32(buf);
                IntPtr sidAndAttribsOffset = buf + IntPtr.Size;

                for (int jj = 0; jj < sidAndAttribsCount; ++jj)
                {
                    _SID_AND_ATTRIBUTES si = (_SID_AND_ATTRIBUTES)Marshal.PtrToStructure(sidAndAttribsOffset, typeof(_SID_AND_ATTRIBUTES));
                    // Tests each entry's SID against a fixed well-known SID type; the buffer is
                    // freed and the token closed on both the match path and the no-match path.
                    if (IsWellKnownSid(si.Sid, 26))
                    {
                        Marshal.FreeHGlobal(buf);
                        CloseHandle(hToken);
                        return true;
                    }
                    sidAndAttribsOffset += Marshal.SizeOf(typeof(_SID_AND_ATTRIBUTES));
                }
                Marshal.FreeHGlobal(buf);
                CloseHandle(hToken);
            }
            catch (Exception ex)
            {
                LogHelper.Log("IsAdmin: " + ex);
            }
            return false;
        }
    }
}
