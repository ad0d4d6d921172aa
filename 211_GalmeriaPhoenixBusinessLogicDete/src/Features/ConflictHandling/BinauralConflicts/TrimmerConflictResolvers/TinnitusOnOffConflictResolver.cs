/*
 * Resolves the tinnitus on/off part of a left/right trimmer conflict as one link in a chain of
 * resolvers. When the resolution side holds the Technical TinnitusOnOff trimmer, it removes that
 * trimmer from both sides. It then adds the local-control tinnitus volume on/off trimmers found
 * for that side and executes all of them with their current values through the trimmer engine. The
 * remaining conflicts go to NextResolver, and matrix trimmer conflicts are forwarded untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager.BinauralConflicts.TrimmerConflictResolvers;
using Galmeria.Phoenix.BusinessLogic.SelectionEngine;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager.Features.ConflictHandling.BinauralConflicts.TrimmerConflictResolvers
{
    public class TinnitusOnOffConflictResolver : ITrimmerConflictResolver
    {
        private readonly string TechnicalUnit = "Technical";
        private readonly string TinnitusOnOffName = "TinnitusOnOff";
        
        /// <summary>
        /// Next link in the chain; a null value makes this resolver the last one.
        /// </summary>
        public ITrimmerConflictResolver NextResolver { get; }
        private ITrimmerEngine TrimmerEngine { get; }
        private ILogging Logging { get; }

        public TinnitusOnOffConflictResolver(
            ITrimmerEngine trimmerEngine,
            ITrimmerConflictResolver nextResolver,
            ILogging logging)
        {
            this.NextResolver = nextResolver;
            this.TrimmerEngine = trimmerEngine;
            this.Logging = logging;
        }

        public void ResolveConflict(SessionData sessionData, Sideable<Trimmer[]> conflicts, StrictSide? resolutionSide)
        {
            // Both sides must be present and have the same length; otherwise the chain stops here
            // and no later resolver runs.
            if (conflicts.HasBoth() == false || conflicts.Left.Length != conflicts.Right.Length)
            {
                this.Logging.Warn("Left and right conflict collection is out of sync!");
                return;
            }

            // With no conflicts there is nothing to pass on, so the chain also ends here.
            if (conflicts.Left.Length == 0)
            {
                return;
            }
            
            // Deconstruct trimmer conflicts
            var filteredConflicts = new Sideable<List<Trimmer>>{ Left = conflicts.Left.ToList(), Right = conflicts.Right.ToList() };

            // A null resolutionSide falls back to the enum's default value.
            var resolutionSideValue = resolutionSide.GetValueOrDefault();

            var selectedSideTrimmers = filteredConflicts.Value(resolutionSideValue)
                .Where(x => x.Locator.Unit == this.TechnicalUnit && x.Locator.Name == this.TinnitusOnOffName)
                .ToList();

            if (selectedSideTrimmers.Any())
            {
                // Removing the matched trimmer from both lists keeps later resolvers from handling
                // it again; e.g. Left [TinnitusOnOff, A] and Right [TinnitusOnOff, A] leave [A]
                // and [A].
                foreach (var side in conflicts.StrictSides())
                {
                    filteredConflicts.Value(side).RemoveAll(x => x.Locator.Unit == this.TechnicalUnit && x.Locator.Name == this.TinnitusOnOffName);
                }

                var parameter = new TrimmerParameter(sessionData);

                var locator = this.TrimmerEngine.QueryTrimmerLocator(
                    parameter,
                    new[]
                        {
                            FormattableString.Invariant($"SystemPart=HearingInstrument\\Side={resolutionSideValue}\\Unit=LocalControl\\Name=TinnitusVolumeControlOnOff")
                        }
                );
                
                // These trimmers are appended so the local-control setting is executed together
                // with the TinnitusOnOff trimmer.
                var addedTrimmers = this.TrimmerEngine.GetTrimmers(parameter, locator).ToList();
                
                selectedSideTrimmers.AddRange(addedTrimmers);

                var executeActions = new List<TrimmerAction>();
                // Each action writes back the trimmer's own current value, so the resolution
                // side's state is what gets executed.
                foreach (var localControlTrimmer in selectedSideTrimmers)
                {
                    var action = new TrimmerAction
                    {
                        Locator = localControlTrimmer.Locator,
                        Value = localControlTrimmer.Value
                    };
                    
                    executeActions.Add(action);
                }

                this.TrimmerEngine.Execute(parameter, executeActions.ToArray());
            }

            // Runs whether or not a tinnitus trimmer was found, with fresh arrays built from the
            // filtered lists.
            this.NextResolver?.ResolveConflict(
                sessionData,
                new Sideable<Trimmer[]> { Left = filteredConflicts.Left.ToArray(), Right = filteredConflicts.Right.ToArray() },
                resolutionSide
            );
        }
        
        /// <summary>
        /// Matrix trimmers are not inspected here.
        /// </summary>
        public void ResolveConflict(SessionData sessionData, Sideable<MatrixTrimmer[]> conflicts, StrictSide? resolutionSide)
        {
            this.NextResolver?.ResolveConflict(sessionData, conflicts, resolutionSide);
        }
    }
}
