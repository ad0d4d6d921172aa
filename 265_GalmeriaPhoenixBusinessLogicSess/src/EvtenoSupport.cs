/*
 * Translates Evteno data between the data-provider types and the types resolved in this namespace.
 * Status values pass from one enum to the other by member name, with a fallback for names that
 * don't match. Localized fitting information goes the other way through Convert, which builds a
 * result with a fixed layout. It has a common array of four entries, an eight-entry array for
 * every StrictSide value, and a four-entry array for each program of each side, filled by
 * GetSideInformation and GetProgramInformation. Every slot is present whether or not the input has
 * matching text, and an absent item gives an entry whose Information is null.
 */
namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider;

    /// <summary>
    /// Contains helper methods supporting conversion between service layer and business layer.
    /// </summary>
    internal static class EvtenoSupport
    {
        /// <summary>
        /// Copies the session id unchanged and converts only the status; see ConvertEvtenoStatus for
        /// how unknown values are handled.
        /// </summary>
        internal static EvtenoInfo ConvertEvtenoInfo(Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider.EvtenoInfo evtenoInfo)
        {
            // A null evtenoInfo throws NullReferenceException here, since the properties are read
            // without a guard.
            return new EvtenoInfo() { SessionId = evtenoInfo.SessionId, EvtenoStatus = ConvertEvtenoStatus(evtenoInfo.EvtenoStatus) };
        }

        /// <summary>
        /// Matches members by name: the source value's ToString text is parsed into the target
        /// enum, case-sensitively. A name that exists only in the source enum fails the parse and
        /// becomes Success, so that state reads as success downstream. A source value with no named
        /// member formats as its number, and TryParse accepts numeric text, so that number passes
        /// through as an unnamed target value instead of falling back.
        /// </summary>
        internal static EvtenoStatus ConvertEvtenoStatus(Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider.EvtenoStatus evtenoStatus)
        {
            if (!Enum.TryParse<EvtenoStatus>(evtenoStatus.ToString(), out EvtenoStatus result))
            {
                result = EvtenoStatus.Success;
            }

            return result;
        }

        internal static Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider.EvtenoLocalizedInformation Convert(LocalizedFittingInformation localizedInformation)
        {
            // Both Sideable containers are created here because the loops below fill them side by
            // side with Assign.
            EvtenoLocalizedInformation evtenoInformation = new EvtenoLocalizedInformation()
            {
                Information = new Sideable<Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider.LocalizedEvtenoInformation[]>(),
                ProgramInformation = new Sideable<Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider.LocalizedEvtenoInformation[][]>(),
            };

            List<Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider.LocalizedEvtenoInformation> commonInformation = new List<Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider.LocalizedEvtenoInformation>();

            // Each lookup takes the first item of the wanted type, skipping null items through the
            // null-conditional, so later duplicates are ignored. If nothing matches, the entry is
            // still added with null Information, so the common array always has these four entries
            // in this order. Example: a CommonInformation holding only a PsapVersion item yields
            // four entries, the first carrying its text and the other three null. A null
            // localizedInformation or a null CommonInformation throws before any entry is built.
            var localizedInformationPart = localizedInformation.CommonInformation.FirstOrDefault(i => i?.InformationType == LocalizedInformationType.PsapVersion);
            commonInformation.Add(new Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider.LocalizedEvtenoInformation() { InformationType = LocalizedEvtenoInformationType.PsapVersion, Information = localizedInformationPart?.Information });

            localizedInformationPart = localizedInformation.CommonInformation.FirstOrDefault(i => i?.InformationType == LocalizedInformationType.LocalizedHearingDeviceSettingsSummary);
            commonInformation.Add(new Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider.LocalizedEvtenoInformation() { InformationType = LocalizedEvtenoInformationType.LocalizedHearingDeviceSettingsSummary, Information = localizedInformationPart?.Information });

            localizedInformationPart = localizedInformation.CommonInformation.FirstOrDefault(i => i?.InformationType == LocalizedInformationType.LocalLifestyleAdviceReduceEnvironmentNoise);
            commonInformation.Add(new Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider.LocalizedEvtenoInformation() { InformationType = LocalizedEvtenoInformationType.LocalLifestyleAdviceReduceEnvironmentNoise, Information = localizedInformationPart?.Information });

            localizedInformationPart = localizedInformation.CommonInformation.FirstOrDefault(i => i?.InformationType == LocalizedInformationType.LocalizedMaskingSignalMessage);
            commonInformation.Add(new Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider.LocalizedEvtenoInformation() { InformationType = LocalizedEvtenoInformationType.LocalizedMaskingSignalMessage, Information = localizedInformationPart?.Information });

            evtenoInformation.CommonInformation = commonInformation.ToArray();

            // Enum.GetValues covers every defined StrictSide value, so each side gets its
            // eight-entry array even when its input has no matching items.
            foreach (StrictSide side in Enum.GetValues(typeof(StrictSide)))
            {
                evtenoInformation.Information.Assign(side, GetSideInformation(localizedInformation, side));
            }

            foreach (StrictSide side in Enum.GetValues(typeof(StrictSide)))
            {
                // The null-conditional chain turns a missing program list for a side into zero
                // programs, so that side gets an empty array, not null. Example: two programs on
                // one side and none on the other produce a two-element jagged array and an empty
                // one. Each program keeps its input index.
                int amount = localizedInformation?.ProgramInformation?.Value(side)?.Length ?? 0;
                Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider.LocalizedEvtenoInformation[][] programInformation = new Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider.LocalizedEvtenoInformation[amount][];
                for (int programIndex = 0; programIndex < amount; programIndex++)
                {
                    programInformation[programIndex] = GetProgramInformation(localizedInformation, side, programIndex);
                }

                evtenoInformation.ProgramInformation.Assign(side, programInformation);
            }

            return evtenoInformation;
        }

        /// <summary>
        /// Builds the four entries for one program of one side, in a fixed order. Callers must pass
        /// an index below that side's program count and a non-null program array at that index,
        /// because FirstOrDefault throws on a null source. The program array is indexed again for
        /// each lookup, and the same first-match and null-Information rules as the common entries
        /// apply.
        /// </summary>
        private static Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider.LocalizedEvtenoInformation[] GetProgramInformation(LocalizedFittingInformation localizedInformation, StrictSide side, int programIndex)
        {
            List<Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider.LocalizedEvtenoInformation> programInformation = new List<Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider.LocalizedEvtenoInformation>();

            var localizedInformationPart = localizedInformation.ProgramInformation.Value(side)[programIndex].FirstOrDefault(i => i?.InformationType == LocalizedInformationType.LocalLifestyleAdviceListeningEnvironments);
            programInformation.Add(new Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider.LocalizedEvtenoInformation() { InformationType = LocalizedEvtenoInformationType.LocalLifestyleAdviceListeningEnvironments, Information = localizedInformationPart?.Information });

            localizedInformationPart = localizedInformation.ProgramInformation.Value(side)[programIndex].FirstOrDefault(i => i?.InformationType == LocalizedInformationType.LocalLifestyleAdviceTakeOffHearingDevice);
            programInformation.Add(new Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider.LocalizedEvtenoInformation() { InformationType = LocalizedEvtenoInformationType.LocalLifestyleAdviceTakeOffHearingDevice, Information = localizedInformationPart?.Information });

            localizedInformationPart = localizedInformation.ProgramInformation.Value(side)[programIndex].FirstOrDefault(i => i?.InformationType == LocalizedInformationType.LocalLifestyleAdviceEarMolds);
            programInformation.Add(new Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider.LocalizedEvtenoInformation() { InformationType = LocalizedEvtenoInformationType.LocalLifestyleAdviceEarMolds, Information = localizedInformationPart?.Information });

            localizedInformationPart = localizedInformation.ProgramInformation.Value(side)[programIndex].FirstOrDefault(i => i?.InformationType == LocalizedInformationType.LocalizedModificationsSummary);
            programInformation.Add(new Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider.LocalizedEvtenoInformation() { InformationType = LocalizedEvtenoInformationType.LocalizedModificationsSummary, Information = localizedInformationPart?.Information });

            return programInformation.ToArray();
        }

        /// <summary>
        /// Builds the eight entries for one side in a fixed order, using the same first-match rule:
        /// null items are skipped, duplicates after the first are ignored, and a missing type gives
        /// an entry with null Information. Information.Value(side) must return a non-null sequence,
        /// since FirstOrDefault throws on a null source.
        /// </summary>
        private static Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider.LocalizedEvtenoInformation[] GetSideInformation(LocalizedFittingInformation localizedInformation, StrictSide side)
        {
            List<Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider.LocalizedEvtenoInformation> sideInformation = new List<Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider.LocalizedEvtenoInformation>();

            var localizedInformationPart = localizedInformation.Information.Value(side).FirstOrDefault(i => i?.InformationType == LocalizedInformationType.RemainingAainPeriod);
            sideInformation.Add(new Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider.LocalizedEvtenoInformation() { InformationType = LocalizedEvtenoInformationType.RemainingAainPeriod, Information = localizedInformationPart?.Information });

            localizedInformationPart = localizedInformation.Information.Value(side).FirstOrDefault(i => i?.InformationType == LocalizedInformationType.HearingDeviceVersion);
            sideInformation.Add(new Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider.LocalizedEvtenoInformation() { InformationType = LocalizedEvtenoInformationType.HearingDeviceVersion, Information = localizedInformationPart?.Information });

            localizedInformationPart = localizedInformation.Information.Value(side).FirstOrDefault(i => i?.InformationType == LocalizedInformationType.RemoteControlVersion);
            sideInformation.Add(new Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider.LocalizedEvtenoInformation() { InformationType = LocalizedEvtenoInformationType.RemoteControlVersion, Information = localizedInformationPart?.Information });

            localizedInformationPart = localizedInformation.Information.Value(side).FirstOrDefault(i => i?.InformationType == LocalizedInformationType.ProductFamilyName);
            sideInformation.Add(new Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider.LocalizedEvtenoInformation() { InformationType = LocalizedEvtenoInformationType.ProductFamilyName, Information = localizedInformationPart?.Information });

            localizedInformationPart = localizedInformation.Information.Value(side).FirstOrDefault(i => i?.InformationType == LocalizedInformationType.HearingDeviceModelName);
            sideInformation.Add(new Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider.LocalizedEvtenoInformation() { InformationType = LocalizedEvtenoInformationType.HearingDeviceModelName, Information = localizedInformationPart?.Information });

            localizedInformationPart = localizedInformation.Information.Value(side).FirstOrDefault(i => i?.InformationType == LocalizedInformationType.HearingDeviceSerialNumber);
            sideInformation.Add(new Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider.LocalizedEvtenoInformation() { InformationType = LocalizedEvtenoInformationType.HearingDeviceSerialNumber, Information = localizedInformationPart?.Information });

            localizedInformationPart = localizedInformation.Information.Value(side).FirstOrDefault(i => i?.InformationType == LocalizedInformationType.RemoteControlModelName);
            sideInformation.Add(new Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider.LocalizedEvtenoInformation() { InformationType = LocalizedEvtenoInformationType.RemoteControlModelName, Information = localizedInformationPart?.Information });

            localizedInformationPart = localizedInformation.Information.Value(side).FirstOrDefault(i => i?.InformationType == LocalizedInformationType.RemoteControlSerialNumber);
            sideInformation.Add(new Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider.LocalizedEvtenoInformation() { InformationType = LocalizedEvtenoInformationType.RemoteControlSerialNumber, Information = localizedInformationPart?.Information });

            // The array always has eight entries, matching the Add calls above, however many items
            // the input held.
            return sideInformation.ToArray();
        }
    }
}
