namespace Galmeria.Phoenix.CommonUI.Support.FileFormat
{
    /// <summary>
    /// Portrait is 0, the default.
    /// </summary>
    public enum PageOrientation
    {
        Portrait,
        Landscape
    }
}
