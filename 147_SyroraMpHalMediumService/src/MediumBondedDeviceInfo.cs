namespace Syrora.MpHal.MediumService
{
    /// <summary>
    /// Class representing the MediumBondedDeviceInfo. 
    /// </summary>    
    public class MediumBondedDeviceInfo
    {
        /// <summary>
        /// Gets or sets a string containing the Bonded Port
        /// </summary>
        public string Port { get; set; }               
    }
}
