// Stand-in for DxDraw, the drawing library SearchOne calls: it converts YV12 pictures to RGB and
// draws them, scaled (keeping the picture's proportions when asked, zoomed in by the digital-zoom
// step), into the control behind the window handle given to InitDrawEx, on that control's thread.
// The drawing calls answer 1 when drawn and 0 when there is nothing to draw into.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

public static unsafe class DxDraw
{
    class Surface
    {
        public Control Target;
        public bool KeepRatio;
        public int ZoomStep;
        public int ZoomH;
        public int ZoomV;
        public Bitmap Pending;
    }

    static readonly Dictionary<int, Surface> s_surfaces = new Dictionary<int, Surface>();

    /// <summary>
    /// Draws for idx into the control behind hWnd; returns idx, or -1 when hWnd is no control.
    /// </summary>
    public static int InitDrawEx(int idx, IntPtr hWnd, int width, int height, int mode)
    {
        Control target = Control.FromHandle(hWnd);
        if (target == null || width <= 0 || height <= 0)
            return -1;
        Surface s = new Surface();
        s.Target = target;
        lock (s_surfaces)
            s_surfaces[idx] = s;
        return idx;
    }

    /// <summary>
    /// ratio 1 keeps the picture's proportions, 0 stretches it over the control.
    /// </summary>
    public static void SetRatio(int idx, int ratio)
    {
        lock (s_surfaces)
        {
            Surface s;
            if (s_surfaces.TryGetValue(idx, out s))
                s.KeepRatio = ratio != 0;
        }
    }

    /// <summary>
    /// Digital zoom: step 0 shows the whole picture, each step more shows less of it; h and v
    /// (0 to 2 x step) move the shown part from left to right and top to bottom.
    /// </summary>
    public static void SetDZoomInfo(int idx, int step, int h, int v)
    {
        lock (s_surfaces)
        {
            Surface s;
            if (s_surfaces.TryGetValue(idx, out s))
            {
                s.ZoomStep = Math.Max(0, step);
                s.ZoomH = h;
                s.ZoomV = v;
            }
        }
    }

    /// <summary>
    /// Draws a YV12 picture held in one buffer: Y, then V, then U.
    /// </summary>
    public static int DrawImage2(int idx, int width, int height, byte[] yv12)
    {
        if (yv12 == null || width <= 0 || height <= 0 || yv12.Length < width * height + 2 * (width / 2) * (height / 2))
            return 0;
        fixed (byte* y = yv12)
        {
            byte* v = y + width * height;
            return Draw(idx, width, height, y, v + (width / 2) * (height / 2), v, width, width / 2);
        }
    }

    /// <summary>
    /// Draws a YV12 picture from its three planes; pitch is the Y plane's, half of it the others'.
    /// </summary>
    public static int DrawImage3(int idx, int width, int height, byte* y, byte* u, byte* v, int pitch)
    {
        if (y == null || u == null || v == null || width <= 0 || height <= 0)
            return 0;
        return Draw(idx, width, height, y, u, v, pitch, pitch / 2);
    }

    public static void FreeDraw2(int idx)
    {
        lock (s_surfaces)
            s_surfaces.Remove(idx);
    }

    /// <summary>
    /// Converts a YV12 picture (Y, V, U) to 24-bit RGB, three bytes a pixel in B, G, R order.
    /// </summary>
    public static void YV12ToRGBEx(byte[] src, byte[] dst, int width, int height)
    {
        if (src == null || dst == null || src.Length < width * height + 2 * (width / 2) * (height / 2) || dst.Length < width * height * 3)
            return;
        fixed (byte* y = src)
        fixed (byte* d = dst)
        {
            byte* v = y + width * height;
            Convert(width, height, y, v + (width / 2) * (height / 2), v, width, width / 2, d, width * 3);
        }
    }

    static void Convert(int width, int height, byte* y, byte* u, byte* v, int pitchY, int pitchUV, byte* dst, int stride)
    {
        int cw = Math.Max(1, width / 2), ch = Math.Max(1, height / 2);
        for (int row = 0; row < height; row++)
        {
            byte* p = dst + row * stride;
            int crow = Math.Min(row / 2, ch - 1);
            for (int col = 0; col < width; col++, p += 3)
            {
                int ccol = Math.Min(col / 2, cw - 1);
                int c = y[row * pitchY + col] - 16;
                int du = u[crow * pitchUV + ccol] - 128;
                int ev = v[crow * pitchUV + ccol] - 128;
                p[0] = Clip((298 * c + 516 * du + 128) >> 8);
                p[1] = Clip((298 * c - 100 * du - 208 * ev + 128) >> 8);
                p[2] = Clip((298 * c + 409 * ev + 128) >> 8);
            }
        }
    }

    static byte Clip(int x)
    {
        return (byte)(x < 0 ? 0 : (x > 255 ? 255 : x));
    }

    static int Draw(int idx, int width, int height, byte* y, byte* u, byte* v, int pitchY, int pitchUV)
    {
        Surface s;
        lock (s_surfaces)
        {
            if (!s_surfaces.TryGetValue(idx, out s))
                return 0;
        }
        if (s.Target.IsDisposed || !s.Target.IsHandleCreated)
            return 0;

        Bitmap bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb);
        BitmapData bd = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
        Convert(width, height, y, u, v, pitchY, pitchUV, (byte*)bd.Scan0, bd.Stride);
        bmp.UnlockBits(bd);

        // Only the newest picture waits for the control's thread; one that was not drawn yet is
        // dropped.
        bool post;
        lock (s)
        {
            post = s.Pending == null;
            if (s.Pending != null)
                s.Pending.Dispose();
            s.Pending = bmp;
        }
        if (post)
        {
            try
            {
                s.Target.BeginInvoke((MethodInvoker)delegate { Paint(s); });
            }
            catch (InvalidOperationException)
            {
                return 0;
            }
        }
        return 1;
    }

    static void Paint(Surface s)
    {
        Bitmap bmp;
        int step, h, v;
        bool keepRatio;
        lock (s)
        {
            bmp = s.Pending;
            s.Pending = null;
            step = s.ZoomStep;
            h = s.ZoomH;
            v = s.ZoomV;
            keepRatio = s.KeepRatio;
        }
        if (bmp == null)
            return;
        using (bmp)
        {
            if (s.Target.IsDisposed || s.Target.ClientSize.Width <= 0 || s.Target.ClientSize.Height <= 0)
                return;

            // The shown part of the picture.
            float sw = bmp.Width / (1 + step / 4f), sh = bmp.Height / (1 + step / 4f);
            float sx = step > 0 ? (bmp.Width - sw) * Math.Min(Math.Max(h, 0), 2 * step) / (2 * step) : 0;
            float sy = step > 0 ? (bmp.Height - sh) * Math.Min(Math.Max(v, 0), 2 * step) / (2 * step) : 0;

            Rectangle client = s.Target.ClientRectangle;
            Rectangle dest = client;
            if (keepRatio)
            {
                float scale = Math.Min(client.Width / sw, client.Height / sh);
                dest.Width = (int)(sw * scale);
                dest.Height = (int)(sh * scale);
                dest.X = (client.Width - dest.Width) / 2;
                dest.Y = (client.Height - dest.Height) / 2;
            }
            using (Graphics g = s.Target.CreateGraphics())
            {
                if (dest != client)
                {
                    using (SolidBrush back = new SolidBrush(Color.Black))
                    {
                        g.FillRectangle(back, 0, 0, client.Width, dest.Y);
                        g.FillRectangle(back, 0, dest.Bottom, client.Width, client.Height - dest.Bottom);
                        g.FillRectangle(back, 0, dest.Y, dest.X, dest.Height);
                        g.FillRectangle(back, dest.Right, dest.Y, client.Width - dest.Right, dest.Height);
                    }
                }
                g.DrawImage(bmp, dest, new RectangleF(sx, sy, sw, sh), GraphicsUnit.Pixel);
            }
        }
    }
}
