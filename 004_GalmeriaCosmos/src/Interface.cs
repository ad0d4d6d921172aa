using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;

namespace Galmeria.Cosmos
{
    public abstract class Interface
    {
       /// <summary>
        /// Opens the interface specified by Setting for communicating with multiple targets
        /// Note: In case of CSR this needs to be called before InterfaceRead or InterfaceWrite is called and
        /// InterfaceClose after those calls are finished.
        /// In case of BC it just returns true.
        /// </summary>
        /// <param name="TargetKey">Target key used to identify settings definition</param>
        /// <returns> Interface-status. true if interface open is successful,otherwise false</returns> 
        public abstract bool InterfaceOpen(byte TargetKey);
        /// <summary>
        /// Closes the interface previously opened by Interface Open for communicating with multiple targets
        /// Note: this only needs to be called in case of CSR
        /// </summary>
        /// <param name="TargetKey">Target key used to identify settings definition</param>
        /// <returns> Interface-status. true if interface close is successful,otherwise false</returns> 
        public abstract bool InterfaceClose(byte TargetKey);
        /// <summary>
        /// Read single Setting
        /// </summary>
        /// <param name="Setting">Parameters of the Setting (Access command, Target, Count, Key, etc.)</param>
        /// <param name="TempValue">Read value</param>
        /// <param name="Status">Access result</param>
        /// <returns>Interface-status. true if interface read is successful,otherwise false</returns>
        public abstract bool InterfaceRead(SettingsDefinitionFile.SettingDefinition Setting, out int TempValue, out byte Status);
        /// <summary>
        /// Reading values of CSR device
        /// </summary>
        /// <param name="Setting">Parameters of the Setting (Access command, Target, Count, Key, etc.)</param>
        /// <param name="Offset">Offset from where values has to read</param>
        /// <param name="Count">Number of values to be read</param>
        /// <param name="Value">Read values</param>
        /// <param name="Status">Access result</param>
        /// <returns>Interface-status. true if interface read is successful,otherwise false</returns>
        public abstract bool InterfaceReadArray(SettingsDefinitionFile.SettingDefinition Setting, UInt32 Offset, UInt32 Count, out int[] Value, out Byte Status);
        /// <summary>
        /// Write single value to device
        /// </summary>
        /// <param name="Setting">Parameters of the Setting (Access command, Target, Count, Key, etc.)</param>
        /// <param name="TempValue">Value to write</param>
        /// <param name="Status">Access result</param>
        /// <returns> Interface-status. true if interface write is successful,otherwise false</returns> 
        public abstract bool InterfaceWrite(SettingsDefinitionFile.SettingDefinition Setting, int TempValue, out byte Status);
        /// <summary>
        /// Writing values to CSR device
        /// </summary>
        /// <param name="Setting">Parameters of the Setting (Access command, Target, Count, Key, etc.)</param>
        /// <param name="Offset">Offset from where values has to be written</param>
        /// <param name="Count">Number of values to be written</param>
        /// <param name="Value">Values to be written</param>
        /// <param name="Status">Access result</param>
        /// <returns>Interface-status. true if interface write is successful,otherwise false</returns>
        public abstract bool InterfaceWriteArray(SettingsDefinitionFile.SettingDefinition Setting, UInt32 Offset, UInt32 Count, Int32[] Value, out Byte Status); 
        /// <summary>
        /// Reads the size of a collection from the device
        /// </summary>
        /// <param name="TargetKey">Target key used to identify settings definition</param>
        /// <param name="CollectionKey">Collection key used to identify settings definition</param>
        /// <param name="Size">Read size</param>
        /// <param name="Status">Access result</param>
        /// <returns>Interface-status. true if interface read is successfull,otherwise false</returns>
        public abstract bool InterfaceReadCollectionSize(byte TargetKey, byte CollectionKey, out uint Size, out byte Status); 
        
        /// <summary>
        /// Read the firmware version from the device
        /// </summary>
        /// <param name="settingsFile">To set are firmware version to the settings file</param>
        /// <returns>Success</returns>
        public abstract bool GetDeviceFirmwareVersion(SettingsFile settingsFile);
    }

    /// <summary>
    /// Reads and writes device settings by key, singly or from a settings file, against a loaded
    /// settings definition. When a valid new definition has also been loaded, lookups prefer it
    /// over the primary one.
    /// </summary>
    public abstract class CommonSettings : Interface
    {
        /// <summary>
        /// Writes of more than one value are sent in packets of at most this many values, so a
        /// 150-value setting goes out as 64, 64 and 22.
        /// </summary>
        private const UInt32 WRITE_CAPACITY = 64; // Max length of one full write
        /// <summary>
        /// Multi-value reads fetch at most this many values per call, so a 150-value setting is
        /// read as 64, 64 and 22.
        /// </summary>
        private const UInt32 FETCH_CAPACITY = 64;
        
        /// <summary>
        /// Primary definition; every public operation fails with an error unless this one holds a
        /// valid load.
        /// </summary>
        SettingsDefinitionFile m_SettingsDefinitionFile = new SettingsDefinitionFile();

        //receives the new settings definition file
        SettingsDefinitionFile m_NewSettingsDefinitionFile = new SettingsDefinitionFile();
        /// <summary>
        /// Holds only the most recent error unless GetAllError appends to it; single-setting and
        /// file operations reset it on entry.
        /// </summary>
        string m_ErrorMessage = string.Empty;

        /// <summary>
        /// Constructur
        /// </summary>
        [ImportingConstructor]
        public CommonSettings()
        {
        }

        /// <summary>
        /// Loads a settings defintion file.
        /// </summary>
        /// <param name="sPath">Path to file</param>
        /// <param name="sDevice">Expected device</param>
        /// <returns>Success</returns> 
        public bool LoadDefinition(string sPath, string sDevice)
        {
            // On any failure the primary definition is cleared, so a bad load also discards a
            // previously good definition.
            if (m_SettingsDefinitionFile.LoadSettingsDefFile(sPath))
            {
                if (m_SettingsDefinitionFile.GetDevice() == sDevice)
                {
                    return true;
                }
                else
                {
                    Error("Settings definition file is not for '" + sDevice + "' but for '" + m_SettingsDefinitionFile.GetDevice() + "'");
                    m_SettingsDefinitionFile.Clear();
                    return false;
                }
            }
            else
            {
                // The loader's errors are joined with single spaces into one message; an empty
                // error list gives a message with nothing after the colon.
                string sError = string.Empty;
                foreach (string s in m_SettingsDefinitionFile.GetErrorList())
                {
                    sError += s + " ";
                }
                Error("Failed to load settings definition file: " + sError);

                m_SettingsDefinitionFile.Clear();
                return false;
            }
        }

        /// <summary>
        /// Loads a new settings defintion file.
        /// </summary>
        /// <param name="sPath">Path to file</param>
        /// <param name="sDevice">Expected device</param>
        /// <param name="fwVersion">Firmware version of the device</param>
        /// <returns>Success</returns> 
        public bool LoadNewSettingDefinition(string sPath, string sDevice, string fwVersion)
        {
            if (m_NewSettingsDefinitionFile.LoadSettingsDefFile(sPath))
            {

                if (m_NewSettingsDefinitionFile.GetDevice() == sDevice)
                {
                    // A firmware mismatch is only reported and does not stop the load, but a later
                    // Error call in this method overwrites that message.
                    if (m_NewSettingsDefinitionFile.FwVersion != fwVersion)
                    {
                        Error("'Firmware version of New Settings definition file '" + m_NewSettingsDefinitionFile.FwVersion + "' is different from the device firmware version '" + fwVersion);
                    }
                    var currentSettingsMap = m_SettingsDefinitionFile.GetSettingsMap();
                    var newSettingsMap = m_NewSettingsDefinitionFile.GetSettingsMap();

                    // The new definition is accepted only if it has the same number of settings as
                    // the current one and the same keys in the same enumeration order.
                    if (currentSettingsMap.GetNumberOfSettings() != newSettingsMap.GetNumberOfSettings())
                    {
                        Error("Cannot write new settings for Settings definition file '" + sDevice + "'");
                        m_NewSettingsDefinitionFile.Clear();
                        return false;
                    }

                    var iterator1 = currentSettingsMap.GetEnumerator();
                    var iterator2 = newSettingsMap.GetEnumerator();

                    // MoveNext on the first map runs before the second, so equal counts keep both
                    // enumerators in step.
                    while (iterator1.MoveNext() && iterator2.MoveNext())
                    {
                        if (iterator1.Current.Key != iterator2.Current.Key)
                        {
                            Error("Cannot write new settings for Settings definition file for '" + sDevice + "'");
                            m_NewSettingsDefinitionFile.Clear();
                            return false;
                        }
                    }
                    return true;
                }
                else
                {
                    Error("New Settings definition file is not for '" + sDevice + "' but for '" + m_NewSettingsDefinitionFile.GetDevice() + "'");
                    m_NewSettingsDefinitionFile.Clear();
                    return false;
                }
            }
            else
            {
                string sError = string.Empty;
                foreach (string s in m_NewSettingsDefinitionFile.GetErrorList())
                {
                    sError += s + " ";
                }
                Error("Failed to load new settings definition file: " + sError);

                m_NewSettingsDefinitionFile.Clear();
                return false;
            }
        }

        /// <summary>
        /// Writes a single setting on the device.
        /// </summary>
        /// <param name="sKey">ItemKey to access data definition</param>
        /// <param name="sValue">The Value as a string</param>
        /// <returns>Success</returns> 
        public bool WriteSetting(string sKey, string sValue)
        {
            m_ErrorMessage = string.Empty;

            // Trim throws on a null value, so callers must pass a non-null string.
            sValue = sValue.Trim();

            if (!m_SettingsDefinitionFile.IsValid())
            {
                Error("No settings definition file loaded");
                return false;
            }

            SettingsDefinitionFile.SettingDefinition currentSetting = m_SettingsDefinitionFile.GetSettingsMap().GetSetting(sKey);
            // Once a new definition is valid, the key is looked up only there, even if it also
            // exists in the primary one.
            if (m_NewSettingsDefinitionFile.IsValid()) {
                currentSetting = m_NewSettingsDefinitionFile.GetSettingsMap().GetSetting(sKey);
            }
            if (null == currentSetting)
            {
                Error("key not found in setting definition");
                return false;
            }

            string encoding = currentSetting.GetEncoding();
            Int32[] Value = null;
            // Only ASCII-encoded settings may be written with an empty string; every other
            // encoding needs at least one character after trimming.
            if (encoding != "ASCII" && sValue == string.Empty)
            {
                Error("Value must be a non-empty string");
                return false;
            }

            if (!currentSetting.Convert(sValue, out Value))
            {
                Error("Could not convert value string to value array");
                return false;
            }

            if (!InterfaceOpen(currentSetting.GetTarget()))
            {
                return false;
            }

            // The interface is closed even when the write failed, so an open target is never left
            // behind by a failed write; a failed close outranks the write result.
            bool bCompleteSuccess = true;
            if (!WriteSingleSetting(currentSetting, Value))
            {
                bCompleteSuccess = false;
            }
            
            if (!InterfaceClose(currentSetting.GetTarget()))
            {
                return false;
            }

            return bCompleteSuccess;
        }
        
        /// <summary>
        /// Reads a single setting from the device.
        /// </summary>
        /// <param name="sKey">ItemKey to access data definition</param>
        /// <param name="sValue">The Value from the device as a string</param>
        /// <returns>Success</returns> 
        public bool ReadSetting(string sKey, out string sValue)
        {
            sValue = string.Empty;
            m_ErrorMessage = string.Empty;

            if (!m_SettingsDefinitionFile.IsValid())
            {
                Error("No settings definition file loaded");
                return false;
            }

            SettingsDefinitionFile.SettingDefinition currentSetting = m_SettingsDefinitionFile.GetSettingsMap().GetSetting(sKey);
            if (m_NewSettingsDefinitionFile.IsValid())
            {
                currentSetting = m_NewSettingsDefinitionFile.GetSettingsMap().GetSetting(sKey);
            }

            if (null == currentSetting)
            {
                Error("key not found in setting definition");
                return false;
            }

            if (!InterfaceOpen(currentSetting.GetTarget()))
            {
                return false;
            }

            // The interface is closed even when the read fails; a close failure returns false
            // regardless of the read result.
            bool bCompleteSuccess = true;

            if (!ReadSingleSetting(currentSetting, out sValue))
            {
                bCompleteSuccess = false;
            }
            
            if (!InterfaceClose(currentSetting.GetTarget()))
            {
                return false;
            }

            return bCompleteSuccess;
        }

        /// <summary>
        /// Writes all settings in a settings file to the device
        /// </summary>
        /// <param name="sPath">Path of file</param>
        /// <returns>Success</returns>
        public bool WriteSettingsFile(string sPath)
        {
            m_ErrorMessage = string.Empty;

            Int32[] Value = null;

            SettingsFile setSettings = new SettingsFile();

            // The file is parsed against the new definition when one is valid, otherwise against
            // the primary one.
            if (m_NewSettingsDefinitionFile.IsValid())
            {
                if (!setSettings.Load(sPath, m_NewSettingsDefinitionFile))
                {
                    Error("settingsFile:" + setSettings.m_ErrorMessage);
                    return false;
                }
            }
            else
            {
                if (!m_SettingsDefinitionFile.IsValid())
                {
                    Error("No settings definition file loaded");
                    return false;
                }

                if (!setSettings.Load(sPath, m_SettingsDefinitionFile))
                {
                    Error("settingsFile:" + setSettings.m_ErrorMessage);
                    return false;
                }
            }

            bool bCompleteSuccess = true;

            foreach (KeyValuePair<byte, SettingsFile.CTargetInstance> kvTarget in setSettings.m_TargetInstanceList)
            {
                SettingsDefinitionFile.CSettingsDefinitionTarget currentTarget = new SettingsDefinitionFile.CSettingsDefinitionTarget();
                SettingsFile.CTargetInstance currentSetTarget = kvTarget.Value;

                currentTarget.m_sId = currentSetTarget.m_sId;
                currentTarget.m_iKey = currentSetTarget.m_iKey;

                if (!InterfaceOpen(currentTarget.m_iKey))
                {
                    return false;
                }

                foreach (KeyValuePair<byte, SettingsFile.CCollectionInstance> kvCollection in currentSetTarget.m_CollectionList)
                {
                    SettingsDefinitionFile.CSettingsDefinitionCollection currentCollection = new SettingsDefinitionFile.CSettingsDefinitionCollection();
                    SettingsFile.CCollectionInstance currentSetCollection = kvCollection.Value;

                    currentCollection.m_sId = currentSetCollection.m_sId;

                    currentTarget.m_CollectionList.Add(currentCollection);
                    List<UInt16> initializeCondition = new List<UInt16>();
                    foreach (KeyValuePair<UInt16, SettingsFile.CSettingsInstance> kvSetting in currentSetCollection.m_SettingsList)
                    {
                        SettingsFile.CSettingsInstance currentSetSetting = kvSetting.Value;
                        byte iAccessResult;
                        // Only the first setting in a collection that is not BASIC_SETTING
                        // triggers this check; the inner breaks leave the loop after that one
                        // setting.
                        if (currentSetSetting.m_eCondition != SettingsFile.CSettingItem.ECondition.BASIC_SETTING)
                        {
                            UInt32 deviceFilledEntries;
                            if (!InterfaceReadCollectionSize(currentSetSetting.m_iTarget, currentSetSetting.m_iCollection, out deviceFilledEntries, out iAccessResult))
                            {
                                InterfaceClose(currentTarget.m_iKey);
                                return false;
                            }
                            SettingsDefinitionFile definitionFile = m_NewSettingsDefinitionFile.IsValid() ? m_NewSettingsDefinitionFile : m_SettingsDefinitionFile;
                            SettingsDefinitionFile.CSettingsDefinitionCollection definedCollection = definitionFile.m_TargetList.Where(t => t.m_sId == currentTarget.m_sId).SelectMany(t => t.m_CollectionList).FirstOrDefault(c => c.m_sId == currentCollection.m_sId) ?? currentCollection;
                            // The number of entries still uninitialized is the collection size
                            // minus what the device reports, e.g. 10 - 6 = 4; zero or less means
                            // everything is already present.
                            int initializeEntries = (int)(definedCollection.GetSize() - deviceFilledEntries);
                            if (initializeEntries <= 0)
                            {
                                // collection size on device is already current, all settings present
                                break;
                            }
                            var sortedSettings = definedCollection.GetSortedSettingsList();
                            UInt32 selectedEntries = 0;
                            // Settings are taken from the highest key downward until their sizes
                            // add up to the missing count, e.g. sizes 2 and 2 cover 4 missing
                            // entries.
                            foreach (var iterSetting in sortedSettings.Reverse())
                            {
                                selectedEntries += iterSetting.Value.GetSize();
                                initializeCondition.Add(iterSetting.Key);
                                if (selectedEntries >= initializeEntries)
                                {
                                    break;
                                }
                            }
                            // The sizes must add up to exactly the missing count; overshooting,
                            // e.g. sizes 3 and 2 against 4, aborts the whole file write.
                            if (selectedEntries != initializeEntries)
                            {
                                Error("Unable to estimate if settings are initialized in " + "Target-collection with keys '" + currentSetTarget.m_iKey + " - " + currentSetCollection.m_iKey + " '");
                                InterfaceClose(currentTarget.m_iKey);
                                return false;
                            }
                            break;
                        }
                    }

                    foreach (KeyValuePair<UInt16, SettingsFile.CSettingsInstance> kvSetting in currentSetCollection.m_SettingsList)
                    {
                        SettingsFile.CSettingsInstance currentSetSetting = kvSetting.Value;
                        SettingsDefinitionFile.SettingsMap currentSettingsMap = m_SettingsDefinitionFile.GetSettingsMap();
                        if(m_NewSettingsDefinitionFile.IsValid()){
                            currentSettingsMap = m_NewSettingsDefinitionFile.GetSettingsMap();
                        }
                        string sKey = currentTarget.m_sId + "." + currentCollection.m_sId + "." + currentSetSetting.m_sId;
                        SettingsDefinitionFile.SettingDefinition currentSetting = currentSettingsMap.GetSetting(sKey);
                        currentCollection.m_SettingsList.Add(currentSetting);

                        Value = currentSetSetting.m_aValues;
                        bool writeIt = true;
                        if (currentSetSetting.m_eCondition != SettingsFile.CSettingItem.ECondition.BASIC_SETTING)
                        {
                            // A conditional setting is written only when its INITIALIZE state
                            // matches the selected keys or its EXISTS state matches the keys left
                            // out; other states are skipped.
                            writeIt = (initializeCondition.Contains(currentSetSetting.m_iKey) && 
                                currentSetSetting.m_eCondition == SettingsFile.CSettingItem.ECondition.INITIALIZE
                                || (!initializeCondition.Contains(currentSetSetting.m_iKey) && 
                                currentSetSetting.m_eCondition == SettingsFile.CSettingItem.ECondition.EXISTS));
                        }
                        // A single setting's failure is recorded but the remaining settings are
                        // still written.
                        if (writeIt && !WriteSingleSetting(currentSetting, Value))
                        {
                            bCompleteSuccess = false;
                        }
                    }
                }
                if (!InterfaceClose(currentTarget.m_iKey))
                {
                    return false;
                }
            }
            return bCompleteSuccess;
        }

        /// <summary>
        /// Reads all settings from the device and stores them in a settings file
        /// </summary>
        /// <param name="sPath">Path to file location where the settings are stored</param>
        /// <returns>Success</returns>
        public bool ReadSettingsFile(string sPath)
        {
            m_ErrorMessage = string.Empty;

            if (!m_SettingsDefinitionFile.IsValid())
            {
                Error("No settings definition file loaded");
                return false;
            }

            SettingsFile getSettings = new SettingsFile();


            // The firmware version goes into the output file first; if it cannot be read, nothing
            // is read and no file is saved.
            if (!GetDeviceFirmwareVersion(getSettings))
            {
                return false;
            }

            bool bCompleteSucces = true;

            //if we load a new settings defintion file we want the new settings
            List<SettingsDefinitionFile.CSettingsDefinitionTarget> settingsList = m_SettingsDefinitionFile.m_TargetList;
            if (m_NewSettingsDefinitionFile.IsValid()) {
                settingsList = m_NewSettingsDefinitionFile.m_TargetList;
            }
            foreach (SettingsDefinitionFile.CSettingsDefinitionTarget currentTarget in settingsList)
            {
                SettingsFile.CSettingsTarget currentGetTarget = new SettingsFile.CSettingsTarget();
                currentGetTarget.m_sId = currentTarget.m_sId;
                
                getSettings.m_TargetList.Add(currentGetTarget);

                // Targets that fail to open are skipped silently; they still appear as empty
                // entries in the saved file.
                if (InterfaceOpen(currentTarget.m_iKey))
                {
                    foreach (SettingsDefinitionFile.CSettingsDefinitionCollection currentCollection in currentTarget.m_CollectionList)
                    {
                        SettingsFile.CSettingsCollection currentGetCollection = new SettingsFile.CSettingsCollection();
                        currentGetCollection.m_sId = currentCollection.m_sId;

                        currentGetTarget.m_CollectionList.Add(currentGetCollection);

                        foreach (SettingsDefinitionFile.SettingDefinition setting in currentCollection.m_SettingsList)
                        {
                            SettingsFile.CSettingItem currentGetSetting = new SettingsFile.CSettingItem();
                            currentGetSetting.m_sId = setting.GetId();
                            currentGetSetting.m_iCount = (int)setting.GetCount();
                            currentGetSetting.m_sValue = string.Empty;

                            currentGetCollection.m_SettingsList.Add(currentGetSetting);
                            // The item is added to the collection before it is read, so a setting
                            // that cannot be read is saved with an empty value.
                            if (!ReadSingleSetting(setting, out currentGetSetting.m_sValue))
                            {
                                bCompleteSucces = false;
                            }
                        }
                    }
                    if (!InterfaceClose(currentTarget.m_iKey))
                    {
                        return false;
                    }
                }
            }

            // The file is saved even if some settings could not be read; a save failure overrides
            // that partial result.
            if (!getSettings.Save(sPath))
            {
                return false;
            }

            return bCompleteSucces;
        }

        /// <summary>
        /// Returns the last error
        /// </summary>
        /// <returns>Error Message</returns>
        public string GetLastError()
        {
            return m_ErrorMessage;
        }

        /// <summary>
        /// Sets an error
        /// </summary>
        /// <param name="sError">Error Message</param>
        public void Error(string sError)
        {
            m_ErrorMessage = sError;
        }

        /// <summary>
        /// Appends an error message to existing error state
        /// </summary>
        /// <param name="sError">Error Message</param>
        public void GetAllError(string sError)
        {
            // Unlike Error, this keeps earlier messages and prefixes the new one with a line
            // break.
            m_ErrorMessage += Environment.NewLine + sError;
        }

        /// <summary>
        /// Converts a values string into a numeric value
        /// Values starting with 0x are considered to 
        /// represent a hexadecimal value
        /// Other values are treated as decimal values.
        /// On conversion error, false is returned.
        /// </summary>
        /// <param name="NumberString">The values string</param>
        /// <param name="Number">The numerical values</param>
        /// <returns>Success</returns>
        public bool StringToInt(string NumberString, out int Number)
        {
            Number = 0;
            try
            {
                // The prefix check ignores case, so both "0x1F" and "0X1F" parse as hexadecimal.
                if (String.Compare(NumberString, 0, "0x", 0, 2, true) == 0)
                {
                    // Hexadecimal string representation
                    NumberString = NumberString.Substring(2, NumberString.Length - 2);
                    // The hex digits are parsed as a 32-bit pattern, so "0xFFFFFFFF" yields -1; an
                    // empty remainder such as "0x" throws and returns false.
                    Number = Int32.Parse(NumberString, System.Globalization.NumberStyles.AllowHexSpecifier);
                }
                else
                {
                    // Decimal string representation
                    Number = Int32.Parse(NumberString);
                }
            }
            catch
            {
                // Any parse exception, including overflow or a null string, becomes a false return
                // with Number left at 0.
                return false;
            }
            return true;
        }


        /// <summary>
        /// Reads a single setting from the device.
        /// </summary>
        /// <param name="Setting">Settings entry object</param>
        /// <param name="sValue">The Value from the device as a string</param>
        /// <returns>Success</returns> 
        public bool ReadSingleSetting(SettingsDefinitionFile.SettingDefinition Setting, out string sValue)
        {
            Int32[] Value = null;

            bool bCompleteSuccess = true;
            sValue = String.Empty;

            // A count of one uses the scalar read; any other count, including zero, goes through
            // the chunked read.
            if (1 == Setting.GetCount())
            {
                Byte iAccessResult;
                int iValue;

                if (!InterfaceRead(Setting, out iValue, out iAccessResult))
                {
                    return false;
                }
                
                // A transport failure returns false with no message, while a device status other
                // than SUCCESS sets an error message and leaves the value empty.
                if (iAccessResult != (Byte)SettingsFile.CSettingItem.EAccessResult.SUCCESS)
                {
                    bCompleteSuccess = false;
                    Error("Setting=" + Setting.GetKey() + " for target=" + Setting.GetTarget() + " not readable");
                }
                else
                {
                    Value = new Int32[1];
                    Value[0] = iValue;
                    sValue = Setting.EncodingSettingToString(Value);
                }
            }
            else
            {
                //this is a large setting, we need to do a read multiple
                if (!ReadLargeSetting(Setting, out sValue))
                {
                    bCompleteSuccess = false;
                }
            }

            return bCompleteSuccess;
        }

       
        /// <summary>
        /// Reads a large setting from the device.
        /// </summary>
        /// <param name="Setting">Settings entry object</param>
        /// <param name="sValue">The value from the device as a string</param>
        /// <returns>Success</returns> 
        public bool ReadLargeSetting(SettingsDefinitionFile.SettingDefinition Setting, out string sValue)
        {
            Int32[] Value = null;

            bool bCompleteSuccess = true;

            sValue = String.Empty;

            // The buffer is sized to the full count, and each chunk is copied in at its own
            // offset.
            Value = new Int32[Setting.GetCount()];
            Byte iAccessResult;
            UInt32 iReadCount = 0;
            UInt32 maxCount = FETCH_CAPACITY;
            

            while (iReadCount < Setting.GetCount())
            {
                uint remaining = Setting.GetCount() - iReadCount;

                // maxCount only shrinks on the final partial chunk, so all earlier chunks are full
                // size.
                if (remaining < maxCount)
                {
                    maxCount = remaining;
                }

                Int32[] tempValue = null;
                if (!InterfaceReadArray(Setting, iReadCount, maxCount, out tempValue, out iAccessResult))
                {
                    return false;
                }

                if (iAccessResult != (Byte)SettingsFile.CSettingItem.EAccessResult.SUCCESS)
                {
                    bCompleteSuccess = false;
                    GetAllError("Setting=" + Setting.GetKey() + " for target=" + Setting.GetTarget() + " not readable");
                    // The first non-success status stops the read; the partial buffer is discarded
                    // and the value stays empty.
                    break;
                }

                for (UInt32 i = 0; i < maxCount; i++)
                {
                    Value[iReadCount + i] = tempValue[i];
                }

                iReadCount += maxCount;
            }

            if (bCompleteSuccess && iReadCount == Setting.GetCount())
            {
                sValue = Setting.EncodingSettingToString(Value);
            }

            return bCompleteSuccess;
        }

        /// <summary>
        /// Writes a single setting to the device.
        /// </summary>
        /// <param name="Setting">Settings entry object</param>
        /// <param name="Value">Value to be written</param>
        /// <returns>Success</returns>
        public bool WriteSingleSetting(SettingsDefinitionFile.SettingDefinition Setting, Int32[] Value)
        {
            Byte iAccessResult;

            bool bCompleteSuccess = true;
            
            if (1 == Setting.GetCount())
            {
                // Value must hold at least one element; an empty array throws here.
                int value = Value[0];
                if (!InterfaceWrite(Setting, value, out iAccessResult))
                {
                    return false;
                }

                if (iAccessResult != (Byte)SettingsFile.CSettingItem.EAccessResult.SUCCESS)
                {
                    bCompleteSuccess = false;
                    GetAllError("Setting=" + Setting.GetKey() + " for target=" + Setting.GetTarget() + " not writable");
                }
            }
            else
            {
                //this is a large setting, we need to do a write mulitple
                if (!WriteLargeSetting(Setting, Value))
                {
                    bCompleteSuccess = false;
                }
            }

            return bCompleteSuccess;
        }

        
        /// <summary>
        /// Writes a large setting to the device.
        /// </summary>
        /// <param name="Setting">Settings entry object</param>
        /// <param name="Value">Value to be written</param>
        /// <returns>Success</returns>
        public bool WriteLargeSetting(SettingsDefinitionFile.SettingDefinition Setting, Int32[] Value)
        {
            Byte iAccessResult;

            bool bCompleteSuccess = true;

            UInt32 iWriteCount = 0;
            UInt32 maxCount = WRITE_CAPACITY;

            //we need to do a write multiple
            while (iWriteCount < Setting.GetCount())
            {
                uint remaining = Setting.GetCount() - iWriteCount;

                if (remaining < maxCount)
                {
                    //this is the last package
                    maxCount = remaining;
                }

                // Each packet is copied into a new array holding exactly the values of that chunk.
                Int32[] tempValue = new Int32[maxCount];
                for (UInt32 i = 0; i < maxCount; i++)
                {
                    // Value must hold at least Setting.GetCount() elements or this copy throws.
                    tempValue[i] = Value[iWriteCount + i];
                }

                if (!InterfaceWriteArray(Setting, iWriteCount, maxCount, tempValue, out iAccessResult))
                {
                    return false;
                }

                if (iAccessResult != (Byte)SettingsFile.CSettingItem.EAccessResult.SUCCESS)
                {
                    bCompleteSuccess = false;
                    GetAllError("Setting=" + Setting.GetKey() + " for target=" + Setting.GetTarget() + " not writable");
                    // The first rejected packet stops the write, so the device may be left holding
                    // only the earlier packets.
                    break;
                }
                iWriteCount += maxCount;
            }

            return bCompleteSuccess;
        }
        /// <summary>
        /// Notification of device reconnect
        /// </summary>
        public void ReconnectNotification()
        {

        }

        /// <summary>
        /// Gets the list of available settings
        /// </summary>
        /// <returns>The list</returns>
        public List<String> GetSettingsList()
        {
            List<String> Result = new List<string>();
            List<SettingsDefinitionFile.CSettingsDefinitionTarget> settingDefinitionFiles = m_SettingsDefinitionFile.m_TargetList;
            // When a new definition is valid, only its keys are listed, formatted the same way as
            // WriteSettingsFile builds them: target.collection.setting.
            if (m_NewSettingsDefinitionFile.IsValid()){
                settingDefinitionFiles = m_NewSettingsDefinitionFile.m_TargetList;    
            }
            foreach (SettingsDefinitionFile.CSettingsDefinitionTarget currentTarget in settingDefinitionFiles)
            {
                foreach (SettingsDefinitionFile.CSettingsDefinitionCollection currentCollection in currentTarget.m_CollectionList)
                {
                    foreach (SettingsDefinitionFile.SettingDefinition setting in currentCollection.m_SettingsList)
                    {
                        Result.Add(currentTarget.m_sId + "." + currentCollection.m_sId + "." + setting.GetId());
                    }
                }
            }
            return Result;
        }

    }
}
