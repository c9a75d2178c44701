/*
 * Cdecl callback; because SizeParamIndex is zero-based, index 3 makes size set the marshalled data
 * array's length.
 */
using System.Runtime.InteropServices;

namespace InstantPlayer
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void RelayAudioData(int iSockidx, int channel, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] byte[] data, int size, int codec, int dwReserved);
}
