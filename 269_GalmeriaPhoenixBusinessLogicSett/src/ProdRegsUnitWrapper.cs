/*
 * Names one ProdRegsUnit and holds the value wrappers that act inside it; GetProdRegsUnit picks
 * the unit with this Name from each side.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine
{
    public class ProdRegsUnitWrapper
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlArray("ProdRegsWrappers")]
        [XmlArrayItem(typeof(StringProdRegsWrapper))]
        [XmlArrayItem(typeof(DoubleProdRegsWrapper))]
        public ProdRegsWrapper[] ProdRegsWrappers { get; set; }

        public Sideable<ProdRegsUnit> GetProdRegsUnit(Sideable<ProdRegsUnit[]> prodRegsUnits) {
            var unit = new Sideable<ProdRegsUnit>();
            // Null entries are skipped, a duplicate name throws, and a null Name throws once a
            // non-null entry is compared.
            unit.Left = prodRegsUnits?.Left?.SingleOrDefault(p => p != null && this.Name.Equals(p.Name));
            unit.Right = prodRegsUnits?.Right?.SingleOrDefault(p => p != null && this.Name.Equals(p.Name));
            return unit;
        }
    }
}
