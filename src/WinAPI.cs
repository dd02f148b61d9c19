using System;
using System.Runtime.InteropServices;

namespace ShowMouse.Utils
{
    /// <summary>
    /// Win32 functions used to draw shapes on the screen and put back what was under them
    /// </summary>
    public static class WinAPI
    {
        /// <summary>
        /// BitBlt raster operation that copies the source as it is
        /// </summary>
        public const int SRCCOPY = 0x00CC0020;

        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateCompatibleDC(IntPtr hDC);

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateCompatibleBitmap(IntPtr hDC, int iWidth, int iHeight);

        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

        [DllImport("gdi32.dll")]
        public static extern bool BitBlt(IntPtr hDestDC, int iXDest, int iYDest, int iWidth, int iHeight, IntPtr hSrcDC, int iXSrc, int iYSrc, int iRop);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteDC(IntPtr hDC);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);
    }
}
