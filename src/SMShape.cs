/*
 * Animates a shape outline directly on a window's or the screen's device context, shrinking it
 * around a point and leaving the underlying pixels as they were. Each subclass sets a label, a
 * per-frame delay and a starting size, then overrides Draw. Draw blocks its caller for the whole
 * animation. Each pass of its loop copies the pixels under the current square area twice, draws
 * the outline on one copy, shows it, waits, then blits the untouched copy back. The area then
 * shrinks by 10 pixels and the loop repeats.
 */
using System;
using System.Drawing;
using System.Threading;
using ShowMouse.Utils;

namespace ShowMouse.DataTypes
{
    /// <summary>
    /// Contains structures for drawing applicatiion
    /// </summary>

    /// <summary>
    /// Abstract shape class
    /// </summary>
    public abstract class SMShape
    {
        /// <summary>
        /// Contains drawing speed
        /// </summary>
        public int iDrawingSpeed;
        /// <summary>
        /// Each shown subclass constructor sets this to a fixed label, "SQUARE" or "CROSS".
        /// </summary>
        public string sName;
        /// <summary>
        /// Contains shape size
        /// </summary>
        public int iSize;

        /// <summary>
        /// Drawing procedure
        /// </summary>
        /// <param name="smlLineStyle">Line graphical properties</param>
        /// <param name="pXY">Coordinates</param>
        /// <param name="hWnd">Parent window handle</param>
        public abstract void Draw(SMLine smlLineStyle, Point pXY, IntPtr hWnd);
    }

    /// <summary>
    /// Contains data type for drawing rectangles
    /// </summary>
    public class SMSquare : SMShape
    {
        public SMSquare() 
        {
            sName = "SQUARE";
            iDrawingSpeed = 25;
            iSize = 40;
        }

        /// <summary>
        /// iDrawingSpeed is the pause in milliseconds per frame. iSize is the starting edge length
        /// in pixels; a size of zero or less draws nothing.
        /// </summary>
        public SMSquare(int iDrawingSpeed, int iSize)
        {
            sName = "SQUARE";
            this.iDrawingSpeed = iDrawingSpeed;
            this.iSize = iSize;
        }

        public override void Draw(SMLine smlLineStyle, Point pXY, IntPtr hWnd)
        {
            int iWidth;
            int iHeight;
            float fLineWidth = smlLineStyle.fWidth;
            int iShapeSize = iSize;
            // Centres the first frame on pXY: a point (100,100) with size 40 gives a top-left
            // corner of (80,80).
            int iStartX = pXY.X - iShapeSize / 2;
            int iStartY = pXY.Y - iShapeSize / 2;

            // Frame count follows from the size: 40 gives frames of 40, 30, 20 and 10, and 45
            // gives 45, 35, 25, 15 and 5.
            while (iShapeSize > 0) 
            {
                iWidth = iShapeSize;
                iHeight = iShapeSize;
                // The window's DC, or the whole screen's with no window handle, so pXY is taken in
                // the window's client coordinates, or as screen coordinates.
                IntPtr iHandle = WinAPI.GetDC(hWnd);

                // The back buffer takes a copy of the pixels currently under the frame; the
                // outline is then drawn over that copy, so it appears on the real background.
                IntPtr iBackBufferHDC = WinAPI.CreateCompatibleDC(iHandle);
                IntPtr iBackBufferHBmp = WinAPI.CreateCompatibleBitmap(iHandle, iWidth, iHeight);
                WinAPI.SelectObject(iBackBufferHDC, iBackBufferHBmp);
                WinAPI.BitBlt(iBackBufferHDC, 0, 0, iWidth, iHeight, iHandle, iStartX, iStartY, WinAPI.SRCCOPY);
                Graphics iBackBufferGraphics = Graphics.FromHdc(iBackBufferHDC);

                // A second copy of the same pixels stays unmodified and is used to restore the
                // area after the frame has been shown.
                IntPtr iDrawingDC = WinAPI.CreateCompatibleDC(iHandle);
                IntPtr iDrawingHBmp = WinAPI.CreateCompatibleBitmap(iHandle, iWidth, iHeight);
                WinAPI.SelectObject(iDrawingDC, iDrawingHBmp);
                WinAPI.BitBlt(iDrawingDC, 0, 0, iWidth, iHeight, iHandle, iStartX, iStartY, WinAPI.SRCCOPY);
                Graphics iDrawingGraphics = Graphics.FromHdc(iDrawingDC);

                int iMoveX = 0;
                int iMoveY = 0;
                Pen paDrawingPen = new Pen(smlLineStyle.clColor, fLineWidth);
                paDrawingPen.DashStyle = smlLineStyle.dsStyle;

                // The edges run from 0 to size-1 so that the outline lies within the bitmap; any
                // pen width spilling past the edges is clipped by the bitmap bounds.
                iBackBufferGraphics.DrawLine(paDrawingPen, new Point(iMoveX, iMoveY), new Point(iMoveX + iShapeSize - 1, iMoveY));
                iBackBufferGraphics.DrawLine(paDrawingPen, new Point(iMoveX, iMoveY), new Point(iMoveX, iMoveY + iShapeSize - 1));
                iBackBufferGraphics.DrawLine(paDrawingPen, new Point(iMoveX + iShapeSize - 1, iMoveY), new Point(iMoveX + iShapeSize - 1, iMoveY + iShapeSize - 1));
                iBackBufferGraphics.DrawLine(paDrawingPen, new Point(iMoveX, iMoveY + iShapeSize - 1), new Point(iMoveX + iShapeSize - 1, iMoveY + iShapeSize - 1));
                
                // Shows the outlined frame. The Sleep call holds it on screen, and the following
                // blit erases it with the saved pixels. The next, smaller capture therefore does
                // not pick up this frame's outline.
                WinAPI.BitBlt(iHandle, iStartX, iStartY, iWidth, iHeight, iBackBufferHDC, 0, 0, WinAPI.SRCCOPY);

                Thread.Sleep(iDrawingSpeed);

                WinAPI.BitBlt(iHandle, iStartX, iStartY, iWidth, iHeight, iDrawingDC, 0, 0, WinAPI.SRCCOPY);
                
                // The GDI+ wrappers are disposed before the DCs they were made from are deleted.
                // The DC is released with the same hWnd it was obtained with, and the bitmaps are
                // deleted once their DCs are gone; every frame frees everything it created.
                iBackBufferGraphics.Dispose();
                iBackBufferGraphics = null;
                iDrawingGraphics.Dispose();
                iDrawingGraphics = null;
                paDrawingPen.Dispose();

                WinAPI.DeleteDC(iBackBufferHDC);
                WinAPI.DeleteDC(iDrawingDC);
                WinAPI.ReleaseDC(hWnd, iHandle);
                WinAPI.DeleteObject(iBackBufferHBmp);
                WinAPI.DeleteObject(iDrawingHBmp);

                // Shrinking by 10 while moving 5 keeps the centre fixed: (80,80) with size 40 has
                // its centre at 100, and (85,85) with size 30 still has it at 100.
                iShapeSize -= 10;
                iStartX += 5;
                iStartY += 5;
            }
        }
    }

    /// <summary>
    /// Contains data type for drawing crosses
    /// </summary>
    public class SMCross : SMShape
    {
        public SMCross()
        {
            sName = "CROSS";
            iDrawingSpeed = 20;
            iSize = 70;
        }

        /// <summary>
        /// Same parameter meaning as in the square; the parameterless default of 70 gives seven
        /// frames, from 70 down to 10.
        /// </summary>
        public SMCross(int iDrawingSpeed, int iSize)
        {
            sName = "CROSS";
            this.iDrawingSpeed = iDrawingSpeed;
            this.iSize = iSize;
        }

        public override void Draw(SMLine smlLineStyle, Point pXY, IntPtr hWnd)
        {
            int iWidth;
            int iHeight;
            float fLineWidth = smlLineStyle.fWidth;
            int iShapeSize = iSize;
            int iStartX = pXY.X - iShapeSize / 2;
            int iStartY = pXY.Y - iShapeSize / 2;

            while (iShapeSize > 0)
            {
                iWidth = iShapeSize;
                iHeight = iShapeSize;
                IntPtr iHandle = WinAPI.GetDC(hWnd);

                IntPtr iBackBufferHDC = WinAPI.CreateCompatibleDC(iHandle);
                IntPtr iBackBufferHBmp = WinAPI.CreateCompatibleBitmap(iHandle, iWidth, iHeight);
                WinAPI.SelectObject(iBackBufferHDC, iBackBufferHBmp);
                WinAPI.BitBlt(iBackBufferHDC, 0, 0, iWidth, iHeight, iHandle, iStartX, iStartY, WinAPI.SRCCOPY);
                Graphics iBackBufferGraphics = Graphics.FromHdc(iBackBufferHDC);                

                IntPtr iDrawingDC = WinAPI.CreateCompatibleDC(iHandle);
                IntPtr iDrawingHBmp = WinAPI.CreateCompatibleBitmap(iHandle, iWidth, iHeight);
                WinAPI.SelectObject(iDrawingDC, iDrawingHBmp);
                WinAPI.BitBlt(iDrawingDC, 0, 0, iWidth, iHeight, iHandle, iStartX, iStartY, WinAPI.SRCCOPY);
                Graphics iDrawingGraphics = Graphics.FromHdc(iDrawingDC);              

                int iMoveX = 0;
                int iMoveY = 0;
                Pen paDrawingPen = new Pen(smlLineStyle.clColor, fLineWidth);
                paDrawingPen.DashStyle = smlLineStyle.dsStyle;

                // A horizontal and a vertical stroke through the midpoint size/2 of the bitmap.
                // For size 70 they cross at (35,35), which maps back to pXY.
                iBackBufferGraphics.DrawLine(paDrawingPen, new Point(iMoveX, iMoveY + iShapeSize / 2), new Point(iMoveX + iShapeSize - 1, iMoveY + iShapeSize / 2));
                iBackBufferGraphics.DrawLine(paDrawingPen, new Point(iMoveX + iShapeSize / 2, iMoveY), new Point(iMoveX + iShapeSize / 2, iMoveY + iShapeSize - 1));

                WinAPI.BitBlt(iHandle, iStartX, iStartY, iWidth, iHeight, iBackBufferHDC, 0, 0, WinAPI.SRCCOPY);

                Thread.Sleep(iDrawingSpeed);

                // Restores the saved pixels before the next frame, exactly as in the square.
                WinAPI.BitBlt(iHandle, iStartX, iStartY, iWidth, iHeight, iDrawingDC, 0, 0, WinAPI.SRCCOPY);

                iBackBufferGraphics.Dispose();
                iBackBufferGraphics = null;
                iDrawingGraphics.Dispose();
                iDrawingGraphics = null;
                paDrawingPen.Dispose();

                WinAPI.DeleteDC(iBackBufferHDC);
                WinAPI.DeleteDC(iDrawingDC);
                WinAPI.ReleaseDC(hWnd, iHandle);
                WinAPI.DeleteObject(iBackBufferHBmp);
                WinAPI.DeleteObject(iDrawingHBmp);

                iShapeSize -= 10;
                iStartX += 5;
                iStartY += 5;
            }
        }
    }
}
