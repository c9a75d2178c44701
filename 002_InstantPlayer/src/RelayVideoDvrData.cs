/*
 * RelayVideoData with a leading cid; the remaining arguments keep the same order and types.
 */
using System.Runtime.InteropServices;

namespace InstantPlayer
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate void RelayVideoDvrData(int cid, int iSockidx, int channel, byte* data, int size, int codec, int frameType, int widht, int height, int dwReserved);
}
