// Stand-in for CydaVan.CameraInterface, the fisheye (panomorph) dewarping library SearchOne, LiveOne
// and IMVCtrlForm call. It does no dewarping: points map linearly between the input picture and the
// angles (pan -180..180 left to right, tilt 90..-90 top to bottom), and Update copies into each view
// of the output picture (YV12), scaled to it, the part of the input its pan/tilt/zoom selects: a
// zoom-degree wide part centred on the view's pan and tilt. The view type lays the views out: PTZ
// one view, quad four (1 top left, 2 top right, 3 bottom left, 4 bottom right), perimeter two
// strips of half the input's width each, views 1 and 2 half a turn apart, or one of all of it for a
// wall camera. A ceiling camera's picture is turned over. The pan/tilt/zoom of each view is kept
// and given back.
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
        /// Copies into each view of the output picture the part of the input picture it selects.
        /// </summary>
        public int Update()
        {
            if (m_pInput == null || m_pOutput == null)
                return E_ERR_NOTINITALIZED;
            int iw = (int)m_pInput->width, ih = (int)m_pInput->height;
            int ow = (int)m_pOutput->width, oh = (int)m_pOutput->height;
            byte* src = (byte*)m_pInput->data;
            byte* dst = (byte*)m_pOutput->data;
            Render(src, iw, ih, dst, ow, oh);
            src += iw * ih;
            dst += ow * oh;
            Render(src, iw / 2, ih / 2, dst, ow / 2, oh / 2);
            src += (iw / 2) * (ih / 2);
            dst += (ow / 2) * (oh / 2);
            Render(src, iw / 2, ih / 2, dst, ow / 2, oh / 2);
            return E_ERR_OK;
        }

        /// <summary>
        /// The views of the view type, as parts of the output picture (left, top, width, height).
        /// </summary>
        float[][] Layout()
        {
            if (ViewType == 1)
                return new float[][] { new float[] { 0, 0, .5f, .5f }, new float[] { .5f, 0, .5f, .5f }, new float[] { 0, .5f, .5f, .5f }, new float[] { .5f, .5f, .5f, .5f } };
            if (ViewType == 2 && CameraPosition != 0)
                return new float[][] { new float[] { 0, 0, 1, .5f }, new float[] { 0, .5f, 1, .5f } };
            return new float[][] { new float[] { 0, 0, 1, 1 } };
        }

        /// <summary>
        /// The part of the input picture view (1..4) shows, as parts of it (left, top, width, height);
        /// the left may be out of 0..1, as the picture goes round.
        /// </summary>
        float[] Region(uint view)
        {
            if (ViewType == 2)
            {
                float w = CameraPosition != 0 ? .5f : 1f;
                float pan = m_pan[view] + (view == 2 ? 180f : 0f);
                return new float[] { (pan + 180f) / 360f - w / 2, 0, w, 1 };
            }
            float zoom = Math.Max(m_zoom[view], 1f);
            float rw = zoom / 360f, rh = Math.Min(zoom / 180f, 1f);
            float top = Math.Min(Math.Max((90f - m_tilt[view]) / 180f - rh / 2, 0f), 1f - rh);
            return new float[] { (m_pan[view] + 180f) / 360f - rw / 2, top, rw, rh };
        }

        /// <summary>
        /// The input point (as parts of the input picture, 0..1) shown at the output point (x, y as
        /// parts of the output picture).
        /// </summary>
        void SourcePoint(float x, float y, out float sx, out float sy)
        {
            float[][] layout = Layout();
            uint view = 1;
            for (int i = 0; i < layout.Length; i++)
            {
                if (x >= layout[i][0] && x < layout[i][0] + layout[i][2] && y >= layout[i][1] && y < layout[i][1] + layout[i][3])
                    view = (uint)i + 1;
            }
            float[] l = layout[view - 1], r = Region(view);
            sx = r[0] + (x - l[0]) / l[2] * r[2];
            sx -= (float)Math.Floor(sx);
            sy = Math.Min(Math.Max(r[1] + (y - l[1]) / l[3] * r[3], 0f), 1f);
            TurnOver(ref sx, ref sy);
        }

        /// <summary>
        /// A ceiling camera's picture is turned over: a point of the input (as parts of it) and the
        /// point the angles select swap.
        /// </summary>
        void TurnOver(ref float sx, ref float sy)
        {
            if (CameraPosition == 1)
            {
                sx = 1f - sx;
                sy = 1f - sy;
            }
        }

        /// <summary>
        /// Fills one plane of the output (dw x dh) from the same plane of the input (sw x sh).
        /// </summary>
        void Render(byte* src, int sw, int sh, byte* dst, int dw, int dh)
        {
            if (sw <= 0 || sh <= 0 || dw <= 0 || dh <= 0)
                return;
            // Within a view the source column depends on the column only, the row on the row only.
            int[] xs = new int[dw], ys = new int[dh];
            foreach (float[] l in Layout())
            {
                int x0 = (int)(l[0] * dw), x1 = (int)((l[0] + l[2]) * dw), y0 = (int)(l[1] * dh), y1 = (int)((l[1] + l[3]) * dh);
                float sx, sy;
                for (int x = x0; x < x1; x++)
                {
                    SourcePoint((x + .5f) / dw, (y0 + .5f) / dh, out sx, out sy);
                    xs[x] = Math.Min((int)(sx * sw), sw - 1);
                }
                for (int y = y0; y < y1; y++)
                {
                    SourcePoint((x0 + .5f) / dw, (y + .5f) / dh, out sx, out sy);
                    ys[y] = Math.Min((int)(sy * sh), sh - 1);
                }
                for (int y = y0; y < y1; y++)
                {
                    byte* s = src + ys[y] * sw;
                    byte* d = dst + y * dw;
                    for (int x = x0; x < x1; x++)
                        d[x] = s[xs[x]];
                }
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
            return ToAngles((float)x / m_pInput->width, (float)y / m_pInput->height, pan, tilt);
        }

        /// <summary>
        /// The angles of the input point shown at output point (x, y).
        /// </summary>
        public int GetPositionFromOutputVideoPoint(uint x, uint y, float* pan, float* tilt)
        {
            if (m_pOutput == null || m_pInput == null)
                return E_ERR_NOTINITALIZED;
            float sx, sy;
            SourcePoint((x + .5f) / m_pOutput->width, (y + .5f) / m_pOutput->height, out sx, out sy);
            return ToAngles(sx, sy, pan, tilt);
        }

        public int GetPositionFromOutputVideoPoint(int x, int y, float* pan, float* tilt)
        {
            return GetPositionFromOutputVideoPoint((uint)Math.Max(x, 0), (uint)Math.Max(y, 0), pan, tilt);
        }

        public int GetInputVideoPointFromPosition(float pan, float tilt, int* x, int* y)
        {
            if (m_pInput == null)
                return E_ERR_NOTINITALIZED;
            float sx = (pan + 180f) / 360f, sy = (90f - tilt) / 180f;
            TurnOver(ref sx, ref sy);
            *x = (int)(sx * m_pInput->width);
            *y = (int)(sy * m_pInput->height);
            return E_ERR_OK;
        }

        /// <summary>
        /// The angles that show input point (sx, sy), as parts of the input picture.
        /// </summary>
        int ToAngles(float sx, float sy, float* pan, float* tilt)
        {
            TurnOver(ref sx, ref sy);
            *pan = sx * 360f - 180f;
            *tilt = 90f - sy * 180f;
            return E_ERR_OK;
        }
    }
}
