/*
 * Computes hash codes for the session and fitting data types, as private extension overloads of
 * the partial SessionDataComparison class that all follow one scheme. Each overload returns 0 for
 * null and starts from OffsetValue. For every field, in a fixed order, it multiplies the running
 * value by OffsetBase and adds that field's hash. Nullable fields hashed through ?. and
 * GetValueOrDefault leave the running value untouched when null, while nested objects go through
 * their own overload and still take a multiply step. The PropertyBase and IGenericDataObject
 * overloads test the runtime type and hand off to the specific overload, so callers can hash
 * through the base type.
 */
namespace Galmeria.Phoenix.BusinessLogic
{
    public static partial class SessionDataComparison
    {
        #region PropertyBase
        /// <summary>
        /// Tests the runtime type in the listed order, and the first match wins, so if one listed
        /// type derives from another, the derived test must come first. Each call passes the
        /// narrowed variable, so overload resolution picks the overload for that static type (for
        /// example the StringProperty one below) rather than re-entering this method. A null
        /// property gives 0.
        /// </summary>
        private static int GetHashCodeCore(this PropertyBase x)
        {
            if (x == null)
                return 0;

            if (x is DictionaryProperty dictionaryProperty)
                return GetHashCodeCore(dictionaryProperty);

            if (x is StringProperty stringProperty)
                return GetHashCodeCore(stringProperty);
            
            if (x is BooleanProperty booleanProperty)
                return GetHashCodeCore(booleanProperty);
            
            if (x is DateTimeProperty dateTimeProperty)
                return GetHashCodeCore(dateTimeProperty);
            
            if (x is DoubleProperty doubleProperty)
                return GetHashCodeCore(doubleProperty);
            
            if (x is IntProperty intProperty)
                return GetHashCodeCore(intProperty);
            
            if (x is MatrixDoubleProperty matrixDoubleProperty)
                return GetHashCodeCore(matrixDoubleProperty);
            
            if (x is MatrixIntProperty matrixIntProperty)
                return GetHashCodeCore(matrixIntProperty);
            
            if (x is SpectrumProperty spectrumProperty)
                return GetHashCodeCore(spectrumProperty);
            
            if (x is UIntProperty uIntProperty)
                return GetHashCodeCore(uIntProperty);
            
            if (x is VectorDoubleProperty vectorDoubleProperty)
                return GetHashCodeCore(vectorDoubleProperty);
            
            if (x is VectorIntProperty vectorIntProperty)
                return GetHashCodeCore(vectorIntProperty);
            
            if (x is VectorStringProperty vectorStringProperty)
                return GetHashCodeCore(vectorStringProperty);
            
            if (x is VersionProperty versionProperty)
                return GetHashCodeCore(versionProperty);
            
            // Any PropertyBase subtype not tested above ends up here and is hashed by Name alone,
            // so two such properties with the same Name but different contents get equal hashes; a
            // new subtype needs its own test above to have its values included.
            var hashCode = OffsetValue;
            // x.Name?.GetHashCode() is an int?, and adding it to an int gives null when Name is
            // null. GetValueOrDefault(hashCode) then falls back to the value read before the
            // assignment, so the whole step, multiply included, is skipped. With a null Name the
            // result is OffsetValue itself.
            hashCode = ((hashCode * OffsetBase) + x.Name?.GetHashCode()).GetValueOrDefault(hashCode);
            return hashCode;
        }

        /// <summary>
        /// For Name "n" and Value "v" this gives (OffsetValue*OffsetBase + h("n"))*OffsetBase +
        /// h("v"). With Value null it stops at OffsetValue*OffsetBase + h("n"), which is also the
        /// result for Name null and Value "n", because a skipped step leaves no mark.
        /// </summary>
        private static int GetHashCodeCore(this StringProperty x)
        {
            if (x == null)
                return 0;

            // The multiply-and-add is plain int arithmetic; in C#'s default unchecked context,
            // large products wrap around instead of throwing.
            var hashCode = OffsetValue;
            hashCode = ((hashCode * OffsetBase) + x.Name?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = ((hashCode * OffsetBase) + x.Value?.GetHashCode()).GetValueOrDefault(hashCode);
            return hashCode;
        }

        #endregion

        #region IGenericDataObject

        /// <summary>
        /// Dispatches on the runtime type of the data object in the same way as the PropertyBase
        /// overload: the first matching type test wins, and the narrowed variable selects the
        /// specific overload.
        /// </summary>
        private static int GetHashCodeCore(this IGenericDataObject x)
        {
            if (x == null)
                return 0;

            if (x is AudibleContrastThresholdData audibleContrastThresholdData)
                return GetHashCodeCore(audibleContrastThresholdData);

            if (x is ConnectSession connectSession)
                return GetHashCodeCore(connectSession);
            
            if (x is ConversationTrackingDataObject conversationTrackingData)
                return GetHashCodeCore(conversationTrackingData);
            
            if (x is CoreDumpInstrumentInfo coreDumpInstrumentInfo)
                return GetHashCodeCore(coreDumpInstrumentInfo);
            
            if (x is CoreDumpReadingStatus coreDumpReadingStatus)
                return GetHashCodeCore(coreDumpReadingStatus);
            
            if (x is FeedbackLimitHIData feedbackLimitHIData)
                return GetHashCodeCore(feedbackLimitHIData);
            
            if (x is FeedbackLimitProgramData feedbackLimitProgramData)
                return GetHashCodeCore(feedbackLimitProgramData);
            
            if (x is FeedbackMeasurementHIData feedbackMeasurementHIData)
                return GetHashCodeCore(feedbackMeasurementHIData);
            
            if (x is PreviousSessionData previousSessionData)
                return GetHashCodeCore(previousSessionData);
            
            if (x is VerifitTemporaryData verifitTemporaryData)
                return GetHashCodeCore(verifitTemporaryData);
            
            if (x is AutoFitGraphData autoFitGraphData)
                return GetHashCodeCore(autoFitGraphData);
            
            if (x is SpokenNotificationSettingsData spokenNotificationSettingsData)
                return GetHashCodeCore(spokenNotificationSettingsData);

            // Any implementation not tested above gets OffsetValue with no field data mixed in, so
            // all such objects hash alike, while a null object gives 0.
            return OffsetValue;
        }

        #endregion

        #region MemoryDataManager

        /// <summary>
        /// Written as one expression, but each parenthesis level is one multiply-then-add step. It
        /// covers nine fields from SimpleEnv to ComplexSpeechEnv in that order, each hashed
        /// directly with no ?. skip, so swapping any two changes the result for the same data.
        /// </summary>
        private static int GetHashCodeCore(this MemoryDataManager.ConversationTracking x)
        {
            if (x == null)
                return 0;

            return ((((((((OffsetValue * OffsetBase + x.SimpleEnv.GetHashCode()) * OffsetBase + x.ModerateEnv.GetHashCode()) * OffsetBase + x.ComplexEnv.GetHashCode()) * OffsetBase + x.SimpleSpeechFull.GetHashCode()) * OffsetBase + x.ModerateSpeechFull.GetHashCode()) * OffsetBase + x.ComplexSpeechFull.GetHashCode()) * OffsetBase + x.SimpleSpeechEnv.GetHashCode()) * OffsetBase + x.ModerateSpeechEnv.GetHashCode()) * OffsetBase + x.ComplexSpeechEnv.GetHashCode();
        }


        private static int GetHashCodeCore(this MemoryDataManager.LoggingProgram x)
        {
            if (x == null)
                return 0;

            var hashCode = OffsetValue;
            // ProgramSlot is hashed directly, so it always takes its multiply step. The ?. steps
            // for ProgramTemplate and RationaleName after it are skipped when those are null.
            hashCode = (hashCode * OffsetBase) + x.ProgramSlot.GetHashCode();
            hashCode = ((hashCode * OffsetBase) + x.ProgramTemplate?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = ((hashCode * OffsetBase) + x.RationaleName?.GetHashCode()).GetValueOrDefault(hashCode);
            return hashCode;
        }

        private static int GetHashCodeCore(this MemoryDataManager.Summary x)
        {
            if (x == null)
                return 0;

            // The two advice-id fields go through GetHashCodeCore overloads instead of ?., so
            // their positions are always multiplied in and add whatever that overload returns,
            // including for a null value. The three averages are hashed directly.
            return ((((OffsetValue * OffsetBase + x.AverageProgramUsageTime.GetHashCode()) * OffsetBase + GetHashCodeCore(x.ProgramUsageAdviceIds)) * OffsetBase + x.AverageVolumeControlUsage.GetHashCode()) * OffsetBase + GetHashCodeCore(x.VolumeControlUsageAdviceIds)) * OffsetBase + x.AverageWearingTime.GetHashCode();
        }

        private static int GetHashCodeCore(this MemoryDataManager.UsageLogging x)
        {
            if (x == null)
                return 0;

            // Mixes the two averages, then the program, time and accessories distributions through
            // their overloads, then AverageWearTime, so six steps are always taken in that order
            // whatever the field values are.
            return (((((OffsetValue * OffsetBase + x.AverageProgramUsageTime.GetHashCode()) * OffsetBase + x.AverageAccessoriesUsageTime.GetHashCode()) * OffsetBase + GetHashCodeCore(x.ProgramUseDistribution)) * OffsetBase + GetHashCodeCore(x.TimeUseDistribution)) * OffsetBase + GetHashCodeCore(x.AccessoriesUseDistribution)) * OffsetBase + x.AverageWearTime.GetHashCode();
        }
        
        /// <summary>
        /// Source, Earpiece and RecdType are skipped when null. Spectrum goes through its overload
        /// and so always takes the last multiply step.
        /// </summary>
        private static int GetHashCodeCore(this VerifitRECD x)
        {
            if (x == null)
                return 0;

            var hashCode = OffsetValue;
            hashCode = ((hashCode * OffsetBase) + x.Source?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = ((hashCode * OffsetBase) + x.Earpiece?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = ((hashCode * OffsetBase) + x.RecdType?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = (hashCode * OffsetBase) + GetHashCodeCore(x.Spectrum);
            return hashCode;
        }
        
        private static int GetHashCodeCore(this MemoryDataManager.VolumeControlLogging x)
        {
            if (x == null)
                return 0;

            // Wraps a single nested value: a non-null instance gives OffsetValue*OffsetBase plus
            // the hash of AverageVolumeControlSetting, so the multiply step happens even when that
            // nested hash is 0.
            return (OffsetValue * OffsetBase) + GetHashCodeCore(x.AverageVolumeControlSetting);
        }
        
        #endregion

        #region ProdRegs

        /// <summary>
        /// The ProdRegs overloads share the order Name, Locator, Value. Name is skipped when null,
        /// and Locator is always mixed in through its overload. Here Value is hashed directly.
        /// </summary>
        private static int GetHashCodeCore(this DoubleProdRegs x)
        {
            if (x == null)
                return 0;

            var hashCode = OffsetValue;
            hashCode = ((hashCode * OffsetBase) + x.Name?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = (hashCode * OffsetBase) + GetHashCodeCore(x.Locator);
            hashCode = (hashCode * OffsetBase) + x.Value.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// Same as the double variant, except that Value also uses ?. and is skipped when null, so
        /// a null Value returns the hash as it stood after Locator.
        /// </summary>
        private static int GetHashCodeCore(this StringProdRegs x)
        {
            if (x == null)
                return 0;

            var hashCode = OffsetValue;
            hashCode = ((hashCode * OffsetBase) + x.Name?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = (hashCode * OffsetBase) + GetHashCodeCore(x.Locator);
            hashCode = ((hashCode * OffsetBase) + x.Value?.GetHashCode()).GetValueOrDefault(hashCode);
            return hashCode;
        }

        /// <summary>
        /// Value is a nested object hashed through its overload, so like Locator it always counts
        /// as a position.
        /// </summary>
        private static int GetHashCodeCore(this VectorDoubleProdRegs x)
        {
            if (x == null)
                return 0;

            var hashCode = OffsetValue;
            hashCode = ((hashCode * OffsetBase) + x.Name?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = (hashCode * OffsetBase) + GetHashCodeCore(x.Locator);
            hashCode = (hashCode * OffsetBase) + GetHashCodeCore(x.Value);
            return hashCode;
        }

        /// <summary>
        /// Two steps, ProgramId then ProgramUnits, where ProgramUnits goes through its overload and
        /// is multiplied in even when null.
        /// </summary>
        private static int GetHashCodeCore(this ProgramProdRegs x)
        {
            if (x == null)
                return 0;

            return ((OffsetValue * OffsetBase) + x.ProgramId.GetHashCode()) * OffsetBase + GetHashCodeCore(x.ProgramUnits);
        }

        /// <summary>
        /// Same shape as the ProgramProdRegs overload above, with ProgramValues in place of
        /// ProgramUnits.
        /// </summary>
        private static int GetHashCodeCore(this GenericProgramData x)
        {
            if (x == null)
                return 0;

            return ((OffsetValue * OffsetBase) + x.ProgramId.GetHashCode()) * OffsetBase + GetHashCodeCore(x.ProgramValues);
        }

        /// <summary>
        /// Same layout as the vector variant: Name is skipped when null, and Locator and Value
        /// always take a step through their overloads.
        /// </summary>
        private static int GetHashCodeCore(this MatrixDoubleProdRegs x)
        {
            if (x == null)
                return 0;

            var hashCode = OffsetValue;
            hashCode = ((hashCode * OffsetBase) + x.Name?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = (hashCode * OffsetBase) + GetHashCodeCore(x.Locator);
            hashCode = (hashCode * OffsetBase) + GetHashCodeCore(x.Value);
            return hashCode;
        }
        #endregion

        #region AudiogramData

        /// <summary>
        /// AcousticOptions is hashed through its overload, then AcousticsVerified is mixed in
        /// directly as the final step.
        /// </summary>
        private static int GetHashCodeCore(this AcousticsConfiguration x)
        {
            if (x == null)
            {
                return 0;
            }

            return ((OffsetValue * OffsetBase) + GetHashCodeCore(x.AcousticOptions)) * OffsetBase + x.AcousticsVerified.GetHashCode();
        }

        /// <summary>
        /// Frequencies, Values and MeasurementPointTags are each hashed through their own overload
        /// in that order, so a null one still occupies its position with a multiply.
        /// </summary>
        private static int GetHashCodeCore(this Audiogram x)
        {
            if (x == null)
                return 0;

            return (((OffsetValue * OffsetBase) + GetHashCodeCore(x.Frequencies)) * OffsetBase + GetHashCodeCore(x.Values)) * OffsetBase + GetHashCodeCore(x.MeasurementPointTags);
        }

        #endregion
        #region MeasurementProgram Data

        /// <summary>
        /// Program and IsEqualizerAvailable are hashed directly. Rationale, ProgramTemplate and
        /// Values go through overloads in between, so all five positions always take a step.
        /// </summary>
        private static int GetHashCodeCore(this SoundEqualizerData x)
        {
            if (x == null)
                return 0;

            return ((((OffsetValue * OffsetBase + x.Program.GetHashCode()) * OffsetBase + GetHashCodeCore(x.Rationale)) * OffsetBase + GetHashCodeCore(x.ProgramTemplate)) * OffsetBase + GetHashCodeCore(x.Values)) * OffsetBase + x.IsEqualizerAvailable.GetHashCode();
        }

        private static int GetHashCodeCore(this ProgramGainsBlocked x)
        {
            if (x == null)
                return 0;

            var hashCode = OffsetValue;
            // Program first, then GainsBlocked and Frequencies through their overloads; every step
            // is always taken.
            hashCode = (hashCode * OffsetBase) + x.Program.GetHashCode();
            hashCode = (hashCode * OffsetBase) + GetHashCodeCore(x.GainsBlocked);
            hashCode = (hashCode * OffsetBase) + GetHashCodeCore(x.Frequencies);
            return hashCode;
        }

        #endregion

        #region Socket
        
        /// <summary>
        /// Key is skipped when null. Value is hashed through its overload and always takes the
        /// final multiply step.
        /// </summary>
        private static int GetHashCodeCore(this EusEntry x)
        {
            if (x == null)
                return 0;

            var hashCode = OffsetValue;
            hashCode = ((hashCode * OffsetBase) + x.Key?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = (hashCode * OffsetBase) + GetHashCodeCore(x.Value);

            return hashCode;
        }
        
        #endregion

        #region VerifitData

        /// <summary>
        /// InputLevelKey is the only field skipped when null. Slot and Side are hashed directly,
        /// and Measurements goes through its overload.
        /// </summary>
        private static int GetHashCodeCore(this VerifitMeasurementResult x)
        {
            if (x == null)
                return 0;

            var hashCode = OffsetValue;
            hashCode = ((hashCode * OffsetBase) + x.InputLevelKey?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = (hashCode * OffsetBase) + x.Slot.GetHashCode();
            hashCode = (hashCode * OffsetBase) + x.Side.GetHashCode();
            hashCode = (hashCode * OffsetBase) + GetHashCodeCore(x.Measurements);
            return hashCode;
        }

        /// <summary>
        /// MeasurementDate is hashed directly and always counts. The four fields after it each use
        /// ?. and are skipped when null, so several nulls in a row leave the hash as it stood after
        /// the date.
        /// </summary>
        private static int GetHashCodeCore(this VerifitMeasurementSetup x)
        {
            if (x == null)
                return 0;

            var hashCode = OffsetValue;
            hashCode = (hashCode * OffsetBase) + x.MeasurementDate.GetHashCode();
            hashCode = ((hashCode * OffsetBase) + x.MeasurementSignal?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = ((hashCode * OffsetBase) + x.RemSystemRationale?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = ((hashCode * OffsetBase) + x.MeasurementSystem?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = ((hashCode * OffsetBase) + x.VerifitMode?.GetHashCode()).GetValueOrDefault(hashCode);

            return hashCode;
        }
        
        #endregion

        #region AutoFitV2
        
        /// <summary>
        /// Name is skipped when null, and Source is always mixed in directly.
        /// </summary>
        private static int GetHashCodeCore(this AutoFitRationale x)
        {
            if (x == null)
                return 0;

            var hashCode = OffsetValue;
            hashCode = ((hashCode * OffsetBase) + x.Name?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = (hashCode * OffsetBase) + x.Source.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// Both Id and Spectrum go through overloads rather than their own GetHashCode, so both
        /// positions always take a multiply step.
        /// </summary>
        private static int GetHashCodeCore(this AutoFitSpectrum x)
        {
            if (x == null)
                return 0;

            return ((OffsetValue * OffsetBase) + GetHashCodeCore(x.Id)) * OffsetBase + GetHashCodeCore(x.Spectrum);
        }
        
        /// <summary>
        /// Name and Value are each skipped when null; the computation is identical to the
        /// PrintRemFeature overload, so instances of the two types with the same Name and Value
        /// hash alike.
        /// </summary>
        private static int GetHashCodeCore(this AutoFitRemFeature x)
        {
            if (x == null)
                return 0;

            var hashCode = OffsetValue;
            hashCode = ((hashCode * OffsetBase) + x.Name?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = ((hashCode * OffsetBase) + x.Value?.GetHashCode()).GetValueOrDefault(hashCode);
            return hashCode;
        }

        /// <summary>
        /// Same two steps as AutoFitRemFeature: Name then Value, each skipped when null.
        /// </summary>
        private static int GetHashCodeCore(this PrintRemFeature x)
        {
            if (x == null)
                return 0;

            var hashCode = OffsetValue;
            hashCode = ((hashCode * OffsetBase) + x.Name?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = ((hashCode * OffsetBase) + x.Value?.GetHashCode()).GetValueOrDefault(hashCode);
            return hashCode;
        }
        
        #endregion

        #region InstrumentPrintData

        /// <summary>
        /// Mixes thirteen fields in a fixed order. IsSmartSpeakerModuleSupported, WireLength,
        /// IsCustom, SupportedNoiseSuppression and IsDemoFlexInstrument are hashed directly and
        /// always take a step, while the other eight use ?. and are skipped when null.
        /// </summary>
        private static int GetHashCodeCore(this InstrumentPrintData x)
        {
            if (x == null)
                return 0;

            var hashCode = OffsetValue;
            hashCode = ((hashCode * OffsetBase) + x.SerialNumber?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = (hashCode * OffsetBase) + x.IsSmartSpeakerModuleSupported.GetHashCode();
            hashCode = ((hashCode * OffsetBase) + x.ReceiverSerialNumber?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = ((hashCode * OffsetBase) + x.BatterySize?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = (hashCode * OffsetBase) + x.WireLength.GetHashCode();
            hashCode = ((hashCode * OffsetBase) + x.FittingSoftwareRationale?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = ((hashCode * OffsetBase) + x.Style?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = ((hashCode * OffsetBase) + x.FittingLevel?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = ((hashCode * OffsetBase) + x.FamilyName?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = ((hashCode * OffsetBase) + x.ProgramTemplateName?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = (hashCode * OffsetBase) + x.IsCustom.GetHashCode();
            hashCode = (hashCode * OffsetBase) + x.SupportedNoiseSuppression.GetHashCode();
            hashCode = (hashCode * OffsetBase) + x.IsDemoFlexInstrument.GetHashCode();
            return hashCode;
        }

        #endregion

        #region PediatricSessionData

        private static int GetHashCodeCore(this PediatricGenerationDependentPreferences x)
        {
            if (x == null)
                return 0;

            // Six fields mixed in one expression, from Directionality to
            // NoiseReductionAtHighExternalSoundLevel. Each is hashed directly, so every one always
            // takes a multiply step.
            return (((((OffsetValue * OffsetBase + x.Directionality.GetHashCode()) * OffsetBase + x.DirectionalityLevel.GetHashCode()) * OffsetBase + x.DirectionalityOpenSoundNavigator.GetHashCode()) * OffsetBase + x.NoiseReduction.GetHashCode()) * OffsetBase + x.NoiseReductionAtLowExternalSoundLevel.GetHashCode()) * OffsetBase + x.NoiseReductionAtHighExternalSoundLevel.GetHashCode();
        }
        
        #endregion

        #region ProgramSetup

        private static int GetHashCodeCore(this ProgramSetup x)
        {
            if (x == null)
                return 0;

            // ProgramId and IsProgramLabelDefault are hashed directly. The five ?. fields around
            // them are skipped when null, so the number of multiply steps taken ranges from two to
            // seven.
            var hashCode = OffsetValue;
            hashCode = ((hashCode * OffsetBase) + x.ProgramComment?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = (hashCode * OffsetBase) + x.ProgramId.GetHashCode();
            hashCode = ((hashCode * OffsetBase) + x.ProgramLabel?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = (hashCode * OffsetBase) + x.IsProgramLabelDefault.GetHashCode();
            hashCode = ((hashCode * OffsetBase) + x.ProgramTemplate?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = ((hashCode * OffsetBase) + x.RationaleName?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = ((hashCode * OffsetBase) + x.ProgramAdditionalExplanationForClient?.GetHashCode()).GetValueOrDefault(hashCode);
            return hashCode;
        }
        
        #endregion

        #region Worksheet

        private static int GetHashCodeCore(this WorksheetNeed x)
        {
            if (x == null)
                return 0;

            // Description is the only step that can be skipped. Index, Priority, Category, Change
            // and Ability are always mixed in directly, in that order.
            var hashCode = OffsetValue;
            hashCode = (hashCode * OffsetBase) + x.Index.GetHashCode();
            hashCode = ((hashCode * OffsetBase) + x.Description?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = (hashCode * OffsetBase) + x.Priority.GetHashCode();
            hashCode = (hashCode * OffsetBase) + x.Category.GetHashCode();
            hashCode = (hashCode * OffsetBase) + x.Change.GetHashCode();
            hashCode = (hashCode * OffsetBase) + x.Ability.GetHashCode();
            return hashCode;
        }

        #endregion

        #region DataManager

        private static int GetHashCodeCore(this Rationale x)
        {
            if (x == null)
                return 0;

            var hashCode = OffsetValue;
            hashCode = ((hashCode * OffsetBase) + x.Name?.GetHashCode()).GetValueOrDefault(hashCode);
            // IsSelectable is hashed through a GetHashCodeCore overload rather than its own
            // GetHashCode, so it always takes the second step, and Name is skipped when null.
            hashCode = (hashCode * OffsetBase) + GetHashCodeCore(x.IsSelectable);
            return hashCode;
        }

        private static int GetHashCodeCore(this ProgramTemplate x)
        {
            if (x == null)
                return 0;

            // Name is skipped when null; IsShadow always takes the final step.
            var hashCode = OffsetValue;
            hashCode = ((hashCode * OffsetBase) + x.Name?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = (hashCode * OffsetBase) + x.IsShadow.GetHashCode();
            return hashCode;
        }

        #endregion

        private static int GetHashCodeCore(this Question x)
        {
            if (x == null)
                return 0;

            // Id and Key are skipped when null. MultiSelect is hashed directly, and Answers goes
            // through its overload, so the last two steps always happen.
            var hashCode = OffsetValue;
            hashCode = ((hashCode * OffsetBase) + x.Id?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = ((hashCode * OffsetBase) + x.Key?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = (hashCode * OffsetBase) + x.MultiSelect.GetHashCode();
            hashCode = (hashCode * OffsetBase) + GetHashCodeCore(x.Answers);
            return hashCode;
        }

        #region SiiSpectrum
        
        private static int GetHashCodeCore(this VerifitSpectrum x)
        {
            if (x == null)
                return 0;

            // SpectrumType, Spectrum (through its overload), AidedSii and UnaidedSii always take a
            // step each in that order, so the result depends on all four for every instance.
            var hashCode = OffsetValue;
            hashCode = (hashCode * OffsetBase) + x.SpectrumType.GetHashCode();
            hashCode = (hashCode * OffsetBase) + GetHashCodeCore(x.Spectrum);
            hashCode = (hashCode * OffsetBase) + x.AidedSii.GetHashCode();
            hashCode = (hashCode * OffsetBase) + x.UnaidedSii.GetHashCode();
            return hashCode;
        }

        private static int GetHashCodeCore(this SiiMeasurement x)
        {
            if (x == null)
                return 0;

            // Level is the only field skipped when null. Side, LevelValue and the unaided,
            // initial-aided and validation-aided values are always mixed in directly.
            var hashCode = OffsetValue;
            hashCode = (hashCode * OffsetBase) + x.Side.GetHashCode();
            hashCode = ((hashCode * OffsetBase) + x.Level?.GetHashCode()).GetValueOrDefault(hashCode);
            hashCode = (hashCode * OffsetBase) + x.LevelValue.GetHashCode();
            hashCode = (hashCode * OffsetBase) + x.Unaided.GetHashCode();
            hashCode = (hashCode * OffsetBase) + x.InitialAided.GetHashCode();
            hashCode = (hashCode * OffsetBase) + x.ValidationAided.GetHashCode();
            return hashCode;
        }
        #endregion
    }
}
