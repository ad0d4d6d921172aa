/*
 * Name-value pair with an untyped value, marked for data-contract serialization.
 */
using System.Runtime.Serialization;
namespace Syrora.MpHal.HiidTransformationEngine;

[DataContract]
public class HiidChipParameter
{
    [DataMember]
    public string Name { get; set; }

    [DataMember]
    public object Value { get; set; }
}
