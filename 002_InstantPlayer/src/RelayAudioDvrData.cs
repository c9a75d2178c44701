/*
 * RelayAudioData plus a leading cid, with data left as a raw byte pointer.
 */
using System.Runtime.InteropServices;

namespace InstantPlayer
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate void RelayAudioDvrData(int cid, int iSockidx, int channel, byte* data, int size, int codec, int dwReserved);
}
