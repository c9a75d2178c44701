using System;
using System.Collections.Generic;
using System.Threading;

namespace NVRClient
{
    /// <summary>
    /// A SYSTEMTIME as the recorder sends it: eight little-endian 16-bit fields.
    /// </summary>
    public class SystemTime
    {
        public ushort year;
        public ushort month;
        public ushort weekday;
        public ushort day;
        public ushort hour;
        public ushort minute;
        public ushort second;
        public ushort millisecond;

        public SystemTime Clone()
        {
            return (SystemTime)this.MemberwiseClone();
        }
    }

    /// <summary>
    /// The header of one recorded frame (GetDataRefInfo reads it off the wire) and its data.
    /// </summary>
    public class CS_DATA_REF
    {
        public SystemTime tmData;
        public SystemTime tmLocal;
        public int dwSize;
        public byte byChannel;      // camera, 1-based
        public byte byCodec;
        public byte byFrameType;    // 1 = I frame
        public byte byFlag;
        public ushort wDataType;    // 1 video, 2 audio
        public ushort wDataInfo1;   // width
        public ushort wDataInfo2;   // height
        public byte byDst;
        public byte[] data;
        public int dwSequence;      // offset of the data in the sync block's buffer
        public double dbChTime;

        public CS_DATA_REF Clone()
        {
            CS_DATA_REF clone = (CS_DATA_REF)this.MemberwiseClone();
            clone.tmData = (tmData == null) ? null : tmData.Clone();
            clone.tmLocal = (tmLocal == null) ? null : tmLocal.Clone();
            return clone;
        }
    }

    public enum BUFFER_STATUS { EMPTY, WORK, FULL };

    /// <summary>
    /// One block of frames of all channels for the same display time, filled by the buffer
    /// thread and played by the display thread.
    /// </summary>
    public struct SyncBlock
    {
        public BUFFER_STATUS nBufferStatus;
        public int nTotalFrames;
        public int nDataSize;
        public int nMaxFrames;
        public int nAccessFrame;
        public bool bForwardData;
        public bool bIFrameData;
        public byte[] byBuffer;
        public byte[] byAudioBuffer;
        public byte[,] byPlayMap;
        public double dbBlockTime;
        public List<CS_DATA_REF>[] listDataRef;
        public int[] nChFrames;
        public int[] nChAccess;
        public int[] nChAudioSize;
        public int[] nAudioCodec;
    }

    /// <summary>
    /// A frame waiting in SearchOne's queue; bFill is false once it has been drawn and the slot
    /// can be reused.
    /// </summary>
    public class PlaybackData
    {
        public bool bFill;
        public byte[] data;
        public CS_DATA_REF dataRef;
        public int dataSize;
    }

    /// <summary>
    /// The two events a worker thread waits on: new input, and the request to end.
    /// </summary>
    public class SyncEvents
    {
        private EventWaitHandle m_ExitThreadEvent = new ManualResetEvent(false);
        private EventWaitHandle m_InputEvent = new ManualResetEvent(false);

        public EventWaitHandle ExitThreadEvent
        {
            get { return m_ExitThreadEvent; }
        }

        public EventWaitHandle InputEvent
        {
            get { return m_InputEvent; }
        }
    }
}
