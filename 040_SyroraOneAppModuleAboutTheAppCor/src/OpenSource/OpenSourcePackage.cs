/*
 * Immutable record for one open-source component and its license texts, filled from JSON.
 */
namespace Syrora.OneApp.Module.AboutTheApp.Core.OpenSource;

public sealed record OpenSourcePackage(
    string SoftwareName,
    string LicenseName,
    string LicenseFullName,
    string LicenseText);
