/*
 * Collects a battery serial number for each side in a dialog and saves them as a battery
 * replacement for the active fitting session. Initialize expects a Sideable<bool> state that marks
 * which sides are available. Each side's data validates itself, and the Save command's can-execute
 * check requires every entry in SerialNumbers to be valid. Save passes both values to the
 * replacement manager and then closes. Cancel only closes. Both close through the command with id
 * "CloseBatteriesSerialNumberView".
 */
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.Batteries
{
    [Export(typeof(BatteriesSerialNumberViewModel), IsSingleton = false)]
    public class BatteriesSerialNumberViewModel : PhoenixViewModelBase
    {
        private readonly System.Lazy<IBatteryReplacementManager> batteryReplacementManager;

        [ImportingConstructor]
        public BatteriesSerialNumberViewModel(IViewModelSupport viewModelSupport, System.Lazy<IBatteryReplacementManager> batteryReplacementManager)
            : base(viewModelSupport)
        {
            this.batteryReplacementManager = batteryReplacementManager;

            // Both sides are created up front, so Initialize and the Save check can always read
            // Right and Left.
            this.SerialNumbers = new ObservableSideable<BatterySerialNumberSideData>(viewModelSupport.EventAggregator)
            {
                Right = new BatterySerialNumberSideData {Side = StrictSide.Right },
                Left = new BatterySerialNumberSideData {Side = StrictSide.Left }
            };
        }

        public ObservableSideable<BatterySerialNumberSideData> SerialNumbers { get; }

        public UICommand SaveCommand { get; private set; }

        public override void Initialize(object state)
        {
            base.Initialize(state);
            // The state must be a Sideable<bool>, and anything else fails at this cast. Setting
            // IsAvailable revalidates the side, so an unavailable side counts as valid even with
            // an empty value.
            var availableSides = (Sideable<bool>) state;
            this.SerialNumbers.Right.IsAvailable = availableSides.Right;
            this.SerialNumbers.Left.IsAvailable = availableSides.Left;
        }

        protected override void AddCommands()
        {
            base.AddCommands();
            // Example: Right available with "A1" and Left unavailable and empty makes both sides
            // valid, so Save is enabled.
            this.Commands.Add(new UICommand(this.ExecuteSave, () => this.SerialNumbers.All(serialNumber => serialNumber.IsValid)){Id = "Save", LabelKey = "String.Common.Command.Save.Label", IsPreferred =  true});
            this.Commands.Add(new UICommand(this.ExecuteCancel) { Id = "Cancel", LabelKey = "String.Common.Command.Cancel.Label" });
        }

        /// <summary>
        /// Closing is always allowed and always reports a true dialog result, whether Save or
        /// Cancel led here.
        /// </summary>
        public override bool TryClose()
        {
            this.DialogResult = true;
            return true;
        }

        private void ExecuteSave()
        {
            // Values go through as entered, so an unavailable side may pass a null or blank serial
            // number.
            this.batteryReplacementManager.Value.SaveBatteryReplacement(this.ActiveFittingSessionId, new Sideable<string>{Right = this.SerialNumbers.Right.Value, Left = this.SerialNumbers.Left.Value });
            this.Close();
        }

        private void ExecuteCancel()
        {
            this.Close();
        }

        private void Close()
        {
            this.GetCommand("CloseBatteriesSerialNumberView").Execute(null);
        }
    }
}
