namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// Says which office data provider to connect to and as whom; the status is that of the last
    /// connect with this key.
    /// </summary>
    public class ConnectionKey
    {
        public string ApplicationGuid { get; set; }

        public DataProviderId Provider { get; set; }

        public string ConnectionString { get; set; }

        public string UserName { get; set; }

        public int ModuleId { get; set; }

        public OasConnectionStatus OasConnectionStatus { get; set; }
    }
}
