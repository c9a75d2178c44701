/*
 * Delegate types for native cdecl callbacks that report device discovery, device details, and
 * connect and disconnect results; the Dvr-named variants carry a cid ahead of the socket index.
 */
using System;
using System.Runtime.InteropServices;

namespace NVRClient
{
    /// <summary>
    /// In C# char* points to 16-bit chars, so the native side must pass wide-character strings here
    /// and in DvrDeviceInfo.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate void DvrDeviceDiscover(Int32 cid, Int32 maxDevices, char* szDevices, Int32 size);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate void DvrDeviceInfo(Int32 cid, int iSockidx, int maxCamera, int maxSensor, int maxAlarm, char* szCameraName);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void ConnectDvrResult(Int32 cid, int iSockidx, Int32 reason);
    /// <summary>
    /// Same result shape as ConnectDvrResult, without the cid.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void ConnectResult(int iSockidx, Int32 reason);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void DisconnectDvrResult(Int32 cid, int iSockidx, Int32 reason);   
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void DisconnectResult(Int32 iSockidx, Int32 reason); 
}
