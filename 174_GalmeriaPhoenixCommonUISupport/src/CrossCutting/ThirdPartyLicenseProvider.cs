/*
 * Loads the third-party license list from Licenses/AllLicensesInfo.json under the application base
 * directory, through the injected file provider. TryGetLicenses returns false with an empty list
 * when the file is missing. Otherwise it deserializes the whole JSON array and maps each entry to
 * a ThirdPartyLicense.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.CrossCutting;

[Export(typeof(IThirdPartyLicenseProvider), IsSingleton = true)]
internal class ThirdPartyLicenseProvider : IThirdPartyLicenseProvider
{
    private const string AllLicensesFileMappingPath = "Licenses/AllLicensesInfo.json";
    private readonly IFileProvider fileProvider;

    private static string GetFileLocation() => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AllLicensesFileMappingPath);

    [ImportingConstructor]
    public ThirdPartyLicenseProvider(IFileProvider fileProvider)
    {
        this.fileProvider = fileProvider;
    }

    public bool TryGetLicenses(out IEnumerable<ThirdPartyLicense> licenses)
    {
        if (!HasThirdPartyInfoFile())
        {
            licenses = Array.Empty<ThirdPartyLicense>();

            return false;
        }

        // Deserialization runs now, but the conversion is deferred until the result is enumerated;
        // read or parse failures are not caught here.
        licenses = DeserializeJson(GetFileLocation()).Select(ThirdPartyLicense.Convert);
        return true;
    }

    private bool HasThirdPartyInfoFile()
    {
        return fileProvider.Exists(GetFileLocation());
    }

    private JsonThirdPartyLicense[] DeserializeJson(string filePath)
    {
        var jsonTextString = fileProvider.ReadAllText(filePath);
        // The text is re-encoded as UTF-16 bytes so the JSON serializer can read it from a stream.
        using var jsonFileStreamReader = new MemoryStream(Encoding.Unicode.GetBytes(jsonTextString));

        var ser = new DataContractJsonSerializer(typeof(JsonThirdPartyLicense[]));
        return (JsonThirdPartyLicense[])ser.ReadObject(jsonFileStreamReader);
    }
}
