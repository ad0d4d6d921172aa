/*
 * Writes activity log entries to a comma-separated text file with a header row. File-system
 * failures are not thrown; they are reported through an ExportActivityLoggingResult that holds a
 * status and the caught exception.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Security;

    using Galmeria.Phoenix.BusinessLogic.Office;

    public static class ClientActivityLogSupport
    {
        private const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// Saves the activity log.
        /// </summary>
        /// <param name="fileName">
        /// Name of the file.
        /// </param>
        /// <param name="input">
        /// The input.
        /// </param>
        /// <returns>
        /// Exception message object
        /// </returns>
        public static ExportActivityLoggingResult SaveActivityLog(string fileName, OfficeHipaaActivityLog[] input)
        {
            // Only a null or empty name throws here; other path problems come back through the
            // result status.
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException("Filename can not be null or empty", nameof(fileName));
            }

            var resultOfAttempt = new ExportActivityLoggingResult();

            try
            {
                // Ok is set first, and any catch clause below overwrites it.
                resultOfAttempt.Status = ExportActivityLoggingStatus.Ok;
                var fileInfo = new FileInfo(fileName);
                // CreateText creates the file or overwrites an existing one; the using block
                // disposes the writer on every exit, including the early return.
                using (var sw = fileInfo.CreateText())
                {
                    sw.WriteLine("id, operation, client_id, client_no, log_user_id, log_user_name, date_log");

                    // Null input still leaves a file that holds only the header line, with status
                    // Ok.
                    if (input == null)
                    {
                        return resultOfAttempt;
                    }

                    foreach (var hipaaLog in input)
                    {
                        // Null entries are skipped and logged as a warning, so the file can have
                        // fewer rows than the array has elements.
                        if (hipaaLog == null)
                        {
                            typeof(ClientActivityLogSupport).Logger().Warn("Hipaa log entry is null.");
                            continue;
                        }

                        var row = string.Format(
                            CultureInfo.InvariantCulture,
                            "{0}, {1}, {2}, {3}, {4}, {5}, {6}",
                            hipaaLog.Id,
                            hipaaLog.BackwardCompatibleActivityType,
                            hipaaLog.ClientId,
                            hipaaLog.ClientNumber,
                            hipaaLog.UserId,
                            hipaaLog.WindowsUserName,
                            hipaaLog.Timestamp.ToString(DateTimeFormat, CultureInfo.InvariantCulture));
                        sw.WriteLine(row);
                    }

                    sw.Flush();
                }
            }
            catch (PathTooLongException exception)
            {
                // PathTooLongException derives from IOException, so this clause must come first;
                // otherwise such a path would be reported as SavingFailed. Exception types not
                // listed here are not caught and propagate.
                resultOfAttempt.Exception = exception;
                resultOfAttempt.Status = ExportActivityLoggingStatus.PathIsTooLong;
            }
            catch (IOException exception)
            {
                resultOfAttempt.Exception = exception;
                resultOfAttempt.Status = ExportActivityLoggingStatus.SavingFailed;
            }
            catch (UnauthorizedAccessException exception)
            {
                resultOfAttempt.Exception = exception;
                resultOfAttempt.Status = ExportActivityLoggingStatus.UnauthorizedAccess;
            }
            catch (SecurityException exception)
            {
                resultOfAttempt.Exception = exception;
                resultOfAttempt.Status = ExportActivityLoggingStatus.UnknownError;
            }

            // Reached after a successful write or after any caught exception.
            return resultOfAttempt;
        }
    }
}
