/*
 * Gives the AutoFit data accessors their shared access to two kinds of storage. Per-session
 * AutoFit state is kept as binaural values in SessionData.TemporaryData. REM connection data is
 * kept as an XML string in the REM connection storage and is found through the fitting session id.
 * GetTemporarySession returns the stored state object, or creates and registers one when none
 * exists, so setters change that object and do not store it again. REM data is read, deserialized,
 * changed and written back in a committed transaction by SetSessionDataInRemSession; the readers
 * only deserialize and fall back to a default supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    /// <summary>
    /// Derived accessors are exported as singletons, so one instance serves every session and its
    /// fields hold only the storages and the logger.
    /// </summary>
    internal abstract class CommonDataAccessor : ILoggable, ICommonDataAccessor
    {
        /// <summary>
        /// Resolved on first use; the medium storage is read only by AreInstrumentsConnected, and
        /// the REM storage through RemConnectionStorage.
        /// </summary>
        private readonly Lazy<IRemConnectionStorage> remConnectionStorage;
        private readonly Lazy<IMediumConnectionStorage> mediumConnectionStorage;
        protected IRemConnectionStorage RemConnectionStorage => this.remConnectionStorage.Value;

        /// <summary>
        /// Null when no logger is passed, since the constructor parameter is optional.
        /// </summary>
        public ILogging Logging { get; private set; }
        protected CommonDataAccessor(Lazy<IRemConnectionStorage> remConnectionStorage, Lazy<IMediumConnectionStorage> mediumConnectionStorage, ILogging logging = null)
        {
            this.remConnectionStorage = remConnectionStorage;
            this.mediumConnectionStorage = mediumConnectionStorage;
            this.Logging = logging;
        }

        /// <summary>
        /// Goes through GetTemporarySession, so a session with no AutoFitManagerState gets a new
        /// one and its initial RemProcedure is returned.
        /// </summary>
        public RemProcedure GetRemProcedure(SessionData sessionData)
        {
            AutoFitManagerState session = GetTemporarySession<AutoFitManagerState>(sessionData);
            return session.RemProcedure;
        }

        public AutoFitMeasuringState GetMeasuringState(SessionData sessionData)
        {
            return GetTemporarySession<AutoFitMeasuringState>(sessionData);

        }
        /// <summary>
        /// Only SidesInProgress and AidedMeasuringData are copied into the stored state and a null
        /// argument is ignored; a null SidesInProgress becomes a new Sideable&lt;bool&gt;, so that
        /// field is never set to null here.
        /// </summary>
        public void SetMeasuringState(SessionData sessionData, AutoFitMeasuringState autoFitMeasurementState)
        {
            if (autoFitMeasurementState != null)
            {
                AutoFitMeasuringState sessionAutoFitMeasuringState = GetTemporarySession<AutoFitMeasuringState>(sessionData);
                sessionAutoFitMeasuringState.SidesInProgress = autoFitMeasurementState.SidesInProgress ?? new Sideable<bool>();
                sessionAutoFitMeasuringState.AidedMeasuringData = autoFitMeasurementState.AidedMeasuringData;
            }
        }

        /// <summary>
        /// A side counts as connected only when its connection state exists and reports Connected;
        /// an unknown fitting session gives false for both sides.
        /// </summary>
        public Sideable<bool> AreInstrumentsConnected(string fittingSessionId)
        {
            if (!this.mediumConnectionStorage.Value.TryFindMediumConnectionForRead(fittingSessionId, out MediumConnectionSession session))
            {
                return new Sideable<bool> { Left = false, Right = false };
            }

            return new Sideable<bool>
            {
                Left = session.ConnectionState.Left != null && session.ConnectionState.Left.ConnectionStatus == InstrumentConnectionStatus.Connected,
                Right = session.ConnectionState.Right != null && session.ConnectionState.Right.ConnectionStatus == InstrumentConnectionStatus.Connected
            };
        }

        public bool IsConnectedToRem(string fittingSessionId)
        {
            // The found or not-found result is dropped, and a missing REM session gives the
            // default false.
            _ = this.TryGetSessionDataFromRemSession<bool>(fittingSessionId, session => session.IsConnectedToRem, () => false, out bool isConnected, nameof(IsConnectedToRem));
            return isConnected;
        }

        /// <summary>
        /// The order is soft, normal, loud: the outer levels come from the HCP preferences and the
        /// middle one is fixed, matching GetLowInputLevel, GetNormalInputLevel and
        /// GetHighInputLevel below.
        /// </summary>
        public int[] GetStandardInputLevels(SessionData sessionData)
        {
            // 65dB(A) is the FS3 68.5dB mux, minus 3dB to compensate for the conversion from dBSPL(Peak) to dB(A) 
            return new int[] { sessionData.HcpPreferences.RemSoftInputLevel, 65, sessionData.HcpPreferences.RemLoudInputLevel };
        }

        public int[] GetTurboInputLevels()
        {
            // 65dB(A) is the FS3 68.5dB mux, minus 3dB to compensate for the conversion from dBSPL(Peak) to dB(A) 
            return new int[] { 65 };
        }

        public int GetLowInputLevel(SessionData sessionData)
        {
            return sessionData.HcpPreferences.RemSoftInputLevel;
        }

        public int GetNormalInputLevel()
        {
            return 65;
        }

        public int GetHighInputLevel(SessionData sessionData)
        {
            return sessionData.HcpPreferences.RemLoudInputLevel;
        }

        /// <summary>
        /// Resolves the REM connection id, opens or creates a write transaction and deserializes
        /// the stored XML, using a new RemConnectionSessionData when that gives null. It then lets
        /// apply change the data and writes it back as formatted XML. caller is filled in by the
        /// compiler with the calling member's name and appears in the exception text.
        /// </summary>
        protected void SetSessionDataInRemSession(string fittingSessionId, Action<RemConnectionSessionData> apply, [CallerMemberName] string caller = null)
        {
            if (this.RemConnectionStorage.TryFindRemConnectionId(fittingSessionId, out string remSessionId)
                && this.RemConnectionStorage.TryGetOrCreateRemConnectionForWrite(remSessionId, out IRemConnectionSessionTransaction transaction))
            {
                // The using block disposes the transaction even when apply or serialization
                // throws; in that case Commit is skipped.
                using (transaction)
                {
                    string xmlString = transaction.Session.Data;
                    var remSession = xmlString.FromXmlString<RemConnectionSessionData>(new SerializationOptions { UseXmlSerializer = true }) ?? new RemConnectionSessionData();
                    apply(remSession);
                    // Data has to be assigned before Commit so that the commit includes the
                    // updated XML.
                    transaction.Session.Data = remSession.ToXmlString(new SerializationOptions { Beautify = true, UseXmlSerializer = true });
                    transaction.Commit();
                }
            }
            else
            {
                // Reached when the fitting session has no REM connection id or no write
                // transaction can be obtained for it.
                throw new InvalidOperationException($"TODO: SWSPTI-533 & SWSPTI-542 - {caller}: Unable to {nameof(SetSessionDataInRemSession)} for {remSessionId}.");
            }
        }

        /// <summary>
        /// Read-only counterpart of SetSessionDataInRemSession: returns true with get applied to
        /// the deserialized data, or false with getDefault's value. Nothing is logged on failure.
        /// </summary>
        protected bool TryGetSessionDataFromRemSession<T>(string fittingSessionId, Func<RemConnectionSessionData, T> get, Func<T> getDefault, out T value, [CallerMemberName] string caller = null)
        {
            if (this.RemConnectionStorage.TryFindRemConnectionId(fittingSessionId, out string remSessionId)
                && this.RemConnectionStorage.TryFindRemConnectionForRead(remSessionId, out RemConnectionSession remSession))
            {

                string xmlString = remSession.Data;
                var remConnectionSessionData = xmlString.FromXmlString<RemConnectionSessionData>(new SerializationOptions { UseXmlSerializer = true }) ?? new RemConnectionSessionData();
                value = get(remConnectionSessionData);
                return true;
            }

            value = getDefault();
            return false;
        }

        /// <summary>
        /// Same lookup as TryGetSessionDataFromRemSession, but a failure is logged as an error and
        /// getDefault is returned. getDefault may throw instead of returning, as
        /// GetErrorInfoFromRemSession does.
        /// </summary>
        protected T GetSessionDataFromRemSession<T>(string fittingSessionId, Func<RemConnectionSessionData, T> get, Func<T> getDefault, [CallerMemberName] string caller = null)
        {
            if (this.RemConnectionStorage.TryFindRemConnectionId(fittingSessionId, out string remSessionId)
                && this.RemConnectionStorage.TryFindRemConnectionForRead(remSessionId, out RemConnectionSession remSession))
            {
                string xmlString = remSession.Data;
                var remConnectionSessionData = xmlString.FromXmlString<RemConnectionSessionData>(new SerializationOptions { UseXmlSerializer = true }) ?? new RemConnectionSessionData();
                return get(remConnectionSessionData);
            }

            this.Log().Error($"{caller}: Unable to {nameof(GetSessionDataFromRemSession)} - remSession not found for fittingSession: {fittingSessionId}.");

            return getDefault();
        }

        /// <summary>
        /// Removes one occurrence for each entry of removeSpectrums, matched by Equals. For
        /// example, current [A, B, A] with remove [A] gives [B, A]. A null or empty
        /// removeSpectrums, or a null current, returns current itself rather than a new array.
        /// </summary>
        protected static AutoFitSpectrum[] ClearSpectrum(AutoFitSpectrum[] current, AutoFitSpectrum[] removeSpectrums)
        {
            if (removeSpectrums == null ||
                !removeSpectrums.Any() ||
                current == null)
            {
                return current;
            }

            var newSpectrums = current.ToList();
            foreach (var removeSpectrum in removeSpectrums)
            {
                newSpectrums.Remove(removeSpectrum);
            }
            return newSpectrums.ToArray();
        }

        /// <summary>
        /// Replaces by Id: the first spectrum with the same Id is dropped and the new one is added
        /// at the end. For example, [A(id 1), B(id 2)] updated with C(id 1) gives [B, C]. A null
        /// existing array counts as empty.
        /// </summary>
        protected static AutoFitSpectrum[] UpdateSpectrumArray(AutoFitSpectrum[] existingArray, AutoFitSpectrum autoFitSpectrum)
        {
            var spectrums = existingArray == null ?
                new List<AutoFitSpectrum>() :
                existingArray.ToList();

            var matchingSpectrum = spectrums.FirstOrDefault(s => s.Id.Equals(autoFitSpectrum.Id));
            if (matchingSpectrum != null)
            {
                spectrums.Remove(matchingSpectrum);
            }

            spectrums.Add(autoFitSpectrum);

            return spectrums.ToArray();
        }

        /// <summary>
        /// A newly created T is registered through SetBinauralValue under the type's name and the
        /// session id. When TemporaryData is null it is returned without being registered, so a
        /// later call creates another one.
        /// </summary>
        protected static T GetTemporarySession<T>(SessionData sessionData)
            where T : class, IGenericDataObject, new()
        {
            T session = GetTemporarySessionValue<T>(sessionData);
            if (session == null)
            {
                session = new T();

                GenericSystemData temporaryData = sessionData.TemporaryData;
                if (temporaryData == null)
                {
                    return session;
                }

                temporaryData.SetBinauralValue(session, TemporarySessionNameDictionary[typeof(T)], sessionData.SessionId);
            }

            return session;
        }

        /// <summary>
        /// An unregistered T throws ArgumentException. A null TemporaryData, or a stored value of
        /// another type, gives null through the as cast.
        /// </summary>
        private static T GetTemporarySessionValue<T>(SessionData sessionData) where T : class, IGenericDataObject
        {
            string name = null;
            Type type = typeof(T);
            if (TemporarySessionNameDictionary.ContainsKey(type))
            {
                name = TemporarySessionNameDictionary[type];
            }
            else
            {
                throw new ArgumentException($"{nameof(GetTemporarySessionValue)} method doesn't handle type {type}. Please add new entry if required");
            }

            return sessionData.TemporaryData?.GetBinauralValue(name) as T;
        }

        /// <summary>
        /// Maps each of the three supported state types to the key it is stored under;
        /// GetTemporarySession rejects any other type.
        /// </summary>
        protected static readonly Dictionary<Type, string> TemporarySessionNameDictionary = new Dictionary<Type, string>()
        {
            {typeof(AutoFitManagerState), nameof(AutoFitManagerState)},
            {typeof(AutoFitGraphData), nameof(AutoFitGraphData)},
            {typeof(AutoFitMeasuringState), nameof(AutoFitMeasuringState)},
        };
    }
}
