/*
 * Shrinks and re-encodes logo image bytes as JPEG and turns stored bytes back into a WPF image
 * source. NormalizeImage wraps TryNormalizeImage and retries it once after a forced collection if
 * memory runs out. TryNormalizeImage decodes the bytes twice: first with System.Drawing, only to
 * read the height, then with WPF at a reduced decode height. A null result means the bytes were
 * not a readable image, the format was unsupported, or memory ran out twice.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Galmeria.Phoenix.GenieViews.PrintTemplateEditor
{
    public static class ImageHelper
    {
        /// <summary>
        /// Returns null rather than throwing when both attempts fail.
        /// </summary>
        public static byte[] NormalizeImage(byte[] imageBytes, int maxHeight)
        {
            try
            {
                return TryNormalizeImage(imageBytes, maxHeight);
            }
            catch (OutOfMemoryException)
            {
                // Compacts the large object heap on the next blocking collection only, so large
                // byte buffers can be reallocated on the retry.
                GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
                GC.Collect();
                try
                {
                    return TryNormalizeImage(imageBytes, maxHeight);
                }
                catch (OutOfMemoryException)
                {
                    return null;
                }
            }
        }

        private static byte[] TryNormalizeImage(byte[] imageBytes, int maxHeight)
        {
            int imageHeight;
            using (var memoryStream = new MemoryStream(imageBytes))
            {
                try
                {
                    // This pass only reads the pixel height; an ArgumentException here means the
                    // bytes are not a recognised image.
                    using (var image = Image.FromStream(memoryStream))
                    {
                        imageHeight = image.Height;
                    }
                }
                catch (ArgumentException)
                {
                    return null;
                }
            }
            // Computed as long so the product cannot overflow int. Example: maxHeight 60 gives 60
            // * 2 * 600 / 96 = 750.
            var maxHeightScaled = maxHeight * 2L * 600 / 96;
            var normalizedHeight = imageHeight;
            // Halves until the height is at most the cap, so a larger image ends in (cap/2, cap].
            // With cap 750, height 3000 goes to 1500 and then 750; height 600 stays 600.
            while (normalizedHeight > maxHeightScaled)
            {
                normalizedHeight /= 2;
            }
            var bitmap = new BitmapImage();
            using (var memoryStream = new MemoryStream(imageBytes))
            {
                bitmap.BeginInit();
                // Setting only the height makes WPF keep the aspect ratio when it scales the
                // width.
                bitmap.DecodePixelHeight = normalizedHeight;
                bitmap.StreamSource = memoryStream;
                bitmap.CreateOptions = BitmapCreateOptions.None;
                // OnLoad reads the whole stream during EndInit, so the bitmap stays usable after
                // the stream is disposed.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                try
                {
                    bitmap.EndInit();
                }
                catch (NotSupportedException)
                {
                    return null;
                }
                var encoder = new JpegBitmapEncoder();
                var outputFrame = BitmapFrame.Create(bitmap);
                encoder.Frames.Add(outputFrame);
                using (var outputStream = new MemoryStream())
                {
                    encoder.Save(outputStream);
                    return outputStream.ToArray();
                }
            }
        }

        /// <summary>
        /// Null input gives null. OnLoad loads the pixels before the using block disposes the
        /// stream.
        /// </summary>
        public static ImageSource GetImageSource(byte[] imageData)
        {
            if (imageData == null)
            {
                return null;
            }
            using (var memoryStream = new MemoryStream(imageData))
            {
                return BitmapFrame.Create(memoryStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
        }
    }
}
