/*
 * Adds the requested scope strings to the inherited tenant, policies and instance settings.
 */
using System.Collections.Generic;

namespace Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;

public interface ITokenAcquisitionConfiguration : IStringAuthorizableConfiguration
{
    IEnumerable<string> Scopes { get; }
}
