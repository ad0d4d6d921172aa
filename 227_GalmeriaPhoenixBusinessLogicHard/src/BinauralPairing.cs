/*
 * Keeps the pairing state of a left/right instrument pair consistent inside session data.
 * UpdatePairingInformation is the entry point. When both sides are selected, it writes matching
 * near-link registers into each side's BinauralPairing unit, cross-links serial numbers and
 * companion ids, and gives both sides one random 16-byte key. When only one side is selected, it
 * resets those values for that side, but a side that CrosHelper reports as a CROS receiver keeps
 * its near-link registers. Each step reports whether it changed anything, and the results are
 * OR-combined; SetCROSReceiverPairing and RemoveCROSReceiverPairing apply the public or unpaired
 * register values to a single side's register array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    ///     An object manipulating the BinauralPairing group of productRegsValues.
    /// </summary>
    [Export(typeof(IBinauralPairing), IsSingleton = true)]
    public sealed class BinauralPairing : IBinauralPairing, ILoggable
    {
        /// <summary>
        /// Names of the registers looked up inside a BinauralPairing unit. The first five are read
        /// as DoubleProdRegs and the two master/slave names as StringProdRegs; Master and Slave are
        /// the string values written into those two.
        /// </summary>
        private const string StartFlag1 = "StartFlag1";
        private const string StartFlag2 = "StartFlag2";
        private const string CrcInitValue = "CrcInitValue";
        private const string ShortAddress = "ShortAddress";
        private const string ShortAddressCompanion = "ShortAddressCompanion";
        private const string BinauralMasterSlave = "BinauralMasterSlave";
        private const string WirelessMasterSlave = "WirelessMasterSlave";
        private const string Master = "Master";
        private const string Slave = "Slave";

        /// <summary>
        /// Used both as the name of the register unit in GeneralUnits and as the sensor name for
        /// pairing logs, so renaming it affects lookup and logging together.
        /// </summary>
        private const string BinauralPairingName = "BinauralPairing";

        /// <summary>
        /// Sensor name for key-assignment logging, checked separately from the pairing sensor so
        /// the two can be enabled independently.
        /// </summary>
        private const string SetResolvingIdentityKey = "SetResolvingIdentityKey";

        /// <summary>
        /// Read only by SetCROSReceiverPairing to get the public near-link constants for a specific
        /// device configuration.
        /// </summary>
        private readonly IQueryConstantsModel constantsModel;
        /// <summary>
        /// Source of the random bytes for the shared set identity resolving key.
        /// </summary>
        private readonly ICryptographicUtilities cryptographicUtilities;

        /// <summary>
        ///     Initializes a new instance of the <see cref="BinauralPairing" /> class.
        /// </summary>
        /// <param name="constantsModel">The results of all ConnectionConstants.c in flash.</param>
        [ImportingConstructor]
        public BinauralPairing(
            IQueryConstantsModel constantsModel,
            ICryptographicUtilities cryptographicUtilities,
            [Instance(IsOptional = true)] ILogging<BinauralPairing> logging = null)
        {
            // The logger is optional and may be null when no ILogging instance is supplied.
            this.constantsModel = constantsModel;
            this.cryptographicUtilities = cryptographicUtilities;
            Logging = logging;
        }

        public ILogging Logging { get; private set; }

        #region IBinauralPairing Members

        /// <summary>
        ///     Update product registers in session data depending on the instrument selection, to support near-link pairing and
        ///     CROS-receiver pairing.
        /// </summary>
        /// <param name="sessionData">Session data to be updated.</param>
        /// <returns>True if product registers are changed.</returns>
        public bool UpdatePairingInformation(SessionData sessionData)
        {
            // The result is returned unchanged either way; the branches differ only in the message
            // logged.
            bool changed = UpdatePairing(sessionData);
            if (changed)
            {
                this.Log().Info("UpdatePairingInformation: pairing info changes");
                return changed;
            }

            this.Log().Info("UpdatePairingInformation: pairing info is not changed");
            return changed;
        }

        /// <summary>
        ///     Remove CROS receiver pairing on the given side for the instrument unpaired from system configuration.
        /// </summary>
        /// <param name="prodRegs">Product registers which hold pairing details.</param>
        /// <param name="side">Side for which the pairing is removed.</param>
        /// <returns>True if pairing is removed.</returns>
        public bool RemoveCROSReceiverPairing(ProdRegsValue[] prodRegs, StrictSide side)
        {
            // Delegates to the array overload, which writes the unpaired values; a null or empty
            // array gives false.
            return this.RemoveNearLinkPairing(prodRegs, side);
        }

        #endregion

        /// <summary>
        /// Each step is combined with |= rather than ||, so every step runs even after an earlier
        /// one has already reported a change; short-circuiting would leave ids, serial numbers or
        /// keys stale.
        /// </summary>
        private bool UpdatePairing(SessionData sessionData)
        {
            bool changed;
            // Only this branch makes a binaural pairing; any single-side selection goes to the
            // un-pairing path below.
            if (sessionData.InstrumentSelection.HasBoth())
            {
                changed = this.MakeNearLinkPairing(sessionData);
                changed |= this.PairSerialNumbers(sessionData);
                changed |= this.BinauralCompanionIds(sessionData);
                changed |= this.AssignSetIdentityResolvingKey(sessionData);
                if (changed)
                {
                    this.Log().Info("Binaural pairing done");
                }
            }
            else
            {
                // Expects exactly one selected side here; with no side selected First throws
                // InvalidOperationException.
                StrictSide side = sessionData.InstrumentSelection.StrictSides().First();
                // Near-link registers are reset first, then serial numbers, companion ids and the
                // key, all for this one side only.
                changed = this.KeepCrosReceiverPairingRemoveBinauralPairing(sessionData, side);
                changed |= this.UnpairSerialNumbers(sessionData, side);
                changed |= this.MonauralCompanionIds(sessionData, side);
                changed |= this.UnassignSetIdentityResolvingKey(sessionData, side);
                if (changed)
                {
                    this.Log().Info("Binaural un-pairing done");
                }
            }

            return changed;
        }

        /// <summary>
        /// Reads the BinauralPairing unit from both sides' product registers and writes matching
        /// near-link values into them in place, returning true if any register was altered.
        /// </summary>
        private bool MakeNearLinkPairing(SessionData sessionData)
        {
            Sideable<ProdRegsUnit> unit = new Sideable<ProdRegsUnit>
            {
                Left = sessionData.HISystemConfiguration.HIProdRegs.Left?.GeneralUnits
                    .FirstOrDefault(u => u.Name == BinauralPairingName),
                Right = sessionData.HISystemConfiguration.HIProdRegs.Right?.GeneralUnits
                    .FirstOrDefault(u => u.Name == BinauralPairingName)
            };
            // If either side lacks a BinauralPairing unit the two cannot be near-link paired, so
            // the side that has one is reset to the unpaired state. When neither side has the
            // unit nothing is changed.
            if (!unit.HasBoth())
            {
                // StrictSides() lists only the sides that have a unit, so with exactly one present
                // that side is reset; with none, Any() is false and nothing runs.
                return unit.StrictSides().Any() && this.RemoveNearLinkPairing(sessionData,
                    unit.StrictSides().First());
            }

            // These Sideables hold the register objects themselves, so setting Value on them
            // writes straight into each side's unit.
            Sideable<DoubleProdRegs> crcInitValue = new Sideable<DoubleProdRegs>();
            Sideable<DoubleProdRegs> shortAddress = new Sideable<DoubleProdRegs>();
            Sideable<DoubleProdRegs> shortAddressCompanion = new Sideable<DoubleProdRegs>();
            // One Random instance serves both the short-address and CrcInit choices within a call.
            Random random = new Random();

            // Assign binaural companion crcInit, short address and companion short address bytes.
            foreach (StrictSide side in Enum.GetValues(typeof(StrictSide)))
            {
                // First throws if a unit lacks any of these three registers, so both units must
                // carry all of them.
                ProdRegsUnit value = unit.Value(side);
                crcInitValue.Assign(side, value.DoubleValue.First(v => v.Name == CrcInitValue));
                shortAddress.Assign(side, value.DoubleValue.First(v => v.Name == ShortAddress));
                shortAddressCompanion.Assign(side, value.DoubleValue.First(v => v.Name == ShortAddressCompanion));
            }

            // Check if the prod regs must be changed.
            bool changed = false;
            foreach (StrictSide side in Enum.GetValues(typeof(StrictSide)))
            {
                ProdRegsUnit pu = unit.Value(side);
                // Both sides get the same fixed start flag values; CompareAndUpdate reports true
                // only if a value actually differed.
                changed |= CompareAndUpdate(118, pu, StartFlag1);
                changed |= CompareAndUpdate(217, pu, StartFlag2);
                // Left is always made Master and Right Slave, for both the binaural and the
                // wireless role.
                changed |= CompareAndUpdate(side == StrictSide.Left ? Master : Slave, pu, BinauralMasterSlave);
                changed |= CompareAndUpdate(side == StrictSide.Left ? Master : Slave, pu, WirelessMasterSlave);

                // Pick a random new short address and companion if they do not match
                if (shortAddress.Value(side).Value.Equal(0) ||
                    !shortAddress.Value(side).Value.Equal(shortAddressCompanion.Value(side.Flip()).Value))
                {
                    // Random.Next's upper bound is exclusive, so the new address is 1 to 126 and
                    // never 0, which keeps the zero check above from failing on the next pass.
                    int newShortAddress = random.Next(1, 127);
                    shortAddress.Value(side).Value = newShortAddress;
                    shortAddressCompanion.Value(side.Flip()).Value = newShortAddress;
                    changed = true;
                }
            }

            // Pick a random new CrcInit if the previous CrcInit values are invalid or they do not match
            if (!crcInitValue.Value(StrictSide.Left).Value.Equal(crcInitValue.Value(StrictSide.Right).Value) ||
                crcInitValue.Value(StrictSide.Left).Value < 0.5 ||
                crcInitValue.Value(StrictSide.Right).Value < 0.5)
            {
                // Upper bound exclusive, so the shared value is 1 to 254 and passes the 0.5 test
                // on the next call.
                int newShortAddressValue = random.Next(1, 255);
                crcInitValue.Value(StrictSide.Left).Value = newShortAddressValue;
                crcInitValue.Value(StrictSide.Right).Value = newShortAddressValue;
                changed = true;
            }

            // Logs the state of both units after all writes, and only when something changed.
            this.LogNearLinkPairing(sessionData, changed);
            return changed;
        }

        /// <summary>
        ///     Compare product register value with source and update it if required.
        /// </summary>
        /// <param name="source">Source value.</param>
        /// <param name="unit">Product register.</param>
        /// <param name="key">Key of the value in the product register to be compared with source value.</param>
        /// <returns>True if product register value is changed.</returns>
        private static bool CompareAndUpdate(double source, ProdRegsUnit unit, string key)
        {
            // Single throws if the unit has no register with this name or has more than one, so
            // duplicates are not silently ignored.
            DoubleProdRegs prodreg = unit.DoubleValue.Single(s => s.Name == key);
            // Equal is used for the numeric comparison, so the register is rewritten only when
            // Equal reports a mismatch.
            if (!prodreg.Value.Equal(source))
            {
                prodreg.Value = source;
                return true;
            }

            return false;
        }

        /// <summary>
        ///     Compare product register value with source and update it if required.
        /// </summary>
        /// <param name="source">Source value.</param>
        /// <param name="unit">Product register.</param>
        /// <param name="key">Key of the value in the product register to be compared with source value.</param>
        /// <returns>True if product register value is changed.</returns>
        private static bool CompareAndUpdate(string source, ProdRegsUnit unit, string key)
        {
            // Same lookup rule as the numeric overload, applied to string registers; the
            // comparison is ordinal string equality.
            StringProdRegs prodreg = unit.StringValue.Single(s => s.Name == key);
            if (source != prodreg.Value)
            {
                prodreg.Value = source;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gathers this side's seven pairing registers into an array so the array overload can
        /// reset them. If session data, the side's registers or the unit are missing, an empty
        /// array is passed and the result is false.
        /// </summary>
        private bool RemoveNearLinkPairing(SessionData sessionData, StrictSide side)
        {
            List<ProdRegsValue> listOfProdRegs = new List<ProdRegsValue>();

            ProdRegsUnit prodRegs = sessionData?.HISystemConfiguration?.HIProdRegs?.Value(side)?.GeneralUnits?.FirstOrDefault(u => u.Name == BinauralPairingName);
            if (prodRegs != null)
            {
                listOfProdRegs.Add(prodRegs.DoubleValue.First(v => v.Name == StartFlag1));
                listOfProdRegs.Add(prodRegs.DoubleValue.First(v => v.Name == StartFlag2));
                listOfProdRegs.Add(prodRegs.DoubleValue.First(v => v.Name == CrcInitValue));
                listOfProdRegs.Add(prodRegs.DoubleValue.First(v => v.Name == ShortAddress));
                listOfProdRegs.Add(prodRegs.DoubleValue.First(v => v.Name == ShortAddressCompanion));
                listOfProdRegs.Add(prodRegs.StringValue.First(v => v.Name == BinauralMasterSlave));
                listOfProdRegs.Add(prodRegs.StringValue.First(v => v.Name == WirelessMasterSlave));
            }

            return this.RemoveNearLinkPairing(listOfProdRegs.ToArray(), side);
        }

        /// <summary>
        ///     After unpairing on device, remove corresponding near-link pairing values in the session data.
        /// </summary>
        /// <param name="prodRegs">Product registers which hold pairing details.</param>
        /// <param name="side">Side for which the pairing is removed.</param>
        /// <returns>True if pairing is removed.</returns>
        private bool RemoveNearLinkPairing(ProdRegsValue[] prodRegs, StrictSide side)
        {
            // Resets a side to the unpaired state: both start flags 0, CrcInit 1, both short
            // addresses 0, BinauralMasterSlave Master on Left and Slave on Right,
            // WirelessMasterSlave always Master.
            bool changed = false;
            if (prodRegs != null && prodRegs.Any())
            {
                // Each required name must be present, or First throws, and each must be of the
                // cast type, or the cast throws InvalidCastException.
                DoubleProdRegs startFlag1 = (DoubleProdRegs)prodRegs.First(v => v.Name == StartFlag1);
                DoubleProdRegs startFlag2 = (DoubleProdRegs)prodRegs.First(v => v.Name == StartFlag2);
                DoubleProdRegs crcInitValue = (DoubleProdRegs)prodRegs.First(v => v.Name == CrcInitValue);
                DoubleProdRegs shortAddress = (DoubleProdRegs)prodRegs.First(v => v.Name == ShortAddress);
                DoubleProdRegs shortAddressComp = (DoubleProdRegs)prodRegs.First(v => v.Name == ShortAddressCompanion);
                StringProdRegs binauralMasterSlave = (StringProdRegs)prodRegs.First(v => v.Name == BinauralMasterSlave);
                StringProdRegs wirelessMasterSlave = (StringProdRegs)prodRegs.First(v => v.Name == WirelessMasterSlave);
                string masterSlave = side == StrictSide.Left ? Master : Slave;
                // The registers are rewritten only if at least one differs from the unpaired
                // state, so repeated calls on an already reset side return false.
                if (!startFlag1.Value.Equals(0) || !startFlag2.Value.Equals(0) || !crcInitValue.Value.Equals(1) ||
                    !shortAddress.Value.Equals(0) || !shortAddressComp.Value.Equals(0) ||
                    binauralMasterSlave.Value != masterSlave || wirelessMasterSlave.Value != Master)
                {
                    startFlag1.Value = 0;
                    startFlag2.Value = 0;
                    crcInitValue.Value = 1;
                    shortAddress.Value = 0;
                    binauralMasterSlave.Value = masterSlave;
                    shortAddressComp.Value = 0;
                    wirelessMasterSlave.Value = Master;
                    changed = true;
                }
            }

            // Logs the array passed in, which holds the same register objects that were just
            // updated.
            this.LogNearLinkPairing(prodRegs, changed, side);
            return changed;
        }

        /// <summary>
        ///     Sets CROSReceiverPairing values at the given side in the data structure for all the required key value pairs.
        /// </summary>
        /// <param name="prodRegs">Product registers which hold pairing details.</param>
        /// <param name="instrumentKey">HipcConfiguration object to fetch device configuration.</param>
        /// <param name="side">Side for which the pairing has to be set.</param>
        /// <returns>True if there is changes in product registers.</returns>
        public bool SetCROSReceiverPairing(ProdRegsValue[] prodRegs, HipcConfiguration instrumentKey, StrictSide side)
        {
            // Writes the public near-link values into one side's registers so that it can act as a
            // CROS receiver; both roles are set to Master, whichever side is given.
            bool changed = false;
            if (prodRegs != null && prodRegs.Any())
            {
                // The constants are looked up per device configuration, so different instruments
                // can get different public values.
                var hdc = instrumentKey.ToHearingDeviceConfiguration();

                // The constants are read as int and stored as double to match the register type;
                // both start flags receive the same index.
                double publicStartFlagIndex = constantsModel.GetConstant<int>("CCP.PublicStartFlagIndex", hdc);
                double publicShortAddress = this.constantsModel.GetConstant<int>("CCP.PublicShortAddress", hdc);
                double publicShortAddressCompanion = this.constantsModel.GetConstant<int>("CCP.PublicShortAddressCompanion", hdc);
                double publicCrcInitValue = this.constantsModel.GetConstant<int>("CCP.PublicCrcInitValue", hdc);

                DoubleProdRegs startFlag1 = (DoubleProdRegs)prodRegs.First(v => v.Name == StartFlag1);
                DoubleProdRegs startFlag2 = (DoubleProdRegs)prodRegs.First(v => v.Name == StartFlag2);
                DoubleProdRegs crcInitValue = (DoubleProdRegs)prodRegs.First(v => v.Name == CrcInitValue);
                DoubleProdRegs shortAddress = (DoubleProdRegs)prodRegs.First(v => v.Name == ShortAddress);
                DoubleProdRegs shortAddressComp = (DoubleProdRegs)prodRegs.First(v => v.Name == ShortAddressCompanion);
                StringProdRegs binauralMasterSlave = (StringProdRegs)prodRegs.First(v => v.Name == BinauralMasterSlave);
                StringProdRegs wirelessMasterSlave = (StringProdRegs)prodRegs.First(v => v.Name == WirelessMasterSlave);
                // The registers are rewritten only when at least one differs from the public
                // values, so a repeat call returns false.
                if (!startFlag1.Value.Equals(publicStartFlagIndex) || !startFlag2.Value.Equals(publicStartFlagIndex) ||
                    !shortAddress.Value.Equals(publicShortAddress) ||
                    !shortAddressComp.Value.Equals(publicShortAddressCompanion) ||
                    !crcInitValue.Value.Equals(publicCrcInitValue) ||
                    binauralMasterSlave.Value != Master || wirelessMasterSlave.Value != Master)
                {
                    startFlag1.Value = publicStartFlagIndex;
                    startFlag2.Value = publicStartFlagIndex;
                    shortAddress.Value = publicShortAddress;
                    shortAddressComp.Value = publicShortAddressCompanion;
                    crcInitValue.Value = publicCrcInitValue;
                    binauralMasterSlave.Value = Master;
                    wirelessMasterSlave.Value = Master;
                    changed = true;
                }
            }

            // The log entry is written only when a change was made and the sensor is enabled.
            this.LogNearLinkPairing(prodRegs, changed, side);
            return changed;
        }

        private bool KeepCrosReceiverPairingRemoveBinauralPairing(SessionData sessionData, StrictSide side)
        {
            // For a CROS receiver the && short-circuits, so its near-link registers are left in
            // place and the result is false.
            return !CrosHelper.IsCrosReceiver(sessionData, side) && this.RemoveNearLinkPairing(sessionData, side);
        }

        /// <summary>
        /// Sets each side's CompanionSerialNumber to the other side's SerialNumber. Sides without a
        /// selected partner are skipped, and only actual differences count as a change.
        /// </summary>
        private bool PairSerialNumbers(SessionData sessionData)
        {
            bool changed = false;
            foreach (StrictSide side in sessionData.InstrumentSelection.StrictSides())
            {
                if (sessionData.InstrumentSelection.HasSide(side.Flip()))
                {
                    string companion = sessionData.InstrumentSelection.Value(side.Flip()).SerialNumber;
                    if (sessionData.InstrumentSelection.Value(side).CompanionSerialNumber != companion)
                    {
                        sessionData.InstrumentSelection.Value(side).CompanionSerialNumber = companion;
                        changed = true;
                    }
                }
            }

            this.LogSerialNumberPairing(sessionData, changed);
            return changed;
        }

        /// <summary>
        /// A null or empty companion serial counts as already unpaired; otherwise it is cleared to
        /// an empty string.
        /// </summary>
        private bool UnpairSerialNumbers(SessionData sessionData, StrictSide side)
        {
            bool changed = false;
            InstrumentSelectionData instrument = sessionData.InstrumentSelection.Value(side);
            if (!string.IsNullOrEmpty(instrument.CompanionSerialNumber))
            {
                instrument.CompanionSerialNumber = string.Empty;
                changed = true;
            }

            this.LogSerialNumberPairing(sessionData, changed);
            return changed;
        }

        /// <summary>
        /// Leaves the ids alone when both sides have non-empty ids that point at each other;
        /// otherwise it overwrites all four from the serial numbers and always reports a change.
        /// </summary>
        private bool BinauralCompanionIds(SessionData sessionData)
        {
            Sideable<InstrumentSelectionData> instruments = sessionData.InstrumentSelection;
            // ValidPairing only checks that the ids match each other, not that they equal the
            // serial numbers. Example: Left This=A, Other=B and Right This=B, Other=A passes even
            // if the serials are C and D.
            if (IsInstrumentPaired(instruments.Left) && IsInstrumentPaired(instruments.Right) &&
                ValidPairing(instruments))
            {
                return false;
            }

            instruments.Left.ThisCompanionId = instruments.Left.SerialNumber;
            instruments.Left.OtherCompanionId = instruments.Right.SerialNumber;
            instruments.Right.ThisCompanionId = instruments.Right.SerialNumber;
            instruments.Right.OtherCompanionId = instruments.Left.SerialNumber;

            this.LogCompanionIdPairing(sessionData, true);

            return true;
        }

        /// <summary>
        /// An instrument counts as paired only when both its own and its companion id are
        /// non-empty.
        /// </summary>
        private static bool IsInstrumentPaired(InstrumentSelectionData instrument)
        {
            return IsPaired(instrument.ThisCompanionId) && IsPaired(instrument.OtherCompanionId);
        }

        private static bool IsPaired(string companionId)
        {
            return !string.IsNullOrEmpty(companionId);
        }

        /// <summary>
        /// The check is symmetric: each side's own id must equal the other side's companion id.
        /// </summary>
        private static bool ValidPairing(Sideable<InstrumentSelectionData> instruments)
        {
            return instruments.Left.ThisCompanionId == instruments.Right.OtherCompanionId &&
                   instruments.Right.ThisCompanionId == instruments.Left.OtherCompanionId;
        }

        /// <summary>
        /// Keeps or fills in this side's own id and makes the companion id empty. A null companion
        /// id is also replaced by an empty string and reported as a change.
        /// </summary>
        private bool MonauralCompanionIds(SessionData sessionData, StrictSide side)
        {
            InstrumentSelectionData instrument = sessionData.InstrumentSelection.Value(side);
            bool changed = SetThisCompanionId(instrument);
            if (instrument.OtherCompanionId == null || instrument.OtherCompanionId.Length > 0)
            {
                instrument.OtherCompanionId = string.Empty;
                changed = true;
            }

            this.LogCompanionIdPairing(sessionData, changed);

            return changed;
        }

        /// <summary>
        /// An existing non-empty id is kept even if it differs from the serial number; only a null
        /// or empty id is filled from SerialNumber.
        /// </summary>
        private static bool SetThisCompanionId(InstrumentSelectionData instrument)
        {
            if (IsPaired(instrument.ThisCompanionId))
            {
                return false;
            }

            instrument.ThisCompanionId = instrument.SerialNumber;
            return true;
        }

        /// <summary>
        /// A null key counts as not set, and so does an array whose bytes are all zero. An empty
        /// array also counts as not set, because All returns true for an empty sequence.
        /// </summary>
        private static bool IsSetIdentityResolvingKeySetOnInstrument(InstrumentSelectionData instrument)
        {
            if (instrument.SetIdentityResolvingKey != null)
            {
                return !instrument.SetIdentityResolvingKey.All(val => val == 0);
            }

            return false;
        }

        /// <summary>
        /// A null key on either side, or a missing side, gives false; otherwise the bytes are
        /// compared in order with SequenceEqual.
        /// </summary>
        private static bool IsSetIdentityResolvingKeyMatching(Sideable<InstrumentSelectionData> instruments)
        {
            if (instruments.Left?.SetIdentityResolvingKey == null || instruments.Right?.SetIdentityResolvingKey == null)
            {
                return false;
            }

            return instruments.Left.SetIdentityResolvingKey.SequenceEqual(instruments.Right
                .SetIdentityResolvingKey);
        }

        /// <summary>
        /// A new key is generated unless both sides already hold a non-zero key with identical
        /// bytes; when it is, the result is always true.
        /// </summary>
        private bool AssignSetIdentityResolvingKey(SessionData sessionData)
        {
            Sideable<InstrumentSelectionData> instruments = sessionData.InstrumentSelection;
            if (IsSetIdentityResolvingKeySetOnInstrument(instruments.Left) &&
                IsSetIdentityResolvingKeySetOnInstrument(instruments.Right) && IsSetIdentityResolvingKeyMatching(instruments))
            {
                return false;
            }

            // 16 bytes of binaural pairing companion key.
            byte[] identityResolvingKey = this.cryptographicUtilities.GenerateRandomValues(16);

            // Both sides receive the same array instance, not two copies, so a later in-place
            // change to one side's bytes also appears on the other.
            instruments.Left.SetIdentityResolvingKey = identityResolvingKey;
            instruments.Right.SetIdentityResolvingKey = identityResolvingKey;
            this.LogSetIdentityResolvingKeyAssignment(sessionData, true);

            return true;
        }

        /// <summary>
        /// Only a key that counts as set is cleared to null; an all-zero array is left as it is and
        /// gives no change.
        /// </summary>
        private bool UnassignSetIdentityResolvingKey(SessionData sessionData, StrictSide side)
        {
            bool changed = false;
            InstrumentSelectionData instrument = sessionData.InstrumentSelection.Value(side);
            if (IsSetIdentityResolvingKeySetOnInstrument(instrument))
            {
                instrument.SetIdentityResolvingKey = null;
                changed = true;
            }

            this.LogSetIdentityResolvingKeyAssignment(sessionData, changed);
            return changed;
        }

        /// <summary>
        /// Logs each side's whole BinauralPairing unit after a change. Any exception while logging
        /// is swallowed, so logging cannot alter the pairing result.
        /// </summary>
        private void LogNearLinkPairing(SessionData sessionData, bool changed)
        {
            if (changed && this.Log().IsSensorEnabled(BinauralPairingName))
            {
                try
                {
                    Sideable<ProdRegsUnit> unit = new Sideable<ProdRegsUnit>
                    {
                        Left = sessionData.HISystemConfiguration.HIProdRegs.Left?.GeneralUnits
                            .FirstOrDefault(u => u.Name == BinauralPairingName),
                        Right = sessionData.HISystemConfiguration.HIProdRegs.Right?.GeneralUnits
                            .FirstOrDefault(u => u.Name == BinauralPairingName)
                    };
                    foreach (StrictSide side in Enum.GetValues(typeof(StrictSide)))
                    {
                        // Skips a side without a unit, so a single-sided configuration is still
                        // logged for the side it has.
                        if (unit.HasSide(side))
                        {
                            ProdRegsUnit pu = unit.Value(side);
                            this.Log()
                                .Sensor(pu, BinauralPairingName, side.ToString());
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Logs the given register array for one side, only when changed and the sensor is enabled;
        /// exceptions are swallowed.
        /// </summary>
        private void LogNearLinkPairing(ProdRegsValue[] prodRegs, bool changed, StrictSide side)
        {
            if (changed && this.Log().IsSensorEnabled(BinauralPairingName))
            {
                try
                {
                    this.Log().Sensor(prodRegs, BinauralPairingName, side.ToString());
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Logs each selected side's own and companion serial numbers as one composite sensor per
        /// side, after any change.
        /// </summary>
        private void LogSerialNumberPairing(SessionData sessionData, bool changed)
        {
            if (changed && this.Log().IsSensorEnabled(BinauralPairingName))
            {
                try
                {
                    foreach (StrictSide side in Enum.GetValues(typeof(StrictSide)))
                    {
                        if (sessionData.InstrumentSelection.HasSide(side))
                        {
                            ICompositeSensor serialNumbers = this.Log().CreateCompositeSensor();
                            serialNumbers.Add(sessionData.InstrumentSelection.Value(side).SerialNumber,
                                "SerialNumber", side.ToString());
                            serialNumbers.Add(sessionData.InstrumentSelection.Value(side).CompanionSerialNumber,
                                "CompanionSerialNumber", side.ToString());
                            this.Log().Sensor(serialNumbers, BinauralPairingName, side.ToString());
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Logs each selected side's own and companion ids as one composite sensor per side;
        /// exceptions are discarded.
        /// </summary>
        private void LogCompanionIdPairing(SessionData sessionData, bool changed)
        {
            if (changed && this.Log().IsSensorEnabled(BinauralPairingName))
            {
                try
                {
                    foreach (StrictSide side in Enum.GetValues(typeof(StrictSide)))
                    {
                        if (sessionData.InstrumentSelection.HasSide(side))
                        {
                            ICompositeSensor companionIds = this.Log().CreateCompositeSensor();
                            companionIds.Add(
                                sessionData.InstrumentSelection.Value(side).ThisCompanionId, "ThisCompanionId",
                                side.ToString());
                            companionIds.Add(
                                sessionData.InstrumentSelection.Value(side).OtherCompanionId, "OtherCompanionId",
                                side.ToString());
                            this.Log().Sensor(companionIds, BinauralPairingName, side.ToString());
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Logs only whether each selected side has a key set, not the key bytes, under its own
        /// sensor name.
        /// </summary>
        private void LogSetIdentityResolvingKeyAssignment(SessionData sessionData, bool changed)
        {
            if (changed && this.Log().IsSensorEnabled(SetResolvingIdentityKey))
            {
                try
                {
                    foreach (StrictSide side in Enum.GetValues(typeof(StrictSide)))
                    {
                        if (sessionData.InstrumentSelection.HasSide(side))
                        {
                            bool setIdentityResolvingKeySet =
                                IsSetIdentityResolvingKeySetOnInstrument(sessionData.InstrumentSelection.Value(side));
                            this.Log().Sensor(setIdentityResolvingKeySet,
                                SetResolvingIdentityKey,
                                side.ToString());
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
