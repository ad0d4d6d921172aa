using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.CoreDump
{
    /// <summary>
    /// Enumeration of the possible value formats. 
    /// </summary>
    [DataContract]
    public enum ValueFormat
    {
        /// <summary>
        /// Gets/sets representation of UIData/ FittingData dictionaries. This is the simplest value format in which you just request the explv of
        /// the dataflow model predicate representing value. It is highly performant and closest to the internal representation of the value within Phoenix.
        /// </summary>
        [EnumMember]
        Simple,

        /// <summary>
        /// <para>Gets/sets representation of UIData/ FittingData dictionaries in a free format where the whole UIData/FittingData object isn't to be empty.
        /// (i.e. optional entries of the UIData/FittingData dictionaries may be missing)</para>
        /// <para>-lookup by distinguisher, i.e. request: left, response: (left-SoundProcessor, sph-(left-Audiogram, 10000hz))</para>
        /// <para>  EnrichedResponse : represent all (most also the ones that are default) optional entries - query: SELECT *</para>
        /// <para>  EnrichedQueryableResponse : query contains entries that are mandatory and selected by the user optional</para>
        /// <para>        per default the ones that are most members of a particular entry: e.g. gain = request for medium and high input</para>
        /// </summary>
        [EnumMember]
        Enriched,

        /// <summary>
        /// <para>Gets/sets representation of UIData/ FittingData dictionaries in a free format where the whole UIData/FittingData object isn't to be empty.
        /// (i.e. optional entries of the UIData/FittingData dictionaries may be missing)</para>
        /// <para>-lookup by distinguisher, i.e. request: right, left, higherGainGlobalMinimum, response: (etc)</para>
        /// <para>  EnrichedResponse : represent all (most also the ones that are default) optional entries - query: SELECT *</para>
        /// <para>  EnrichedQueryableResponse : query contains entries that are mandatory and selected by the user optional</para>
        /// <para>        per default the ones that are most members of a particular entry(e.g. gain = request for medium and high input)</para>
        /// </summary>
        [EnumMember]
        EnrichedQueryable,
        UnitAndValue,
        Text = 4,
        Integer = 5,
        Float = 6
    }
}
