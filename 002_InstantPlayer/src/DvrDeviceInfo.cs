/*
 * Cdecl callback passing cid, socket index and the ints maxCamera, maxSensor and maxAlarm.
 */
using System.Runtime.InteropServices;

namespace InstantPlayer
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void DvrDeviceInfo(int cid, int iSockidx, int maxCamera, int maxSensor, int maxAlarm);
}
