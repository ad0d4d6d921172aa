namespace Galmeria.Phoenix
{
    /// <summary>
    /// The shell's region names under the short name some modules use (the same values as
    /// <see cref="CommonUI.RegionNames"/>).
    /// </summary>
    public static class Region
    {
        public const string MainRegion = CommonUI.RegionNames.MainRegion;

        public const string ModalDialogRegion = CommonUI.RegionNames.ModalDialogRegion;
    }
}
