/*
 * A ListElement subclass whose constructor just loads its XAML-defined content through
 * InitializeComponent.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;

namespace Syrora.OneApp.Module.PairingFlow.UI.Views;

public partial class HearingAidListElement : ListElement
{
    public HearingAidListElement()
    {
        InitializeComponent();
    }
}
