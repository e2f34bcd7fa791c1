/*
 * Declares Win32 structures and P/Invoke entry points and wraps some of them in managed helpers.
 * BitBltImage and StretchBltImage both go through BltImage, which turns the Image into a GDI
 * bitmap, selects it into a memory DC compatible with the target Graphics, copies it with BitBlt
 * or StretchBlt and then undoes each step in reverse. GetFileIcon calls ExtractIconEx for one
 * large and small icon pair, destroys the unwanted handle and returns a managed copy of the other.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;

namespace telvenia.win32
{
    /// <summary>
    /// Win32 RECT; Left and Top are named X and Y.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECTAPI
    {
        public int X;
        public int Y;
        public int Right;
        public int Bottom;
    }

    /// <summary>
    /// Win32 SYSTEMTIME.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SYSTEMTIME
    {
        public ushort wYear;
        public ushort wMonth;
        public ushort wDayOfWeek;
        public ushort wDay;
        public ushort wHour;
        public ushort wMinute;
        public ushort wSecond;
        public ushort wMilliseconds;

        /// <summary>
        /// Fields are copied as given with no time-zone conversion, and SetSystemTime reads them as
        /// UTC, so callers must pass a UTC value; DayOfWeek casts to 0 for Sunday, as Win32
        /// expects.
        /// </summary>
        public SYSTEMTIME(DateTime _value)
        {
            wYear = (ushort)_value.Year;
            wMonth = (ushort)_value.Month;
            wDayOfWeek = (ushort)_value.DayOfWeek;
            wDay = (ushort)_value.Day;
            wHour = (ushort)_value.Hour;
            wMinute = (ushort)_value.Minute;
            wSecond = (ushort)_value.Second;
            wMilliseconds = (ushort)_value.Millisecond;
        }
    }

    /// <summary>
    /// Win32 BLENDFUNCTION, passed by value to AlphaBlend.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct BlendFunction
    {
        public byte BlendOP;
        public byte BlendFlags;
        public byte SourceConstantAlpha;
        public byte AlphaFormat;
    }

    /// <summary>
    /// Windows functions of user32, gdi32, msimg32, winmm, kernel32 and shell32 used by the library.
    /// Handles are 32-bit ints, as the callers pass them.
    /// </summary>
    public static class Win32Api
    {
        public enum RasterOperations
        {
            /// <summary>
            /// SRCCOPY copies the source pixels straight onto the destination.
            /// </summary>
            SRCCOPY = 0x00CC0020,
        }

        public enum BitBltRop
        {
            SRCCOPY = 0x00CC0020,
        }

        /// <summary>
        /// A DC from GetDC must be returned with ReleaseDC on the same window handle.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int GetDC(int hWnd);

        [DllImport("user32.dll")]
        public static extern int ReleaseDC(int hWnd, int hDC);

        [DllImport("user32.dll")]
        public static extern bool GetClientRect(int hWnd, ref RECTAPI lpRect);

        [DllImport("gdi32.dll")]
        public static extern int CreateCompatibleBitmap(int hdc, int nWidth, int nHeight);

        [DllImport("gdi32.dll")]
        public static extern int CreateCompatibleDC(int hdc);

        [DllImport("gdi32.dll")]
        public static extern int SelectObject(int hdc, int hgdiobj);

        [DllImport("gdi32.dll")]
        public static extern bool BitBlt(int hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, int hdcSrc, int nXSrc, int nYSrc, int dwRop);

        [DllImport("gdi32.dll")]
        public static extern bool StretchBlt(int hdcDest, int nXDest, int nYDest, int nWidthDest, int nHeightDest, int hdcSrc, int nXSrc, int nYSrc, int nWidthSrc, int nHeightSrc, int dwRop);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(int hObject);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteDC(int hdc);

        [DllImport("gdi32.dll")]
        public static extern int GetCurrentObject(int hdc, int uObjectType);

        [DllImport("msimg32.dll")]
        public static extern bool AlphaBlend(int hdcDest, int nXOriginDest, int nYOriginDest, int nWidthDest, int nHeightDest, int hdcSrc, int nXOriginSrc, int nYOriginSrc, int nWidthSrc, int nHeightSrc, BlendFunction blendFunction);

        /// <summary>
        /// Sends an MCI command string; the reply is written into lpstrReturnString up to
        /// uReturnLength characters, and a nonzero return is an MCI error code.
        /// </summary>
        [DllImport("winmm.dll", EntryPoint = "mciSendStringW", CharSet = CharSet.Unicode)]
        public static extern int MciSendString(string lpstrCommand, StringBuilder lpstrReturnString, int uReturnLength, int hwndCallback);

        [DllImport("kernel32.dll")]
        public static extern bool SetSystemTime(ref SYSTEMTIME lpSystemTime);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern uint ExtractIconEx(string lpszFile, int nIconIndex, IntPtr[] phiconLarge, IntPtr[] phiconSmall, uint nIcons);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// Copies the image at 1:1 size with BitBlt.
        /// </summary>
        public static void BitBltImage(Graphics _g, Rectangle _dst, Image _image, Rectangle _src, BitBltRop _rop)
        {
            // Copies _dst.Width by _dst.Height pixels starting at the corner of _src; the size of
            // _src is not used here.
            BltImage(_g, _dst, _image, _src, _rop, false);
        }

        /// <summary>
        /// Copies the image with StretchBlt, scaling the source to the destination.
        /// </summary>
        public static void StretchBltImage(Graphics _g, Rectangle _dst, Image _image, Rectangle _src, BitBltRop _rop)
        {
            BltImage(_g, _dst, _image, _src, _rop, true);
        }

        private static void BltImage(Graphics _g, Rectangle _dst, Image _image, Rectangle _src, BitBltRop _rop, bool _stretch)
        {
            // GetHbitmap creates a separate GDI bitmap, which the finally block deletes with
            // DeleteObject.
            int hBitmap = (int)new Bitmap(_image).GetHbitmap();
            IntPtr hdc = _g.GetHdc();
            try
            {
                int memDC = CreateCompatibleDC((int)hdc);
                // The previously selected object is kept so it can be put back before the memory
                // DC is deleted.
                int old = SelectObject(memDC, hBitmap);
                if (_stretch)
                    StretchBlt((int)hdc, _dst.X, _dst.Y, _dst.Width, _dst.Height, memDC, _src.X, _src.Y, _src.Width, _src.Height, (int)_rop);
                else
                    BitBlt((int)hdc, _dst.X, _dst.Y, _dst.Width, _dst.Height, memDC, _src.X, _src.Y, (int)_rop);
                // Restoring the old object first deselects the bitmap, since a GDI bitmap cannot
                // be deleted while it is still selected into a DC.
                SelectObject(memDC, old);
                DeleteDC(memDC);
            }
            finally
            {
                // ReleaseHdc must follow GetHdc before the Graphics can be used again, so it runs
                // even if a copy throws.
                _g.ReleaseHdc(hdc);
                DeleteObject(hBitmap);
            }
        }

        /// <summary>
        /// Extracts an icon from a file; an _iconKind of 0 takes the large icon, any other the small one.
        /// </summary>
        public static Icon GetFileIcon(string _file, int _iconIndex, int _iconKind)
        {
            IntPtr[] large = new IntPtr[1];
            IntPtr[] small = new IntPtr[1];
            // ExtractIconEx returns the number of icons extracted; 0 means the file or index gave
            // none.
            if (ExtractIconEx(_file, _iconIndex, large, small, 1) == 0)
                return null;
            IntPtr keep = _iconKind == 0 ? large[0] : small[0];
            IntPtr drop = _iconKind == 0 ? small[0] : large[0];
            // The unwanted handle is destroyed at once so no GDI icon is left over.
            if (drop != IntPtr.Zero) DestroyIcon(drop);
            if (keep == IntPtr.Zero) return null;
            // Icon.FromHandle does not own the handle, so a Clone is taken before the original
            // handle is destroyed.
            Icon icon = (Icon)Icon.FromHandle(keep).Clone();
            DestroyIcon(keep);
            return icon;
        }
    }
}
