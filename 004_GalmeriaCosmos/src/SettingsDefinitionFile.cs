/*
 * Parses a settings definition XML file into targets, collections and settings, and converts
 * setting values between typed-in text and integer arrays. LoadSettingsDefFile first clears
 * earlier results and checks for the NEBULA root and a SETTINGSDEFS element. It then walks the
 * TARGET, COLLECTION, SETTING and ENUM elements in document order through ReadTarget,
 * ReadCollection, ReadSetting and ReadEnum. Each reader returns null for a bad element and appends
 * a message to the shared error list. Every accepted setting is also registered in a SettingsMap
 * under a "target.collection.setting" key, so name lookups and key lookups reach the same
 * SettingDefinition objects. SetVersion affects only settings read after it is called, because
 * ReadSetting reads the selected version while loading.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Collections;
using System.Linq;


namespace Galmeria.Cosmos
{
    /// <summary>
    /// Loader and Validator of Nebula package files.
    /// 
    /// </summary>
    public class SettingsDefinitionFile
    {
        #region Public classes

        /// <summary>
        /// Holds one TARGET element: its id, its 8-bit key, and its collections in document order.
        /// </summary>
        public class CSettingsDefinitionTarget
        {
            public string m_sId;
            public byte m_iKey;
            //
            public CSettingsDefinitionCollection GetCollection(byte iKey)
            {
                // Linear search that returns the first collection with the given key, or null when
                // none matches. If keys repeat, the earliest collection wins.
                foreach (CSettingsDefinitionCollection collection in m_CollectionList)
                {
                    if (collection.m_iKey == iKey)
                    {
                        return collection;
                    }
                }
                return null;
            }

            /// <summary>
            /// Same search by id, with the same first-match rule and null on no match.
            /// </summary>
            public CSettingsDefinitionCollection GetCollection(string sId)
            {
                foreach (CSettingsDefinitionCollection collection in m_CollectionList)
                {
                    if (collection.m_sId == sId)
                    {
                        return collection;
                    }
                }
                return null;
            }
            /// <summary>
            /// Filled by ReadTarget, and only from collections that loaded without error.
            /// </summary>
            public List<CSettingsDefinitionCollection> m_CollectionList = new List<CSettingsDefinitionCollection>();
        }

        /// <summary>
        /// Holds one COLLECTION element: its id, its 8-bit key (checked to fit in a byte), and its
        /// settings.
        /// </summary>
        public class CSettingsDefinitionCollection
        {
            public string m_sId;
            public byte m_iKey;
            //
            public uint GetSize()
            {
                // Sums the byte sizes of all settings. For example, a uint16 with count 3 (6
                // bytes) plus a uint8 with count 1 (1 byte) gives 7.
                UInt32 iSize = 0;
                foreach (SettingDefinition setting in m_SettingsList)
                {
                    iSize += setting.GetSize();
                }
                return iSize;
            }

            public SortedList<UInt16, SettingDefinition> GetSortedSettingsList()
            {
                // SortedList.Add throws ArgumentException when two settings in the collection
                // share a key. Setting keys are not checked for uniqueness while loading; only the
                // target.collection.setting symbol is.
                SortedList<UInt16, SettingDefinition> SortedList = new SortedList<ushort, SettingDefinition>();
                foreach (SettingDefinition setting in m_SettingsList)
                {
                    SortedList.Add(setting.GetKey(), setting);
                }
                return SortedList;
            }
            public List<SettingDefinition> m_SettingsList = new List<SettingDefinition>();
        }

        /// <summary>
        /// One name/value pair from an ENUM element, passed from ReadEnum to ReadSetting.
        /// </summary>
        private class CEnum
        {
            public int iValue;
            public string sName;
        }

        public class SettingsMap
        {
            /// <summary>
            /// Reports a duplicate key by returning false instead of throwing. In that case the
            /// entry already stored is kept.
            /// </summary>
            public Boolean AddSettingDefinition(string sSettingKey, SettingDefinition Value)
            {
                try
                {
                    this.m_SettingsDictionary.Add(sSettingKey, Value);
                }
                catch (System.ArgumentException)
                {
                    /* Setting key already exists */
                    return false;
                }
                return true;
            }

            public int GetNumberOfSettings()
            {
                return this.m_SettingsDictionary.Count;
            }

            /// <summary>
            /// Return a settings definition
            /// </summary>
            /// <param name="sSettingKey">the settings key is target.collection.setting</param>
            public SettingDefinition GetSetting(string sSettingKey)
            {
                SettingDefinition setting;
                // Returns null for a key that was never registered.
                if (this.m_SettingsDictionary.TryGetValue(sSettingKey, out setting))
                {
                    return setting;
                }

                return null;
            }

            /// <summary>
            /// Keys have the form "target.collection.setting" and are built from the id attributes
            /// in ReadSetting.
            /// </summary>
            private Dictionary<string, SettingDefinition> m_SettingsDictionary = new Dictionary<string, SettingDefinition>();

            /// <summary>
            /// Returning the dictionary's enumerator lets foreach run directly over a SettingsMap,
            /// giving key/value pairs in dictionary order.
            /// </summary>
            public Dictionary<string, SettingDefinition>.Enumerator GetEnumerator()
            {
                return m_SettingsDictionary.GetEnumerator();
            }
        }

        /// <summary>
        /// Describes one SETTING element. A value of this setting is an Int32 array with m_iCount
        /// elements, and the two Convert methods translate it to and from text.
        /// </summary>
        public class SettingDefinition
        {
            /// <summary>
            /// Each name fixes signedness and an element width of 1 to 4 bytes. GetSize and
            /// TypeIsUnSigned switch on these members, and ReadSetting matches the XML type
            /// attribute against these exact names.
            /// </summary>
            public enum EType
            {
                uint8,
                sint8,
                uint16,
                sint16,
                uint24,
                sint24,
                uint32,
                sint32
            }

            /// <summary>
            /// Public so ReadSetting can fill it after construction. It maps an enum name to its
            /// value and is used in both conversion directions.
            /// </summary>
            public Dictionary<string, int> m_EnumDictionary = new Dictionary<string, int>();
            private byte m_Target;
            private byte m_Collection;
            private UInt16 m_Key;
            private string m_sId;
            private EType m_eType;
            /// <summary>
            /// Min and max are parsed as 64-bit values, so the full uint32 range fits alongside
            /// negative limits.
            /// </summary>
            private Int64 m_Min;
            private Int64 m_Max;
            /// <summary>
            /// Number of elements in a value. ReadSetting uses 1 when the count attribute is
            /// absent.
            /// </summary>
            private UInt32 m_iCount;
            private string m_sDescription;
            /// <summary>
            /// "ASCII" and "CSR_STRING" select the string conversions. Any other value, including
            /// empty, selects whitespace-separated numbers.
            /// </summary>
            private string m_sEncoding;

            /// <summary>
            /// Converts a string recieved in settings GUI to a integer array. 
            /// If the enames are used in the input string the enums will be translated into values.
            /// For types eq CSR_STRING or ASCII the string will be converted into bytes.
            /// 
            /// </summary>
            public bool Convert(string sValue, out Int32[] Value)
            {
                //Remove empty spaces at begin and end
                sValue = sValue.Trim();

                // Trim runs first, so leading and trailing spaces never become characters in the
                // two string encodings.
                switch (m_sEncoding)
                {
                    case "ASCII":
                        // Each character becomes its UTF-16 code: "AB" gives {65, 66}. Input
                        // longer than m_iCount is kept at its full length.
                        Value = sValue.Select(c => System.Convert.ToInt32(c)).ToArray();
                        if (this.m_iCount > Value.Length)
                        {
                            // Pads with zeros up to m_iCount. With count 4, "AB" becomes {65, 66,
                            // 0, 0}.
                            Value = Value.Concat(new int[this.m_iCount - Value.Length]).ToArray();
                        }
                        break;
                    case "CSR_STRING":
                        // Two characters per 16-bit value, low byte first. Input shorter than
                        // m_iCount values is padded with zeros.
                        Value = new int[(sValue.Length + 1) / 2];
                        for (int CharIndex = 0; CharIndex < sValue.Length; CharIndex++)
                        {
                            // Traced for "ABC": the array gets (3+1)/2 = 2 entries. 'A' (0x41)
                            // goes into the low byte and 'B' (0x42) into the high byte, giving
                            // 0x4241; 'C' alone gives 0x0043. Each character is masked to its low
                            // 8 bits.
                            Value[CharIndex / 2] |= (sValue[CharIndex] & 0xFF) << (8 * (CharIndex % 2));
                        }
                        if (this.m_iCount > Value.Length)
                        {
                            Value = Value.Concat(new int[this.m_iCount - Value.Length]).ToArray();
                        }
                        break;
                    default:
                        // Allocated at exactly m_iCount elements, because the input must have that
                        // many tokens.
                        Value = new int[this.m_iCount];
                        char[] splitChars = new char[] { ' ', '\n', '\t' };
                        // RemoveEmptyEntries makes runs of spaces, tabs and newlines act as one
                        // separator, so "1  2\n3" gives three tokens.
                        string[] splittedLine = sValue.Split(splitChars, StringSplitOptions.RemoveEmptyEntries);
                        if (splittedLine.Length != this.m_iCount)
                        {
                            /* Number of elements do not match */
                            return false;
                        }
                        // Convert lines
                        for (UInt32 Index = 0; Index < m_iCount; Index++)
                        {
                            // A token is tried as a number before it is tried as an enum name.
                            // "0x10" gives 16, and a token that parses as a number is never looked
                            // up as a name.
                            if (!StringToInt(splittedLine[Index], out Value[Index]))
                            {
                                if (m_EnumDictionary.ContainsKey(splittedLine[Index]))
                                {
                                    Value[Index] = m_EnumDictionary[splittedLine[Index]];
                                }
                                else
                                {
                                    /* Conversion failed line */
                                    return false;
                                }
                            }
                        }
                        break;
                }


                return true;
            }

            /// <summary>
            /// Same rules as the file-level StringToInt. A case-insensitive "0x" prefix selects
            /// hex, so "0XFF" gives 255 and "0xFFFFFFFF" gives -1. Anything else is parsed as a
            /// decimal Int32. Output is 0 whenever the result is false.
            /// </summary>
            private bool StringToInt(string sInput, out int Output)
            {
                if (string.Compare(sInput, 0, "0x", 0, 2, true) == 0)
                {
                    string HexStr = sInput.Substring(2, sInput.Length - 2);
                    int iValue;
                    Output = 0;
                    if (Int32.TryParse(HexStr, System.Globalization.NumberStyles.HexNumber, null, out iValue))
                    {
                        Output = iValue;
                        return true;
                    }
                }
                else
                {
                    Output = 0;
                    int iValue;
                    if (Int32.TryParse(sInput, out iValue))
                    {
                        Output = iValue;
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Reverses Convert(string) for the string encodings. Output stops at the first zero
            /// character, so zero padding disappears. All other encodings fall through to
            /// Convert(Int32[]).
            /// </summary>
            public string EncodingSettingToString(Int32[] Value)
            {
                if (this.m_sEncoding == "ASCII")
                {
                    string result = string.Empty;

                    for (uint ValueIndex = 0; ValueIndex < Value.Length; ValueIndex++)
                    {
                        // For {72, 105, 0, 65} the result is "Hi": the zero ends the loop before
                        // 65 is read. Values outside 0..255 each add the replacement character
                        // instead.
                        if (Value[ValueIndex] >= 0 && Value[ValueIndex] <= 255)
                        {
                            char character = (char)Value[ValueIndex];

                            if (character == '\0')
                            {
                                /* Not printable */
                                break;
                            }
                            else
                            {
                                result += character;
                            }
                        }
                        else
                        {
                            result += "�";
                        }
                    }

                    return result;
                }
                else if (this.m_sEncoding == "CSR_STRING")
                {
                    string result = string.Empty;

                    for (uint ValueIndex = 0; ValueIndex < Value.Length; ValueIndex++)
                    {
                        // Values outside 0..65535 add nothing to the result and the loop moves on.
                        if (Value[ValueIndex] >= 0 && Value[ValueIndex] <= 65535)
                        {
                            /* Lower part of settings value is LSB */
                            char character = (char)(Value[ValueIndex] & 0xFF);

                            if (character == '\0')
                            {
                                // This break leaves the whole loop, not just this value. For
                                // 0x0043 the result gets 'C', then the zero high byte ends the
                                // text.
                                break;
                            }
                            else
                            {
                                result += character;
                            }

                            /* Upper part of settings value is MSB*/
                            character = (char)((Value[ValueIndex] >> 8) & 0xFF);

                            if (character == '\0')
                            {
                                break;
                            }
                            else
                            {
                                result += character;
                            }
                        }
                    }

                    return result;
                }
                else
                {
                    return Convert(Value);
                }
            }

            /// <summary>
            /// Returns null when fewer than m_iCount values are given, and ignores any extras.
            /// Elements are joined with single spaces, so {1, 2} with count 2 gives "1 2".
            /// </summary>
            public string Convert(Int32[] Value)
            {
                if (Value.Length < this.m_iCount)
                {
                    return null;
                }
                string sOutput = IntToString(Value[0]);
                for (UInt32 Index = 1; Index < m_iCount; Index++)
                {
                    // Append spaces
                    sOutput += " ";
                    sOutput += IntToString(Value[Index]);
                }
                return sOutput;
            }

            private string IntToString(Int32 Input)
            {
                if (!TypeIsUnSigned())
                {
                    // The sign bit is taken from one element's width. For sint8: bit 7; 0xFF
                    // becomes -1. 32-bit values are already signed.
                    int iElementBits = (int)(GetSize() / m_iCount) * 8;
                    int iNegtiveBit = 1 << (iElementBits - 1);
                    // Check if input is negtive number
                    if ((Input & iNegtiveBit) != 0 && iElementBits < 32)
                    {
                        /* Sign extention required in order to be able to convert to string correct */
                        int iSignExtention = (-1) << iElementBits;
                        // Traced for sint24: the element width is 3 bytes, or 24 bits. 0x800000
                        // has bit 23 set, so it is OR-ed with -1 << 24 (0xFF000000) and becomes
                        // -8388608.
                        Input |= iSignExtention;
                    }
                }

                string sOutput = Input.ToString();

                // Compared after sign extension, so an sint8 enum defined as -1 matches a stored
                // 0xFF. If two names share a value, the one the dictionary yields first is used.
                foreach (KeyValuePair<string, int> entry in m_EnumDictionary)
                {
                    if (entry.Value == Input)
                    {
                        sOutput = entry.Key;
                        break;
                    }
                }

                return sOutput;
            }

            /// <summary>
            /// Total bytes equal count times element width, so uint24 with count 2 gives 6.
            /// </summary>
            public uint GetSize()
            {
                uint Size = 0;
                switch (m_eType)
                {
                    case EType.uint8:
                    case EType.sint8:
                        Size = 1;
                        break;
                    case EType.uint16:
                    case EType.sint16:
                        Size = 2;
                        break;
                    case EType.uint24:
                    case EType.sint24:
                        Size = 3;
                        break;
                    case EType.uint32:
                    case EType.sint32:
                        Size = 4;
                        break;

                }
                return (uint)m_iCount * Size;
            }

            /// <summary>
            /// Receives values already parsed and checked by ReadSetting. It stores them without
            /// further checks.
            /// </summary>
            public SettingDefinition(byte Target,
                                        byte Collection,
                                        UInt16 Key,
                                        string sId,
                                        EType eType,
                                        Int64 Min,
                                        Int64 Max,
                                        UInt32 iCount,
                                        string sDescription,
                                        string sEncoding)
            {
                this.m_Target = Target;
                this.m_Collection = Collection;
                this.m_Key = Key;
                this.m_sId = sId;
                this.m_eType = eType;
                this.m_Min = Min;
                this.m_Max = Max;
                this.m_iCount = iCount;
                this.m_sDescription = sDescription;
                this.m_sEncoding = sEncoding;
            }

            public byte GetTarget()
            {
                return m_Target;
            }

            public byte GetCollection()
            {
                return m_Collection;
            }

            public UInt16 GetKey()
            {
                return m_Key;
            }

            public string GetId()
            {
                return m_sId;
            }

            public string GetSettingType()
            {
                return m_eType.ToString();
            }

            public EType GetSettingTypeEnum()
            {
                return m_eType;
            }

            public Int64 GetMin()
            {
                return m_Min;
            }

            public Int64 GetMax()
            {
                return m_Max;
            }

            public UInt32 GetCount()
            {
                return m_iCount;
            }

            public string GetDescription()
            {
                return m_sDescription;
            }

            public string GetEncoding()
            {
                return m_sEncoding;
            }

            /// <summary>
            /// True only for the four unsigned members. IntToString sign-extends every other type.
            /// </summary>
            public bool TypeIsUnSigned()
            {
                switch (this.m_eType)
                {
                    case EType.uint8:
                    case EType.uint16:
                    case EType.uint24:
                    case EType.uint32:
                        return true;
                    default:
                        return false;
                }
            }
        }

        #endregion

        /// <summary>
        /// Set true once SETTINGSDEFS and its device attribute are found, and set false when any
        /// target fails to load.
        /// </summary>
        private bool m_bIsValid;
        private string m_sDevice;
        /// <summary>
        /// Selected version from SetVersion, read by ReadSetting. Clear leaves it unchanged.
        /// </summary>
        private string m_sVersion = string.Empty;
        /// <summary>
        /// Taken from the SETTINGSDEFS version attribute or the FwVersion property. Clear leaves it
        /// unchanged, so it keeps the earlier value when a file has no version attribute.
        /// </summary>
        private string m_fwVersion = string.Empty;
        /// <summary>
        /// Collects messages until the next Clear. GetErrorList returns this list itself, not a
        /// copy.
        /// </summary>
        private List<string> m_ErrorList = new List<string>();
        private SettingsMap m_Map = new SettingsMap();
        public List<CSettingsDefinitionTarget> m_TargetList = new List<CSettingsDefinitionTarget>();

        public SettingsMap GetSettingsMap() { return m_Map; }

        /// <summary>
        /// Linear search that returns the first target with the given key, or null.
        /// </summary>
        public CSettingsDefinitionTarget GetTarget(byte iKey)
        {
            foreach (CSettingsDefinitionTarget target in m_TargetList)
            {
                if (target.m_iKey == iKey)
                {
                    return target;
                }
            }
            return null;
        }

        public CSettingsDefinitionTarget GetTarget(string sId)
        {
            foreach (CSettingsDefinitionTarget target in m_TargetList)
            {
                if (target.m_sId == sId)
                {
                    return target;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null when either the target or the collection key is not found.
        /// </summary>
        public CSettingsDefinitionCollection GetCollection(byte iTargetKey, byte iCollectionKey)
        {
            CSettingsDefinitionTarget csettingdefiniontarget = GetTarget(iTargetKey);
            if (csettingdefiniontarget != null)
            {
                return csettingdefiniontarget.GetCollection(iCollectionKey);
            }
            else
            {
                return null;
            }
        }
        
        public SettingsDefinitionFile()
        {
            this.m_bIsValid = false;
        }

        public bool IsValid()
        {
            return this.m_bIsValid;
        }

        /// <summary>
        /// m_Map is replaced by a new instance, so a SettingsMap obtained earlier through
        /// GetSettingsMap still holds the old settings.
        /// </summary>
        public void Clear()
        {
            this.m_bIsValid=false;
            this.m_sDevice = null;
            this.m_ErrorList.Clear();
            this.m_Map = null;
            this.m_Map = new SettingsMap();
            this.m_TargetList.Clear();
        }

        public List<string> GetErrorList()
        {
            return m_ErrorList;
        }

        public string GetDevice()
        {
            return m_sDevice;
        }

        public string FwVersion
        {
            get { return m_fwVersion; }
            set { m_fwVersion = value; }
        }

        /// <summary>
        /// The selected OTA version on the device to be upgraded
        /// </summary>
        public void SetVersion(string version)
        {
            m_sVersion = version;
        }

        private void LogError(string sError)
        {
            this.m_ErrorList.Add(sError);
        }

        /// <summary>
        /// Parses hex after a case-insensitive "0x" and decimal otherwise. It is used for target,
        /// collection and setting keys, counts and enum values, but not for min and max.
        /// </summary>
        private bool StringToInt(string sInput, out int Output)
        {
            if (string.Compare(sInput, 0, "0x", 0, 2, true) == 0)
            {
                string HexStr = sInput.Substring(2, sInput.Length - 2);
                int iValue;
                Output = 0;
                if (Int32.TryParse(HexStr, System.Globalization.NumberStyles.HexNumber, null, out iValue))
                {
                    Output = iValue;
                    return true;
                }
            }
            else
            {
                Output = 0;
                int iValue;
                if (Int32.TryParse(sInput, out iValue))
                {
                    Output = iValue;
                    return true;
                }
            }
            return false;
        }

        public bool LoadSettingsDefFile(string sFilename)
        {
            // Clearing first makes the error list, targets and map reflect only this file.
            this.Clear();

            XmlDocument document = new XmlDocument();

            try
            {
                // With no resolver, the XML loader fetches no external resources such as DTDs.
                document.XmlResolver = null;    // Do not resolve url...
                document.Load(sFilename);       // Load file on file system
            }
            catch
            {
                // Any exception from loading, such as a missing file or malformed XML, becomes one
                // logged error and a false result.
                this.LogError("Could not load xml document " + sFilename);
                return false;
            }

            // Check root node
            if (document.DocumentElement.Name != "NEBULA")
            {
                this.LogError("File is not a nebula package file");
                return false;
            }

            // Only the first SETTINGSDEFS element under the root is read.
            XmlNode ele = GetFirstChild(document.DocumentElement, XmlNodeType.Element, "SETTINGSDEFS");

            if (ele == null)
            {
                this.LogError("'SETTINGSDEFS' element not found");
                return false;
            }

            // Attributes
            XmlNode EleDevice = ele.Attributes.GetNamedItem("device");

            if (EleDevice == null)
            {
                this.LogError("'SettingsDef' element has no 'device' attribute");
                return false;
            }

            // ReadSetting needs the device name later for its version-dependent encoding rule.
            m_sDevice = EleDevice.Value;

            XmlNode EleVersion = ele.Attributes.GetNamedItem("version");

            if (EleVersion != null)
            {
                m_fwVersion = EleVersion.Value;
            }

            // Target
            XmlNode eleTarget = GetFirstChild(ele, XmlNodeType.Element, "TARGET");

            // Set before the targets are read, so a SETTINGSDEFS with no TARGET elements still
            // counts as valid.
            this.m_bIsValid = true;

            while (eleTarget != null)
            {
                // A failed target is left out, but the loop goes on so that errors from later
                // targets are logged too. Settings from a failed target may already have been
                // added to m_Map by ReadSetting.
                CSettingsDefinitionTarget targetData = ReadTarget(eleTarget);
                if (targetData != null)
                {
                    m_TargetList.Add(targetData);
                }
                else
                {
                    this.m_bIsValid = false;
                }
                eleTarget = GetNextSibling(eleTarget, XmlNodeType.Element, "TARGET");
            }
            return m_bIsValid;
        }

        private CSettingsDefinitionTarget ReadTarget(XmlNode EleTarget)
        {
            Boolean bStatus = true;
            XmlNode EleId = EleTarget.Attributes.GetNamedItem("id");

            if (EleId == null)
            {
                this.LogError("Warning: Target Has no 'id' attribute. Target ignored.");
                bStatus = false;
                return null;
            }

            string sTargetId = EleId.Value;

            XmlNode EleKey = EleTarget.Attributes.GetNamedItem("key");

            if (EleKey == null)
            {
                this.LogError("Warning: Target '" + sTargetId + "' Has no 'key' attribute. Target ignored.");
                bStatus = false;
                return null;
            }

            string sKey = EleKey.Value;

            int iTargetKey;
            if (!StringToInt(sKey, out iTargetKey))
            {
                this.LogError("Warning: Target '" + sTargetId + "' Has invalid 'key' attribute. Target ignored.");
                bStatus = false;
                return null;
            }

            CSettingsDefinitionTarget TargetData = new CSettingsDefinitionTarget();
            TargetData.m_sId = sTargetId;
            TargetData.m_iKey = (byte)iTargetKey;


            // Collection
            XmlNode eleCollection = GetFirstChild(EleTarget, XmlNodeType.Element, "COLLECTION");

            // Every collection is read even after one fails, so all errors are logged. One failure
            // still makes the whole target return null.
            while (eleCollection != null)
            {
                CSettingsDefinitionCollection collectionData = ReadCollection(eleCollection, sTargetId, (byte)iTargetKey);
                if (collectionData != null)
                {
                    TargetData.m_CollectionList.Add(collectionData);
                }
                else
                {
                    bStatus = false;
                }
                eleCollection = GetNextSibling(eleCollection, XmlNodeType.Element, "COLLECTION");
            }

            if (!bStatus)
            {
                return null;
            }
            return TargetData;
        }

        /// <summary>
        /// Requires id and a key that parses and is at most 0xFF. Its settings are read with the
        /// parent's ids and keys so they can build the full setting symbol.
        /// </summary>
        private CSettingsDefinitionCollection ReadCollection(XmlNode EleCollection, string sTargetId, byte TargetKey)
        {
            Boolean bStatus = true;

            XmlNode EleId = EleCollection.Attributes.GetNamedItem("id");

            if (EleId == null)
            {
                this.LogError("Error: Collection in Target '" + sTargetId + "' Has no 'id' attribute.");
                return null;
            }

            string sCollectionId = EleId.Value;

            XmlNode EleKey = EleCollection.Attributes.GetNamedItem("key");

            if (EleKey == null)
            {
                this.LogError("Error: Collection '" + sTargetId + "." + sCollectionId + "' Has no 'key' attribute.");
                return null;
            }

            string sKey = EleKey.Value;

            int iCollectionKey;
            if (!StringToInt(sKey, out iCollectionKey))
            {
                this.LogError("Error: Collection '" + sTargetId + "." + sCollectionId + "' Has no valid 'key' attribute.");
                return null;
            }

            if (iCollectionKey > 0xFF)
            {
                /* The collection key is used in I2C Header and should only be 8 bits */
                this.LogError("Error: Collection '" + sTargetId + "." + sCollectionId + "' Has too large 'key' attribute.");
                return null;
            }


            CSettingsDefinitionCollection collectionData = new CSettingsDefinitionCollection();
            collectionData.m_sId = sCollectionId;
            collectionData.m_iKey = (byte)iCollectionKey;

            // Setting
            XmlNode eleSetting = GetFirstChild(EleCollection, XmlNodeType.Element, "SETTING");

            while (eleSetting != null)
            {
                SettingDefinition SettingData = ReadSetting(eleSetting, sTargetId, TargetKey, sCollectionId, (byte)iCollectionKey);
                if (SettingData != null)
                {
                    collectionData.m_SettingsList.Add(SettingData);
                }
                else
                {
                    // A bad setting rejects the collection, but the remaining settings are still
                    // read and logged.
                    bStatus = false;
                }
                eleSetting = GetNextSibling(eleSetting, XmlNodeType.Element, "SETTING");
            }

            if (!bStatus)
            {
                return null;
            }
            return collectionData;
        }

        /// <summary>
        /// Checks in order that id, key, type, min and max are present, then reads count and
        /// encoding, then parses key, type, min and max. After that it builds the definition, adds
        /// its enums, and registers it in m_Map last.
        /// </summary>
        private SettingDefinition ReadSetting(XmlNode EleSetting, string sTargetId, byte TargetKey, string sCollectionId, byte CollectionKey)
        {
            XmlNode EleId = EleSetting.Attributes.GetNamedItem("id");

            if (EleId == null)
            {
                this.LogError("Error: Setting in collection '" + sTargetId + "." + sCollectionId + "' Has no 'id' attribute.");
                return null;
            }
            string sId = EleId.Value;
            // Target "T", collection "C" and setting "S" give "T.C.S". This symbol is used both in
            // messages and as the map key.
            string iSettingSymbol = sTargetId + "." + sCollectionId + "." + sId;

            XmlNode EleKey = EleSetting.Attributes.GetNamedItem("key");

            if (EleKey == null)
            {
                this.LogError("Error: Setting '" + iSettingSymbol + "' Has no 'key' attribute.");
                return null;
            }
            string sKey = EleKey.Value;

            XmlNode EleType = EleSetting.Attributes.GetNamedItem("type");
            if (EleType == null)
            {
                this.LogError("Error: Setting '" + iSettingSymbol + "' Has no 'type' attribute.");
                return null;
            }
            string sType = EleType.Value;

            XmlNode EleMin = EleSetting.Attributes.GetNamedItem("min");
            if (EleMin == null)
            {
                this.LogError("Error: Setting '" + iSettingSymbol + "' Has no 'min' attribute.");
                return null;
            }
            string sMin = EleMin.Value;

            XmlNode EleMax = EleSetting.Attributes.GetNamedItem("max");
            if (EleMax == null)
            {
                this.LogError("Error: Setting '" + iSettingSymbol + "' Has no 'max' attribute.");
                return null;
            }
            string sMax = EleMax.Value;

            // Defaults to 1. A count attribute may be hex because StringToInt is used.
            int iCount = 1;

            XmlNode EleCount = EleSetting.Attributes.GetNamedItem("count");
            if (EleCount != null)
            {
                string sCount = EleCount.Value;
                if (!StringToInt(sCount, out iCount))
                {
                    this.LogError("Error: Setting '" + iSettingSymbol + "' Has illegal count attribute.");
                    return null;
                }
            }

            //if old Version the encoding should be off
            string sEncoding = "";
            XmlNode EleEncoding = EleSetting.Attributes.GetNamedItem("encoding");
            if (EleEncoding != null)
            {
                sEncoding = EleEncoding.Value;
                // For this device, a selected version up to 1.02 (compared part by part, so "1.02"
                // and "1.0.2" qualify and "2.0" does not) drops the encoding, so values are handled
                // as plain numbers. A version that does not parse as a version keeps the encoding.
                System.Version selectedVersion;
                // The device name must match exactly and case-sensitively. Without a selected
                // version, the encoding is always kept.
                if (!string.IsNullOrEmpty(m_sVersion) && string.Compare(this.m_sDevice, "Enlil") == 0 && System.Version.TryParse(m_sVersion, out selectedVersion) && selectedVersion <= new System.Version(1, 2))
                    sEncoding = string.Empty;
            }



            int iKey;
            if (!StringToInt(sKey, out iKey))
            {
                this.LogError("Error: Setting '" + iSettingSymbol + "' Has invalid 'key' attribute.");
                return null;
            }

            //Check if type exists
            SettingDefinition.EType type;
            try
            {
                // Check if type is an enum
                int iType;
                // A purely numeric type string is rejected even though Enum.Parse would accept it.
                // Enum.Parse is case-sensitive, so "UINT8" throws and is caught below.
                if (!Int32.TryParse(sType, out iType))
                {
                    type = (SettingDefinition.EType)Enum.Parse(typeof(SettingDefinition.EType), sType);

                    // Enum.IsDefined rejects any parsed value that has no named member.
                    if (!Enum.IsDefined(typeof(SettingDefinition.EType), type))
                    {
                        this.LogError("Error: Setting '" + iSettingSymbol + "' Has unknown 'type' attribute '" + sType + "'.");
                        return null;
                    }
                }
                else
                {
                    /* Numeric type values are not supported */
                    this.LogError("Error: Setting '" + iSettingSymbol + "' Has unknown 'type' attribute '" + sType + "'.");
                    return null;
                }
            }
            catch (ArgumentException)
            {
                this.LogError("Error: Setting '" + iSettingSymbol + "' Has unknown 'type' attribute '" + sType + "'.");
                return null;
            }
            Int64 iMin;
            // Min and max accept only decimal, parsed as Int64; a "0x" value fails here.
            if (!Int64.TryParse(sMin, out iMin))
            {
                this.LogError("Error: Setting '" + iSettingSymbol + "' Has invalid 'min' attribute.");
                return null;
            }

            Int64 iMax;
            if (!Int64.TryParse(sMax, out iMax))
            {
                this.LogError("Error: Setting '" + iSettingSymbol + "' Has invalid 'max' attribute.");
                return null;
            }

            XmlNode EleDesription = GetFirstChild(EleSetting, XmlNodeType.Element, "DESCRIPTION");
            string sDescription = string.Empty;

            // Several DESCRIPTION elements are joined with no separator between them.
            while (EleDesription != null)
            {
                sDescription += EleDesription.InnerText;
                EleDesription = GetNextSibling(EleDesription, XmlNodeType.Element, "DESCRIPTION");
            }

            // The key is cast to UInt16 and the count to UInt32 here.
            SettingDefinition SettingData = new SettingDefinition(TargetKey, 
                                                                    CollectionKey, 
                                                                    (UInt16)iKey,
                                                                    sId,
                                                                    type,
                                                                    iMin, 
                                                                    iMax, 
                                                                    (UInt32)iCount,
                                                                    sDescription,
                                                                    sEncoding);

            // Enum
            XmlNode EleEnum = GetFirstChild(EleSetting, XmlNodeType.Element, "ENUM");

            // A bad or duplicate enum rejects the whole setting before it reaches the map.
            while (EleEnum != null)
            {
                CEnum EnumData = ReadEnum(EleEnum);
                if (EnumData == null)
                {
                    return null;
                }
                try
                {
                    SettingData.m_EnumDictionary.Add(EnumData.sName, EnumData.iValue);
                }
                catch (ArgumentException)
                {
                    this.LogError("Error: Duplicate enum in setting '" + iSettingSymbol + "'");
                    return null;
                }
                EleEnum = GetNextSibling(EleEnum, XmlNodeType.Element, "ENUM");
            }

            // Registering last keeps settings rejected by the earlier checks out of the map. A
            // duplicate means the same setting id appears twice under the same target and
            // collection ids.
            if (!this.m_Map.AddSettingDefinition(iSettingSymbol, SettingData))
            {
                this.LogError("Error: Duplicate setting '" + iSettingSymbol);
                return null;
            }

            return SettingData;
        }

        /// <summary>
        /// Assumtion: Enum size is limited to 32 bits...
        /// </summary>
        private CEnum ReadEnum(XmlNode EleEnum)
        {
            // Both value and name are required. The value goes through StringToInt, so hex is
            // accepted.
            XmlNode EleValue = EleEnum.Attributes.GetNamedItem("value");
            XmlNode EleName = EleEnum.Attributes.GetNamedItem("name");
            if (EleValue == null)
            {
                this.LogError("Warning: enum in setting Has no 'value' attribute.");
                return null;
            }
            string sValue = EleValue.Value;

            if (EleName == null)
            {
                this.LogError("Warning: enum in setting has no 'name' attribute");
                return null;
            }

            int iValue;
            if (!StringToInt(sValue, out iValue))
            {
                this.LogError("Warning: enum invalid 'value' attribute.");
                return null;
            }

            CEnum Value = new CEnum();
            Value.iValue = iValue;
            Value.sName = EleName.Value;
            return Value;
        }

        private XmlNode GetFirstChild(XmlNode Node, XmlNodeType ChildType, string sChildName)
        {
            // Skips text, comments and elements with other names. Returns null when no child
            // matches.
            for (XmlNode Child = Node.FirstChild; Child != null; Child = Child.NextSibling)
            {
                if (Child.NodeType == ChildType)
                {
                    if (Child.Name == sChildName)
                    {
                        return Child;
                    }
                }
            }
            return null;
        }


        private XmlNode GetNextSibling(XmlNode Node, XmlNodeType SiblingType, string sSiblingName)
        {
            // Starts after the given node, so pairing it with GetFirstChild visits every matching
            // sibling in document order.
            for (XmlNode Sibling = Node.NextSibling; Sibling != null; Sibling = Sibling.NextSibling)
            {
                if (Sibling.NodeType == SiblingType)
                {
                    if (Sibling.Name == sSiblingName)
                    {
                        return Sibling;
                    }
                }
            }
            return null;
        }
    }
}
