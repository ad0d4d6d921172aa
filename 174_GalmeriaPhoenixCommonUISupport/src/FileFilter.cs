namespace Galmeria.Phoenix.CommonUI.Support
{
    public enum FileFilter
    {
        Csv,
        Noah4,
        Text,
        Pdf,
        AllFiles
    }
}
