/*
 * Fields for the root, the two value labels and the left and right volume controls, which
 * code-behind reaches by name.
 */
using Syrora.OneApp.Lib.UI.VisualLayer;

namespace Syrora.OneApp.Module.RemoteControl.UI.Volume;

/// <summary>The elements InitializeComponent (VolumeControlsContainer.cs) builds and names.</summary>
public partial class VolumeControlsContainer
{
    private VolumeControlsContainer Root;

    private WrapperLayout LeftValueLabel;

    private WrapperLayout RightValueLabel;

    private VolumeControl VolumeControlLeft;

    private VolumeControl VolumeControlRight;
}
