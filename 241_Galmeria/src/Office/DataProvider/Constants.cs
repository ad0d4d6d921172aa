using System;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// Static class for Constants
    /// </summary>
    public static class Constants
    {
        // Constants for Audiogram style settings
        // - FigureProperties
        public const int MaxDescriptionLength = 64;
        
        // Constants for Measurement: Audiomgoram and RealEarMeasurement
        public const short Audiogram = 1;  // Audiogram
        /// <summary>
        /// These are record type codes; left and right sides get separate codes.
        /// </summary>
        public const short REM_L = 3;      // Real Ear Measurement Left
        public const short REM_R = 4;      // Real Ear Measurement Right
        // Constants for Measurement: OtherMeasurement
        public const short OtherMeas_L = 125;
        /// <summary>
        /// The left and right codes follow each other, the right one being one higher.
        /// </summary>
        public const short OtherMeas_R = 126;
        // Constants for Measurement: HiControlSetting
        public const short HIDev_L = 129;	
        /// <summary>
        /// These values are stored codes, so changing them breaks the reading of existing records.
        /// </summary>
        public const short HIDev_R = 130;	
        // Constants for Measurement: HearingInstrument - Fitting Measurement
        public const short HIFit_L = 131;
        /// <summary>
        /// Fitting codes follow the device-setting codes.
        /// </summary>
        public const short HIFit_R = 132;		
        // Constants for Measurement: HearAid Hybrid Measurement		
        public const short RCDev = 133;
        // Constants for other fitting		
        public const short OtherFitting_L = 136; 
        /// <summary>
        /// 134 and 135 are skipped here.
        /// </summary>
        public const short OtherFitting_R = 137; 
		// New in N3 VERSION
		public const short JournalEntry = 256;

        // Info for GidFile reader for the pulic header
        public const int SERIAL_NUMBER_BYTES = 21;
        /// <summary>
        /// Serial-number bytes begin at offset 112; 112 + 21 = 133, which fits inside MIN_SIZE =
        /// 144.
        /// </summary>
        public const int SERIAL_NUMBER_FIRST_BYTE = 112;
        /// <summary>
        /// The name takes bytes 0 to 40, ahead of the serial number.
        /// </summary>
        public const int NAME_BYTES = 41;
        /// <summary>
        /// The name field begins at the start of the header.
        /// </summary>
        public const int NAME_FIRST_BYTE = 0;
        /// <summary>
        /// A header shorter than this cannot hold all of the fields above.
        /// </summary>
        public const int MIN_SIZE = 144;
        /// <summary>
        /// In this layout the serial number comes directly after the 41-byte name: 41 + 21 = 62,
        /// which is within RC_MIN_SIZE = 75.
        /// </summary>
        public const int RC_SERIAL_NUMBER_FIRST_BYTE = 41;
        /// <summary>
        /// Minimum size of the RC-type header.
        /// </summary>
        public const int RC_MIN_SIZE = 75;
        
        // Info for Measurement put in the public block
        public const int ACTION_DESCRIPTION_LENGTH = 64;
        
		// Private Format        
        //  0x0064 N3 intro format 0x0000 (0) N2/Piano reader required is value < 200
        public const short DEFAULT_PRIVATE_FORMAT = 100; // idet enum type is short
        //  0x00C8 N3 pub format 0x0001 (1) N3 required due to a decision in N2
        public const long PUB_REM_FORMAT = 200;

        // DetectedProducts
        // N2
        public const long N2_AURICAL_MODULE_ID = 2002;

        // N3
        // Various products (No Call-out)
        public const long N3_AURICAL_MODULE_ID = 1312722;

        // Inteacoustics (No Call-out)
        public const long N3_EVROVEX_REM440_MODULE_ID = 1441808;
        /// <summary>
        /// The module IDs are compared with stored values and must match them exactly.
        /// </summary>
        public const long N3_EVROVEX_AFFINITYSUITE20_MODULE_ID = 1441815;
        /// <summary>
        /// These are stored as long, while the Eclipse ID further down is an int.
        /// </summary>
        public const long N3_EVROVEX_CALLISTOSUITE20_MODULE_ID = 1441824;
        
        // Siemeans (No Call-out)
        public const long N3_SIEMENS_UNITY_MODULE_ID = 393817;

		// Perception (No Call-out)
		public const long N3_VERIFIT_MODULE_ID = 3080195;

		// Otometrics
		public const long N3_OTOSUITE_MODULE_ID = 6301107;

        // Medrx
        public const long N3_MEDRX_MANUFACTURER_ID = 50;

        // Evrovex Eclipse
        public const int ModuleIdInteracousticEclipse = 1441810;

		// Call-out products in general
		// The min private file version supported, by the earliest legacy product, namely Auricals
		public const long AURICAL_MIN_PRIV_VERSION = 3;

		/// <summary>
		/// 30 Dec 1899 is the zero point of OLE Automation dates.
		/// </summary>
		public static readonly DateTime UnspecifiedDate = new DateTime(1899, 12, 30);   // Microsoft's standard 'empty' date
    }
}
