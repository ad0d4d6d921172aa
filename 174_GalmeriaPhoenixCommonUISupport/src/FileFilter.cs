namespace Galmeria.Phoenix.CommonUI.Support
{
    public enum FileFilter
    {
        Csv,
        Noah4,
        Text,
        Pdf,
        AllFiles,
        // 179 ExportClientActivityLogModule (the activity log is saved as csv or xml)
        Xml,
        CsvAndXml
    }
}
