/*
 * Exposes a version and reader and writer names read-only, while the platform target UID and
 * function name stay settable.
 */
using System;
namespace Syrora.MpHal.HiidTransformationEngine;

public interface ICrossBarInfo
{
    public Version HiidVersion { get; }
    public int PlatformTargetUid
    {
        set;
        get;
    }

    public string ReaderName { get; }

    public string WriterName { get; }

    public string DotNetFunctionName
    {
        set;
        get;
    }
}
