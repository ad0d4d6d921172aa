/*
 * A single-instance marker type; the private constructor leaves Value as its only instance.
 */
namespace Galmeria.Phoenix.BusinessLogic
{
    public sealed class UnitType
    {
        public static readonly UnitType Value = new();
        private UnitType() {}
    }
}
