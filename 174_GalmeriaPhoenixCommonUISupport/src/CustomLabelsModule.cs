/*
 * Keeps each program slot's custom label in the fitting session filled with a locale-specific
 * default whenever the label is blank or still equals a generated default. The UI-thread event
 * handlers and SetCustomLabel all lead into the array-based UpdateDefaultCustomLabelsForLocale.
 * That method reads the current configuration, flags user labels that equal a generated default,
 * and regenerates those defaults with translated index suffixes for duplicates. It writes the
 * result back to the program manager only when asked, so GetCustomLabelsForLocale can run the same
 * path to preview labels in another locale. Every service is held as a Lazy and resolved on first
 * use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.Composition;


namespace Galmeria.Phoenix.CommonUI.Support
{
    [Export(typeof(ICustomLabels), typeof(IPhoenixModule), IsSingleton = true)]
    public class CustomLabelsModule : Module, ICustomLabels, ILoggable
    {
        private readonly Lazy<IProvideFittingSession> provideFittingSession;
        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IPhoenixStringResolver> phoenixStringResolver;
        private readonly Lazy<IProgramInfoProvider> programInfoProvider;
        /// <summary>
        /// Optional import, so this can be null; the Logging property then returns null through the
        /// null-conditional access.
        /// </summary>
        private readonly Lazy<ILogging<CustomLabelsModule>> logging;

        public ILogging Logging
        {
            get { return logging?.Value; }
        }

        /// <summary>
        /// A null operation counts as not cancelled, so only an explicit CancelAll suppresses the
        /// label update.
        /// </summary>
        private static bool CancelUpdateLabels(ProgramManagerOperation? programManagerOperation)
        {
            return programManagerOperation.HasValue && programManagerOperation.Value == ProgramManagerOperation.CancelAll;
        }

        [ImportingConstructor]
        public CustomLabelsModule(IModuleSupport moduleSupport,
                                  Lazy<IProgramManager> programManager,
                                  Lazy<ISelectionSupport> selectionSupport,
                                  Lazy<IProvideFittingSession> provideFittingSession,
                                  Lazy<IPhoenixStringResolver> phoenixStringResolver,
                                  Lazy<IProgramInfoProvider> programInfoProvider,
                                  [Instance(IsOptional = true)] Lazy<ILogging<CustomLabelsModule>> logging = null)
            : base(moduleSupport)
        {
            this.logging = logging;
            this.programManager = programManager;
            this.selectionSupport = selectionSupport;
            this.provideFittingSession = provideFittingSession;
            this.phoenixStringResolver = phoenixStringResolver;
            this.programInfoProvider = programInfoProvider;
        }

        /// <summary>
        /// All three handlers are delivered on the UI thread, so label regeneration and session
        /// writes happen there.
        /// </summary>
        public override void Initialize()
        {
            SubscribeToEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged, EventThread.UIThread);
            SubscribeToEvent<ApplicationLanguageChangedEvent>(OnLanguageChanged, EventThread.UIThread);
            SubscribeToEvent<ReprescriptionCompletedEvent>(OnReprescriptionCompleted, EventThread.UIThread);
        }

        /// <summary>
        /// A null or whitespace label means revert to the default: it is stored as an empty string
        /// with IsLabelDefault set, and the regeneration below fills it in.
        /// </summary>
        public void SetCustomLabel(ProgramSlot programSlot, string label, string comment = null, string additionalExplanation = null)
        {
            var isLabelDefault = string.IsNullOrWhiteSpace(label);

                var slotDescription = new SlotDescription
                {
                    IsLabelDefault = isLabelDefault,
                    Comment = comment,
                    AdditionalExplanationForClient = additionalExplanation,
                    Label = isLabelDefault ? string.Empty : label,
                    SlotId = programSlot
                };

                // Merges this description into the session's list and regenerates defaults in
                // place on the same object, so the description written on the next line already
                // carries the generated label when an instrument is present; with no instrument it
                // is written with an empty label.
                UpdateSlotDescriptionForLocale(slotDescription, provideFittingSession.Value.SessionId, null);
                programManager.Value.SetSlotDescriptions(provideFittingSession.Value.SessionId, new[] { slotDescription });
        }

        public void UpdateDefaultCustomLabels(string sessionId)
        {
            UpdateDefaultCustomLabelsForLocale(true, null, sessionId);
        }

        private void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e)
        {
            using (this.Log().CreatePerformanceSensor("EventHandler", $"{nameof(ProgramManagerStateChangedEvent)}+{nameof(CustomLabelsModule)}"))
            {
                // Regeneration is skipped when only the active program switched or when the
                // operation was CancelAll.
                if (!e.IsActiveProgramChanged && !CancelUpdateLabels(e.ProgramManagerOperation))
                {
                    UpdateDefaultCustomLabels(e.FittingSessionId);
                }
            }
        }

        protected void OnLanguageChanged(ApplicationLanguageChangedEvent eventArgs)
        {
            using (this.Log().CreatePerformanceSensor("EventHandler", $"{nameof(ApplicationLanguageChangedEvent)}+{nameof(CustomLabelsModule)}"))
            {
                UpdateDefaultCustomLabels(provideFittingSession.Value.SessionId);
            }
        }

        private void OnReprescriptionCompleted(ReprescriptionCompletedEvent eventArgs)
        {
            using (this.Log().CreatePerformanceSensor("EventHandler", $"{nameof(ReprescriptionCompletedEvent)}+{nameof(CustomLabelsModule)}"))
            {
                // Only a represcription caused by the bilateral flag triggers regeneration; other
                // causes are ignored.
                if (eventArgs.CompletedResult.Cause == ReprescriptionCause.BilateralFlag)
                {
                    UpdateDefaultCustomLabels(provideFittingSession.Value.SessionId);
                }
            }
        }

        /// <summary>
        /// Computes labels for the given locale without writing slot descriptions or the default
        /// label to the session.
        /// </summary>
        public SlotDescription[] GetCustomLabelsForLocale(string locale)
        {
            return UpdateDefaultCustomLabelsForLocale(false, locale, this.provideFittingSession.Value.SessionId);
        }

        private SlotDescription[] UpdateDefaultCustomLabelsForLocale(bool updateInSession, string locale, string sessionId)
        {
            return UpdateDefaultCustomLabelsForLocale(programManager.Value.GetSlotDescriptions(sessionId, false), updateInSession, locale, sessionId);
        }

        /// <summary>
        /// Does nothing when no instrument is selected; otherwise it replaces the entry with the
        /// same SlotId or appends a new one, then regenerates and writes the whole set.
        /// </summary>
        private void UpdateSlotDescriptionForLocale(SlotDescription slotDescription, string sessionId, string locale)
        {
            if (!selectionSupport.Value.HasAnyInstrument)
            {
                return;
            }

            var slotDescriptions = programManager.Value.GetSlotDescriptions(sessionId, false).ToList();
            var index = slotDescriptions.FindIndex(description => description.SlotId == slotDescription.SlotId);

            if (index >= 0)
            {
                slotDescriptions[index] = slotDescription;
            }
            else
            {
                slotDescriptions.Add(slotDescription);
            }

            UpdateDefaultCustomLabelsForLocale(slotDescriptions.ToArray(), true, locale, sessionId);
        }

        /// <summary>
        /// UpdateIsLabelDefault must run first so that a user label equal to a generated default,
        /// including one with an index suffix, is treated as a default and re-translated for the
        /// new locale.
        /// </summary>
        private SlotDescription[] UpdateDefaultCustomLabelsForLocale(SlotDescription[] slotDescriptions, bool updateInSession, string locale, string sessionId)
        {
            Sideable<InstrumentPrograms> currentConfiguration = programManager.Value.GetCurrentConfiguration(sessionId);

            UpdateIsLabelDefault(slotDescriptions, locale, currentConfiguration);

            // This is a lazy query, evaluated again by Any, Except and UpdateDefaultNames; the
            // selection stays the same because labels change only inside UpdateDefaultNames.
            IEnumerable<SlotDescription> descriptionsToChange = slotDescriptions.Where(slotDescription => String.IsNullOrEmpty(slotDescription.Label) || slotDescription.IsLabelDefault);

            if (updateInSession)
            {
                // The session's default-label string is refreshed before the early return, so a
                // language change updates it even when no slot needs a new label.
                programManager.Value.SetDefaultLabel(sessionId, phoenixStringResolver.Value.GetString("String.Common.Program.CustomLabel.Default", locale));
            }

            if (!descriptionsToChange.Any())
            {
                return slotDescriptions;
            }

            // remove all descriptions to change
            List<SlotDescription> result = new List<SlotDescription>();
            // Unchanged descriptions come first and regenerated ones after, so the order can
            // change: for user A, empty B and default C, the result is [A, B', C'].
            result.AddRange(slotDescriptions.Except(descriptionsToChange));

            // add changed description
            result.AddRange(UpdateDefaultNames(descriptionsToChange, locale, currentConfiguration));

            if (updateInSession)
            {
                programManager.Value.SetSlotDescriptions(sessionId, result.ToArray());
            }

            return result.ToArray();
        }

        /// <summary>
        /// Overwrites each given description in place with its default label, then groups equal
        /// labels in order of first appearance. Groups of two or more get the format template
        /// applied with translated indices 1..n. For example, three slots defaulting to the same
        /// name become that name with Index.1, Index.2 and Index.3, while a lone slot keeps the
        /// plain name.
        /// </summary>
        private IEnumerable<SlotDescription> UpdateDefaultNames(IEnumerable<SlotDescription> slotDescriptions, String locale, Sideable<InstrumentPrograms> programConfiguration)
        {
            List<SlotDescription> result = new List<SlotDescription>();
            if (!slotDescriptions.Any())
            {
                return result;
            }

            List<SlotDescription> available = slotDescriptions.ToList();

            // update all descriptions
            foreach (SlotDescription sd in available)
            {
                SetDefaultCustomLabelForLocale(sd, locale, programConfiguration);
            }

            // set labels to make them unique
            while (available.Count > 0)
            {
                string rootLabel = available.First().Label;
                SlotDescription[] sameLabel = available.Where(sd => sd.Label == rootLabel).ToArray();
                // Removing the whole group guarantees progress, because each pass removes at least
                // the first item.
                available.RemoveAll(sd => sameLabel.Contains(sd));

                if (sameLabel.Length > 1)
                {
                    var template = phoenixStringResolver.Value.GetString("String.ProgramAssignment.CustomLabel.Format(ProgramName.Index)", locale);
                    for (int i = 0; i < sameLabel.Length; i++)
                    {
                        var translation = phoenixStringResolver.Value.GetString("String.ProgramAssignment.CustomLabel.Index." + (i + 1).ToString(), locale);
                        var label = string.Format(CultureInfo.CurrentCulture, template, sameLabel[i].Label, translation);
                        sameLabel[i].Label = label;
                    }
                }
                result.AddRange(sameLabel);
            }

            return result;
        }

        /// <summary>
        /// Flags non-empty user labels that equal what would be generated. First it builds fresh
        /// SlotId-only copies and runs them through UpdateDefaultNames, so duplicate suffixes
        /// match, and flags each original whose label equals its copy. The originals are never
        /// relabelled here. Any labels still unflagged are then compared against their own slot's
        /// plain default and against that default with each translated index.
        /// </summary>
        private void UpdateIsLabelDefault(SlotDescription[] slotDescriptions, string locale, Sideable<InstrumentPrograms> programConfiguration)
        {
            IEnumerable<SlotDescription> descriptionsToChange = slotDescriptions
                                                                .Where(sd => !sd.IsLabelDefault && !String.IsNullOrEmpty(sd.Label))
                                                                .Select(sd => new SlotDescription() { SlotId = sd.SlotId });

            if (!descriptionsToChange.Any())
            {
                return;
            }

            IEnumerable<SlotDescription> defaultLabels = UpdateDefaultNames(descriptionsToChange, locale, programConfiguration);
            slotDescriptions
                .Where(sd => defaultLabels.Any(dl => dl.SlotId == sd.SlotId && dl.Label == sd.Label))
                .ForEach(sd => sd.IsLabelDefault = true);

            // Check the scenario where a non-changed description IS, in fact, the default label
            foreach (SlotDescription sd in slotDescriptions.Where(sd => !sd.IsLabelDefault && !String.IsNullOrEmpty(sd.Label)))
            {
                var defaultLabel = GetDefaultCustomLabelForLocale(sd, locale, programConfiguration);
                if (sd.Label == defaultLabel)
                {
                    sd.IsLabelDefault = true;
                }
                else if (sd.Label.StartsWith(defaultLabel))
                {
                    // the description might be a default plus a translated count:  (label=defaultlabel  or  label=defaultlabel (A) )
                    var template = phoenixStringResolver.Value.GetString("String.ProgramAssignment.CustomLabel.Format(ProgramName.Index)", locale);
                    // Indices are tried up to the larger MaxSlotCount of the first and last
                    // entries in the sideable. For example, with 4 and 6, a label using Index.5
                    // can still match.
                    var maxCount = Math.Max(programConfiguration.AsEnumerable().First().MaxSlotCount, programConfiguration.AsEnumerable().Last().MaxSlotCount);
                    for (int i = 0; i < maxCount; i++)
                    {
                        var translation = phoenixStringResolver.Value.GetString("String.ProgramAssignment.CustomLabel.Index." + (i + 1).ToString(), locale);
                        var label = string.Format(CultureInfo.CurrentCulture, template, defaultLabel, translation);
                        if (sd.Label == label)
                        {
                            sd.IsLabelDefault = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Special slots use the SlotId text as the template name on both sides. Other slots look
        /// up each side's program template by index, and either side may come back null before the
        /// provider builds the label.
        /// </summary>
        private string GetDefaultCustomLabelForLocale(SlotDescription slotDescription, string locale, Sideable<InstrumentPrograms> programConfiguration)
        {
            var programTemplateSideable = new Sideable<ProgramTemplate>();
            if (ProgramManagerHelper.IsSpecialProgramSlot(slotDescription.SlotId))
            {
                programTemplateSideable.Left = new ProgramTemplate { Name = slotDescription.SlotId.ToString() };
                programTemplateSideable.Right = new ProgramTemplate { Name = slotDescription.SlotId.ToString() };
            }
            else
            {
                int index = ProgramManagerHelper.ToProgramIndex(slotDescription.SlotId);
                programTemplateSideable.Left = GetProgramTemplate(programConfiguration, StrictSide.Left, index);
                programTemplateSideable.Right = GetProgramTemplate(programConfiguration, StrictSide.Right, index);
            }

            return programInfoProvider.Value.GetDefaultCustomLabel(programTemplateSideable, locale);
        }

        private void SetDefaultCustomLabelForLocale(SlotDescription slotDescription, string locale, Sideable<InstrumentPrograms> programConfiguration)
        {
            slotDescription.Label = GetDefaultCustomLabelForLocale(slotDescription, locale, programConfiguration);
            slotDescription.IsLabelDefault = true;
        }

        /// <summary>
        /// Returns null when the configuration or side is missing, the program list is absent, or
        /// the index is not below its length; otherwise it returns that program's ProgramValue,
        /// which may itself be null.
        /// </summary>
        private static ProgramTemplate GetProgramTemplate(Sideable<InstrumentPrograms> programConfiguration, StrictSide side, int programIndex)
        {
            var configuration = programConfiguration?.Value(side)?.Programs;

            if (configuration == null || configuration.Length <= programIndex)
            {
                return null;
            }

            return configuration[programIndex]?.ProgramValue;
        }
    }
}
