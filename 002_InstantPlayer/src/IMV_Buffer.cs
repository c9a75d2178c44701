/*
 * Byte-packed sequential layout for native interop: two sizes, a frame rectangle, and a data
 * pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace InstantPlayer
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    public struct IMV_Buffer
    {
        public UInt32 width;
        public UInt32 height;

        public UInt32 frameX;
        public UInt32 frameY;
        public UInt32 frameWidth;
        public UInt32 frameHeight;
        /// <summary>
        /// Raw unmanaged pointer; nothing in this struct allocates or frees it.
        /// </summary>
        public unsafe void* data;
    }
}
