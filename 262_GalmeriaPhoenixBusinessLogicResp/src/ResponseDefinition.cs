/*
 * Serializable description of one response: curve, response and stimulus type, stimulus level,
 * side, program slot, incidence angle, grid and generation index. It has value equality so it can
 * serve as a hash key. Every member must match exactly except Stimuli, which matches within 0.1.
 * The hash leaves Stimuli out to stay consistent with that tolerance. Copy builds a new instance
 * with the same member values.
 */
using System;
using System.Runtime.Serialization;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.BusinessLogic.ResponseEngine;

namespace Galmeria.Phoenix.BusinessLogic.ResponseManager
{
    [DataContract]
    [SessionDataContractAttribute]
    public sealed class ResponseDefinition : IEquatable<ResponseDefinition>
    {
        [DataMember]
        public CurveType CurveType { get; set; }
        [DataMember]
        public ResponseType ResponseType { get; set; }
        [DataMember]
        public StimuliType StimuliType { get; set; }
        [DataMember]
        public double Stimuli { get; set; }
        [DataMember]
        public StrictSide Side { get; set; }
        [DataMember]
        public ProgramSlot Program { get; set; }
        [DataMember]
        public FreeFieldAngle StimuliIncidenceAngle { get; set; }
        [DataMember]
        public BroadbandGrid BroadbandGrid { get; set; }
        [DataMember]
        public int GenerationIndex { get; set; }

        /// <summary>
        /// Member-wise copy, so the result compares equal to this instance under Equals.
        /// </summary>
        public ResponseDefinition Copy()
        {
            return new ResponseDefinition()
            {
                CurveType = this.CurveType,
                ResponseType = this.ResponseType,
                StimuliType = this.StimuliType,
                Stimuli = this.Stimuli,
                Side = this.Side,
                Program = this.Program,
                StimuliIncidenceAngle = this.StimuliIncidenceAngle,
                BroadbandGrid = this.BroadbandGrid,
                GenerationIndex = this.GenerationIndex
            };
        }

        public bool Equals(ResponseDefinition other)
        {
            if (other is null)
            {
                return false;
            }

            // Stimuli uses an absolute tolerance of 0.1 instead of ==. For example, 65.0 and 65.08
            // differ by 0.08 and match, while 65.0 and 65.2 differ by 0.2 and do not.
            return (ResponseType == other.ResponseType)
                && (CurveType == other.CurveType)
                && (StimuliType == other.StimuliType)
                && (Math.Abs(Stimuli - other.Stimuli) <= 0.1)
                && (Side == other.Side)
                && (Program == other.Program)
                && (StimuliIncidenceAngle == other.StimuliIncidenceAngle)
                && (BroadbandGrid == other.BroadbandGrid)
                && (GenerationIndex == other.GenerationIndex);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact type check. Because the class is sealed, any non-null ResponseDefinition
            // passes, so the cast below cannot fail.
            if (obj.GetType() != GetType()) return false;
            return Equals((ResponseDefinition)obj);
        }

        public override int GetHashCode()
        {
            // Combines every member except Stimuli by multiplying by 397 and XOR-ing. unchecked
            // lets the products wrap on overflow instead of throwing. Omitting Stimuli keeps
            // definitions that match only through the 0.1 tolerance in the same hash bucket.
            unchecked
            {
                int hashCode = (int)this.ResponseType;
                hashCode = (hashCode * 397) ^ (int)CurveType;
                hashCode = (hashCode * 397) ^ (int)StimuliType;
                hashCode = (hashCode * 397) ^ (int)Side;
                hashCode = (hashCode * 397) ^ (int)Program;
                hashCode = (hashCode * 397) ^ (int)StimuliIncidenceAngle;
                hashCode = (hashCode * 397) ^ (int)BroadbandGrid;
                hashCode = (hashCode * 397) ^ this.GenerationIndex;
                return hashCode;
            }
        }

        public static bool operator ==(ResponseDefinition left, ResponseDefinition right)
        {
            // Uses the static object.Equals, which returns true for two nulls or the same
            // reference and false when only one side is null. Otherwise it defers to the Equals
            // override above.
            return Equals(left, right);
        }

        public static bool operator !=(ResponseDefinition left, ResponseDefinition right)
        {
            return !Equals(left, right);
        }
    }
}
