/*
 * Reads and writes device settings through a device protocol, using a settings definition file
 * that maps named settings to target, collection, key, count and value conversion. LoadDefinition
 * must succeed before single-setting reads and writes or ReadSettingsFile. An optional second
 * definition, accepted only when it lists the same keys in the same order, then replaces the first
 * for lookups. Every device access follows the same sequence: open the settings interface for a
 * target, read or write one value or an array, then close that target. Failures store a message in
 * one shared field that the next failure overwrites and GetLastError returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;


using CosmosInterfaces;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// MEF exports this class under the named contract and the ISettings type, so a host can pick
    /// this implementation by name.
    /// </summary>
    [Export("Orbis", typeof(ISettings))]
    class OrbisSettings : ISettings
    {
        /// <summary>
        /// Protocol used for every open, read, write, close, size query and factory restore sent to
        /// the device.
        /// </summary>
        OrbisProtocol m_DeviceProtocol;
        /// <summary>
        /// Device object; here it is only used to read the firmware version in ReadSettingsFile,
        /// through a cast to CosmosDevice.
        /// </summary>
        OrbisDevice m_Device;

        /// <summary>
        /// Definition loaded by LoadDefinition; its IsValid result gates WriteSetting, ReadSetting
        /// and ReadSettingsFile.
        /// </summary>
        private SettingsDefinitionFile m_SettingsDefinitionFile = new SettingsDefinitionFile();
        /// <summary>
        /// Second definition; when valid it takes precedence over m_SettingsDefinitionFile for
        /// setting lookups and target lists.
        /// </summary>
        private SettingsDefinitionFile m_NewSettingsDefinitionFile = new SettingsDefinitionFile();

        /// <summary>
        /// Holds only the most recent error text; it is never reset on success, so it can describe
        /// an earlier failed call.
        /// </summary>
        private string m_ErrorMessage = string.Empty;

        /// <summary>
        /// MEF calls this constructor and supplies both imported parts.
        /// </summary>
        [ImportingConstructor]
        public OrbisSettings([Import]OrbisProtocol protocol, [Import]OrbisDevice device)
        {
            m_DeviceProtocol = protocol;
            m_Device = device;
        }

        /// <summary>
        /// Loads the file and accepts it only when its device name equals the one this class is
        /// exported for; on a load failure or a name mismatch the definition is cleared, so later
        /// calls report that no definition is loaded. sDevice is not read here.
        /// </summary>
        public bool LoadDefinition(string sPath, string sDevice)
        {
            if (m_SettingsDefinitionFile.LoadSettingsDefFile(sPath))
            {
                // The comparison is exact and case-sensitive.
                if (m_SettingsDefinitionFile.GetDevice() == "Orbis")
                {
                    return true;
                }

                Error("Settings definition file is not for device 'Orbis' but for '" + m_SettingsDefinitionFile.GetDevice() + "'");
                m_SettingsDefinitionFile.Clear();
                return false;
            }
            else
            {
                // Joins every loader error, each followed by a space; for example errors "A" and
                // "B" give "A B ".
                string Errors = string.Empty;

                foreach (string ErrorText in m_SettingsDefinitionFile.GetErrorList())
                {
                    Errors += ErrorText + " ";
                }

                Error("Failed to load settings definition file: " + Errors);
                m_SettingsDefinitionFile.Clear();
                return false;
            }
        }

        /// <summary>
        /// Accepts the new definition only if it loads, names the right device, has as many
        /// settings as the first definition and enumerates the same keys in the same order; any
        /// rejection clears it so IsValid stays false and lookups keep using the first definition.
        /// </summary>
        public bool LoadNewSettingDefinition(string sPath, string sDevice, string fwVersion)
        {
            if (m_NewSettingsDefinitionFile.LoadSettingsDefFile(sPath))
            {
                if (m_NewSettingsDefinitionFile.GetDevice() == "Orbis")
                {
                    // A firmware version mismatch only records a message; loading goes on and can
                    // still return true, so the message is visible only through GetLastError.
                    if (m_NewSettingsDefinitionFile.FwVersion != fwVersion)
                    {
                        Error("'Firmware version of New Settings definition file '" + m_NewSettingsDefinitionFile.FwVersion + "' is different from the device firmware version '" + fwVersion);
                    }
                    var SettingListDefinition = m_SettingsDefinitionFile.GetSettingsMap();
                    var NewSettingListDefinition = m_NewSettingsDefinitionFile.GetSettingsMap();

                    // Checking the counts first means the pairwise walk below compares maps of
                    // equal length, so both enumerators run out together.
                    if (SettingListDefinition.GetNumberOfSettings() != NewSettingListDefinition.GetNumberOfSettings())
                    {
                        Error("Cannot write new settings for Settings definition file '" + sDevice + "'");
                        m_NewSettingsDefinitionFile.Clear();
                        return false;
                    }

                    // The walk compares keys position by position, so order matters: old keys [a,
                    // b] against new keys [a, c] pass the first pair and fail at the second.
                    var oldEnum = (IEnumerator<KeyValuePair<string, SettingsDefinitionFile.SettingDefinition>>)SettingListDefinition.GetEnumerator();
                    var newEnum = (IEnumerator<KeyValuePair<string, SettingsDefinitionFile.SettingDefinition>>)NewSettingListDefinition.GetEnumerator();

                    // && short-circuits, so newEnum only advances when oldEnum did; with equal
                    // counts both reach the end on the same step.
                    while (oldEnum.MoveNext() && newEnum.MoveNext())
                    {
                        if (oldEnum.Current.Key != newEnum.Current.Key)
                        {
                            Error("Cannot write new settings for Settings definition file for '" + sDevice + "'");
                            m_NewSettingsDefinitionFile.Clear();
                            return false;
                        }

                    }


                    return true;
                }

                Error("Settings definition file is not for device 'Orbis' but for '" + m_NewSettingsDefinitionFile.GetDevice() + "'");
                m_NewSettingsDefinitionFile.Clear();
                return false;
            }
            else
            {
                string Errors = string.Empty;

                foreach (string ErrorText in m_NewSettingsDefinitionFile.GetErrorList())
                {
                    Errors += ErrorText + " ";
                }

                Error("Failed to load settings definition file: " + Errors);
                m_NewSettingsDefinitionFile.Clear();
                return false;
            }
        }

        /// <summary>
        /// Looks up the key's definition, converts the text into an int array with that definition,
        /// then opens the target, writes and closes. Returns true only when the open, the write
        /// status and the close all succeed.
        /// </summary>
        public bool WriteSetting(string sKey, string sValue)
        {
            // Trimming first makes a whitespace-only value fail the empty-string check below.
            sValue = sValue.Trim();

            if (!m_SettingsDefinitionFile.IsValid())
            {
                Error("No settings definition file loaded");
                return false;
            }

            // The first definition is always queried, but a valid new definition replaces the
            // result, so a key that exists only in the first definition is then reported as not
            // found.
            SettingsDefinitionFile.SettingDefinition SettingDef = m_SettingsDefinitionFile.GetSettingsMap().GetSetting(sKey);

            if (m_NewSettingsDefinitionFile.IsValid())
            {
                SettingDef = m_NewSettingsDefinitionFile.GetSettingsMap().GetSetting(sKey);
            }

            if (SettingDef == null)
            {
                Error("key not found in setting definition");
                return false;
            }

            if (sValue == string.Empty)
            {
                Error("Value must be a non-empty string");
                return false;
            }

            int[] Data = null;

            // The definition's Convert parses the text; on failure the method returns before the
            // device is contacted.
            if (!SettingDef.Convert(sValue, out Data))
            {
                Error("Could not convert value string to value array");
                return false;
            }

            byte Status = 0;

            // Open must both communicate and return STATUS_OK; either failure ends the call with
            // false.
            if (!m_DeviceProtocol.SettingsInterfaceOpen(SettingDef.GetTarget(), out Status))
            {
                Error("Communication failed");
                return false;
            }

            if (Status != (byte)Protocol.RESPONSE_STATUS.STATUS_OK)
            {
                Error("SettingsInterfaceOpen status failed");
                return false;
            }

            // bRes becomes true only on an OK write status; a bad status still falls through to
            // the close, while a communication failure returns at once.
            bool bRes = false;

            // A count of 1 uses the scalar write with Data[0]; larger counts write Data as an
            // array starting at index 0 with the defined count.
            if (SettingDef.GetCount() == 1)
            {
                int iData = Data[0];
                if (!m_DeviceProtocol.SettingsInterfaceWrite(SettingDef.GetTarget(), SettingDef.GetCollection(), SettingDef.GetKey(), iData, out Status))
                {
                    Error("Communication failed");
                    return false;
                }
                if (Status != (byte)Protocol.RESPONSE_STATUS.STATUS_OK)
                {
                    Error("Protocol status failed");
                }
                else
                {
                    bRes = true;
                }

            }
            else
            {
                if (!m_DeviceProtocol.SettingsInterfaceWriteArray(SettingDef.GetTarget(), SettingDef.GetCollection(), SettingDef.GetKey(), (UInt16)0, (UInt16)SettingDef.GetCount(), Data, out Status))
                {
                    Error("Communication failed");
                    return false;
                }

                if (Status != (byte)Protocol.RESPONSE_STATUS.STATUS_OK)
                {
                    Error("Protocol status failed");
                }
                else
                {
                    bRes = true;
                }
            }

            // A failed close returns false even when the write itself succeeded.
            if (!m_DeviceProtocol.SettingsInterfaceClose(SettingDef.GetTarget(), out Status))
            {
                Error("Communication failed");
                return false;
            }

            return bRes;
        }

        /// <summary>
        /// Uses the same lookup and open sequence as WriteSetting, reads one value or an array and
        /// turns it into text with the definition's Convert; sValue stays empty unless the read
        /// succeeded.
        /// </summary>
        public bool ReadSetting(string sKey, out string sValue)
        {
            sValue = string.Empty;

            if (!m_SettingsDefinitionFile.IsValid())
            {
                Error("No settings definition file loaded");
                return false;
            }

            SettingsDefinitionFile.SettingDefinition SettingDef = m_SettingsDefinitionFile.GetSettingsMap().GetSetting(sKey);

            if (m_NewSettingsDefinitionFile.IsValid())
            {
                SettingDef = m_NewSettingsDefinitionFile.GetSettingsMap().GetSetting(sKey);
            }

            if (SettingDef == null)
            {
                Error("key not found in setting definition");
                return false;
            }

            byte Status = 0;

            if (!m_DeviceProtocol.SettingsInterfaceOpen(SettingDef.GetTarget(), out Status))
            {
                Error("Communication failed");
                return false;
            }

            if (Status != (byte)Protocol.RESPONSE_STATUS.STATUS_OK)
            {
                Error("SettingsInterfaceOpen status failed");
                return false;
            }

            bool bRes = false;

            // Data stays null on a bad status, which is safe only because Convert below runs only
            // when bRes is true.
            int[] Data = null;

            if (SettingDef.GetCount() == 1)
            {
                int iData;
                if (!m_DeviceProtocol.SettingsInterfaceRead(SettingDef.GetTarget(), SettingDef.GetCollection(), SettingDef.GetKey(), out iData, out Status))
                {
                    Error("Communication failed");
                    return false;
                }
                if (Status != (byte)Protocol.RESPONSE_STATUS.STATUS_OK)
                {
                    Error("Protocol status failed");
                }
                else
                {
                    // The scalar is wrapped in a one-element array so both branches hand Convert
                    // the same shape.
                    Data = new int[1];
                    Data[0] = iData;
                    bRes = true;
                }

            }
            else
            {
                if (!m_DeviceProtocol.SettingsInterfaceReadArray(SettingDef.GetTarget(), SettingDef.GetCollection(), SettingDef.GetKey(), (UInt16)0, (UInt16)SettingDef.GetCount(), out Data, out Status))
                {
                    Error("Communication failed");
                    return false;
                }

                if (Status != (byte)Protocol.RESPONSE_STATUS.STATUS_OK)
                {
                    Error("Protocol status failed");
                }
                else
                {
                    // Data is a copy of the data/integers part of the nautilus command buffer.
                    // This maximum size of the data/integers part is 512 byte -> then int 4 byte. The count cannot be more
                    if (SettingDef.GetCount() > Data.Length)
                    {
                        // The setting is then reported as failed and sValue stays empty.
                        Error("Arrays larger than nautilus command buffer not supported");
                    }
                    else
                    {
                        // Trims the returned buffer to the defined count; with the 512-byte area
                        // in the comment above, a 128-int buffer and a count of 10 leave 10 ints.
                        Array.Resize(ref Data, (int)SettingDef.GetCount());
                        bRes = true;
                    }
                }
            }

            if (bRes)
            {
                sValue = SettingDef.Convert(Data);
            }

            // The close runs after both good and bad read statuses; a close failure returns false
            // even when sValue was already filled.
            if (!m_DeviceProtocol.SettingsInterfaceClose(SettingDef.GetTarget(), out Status))
            {
                Error("Communication failed");
                return false;
            }
            return bRes; 
        }

        /// <summary>
        /// Parses the settings file against the active definition and writes its values target by
        /// target, opening and closing each target around its collections. Status failures clear
        /// bRes and processing goes on; communication failures return false at once.
        /// </summary>
        public bool WriteSettingsFile(string sPath)
        {
            SettingsFile SettingsFile = new SettingsFile();

            // When the new definition is valid, the first one does not have to be loaded for this
            // method.
            if (m_NewSettingsDefinitionFile.IsValid())
            {
                if (!SettingsFile.Load(sPath, m_NewSettingsDefinitionFile))
                {
                    Error("settingsFile:" + SettingsFile.m_ErrorMessage);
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

                if (!SettingsFile.Load(sPath, m_SettingsDefinitionFile))
                {
                    Error("settingsFile:" + SettingsFile.m_ErrorMessage);
                    return false;
                }

            }


            // bRes collects non-fatal status failures so the method still returns false after
            // finishing the remaining targets.
            bool bRes = true;

            foreach (var targetKey in SettingsFile.m_TargetInstanceList)
            {
                SettingsFile.CTargetInstance TargetInstance = targetKey.Value;

                byte Status = 0;

                if (!m_DeviceProtocol.SettingsInterfaceOpen(TargetInstance.m_iKey, out Status))
                {
                    Error("Communication failed");
                    return false;
                }

                // A bad open status skips this target's collections but still reaches the close
                // below.
                if (Status != (byte)Protocol.RESPONSE_STATUS.STATUS_OK)
                {
                    Error("SettingsInterfaceOpen status failed");
                    bRes = false;
                }
                else
                {
                    foreach (var collectionKey in TargetInstance.m_CollectionList)
                    {
                        SettingsFile.CCollectionInstance CollectionInstance = collectionKey.Value;

                        // Filled with the keys of the trailing settings whose sizes add up to the
                        // gap between the defined collection size and the size the device reports.
                        List<UInt16> ReadCollection = new List<ushort>();

                        // Pre-find those collections which will be initialized
                        foreach (var cond in CollectionInstance.m_SettingsList)
                        {
                            SettingsFile.CSettingsInstance SettingsInstance = cond.Value;

                            // Only conditional settings trigger the size query; every path through
                            // this block either breaks or returns, so at most one conditional
                            // setting per collection is examined.
                            if (SettingsInstance.m_eCondition != SettingsFile.CSettingItem.ECondition.eCOND_NONE)
                            {
                                uint iSize = 0;

                                if (!m_DeviceProtocol.SettingsInterfaceReadCollectionSize(SettingsInstance.m_iTarget, SettingsInstance.m_iCollection, out iSize, out Status))
                                {
                                    Error("Communication failed");
                                    return false;
                                }
                                if (Status != (byte)Protocol.RESPONSE_STATUS.STATUS_OK)
                                {
                                    Error("ReadCollectionSize failed - status failed");
                                    // The target is closed before returning on a bad size-query
                                    // status.
                                    m_DeviceProtocol.SettingsInterfaceClose(TargetInstance.m_iKey, out Status);
                                    return false;
                                }

                                // This is an ESTIMATION - hopefully we try to init collections from the back to the front, so we may do not init the wrong settings
                                SettingsDefinitionFile.CSettingsDefinitionCollection SettingsColl = SettingsFile.m_SettingsDefinition.GetCollection(SettingsInstance.m_iTarget, SettingsInstance.m_iCollection);

                                if (SettingsColl == null)
                                {
                                    Error("Undefined collection referenced");
                                    return false;
                                }

                                // Positive when the definition is larger than the device-reported
                                // size; zero or less ends the pre-scan with ReadCollection empty.
                                int DiffSize = (int)(SettingsColl.GetSize() - iSize);

                                if (DiffSize <= 0)
                                {
                                    break;
                                }

                                // Settings are walked from the highest key down, adding each key
                                // and its size until the sum reaches DiffSize.
                                SortedList<UInt16, SettingsDefinitionFile.SettingDefinition> SortedSettingsDef = SettingsColl.GetSortedSettingsList();

                                UInt32 iEstiSize = 0;

                                foreach (var settingItem in SortedSettingsDef.Reverse())
                                {
                                    iEstiSize += settingItem.Value.GetSize();

                                    ReadCollection.Add(settingItem.Key);

                                    if (iEstiSize >= DiffSize)
                                        break;
                                }

                                // Only an exact match is accepted. Example: defined 20, device 12,
                                // DiffSize 8; trailing sizes 8 give {last key} and pass, but
                                // trailing sizes 6 and 6 reach 12 and fail.
                                if (iEstiSize == DiffSize)
                                {
                                    break;
                                }
                                else
                                {
                                    Error("Unable to estimate if settings are initialized in Target-collection with keys '" + TargetInstance.m_iKey + " - " + CollectionInstance.m_iKey + " '");
                                    // The target is closed before returning when the size estimate
                                    // does not match exactly.
                                    m_DeviceProtocol.SettingsInterfaceClose(TargetInstance.m_iKey, out Status);
                                    return false;
                                }
                            }
                        }

                        foreach (var cond in CollectionInstance.m_SettingsList)
                        {
                            SettingsFile.CSettingsInstance SettingsInstance = cond.Value;

                            //does the setting need to be initialized?
                            bool bInitialize = true;
                            // Settings without a condition are always written.
                            if (SettingsInstance.m_eCondition != SettingsFile.CSettingItem.ECondition.eCOND_NONE)
                            {
                                // eCOND_INIT settings are written only when their key is in
                                // ReadCollection, and eCOND_INIT_IF_MISSING settings only when it
                                // is not.
                                bInitialize = (ReadCollection.Contains(SettingsInstance.m_iKey) && SettingsInstance.m_eCondition == SettingsFile.CSettingItem.ECondition.eCOND_INIT) ||
                                          (!ReadCollection.Contains(SettingsInstance.m_iKey) && SettingsInstance.m_eCondition == SettingsFile.CSettingItem.ECondition.eCOND_INIT_IF_MISSING);

                            }

                            if (bInitialize)
                            {

                                // A single value uses the scalar write; any other length uses the
                                // array write from index 0 with the array's length.
                                if (SettingsInstance.m_aValues.Length == 1)
                                {
                                    int iData = SettingsInstance.m_aValues[0];
                                    if (!m_DeviceProtocol.SettingsInterfaceWrite(SettingsInstance.m_iTarget, SettingsInstance.m_iCollection, SettingsInstance.m_iKey, iData, out Status))
                                    {
                                        Error("Communication failed");
                                        return false;
                                    }
                                    if (Status != (byte)Protocol.RESPONSE_STATUS.STATUS_OK)
                                    {
                                        Error("Protocol status failed");
                                        // A bad status is recorded and the loop moves on to the
                                        // next setting.
                                        bRes = false;
                                    }
                                }
                                else
                                {
                                    if (!m_DeviceProtocol.SettingsInterfaceWriteArray(SettingsInstance.m_iTarget, SettingsInstance.m_iCollection, SettingsInstance.m_iKey, (UInt16)0, (UInt16)SettingsInstance.m_aValues.Length, SettingsInstance.m_aValues, out Status))
                                    {
                                        Error("Communication failed");
                                        return false;
                                    }

                                    if (Status != (byte)Protocol.RESPONSE_STATUS.STATUS_OK)
                                    {
                                        Error("Protocol status failed");
                                        bRes = false;
                                    }
                                }

                            }


                        }
                    }
                }

                // Each target is closed after its collections; a failed close stops the whole
                // method.
                if (!m_DeviceProtocol.SettingsInterfaceClose(TargetInstance.m_iKey, out Status))
                {
                    Error("Communication failed");
                    return false;
                }
            }

            return bRes;
        }

        /// <summary>
        /// Builds a settings file holding the device name and firmware version, then reads every
        /// setting of the active definition from the device into it and saves it to sPath. Entries
        /// are added before their value is read, so a failed read leaves an entry with an empty
        /// value.
        /// </summary>
        public bool ReadSettingsFile(string sPath)
        {
            if (!m_SettingsDefinitionFile.IsValid())
            {
                Error("No settings definition file loaded");
                return false;
            }




            SettingsFile SettingsFile = new SettingsFile();

            SettingsFile.m_sDevice = "Orbis";

            Version FwVersion;

            // If the firmware version cannot be read, the method fails before touching any target.
            if (((CosmosDevice)m_Device).GetFirmwareVersion(out FwVersion))
            {
                SettingsFile.m_sVersion = FwVersion.ToString();
            }
            else
            {
                Error("Communication failed");
                return false;
            }

            bool bRes = true;

            // The first definition must be valid, but a valid new definition supplies the list of
            // targets that is read.
            var TargetLists = m_SettingsDefinitionFile.m_TargetList;

            if (m_NewSettingsDefinitionFile.IsValid())
            {
                TargetLists = m_NewSettingsDefinitionFile.m_TargetList;
            }

            foreach (var targetKey in TargetLists)
            {
                SettingsFile.CSettingsTarget TargetSettingsFile = new SettingsFile.CSettingsTarget();

                TargetSettingsFile.m_sId = targetKey.m_sId;

                // The target entry is added before the open, so a target whose open status fails
                // still appears, with no collections.
                SettingsFile.m_TargetList.Add(TargetSettingsFile);

                byte Status = 0;

                if (!m_DeviceProtocol.SettingsInterfaceOpen(targetKey.m_iKey, out Status))
                {
                    Error("Communication failed");
                    return false;
                }

                if (Status != (byte)Protocol.RESPONSE_STATUS.STATUS_OK)
                {
                    Error("SettingsInterfaceOpen status failed");
                    bRes = false;
                    // continue moves to the next target, skipping its collections and the close
                    // call below.
                    continue;
                }

                foreach (var collectionKey in targetKey.m_CollectionList)
                {
                    SettingsFile.CSettingsCollection CollectionSettingsFile = new SettingsFile.CSettingsCollection();

                    CollectionSettingsFile.m_sId = collectionKey.m_sId;

                    TargetSettingsFile.m_CollectionList.Add(CollectionSettingsFile);

                    foreach (var settingKey in collectionKey.m_SettingsList)
                    {
                        SettingsFile.CSettingItem SettingFile = new SettingsFile.CSettingItem();
                        SettingFile.m_sId = settingKey.GetId();
                        // The defined count is stored with each item next to its value text.
                        SettingFile.m_iCount = (int)settingKey.GetCount();
                        SettingFile.m_sValue = string.Empty;

                        CollectionSettingsFile.m_SettingsList.Add(SettingFile);

                        if (settingKey.GetCount() == 1)
                        {
                            int iData;


                            if (!m_DeviceProtocol.SettingsInterfaceRead(settingKey.GetTarget(), settingKey.GetCollection(), settingKey.GetKey(), out iData, out Status))
                            {
                                Error("Communication failed");
                                return false;
                            }
                            if (Status != (byte)Protocol.RESPONSE_STATUS.STATUS_OK)
                            {
                                Error("Protocol status failed");
                                bRes = false;
                            }
                            else
                            {
                                int[] Data = null;
                                Data = new int[1];
                                Data[0] = iData;
                                // The scalar is wrapped in a one-element array so the definition's
                                // Convert handles it like an array read.
                                SettingFile.m_sValue = settingKey.Convert(Data);
                            }

                        }
                        else
                        {
                            int[] Data = null;

                            if (!m_DeviceProtocol.SettingsInterfaceReadArray(settingKey.GetTarget(), settingKey.GetCollection(), settingKey.GetKey(), (UInt16)0, (UInt16)settingKey.GetCount(), out Data, out Status))
                            {
                                Error("Communication failed");
                                return false;
                            }

                            if (Status != (byte)Protocol.RESPONSE_STATUS.STATUS_OK)
                            {
                                // A status error on an array read leaves the value empty and
                                // clears bRes, like the single-value branch.
                                Error("Protocol status failed");
                                bRes = false;
                            }
                            else
                            {
                                // Data is a copy of the data/integers part of the nautilus command buffer.
                                // This maximum size of the data/integers part is 512 byte -> then int 4 byte. The count cannot be more
                                if (settingKey.GetCount() > Data.Length)
                                {
                                    Error("Arrays larger than nautilus command buffer not supported");
                                    // The item keeps its empty value and the whole result becomes
                                    // false.
                                    bRes = false;
                                }
                                else
                                {
                                    // Trims the protocol buffer to the defined count before
                                    // conversion, as in ReadSetting.
                                    Array.Resize(ref Data, (int)settingKey.GetCount());
                                    SettingFile.m_sValue = settingKey.Convert(Data);
                                }
                            }
                        }


                    }


                }

                if (!m_DeviceProtocol.SettingsInterfaceClose(targetKey.m_iKey, out Status))
                {
                    Error("Communication failed");
                    return false;
                }

            }


            // The file is written only after all targets are processed; any communication failure
            // returned earlier, so no file is saved in that case.
            if (!SettingsFile.Save(sPath))
            {
                return false;
            }

            // The file can be saved while bRes is false, when some reads had a bad status and left
            // empty values.
            return bRes;
        }

        /// <summary>
        /// Returns whatever Error stored last, possibly from an earlier call.
        /// </summary>
        public string GetLastError()
        {
            return m_ErrorMessage;
        }

        private void Error(string sError)
        {
            m_ErrorMessage = sError;
        }

        /// <summary>
        /// A "0x" prefix, matched case-insensitively, selects hex parsing of the rest: "0x1F" gives
        /// 31 and "0xFFFFFFFF" gives -1. Other strings are parsed as decimal. Any parse exception
        /// returns false with Number set to 0.
        /// </summary>
        private bool StringToInt(string NumberString, out int Number)
        {
            Number = 0;

            try
            {
                // Check if hexadecimal number string
                if (String.Compare(NumberString, 0, "0x", 0, 2, true) == 0)
                {
                    NumberString = NumberString.Substring(2, NumberString.Length - 2);
                    Number = Int32.Parse(NumberString, System.Globalization.NumberStyles.AllowHexSpecifier);
                }
                else
                {
                    Number = Int32.Parse(NumberString);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Restores all settings back to factory values.
        /// </summary>
        /// <returns>Returns true on success, false on fail.</returns>
        public bool RestoreFactorySettings()
        {
            byte Status = 0;

            // && short-circuits, so the status is checked only when the call itself succeeded; a
            // failure does not set m_ErrorMessage.
            if (m_DeviceProtocol.SettingsInterfaceRestoreFactory(out Status) && Status == (byte)Protocol.RESPONSE_STATUS.STATUS_OK)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Notification that the device is reconnected.
        /// </summary>
        public void ReconnectNotification()
        {
        }

        /// <summary>
        /// Lists each setting of the active definition as target id, collection id and setting id
        /// joined with dots, for example "T.C.S", in definition order.
        /// </summary>
        public List<string> GetSettingsList()
        {
            List<string> ret = new List<string>();

            var TargetLists = m_SettingsDefinitionFile.m_TargetList;

            if (m_NewSettingsDefinitionFile.IsValid())
            {
                TargetLists = m_NewSettingsDefinitionFile.m_TargetList;
            }

            foreach (var targetKey in TargetLists)
            {
                foreach (var collectionKey in targetKey.m_CollectionList)
                {
                    foreach (var settingKey in collectionKey.m_SettingsList)
                    {
                        ret.Add(targetKey.m_sId + "." + collectionKey.m_sId + "." + settingKey.GetId());
                    }

                }
            }

            return ret;

        }
    }
}
