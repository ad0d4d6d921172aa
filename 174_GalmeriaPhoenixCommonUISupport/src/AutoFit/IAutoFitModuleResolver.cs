/*
 * Resolves which REM module an office connection uses and exposes the selected module, an event
 * requesting simulation mode and a cleanup call.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager;
using Galmeria.Phoenix.BusinessLogic.Office;


namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public interface IAutoFitModuleResolver
    {
        RemModuleConfiguration SelectedRemModule { get; }
        event EventHandler SimulationModeRequested;

        void ResolveModuleName(OfficeConnectionKey officeConnection, string setModuleId, string cancelModuleSelectionId, bool isStandalone);
        void Cleanup();
    }
}
