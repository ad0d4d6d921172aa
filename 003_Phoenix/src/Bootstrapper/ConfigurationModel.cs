/*
 * Supplies the base configuration for a branded installer. Subclasses provide CompanyName and
 * Application2Name, and from these the base derives the shared data folders. It also reads the
 * customer's language and market lists from XML resources embedded beside FittingBA, and the
 * persisted ManufacturerInfo. The constructor loads the language XML and ManufacturerInfo once, so
 * CustomerName must be set by then for languages. Language choice flows through
 * GetBestPossibleLanguage into LoadResources. IsAnotherApplicationBlocking and
 * ReleaseApplicationBlocking share the mutexes list and the iHaveTheLock flag.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Threading;
using System.Xml.Linq;
using Phoenix.BrandBootstrapper;

namespace Phoenix.Bootstrapper
{
    public abstract class ConfigurationModel
    {
        /// <summary>
        /// Parsed root of the customer's Languages.xml, or null when no such resource exists;
        /// everything derived from LanguagesElement then yields empty or null.
        /// </summary>
        protected XElement LanguageResource;

        /// <summary>
        /// Filled on first read of AvailableMarkets and never reset, so a later change of
        /// CustomerName does not change the list.
        /// </summary>
        private IEnumerable<string> availableMarkets;

        /// <summary>
        /// Set once every blocking mutex was created new; later calls to
        /// IsAnotherApplicationBlocking then return false at once.
        /// </summary>
        private bool iHaveTheLock;

        #region Constructors and Destructors
        public ConfigurationModel(string customer, ILogging logger = null)
        {
            CustomerName = customer;
            Logger = logger;

            // For customer "X" the name is
            // Phoenix.BrandBootstrapper.Resources.Languages.XLanguages.xml.
            LanguageResource = GetXmlResource("Phoenix.BrandBootstrapper.Resources.Languages." + CustomerName + "Languages.xml");

            // CompanyName is read here, via ManufacturerInfoInfoFilePath, while construction is
            // still running, so an override must not depend on fields set in a derived
            // constructor.
            ManufacturerInfo = new ManufacturerInfo(ManufacturerInfoInfoFilePath, logger);
        }
        #endregion

        #region Public Properties
        public abstract string CompanyName { get; }

        public virtual string CustomerName { get; set; }

        public virtual string OldestUpgradebleVersion
        {
            get
            {
                return "20.0";
            }
        }
        #endregion

        #region Properties
        public string AllUsersFolder
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            }
        }

        public string CompanyAllUsersFolder
        {
            get
            {
                return Path.Combine(AllUsersFolder, CompanyName);
            }
        }

        public string CompanyCommonAllUsersFolder
        {
            get
            {
                return Path.Combine(CompanyAllUsersFolder, "Common");
            }
        }

        public string ApplicationAllUsersFolder
        {
            get
            {
                return Path.Combine(CompanyAllUsersFolder, Application2Name);
            }
        }

        public string LogFilesAllUsersFolder
        {
            get
            {
                return Path.Combine(ApplicationAllUsersFolder, "Logfiles");
            }
        }

        public string ManufacturerInfoInfoFilePath
        {
            get
            {
                return Path.Combine(CompanyCommonAllUsersFolder, "ManufacturerInfo.xml");
            }
        }

        public ManufacturerInfo ManufacturerInfo { get; protected set; }

        public ILogging Logger { get; set; }

        public abstract string Application2Name { get; }

        /// <summary>
        /// Names of the mutexes IsAnotherApplicationBlocking tries to create; the base list is
        /// empty, so nothing blocks unless a subclass overrides it.
        /// </summary>
        public virtual List<string> BlockingApps
        {
            get
            {
                return new List<string>();
            }
        }

        public XElement PackagesSettings
        {
            get
            {
                // Parsed anew on every read; null when the resource is missing.
                return GetXmlResource("Phoenix.BrandBootstrapper.Packages.xml");
            }
        }

        private List<Mutex> mutexes = new List<Mutex>();
        #endregion

        #region Methods
        public virtual void ConfigureCustomer(Bundle bundleData, CommandLineHandler commandLineHandler)
        {
        }

        public virtual bool SetCustomerNameFromCustomerCode(string customerCode)
        {
            return false;
        }

        public virtual void SetCustomerNameFromPackageId(string packageId)
        {
        }

        public virtual bool SetCustomerPackage(Bundle bundleData)
        {
            return false;
        }

        public virtual bool RequiresCustomerCode
        {
            get
            {
                return false;
            }
        }

        public static XElement GetXmlResource(string resourceName)
        {
            XElement resourceDocument = null;
            // Looks only in the assembly containing FittingBA. A missing name gives a null stream
            // and so a null result, while malformed XML throws from XElement.Parse.
            var manifestResourceStream = typeof(FittingBA).Assembly.GetManifestResourceStream(resourceName);
            if (manifestResourceStream != null)
            {
                using (var resourceReader = new StreamReader(manifestResourceStream))
                {
                    resourceDocument = XElement.Parse(resourceReader.ReadToEnd());
                }
            }

            return resourceDocument;
        }

        public string DefaulMarketName
        {
            get
            {
                return "Default";
            }
        }

        public XElement MarketsDoc
        {
            get
            {
                if (!string.IsNullOrEmpty(CustomerName))
                {
                    return GetXmlResource("Phoenix.BrandBootstrapper.Resources.Markets." + CustomerName + "Markets.xml");
                }

                return null;
            }
        }

        public virtual IEnumerable<string> AvailableMarkets
        {
            get
            {
                // Each Market element contributes its Id; the query is deferred, so it runs
                // against the kept document on every enumeration. With no CustomerName or no
                // markets resource, the list is just DefaulMarketName.
                return availableMarkets ?? (availableMarkets = MarketsDoc?.Elements("Market").Select(x => x.Attribute("Id").Value) ?? new List<string> { DefaulMarketName });
            }
        }

        public virtual void SaveMarketIfChanged(string market)
        {
            // Ordinal comparison; the configuration is saved only when the value really differs.
            if (ManufacturerInfo.MarketName != market)
            {
                Logger?.LogStandard("Market changed from " + ManufacturerInfo.MarketName + " to " + market);
                ManufacturerInfo.MarketName = market;
                ManufacturerInfo.SaveConfiguration();
            }
        }

        public bool IsArm64()
        {
            try
            {
                string osArch = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE", EnvironmentVariableTarget.Machine);

                // Exact, case-sensitive match on the machine-level value; a missing variable gives
                // false.
                if (osArch != null && osArch.Equals("ARM64"))
                {
                    return true;
                }
            }
            catch (SecurityException se)
            {
                Logger.LogStandard("IsArm(): Security Exception\n\n" + se.Message);
                return false;
            }

            return false;
        }

        public virtual bool IsPrivateLabel(string name)
        {
            return false;
        }

        public virtual bool UninstallableVersion(string version)
        {
            return false;
        }

        public virtual bool IllegalUpgrade()
        {
            // A stored "abc" with CustomerName "ABC" gives false, and an empty stored customer
            // never counts as illegal.
            return !string.IsNullOrEmpty(ManufacturerInfo.Customer)
                          && !string.Equals(ManufacturerInfo.Customer, CustomerName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Return the language string supported by this product. </summary>
        /// <param name="languages">  Languages that are supported by the product  </param>
        ///               <param name="culture">    The current culture.  </param>
        /// <returns>The langauge</returns>
        public static string IsMatch(IEnumerable<string> languages, CultureInfo culture)
        {
            if (languages != null && languages.Any() && culture != null)
            {
                var cultureParent = culture;
                // Walks toward the invariant culture, whose Name is empty. For de-AT it tries
                // "de-AT" then "de" and returns the first one found in languages.
                while (!string.IsNullOrEmpty(cultureParent?.Name))
                {
                    if (languages.Contains(cultureParent.Name))
                    {
                        return cultureParent.Name;
                    }

                    cultureParent = cultureParent.Parent;
                }

                // nn-NO falls back to "nb" only after neither "nn-NO" nor its parent "nn" matched.
                if (culture.Name.Equals("nn-NO") && languages.Contains("nb"))
                {
                    return "nb";
                }
            }

            return null;
        }

        /// <summary>  Return the closest language string supported by this product.  </summary>
        ///               <param name="languages">  Languages that are supported by the product  </param>
        ///               <param name="culture">  Specified culture </param>
        /// <returns>The langauge</returns>
        public static string IsMatch(IEnumerable<string> languages, string culture)
        {
            try
            {
                // A null or unknown name makes CultureInfo throw an ArgumentException subtype,
                // turned into null so the caller falls through to the next candidate.
                return IsMatch(languages, new CultureInfo(culture));
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        public virtual XElement LanguagesElement
        {
            get
            {
                return this.LanguageResource;
            }
        }

        public IEnumerable<string> AllLanguages
        {
            get
            {
                return this.LanguagesElement?.Elements("Language").Select(x => x.Attribute("Id").Value) ?? new List<string>();
            }
        }

        public string DefaultLanguage
        {
            get
            {
                // With no Default="true" element the result is null; with more than one,
                // SingleOrDefault throws InvalidOperationException.
                return this.LanguagesElement?.Elements("Language").SingleOrDefault(x => x.Attribute("Default")?.Value.Equals("true", StringComparison.OrdinalIgnoreCase) ?? false)?.Attribute("Id")?.Value;
            }
        }

        public string GetBestPossibleLanguage(string selectedLanguage)
        {
            return ConfigurationModel.GetBestPossibleLanguage(this.AllLanguages, selectedLanguage, CultureInfo.CurrentCulture, this.DefaultLanguage);
        }

        /// <summary>  Get's the best possible language for display  </summary>
        ///               <param name="allLanguages">      A list of all languages.  </param>
        ///               <param name="selectedLanguage">  selected language (if we have one)  </param>
        ///               <param name="currentCulture">    operating systems current culture  </param>
        ///               <param name="defaultLanguage">   Default language if there is no match  </param>
        /// <returns>The best possible language.</returns>
        public static string GetBestPossibleLanguage(IEnumerable<string> allLanguages, string selectedLanguage, CultureInfo currentCulture, string defaultLanguage)
        {
            // Languages {en, de}, selected null, culture de-CH: the first call gives null, the
            // second walks to "de". With fr-FR both are null and defaultLanguage is returned.
            string bestPossibleLanguage = ConfigurationModel.IsMatch(allLanguages, selectedLanguage)
                                          ?? ConfigurationModel.IsMatch(allLanguages, currentCulture);

            return bestPossibleLanguage ?? defaultLanguage;
        }

        public bool IsAnotherApplicationBlocking()
        {
            if (this.iHaveTheLock)
            {
                return false;
            }

            this.iHaveTheLock = true;
            bool createdNew = true;

            foreach (string mutexName in this.BlockingApps)
            {
                // Each mutex is requested with initial ownership. If one of that name already
                // exists, createdNew is false, meaning another application holds it.
                this.mutexes.Add(new Mutex(true, mutexName, out createdNew));
                if (!createdNew)
                {
                    this.iHaveTheLock = false;
                }
            }

            // On any conflict all gathered mutexes are closed and the flag stays false, so a later
            // call retries the whole list.
            if (!this.iHaveTheLock)
            {
                this.ReleaseApplicationBlocking();
                return true;
            }

            return false;
        }

        public void ReleaseApplicationBlocking()
        {
            foreach (var mutex in this.mutexes)
            {
                if (mutex != null)
                {
                    mutex.Close();
                }
            }
        }

        public virtual void LoadResources(string language)
        {
            // Default-language dictionaries are merged before the chosen language's, so the later
            // ones win for keys both define.
            CustomerResourceManger.LoadResources(language, this.DefaultLanguage, this.CustomerName);
        }
        #endregion

        /// <summary>
        /// Returns the first view to show to the customer.
        /// </summary>
        public virtual ViewStates InitialState
        {
            get
            {
                return ViewStates.LicenseAcceptance;
            }
        }

        /// <summary>
        /// Returns the first view to show when uninstalling.
        /// </summary>
        public virtual ViewStates UninstallState
        {
            get
            {
                return ViewStates.ConfirmUninstall;
            }
        }
    }
}
