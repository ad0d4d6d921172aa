/*
 * Simulates the safety MPO stage on a real-valued level vector. Simulate checks the input type,
 * and SafetyMpoResponse estimates an output level in dB, derives a non-positive dB gain from the
 * largest user and technical thresholds, and multiplies that gain, converted to linear, into the
 * input in place. Pure tones use a sinusoid level estimator per element. White noise collapses the
 * vector to one root-sum-square level that every element shares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks;

internal class DspSafetyMpoSimulationBlockFactory : SimulationBlockFactoryBase<DspSafetyMpoSettings>
{
    public override ISimulationBlock Create(Settings settings)
    {
        // The as-cast yields null for settings of another type rather than throwing here.
        return new DspSafetyMpoSimulationBlock(settings as DspSafetyMpoSettings);
    }
}

internal class DspSafetyMpoSimulationBlock : ISimulationBlock
{
    private readonly DspSafetyMpoSettings settings;

    internal DspSafetyMpoSimulationBlock(DspSafetyMpoSettings settings)
    {
        this.settings = settings;
    }

    public Signal Simulate(Signal inputGeneric, IList<Probe> probePoints)
    {
        if (inputGeneric is not SingleChannelDoubleVectorSignal input)
        {
            throw new ArgumentException("Input type mismatch! The type should be " + typeof(SingleChannelDoubleVectorSignal).FullName);
        }

        // The returned array is input.Values itself, scaled by the gain.
        double[] safetyMpoGainLin = SafetyMpoResponse(input.Values, input.SignalType, probePoints, settings.ProbeNames);
        SingleChannelDoubleVectorSignal output = new()
        {
            Values = safetyMpoGainLin,
            Frequencies = inputGeneric.Frequencies,
            SignalType = inputGeneric.SignalType
        };

        return output;
    }

    /// <summary>
    /// Calculates the safety MPO gain response.
    /// </summary>
    /// <param name="inputLevel"> 
    /// Input level, dB.
    /// </param>
    /// <param name="probePoints"> Probe collection </param>
    /// <param name="probeNames"> Names of the probes to be collected</param>
    /// <param name="inputSignalType"></param>
    /// <returns>Modified input levels</returns>
    internal double[] SafetyMpoResponse(double[] inputLevel, SignalType inputSignalType, IList<Probe> probePoints, string[] probeNames)
    {
        // The level estimators work on absolute values, while inputLevel stays signed for the
        // final multiply.
        double[] inAbsLeveldB = inputLevel.Select(Math.Abs).ToArray();

        double[] safetyMpoLevel;

        switch (inputSignalType)
        {
            case SignalType.PureToneComplex:
                // For a pure tone, this is a per-element time-domain sinusoid estimate, converted
                // to dB and offset by the calibration value.
                double[] levelEstimatorOutput = LevelEstimatorHelper.ComputeLeTdSinusoid(settings.SafetyMpoLeAtkCoef, settings.SafetyMpoLeRelCoef, inAbsLeveldB);
                MathLibrary.SafeToDbInPlace(levelEstimatorOutput, 20.0);
                MathLibrary.AddInPlace(levelEstimatorOutput, settings.SafetyMpoCalibValue);
                safetyMpoLevel = levelEstimatorOutput;
                break;
            case SignalType.WhiteNoiseComplex:
                safetyMpoLevel = GetBroadbandSafetyMpoLevelCalib(inAbsLeveldB);
                break;
            default:
                throw new NotImplementedException();
        }

        double[] outputLevelEstimate = safetyMpoLevel;

        double[] safetyMpoValue = settings.MpoValue;
        double[] calibAcousticsAndVent = settings.CalibOutputCorrection["AcousticsAndVent"];
        double[] calibEarAnatomy = settings.CalibOutputCorrection["EarAnatomy"];
        double[] calibReceiverSpeaker = settings.CalibOutputCorrection["ReceiverSpeaker"];
        double safetyMpoUserOffet = settings.SafetyMpoUserValueOffset;

        // Define and compute high_thr_maxsel
        // ----------------------------------------------
        double higherThreshold = double.MinValue;

        // The user threshold is the maximum over channels of MpoValue plus the three output
        // corrections plus the user offset. Starting from double.MinValue lets any real value win.
        for (int i = 0; i < safetyMpoValue.Length; i++)
        {
            higherThreshold = Math.Max(higherThreshold, safetyMpoValue[i] + calibAcousticsAndVent[i] + calibEarAnatomy[i] + calibReceiverSpeaker[i] + safetyMpoUserOffet);
        }

        // HL headroom channel based
        // ----------------------------------------------
        double[] safetyMpoTarget = new double[outputLevelEstimate.Length];
        for (int i = 0; i < outputLevelEstimate.Length; i++)
        {
            // The target never exceeds 0 dB. With threshold 120, level 125 gives -5 and level 115
            // gives 0.
            safetyMpoTarget[i] = Math.Min(higherThreshold - outputLevelEstimate[i], 0);
        }

        // Compute tech_gain
        double[] mpoTechValue = settings.MpoTechValue;
        double mpoNonUserValueOffset = settings.SafetyMpoNonuserValueOffset;

        // define and compute tech_thr_maxsel
        // --------------------------------------
        double technicalThreshold = double.MinValue;

        // The loop runs over MpoValue's length, so MpoTechValue needs at least that many entries.
        for (int i = 0; i < safetyMpoValue.Length; i++)
        {
            technicalThreshold = Math.Max(technicalThreshold, mpoTechValue[i] + mpoNonUserValueOffset);
        }

        // tech gain intra-based channel
        double[] safetyMpoTechTarget = new double[outputLevelEstimate.Length];

        for (int i = 0; i < outputLevelEstimate.Length; i++)
        {
            // The technical gain is measured after the user gain. Tech threshold 118, level 125
            // and target -5 give min(118 - 125 + 5, 0) = -2, so the total below is -7 dB.
            safetyMpoTechTarget[i] = Math.Min(technicalThreshold - outputLevelEstimate[i] - safetyMpoTarget[i], 0);
        }

        MathLibrary.AddInPlace(safetyMpoTarget, safetyMpoTechTarget);

        // The gain is probed both in dB and after conversion to linear.
        probePoints.AddProbe(probeNames, $"safetyMpoGainLog", safetyMpoTarget);
        MathLibrary.FromDbToLinearInPlace(safetyMpoTarget);
        probePoints.AddProbe(probeNames, $"safetyMpoGainLin", safetyMpoTarget);

        // Multiplies the caller's inputLevel in place, so the input signal's values are changed
        // and returned.
        MathLibrary.MultiplyElementsInPlace(inputLevel, safetyMpoTarget);

        return inputLevel;
    }

    private double[] GetBroadbandSafetyMpoLevelCalib(double[] mpoLevel)
    {
        // For white noise, all elements are folded into one root-sum-square value before the
        // half-normal estimator.
        double rss = MathLibrary.RootSumSquare(mpoLevel);
        double levelEstimate = LevelEstimatorHelper.ComputeLeTdHalfnormal(settings.SafetyMpoLeAtkCoef, settings.SafetyMpoLeRelCoef, rss);

        // convert to dB
        levelEstimate = MathLibrary.SafeToDb(levelEstimate, 20.0);

        // compensate for OG_GAIN
        levelEstimate += settings.SafetyMpoCalibValue;

        // To support both normal and broadband.
        return Enumerable.Repeat(levelEstimate, mpoLevel.Length).ToArray();
    }
}
