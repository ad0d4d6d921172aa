/*
 * Maps session state to and from the restore-settings service objects: the "To" methods create a
 * new service object and fill it from the session, and the "MergeTo" methods write a service
 * result back into an existing session. Incompatible-programs data is a special case. The session
 * keeps it in its temporary data through the Extensions helpers, and it is converted to or from
 * the service type on the way through. The private merge methods carry the actual field mapping,
 * so the public converters only add object creation.
 */
using Syrora.AudiologyService;
// using Syrora.AudiologyService.AudioCalcContracts;
using Syrora.AudiologyService.RestoreSettingsService;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;
using AudiologyRestoreSettingService = Syrora.AudiologyService.RestoreSettingsService;

namespace Galmeria.Phoenix.BusinessLogic.SelectionEngine
{
    internal static class DataConverters
    {
        /// <summary>
        /// Builds a new object and fills it through the private merge below, so the field list
        /// lives in one place.
        /// </summary>
        public static CopyInstrumentConfigurationData ToCopyInstrumentConfigurationData(this SessionData sessionData)
        {
            var data = new CopyInstrumentConfigurationData();
            sessionData.MergeToCopyInstrumentConfigurationData(data);
            return data;
        }

        public static ConvertProdRegsData ToConvertProdRegsData(this SessionData sessionData)
        {
            var data = new ConvertProdRegsData();
            sessionData.MergeToConvertProdRegsData(data);
            return data;
        }

        /// <summary>
        /// Overwrites each listed session field with the value from the service result. The
        /// null-conditional calls mean a null source member sets the session member to null instead
        /// of keeping the old value.
        /// </summary>
        public static void MergeToSessionData(this CopyInstrumentConfigurationData data, SessionData sessionData)
        {
            sessionData.SessionId = data.Id;
            sessionData.InstrumentSelection = data.InstrumentSelection?.CopySideable();
            sessionData.HISystemConfiguration = data.HISystemConfiguration?.Copy();
            sessionData.FittingControlState = data.FittingControlState?.Copy();

            var clientData = data.ClinicalPatient;
            // Patient fields are merged only when the result carries patient data. The inner merge
            // also stops when the session has no ClinicalPatient, so no patient object is created
            // here.
            if (clientData is not null)
                clientData.MergeToSessionData(sessionData);

            sessionData.EndUserSettings = data.EndUserSettings?.CopySideable();
            sessionData.NonSharedEndUserSettings = data.NonSharedEndUserSettings?.CopySideable();
            // This step gets or creates the session's stored entry first, so the merge always has
            // a target, and then stores that entry again under the temporary-data key.
            IncompatibleProgramsData targetIncompatibleProgramsData = sessionData.GetOrCreateIncompatibleProgramsData();
            data.IncompatibleProgramsData.MergeToIncompatibleProgramsData(targetIncompatibleProgramsData);
            sessionData.SetIncompatibleProgramsData(targetIncompatibleProgramsData);
        }

        /// <summary>
        /// Only the session id, instrument selection and system configuration are written back for
        /// this operation. Other session fields keep their values.
        /// </summary>
        public static void MergeToSessionData(this ConvertProdRegsData data, SessionData sessionData)
        {
            sessionData.SessionId = data.Id;
            sessionData.InstrumentSelection = data.InstrumentSelection?.CopySideable();
            sessionData.HISystemConfiguration = data.HISystemConfiguration?.Copy();
        }

        /// <summary>
        /// Updates the existing ClinicalPatient in place field by field. It returns early when the
        /// session or its client data has no patient.
        /// </summary>
        static void MergeToSessionData(this ClinicalPatientData clientData, SessionData sessionData)
        {
            ClinicalPatient clinicalPatient = sessionData?.ClientData?.ClinicalPatient;
            if (clinicalPatient is null)
                return;
            clinicalPatient.AgeInMonths = clientData.AgeInMonths;
            clinicalPatient.Audiometry = clientData.Audiometry?.Copy();
            clinicalPatient.Experience = clientData.Experience?.Select(x => x);
            clinicalPatient.FittingRationaleId = clientData.FittingRationaleId;
            clinicalPatient.Gender = clientData.Gender;
            clinicalPatient.MeasuredAudiograms = clientData.MeasuredAudiograms?.CopySideable();
            clinicalPatient.PersonalizationRules = clientData.PersonalizationRules?.Select(x => x).ToArray();
            clinicalPatient.RealEarData = clientData.RealEarData?.CopySideable();
            clinicalPatient.LanguageCode = clientData.LanguageCode;
            clinicalPatient.ABRCorrections = clientData.ABRCorrections?.Copy();
            clinicalPatient.InSituAudiometry = clientData.InSituAudiometry?.Copy();
            clinicalPatient.IsBCAudiogramExcluded = clientData.IsBCAudiogramExcluded?.Select(x => x);
            clinicalPatient.HasSSD = clientData.HasSSD?.Select(x => x);
        }

        static void MergeToCopyInstrumentConfigurationData(this SessionData sessionData, CopyInstrumentConfigurationData data)
        {
            data.Id = sessionData.SessionId;
            data.InstrumentSelection = sessionData.InstrumentSelection?.CopySideable();
            data.HISystemConfiguration = sessionData.HISystemConfiguration?.Copy();
            data.FittingControlState = sessionData.FittingControlState?.Copy();

            // Patient data stays null when the session has no client data or patient. The
            // preference cast is a direct cast, so any other runtime type of HcpPreferences throws
            // InvalidCastException.
            data.ClinicalPatient = sessionData.ClientData?.ClinicalPatient?.ToClinicalPatientData();
            data.PreferenceData = (PreferenceData)sessionData.HcpPreferences;
            data.EndUserSettings = sessionData.EndUserSettings?.CopySideable();
            data.NonSharedEndUserSettings = sessionData.NonSharedEndUserSettings?.CopySideable();
            // Building the request has a side effect on the session: if the session had no
            // incompatible-programs entry yet, an empty one is created and stored.
            IncompatibleProgramsData incompatibleProgramsData = sessionData.GetOrCreateIncompatibleProgramsData();
            data.IncompatibleProgramsData = incompatibleProgramsData.ToServiceIncompatibleProgramsData(sessionData.SessionId);
        }

        static void MergeToConvertProdRegsData(this SessionData sessionData, ConvertProdRegsData data)
        {
            data.Id = sessionData.SessionId;
            data.InstrumentSelection = sessionData.InstrumentSelection?.CopySideable();
            data.HISystemConfiguration = sessionData.HISystemConfiguration?.Copy();
        }

        /// <summary>
        /// A null source still yields a service object, but it is empty and its Id is not set,
        /// because the merge that assigns the id is skipped.
        /// </summary>
        public static Syrora.AudiologyService.RestoreSettingsService.IncompatibleProgramsData ToServiceIncompatibleProgramsData(this IncompatibleProgramsData data, string id)
        {
            var serviceData = new Syrora.AudiologyService.RestoreSettingsService.IncompatibleProgramsData();
            if (data is not null)
                data.MergeToServiceIncompatibleProgramsData(serviceData, id);
            return serviceData;
        }

        /// <summary>
        /// Each side's program array is rebuilt element by element with Copy, and UsesSessionData
        /// stays null when the service sends none.
        /// </summary>
        public static void MergeToIncompatibleProgramsData(this Syrora.AudiologyService.RestoreSettingsService.IncompatibleProgramsData serviceData, IncompatibleProgramsData data)
        {
            data.RemovedPrograms = serviceData.RemovedPrograms.Select(x => x.Select(y => y.Copy()).ToArray());
            data.UsesSessionData = serviceData.UsesSessionData?.Select(x => x);
        }

        /// <summary>
        /// The session id is stamped onto the service object here, which keeps it tied to the
        /// session it came from.
        /// </summary>
        private static void MergeToServiceIncompatibleProgramsData(this IncompatibleProgramsData data, Syrora.AudiologyService.RestoreSettingsService.IncompatibleProgramsData serviceData, string id)
        {
            serviceData.Id = id;
            serviceData.RemovedPrograms = data.RemovedPrograms.Select(x => x.Select(y => y.Copy()).ToArray());
            serviceData.UsesSessionData = data.UsesSessionData?.Select(x => x);
        }
    }
}
