/*
 * Same as RelayCommand with a leading cid argument, also cdecl.
 */
using System.Runtime.InteropServices;

namespace InstantPlayer
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate void RelayCommandDvr(int cid, int iSockidx, char* szCommand, int size);

}
