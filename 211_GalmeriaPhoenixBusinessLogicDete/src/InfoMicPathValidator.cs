/*
 * Keeps the ProgramInfo string registers InfoMicPathOnP1 to InfoMicPathOnP4 in line with each
 * program's input source settings, on both sides. Each register is set to "On" or "Off" from that
 * program's InputSource unit, and the method reports whether any value changed.
 */
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    internal static class InfoMicPathValidator
    {
        private static readonly (ProgramId program, string propertyName)[] InfoMicPathProperties =
        [
            (ProgramId.Program1, "InfoMicPathOnP1"),
            (ProgramId.Program2, "InfoMicPathOnP2"),
            (ProgramId.Program3, "InfoMicPathOnP3"),
            (ProgramId.Program4, "InfoMicPathOnP4")
        ];

        private const string On = "On";
        private const string Off = "Off";

        internal static bool ValidateInfoMicPathSettings(SessionData sessionData)
        {
            // Uses | rather than ||, so the right side is checked even when the left side already
            // changed something.
            return ValidateInfoMicPathSettings(sessionData, StrictSide.Left) | ValidateInfoMicPathSettings(sessionData, StrictSide.Right);
        }

        internal static bool ValidateInfoMicPathSettings(SessionData sessionData, StrictSide side)
        {
            HIProdRegs prodRegs = sessionData.HISystemConfiguration.HIProdRegs.Value(side);

            bool modified = false;
            ProdRegsUnit generalUnit = prodRegs.GeneralUnits.SingleOrDefault(gu => gu.Name.Equals("ProgramInfo"));
            if(generalUnit == null)
            {
                // Without a ProgramInfo unit nothing is checked and the side counts as unmodified.
                return false;
            }

            foreach(var (program, propertyName) in InfoMicPathProperties)
            {
                StringProdRegs infoMicPath = generalUnit.StringValue.SingleOrDefault(property => property.Name.Equals(propertyName));
                if(infoMicPath == null)
                {
                    // A missing register ends the loop, so later programs are not checked and
                    // false is returned.
                    return false;
                }

                // A program with no program unit is treated as "Off".
                string sValue = Off;
                ProgramProdRegs programUnit = prodRegs.ProgramUnits.SingleOrDefault(programUnit => programUnit.ProgramId == program);
                if(programUnit != null)
                {
                    // Single throws if the InputSource unit, MicrophoneInput or CrosSourceMixing
                    // is missing or duplicated.
                    ProdRegsUnit custStates = programUnit.ProgramUnits.Single(pu => pu.Name.Equals("InputSource"));
                    var _sValue = custStates.StringValue.Single(sv => sv.Name.Equals("MicrophoneInput"));
                    // Example: MicrophoneInput "Off" with CrosSourceMixing "MicOnly" gives "Off";
                    // MicrophoneInput "Off" with any other mixing value, or any MicrophoneInput
                    // other than "Off", gives "On".
                    bool toBeOn = !string.Equals(_sValue.Value, Off);
                    if(toBeOn)
                    {
                        sValue = On;
                    }
                    else
                    {
                        var sValue2 = custStates.StringValue.Single(pu => pu.Name.Equals("CrosSourceMixing"));
                        toBeOn = !string.Equals(sValue2.Value, "MicOnly");
                        if(toBeOn)
                        {
                            sValue = On;
                        }
                    }
                }

                // Writing only on a difference makes the return value true just for real changes.
                if(!infoMicPath.Value.Equals(sValue))
                {
                    infoMicPath.Value = sValue;
                    modified = true;
                }
            }

            return modified;
        }
    }
}
