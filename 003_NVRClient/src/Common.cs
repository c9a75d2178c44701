using System;
using System.Runtime.InteropServices;

using XnetModel;
using NVRClient.Server;

namespace NVRClient
{
    public enum PLAYCTRL { PLAY, STOP, FAST, SLOW, NEXT, PREV_I, BACK, NEXT_I };
    public enum MODE { MODE_LIVE, MODE_SEARCH };

    public enum eCameraPosition { E_CPOS_WALL, E_CPOS_CEILING, E_CPOS_GROUND };
    public enum eCoordinates { E_COOR_ABSOLUTE, E_COOR_RELATIVE };
    public enum eViewType { E_VTYPE_PTZ, E_VTYPE_QUAD, E_VTYPE_PERI };
    /// <summary>
    /// defines pixel format, first is bit depth, second is color sequence
    /// </summary>
    public enum eColorFormat
    {
        /// <summary>
        /// The enum order is the numbering the native library uses, so members must not be
        /// reordered or inserted.
        /// </summary>
        E_RGB_16,             // bit depth-16, R5G6B5 
        E_RGB_24,             // bit depth-24, R8G8B8 
        E_RGB_32,             // bit depth-32, R8G8B8A8 
        E_RGB_16_STD,         // bit depth-16, R5G6B5 , standard GDI bitmap direction for creating bitmap
        E_RGB_24_STD,         // bit depth-24, R8G8B8 , standard GDI bitmap direction for creating bitmap
        E_RGB_32_STD,         // bit depth-32, R8G8B8A8 , standard GDI bitmap direction for creating bitmap
        E_YUV_YV12,           // Y-16,line V-8 then line U-8 
        E_YUV_IYUV,           // Y-16,line U-8 then line V-8 
        E_YUV_I420,           // Y-16,line U-8 then line V-8 
        E_YUV_YV12_STD,       // Y-16,line V-8 then line U-8 , standard GDI bitmap direction for creating bitmap
        E_YUV_IYUV_STD,       // Y-16,line U-8 then line V-8 , standard GDI bitmap direction for creating bitmap
        E_YUV_I420_STD,       // Y-16,line U-8 then line V-8 , standard GDI bitmap direction for creating bitmap
        E_YUV_UYVY,           // U-8, Y-8, V-8 and next Y-8 
        E_YUV_YUYV,           // Y-8, U-8, Y-8 and next V-8 
        E_YUV_YVYU,           // Y-8, V-8, Y-8 and next U-8 
        /// <summary>
        /// YUY2 has the same byte order as YUYV.
        /// </summary>
        E_YUV_YUY2,           // acctually equal to YUYV
        E_YUV_UYVY_STD,       // U-8, Y-8, V-8 and next Y-8 , standard GDI bitmap direction for creating bitmap
        E_YUV_YUYV_STD,       // Y-8, U-8, Y-8 and next V-8 , standard GDI bitmap direction for creating bitmap
        E_YUV_YVYU_STD,       // Y-8, V-8, Y-8 and next U-8 , standard GDI bitmap direction for creating bitmap
        E_YUV_YUY2_STD        // acctually equal to YUYV  , standard GDI bitmap direction for creating bitmap
    }

    public enum eErrorCode
    {
        /// <summary>
        /// Zero means success; the other codes follow declaration order.
        /// </summary>
        E_ERR_OK,                     // no error
        E_ERR_OUTOFMEMORY,            // out of memory
        E_ERR_NOBUFFER,               // output buffer is null
        E_ERR_VTYPEINVALID,           // invalid view type
        E_ERR_CPOSINVALID,            // invalid camera position
        E_ERR_COLORINVALID,           // invalid color format
        E_ERR_IBUFINVALID,            // invalid input buffer
        E_ERR_OBUFINVALID,            // invalid output buffer
        E_ERR_INDEXINVALID,           // invalid param index
        E_ERR_NOTINITALIZED,          // didn't initalize when params need initalize
        E_ERR_NOTPANOMORPH            // it's no panomorph when calling panomorph
    }

    /// <summary>
    /// Pack 1 with sequential layout gives six 4-byte fields and then the pointer with no padding,
    /// to match the native struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct IMV_Buffer
    {
        public UInt32 width;      // width of data, in pixel
        public UInt32 height;      // height of data, in pixel
        /// <summary>
        /// frameX, frameY, frameWidth and frameHeight mark the real image inside the width by
        /// height buffer.
        /// </summary>
        public UInt32 frameX;      // coordinate X of real frame
        public UInt32 frameY;      // coordinate Y of real frame
        public UInt32 frameWidth;     // width of real frame
        public UInt32 frameHeight;     // height of real frame
        /// <summary>
        /// Points to memory this struct does not own; it must stay valid while native code uses the
        /// buffer.
        /// </summary>
        unsafe public void* data;
    }

    public delegate void SubItemEndEditingEventHandler(object sender, SubItemEndEditingEventArgs e);
    public delegate void SubItemEventHandler(object sender, SubItemEventArgs e);
}
