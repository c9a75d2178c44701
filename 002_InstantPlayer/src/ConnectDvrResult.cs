/*
 * Cdecl callback type that native code can invoke with cid, socket index and reason.
 */
using System.Runtime.InteropServices;

namespace InstantPlayer
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void ConnectDvrResult(int cid, int iSockidx, int reason);
}
