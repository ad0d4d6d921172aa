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
    /// AutoFit on the module, prepared in AutoFit's environment (the room of its default measurement method) once the
    /// module's server is ready: its aided measurement (AutoAidedMeasurement with speech) measures the aided response in
    /// the ear without the module's own equalization and its stop reaches the module; its equalization (a Test with the
    /// instrument's own signal) measures the reference.
    /// </summary>
    [Fact]
    public void AutoFitsAidedMeasurementAndEqualizationRunOnTheModulePreparedInAutoFitsRoom()
    {
        var left = new[] { StrictSide.Left };
        var prepared = $"PrepareSystem {SubSystemPrepareSystem.prsFreeField}";
        Assert.Equal(
            new[] { prepared, "SuppressEqualization True", $"SetMeasurementConditions {TMeasurementIdentification.RECD}", "StartMeasurement", "StopMeasurement" },
            Run(s =>
            {
                s.StartMeasurement(left, RemActivityType.AutoAidedMeasurement, MeasurementEnvironment.Room, 65, 1, SignalType.SPEECH, 15);
                s.StopMeasurement();
            }));
        Assert.Equal(
            new[] { prepared, $"SetMeasurementConditions {TMeasurementIdentification.Reference}", "PerformEqualization" },
            Run(s => s.StartEqualization(left, RemActivityType.Test, MeasurementEnvironment.Room, 65, SignalType.OnAid, 15)));
    }

    /// <summary>
    /// Runs on a new REM service prepared as the module controller's activation does (the launch configuration's
    /// environment, applied when the module's server is ready) and gives the client's preparation, condition, start and
    /// stop calls.
    /// </summary>
    private static IEnumerable<string> Run(Action<IMC2RemService> run)
    {
        var (client, clientRecorder) = NoahRemActivityTests.Recorder<IIMCControlClient>.Create();
        using var remService = new IMC2RemService(new IMC2Service(client), new RemProgressDataConverter(new IMC2JsonExtractor()));
        remService.Subscribe(NoahRemActivityTests.Recorder<IRemServiceCallback>.Create().Proxy);
        remService.SetMeasurementEnvironment(MeasurementEnvironment.Room);
        ((EventHandler<EventArgs>)clientRecorder.Calls.Single(c => c.Name == "add_ServerIsReady").Args[0])(client, EventArgs.Empty);
        run(remService);

        return clientRecorder.Calls
            .Where(c => c.Name is "PrepareSystem" or "SuppressEqualization" or "SetMeasurementConditions" or "StartMeasurement" or "PerformEqualization" or "StopMeasurement")
            .Select(c => c.Args[0] switch
            {
                PrepareSystem prepareSystem => $"{c.Name} {prepareSystem.SubSystem}",
                MeasurementConditions conditions => $"{c.Name} {conditions.MeasurementIdentification}",
                bool suppress => $"{c.Name} {suppress}",
                _ => c.Name,
            })
            .ToList();
    }
}
