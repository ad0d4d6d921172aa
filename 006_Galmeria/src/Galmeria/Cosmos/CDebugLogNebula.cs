/*
 * Maps a NEBULA debug-log XML document to and from objects through System.Xml.Serialization: an
 * AUTHOR element with header attributes, and a DEBUGLOG element holding a DICTIONARY and a LOG.
 * The DICTIONARY maps byte ids to source and type names. The LOG holds ENTRY and LOGVOID items in
 * a single list, in document order. An ENTRY stores its payload as space-separated number text,
 * which GetContent and GetContentAsString parse through StringToInt into bytes and then read
 * according to the entry's type byte. DEBUGLOG.GetSource and GetType look up an entry's ids in the
 * dictionary to give names. Every constructor creates its child objects and lists, so a new
 * instance has no null members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

// Nebula XML PARSER

namespace Galmeria.Cosmos
{
    // Main class of XML. This describes the XML…
    [XmlRoot("NEBULA")]
    public class CDebugLogNebula
    {

        // Contains the author of the debug log
        public class AUTHOR
        {
            /// <summary>
            /// The four header values are kept as raw attribute strings. Nothing here parses the
            /// times or the version.
            /// </summary>
            [XmlAttribute("author")]
            public String m_Author;

            [XmlAttribute("version")]
            public String m_Version;

            [XmlAttribute("timeopen")]
            public String m_TimeOpen;

            [XmlAttribute("timeclose")]
            public String m_TimeClose;
        }

        /// <summary>
        /// Serialized as an AUTHOR child element of NEBULA.
        /// </summary>
        [XmlElement("AUTHOR")]
        public AUTHOR m_Author;

        // Main debug log
        public class DEBUGLOG
        {
            [XmlAttribute("device")]
            public String m_Device;

            [XmlAttribute("version")]
            public String m_Version;

            /// <summary>
            /// XmlSerializer parses this attribute straight into a byte. A value outside 0 to 255,
            /// or one that is not a number, makes deserialization fail.
            /// </summary>
            [XmlAttribute("id")]
            public Byte m_Id;

            [XmlAttribute("name")]
            public String m_Name;

            /// <summary>
            /// Unlike the AUTHOR times, these are typed UInt32, so the attribute text must be an
            /// unsigned decimal number to deserialize.
            /// </summary>
            [XmlAttribute("timeopen")]
            public UInt32 m_TimeOpen;

            [XmlAttribute("timeclose")]
            public UInt32 m_TimeClose;


            // Contains the dictionary
            // All ids used are defined in this part of the debug log
            public class DICTIONARY
            {

                // Contains a source definition
                public class SOURCE
                {
                    /// <summary>
                    /// This id is what CLogItem.m_Source refers to. DICTIONARY.GetSource matches on
                    /// it.
                    /// </summary>
                    [XmlAttribute("id")]
                    public Byte m_Id;

                    [XmlAttribute("name")]
                    public String m_Name;

                    // Default
                    public SOURCE()
                    {
                        // XmlSerializer needs this parameterless constructor. It creates the
                        // object with these defaults and then overwrites them with any attributes
                        // that are present.
                        m_Id = 0;
                        m_Name = "";
                    }

                    // Init
                    public SOURCE(Byte Id, String Name)
                    {
                        m_Id = Id;
                        m_Name = Name;
                    }

                    /// <summary>
                    /// Formatting a SOURCE yields only its name, not the class name.
                    /// </summary>
                    public override String ToString()
                    {
                        return (m_Name);
                    }
                }

                /// <summary>
                /// Because this is XmlElement rather than XmlArray, the SOURCE elements sit
                /// directly under DICTIONARY with no wrapper element. Duplicate ids are allowed,
                /// and GetSource returns the first one.
                /// </summary>
                [XmlElement("SOURCE")]
                public List<SOURCE> m_Sources;

                public class TYPE
                {
                    [XmlAttribute("id")]
                    public Byte m_Id;

                    [XmlAttribute("name")]
                    public String m_Name;

                    // Default
                    public TYPE()
                    {
                        m_Id = 0;
                        m_Name = String.Empty;
                    }

                    // Init
                    public TYPE(Byte Id, String Name)
                    {
                        m_Id = Id;
                        m_Name = Name;
                    }
                }

                /// <summary>
                /// TYPE elements also sit directly under DICTIONARY. A TYPE id is matched against
                /// CEntry.m_Type by GetType.
                /// </summary>
                [XmlElement("TYPE")]
                public List<TYPE> m_Types;

                public class TIMERESOLUTION
                {
                    /// <summary>
                    /// The tick count is kept as a number. No code in this file uses it.
                    /// </summary>
                    [XmlAttribute("ticks")]
                    public UInt32 m_Ticks;

                    // Default
                    public TIMERESOLUTION()
                    {
                        m_Ticks = 0;
                    }

                    // Init
                    public TIMERESOLUTION(UInt32 ticks)
                    {
                        m_Ticks = ticks;
                    }
                }

                [XmlElement("TIMERESOLUTION")]
                public TIMERESOLUTION m_TimeResolution;

                // Initialize…
                public DICTIONARY()
                {
                    // The lists start empty rather than null, so a lookup on a new dictionary runs
                    // its loop zero times and falls through to the not-found result.
                    m_Sources = new List<SOURCE>();
                    m_Types = new List<TYPE>();
                    m_TimeResolution = new TIMERESOLUTION();
                }

                // GetSource()
                public String GetSource(Byte SourceId)
                {

                    // Linear scan, so the first SOURCE with a matching id wins. When no id
                    // matches, the method returns null.
                    foreach (SOURCE item in m_Sources)
                    {
                        if (item.m_Id == SourceId)
                            return (item.m_Name);
                    }

                    return (null);
                }

                // GetType()
                public String GetType(Byte TypeId)
                {

                    // Same first-match scan as GetSource. The not-found result differs, though:
                    // "N/A" here rather than null, so callers must handle the two cases
                    // differently.
                    foreach (TYPE item in m_Types)
                    {
                        if (item.m_Id == TypeId)
                            return (item.m_Name);
                    }

                    return ("N/A");
                }
            }

            /// <summary>
            /// Serialized as the DICTIONARY child element of DEBUGLOG.
            /// </summary>
            [XmlElement("DICTIONARY")]
            public DICTIONARY m_Dictionary;

            // Log data
            public class LOG
            {

                // Entries. This is the log data
                public class CLogItem
                {

                    // Id of source
                    [XmlAttribute("source")]
                    public Byte m_Source;

                    // Timestamp in system clock
                    [XmlAttribute("time")]
                    public UInt32 m_Time;

                    /// <summary>
                    /// XmlIgnore keeps this field out of the XML in both directions.
                    /// UInt32.MaxValue is its starting value, and both constructors set it again.
                    /// Nothing in this file computes it.
                    /// </summary>
                    [XmlIgnore]
                    public UInt32 m_iDeltaTimeMs = UInt32.MaxValue;

                    /// <summary>
                    /// A zero-length array that the base GetContent returns, so items without
                    /// content give an empty array rather than null.
                    /// </summary>
                    private long[] m_EmptyContents = new long[0];


                    // Initialize
                    public CLogItem()
                    {
                        // Parameterless constructor needed by XmlSerializer. Attribute values
                        // replace these zeros during deserialization.
                        m_Source = 0;
                        m_Time = 0;
                        m_iDeltaTimeMs = UInt32.MaxValue;
                    }

                    // Initialize
                    public CLogItem(Byte iSource, UInt32 iTime)
                    {
                        m_Time = iTime;
                        m_Source = iSource;
                        m_iDeltaTimeMs = UInt32.MaxValue;
                    }

                    // Virtual functions
                    public virtual long[] GetContent()
                    {
                        // CLogVoid does not override these methods, so a LOGVOID item reports
                        // empty content, an empty contents type and an empty string.
                        return m_EmptyContents;
                    }

                    public virtual string GetContentsType()
                    {
                        return "";
                    }

                    public virtual String GetContentAsString()
                    {
                        return "";
                    }

                    /// <summary>
                    /// The base version always fails with Output 0. Only CEntry supplies real
                    /// parsing.
                    /// </summary>
                    public virtual bool StringToInt(string sInput, out int Output)
                    {
                        Output = 0;
                        return false;
                    }

                }

                /// <summary>
                /// An ENTRY element. Its payload text is parsed into m_Size bytes, and m_Type
                /// chooses how those bytes are read.
                /// </summary>
                public class CEntry : CLogItem
                {

                    /// <summary>
                    /// Values count up from ASCII = 0 to LOGSTOP = 9. NUMBER_OF_TYPES = 10 is a
                    /// count, not a type, and serves as the upper bound in GetContentsType and in
                    /// the LOG constructor. m_Type holds the raw byte and is compared against these
                    /// values.
                    /// </summary>
                    public enum EntryType
                    {
                        ASCII = 0,
                        NUMBER,
                        INT8ARRAY,
                        UINT8ARRAY,
                        INT16ARRAY,
                        UINT16ARRAY,
                        INT32ARRAY,
                        UINT32ARRAY,
                        LOGSTART,
                        LOGSTOP,
                        NUMBER_OF_TYPES
                    }

                    // Size of content (Not sizeof, so real data, not memory size!)
                    [XmlAttribute("size")]
                    public UInt16 m_Size;

                    // See EntryType for entry
                    [XmlAttribute("type")]
                    public Byte m_Type;


                    // Actual contents
                    [XmlText]
                    public String m_Content;

                    // Initialize
                    public CEntry()
                    {
                        m_Size = 0;
                        m_Type = 0;
                        m_Content = String.Empty;
                    }

                    // Initialize
                    public CEntry(Byte isource, UInt16 isize, Byte itype, UInt32 itime, String icontent)
                        : base(isource, itime)
                    {
                        m_Size = isize;
                        m_Type = itype;
                        m_Content = icontent;
                    }

                    // Virtual functions
                    public override string GetContentsType()
                    {
                        // Range check before the cast. For example, m_Type 3 gives "UINT8ARRAY",
                        // and any byte of 10 or above gives "N/A" instead of a bare number.
                        if (m_Type < (byte)EntryType.NUMBER_OF_TYPES)
                        {
                            return ((EntryType)m_Type).ToString();
                        }

                        return "N/A";
                    }

                    //
                    // Returns ContentAsData()
                    //
                    byte[] ContentAsData()
                    {
                        // The output always has m_Size slots, so empty content yields m_Size zero
                        // bytes. The content is split on single spaces, and the token count must
                        // equal m_Size or the result is null; an extra space adds an empty token
                        // and fails that check. Each token is converted by StringToInt, and only
                        // its low 8 bits are kept. For example, m_Size 3 with "0x41 0x42 10" gives
                        // {0x41, 0x42, 0x0A}. A token of 256 becomes 0, and -1 becomes 255.
                        byte[] Output = new byte[m_Size];
                        char[] delimiter = { ' ' };

                        if (m_Content.Length == 0)
                            return (Output);

                        // First run through the line and split it up into mutiple 0x#
                        string[] splittedStr = m_Content.Split(delimiter);

                        if (splittedStr.Length != m_Size)
                            return null;

                        for (int i = 0; i < m_Size; i++)
                        {
                            int iConverted;

                            if (false == StringToInt(splittedStr[i], out iConverted))
                                return (null);

                            Output[i] = (byte)iConverted;

                        }

                        return (Output);
                    }

                    //
                    // Returns the content converted as a string
                    //
                    public override string GetContentAsString()
                    {

                        // ASCII entries decode the bytes as text. Encoding.ASCII replaces any byte
                        // above 0x7F with '?'.
                        if (m_Type == (byte)EntryType.ASCII)
                        {
                            // A null from ContentAsData is treated as empty content.
                            return (Encoding.ASCII.GetString(ContentAsData() ?? new byte[0]));
                        }
                        else if (m_Type == (byte)EntryType.UINT8ARRAY)
                        {
                            // BitConverter.ToString writes uppercase hex pairs joined by dashes,
                            // such as "0A-1B", and the Replace turns this into "0A 1B".
                            return (BitConverter.ToString(ContentAsData() ?? new byte[0]).Replace('-', ' '));
                        }


                        // Every other type joins the numbers from GetContent with spaces. For
                        // example, INT8ARRAY content "0xFF 0x01" gives "-1 1". GetContent returns
                        // null for NUMBER, so the ?? makes such entries print as an empty string.
                        return (String.Join(" ", GetContent() ?? new long[0]));
                    }

                    //
                    // Interpreters the content as the mentionned type and returns
                    // an array of int64.
                    //
                    public override long[] GetContent()
                    {

                        // A null from ContentAsData is read as empty content here for every
                        // array type.
                        byte[] Input = ContentAsData() ?? new byte[0];
                        // Stays null unless a case below assigns it. The NUMBER case does not, so
                        // GetContent returns null for NUMBER entries.
                        long[] Output = null;

                        switch (m_Type)
                        {
                            case (byte)EntryType.INT8ARRAY:
                                // The sbyte cast sign-extends, so 0xFF becomes -1. UINT8ARRAY
                                // below keeps 0xFF as 255.
                                Output = new long[Input.Length];

                                for (int i = 0; i < Input.Length; i++)
                                    Output[i] = (sbyte)Input[i];

                                break;

                            case (byte)EntryType.UINT8ARRAY:

                                Output = new long[Input.Length];

                                for (int i = 0; i < Input.Length; i++)
                                    Output[i] = Input[i];
                                break;

                            case (byte)EntryType.INT16ARRAY:

                                // Each pair of bytes makes one value in the platform byte order
                                // used by BitConverter. On little-endian hardware, {0x34, 0x12}
                                // gives 0x1234 = 4660.
                                Output = new long[Input.Length / 2];

                                for (int i = 0; i < Input.Length; i += 2)
                                    Output[i / 2] = (Int16)BitConverter.ToInt16(Input, i);

                                break;

                            case (byte)EntryType.UINT16ARRAY:
                                Output = new long[Input.Length / 2];

                                for (int i = 0; i < Input.Length; i += 2)
                                    Output[i / 2] = (UInt16)BitConverter.ToUInt16(Input, i);
                                break;

                            case (byte)EntryType.INT32ARRAY:
                                // Each group of four bytes makes one value, in the same
                                // BitConverter byte order. The UInt32 variant below keeps values
                                // above Int32.MaxValue positive in the long result.
                                Output = new long[Input.Length / 4];

                                for (int i = 0; i < Input.Length; i += 4)
                                    Output[i / 4] = (Int32)BitConverter.ToInt32(Input, i);
                                break;

                            case (byte)EntryType.UINT32ARRAY:
                                Output = new long[Input.Length / 4];

                                for (int i = 0; i < Input.Length; i += 4)
                                    Output[i / 4] = (UInt32)BitConverter.ToUInt32(Input, i);
                                break;

                            case (byte)EntryType.NUMBER:
                                break;

                            // ASCII, LOGSTART, LOGSTOP and any type byte of 10 or above fall
                            // through to here. Each byte is returned as a value from 0 to 255.
                            default:

                                Output = new long[Input.Length];

                                for (int i = 0; i < Input.Length; i++)
                                    Output[i] = Input[i];

                                break;

                        }

                        return (Output);
                    }

                    //
                    // Attempts to convert sInput into a byte
                    //
                    public override bool StringToInt(string sInput, out int Output)
                    {
                        // The "0x" prefix check ignores case. Text after the prefix is parsed as
                        // hex with AllowHexSpecifier; otherwise the whole string is parsed as
                        // decimal. Any exception from parsing, such as bad format, overflow or
                        // null input, gives false with Output 0. Examples: "0x1A" gives 26, "26"
                        // gives 26, and "1A" fails.
                        try
                        {

                            if (String.Compare(sInput, 0, "0x", 0, 2, true) == 0)
                            {
                                string Converted = sInput.Substring(2, sInput.Length - 2);
                                Output = (int)int.Parse(Converted, System.Globalization.NumberStyles.AllowHexSpecifier);
                            }
                            else
                            {
                                Output = (int)int.Parse(sInput);
                            }

                        }
                        catch
                        {
                            Output = 0;
                            return false;
                        }

                        return true;
                    }

                }

                /// <summary>
                /// A LOGVOID element. It carries only the base source and time attributes, and has
                /// no type byte or payload.
                /// </summary>
                public class CLogVoid : CLogItem
                {

                    public override string GetContentsType()
                    {
                        return ("");
                    }
                }

                /// <summary>
                /// The two XmlElement attributes let one list take both element names. The
                /// serializer picks CLogVoid or CEntry from each element's name and keeps their
                /// order in the document.
                /// </summary>
                [XmlElement("LOGVOID", typeof(CLogVoid))]
                [XmlElement("ENTRY", typeof(CEntry))]
                public List<CLogItem> m_Entries;

                // Source -- Type
                [XmlIgnore]
                private List<string> SourceTypeListValue = new List<string>();
                /// <summary>
                /// XmlIgnore keeps this out of the XML. The constructor fills it with the EntryType
                /// names "ASCII" through "LOGSTOP", so each name's index equals its type value.
                /// </summary>
                [XmlIgnore]
                public List<string> SourceTypeList { get { return SourceTypeListValue; } }

                public LOG()
                {
                    m_Entries = new List<CLogItem>();

                    // Stops before the NUMBER_OF_TYPES count, so the count itself is never added
                    // as a name.
                    for (CEntry.EntryType i = CEntry.EntryType.ASCII;
                        i < CEntry.EntryType.NUMBER_OF_TYPES; i++)
                    {
                        SourceTypeListValue.Add(i.ToString());
                    }

                }
            }

            [XmlElement("LOG")]
            public LOG m_Log;


            // Initialize
            public DEBUGLOG()
            {
                // Creates both children, so m_Dictionary and m_Log can be used as soon as a
                // DEBUGLOG is built.
                m_Dictionary = new DICTIONARY();
                m_Log = new LOG();
            }


            // Returns source of LogItem
            public String GetSource(LOG.CLogItem LogItem)
            {
                // Exact type comparison: only CEntry items get a dictionary lookup, and a LOGVOID
                // gives null. The result is also null when the source id is not in the dictionary.
                if (LogItem.GetType() == typeof(LOG.CEntry))
                {
                    LOG.CEntry Cast = (LOG.CEntry)LogItem;
                    return (m_Dictionary.GetSource(Cast.m_Source));
                }

                return (null);
            }

            // Returns datatype of LogItem
            public String GetType(LOG.CLogItem LogItem)
            {
                // Unlike GetContentsType, this uses the dictionary's TYPE names, not the EntryType
                // names. An entry whose id is missing gives "N/A", and any non-entry gives "Log
                // void".
                if (LogItem.GetType() == typeof(LOG.CEntry))
                {
                    LOG.CEntry Cast = (LOG.CEntry)LogItem;
                    return (m_Dictionary.GetType(Cast.m_Type));
                }

                return ("Log void");
            }
        }

        [XmlElement("DEBUGLOG")]
        public DEBUGLOG m_Debuglog;

        // Init
        public CDebugLogNebula()
        {
            // Creates both top-level children, so serializing a new root always writes both AUTHOR
            // and DEBUGLOG.
            m_Author = new AUTHOR();
            m_Debuglog = new DEBUGLOG();
        }

    }

}
