// Stand-in for FFCoder, the video decoder library SearchOne calls: it decodes the recorder's JPEG
// frames (System.Drawing) into YV12 planes (Y, then V and U at half size) and hands back their
// addresses as the callers read them, in 32-bit integers; so the planes live in the low 4 GB of the
// address space.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

public static unsafe class FFCoder
{
    class Context
    {
        public int Width;
        public int Height;
        public IntPtr Planes;
        public int Size;
    }

    static readonly Dictionary<int, Context> s_decoders = new Dictionary<int, Context>();

    /// <summary>
    /// Prepares decoder idx for frames of width x height; 0 on success.
    /// </summary>
    public static int Init(int idx, int codec, int option, int* initOut, uint width, uint height)
    {
        if (width == 0 || height == 0 || width > 8192 || height > 8192)
            return -1;
        Free(idx);
        Context d = new Context();
        d.Width = (int)width;
        d.Height = (int)height;
        d.Size = d.Width * d.Height + 2 * (d.Width / 2) * (d.Height / 2);
        d.Planes = AllocLow(d.Size);
        if (d.Planes == IntPtr.Zero)
            return -1;
        lock (s_decoders)
            s_decoders[idx] = d;
        return 0;
    }

    /// <summary>
    /// Decodes one JPEG frame, scaled to the decoder's size, into its YV12 planes; 0 on success.
    /// </summary>
    public static int DecodingYV12Ex(int idx, byte* data, uint size, uint* y, uint* u, uint* v, int* pitchY, int* pitchUV)
    {
        Context d;
        lock (s_decoders)
        {
            if (!s_decoders.TryGetValue(idx, out d) || data == null)
                return -1;
            int w = d.Width, h = d.Height, cw = w / 2;
            byte* py = (byte*)d.Planes;
            byte* pv = py + w * h;
            byte* pu = pv + cw * (h / 2);
            try
            {
                using (UnmanagedMemoryStream ms = new UnmanagedMemoryStream(data, size))
                using (Image img = Image.FromStream(ms))
                using (Bitmap bmp = new Bitmap(w, h, PixelFormat.Format24bppRgb))
                {
                    using (Graphics g = Graphics.FromImage(bmp))
                        g.DrawImage(img, 0, 0, w, h);
                    BitmapData bd = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                    for (int row = 0; row < h; row++)
                    {
                        byte* src = (byte*)bd.Scan0 + row * bd.Stride;
                        for (int col = 0; col < w; col++, src += 3)
                        {
                            int b = src[0], gr = src[1], r = src[2];
                            py[row * w + col] = (byte)(((66 * r + 129 * gr + 25 * b + 128) >> 8) + 16);
                            if ((row & 1) == 0 && (col & 1) == 0 && col / 2 < cw && row / 2 < h / 2)
                            {
                                pu[(row / 2) * cw + col / 2] = (byte)(((-38 * r - 74 * gr + 112 * b + 128) >> 8) + 128);
                                pv[(row / 2) * cw + col / 2] = (byte)(((112 * r - 94 * gr - 18 * b + 128) >> 8) + 128);
                            }
                        }
                    }
                    bmp.UnlockBits(bd);
                }
            }
            catch (ArgumentException)
            {
                return -1;  // not a picture
            }
            catch (ExternalException)
            {
                return -1;
            }
            *y = (uint)py;
            *u = (uint)pu;
            *v = (uint)pv;
            *pitchY = w;
            *pitchUV = cw;
            return 0;
        }
    }

    public static void Free(int idx)
    {
        lock (s_decoders)
        {
            Context d;
            if (s_decoders.TryGetValue(idx, out d))
            {
                s_decoders.Remove(idx);
                FreeLow(d.Planes, d.Size);
            }
        }
    }

    const int PROT_READ_WRITE = 3;
    const int MAP_PRIVATE_ANONYMOUS_32BIT = 0x02 | 0x20 | 0x40;

    [DllImport("libc")]
    static extern IntPtr mmap(IntPtr addr, UIntPtr length, int prot, int flags, int fd, IntPtr offset);
    [DllImport("libc")]
    static extern int munmap(IntPtr addr, UIntPtr length);

    static bool LowMap
    {
        get { return IntPtr.Size == 8 && Environment.OSVersion.Platform == PlatformID.Unix; }
    }

    /// <summary>
    /// Memory whose address fits in 32 bits: in a 64-bit process on Linux, mapped with MAP_32BIT.
    /// </summary>
    static IntPtr AllocLow(int size)
    {
        if (!LowMap)
            return Marshal.AllocHGlobal(size);
        IntPtr p = mmap(IntPtr.Zero, (UIntPtr)size, PROT_READ_WRITE, MAP_PRIVATE_ANONYMOUS_32BIT, -1, IntPtr.Zero);
        return p == new IntPtr(-1) ? IntPtr.Zero : p;
    }

    static void FreeLow(IntPtr p, int size)
    {
        if (!LowMap)
            Marshal.FreeHGlobal(p);
        else
            munmap(p, (UIntPtr)size);
    }
}
