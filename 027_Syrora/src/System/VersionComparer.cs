/*
 * True when the version is null or lower than lowerThan.
 */
using System;

namespace System;

public static class VersionComparer
{
    public static bool IsNullOrLowerThan(this Version version, Version lowerThan)
    {
        return version == null || version < lowerThan;
    }
}
