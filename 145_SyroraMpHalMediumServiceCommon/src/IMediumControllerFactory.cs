/*
 * Creates a controller for a MediumConnection and lists medium names as strings.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.MediumService.Common;

public interface IMediumControllerFactory
{
    IMediumController Create(MediumConnection mediumConnection);
    IEnumerable<string> GetMediums();
}
