/*
 * Builds a FullPortfolio XML tree from a JSON array of package descriptions. Packages are grouped
 * by name into GenericModel elements. Inside each one, the branding entries of all its packages
 * are regrouped by internal instrument model, and each model lists the package versions it appears
 * in as ReleasePackage elements unless noPortfolio is set. Packages flagged as development
 * packages are also listed, one GenericModel each, under a DevelopmentModels element that is added
 * only when at least one exists.
 */
namespace Syrora.MpConfig.Core;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Xml.Linq;

public static class FullPortfolioBuilder
{
    public static XElement GenerateFullPortfolio(string updateLevel, JsonElement packages, bool noPortfolio)
    {
        var fullPortfolio = CreateFullPortfolioElement(updateLevel, packages, noPortfolio);

        var development = CreateDevelopmentModelsElements(packages);
        if (development.Any())
        {
            fullPortfolio.Add(new XElement("DevelopmentModels", development));
        }

        return fullPortfolio;
    }

    private static XElement CreateFullPortfolioElement(string updateLevel, JsonElement packages, bool noPortfolio)
    {
        // Groups are ordered by package name with the default string comparer, so their order in
        // the output does not follow the input order.
        return new(
            "FullPortfolio",
            new XAttribute("UpdateLevel", updateLevel),
            packages.EnumerateArray().GroupBy(pkg => pkg.GetProperty("package").GetProperty("packageName").ToString()).OrderBy(x => x.Key).Select(
                pkg => CreateGenericModelElement(pkg, noPortfolio)));
    }

    private static XElement CreateGenericModelElement(IGrouping<string, JsonElement> packageGroup, bool noPortfolio)
    {
        var packageName = packageGroup.Key;
        // The device type is taken from the first package in the group; other packages with the
        // same name are not consulted for it.
        var deviceType = packageGroup.First().GetProperty("package").GetProperty("metaData").GetProperty("HearingDeviceType").ToString();

        // Each branding entry is paired with the Version parsed from its owning package. A model
        // appearing in packages 1.9 and 1.10 therefore yields two pairs in the same group.
        var iimGroup = packageGroup.SelectMany(package => package.GetProperty("brandingInformation").EnumerateArray()
                .Select(bi => (bi: bi, pv: new Version(package.GetProperty("package").GetProperty("packageVersion").ToString()))))
                .GroupBy(package => package.bi.GetProperty("internalInstrumentModel").ToString()).OrderBy(iimc => iimc.Key);

        return new(
            "GenericModel",
            new XAttribute("Id", $"HIPC.GenericModel.{packageName}"),
            new XAttribute("HearingDeviceType", deviceType),
            iimGroup.Select(iimc => CreateInternalInstrumentModelElement(iimc, noPortfolio)));
    }

    private static XElement CreateInternalInstrumentModelElement(IGrouping<string, (JsonElement bi, Version pv)> iimGroup, bool noPortfolio)
    {
        // Uid, brand and family come from the first pair only.
        var bi = iimGroup.First().bi;
        // XElement ignores a null content argument, so noPortfolio simply omits the ReleasePackage
        // children. Version ordering is numeric, placing 1.9 before 1.10.
        return new(
            "InternalInstrumentModel",
            new XAttribute("Id", $"HIPC.InternalInstrumentModel.{iimGroup.Key}"),
            new XAttribute("Uid", bi.GetProperty("internalInstrumentModelUid").ToString()),
            new XElement("InternalInstrumentBrand",
                new XAttribute("Id", $"HIPC.InternalInstrumentBrand.{bi.GetProperty("internalInstrumentBrand").ToString()}"),
                new XAttribute("Uid", bi.GetProperty("internalInstrumentBrandUid").ToString())),
            new XElement("InternalInstrumentFamily", new XAttribute("Id", $"HIPC.InternalInstrumentFamily.{bi.GetProperty("internalInstrumentFamily").ToString()}")),
            noPortfolio ? null : iimGroup.OrderBy(g => g.pv).Select(rpv => new XElement("ReleasePackage", new XAttribute("ReleasePackageVersion", rpv.pv))));
    }

    private static IEnumerable<XElement> CreateDevelopmentModelsElements(JsonElement packages)
    {
        // GetBoolean throws if isDevelopmentPackage is not a JSON boolean, and GetProperty throws
        // if any named property is absent.
        return packages.EnumerateArray()
            .Where(pkg => pkg.GetProperty("package").GetProperty("isDevelopmentPackage").GetBoolean())
            .OrderBy(pkg => pkg.GetProperty("package").GetProperty("packageName").ToString())
            .Select(pkg =>
                {
                    var packageName = pkg.GetProperty("package").GetProperty("packageName").ToString();
                    var version = new Version(pkg.GetProperty("package").GetProperty("packageVersion").ToString());
                    var fittingSwIntroduction = pkg.GetProperty("package").GetProperty("metaData").GetProperty("FittingSWIntroduction").ToString();

                    var releasePackageVersion =
                        new XElement("ReleasePackageVersion", $"{version}", new XAttribute("FittingSWIntroduction", fittingSwIntroduction));

                    return new XElement("GenericModel",
                        new XAttribute("Id", $"HIPC.GenericModel.{packageName}"),
                        releasePackageVersion);
                });
    }
}
