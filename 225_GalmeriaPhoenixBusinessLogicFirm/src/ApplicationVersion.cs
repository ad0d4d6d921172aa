using System;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager
{
    [Serializable]
    public class ApplicationVersion
    {
        public ProductVersion ProductVersion { get; set; }

        public Version ToVersion()
        {
            return ProductVersion.ToVersion();
        }

        public override string ToString()
        {
            return ProductVersion.ToString();
        }

    }

    public class ProductVersion
    {
        public int Major { get; set; }

        public int Minor { get; set; }

        public int Build { get; set; }

        [XmlIgnore]
        public int Revision { get; set; }

        public override string ToString()
        {
            return Major.ToString() + "." + Minor.ToString() + "." + Build.ToString() + "." + Revision.ToString();
        }

        public Version ToVersion()
        {
            // The Version constructor throws ArgumentOutOfRangeException if any part is negative.
            return new Version(Major, Minor, Build, Revision);
        }
    }
}
