/*
 * Delegate types for native cdecl callbacks that deliver relayed and recorded video, audio, record
 * data and command text. Relay-named delegates identify the source by socket index, and the Dvr
 * variants add a leading cid. A delegate passed to native code must stay referenced from managed
 * code for as long as native code may call it.
 */
using System;
using System.Runtime.InteropServices;

using NVRClient.Server;

namespace NVRClient
{
    /// <summary>
    /// Codec, frame type and dimensions arrive as raw integers beside the buffer pointer and its
    /// size.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate void RelayVideoData(Int32 iSockidx, Int32 channel, byte* data, Int32 size, Int32 codec, int frameType, Int32 widht, Int32 height, Int32 dwReserved);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate void RelayAudioData(Int32 iSockidx, Int32 channel, byte* data, Int32 size, Int32 codec, Int32 dwReserved);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate void RelayCommand(Int32 iSockidx, char* szCommand, Int32 size);
    
    /// <summary>
    /// Here channel comes after size, whereas PlaybackRecordData takes it before the data pointer;
    /// a mismatched order would misread arguments.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate void RelayRecordData(Int32 iSockidx, void* data, Int32 size, Int32 channel);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate void PlaybackRecordData(Int32 cid, int iSockidx, Int32 channel, void* data, Int32 size);

    /// <summary>
    /// Same command callback as RelayCommand, preceded by the cid.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate void RelayCommandDvr(Int32 cid, int iSockidx, char* szCommand, Int32 size);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate void RelayVideoDvrData(Int32 cid, int iSockidx, Int32 channel, byte* data, Int32 size, Int32 codec, int frameType, Int32 widht, Int32 height, Int32 dwReserved);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public unsafe delegate void RelayAudioDvrData(Int32 cid, int iSockidx, Int32 channel, byte* data, Int32 size, Int32 codec, Int32 dwReserved);
}
