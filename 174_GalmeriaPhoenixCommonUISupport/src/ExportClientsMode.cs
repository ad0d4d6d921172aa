namespace Galmeria.Phoenix.CommonUI.Support
{
    public enum ExportClientsMode
    {
        ExportAll,
        ExportSelected
    }
}
