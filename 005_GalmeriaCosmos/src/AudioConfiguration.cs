/*
 * Models an XML audio configuration document and loads and saves it with XmlSerializer. The root
 * NEBULA element holds AUDIO_CONFIGS, which holds CONFIG entries; each CONFIG is an ordered list
 * of step groups: codec register writes, DSP and BT commands, switch positions, routing actions,
 * AM configure/wait/stop blocks and aurora actions. Each list is typed to an empty base class and
 * carries several XmlElement attributes, so the element name picks the concrete class when reading
 * and the runtime type picks the element name when writing. CACAudioConfigurations owns the root
 * object: Load replaces it from a file and Save writes it back. The ToString overrides give
 * one-line labels for each node.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// Root of the object tree; the serializer in CACAudioConfigurations is built for this type, so
    /// a loaded file must have NEBULA as its root element.
    /// </summary>
    [XmlRoot("NEBULA")]
    public class CACNebula
    {
        [XmlElement("AUDIO_CONFIGS")]
        public CACAudioConfigs  m_AudioConfigs;


        /// <summary>
        /// XmlSerializer runs this parameterless constructor before reading, so m_AudioConfigs
        /// stays an empty object rather than null when the AUDIO_CONFIGS element is absent.
        /// </summary>
        public CACNebula()
        {
            m_AudioConfigs  = new CACAudioConfigs();
        }

        public override string ToString()
        {
            return "NEBULA";
        }
    }

    public class CACAudioConfigs
    {
      /// <summary>
      /// Device and version are kept as raw attribute strings and are not checked or parsed
      /// anywhere here.
      /// </summary>
      [XmlAttribute("device")]
        public string Device;
        [XmlAttribute("version")]
        public string   Version;
        /// <summary>
        /// An XmlElement on a list means no wrapper element: each CONFIG appears directly under
        /// AUDIO_CONFIGS, in list order.
        /// </summary>
        [XmlElement("CONFIG")]
        public List<CACConfig>  m_AudioConfigList;

        public CACAudioConfigs()
        {
            m_AudioConfigList = new List<CACConfig>();
        }

        public override string ToString()
        {
            return "AUDIO_CONFIGS: device = " + Device + ", version = " + Version;
        }
    }

    public class CACConfig 
    {
        /// <summary>
        /// Defaulting to empty strings means a CONFIG without these attributes still prints as
        /// "CONFIG: " instead of showing a null.
        /// </summary>
        [XmlAttribute("id")]
        public  string m_ID = "";
        [XmlAttribute("description")]
        public  string m_Description = "";
        /// <summary>
        /// The list keeps document order, so interleaved groups such as CODEC_CONFIG, DSP_CONFIG,
        /// CODEC_CONFIG stay in that sequence. A subclass of CACConfigElement that is not listed
        /// here cannot be written: XmlSerializer throws InvalidOperationException when it meets an
        /// unmapped runtime type.
        /// </summary>
        [XmlElement("CODEC_CONFIG", Type = typeof(CACCodecConfig))]
        [XmlElement("DSP_CONFIG",    Type = typeof(CACDSPConfig))]
        [XmlElement("BT_CONFIG",    Type = typeof(CACBTConfig))]
        [XmlElement("SWITCH_CONFIG",  Type = typeof(CACSwitchConfig))]
        [XmlElement("MAPX_CONFIG",  Type = typeof(CACMapxConfig))]
        [XmlElement("AM_CONFIG",  Type = typeof(CACAMConfig))]
        [XmlElement("AURORA_CONFIG",  Type = typeof(CACAuroraConfig))]
        public List<CACConfigElement>   m_ConfigList;

        public CACConfig()
        {
            m_ConfigList = new List<CACConfigElement>();
        }

        public override string ToString()
        {
            return "CONFIG: " + m_ID;
        }
    }

    /// <summary>
    /// Empty marker type that gives the step groups a common list element type; it carries no data.
    /// </summary>
    public class CACConfigElement
    {
    }

    public class CACCodecConfig : CACConfigElement
    {
        /// <summary>
        /// The WAIT name is mapped separately in each list, so here it becomes CACCodecWait while
        /// the same element name under DSP_CONFIG becomes CACDSPWait.
        /// </summary>
        [XmlElement("CODEC",    Type = typeof(CACCodec))]
        [XmlElement("WAIT",    Type = typeof(CACCodecWait))]
        public List<CACCodecElement>    m_CodecList;

        public CACCodecConfig()
        {
            m_CodecList = new List<CACCodecElement>();
        }

        public override string ToString()
        {
            return "CODEC_CONFIG";
        }
    }

    public class CACCodecElement
    {
    }

    public class CACCodec : CACCodecElement
    {
        /// <summary>
        /// Page, address and count stay strings exactly as written in the XML, with no numeric
        /// parsing in this class.
        /// </summary>
        [XmlAttribute("page")]
        public string m_iPage;
        [XmlAttribute("address")]
        public string m_iAddress;
        [XmlAttribute("count")]
        public string m_iCount;
        /// <summary>
        /// The element's inner text, not an attribute, holds the register values.
        /// </summary>
        [XmlText]
        public string   m_RegisterValues;
        
        public override string ToString()
        {
            // Count is not included in this label, only page, address and register values.
            return "CODEC: page=\"" + m_iPage + "\", address=\"" + m_iAddress + "\", register values=\"" + m_RegisterValues + "\"";
        }
    }

    public class CACCodecWait : CACCodecElement
    {
        /// <summary>
        /// The wait time is the element text and stays an unparsed string.
        /// </summary>
        [XmlText]
        public string   Time;
        public override string ToString()
        {
            return "WAIT: time=\"" + Time + "\"";
        }
    }

    public class CACDSPConfig : CACConfigElement
    {
        [XmlElement("DSP_COMMAND",  Type = typeof(CACDSPCommand))]
        [XmlElement("WAIT",         Type = typeof(CACDSPWait))]
        public List<CACDSPCommandElement>   m_DSPCommandList;

        public CACDSPConfig()
        {
            m_DSPCommandList = new List<CACDSPCommandElement>();
        }

        public override string ToString()
        {
            return "DSP_CONFIG";
        }
    }

    public class CACDSPCommandElement
    {
    }

    public class CACDSPCommand : CACDSPCommandElement
    {
        /// <summary>
        /// Stored as UInt16, so the attribute must be an integer from 0 to 65535; other text makes
        /// deserialization throw.
        /// </summary>
        [XmlAttribute("responselines")]
        public UInt16  ResponseLines;
        [XmlText]
        public string   Command;
        public CACDSPCommand()
        {
            // Explicit defaults cover objects built in code; when reading, attributes present in
            // the XML overwrite them.
            ResponseLines   = 0;
            Command         = "";
        }

        public override string ToString()
        {
            // D3 pads to at least three digits, e.g. 7 prints as "007", while 1200 prints in full
            // as "1200".
            return "DSP_COMMAND: responselines=\"" + ResponseLines.ToString("D3") + "\", command=\"" + Command + "\"";
        }
    }

    public class CACDSPWait : CACDSPCommandElement
    {
        [XmlText]
        public string   Time;
        public override string ToString()
        {
            return "WAIT: time=\"" + Time + "\"";
        }
    }

    public class CACBTConfig : CACConfigElement
    {
        /// <summary>
        /// Same command/wait layout as DSP_CONFIG, but with BT_COMMAND and its own WAIT class.
        /// </summary>
        [XmlElement("BT_COMMAND",  Type = typeof(CACBTCommand))]
        [XmlElement("WAIT",         Type = typeof(CACBTWait))]
        public List<CACBTCommandElement>   m_BTCommandList;
        public CACBTConfig()
        {
            m_BTCommandList = new List<CACBTCommandElement>();
        }
        public override string ToString()
        {
            return "BT_CONFIG";
        }
    }

    public class CACBTCommandElement
    {
    }

    public class CACBTCommand : CACBTCommandElement
    {
        [XmlAttribute("responselines")]
        public UInt16  ResponseLines;
        [XmlText]
        public string   Command;
        public CACBTCommand()
        {
            ResponseLines   = 0;
            Command         = "";
        }

        public override string ToString()
        {
            // Uses the same three-digit padding as the DSP label, e.g. 42 gives "042".
            return "BT_COMMAND: responselines=\"" + ResponseLines.ToString("D3") + "\", command=\"" + Command + "\"";
        }
    }

    public class CACBTWait : CACBTCommandElement
    {
        [XmlText]
        public string   Time;
        public override string ToString()
        {
            return "WAIT: time=\"" + Time + "\"";
        }
    }

    public class CACSwitchConfig : CACConfigElement
    {
        /// <summary>
        /// Switch positions and waits share one list, so their relative order is kept on load and
        /// save.
        /// </summary>
        [XmlElement("SWITCH_POSITION",  Type = typeof(CACSwitchPosition))]
        [XmlElement("WAIT",             Type = typeof(CACSPWait))]
        public List<CACSwitchPositionElement>   m_SwitchPositionList;

        public CACSwitchConfig()
        {
            m_SwitchPositionList = new List<CACSwitchPositionElement>();
        }

        public override string ToString()
        {
            return "SWITCH_CONFIG";
        }
    }

    public class CACSwitchPositionElement
    {
    }

    public class CACSwitchPosition : CACSwitchPositionElement
    {
 	/// <summary>
 	/// Switch number is parsed as UInt16 and printed with D3 padding in ToString; the position
 	/// itself is free text.
 	/// </summary>
 	[XmlAttribute("switch")]
        public UInt16  m_iSwitch;
        [XmlText]
        public string   m_SwitchPosition;

      	public override string ToString()
        {
            return "SWITCH_POSITION: switch=\"" + m_iSwitch.ToString("D3") + "\" position=\"" + m_SwitchPosition +  "\"";
        }
    }

    public class CACSPWait : CACSwitchPositionElement
    {
        [XmlText]
        public string   Time;

      	public override string ToString()
        {
            return "WAIT: time=\"" + Time + "\"";
        }
    }

    /// <summary>
    /// Empty base type for routing actions; the element name alone decides which subclass is
    /// created.
    /// </summary>
    public class CACMapxElement
    {
    }

    /// <summary>
    /// CLEAR_ROUTING carries no attributes or text; its presence is the whole action.
    /// </summary>
    public class CACMapxClearRouting : CACMapxElement
    {
        public override string ToString()
        {
            return "Clear routing";
        }
    }

    public class CACMapxCreateStream : CACMapxElement
    {
        /// <summary>
        /// Source and sink are endpoint names kept as strings; the label joins them as "A-&gt;B".
        /// </summary>
        [XmlAttribute("source")]
        public string   Source;
        [XmlAttribute("sink")]
        public string   Sink;

        public override string ToString()
        {
            return "Create stream " + Source + "->" + Sink;
        }
    }

    public class CACMapxWriteRegister : CACMapxElement
    {
        /// <summary>
        /// Module and address are attributes and the value is the element text, all left as
        /// strings.
        /// </summary>
        [XmlAttribute("module")]
        public string   Module;
        [XmlAttribute("address")]
        public string   Address;
        [XmlText]
        public string   Value;

        public override string ToString()
        {
            return "Write register: Module = " + Module + " Address = " + Address + " Value = " + Value;
        }
    }

    public class CACMapxConfig : CACConfigElement
    {
        /// <summary>
        /// The list keeps the sequence of clear, create and write actions as they appear in the
        /// XML.
        /// </summary>
        [XmlElement("CLEAR_ROUTING", Type = typeof(CACMapxClearRouting))]
        [XmlElement("CREATE_STREAM", Type = typeof(CACMapxCreateStream))]
        [XmlElement("WRITE_REGISTER", Type = typeof(CACMapxWriteRegister))]
        public List<CACMapxElement> m_MapxActions;

        public CACMapxConfig()
        {
            m_MapxActions = new List<CACMapxElement>();
        }

        public override string ToString()
        {
            return "MAPX_CONFIG";
        }
    }

    public class CACAMConfig : CACConfigElement
    {
        [XmlElement("CONFIGURE", Type = typeof(CACAMConfigure))]
        [XmlElement("WAIT", Type = typeof(CACAMWait))]
        [XmlElement("STOP", Type = typeof(CACAMStop))]
        public List<CACAMCommandElement> AMCommandList;
        /// <summary>
        /// Parsed as xs:boolean ("true", "false", "1", "0"). The constructor sets it to true, so a
        /// missing attribute reads as true.
        /// </summary>
        [XmlAttribute("waitForHi")]
        public bool WaitForHI;

        public CACAMConfig()
        {
            WaitForHI = true;
            AMCommandList = new List<CACAMCommandElement>();
        }

        /// <summary>
        /// Appends at the end, so a wait added in code runs after every command already in the
        /// list.
        /// </summary>
        public void AddWait(string Time)
        {
            AMCommandList.Add(new CACAMWait(Time));
        }

        public override string ToString()
        {
            return "AM_CONFIG";
        }
    }

    public class CACAMCommandElement
    {
    }

    public class CACAMWait : CACAMCommandElement
    {
        [XmlText]
        public string Time;

        /// <summary>
        /// XmlSerializer needs this parameterless constructor; the text is filled in after
        /// construction.
        /// </summary>
        public CACAMWait()
        {
        }

        public CACAMWait(string WaitingTime)
        {
            Time = WaitingTime;
        }

	public override string ToString()
	    	{
	        return "WAIT: time=\"" + Time + "\"";
	   	}
    }

    /// <summary>
    /// STOP has no payload; the element's presence is the command.
    /// </summary>
    public class CACAMStop : CACAMCommandElement
    {

	    	public override string ToString()
	    	{
	        return "STOP";
   		}
    }

    public class CACAMConfigure : CACAMCommandElement
    {
        /// <summary>
        /// An XmlAttribute with no name takes the field's name, so this is the attribute "name" on
        /// CONFIGURE.
        /// </summary>
        [XmlAttribute]
        public string name;
        /// <summary>
        /// The list holds object, so only the types listed here can be written; any other object
        /// makes serialization throw. MAPX_CONFIG reuses CACMapxConfig, which lets a configure
        /// block carry routing actions. The field initializer gives both constructors an empty
        /// list.
        /// </summary>
        [XmlElement("BCI2SIN", Type = typeof(CACAMBCI2SInConfig))]
        [XmlElement("BCI2SOUT", Type = typeof(CACAMBCI2SOutConfig))]
        [XmlElement("I2SCONFIG", Type = typeof(CACAMI2SConfig))]
        [XmlElement("MICCONFIG", Type = typeof(CACAMMicConfig))]
        [XmlElement("TELECOILCONFIG", Type = typeof(CACAMTelecoilConfig))]
        [XmlElement("OBLEOUT", Type = typeof(CACAMOBLEOut))]
        [XmlElement("I2SOUT", Type = typeof(CACAMI2SOut))]
        [XmlElement("DDCOUT", Type = typeof(CACAMDDCOut))]
        [XmlElement("OBLECONTENT", Type = typeof(CACAMOBLEContent))]
        [XmlElement("OBLECODEC", Type = typeof(CACAMOBLECodec))]
        [XmlElement("OBLERATE", Type = typeof(CACAMOBLERate))]
        [XmlElement("OBLECHANNELS", Type = typeof(CACAMOBLEChannels))]
        [XmlElement("MIXER", Type = typeof(CACAMMixer))]
        [XmlElement("SRATECONVMODE", Type = typeof(CACAMSRateConvMode))]
        [XmlElement("MAPX_CONFIG", Type = typeof(CACMapxConfig))]
        public List<object> AMConfigurationData = new List<object>();

        public CACAMConfigure()
        {
        }

        public CACAMConfigure(string ConfigurationName)
        {
            name = ConfigurationName;
        }

        public override string ToString()
        {
            return "CONFIGURE: Name = " + name;
        }
    }

    /// <summary>
    /// Each of the following wrappers holds one enum as element text; XmlSerializer writes the
    /// member name, e.g. &lt;BCI2SIN&gt;MIC&lt;/BCI2SIN&gt;, and text that matches no member makes
    /// reading fail.
    /// </summary>
    public class CACAMBCI2SInConfig
    {
        [XmlText]
        public EBCI2SInConfig BCI2SInConfig;

        public CACAMBCI2SInConfig()
        {
            // OFF is also the enum's zero value, so this matches the field's default.
            BCI2SInConfig = EBCI2SInConfig.OFF;
        }

        public CACAMBCI2SInConfig(EBCI2SInConfig InitialBCI2SInConfig)
        {
            BCI2SInConfig = InitialBCI2SInConfig;
        }

        public override string ToString()
        {
            return "BCI2SIN: \"" + BCI2SInConfig + "\"";
        }

        public enum EBCI2SInConfig
        {
            OFF, MIC, AURORA_MIC_TO_ANALOG
        }
    }

    public class CACAMBCI2SOutConfig
    {
        [XmlText]
        public EBCI2SOutConfig BCI2SOutConfig;
        /// <summary>
        /// The label joins the enum name and this parameter with an underscore, e.g. ROUTEREQ with
        /// "3" prints as "ROUTEREQ_3", and OFF with the empty default prints as "OFF_".
        /// </summary>
        [XmlAttribute]
        public string ROUTEREQPAR = "";

        public CACAMBCI2SOutConfig()
        {
            BCI2SOutConfig = EBCI2SOutConfig.OFF;
        }

        public CACAMBCI2SOutConfig(EBCI2SOutConfig InitialBCI2SOutConfig)
        {
            BCI2SOutConfig = InitialBCI2SOutConfig;
        }

        public override string ToString()
        {
            return "BCI2SOUT: \"" + BCI2SOutConfig + "_" + ROUTEREQPAR + "\"";
        }
        
        public enum EBCI2SOutConfig
        {
            OFF, AUX, A2DP, TV, PHONE, ROUTEREQ
        }
    }

    public class CACAMI2SConfig
    {
        [XmlText]
        public EI2SConfig I2SConfig;

        public CACAMI2SConfig()
        {
            // Each of these enum wrappers sets its default explicitly in the parameterless
            // constructor; for the I2S, mic and telecoil wrappers it is Disable, the first member.
            I2SConfig = EI2SConfig.Disable;
        }

        public CACAMI2SConfig(EI2SConfig InitialI2SConfig)
        {
            I2SConfig = InitialI2SConfig;
        }

        public override string ToString()
        {
            return "I2SCONFIG: \"" + I2SConfig + "\"";
        }

        public enum EI2SConfig
        {
            Disable, Left, Right, Mono, Stereo, MonoBidirectional, StereoBidirectional
        }
    }

    public class CACAMMicConfig
    {
        [XmlText]
        public EMicConfig MicConfig;

        public CACAMMicConfig()
        {
            MicConfig = EMicConfig.Disable;
        }

        public CACAMMicConfig(EMicConfig InitialMicConfig)
        {
            MicConfig = InitialMicConfig;
        }

        public override string ToString()
        {
            return "MICCONFIG: \"" + MicConfig + "\"";
        }

        public enum EMicConfig
        {
            Disable, Passthrough, Dir, Omni, Enhanced_Omni, Mic1, Mic2
        }
    }

    public class CACAMTelecoilConfig
    {
        [XmlText]
        public ETelecoilConfig TelecoilConfig;

        public CACAMTelecoilConfig()
        {
            TelecoilConfig = ETelecoilConfig.Disable;
        }

        public CACAMTelecoilConfig(ETelecoilConfig InitialTelecoilConfig)
        {
            TelecoilConfig = InitialTelecoilConfig;
        }

        public override string ToString()
        {
            return "TELECOILCONFIG: \"" + TelecoilConfig + "\"";
        }

        public enum ETelecoilConfig
        {
            Disable, Passthrough, Auto_Level_Control
        }
    }

    /// <summary>
    /// The three output wrappers (OBLE, I2S, DDC) all use a two-value Off/On enum and default to
    /// Off.
    /// </summary>
    public class CACAMOBLEOut
    {
        [XmlText]
        public EOBLEOutputStatus OBLEOut;

        public CACAMOBLEOut()
        {
            OBLEOut = EOBLEOutputStatus.Off;
        }

        public CACAMOBLEOut(EOBLEOutputStatus InitialOBLEOut)
        {
            OBLEOut = InitialOBLEOut;
        }

        public override string ToString()
        {
            return "OBLEOUT: \"" + OBLEOut + "\"";
        }
        
        public enum EOBLEOutputStatus
        {
            Off, On
        }
    }

    public class CACAMI2SOut
    {
        [XmlText]
        public EI2SOutputStatus I2SOut;

        public CACAMI2SOut()
        {
            I2SOut = EI2SOutputStatus.Off;
        }

        public CACAMI2SOut(EI2SOutputStatus InitialI2SOut)
        {
            I2SOut = InitialI2SOut;
        }

        public override string ToString()
        {
            return "I2SOUT: \"" + I2SOut + "\"";
        }
        
        public enum EI2SOutputStatus
        {
            Off, On
        }
    }

    public class CACAMDDCOut
    {
        [XmlText]
        public EDDCOutputStatus DDCOut;

        public CACAMDDCOut()
        {
            DDCOut = EDDCOutputStatus.Off;
        }

        public CACAMDDCOut(EDDCOutputStatus InitialDDCOut)
        {
            DDCOut = InitialDDCOut;
        }

        public override string ToString()
        {
            return "DDCOUT: \"" + DDCOut + "\"";
        }
        
        public enum EDDCOutputStatus
        {
            Off, On
        }
    }

    public class CACAMOBLEContent
    {
        [XmlText]
        public EOBLEContent OBLEContent;

        public CACAMOBLEContent()
        {
            // The default here is A2DP (value 10), not the zero member FM.
            OBLEContent = EOBLEContent.A2DP;
        }

        public CACAMOBLEContent(EOBLEContent InitialContent)
        {
            OBLEContent = InitialContent;
        }

        public override string ToString()
        {
            return "OBLECONTENT: \"" + OBLEContent + "\"";
        }

        public enum EOBLEContent
        {
            /// <summary>
            /// Members without an initializer take the previous value plus one: FM=0, Telecoil=1,
            /// Line_Input=2, Phone_NB=8, Wide_Band_Speech=9, A2DP=10, TV_Stereo=16, TV_Mono=17,
            /// TV_Surrond=18, Remote_Mic_Partner=24, Remote_Mic_Table=25. The XmlIgnore members are
            /// left out of the XML name mapping, so only the first group can appear as element
            /// text. Because OBLE_CONTENT_A2DP shares the value 10, Enum.ToString may print either
            /// name for it.
            /// </summary>
            FM, Telecoil, Line_Input, Phone_NB = 8, Wide_Band_Speech, A2DP, TV_Stereo = 16, TV_Mono, TV_Surrond, Remote_Mic_Partner = 24, Remote_Mic_Table,
            // Names the callers use.
            [XmlIgnore] OBLE_CONTENT_A2DP = A2DP, [XmlIgnore] NOT_USED = 0xFF, [XmlIgnore] BIDIRECTIONAL = 200, [XmlIgnore] BASIC_AUDIO = 201,
        }
    }

    public class CACAMOBLECodec
    {
        [XmlText]
        public EOBLECodec OBLECodec;

        public CACAMOBLECodec()
        {
            OBLECodec = EOBLECodec.None;
        }

        public CACAMOBLECodec(EOBLECodec InitialCodec)
        {
            OBLECodec = InitialCodec;
        }

        public override string ToString()
        {
            return "OBLECODEC: \"" + OBLECodec + "\"";
        }

        public enum EOBLECodec
        {
            /// <summary>
            /// None=0, G722=1, CELT=2 are the XML names. The ignored aliases cover 1 and add 3 to
            /// 5, which have no XML name.
            /// </summary>
            None, G722, CELT,
            // Names the callers use.
            [XmlIgnore] OBLE_CODEC_G722 = G722, [XmlIgnore] SBC = 3, [XmlIgnore] CVSDOUT = 4, [XmlIgnore] ULAW = 5,
        }
    }
    
    public class CACAMOBLERate
    {
        [XmlText]
        public EOBLERate OBLERate;

        public CACAMOBLERate()
        {
            // The default is F20000, the zero member, so a new object already holds the first
            // rate.
            OBLERate = EOBLERate.F20000;
        }

        public CACAMOBLERate(EOBLERate InitialRate)
        {
            OBLERate = InitialRate;
        }

        public override string ToString()
        {
            return "OBLERATE: \"" + OBLERate + "\"";
        }

        public enum EOBLERate
        {
            F20000, F25000
        }
    }

    public class CACAMOBLEChannels
    {
        [XmlText]
        public EOBLEChannels OBLEChannels;

        public CACAMOBLEChannels()
        {
            OBLEChannels = EOBLEChannels.Stereo;
        }

        public CACAMOBLEChannels(EOBLEChannels InitialChannels) 
        {
            OBLEChannels = InitialChannels;
        }

        public override string ToString()
        {
            return "OBLECHANNELS: \"" + OBLEChannels + "\"";
        }

        public enum EOBLEChannels
        {
            /// <summary>
            /// The values equal the channel count (Mono=1, Stereo=2), so the enum has no zero
            /// member. The upper-case aliases are ignored for XML and share these two values.
            /// </summary>
            Mono = 1, Stereo = 2,
            // Names the callers use.
            [XmlIgnore] MONO = Mono, [XmlIgnore] TWO = Stereo, [XmlIgnore] STEREO = Stereo, [XmlIgnore] OBLE_CHANNELS_STEREO = Stereo,
        }
    }

    public class CACAMMixer
    {
        /// <summary>
        /// Only GAINS elements are mapped, although the list type is object.
        /// </summary>
        [XmlElement("GAINS", Type = typeof(CACAMMixerGains))]
        public List<object> MixerElements = new List<object>();

        public CACAMMixer()
        {
        }

        public override string ToString()
        {
            return "MIXER";
        }
    }

    public class CACAMMixerGains
    {
        /// <summary>
        /// Output index is a byte attribute, so XML values must be from 0 to 255.
        /// </summary>
        [XmlAttribute]
        public byte output;
        /// <summary>
        /// An array of primitives as an attribute is written by XmlSerializer as one
        /// space-separated list, e.g. gains="1 0.5 0 0 0". The loaded array length follows the XML,
        /// not the five slots set in the constructor.
        /// </summary>
        [XmlAttribute]
        public double[] gains;

        public CACAMMixerGains()
        {
            output = 0;
            gains = new double[5];
        }

        public CACAMMixerGains(byte InitialOutput, double[] InitialGains)
        {
            output = InitialOutput;
            // Stores the caller's array reference itself, so later changes to that array are
            // visible here.
            gains = InitialGains;
        }

        public override string ToString()
        {
            // Each gain gets four decimals and a trailing space, and TrimEnd removes the last
            // space: gains {1, 0.5} give GAINS: "1.0000 0.5000. string.Format uses the current
            // culture, so the decimal separator can differ.
            System.Text.StringBuilder sb = new System.Text.StringBuilder("GAINS: \"");

            foreach (double gain in gains)
            {
                sb.Append(string.Format("{0:0.0000} ", gain));
            }

            return sb.ToString().TrimEnd();
        }

	 /// Returns the gains in fixpoint format with 19 fractional bits.
	public uint[] GetFixpointGains()
	{
		// Scales by 1 << 19 = 524288 and rounds to the nearest integer: 1.0 gives 524288 and 0.25
		// gives 131072. Convert.ToUInt32 rounds halves to even and throws OverflowException for
		// results below zero or above UInt32.MaxValue, i.e. gains under -0.5 or at 8192 and above.
		var fixpointgains = from gain in gains
			select Convert.ToUInt32(gain * (1 << 19));
		return fixpointgains.ToArray();
	}
    }

    public class CACAMSRateConvMode
    {
        [XmlText]
        public ESRateConvMode SRateConvMode;

        public CACAMSRateConvMode()
        {
            SRateConvMode = ESRateConvMode.Asynchronous;
        }

        public CACAMSRateConvMode(ESRateConvMode InitialSRateConvMode)
        {
            SRateConvMode = InitialSRateConvMode;
        }

        public override string ToString()
        {
            return "SRATECONVMODE: \"" + SRateConvMode + "\"";
        }

        public enum ESRateConvMode
        {
            /// <summary>
            /// Synchronous=0 and Asynchronous=1 are the XML names; the ignored aliases repeat 1 or
            /// add 2 and 3, which have no XML name.
            /// </summary>
            Synchronous, Asynchronous,
            // Names the callers use.
            [XmlIgnore] ASYNC = Asynchronous, [XmlIgnore] SAMPLE_RATE_CONVERSION_ASYNCHRONOUS = Asynchronous, [XmlIgnore] HIGH = 2, [XmlIgnore] SMALL_ROOM_CODECS_ONLY = 3,
        }
    }

    public class CACAuroraConfig : CACConfigElement
    {
        /// <summary>
        /// Start/stop loopback, mic routing and SPI setup steps keep their document order in one
        /// list.
        /// </summary>
        [XmlElement("STOPI2SLOOPBACK",      Type = typeof(CACAuroraStopI2sLoopback))]
        [XmlElement("STARTI2SLOOPBACK",     Type = typeof(CACAuroraStartI2sLoopback))]
        [XmlElement("STARTMICTOI2S",        Type = typeof(CACAuroraStartMicToI2s))]
        [XmlElement("STOPMICTOI2S",         Type = typeof(CACAuroraStopMicToI2s))]
        [XmlElement("CONFIGUREAUDIOSPI",    Type = typeof(CACAuroraConfigAudioSpi))]
        public List<CACAuroraElement> m_AuroraActions;

        public CACAuroraConfig()
        {
            m_AuroraActions = new List<CACAuroraElement>();
        }

        public override string ToString()
        {
            return "AURORA_CONFIG";
        }
    }

    public class CACAuroraElement
    {
    }

    public class CACAuroraStopI2sLoopback : CACAuroraElement
    {
        public override string ToString()
        {
            return "Stop I2S loopback";
        }
    }

    public class CACAuroraStartI2sLoopback : CACAuroraElement
    {
        /// <summary>
        /// Width is kept as a string attribute; no range is checked here.
        /// </summary>
        [XmlAttribute("I2sWidth")]
        public string I2sWidth;
        

        public override string ToString()
        {
            return "Start I2S loopback I2sWidth " + I2sWidth;
        }
    }

    public class CACAuroraStartMicToI2s : CACAuroraElement
    {
        /// <summary>
        /// All four routing parameters are unparsed attribute strings; the label prints them in the
        /// order channel, width, sample rate, offset.
        /// </summary>
        [XmlAttribute("I2sWidth")]
        public string I2sWidth;
        [XmlAttribute("I2sSampleRate")]
        public string I2sSampleRate;
        [XmlAttribute("I2sOffset")]
        public string I2sOffset;
        [XmlAttribute("MicChannel")]
        public string MicChannel;
        

        public override string ToString()
        {
            return "Start Mic " + MicChannel + " to I2S " + I2sWidth + " samplerate " + I2sSampleRate + " offset " + I2sOffset;
        }
    }

    public class CACAuroraStopMicToI2s : CACAuroraElement
    {    

        public override string ToString()
        {
            return "Stop Mic to I2S";
        }
    }

    public class CACAuroraConfigAudioSpi : CACAuroraElement
    {
        /// <summary>
        /// The mic, driver and gain settings are strings passed through as written in the XML.
        /// </summary>
        [XmlAttribute("MicConfig")]
        public string MicConfig;
        [XmlAttribute("OutputDriver")]
        public string OutputDriver;
        [XmlAttribute("Gain")]
        public string Gain;

        public override string ToString()
        {
            return "Configure audio SPI mic " + MicConfig + " output " + OutputDriver + " gain " + Gain;
        }     
    }


    public class CACAudioConfigurations
    {
        /// <summary>
        /// Holds the whole document; Load swaps in a new instance rather than filling the existing
        /// one.
        /// </summary>
        public CACNebula        m_Nebula;

        public CACAudioConfigurations()
        {
            m_Nebula     = new CACNebula();
        }

        /// <summary>
        /// StreamWriter creates the file or truncates an existing one and writes UTF-8.
        /// </summary>
        public void     Save(string FileName)
        {
            StreamWriter        Writer;
            XmlSerializer       Serializer;
            XmlSerializerNamespaces NameSpace;

            Writer   = new StreamWriter(FileName);
            NameSpace = new XmlSerializerNamespaces();
            
            // Mapping the empty prefix to the empty namespace stops XmlSerializer from adding the
            // default xsi and xsd namespace declarations to NEBULA.
            NameSpace.Add("", "");
            
            Serializer   = new XmlSerializer(typeof(CACNebula));
            Serializer.Serialize(Writer, m_Nebula, NameSpace);
            // Close flushes the buffered text to the file and releases it.
            Writer.Close();
        }

        /// <summary>
        /// m_Nebula is assigned only after Deserialize returns, so a malformed file throws and
        /// leaves the previously held tree in place.
        /// </summary>
        public void     Load(string FileName)
        {
            StreamReader Reader;
            XmlSerializer Serializer;

            Reader        = new StreamReader(FileName);
            Serializer    = new XmlSerializer(typeof(CACNebula));
            try 
            {
                m_Nebula     = (CACNebula)Serializer.Deserialize(Reader);        
            }
            finally 
            {
                // The finally block closes the file whether deserialization succeeds or throws.
                Reader.Close();
            }

            return;
        }
    }
}
