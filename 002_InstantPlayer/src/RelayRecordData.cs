/*
 * Cdecl callback taking socket index, untyped data pointer, size and channel, in that order.
 */
using System.Runtime.InteropServices;

namespace InstantPlayer
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate void RelayRecordData(int iSockidx, void* data, int size, int channel);
}
