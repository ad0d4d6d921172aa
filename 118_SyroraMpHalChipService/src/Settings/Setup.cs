/*
 * Loads settings from an XML file embedded in the assembly, which must exist. On Windows it also
 * loads an optional disk file with the same path, added later so its keys override embedded ones.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.FileProviders;
using System.Runtime.InteropServices;

namespace Syrora.MpHal.ChipService.Settings
{
    public static class Setup
    {
        /// <summary>
        /// Each access returns a new, empty builder, so sources added through one access are not
        /// kept for the next.
        /// </summary>
        public static ConfigurationBuilder Configuration => new ConfigurationBuilder();

        public static ConfigurationBuilder ConfigureNetStandardProject(this ConfigurationBuilder builder)
        {
            builder.AddXmlFile(
                provider: new EmbeddedFileProvider(typeof(Setup).Assembly),
                path: "Settings\\appsettings.xml",
                optional: false,
                reloadOnChange: false);

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                builder.AddXmlFile(path: "Settings\\appsettings.xml", optional: true, reloadOnChange: false);
            }

            return builder;
        }
    }
}
