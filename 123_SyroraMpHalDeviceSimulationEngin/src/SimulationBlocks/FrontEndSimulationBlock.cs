/*
 * Simulates the input front end for one or two channels. Each channel passes through the
 * programmable gain amplifier with a magnitude clip at the input AGC limit, then through the
 * converter sensitivity, low-pass and digital DC-cut responses. Responses are used as stored when
 * the signal frequencies match the standard specification frequencies, and are otherwise
 * interpolated onto the signal frequencies. The amplifier output is recorded as a probe, and the
 * result keeps the input's single- or dual-channel form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
namespace Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks;

internal class FrontEndSimulationBlockFactory : SimulationBlockFactoryBase<FrontEndSettings>
{
    public override ISimulationBlock Create(Settings settings)
    {
        return new FrontEndSimulationBlock(settings as FrontEndSettings);
    }
}

internal class FrontEndSimulationBlock : ISimulationBlock
{
    private readonly FrontEndSettings frontEndSettings;

    internal FrontEndSimulationBlock(FrontEndSettings settings)
    {
        frontEndSettings = settings;
    }

    public Signal Simulate(Signal inputGeneric, IList<Probe> probePoints)
    {
        // Only dual or single complex vector signals are accepted.
        if (inputGeneric is not DualChannelComplexVectorSignal && inputGeneric is not SingleChannelComplexVectorSignal)
        {
            throw new ArgumentException("Input type mismatch! The type should be either " + typeof(DualChannelComplexVectorSignal).FullName + " or " + typeof(SingleChannelComplexVectorSignal));
        }

        Complex[][] inputValues;
        if (inputGeneric is DualChannelComplexVectorSignal dual)
        {
            // Rows 0 and 1 of this array are returned below as Front and Rear.
            inputValues = dual.ConvertToChannelArray();
        }
        else
        {
            inputValues = new[] {(inputGeneric as SingleChannelComplexVectorSignal)?.Values};
        }

        double inputAgcLevelLimit = frontEndSettings.InputAgcAttackLevel;

        // Slow input AGC lowers the clip level by SlowGainLimit dB, converted to a linear factor.
        if (frontEndSettings.SlowIagcEnable)
        {
            inputAgcLevelLimit *= MathLibrary.FromDbToLinear(-frontEndSettings.SlowGainLimit);
        }

        // The interpolated copy sets only the four response arrays, which are all the code below
        // reads from it.
        FrontEndSettings interpolatedSettings = frontEndSettings.StandardSpecificationFrequencies.SequenceEqual(inputGeneric.Frequencies)
            ? frontEndSettings
            : InterpolateAllResponses(frontEndSettings, inputGeneric.Frequencies);

        Complex[][] programmableGainAmplifierOutput = new Complex[inputValues.Length][];
        for (int channelIndex = 0; channelIndex < inputValues.Length; channelIndex++)
        {
            // Response rows are indexed by channel, so each response needs one row per input
            // channel.
            programmableGainAmplifierOutput[channelIndex] = SimulateAmplifier(inputValues[channelIndex], interpolatedSettings.ProgrammableGainAmplifierResponse[channelIndex], inputAgcLevelLimit);
        }

        probePoints.AddProbe(frontEndSettings.ProbeNames, $"InputAGCOutput", programmableGainAmplifierOutput);

        // This is the same array as inputValues; its rows are replaced by the converter output.
        Complex[][] amplifierAfterAdcDcCut = inputValues;
        // Results are in the original dimensions with ddcbypass (complex (vector/channel, frequency)) format
        for (int i = 0; i < inputValues.Length; i++)
        {
            amplifierAfterAdcDcCut[i] = SimulateAnalogtoDigitalConverter(programmableGainAmplifierOutput[i], interpolatedSettings.InputChannelLowPassResponse[i], interpolatedSettings.InputChannelDigitalDCCutResponse[i], interpolatedSettings.AnalogToDigitalConverterSensitivity);
        }

        // Zero channels and more than two channels both reach the exception below.
        if (inputValues.Length == 1)
        {
            return new SingleChannelComplexVectorSignal
            {
                Values = amplifierAfterAdcDcCut[0],
                Frequencies = inputGeneric.Frequencies,
                SignalType = inputGeneric.SignalType
            };
        }

        if (inputValues.Length == 2)
        {
            return new DualChannelComplexVectorSignal
            {
                Front = amplifierAfterAdcDcCut[0],
                Rear = amplifierAfterAdcDcCut[1],
                Frequencies = inputGeneric.Frequencies,
                SignalType = inputGeneric.SignalType
            };
        }

        throw new InvalidOperationException("the input signal has to contain at least 1 channel");
    }

    private static FrontEndSettings InterpolateAllResponses(FrontEndSettings settings, double[] frequencies)
    {
        double[] settingsFrequencies = settings.StandardSpecificationFrequencies.ToArray();
        return new FrontEndSettings
        {
            AnalogToDigitalConverterSensitivity = MathLibrary.Interpolate(frequencies, settingsFrequencies, settings.AnalogToDigitalConverterSensitivity, true),
            ProgrammableGainAmplifierResponse = settings.ProgrammableGainAmplifierResponse.Select(response => MathLibrary.Interpolate(frequencies, settingsFrequencies, response, true)).ToArray(),
            InputChannelLowPassResponse = settings.InputChannelLowPassResponse.Select(response => MathLibrary.Interpolate(frequencies, settingsFrequencies, response, true)).ToArray(),
            InputChannelDigitalDCCutResponse = settings.InputChannelDigitalDCCutResponse.Select(response => MathLibrary.Interpolate(frequencies, settingsFrequencies, response, true)).ToArray()
        };
    }

    private static Complex[] SimulateAmplifier(Complex[] inputValues, double[] programmableGainAmplifierResponse, double inputAgcLevelLimit)
    {
        Complex[] inputVector = inputValues;
        // Scales the caller's vector in place and returns the same array.
        MathLibrary.MultiplyElementsInPlace(inputVector, programmableGainAmplifierResponse);

        for (int j = 0; j < inputVector.Length; j++)
        {
            // A magnitude above the limit is replaced by the real limit, dropping the phase; for
            // example, 3+4i with limit 2 becomes 2+0i.
            if (Complex.Abs(inputVector[j]) > inputAgcLevelLimit)
            {
                inputVector[j] = inputAgcLevelLimit;
            }
        }

        return inputVector;
    }

    private static Complex[] SimulateAnalogtoDigitalConverter(Complex[] inputAgcOutput, double[] inputChannelLowPassResponse, double[] inputChannelDigitalDCCutResponse, double[] analogToDigitalConverterSensitivity)
    {
        Complex[] inputADCOutput = inputAgcOutput;
        // The three multiplications run in place on the amplifier output.
        MathLibrary.MultiplyElementsInPlace(inputADCOutput, analogToDigitalConverterSensitivity);
        MathLibrary.MultiplyElementsInPlace(inputADCOutput, inputChannelLowPassResponse);
        MathLibrary.MultiplyElementsInPlace(inputADCOutput, inputChannelDigitalDCCutResponse);
        return inputADCOutput;
    }
}
