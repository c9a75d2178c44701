/*
 * Cdecl callback taking cid, maxDevices, a raw char pointer szDevices and size, so callers need
 * unsafe code.
 */
using System.Runtime.InteropServices;

namespace InstantPlayer
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate void DvrDeviceDiscover(int cid, int maxDevices, char* szDevices, int size);
}
