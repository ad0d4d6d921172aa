/*
 * Supplies brand-specific settings to the base configuration model by overriding its properties.
 * These settings are fixed name strings, a list of blocking application identifiers, the view used
 * for uninstall, and a test of which installed versions may be uninstalled. The constructor passes
 * customer and logger straight to the base.
 */
using System.Collections.Generic;
using WixToolset.BootstrapperApplicationApi;
using Phoenix.Bootstrapper;

namespace Phoenix.BrandBootstrapper
{
    //The configuration model contains all information regarding the content of the installer - both the UI as well as bootstrapper logic
    public class BrandConfigurationModel : ConfigurationModel
    {
        public override string CompanyName
        {
            get 
            { 
                return "Belmerex"; 
            }
        }
        public override string Application2Name
        {
            get
            {
                return "Genie2";
            }
        }

        public override List<string> BlockingApps
        {
            get
            {
                // Each read builds a new list, so changes a caller makes to it do not carry over
                // to later reads.
                return new List<string>
                       {
                           "GENIE_B4960E46-7E8E-4177-B8EE-C2FBD3F2BAC1"
                       };
            }
        }
        public BrandConfigurationModel(string customer, ILogging logger = null)
            :base (customer, logger)
        {
        }

        public override ViewStates UninstallState
        {
            get { return ViewStates.ModifyRemoveRepair; }
        }

        public override bool UninstallableVersion(string version)
        {
            return version != null && (VerUtil.CompareStringVersions(version, "1.37.12.0", true) == 0 ||
                                       VerUtil.CompareStringVersions(version, "1.37.20.0", true) == 0);
        }
    }
}
