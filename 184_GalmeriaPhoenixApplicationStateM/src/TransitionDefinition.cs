/*
 * Holds the settings of one transition as plain properties, with value equality over five of them:
 * TargetStateId, GuardIds, TriggerId, CommandId and AvailableGuardIds. DecisionStateId, IsAuto,
 * ToOriginalTargetState, ToPreviousState and IsExplicit take no part, so definitions differing
 * only there compare equal and hash alike. GetHashCode mixes the same five fields, keeping equal
 * objects on equal hashes.
 */
using System;

namespace Galmeria.Phoenix.Application.StateMachineEngine
{
    internal class TransitionDefinition
    {
        public string TargetStateId { get; set; }
        public string DecisionStateId { get; set; }
        public string GuardIds { get; set; }
        public string AvailableGuardIds { get; set; }
        public string CommandId { get; set; }
        public bool IsAuto { get; set; }
        public bool ToOriginalTargetState { get; set; }
        public bool ToPreviousState { get; set; }
        public string TriggerId { get; set; }
        public bool IsExplicit { get; set; }

        public bool Equals(TransitionDefinition other)
        {
            if (other == null)
            {
                return false;
            }

            // string.Equals compares ordinally and treats two nulls as equal, so unset fields on
            // both sides match.
            return string.Equals(this.TargetStateId, other.TargetStateId) && string.Equals(this.GuardIds, other.GuardIds) && string.Equals(this.TriggerId, other.TriggerId) && string.Equals(this.CommandId, other.CommandId) && string.Equals(this.AvailableGuardIds, other.AvailableGuardIds);
        }

        public override bool Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (System.Object.ReferenceEquals(this, obj))
            {
                return true;
            }

            // An exact runtime-type match is required, so a subclass instance never equals a base
            // instance through this overload.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals((TransitionDefinition)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null field contributes 0. Each step multiplies the running value by 397 and
                // XORs in the next field's hash, and unchecked lets the multiplication wrap
                // instead of throwing.
                int hashCode = (this.TargetStateId != null ? this.TargetStateId.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.GuardIds != null ? this.GuardIds.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.TriggerId != null ? this.TriggerId.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.CommandId != null ? this.CommandId.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (this.AvailableGuardIds != null ? this.AvailableGuardIds.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
