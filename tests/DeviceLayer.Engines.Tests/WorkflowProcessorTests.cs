using Microsoft.Extensions.DependencyInjection;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.EffectsTransformationEngine;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.WorkflowProcessor;

namespace DeviceLayer.Engines.Tests;

public class WorkflowProcessorTests
{
    private const string Port = "Left";

    private static (IWorkflowProcessor, RecordingChipService) Create()
    {
        var hiid = new HiidData { Version = new Version(1, 0), Properties = new Dictionary<string, object> { ["HIID.EIMGenericModelKey.GenericModel"] = 9u } };
        var chipService = new RecordingChipService(Port, hiid);
        var model = TransformationEngineTests.CreateModel();
        model.ChipService = chipService;
        return (model.Compose().GetRequiredService<IWorkflowProcessor>(), chipService);
    }

    [Fact]
    public async Task Effects_activity_is_written_to_the_instrument_as_chip_parameters()
    {
        var (processor, chipService) = Create();
        var activity = new EffectsActivity { Name = "Led", Slot = Syrora.MpHal.WorkflowProcessor.ProgramSlot.P2 };
        activity.EffectSelection.Add(new EffectSelectionState { EffectName = "HousingLed", State = "On" });

        await processor.ExecuteEffectsActivityAsync("session", Port, activity);

        var command = Assert.IsType<ChipParameterChipCommand>(Assert.Single(chipService.Executed));
        var parameter = Assert.Single(command.ChipParameters);
        Assert.Equal((MemoryAction.Write, MemoryDestination.Both, Syrora.MpHal.ChipService.ProgramSlot.P2), (command.Action, command.Destination, command.Slot));
        Assert.Equal(("LedControl", "Control", ValueFormat.Primitive), (parameter.Path, parameter.ParameterType, parameter.Format));
    }

    [Fact]
    public async Task Failed_transformation_reports_the_effect_and_writes_nothing()
    {
        var (processor, chipService) = Create();
        var activity = new EffectsActivity { Name = "Led" };
        activity.EffectSelection.Add(new EffectSelectionState { EffectName = "HousingLed", State = "Blinking" });

        var error = await Assert.ThrowsAsync<WorkflowRuntimeException>(() => processor.ExecuteEffectsActivityAsync("session", Port, activity));

        Assert.Contains("HousingLed", error.Message);
        Assert.Empty(chipService.Executed);
    }
}
