using System;

namespace Syrora.MpConfig.Core;

/// <summary>
/// Extensions for making working with <see cref="Uri"/> easier.
/// </summary>
public static class UriExtensions
{
    /// <summary>
    /// Combine a <see cref="Uri"/> with a relative address.
    /// </summary>
    /// <param name="baseUri">Base address to combine with.</param>
    /// <param name="relativeAddress">The relative path to add.</param>
    public static Uri Combine(this Uri baseUri, string relativeAddress)
    {
        ArgumentNullException.ThrowIfNull(baseUri);
        ArgumentNullException.ThrowIfNull(relativeAddress);
        var b = baseUri.AbsoluteUri.TrimEnd('/');
        var a = relativeAddress.TrimStart('/');
        return new Uri(b + "/" + a);
    }
}
