/*
 * Hands out the sound buffer for the current value of a localized Uri, and keeps it from being
 * disposed by eviction while the returned holder is undisposed.
 */
using System;
using System.Runtime.Caching;
using Syrora.SoundStudio.Data.PlayerInterfaces;
using Syrora.SoundStudio.Localization;

namespace Syrora.SoundStudio.Player.Internal
{
    class SoundBufferAccessor : ISoundBufferAccessor
    {
        private readonly ILocalized<Uri> source;
        private readonly Func<Uri, CacheWrapper<ISoundBuffer>> accessorFunc;

        public SoundBufferAccessor(
            ILocalized<Uri> source,
            Func<Uri, CacheWrapper<ISoundBuffer>> accessorFunc)
        {
            this.source = source;
            this.accessorFunc = accessorFunc;
        }

        /// <summary>
        /// The Uri is read on every call, so successive calls may resolve different wrappers. The
        /// holder adds its lock on construction, so callers must dispose it before eviction of that
        /// wrapper can finish.
        /// </summary>
        public IVolatileValueAccessor<ISoundBuffer> EnsureValid()
        {
            var wrapper = accessorFunc(source.Value);
            return new VolatileHolder(wrapper);
        }

        private class VolatileHolder : IVolatileValueAccessor<ISoundBuffer>
        {
            private readonly CacheWrapper<ISoundBuffer> value;

            public VolatileHolder(CacheWrapper<ISoundBuffer> value)
            {
                this.value = value;
                value.AddLock();
            }

            public ISoundBuffer Value => value.Value;

            public void Dispose()
            {
                value.ReleaseLock();
            }
        }
    }
}
