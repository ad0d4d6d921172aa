/*
 * Exercises the device simulation engine as its own composition builds it. Each test builds a
 * fresh engine, passes signals together with a settings array, and checks the responses. The
 * output-stage test traces a tone spectrum through the back end and the receiver. The tinnitus
 * test checks a per-row gain map applied to two broadband signals, and the last test checks the
 * exceptions for settings with no block and for a signal of the wrong shape. The first two tests
 * also check that their inputs keep their values.
 */
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpHal.DeviceSimulationEngine;

namespace DeviceLayer.Config.Tests;

/// <summary>
/// The device simulation engine as its composition builds it: the output curve of the back end
/// (D/A converter) and receiver blocks for a digital output spectrum.
/// </summary>
public class DeviceSimulationTests
{
    private static readonly double[] Frequencies = { 500, 1000, 2000 };

    /// <summary>
    /// A new container per call, so tests share no engine state.
    /// </summary>
    private static IDeviceSimulationEngine Engine()
    {
        var services = new ServiceCollection();
        new Syrora.MpHal.DeviceSimulationEngine.Composition.ContainerConfiguration().Configure(services);
        return services.BuildServiceProvider().GetRequiredService<IDeviceSimulationEngine>();
    }

    /// <summary>
    /// Every per-frequency array lines up with the three frequencies; the receiver has one
    /// measurement voltage and one sensitivity row.
    /// </summary>
    private static Settings[] OutputStage() => new Settings[]
    {
        new BackEndSettings
        {
            StandardSpecificationFrequencies = Frequencies,
            OutputChannelInterpolationFilterResponse = new[] { 1.0, 1.0, 0.5 },
            OutputChannelDigitalDCCutResponse = new[] { 0.5, 1.0, 1.0 },
            DigitalToAnalogConverterSensitivity = new[] { 2.0, 2.0, 2.0 },
        },
        new ReceiverSettings
        {
            StandardSpecificationFrequencies = Frequencies,
            MeasurementInputVoltage = new[] { 1.0 },
            RecSens = new[] { new[] { 100.0, 200.0, 400.0 } },
        },
    };

    [Fact]
    public void Output_curve_runs_the_digital_spectrum_through_the_back_end_and_the_receiver()
    {
        // 750 Hz lies between the 500 and 1000 Hz specification points, so this value exercises
        // interpolation in both blocks.
        var input = new SingleChannelDoubleVectorSignal
        {
            Frequencies = new[] { 500.0, 750.0, 2000.0 },
            SignalType = SignalType.Tone,
            Values = new[] { 0.1, 0.1, 0.1 },
        };

        var response = Assert.Single(Engine().Simulate(new Signal[] { input }, OutputStage()));

        var output = Assert.IsType<SingleChannelDoubleVectorSignal>(response.Signal);
        // 500 Hz: 0.1 * 1 * 0.5 * 2 = 0.1 V -> 100 Pa/V * 0.1 V; 2000 Hz: 0.1 * 0.5 * 1 * 2 = 0.1 V -> 400 * 0.1.
        // 750 Hz: the back end interpolates linearly (DC cut 0.75), the receiver sensitivity on a log-frequency axis.
        var sensitivity750 = 100 + 100 * Math.Log(750.0 / 500) / Math.Log(1000.0 / 500);
        // At 750 Hz, interpolation filter 1, DC cut 0.75 and converter 2 give 0.1 * 0.75 * 2 =
        // 0.15 V. The sensitivity there is about 158.5, so the expected value is about 23.77.
        Assert.Equal(new[] { 10.0, Math.Round(0.1 * 0.75 * 2 * sensitivity750, 6), 40.0 }, output.Values.Select(v => Math.Round(v, 6)).ToArray());
        // The engine must not write into the input signal's values.
        Assert.Equal(new[] { 0.1, 0.1, 0.1 }, input.Values);
    }

    [Fact]
    public void Tinnitus_shaping_curve_is_the_same_for_every_signal_of_a_call()
    {
        // CtrlpathMap gives each of the four rows an index into TinnitusShapingGain: rows 0 and 1
        // take 6 dB, and rows 2 and 3 take -6 dB.
        var settings = new DspTinnitusShapingSettings
        {
            Generation = new Version(3, 0),
            TinnitusShapingGain = new[] { 6.0, -6.0 },
            CtrlpathMap = new[] { 0, 0, 1, 1 },
        };
        // A fresh signal per call with four rows of three unit-magnitude values, so each row's
        // output level in dB equals the gain applied to it.
        SingleChannelComplexMatrixSignal Noise() => new()
        {
            Frequencies = Frequencies,
            SignalType = SignalType.Broadband,
            Values = Enumerable.Range(0, 4).Select(_ => Enumerable.Repeat(System.Numerics.Complex.One, 3).ToArray()).ToArray(),
        };

        var responses = Engine().Simulate(new Signal[] { Noise(), Noise() }, new Settings[] { settings });

        var expected = new[] { 6.0, 6.0, -6.0, -6.0 };
        foreach (var response in responses)
        {
            var rows = ((SingleChannelComplexMatrixSignal)response.Signal).Values;
            // 20·log10 of the first value's magnitude; rounding to nine places absorbs
            // floating-point error.
            Assert.Equal(expected, rows.Select(row => Math.Round(20 * Math.Log10(row[0].Magnitude), 9)).ToArray());
        }
        // The settings' gain array must come back unchanged.
        Assert.Equal(new[] { 6.0, -6.0 }, settings.TinnitusShapingGain);
    }

    [Fact]
    public void Blocks_reject_settings_without_a_block_and_signals_of_the_wrong_shape()
    {
        var engine = Engine();
        var tone = new SingleChannelDoubleVectorSignal { Frequencies = Frequencies, Values = new double[3] };
        var matrix = new SingleChannelComplexMatrixSignal { Frequencies = Frequencies, Values = new[] { new System.Numerics.Complex[3] } };

        // A settings type with no block in the engine gives NotSupportedException.
        Assert.Throws<NotSupportedException>(() => engine.Simulate(new Signal[] { tone }, new Settings[] { new UnknownSettings() }));
        // The output stage takes a vector signal; a complex matrix gives ArgumentException.
        Assert.Throws<ArgumentException>(() => engine.Simulate(new Signal[] { matrix }, OutputStage()));
    }

    private sealed class UnknownSettings : Settings
    {
    }
}
