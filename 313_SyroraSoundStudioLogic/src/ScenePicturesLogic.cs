/*
 * Turns picture URIs into frozen WPF images and lists pictures for scenes. Images are loaded from
 * repository streams and fall back to an embedded no-image resource. They are held in a named
 * MemoryCache, keyed by URI string, with a 10-minute sliding expiration. A null URI yields a
 * placeholder image that is built once and then reused. Picture lists come from the repository and
 * are ordered by the sorter only when a scene is given.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.Caching;
using System.Windows.Media;
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Registration;
using SelCacheItemPolicy = System.Runtime.Caching.CacheItemPolicy;
using Image = System.Windows.Media.Imaging.BitmapImage;

namespace Syrora.SoundStudio.Logic
{
    /// <summary>
    /// Scene pictures business logic.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "This is singleton class and it will be cleaned up on app shutdown.")]
    [Component(Lifecycle.Singleton)]
    internal class ScenePicturesLogic : IScenePicturesLogic
    {
        private readonly IUnifiedDataRepository unifiedDataRepository;
        private readonly ScenePicturesSorter scenePicturesSorter;
        /// <summary>
        /// Also used as the lock object, which serialises cache lookups, image creation and the
        /// placeholder assignment.
        /// </summary>
        private readonly MemoryCache cache;
        /// <summary>
        /// Set the first time LoadImageSource gets a null URI and returned for every later null
        /// URI.
        /// </summary>
        private Image placeholderImage;

        public ScenePicturesLogic(
            IUnifiedDataRepository unifiedDataRepository,
            ScenePicturesSorter scenePicturesSorter)
        {
            this.unifiedDataRepository = unifiedDataRepository;
            this.scenePicturesSorter = scenePicturesSorter;
            // physicalMemoryLimitPercentage limits the cache to 30 percent of physical memory
            // before entries are trimmed.
            cache = new MemoryCache("PictureCache", new NameValueCollection {{"physicalMemoryLimitPercentage", "30"}});
        }

        /// <summary>
        /// Get image from picture uri.
        /// </summary>
        /// <param name="pictureUri">picture identifier.</param>
        /// <returns>Image.</returns>
        public ILocalized<ImageSource> GetImageSourceFromPictureUri(ILocalized<Uri> pictureUri)
        {
            // A null localized URI falls back to the placeholder image wrapped as a constant
            // localized value.
            return pictureUri?.ToDeriveLocalized(LoadImageSource) ?? LoadImageSource(null).ToConstantLocalized();
        }

        /// <summary>
        /// Get all observable pictures.
        /// </summary>
        /// <param name="scene">The scene.</param>
        /// <returns>List of observable pictures.</returns>
        public IEnumerable<ObservablePicture> GetAllPictures(ObservableScene scene = null)
        {
            // Without a scene, pictures are returned in repository order, unsorted.
            var allPictures = unifiedDataRepository.Pictures.GetAll();
            if (scene == null)
            {
                return allPictures;
            }

            return scenePicturesSorter.SortPicturesForScene(scene, allPictures);
        }

        private static Stream GetMissingImageStream()
        {
            // Any failure to open the embedded resource yields null instead of an exception.
            try
            {
                var resourceStream = System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/SoundStudio.UI;component/Resources/Images/NoImage.jpg"));
                return resourceStream?.Stream;
            }
            catch
            {
                return null;
            }
        }

        private Image LoadImageSource(Uri uri)
        {
            // Returns the placeholder without taking the lock once it has been built.
            if (uri == null && placeholderImage != null)
            {
                return placeholderImage;
            }
            lock (cache)
            {
                if (uri != null)
                {
                    var stringUri = uri.ToString();
                    // Entries are keyed by the URI's string form, matching the key used by Add
                    // below.
                    var res = (Image) cache.Get(stringUri);
                    if (res != null)
                    {
                        return res;
                    }
                }

                var bi = new Image();
                bi.BeginInit();
                if (uri != null)
                {
                    // If the repository has no stream for the URI, the no-image resource is used
                    // instead.
                    bi.StreamSource = unifiedDataRepository.LoadStreamForUri(uri) ?? GetMissingImageStream();
                }
                else
                {
                    bi.StreamSource = GetMissingImageStream();
                    // The placeholder is stored even when no resource stream was found.
                    placeholderImage = bi;
                }
                // EndInit only runs when there is a stream to decode.
                if (bi.StreamSource != null)
                {
                    bi.EndInit();
                }
                // Freezing makes the image read-only, so it can be shared across threads.
                bi.Freeze();
                if (uri != null)
                {
                    // Only real URIs are cached; each cache read resets the 10-minute sliding
                    // expiration.
                    cache.Add(uri.ToString(), bi, new SelCacheItemPolicy { SlidingExpiration = TimeSpan.FromMinutes(10) });
                }
                return bi;
            }
        }
    }
}
