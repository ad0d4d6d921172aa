/*
 * Maps an artifact or package name to the database that holds it, and to the basket used as its
 * key inside that database. Several listed names share the HearingSystemConfiguration database,
 * and other names map to themselves.
 */
namespace Syrora.MpConfig.Core;

internal static class ArtifactIdentification
{
    // Splits ArtifactId into databaseName and packageBasket.
    internal static (string databaseName, string packageBasket) SplitArtifactId(this string artifactId)
    {
        var parts = artifactId.SplitAtFirstDot();
        var databaseName = GetDatabaseName(parts[0]);
        string packageBasket = parts[0] switch
        {
            "UtlServiceContracts" or "FSVM" or "BrandingRestrictions" => artifactId,
            _ => parts.Last()
        };

        return (databaseName, packageBasket);
    }

    internal static string GetDatabaseName(string packageName, string? packageCategory = null)
    {
        // The category picks the case when it is given, but the fallback returns packageName:
        // ("X", "PortfolioConfiguration") gives "PlatformConfiguration", while ("X", "Other")
        // gives "X".
        return (packageCategory ?? packageName) switch
        {
            "Hiid" or "FSVM" or "HiidPackage" or "UtlServiceContracts" or "FSPlatformConstants" or "StyleRelations" or "BrandingRestrictions" => "HearingSystemConfiguration",
            "PortfolioConfiguration" => "PlatformConfiguration",
            _ => packageName
        };
    }
}
