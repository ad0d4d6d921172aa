/*
 * Declares a two-step contract: collect conflict details for an instrument configuration, then
 * render those details as text for a named side.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.SelectionEngine
{
    public interface IDevelopmentModelSelectionEngine
    {
        DevelopmentModelConflictDetails GetInstrumentConflictDetails(HipcConfiguration hipcConfiguration);

        String GetInstrumentConflictInfo(String side, DevelopmentModelConflictDetails details);
    }
}
