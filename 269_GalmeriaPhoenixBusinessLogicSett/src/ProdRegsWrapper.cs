/*
 * Abstract base for typed value accessors configured from XML by Name, carrying trimmer and
 * restriction lists; subclasses fetch and store sided values and share FindProdRegs for the
 * lookup.
 */
using System;
using System.Xml.Serialization;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine
{

    [XmlInclude(typeof(StringProdRegsWrapper))]
    [XmlInclude(typeof(DoubleProdRegsWrapper))]
    public abstract class ProdRegsWrapper
    {
        public abstract Sideable<ProdRegsValue> GetProdRegs(Sideable<ProdRegsUnit> units);

        public abstract void SetProdRegs(Sideable<ProdRegsUnit> units, Sideable<ProdRegsValue> prodRegs);

        [XmlAttribute]
        public string Name { get; set; }

        [XmlArray("TrimmerWrappers")]
        public TrimmerWrapper[] TrimmerWrappers { get; set; }

        [XmlArray("Restrictions")]
        public Restriction[] Restrictions { get; set; }

        //helpers
        protected ProdRegsValue FindProdRegs<T>(T[] values) where T : ProdRegsValue {
            if (values == null)
                return null;

            Predicate<T> isValue = p => this.Name.Equals(p.Name);
            // Array.Find returns the first entry whose Name equals this wrapper's Name, or null if
            // none does, so duplicates do not throw here.
            var value = Array.Find(values, isValue);
            return value;
        }
    }
}
