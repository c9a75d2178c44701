using System;
using System.Drawing;
using System.Windows.Forms;
using CydaVan;

namespace NVRClient
{
    /// <summary>
    /// One live-video tile of the live view: decodes the frames DisplayLive hands it and draws
    /// them into its display panel.
    /// </summary>
    public partial class LiveOne : UserControl
    {
        public Camera camera { get; set; }
        public int DecoderIndex { get; set; }
        public int nEvent { get; set; }
        public int UseD3D { get; set; }
        public int UseHWCodec { get; set; }
        public bool ResetDecode { get; set; }
        public bool SkipDraw { get; set; }

        public int AudioCount = 0;
        public int nTranscodingType = 0;
        public bool PlayAudio = false;
        public bool ReadyFrameType = false;
        public bool NoDraw = false;
        public bool bAutoVideoSize = false;
        public bool bShowLog = false;
        public bool m_bDual = false;
        public bool DisableAllRatio = false;
        public bool DisableAutoDataSize = false;
        public bool DisableCBTranscoding = false;
        public bool DisableFullScreen = false;
        public CameraInterface cameraInterface;
        public IMV_Buffer imvOutputBuf;

        public event EventHandler Event_AdjustDisplayRatio;
        public event EventHandler Event_AutoVideoSize;
        public event EventHandler Event_FullScreen;
        public event EventHandler Event_MicEnable;
        public event EventHandler Event_NoDecoding;
        public event EventHandler Event_NoDrawing;
        public event EventHandler Event_TranscodingType;

        public LiveOne()
        {
        }

        public void OnVideoDataSafe(int nCameraNo, byte[] buffer, int nWidth, int nHeight, byte byCodec, int nFrameType, int nSize) { }
        public void Free() { }
        public IntPtr GetDisplayHandle() { return this.Handle; }
        public eErrorCode GetImvErrorCode() { return eErrorCode.E_ERR_OK; }
        public int GetshowNoVideo() { return 0; }
        public int getfpsCount() { return 0; }
        public void RefreshBackColor() { }
        public void ResetDecoder(bool bReset) { }
        public void ResetDraw(bool bReset) { }
        public void SetAutoVideoSize(bool bEnable) { }
        public void SetDisplayRatio(bool bEnable) { }
        public void SetFocusCamera(bool bFocus) { }
        public void SetFullScreenStatus(bool bFull) { }
        public void SetNoDecoding(bool bNoDecoding) { }
        public void SetNoDrawing(bool bNoDrawing) { }
        public void SetDefultDisplay() { }
        public void SetImageStateNoHDD() { }
        public void SetRecType(int nRecType) { }
        public void SetTitle(string strTitle) { }
        public void SetViewMode(int nViewMode) { }
        public void ShowTitle(bool bShow) { }
        public void clearTitleColor() { }
        public void resetDZoom() { }
        public uint getImvViewIndex() { return 0; }
        public void setImvViewIndex(int nIndex) { }
        public void setIMVChangeMode() { }
        public void setIMVChangePosition() { }
        public void setMosuseDown(bool down) { }
        public void setMouseMoveIMV(int moveX, int moveY, uint viewIdx) { }
        public void setMouseMoveIMV(Point p, int dpWidth, int dpHeight, uint viewIdx) { }
        public void setMouseWheel(int Delta, uint viewIndex) { }
        public void setMouseWheel(int Delta, Point screenP) { }
        public void timer100ms_Tick() { }
        public void timer1sec_Tick() { }
    }
}
