/*
 * Checks, on the live screen, what a shape paints round a point and that the screen is put back
 * afterwards. Each test hands a shape and a line to DrawFrames, which slows the shape, runs Draw
 * on a worker task and polls captures of a fixed area until Draw ends. It keeps one capture for
 * each distinct set of coloured-pixel bounds that Bounds finds. The tests compare those bounds,
 * frame by frame, with squares built by Square, and probe single pixels for line width and
 * pattern. Any other pixel of the line's colour in that area would widen the bounds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ShowMouse.DataTypes;
using Xunit;

namespace ShowMouse.Tests
{
    /// <summary>
    /// Draws shapes on the real screen, as a click does, and reads the screen while and after
    /// they are drawn
    /// </summary>
    public class DrawTests
    {
        /// <summary>
        /// Screen area read by the tests: every frame below lies in it
        /// </summary>
        private static readonly Rectangle rArea = new Rectangle(0, 0, 160, 160);

        [Fact]
        public void LeftButtonDrawsSolidRedSquareFramesRoundThePointer()
        {
            ClickableButton cbLeft = new Buttons().GetLeftButton();
            List<Bitmap> lbmpFrames = DrawFrames(cbLeft.smsDrawingShape, cbLeft.smlLineData, new Point(100, 100));

            // Each expected frame is centred on the point. Side 40 from 80 covers pixels 80 to
            // 119, and each next frame is 10 smaller with its corner 5 further in, down to side 10
            // at 95.
            Assert.Equal(new[] { Square(80, 40), Square(85, 30), Square(90, 20), Square(95, 10) }, lbmpFrames.Select(b => Bounds(b, Color.Red)));
            // The 11 pixel pen fills the first frame's top edge from row 80 to row 85.
            Assert.All(Enumerable.Range(0, 40 * 6), i => Assert.Equal(Color.Red.ToArgb(), lbmpFrames[0].GetPixel(80 + i % 40, 80 + i / 40).ToArgb()));
        }

        [Fact]
        public void RightButtonDrawsDashedGreenSquareFramesRoundThePointer()
        {
            ClickableButton cbRight = new Buttons().GetRightButton();
            List<Bitmap> lbmpFrames = DrawFrames(cbRight.smsDrawingShape, cbRight.smlLineData, new Point(100, 100));

            Assert.Equal(new[] { Square(80, 40), Square(85, 30), Square(90, 20), Square(95, 10) }, lbmpFrames.Select(b => Bounds(b, Color.Green)));
            // DashDotDot leaves gaps in the top edge, and the 3 pixel pen ends it at row 81.
            Assert.Contains(Enumerable.Range(80, 40), iX => lbmpFrames[0].GetPixel(iX, 80).ToArgb() != Color.Green.ToArgb());
            // Columns 82 to 117 of row 82 lie inside the frame's edge, so finding no green there
            // shows the line stops above row 82.
            Assert.DoesNotContain(Enumerable.Range(82, 36), iX => lbmpFrames[0].GetPixel(iX, 82).ToArgb() == Color.Green.ToArgb());
        }

        [Fact]
        public void SquareInAWindowIsDrawnRoundItsClientPoint()
        {
            using (Form frmWindow = new Form())
            {
                frmWindow.StartPosition = FormStartPosition.Manual;
                frmWindow.Location = new Point(10, 10);
                frmWindow.Show();
                Application.DoEvents();
                ClickableButton cbLeft = new Buttons().GetLeftButton();
                // The point is turned into client coordinates and passed with the form's handle,
                // yet the expected bounds are the same screen squares as for a plain screen point,
                // so Draw must land it at screen (100, 100).
                List<Bitmap> lbmpFrames = DrawFrames(cbLeft.smsDrawingShape, cbLeft.smlLineData, frmWindow.PointToClient(new Point(100, 100)), frmWindow.Handle);

                Assert.Equal(new[] { Square(80, 40), Square(85, 30), Square(90, 20), Square(95, 10) }, lbmpFrames.Select(b => Bounds(b, Color.Red)));
            }
        }

        [Fact]
        public void CrossDrawsTwoCentreLinesInShrinkingFrames()
        {
            SMLine smlBlue = new SMLine();
            smlBlue.clColor = Color.Blue;
            List<Bitmap> lbmpFrames = DrawFrames(new SMCross(), smlBlue, new Point(100, 100));

            // This gives seven frames: i = 0 is side 70 from 65 and i = 6 is side 10 from 95. The
            // bounds cover whole squares because the two lines span each frame's width and height.
            Assert.Equal(Enumerable.Range(0, 7).Select(i => Square(65 + 5 * i, 70 - 10 * i)), lbmpFrames.Select(b => Bounds(b, Color.Blue)));
            // The frame corner at (65, 65) stays uncoloured, which tells a cross apart from a
            // square with the same bounds.
            Assert.NotEqual(Color.Blue.ToArgb(), lbmpFrames[0].GetPixel(65, 65).ToArgb());
        }

        [Fact]
        public void SquareOfSizeZeroDrawsNothing()
        {
            // No frame is expected, and DrawFrames still checks that the screen is unchanged.
            Assert.Empty(DrawFrames(new SMSquare(25, 0), new Buttons().LeftButton.smlLineData, new Point(100, 100)));
        }

        [Fact]
        public void SquareNearTheScreenEdgeDrawsItsPartOnTheScreen()
        {
            List<Bitmap> lbmpFrames = DrawFrames(new SMSquare(), new Buttons().LeftButton.smlLineData, new Point(5, 5));

            // Each bound is what a 40, 30, 20 or 10 pixel frame round (5, 5) keeps once cut at 0.
            // For example, side 40 spans -15 to 24, which leaves 0 to 24, a size of 25.
            Assert.Equal(new[] { Square(0, 25), Square(0, 20), Square(0, 15), Square(0, 10) }, lbmpFrames.Select(b => Bounds(b, Color.Red)));
        }

        private static Rectangle Square(int iStart, int iSize)
        {
            return new Rectangle(iStart, iStart, iSize, iSize);
        }

        /// <summary>
        /// Runs Draw slowed down on another thread and returns the first screen read of each
        /// frame seen meanwhile; checks that the screen is back as it was once Draw returns
        /// </summary>
        private static List<Bitmap> DrawFrames(SMShape smsShape, SMLine smlLine, Point pXY, IntPtr hWnd = default(IntPtr))
        {
            // This is taken before the task starts, so the final check compares against a screen
            // with no frame on it.
            Bitmap bmpBefore = Capture();
            List<Bitmap> lbmpFrames = new List<Bitmap>();
            Rectangle rLastFrame = Rectangle.Empty;
            // This is set before Task.Run, so each frame stays up long enough for the polling loop
            // to capture it.
            smsShape.iDrawingSpeed = 200;
            Task tDraw = Task.Run(() => smsShape.Draw(smlLine, pXY, hWnd));
            while (!tDraw.IsCompleted)
            {
                Bitmap bmpScreen = Capture();
                Rectangle rFrame = Bounds(bmpScreen, smlLine.clColor);
                // Empty bounds, seen before the first frame and between frames, are skipped.
                // Bounds equal to the last ones are the same frame seen again, so only its first
                // capture is kept.
                if (!rFrame.IsEmpty && rFrame != rLastFrame)
                {
                    lbmpFrames.Add(bmpScreen);
                    rLastFrame = rFrame;
                }
            }
            // Wait rethrows any exception from Draw inside an AggregateException, so a failed draw
            // fails the test.
            tDraw.Wait();
            Bitmap bmpAfter = Capture();
            // This compares every pixel of the area, with index i giving column i % Width and row
            // i / Width.
            Assert.All(Enumerable.Range(0, rArea.Width * rArea.Height), i => Assert.Equal(bmpBefore.GetPixel(i % rArea.Width, i / rArea.Width), bmpAfter.GetPixel(i % rArea.Width, i / rArea.Width)));
            return lbmpFrames;
        }

        private static Bitmap Capture()
        {
            Bitmap bmpScreen = new Bitmap(rArea.Width, rArea.Height);
            using (Graphics g = Graphics.FromImage(bmpScreen))
            {
                // rArea starts at the screen origin, so bitmap coordinates equal screen
                // coordinates and the expected squares are screen positions.
                g.CopyFromScreen(rArea.Location, Point.Empty, rArea.Size);
            }
            return bmpScreen;
        }

        /// <summary>
        /// Bounds of the pixels of the given colour, empty where there are none
        /// </summary>
        private static Rectangle Bounds(Bitmap bmpScreen, Color clColor)
        {
            Rectangle rBounds = Rectangle.Empty;
            for (int i = 0; i < bmpScreen.Width * bmpScreen.Height; i++)
            {
                if (bmpScreen.GetPixel(i % bmpScreen.Width, i / bmpScreen.Width).ToArgb() == clColor.ToArgb())
                {
                    Rectangle rPixel = new Rectangle(i % bmpScreen.Width, i / bmpScreen.Width, 1, 1);
                    // The first match must replace Empty rather than be unioned with it. Empty
                    // sits at (0, 0), so a union would stretch the bounds to the origin.
                    rBounds = rBounds.IsEmpty ? rPixel : Rectangle.Union(rBounds, rPixel);
                }
            }
            return rBounds;
        }
    }
}
