/*
 * Stores bonded device identities in an XML file using DataContractSerializer, as a dictionary
 * keyed by long whose values pair an IDeviceIdentity with a DateTime. ReadDeviceIdentities
 * resolves the file path and loads the dictionary. WriteDeviceIdentities later writes to that same
 * path or deletes the file. If the file cannot be deserialized, the error is logged, an empty
 * dictionary is used and the file is deleted, so the next read starts clean.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.NoahLinkWireless;
using Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;
using Syrora.MpHal.MediumService.Windows.NoahLinkWireless.NativeImpl;

namespace Syrora.MpHal.MediumService.Windows.NoahLinkWireless;

public class BondingManager : BondingManagerBase
{
    /// <summary>
    /// A new array is built on each access; the serializer needs these concrete types because the
    /// dictionary values are typed as the interface IDeviceIdentity.
    /// </summary>
    private Type[] knownTypes => new Type[] { typeof(DeviceIdentityNativeImpl), typeof(DeviceIdentityNativeCPD2Impl) };

    public BondingManager(ILoggerProvider loggerProvider)
        : base(loggerProvider)
    {
    }

    protected override void ReadDeviceIdentities()
    {
        // The path is kept in a field that WriteDeviceIdentities uses, so this read has to run
        // before any write.
        deviceIdentitiesFilePath = GetDeviceIdentitiesFilePath();
        deviceIdentities =
            ReadFromXmlFile<Dictionary<long, KeyValuePair<IDeviceIdentity, DateTime>>>(deviceIdentitiesFilePath);
    }

    protected override void WriteDeviceIdentities(bool persistDeviceIdentities)
    {
        if (deviceIdentities.Count > 0)
        {
            if (persistDeviceIdentities)
            {
                WriteToXmlFile(deviceIdentitiesFilePath, deviceIdentities);
            }
        }
        else
        {
            // An empty dictionary removes the file whatever persistDeviceIdentities says, so no
            // stale bondings are reloaded later.
            if (File.Exists(deviceIdentitiesFilePath))
            {
                File.Delete(deviceIdentitiesFilePath);
            }
        }
    }

    private T ReadFromXmlFile<T>(string filePath) where T : new()
    {
        // Set only when deserialization fails; the finally block then deletes the file after the
        // using block has closed the stream.
        bool deleteOnError = false;
        try
        {
            if (File.Exists(filePath))
            {
                using (Stream fileStream = File.Open(filePath, FileMode.Open))
                {
                    var serializer = new DataContractSerializer(typeof(T), knownTypes);
                    // Kept as the result when ReadObject throws, so a corrupt file yields an empty
                    // dictionary rather than an exception.
                    T info = new T();
                    try
                    {
                        info = (T)serializer.ReadObject(fileStream);
                    }
                    catch (Exception ex)
                    {
                        Logger?.Error(FormattableString.Invariant($"Error reading binding info: {filePath}."), ex, nameof(ReadFromXmlFile));
                        deleteOnError = true;
                    }

                    return info;
                }
            }
            else
            {
                return new T();
            }
        }
        finally
        {
            if (deleteOnError)
            {
                File.Delete(filePath);
            }
        }
    }

    private void WriteToXmlFile<T>(string filePath, T objectToWrite, bool append = false)
    {
        // Without append, FileMode.Create truncates any existing file. Serializer errors are
        // logged and not rethrown, but errors opening the file reach the caller.
        using (Stream fileStream = File.Open(filePath, append ? FileMode.Append : FileMode.Create))
        {
            var serializer = new DataContractSerializer(typeof(T), knownTypes);
            try
            {
                serializer.WriteObject(fileStream, objectToWrite);
            }
            catch (Exception ex)
            {
                Logger?.Error(FormattableString.Invariant($"Error writing binding info: {filePath}."), ex, nameof(WriteToXmlFile));
            }
        }
    }
}
