namespace Galmeria.Phoenix.BusinessLogic
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Galmeria.Phoenix.DataDictionary;

    /// <summary>
    /// Model representing the office session
    /// State of the office session, i.e. all high level information that needs to be stored on the server.
    /// As this state is stored in the database between calls, it is kept as minimal as possible.
    /// Care should be taken that this state can always be reconstructed by creating a new office session as long as the client entry id has been cached.
    /// The sole purpose of this state is to notify client side on changes in the high level state that normally do not trigger a Recalculate and Refit call
    /// and to notify client side of message for the user on a new audiogram has been set.
    /// In this case it does not mentioned which settings are different then from the last one, as it can't anymore be determined what that was and
    /// that was injected in a previous office session.
    /// </summary>
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    // ReSharper disable once InconsistentNaming
    public sealed class OfficeSession : IEquatable<OfficeSession>
    {
        /// <summary>
        /// Gets or sets the non personal representation of the database entry corresponding to the client.
        /// </summary>
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "20.2", Comment = "Non personal representation of the database entry corresponding to the client")]
        public string OfficeClientId { get; set; }

        /// <summary>
        /// Gets or sets the administration id of the office session corresponding to the date of the service.
        /// </summary>
        [DataMember(Order = 20)]
        [DataDictionary(ValidFrom = "20.2")]
        public string OfficeSessionId { get; set; }

        /// <summary>
        /// Gets or sets the active audiogram, which is aggregated using the AggregationFunction in GeneralParameters.
        /// </summary>
        [DataMember(Order = 30)]
        [DataDictionary(ValidFrom = "20.2")]
        public string ActiveAudiogram { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the active audiogram is newly set by Audiogram recalculation.
        /// </summary>
        [DataMember(Order = 40)]
        [DataDictionary(ValidFrom = "20.2")]
        public bool IsNewAudiogram { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the predicted recd is newly set by SetPredictedRecdFitting or SetPredictedRecdFromSaved
        /// </summary>
        [DataMember(Order = 50)]
        [DataDictionary(ValidFrom = "20.2")]
        public bool IsNewPredictedRecd { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether re-evaluate is required for measure recd
        /// </summary>
        [DataMember(Order = 60)]
        [DataDictionary(ValidFrom = "20.2")]
        public bool ReevaluateMeasuredRecd { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is the child age group changed
        /// Only to be used to determine whether new non-linear fitting or copying actual audiogram to DPV is required.
        /// </summary>
        [DataMember(Order = 70)]
        [DataDictionary(ValidFrom = "20.2")]
        public bool ChildAgeGroupChanged { get; set; }

        /// <summary>
        /// Gets or sets the "Forward Speech Noise Noise level" in the fitting screen. Only defined in "SetDpvFromSaved".
        /// </summary>
        [DataMember(Order = 80)]
        [DataDictionary(ValidFrom = "23.2")]
        public double? FswAct { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is a new ACT value is set either by clinician or by the speech pipeline
        /// </summary>
        [DataMember(Order = 90)]
        [DataDictionary(ValidFrom = "24.1")]
        public bool IsNewAct { get; set; }

        /// <summary>
        /// The copy.
        /// </summary>
        /// <returns>
        /// The <see cref="OfficeSession"/>.
        /// </returns>
        public OfficeSession Copy()
        {
            // Every member is a string, bool or double?, so copying the values gives a copy that
            // shares nothing mutable with this one.
            return new OfficeSession
            {
                OfficeClientId = OfficeClientId,
                OfficeSessionId = OfficeSessionId,
                ActiveAudiogram = ActiveAudiogram,
                IsNewAudiogram = IsNewAudiogram,
                IsNewPredictedRecd = IsNewPredictedRecd,
                ReevaluateMeasuredRecd = ReevaluateMeasuredRecd,
                ChildAgeGroupChanged = ChildAgeGroupChanged,
                FswAct = FswAct,
                IsNewAct = IsNewAct
            };
        }

        /// <summary>
        /// The equals.
        /// </summary>
        /// <param name="other">
        /// The other.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool Equals(OfficeSession other)
        {
            // An instance never equals null; two null references are handled by object.Equals in
            // the operators.
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            // String.Equals compares ordinally and case-sensitively, with two null strings equal.
            // Equals on FswAct boxes both values, so null equals null and NaN equals NaN, since
            // double.Equals treats NaN as equal to itself where == does not.
            return String.Equals(OfficeClientId, other.OfficeClientId)
                && String.Equals(OfficeSessionId, other.OfficeSessionId)
                && String.Equals(ActiveAudiogram, other.ActiveAudiogram)
                && IsNewAudiogram == other.IsNewAudiogram
                && IsNewPredictedRecd == other.IsNewPredictedRecd
                && ReevaluateMeasuredRecd == other.ReevaluateMeasuredRecd
                && ChildAgeGroupChanged == other.ChildAgeGroupChanged
                && Equals(FswAct, other.FswAct)
                && IsNewAct == other.IsNewAct;
        }

        /// <summary>
        /// The equals.
        /// </summary>
        /// <param name="obj">
        /// The obj.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Because the class is sealed, this is the same as a type test with is.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((OfficeSession)obj);
        }

        /// <summary>
        /// The get hash code.
        /// </summary>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // unchecked lets the multiply by 397 wrap on overflow instead of throwing in a checked
            // build.
            unchecked
            {
                // String hash codes are randomized per process in .NET 8, so this value must not
                // be stored or compared across processes.
                var hashCode = OfficeClientId != null ? OfficeClientId.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ (OfficeSessionId != null ? OfficeSessionId.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (ActiveAudiogram != null ? ActiveAudiogram.GetHashCode() : 0);
                // A bool hashes to 1 or 0; for example hashCode 10 with IsNewAudiogram true gives
                // (10 * 397) ^ 1 = 3971.
                hashCode = (hashCode * 397) ^ IsNewAudiogram.GetHashCode();
                hashCode = (hashCode * 397) ^ IsNewPredictedRecd.GetHashCode();
                hashCode = (hashCode * 397) ^ ReevaluateMeasuredRecd.GetHashCode();
                hashCode = (hashCode * 397) ^ ChildAgeGroupChanged.GetHashCode();
                // A null FswAct hashes like 0.0; the two are unequal under Equals but share a hash
                // code, which is allowed.
                hashCode = (hashCode * 397) ^ FswAct.GetValueOrDefault().GetHashCode();
                hashCode = (hashCode * 397) ^ IsNewAct.GetHashCode();
                // Every field takes part, so an instance must not change while it is a key in a
                // dictionary or set.
                return hashCode;
            }
        }

        /// <summary>
        /// The equals.
        /// </summary>
        /// <param name="left">
        /// The left.
        /// </param>
        /// <param name="right">
        /// The right.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public static bool operator ==(OfficeSession left, OfficeSession right)
        {
            // In this static context Equals resolves to object.Equals, which returns true for two
            // nulls, false for one null, and otherwise calls the override; using == here would
            // recurse.
            return Equals(left, right);
        }

        /// <summary>
        /// The not equals.
        /// </summary>
        /// <param name="left">
        /// The left.
        /// </param>
        /// <param name="right">
        /// The right.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public static bool operator !=(OfficeSession left, OfficeSession right)
        {
            // Defined as the exact negation of == so the two never disagree.
            return !Equals(left, right);
        }
    }
}
