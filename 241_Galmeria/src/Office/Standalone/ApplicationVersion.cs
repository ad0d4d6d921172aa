namespace Galmeria.Office.Standalone
{
    /// <summary>
    /// The version of the host application, stamped on the clients written to the database.
    /// </summary>
    public static class ApplicationVersion
    {
        public static int Major { get; private set; }

        public static int Minor { get; private set; }

        public static void Initialize(int major, int minor)
        {
            Major = major;
            Minor = minor;
        }
    }
}
