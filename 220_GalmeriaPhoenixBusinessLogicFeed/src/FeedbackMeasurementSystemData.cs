/*
 * Holds the serializable state of one feedback measurement: its start time, the remaining time and
 * when that was last updated, the status, pending start and stop requests, and the measured sides.
 * The default constructor builds an idle measurement with no sides. The copy constructor, which
 * Copy uses, gives the copy its own sides array and its own MeasurementState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.FeedbackMeasurementManager
{
    [DataContract]
    [SessionDataContract]
    internal class FeedbackMeasurementSystemData : IGenericDataObject
    {
        [DataMember]
        public DateTime TimeMeasurementStart { get; set; }

        [DataMember]
        public int RemainingMeasurementTime { get; set; }

        [DataMember]
        public DateTime TimeLastUpdateRemainingMeasurementTime { get; set; }

        [DataMember]
        public MeasurementState State { get; set; }

        [DataMember]
        public bool StartRequested { get; set; }

        [DataMember]
        public bool StopRequested { get; set; }

        /// <summary>
        /// This is a public field, not a property, but it is still serialized through DataMember.
        /// </summary>
        [DataMember]
        public StrictSide[] MeasurementSides;

        public FeedbackMeasurementSystemData()
        {
            // new DateTime() is DateTime.MinValue, which marks a time that has not been set yet.
            TimeMeasurementStart = new DateTime();
            TimeLastUpdateRemainingMeasurementTime = new DateTime();
            RemainingMeasurementTime = 0;
            StartRequested = false;
            StopRequested = false;
            MeasurementSides = Array.Empty<StrictSide>();

            State = new MeasurementState
            {
                Status = MeasurementStatus.Idle,
            };
        }

        public FeedbackMeasurementSystemData(FeedbackMeasurementSystemData other)
        {
            TimeMeasurementStart = other.TimeMeasurementStart;
            TimeLastUpdateRemainingMeasurementTime = other.TimeLastUpdateRemainingMeasurementTime;
            RemainingMeasurementTime = other.RemainingMeasurementTime;
            StartRequested = other.StartRequested;
            StopRequested = other.StopRequested;
            // A fresh array is allocated, so changing the copy's sides does not change the
            // original's array.
            MeasurementSides = new StrictSide[other.MeasurementSides.Count()];
            other.MeasurementSides.CopyTo(MeasurementSides, 0);

            // Only Status is carried into the new MeasurementState.
            State = new MeasurementState
            {
                Status = other.State.Status,
            };
        }

        public IGenericDataObject Copy()
        {
            return new FeedbackMeasurementSystemData(this);
        }
    }
}
