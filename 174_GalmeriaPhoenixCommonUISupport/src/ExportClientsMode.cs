namespace Galmeria.Phoenix.CommonUI.Support
{
    public enum ExportClientsMode
    {
        ExportAll,
        ExportSelected,
        // h12x: ExportClientsViewModel starts the migration of all clients under this name
        All = ExportAll
    }
}
