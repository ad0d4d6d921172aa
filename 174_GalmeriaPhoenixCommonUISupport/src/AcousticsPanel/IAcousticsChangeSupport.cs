/*
 * Compares a side's current acoustic options with its initial ones, either as a yes/no answer or
 * as combinable change flags.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;

namespace Galmeria.Phoenix.CommonUI.Support.AcousticsPanel
{
    public interface IAcousticsChangeSupport
    {
        bool AreAcousticsDifferent(IEnumerable<AcousticOption> current, IEnumerable<AcousticOption> initial);

        AcousticChangeTypes DetermineChangeType(AcousticOption[] options, AcousticOption[] initialOptions);
    }
}
