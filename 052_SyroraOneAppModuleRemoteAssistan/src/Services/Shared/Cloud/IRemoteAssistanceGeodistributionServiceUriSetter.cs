/*
 * Declares a write-only setter for the geodistribution service Uri.
 */
using System;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud;

public interface IRemoteAssistanceGeodistributionServiceUriSetter
{
    public Uri GeodistributionServiceUri { set; }
}
