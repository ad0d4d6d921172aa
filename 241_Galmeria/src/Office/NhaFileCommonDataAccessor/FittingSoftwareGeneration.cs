namespace Galmeria.Office.NhaFileCommonDataAccessor
{
    /// <summary>
    /// Fitting software generation enumerator.
    /// </summary>
    public enum FittingSoftwareGeneration
    {
        /// <summary>
        /// No idea.
        /// </summary>
        Unknown = 0,
      
        /// <summary>
        /// SP-based Genie 7 software.
        /// </summary>
        Genie7 = 1,
      
        /// <summary>
        /// .NET based Genie (NET).
        /// </summary>
        GenieNet,
      
        /// <summary>
        /// .NET based Genie (Genesis).
        /// </summary>
        GenieGenesis,
      
        /// <summary>
        /// .NET based Phoenix Genie 1.x software.
        /// </summary>
        PhoenixGenie,
         
        /// <summary>
        /// NOAH3 based Sapphire Oasis 1.x software.
        /// </summary>
        SapphireOasis,
      
        /// <summary>
        /// .NET based Phoenix Oasis 2.x software.
        /// </summary>
        PhoenixOasis,
      
        /// <summary>
        /// .NET based Phoenix EXPRESSfit 2.x software.
        /// </summary>
        PhoenixEXPRESSfit,
      
        /// <summary>
        /// Genie Medical.
        /// </summary>
        GenieMedical,
      
        /// <summary>
        /// Genie Medical.
        /// </summary>
        PhoenixGenieMedical,
 
        /// <summary>
        /// Phoenix LanmeRix.
        /// </summary>
        PhoenixLanmeRix,

        // The legacy GenieNet data format versions NhaFileHelpers tells apart.
        GenieNet300 = GenieNet,
        GenieNet400 = 100
    }
}
