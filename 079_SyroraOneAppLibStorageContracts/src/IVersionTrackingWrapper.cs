/*
 * Reports first-launch flags, overall and for the current version, and the first launch date.
 */
using System;

namespace Syrora.OneApp.Lib.Storage.Contracts
{
    public interface IVersionTrackingWrapper
    {
        bool IsFirstEverLaunch { get; }
        bool IsFirstEverLaunchForCurrentVersion { get; }
        DateTime FirstEverLaunchDate { get; }
    }

}
