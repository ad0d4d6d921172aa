/*
 * Resolves two read-only property sets by medium name: one for detection, one general.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.MediumService.Common;

public interface IMediumPropertiesConfigurationProvider
{
    IReadOnlyCollection<MediumProperty> ResolveDetectionMediumProperties(string mediumName);
    IReadOnlyCollection<MediumProperty> ResolveMediumProperties(string mediumName);
}
