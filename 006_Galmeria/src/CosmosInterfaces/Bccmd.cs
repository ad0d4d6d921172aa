/*
 * Turns a host-query report, given as a 16-bit variable id and a payload of 16-bit words, into one
 * readable line, and holds the lookup tables that drive it. ParseHqCmd names the variable from the
 * Varid enum, then labels payload words with names from hqcmdArguments. For variables also listed
 * in bccmdNamedIndex, the first word picks a descriptive quantity name and the second word is
 * shown as its decimal value. The RadioTest enum and the testArguments table give radio test codes
 * and the readable labels, with value ranges, for each test's parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CosmosInterfaces {

	public class Bccmd {

		/// <summary>
		/// Builds the string in three stages: a prefix naming the variable, an optional named-index
		/// pair, then labelled or raw words. Example: varid 4102 (BIT_ERR) with payload {1, 7,
		/// 0x0010} gives "BIT_ERR: FEC-corrected bits=7 value_tot=0x0010". Index 1 selects the
		/// second entry of the named-index table, 7 is printed in decimal, and the loop resumes at
		/// label index 2.
		/// </summary>
		public static String ParseHqCmd(UInt16 varid, ushort[] payload) {
			StringBuilder b = new StringBuilder();
			string[] names = null;
			string[] indexName = null;
			// Enum.IsDefined needs the value to match a declared member exactly. The two tables
			// are consulted only for known ids, so an unknown id always falls through to the raw
			// hex dump below.
			if (Enum.IsDefined(typeof(Varid), varid)) {
				b.Append(Enum.GetName(typeof(Varid), varid));
				b.Append(":");
				if (hqcmdArguments.ContainsKey((Varid)varid)) {
					names = hqcmdArguments[(Varid)varid];
				}
				if (bccmdNamedIndex.ContainsKey((Varid)varid)) {
					indexName = bccmdNamedIndex[(Varid)varid];
				}
			} else {
				// Unknown ids print as four hex digits, so 0x1234 gives "Varid 0x1234:".
				b.AppendFormat("Varid 0x{0:X4}:", varid);
			}
			if (names != null) {
				int idx = 0;
				// The named-index form is used only when the first word is a valid index into the
				// name list. Otherwise, such as index 12 for BIT_ERR, which lists nine names, the
				// words are printed under their plain labels, as in "index=0x000C".
				if (indexName != null && indexName.Length > payload[idx] && payload.Length >= 2) {
					b.AppendFormat(" {0}={1}", indexName[payload[idx]], payload[1]);
					// Skipping two words keeps labels and payload aligned by position, so the loop
					// below continues with the third label and the third word.
					idx += 2;
				}
				// The label count, not the payload length, sets how many words are printed, so
				// words beyond the last label are not shown in this form.
				while (idx < names.Length) {
					// Each labelled word is printed as four hex digits, so 100 in n_pkts appears
					// as n_pkts=0x0064.
					b.AppendFormat(" {0}=0x{1:X4}", names[idx], payload[idx]);
					idx++;
				}

			} else {
				// Known ids without labels and unknown ids both fall back to listing every payload
				// word in hex. An empty payload leaves only the prefix.
				foreach (ushort p in payload) {
					b.AppendFormat(" 0x{0:X4}", p);
				}
			}
			return b.ToString();
		}

		/// <summary>
		/// Test codes for radio test commands. The members are not declared in numeric order, so
		/// look up a code by its value rather than by its position.
		/// </summary>
		public enum RadioTest : ushort
		{
			TXStart                         =     1 ,
			RXStart1                        =     2 ,
			RXStart2                        =     3 ,
			TXData1                         =     4 ,
			TXData2                         =     5 ,
			TXData3                         =     6 ,
			TXData4                         =     7 ,
			RXData1                         =     8 ,
			RXData2                         =     9 ,
			BER1                            =    19 ,
			BER2                            =    20 ,
			Loop_Back                       =    21 ,
			RX_Loop_Back                    =    25 ,
			BER_Loop_Back                   =    26 ,
			PCM_LB                          =    11 ,
			PCM_Ext_LB                      =    28 ,
			PCM_Timing_In                   =    43 ,
			CTS_RTS_LB                      =    42 ,
			Pause                           =     0 ,
			Deep_Sleep                      =    10 ,
			Settle_Repeat                   =    38 ,
			Build_LUT                       =    17 ,
			Read_LUT                        =    18 ,
			Radio_Status                    =    34 ,
			Radio_Status_Array              =    39 ,
			PCM_Tone                        =    41 ,
			Config_Freq                     =    22 ,
			Config_Freq_Ms                  =    50 ,
			Config_Packet                   =    23 ,
			Config_Bit_Err                  =    24 ,
			Config_TX_IF                    =    27 ,
			Config_XTAL_Ftrim               =    29 ,
			Config_UAP_LAP                  =    30 ,
			Config_IQ_Trim                  =    32 ,
			Config_Lo_Lvl                   =    35 ,
			Config_Hopping_Sequence         =    45 ,
			Config_TX_PA_Atten              =    49 ,
			Config_TX_Power                 =    52 
		}

		/// <summary>
		/// Ids of BCCMD variables. ParseHqCmd names an id only when it matches one of these values
		/// exactly, and it prints the member name as written.
		/// </summary>
		public enum Varid : ushort
		{
			Delayed_Panic              =  2048 ,
			RSSI                       =  2049 ,
			Fault                      =  4096 ,
			RX_PKT_STAT                =  4097 ,
			LUT_ENTRY                  =  4098 ,
			SYNTH_SETTLE               =  4099 ,
			FILTER_RESP                =  4100 ,
			IQ_MATCH                   =  4101 ,
			BIT_ERR                    =  4102 ,
			RADIO_STATUS               =  4103 ,
			RADIO_STATUS_ARRAY         =  4104 ,
			Preserve_Valid             = 10247 ,
			BuildID                    = 10265 ,
			ChipVer                    = 10266 ,
			ChipRev                    = 10267 ,
			PIO_Protect_Mask           = 10275 ,
			Interface_Version          = 10277 ,
			MaxCryptKeyLength          = 10284 ,
			Firmware_Check             = 10292 ,
			Firmware_Check_Mask        = 10293 ,
			ChipAnaVer                 = 10294 ,
			Ana_Ftrim                  = 10295 ,
			BuildID_Loader             = 10296 ,
			Vref_Constant              = 10341 ,
			Clk_Skew_Count             = 10342 ,
			Cached_Temperature         = 10354 ,
			BT_Clock                   = 11264 ,
			Deep_Sleep_Time            = 11267 ,
			Get_Next_Builddef          = 12299 ,
			Build_Name                 = 12316 ,
			PIO32_Protect_Mask         = 12421 ,
			Cold_Reset                 = 16385 ,
			Warm_Reset                 = 16386 ,
			Cold_Halt                  = 16387 ,
			Warm_Halt                  = 16388 ,
			Enable_Tx                  = 16390 ,
			Disable_Tx                 = 16391 ,
			Kill_VM_Application        = 16400 ,
			Hopping_On                 = 16401 ,
			Bypass_UART                = 16404 ,
			Sync_Clock                 = 16405 ,
			Enable_DUT_Mode            = 16406 ,
			Save_Connection_Event_Filters    = 16412 ,
			Enable_Dev_Connect         = 16415 ,
			Provoke_Panic              = 18464 ,
			Provoke_Delayed_Panic      = 18465 ,
			Provoke_Fault              = 18466 ,
			Single_Chan                = 18478 ,
			Deep_Sleep_Period          = 19457 ,
			Radiotest                  = 20484 ,
			PIO32_Set_Pin_Function     = 20610 ,
			BLE_Radio_Test             = 20618 ,
			Config_UART                = 26626 ,
			Panic_Arg                  = 26629 ,
			Fault_Arg                  = 26630 ,
			PIO_Direction_Mask         = 26654 ,
			PIO                        = 26655 ,
			Max_TX_Power               = 26663 ,
			Default_Tx_Power           = 26667 ,
			Ana_Ftrim_Readwrite        = 26687 ,
			PIO_Strong_Bias            = 26681 ,
			Panic_On_Fault             = 26720 ,
			Inquiry_TX_Power           = 26723 ,
			Mic_Bias_Ctrl              = 28729 ,
			PIO32_Direction_Mask       = 28803 ,
			PIO32                      = 28804 ,
			PIO32_Strong_Bias          = 28806 ,
			PIO32_Map_Pins             = 28807 

		}
		/// <summary>
		/// For each radio test, the display labels of its parameters in argument order, with the
		/// allowed ranges written inside the text. Tests that take no parameters map to an empty
		/// array.
		/// </summary>
		public static Dictionary<RadioTest, string[]> testArguments = new Dictionary<RadioTest, string[]>{
			{ RadioTest.TXStart                     , new string[] { "Frequency (MHz) (2402-2495)", "Tx power setting (0-0xff3f)", "Modulation (0-4096 ~ 1MHz)" } } ,
			{ RadioTest.RXStart1                    , new string[] { "Frequency (MHz) (2402-2495)", "Low/high side carrier (0/1)", "Rx attentuation (0-15)" } } ,
			{ RadioTest.RXStart2                    , new string[] { "Frequency (MHz) (2402-2495)", "Low/high side carrier (0/1)", "Rx attentuation (0-15)" } } ,
			{ RadioTest.TXData1                     , new string[] { "Frequency (MHz) (2402-2495)", "Tx power setting (0-0xff7f)" } } ,
			{ RadioTest.TXData2                     , new string[] { "Country code", "Tx power setting (0-0xff7f)" } } ,
			{ RadioTest.TXData3                     , new string[] { "Frequency (MHz) (2402-2495)", "Tx power setting (0-0xff7f)" } } ,
			{ RadioTest.TXData4                     , new string[] { "Frequency (MHz) (2402-2495)", "Tx power setting (0-0xff7f)" } } ,
			{ RadioTest.RXData1                     , new string[] { "Frequency (MHz) (2402-2495)", "Low/high side carrier (0/1)", "Rx attentuation (0-15)" } } ,
			{ RadioTest.RXData2                     , new string[] { "Country code", "Low/high side carrier (0/1)", "Rx attentuation (0-15)" } } ,
			{ RadioTest.BER1                        , new string[] { "Frequency (MHz) (2402-2495)", "Low/high side carrier (0/1)", "Rx attentuation (0-15)" } } ,
			{ RadioTest.BER2                        , new string[] { "Country code", "Low/high side carrier (0/1)", "Rx attentuation (0-15)" } } ,
			{ RadioTest.Loop_Back                   , new string[] { "Frequency (MHz) (2402-2495)", "Tx power setting (0-0xff3f)" } } ,
			{ RadioTest.RX_Loop_Back                , new string[] { "Frequency (MHz) (2402-2495)", "Tx power setting (0-0xff3f)" } } ,
			{ RadioTest.BER_Loop_Back               , new string[] { "Frequency (MHz) (2402-2495)", "Tx power setting (0-0xff3f)" } } ,
			{ RadioTest.PCM_LB                      , new string[] { "PCM mode (0-2)" } } ,
			{ RadioTest.PCM_Ext_LB                  , new string[] { "PCM mode (0-2)" } } ,
			{ RadioTest.PCM_Timing_In               , new string[] { "PIO write pin (0-7)", "PCM read pin (0-1)" } } ,
			{ RadioTest.CTS_RTS_LB                  , new string[] { } } ,
			{ RadioTest.Pause                       , new string[] { } } ,
			{ RadioTest.Deep_Sleep                  , new string[] { } } ,
			{ RadioTest.Settle_Repeat               , new string[] { "BT channel 1", "BT channel 2" } } ,
			{ RadioTest.Build_LUT                   , new string[] { } } ,
			{ RadioTest.Read_LUT                    , new string[] { } } ,
			{ RadioTest.Radio_Status                , new string[] { } } ,
			{ RadioTest.Radio_Status_Array          , new string[] { } } ,
			{ RadioTest.PCM_Tone                    , new string[] { "Frequency (250Hz * 2^value)", "Amplitude (0-8)", "DC offset (0-65535)" } } ,
			{ RadioTest.Config_Freq                 , new string[] { "TX-RX interval (us) (625-65535)", "Loopback offset (us)", "Report interval (sec) (1-65535)" } } ,
			{ RadioTest.Config_Freq_Ms              , new string[] { "TX-RX interval (us) (625-65535)", "Loopback offset (us)", "Report interval (msec) (1-65535)" } } ,
			{ RadioTest.Config_Packet               , new string[] { "Packet type (0-31)", "Packet size (0-1023)" } } ,
			{ RadioTest.Config_Bit_Err              , new string[] { "Bit count (most significant word)", "Bit count (least significant word)", "Reset (0/1)" } } ,
			{ RadioTest.Config_TX_IF                , new string[] { "I/F (units of 500kHz) (-5 - 5)" } } ,
			{ RadioTest.Config_XTAL_Ftrim           , new string[] { "Trim bit mask (0-63)" } } ,
			{ RadioTest.Config_UAP_LAP              , new string[] { "UAP", "LAP (most significant word)", "LAP (least significant word)" } } ,
			{ RadioTest.Config_IQ_Trim              , new string[] { "Trim value" } } ,
			{ RadioTest.Config_Lo_Lvl               , new string[] { "Level (0-15)" } } ,
			{ RadioTest.Config_Hopping_Sequence     , new string[] { "Chan00_15", "Chan16_31", "Chan32_47", "Chan48_63", "Chan64_78" } } ,
			{ RadioTest.Config_TX_PA_Atten          , new string[] { "Attenuation (0-8)" } } ,
			{ RadioTest.Config_TX_Power             , new string[] { "Target power" } } 
		};

		/// <summary>
		/// Labels for each payload word of the listed host-query reports, by position. ParseHqCmd
		/// prints one word per label, so a report's payload must be at least as long as its label
		/// list.
		/// </summary>
		public static Dictionary<Varid, string[]> hqcmdArguments = new Dictionary<Varid, string[]> {
			{ Varid.RSSI, new string[] { "value" } },
			{ Varid.RX_PKT_STAT, new string[] {
				"n_pkts",
				"n_good_pkts",
				"n_corr_pkts",
				"rssi",
				"rssi_valid"
			} },
			{ Varid.LUT_ENTRY, new string[] { "index", "value" } },
			{ Varid.SYNTH_SETTLE, new string[] { "index", "value" } },
			{ Varid.FILTER_RESP, new string[] { "index", "freq", "rssi" } },
			{ Varid.IQ_MATCH, new string[] { "index", "value1", "value2", "value3" } },
			{ Varid.BIT_ERR, new string[] { "index", "value_last", "value_tot" } },
			{ Varid.RADIO_STATUS, new string[] {
				"tx_lvl",
				"tx_ext_lvl",
				"rx_lvl",
				"lo_lvl",
				"iq_trim",
				"sir",
				"rx_atten",
			} },
			{ Varid.RADIO_STATUS_ARRAY, new string[] { "index", "value" } }
		};

		/// <summary>
		/// For these variables, the first payload word is an index into the list and selects what
		/// the second word measures. For example, RADIO_STATUS_ARRAY with a first word of 2 is
		/// shown as "Reception level=" followed by the second word.
		/// </summary>
		public static Dictionary<Varid, string[]> bccmdNamedIndex = new Dictionary<Varid, string[]> {
			{ Varid.BIT_ERR, new string[] {
				"Total payload bits",
				"FEC-corrected bits",
				"Access code bit errors",
				"Access code synchronizations",
				"Expected packets",
				"Packets with damaged header",
				"Packets with CRC error",
				"Packets with uncorrectable error",
				"Packets expected but not received",
			} },
			{ Varid.RADIO_STATUS_ARRAY, new string[] {
				"Internal transmission level",
				"External transmission level",
				"Reception level",
				"Local oscillator level",
				"IQ trim",
				"Signal to image ratio in dB",
				"Receivers attenuation",
				"LO_AMPL used for table look-up",
				"Frequency error",
				"Receive frequency error",
			} }
		};

	}
}
