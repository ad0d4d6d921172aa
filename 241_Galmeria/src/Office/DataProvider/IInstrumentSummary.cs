/*
 * Name and serial number of an instrument, with Clone for a separate copy.
 */
namespace Galmeria.Office.DataProvider
{
    public interface IInstrumentSummary
    {
        string Name { get; set; }
        string SerialNumber { get; set; }

        IInstrumentSummary Clone();
    }
}
