/*
 * Holds the per-category logic that the package cache relies on: picking the newest compatible
 * packages, converting package identifications to and from XML metadata elements and JSON
 * metadata, and reading the package JSON out of a zip archive. Each method switches on
 * PackageCategory, handles only Spo and throws ArgumentException for any other value. The element
 * written by ToXElement carries exactly the attributes that the XElement overload of
 * ToPackageIdentification reads back, so the two must change together.
 */
using Syrora.MpConfig.Core;
using System.IO;
using System.IO.Compression;
using System.Text.Json;
using System.Xml.Linq;

namespace Syrora.MpConfig.PackageUpdates;

internal static class DduPackageCategoryHelper
{
    internal static DduPackageIdentification[] GetLatestPackage(
        PackageCategory packageCategory,
        Version currentPackageVersion,
        IEnumerable<DduPackageIdentification> dduPackageIdentifications)
    {
        switch (packageCategory)
        {
            case PackageCategory.Spo:
                // Keeps packages whose major version equals the current one, groups them by
                // language and speaker type, and returns the highest version of each group.
                // Example: current 2.0 with cached en/A 2.1 and 2.3, en/B 2.2 and en/A 3.0 gives
                // en/A 2.3 and en/B 2.2.
                return dduPackageIdentifications
                        .Select(x => x as SpoNoPackageIdentification)
                        .Where(ddu => ddu!.PackageVersion.Major == currentPackageVersion.Major)
                        .GroupBy(c => (c!.Language, c!.SpeakerType))
                        .Select(group => (DduPackageIdentification)group.OrderByDescending(c => c!.PackageVersion).First()!).ToArray();

            default:
                throw new ArgumentException($"Unsupported PackageCategory: {packageCategory}", nameof(packageCategory));
        }
    }

    internal static DduPackageIdentification[] GetLatestPackage(
        PackageCategory packageCategory,
        byte signingKey,
        Version currentPackageVersion,
        IEnumerable<DduPackageIdentification> dduPackageIdentifications)
    {
        switch (packageCategory)
        {
            case PackageCategory.Spo:
                // Same selection as the overload above, except that a package must also carry the
                // given signing key id. Packages signed with another key are never offered, even
                // when their version matches.
                return dduPackageIdentifications
                    .Select(x => x as SpoNoPackageIdentification)
                    .Where(ddu => ddu!.PackageVersion.Major == currentPackageVersion.Major &&
                                    ddu!.SigningKeyId == signingKey)
                    .GroupBy(c => (c!.Language, c!.SpeakerType))
                    .Select(group => (DduPackageIdentification)group.OrderByDescending(c => c!.PackageVersion).First()!).ToArray();

            default:
                throw new ArgumentException($"Unsupported PackageCategory: {packageCategory}", nameof(packageCategory));
        }
    }


    internal static readonly IDictionary<DduPackageIdentification, string> EmptyPackageIdentifications = new Dictionary<DduPackageIdentification, string>();
    internal static DduPackageIdentification? GetLatestPackage(
        DduPackageIdentification packageIdentification,
        IEnumerable<DduPackageIdentification> dduPackageIdentifications)
    {
        switch (packageIdentification.PackageCategory)
        {
            case PackageCategory.Spo:
                // Returns the newest package with the same language, speaker type and major
                // version as the given one, or null when none match. The given package's minor and
                // build numbers do not restrict the result, so a query for 1.4 can return 1.7.
                return dduPackageIdentifications
                 .Where(x =>
                        {
                            var left = x as SpoNoPackageIdentification;
                            var right = packageIdentification as SpoNoPackageIdentification;
                            return left!.Language == right!.Language &&
                            left!.SpeakerType == right!.SpeakerType &&
                            left!.PackageVersion.Major == packageIdentification.PackageVersion.Major;
                        })
                 .OrderByDescending(x => x.PackageVersion)
                 .FirstOrDefault();

            default:
                throw new ArgumentException($"Unsupported PackageCategory: {packageIdentification.PackageCategory}", nameof(packageIdentification));
        }
    }

    internal static DduPackageIdentification ToPackageIdentification(this JsonElement packageIdentification, PackageCategory packageCategory)
    {
        // GetProperty throws KeyNotFoundException when metaData or any of the properties read
        // below is missing.
        var metaData = packageIdentification.GetProperty("metaData");
        switch (packageCategory)
        {
            case PackageCategory.Spo:
                // The category stored in the JSON metadata is parsed by name and used as it is;
                // the packageCategory argument only picks this branch. byte.Parse throws for a
                // signing key id outside 0 to 255.
                return new SpoNoPackageIdentification
                {
                    PackageVersion = Version.Parse(packageIdentification.GetProperty("packageVersion").ToString()),
                    SigningKeyId = byte.Parse(metaData.GetProperty("SigningKeyId").ToString()),
                    PackageCategory = (PackageCategory)Enum.Parse(typeof(PackageCategory), metaData.GetProperty("DduPackageCategory").ToString() ?? ""),
                    SpeakerType = metaData.GetProperty("SpeakerType").ToString(),
                    Language = metaData.GetProperty("Language").ToString()
                };
            default:
                throw new ArgumentException($"Unsupported PackageCategory: {packageCategory}", nameof(packageCategory));
        }
    }

    internal static DduPackageIdentification ToPackageIdentification(this XElement packageIdentification, PackageCategory packageCategory)
    {
        switch (packageCategory)
        {
            case PackageCategory.Spo:
                // Reads the attributes written by ToXElement; a missing attribute throws
                // NullReferenceException. The category comes from the argument because the element
                // does not store it.
                return new SpoNoPackageIdentification
                {
                    PackageVersion = Version.Parse(packageIdentification.Attribute("PackageVersion")!.Value),
                    SigningKeyId = byte.Parse(packageIdentification.Attribute("SigningKeyId")!.Value),
                    PackageCategory = packageCategory,
                    SpeakerType = packageIdentification.Attribute("SpeakerType")!.Value,
                    Language = packageIdentification.Attribute("Language")!.Value
                };

            default:
                throw new ArgumentException($"Unsupported PackageCategory: {packageCategory}", nameof(packageCategory));
        }
    }

    internal static XElement ToXElement(this DduPackageIdentification packageIdentification, string fileName)
    {
        switch (packageIdentification.PackageCategory)
        {
            case PackageCategory.Spo:

                var spoNoPackage = packageIdentification as SpoNoPackageIdentification;
                // Builds a Package element whose text content is the data file name, which the
                // cache reads back through the element's Value. The version is written with
                // Version.ToString, so Version.Parse can read it again.
                return new XElement("Package",
                        new XAttribute("PackageVersion", spoNoPackage!.PackageVersion),
                        new XAttribute("SigningKeyId", spoNoPackage.SigningKeyId),
                        new XAttribute("SpeakerType", spoNoPackage.SpeakerType),
                        new XAttribute("Language", spoNoPackage.Language),
                        fileName);

            default:
                throw new ArgumentException($"Unsupported PackageCategory: {packageIdentification.PackageCategory}", nameof(packageIdentification));
        }
    }

    internal static string ExtractPackage(PackageCategory packageCategory, string filePath)
    {
        // The archive is opened read-only and disposed once the JSON text has been read.
        using (var zip = ZipFile.OpenRead(filePath))
        {
            return ReadJsonFile(packageCategory, zip);
        }
    }

    internal static string ExtractPackage(PackageCategory packageCategory, Stream stream)
    {
        // Disposing this archive also disposes the caller's stream, because the constructor is
        // called without leaveOpen.
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Read))
        {
            return ReadJsonFile(packageCategory, zip);
        }
    }

    private static string ReadJsonFile(PackageCategory packageCategory, ZipArchive zip)
    {
        // Reads the one entry named after the category, for example Ddu.Spo.json for Spo; an
        // archive without that entry throws NullReferenceException. The whole entry is returned as
        // text, decoded as UTF-8 unless a byte order mark says otherwise.
        using (var streamReader = new StreamReader(zip.GetEntry($"Ddu.{packageCategory}.json")!.Open()))
        {
            return streamReader.ReadToEnd();
        }
    }
}
