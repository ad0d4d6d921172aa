/*
 * Holds the per-side auto-fit measuring state kept in session data and converts it into the
 * AidedMeasuringInfo reported for one side. AutoFitMeasuringState pairs a progress flag per side
 * with optional aided measurement data (input level and origin). Its Copy builds new containers
 * and entries, so the copy shares no per-side objects with the source. An extension method maps
 * one side's state to an IsMeasuring flag plus details, classing the origin as verification or
 * not. MeasurementSpectrums is a fixed pair of input and output spectra.
 */
using System;
using System.Runtime.Serialization;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFitManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    public class AidedMeasuringData
    {
        public int InputLevel { get; set; }

        public AidedMeasurementOrigin AidedMeasurementOrigin { get; set; }
    }

    /// <inheritdoc />
    [DataContract]
    [SessionDataContract]
    public class AutoFitMeasuringState : IGenericDataObject
    {
        [DataMember]
        public Sideable<AidedMeasuringData> AidedMeasuringData { get; set; }

        [DataMember]
        public Sideable<bool> SidesInProgress { get; set; } = new Sideable<bool>();

        /// <inheritdoc />
        public IGenericDataObject Copy()
        {
            var copy = new AutoFitMeasuringState
            {
                SidesInProgress = new Sideable<bool>
                {
                    Left = this.SidesInProgress.Left,
                    Right = this.SidesInProgress.Right
                }
            };

            // AidedMeasuringData may be null as a whole or for one side; each null is kept as null
            // in the copy rather than being replaced with an empty entry.
            if (this.AidedMeasuringData != null)
            {
                copy.AidedMeasuringData = new Sideable<AidedMeasuringData>
                {
                    Left = this.AidedMeasuringData.Left == null ? null : new AidedMeasuringData
                    {
                        InputLevel = this.AidedMeasuringData.Left.InputLevel,
                        AidedMeasurementOrigin = this.AidedMeasuringData.Left.AidedMeasurementOrigin,
                    },
                    Right = this.AidedMeasuringData.Right == null ? null : new AidedMeasuringData
                    {
                        InputLevel = this.AidedMeasuringData.Right.InputLevel,
                        AidedMeasurementOrigin = this.AidedMeasuringData.Right.AidedMeasurementOrigin
                    }
                };
            }
            return copy;
        }
    }

    internal static class AutoFitMeasuringStateExtensions
    {
        public static AidedMeasuringInfo ToAidedMeasuringInfo(this AutoFitMeasuringState measurementState, StrictSide side)
        {
            AidedMeasuringDetails aidedMeasuringDetails = null;

            // Details stay null when the state has no aided data, or none for this side;
            // IsMeasuring is still reported from that side's flag.
            var aidedMeasuringData = measurementState.AidedMeasuringData?.Value(side);

            if (aidedMeasuringData != null)
            {
                aidedMeasuringDetails = new AidedMeasuringDetails
                {
                    InputLevel = aidedMeasuringData.InputLevel,
                    IsVerification = IsVerification(aidedMeasuringData.AidedMeasurementOrigin)
                };
            }

            return new AidedMeasuringInfo
            {
                IsMeasuring = measurementState.SidesInProgress.Value(side),
                Details = aidedMeasuringDetails
            };
        }

        /// <summary>
        /// Manual and AfterAdjustment count as verification, while BeforeAdjustment and None do
        /// not; any other enum value throws ArgumentOutOfRangeException.
        /// </summary>
        private static bool IsVerification(this AidedMeasurementOrigin aidedMeasurementOrigin)
        {
            switch (aidedMeasurementOrigin)
            {
                case AidedMeasurementOrigin.Manual:
                case AidedMeasurementOrigin.AfterAdjustment:
                    return true;
                case AidedMeasurementOrigin.BeforeAdjustment:
                case AidedMeasurementOrigin.None:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException(nameof(aidedMeasurementOrigin), aidedMeasurementOrigin, "Invalid aidedMeasurementOrigin");
            }
        }
    }
    
    public class MeasurementSpectrums
    {
        /// <summary>
        /// The parameters come input first while the assignments set output first; both properties
        /// are get-only, so the pair is fixed after construction.
        /// </summary>
        public MeasurementSpectrums(AutoFitSpectrum input, AutoFitSpectrum output)
        {
            Output = output;
            Input = input;
        }
        public AutoFitSpectrum Output { get; }

        public AutoFitSpectrum Input { get; }
    }
}
