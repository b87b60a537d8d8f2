/*
 * Reads a UTF-16 text file in which each line pairs a source image with a destination path, and
 * writes three JPEG thumbnails per image in parallel. ThumbnailCreation splits the non-empty lines
 * into batches of SPLITCOUNT and queues one thread-pool work item per batch. It then blocks on
 * signal until ThreadCount, which each batch decrements when it ends, reaches zero. Each batch
 * resolves its destination paths and calls the private CreateThumbnail for the tin, small and
 * intermediate sizes; that method corrects EXIF orientation, resizes and saves the image. The
 * static properties must be set beforehand, and errors are logged through ObjUtil rather than
 * thrown.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using IDComponent.Utility;
using System.Text;
using System.Threading;
using System.Drawing.Imaging;

namespace ThumbnailsGen
{
    static class ThumbnailGenerator
    {
        #region Initialisation

        #region "Variables"
        /// <summary>
        /// Number of list lines handled by one work item; the last batch takes whatever remains.
        /// </summary>
        public const int SPLITCOUNT = 25;

        public static string SourcePath { get; set; }
        public static string DestDirPath { get; set; }
        public static string LocalPath { get; set; }
        public static string ApplicationPath { get; set; }
        public static bool IsDedupServer { get; set; }
        public static Util ObjUtil { get; set; }
        /// <summary>
        /// Count of batches still running. It is set before any work item is queued and decremented
        /// atomically in each batch's finally block.
        /// </summary>
        public static int ThreadCount = 0;
        /// <summary>
        /// Starts signaled, so WaitOne returns at once when the list is empty; it is reset only
        /// when there is at least one batch.
        /// </summary>
        public static ManualResetEvent signal = new ManualResetEvent(true);

        #endregion

        #endregion

        public static void ThumbnailCreation()
        {
            try
            {
                Util.CreateDirStructure(DestDirPath);

                #region Create thumb image for each image in the file

                //Read image file and split the lines into file arrays.
                string lines = string.Empty; 

                // The whole list is read into one string, then split on both CR and LF. A CRLF
                // line end therefore yields an empty entry, which the next line drops.
                Util.FileReadLineAll(Path.GetDirectoryName(SourcePath) + "\\", Path.GetFileName(SourcePath), false, Encoding.Unicode, 0, ref lines);

                string[] tmpLst = lines.Split(new[] { '\n', '\r' });
                string[] imageFileLst = tmpLst.Where<string>(s => !string.IsNullOrEmpty(s)).ToArray();

                string[][] imageFileSubLst = SplitFileArray(imageFileLst);
                // ThreadCount must be assigned and signal reset before the first item is queued.
                // Otherwise a fast batch could bring the count to zero and set the signal while
                // other batches are still pending.
                ThreadCount = imageFileSubLst.Length;
                if (ThreadCount > 0) signal.Reset();
                
                //invoke create thumbnail for each split file for further processing.
                foreach (string[] tmpImageFileSubLst in imageFileSubLst)
                {
                    ThreadPool.QueueUserWorkItem(delegate { CreateThumbnail(tmpImageFileSubLst); });
                }

                //Waits until All the threads completes their tasks.
                signal.WaitOne();

                #endregion

            }
            catch (Exception e)
            {
                ObjUtil.Write_Trace("Error in ThumbnailCreation. Reason: " + e.Message);
            }
        }

        /// <summary>
        /// Splits the list into consecutive chunks of SPLITCOUNT entries, keeping their order. For
        /// 60 entries, 60 % 25 is 10, so arraySize is 2 + 1 = 3 and the last chunk copies 10
        /// entries starting at index 50. For 50 entries there are exactly two full chunks, and for
        /// 0 entries the result is empty.
        /// </summary>
        public static string[][] SplitFileArray(this string[] imageFileList)
        {
            string[][] result = new string[][] { };
            try
            {
                //checks whether the file can be divided evenly with the split count defined.
                bool evenDivision = imageFileList.Length % SPLITCOUNT == 0;

                //if not evenly divisible we set array size of x/SPLITCOUNT + 1
                int arraySize = imageFileList.Length / SPLITCOUNT;
                if (!evenDivision)
                    arraySize++;

                //initialize the result array.
                result = new string[arraySize][];

                for (int i = 0; i < arraySize; i++)
                {
                    int length = SPLITCOUNT;
                    if (!evenDivision && (i == arraySize - 1))
                        length = imageFileList.Length % SPLITCOUNT;

                    result[i] = new string[length];
                    Array.Copy(imageFileList, i * SPLITCOUNT, result[i], 0, length);
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_Trace("Error in ThumbnailCreation. Reason: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Processes one batch. Each entry is split at its last "&lt;&lt;", so a source path that
        /// itself contains "&lt;&lt;" stays intact. A line without "&lt;&lt;" makes Substring
        /// throw, which ends the rest of the batch at the catch.
        /// </summary>
        public static void CreateThumbnail(string[] imageFileSubLst)
        {

            #region Resizing and compressing

            string srcFilePath, dstFilePath;
            int splitPos;
            try
            {
                /*
                * Resizing 
                * -------------------------
                * [1] Creation of thumb with 40x40 dimension
                * calling CreateThumbnail method to create 40x40 thumbnail
                *  
                * [2] Creation of thumb with 135x135 dimension
                * calling CreateThumbnail method to create 135x135 thumbnail
                *  
                * [3] Creation of thumb with 1280x960 dimension
                * calling CreateThumbnail method to create 1280x960 thumbnail
                *  
                */

                foreach (string tmpImageFile in imageFileSubLst)
                {
                    // Get src dest file path
                    splitPos = tmpImageFile.LastIndexOf("<<");
                    srcFilePath = tmpImageFile.Substring(0, splitPos).Trim();
                    dstFilePath = tmpImageFile.Substring(splitPos + 2).Trim();

                    // With IsDedupServer false, the destination is converted by
                    // Util.ConvertToWinPath and appended to DestDirPath. With it true, slashes
                    // become backslashes and leading backslashes are stripped, so "/a/b.jpg"
                    // becomes "a\b.jpg" and joins the root, which already ends in a backslash,
                    // without a doubled separator.
                    if (!IsDedupServer) // if image is in dedup dest dir path
                        dstFilePath = DestDirPath + Util.ConvertToWinPath(dstFilePath);
                    else //else image is in product src dir path
                    {
                        dstFilePath = dstFilePath.Replace("/", "\\");
                        dstFilePath = dstFilePath.Replace("//", @"\");
                        if(dstFilePath.StartsWith(@"\"))
                            dstFilePath = dstFilePath.TrimStart(new char[] { '\\' });
                        dstFilePath = DestDirPath + dstFilePath;
                    }

                    // All three sizes use the same source and destination; the dimension suffix
                    // added when saving keeps their file names apart.
                    CreateThumbnail(srcFilePath, dstFilePath, 40, 40, ThumbnailDimension._THTIN);                    
                    CreateThumbnail(srcFilePath, dstFilePath, 135, 135, ThumbnailDimension._THSML);                    
                    CreateThumbnail(srcFilePath, dstFilePath, 1280, 960, ThumbnailDimension._THINT);        
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_Trace("Error in CreateThumbnail(string[]). Reason: " + ex.Message);
            }

            #endregion
            finally
            {
                // Runs even after an exception, so a failed batch still counts down. Only the
                // batch that brings the count to zero releases ThumbnailCreation.
                if (Interlocked.Decrement(ref ThreadCount) == 0)
                {
                    signal.Set();
                }
            }
        }

        /// <summary>
        /// Writes one thumbnail. An image smaller than the target in both dimensions is copied at
        /// its own size; otherwise the dimension decides the layout. Errors are logged, and only
        /// this thumbnail is skipped.
        /// </summary>
        private static void CreateThumbnail(string srcImagePath,
                                            string dstThumbnailPath,
                                            int thumbWidth,
                                            int thumbHeight,
                                            ThumbnailDimension thumbDim)
        {
            Bitmap bmp = null;
            try
            {
                Image img = Image.FromFile(srcImagePath);

                // Rotate the image (for Jpeg, Tiff, Bmp)
                img = RotateImage(img);

                ImageFormat imgFormat = img.RawFormat;

                if (img.Width < thumbWidth && img.Height < thumbHeight)
                {
                    bmp = new Bitmap(img);
                }
                else
                {                    
                    // The intermediate size fits the image inside thumbWidth by thumbHeight and
                    // keeps its aspect ratio. For example, 2000x1000 gives v = 0.64 and 1280x640,
                    // while 1000x2000 gives v = 0.48 and 480x960. A square image takes the second
                    // branch, and the int casts drop fractional pixels.
                    if (thumbDim == ThumbnailDimension._THINT)
                    {
                        int width = 0, height = 0;
                        decimal v;
                        if (img.Width > img.Height)
                        {
                            v = (decimal)thumbWidth / img.Width;
                            width = thumbWidth;   

                            decimal decHt = img.Height * v;
                            height = (int) decHt;
                        }
                        else
                        {
                            v = (decimal)thumbHeight / img.Height;
                            height = thumbHeight;                                                      

                            decimal decHt = img.Width * v;
                            width = (int) decHt;
                        }

                        bmp = new Bitmap(width, height);
                        using (Graphics g = Graphics.FromImage(bmp))
                        {
                            g.CompositingQuality = CompositingQuality.HighQuality;
                            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;                                                        
                            
                            g.DrawImage(img, 0, 0, bmp.Width, bmp.Height);
                        }
                    }
                    else
                    {
                        Bitmap btmap = null;
                        int width = 0, height = 0;
                        double v = 0;

                        // For the tin and small sizes, the shorter side is scaled to the target
                        // and the longer side overflows. At the small size, 400x200 has v = 2 and
                        // becomes 270x135, while 200x400 has v = 0.5 and becomes 135x270.
                        v = (double)img.Width / img.Height;

                        if (img.Width > img.Height)
                        {
                            width = (int)Math.Round(thumbWidth * v, 0);
                            height = thumbHeight;
                        }
                        else
                        {
                            width = thumbWidth;
                            height = (int)Math.Round(thumbHeight / v, 0);
                        }

                        btmap = new Bitmap(img, new Size(width, height));
                        bmp = new Bitmap(thumbWidth, thumbHeight);
                        using (Graphics g = Graphics.FromImage(bmp))
                        {
                            // Only the top-left thumbWidth by thumbHeight region of the scaled
                            // bitmap is copied, so the overflow on the right or bottom is cut off.
                            g.DrawImage(btmap, new Rectangle(0, 0, thumbWidth, thumbHeight), new Rectangle(0, 0, thumbWidth, thumbHeight), GraphicsUnit.Pixel);
                        }
                        btmap.Dispose();
                    }
                }

                string fileNameThumb = Path.GetFileName(dstThumbnailPath);
                // The enum member name is appended to the full file name, so "a.jpg" with _THSML
                // is saved as "a.jpg_THSML" in the destination's directory.
                fileNameThumb += Enum.GetName(typeof(ThumbnailDimension), thumbDim);
                                
                // The destination directory is created before saving, because Bitmap.Save does not
                // create folders.
                Util.CreateDirStructure(Path.GetDirectoryName(dstThumbnailPath) + @"\");

                ImageCodecInfo ici = GetEncoderInfo(ImageFormat.Jpeg);
                if (ici != null)
                {
                    EncoderParameters ep = new EncoderParameters(1);
                    // JPEG quality 80 is applied through this encoder parameter; the fallback path
                    // below saves without it.
                    ep.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)80);
                    bmp.Save(Path.Combine(Path.GetDirectoryName(dstThumbnailPath), fileNameThumb), ici, ep);
                }
                else
                {
                    ObjUtil.Write_Trace("CreateThumbnail(): Image format not found. File not compressed.");
                    bmp.Save(Path.Combine(Path.GetDirectoryName(dstThumbnailPath), fileNameThumb));
                }

                bmp.Dispose();
                img.Dispose();
            }
            catch (Exception e)
            {
                ObjUtil.Write_Trace("Error in CreateThumbnail. Reason: " + e.Message);
            }
        }

        /// <summary>
        /// Scans the codecs returned by ImageCodecInfo.GetImageDecoders and returns the first whose
        /// FormatID matches the format's Guid. It returns null when none matches or when listing
        /// fails.
        /// </summary>
        private static ImageCodecInfo GetEncoderInfo(ImageFormat format)
        {
            try
            {
                ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();
                foreach (ImageCodecInfo codec in codecs)
                {
                    if (codec.FormatID == format.Guid)
                    {
                        return codec;
                    }
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_Trace("Error in GetEncoderInfo(ImageFormat). Reason: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Applies the EXIF Orientation tag (property id 274) to the pixels so the thumbnail
        /// appears upright. Values 2 to 8 map to the flips and rotations below, while 1 or any
        /// other value leaves the pixels as they are. An image without the tag is returned
        /// unchanged.
        /// </summary>
        private static Image RotateImage(Image img)
        {
            try
            {
                if (Array.IndexOf(img.PropertyIdList, 274) > -1)
                {
                    int orientation = img.GetPropertyItem(274).Value[0];
                    switch (orientation)
                    {
                        case 1:
                            // No rotation required.
                            break;
                        case 2:
                            img.RotateFlip(RotateFlipType.RotateNoneFlipX);
                            break;
                        case 3:
                            img.RotateFlip(RotateFlipType.Rotate180FlipNone);
                            break;
                        case 4:
                            img.RotateFlip(RotateFlipType.Rotate180FlipX);
                            break;
                        case 5:
                            img.RotateFlip(RotateFlipType.Rotate90FlipX);
                            break;
                        case 6:
                            img.RotateFlip(RotateFlipType.Rotate90FlipNone);
                            break;
                        case 7:
                            img.RotateFlip(RotateFlipType.Rotate270FlipX);
                            break;
                        case 8:
                            img.RotateFlip(RotateFlipType.Rotate270FlipNone);
                            break;
                    }
                    // This EXIF data is now invalid and should be removed.
                    img.RemovePropertyItem(274);
                }
            }
            catch (Exception ex)
            {
                ObjUtil.Write_Trace("Error in RotateImage. Reason: " + ex.Message);
            }
            return img;
        }

        /// <summary>
        /// Member names are appended to thumbnail file names, so renaming a member changes the
        /// output file names.
        /// </summary>
        public enum ThumbnailDimension : short
        {
            _THTIN, // Width x Height, Ex: 40x40.
            _THSML, // 135x135.
            _THINT  // Width x Height, Ex: 1280x960.
        }
    }
}
