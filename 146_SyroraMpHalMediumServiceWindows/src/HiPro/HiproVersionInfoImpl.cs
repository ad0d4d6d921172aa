/*
 * Exposes the DLL and firmware version strings from the HiProVersionInfo resources through
 * IHiProVersionInfo, reading them again on each property get.
 */
using Syrora.MpHal.MediumService.Common.HiPro;

namespace Syrora.MpHal.MediumService.Windows.HiPro
{
    class HiproVersionInfoImpl : IHiProVersionInfo
    {
#region Implementation of IHiProVersionInfo

        public string DllVersion
        {
            get { return HiProVersionInfo.DllVersion; }
        }

        public string FirmwareVersion
        {
            get { return HiProVersionInfo.FirmwareVersion; }
        }

#endregion
    }
}
