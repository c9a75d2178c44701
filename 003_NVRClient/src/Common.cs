using System;
using System.Runtime.InteropServices;

using NVRClient.Server;

namespace NVRClient
{
    public enum PLAYCTRL { PLAY, STOP, FAST, SLOW, NEXT, PREV_I, BACK, NEXT_I };
    public enum MODE { MODE_LIVE, MODE_SEARCH };

    // 서버 종류: 0 = 릴레이 NVR (NetRS), 1000 이상 = SDVR 장비 (NetSDVR)
    public enum COMPANY_ID { SERVERBASE = 0, NETSDVR_IMV = 1000, NETSDVR = 2000, PXD = 3000, QTUM = 4000 };
    public enum MultiCompany { NVR = 0, Dahua = 1000, ISONAS = 2000, Onlylook = 3000, Hanwha = 4000 };

    public static class NetAPIWrapper
    {
        // PlayControl 명령: PLAYCTRL 값 다음, 현재 시각부터 다시 읽기
        public enum NVRCMD { NVRCMD_READ = 8 };
    }

    public enum Schedule { OFF = 0 };
    public enum DispViewModeForQuadView { PATNO = 1 };     // 한 화면 보기

    public enum NVRNET_CMD_TYPE
    {
        NVRNET_REQUEST_OPEN_FILESYSTEM = 3001, NVRNET_REQUEST_SEARCH_DEVICE_OPEN = 3103,
        NVRNET_RESULT_OPEN_CAMERA = 3101, NVRNET_RESULT_CLOSE_CAMERA = 3102
    };

    /// <summary>
    /// Rights checked by CheckPermission / CheckPermissionServer. 0-6 are the SetupCheck flags of
    /// the recorder's user.xml in their order, searchEventData its search tab; 8 and 9 (client
    /// setup and client users, passed as literals) and FuncName are the client's own functions.
    /// </summary>
    public static class USER_ATB
    {
        public const int serverSetDevice = 0;
        public const int serverSetStorageInfo = 1;
        public const int serverSetSchedule = 2;
        public const int serverSetNetwork = 3;
        public const int serverSetCameraInfo = 4;
        public const int serverSetCameraCondition = 5;
        public const int serverSetUserAdmin = 6;
        public const int searchEventData = 7;
    }

    public static class FuncName
    {
        public const int EventViewer = 10;
        public const int EmapEdit = 11;
        public const int FindEventViewer = 12;
        public const int AdminSetup = 13;
    }

    public enum UserLevel { PTZControlEnable = 14 };

    /// <summary>
    /// PTZ commands ("cmd=" of the PTZ query). A start code is its stop code less one, and in the
    /// camera's menu mode every code is 1024 higher (zoom wide stops with 54, 1078 in the menu).
    /// The wheel values are mouse wheel deltas for the fisheye zoom.
    /// </summary>
    public enum Command
    {
        ptzHome = 1, ptzMenuUp, ptzMenuDown, ptzMenuLeft, ptzMenuRight, ptzMenuOn, ptzMenuOff, ptzMenuClick,
        ptzPresetSet, ptzPresetDel, ptzPresetGo, ptzPattenRecord, ptzPattenStop, ptzPattenRun, ptzSwing, ptzGroup, ptzStop,
        ptzZoomWide = 53, ptzZoomTele = 55, ptzFocusFar = 57, ptzFocusNear = 59, ptzIrisOpen = 61, ptzIrisClose = 63,
        ptzTiltUpA = 65, ptzTiltDownA = 67, ptzPanLeftA = 69, ptzPanRightA = 71,
        ptzLeftUpA = 73, ptzRightUpA = 75, ptzLeftDownA = 77, ptzRightDownA = 79,
        ptzZoomOutA = 1077, ptzZoomInA = 1079, ptzFocusFarA = 1081, ptzFocusNearA = 1083, ptzIrisOpenA = 1085, ptzIrisCloseA = 1087,
        ptzMenuUpA = 1089, ptzMenuDownA = 1091, ptzMenuLeftA = 1093, ptzMenuRightA = 1095,
        ptzMenuLeftUpA = 1097, ptzMenuRightUpA = 1099, ptzMenuLeftDownA = 1101, ptzMenuRightDownA = 1103,
        dwWheelMouseUp = 120, dwWheelMouseDown = -120
    };

    public static class ptButtonState
    {
        public const int FRONT = 0;
        public const int KEYBOARD = 1;
        public const int MOUSE = 2;
    }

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

}
