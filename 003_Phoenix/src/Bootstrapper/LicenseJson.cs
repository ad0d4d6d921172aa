using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Phoenix.Bootstrapper
{
    /// <summary>
    /// Reads license listings deserialized from JSON as an array of License objects.
    /// </summary>
    public class LicenseJson
    {
        public class License
        {
            /// <summary>Gets or sets the ready-for-Notice-file license name.</summary>
            public string LicenseStoredFullName { get; set; }
            /// <summary>Gets or sets the NuGet release version string.</summary>
            public string NupkgVersion { get; set; }
            /// <summary>Gets or sets the license file/type name.</summary>
            public string LicenseFileName { get; set; }
            /// <summary>Gets or sets the license copyright holder.</summary>
            public string LicenseCopyrightsholder { get; set; }
            /// <summary>Gets or sets the license MD5 hash.</summary>
            public string LicenseMD5 { get; set; }
            /// <summary>Gets or sets the full license name.</summary>
            public string LicenseName { get; set; }
            /// <summary>Gets or sets the full NuGet uri.</summary>
            public string NupkgUri { get; set; }
            /// <summary>Gets or sets the NuGet package name.</summary>
            public string NupkgName { get; set; }
            /// <summary>Gets or sets the NuGet license (*.license.md) file uri.</summary>
            public string LicenseUri { get; set; }
        }

        /// <summary>Deserializes the JSON file.</summary>
        /// <param name="filePath">The path to the JSON file</param>
        /// <returns>The license objects</returns>
    public static License[] DeserializeJson(string filePath)
    {
      // The text is re-encoded as UTF-16 so the serializer can detect the encoding from the bytes,
      // whatever the file encoding was.
      var jsonString = File.ReadAllText(filePath);
      using (var stream = new MemoryStream(Encoding.Unicode.GetBytes(jsonString)))
      {
        return  (License[])new DataContractJsonSerializer(typeof(License[])).ReadObject(stream);
      }
    }
    public static License[] DeserializeJson(Assembly assembly, string resource)
    {
      // A missing resource gives a null stream, and ReadObject then fails. The stream is never
      // disposed here.
      return  (License[])new DataContractJsonSerializer(typeof(License[])).ReadObject(assembly.GetManifestResourceStream(resource));
    }
  }
}
