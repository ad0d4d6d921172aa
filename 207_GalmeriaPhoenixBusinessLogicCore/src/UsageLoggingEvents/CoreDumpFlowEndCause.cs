/*
 * Integer-backed reasons why a core dump flow ended, carried by the flow-ended usage event.
 */
namespace Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngineInterface.UsageLoggingEvents
{
    public enum CoreDumpFlowEndCause : int
    {
        PreconditionsForStartNotMet = 0,
        NoNewCoreDumpsOnHearingInstrument = 1,
        PreconditionsForReadingCoreDumpsNotMet = 2,
        HiidFormatConversionFailed = 3,
        CoreDumpsWereSuccessfullySent = 4,

        // Other names the callers use for the same values.
        NoNewCoreDumpsFoundOnHIForThisHearingInstrument = NoNewCoreDumpsOnHearingInstrument,
        ParseHiidPropertiesFailed = HiidFormatConversionFailed,
        CoreDumpDataLoggedOnCloud = CoreDumpsWereSuccessfullySent,
        /// <summary>
        /// Values 5 and 6 have no aliases. Because aliased names share numbers, printing value 1
        /// may show either of its two names.
        /// </summary>
        CoreDumpFlowEndedNormally = 5,
        ErrorWhileReadingCoreDumpFromHI = 6
    }
}
