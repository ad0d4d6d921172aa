/*
 * Applies the tinnitus shaping gain to a complex (channel, vector) matrix. The dB gain from
 * settings is converted to linear, mapped to one value per row and multiplied into the input rows
 * in place. Generation 3.0 and later map the gain through the control-path map. Older or missing
 * generations first derive an intermediate gain with GainpathAlpha and use the gain-path map.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
namespace Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks;

internal class DspTinnitusShapingSimulationBlockFactory : SimulationBlockFactoryBase<DspTinnitusShapingSettings>
{
    public override ISimulationBlock Create(Settings settings)
    {
        return new DspTinnitusShapingSimulationBlock(settings as DspTinnitusShapingSettings);
    }
}

internal class DspTinnitusShapingSimulationBlock : ISimulationBlock
{
    private readonly DspTinnitusShapingSettings settings;

    internal DspTinnitusShapingSimulationBlock(DspTinnitusShapingSettings settings)
    {
        this.settings = settings;
    }

    public Signal Simulate(Signal inputGeneric, IList<Probe> probePoints)
    {
        if (inputGeneric is not SingleChannelComplexMatrixSignal input)
        {
            throw new ArgumentException("Input type mismatch! The type should be " + typeof(SingleChannelComplexMatrixSignal).FullName);
        }

        // The result is input.Values itself, scaled in place.
        Complex[][] shapingLevel = ApplyTinnitusGain(input.Values);
        SingleChannelComplexMatrixSignal output = new()
        {
            Values = shapingLevel,
            Frequencies = inputGeneric.Frequencies,
            SignalType = inputGeneric.SignalType
        };

        return output;
    }

    /// <summary>
    /// Multiplies input by tinnitus gain control path shaping gain.
    /// </summary>
    /// <param name="inputChannelValues">
    /// Input has to be in the original control path format (S1[],S2[])
    /// </param>
    /// <returns>Output the same format as input</returns>
    private Complex[][] ApplyTinnitusGain(Complex[][] inputChannelValues)
    {
        double[] gainChannelBased;

        // A null Generation counts as version 0.0 and takes the older path.
        if ((settings.Generation ?? new Version()) < new Version(3, 0))
        {
            double[] gainIntchanDb = GainHelper.ComputeIntermediateGain(settings.GainpathAlpha, settings.TinnitusShapingGain);
            MathLibrary.FromDbToLinearInPlace(gainIntchanDb);
            gainChannelBased = MathLibrary.SelectUsingMap(gainIntchanDb, settings.GainpathMap);
        }
        else
        {
            double[] tinnitusGainDb = settings.TinnitusShapingGain.ToArray();
            // A copy is converted, so the settings keep their dB values for the next signal.
            MathLibrary.FromDbToLinearInPlace(tinnitusGainDb);
            gainChannelBased = MathLibrary.SelectUsingMap(tinnitusGainDb, settings.CtrlpathMap);
        }

        // Columns are bounded by row 0's length, so all rows are taken to share it, and
        // gainChannelBased needs one entry per row.
        for (int row = 0; row < inputChannelValues.Length; row++)
        {
            for (int column = 0; column < inputChannelValues[0].Length; column++)
            {
                inputChannelValues[row][column] *= gainChannelBased[row];
            }
        }

        return inputChannelValues;
    }
}
