/*
 * Runs the drawing library against real System.Drawing bitmaps. Each test builds small banded
 * bitmaps in memory and passes them through the effect functions, the renderer, the board, the
 * pools, the animated and sprite images, GdiStream or the enum converter, then reads single pixels
 * back and compares them by ARGB value. Bands, White, At and Gif3 are the only helpers the tests
 * share; otherwise each test makes its own bitmaps, Graphics and objects. Two tests reach
 * non-public members (baseDrawImage, m_usingImage) by reflection. Files are written only under the
 * temp directory and are removed in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using telvenia.drawing;
using Xunit;

namespace telvenia.Tests
{
    public class DrawingTests
    {
        /// <summary>
        /// These are built with FromArgb, so they are unnamed colours. Color.Equals would tell them
        /// apart from Color.Red and the other named colours, which is why pixel checks compare
        /// ToArgb values instead.
        /// </summary>
        static readonly Color Red = Color.FromArgb(255, 0, 0), Green = Color.FromArgb(0, 255, 0), Blue = Color.FromArgb(0, 0, 255);

        // A 32bpp bitmap made of equal-width vertical bands, one per colour.
        static Bitmap Bands(int w, int h, params Color[] colours)
        {
            var b = new Bitmap(w, h, PixelFormat.Format32bppArgb);
            // Column x gets band x * colours.Length / w with integer division. For w = 4 and three
            // colours, columns 0 to 3 map to bands 0, 0, 1, 2, so the bands are not always equally
            // wide.
            for (int x = 0; x < w; x++)
                for (int y = 0; y < h; y++)
                    b.SetPixel(x, y, colours[x * colours.Length / w]);
            return b;
        }

        /// <summary>
        /// A single band, so every pixel is opaque white.
        /// </summary>
        static Bitmap White(int w, int h) { return Bands(w, h, Color.White); }

        /// <summary>
        /// Compares the whole ARGB value, alpha included; the image must really be a Bitmap or the
        /// cast throws.
        /// </summary>
        static void At(Color c, Image image, int x, int y) { Assert.Equal(c.ToArgb(), ((Bitmap)image).GetPixel(x, y).ToArgb()); }

        // A 1x1 GIF89a with three frames: red, green, blue (LZW: clear, index, end).
        static Image Gif3()
        {
            var b = new List<byte>(Encoding.ASCII.GetBytes("GIF89a"));
            b.AddRange(new byte[] { 1, 0, 1, 0, 0x81, 0, 0, 255, 0, 0, 0, 255, 0, 0, 0, 255, 0, 0, 0 });
            // One frame is appended per value, and the frames differ only in that byte, so they
            // come out in the order of this array.
            foreach (byte code in new byte[] { 0x44, 0x4C, 0x54 })
                b.AddRange(new byte[] { 0x21, 0xF9, 4, 0, 10, 0, 0, 0, 0x2C, 0, 0, 0, 0, 1, 0, 1, 0, 0, 2, 2, code, 1, 0 });
            b.Add(0x3B);
            // The MemoryStream is left open because an image made by Image.FromStream keeps
            // reading from its stream for as long as the image lives.
            return Image.FromStream(new MemoryStream(b.ToArray()));
        }

        // ---- gdiEffect and CopyForm ----

        [Fact]
        public void EffectsChangeThePixels()
        {
            var b = Bands(2, 1, Color.FromArgb(10, 20, 30), Color.Magenta);
            // 255 × 0.5 = 127.5 and 127 is expected, so the alpha is truncated, not rounded.
            Assert.Equal(127, gdiEffect.ConvertAlpha(b, 0.5).GetPixel(0, 0).A);
            // This is an alpha blend of the overlay over the first band: red is 10 + (200 − 10) ×
            // 128 / 255 ≈ 105.4, giving 105, and green and blue work out to 110 and 115 the same
            // way.
            At(Color.FromArgb(105, 110, 115), gdiEffect.Overlap(b, Color.FromArgb(128, 200, 200, 200)), 0, 0);
            // Only pixels of exactly the key colour lose their alpha; the first band keeps 255.
            var transparent = gdiEffect.ConvertTransparent(b, Color.Magenta.ToArgb());
            Assert.Equal(0, transparent.GetPixel(1, 0).A);
            Assert.Equal(255, transparent.GetPixel(0, 0).A);
            // With two numbers the call turns pixel (0, 0) transparent, even though that is the
            // first band, which the colour overload kept opaque.
            Assert.Equal(0, gdiEffect.ConvertTransparent(b, 0, 0).GetPixel(0, 0).A);
        }

        [Theory]
        [InlineData(255, 0, 0, 73)]
        [InlineData(0, 255, 0, 150)]
        [InlineData(0, 0, 255, 28)]
        public void GrayWeighsRedGreenBlue(int r, int g, int b, int gray)
        {
            var c = Color.FromArgb(r, g, b);
            // Pure red, green and blue give 73, 150 and 28, which pins each channel's weight.
            // GetGrayValue, GetGrayColor and a whole-bitmap ConvertToGray must all agree on that
            // value.
            Assert.Equal(gray, gdiEffect.GetGrayValue(c));
            Assert.Equal(Color.FromArgb(gray, gray, gray), gdiEffect.GetGrayColor(c));
            At(Color.FromArgb(gray, gray, gray), gdiEffect.ConvertToGray(Bands(1, 1, c)), 0, 0);
        }

        // The region starts at the origin: libgdiplus 6.1 writes back a LockBits of any other
        // origin to the wrong pixels.
        [Fact]
        public void AlphaOfARegionTouchesEveryRowOfThatRegionOnly()
        {
            // On a 4×4 white bitmap only the 2×3 block at the origin (x 0–1, y 0–2) drops to 127;
            // the other ten pixels stay at 255.
            var b = White(4, 4);
            var r = gdiEffect.ConvertAlpha(b, 0.5, new Rectangle(0, 0, 2, 3));
            for (int x = 0; x < 4; x++)
                for (int y = 0; y < 4; y++)
                    Assert.Equal(x < 2 && y < 3 ? 127 : 255, r.GetPixel(x, y).A);
        }

        [Theory]
        [InlineData(glOrientation.Horizontal)]
        [InlineData(glOrientation.Vertical)]
        public void AlphaGradientRunsAlongTheOrientation(glOrientation orientation)
        {
            var b = White(4, 4);
            // With 0 and 1 as the two ends, alpha ramps across the four pixels as 255 × i / 4
            // truncated, giving 0, 63, 127 and 191, so the end value 255 is never reached.
            var r = gdiEffect.ConvertAlpha(b, 0, 1, orientation);
            int[] want = { 0, 63, 127, 191 };
            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(want[i], orientation == glOrientation.Horizontal ? r.GetPixel(i, 3).A : r.GetPixel(3, i).A);
                // The cross direction is constant: along the last column (horizontal) or the last
                // row (vertical), every pixel has 191.
                Assert.Equal(want[3], orientation == glOrientation.Horizontal ? r.GetPixel(3, i).A : r.GetPixel(i, 3).A);
            }
        }

        [Fact]
        public void ReplaceAndMaskKeepTransparentPixels()
        {
            // Three pixels: opaque red, half-transparent green (alpha 128) and fully transparent.
            var b = Bands(3, 1, Red, Color.FromArgb(128, 0, 255, 0), Color.Transparent);
            // With false, only pixels of the given colour change: red becomes the half-transparent
            // blue and green is left alone.
            var r = gdiEffect.Replace(b, Red, Color.FromArgb(128, 0, 0, 255), false);
            At(Color.FromArgb(128, 0, 0, 255), r, 0, 0);
            At(Color.FromArgb(128, 0, 255, 0), r, 1, 0);
            // With true, the green at alpha 128 turns yellow but keeps alpha 128, and the
            // transparent pixel stays at alpha 0.
            r = gdiEffect.Replace(b, Color.Yellow, true);
            At(Color.FromArgb(128, 255, 255, 0), r, 1, 0);
            Assert.Equal(0, r.GetPixel(2, 0).A);
            // The mask gives the opaque pixel the mask's own alpha of 200 and the half-transparent
            // pixel its own 128, both in the mask colour; the transparent pixel stays transparent.
            var m = gdiEffect.CreateMask(b, Color.FromArgb(200, 0, 0, 255), Color.Empty);
            At(Color.FromArgb(200, 0, 0, 255), m, 0, 0);
            At(Color.FromArgb(128, 0, 0, 255), m, 1, 0);
            Assert.Equal(0, m.GetPixel(2, 0).A);
            // Passing Red as the last argument leaves red pixels out of the mask (alpha 0), while
            // the green pixel is masked as before.
            m = gdiEffect.CreateMask(b, Color.FromArgb(200, 0, 0, 255), Red);
            Assert.Equal(0, m.GetPixel(0, 0).A);
            At(Color.FromArgb(128, 0, 0, 255), m, 1, 0);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void RegionCoversAllButTheKeyColour(bool transparentKey)
        {
            // Row 0 is key, red, key; row 1 is then made red, key, key, so only pixels (1, 0) and
            // (0, 1) are not key-coloured. The theory runs with Color.Transparent and with an
            // opaque key.
            Color keyColour = transparentKey ? Color.Transparent : Color.Magenta;
            var b = Bands(3, 2, keyColour, Red, keyColour);
            b.SetPixel(0, 1, Red);
            b.SetPixel(1, 1, keyColour);
            var region = gdiEffect.CreateRegion(b, keyColour);
            // Each pixel is tested at its centre (x + 0.5, y + 0.5), so the region's edges never
            // decide the result.
            Func<int, int, bool> inside = (x, y) => region.IsVisible(new PointF(x + 0.5f, y + 0.5f));
            Assert.True(inside(1, 0) && inside(0, 1));
            Assert.False(inside(0, 0) || inside(2, 0) || inside(1, 1) || inside(2, 1));
        }

        [Fact]
        public void FrostedBlendsSamplesAndRefusesIndexedImages()
        {
            var c = Color.FromArgb(200, 10, 20, 30);
            // A 6×6 image of one colour must come back unchanged at (3, 3), alpha included,
            // whatever samples are blended.
            At(c, gdiEffect.ConvertFrosted(Bands(6, 6, c)), 3, 3);
            // An 8bpp indexed bitmap gives null rather than a result.
            Assert.Null(gdiEffect.ConvertFrosted(new Bitmap(4, 4, PixelFormat.Format8bppIndexed)));
        }

        [Fact]
        public void CopyFormCopiesPartOfABitmap()
        {
            // Four columns, each its own colour; row 1 repeats row 0, so the 2×1 rectangle at (1,
            // 1) holds the green and blue columns.
            var b = Bands(4, 2, Red, Green, Blue, Color.White);
            var c = gdiEffect.CopyForm(b, new Rectangle(1, 1, 2, 1));
            Assert.Equal(new Size(2, 1), c.Size);
            At(Green, c, 0, 0);
            At(Blue, c, 1, 0);
        }

        // ---- gdiRendererApi ----

        [Fact]
        public void RendererFillsTheDestination()
        {
            // Fill stretches the 20×10 red-and-blue image to 40×20, so red covers x 0–19 and blue
            // covers x 20–39.
            var img = Bands(20, 10, Red, Blue);
            var canvas = White(40, 20);
            var g = Graphics.FromImage(canvas);
            gdiRendererApi.DrawImage(g, img, new Rectangle(0, 0, 40, 20), glLayout.Fill);
            At(Red, canvas, 5, 10);
            At(Blue, canvas, 35, 10);
            // A percentage destination with a zero source takes its share of the whole image.
            var half = White(40, 20);
            using (var halfGraphics = Graphics.FromImage(half))
                gdiRendererApi.DrawImage(halfGraphics, img, new glImageContent(0, 0, 0.5f, 0.5f) { DestinationUsePerent = true });
            // Red at (5, 2) and white at (15, 7), both inside the 20×10 top-left quarter, rule out
            // the whole image being scaled to half the canvas; that would put blue at x 10–19.
            At(Red, half, 5, 2);
            At(Color.White, half, 15, 7);
        }

        /// <summary>
        /// The image is 20×10 on a 40×40 canvas. None draws it unscaled at (0, 0). Center places it
        /// at (10, 15)–(30, 25), with red at x 10–19 and blue at 20–29. Scale fits it to 40×20,
        /// keeping the 2:1 ratio, and centres it vertically at y 10–30. Each white probe lies
        /// outside the placement.
        /// </summary>
        [Theory]
        [InlineData(glLayout.None, 5, 5, 15, 5, 5, 15)]
        [InlineData(glLayout.Center, 15, 20, 25, 20, 5, 5)]
        [InlineData(glLayout.Scale, 5, 20, 35, 20, 5, 5)]
        public void LayoutPlacesTheImage(glLayout layout, int rx, int ry, int bx, int by, int wx, int wy)
        {
            var img = Bands(20, 10, Red, Blue);
            var canvas = White(40, 40);
            var g = Graphics.FromImage(canvas);
            gdiRendererApi.DrawImage(g, img, new Rectangle(0, 0, 40, 40), layout);
            At(Red, canvas, rx, ry);
            At(Blue, canvas, bx, by);
            At(Color.White, canvas, wx, wy);
        }

        [Fact]
        public void RotationTurnsTheImageAboutItsCentreAndIsReset()
        {
            var img = Bands(20, 10, Red, Blue);
            var canvas = White(20, 10);
            var g = Graphics.FromImage(canvas);
            // Turning 180° about the centre of the 20×10 destination swaps the halves: blue lands
            // on the left and red on the right.
            gdiRendererApi.DrawImage(g, img, new glImageContent(0, 0, 20, 10) { Rotate = 180 });
            At(Blue, canvas, 4, 5);
            At(Red, canvas, 15, 5);
            // DrawImage leaves the Graphics transform as identity afterwards, so later draws on g
            // are not rotated.
            Assert.True(g.Transform.IsIdentity);
        }

        // ---- glBoard ----

        [Fact]
        public void BoardFillsARectangle()
        {
            var board = new glBoard(100, 50);
            board.Clear(Color.White);
            board.SelectBrush(Color.Red);
            // Clear sets the background and SelectBrush sets the brush FillRectangle uses. The
            // 20×20 square at (10, 10) turns red, and (5, 5) outside it stays white.
            board.FillRectangle(10, 10, 20, 20);
            At(Color.Red, board.BaseBitmap, 15, 15);
            At(Color.White, board.BaseBitmap, 5, 5);
        }

        [Theory]
        [InlineData(255)]
        [InlineData(128)]
        public void ClearOfARegionOverwritesAndTrimsAtTheEdge(int alpha)
        {
            // The theory runs with opaque and with half-transparent blue. With alpha 128 the pixel
            // reads back exactly c, not a blend with white, so Clear of a region replaces pixels
            // rather than painting over them.
            var c = Color.FromArgb(alpha, 0, 0, 255);
            var board = new glBoard(10, 10);
            board.Clear(Color.White);
            board.Clear(new Rectangle(2, 2, 3, 3), c);
            // (8, 8, 5, 5) runs past the 10×10 board; only the 2×2 part inside is written, and the
            // call does not throw.
            board.Clear(new Rectangle(8, 8, 5, 5), c);
            At(c, board.BaseBitmap, 4, 4);
            At(c, board.BaseBitmap, 9, 9);
            At(Color.White, board.BaseBitmap, 5, 5);
        }

        [Fact]
        public void LockClipsAndUnlockRestoresTheLastClip()
        {
            var board = new glBoard(40, 10);
            board.Clear(Color.White);
            board.Lock(new Rectangle(0, 0, 10, 10));
            board.Lock(new Rectangle(20, 0, 10, 10));
            // After locking x 0–10 and then x 20–30, Unlock(true) drops the last clip and leaves
            // the first in force. A full-width fill therefore reaches x 5 but not x 25.
            board.Unlock(true);
            board.SelectBrush(Color.Red);
            board.FillRectangle(0, 0, 40, 10);
            At(Color.Red, board.BaseBitmap, 5, 5);
            At(Color.White, board.BaseBitmap, 25, 5);
            // Unlock() without an argument lifts the remaining clip, so the same fill now reaches
            // x 35.
            board.Unlock();
            board.FillRectangle(0, 0, 40, 10);
            At(Color.Red, board.BaseBitmap, 35, 5);
        }

        [Fact]
        public void BoardCopiesPresentsAndSaves()
        {
            // A unique name under the temp directory keeps runs from clashing; the finally block
            // deletes the file.
            string file = Path.Combine(Path.GetTempPath(), "tv_board_" + Guid.NewGuid().ToString("N") + ".png");
            var board = new glBoard(20, 10);
            var canvas = White(30, 10);
            var g = Graphics.FromImage(canvas);
            board.Clear(Color.Blue);
            // Left half blue, right half (x 10–19) red.
            board.Clear(new Rectangle(10, 0, 10, 10), Color.Red);
            At(Color.Red, board.Copy(10, 0, 5, 5), 0, 0);
            // Copy returns null for a negative origin or a zero width instead of throwing.
            Assert.Null(board.Copy(-1, 0, 5, 5));
            Assert.Null(board.Copy(0, 0, 0, 5));
            // Present draws the board onto g with its top-left at (10, 0). Canvas x 0–9 stays
            // white, and canvas (15, 5) shows board pixel (5, 5), which is blue.
            board.Present(g, 10, 0);
            At(Color.White, canvas, 5, 5);
            At(Color.Blue, canvas, 15, 5);
            try
            {
                // Saved as PNG and reopened, pixel (15, 5) lies in the red half.
                board.Save(file, glFileFormat.PNG);
                // The Bitmap is disposed before the finally block deletes the file, since a Bitmap
                // made from a path holds that file open.
                using (var saved = new Bitmap(file))
                    At(Color.Red, saved, 15, 5);
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void BoardDrawsTilesFromItsPool()
        {
            var board = new glBoard(100, 40);
            board.Clear(Color.White);
            // One pool entry: a 96×32 sheet cut into three 32×32 frames, red, green and blue.
            board.Tiles.Add("t", Bands(96, 32, Red, Green, Blue), new Rectangle(0, 0, 32, 32), 3);
            board.DrawGTile(0, 0, 0);
            board.DrawGTile(0, new Rectangle(50, 0, 40, 40), glLayout.Fill);
            // The first argument indexes the pool. Entry 0 is drawn at (0, 0) and again filled
            // into (50, 0, 40, 40), while (40, 20) between the two draws stays white. Index 1 is
            // past the only entry and draws nothing, so (16, 16) is still red.
            board.DrawGTile(1, 0, 0);
            At(Red, board.BaseBitmap, 16, 16);
            At(Red, board.BaseBitmap, 70, 20);
            At(Color.White, board.BaseBitmap, 40, 20);
        }

        [Fact]
        public void ShadowIsOffsetAndTranslucent()
        {
            var board = new glBoard(20, 20);
            var path = new GraphicsPath();
            board.Clear(Color.White);
            path.AddRectangle(new Rectangle(0, 0, 10, 10));
            board.DrawShadow(path);
            // For the 10×10 rectangle path, (11, 11) just outside it reads a red value of 75–79, a
            // dark grey over white. (1, 1) inside stays white, so the shadow is offset from the
            // path and the path itself is not filled.
            Assert.InRange(board.BaseBitmap.GetPixel(11, 11).R, 75, 79);
            At(Color.White, board.BaseBitmap, 1, 1);
        }

        [Fact]
        public void TextIsSplitAndWrappedByWidth()
        {
            var board = new glBoard(200, 100);
            // w and h are the measured size of one "a"; the widths below are multiples of it, so
            // the expectations hold for any font metrics.
            float w = board.MeasureString("a").Width, h = board.MeasureString("a").Height;
            // 2.5 widths fit two letters but not three, so four letters wrap into two lines.
            Assert.Equal(new[] { "aa", "aa" }, board.SplitLines("aaaa", w * 2.5f));
            // \r\n counts as one break and the following \n as another, which gives an empty
            // middle line.
            Assert.Equal(new[] { "a", "", "a" }, board.SplitLines("a\r\n\na", 1000));
            // Empty text still gives one empty line, not an empty array.
            Assert.Equal(new[] { "" }, board.SplitLines("", 10));
            int count = 0;
            board.WriteText("aa\naaaa", new RectangleF(0, 0, 1000, h * 1.5f), 1f, 0, ref count);
            // Only one line fits in 1.5 line heights, so count is 3: the two characters of "aa"
            // plus its newline.
            Assert.Equal(3, count);
            board.WriteText("aa\naaaa", new RectangleF(0, 0, 1000, h * 3), 1f, 0, ref count);
            // With three line heights all 7 characters are written. Count becomes 7, not 3 + 7, so
            // the ref value is set rather than added to.
            Assert.Equal(7, count);
        }

        // An image that starts left of and above the board is cropped there, not shifted in.
        [Theory]
        [InlineData(typeof(Rectangle))]
        [InlineData(typeof(RectangleF))]
        public void BoardCropsAnImageStartingOffTheTopLeft(Type rect)
        {
            // A 10×10 red image whose bottom-right 5×5 quarter (x and y 5–9) is green.
            var img = Bands(10, 10, Red);
            for (int x = 5; x < 10; x++)
                for (int y = 5; y < 10; y++)
                    img.SetPixel(x, y, Green);
            var board = new glBoard(20, 20);
            board.Clear(Color.White);
            // Drawn at (−5, −5) with the full source, only the green quarter should fall on the
            // board, at x and y 0–4.
            object dst = new Rectangle(-5, -5, 10, 10), src = new Rectangle(0, 0, 10, 10);
            if (rect == typeof(RectangleF)) { dst = new RectangleF(-5, -5, 10, 10); src = new RectangleF(0, 0, 10, 10); }
            // baseDrawImage is non-public and overloaded; picking it by the parameter types
            // (Bitmap, rect, rect) tests the Rectangle and RectangleF versions separately.
            typeof(glBoard).GetMethod("baseDrawImage", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                null, new[] { typeof(Bitmap), rect, rect }, null).Invoke(board, new[] { img, dst, src });
            // Board pixel (2, 2) shows image pixel (7, 7), which is green. (6, 2) and (2, 6) stay
            // white, so no part of the image was shifted right or down into view.
            At(Green, board.BaseBitmap, 2, 2);
            At(Color.White, board.BaseBitmap, 6, 2);
            At(Color.White, board.BaseBitmap, 2, 6);
            board.Dispose();
        }

        // ---- pools, glImage and glTile ----

        [Fact]
        public void PoolsFindByKeyAndDisposeOnClear()
        {
            var pens = new glPenCollection();
            pens.Add("r", Color.Red, 2);
            Pen p = pens["r"];
            Assert.Equal(2f, p.Width);
            // A missing key gives a black pen rather than null or an exception. Brushes do the
            // same with a black SolidBrush, while fonts give null.
            Assert.Equal(Color.Black.ToArgb(), pens["missing"].Color.ToArgb());
            Assert.Equal(Color.Black, ((SolidBrush)new glBrushCollection()["missing"]).Color);
            Assert.Null(new glFontCollection()["missing"]);
            pens.Clear();
            Assert.Equal(0, pens.Count);
            // Clear disposes the pens it holds, so reading Width from the pen taken out earlier
            // throws.
            Assert.ThrowsAny<Exception>(() => p.Width);
            // Brushes handed in stay the caller's; only those the collection made are disposed.
            var bmp = White(1, 1);
            var g = Graphics.FromImage(bmp);
            var own = new SolidBrush(Color.Red);
            var brushes = new glBrushCollection();
            brushes.Add("own", own);
            brushes.Add("sys", Brushes.Blue);
            // Three kinds of entry: a brush made by the caller, a system brush, and a colour from
            // which the collection makes its own brush.
            brushes.Add("made", Color.Green);
            Brush made = brushes["made"];
            // Remove and RemoveAt take entries out as well; the caller's brush and the system
            // brush are then added back so that Clear meets them too.
            brushes.Remove("own");
            brushes.RemoveAt(0);
            brushes.Add("own", own);
            brushes.Add("sys", Brushes.Blue);
            brushes.Clear();
            g.FillRectangle(own, 0, 0, 1, 1);
            g.FillRectangle(Brushes.Blue, 0, 0, 1, 1);
            // After Clear, the caller's brush and Brushes.Blue still fill, while the brush the
            // collection made from Color.Green has been disposed and throws.
            Assert.ThrowsAny<Exception>(() => g.FillRectangle(made, 0, 0, 1, 1));
            g.Dispose();
            bmp.Dispose();
        }

        [Fact]
        public void ImageCollectionNamesAndLoadsImages()
        {
            var images = new glImageCollection();
            images.Add(White(2, 2));
            // Adds without a key get generated keys; the second is "key_00000002" at index 1, so
            // numbering starts at 1.
            images.Add(White(2, 2));
            images.Add("x", White(3, 3));
            // A second add under "x" is ignored: the count stays at 4 and images["x"] is still the
            // 3×3 image.
            images.Add("x", White(4, 4));
            var png = new MemoryStream();
            Bands(2, 2, Red).Save(png, ImageFormat.Png);
            // An entry can also be built from encoded bytes, here a 2×2 red PNG.
            images.Add("png", png.ToArray());
            Assert.Equal(4, images.Count);
            Assert.Equal(1, images.IndexOf("key_00000002"));
            Assert.Equal(3, images["x"].Width);
            At(Red, images["png"].Image, 1, 1);
            images.Clear();
            images.Add(White(2, 2));
            // After Clear, the generated numbering starts again at 1.
            Assert.NotNull(images["key_00000001"]);
        }

        [Fact]
        public void GlImageEffectsReplaceEachOtherAndRestore()
        {
            // A 2×1 image: red, then blue.
            var img = new glImage("i", Bands(2, 1, Red, Blue));
            img.EffectToGray();
            At(Color.FromArgb(73, 73, 73), img.Image, 0, 0);
            img.EffectToAlpha(100);
            Assert.Equal(100, ((Bitmap)img.Image).GetPixel(0, 0).A);
            // Each effect replaces the previous one instead of stacking. After EffectToTransparent
            // the image is no longer gray or at alpha 100, which is why the draw below finds pure
            // red.
            img.EffectToTransparent(1, 0);
            Assert.Equal(0, ((Bitmap)img.Image).GetPixel(1, 0).A);
            var canvas = White(4, 1);
            var g = Graphics.FromImage(canvas);
            // Drawn at (2, 0), pixel 0 gives red at canvas (2, 0), and pixel 1, now transparent,
            // leaves (3, 0) white.
            img.DrawTo(g, 2, 0);
            At(Red, canvas, 2, 0);
            At(Color.White, canvas, 3, 0);
            // Restore brings back the original pixels, so (1, 0) is blue again.
            img.Restore();
            At(Blue, img.Image, 1, 0);
        }

        [Theory]
        [InlineData(1, true)]
        [InlineData(3, false)]
        [InlineData(4, false)]
        public void TileDrawsAFrameOfTheSheet(int index, bool drawn)
        {
            var tiles = new glTileCollection();
            // Three 32×32 frames on a 96×32 sheet; frame 1 is green and lies at (32, 0).
            tiles.Add("s", Bands(96, 32, Red, Green, Blue), new Rectangle(0, 0, 32, 32), 3);
            var canvas = White(32, 32);
            var g = Graphics.FromImage(canvas);
            // Indexes 3 and 4 are past the last frame (2) and draw nothing, leaving the canvas
            // white.
            tiles["s"].DrawTile(index, g, new Point(0, 0));
            At((drawn ? Green : Color.White), canvas, 16, 16);
            // Setting an out-of-range Index leaves Rectangle on frame 0, (0, 0, 32, 32).
            tiles["s"].Index = index;
            Assert.Equal(drawn ? new Rectangle(32, 0, 32, 32) : new Rectangle(0, 0, 32, 32), tiles["s"].Rectangle);
        }

        // ---- gdiImage8 and gdiImage9 ----

        [Theory]
        [InlineData(false, 2, true)]
        [InlineData(true, 0, false)]
        public void AnimationStepsThroughTheFrames(bool loop, int last, bool completed)
        {
            var a = new gdiImage8();
            a.LoadImage(Gif3());
            a.Option.IsLoop = loop;
            Assert.Equal(3, a.FrameCount);
            // Three single-pixel frames: red, green, blue. Without looping, three steps go 1, 2
            // and then stay at 2 with PlayCompleted set; with looping they go 1, 2, 0 and
            // PlayCompleted stays false.
            for (int i = 0; i < 3; i++) a.SelectNextFrame();
            Assert.Equal(last, a.FramePosition);
            Assert.Equal(completed, a.PlayCompleted);
            // SelectFirstFrame rewinds to frame 0 and clears PlayCompleted.
            a.SelectFirstFrame();
            Assert.Equal(0, a.FramePosition);
            Assert.False(a.PlayCompleted);
        }

        [Fact]
        public void AnimationDrawsTheSelectedFrameInColourOrGray()
        {
            var a = new gdiImage8();
            a.LoadImage(Gif3());
            var canvas = White(1, 1);
            var g = Graphics.FromImage(canvas);
            a.SelectFrame(1);
            a.DrawImage(g, new Rectangle(0, 0, 1, 1), glLayout.None);
            At(Green, canvas, 0, 0);
            // The extra argument draws frame 2 and also moves FramePosition there.
            a.DrawImage(g, new Rectangle(0, 0, 1, 1), glLayout.None, 2);
            At(Blue, canvas, 0, 0);
            Assert.Equal(2, a.FramePosition);
            a.SelectFirstFrame();
            a.ConvertToGray();
            a.DrawImage(g, new Rectangle(0, 0, 1, 1), glLayout.None);
            // The gray of red is 73, the same value GrayWeighsRedGreenBlue pins.
            At(Color.FromArgb(73, 73, 73), canvas, 0, 0);
            // Gray can be turned off and on again, also after a frame change in colour.
            a.Restore();
            a.DrawImage(g, new Rectangle(0, 0, 1, 1), glLayout.None);
            At(Red, canvas, 0, 0);
            a.ConvertToGray();
            a.DrawImage(g, new Rectangle(0, 0, 1, 1), glLayout.None);
            At(Color.FromArgb(73, 73, 73), canvas, 0, 0);
            a.Restore();
            a.SelectFrame(2);
            // Changing frame while in colour and then turning gray again gives the gray of the new
            // frame: blue becomes 28.
            a.ConvertToGray();
            a.DrawImage(g, new Rectangle(0, 0, 1, 1), glLayout.None);
            At(Color.FromArgb(28, 28, 28), canvas, 0, 0);
        }

        // Frames are stepped on the loaded GIF, also in gray mode and while fading.
        [Fact]
        public void AnimationStepsFramesInGrayAndWhileFading()
        {
            var a = new gdiImage8();
            a.LoadImage(Gif3());
            a.ConvertToGray();
            var canvas = White(1, 1);
            var g = Graphics.FromImage(canvas);
            // Three steps without looping stop at frame 2, and the drawn pixel is blue's gray, 28.
            for (int i = 0; i < 3; i++) a.SelectNextFrame();
            Assert.Equal(2, a.FramePosition);
            a.DrawImage(g, new Rectangle(0, 0, 1, 1), glLayout.None);
            At(Color.FromArgb(28, 28, 28), canvas, 0, 0);
            a.DrawImage(g, new Rectangle(0, 0, 1, 1), glLayout.None, 1);
            // Drawing frame 1 in gray gives green's 150.
            At(Color.FromArgb(150, 150, 150), canvas, 0, 0);
            // With OpacityStep at −50 the frames are stepped while fading, and the position still
            // stops at 2.
            a.Option.OpacityStep = -50;
            a.SelectFirstFrame();
            for (int i = 0; i < 3; i++) a.SelectNextFrame();
            Assert.Equal(2, a.FramePosition);
            // The faded copy is released when the next one replaces it.
            var imageInUseField = typeof(gdiImage8).GetField("m_usingImage", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // m_usingImage holds the image currently in use; it is read by reflection so its
            // disposal can be watched.
            var faded = (Image)imageInUseField.GetValue(a);
            a.SelectFirstFrame();
            a.SelectNextFrame();
            // Two more steps replace that image, and reading Width from the old one throws because
            // it was disposed.
            Assert.ThrowsAny<Exception>(() => faded.Width);
            // A draw after the swap still works, so the replacement image is live.
            a.DrawImage(g, new Rectangle(0, 0, 1, 1), glLayout.None);
        }

        [Fact]
        public void SpriteMovesAndTurnsOnEveryDraw()
        {
            var s = new gdiImage9();
            s.LoadImage(Bands(4, 4, Red));
            var canvas = White(20, 4);
            var g = Graphics.FromImage(canvas);
            s.DrawImage(g, new Rectangle(0, 0, 20, 4));
            // After one draw with the default settings, RotateAngle is 30.
            Assert.Equal(30, s.RotateAngle);
            s.RotateStep = 0;
            // Rotation is switched off, and ResetImage puts the sprite back before the horizontal
            // move of 5 per draw.
            s.ResetImage();
            s.MoveStep = new Size(5, 0);
            s.DrawImage(g, new Rectangle(0, 0, 20, 4));
            canvas.SetPixel(1, 1, Color.White);
            s.DrawImage(g, new Rectangle(0, 0, 20, 4));
            // Each draw paints at the current location and then moves: the first draw is at x 0
            // and the second at x 5. Pixel (1, 1) is whitened between them, so only the second
            // copy shows, at (6, 1).
            At(Red, canvas, 6, 1);
            At(Color.White, canvas, 1, 1);
            for (int i = 0; i < 3; i++) s.DrawImage(g, new Rectangle(0, 0, 20, 4));
            // Draws at 10, 15 and 20 carry x past the 20-wide area. It settles at 21, not 25, and
            // a further draw leaves it there.
            Assert.Equal(new Point(21, 0), s.Location);
            s.DrawImage(g, new Rectangle(0, 0, 20, 4));
            Assert.Equal(new Point(21, 0), s.Location);
            // A negative step stops just past the near edges in the same way.
            s.ResetImage();
            s.MoveStep = new Size(-5, -5);
            for (int i = 0; i < 3; i++) s.DrawImage(g, new Rectangle(0, 0, 20, 4));
            // Starting from (0, 0), a step of (−5, −5) reaches (−5, −5) on the first draw and
            // stays there for the next two.
            Assert.Equal(new Point(-5, -5), s.Location);
        }

        [Theory]
        [InlineData(30, 12, 360)]
        [InlineData(30, 13, 30)]
        [InlineData(-30, 1, 330)]
        public void SpriteAngleWrapsIntoRange(int step, int draws, int angle)
        {
            var s = new gdiImage9 { RotateStep = step };
            s.LoadImage(Bands(2, 2, Red));
            using (var canvas = White(4, 4))
            using (var g = Graphics.FromImage(canvas))
                for (int i = 0; i < draws; i++) s.DrawImage(g, new Rectangle(0, 0, 4, 4));
            // 30 × 12 = 360 is kept as 360, not 0. A 13th step gives 390, which wraps to 30, and a
            // single step of −30 gives −30, which wraps to 330.
            Assert.Equal(angle, s.RotateAngle);
        }

        // ---- GdiStream and glEnumConverter ----

        [Fact]
        public void GdiStreamReadsBackWhatItWrote()
        {
            string dir = Path.Combine(Path.GetTempPath(), "tv_gdi_" + Guid.NewGuid().ToString("N"));
            var s = new GdiStream();
            try
            {
                // The directory does not exist yet, so Open must create it for this to return
                // true. The finally block closes the stream and removes the folder.
                Assert.True(s.Open(Path.Combine(dir, "g.bin")));
                s.Write(Color.Red);
                // A zero ARGB colour reads back as Color.Empty, not as transparent black.
                s.Write(Color.FromArgb(0));
                s.Write(new Pen(Color.Blue, 2.5f) { DashStyle = DashStyle.Dot });
                // Null pens and null images are written as their own entries and read back as
                // null.
                s.Write((Pen)null);
                s.Write(new Rectangle(1, 2, 3, 4));
                s.Write(new glMargins(5, 6, 7, 8));
                s.Write(new Font(FontFamily.GenericSansSerif, 9.5f, FontStyle.Bold, GraphicsUnit.Pixel));
                s.Write(Bands(2, 1, Red, Blue));
                s.Write((Image)null);
                // This int is never read as a number; it sits after the null image, where the last
                // ReadImage throws EndOfStreamException.
                s.Write(1000);
                // Rewinds so every value is read back in the order it was written.
                s.SeekToFirst();
                Assert.Equal(Color.Red.ToArgb(), s.ReadColor().ToArgb());
                Assert.Equal(Color.Empty, s.ReadColor());
                Pen pen = s.ReadPen();
                Assert.Equal(Color.Blue.ToArgb(), pen.Color.ToArgb());
                Assert.Equal(2.5f, pen.Width);
                Assert.Equal(DashStyle.Dot, pen.DashStyle);
                Assert.Null(s.ReadPen());
                Assert.Equal(new Rectangle(1, 2, 3, 4), s.ReadRectangle());
                glMargins m = s.ReadMargins();
                Assert.Equal(new[] { 5, 6, 7, 8 }, new[] { m.Left, m.Top, m.Right, m.Bottom });
                Font f = s.ReadFont();
                Assert.Equal(FontFamily.GenericSansSerif.Name, f.Name);
                // Size, style and unit survive the round trip, including the Pixel unit in place
                // of the default points.
                Assert.Equal(new object[] { 9.5f, FontStyle.Bold, GraphicsUnit.Pixel }, new object[] { f.Size, f.Style, f.Unit });
                At(Blue, s.ReadImage(), 1, 0);
                Assert.Null(s.ReadImage());
                Assert.Throws<EndOfStreamException>(() => s.ReadImage());
            }
            finally
            {
                s.Close();
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void EnumLabelsAreChinese()
        {
            // Each enum value maps to a fixed Chinese label; glAlignment.Middle gets the same
            // label as glLayout.None.
            Assert.Equal("平铺", glEnumConverter.GetImageLayoutString(glLayout.Tile));
            Assert.Equal("默认", glEnumConverter.GetImageLayoutString(glLayout.None));
            Assert.Equal("居中", glEnumConverter.GetTextAlignmentString(glAlignment.CenterMiddle));
            Assert.Equal("右下", glEnumConverter.GetTextAlignmentString(glAlignment.RightBottom));
            Assert.Equal("默认", glEnumConverter.GetTextAlignmentString(glAlignment.Middle));
        }
    }
}
