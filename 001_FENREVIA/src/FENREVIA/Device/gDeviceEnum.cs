/*
 * Target platforms. ZDEVICE_XNA is an alias for WindowsDeskTop, value 0.
 */
namespace FENREVIA.Device
{
    public enum DevicePlatform
    {
        WindowsDeskTop = 0,
        WinFormCanvas,
        Android,
        ZDEVICE_XNA = WindowsDeskTop
    }
}
