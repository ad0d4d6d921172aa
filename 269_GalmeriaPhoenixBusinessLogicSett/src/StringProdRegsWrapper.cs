/*
 * Reads and writes string-typed ProdRegs values by name on the left and right unit of a Sideable
 * pair, in the same way as the double wrapper.
 */
using System.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine
{
    public class StringProdRegsWrapper : ProdRegsWrapper
    {
        public override Sideable<ProdRegsValue> GetProdRegs(Sideable<ProdRegsUnit> units) {
            var prodRegs = new Sideable<ProdRegsValue>();
            // A null units, side or StringValue array yields null for that side.
            prodRegs.Left = FindProdRegs(units?.Left?.StringValue);
            prodRegs.Right = FindProdRegs(units?.Right?.StringValue);
            return prodRegs;
        }

        public override void SetProdRegs(Sideable<ProdRegsUnit> units, Sideable<ProdRegsValue> prodRegs) {

            // Both sides are processed unconditionally, so every unit and value passed in must be
            // present.
            foreach (var side in new[] { StrictSide.Left, StrictSide.Right }) {
                var unit = units.Value(side);
                var sideProdRegs = prodRegs.Value(side);
                // A value of another type becomes a blank StringProdRegs with only its Name, so
                // the Locator and Value copied below come from that blank.
                var stringProdRegs = sideProdRegs as StringProdRegs ?? new StringProdRegs { Name = sideProdRegs.Name };
                // A missing array is replaced by an empty one before searching.
                unit.StringValue = unit.StringValue ?? new StringProdRegs[0];
                // Lookup is by the incoming value's Name; duplicates throw and an entry with a
                // null Name throws NullReferenceException.
                var unitProdRegs = unit.StringValue.SingleOrDefault(p => p.Name.Equals(sideProdRegs.Name));
                if (unitProdRegs == null) {
                    unitProdRegs = new StringProdRegs();
                    // The grown array replaces the unit's array, since arrays cannot be resized in
                    // place.
                    unit.StringValue = unit.StringValue.Concat(new[] { unitProdRegs }).ToArray();
                }
                unitProdRegs.Name = stringProdRegs.Name;
                unitProdRegs.Locator = stringProdRegs.Locator;
                unitProdRegs.Value = stringProdRegs.Value;
            }
        }
    }
}
