// using AN.DataProtocol;
// using Galmeria.Phoenix.Buisness;
using System;
using System.Runtime.Serialization;
// using AN.ProductConfiguration;
// using Galmeria.NoahLink;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
    /// <summary>
    /// Bundles session state for trimmer engine calls; every property except IgnoreReadOnlyRules is
    /// marked for DataContract serialization.
    /// </summary>
    [DataContract]
    public class TrimmerParameter
    {
        /// <summary>
        /// Leaves ClientData null, so it must be assigned before AgeInMonths or RealEarData is
        /// read.
        /// </summary>
        public TrimmerParameter()
        {
        }

        /// <summary>
        /// A null session gives the same empty object as the parameterless constructor.
        /// </summary>
        public TrimmerParameter(SessionData session)
        {
            if (session != null)
            {
                InstrumentSelection = session.InstrumentSelection;
                HISystemConfiguration = session.HISystemConfiguration;
                // A missing FittingControlState counts as unlinked instead of failing.
                AreProgramsLinked = session.FittingControlState != null && session.FittingControlState.AreProgramsLinked;
                if (session.ClientData != null)
                {
                    // ClientData goes through Copy(), while TemporaryData and GainsBlockedData
                    // take the session's values directly.
                    ClientData = session.ClientData.Copy();
                }
                if (session.TemporaryData != null)
                {
                    TemporaryData = session.TemporaryData;
                }
                if (session.GainsBlockedData != null)
                {
                    GainsBlockedData = session.GainsBlockedData;
                }
            }
        }

        /// <summary>
        /// A read-only pass-through that needs ClientData and its ClinicalPatient to be non-null.
        /// </summary>
        [DataMember]
        public Int32 AgeInMonths { get { return ClientData.ClinicalPatient.AgeInMonths; } }

        /// <summary>
        /// Has the same precondition as AgeInMonths.
        /// </summary>
        [DataMember]
        public Sideable<RealEarData> RealEarData { get { return ClientData.ClinicalPatient.RealEarData; } }

        [DataMember]
        public ClientData ClientData { get; set; }

        [DataMember]
        public Sideable<InstrumentSelectionData> InstrumentSelection { get; set; }

        [DataMember]
        public SystemProdRegs HISystemConfiguration { get; set; }

        [DataMember]
        public GenericSystemData TemporaryData { get; set; }

        [DataMember]
        public Sideable<GainsBlockedData> GainsBlockedData { get; set; }

        [DataMember]
        public Boolean AreProgramsLinked { get; set; }

        /// <summary>
        /// DataContract serialization does not carry this flag.
        /// </summary>
        public Boolean IgnoreReadOnlyRules { get; set; }
    }
}
