/*
 * Provides yes/no checks over a HipcConfiguration's push-button, control-wheel and NearLink radio
 * values, plus getters and setters for named string and double entries in each side's HIProdRegs
 * of a SessionData, both in general units and in per-program units. Every lookup goes side, then
 * unit by Name, then entry by Name, and uses the first match except in
 * GetTinnitusVcEnableProperties. Sideable overloads call the single-side overload once for Left
 * and once for Right. Bulk setters loop over sides and program arrays and OR together the
 * single-entry results, so callers learn whether anything changed. Setters change the stored
 * entries in place and return false when the entry is missing or already holds the value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine
{
    internal static class ValidateSettingsHelper
    {
        /// <summary>
        /// True only for the Single value; Double and SingleAndDouble do not match, so use
        /// HasAnyPushButton to accept any button.
        /// </summary>
        internal static bool HasSinglePushButton(this HipcConfiguration instrumentId)
        {
            return instrumentId.PushButton() == DataConstants.HIPC.PushButton.Single;
        }

        /// <summary>
        /// Unlike HasSinglePushButton, this also requires ControlWheel to be None, so a Single push
        /// button with a Digital wheel returns false.
        /// </summary>
        internal static bool HasSinglePushButtonOnly(this HipcConfiguration instrumentId)
        {
            return instrumentId.PushButton() == DataConstants.HIPC.PushButton.Single && instrumentId.ControlWheel() == DataConstants.HIPC.ControlWheel.None;
        }

        /// <summary>
        /// Only DigitalWithStopPoints matches; a plain Digital wheel returns false.
        /// </summary>
        internal static bool HasWheelWithStopPoints(this HipcConfiguration instrumentId)
        {
            return instrumentId.ControlWheel() == DataConstants.HIPC.ControlWheel.DigitalWithStopPoints;
        }

        internal static bool HasAnyLocalControl(this HipcConfiguration instrumentId)
        {
            // Defined as the negation of HasNoLocalControl, so a push button or a wheel other than
            // None is enough to make this true.
            return !HasNoLocalControl(instrumentId);
        }

        internal static bool HasNoLocalControl(this HipcConfiguration instrumentId)
        {
            // Both controls must be None; a single present control makes this false.
            return instrumentId.PushButton() == DataConstants.HIPC.PushButton.None && instrumentId.ControlWheel() == DataConstants.HIPC.ControlWheel.None;
        }

        internal static bool HasAnyPushButton(this HipcConfiguration instrumentId)
        {
            // Accepts Single, Double, SingleAndDouble and any other value that is not None.
            return instrumentId.PushButton() != DataConstants.HIPC.PushButton.None;
        }

        internal static bool HasDoublePushButton(this HipcConfiguration instrumentId)
        {
            return instrumentId.PushButton() == DataConstants.HIPC.PushButton.Double;
        }

        internal static bool HasSingleAndDoublePushButton(this HipcConfiguration instrumentId)
        {
            // Matches only the combined SingleAndDouble value, not a configuration that has only
            // Single or only Double.
            return instrumentId.PushButton() == DataConstants.HIPC.PushButton.SingleAndDouble;
        }

        internal static bool HasControlWheelAndSinglePushButton(this HipcConfiguration instrumentId)
        {
            // Requires the plain Digital wheel; DigitalWithStopPoints does not satisfy it, and the
            // next method covers that case.
            return instrumentId.ControlWheel() == DataConstants.HIPC.ControlWheel.Digital && instrumentId.PushButton() == DataConstants.HIPC.PushButton.Single;
        }

        internal static bool HasControlWheelWithStopPointsAndSinglePushButton(this HipcConfiguration instrumentId)
        {
            return instrumentId.ControlWheel() == DataConstants.HIPC.ControlWheel.DigitalWithStopPoints && instrumentId.PushButton() == DataConstants.HIPC.PushButton.Single;
        }

        internal static bool HasNearLink(this HipcConfiguration instrumentId)
        {
            // Any radio value other than None counts as present.
            return instrumentId.NearLinkRadio() != DataConstants.HIPC.NearlinkRadio.None;
        }

        /// <summary>
        /// Returns true as soon as one selected program among X1..X4 on the given side has the
        /// signal-generator entry of its tinnitus sound unit equal to On.
        /// </summary>
        internal static bool IsTinnitusOnInAnyProgram(SessionData sessionData, StrictSide side)
        {
            // Only these four program ids are examined; other programs in the selection are
            // ignored.
            ProgramId[] tinnitusPrograms = { ProgramId.X1, ProgramId.X2, ProgramId.X3, ProgramId.X4 };
            // Program ids come from the instrument selection, so a program that exists in the prod
            // regs but is not selected is never checked.
            IEnumerable<ProgramId> enabledTinnitusPrograms = sessionData.InstrumentSelection.Value(side).Programs.ProgramSetups
                                                                                  .Where(ps => tinnitusPrograms.Contains(ps.ProgramId))
                                                                                  .Select(ps => ps.ProgramId);

            ProgramProdRegs[] programProdRegs = sessionData.HISystemConfiguration.HIProdRegs.Value(side).ProgramUnits;

            foreach (ProgramId programId in enabledTinnitusPrograms)
            {
                // Each step is null-conditional, so a missing program, unit or entry yields null,
                // which never equals On, and that program is skipped instead of throwing.
                ProgramProdRegs program = programProdRegs.FirstOrDefault(pu => pu.ProgramId == programId);
                ProdRegsUnit tinnitusSoundUnit = program?.ProgramUnits.FirstOrDefault(pu => pu.Name == DataConstants.HI.TinnitusSound);
                StringProdRegs signalGenerationOnProdRegs = tinnitusSoundUnit?.StringValue.FirstOrDefault(sv => sv.Name == DataSharedConstants.SignalGeneratorOn);
                if (signalGenerationOnProdRegs?.Value == DataSharedConstants.On)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Stricter than IsTinnitusOnInAnyProgram: every selected X1..X4 program must have the
        /// entry, and it must not be "Off". With no selected tinnitus programs the loop never runs
        /// and the method returns true.
        /// </summary>
        internal static bool IsTinnitusOnInAllPrograms(SessionData sessionData, StrictSide side)
        {
            ProgramId[] tinnitusPrograms = { ProgramId.X1, ProgramId.X2, ProgramId.X3, ProgramId.X4 };
            IEnumerable<ProgramId> enabledTinnitusPrograms = sessionData.InstrumentSelection.Value(side).Programs.ProgramSetups
                                                                                  .Where(ps => tinnitusPrograms.Contains(ps.ProgramId))
                                                                                  .Select(ps => ps.ProgramId);

            ProgramProdRegs[] programProdRegs = sessionData.HISystemConfiguration.HIProdRegs.Value(side).ProgramUnits;

            foreach (ProgramId programId in enabledTinnitusPrograms)
            {
                ProgramProdRegs program = programProdRegs.FirstOrDefault(pu => pu.ProgramId == programId);
                ProdRegsUnit tinnitusSoundUnit = program?.ProgramUnits.FirstOrDefault(pu => pu.Name == DataConstants.HI.TinnitusSound);
                StringProdRegs signalGenerationOnProdRegs = tinnitusSoundUnit?.StringValue.FirstOrDefault(sv => sv.Name == DataSharedConstants.SignalGeneratorOn);
                // A missing program, unit or entry gives null and fails the check. Any value other
                // than the literal "Off", including an unexpected string, counts as on.
                if (signalGenerationOnProdRegs == null || signalGenerationOnProdRegs.Value == "Off")
                    return false;
            }
            return true;
        }

        internal static Sideable<string> GetGeneralStringProdRegs(this SessionData sessionData, string unitName, string name)
        {
            // Each side is read independently and is null when its unit or entry is missing.
            return new Sideable<string>
            {
                Left = GetGeneralStringProdRegs(sessionData, StrictSide.Left, unitName, name),
                Right = GetGeneralStringProdRegs(sessionData, StrictSide.Right, unitName, name)
            };
        }

        internal static string GetGeneralStringProdRegs(this SessionData sessionData, StrictSide side, string unitName, string name)
        {
            // Takes the first general unit with this name; later units with the same name are
            // ignored.
            ProdRegsUnit unit = sessionData.HISystemConfiguration.HIProdRegs.Value(side).GeneralUnits
                .FirstOrDefault(p => p.Name == unitName);
            if (unit == null)
                return null;

            StringProdRegs value = unit.StringValue.FirstOrDefault(v => v.Name == name);
            return value?.Value;
        }

        internal static bool SetGeneralStringProdRegs(this SessionData sessionData, string unitName, string name, string value)
        {
            bool changed = false;
            // Writes the value on every side that HIProdRegs reports through StrictSides. The |=
            // operator still makes the call for each side after the first change, and the result
            // is true if at least one side changed.
            foreach (StrictSide side in sessionData.HISystemConfiguration.HIProdRegs.StrictSides())
            {
                changed |= SetGeneralStringProdRegs(sessionData, side, unitName, name, value);
            }
            return changed;
        }

        /// <summary>
        /// Returns false without writing when the unit or entry is missing or the value is already
        /// equal, so true means a stored value actually changed.
        /// </summary>
        internal static bool SetGeneralStringProdRegs(this SessionData sessionData, StrictSide side, string unitName, string name, string value)
        {
            ProdRegsUnit unit = sessionData.HISystemConfiguration.HIProdRegs.Value(side).GeneralUnits
                .FirstOrDefault(p => p.Name == unitName);
            StringProdRegs item = unit?.StringValue.FirstOrDefault(v => v.Name == name);
            if (item == null)
                return false;
            // Strings compare by value, and a stored null with a null argument also counts as
            // unchanged.
            if (item.Value == value)
                return false;

            item.Value = value;
            return true;
        }

        internal static Sideable<double> GetGeneralDoubleProdRegs(this SessionData sessionData, string unitName, string name)
        {
            // Both sides go through the single-side overload, which has no null checks, so both
            // sides must contain the unit and the entry.
            return new Sideable<double>
            {
                Left = GetGeneralDoubleProdRegs(sessionData, StrictSide.Left, unitName, name),
                Right = GetGeneralDoubleProdRegs(sessionData, StrictSide.Right, unitName, name)
            };
        }

        /// <summary>
        /// There are no null checks. If the unit or entry name is absent, FirstOrDefault returns
        /// null and the member access throws NullReferenceException, so callers must ask only for
        /// entries known to exist.
        /// </summary>
        internal static double GetGeneralDoubleProdRegs(this SessionData sessionData, StrictSide side, string unitName, string name)
        {
            return sessionData.HISystemConfiguration.HIProdRegs.Value(side).GeneralUnits
                .FirstOrDefault(p => p.Name == unitName).DoubleValue
                .FirstOrDefault(v => v.Name == name).Value;
        }

        /// <summary>
        /// Uses the same lookup as the general string getter but scoped to one program; a missing
        /// program, unit or entry returns null.
        /// </summary>
        internal static string GetProgramStringProdRegs(this SessionData sessionData, StrictSide side, ProgramId programId, string unitName, string name)
        {
            ProgramProdRegs program = sessionData.HISystemConfiguration.HIProdRegs.Value(side).ProgramUnits.FirstOrDefault(p => p.ProgramId == programId);
            ProdRegsUnit unit = program?.ProgramUnits.FirstOrDefault(pu => pu.Name == unitName);
            if (unit == null)
                return null;

            StringProdRegs value = unit.StringValue.FirstOrDefault(v => v.Name == name);
            return value?.Value;
        }

        internal static Sideable<double> GetProgramDoubleProdRegs(this SessionData sessionData, ProgramId programId, string unitName, string name)
        {
            // Reads Left and Right separately, so the program, unit and entry must exist on both
            // sides or the single-side call throws.
            Sideable<double> value = new()
            {
                Left = GetProgramDoubleProdRegs(sessionData, StrictSide.Left, programId, unitName, name),
                Right = GetProgramDoubleProdRegs(sessionData, StrictSide.Right, programId, unitName, name)
            };
            return value;
        }

        internal static double GetProgramDoubleProdRegs(this SessionData sessionData, StrictSide side, ProgramId programId, string unitName, string name)
        {
            ProgramProdRegs program = sessionData.HISystemConfiguration.HIProdRegs.Value(side).ProgramUnits.FirstOrDefault(p => p.ProgramId == programId);
            // Dereferences the program, unit and entry without checks; a missing program id, unit
            // name or entry name throws NullReferenceException.
            return program.ProgramUnits.FirstOrDefault(pu => pu.Name == unitName).DoubleValue
                .FirstOrDefault(v => v.Name == name).Value;
        }

        internal static bool SetGeneralDoubleProdRegs(this SessionData sessionData, string unitName, string name, double value)
        {
            bool changed = false;
            // Uses the same fan-out as the general string setter: every reported side is visited,
            // and the result is true if any side changed.
            foreach (StrictSide side in sessionData.HISystemConfiguration.HIProdRegs.StrictSides())
            {
                changed |= SetGeneralDoubleProdRegs(sessionData, side, unitName, name, value);
            }
            return changed;
        }

        internal static bool SetGeneralDoubleProdRegs(this SessionData sessionData, StrictSide side, string unitName, string name, double value)
        {
            ProdRegsUnit unit = sessionData.HISystemConfiguration.HIProdRegs.Value(side).GeneralUnits
                .FirstOrDefault(p => p.Name == unitName);
            DoubleProdRegs item = unit?.DoubleValue.FirstOrDefault(v => v.Name == name);
            if (item == null)
                return false;
            // Uses exact double equality, so a stored 0.30000000000000004 against an argument of
            // 0.3 counts as different, and the value is written and reported as changed.
            if (item.Value == value)
                return false;

            item.Value = value;
            return true;
        }

        internal static bool SetProgramStringProdRegs(this SessionData sessionData, ProgramId[] programs, string unitName, string name, string value)
        {
            bool changed = false;
            // Loops over sides and then programs. With two sides and programs {X1, X2}, up to four
            // entries are written, and the result is true if any one changed.
            foreach (StrictSide side in sessionData.HISystemConfiguration.HIProdRegs.StrictSides())
            {
                changed |= SetProgramStringProdRegs(sessionData, side, programs, unitName, name, value);
            }
            return changed;
        }

        internal static bool SetProgramStringProdRegs(this SessionData sessionData, StrictSide side, ProgramId[] programs, string unitName, string name, string value)
        {
            bool changed = false;
            // An empty programs array leaves changed false, and nothing is written.
            foreach (ProgramId programId in programs)
            {
                changed |= SetProgramStringProdRegs(sessionData, side, programId, unitName, name, value);
            }
            return changed;
        }

        internal static bool SetProgramStringProdRegs(this SessionData sessionData, StrictSide side, ProgramId programId, string unitName, string name, string value)
        { 
            ProgramProdRegs program = sessionData.HISystemConfiguration.HIProdRegs.Value(side).ProgramUnits.FirstOrDefault(p => p.ProgramId == programId);
            // Program ids missing on this side are skipped with false rather than throwing, unlike
            // the double getter.
            if (program is null)
                return false;

            ProdRegsUnit unit = program.ProgramUnits.FirstOrDefault(pu => pu.Name == unitName);
            StringProdRegs item = unit?.StringValue.FirstOrDefault(v => v.Name == name);
            if (item == null)
                return false;
            // Equal values leave the entry untouched, so repeated calls with the same value return
            // false.
            if (item.Value == value)
                return false;

            item.Value = value;
            return true;
        }

        internal static bool SetProgramDoubleProdRegs(this SessionData sessionData, StrictSide side, ProgramId[] programs, string unitName, string name, double value)
        {
            bool changed = false;
            // Covers only the given side; with programs {X1, X3} the result is true if either
            // program's entry changed.
            foreach (ProgramId programId in programs)
            {
                changed |= SetProgramDoubleProdRegs(sessionData, side, programId, unitName, name, value);
            }
            return changed;
        }

        internal static bool SetProgramDoubleProdRegs(this SessionData sessionData, StrictSide side, ProgramId programId, string unitName, string name, double value)
        {
            ProgramProdRegs program = sessionData.HISystemConfiguration.HIProdRegs.Value(side).ProgramUnits.FirstOrDefault(p => p.ProgramId == programId);
            // Follows the same rules as the string program setter: a missing program, unit or
            // entry returns false, and an equal value is not rewritten.
            if (program is null)
                return false;

            ProdRegsUnit unit = program.ProgramUnits.FirstOrDefault(pu => pu.Name == unitName);
            DoubleProdRegs item = unit?.DoubleValue.FirstOrDefault(v => v.Name == name);
            if (item == null)
                return false;
            // Exact equality again, so values that differ only by rounding still count as a
            // change.
            if (item.Value == value)
                return false;

            item.Value = value;
            return true;
        }

        /// <summary>
        /// For each side in the instrument selection, returns the tinnitus volume-control-enable
        /// entries and the group they came from. The group is the single general entry under
        /// LocalControl when it exists, or else every matching entry from each program's tinnitus
        /// local volume control unit.
        /// </summary>
        internal static (Sideable<List<StringProdRegs>> prodRegs, string groupName) GetTinnitusVcEnableProperties(this SessionData sessionData)
        {
            // The lists hold the same StringProdRegs objects stored in the session, so changing a
            // Value through them changes the session data.
            Sideable<List<StringProdRegs>> listSideable = new Sideable<List<StringProdRegs>>();
            // groupName is shared by both sides and overwritten on each pass, so it reports the
            // group of the side the loop visits last, even when the two sides differ.
            string groupName = string.Empty;
            foreach (StrictSide side in sessionData.InstrumentSelection.StrictSides())
            {
                //Logic if not defined in a program defined in the General Unit. If defined use that.
                listSideable.Assign(side, new List<StringProdRegs>());
                // SingleOrDefault throws if several general units are named LocalControl, or if
                // that unit holds the entry more than once, unlike the FirstOrDefault lookups
                // elsewhere in this class.
                StringProdRegs stringProdReg = sessionData.HISystemConfiguration.HIProdRegs.Value(side).GeneralUnits.SingleOrDefault(prodRegsUnit => prodRegsUnit.Name == "LocalControl")
                    ?.StringValue.SingleOrDefault(stringProdRegs => stringProdRegs.Name == DataConstants.HI.LocalTinnitusVolumeControlEnable);



                if (stringProdReg is not null)
                {
                    groupName = DataConstants.GetProdRegs.General;
                    listSideable.Value(side).Add(stringProdReg);
                }
                else
                {
                    // logic to take value defined in a program
                    IEnumerable<StringProdRegs> stringProdRegs = sessionData.HISystemConfiguration.HIProdRegs.Value(side).ProgramUnits
                        .SelectMany(programProdRegs => programProdRegs.ProgramUnits)
                        .Where(prodRegsUnit => prodRegsUnit.Name == DataConstants.HI.TinnitusLocalVolumeControl)
                        .SelectMany(prodRegsUnit => prodRegsUnit.StringValue)
                        .Where(stringProdRegs => stringProdRegs.Name == "TinnitusLocalVolumeControlEnable");
                    // The query above collects entries from all programs, so the list may hold
                    // several entries, one per program that has the unit, or none; an empty result
                    // still sets groupName to Program.
                    groupName = DataConstants.GetProdRegs.Program;
                    // AddRange enumerates the lazy query once, at this point.
                    listSideable.Value(side).AddRange(stringProdRegs);
                }
            }
            // If the selection reports no sides, the loop does not run and groupName stays empty.
            return (listSideable, groupName);
        }
    }
}
