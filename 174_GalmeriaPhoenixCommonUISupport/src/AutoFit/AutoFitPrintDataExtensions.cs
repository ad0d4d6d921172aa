/*
 * Converts AutoFit print data into the instrument print model and into the acoustic-options shape
 * used for printing. There are two parallel sets of overloads: one for the AutoFitPrintData type
 * reached through the BusinessLogic namespace and one for the ExternalMeasurementManager type. The
 * compiler picks an overload by the argument's static type, so both sets must be kept in step when
 * a field is added. The Sideable overloads convert each ear independently.
 */
using Galmeria.Phoenix.BusinessLogic;
// using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
 
namespace Galmeria.Phoenix.CommonUI.Support.AutoFit;

public static class AutoFitPrintDataExtensions
{
    /// <summary>
    /// Copies fields one to one; only Rationale and Program change name, becoming
    /// FittingSoftwareRationale and ProgramTemplateName.
    /// </summary>
    public static InstrumentPrintData ToInstrumentPrintData(this AutoFitPrintData autoFitPrintData)
    {
        return new InstrumentPrintData
        {
            BatterySize = autoFitPrintData.BatterySize,
            FamilyName = autoFitPrintData.FamilyName,
            FittingSoftwareRationale = autoFitPrintData.Rationale,
            FittingLevel = autoFitPrintData.FittingLevel,
            ProgramTemplateName = autoFitPrintData.Program,
            SerialNumber = autoFitPrintData.SerialNumber,
            IsSmartSpeakerModuleSupported = autoFitPrintData.IsSmartSpeakerModuleSupported,
            ReceiverSerialNumber = autoFitPrintData.ReceiverSerialNumber,
            Style = autoFitPrintData.Style,
            WireLength = autoFitPrintData.WireLength,
            IsCustom = autoFitPrintData.IsCustom,
            SupportedNoiseSuppression = autoFitPrintData.SupportedNoiseSuppression,
            IsDemoFlexInstrument = autoFitPrintData.IsDemoFlexInstrument
        };
    }

    /// <summary>
    /// Calls the single-ear overload for Left and then Right. If a side's data is null, the member
    /// access inside that call throws NullReferenceException.
    /// </summary>
    public static Sideable<InstrumentPrintData> ToInstrumentPrintData(this Sideable<AutoFitPrintData> autoFitPrintData)
    {
        return new Sideable<InstrumentPrintData>
        {
            Left = autoFitPrintData.Value(StrictSide.Left).ToInstrumentPrintData(),
            Right = autoFitPrintData.Value(StrictSide.Right).ToInstrumentPrintData()
        };
    }

    /// <summary>
    /// Puts each side's AcousticOptions array reference straight into the new pair, with no
    /// conversion or filtering.
    /// </summary>
    public static Sideable<StringProperty[]> ToAcousticOptions(
        this Sideable<AutoFitPrintData> autoFitPrintData)
    {
        return new Sideable<StringProperty[]>
        {
            Left = autoFitPrintData.Value(StrictSide.Left).AcousticOptions,
            Right = autoFitPrintData.Value(StrictSide.Right).AcousticOptions
        };
    }

    // 215's print data (the one IAutoFitManager hands out) carries the same instrument fields.
    public static InstrumentPrintData ToInstrumentPrintData(this BusinessLogic.ExternalMeasurementManager.AutoFitPrintData autoFitPrintData)
    {
        // This field mapping must match the other single-ear overload so that both data sources
        // print alike.
        return new InstrumentPrintData
        {
            BatterySize = autoFitPrintData.BatterySize,
            FamilyName = autoFitPrintData.FamilyName,
            FittingSoftwareRationale = autoFitPrintData.Rationale,
            FittingLevel = autoFitPrintData.FittingLevel,
            ProgramTemplateName = autoFitPrintData.Program,
            SerialNumber = autoFitPrintData.SerialNumber,
            IsSmartSpeakerModuleSupported = autoFitPrintData.IsSmartSpeakerModuleSupported,
            ReceiverSerialNumber = autoFitPrintData.ReceiverSerialNumber,
            Style = autoFitPrintData.Style,
            WireLength = autoFitPrintData.WireLength,
            IsCustom = autoFitPrintData.IsCustom,
            SupportedNoiseSuppression = autoFitPrintData.SupportedNoiseSuppression,
            IsDemoFlexInstrument = autoFitPrintData.IsDemoFlexInstrument
        };
    }

    /// <summary>
    /// Same per-side selection as the other ToAcousticOptions, for the ExternalMeasurementManager
    /// print data type.
    /// </summary>
    public static Sideable<StringProperty[]> ToAcousticOptions(this Sideable<BusinessLogic.ExternalMeasurementManager.AutoFitPrintData> autoFitPrintData)
    {
        return new Sideable<StringProperty[]>
        {
            Left = autoFitPrintData.Value(StrictSide.Left).AcousticOptions,
            Right = autoFitPrintData.Value(StrictSide.Right).AcousticOptions
        };
    }
}
