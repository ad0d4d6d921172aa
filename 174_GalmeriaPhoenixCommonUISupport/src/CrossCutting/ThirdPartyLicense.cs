/*
 * Immutable license entry for display. Convert keeps only the package name, license name and
 * license link from the JSON entry and drops the other fields.
 */
namespace Galmeria.Phoenix.CommonUI.Support.CrossCutting;

public class ThirdPartyLicense
{
    internal static ThirdPartyLicense Convert(JsonThirdPartyLicense source) =>
        new ThirdPartyLicense(source.NupkgName, source.LicenseName, source.LicenseUri);

    public ThirdPartyLicense(
        string packageName,
        string licenseName,
        string licenseLink)
    {
        PackageName = packageName;
        LicenseName = licenseName;
        LicenseLink = licenseLink;
    }

    public string PackageName { get; }

    public string LicenseName { get; }

    public string LicenseLink { get; }
}
