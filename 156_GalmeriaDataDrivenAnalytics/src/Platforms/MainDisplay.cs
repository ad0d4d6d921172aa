/*
 * Holds main display properties as text, with numbers formatted by DeviceInfoProvider in invariant
 * culture.
 */
namespace Galmeria.DataDriven.Analytics.Platforms
{
    internal class MainDisplay
    {
        public string Orientation { get; set; }

        public string Density { get; set; }

        public string Rotation { get; set; }

        public string Width { get; set; }

        public string Height { get; set; }
    }
}
