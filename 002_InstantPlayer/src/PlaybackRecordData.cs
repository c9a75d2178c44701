/*
 * Cdecl callback giving cid, socket index, channel, an untyped data pointer and size.
 */
using System.Runtime.InteropServices;

namespace InstantPlayer
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate void PlaybackRecordData(int cid, int iSockidx, int channel, void* data, int size);
}
