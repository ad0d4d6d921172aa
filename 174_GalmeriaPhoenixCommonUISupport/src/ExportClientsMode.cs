namespace Galmeria.Phoenix.CommonUI.Support
{
    public enum ExportClientsMode
    {
        ExportAll,
        ExportSelected,
        // ExportClientsViewModel starts the migration of all clients under this name
        All = ExportAll,
        // 179's ExportClientsModule registers its two export commands under these names
        AllClients = ExportAll,
        SelectedClients = ExportSelected
    }
}
