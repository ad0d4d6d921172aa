using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;

namespace Phoenix.FineTuning.Tests;

/// <summary>
/// The prescription's target curves of the fitting graph (179's target response curve, CurveType StimuliResponse), computed
/// by the response engine's target response calculator from the fitted session's prescription through the shipped
/// documents as ResponseTests composes them.
/// </summary>
public class TargetResponseTests
{
    /// <summary>
    /// The graph's insertion-gain target (the target converted from the prescription's environment into the ear, through
    /// the instrument's 711 gain): the severe audiogram is prescribed more gain than the mild one.
    /// </summary>
    [Fact]
    public void TheTargetResponseFollowsTheClientsPrescription()
    {
        var (storage, manager) = ResponseTests.Compose(FineTuningAssistantTests.Constants());
        ResponseTests.Store(storage, "mild", [20, 25, 35, 50, 65, 70]);
        ResponseTests.Store(storage, "severe", [40, 45, 55, 70, 80, 85]);
        var target = ResponseTests.Definition(ResponseType.InsertionGain, CurveType.StimuliResponse, StimuliType.PureTone, 65);

        var mild = ResponseTests.Values(Assert.Single(manager.GetResponse("mild", [target])));
        var severe = ResponseTests.Values(Assert.Single(manager.GetResponse("severe", [target])));

        Assert.Equal(6, mild.Length);
        Assert.All(severe.Zip(mild), pair => Assert.True(pair.First > pair.Second, $"{string.Join(" ", severe)} / {string.Join(" ", mild)}"));
    }

    /// <summary>
    /// The output view's target (InSituOutput): the prescription's real-ear aided response, the 65 dB tone at the
    /// instrument's input plus the target gain, in the ear.
    /// </summary>
    [Fact]
    public void TheTargetResponseOfTheOutputViewIsTheInputPlusTheTargetGain()
    {
        var (storage, manager) = ResponseTests.Compose(FineTuningAssistantTests.Constants());
        ResponseTests.Store(storage, "mild", [20, 25, 35, 50, 65, 70]);

        var gain = ResponseTests.Values(Assert.Single(manager.GetResponse("mild", [ResponseTests.Definition(ResponseType.InsertionGain, CurveType.StimuliResponse, StimuliType.PureTone, 65)])));
        var output = ResponseTests.Values(Assert.Single(manager.GetResponse("mild", [ResponseTests.Definition(ResponseType.InSituOutput, CurveType.StimuliResponse, StimuliType.PureTone, 65)])));

        Assert.All(output.Zip(gain), pair => Assert.Equal(65, pair.First - pair.Second, 3));
    }
}
