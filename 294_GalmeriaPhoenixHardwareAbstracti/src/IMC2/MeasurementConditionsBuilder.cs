/*
 * Collects measurement condition values through chained setters, each returning the same builder,
 * and turns them into a MeasurementConditions in Build. Six values (side, measurement type, signal
 * level, signal type, averaging type and signal duration) have no default and must all be set
 * before Build, or it throws InvalidOperationException. Percentiles, coupler type and vocal effort
 * start with defaults, and every other field of the result gets a fixed value inside Build.
 */
using System;
using Himsa.IMC2.DataDefinitions;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2
{
    public class MeasurementConditionsBuilder
    {
        /// <summary>
        /// Null here and in the five nullable fields below means "not set yet";
        /// AreAllRequiredDataWasGiven tests exactly these six.
        /// </summary>
        private TSide? earSide;
        private TMeasurementIdentification? measurementType;
        private int? signalLevel;
        private TSignalType? signalType;
        private TAveragingType? averagingType;
        /// <summary>
        /// Starts as an empty array, so Build passes an empty array rather than null when
        /// SetPercentiles is never called.
        /// </summary>
        private int[] percentiles = Array.Empty<int>();
        /// <summary>
        /// Not nullable and not checked, so Build uses the enum's zero value if SetCouplerType is
        /// never called.
        /// </summary>
        private TCouplerType couplerType;
        private int? signalDuration;
        private TVocalEffort vocalEffort = TVocalEffort.VocalOff;


        public MeasurementConditionsBuilder SetSide(TSide side)
        {
            earSide = side;
            return this;
        }


        public MeasurementConditionsBuilder SetMeasurementType(TMeasurementIdentification type)
        {
            measurementType = type;
            return this;
        }


        public MeasurementConditionsBuilder SetSignalLevel(int level)
        {
            signalLevel = level;
            return this;
        }


        public MeasurementConditionsBuilder SetSignalType(TSignalType type)
        {
            signalType = type;
            return this;
        }


        public MeasurementConditionsBuilder SetAveragingType(TAveragingType type)
        {
            averagingType = type;
            return this;
        }


        public MeasurementConditionsBuilder SetSignalDuration(int duration)
        {
            signalDuration = duration;
            return this;
        }


        public MeasurementConditionsBuilder SetCouplerType(TCouplerType couplerType)
        {
            this.couplerType = couplerType;
            return this;
        }


        /// <summary>
        /// Accepts zero to three entries: {10, 50, 90} is stored, while a four-entry array throws
        /// ArgumentOutOfRangeException and null throws ArgumentNullException. The array reference
        /// itself is kept, so later changes to it by the caller show up in what Build returns.
        /// </summary>
        public MeasurementConditionsBuilder SetPercentiles(int[] percentilesConfig)
        {
            if (percentilesConfig == null)
            {
                throw new ArgumentNullException(nameof(percentilesConfig));
            }

            const int MaxPercentilesLength = 3;
            if (percentilesConfig.Length > MaxPercentilesLength)
            {
                throw new ArgumentOutOfRangeException(nameof(percentilesConfig), $"Percentiles cannot be longer than {MaxPercentilesLength}");
            }

            percentiles = percentilesConfig;
            return this;
        }


        public MeasurementConditionsBuilder SetVocalEffort(TVocalEffort vocalEffort)
        {
            this.vocalEffort = vocalEffort;
            return this;
        }


        public MeasurementConditions Build()
        {
            // This check must come first, because the null-forgiving .Value reads below throw if
            // any required field is still null.
            if (!AreAllRequiredDataWasGiven())
            {
                throw new InvalidOperationException("There is set of data which must set present before calling Build method");
            }

            return new MeasurementConditions
            {
                AveragingTime = int.MaxValue,
                AveragingType = averagingType!.Value,
                CouplerAdapter = TCouplerAdapter.AdapterOff,
                CouplerType = couplerType,
                EarPiece = TEarPiece.EarPieceOff,
                FreeFieldAngle = 0,
                MeasurementIdentification = measurementType!.Value,
                MLECorrection = TMLECorrection.MLECorrectionOff,
                Percentiles = percentiles,
                ReferenceMicrophonePostion = TReferenceMicrophonePosition.RefMicOff,
                Side = earSide!.Value,
                SignalDuration = signalDuration!.Value,
                SignalFrequencyRange = null,
                SignalLevel = signalLevel!.Value,
                SignalType = signalType!.Value,
                TransducerId = "???",
                TransducerType = TTransducerType.NoTransducer,
                VocalEffort = vocalEffort,
                MeasurementResolution = TMeasurementResolution.ResolutionNone400
            };
        }


        /// <summary>
        /// Returns true only when all six required fields hold a value; the order in which their
        /// setters were called does not matter.
        /// </summary>
        private bool AreAllRequiredDataWasGiven()
        {
            return earSide != null
                   && measurementType != null
                   && signalLevel != null
                   && signalType != null
                   && averagingType != null
                   && signalDuration != null;
        }
    }
}
