using System;

namespace Galmeria.Phoenix.BusinessLogic.RealEarEngine
{
    /// <summary>
    /// A constant whose value depends on the patient's age in months, one definition per bracket.
    /// </summary>
    internal sealed class AgeConstantDefinition<T> : ConstantValueDefinition<T>
        where T : class
    {
        /// <summary>
        /// Gets or sets the from month.
        /// </summary>
        public int FromMonth { get; set; }

        /// <summary>
        /// Gets or sets the to month.
        /// </summary>
        public int ToMonth { get; set; }

        /// <summary>
        /// Checks if the age designated is in the age bracket defined.
        /// </summary>
        public bool InRange(int ageInMonths)
        {
            // Lower bound inclusive, upper bound exclusive, so brackets 0-12 and 12-24 meet
            // without overlap: age 12 falls only in the second.
            return ageInMonths >= this.FromMonth && ageInMonths < this.ToMonth;
        }

        public override string ToString ()
        {
            // Int32.MaxValue as ToMonth marks an open-ended top bracket, shown without an upper
            // limit.
            if ( this.ToMonth != Int32.MaxValue )
            {
                 return $"Constant {this.Name}. Age bracket {this.FromMonth} - {this.ToMonth}";
            }
            else
            {
                 return $"Constant {this.Name}. Age bracket {this.FromMonth} -> ";
            }
        }
    }
}
