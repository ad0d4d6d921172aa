/*
 * Names the view states the installer UI switches between, ending with Unknown.
 */
namespace Phoenix.Bootstrapper
{
    public enum ViewStates
    {
        CustomerCode,
        ModifyRemoveRepair,
        FeatureSelection,
        LicenseAcceptance,
        Options,
        Installing,
        ConfirmUninstall,
        Result,
        Unknown
    }
}
