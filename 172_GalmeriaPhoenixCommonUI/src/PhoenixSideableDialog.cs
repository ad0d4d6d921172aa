namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Dialog of the fitting screens that shows the left and the right instrument side by side (preferences,
    /// technical measurements, acoustics, prescribed settings ...). It behaves as any <see cref="PhoenixDialogBase"/>:
    /// the sides are laid out by the page and bound to its view model.
    /// </summary>
    public class PhoenixSideableDialog : PhoenixDialogBase
    {
    }
}
