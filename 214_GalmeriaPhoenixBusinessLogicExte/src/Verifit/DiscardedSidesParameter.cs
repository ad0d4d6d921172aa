/*
 * Carries a per-side bool flag as a serializable session data object, and Copy produces a new
 * instance that does not share the source's Sideable.
 */
using System;
using System.Runtime.Serialization;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    [DataContract]
    [SessionDataContract]
    public class DiscardedSidesParameter : IGenericDataObject
    {
        public const string Name = "DiscardedSidesParameter";

        [DataMember]
        public Sideable<bool> DiscardedSides { get; set; }

        public IGenericDataObject Copy()
        {
            var result = new DiscardedSidesParameter();
            if (DiscardedSides is not null)
            {
                result.DiscardedSides = new Sideable<bool>() { Left = false, Right = false };
                // A null DiscardedSides stays null in the copy. Otherwise both sides are preset to
                // false, then each StrictSide value is copied over.
                foreach (StrictSide side in Enum.GetValues(typeof(StrictSide)))
                {
                    result.DiscardedSides.Assign(side, DiscardedSides.Value(side));
                }
            }
            return result;
        }
    }
}
