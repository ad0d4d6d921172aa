/*
 * Chooses between the wired and wireless preselection strategies and delegates to the one matching
 * the last communication device. The choice is made again on every call, so the result depends on
 * which device was used last. Both strategies are resolved lazily, and a strategy is only created
 * when it is first needed.
 */
namespace Galmeria.Phoenix.GenieViews
{
    using System;
    using System.Collections.Generic;
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.Composition;

    [Export(typeof(IPreselector))]
    public class Preselector : IPreselector
    {
        /// <summary>
        /// Injected by the "Wired" and "Wireless" instance keys.
        /// </summary>
        private readonly Lazy<IPreselector> wiredPreselector;
        private readonly Lazy<IPreselector> wirelessPreselector;
        private readonly Lazy<ICommunicationDevicesProvider> communicationDevicesProvider;

        [ImportingConstructor]
        public Preselector(
            [Instance("Wired")] Lazy<IPreselector> wiredPreselector,
            [Instance("Wireless")] Lazy<IPreselector> wirelessPreselector,
            Lazy<ICommunicationDevicesProvider> communicationDevicesProvider)
        {
            this.wiredPreselector = wiredPreselector;
            this.wirelessPreselector = wirelessPreselector;
            this.communicationDevicesProvider = communicationDevicesProvider;
        }

        public bool UpdatePreselection(IReadOnlyCollection<Utils.InstrumentData> instruments, bool fullDetection)
        {
            // Any device that does not report itself as wireless is handled by the wired strategy.
            if (!this.communicationDevicesProvider.Value.LastCommunicationDevice.IsWireless)
            {
                return this.wiredPreselector.Value.UpdatePreselection(instruments, fullDetection);
            }
            else
            {
                return this.wirelessPreselector.Value.UpdatePreselection(instruments, fullDetection);
            }
        }
    }
}
