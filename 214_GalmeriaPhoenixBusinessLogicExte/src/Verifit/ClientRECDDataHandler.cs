/*
 * Reads and updates the client RECD data that a fitting session holds for each side.
 * UpdateClientRECD reads the stored data and builds a replacement from one of two places. For a
 * Verifit-measured source it uses the Verifit RECD in the audiometric context, clamped to -60..40
 * dB and tagged with a setup taken from the earpiece and type. For any other source it uses
 * temporary Verifit data kept in the session. The data is written back only when a side's measured
 * data, origin or setup differs. The write runs in a session transaction, marks the session
 * unsaved, commits, and then raises events on the broker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
// using Syrora.MpConfig.Contracts;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Phoenix.Serialize;
using Galmeria.Phoenix.BusinessLogic.MeasurementDataEngine;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    /// <summary>
    /// One shared instance serves every session, so each public method takes the session id and the
    /// handler keeps no per-session state.
    /// </summary>
    [Export(typeof(IClientRECDDataHandler), IsSingleton = true)]
    internal class ClientRECDDataHandler : IClientRECDDataHandler
    {
        /// <summary>
        /// Each dependency is Lazy and is resolved through Value where it is used, not in the
        /// constructor.
        /// </summary>
        private readonly Lazy<IFittingEngineEventBroker> eventBroker;
        private readonly Lazy<IMeasurementDataEngine> measurementDataEngine;
        private readonly Lazy<ISessionStorage> sessionStorage;

        [ImportingConstructor]
        public ClientRECDDataHandler(Lazy<IFittingEngineEventBroker> eventBroker,
            Lazy<IMeasurementDataEngine> measurementDataEngine,
            Lazy<ISessionStorage> sessionStorage)
        {
            this.eventBroker = eventBroker;
            this.measurementDataEngine = measurementDataEngine;
            this.sessionStorage = sessionStorage;
        }

        /// <summary>
        /// When no session is found for reading, an empty Sideable is returned instead of null;
        /// otherwise the measurement data engine takes the per-side data out of the session.
        /// </summary>
        public Sideable<ClientRECDData> GetClientRECDData(string fittingSessionId)
        {
            var clientRecdData = new Sideable<ClientRECDData>();
            var session = sessionStorage.Value.GetSessionForRead(fittingSessionId);
            if (session != null)
            {
                clientRecdData = measurementDataEngine.Value.GetClientRECDDataFromSessionData(session);
            }
            return clientRecdData;
        }

        public void UpdateClientRECD(string fittingSessionId, RECDSource currentRECDSource, IAudiometricSessionDataContext audiometricContext)
        {
            var clientRecdData = GetClientRECDData(fittingSessionId);
            Sideable<ClientRECDData> newRecdData;
            if (currentRECDSource == RECDSource.VerifitMeasured)
            {
                // If neither side has a Verifit RECD, the conversion returns null and the stored
                // data is reused as the new value, so the comparison below finds no change and
                // nothing is written.
                newRecdData = GetClientRECDDataFromVerifit(audiometricContext) ?? clientRecdData;
            }
            else //if the source is different the system could potentially have left over data from verifit
            {
                // This yields the session's temporary Verifit client RECD data, or an empty
                // Sideable when the session holds none.
                newRecdData = GetInitialClientRECD(fittingSessionId);
            }
            if (RECDDataChanged(clientRecdData, newRecdData)) //Only set the RECD data if it actually changed - could also be nulled
            {
                SetClientRECDData(fittingSessionId, newRecdData);
            }
        }

        /// <summary>
        /// True when the RECD origin in the real-ear data is Measured for either side.
        /// </summary>
        public bool HasFittingSoftwareMeasuredRECD(IAudiometricSessionDataContext audiometricContext)
        {
            var realEarData = audiometricContext.GetRealEarData();
            return realEarData.Left.DataOriginRECD == RealEarDataOrigin.Measured ||
                   realEarData.Right.DataOriginRECD == RealEarDataOrigin.Measured;
        }

        /// <summary>
        /// True when the context holds a Verifit-measured RECD for at least one side.
        /// </summary>
        public bool HasVerifitMeasuredRECD(IAudiometricSessionDataContext audiometricContext)
        {
            return audiometricContext.GetVerifitMeasuredRECD(StrictSide.Left) != null ||
                   audiometricContext.GetVerifitMeasuredRECD(StrictSide.Right) != null;
        }

        /// <summary>
        /// Reads the device RECD for each side from the context, then projects each side into a
        /// VerifitRECD that carries the same earpiece, type, source and spectrum.
        /// </summary>
        private Sideable<VerifitRECD> GetVerifitMeasuredRECD(IAudiometricSessionDataContext audiometricContext)
        {
            var sidealbeRECD = new Sideable<Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.RECD>
            {
                Left = audiometricContext.GetVerifitMeasuredRECD(StrictSide.Left),
                Right = audiometricContext.GetVerifitMeasuredRECD(StrictSide.Right)
            };
            //type conversion
            return sidealbeRECD.Select(r =>
                new VerifitRECD()
                {
                    Earpiece = r.Earpiece,
                    RecdType = r.RecdType,
                    Source = r.Source,
                    Spectrum = r.Spectrum
                });
        }

        /// <summary>
        /// Trim RECD data, with the same logic as verifit.
        /// If a value is above +40dB it will be set to 40dB, and below -60dB it will be set to -60dB
        /// </summary>
        /// <param name="recdData">Spectrum data</param>
        /// <returns>Trimmed spectrum data</returns>
        private Spectrum TrimRECDData(Spectrum recdData)
        {            
            // The null-conditional bound makes a null spectrum or a null value list run zero
            // times, and the input is returned as it came. The values are clamped in place, so the
            // passed spectrum is changed rather than copied. Example: 45 becomes 40, -75 becomes
            // -60, and 12 stays 12.
            for (var i = 0; i < recdData?.Values?.Count(); i++)
            {
                if (recdData.Values[i] > 40)
                    recdData.Values[i] = 40;
                if (recdData.Values[i] < -60)
                    recdData.Values[i] = -60;
            }
            return recdData;
        }

        /// <summary>
        /// Converts the measurement setup that verifit reports, to a BL setup
        /// </summary>
        /// <param name="verifitRECD">measured verifit RECD</param>
        /// <returns>BL padding configuration</returns>
        private RECDMeasurementSetup ConvertVerifitMeasurementSetup(VerifitRECD verifitRECD)
        {
            // For a null RECD both keys are null, so neither switch removes anything, four setups
            // remain, and the result is Unknown.
            var padding = verifitRECD?.Earpiece;
            var recdtype = verifitRECD?.RecdType;
            var recdMeasurementSetups = new List<RECDMeasurementSetup>
            {
                RECDMeasurementSetup.Earmold_Open,
                RECDMeasurementSetup.Earmold_Closed,
                RECDMeasurementSetup.Foamtip_Open,
                RECDMeasurementSetup.Foamtip_Closed
            };
            // Earpiece and type each remove the two setups they rule out; only when both are known
            // does exactly one remain. Example: "earmold" leaves the two earmold setups, then
            // "ha2recd" leaves Earmold_Closed.
            switch (padding)
            {
                case "earmold":
                    recdMeasurementSetups.Remove(RECDMeasurementSetup.Foamtip_Open);
                    recdMeasurementSetups.Remove(RECDMeasurementSetup.Foamtip_Closed);
                    break;
                case "foamtip":
                    recdMeasurementSetups.Remove(RECDMeasurementSetup.Earmold_Open);
                    recdMeasurementSetups.Remove(RECDMeasurementSetup.Earmold_Closed);
                    break;
            }

            // String cases match exactly and are case-sensitive, so any other type value removes
            // nothing.
            switch (recdtype)
            {
                case "ha2recd":
                    recdMeasurementSetups.Remove(RECDMeasurementSetup.Foamtip_Open);
                    recdMeasurementSetups.Remove(RECDMeasurementSetup.Earmold_Open);
                    break;
                case "ha1recd":
                    recdMeasurementSetups.Remove(RECDMeasurementSetup.Foamtip_Closed);
                    recdMeasurementSetups.Remove(RECDMeasurementSetup.Earmold_Closed);
                    break;
            }

            // If only one of earpiece and type is recognised, two setups remain; if neither is,
            // four remain. Both cases give Unknown.
            if (recdMeasurementSetups.Count != 1)
                return RECDMeasurementSetup.Unknown;
            return recdMeasurementSetups.First();
        }

        /// <summary>
        /// Sets the client RECD data in the session storage
        /// </summary>
        /// <param name="fittingSessionId">session id of storage</param>
        /// <param name="data">the data to be set</param>
        private void SetClientRECDData(string fittingSessionId, Sideable<ClientRECDData> data)
        {
            // If no write session can be obtained, the data is not stored and no events fire.
            if (!sessionStorage.Value.TryGetSessionForWrite(fittingSessionId, out var transaction))
                return;

            // The using block disposes the transaction whether or not Commit runs, including when
            // no side was affected.
            using (transaction)
            {
                var updateSessionData = measurementDataEngine.Value.AddClientRECDToSessionData(data, transaction.Session);
                // Nothing is committed or announced when the engine reports no affected side.
                if (updateSessionData.AffectedSides.Any())
                {
                    // The engine's result carries the session data to store, so it must be placed
                    // in the transaction before the session is marked unsaved and committed;
                    // otherwise the commit would write the old data.
                    transaction.Session = updateSessionData.SessionData; //Update the session data in the transaction
                    transaction.Session.IsSaved = false;
                    transaction.Commit();

                    //Fire out fitting events to UI
                    eventBroker.Value.AutoFitResultsRemoved(fittingSessionId);
                    // The events fire after Commit, and the REM change event names only the
                    // affected sides, with the kind set to measured client data.
                    eventBroker.Value.RemDataChanged(fittingSessionId,updateSessionData.AffectedSides.ToArray(),REMDataKind.MeasuredClient);
                    // A represcription is suggested only when the case lists programs for at least
                    // one side.
                    if (updateSessionData.ReprescriptionCase.Programs.StrictSides().Any())
                    {
                        OnReprescriptionSuggested(fittingSessionId, new ReprescriptionCase[] { updateSessionData.ReprescriptionCase });
                    }
                }
            }
        }

        /// <summary>
        /// Returns null, not an empty Sideable, when neither side has a Verifit RECD, and
        /// UpdateClientRECD relies on that to keep the stored data. Each side that is present gets
        /// its trimmed spectrum as measured data, a setup derived from earpiece and type, and the
        /// origin Measured.
        /// </summary>
        private Sideable<ClientRECDData> GetClientRECDDataFromVerifit(IAudiometricSessionDataContext audiometricContext)
        {
            var verifitRecd = GetVerifitMeasuredRECD(audiometricContext);
            Sideable<ClientRECDData> recdResult = new Sideable<ClientRECDData>();
            if (!verifitRecd.StrictSides().Any())
                return null;
            foreach (var side in verifitRecd.StrictSides())
            {
                recdResult.Assign(side, new ClientRECDData()
                {
                    Measured = new RECDData()
                    {
                        Data = TrimRECDData(verifitRecd.Value(side)?.Spectrum)
                    },
                    MeasurementSetup = ConvertVerifitMeasurementSetup(verifitRecd.Value(side)),
                    SelectedDataOrigin = RealEarDataOrigin.Measured
                });
            }

            return recdResult;
        }

        private bool RECDDataChanged(Sideable<ClientRECDData> currentRECD, Sideable<ClientRECDData> newRECD)
        {
            // Only the sides present in newRECD are checked, so a side held only in currentRECD is
            // ignored and an empty new value reports no change. The first difference in measured
            // data, selected origin or setup on any side returns true at once.
            foreach (var side in newRECD.StrictSides())
            {
                if (!AreRECDDataEqual(currentRECD.Value(side)?.Measured, newRECD.Value(side)?.Measured) ||
                    currentRECD.Value(side)?.SelectedDataOrigin != newRECD.Value(side)?.SelectedDataOrigin ||
                    currentRECD.Value(side)?.MeasurementSetup != newRECD.Value(side)?.MeasurementSetup)
                {
                    return true;
                }
            }
            return false;
        }
         
        /// <summary>
        ///  Check if the two provided REMData are equal
        /// </summary>
        private bool AreRECDDataEqual(REMData current, REMData other)
        {
            if (current == null && other == null)
                return true;
            // Reaching here, at most one of the two is null; when either is null the first test
            // answers false.
            if (current == null || other == null || (current.Data == null && other.Data != null) || (current.Data != null && other.Data == null))
            {
                return false;
            }
            // When both are present and neither has Data, they count as equal. Otherwise the
            // result rests on the Equals of the Data type, which compares references if that type
            // does not override it.
            if (current.Data == null && other.Data == null)
            {
                return true;
            }
            return current.Data.Equals(other.Data);
        }

        /// <summary>
        /// Notify the rest of the system with represcription and bilateral schemes
        /// </summary>
        private void OnReprescriptionSuggested(string fittingSessionId, ReprescriptionCase[] info)
        {
            // Wraps the cases in a ReprescriptionCases and sends it to the event broker as an XML
            // string.
            eventBroker.Value.ReprescriptionSuggested(fittingSessionId,
                new ReprescriptionCases { Represcriptions = info }.ToXmlString());
        }

        /// <summary>
        /// Copies each side found in the session's temporary binaural value under the
        /// VerifitTemporaryClientRECDData key. A missing session, missing temporary data, or a
        /// value of another type each yields an empty Sideable.
        /// </summary>
        private Sideable<ClientRECDData> GetInitialClientRECD(string fittingSessionId)
        {
            var recdData = new Sideable<ClientRECDData>();
            var session = sessionStorage.Value.GetSessionForRead(fittingSessionId);
            var verifitTemporaryClientRECDData =
                (session?.TemporaryData?.GetBinauralValue("VerifitTemporaryClientRECDData")) as
                VerifitTemporaryClientRECDData;
            if (verifitTemporaryClientRECDData != null)
            {
                foreach (var side in verifitTemporaryClientRECDData.ClientRECDData.StrictSides())
                {
                    recdData.Assign(side,verifitTemporaryClientRECDData.ClientRECDData.Value(side));
                }
            }
            return recdData;
        }
    }
}
