using System.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    /// <summary>
    /// This interface is the representation of the Phoenix acoustical model for one instance of a hearing instrument
    /// configuration and hearing instrument setting.
    /// 
    /// The acoustical model can be used to:
    /// - calculate HIInputSignal signals from BTE/ITC mic signals
    ///   (CalculateHIInputSignal() methods)
    /// 
    /// - calculate output signals from an input signal
    ///   (CalculateOutput() method)
    ///   
    /// - calculate gains from an input signal
    ///   (CalculateGain() method)
    ///   
    /// - convert gains and output signals between different environments
    /// </summary>
    interface IAcousticalModel
    {
        /// <summary>
        /// Returns true if a certain HiOutputSignal is required to resolve the EarSignal for the signalName.
        /// </summary>
        bool DependsOnHiOutputSignals(AcousticalSignalName signalName);
        /// <summary>
        /// Returns true if a certain HiOutputSignal is reqired to resolve the Gain for the gainName.
        /// </summary>
        bool DependsOnHiOutputSignals(AcousticalTransferFunctionName gainName);


        /// <summary>
        /// Converts a BTE/ITC HIInputSignal from an EarSignal.
        /// </summary>
        HearingInstrumentInputSignal CalculateHIInputSignal(InputSignal inputSignal);
        /// <summary>
        /// Converts a BTE/ITC HIInputSignal from a relative EarSignal (CIC).
        /// </summary>
        HearingInstrumentInputSignal CalculateHIInputSignal(InputSignal inputSignal, bool useMicPositionDependentInputGain);

        /// <summary>
        /// Calculates the outputName output signal in EarSignal format from an input signal.
        /// </summary>
        /// <remarks>The hiOutputSignal is required only if DependsOnHiOutputSignals(outputName) returns true, otherwise can be null.</remarks>
        AcousticalSignal CalculateOutput(InputSignal inputSignal, HearingInstrumentOutputSignal hiOutputSignal, AcousticalSignalName outputName);
        /// <summary>
        /// Calculates the gainName gain in EarSignal format from an input signal.
        /// </summary>
        /// <remarks>The hiOutputSignal is required only if DependsOnHiOutputSignals(gainName) returns true, otherwise can be null.</remarks>
        AcousticalTransferFunction CalculateGain(InputSignal inputSignal, HearingInstrumentOutputSignal hiOutputSignal, AcousticalTransferFunctionName gainName);
        /// <summary>
        /// Converts a gain from one format to another. The source gain can be either HL or IG, and so can be the destination gain.
        /// </summary>
        AcousticalTransferFunction ConvertGain(InputSignal inputSignal, AcousticalTransferFunction sourceGain, AcousticalTransferFunctionName destGainName);
        /// <summary>
        /// Converts an output from one format to another. The source output signal can be either a hearing loss or a RIG, and the destination output signal can be either a hearing loss, a RIG or a HA output.
        /// </summary>
        AcousticalSignal ConvertOutput(InputSignal inputSignal, AcousticalSignal sourceOutput, AcousticalSignalName destOutputName);
        /// <summary>
        /// Converts a hearing loss to a HL reference signal.
        /// </summary>
        AcousticalSignal ConvertHearingLoss(AcousticalSignal origin);
        /// <summary>
        /// Converts an input signal from the world of one environment to the world of another environment.
        /// </summary>
        TwoEnvironmentInputSignals ConvertInputSignal(InputSignal inputSignal, IAcousticalModel otherModel);

        /// <summary>
        /// Calculates the gainName gain in ear signal format from the REM reference microphone signal and the unaided and aided RECDs.
        /// </summary>
        AcousticalTransferFunction CalculateGainMeasured(InputSignal remReference, AcousticalCurve remUnaided, AcousticalCurve remAided, AcousticalTransferFunctionName gainName);
        /// <summary>
        /// Calculates the out signal of a given name in ear signal format from the REM reference microphone signal and the unaided and aided RECDs.
        /// </summary>
        AcousticalSignal CalculateOutputMeasured(InputSignal remReference, AcousticalCurve remUnaided, AcousticalCurve remAided, AcousticalSignalName gainName);
        /// <summary>
        /// Calculates the equiavalent REM reference microphone signal from a given input signal.
        /// </summary>
        InputSignal CalculateRemReferenceSignal(InputSignal inputSignal);
    }
}
