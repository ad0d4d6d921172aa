/*
 * Holds the category-specific logic for package identifications. It selects the newest compatible
 * packages, converts identifications to and from the XML metadata entries and a package's JSON
 * metadata, and reads a package's JSON document out of its zip archive. Each selection and
 * conversion switches on PackageCategory, handles only SpoNo and throws ArgumentException for any
 * other category. Packages count as compatible when they share the major version, and the newest
 * is found by ordering Version descending.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using System.Xml.Linq;

namespace Syrora.MpConfig.PackageUpdates
{
    internal static class DduPackageCategoryHelper
    {
        /// <summary>
        /// A single static empty map shared by every user of this field.
        /// </summary>
        internal static readonly IDictionary<DduPackageIdentification, string> EmptyPackageIdentifications =
            new Dictionary<DduPackageIdentification, string>();

        /// <summary>
        /// Keeps the candidates whose major version equals currentPackageVersion's, groups them by
        /// language and speaker type, and returns the newest of each group. Example: given 2.1 and
        /// 2.3 for one language and speaker type plus 3.0, a current 2.0 yields only 2.3, since 3.0
        /// has another major version.
        /// </summary>
        internal static DduPackageIdentification[] GetLatestPackage(PackageCategory packageCategory,
                                                                    Version currentPackageVersion,
                                                                    IEnumerable<DduPackageIdentification> dduPackageIdentifications)
        {

            {
                return (packageCategory) switch
                {
                    PackageCategory.SpoNo => dduPackageIdentifications
                                            .Select(ddu => ddu as SpoNoPackageIdentification)
                                            .Where(ddu => ddu.PackageVersion.Major == currentPackageVersion.Major)
                                            .GroupBy(c => (c.Language, c.SpeakerType))
                                            .Select(group => (DduPackageIdentification)group.OrderByDescending(c => c.PackageVersion).First())
                                            .ToArray(),
                    _ => throw new ArgumentException($"Unsupported PackageCategory: {packageCategory}", nameof(packageCategory)),
                };
            }
        }

        /// <summary>
        /// Same selection as the overload above, but it additionally keeps only packages signed
        /// with signingKey.
        /// </summary>
        internal static DduPackageIdentification[] GetLatestPackage(PackageCategory packageCategory,
                                                                    byte signingKey,
                                                                    Version currentPackageVersion,
                                                                    IEnumerable<DduPackageIdentification> dduPackageIdentifications)
        {

            {
                return (packageCategory) switch
                {
                    PackageCategory.SpoNo => dduPackageIdentifications
                                            .Select(ddu => ddu as SpoNoPackageIdentification)
                                            .Where(ddu => ddu.PackageVersion.Major == currentPackageVersion.Major && ddu.SigningKeyId == signingKey)
                                            .GroupBy(c => (c.Language, c.SpeakerType))
                                            .Select(group => (DduPackageIdentification)group.OrderByDescending(c => c.PackageVersion).First())
                                            .ToArray(),
                    _ => throw new ArgumentException($"Unsupported PackageCategory: {packageCategory}", nameof(packageCategory)),
                };
            }
        }

        /// <summary>
        /// Returns the newest package sharing language, speaker type and major version with
        /// packageIdentification, or null when none do. The minor and later version parts only
        /// order the result.
        /// </summary>
        internal static DduPackageIdentification GetLatestPackage(DduPackageIdentification packageIdentification, IEnumerable<DduPackageIdentification> dduPackageIdentifications)
        {
            return (packageIdentification.PackageCategory) switch
            {
                PackageCategory.SpoNo => dduPackageIdentifications.Where(x =>
                                                                         {
                                                                             var spoNoPackageIdentification = x as SpoNoPackageIdentification;
                                                                             var packageIdentificationSpoNo = packageIdentification as SpoNoPackageIdentification;
                                                                             return spoNoPackageIdentification.Language == packageIdentificationSpoNo.Language &&
                                                                                    spoNoPackageIdentification.SpeakerType == packageIdentificationSpoNo.SpeakerType &&
                                                                                    spoNoPackageIdentification.PackageVersion.Major == packageIdentification.PackageVersion.Major;
                                                                         })
                                                           .OrderByDescending(x => x.PackageVersion)
                                                           .FirstOrDefault(),
                _ => throw new ArgumentException($"Unsupported PackageCategory: {packageIdentification.PackageCategory}", nameof(packageIdentification)),
            };
        }


        /// <summary>
        /// Reads packageVersion from the root and the other fields from the nested metaData object.
        /// A missing property throws KeyNotFoundException, and an unparsable number throws
        /// FormatException. The resulting category comes from the JSON; the packageCategory
        /// argument only picks the branch.
        /// </summary>
        internal static DduPackageIdentification ToPackageIdentification(this JsonElement packageIdentification, PackageCategory packageCategory)
        {
            var metaData = packageIdentification.GetProperty("metaData");

            return (packageCategory) switch
            {
                PackageCategory.SpoNo => new SpoNoPackageIdentification()
                {
                    PackageVersion = System.Version.Parse(packageIdentification.GetProperty("packageVersion").ToString()),
                    SigningKeyId = Byte.Parse(metaData.GetProperty("SigningKeyId").ToString()),
                    PackageCategory = (PackageCategory)Enum.Parse(typeof(PackageCategory), metaData.GetProperty("DduPackageCategory").ToString() ?? ""),
                    SpeakerType = (metaData.GetProperty("SpeakerType").ToString()),
                    Language = (metaData.GetProperty("Language").ToString()),
                },
                _ => throw new ArgumentException($"Unsupported PackageCategory: {packageCategory}", nameof(packageCategory)),
            };
        }

        /// <summary>
        /// Counterpart of ToXElement: it reads the four attributes that method writes and takes the
        /// category from the argument, because the element does not store it. A missing attribute
        /// makes Attribute return null, and reading Value then throws.
        /// </summary>
        internal static DduPackageIdentification ToPackageIdentification(this XElement packageIdentification, PackageCategory packageCategory)
        {

            return (packageCategory) switch
            {
                PackageCategory.SpoNo => new SpoNoPackageIdentification()
                {
                    PackageVersion = System.Version.Parse(packageIdentification.Attribute("PackageVersion").Value),
                    SigningKeyId = Byte.Parse(packageIdentification.Attribute("SigningKeyId").Value),
                    PackageCategory = packageCategory,
                    SpeakerType = packageIdentification.Attribute("SpeakerType").Value,
                    Language = packageIdentification.Attribute("Language").Value,
                },
                _ => throw new ArgumentException($"Unsupported PackageCategory: {packageCategory}", nameof(packageCategory)),
            };
        }

        /// <summary>
        /// Builds a Package element with PackageVersion, SigningKeyId, SpeakerType and Language
        /// attributes and the archive file name as its text.
        /// </summary>
        internal static XElement ToXElement(this DduPackageIdentification packageIdentification, string fileName)
        {
            return (packageIdentification.PackageCategory) switch
            {
                PackageCategory.SpoNo => new XElement("Package",
                                                      new XAttribute("PackageVersion", ((SpoNoPackageIdentification)packageIdentification).PackageVersion),
                                                      new XAttribute("SigningKeyId", ((SpoNoPackageIdentification)packageIdentification).SigningKeyId),
                                                      new XAttribute("SpeakerType", ((SpoNoPackageIdentification)packageIdentification).SpeakerType),
                                                      new XAttribute("Language", ((SpoNoPackageIdentification)packageIdentification).Language),
                                                      fileName),
                _ => throw new ArgumentException($"Unsupported PackageCategory: {packageIdentification.PackageCategory}", nameof(packageIdentification)),
            };
        }

        /// <summary>
        /// Opens the archive at filePath read-only and disposes it once the JSON has been read.
        /// </summary>
        internal static string ExtractPackage(PackageCategory packageCategory, string filePath)
        {
            using (var zip = ZipFile.OpenRead(filePath))
            {
                return ReadJsonFile(packageCategory, zip);
            }
        }

        /// <summary>
        /// The archive is created without leaveOpen, so disposing it also disposes the caller's
        /// stream.
        /// </summary>
        internal static string ExtractPackage(PackageCategory packageCategory, Stream stream)
        {
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Read))
            {
                return ReadJsonFile(packageCategory, zip);
            }
        }

        private static string ReadJsonFile(PackageCategory packageCategory, ZipArchive zip)
        {
            // The entry is named Ddu.category.json, for example Ddu.SpoNo.json. When it is absent,
            // GetEntry returns null and the Open call throws.
            using (var reader = new StreamReader(zip.GetEntry($"Ddu.{packageCategory}.json").Open()))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
