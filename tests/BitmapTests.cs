/*
 * Checks the DIB-to-Bitmap conversion. Each test builds a packed DIB in a byte array, pins it,
 * converts it, and compares the bitmap's size and pixels. The cases cover bottom-up and top-down
 * row order, cropping to a source rectangle, formats that give no bitmap, and drawing a DIB into
 * an existing bitmap with clipping.
 */
using System.Drawing;
using DraleTix;
using Xunit;

namespace DraleTix.Tests
{
    public unsafe class BitmapTests
    {
        /// <summary>A packed DIB: the header, then the bits.</summary>
        static byte[] Dib(int width, int height, int bitCount, params byte[] bits)
        {
            // Header fields not set below stay zero, so biCompression is 0 and the DIB counts as
            // uncompressed.
            byte[] dib = new byte[sizeof(BITMAPINFOHEADER) + bits.Length];
            fixed (byte* p = dib)
            {
                BITMAPINFOHEADER* header = (BITMAPINFOHEADER*)p;
                header->biSize = (uint)sizeof(BITMAPINFOHEADER);
                header->biWidth = width;
                header->biHeight = height;
                header->biPlanes = 1;
                header->biBitCount = (ushort)bitCount;
            }
            bits.CopyTo(dib, sizeof(BITMAPINFOHEADER));
            return dib;
        }

        // 2 x 2, 24 bits, bottom-up, rows padded to 8 bytes: bottom row blue, green; top row red, white.
        static readonly byte[] BottomUp24 = Dib(2, 2, 24, 255, 0, 0, 0, 255, 0, 0, 0, 0, 0, 255, 255, 255, 255, 0, 0);

        /// <summary>
        /// Colors are compared as ARGB values, because a named Color such as Color.Red does not
        /// equal the unnamed Color that GetPixel returns.
        /// </summary>
        static void AssertPixel(Color expected, Bitmap bitmap, int x, int y)
        {
            Assert.Equal(expected.ToArgb(), bitmap.GetPixel(x, y).ToArgb());
        }

        [Fact]
        public void BottomUpDibGivesItsPicture()
        {
            fixed (byte* p = BottomUp24)
            using (Bitmap bitmap = Utilities.GetBitmapFrom((BITMAPINFOHEADER*)p))
            {
                Assert.Equal(new Size(2, 2), bitmap.Size);
                // With a positive biHeight, output row 0 reads stored row height - 1 - 0 = 1, the
                // second stored row, so the top of the picture is red then white.
                AssertPixel(Color.Red, bitmap, 0, 0);
                AssertPixel(Color.White, bitmap, 1, 0);
                AssertPixel(Color.Blue, bitmap, 0, 1);
                // Lime is pure green, 0, 255, 0; Color.Green is a darker shade.
                AssertPixel(Color.Lime, bitmap, 1, 1);
            }
        }

        [Fact]
        public void TopDownDibGivesThePartThatSrcRectBounds()
        {
            // 3 x 2, 32 bits, top-down: top row red, green, blue; bottom row white, black, red.
            byte[] dib = Dib(3, -2, 32, 0, 0, 255, 0, 0, 255, 0, 0, 255, 0, 0, 0,
                255, 255, 255, 0, 0, 0, 0, 0, 0, 0, 255, 0);
            dsRect srcR = new dsRect();
            // The four values are top, left, bottom and right, giving Rectangle(1, 0, 2, 2).
            // Intersected with the 3 x 2 picture, this keeps columns 1 and 2 of both rows, and a
            // top-down DIB reads its rows in stored order.
            dsRect.Copy(srcR, 0, 1, 2, 3);
            fixed (byte* p = dib)
            using (Bitmap bitmap = Utilities.GetBitmapFrom((BITMAPINFOHEADER*)p, srcR))
            {
                Assert.Equal(new Size(2, 2), bitmap.Size);
                AssertPixel(Color.Lime, bitmap, 0, 0);
                AssertPixel(Color.Blue, bitmap, 1, 0);
                AssertPixel(Color.Black, bitmap, 0, 1);
                AssertPixel(Color.Red, bitmap, 1, 1);
            }
        }

        [Fact]
        public void OtherFormatsGiveNoBitmap()
        {
            byte[] dib16 = Dib(2, 2, 16, new byte[8]);
            byte[] compressed = (byte[])BottomUp24.Clone();
            // Offset 16 is biCompression, after biSize, biWidth, biHeight, biPlanes and biBitCount
            // (4 + 4 + 4 + 2 + 2 bytes). Any nonzero value there gives null, and so does 16 bits,
            // since only 3 or 4 bytes per pixel are accepted.
            compressed[16] = 1; // biCompression
            fixed (byte* p16 = dib16)
            fixed (byte* pc = compressed)
            {
                Assert.Null(Utilities.GetBitmapFrom((BITMAPINFOHEADER*)p16));
                Assert.Null(Utilities.GetBitmapFrom((BITMAPINFOHEADER*)pc));
            }
        }

        [Fact]
        public void DibIsDrawnIntoBitmapClipped()
        {
            using (Bitmap bitmap = new Bitmap(3, 3))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    g.Clear(Color.Yellow);
                // Drawn at (2, 2) into a 3 x 3 bitmap, only the DIB's top-left pixel, red, lands
                // inside; the rest is clipped and the neighbouring pixels stay yellow.
                fixed (byte* p = BottomUp24)
                    Utilities.SetBitmapFrom(bitmap, (BITMAPINFOHEADER*)p, 2, 2);
                AssertPixel(Color.Red, bitmap, 2, 2);
                AssertPixel(Color.Yellow, bitmap, 1, 1);
                AssertPixel(Color.Yellow, bitmap, 2, 1);
            }
        }
    }
}
