/*
 * Lists three kinds of service as a plain enum.
 */
namespace Allabex.WindowsServiceManager
{
    public enum ServiceType
    {
        /// <summary>
        /// With no explicit values, Win32 is 0, the enum's default.
        /// </summary>
        Win32,
        WinDotNET,
        WCF
    }
}
