/*
 * A command that carries a slot configuration and a side set, and tests whether another
 * configuration and side set are equivalent. Program and rationale match by reference or by Name;
 * sides match only on whether Left and Right are present.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ProgramManager
{
    public class ProgramData : UICommand
    {
        public SlotConfiguration SlotConfiguration { get; private set; }
        public StrictSide[] Sides { get; private set; }

        public ProgramData(Action execute, ProgramTemplate program, Rationale rationale, StrictSide[] sides, Func<bool> canExecute = null)
            : base(execute, canExecute)
        {
            SlotConfiguration = new SlotConfiguration
            {
                ProgramValue = program,
                RationaleValue = rationale
            };
            Sides = sides;
        }

        public bool Matches(SlotConfiguration slotConfiguration, StrictSide[] sides)
        {
            // A null configuration matches only when this command holds no program; rationale and
            // sides are then ignored.
            if (slotConfiguration == null)
            {
                return SlotConfiguration.ProgramValue == null;
            }

            return Matches(slotConfiguration.ProgramValue)
                && Matches(slotConfiguration.RationaleValue)
                && Matches(sides);
        }

        private bool Matches(ProgramTemplate programToMatch)
        {
            // The same reference matches, including both null. Exactly one null never matches;
            // otherwise Names are compared.
            if (programToMatch == SlotConfiguration.ProgramValue)
            {
                return true;
            }
            if (programToMatch != null && SlotConfiguration.ProgramValue != null)
            {
                return programToMatch.Name == SlotConfiguration.ProgramValue.Name;
            }
            return false;
        }

        private bool Matches(Rationale rationaleToMatch)
        {
            // Same rules as the program comparison: the same reference or both null match, one
            // null fails, otherwise Names decide.
            if (rationaleToMatch == SlotConfiguration.RationaleValue)
            {
                return true;
            }
            if (rationaleToMatch != null && SlotConfiguration.RationaleValue != null)
            {
                return rationaleToMatch.Name == SlotConfiguration.RationaleValue.Name;
            }
            return false;
        }

        private bool Matches(StrictSide[] sidesToMatch)
        {
            // Two null arrays match; exactly one null array fails in the two-array overload.
            if (Sides == null && sidesToMatch == null)
            {
                return true;
            }

            return Matches(Sides, sidesToMatch);
        }

        private bool Matches(StrictSide[] sides1, StrictSide[] sides2)
        {
            if (sides1 == null || sides2 == null)
            {
                return false;
            }

            // Compares only whether Left and Right are present, so order and duplicates do not
            // matter. For example, [Right, Left] matches [Left, Right, Left].
            return sides1.Contains(StrictSide.Left) == sides2.Contains(StrictSide.Left)
                && sides1.Contains(StrictSide.Right) == sides2.Contains(StrictSide.Right);
        }
    }
}
