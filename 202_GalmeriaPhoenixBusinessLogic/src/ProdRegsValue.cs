/*
 * Base for named product register values, carrying a name and a locator and defining equality and
 * copying for every value kind. Equals is sealed: it compares Name and Locator, then calls the
 * virtual ValueEquals. Subclasses override ValueEquals to compare their own Value after this class
 * confirms both objects share a runtime type. Subclasses override DeepCopy so a caller holding the
 * base type still gets a copy of the right kind. Locator is excluded from serialization and
 * travels as text through Path.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Service = "Godzilla", Type = "Data", DataSensitivity = Sensitivity.None)]
    public class ProdRegsValue
    {
        [DataMember(Order = 10, IsRequired = true)]
        [DataDictionary(
            Comment =
                "Name of Data contents, Issues were raised regarding this, to determine exact type of content and sensitivities. " +
                "Investigation was carried out and none of it is sent with elements that make it personal data",
            ValidFrom = "20.2")]
        public string Name { get; set; }

        [DataMember(Order = 20, IsRequired = true)]
        [Obsolete("This is for serialization purposes only. Use the Locator property instead.")]
        [IgnoreInComparison("Redundant", "Locator")]
        [DataDictionary(ValidFrom = "20.2")]
        public string Path
        {
            get { return Locator?.ToString(); }
            // Assigning Path replaces Locator with whatever HiProdRegsLocator.Parse returns for
            // the text.
            set { Locator = HiProdRegsLocator.Parse(value); } // No `value` validation again
        }

        [IgnoreDataMember]
        [XmlIgnore]
        [DataDictionaryValidateIgnore("XmlIgnore prevents it from being transferred to Godzilla")]
        public HiProdRegsLocator Locator { get; set; }

        public sealed override bool Equals(object obj)
        {
            var prodRegs = obj as ProdRegsValue;
            if (prodRegs == null) return false;

            return Name == prodRegs.Name && Locator == prodRegs.Locator && ValueEquals(prodRegs);
        }

        public virtual bool ValueEquals(ProdRegsValue other)
        {
            if (ReferenceEquals(this, other)) return true;

            // Objects of different subclasses are never value-equal, and a null other yields false
            // because its type reads as null.
            return other?.GetType() == GetType();
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (((Name?.GetHashCode() ?? 0)*23) ^ (Locator?.GetHashCode() ?? 0));
            }
        }

        public ProdRegsValue()
        {
            Name = String.Empty;
            Locator = new HiProdRegsLocator();
        }

        public ProdRegsValue(ProdRegsValue source)
        {
            // With a null source, Name and Locator stay null rather than taking the empty defaults
            // of the parameterless constructor.
            if (source != null)
            {
                Name = source.Name;
                Locator = source.Locator;
            }
        }

        public virtual ProdRegsValue DeepCopy()
        {
            return new ProdRegsValue(this);
        }
    }
}
