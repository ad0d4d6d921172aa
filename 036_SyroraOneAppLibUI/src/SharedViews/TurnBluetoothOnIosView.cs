/*
 * A sealed partial view deriving from OneAppVerticalLayout, whose constructor builds its contents
 * by calling InitializeComponent.
 */
namespace Syrora.OneApp.Lib.UI.SharedViews {
    
    
    /// <summary>
    /// TurnBluetoothOnIosView
    /// </summary>
    public sealed partial class TurnBluetoothOnIosView : global::Syrora.OneApp.Lib.UI.VisualLayer.OneAppVerticalLayout {
        
        public TurnBluetoothOnIosView() {
            this.InitializeComponent();
        }
    }
}
