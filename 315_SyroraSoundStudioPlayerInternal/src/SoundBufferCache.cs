/*
 * Decodes sound resources on first request and shares the result among all accessors of the same
 * URI. GetSoundBufferFor only wraps the URI; each accessor later calls GetBuffer, which looks up
 * or loads under a lock on the cache. An entry left unread for KeepUnused is removed, and its
 * removal callback is the wrapper's OnValueEvicted. After that, the next lookup decodes the file
 * again.
 */
namespace Syrora.SoundStudio.Player.Internal
{
    using System;
    using System.Runtime.Caching;
    using CSCore;
    using CSCore.Codecs.WAV;
    using Syrora.SoundStudio.Data;
    using Syrora.SoundStudio.Data.PlayerInterfaces;
    using Syrora.SoundStudio.Localization;
    using Syrora.SoundStudio.Registration;

    /// <summary>
    /// Keeps the decoded sounds (mono, 44.1 kHz, float) in memory by their resource URI. A buffer in use is locked
    /// by its accessor, so eviction waits until playback lets go of it.
    /// </summary>
    [Component(Lifecycle.Singleton, Ownership.Internal, typeof(ISoundBufferCache))]
    internal sealed class SoundBufferCache : ISoundBufferCache, IDisposable
    {
        private const int SampleRate = 44100;
        private static readonly TimeSpan KeepUnused = TimeSpan.FromMinutes(10);
        private readonly MemoryCache cache = new MemoryCache("SoundStudio.SoundBuffers");
        private readonly Func<IUnifiedDataRepository> repository;

        public SoundBufferCache(Func<IUnifiedDataRepository> repository)
        {
            this.repository = repository;
        }

        public ISoundBufferAccessor GetSoundBufferFor(ILocalized<Uri> audioUri)
        {
            return new SoundBufferAccessor(audioUri, GetBuffer);
        }

        /// <summary>
        /// Uses the URI's string form, the same key GetBuffer uses; a null holder or a null value
        /// is ignored.
        /// </summary>
        public void RemoveSoundBuffer(ILocalized<Uri> audioUri)
        {
            var uri = audioUri?.Value;
            if (uri != null)
            {
                cache.Remove(uri.ToString());
            }
        }

        public void Dispose()
        {
            cache.Dispose();
        }

        private CacheWrapper<ISoundBuffer> GetBuffer(Uri uri)
        {
            var key = uri.ToString();
            lock (cache)
            {
                var wrapper = cache.Get(key) as CacheWrapper<ISoundBuffer>;
                // An entry that is still present but already marked evicted is decoded afresh and
                // replaced.
                if (wrapper != null && !wrapper.IsEvicted)
                {
                    return wrapper;
                }

                var stream = repository().LoadStreamForUri(uri);
                // Downmixes to mono, resamples to 44100 Hz and converts to 32-bit samples, so
                // every buffer has one format whatever the WAV file held.
                var source = new WaveFileReader(stream).ToSampleSource().ToMono().ChangeSampleRate(SampleRate).ToWaveSource(32);
                wrapper = new CacheWrapper<ISoundBuffer>(new SourceSoundBuffer(source));
                // Sliding expiration: every read of the entry restarts its 10-minute timer.
                cache.Set(key, wrapper, new CacheItemPolicy { SlidingExpiration = KeepUnused, RemovedCallback = wrapper.OnValueEvicted });
                return wrapper;
            }
        }
    }
}
