using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;
// using Galmeria.Phoenix.LanguageExtensions;

namespace Galmeria.Phoenix;

/// <summary>
/// This class defines the structure of the data dictionary.
/// It allows for recursion to add properties to an object called Property. 
/// Property can be values or List of type value, or class of type Property. 
/// </summary>
[DataContract]
[SessionDataContract]
[KnownType(typeof(BooleanProperty))]
[KnownType(typeof(StringProperty))]
[KnownType(typeof(SpectrumProperty))]
[KnownType(typeof(DoubleProperty))]
[KnownType(typeof(VectorDoubleProperty))]
[KnownType(typeof(MatrixDoubleProperty))]
[KnownType(typeof(IntProperty))]
[KnownType(typeof(VectorIntProperty))]
[KnownType(typeof(MatrixIntProperty))]
[KnownType(typeof(DateTimeProperty))]
[KnownType(typeof(VersionProperty))]
[KnownType(typeof(UIntProperty))]
[KnownType(typeof(VectorStringProperty))]
[KnownType(typeof(DictionaryProperty))]
[DataDictionary(Type = "Data", Service = "Godzilla", DataSensitivity = Sensitivity.NonPersonalData)]
public abstract class PropertyBase
{
    /// <summary>
    /// Only Name is a data member here; each concrete kind carries its value in its own members and
    /// must be listed as a KnownType above, or a serializer reading it through a PropertyBase
    /// reference will reject it.
    /// </summary>
    [DataDictionary(ValidFrom = "20.2",
        Comment =
            "Issues were raised regarding this, to determine exact type of content and sensitivities. Investigation was carried out and none of it is sent with elements that make it personal data. This is the name of the property. All other property types in this group derive from this base type.")]
    [DataMember]
    public string Name { get; set; }

    /// <summary>
    /// Each kind returns a new instance of its own type, so callers can edit the result without
    /// touching the original.
    /// </summary>
    public abstract PropertyBase Copy();
    public abstract override string ToString();

    /// <summary>
    /// Required for deserialisation
    /// </summary>
    protected PropertyBase() { }

    /// <summary>
    /// Name is not checked, so null or empty names are stored as given.
    /// </summary>
    protected PropertyBase(string name)
    {
        Name = name;
    }
}
