/*
 * Represents one slide of the welcome slideshow: a localized title, description and raw image
 * bytes, plus a localized image source built by decoding those bytes into a frozen bitmap.
 */
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Syrora.SoundStudio.Localization;
using ReactiveUI;

namespace Syrora.SoundStudio.UI.Windows.WelcomeScreen
{
    public sealed class SlideVm : ReactiveObject
    {
        public SlideVm(ILocalized<string> title, ILocalized<string> description, ILocalized<byte[]> image)
        {
            Title = title;
            Description = description;
            Image = image;
            // ToDeriveLocalized is given FromEmbeddedResourceBytes, so the image source is
            // produced from the image bytes rather than supplied separately.
            ImageSource = image.ToDeriveLocalized(FromEmbeddedResourceBytes);
        }

        public ILocalized<string> Title { get; }

        public ILocalized<string> Description { get; }

        public ILocalized<byte[]> Image { get; }

        public ILocalized<ImageSource> ImageSource { get; }

        private ImageSource FromEmbeddedResourceBytes(byte[] data)
        {
            var image = new BitmapImage();
            image.BeginInit();
            image.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
            // OnLoad makes the bitmap read the whole stream during EndInit, so the memory stream
            // is not needed once decoding ends.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.UriSource = null;
            image.StreamSource = new MemoryStream(data);
            image.EndInit();
            // Freezing makes the bitmap immutable, which lets it be shared across threads.
            image.Freeze();

            return image;
        }
    }
}
