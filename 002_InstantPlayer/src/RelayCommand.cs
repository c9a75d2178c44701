/*
 * Cdecl callback passing a socket index, a raw char pointer and its size.
 */
using System.Runtime.InteropServices;

namespace InstantPlayer
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate void RelayCommand(int iSockidx, char* szCommand, int size);   // 명령중계자료수신결과

}
