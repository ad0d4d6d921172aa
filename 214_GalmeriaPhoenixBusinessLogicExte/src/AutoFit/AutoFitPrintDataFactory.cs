/*
 * Chooses a print data builder once, from the REM procedure, and delegates every Create call to
 * it.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;

internal class AutoFitPrintDataFactory
{
    private readonly AutoFitPrintDataBuilder builder;
    public AutoFitPrintDataFactory(
        RemProcedure remProcedure,
        ILoggerFactory loggerFactory,
        IRemFeaturesProvider remFeaturesProvider)
    {
        // Insertion gain and speechmapping each get their own builder and a logger typed for that
        // builder. A null loggerFactory passes a null logger rather than failing.
        if (remProcedure == RemProcedure.InsertionGain)
        {
            builder = new AutoFitPrintDataInsertionGainBuilder(loggerFactory?.CreateLogging<AutoFitPrintDataInsertionGainBuilder>(), remFeaturesProvider);
        }
        else if (remProcedure == RemProcedure.Speechmapping)
        {
            builder = new AutoFitPrintDataSpeechmappingBuilder(loggerFactory?.CreateLogging<AutoFitPrintDataSpeechmappingBuilder>(), remFeaturesProvider);
        }
        else
        {
            // Any other procedure fails at construction, so Create never runs without a builder.
            throw new InvalidOperationException($"Could not create an instance of {nameof(AutoFitPrintDataBuilder)} due to unknown {nameof(RemProcedure)}: {remProcedure}");
        }
    }

    public AutoFitPrintData Create(SessionData sessionData, StrictSide side)
    {
        return builder.Build(sessionData, side);
    }
}
