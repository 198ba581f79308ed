using System;
using System.Runtime.InteropServices;

namespace WordVSTOClassification
{
    /// <summary>
    /// COM message filter: while registered, calls that Word rejects because it is busy are retried instead of failing.
    /// Only Windows' COM has one to register; Office's stand-in runs in-process and is never busy, so elsewhere there is nothing to filter.
    /// </summary>
    public class MessageFilter : IOleMessageFilter
    {
        private static bool HasCom { get { return Environment.OSVersion.Platform == PlatformID.Win32NT; } }

        public static void Register()
        {
            if (HasCom)
            {
                CoRegisterMessageFilter(new MessageFilter(), out _);
            }
        }

        public static void Revoke()
        {
            if (HasCom)
            {
                CoRegisterMessageFilter(null, out _);
            }
        }

        int IOleMessageFilter.HandleInComingCall(int dwCallType, IntPtr hTaskCaller, int dwTickCount, IntPtr lpInterfaceInfo)
        {
            return 0; // SERVERCALL_ISHANDLED
        }

        int IOleMessageFilter.RetryRejectedCall(IntPtr hTaskCallee, int dwTickCount, int dwRejectType)
        {
            return dwRejectType == 2 ? 99 : -1; // SERVERCALL_RETRYLATER: retry
        }

        int IOleMessageFilter.MessagePending(IntPtr hTaskCallee, int dwTickCount, int dwPendingType)
        {
            return 2; // PENDINGMSG_WAITDEFPROCESS
        }

        [DllImport("Ole32.dll")]
        private static extern int CoRegisterMessageFilter(IOleMessageFilter newFilter, out IOleMessageFilter oldFilter);
    }

    [ComImport, Guid("00000016-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleMessageFilter
    {
        [PreserveSig] int HandleInComingCall(int dwCallType, IntPtr hTaskCaller, int dwTickCount, IntPtr lpInterfaceInfo);
        [PreserveSig] int RetryRejectedCall(IntPtr hTaskCallee, int dwTickCount, int dwRejectType);
        [PreserveSig] int MessagePending(IntPtr hTaskCallee, int dwTickCount, int dwPendingType);
    }
}
