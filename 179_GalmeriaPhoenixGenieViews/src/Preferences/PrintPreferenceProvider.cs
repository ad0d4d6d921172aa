using System;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    /// <summary>
    /// Provider for the GraphDisplay Print settings
    /// </summary>
    [Export(typeof(IPreferenceProvider), IsSingleton = true)]
    public class PrintPreferenceProvider : PreferenceProviderBase
    {
        /// <summary>
        /// Print template element names
        /// </summary>
        public const string TemplateList = "TemplateList";
        
        /// <summary>
        /// Initializes a new instance of the <see cref="PrintPreferenceProvider"/> class.
        /// </summary>
        /// <param name="preferencePersister">The preference persister.</param>
        [ImportingConstructor]
        public PrintPreferenceProvider(Lazy<IPreferencePersister> preferencePersister)
            : base(preferencePersister)
        {
            // All print elements except the template list are transient. The template list is kept
            // in the system scope.
            Category = "Print";

            // Each of these types is registered because a print element stores it: the technical
            // view input levels, the graph category, the template list and the report defaults.
            PreferencePersister.RegisterType(typeof(int[]));
            PreferencePersister.RegisterType(typeof(PrintGraphCategory));
            PreferencePersister.RegisterType(typeof(PrintTemplateDto[]));
            PreferencePersister.RegisterType(typeof(ReportConfigurationDefaults));
        }

        /// <summary>
        /// Used to retrieve a preference value from the storage
        /// </summary>
        /// <param name="path">The preference path to retrieve.</param>
        /// <param name="type">The type of the preference that is being requested.</param>
        /// <returns>The preference retrieved from the persisted storage.</returns>
        public override object GetPreference(PreferencePath path, Type type)
        {
            switch (path.Element)
            {
                case "GraphCategory":
                    {
                        return PreferencePersister.LoadValue<PrintGraphCategory>(path, StorageScope.Transient);
                    }

                // There is one input spectrum element for the general view and one each for the
                // SPLogram and FLogram views. The view name is used as a dotted prefix.
                case "InputSpectrum":
                case "SPLogram.InputSpectrum":
                case "FLogram.InputSpectrum":
                    {
                        return PreferencePersister.LoadValue<SignalType>(path, StorageScope.Transient);
                    }

                case "SPLogram.InputLevel":
                case "FLogram.InputLevel":
                    {
                        return PreferencePersister.LoadValue<int>(path, StorageScope.Transient);
                    }

                case "TechnicalView.InputLevel":
                    {
                        // The technical view stores several input levels as one int array, while
                        // the other views store a single int.
                        return PreferencePersister.LoadValue<int[]>(path, StorageScope.Transient);
                    }

                case "CurveType":
                    {
                        return PreferencePersister.LoadValue<PrintTechnicalCurveType>(path, StorageScope.Transient);
                    }

                case TemplateList:
                    {
                        // TemplateList is public so callers can build the path to the shared
                        // template list from the same constant.
                        return PreferencePersister.LoadValue<PrintTemplateDto[]>(path, StorageScope.System);
                    }

                case "SaveReportSelection":
                    {
                        return PreferencePersister.LoadValue<bool>(path, StorageScope.Transient);
                    }
                case "ReportConfigurationDefaults":
                    {
                        return PreferencePersister.LoadValue<ReportConfigurationDefaults>(path, StorageScope.Transient);
                    }
                default:
                    return base.GetPreference(path, type);
            }
        }


        /// <summary>
        /// Used to set a preference value in the local storage
        /// </summary>
        /// <typeparam name="T">The type of the preference value being set.</typeparam>
        /// <param name="path">The path of the preference being set.</param>
        /// <param name="value">The preference value being set.</param>
        public override void SetPreference<T>(PreferencePath path, T value)
        {
            // Every element in this list must also appear in GetPreference with the same scope.
            // Otherwise a saved value would be read through the base provider.
            switch (path.Element)
            {
                case "GraphCategory":
                case "InputSpectrum":
                case "SPLogram.InputSpectrum":
                case "FLogram.InputSpectrum":
                case "SPLogram.InputLevel":
                case "SaveReportSelection":
                case "FLogram.InputLevel":
                case "TechnicalView.InputLevel":
                case "CurveType":
                case "ReportConfigurationDefaults":
                    {
                        PreferencePersister.SaveValue(path, value, StorageScope.Transient);
                        break;
                    }

                case TemplateList:
                    {
                        PreferencePersister.SaveValue(path, value, StorageScope.System);
                        break;
                    }

                default:
                    base.SetPreference(path, value);
                    break;
            }
        }
    }
}
