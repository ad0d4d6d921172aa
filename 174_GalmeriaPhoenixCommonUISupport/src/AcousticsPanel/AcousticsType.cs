namespace Galmeria.Phoenix.CommonUI.Support.AcousticsPanel
{
    /// <summary>
    /// Editable is 0, so an unset value means editable.
    /// </summary>
    public enum AcousticsType
    {
        Editable,
        Fixed,
        // 179's HIInfoModule configures its panel for direct volume control (a type of its own)
        DirectVolumeControl
    }
}
