/*
 * Carries the continue callback and the per-side connect conflict types, both as settable
 * properties, for showing conflicts between selected instruments.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps
{
    public class ShowSelectedInstrumentsConflictCommandInput
    {
        /// <inheritdoc cref="ShowSelectedInstrumentConflictCommandInput.ContinueCallback"/>
        public Action ContinueCallback { get; set; }

        /// <inheritdoc cref="ShowSelectedInstrumentConflictCommandInput.Conflicts"/>
        public ReadOnlySideable<ConnectConflictType[]> Conflicts { get; set; }
    }
}
