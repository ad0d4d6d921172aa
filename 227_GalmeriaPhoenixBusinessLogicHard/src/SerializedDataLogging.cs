/*
 * Loads a DataLoggingCounters object from an XML file kept in a DataLogging folder beside the
 * assembly, and prefers a side-specific file to the shared default. Loading never throws: an empty
 * assembly directory, missing files or any read or deserialization error all give null, and
 * exceptions are logged as errors when a logger is supplied.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Xml.Serialization;
    using Galmeria.Phoenix.ApplicationService.LoggingService;

    public static class SerializedDataLogging
    {
        private const string DataLoggingFile = "DataLoggingCounters.xml";

        public static IDataLoggingCounters Deserialize(StrictSide side, ILogging logging = null)
        {
            try
            {
                var directory = Path.GetDirectoryName(typeof(SerializedDataLogging).Assembly.Location);
                if (!string.IsNullOrEmpty(directory))
                {
                    string filePath = string.Empty;

                    var defaultFileName = Path.Combine(directory, "DataLogging", DataLoggingFile);
                    if (File.Exists(defaultFileName))
                    {
                        filePath = defaultFileName;
                    }

                    // The side-specific file is checked second, so it wins when both files exist;
                    // for a side that formats as Left, the path ends in
                    // Left_DataLoggingCounters.xml.
                    var sideSpecificFileName = Path.Combine(directory, "DataLogging", $"{side}_{DataLoggingFile}");
                    if (File.Exists(sideSpecificFileName))
                    {
                        filePath = sideSpecificFileName;
                    }

                    if (!string.IsNullOrEmpty(filePath))
                    {
                        if (logging != null)
                        {
                            logging.Debug("*DATALOGGING*: Serialized DataLogging data found : " + filePath);
                        }

                        using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            var xmlSerializer = new XmlSerializer(typeof(DataLoggingCounters));

                            var dataLoggingCounters = (DataLoggingCounters)xmlSerializer.Deserialize(fileStream);
                            // StartDate from the file is replaced with a time six days before the
                            // local current time, so the loaded data always appears recent
                            // whatever the file holds.
                            dataLoggingCounters.StartDate = DateTime.Now.AddDays(-6);
                            return dataLoggingCounters;
                        }
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                if (logging != null)
                {
                    logging.Error(ex.Message);
                }

                return null;
            }
        }

        public static bool HasSerializedLoggingData()
        {
            try
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
