using System.Xml.Serialization;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// These are the standard measurement condition codes, mirrored as enums. Their integer values
    /// are exchanged as they stand, so they must not be renumbered.
    /// </summary>
    public static class NoahConditions
    {
        #region Hearing Aid Condition (Instrument)

        /// <summary>
        /// 3dvd.NOAH.DataProvider.HearingInstrumentCondition
        /// Description: Indication of condition of the hearing instrument under test (Unaided, Aided1, Aided2, User-defined)
        /// Range:   Defined in Table 26.19 and 26.20 
        /// Can be used in file types: [all]
        /// </summary>
        /// <remarks>
        /// Table 26.19 - Static portion of the Hearing Instrument Condition parameter
        /// 
        /// Identifier  Description     Explanation
        /// ---------------------------------------------------------
        /// 0   Unknown         
        /// 1   No Condition    
        /// 2   Unaided         
        /// 3   Aided 1     One pole of a two-channel device (if A/B switching is employed)
        /// 4   Aided 2     The other pole of a two-channel device (if A/B switching is employed)
        /// 21-30   User defined 1  Reserved for vendors (e.g.. reserved for Type I device) 
        /// 22-31   User defined 2  Reserved for vendors (e.g.. reserved for Type II device)
        /// 23-32   User defined 3  Reserved for vendors (e.g.. reserved for Type III device)
        /// Table 26.20 - Dynamic portion of the Hearing Instrument Condition parameter (present in 3dvd.NOAH.DataProvider.HearingInstrumentCondition)
        /// 
        /// Identifier  ALD Volume  ANL Compression    Program
        /// --------------------------------------------
        /// 0                   
        /// n (n=1-22)  current volume  current compression    current program
        /// [Note: currently, n is limited to: 0<=n<=14.]
        /// 
        /// Unaided     2   1   1
        /// Aided 1     If A/B switched, then aided 1
        /// Aided 2     If A/B switched, then aided 2
        /// </remarks>
        public enum HearingInstrumentCondition
        {
            /// <summary>
            /// Unknown is 0, so an unset or default value reads as Unknown.
            /// </summary>
            Unknown = 0,
            NoCondition = 1,
            Unaided = 2,
            /// <summary>
            /// Aided1 and Aided2 are the two poles used when A/B switching is employed.
            /// </summary>
            Aided1 = 3,
            Aided2 = 4,
            /// <summary>
            /// The user-defined values are 21 to 23. Values 5 to 20 are not defined.
            /// </summary>
            User1 = 21,
            User2 = 22,
            User3 = 23,
            Induldata = 24 // the condition the measurement conditions validator accepts; number new
        }

        #endregion
        #region Signal Output

        /// <summary>
        /// 3dvd.NOAH.DataProvider.SignalOutput
        /// Description: Process of transforming the Signal Type received at the NOAH 
        /// IO device into a different form for presentation or use.
        /// Range: Defined in Table 26.13 
        /// Can be used in file types: [all]
        /// </summary>
        /// <remarks>
        /// Identifier  Description     Explanation
        /// ----------------------------------------------------------------------
        /// 0   Unknown         
        /// 1   No Signal Output    
        /// 2   Air Conduction Left     Indicates presentation to the left ear via a transducer
        /// 3   Air Conduction Right    Indicates presentation to the right ear via a transducer
        /// 4   Air Conduction Bin      Indicates presentation binaurally via a transducer
        /// 5   Bone Conduction Left    Indicates presentation to the left ear via a bone oscillator
        /// 6   Bone Conduction Right   Indicates presentation to the right ear via a bone oscillator
        /// 7   Bone Conduction Bin     Indicates presentation binaurally via a bone oscillator
        /// 8   Free Field Left     Indicates presentation in free-field with the source being on the left side of the subject
        /// 9   Free Field Right    Indicates presentation in free-field with the source being on the right side of the subject
        /// 10     Free Field Bin  Indicates presentation in free-field with the source being binaural
        /// 11     Insert Phones Left  Indicates that headphones were inserted in the left ear (canal) of subject
        /// 12     Insert Phones Right Indicates that headphones were inserted in the right ear (canal) of subject
        /// 13     Insert Phones Bin   Indicates that headphones were inserted in the subject's ears (canals)
        /// 21     User Defined 1      Reserved for vendors
        /// 22     User Defined 2      Reserved for vendors
        /// 23     User Defined 3      Reserved for vendors
        /// </remarks>
        public enum SignalOutput
        {
            /// <summary>
            /// Unknown is 0, so an unset or default value reads as Unknown.
            /// </summary>
            Unknown = 0,
            NoSignalOutput = 1,
            /// <summary>
            /// Values come in groups of three: left, right, then binaural. For example, air
            /// conduction is 2, 3 and 4.
            /// </summary>
            AirConductionLeft = 2,
            AirConductionRight = 3,
            AirConductionBin = 4,
            /// <summary>
            /// Bone conduction is presented through a bone oscillator, not an earphone.
            /// </summary>
            BoneConductionLeft = 5,
            BoneConductionRight = 6,
            BoneConductionBin = 7,
            /// <summary>
            /// Free field is named after the side of the sound source, not after the ear.
            /// </summary>
            FreeFieldLeft = 8,
            FreeFieldRight = 9,
            FreeFieldBin = 10,
            InsertPhonesLeft = 11,
            InsertPhonesRight = 12,
            InsertPhonesBin = 13,
            /// <summary>
            /// The user-defined values are 21 to 23. Values 14 to 20 are not defined.
            /// </summary>
            User1 = 21,
            User2 = 22,
            User3 = 23
        }

        #endregion
        #region Signal Type

        /// <summary>
        /// 3dvd.NOAH.DataProvider.SignalType
        /// Description: Type of signal being presented to the NOAH IO device 
        /// Range: Defined in Table 26.2 
        /// Can be used in file types: [all]
        /// </summary>
        /// <remarks>
        /// Identifier  Description     Explanation
        /// --------------------------------------------------------------------------------------------------------
        /// 0   Unknown     Indicates that no one specific parameter was presented
        /// [Note: This may be used to describe an Auxiliary signal when the duration
        /// is greater than 0. The 3dvd.NOAH.DataProvider.SideType and 
        /// 3dvd.NOAH.DataProvider.SignalOutput parameters can then be used to describe the 
        /// input to and output from the hearing instrument, respectively.]
        /// 1   No Signal       Indicates that a signal was presented with a level of OFF
        /// 2   Tone        A continuous, fixed-frequency signal
        /// 3   Warble      A continuous, fixed-frequency signal that is frequency modulated
        /// 4   Narrow-band Noise   Specific form of band-limited continuous random noise in which the bandwidth is 
        ///                         less than 1/3 octave
        /// 5   SN.         Sine-wave modulated narrow-band noise
        /// 6   White Noise     Continuous, theoretically infinite-bandwidth, zero-mean noise signal
        /// 7   PN.         Pure, theoretically infinite-bandwidth noise, pink =equal, but different energy density across frequency
        /// 8   AUX Audio       External audio input 
        /// 9   Mic Audio       External audio input
        /// 21     User defined 1  Input tag reserved for vendors (e.g., data accumulated under 
        ///                        conditions of various switch positions, SPL setting, external 
        ///                        audio input, on-board sound level meter, etc)
        /// 22     User defined 2  Input tag reserved for vendors
        /// 23     User defined 3  Input tag reserved for vendors
        /// </remarks>
        public enum SignalType
        {
            /// <summary>
            /// Unknown is 0 and means no single specific signal.
            /// </summary>
            Unknown = 0,
            /// <summary>
            /// NoSignal means a signal was presented at level OFF. It is not the same as Unknown.
            /// </summary>
            NoSignal = 1,
            Tone = 2,
            Warble = 3,
            NarrowBandNoise = 4,
            /// <summary>
            /// This is sine-wave modulated narrow-band noise.
            /// </summary>
            SN = 5,
            WhiteNoise = 6,
            /// <summary>
            /// This is pink noise.
            /// </summary>
            PN = 7,
            AUX = 8,
            MIC = 9,
            /// <summary>
            /// The user-defined values are 21 to 23. Values 10 to 20 are not defined.
            /// </summary>
            User1 = 21,
            User2 = 22,
            User3 = 23
        }

        #endregion

        #region EarSide

        /// <summary>
        /// 3dvd.NOAH.DataProvider.SideType
        /// Description: The side payload data relates to. Can be relating to input 
        /// or output from an instrument being tested.   
        /// Range: Defined in table below. 
        /// Can be used in file types: [all] 
        /// 
        /// </summary>
        /// <remarks>
        /// Identifier  Description     Explanation
        /// ------------------------------------------------------------------
        /// 0   Undefined       Not defined explicitly, can only be left, right or binaural
        /// 1   Left        Left ear
        /// 2   Right       Right ear
        /// 3   Binaural        Both ears
        /// </remarks>
        public enum EarSide
        {
            /// <summary>
            /// Undefined is 0. It means the side was not stated, although it can still only be
            /// left, right or binaural.
            /// </summary>
            Undefined = 0,
            Left = 1,
            Right = 2,
            /// <summary>
            /// Binaural is 3, the value after Left (1) and Right (2).
            /// </summary>
            Binaural = 3
        }

        #endregion
    }
}
