/*
 * Checks the thumbnail tool end to end. The tests draw source images with GDI+ and give it list
 * lines made of a source path, "<<" and a relative target path. They then read back the JPEG
 * thumbnails it writes with the suffixes _THTIN, _THSML and _THINT. One test runs the built
 * program as a process; the others call ThumbnailGenerator.CreateThumbnail directly after RunBatch
 * sets its static settings, so every batch overwrites the same shared settings.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using IDComponent.Utility;
using ThumbnailsGen;
using Xunit;

namespace Tests
{
    public class ThumbnailsGenTests
    {
        /// <summary>
        /// Clears the whole bitmap to left, then paints right from column width / 2 to the edge;
        /// width - width / 2 covers an odd width, e.g. width 5 paints columns 2 to 4. Returning
        /// path lets a call sit inside a list line.
        /// </summary>
        private static string MakeImage(string path, int width, int height, ImageFormat format, Color left, Color right)
        {
            using (Bitmap bmp = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(left);
                    using (Brush b = new SolidBrush(right))
                        g.FillRectangle(b, width / 2, 0, width - width / 2, height);
                }
                bmp.Save(path, format);
            }
            return path;
        }

        /// <summary>
        /// Fails unless the file decodes as JPEG, whatever its name ends with; the using releases
        /// the lock Image.FromFile keeps on the file until disposal.
        /// </summary>
        private static Size JpegSize(string path)
        {
            using (Image img = Image.FromFile(path))
            {
                Assert.Equal(ImageFormat.Jpeg.Guid, img.RawFormat.Guid);
                return img.Size;
            }
        }

        /// <summary>Sets the tool up as Main does and runs one batch of list lines.</summary>
        private static string RunBatch(bool dedup, params string[] lines)
        {
            // Each batch writes to a new folder. DestDirPath keeps a trailing backslash, and the
            // Util local path sits inside dest, so the trace file can be read under
            // dest\local\IBCOMMON.
            string dest = TestPaths.NewTempDir();
            IDComponent.AppResource.ResourceDictionary.Resources.LoadResources(1);
            ThumbnailGenerator.DestDirPath = dest + @"\";
            ThumbnailGenerator.IsDedupServer = dedup;
            ThumbnailGenerator.ObjUtil = new Util(dest + @"\local\", dest);
            // One thread keeps the lines in order, which the bad-line test relies on when it
            // checks that the lines after the failure are not processed.
            ThumbnailGenerator.ThreadCount = 1;
            ThumbnailGenerator.CreateThumbnail(lines);
            return dest;
        }

        [Fact]
        public void Main_WritesThreeJpegThumbnailsPerListedImage()
        {
            string dir = TestPaths.NewTempDir();
            string big = MakeImage(Path.Combine(dir, "big.jpg"), 2000, 1000, ImageFormat.Jpeg, Color.Red, Color.Blue);
            string small = MakeImage(Path.Combine(dir, "small.png"), 30, 20, ImageFormat.Png, Color.Green, Color.Green);
            string list = Path.Combine(dir, "list.txt");
            // Lines end with CRLF and the list is written as UTF-16 (Encoding.Unicode); the second
            // target adds a subfolder that has to be created.
            File.WriteAllText(list, big + "<</photos/big.jpg\r\n" + small + "<</photos/sub/small.png\r\n", Encoding.Unicode);
            string dest = Path.Combine(dir, "dest");

            // The arguments are the list, the destination, the resource id and the dedup flag; the
            // process must exit with 0 within 60000 ms.
            Assert.Equal(0, TestPaths.RunExe("ThumbnailsGen.exe", Path.Combine(dir, "home"), 60000, list, dest, "1", "false"));

            // The 2000 by 1000 source gives square tiny and small thumbnails and a 1280 by 640
            // large one, while the 30 by 20 PNG keeps its size in all three.
            Assert.Equal(new Size(40, 40), JpegSize(Path.Combine(dest, "photos", "big.jpg_THTIN")));
            Assert.Equal(new Size(135, 135), JpegSize(Path.Combine(dest, "photos", "big.jpg_THSML")));
            Assert.Equal(new Size(1280, 640), JpegSize(Path.Combine(dest, "photos", "big.jpg_THINT")));
            foreach (string suffix in new[] { "_THTIN", "_THSML", "_THINT" })
                Assert.Equal(new Size(30, 20), JpegSize(Path.Combine(dest, "photos", "sub", "small.png" + suffix)));

            // The resource id and the dedup flag may be left out.
            string shortDest = Path.Combine(dir, "short");
            Assert.Equal(0, TestPaths.RunExe("ThumbnailsGen.exe", Path.Combine(dir, "home"), 60000, list, shortDest));
            Assert.Equal(new Size(40, 40), JpegSize(Path.Combine(shortDest, "photos", "big.jpg_THTIN")));

            string missingDest = Path.Combine(dir, "none");
            // A list file that does not exist still gives exit code 0, and no destination folder
            // is created.
            Assert.Equal(0, TestPaths.RunExe("ThumbnailsGen.exe", Path.Combine(dir, "home"), 60000, Path.Combine(dir, "nolist.txt"), missingDest, "1", "false"));
            Assert.False(Directory.Exists(missingDest));
        }

        [Fact]
        public void ListLine_SplitsAtLastMarker_AndBadLineEndsBatchWithTrace()
        {
            string dir = TestPaths.NewTempDir();
            // The source name itself contains "<<", so the line has to be split at the last
            // marker: "...a<<b.png<</x/a.png" gives source ...a<<b.png and target /x/a.png.
            string src = MakeImage(Path.Combine(dir, "a<<b.png"), 50, 50, ImageFormat.Png, Color.Red, Color.Red);

            // The middle line has no marker. It ends the batch, so the third line's thumbnail is
            // never made, and the error goes to the trace file.
            string dest = RunBatch(false, src + "<</x/a.png", "no marker here", src + "<</x/late.png");

            Assert.True(File.Exists(Path.Combine(dest, "x", "a.png_THTIN")));
            Assert.False(File.Exists(Path.Combine(dest, "x", "late.png_THTIN")));
            string trace = File.ReadAllText(Path.Combine(dest, "local", "IBCOMMON", Util.TRACEFILE), Encoding.Unicode);
            Assert.Contains("Error in CreateThumbnail(string[])", trace);
        }

        [Fact]
        public void DedupServer_TrimsLeadingSlashAndKeepsServerLayout()
        {
            string dir = TestPaths.NewTempDir();
            string src = MakeImage(Path.Combine(dir, "a.png"), 50, 50, ImageFormat.Png, Color.Red, Color.Red);

            // One target starts with a slash and the other uses backslashes; both must end up as
            // folders under dest.
            string dest = RunBatch(true, src + "<</user/photos/a.png", src + "<<user\\docs\\b.png");

            Assert.True(File.Exists(Path.Combine(dest, "user", "photos", "a.png_THSML")));
            Assert.True(File.Exists(Path.Combine(dest, "user", "docs", "b.png_THSML")));
        }

        [Fact]
        public void LargeThumbnail_FitsInsideBoxKeepingAspect()
        {
            string dir = TestPaths.NewTempDir();
            string tall = MakeImage(Path.Combine(dir, "tall.png"), 600, 1600, ImageFormat.Png, Color.Red, Color.Blue);
            string mid = MakeImage(Path.Combine(dir, "mid.png"), 1000, 500, ImageFormat.Png, Color.Red, Color.Blue);

            // Both sizes match a box 1280 wide and 960 high with no enlarging: 600 by 1600 scales
            // by 960/1600 = 0.6 to 360 by 960, and 1000 by 500 already fits, so it stays as it is.
            string dest = RunBatch(false, tall + "<</t.png", mid + "<</m.png");

            Assert.Equal(new Size(360, 960), JpegSize(Path.Combine(dest, "t.png_THINT")));
            Assert.Equal(new Size(1000, 500), JpegSize(Path.Combine(dest, "m.png_THINT")));
        }

        [Fact]
        public void SmallThumbnails_ScaleShorterSideAndCropFromTopLeft()
        {
            string dir = TestPaths.NewTempDir();
            string wide = MakeImage(Path.Combine(dir, "wide.png"), 400, 200, ImageFormat.Png, Color.Red, Color.Blue);

            // For 400 by 200, the tiny size scales the shorter side to 40, giving 80 by 40, then
            // keeps the top-left 40 by 40. The small size gives 270 by 135 and keeps 135 by 135.
            // In both cases only the red left half of the source remains.
            string dest = RunBatch(false, wide + "<</w.png");

            foreach (string suffix in new[] { "_THTIN", "_THSML" })
            {
                using (Bitmap bmp = new Bitmap(Path.Combine(dest, "w.png" + suffix)))
                {
                    Assert.Equal(bmp.Width, bmp.Height);
                    // The left half of the source is red; the crop keeps only that half.
                    Color c = bmp.GetPixel(bmp.Width - 3, bmp.Height / 2);
                    Assert.True(c.R > 200 && c.B < 60, suffix + " " + c);
                }
            }
        }

        [Fact]
        public void ExifOrientation_RotatesBeforeScaling()
        {
            string dir = TestPaths.NewTempDir();
            byte[] jpeg;
            using (MemoryStream ms = new MemoryStream())
            {
                using (Bitmap bmp = new Bitmap(1600, 800))
                    bmp.Save(ms, ImageFormat.Jpeg);
                // A blank 1600 by 800 JPEG is saved to memory so that an Exif segment can be
                // spliced in after its first two bytes.
                jpeg = ms.ToArray();
            }
            // APP1 Exif segment with one IFD entry: Orientation (274) = 6, turn 90 degrees clockwise.
            byte[] tiff = { 0x49, 0x49, 0x2A, 0, 8, 0, 0, 0, 1, 0, 0x12, 0x01, 3, 0, 1, 0, 0, 0, 6, 0, 0, 0, 0, 0, 0, 0 };
            // The APP1 length counts its own two length bytes, the six-byte "Exif" header with its
            // two zero bytes, and the TIFF block, but not the FF E1 marker.
            int len = 2 + 6 + tiff.Length;
            string path = Path.Combine(dir, "rot.jpg");
            using (FileStream fs = File.Create(path))
            {
                // The start-of-image marker comes first, then the new APP1 segment, then the rest
                // of the original stream, so the Exif data directly follows the start marker.
                fs.Write(jpeg, 0, 2);
                fs.Write(new byte[] { 0xFF, 0xE1, (byte)(len >> 8), (byte)len, (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0 }, 0, 10);
                fs.Write(tiff, 0, tiff.Length);
                fs.Write(jpeg, 2, jpeg.Length - 2);
            }

            string dest = RunBatch(false, path + "<</rot.jpg");

            // Rotation turns 1600 by 800 into 800 by 1600, which fits the 960-high box at 0.6 as
            // 480 by 960; the unrotated image would have scaled to 1280 by 640.
            Assert.Equal(new Size(480, 960), JpegSize(Path.Combine(dest, "rot.jpg_THINT")));
        }
    }
}
