/*
 * Cache settings: size ten and Oldest expiry by default; Default is one shared instance.
 */
namespace Galmeria.Phoenix.BusinessLogic.GenericCache
{
    public sealed class CacheOptions
    {
        public static readonly CacheOptions Default = new CacheOptions();

        public int MaxCacheSize { get; set; } = 10;

        public ExpiryPolicy Expiry { get; set; } = ExpiryPolicy.Oldest;
    }
}
