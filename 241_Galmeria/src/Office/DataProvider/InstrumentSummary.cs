/*
 * Name and serial number of an instrument; Clone returns a separate object holding the same two
 * values.
 */
namespace Galmeria.Office.DataProvider
{
    public class InstrumentSummary : IInstrumentSummary
    {
        public string Name { get; set; }

        public string SerialNumber { get; set; }

        public IInstrumentSummary Clone()
        {
            return new InstrumentSummary { Name = Name, SerialNumber = SerialNumber };
        }
    }
}
