/*
 * Base for binaural local-controls overview data, holding per-side control usage, push-button
 * variants, instrument presence and lazily resolved services. Derived classes must call
 * InitializeBase, which reads binaural compatibility from the local-controls service and installs
 * empty child data for the left side, the right side and Synchronize. IsEnabled derives per-side
 * enabled flags from LocalControlUsage.
 */
namespace Galmeria.Phoenix.CommonUI.Support.LocalControls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public abstract class LocalControlsOverviewBase : BinauralHeaderedHierarchicalUIData
    {
        public Sideable<LocalControlUse[]> LocalControlUsage { get; } = new Sideable<LocalControlUse[]>();

        public Sideable<PushButtonVariant> PushButtonVariants { get; } = new Sideable<PushButtonVariant>();

        public ObservableSideable<bool> HasInstrument { get; } = new ObservableSideable<bool>();        

        protected Lazy<ISelectionSupport> SelectionSupport { get; }

        protected Lazy<IPhoenixStringResolver> PhoenixStringResolver { get; }

        protected Lazy<ILocalControlsSupport> LocalControlsSupport { get; }

        /// <summary>
        /// Only the sides whose HasInstrument value is true.
        /// </summary>
        protected IEnumerable<StrictSide> SidesWithInstrument => this.HasInstrument.Sides.Where(side => this.HasInstrument[side]);

        protected LocalControlsOverviewBase(
            Lazy<ISelectionSupport> selectionSupport, 
            Lazy<IPhoenixStringResolver> stringResolver, 
            Lazy<ILocalControlsSupport> localControlsSupport)
        {
            this.SelectionSupport = selectionSupport;
            this.PhoenixStringResolver = stringResolver;
            this.LocalControlsSupport = localControlsSupport;                                  
        }

        protected void InitializeBase()
        {            
            // Forces the lazy service to be created, so InitializeBase must run only once that
            // service can be resolved.
            this.BinauralCompatibleInstruments = this.LocalControlsSupport.Value.BinauralPbCompatibleInstruments;            

            foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
            {
                this[side] = new HierarchicalUIData();
            }

            this.Synchronize = new HierarchicalUIData();
        }

        public Sideable<bool> IsEnabled
        {
            get
            {
                var isEnabled = new Sideable<bool>();
                // A side is enabled when its usage array has any entry other than Off; a null or
                // empty array gives false. Each read builds a new Sideable, so writing to the
                // result changes nothing.
                isEnabled.Left = this.LocalControlUsage.Value(StrictSide.Left)?.Any(localControlUsage => localControlUsage != LocalControlUse.Off) ?? false;
                isEnabled.Right = this.LocalControlUsage.Value(StrictSide.Right)?.Any(localControlUsage => localControlUsage != LocalControlUse.Off) ?? false;
                return isEnabled;
            }
        }

        public bool BinauralCompatibleInstruments { get; private set; }
    }
}
