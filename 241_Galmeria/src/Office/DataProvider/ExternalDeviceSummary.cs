/*
 * Name and serial number of an external device; Clone returns a new object carrying the same two
 * values.
 */
namespace Galmeria.Office.DataProvider
{
    public class ExternalDeviceSummary : IExternalDeviceSummary
    {
        public string Name { get; set; }

        public string SerialNumber { get; set; }

        public IExternalDeviceSummary Clone()
        {
            return new ExternalDeviceSummary { Name = Name, SerialNumber = SerialNumber };
        }
    }
}
