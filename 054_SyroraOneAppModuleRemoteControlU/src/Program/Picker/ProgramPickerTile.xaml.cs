/*
 * A picker tile for one hearing aid program that turns touches into a program change. Bindable
 * properties supply the tile's own program, the currently selected program, a change command and
 * notification state. The constructor attaches a touch behavior whose events drive the tile's
 * visual states and, on release, run the change command with the tile's program.
 */
using System.Windows.Input;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.UI.VisualLayer.Touch;

namespace Syrora.OneApp.Module.RemoteControl.UI.Program.Picker;

public sealed partial class ProgramPickerTile
{
    public static readonly BindableProperty HearingAidProgramProperty = BindableProperty
        .Create(nameof(HearingAidProgram), typeof(HearingAidProgram), typeof(ProgramPickerTile), defaultBindingMode: BindingMode.TwoWay);

    public HearingAidProgram? HearingAidProgram { get => (HearingAidProgram?) GetValue(HearingAidProgramProperty); set => SetValue(HearingAidProgramProperty, value); }
    
    public static readonly BindableProperty SelectedProgramProperty = BindableProperty
        .Create(nameof(SelectedProgram), typeof(HearingAidProgram), typeof(ProgramPickerTile), defaultBindingMode: BindingMode.OneWay);

    /// <summary>
    /// Compared by Id against HearingAidProgram to decide whether this tile is already the selected
    /// one.
    /// </summary>
    public HearingAidProgram? SelectedProgram { get => (HearingAidProgram?) GetValue(SelectedProgramProperty); set => SetValue(SelectedProgramProperty, value); }

    public static readonly BindableProperty NotificationClickedCommandProperty = BindableProperty
        .Create(nameof(NotificationClickedCommand), typeof(ICommand), typeof(ProgramPickerTile), defaultBindingMode: BindingMode.TwoWay);

    public ICommand? NotificationClickedCommand { get => (ICommand?) GetValue(NotificationClickedCommandProperty); set => SetValue(NotificationClickedCommandProperty, value); }

    public static readonly BindableProperty IsNotificationVisibleProperty = BindableProperty
        .Create(nameof(IsNotificationVisible), typeof(bool), typeof(ProgramPickerTile), defaultBindingMode: BindingMode.TwoWay);

    public bool IsNotificationVisible { get => (bool) GetValue(IsNotificationVisibleProperty); set => SetValue(IsNotificationVisibleProperty, value); }
    
    public static readonly BindableProperty ChangeProgramCommandProperty = BindableProperty
        .Create(nameof(ChangeProgramCommand), typeof(ICommand), typeof(ProgramPickerTile), defaultBindingMode: BindingMode.TwoWay);

    public ICommand? ChangeProgramCommand { get => (ICommand?) GetValue(ChangeProgramCommandProperty); set => SetValue(ChangeProgramCommandProperty, value); }


    public static readonly BindableProperty IndexedAutomationIdProperty = BindableProperty
        .Create(nameof(IndexedAutomationId), typeof(string), typeof(ProgramPickerTile), defaultBindingMode: BindingMode.TwoWay);

    public string IndexedAutomationId { get => (string) GetValue(IndexedAutomationIdProperty); set => SetValue(IndexedAutomationIdProperty, value); }
    
    public ProgramPickerTile()
    {
        InitializeComponent();
        // Each tile gets its own touch behavior, so its touch events carry only this tile's
        // touches.
        TouchBehavior touchBehavior = new TouchBehavior();
        touchBehavior.ElementTouched += TouchBehaviorOnElementTouched;
        Behaviors.Add(touchBehavior);
    }

    private void TouchBehaviorOnElementTouched(object? sender, TouchedEventArgs e)
    {
        // Touches are ignored when this tile's program is the selected one. Because the comparison
        // uses null-propagating Ids, two null programs also count as equal and suppress input.
        if (HearingAidProgram?.Id == SelectedProgram?.Id)
        {
            return;
        }
        
        switch (e.TouchType)
        {
            case TouchType.Pressed:
                // The Pressed state is shown only when the command accepts this program. Otherwise
                // the visual state is left as it was.
                if (ChangeProgramCommand?.CanExecute(HearingAidProgram) == true)
                {
                    VisualStateManager.GoToState(this, "Pressed");
                }
                break;
            case TouchType.Released:
                // CanExecute is checked again on release, so the command is not executed if it can
                // no longer run. The release branch does not change the visual state.
                if (ChangeProgramCommand?.CanExecute(HearingAidProgram) == true)
                {
                    ChangeProgramCommand?.Execute(HearingAidProgram);
                }
                break;
            // Cancelled and any unlisted touch type return the tile to Enabled, undoing an earlier
            // Pressed state.
            case TouchType.Cancelled:
            default:
                VisualStateManager.GoToState(this, "Enabled");
                break; 
        }
    }
}
