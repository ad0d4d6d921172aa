namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// Numbers come from declaration order, so inserting a member in the middle shifts every value
    /// after it; adding at the end keeps existing values.
    /// </summary>
    public enum DataProviderId
    {
        /// <summary>
        /// Mock.
        /// </summary>
        Mock,

        /// <summary>
        /// NHAX.
        /// </summary>
        Nhax,

        /// <summary>
        /// Noah3
        /// </summary>
        Noah3,

        /// <summary>
        /// Noah4
        /// </summary>
        Noah4,

        /// <summary>
        /// Standlone.
        /// </summary>
        Standalone,

        /// <summary>
        /// SQL Express LocalDB-based solution used in SysServ
        /// </summary>
        SqlExpress,

        /// <summary>
        /// DB based on a file
        /// </summary>
        FileDatabase
    }
}
