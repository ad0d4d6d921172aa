namespace Galmeria.Phoenix.UsageLogging
{
    using System;
    using System.Globalization;

    using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
    using Galmeria.Phoenix.DataDictionary;

    /// <summary>
    /// Logged once to describe the running installation. Every field is stored as passed, except
    /// NormalizedBuild, which is derived from build.
    /// </summary>
    [PhoenixDevelop]
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = TypeValues.Event, DataSensitivity = Sensitivity.NonSensitiveData, Service = "Godzilla")]
    public sealed class UsageLoggingInitializedEvent : UsageLoggingEventBase
    {
        public UsageLoggingInitializedEvent(
            string machineId,
            string osVersion,
            string loggingSystemId,
            string applicationId,
            string sourceSystem,
            string applicationName,
            string build,
            string clientVersion,
            string customer,
            string language,
            string market,
            string oemId,
            string userId,
            string officeApplicationName,
            string officeLauncher,
            string officeProductVersion,
            string officeFileVersion)
        {
            this.MachineId = machineId;
            this.OSVersion = osVersion;
            this.LoggingSystemId = loggingSystemId;
            this.ApplicationId = applicationId;
            this.SourceSystem = sourceSystem;
            this.ApplicationName = applicationName;
            this.Build = build;
            this.ClientVersion = clientVersion;
            this.Customer = customer;
            this.Language = language;
            this.Market = market;
            this.OemId = oemId;
            this.UserId = userId;
            // Runs inside the constructor, so a null build throws here when Split is reached, and
            // no event is created.
            this.NormalizedBuild = NormalizeBuild(build);
            this.OfficeApplicationName = officeApplicationName;
            this.OfficeLauncher = officeLauncher;
            this.OfficeProductVersion = officeProductVersion;
            this.OfficeFileVersion = officeFileVersion;
        }

        [DataDictionary(ValidFrom = "20.2")]
        public string MachineId { get; }

        [DataDictionary(ValidFrom = "20.2")]
        public string OSVersion { get; }

        [DataDictionary(ValidFrom = "20.2")]
        public string LoggingSystemId { get; }

        [DataDictionary(ValidFrom = "20.2")]
        public string ApplicationId { get; }

        [DataDictionary(ValidFrom = "20.2")]
        public string SourceSystem { get; }

        [DataDictionary(ValidFrom = "20.2")]
        public string ApplicationName { get; }

        [DataDictionary(ValidFrom = "20.2")]
        public string Build { get; }

        [DataDictionary(ValidFrom = "20.2")]
        public string NormalizedBuild { get; }

        [DataDictionary(ValidFrom = "20.2")]
        public string ClientVersion { get; }

        [DataDictionary(ValidFrom = "20.2", Comment = "Fitting software customer name, e.g. Belmerex, Belverio etc.")]
        public string Customer { get; }

        [DataDictionary(ValidFrom = "20.2")]
        public string Language { get; }

        [DataDictionary(ValidFrom = "20.2")]
        public string Market { get; }

        [DataDictionary(ValidFrom = "20.2")]
        public string OemId { get; }

        [DataDictionary(ValidFrom = "20.2")]
        public string UserId { get; }

        [DataDictionary(ValidFrom = "20.2")]
        public string OfficeApplicationName { get; }

        [DataDictionary(ValidFrom = "20.2")]
        public string OfficeLauncher { get; }

        [DataDictionary(ValidFrom = "20.2")]
        public string OfficeProductVersion { get; }

        [DataDictionary(ValidFrom = "20.2")]
        public string OfficeFileVersion { get; }

        /// <summary>
        /// Bump this version whenever the set or meaning of the logged properties changes.
        /// </summary>
        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override Version EventVersion
        {
            get { return new Version(1, 1, 0, 0); }
        }

        /// <summary>
        /// The build value is currently not aligned for all the modules in godzilla to the same format.
        /// To enable esier comparison, we try to normalize these values during calculation of logging.
        /// 
        /// We assume that the normal convention for FS is 2.0.170.13
        /// This then gets normalized to 002000017013 (always 4 fields a 3 chars).
        /// The "big" numbers can be non numeric eg (3.12.2.1(test1)) (1.11.1.3(sp3))
        /// Also possible to have butter fingers using (1.12.3,1 eg. instead of (1.12.3.1)
        ///
        /// Already on the script side we use as longdouble (18-25 digits) for the parsing
        /// to ensure that we do not get any issues on this side.
        /// On conclusion thoug we may expect that we may in some places see the raw string
        /// which can spoil the fun for making compares.
        /// </summary>
        private static string NormalizeBuild(string buildValue)
        {
            // A build that is one plain integer is returned unpadded. For example "170" stays
            // "170" and is not turned into 12 characters.
            int result;
            if (int.TryParse(buildValue, out result))
            {
                return result.ToString(CultureInfo.CurrentCulture);
            }

            var newValue = string.Empty;
            var parts = buildValue.Split('.');
            foreach (var part in parts)
            {
                if (int.TryParse(part, out result))
                {
                    switch (part.Length)
                    {
                        case 1:
                            newValue += ("00" + part);
                            break;
                        case 3:
                            newValue += (part);
                            break;
                        case 2:
                            newValue += ("0" + part);
                            break;
                        // A numeric part longer than 3 characters, such as "1000", is capped to
                        // "999" so the width stays fixed.
                        default:
                            newValue += (999.ToString());
                            break;
                    }
                }
                else
                {
                    newValue += (999.ToString());
                }
            }

            // Lets harmonize the length, in that version 2.0.170.13 (4 parts)
            // and version 2.0.170 (3 parts)
            // get to the same number of parts.
            var lenthOfParts = parts.Length;
            // With fewer than 4 parts, "000" is appended for each missing one, so "2.0.170"
            // becomes "002000170000". With more than 4 parts the count is negative and nothing is
            // added.
            var numberOfFillCharacters = 4 - lenthOfParts;
            for (var i = 0; i < numberOfFillCharacters; i++)
            {
                newValue += "000";
            }

            // Only save 12 chars. This is the case for Version 999.999.999.999
            newValue = newValue.Substring(0, Math.Min(newValue.Length, 12));
            // The result is at most 12 characters. Parts beyond the fourth are cut off by the
            // Substring above.
            return newValue;
        }
    }
}
