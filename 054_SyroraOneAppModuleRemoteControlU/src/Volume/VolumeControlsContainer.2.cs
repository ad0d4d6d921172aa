/*
 * Declares the bindable properties of a grid-based volume container: three volume values (left,
 * right and merged), the volume source, a split flag and three commands. Each CLR property reads
 * and writes through its BindableProperty with GetValue and SetValue, so bindings, styles and
 * direct assignments all share one store. The static constructor registers all eight properties.
 * Each one gets a one-way default binding mode and no validation or coercion, and only IsSplit has
 * a change callback. Because the registrations run in the static constructor, they are in place
 * before any instance reads or writes a property.
 */
namespace Syrora.OneApp.Module.RemoteControl.UI.Volume;

public partial class VolumeControlsContainer : Microsoft.Maui.Controls.Grid
{
    /// <summary>
    /// Property type: <see cref="global::Syrora.OneApp.Module.RemoteControl.Core.SoundControl.VolumeBindable"/>
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Bindables.Maui.MauiPropertyGenerator", "1.4.1.0")]
    public global::Syrora.OneApp.Module.RemoteControl.Core.SoundControl.VolumeBindable Left
    {
        // Reads through LeftProperty, so the value may come from a binding, a style or a direct
        // set. It is null until something assigns it, because the registered default is null.
        get
        {
            return (global::Syrora.OneApp.Module.RemoteControl.Core.SoundControl.VolumeBindable)GetValue(LeftProperty);
        }
        set
        {
            // Writes go through SetValue so bound listeners see the change. No validation or
            // coercion is registered, so any VolumeBindable, including null, is stored as given.
            SetValue(LeftProperty, value);
        }
    }
    
    /// <summary>
    /// Property type: <see cref="global::Syrora.OneApp.Module.RemoteControl.Core.SoundControl.VolumeBindable"/>
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Bindables.Maui.MauiPropertyGenerator", "1.4.1.0")]
    public global::Syrora.OneApp.Module.RemoteControl.Core.SoundControl.VolumeBindable Right
    {
        // Same pattern as Left, backed by RightProperty with a null default.
        get
        {
            return (global::Syrora.OneApp.Module.RemoteControl.Core.SoundControl.VolumeBindable)GetValue(RightProperty);
        }
        set
        {
            SetValue(RightProperty, value);
        }
    }
    
    /// <summary>
    /// Property type: <see cref="global::Syrora.OneApp.Module.RemoteControl.Core.SoundControl.VolumeBindable"/>
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Bindables.Maui.MauiPropertyGenerator", "1.4.1.0")]
    public global::Syrora.OneApp.Module.RemoteControl.Core.SoundControl.VolumeBindable Merged
    {
        // Backed by MergedProperty. Like Left and Right, it holds a VolumeBindable that starts out
        // null.
        get
        {
            return (global::Syrora.OneApp.Module.RemoteControl.Core.SoundControl.VolumeBindable)GetValue(MergedProperty);
        }
        set
        {
            SetValue(MergedProperty, value);
        }
    }
    
    /// <summary>
    /// Property type: <see cref="global::Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume.VolumeSource"/>
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Bindables.Maui.MauiPropertyGenerator", "1.4.1.0")]
    public global::Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume.VolumeSource VolumeSource
    {
        // The cast to an enum works before any assignment because, for a value type, a null
        // default is replaced by default(VolumeSource) when the property is registered.
        get
        {
            return (global::Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume.VolumeSource)GetValue(VolumeSourceProperty);
        }
        set
        {
            SetValue(VolumeSourceProperty, value);
        }
    }
    
    /// <summary>
    /// Property type: <see cref="global::System.Boolean"/>
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Bindables.Maui.MauiPropertyGenerator", "1.4.1.0")]
    public bool IsSplit
    {
        // Reads false until set, since the null default becomes default(bool) for this value type.
        get
        {
            return (bool)GetValue(IsSplitProperty);
        }
        // Setting a different value runs OnIsSplitPropertyChanged, the only change callback among
        // these properties. Setting the same value again does not run it.
        set
        {
            SetValue(IsSplitProperty, value);
        }
    }
    
    /// <summary>
    /// Property type: <see cref="global::System.Windows.Input.ICommand"/>
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Bindables.Maui.MauiPropertyGenerator", "1.4.1.0")]
    public global::System.Windows.Input.ICommand VolumeChangeCommand
    {
        // Holds the command supplied by the host. Nothing in this part executes it, and it is null
        // until assigned.
        get
        {
            return (global::System.Windows.Input.ICommand)GetValue(VolumeChangeCommandProperty);
        }
        set
        {
            SetValue(VolumeChangeCommandProperty, value);
        }
    }
    
    /// <summary>
    /// Property type: <see cref="global::System.Windows.Input.ICommand"/>
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Bindables.Maui.MauiPropertyGenerator", "1.4.1.0")]
    public global::System.Windows.Input.ICommand MuteCommand
    {
        // Backed by MuteCommandProperty, and null until a binding or caller supplies a command.
        get
        {
            return (global::System.Windows.Input.ICommand)GetValue(MuteCommandProperty);
        }
        set
        {
            SetValue(MuteCommandProperty, value);
        }
    }
    
    /// <summary>
    /// Property type: <see cref="global::System.Windows.Input.ICommand"/>
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Bindables.Maui.MauiPropertyGenerator", "1.4.1.0")]
    public global::System.Windows.Input.ICommand DisconnectedTapCommand
    {
        // Backed by DisconnectedTapCommandProperty, and null until assigned.
        get
        {
            return (global::System.Windows.Input.ICommand)GetValue(DisconnectedTapCommandProperty);
        }
        set
        {
            SetValue(DisconnectedTapCommandProperty, value);
        }
    }
    
    /// <summary>
    /// Registers all eight properties once per type. The wrappers above read these fields, so they
    /// must be assigned here before any instance is used.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Bindables.Maui.MauiPropertyGenerator", "1.4.1.0")]
    static VolumeControlsContainer()
    {
        // After the name and the two types, the arguments are default value, default binding mode,
        // validate, property changed, property changing, coerce and default value creator. Here
        // only the default mode is set.
        LeftProperty = global::Microsoft.Maui.Controls.BindableProperty.Create(
            "Left",
            typeof(global::Syrora.OneApp.Module.RemoteControl.Core.SoundControl.VolumeBindable),
            typeof(VolumeControlsContainer),
            null,
            global::Microsoft.Maui.Controls.BindingMode.OneWay,
            null,
            null,
            null,
            null,
            null);
        RightProperty = global::Microsoft.Maui.Controls.BindableProperty.Create(
            "Right",
            typeof(global::Syrora.OneApp.Module.RemoteControl.Core.SoundControl.VolumeBindable),
            typeof(VolumeControlsContainer),
            null,
            global::Microsoft.Maui.Controls.BindingMode.OneWay,
            null,
            null,
            null,
            null,
            null);
        MergedProperty = global::Microsoft.Maui.Controls.BindableProperty.Create(
            "Merged",
            typeof(global::Syrora.OneApp.Module.RemoteControl.Core.SoundControl.VolumeBindable),
            typeof(VolumeControlsContainer),
            null,
            global::Microsoft.Maui.Controls.BindingMode.OneWay,
            null,
            null,
            null,
            null,
            null);
        VolumeSourceProperty = global::Microsoft.Maui.Controls.BindableProperty.Create(
            "VolumeSource",
            typeof(global::Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume.VolumeSource),
            typeof(VolumeControlsContainer),
            null,
            global::Microsoft.Maui.Controls.BindingMode.OneWay,
            null,
            null,
            null,
            null,
            null);
        // Same shape as the other registrations except the property-changed slot, which receives
        // the old and new boxed values of IsSplit.
        IsSplitProperty = global::Microsoft.Maui.Controls.BindableProperty.Create(
            "IsSplit",
            typeof(bool),
            typeof(VolumeControlsContainer),
            null,
            global::Microsoft.Maui.Controls.BindingMode.OneWay,
            null,
            OnIsSplitPropertyChanged,
            null,
            null,
            null);
        // The three command properties share the same registration with null defaults, so a
        // missing binding leaves the matching command null.
        VolumeChangeCommandProperty = global::Microsoft.Maui.Controls.BindableProperty.Create(
            "VolumeChangeCommand",
            typeof(global::System.Windows.Input.ICommand),
            typeof(VolumeControlsContainer),
            null,
            global::Microsoft.Maui.Controls.BindingMode.OneWay,
            null,
            null,
            null,
            null,
            null);
        MuteCommandProperty = global::Microsoft.Maui.Controls.BindableProperty.Create(
            "MuteCommand",
            typeof(global::System.Windows.Input.ICommand),
            typeof(VolumeControlsContainer),
            null,
            global::Microsoft.Maui.Controls.BindingMode.OneWay,
            null,
            null,
            null,
            null,
            null);
        DisconnectedTapCommandProperty = global::Microsoft.Maui.Controls.BindableProperty.Create(
            "DisconnectedTapCommand",
            typeof(global::System.Windows.Input.ICommand),
            typeof(VolumeControlsContainer),
            null,
            global::Microsoft.Maui.Controls.BindingMode.OneWay,
            null,
            null,
            null,
            null,
            null);
    }
}
