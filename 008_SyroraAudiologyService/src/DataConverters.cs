/*
 * Converts between the business-logic session and patient objects and the service's data
 * contracts, in both directions. Outbound methods read a SessionData and build export or import
 * parameters. They go through ToClinicalPatientData for the patient part and, for a single ear,
 * pick one side with Value(side). Inbound, ApplyImportedDeviceData writes an import result back
 * into the existing SessionData. It uses Apply to overwrite the patient field by field and Assign
 * to replace per-side values. Preference data is mapped one way only, from HcpPreferenceData to
 * PreferenceData.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Syrora.AudiologyService.TransformationEngine;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.HalDataTypes;
// using Galmeria.Phoenix.Sessions;


namespace Syrora.AudiologyService
{
    using System.Runtime.CompilerServices;
    using Galmeria.Phoenix;

    public static class DataConverters
    {
        /// <summary>
        /// Returns null for null input. Each pediatric age group goes through Copy and is then
        /// mapped to the service type; a null array stays null and an empty array gives an empty
        /// one.
        /// </summary>
        internal static PreferenceData ToPreferenceData(this HcpPreferenceData hcpPreferenceData)
        {
            if (hcpPreferenceData == null) return null;

            PreferenceData preferenceData = new PreferenceData();
            preferenceData.PediatricAgeGroup = hcpPreferenceData.PediatricAgeGroup?.Select(x => x.Copy().ToServicePediatricAgeGroup()).ToArray();
            preferenceData.DataLoggingEnabled = hcpPreferenceData.DataLoggingEnabled;
            preferenceData.DefaultTinnitusNoiseType = hcpPreferenceData.DefaultTinnitusNoiseType;
            preferenceData.ShowClassicFeedbackLimits = hcpPreferenceData.ShowClassicFeedbackLimits;
            preferenceData.AdultDefaultRationale = hcpPreferenceData.AdultDefaultRationale;
            preferenceData.AdultDefaultSPUPRationale = hcpPreferenceData.AdultDefaultSPUPRationale;
            preferenceData.ChildDefaultRationale = hcpPreferenceData.ChildDefaultRationale;
            preferenceData.AssignTelecoilProgramAsP2 = hcpPreferenceData.AssignTelecoilProgramAsP2;
            preferenceData.DefaultTubing = hcpPreferenceData.DefaultTubing;

            return preferenceData;
        }

            /// <summary>
            /// Maps one business-logic age group to the service's PediatricAgeGroup: boundaries and
            /// flags are taken as they are, and the OSN and DNN preference objects go through Copy
            /// when present.
            /// </summary>
            private static PediatricAgeGroup ToServicePediatricAgeGroup(this Galmeria.Phoenix.BusinessLogic.PediatricAgeGroup pediatricAgeGroup)
            {
                return new PediatricAgeGroup
                {
                    LowerAgeBoundaryInMonths = pediatricAgeGroup.LowerAgeBoundaryInMonths,
                    UpperAgeBoundaryInMonths = pediatricAgeGroup.UpperAgeBoundaryInMonths,
                    DnnPreferences = pediatricAgeGroup.DnnPreferences?.Copy(),
                    OsnPreferences = pediatricAgeGroup.OsnPreferences?.Copy(),
                    VolumeControl = pediatricAgeGroup.VolumeControl,
                    SpatialNoiseReduction = pediatricAgeGroup.SpatialNoiseReduction,
                };
            }
        /// <summary>
        /// Returns null for a null patient. Members with Copy or CopySideable go through those
        /// methods. Experience, IsBCAudiogramExcluded and HasSSD are wrapped in a deferred Select,
        /// so they still read the source sequence when enumerated. PersonalizationRules is taken as
        /// a snapshot by ToArray.
        /// </summary>
        public static ClinicalPatientData ToClinicalPatientData(this ClinicalPatient clinicalPatient)
        {
            if (clinicalPatient == null)
            {
                return null;
            }
            return new ClinicalPatientData
            {
                AgeInMonths = clinicalPatient.AgeInMonths,
                Audiometry = clinicalPatient.Audiometry?.Copy(),
                Experience = clinicalPatient.Experience?.Select(x => x),
                FittingRationaleId = clinicalPatient.FittingRationaleId,
                Gender = clinicalPatient.Gender,
                MeasuredAudiograms = clinicalPatient.MeasuredAudiograms?.CopySideable<AudiogramSet>(),
                PersonalizationRules = clinicalPatient.PersonalizationRules?.Select(x => x).ToArray(),
                RealEarData = clinicalPatient.RealEarData?.CopySideable<RealEarData>(),
                LanguageCode = clinicalPatient.LanguageCode,
                ABRCorrections = clinicalPatient.ABRCorrections?.Copy(),
                InSituAudiometry = clinicalPatient.InSituAudiometry?.Copy(),
                IsBCAudiogramExcluded = clinicalPatient.IsBCAudiogramExcluded?.Select(x => x),
                HasSSD =  clinicalPatient.HasSSD?.Select(x => x),
                AudibleContrastThreshold = clinicalPatient.AudibleContrastThreshold?.Copy(),
                SelectedPersonalizationMethod = clinicalPatient.SelectedPersonalizationMethod,
            };
        }

        /// <summary>
        /// Keeps every sideable value whole, for both ears at once. sessionData itself must not be
        /// null; missing optional parts such as system configuration or office session give null
        /// members.
        /// </summary>
        public static ExportSideableDeviceDataParameters ToExportSideableDeviceDataParameters(this SessionData sessionData)
        {
            // If ClientData is null, ?. skips the rest and the patient is null; if only
            // ClinicalPatient is null, the extension is still called and returns null.
            return new ExportSideableDeviceDataParameters
            {
                Id = sessionData.SessionId,
                ClinicalPatient = sessionData.ClientData?.ClinicalPatient.ToClinicalPatientData(),
                InstrumentSelection = sessionData.InstrumentSelection,
                HIProdRegs = sessionData.HISystemConfiguration?.HIProdRegs,
                EndUserSettings = sessionData.EndUserSettings,
                FittingId = sessionData.FittingControlState?.FittingId,
                PersistedFittingSoftwareVersion = sessionData.PersistedFittingSoftwareVersion,
                FittingSoftwareVersion = sessionData.FittingSoftwareVersion,
                OfficeClientId = ExtractOfficeClientID(sessionData.OfficeSession)
            };
        }

        /// <summary>
        /// Returns null when there is no session or id, or when any element on the path root &gt;
        /// Id &gt; ClientId &gt; Id is missing; XElement.Parse throws on text that is not
        /// well-formed XML.
        /// </summary>
        private static String ExtractOfficeClientID(OfficeSession officesession)
        {
            if (officesession?.OfficeClientId == null)
                return null;

            // HTML-decoding turns encoded markup such as &lt;Id&gt; into real tags, then the regex
            // removes xmlns declarations such as xmlns="..." and xmlns:xsi="...". Without that, a
            // default namespace would put every element in it and the plain-name Element lookups
            // below would find nothing.
            string officeClientId = Regex.Replace(WebUtility.HtmlDecode(officesession.OfficeClientId), "xmlns[:xsi|:xsd]*=\".*?\"", "");

            XElement xmlId = XElement.Parse(officeClientId);

            // Example: <Root><Id><ClientId><Id>42</Id></ClientId></Id></Root> returns "42"; the
            // root's own name is not checked.
            return xmlId.Element("Id")?.Element("ClientId")?.Element("Id")?.Value;
        }

        /// <summary>
        /// Narrows every sideable value to the given side. A missing fitting id becomes Guid.Empty
        /// rather than null, and the patient data is passed whole.
        /// </summary>
        public static ExportDeviceDataParameters ToExportDeviceDataParameters(this SessionData sessionData, StrictSide side)
        {
            return new ExportDeviceDataParameters
            {
                Id = sessionData.SessionId,
                ClinicalPatient = sessionData.ClientData?.ClinicalPatient.ToClinicalPatientData(),
                InstrumentSelection = sessionData.InstrumentSelection?.Value(side),
                HIProdRegs = sessionData.HISystemConfiguration?.HIProdRegs?.Value(side),
                EndUserSettings = sessionData.EndUserSettings?.Value(side),
                FittingId = sessionData.FittingControlState?.FittingId?.Value(side) ?? Guid.Empty,
                PersistedFittingSoftwareVersion = sessionData.PersistedFittingSoftwareVersion?.Value(side),
                Side = side
            };
        }

        public static ImportDeviceDataParameters ToImportDeviceDataParameters(this SessionData sessionData, Sideable<DeviceData> deviceData)
        {
            return new ImportDeviceDataParameters
            {
                ClinicalPatient = sessionData.ClientData?.ClinicalPatient.ToClinicalPatientData(),
                InstrumentSelection = sessionData.InstrumentSelection,
                DeviceData = deviceData
            };
        }

        /// <summary>
        /// Changes the session objects in place; none of the paths used is null-checked, so all
        /// must be present. The patient is replaced for both ears. Instrument selection, product
        /// registrations and fitting id change only for the listed sides, and the other sides keep
        /// their values; an empty list changes no per-side data.
        /// </summary>
        public static void ApplyImportedDeviceData(this SessionData sessionData, ImportDeviceDataResult importResult, IEnumerable<StrictSide> sides)
        {
            sessionData.ClientData.ClinicalPatient.Apply(importResult.ClinicalPatient);

            foreach (var side in sides)
            {
                sessionData.InstrumentSelection.Assign(side, importResult.InstrumentSelection.Value(side));
                sessionData.HISystemConfiguration.HIProdRegs.Assign(side, importResult.HISystemConfiguration.HIProdRegs.Value(side));
                sessionData.FittingControlState.FittingId.Assign(side, importResult.FittingId.Value(side));
            }
        }

        /// <summary>
        /// The reverse of ToClinicalPatientData, with the same handling per member, but it mutates
        /// the existing object so every holder of this reference sees the change. newData must not
        /// be null.
        /// </summary>
        public static void Apply(this ClinicalPatient clinicalPatient, ClinicalPatientData newData)
        {
            clinicalPatient.AgeInMonths = newData.AgeInMonths;
            clinicalPatient.Audiometry = newData.Audiometry?.Copy();
            clinicalPatient.Experience = newData.Experience?.Select(x => x);
            clinicalPatient.FittingRationaleId = newData.FittingRationaleId;
            clinicalPatient.Gender = newData.Gender;
            clinicalPatient.MeasuredAudiograms = newData.MeasuredAudiograms?.CopySideable<AudiogramSet>();
            clinicalPatient.PersonalizationRules = newData.PersonalizationRules?.Select(x => x).ToArray();
            clinicalPatient.RealEarData = newData.RealEarData?.CopySideable<RealEarData>();
            clinicalPatient.LanguageCode = newData.LanguageCode;
            clinicalPatient.ABRCorrections = newData.ABRCorrections?.Copy();
            clinicalPatient.InSituAudiometry = newData.InSituAudiometry?.Copy();
            clinicalPatient.IsBCAudiogramExcluded = newData.IsBCAudiogramExcluded?.Select(x => x);
            clinicalPatient.HasSSD = newData.HasSSD?.Select(x => x);
            clinicalPatient.AudibleContrastThreshold = newData.AudibleContrastThreshold?.Copy();
            clinicalPatient.SelectedPersonalizationMethod = newData.SelectedPersonalizationMethod;
        }            
    }
}
