/*
 * Tries to get the third-party licenses and reports success through its boolean return value.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.CommonUI.Support.CrossCutting
{
    public interface IThirdPartyLicenseProvider
    {
        bool TryGetLicenses(out IEnumerable<ThirdPartyLicense> licenses);
    }
}
