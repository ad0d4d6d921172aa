using Galmeria.Phoenix;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2;
using Himsa.IMC2.DataDefinitions;

namespace Phoenix.ExternalMeasurement.Tests;

/// <summary>
/// What the Noah REM module's REM service (294 IMC2RemService over the IMC2 service) sends the module's client for the
/// activities the REM system manager passes on; the client answers as a recording test double.
/// </summary>
public class NoahRemMeasurementConditionsTests
{
    /// <summary>
    /// AutoFit's in-situ speech mapping (SpeechMappingWithRem with speech) measures the aided response in the ear, as the
    /// response target's identification; its equalization (a Test with the instrument's own signal) measures the reference.
    /// </summary>
    [Fact]
    public void AutoFitsSpeechMappingAndEqualizationSendTheirConditionsToTheModule()
    {
        var left = new[] { StrictSide.Left };
        Assert.Equal(
            new[] { $"SetMeasurementConditions {TMeasurementIdentification.RECD}", "StartMeasurement" },
            Start(s => s.StartMeasurement(left, RemActivityType.SpeechMappingWithRem, MeasurementEnvironment.Ear, 65, 1, SignalType.SPEECH, 15)));
        Assert.Equal(
            new[] { $"SetMeasurementConditions {TMeasurementIdentification.Reference}", "PerformEqualization" },
            Start(s => s.StartEqualization(left, RemActivityType.Test, MeasurementEnvironment.Ear, 65, SignalType.OnAid, 15)));
    }

    /// <summary>Starts on a new REM service and gives the client's condition and start calls, the conditions with their measurement identification.</summary>
    private static IEnumerable<string> Start(Action<IMC2RemService> start)
    {
        var (client, clientRecorder) = NoahRemActivityTests.Recorder<IIMCControlClient>.Create();
        using var remService = new IMC2RemService(new IMC2Service(client), new RemProgressDataConverter(new IMC2JsonExtractor()));
        remService.Subscribe(NoahRemActivityTests.Recorder<IRemServiceCallback>.Create().Proxy);
        start(remService);

        return clientRecorder.Calls
            .Where(c => c.Name is "SetMeasurementConditions" or "StartMeasurement" or "PerformEqualization")
            .Select(c => c.Args[0] is MeasurementConditions conditions ? $"{c.Name} {conditions.MeasurementIdentification}" : c.Name)
            .ToList();
    }
}
