using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Composition;
using Syrora.MpConfig;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Support methods for program information.
    /// </summary>
    // ReSharper disable once ClassNeverInstantiated.Global
    [Export(typeof(IProgramInfoProvider), IsSingleton = true)]
    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    public class ProgramInfoProvider : IProgramInfoProvider, ILoggable
    {
        private const string StringCommonProgram = "String.Common.Program.";

        private static readonly string[] auditoriumTemplates =
        {
            "PTM.Template.AuditoriumCoil",
            "PTM.Template.AuditoriumMicCoil",
            "PTM.Template.AuditoriumMicCoilIndependent",
            "PTM.Template.AuditoriumMic",
            "PTM.Template.AuditoriumMicIndependent"
        };

        /// <summary>
        /// A subset of the coil templates listed in TelecoilTemplates, being those without a
        /// microphone.
        /// </summary>
        private static readonly string[] telecoilOnlyTemplates =
        {
            "PTM.Template.AuditoriumCoil",
            "PTM.Template.PhoneCoil"
        };

        private static readonly string[] generalTemplates =
        {
            "PTM.Template.General"
        };

        private static readonly string[] multiEnvironmentTemplates =
        {
            "PTM.Template.MultiEnvironment"
        };

        private static readonly string[] musicAtHomeTemplates =
        {
            "PTM.Template.MusicAtHomeTV"
        };

        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IPhoenixStringResolver> stringResolver;
        private readonly Lazy<ITinnitusSupport> tinnitusSupport;
        private readonly Lazy<ICROSSupport> crosSupport;
        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<IQueryHipcModel> queryHipcModel;
        private readonly Lazy<IQueryFeatureTogglesConfiguration> featureTogglesConfiguration;

        public ILogging Logging => logging?.Value;
        private readonly Lazy<ILogging<ProgramInfoProvider>> logging;

        /// <summary>
        /// Constructor for ProgramInfoProvider.
        /// </summary>
        /// <param name="selectionSupport"> Selection Support.</param>
        /// <param name="stringResolver"> Phoenix String Resolver.</param>
        /// <param name="tinnitusSupport"> Tinnitus Support.</param>
        /// <param name="crosSupport"> Cros support.</param>
        /// <param name="programManager"> Program manager .</param>
        [ImportingConstructor]
        public ProgramInfoProvider(
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IPhoenixStringResolver> stringResolver,
            Lazy<ITinnitusSupport> tinnitusSupport,
            Lazy<ICROSSupport> crosSupport,
            Lazy<IProgramManager> programManager,
            Lazy<IQueryHipcModel> queryHipcModel,
            Lazy<IQueryFeatureTogglesConfiguration> featureTogglesConfiguration,
            [Instance(IsOptional = true)] Lazy<ILogging<ProgramInfoProvider>> logging = null)
        {
            this.logging = logging;
            this.selectionSupport = selectionSupport;
            this.stringResolver = stringResolver;
            this.tinnitusSupport = tinnitusSupport;
            this.crosSupport = crosSupport;
            this.programManager = programManager;
            this.queryHipcModel = queryHipcModel;
            this.featureTogglesConfiguration = featureTogglesConfiguration;
        }

        /// <summary>
        /// get Base program.
        /// </summary>
        public ProgramSlot BaseProgram => ProgramSlot.P1;

        /// <summary>
        /// Returns display string for program or empty string in case of not supported program id is given.
        /// </summary>
        /// <param name="slot">Program slot.</param>
        /// <param name="locale">The locale.</param>
        /// <returns>Display string.</returns>
        public string GetProgramSlotDisplayString(ProgramSlot slot, string locale = null)
        {
            // Undefined and Shadow have no slot resource, so callers receive an empty string,
            // which header methods use to detect an unusable slot.
            if (slot == ProgramSlot.Undefined || slot == ProgramSlot.Shadow)
            {
                typeof(ProgramInfoProvider).Logger().Warn("It is not possible to get program header based on this currently active slot:" + slot);
                return string.Empty;
            }

            return this.stringResolver.Value.GetString("String.Common.ProgramSlot." + slot.ToLocatorName(), locale);
        }

        /// <summary>
        /// Gets program and rationale string.
        /// </summary>
        /// <param name="program">Program template object.</param>
        /// <param name="rationale">Rationale object.</param>
        /// <param name="withTinnitus">With tinnitus prefix.</param>
        /// <param name="locale">The locale.</param>
        /// <returns>Display string.</returns>
        public string GetProgramDisplayString(ProgramTemplate program, Rationale rationale = null, bool withTinnitus = false, string locale = null)
        {
            if (program == null)
            {
                return string.Empty;
            }

            // The rationale is appended only for general programs. Other templates, or a null
            // rationale, get just the program name, with ".Tinnitus" appended to the key when
            // requested.
            if (rationale == null || !this.IsGeneralProgram(program))
            {
                return this.stringResolver.Value.GetString(StringCommonProgram + program.Name + (withTinnitus ? ".Tinnitus" : string.Empty), locale);
            }

            // Both branches resolve a format string that takes the program name as {0} and the
            // rationale name as {1}. The ZENTATRA key is used only when that toggle is on and the key
            // exists.
            var programNameFormatKey = withTinnitus ? GetFeatureToggledStringCommand(FeatureName.ZentatraStrings, "String.Common.ProgramName.ZENTATRA.Tinnitus.Format(Program.Rationale)", "String.Common.ProgramName.Tinnitus.Format(Program.Rationale)", locale) : GetFeatureToggledStringCommand(FeatureName.ZentatraStrings, "String.Common.ProgramName.ZENTATRA.Format(Program.Rationale)", "String.Common.ProgramName.Format(Program.Rationale)", locale);

            // Unlike the branch above, the tinnitus variant here comes from the format key, not
            // from the program key.
            return string.Format(CultureInfo.InvariantCulture, programNameFormatKey, this.stringResolver.Value.GetString(StringCommonProgram + program.Name, locale), this.stringResolver.Value.GetString("String.Common.Rationale." + rationale.Name, locale));
        }

        /// <summary>
        /// Gets program and rationale string.
        /// </summary>
        /// <param name="slot">Slot number.</param>
        /// <param name="program">Program template object.</param>
        /// <param name="rationale">Rationale object.</param>
        /// <param name="locale">The locale.</param>
        /// <returns>Display string.</returns>
        public string GetProgramDisplayString(ProgramSlot slot, ProgramTemplate program, Rationale rationale, string locale = null)
        {
            var programDisplayString = this.stringResolver.Value.GetString("String.Common.ActiveProgramName.Format(Number.Name)", locale);
            return string.Format(CultureInfo.InvariantCulture, programDisplayString, this.GetProgramSlotDisplayString(slot, locale), this.GetProgramDisplayString(program, rationale, false, locale));
        }

        /// <summary>
        /// Gets program with or without tinnitus postfix.
        /// </summary>
        /// <param name="withTinnitus">Indicates if prefix is added.</param>
        /// <param name="programName">program name.</param>
        /// <param name="programSlot">Program slot.</param>
        /// <param name="locale">locale.</param>
        /// <returns>return program with or without tinnitus postfix.</returns>
        public string GetProgramNameWithTinnitusString(ProgramSlot programSlot, string programName, bool withTinnitus, string locale = null)
        {
            if (withTinnitus)
            {
                // Unlike the other formats in this class, this one uses the current culture. The
                // slot argument does not affect the result.
                return string.Format(this.stringResolver.Value.GetString("String.Common.ProgramName.Tinnitus.Format(Program)", locale), programName);
            }

            return programName;
        }

        /// <summary>
        /// Get program header display string.
        /// </summary>
        /// <param name="slot">Program slot.</param>
        /// <param name="program">Program template object.</param>
        /// <param name="rationale">Rationale object.</param>
        /// <param name="locale">The locale.</param>
        /// <returns>Display string.</returns>
        public string GetProgramHeaderDisplayString(ProgramSlot slot, ProgramTemplate program, Rationale rationale, string locale = null)
        {
            var programSlotDisplayString = this.GetProgramSlotDisplayString(slot, locale);
            // An empty slot text means the slot was Undefined or Shadow, so no header is built.
            if (program == null || string.IsNullOrEmpty(programSlotDisplayString))
            {
                return string.Empty;
            }

            var programWithSlotDisplayString = this.stringResolver.Value.GetString("String.Common.ActiveProgramName.Format(Number.Name)", locale);
            return string.Format(CultureInfo.InvariantCulture, programWithSlotDisplayString, programSlotDisplayString, this.GetProgramHeaderString(program?.Name, rationale?.Name, locale));
        }

        /// <summary>
        /// Gets program header display string.
        /// </summary>
        /// <param name="side">Strict Side.</param>
        /// <param name="slot">Program slot.</param>
        /// <param name="program">Program template object.</param>
        /// <param name="rationale">Rationale object.</param>
        /// <param name="locale">The locale.</param>
        /// <returns>Display string.</returns>
        public string GetProgramHeaderDisplayString(StrictSide? side, ProgramSlot slot, ProgramTemplate program, Rationale rationale, string locale = null)
        {
            // Unlike the overload above, an empty slot text does not stop the build, so the header
            // may start with an empty slot part.
            var programSlotDisplayString = this.GetProgramSlotDisplayString(slot, locale);
            if (program == null)
            {
                return string.Empty;
            }

            // A side adds a third placeholder, giving the slot as {0}, the side as {1} and the
            // name as {2}.
            if (side.HasValue)
            {
                var programWithSideAndSlotDisplayString = this.stringResolver.Value.GetString("String.Common.ActiveProgramName.Format(Number.Side.Name)", locale);
                var sideDisplayString = this.stringResolver.Value.GetString("String.Common.SideHeader." + side.Value, locale);
                return string.Format(CultureInfo.InvariantCulture, programWithSideAndSlotDisplayString, programSlotDisplayString, sideDisplayString, this.GetProgramHeaderString(program?.Name, rationale?.Name, locale));
            }

            var programWithSlotDisplayString = this.stringResolver.Value.GetString("String.Common.ActiveProgramName.Format(Number.Name)", locale);
            return string.Format(CultureInfo.InvariantCulture, programWithSlotDisplayString, programSlotDisplayString, this.GetProgramHeaderString(program?.Name, rationale?.Name, locale));
        }

        /// <summary>
        /// Returns display string for rationale or empty string in case of not supported program id is given.
        /// </summary>
        /// <param name="rationale">Rationale object.</param>
        /// <param name="locale">The locale.</param>
        /// <returns>Display string.</returns>
        public string GetRationaleDisplayString(Rationale rationale, string locale = null)
        {
            if (rationale == null)
            {
                return string.Empty;
            }

            return this.stringResolver.Value.GetString("String.Common.Rationale." + rationale.Name, locale);
        }

        /// <summary>
        /// Get Program Header.
        /// </summary>
        /// <param name="program">Program name.</param>
        /// <param name="rationale">Rationale Name.</param>
        /// <param name="locale">The locale.</param>
        /// <returns>Program Header.</returns>
        public string GetProgramHeaderString(string program, string rationale, string locale = null)
        {
            // With the ZENTATRA toggle off, the old header keys carry a ".Header" suffix; with it on,
            // the plain program and rationale keys are used. The suffix is applied to both the
            // program key and the rationale key.
            string GetZENTATRAHeaderPostfix()
            {
                if (!this.featureTogglesConfiguration.Value.IsEnabled(FeatureName.ZentatraStrings))
                {
                    return ".Header";
                }

                return string.Empty;
            }

            if (program == null)
            {
                return string.Empty;
            }

            // Only general templates show a rationale. Any other template, or a missing rationale,
            // yields the program header alone.
            if (rationale == null || !this.IsGeneralProgram(program))
            {
                return this.stringResolver.Value.GetString(StringCommonProgram + program + GetZENTATRAHeaderPostfix(), locale);
            }

            // The resolved value is a composite format string with {0} for the program header and
            // {1} for the rationale header.
            var programWithRational = GetFeatureToggledStringCommand(FeatureName.ZentatraStrings, "String.Common.ProgramNameHeader.ZENTATRA.Format(Program.Rationale)", "String.Common.ProgramNameHeader.Format(Program.Rationale)", locale);

            return string.Format(CultureInfo.InvariantCulture, programWithRational, this.stringResolver.Value.GetString(StringCommonProgram + program + GetZENTATRAHeaderPostfix(), locale), this.stringResolver.Value.GetString("String.Common.Rationale." + rationale + GetZENTATRAHeaderPostfix(), locale));
        }

        /// <summary>
        /// Gets default custom label.
        /// </summary>
        /// <param name="programs">Programs.</param>
        /// <param name="locale">The locale.</param>
        /// <returns>Default program label.</returns>
        public string GetDefaultCustomLabel(Sideable<ProgramTemplate> programs, string locale = null)
        {
            // The first side that is not a shadow and has a name supplies the label; if no side
            // qualifies, an empty string is returned.
            var name = programs.AsEnumerable().FirstOrDefault(p => !p.IsShadow && p.Name != null)?.Name;
            if (string.IsNullOrEmpty(name))
            {
                return string.Empty;
            }

            var labelId = string.Format(CultureInfo.InvariantCulture, "String.Common.Program.CustomLabel.{0}", name);
            return this.stringResolver.Value.GetString(labelId, locale);
        }

        /// <summary>
        /// Returns the program and label string.
        /// </summary>
        /// <param name="slotDescription">The slot description.</param>
        /// <param name="locale">The locale.</param>
        /// <returns>Display string.</returns>
        public string GetProgramAndLabelString(SlotDescription slotDescription, string locale = null)
        {
            var programDisplayString = this.stringResolver.Value.GetString("String.Common.ActiveProgramName.Format(Number.Name)", locale);

            string slotKey = null;
            // Only these slots have a resource key. Any other slot falls back to its enum name,
            // which is shown untranslated.
            switch (slotDescription.SlotId)
            {
                case ProgramSlot.P1:
                    slotKey = "String.Common.ProgramSlot.Program1";
                    break;
                case ProgramSlot.P2:
                    slotKey = "String.Common.ProgramSlot.Program2";
                    break;
                case ProgramSlot.P3:
                    slotKey = "String.Common.ProgramSlot.Program3";
                    break;
                case ProgramSlot.P4:
                    slotKey = "String.Common.ProgramSlot.Program4";
                    break;
                case ProgramSlot.RemoteMic:
                    slotKey = "String.Common.Program.CustomLabel.RemoteMic1";
                    break;
                case ProgramSlot.TVBox:
                    slotKey = "String.Common.Program.CustomLabel.TVBox1";
                    break;
            }

            var slotName = slotKey != null ? this.stringResolver.Value.GetString(slotKey, locale) : slotDescription.SlotId.ToString();
            // The label is inserted as it stands and is not localized.
            return string.Format(CultureInfo.InvariantCulture, programDisplayString, slotName, slotDescription.Label);
        }

        /// <summary>
        /// Gets the programs display string.
        /// </summary>
        /// <param name="programs">The programs.</param>
        /// <param name="displayKeyPrefix">The display key prefix.</param>
        /// <returns>The display string.</returns>
        public string GetProgramsDisplayString(ProgramSlot[] programs, string displayKeyPrefix, string locale = null)
        {
            // With no slots, the bare prefix is resolved as a complete string and no formatting
            // takes place. A null array throws here.
            if (programs.Length == 0)
            {
                return this.stringResolver.Value.GetString(displayKeyPrefix, locale);
            }

            // Suffix with formatter for parameter count
            var formatSuffix = ".Format(" + string.Join(".", programs.Select((program, index) => "P" + (index + 1))) + ")";

            var formatString = this.stringResolver.Value.GetString($"{displayKeyPrefix}{formatSuffix}", locale);

            // Resolve program names for given ids
            var formatParameters = programs.Select(x => this.GetProgramSlotDisplayString(x, locale)).ToArray();

            // The array is passed as the params argument, so each slot name fills its own
            // placeholder.
            return string.Format(CultureInfo.InvariantCulture, formatString, formatParameters);
        }

        /// <summary>
        /// Gets a program name based on a program config. If no programs are in use, noProgramNameResolver is invoked if defined.
        /// </summary>
        /// <param name="config">program config.</param>
        /// <param name="index">index.</param>
        /// <param name="noProgramNameResolver">The no program name resolver.</param>
        /// <returns>returns based program config on programs.</returns>
        public string GetProgramName(Sideable<InstrumentPrograms> config, int index, Func<string> noProgramNameResolver = null)
        {
            // Each side may have a different number of programs. Index beyond both lists means
            // there is no program, and the resolver, or an empty string, is returned.
            var left = config.Left;
            var right = config.Right;
            if (left.Programs.Length <= index && right.Programs.Length <= index)
            {
                return noProgramNameResolver == null ? string.Empty : noProgramNameResolver();
            }
            else if (left.Programs.Length > index && right.Programs.Length > index)
            {
                var leftProgram = config.Left.Programs[index].ProgramValue;
                var rigthProgram = config.Right.Programs[index].ProgramValue;

                // When the left program is a shadow, the right side's program is shown, since the
                // shadow is calculated rather than fitted.
                var isShadow = leftProgram.IsShadow;

                // The rationale is passed as null, so the name is never combined with a rationale.
                return this.GetProgramDisplayString(isShadow ? rigthProgram : leftProgram, null, false);
            }
            else if (left.Programs.Length > index)
            {
                var program = config.Left.Programs[index].ProgramValue;
                return this.GetProgramDisplayString(program, null, false);
            }
            else
            {
                var program = config.Right.Programs[index].ProgramValue;
                return this.GetProgramDisplayString(program, null, false);
            }
        }

        /// <summary>
        /// Gets program string id based on program config.
        /// </summary>
        /// <param name="programConfig">The program config.</param>
        /// <returns>Returns StringID that represent on which program program config is based .Based on Target or General P1.</returns>
        public string GetProgramBasedOnLabelKey(ProgramConfig programConfig)
        {
            // A null config counts as based on P1 General; only a config that explicitly cannot be
            // based on P1 reports "based on target".
            if (programConfig != null && !programConfig.CanBeBasedOnP1)
            {
                return "String.ProgramManager.ProgramConfiguration.ProgramDetails.BasedOnTarget";
            }

            return "String.ProgramManager.ProgramConfiguration.ProgramDetails.BasedOnP1General";
        }

        /// <summary>
        /// Is general program.
        /// </summary>
        /// <param name="template">Program template.</param>
        /// <returns>True if General Program.</returns>
        public bool IsGeneralProgram(ProgramTemplate template)
        {
            return template != null && this.IsGeneralProgram(template.Name);
        }

        /// <summary>
        /// Is general program.
        /// </summary>
        /// <param name="programTemplate">Program template Name.</param>
        /// <returns>True if General Program.</returns>
        public bool IsGeneralProgram(string programTemplate)
        {
            return programTemplate != null && generalTemplates.Contains(programTemplate);
        }

        /// <summary>
        /// Is multi environment program.
        /// </summary>
        /// <param name="programTemplate">Program template Name.</param>
        /// <returns>True if multi environment program.</returns>
        public bool IsMultiEnvironmentProgram(string programTemplate)
        {
            return programTemplate != null && multiEnvironmentTemplates.Contains(programTemplate);
        }

        /// <summary>
        /// Gets the manual phone program templates.
        /// </summary>
        public IEnumerable<string> ManualPhoneTemplates => new[] { "PTM.Template.PhoneMic", "PTM.Template.PhoneCoil", "PTM.Template.PhoneMicCoil" };

        /// <summary>
        /// Check if template is manual phone program.
        /// </summary>
        /// <param name="template">template.</param>
        /// <returns>True if program is Manual phone.</returns>
        public bool IsManualPhone(ProgramTemplate template)
        {
            return template != null && this.ManualPhoneTemplates.Contains(template.Name);
        }

        /// <summary>
        /// Is auditorium program.
        /// </summary>
        /// <param name="template">Program template.</param>
        /// <returns>True if auditorium program.</returns>
        public bool IsAuditoriumProgram(ProgramTemplate template)
        {
            return template != null && auditoriumTemplates.Contains(template.Name);
        }

        /// <summary>
        /// Gets the telecoil program templates.
        /// </summary>
        public IEnumerable<string> TelecoilTemplates => new[] { "PTM.Template.AuditoriumCoil", "PTM.Template.AuditoriumMicCoil", "PTM.Template.AuditoriumMicCoilIndependent", "PTM.Template.PhoneCoil", "PTM.Template.PhoneMicCoil" };

        /// <summary>
        /// Is Coil program.
        /// </summary>
        /// <param name="template">Program template.</param>
        /// <returns>True if telecoil program.</returns>
        public bool IsCoilProgram(ProgramTemplate template)
        {
            return template != null && this.TelecoilTemplates.Contains(template.Name);
        }

        /// <summary>
        /// Gets whether program is Coil only.
        /// </summary>
        /// <param name="template">Program template object.</param>
        /// <returns>True if Coil only program.</returns>
        public bool IsCoilOnlyProgram(ProgramTemplate template)
        {
            return template != null && telecoilOnlyTemplates.Contains(template.Name);
        }

        /// <summary>
        /// Is music at home program.
        /// </summary>
        /// <param name="template">Program template.</param>
        /// <returns>True if music at home program.</returns>
        public bool IsMusicAtHomeProgram(ProgramTemplate template)
        {
            return template != null && musicAtHomeTemplates.Contains(template.Name);
        }

        /// <summary>
        /// Is music experience program.
        /// </summary>
        /// <param name="template">Program template.</param>
        /// <returns>True if music experience program.</returns>
        public bool IsMusicExperienceProgram(ProgramTemplate template)
        {
            // Unlike the array checks, this assumes Name is non-null when the template is present.
            return template != null && template.Name.Equals("PTM.Template.MusicExperience");
        }

        /// <summary>
        /// Is movie theater program.
        /// </summary>
        /// <param name="template">Program template.</param>
        /// <returns>True if movie theater program.</returns>
        public bool IsMovieTheaterProgram(ProgramTemplate template)
        {
            return template != null && template.Name.Equals("PTM.Template.MovieTheater");
        }

        /// <summary>
        /// Is live music program.
        /// </summary>
        /// <param name="template">Program template.</param>
        /// <returns>True if live music program.</returns>
        public bool IsLiveMusicProgram(ProgramTemplate template)
        {
            return template != null && template.Name.Equals("PTM.Template.LiveMusic");
        }

        /// <summary>
        /// Template is shadow.
        /// </summary>
        /// <param name="templateName">Template name 'PTM.Template.ShadowCalculated' indicates shadow template.</param>
        /// <returns>True if shadow template.</returns>
        public bool IsShadowProgram(string templateName)
        {
            return templateName != null && templateName.Equals("PTM.Template.ShadowCalculated");
        }

        /// <summary>
        /// Tinnitus program in active tinnitus program slot.
        /// </summary>
        /// <param name="sessionId">Session Identifier.</param>
        /// <param name="programSlot">Program slot.</param>
        /// <returns>True if active tinnitus program slot equals given program slot.</returns>
        public bool IsTinnitusEnabled(string sessionId, ProgramSlot programSlot)
        {
            // The slot list is requested twice, so the call should give the same result both times
            // for a session.
            if (this.tinnitusSupport.Value.GetActiveTinnitusProgramSlots(sessionId).IsNullOrEmpty())
            {
                return false;
            }

            return this.tinnitusSupport.Value.GetActiveTinnitusProgramSlots(sessionId).Contains(programSlot);
        }

        /// <summary>
        /// Checks if microphone is available in program.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <param name="programSlot">The program slot, default null.</param>
        /// <param name="useCrosMode">If cros mode view setting should be used.</param>
        /// <returns>True if microphone can be used in program.</returns>
        public bool IsMicrophoneAvailableInProgram(string sessionId, ProgramSlot programSlot = ProgramSlot.Undefined, bool useCrosMode = true)
        {
            // A microphone muted by tinnitus settings overrides everything else.
            if (this.tinnitusSupport.Value.IsMicrophoneMuted(sessionId, programSlot))
            {
                return false;
            }

            // Undefined means the currently active program is checked instead of a given slot.
            var programTemplate = programSlot == ProgramSlot.Undefined
                ? ProgramManagerHelper.GetActiveProgramTemplate(this.programManager.Value, sessionId)
                : ProgramManagerHelper.GetProgramTemplate(this.programManager.Value, sessionId, programSlot);

            // Coil-only templates pick up sound through the telecoil alone, so the microphone is
            // unavailable.
            if (this.IsCoilOnlyProgram(programTemplate))
            {
                return false;
            }

            if (useCrosMode && this.selectionSupport.Value.IsMonaural &&
                (this.crosSupport.Value.IsCrosReceiverAndCrosMode(sessionId, programSlot) ||
                 this.crosSupport.Value.IsCrosSelectedAndCrosMode(
                     sessionId,
                     this.selectionSupport.Value.AvailableSides.Single(),
                     programSlot)))
            {
                return false;
            }

            return true;
        }

        /// <inheritdoc/>
        public bool IsLedIndicationSupportedByProgram(ProgramTemplate programTemplate, InstrumentKey instrumentKey)
        {
            var instrumentId = instrumentKey.InstrumentId;
            if (programTemplate == null)
            {
                return false;
            }

            // LED indication is restricted only for coil programs; every other non-null template
            // supports it.
            if (this.IsCoilProgram(programTemplate))
            {
                // When coil program and hipc is null --> don't show led
                if (instrumentId == null)
                {
                    return false;
                }

                // Not supported for generation 5 and later instruments
                var hipcGen = instrumentKey.GetGeneration();
                // Instrument generations with a major version of 5 or higher return false.
                return hipcGen.Major < 5;
            }

            return true;
        }

        /// <summary>
        /// Return feature toggled string. If feature is not enabled, returns default string.
        /// </summary>
        /// <param name="featureName">Name of the feature that the string is part of.</param>
        /// <param name="featureString">Feature flag string.</param>
        /// <param name="defaultString">Default string.</param>
        /// <param name="locale">Locale.</param>
        /// <returns>String from feature toggled string has precedence over defaultString.</returns>
        private string GetFeatureToggledStringCommand(FeatureName featureName, string featureString, string defaultString, string locale = null)
        {
            string resultString = null;
            if (this.featureTogglesConfiguration.Value.IsEnabled(featureName))
            {
                // TryGetString leaves resultString null when the key is missing, so an enabled
                // toggle whose string is absent still falls back to the default key below.
                this.stringResolver.Value.TryGetString(featureString, locale, out resultString);
            }

            // The toggled string wins only when the feature is enabled and its key resolves;
            // otherwise the default key is always resolved.
            return resultString ?? this.stringResolver.Value.GetString(defaultString, locale);
        }
    }
}
