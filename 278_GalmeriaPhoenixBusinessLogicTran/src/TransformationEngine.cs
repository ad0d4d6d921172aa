/*
 * Converts fitting data between the business-logic model and the per-side DeviceData sent to
 * hearing instruments, and it is exported as a singleton. Forward export copies the instrument
 * key, asks the hardware abstraction model for the HIID interface version, and has
 * ForwardTransformer build the selection, product registers and end-user settings. It also
 * serializes business data into bytes. Backward import loops over the sides, rebuilds selection
 * and product registers through BackwardTransformer and restores business data onto the shared
 * patient. It then merges in-situ settings across both sides, records binaural conflicts and keeps
 * the newest audible contrast threshold. Normalization and validation are handed to the injected
 * services, and validation exceptions are caught and treated as invalid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.AudiologyService;
using Syrora.AudiologyService.TransformationEngine;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HalDataTypes;
using Phoenix.Serialize;

namespace Galmeria.Phoenix.BusinessLogic.TransformationEngine
{
    [Export(typeof(ITransformationEngine), IsSingleton = true)]
    internal class TransformationEngine : ITransformationEngine, ILoggable
    {
        /// <summary>
        /// These sensor names turn on the full pretty-printed XML dumps of the HAL data on the
        /// forward and backward paths.
        /// </summary>
        private const string ForwardSensor = "ForwardTransformer";
        private const string BackwardSensor = "BackwardTransformer";
        private readonly IDeviceDataNormalization deviceDataNormalization;
        private readonly IDeviceDataValidator dataValidator;
        private readonly ForwardTransformer forwardTransformer;
        private readonly BackwardTransformer backwardTransformer;
        private readonly Syrora.MpConfig.IQueryHardwareAbstractionModel hardwareAbstractionModel;

        public ILogging Logging { get; }

        [ImportingConstructor]
        public TransformationEngine(
            ForwardTransformer forwardTransformer,
            BackwardTransformer backwardTransformer,
            Syrora.MpConfig.IQueryHardwareAbstractionModel hardwareAbstractionModel,
            IDeviceDataNormalization deviceDataNormalization,
            IDeviceDataValidator dataValidator,
            [Instance(IsOptional = true)] ILogging<TransformationEngine> logging = null)
        {
            Logging = logging;
            this.forwardTransformer = forwardTransformer;
            this.backwardTransformer = backwardTransformer;
            this.hardwareAbstractionModel = hardwareAbstractionModel;
            this.deviceDataNormalization = deviceDataNormalization;
            this.dataValidator = dataValidator;
        }
        /// <summary>
        /// Each side of the selection is handled on its own. A null selection yields null for that
        /// side without building anything, absent optional sideables pass null, and a missing
        /// fitting id becomes Guid.Empty.
        /// </summary>
        public Sideable<DeviceData> ExportSideableDeviceData(ExportSideableDeviceDataParameters parameters)
        {
            return parameters.InstrumentSelection.Select((side, selection) =>
            {
                return selection == null ? null : this.CreateDeviceData(
                        parameters.ClinicalPatient,
                        parameters.HIProdRegs?.Value(side),
                        selection,
                        parameters.EndUserSettings?.Value(side),
                        parameters.FittingId?.Value(side) ?? Guid.Empty,
                        parameters.PersistedFittingSoftwareVersion?.Value(side),
                        side);
            });
        }
        /// <summary>
        /// The single-side variant logs a warning and returns null for a null selection; all other
        /// parameters are forwarded unchanged.
        /// </summary>
        public DeviceData ExportDeviceData(ExportDeviceDataParameters parameters)
        {
            if(parameters.InstrumentSelection == null)
            {
                this.Log().Warn("InstrumentSelection is null for side: " + parameters.Side);
                return null;
            }

            return CreateDeviceData(
                parameters.ClinicalPatient,
                parameters.HIProdRegs,
                parameters.InstrumentSelection,
                parameters.EndUserSettings,
                parameters.FittingId,
                parameters.PersistedFittingSoftwareVersion,
                parameters.Side);
        }
        /// <summary>
        /// The result starts from the caller's patient and selection with empty product registers,
        /// binaural units, fitting ids and conflicts, so a valid result comes back even when there
        /// is nothing to import.
        /// </summary>
        public ImportDeviceDataResult ImportDeviceData(ImportDeviceDataParameters parameters)
        {
            var result = new ImportDeviceDataResult
            {
                ClinicalPatient = parameters.ClinicalPatient,
                InstrumentSelection = parameters.InstrumentSelection,
                HISystemConfiguration = new ()
                {
                    HIProdRegs = new (),
                    BinauralUnits = Array.Empty<ProdRegsUnit>()
                },
                FittingId = new (),
                Conflicts = new List<BinauralSettingsType>(),
            };

            // The early return happens when the sideable itself is null or when every side in it
            // is null.
            if (parameters.DeviceData == null || parameters.DeviceData.AsEnumerable().All(e => e == null))
            {
                this.Log().Warn("TransformBackward: no device data available to convert");
                return result;
            }

            var inSitAudiogram = new Sideable<Audiogram>();
            var useInSitu = new Sideable<bool?>();
            var bldata = new Sideable<BusinessLogicData>();
            var instrumentSelection = result.InstrumentSelection;

            foreach (var side in parameters.DeviceData.StrictSides())
            {
                var data = parameters.DeviceData.Value(side);

                // The new selection must be assigned before SetBusinessLogicData, because that
                // call reads it back from result.InstrumentSelection for the same side.
                var selection = this.backwardTransformer.CreateSelection(instrumentSelection.Value(side), data);
                result.InstrumentSelection.Assign(side, selection);

                var prodRegs = this.backwardTransformer.CreateInstrumentSpecificProdregs(data);
                result.HISystemConfiguration.HIProdRegs.Assign(side, prodRegs);
                // Locators are regenerated after every side's product registers are assigned, so
                // they match the configuration built so far.
                result.HISystemConfiguration.GenerateLocators();
                // The deserialized business data is kept per side because the audible contrast
                // threshold is evaluated only after the loop.
                bldata.Assign(side, BusinessLogicDataConverter.Deserialize(data.BusinessData.ToArray()));
                BusinessLogicDataConverter.SetBusinessLogicData(result.ClinicalPatient, result.InstrumentSelection.Value(side), side, bldata.Value(side));

                result.FittingId.Assign(side, parameters.DeviceData.Value(side).FittingId);

                if (this.Log().IsSensorEnabled(BackwardSensor))
                {
                    this.Log().Info("BackwardTransformerBEGIN HAL:" + side);
                    this.Log().Info(data.ToXmlString(new SerializationOptions { Beautify = true }));
                    this.Log().Info("BackwardTransformerEND HAL:" + side);
                }

                // The flag and audiogram are read from the shared patient inside the loop, right
                // after this side's business data was applied, so each side keeps its own
                // snapshot.
                useInSitu.Assign(side, result.ClinicalPatient?.InSituAudiometry?.UseInSituAudiogram);
                inSitAudiogram.Assign(side, result.ClinicalPatient?.InSituAudiometry?.Audiogram?.Value(side));
            }

            CombineInSituData(result.ClinicalPatient.InSituAudiometry, useInSitu, inSitAudiogram);

            // A conflict is recorded only when both sides have a value and the values differ.
            if (IsUseInSituMismatch(useInSitu))
            {
                result.Conflicts.Add(BinauralSettingsType.UseInSituAudiogram);
            }

            // useHiData is true only for sides that actually delivered device data; it limits
            // which sides take part in the threshold comparison.
            var actsPerSides = bldata.Select(x => x.AudibleContrastThreshold?.ToActData());
            var useHiData = parameters.DeviceData.Select((side, data) => data != null);

            var isActInHIs = this.IsActInHIs(actsPerSides, useHiData);

            var act = GetNewerAct(result.ClinicalPatient, actsPerSides, useHiData);
            BusinessLogicDataConverter.SetAudibleContrastThreshold(
                result.ClinicalPatient,
                act,
                isActInHIs);

            return result;
        }

        /// <summary>
        /// Normalization runs on the object returned by Copy, not on the argument itself, and that
        /// object is returned.
        /// </summary>
        public DeviceData NormalizeDeviceData(DeviceData deviceData)
        {
            var normalizedDeviceData = deviceData?.Copy();

            this.deviceDataNormalization.Normalize(normalizedDeviceData);

            return normalizedDeviceData;
        }

        /// <summary>
        /// If no validator is injected, the data count as valid and a warning is logged. Any
        /// exception from the validator is logged and counts as invalid.
        /// </summary>
        public bool AreDataValid(DeviceData deviceData)
        {
            bool isValid = true;

            try
            {
                if (this.dataValidator == null)
                {
                    this.Log().Warn("No validator found");
                }
                else
                {
                    isValid = this.dataValidator.AreDataValid(deviceData);
                }
            }
            catch (Exception e)
            {
                this.Log().Error("Validation produces exception", e);
                isValid = false;
            }
            
            return isValid;
        }

        
        /// <summary>
        /// Nothing changes when no side has an audiogram. Otherwise the audiogram is copied for
        /// each side that reported a flag, and the combined flag is written once.
        /// </summary>
        private void CombineInSituData(InSituAudiometryData inSituAudiometry ,Sideable<bool?> useInSitu, Sideable<Audiogram> inSitAudiogram)
        {
           
            if (inSitAudiogram.StrictSides().ToList().Count == 0)
            {
                return;
            }
            var combinedUseInSitu = this.CombineUseInSitu(useInSitu);
            foreach (var side in useInSitu.StrictSides())
                inSituAudiometry.Audiogram.Assign(side, inSitAudiogram.Value(side));
            inSituAudiometry.UseInSituAudiogram = combinedUseInSitu;
        }

        /// <summary>
        /// Zero sides give false and one side gives its own value. Two sides give true only if both
        /// are true, so Left true with Right false gives false, which IsUseInSituMismatch then
        /// reports as a conflict.
        /// </summary>
        private bool CombineUseInSitu(Sideable<bool?> useInSitu)
        {
            var sidesWithValue = useInSitu.StrictSides().ToList();
            if (sidesWithValue.Count == 0)
            {
                return false;
            }
            
            if (sidesWithValue.Count == 1)
            {
                return useInSitu.Value(sidesWithValue.First()).Value;
            }
            
            if (useInSitu.Left == true && useInSitu.Right == true)
            {
                return true;
            };
            
            return false;
        }

        private bool IsUseInSituMismatch(Sideable<bool?> useInSitu)
        {
            return useInSitu.StrictSides().ToList().Count == 2 && useInSitu.Left != useInSitu.Right;
        }
        /// <summary>
        /// The patient's stored threshold competes with the thresholds of the sides that delivered
        /// data. With both sides, Left and Right are compared first and the winner is compared with
        /// the patient's value. Because ties go to the second argument, the patient wins ties in
        /// the both-sides and left-only cases, while the right device wins in the right-only case.
        /// </summary>
        private AudibleContrastThresholdData GetNewerAct(
            ClinicalPatientData clinicalPatient, 
            Sideable<AudibleContrastThresholdData> actPerSide, 
            Sideable<bool> useHiData)
        {
            if (useHiData.Left && useHiData.Right)
            {
                return GetNewerActData(
                    GetNewerActData(actPerSide.Left, actPerSide.Right),
                    clinicalPatient.AudibleContrastThreshold);
            }
            else if(useHiData.Left && !useHiData.Right)
            {
                return GetNewerActData(
                    actPerSide.Left,
                    clinicalPatient.AudibleContrastThreshold);
            }
            else if (!useHiData.Left && useHiData.Right)
            {
                return GetNewerActData(
                    clinicalPatient.AudibleContrastThreshold,
                    actPerSide.Right);
            }
            else if (!useHiData.Left && !useHiData.Right)
            {
                 return clinicalPatient.AudibleContrastThreshold;
            }
            else
            {
                return clinicalPatient.AudibleContrastThreshold;
            }
        }
        
        /// <summary>
        /// is the HIs ACT value != null
        /// </summary>
        private bool IsActInHIs(
            Sideable<AudibleContrastThresholdData> actPerSide, 
            Sideable<bool> useHiData)
        {
            // Only sides that delivered device data are checked, so a threshold on a side without
            // data does not count.
            foreach(var side in useHiData.SidesWhere(x =>x == true))
            {
                if(actPerSide.Value(side)?.ActValue != null)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// An entry with a null ActValue always loses. If both are null, right is returned even if
        /// it is null itself. Otherwise the later ModificationDate wins, and equal dates return
        /// right.
        /// </summary>
        internal static AudibleContrastThresholdData GetNewerActData(AudibleContrastThresholdData left, AudibleContrastThresholdData right)
        {
            if (left?.ActValue == null)
            {
                return right;
            }
            else if (right?.ActValue == null)
            {
                return left;
            }
            else if (left.ModificationDate.CompareTo(right.ModificationDate) > 0)
            {
                return left;
            }
            else
            {
                return right;
            }
        }

        /// <summary>
        /// Example: if the HAL reports interface version V for the copied key's product model and
        /// release package, ConvertToHiidData builds the HIID selection for that version. The
        /// end-user settings also depend on the copied configuration and the general units.
        /// </summary>
        private DeviceData CreateDeviceData(
            ClinicalPatientData clinicalPatient,
            HIProdRegs blHIProdRegs,
            InstrumentSelectionData blSelection,
            DictionaryProperty blEndUserSettings,
            Guid blFittingId,
            SoftwareVersion persistedFittingSoftwareVersion,
            StrictSide side)
        {
            var configuration = blSelection.InstrumentKey.Copy();


            var version = this.hardwareAbstractionModel.GetHiidInterfaceVersion(configuration.ProductModel(),
                                                                                     configuration.ReleasePackageVersion());

            var prodRegs = forwardTransformer.CreateDeviceProdRegs(blSelection, blHIProdRegs);
            var endUserSettings = forwardTransformer.CreateEndUserSettings(configuration, blEndUserSettings, blHIProdRegs?.GeneralUnits);

            var deviceData = new DeviceData
            {
                HipcConfiguration = configuration,
                HiidSelection = forwardTransformer.ConvertToHiidData(blSelection, side, version),
                BusinessData = GetBusinessData(blSelection, clinicalPatient, persistedFittingSoftwareVersion, side),
                ProdRegs = prodRegs,
                FittingId = blFittingId,
                EndUserSettings = endUserSettings
            };

            // Validation runs only when error logging is enabled. Invalid data are logged, but the
            // data are still returned.
            if (this.Log().IsErrorEnabled && !this.AreDataValid(deviceData))
            {
                this.Log().Error("Converted data are not valid on the side: {0}", side);
            }

            if (this.Log().IsSensorEnabled(ForwardSensor))
            {
                this.Log().Info("ForwardTransformerBEGIN HAL:" + side);
                this.Log().Info(deviceData.ToXmlString(new SerializationOptions { Beautify = true }));
                this.Log().Info("ForwardTransformerEND HAL:" + side);
            }

            return deviceData;
        }

        private static byte[] GetBusinessData(
            InstrumentSelectionData instrumentSelection,
            ClinicalPatientData clinicalPatient,
            SoftwareVersion persistedFittingSoftwareVersion,
            StrictSide side)
        {
            // A missing persisted version is replaced by a default SoftwareVersion, so
            // serialization always receives a value.
            var softwareVersion = persistedFittingSoftwareVersion?.Copy() ?? new ();

            return BusinessLogicDataConverter.Serialize(instrumentSelection, clinicalPatient, softwareVersion, side);
        }
    }
}
