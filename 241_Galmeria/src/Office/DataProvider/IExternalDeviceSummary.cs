/*
 * Name and serial number of an external device, with Clone for a separate copy.
 */
namespace Galmeria.Office.DataProvider
{
    public interface IExternalDeviceSummary
    {
        string Name { get; set; }
        string SerialNumber { get; set; }

        IExternalDeviceSummary Clone();
    }
}
