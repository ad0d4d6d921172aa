/*
 * Extension methods over session data. Two of them read or write a string production register,
 * found by side, program id, unit name and register name. The third aligns the pin code stored for
 * each connected instrument with the current password from HcpPreferences. The setter returns
 * whether it changed anything, and the password check sets IsSaved to false on every change.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    using System.Linq;

    /// <summary>
    /// Set of helper methods to to read values from the session data.
    /// </summary>
    internal static class SessionDataHelper
    {
        /// <summary>
        /// A missing program, unit or register at any level yields null.
        /// </summary>
        public static string GetProgramStringProdRegs(this SessionData sessionData, StrictSide side, ProgramId programId, string unitName, string name)
        {
            var programUnit = sessionData.HISystemConfiguration.HIProdRegs.Value(side).ProgramUnits.FirstOrDefault(p => p.ProgramId == programId);
            var progRegsUnit = programUnit?.ProgramUnits.FirstOrDefault(pu => pu.Name == unitName);
            var stringProdReg = progRegsUnit?.StringValue.FirstOrDefault(v => v.Name == name);
            return stringProdReg?.Value;
        }

        public static bool SetProgramStringProdRegs(this SessionData sessionData, StrictSide side, ProgramId programId, string unitName, string name, string value)
        {
            var programUnit = sessionData.HISystemConfiguration.HIProdRegs.Value(side).ProgramUnits.FirstOrDefault(p => p.ProgramId == programId);
            if (programUnit == null)
            {
                return false;
            }

            var progRegsUnit = programUnit?.ProgramUnits.FirstOrDefault(pu => pu.Name == unitName);
            var stringProdReg = progRegsUnit?.StringValue.FirstOrDefault(v => v.Name == name);
            if (stringProdReg == null)
            {
                return false;
            }

            // Writing an equal value returns false, so true means the register actually changed; a
            // missing program, unit or register also returns false.
            if (stringProdReg.Value == value)
            {
                return false;
            }

            stringProdReg.Value = value;
            return true;
        }

        /// <summary>
        /// Null session data or a null instrument selection makes this a no-op.
        /// </summary>
        public static void CheckAndUpdatePasswordInHi(this SessionData sessionData, StrictSide[] successfullyConnectedSides)
        {
            if (sessionData?.InstrumentSelection == null)
            {
                return;
            }

            foreach (var connectedSide in successfullyConnectedSides)
            {
                var instrumentData = sessionData.InstrumentSelection.Value(connectedSide);
                var requiredPassword = Utils.DecideRequiredPinCode(instrumentData.PinCode, instrumentData.PinExpiryDate);
                // With a current password set and a non-blank pin from DecideRequiredPinCode, the
                // instrument's pin is overwritten with the password when different; otherwise the
                // pin and expiry are reset.
                if (!string.IsNullOrEmpty(sessionData.HcpPreferences?.CurrentPassword) && !string.IsNullOrWhiteSpace(requiredPassword))
                {
                    if (!instrumentData.PinCode.Equals(sessionData.HcpPreferences.CurrentPassword))
                    {
                        instrumentData.PinCode = sessionData.HcpPreferences.CurrentPassword;
                        sessionData.IsSaved = false;
                    }
                }
                else
                {
                    // Each field is reset only when it differs, so IsSaved becomes false only on
                    // an actual change.
                    if (!string.IsNullOrWhiteSpace(instrumentData.PinCode))
                    {
                        instrumentData.PinCode = string.Empty;
                        sessionData.IsSaved = false;
                    }

                    if (instrumentData.PinExpiryDate != InstrumentSelectionData.MinHalDate)
                    {
                        instrumentData.PinExpiryDate = InstrumentSelectionData.MinHalDate;
                        sessionData.IsSaved = false;
                    }
                }
            }
        }
    }
}
