/*
 * Declares lookups of instrument print data and acoustic string properties for one instrument
 * selection.
 */
namespace Galmeria.Phoenix.BusinessLogic.AutoFitEngine
{
    public interface IInstrumentPrintDataProvider
    {
        InstrumentPrintData GetInstrumentData(InstrumentSelectionData instrumentSelectionData);
        StringProperty[] GetAcoustics(InstrumentSelectionData instrumentSelectionData);
    }
}
