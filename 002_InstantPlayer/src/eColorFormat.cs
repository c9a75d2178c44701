/*
 * Pixel formats: RGB at three depths and several YUV layouts, each with a _STD twin. Values run 0
 * to 19 in declaration order, so reordering changes them.
 */
namespace InstantPlayer
{
    public enum eColorFormat
    {
        E_RGB_16,
        E_RGB_24,
        E_RGB_32,
        E_RGB_16_STD,
        E_RGB_24_STD,
        E_RGB_32_STD,
        E_YUV_YV12,
        E_YUV_IYUV,
        E_YUV_I420,
        E_YUV_YV12_STD,
        E_YUV_IYUV_STD,
        E_YUV_I420_STD,
        E_YUV_UYVY,
        E_YUV_YUYV,
        E_YUV_YVYU,
        E_YUV_YUY2,
        E_YUV_UYVY_STD,
        E_YUV_YUYV_STD,
        E_YUV_YVYU_STD,
        E_YUV_YUY2_STD
    };
}
