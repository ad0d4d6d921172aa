/*
 * Maps each graph preference element to a fixed stored type and a storage scope, then loads or
 * saves it through the shared persister. Unknown elements go to the base provider. Most elements
 * are kept per user, ShowTarget and ShowPreviousFeedback are system-wide, and ShowFeedback and the
 * speechmapping curve list live only for the user session. Two elements take their scope from the
 * path context: InputLevels is session-only under Clfs, and GraphType is per user only under
 * AutoFit. Factory defaults for GraphType are copied from the stored InitialGraphType.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.CommonUI.Graphs;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support.Preferences;
using Galmeria.Phoenix.CommonUI.Support.Preferences.Enums;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    [Export(typeof(IPreferenceProvider), typeof(IPreferenceFactoryDefaultsProvider), IsSingleton = true)]
    public class GraphPreferenceProvider : PreferenceProviderBase, IPreferenceFactoryDefaultsProvider
    {
        internal const string SpeechmappingAvailableCurvesElement = "SpeechmappingAvailableCurveTypes";

        [ImportingConstructor]
        public GraphPreferenceProvider(Lazy<IPreferencePersister> preferencePersister) : base(preferencePersister)
        {
            Category = "Graph";

            // These array types are registered once at construction, before any Get or Set runs.
            // They cover the InputLevels, AudiologicalCurves, NotSelectableFrequencyRangeGraphs
            // and speechmapping curve elements.
            PreferencePersister.RegisterType(typeof(double[]));
            PreferencePersister.RegisterType(typeof(AudiologicalCurve[]));
            PreferencePersister.RegisterType(typeof(GraphType[]));
            PreferencePersister.RegisterType(typeof(SpeechmappingCurveTypeId[]));
        }

        /// <summary>
        /// For listed elements the type argument is ignored. Each case fixes the type it loads, and
        /// that type must match what SetPreference stored for the element under the same scope.
        /// </summary>
        public override object GetPreference(PreferencePath path, Type type)
        {
            switch (path.Element)
            {
                // User-level preferences
                case "AudiogramFormat":
                    return PreferencePersister.LoadValue<GraphAspectRatio>(path, StorageScope.User);
                case nameof(BroadbandResolution):
                    return PreferencePersister.LoadValue<BroadbandResolution>(path, StorageScope.User);
                case nameof(CouplerType):
                    return PreferencePersister.LoadValue<CouplerType>(path, StorageScope.User);
                case "DisplayCurvePoints":
                    return PreferencePersister.LoadValue<bool>(path, StorageScope.User);
                case "InitialGraphType":
                    return PreferencePersister.LoadValue<GraphType>(path, StorageScope.User);
                case nameof(IncidenceAngle):
                    return PreferencePersister.LoadValue<IncidenceAngle>(path, StorageScope.User);
                case "ScaleLines":
                    return PreferencePersister.LoadValue<int>(path, StorageScope.User);
                case nameof(SignalType):
                    return PreferencePersister.LoadValue<SignalType>(path, StorageScope.User);
                case "AudiologicalCurves":
                    return PreferencePersister.LoadValue<AudiologicalCurve[]>(path, StorageScope.User);

                case "InputLevels":
                    // For example, context Clfs gives UserSession, while any other context, null
                    // included, gives User. The match is ordinal and case-sensitive, so "clfs"
                    // falls to User.
                    StorageScope scopeInputLevels = string.Equals(path.Context, "Clfs", StringComparison.Ordinal) ? StorageScope.UserSession : StorageScope.User;
                    return PreferencePersister.LoadValue<double[]>(path, scopeInputLevels);
                case "IsoGraphView":
                    return PreferencePersister.LoadValue<bool>(path, StorageScope.User);
                case nameof(GraphType):
                    // This is the reverse of the InputLevels rule: only the AutoFit context is
                    // kept per user, and every other GraphType path is session-only. SetGraphType
                    // applies the same test, so reads and writes agree.
                    StorageScope scopeGraphType = string.Equals(path.Context, "AutoFit", StringComparison.Ordinal) ? StorageScope.User : StorageScope.UserSession;
                    return PreferencePersister.LoadValue<GraphType>(path, scopeGraphType);

                case "Frequency":
                    return PreferencePersister.LoadValue<double>(path, StorageScope.User);
                case "NotSelectableFrequencyRangeGraphs":
                    return PreferencePersister.LoadValue<GraphType[]>(path, StorageScope.User);
                case "ShowClassicFeedbackLimits":
                    return PreferencePersister.LoadValue<bool>(path, StorageScope.User);

                case "ShowTarget":
                case "ShowPreviousFeedback":
                    // These two use System scope, unlike the user-level entries above, and
                    // SetPreference writes them to System as well.
                    return PreferencePersister.LoadValue<bool>(path, StorageScope.System);

                // Session-only preferences
                case "ShowFeedback":
                    // Unlike the other flags, this one loads as a nullable bool.
                    return PreferencePersister.LoadValue<bool?>(path, StorageScope.UserSession);
                case SpeechmappingAvailableCurvesElement:
                    return PreferencePersister.LoadValue<SpeechmappingCurveTypeId[]>(path, StorageScope.UserSession);

                default:
                    return base.GetPreference(path, type);
            }
        }

        /// <summary>
        /// The cases are grouped differently from GetPreference, but each element must land in the
        /// scope GetPreference reads. An element added to one switch needs the same scope in the
        /// other.
        /// </summary>
        public override void SetPreference<T>(PreferencePath path, T value)
        {
            switch (path.Element)
            {
                // User-level preferences
                case "AudiogramFormat":
                case nameof(BroadbandResolution):
                case nameof(CouplerType):
                case "InputLevels":
                case "DisplayCurvePoints":
                case "AudiologicalCurves":
                case "InitialGraphType":
                case "IsoGraphView":
                case nameof(IncidenceAngle):
                case "ScaleLines":
                case nameof(SignalType):
                case "Frequency":
                case "ShowClassicFeedbackLimits":
                    // The Clfs rule applies only to InputLevels, matching GetPreference; every
                    // other element in this group is kept per user.
                    StorageScope scope = string.Equals(path.Element, "InputLevels", StringComparison.Ordinal) && string.Equals(path.Context, "Clfs", StringComparison.Ordinal) ? StorageScope.UserSession : StorageScope.User;
                    PreferencePersister.SaveValue(path, value, scope);
                    break;
                case nameof(GraphType):
                    // GraphType delegates to SetGraphType, which picks its scope from the path
                    // context.
                    SetGraphType(path, value);
                    break;
                case "ShowTarget":
                case "ShowPreviousFeedback":
                    // These go to System scope, matching GetPreference.
                    PreferencePersister.SaveValue(path, value, StorageScope.System);
                    break;
                case "ShowFeedback":
                case SpeechmappingAvailableCurvesElement:
                    // These are session-only, matching GetPreference.
                    PreferencePersister.SaveValue(path, value, StorageScope.UserSession);
                    break;
                default:
                    base.SetPreference(path, value);
                    break;
            }
        }

        /// <summary>
        /// Copies the stored InitialGraphType value into the factory defaults for two GraphType
        /// paths: the plain Graph path and the Tinnitus context path. extraTypes is not used.
        /// </summary>
        public void LoadDefaultPreferences(IDictionary<String, Object> factoryDefaults, IList<Type> extraTypes)
        {
            var graphPreferencePath = new PreferencePath
            {
                Category = Category,
                Element = nameof(GraphType)
            };
            var initialGraphPreferencePath = new PreferencePath
            {
                Category = Category,
                Element = "InitialGraphType"
            };
            // The literal "Graph" equals the Category set in the constructor, so this path differs
            // from graphPreferencePath only in its Tinnitus context.
            var tinnitusGraphPreferencePath = new PreferencePath
            {
                Category = "Graph",
                Context = "Tinnitus",
                Element = nameof(GraphType)
            };
            // This reads through this provider's own GetPreference, so it comes from User scope.
            // Whatever the persister returns for an unset value becomes both defaults.
            Object initialGraphDefault = GetPreference(initialGraphPreferencePath, typeof(GraphType));

            // The same value is stored under both full-path keys.
            factoryDefaults[graphPreferencePath.FullPath] = initialGraphDefault;
            factoryDefaults[tinnitusGraphPreferencePath.FullPath] = initialGraphDefault;
        }

        private void SetGraphType(PreferencePath path, object value)
        {
            // The match is ordinal and case-sensitive. For example, context AutoFit saves to User,
            // while null or Tinnitus saves to UserSession.
            StorageScope scope = string.Equals(path.Context, "AutoFit", StringComparison.Ordinal) ? StorageScope.User : StorageScope.UserSession;
            PreferencePersister.SaveValue(path, value, scope);
        }
    }
}
