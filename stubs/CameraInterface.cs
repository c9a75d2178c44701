// Stand-in for CydaVan.CameraInterface, the fisheye (panomorph) dewarping library SearchOne and
// IMVCtrlForm call. It does no dewarping: Update copies the input picture (YV12) into the output
// picture, scaled to it; the pan/tilt/zoom of each view is kept and given back; points map linearly
// between the picture and the angles (pan -180..180 left to right, tilt 90..-90 top to bottom).
// Results are the library's error codes: 0 ok, 6 no input buffer, 7 no output buffer, 8 bad view
// index, 9 not initialised.
using System;
using System.Runtime.InteropServices;

namespace CydaVan
{
    public unsafe class CameraInterface
    {
        const int E_ERR_OK = 0, E_ERR_IBUFINVALID = 6, E_ERR_OBUFINVALID = 7, E_ERR_INDEXINVALID = 8, E_ERR_NOTINITALIZED = 9;
        const int MaxView = 4;

        /// <summary>The callers' IMV_Buffer: packed, the picture's address last.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        struct ImvBuffer
        {
            public uint width;
            public uint height;
            public uint frameX;
            public uint frameY;
            public uint frameWidth;
            public uint frameHeight;
            public void* data;
        }

        ImvBuffer* m_pInput;
        ImvBuffer* m_pOutput;
        float[] m_pan = new float[MaxView + 1];
        float[] m_tilt = new float[MaxView + 1];
        float[] m_zoom = new float[MaxView + 1];
        float m_fZoomMin = 1f, m_fZoomMax = 180f;

        public uint ColorFormat { get; private set; }
        public uint ViewType { get; private set; }
        public uint CameraPosition { get; private set; }
        public int Lens { get; private set; }

        public int CheckCameraType(void* input, uint colorFormat)
        {
            ImvBuffer* p = (ImvBuffer*)input;
            return p == null || p->data == null || p->width == 0 || p->height == 0 ? E_ERR_IBUFINVALID : E_ERR_OK;
        }

        /// <summary>
        /// Keeps the input and output buffers (IMV_Buffer*) the later calls use.
        /// </summary>
        public int SetVideoParams(void* input, void* output, uint colorFormat, uint viewType, uint cameraPosition)
        {
            if (CheckCameraType(input, colorFormat) != E_ERR_OK)
                return E_ERR_IBUFINVALID;
            ImvBuffer* o = (ImvBuffer*)output;
            if (o == null || o->data == null || o->width == 0 || o->height == 0)
                return E_ERR_OBUFINVALID;
            m_pInput = (ImvBuffer*)input;
            m_pOutput = o;
            ColorFormat = colorFormat;
            ViewType = viewType;
            CameraPosition = cameraPosition;
            return E_ERR_OK;
        }

        /// <summary>
        /// Copies the input picture into the output picture, scaled to it.
        /// </summary>
        public int Update()
        {
            if (m_pInput == null || m_pOutput == null)
                return E_ERR_NOTINITALIZED;
            int iw = (int)m_pInput->width, ih = (int)m_pInput->height;
            int ow = (int)m_pOutput->width, oh = (int)m_pOutput->height;
            byte* src = (byte*)m_pInput->data;
            byte* dst = (byte*)m_pOutput->data;
            Scale(src, iw, ih, dst, ow, oh);
            src += iw * ih;
            dst += ow * oh;
            Scale(src, iw / 2, ih / 2, dst, ow / 2, oh / 2);
            src += (iw / 2) * (ih / 2);
            dst += (ow / 2) * (oh / 2);
            Scale(src, iw / 2, ih / 2, dst, ow / 2, oh / 2);
            return E_ERR_OK;
        }

        static void Scale(byte* src, int sw, int sh, byte* dst, int dw, int dh)
        {
            if (sw <= 0 || sh <= 0)
                return;
            for (int y = 0; y < dh; y++)
            {
                byte* s = src + (y * sh / dh) * sw;
                for (int x = 0; x < dw; x++)
                    *dst++ = s[x * sw / dw];
            }
        }

        public int Close()
        {
            m_pInput = m_pOutput = null;
            return E_ERR_OK;
        }

        public int SetViewType(uint viewType)
        {
            ViewType = viewType;
            return m_pInput == null ? E_ERR_NOTINITALIZED : E_ERR_OK;
        }

        public int SetCameraPosition(uint cameraPosition)
        {
            CameraPosition = cameraPosition;
            return m_pInput == null ? E_ERR_NOTINITALIZED : E_ERR_OK;
        }

        public int SetLens(int lens)
        {
            Lens = lens;
            return E_ERR_OK;
        }

        public int SetZoomLimits(float min, float max)
        {
            m_fZoomMin = min;
            m_fZoomMax = max;
            return E_ERR_OK;
        }

        /// <summary>
        /// Sets the pan, tilt and zoom of view 1..4: mode 0 to the values given, mode 1 by them.
        /// The zoom stays within the zoom limits.
        /// </summary>
        public int SetPosition(float* pan, float* tilt, float* zoom, int mode, uint view)
        {
            if (view < 1 || view > MaxView)
                return E_ERR_INDEXINVALID;
            if (mode == 1)
            {
                m_pan[view] += *pan;
                m_tilt[view] += *tilt;
                m_zoom[view] += *zoom;
            }
            else
            {
                m_pan[view] = *pan;
                m_tilt[view] = *tilt;
                m_zoom[view] = *zoom;
            }
            m_zoom[view] = Math.Min(Math.Max(m_zoom[view], m_fZoomMin), m_fZoomMax);
            return E_ERR_OK;
        }

        public int GetPosition(float* pan, float* tilt, float* zoom, uint view)
        {
            if (view < 1 || view > MaxView)
                return E_ERR_INDEXINVALID;
            *pan = m_pan[view];
            *tilt = m_tilt[view];
            *zoom = m_zoom[view];
            return E_ERR_OK;
        }

        public int GetPositionFromInputVideoPoint(int x, int y, float* pan, float* tilt)
        {
            if (m_pInput == null)
                return E_ERR_NOTINITALIZED;
            return ToAngles(x, y, m_pInput->width, m_pInput->height, pan, tilt);
        }

        public int GetPositionFromOutputVideoPoint(uint x, uint y, float* pan, float* tilt)
        {
            if (m_pOutput == null)
                return E_ERR_NOTINITALIZED;
            return ToAngles(x, y, m_pOutput->width, m_pOutput->height, pan, tilt);
        }

        public int GetPositionFromOutputVideoPoint(int x, int y, float* pan, float* tilt)
        {
            return GetPositionFromOutputVideoPoint((uint)Math.Max(x, 0), (uint)Math.Max(y, 0), pan, tilt);
        }

        public int GetInputVideoPointFromPosition(float pan, float tilt, int* x, int* y)
        {
            if (m_pInput == null)
                return E_ERR_NOTINITALIZED;
            *x = (int)((pan + 180f) / 360f * m_pInput->width);
            *y = (int)((90f - tilt) / 180f * m_pInput->height);
            return E_ERR_OK;
        }

        static int ToAngles(float x, float y, uint width, uint height, float* pan, float* tilt)
        {
            *pan = x / width * 360f - 180f;
            *tilt = 90f - y / height * 180f;
            return E_ERR_OK;
        }
    }
}
