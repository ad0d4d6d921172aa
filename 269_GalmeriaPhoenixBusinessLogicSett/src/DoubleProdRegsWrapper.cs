/*
 * Reads and writes double-typed ProdRegs values by name on both the left and right unit of a
 * Sideable pair.
 */
using System.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine
{
    public class DoubleProdRegsWrapper : ProdRegsWrapper
    {
        public override Sideable<ProdRegsValue> GetProdRegs(Sideable<ProdRegsUnit> units) {
            var prodRegs = new Sideable<ProdRegsValue>();
            // A null units, side or DoubleValue array gives null for that side.
            prodRegs.Left = FindProdRegs(units?.Left?.DoubleValue);
            prodRegs.Right = FindProdRegs(units?.Right?.DoubleValue);
            return prodRegs;
        }

        /// <summary>
        /// Both sides are always processed, so units, both of its units and both prodRegs values
        /// must be non-null.
        /// </summary>
        public override void SetProdRegs(Sideable<ProdRegsUnit> units, Sideable<ProdRegsValue> prodRegs) {

            foreach (var side in new[] { StrictSide.Left, StrictSide.Right }) {
                var unit = units.Value(side);
                var sideProdRegs = prodRegs.Value(side);
                // A value of another type is replaced by a blank DoubleProdRegs carrying only its
                // Name, so Locator and Value are written from that blank object.
                var doubleProdRegs = sideProdRegs as DoubleProdRegs ?? new DoubleProdRegs { Name = sideProdRegs.Name };
                // A null array becomes empty so the lookup and append below can run.
                unit.DoubleValue = unit.DoubleValue ?? new DoubleProdRegs[0];
                // Matching uses the incoming value's Name; two entries with that name make
                // SingleOrDefault throw.
                var unitProdRegs = unit.DoubleValue.SingleOrDefault(p => p.Name.Equals(sideProdRegs.Name));
                if (unitProdRegs == null) {
                    unitProdRegs = new DoubleProdRegs();
                    // Arrays have fixed size, so appending builds a new array and reassigns it to
                    // the unit.
                    unit.DoubleValue = unit.DoubleValue.Concat(new[] { unitProdRegs }).ToArray();
                }
                unitProdRegs.Name = doubleProdRegs.Name;
                unitProdRegs.Locator = doubleProdRegs.Locator;
                unitProdRegs.Value = doubleProdRegs.Value;
            }
        }
    }
}
