namespace Galmeria.Phoenix.CommonUI.Support.FileFormat
{
    /// <summary>
    /// Portrait is 0, the default.
    /// </summary>
    public enum PageOrientation
    {
        Portrait,
        Landscape,
        // 179's coloring book print: landscape, flipped; the PDF and print code here turn pages, no flip is held
        LandscapeRotateFlipX = Landscape
    }
}
