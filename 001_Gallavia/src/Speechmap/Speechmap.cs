/*
 * Drives a server-side Speechmap application by sending text commands through the transceiver and
 * parsing each JSON reply. Every public request starts a new thread and returns true at once;
 * results and failures arrive only through the events, raised on that worker thread. The transport
 * helpers add a version-dependent prefix, turn "error" replies into exceptions and convert JSON
 * arrays and key/title pairs into audiometry and configuration objects. getAppConfigurations fills
 * the list of sides that getClientData later attaches to each Prescription. The cancel methods set
 * flags that the polling loops inside setMeasurementTest check between status requests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;
using Gallavia.Audiometry;
using Gallavia.Exceptions;
using Gallavia.FittingSystem;

namespace Gallavia.Speechmap
{
    /// <summary>
    /// The server's Speechmap application, driven over the FittingService's Transceiver. Every
    /// request runs on a new thread and reports through the events, like ProbeGUIDE.
    /// </summary>
    internal class Speechmap : ISpeechmap
    {
        /// <summary>
        /// Every command goes through this transceiver, from whichever worker thread the request
        /// runs on.
        /// </summary>
        private Transceiver _transceiver = null;
        private Version _ServerVersion = null;
        /// <summary>
        /// Set once in the constructor and passed with every command; empty for older servers.
        /// </summary>
        private String _VerifitLink_VersionPrepend = null;
        private IAudiogramAdapter _audiogramAdapter = null;
        private bool _binauralAssistedEQ = false;

        /// <summary>
        /// Written by the cancel methods on the caller's thread and read by the polling loops on a
        /// worker thread.
        /// </summary>
        private bool _Cancel_Measurement = false;
        private bool _Cancel_BinauralSoundFieldAssist = false;
        private bool _Cancel_ProbeGUIDE = false;
        /// <summary>
        /// Empty until getAppConfigurations has parsed a reply; getClient passes this list into
        /// every Prescription it builds.
        /// </summary>
        private List<ISide> _sides = new List<ISide>();

        /// <summary>
        /// Invariant culture makes a duration of 2.5 go out as "2.5" whatever the machine's
        /// regional settings are.
        /// </summary>
        CultureInfo culture = CultureInfo.InvariantCulture;

        internal Speechmap(Transceiver transceiver, string serverVersion, IAudiogramAdapter audiogramAdapter, bool binauralAssistedEQ)
        {
            _transceiver = transceiver;
            // A malformed version string throws here, in the constructor, rather than through the
            // exception events.
            _ServerVersion = new Version(serverVersion);
            _audiogramAdapter = audiogramAdapter;
            _binauralAssistedEQ = binauralAssistedEQ;

            // Same prefix rule as ProbeGUIDE: servers up to 3.1 take plain commands.
            if (_ServerVersion.Major < 3 || (_ServerVersion.Major == 3 && _ServerVersion.Minor <= 1))
                _VerifitLink_VersionPrepend = String.Empty;
            else
                _VerifitLink_VersionPrepend = String.Format("{0} ", "VerifitLink3");
        }

        #region [ Transport ]
        /// <summary>
        /// Sends one command and returns the reply's "result"; an "error" reply throws.
        /// </summary>
        private JToken send(string callLocation, string method, params string[] args)
        {
            // The prefix is supplied on every call, so all requests for one instance use the same
            // command form.
            string cmd = _transceiver.generateCommand(_VerifitLink_VersionPrepend, method, args);
            string ret = _transceiver.command(cmd, false);
            // A reply that is not JSON makes Parse throw; run reports that as an UnknownException
            // through onApplicationException.
            JObject res = JObject.Parse(ret);

            // An "error" key fails the call even when a "result" is also present; the whole raw
            // reply is wrapped.
            if (res["error"] != null)
                throw new Gallavia.Exceptions.ApplicationException(callLocation, new GallaviaException(ret));

            // Null when the reply has no "result"; isOne treats that as false.
            return res["result"];
        }

        private static bool isOne(JToken result)
        {
            // Only the exact text "1" counts: a JSON 1 or "1" gives true, while 2, "0", or a JSON
            // true (whose text is "True") give false.
            return result != null && result.ToString() == "1";
        }

        /// <summary>
        /// Runs one request on a new thread, raising the matching exception event on failure.
        /// </summary>
        private bool run(string callLocation, Action work)
        {
            // The thread is never joined, so the true returned below only means the work was
            // started, not that it succeeded.
            Thread t = new Thread(() =>
            {
                // Specific handlers come before the general one, so exceptions already carrying a
                // location keep it and everything else is wrapped as UnknownException.
                try { work(); }
                catch (Gallavia.Exceptions.ApplicationException e) { ApplicationException(e); }
                catch (ServerException e) { ServerException(e); }
                catch (Exception e) { ApplicationException(new Gallavia.Exceptions.ApplicationException(ErrorEnum.UnknownException, callLocation, callLocation, e.Message, e)); }
            });
            t.Start();
            return true;
        }

        /// <summary>
        /// Each element is taken as text, so [40, 45] becomes "40" and "45" for the level parsers.
        /// </summary>
        private static List<string> levels(JToken token)
        {
            List<string> list = new List<string>();
            foreach (JToken level in token)
                list.Add(level.ToString());
            return list;
        }

        private static ICurve audiogram(JToken token)
        {
            // A missing or JSON-null curve becomes a null ICurve instead of an empty one.
            return token == null || token.Type == JTokenType.Null ? null : Gallavia.Audiometry.Audiogram.fromLevelStrings(levels(token));
        }

        private static ICurve octave12th(JToken token)
        {
            return token == null || token.Type == JTokenType.Null ? null : Octave12th.fromLevelStrings(levels(token));
        }

        private static double? number(JToken token)
        {
            // Null or missing stays null, so an absent SII value can be told apart from 0.
            return token == null || token.Type == JTokenType.Null ? (double?)null : token.Value<double>();
        }

        private static T keyed<T>(JToken token, Func<string, string, T> create) where T : class
        {
            // Only "key" and "title" are read; a missing field gives null for that argument.
            return token == null || token.Type == JTokenType.Null ? null : create((string)token["key"], (string)token["title"]);
        }

        /// <summary>
        /// Runs lazily, so a "data" member that is not an object of properties fails during the
        /// caller's foreach, not when this is called.
        /// </summary>
        private static IEnumerable<JProperty> data(JToken token)
        {
            foreach (JToken item in token["data"])
                yield return (JProperty)item;
        }

        /// <summary>
        /// One ear's part of a reply; null when the ear is missing or sent as null.
        /// </summary>
        private static JToken ear(JToken result, string side)
        {
            // A missing ear and an explicit JSON null are both reduced to null, so callers need
            // only one check.
            JToken token = result[side];
            return token == null || token.Type == JTokenType.Null ? null : token;
        }

        /// <summary>
        /// For each ear six values are read; when an ear is absent, all six of its arguments are
        /// null.
        /// </summary>
        private static MeasurementResults results(JToken result)
        {
            JToken l = ear(result, "left");
            JToken r = ear(result, "right");
            return new MeasurementResults(
                l == null ? null : audiogram(l["targets"]), l == null ? null : octave12th(l["ltass"]),
                l == null ? null : octave12th(l["percentile30"]), l == null ? null : octave12th(l["percentile99"]),
                l == null ? null : number(l["aidedsii"]), l == null ? null : number(l["unaidedsii"]),
                r == null ? null : audiogram(r["targets"]), r == null ? null : octave12th(r["ltass"]),
                r == null ? null : octave12th(r["percentile30"]), r == null ? null : octave12th(r["percentile99"]),
                r == null ? null : number(r["aidedsii"]), r == null ? null : number(r["unaidedsii"]));
        }
        #endregion

        #region [ Requests ]
        public bool getAppConfigurations(bool ShowCalibratedSpeechOnly)
        {
            return run("Speechmap.getAppConfigurations", () => getAppConfigs(ShowCalibratedSpeechOnly));
        }

        /// <summary>
        /// Reads the modes, sides and tests, then each mode's instruments, stimuli, targets and
        /// RECD choices. With ShowCalibratedSpeechOnly only stimuli marked calibrated are kept.
        /// </summary>
        private void getAppConfigs(bool showCalibratedSpeechOnly)
        {
            // The reply holds "modes", "sides" and "tests", each with a "data" object keyed by
            // item key.
            string callLocation = "Speechmap.getAppConfigurations";
            JToken appInfo = send(callLocation, "getAppInfo", "speechmap");

            List<IMode> modes = new List<IMode>();
            List<ITestNumber> testNumbers = new List<ITestNumber>();
            List<ISide> sides = new List<ISide>();

            foreach (JProperty modeProperty in data(appInfo["modes"]))
            {
                // One extra request per mode: three modes mean four round trips in total.
                JToken modeInfo = send(callLocation, "getAppConfigs", "speechmap", modeProperty.Name);

                List<IInstrument> instruments = new List<IInstrument>();
                foreach (JProperty p in data(modeInfo["instruments"]))
                {
                    List<IVenting> ventings = new List<IVenting>();
                    // The nesting repeats: the venting list lies at instrument.data.venting.data.
                    foreach (JProperty v in data(p.Value["data"]["venting"]))
                        ventings.Add(new Venting(v.Name, (string)v.Value["title"]));
                    instruments.Add(new Instrument(p.Name, (string)p.Value["title"], ventings));
                }

                List<IStimulus> stimuli = new List<IStimulus>();
                foreach (JProperty p in data(modeInfo["stimuli"]))
                {
                    // The flag is compared as text; a stimulus without a "calibrated" entry is
                    // dropped when filtering.
                    if (showCalibratedSpeechOnly && (string)p.Value["data"]["calibrated"] != "1")
                        continue;
                    List<ILevel> stimulusLevels = new List<ILevel>();
                    foreach (JProperty l in data(p.Value["data"]["level"]))
                        stimulusLevels.Add(new Level(l.Name, (string)l.Value["title"]));
                    stimuli.Add(new Stimulus(p.Name, (string)p.Value["title"], stimulusLevels));
                }

                List<ITarget> targets = new List<ITarget>();
                foreach (JProperty p in data(modeInfo["targets"]))
                {
                    List<ITransducer> transducers = new List<ITransducer>();
                    List<ILanguageType> languageTypes = new List<ILanguageType>();
                    List<IBinaural> binaurals = new List<IBinaural>();
                    foreach (JProperty t in data(p.Value["data"]["hltransducer"]))
                        transducers.Add(new Transducer(t.Name, (string)t.Value["title"]));
                    foreach (JProperty t in data(p.Value["data"]["languagetype"]))
                        languageTypes.Add(new LanguageType(t.Name, (string)t.Value["title"]));
                    foreach (JProperty t in data(p.Value["data"]["binaural"]))
                        binaurals.Add(new Binaural(t.Name, (string)t.Value["title"]));
                    targets.Add(new Target(p.Name, (string)p.Value["title"], transducers, languageTypes, binaurals));
                }

                List<IRECDType> recdTypes = new List<IRECDType>();
                List<IRECDEarpiece> recdEarpieces = new List<IRECDEarpiece>();
                // The RECD group is keyed by category; entries of categories other than the two
                // below are read but discarded.
                foreach (JProperty p in data(modeInfo["recd"]))
                {
                    foreach (JProperty t in data(p.Value))
                    {
                        if (p.Name == "recdtype") recdTypes.Add(new RECDType(t.Name, (string)t.Value["title"]));
                        if (p.Name == "recdearpiece") recdEarpieces.Add(new RECDEarpiece(t.Name, (string)t.Value["title"]));
                    }
                }

                modes.Add(new Mode(modeProperty.Name, (string)modeProperty.Value["title"], instruments, stimuli, targets, recdTypes, recdEarpieces));
            }

            foreach (JProperty p in data(appInfo["sides"]))
                sides.Add(new Side(p.Name, (string)p.Value["title"]));
            foreach (JProperty p in data(appInfo["tests"]))
                testNumbers.Add(new TestNumber(p.Name, (string)p.Value["title"]));

            // Replaced only after the whole reply has parsed, so a failure part way keeps the
            // previous sides.
            _sides = sides;
            AppConfigs(new SpeechmapConfigs(modes, sides, testNumbers));
        }

        public bool setClientData(IMode mode, Prescription prescription)
        {
            // The prescription's own argument text is sent after the mode, e.g.
            // "setClientData rem -target dsladult ...".
            return run("Speechmap.setClientData", () =>
                SetClientData(isOne(send("Speechmap.setClientData", "setClientData", mode.key, prescription.generate(_audiogramAdapter)))));
        }

        public bool getClientData()
        {
            return run("Speechmap.getClientData", () => getClient());
        }

        private void getClient()
        {
            JToken r = send("Speechmap.getClientData", "getClientData");

            // The reply carries only key and title, so sub-lists are left empty.
            ITarget target = keyed<ITarget>(r["target"], (k, t) => new Target(k, t, new List<ITransducer>(), new List<ILanguageType>(), new List<IBinaural>()));
            ILanguageType language = keyed<ILanguageType>(r["languagetype"], (k, t) => new LanguageType(k, t));
            Fitting fitting = new Fitting(
                keyed<ITransducer>(r["transducer"], (k, t) => new Transducer(k, t)),
                keyed<IInstrument>(r["leftinstrument"], (k, t) => new Instrument(k, t, new List<IVenting>())),
                keyed<IVenting>(r["leftventing"], (k, t) => new Venting(k, t)),
                keyed<IInstrument>(r["rightinstrument"], (k, t) => new Instrument(k, t, new List<IVenting>())),
                keyed<IVenting>(r["rightventing"], (k, t) => new Venting(k, t)),
                keyed<IBinaural>(r["binaural"], (k, t) => new Binaural(k, t)));

            // Age arrives as a whole number of months.
            Assessment.Age age = r["age"] == null ? null : Assessment.Age.Months(r["age"].Value<int>());
            // An ear's audiometry exists only when its hearing level is present; bone conduction
            // and UCL may still be null.
            Audiometry left = r["lefthl"] == null ? null : new Audiometry(audiogram(r["lefthl"]), audiogram(r["leftbc"]), audiogram(r["leftucl"]));
            Audiometry right = r["righthl"] == null ? null : new Audiometry(audiogram(r["righthl"]), audiogram(r["rightbc"]), audiogram(r["rightucl"]));

            // Uses the sides from the last getAppConfigurations; before that the list is empty.
            GetClientData(new Prescription(target, language, fitting, new Assessment(age, left, right), _sides));
        }

        public bool getMeasuredRECD(ISide side)
        {
            return run("Speechmap.getMeasuredRECD", () =>
            {
                JToken r = send("Speechmap.getMeasuredRECD", "getRECD", side.key);
                // Each ear present in the reply is parsed independently; a missing ear gives a
                // null Audiometry.
                GetMeasuredRECD(new Assessment(null, recd(ear(r, "left")), recd(ear(r, "right"))));
            });
        }

        private static Audiometry recd(JToken token)
        {
            if (token == null) return null;
            IRECDType type = keyed<IRECDType>(token["recdtype"], (k, t) => new RECDType(k, t));
            IRECDEarpiece earpiece = keyed<IRECDEarpiece>(token["recdearpiece"], (k, t) => new RECDEarpiece(k, t));
            // The RECD type key "wrecd" selects the wide frequency set; any other key uses the
            // standard audiogram frequencies.
            List<IFrequency> frequencies = type.key == "wrecd" ? AudiogramWide.FREQUENCIES_WIDE : Gallavia.Audiometry.Audiogram.FREQUENCIES;
            return new Audiometry(null, null, null, new RECD(type, earpiece, Gallavia.Audiometry.Point.toPoints(frequencies, levels(token["recddata"]))));
        }

        public bool getScreenCapture(IMode mode, ISide side)
        {
            // The server sends the capture as base64 image data.
            return run("Speechmap.getScreenCapture", () =>
            {
                JToken r = send("Speechmap.getScreenCapture", "getScreenCapture", mode.key, side.key);
                // Invalid base64 makes FromBase64String throw, which surfaces through
                // onApplicationException; the event is raised while the stream is still open.
                using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(r.ToString())))
                    ScreenCapture(Image.FromStream(stream));
            });
        }

        public bool getTestResults(IMode mode, ISide side, ITestNumber testnumber)
        {
            return run("Speechmap.getTestResults", () =>
                MeasurementResults(results(send("Speechmap.getTestResults", "getTestResults", mode.key, side.key, testnumber.key))));
        }

        public bool isCalibrated(IMode mode, ISide side)
        {
            return run("Speechmap.isCalibrated", () =>
                Calibrated(isOne(send("Speechmap.isCalibrated", "isCalibrated", mode.key, side.key))));
        }

        public bool isEqualized(IMode mode, ISide side)
        {
            return run("Speechmap.isEqualized", () =>
            {
                JToken r = send("Speechmap.isEqualized", "isEqualized", mode.key, side.key);
                // Each flag is true only when its field is "1"; a missing field reads as false.
                Equalized(new EqualizedResults(isOne(r["left"]), isOne(r["right"]), isOne(r["binaural"])));
            });
        }

        public bool calculateTargets(IStimulus stimulus, ILevel level, ISide side)
        {
            // Unlike the other requests, this command takes named options, e.g. "-stimulus", key,
            // "-level", key, "-side", key.
            return run("Speechmap.calculateTargets", () =>
                CalculateTargets(results(send("Speechmap.calculateTargets", "calculateTargets", "-stimulus", stimulus.key, "-level", level.key, "-side", side.key))));
        }

        public bool setMeasurementTest(IMode mode, ISide side, ITestNumber testnumber, IStimulus stimulus, ILevel level, double? duration, MuteHearingInstrument muteHearingInstrument = null, UnmuteHearingInstrument unmuteHearingInstrument = null)
        {
            // The setting is copied into the closure and passed to setTest as a plain argument.
            bool binauralAssistedEQ = _binauralAssistedEQ;
            return run("Speechmap.setMeasurementTest", () => setTest(mode, side, testnumber, stimulus, level, duration, muteHearingInstrument, unmuteHearingInstrument, binauralAssistedEQ));
        }

        /// <summary>
        /// Mutes, equalizes (waiting while the server reports "equalize" busy), unmutes, then
        /// starts the test and reports progress until the server leaves "measure" busy; the final
        /// results are read with getTestResults.
        /// </summary>
        private void setTest(IMode mode, ISide side, ITestNumber testnumber, IStimulus stimulus, ILevel level, double? duration, MuteHearingInstrument muteHearingInstrument, UnmuteHearingInstrument unmuteHearingInstrument, bool binauralAssistedEQ)
        {
            string callLocation = "Speechmap.setMeasurementTest";
            // Both flags are cleared at the start so a cancel from an earlier run does not stop
            // this one.
            _Cancel_Measurement = false;
            _Cancel_BinauralSoundFieldAssist = false;

            // Muting happens before equalizing; the finally block below restores the instrument
            // even when equalize or status throws.
            if (muteHearingInstrument != null) muteHearingInstrument(new Equalizer());
            try
            {
                if (binauralAssistedEQ) BinauralSoundFieldAssist(true);
                // When binaural assist is off, an empty argument is sent; a reply other than "1"
                // skips the wait but the test still starts.
                if (isOne(send(callLocation, "equalize", mode.key, side.key, binauralAssistedEQ ? "-binaural" : "")))
                {
                    // Polls every 100 ms while the server reports "equalize" busy: a 3 second
                    // equalization takes about 30 status requests.
                    while (!_Cancel_Measurement && !_Cancel_BinauralSoundFieldAssist && status(callLocation, "equalize", side) != null)
                    {
                        Thread.Sleep(100);
                    }
                }
            }
            finally
            {
                if (binauralAssistedEQ) BinauralSoundFieldAssist(false);
                if (unmuteHearingInstrument != null) unmuteHearingInstrument(new Equalizer());
            }

            // Only a measurement cancel stops here; cancelling binaural sound-field assist ends
            // the wait but lets the test start.
            if (_Cancel_Measurement) return;

            // Positional arguments begin with the application name; the duration is appended only
            // when given.
            List<string> args = new List<string> { "speechmap", mode.key, side.key, testnumber.key, stimulus.key, level.key };
            if (duration.HasValue) args.Add(duration.Value.ToString(culture));
            // A refused setTest ends the run without raising any event.
            if (!isOne(send(callLocation, "setTest", args.ToArray()))) return;

            JToken progress;
            // The status reply is assigned in the condition so the body can read that same reply's
            // curves and percentage.
            while (!_Cancel_Measurement && (progress = status(callLocation, "measure", side)) != null)
            {
                JToken l = ear(progress, "left");
                JToken r = ear(progress, "right");
                // Each ear's curves are null when that ear is absent from the progress reply.
                MeasurementProgress(new MeasurementProgress(
                    l == null ? null : octave12th(l["ltass"]), l == null ? null : octave12th(l["percentile30"]), l == null ? null : octave12th(l["percentile99"]),
                    r == null ? null : octave12th(r["ltass"]), r == null ? null : octave12th(r["percentile30"]), r == null ? null : octave12th(r["percentile99"]),
                    progress["percentage"] == null || progress["percentage"].Type == JTokenType.Null ? (int?)null : progress["percentage"].Value<int>()));
                Thread.Sleep(100);
            }

            // A cancel during measuring suppresses the final results.
            if (_Cancel_Measurement) return;
            // The final results are raised through the same event that getTestResults uses.
            MeasurementResults(results(send(callLocation, "getTestResults", mode.key, side.key, testnumber.key)));
        }

        /// <summary>
        /// Returns the status reply while the server reports the given command busy, else null.
        /// </summary>
        private JToken status(string callLocation, string command, ISide side)
        {
            // A reply whose id names another command, e.g. {"id":"measure","status":"busy"} while
            // waiting on "equalize", yields null and ends that loop.
            JToken r = send(callLocation, "status");
            if (r == null) return null;
            return (string)r["id"] == command && (string)r["status"] == "busy" ? r : null;
        }

        public bool cancelTest()
        {
            // The flag is set first so polling stops even if the cancel command fails.
            _Cancel_Measurement = true;
            return run("Speechmap.cancelTest", () => CancelTest(isOne(send("Speechmap.cancelTest", "cancelTest"))));
        }

        public bool cancelBinauralSoundFieldAssist()
        {
            _Cancel_BinauralSoundFieldAssist = true;
            // Uses the same "cancelTest" command as cancelTest; the reply raises no event.
            return run("Speechmap.cancelBinauralSoundFieldAssist", () => send("Speechmap.cancelBinauralSoundFieldAssist", "cancelTest"));
        }

        public bool cancelProbeGUIDE()
        {
            _Cancel_ProbeGUIDE = true;
            // The reply is discarded; failures still arrive through the exception events.
            return run("Speechmap.cancelProbeGUIDE", () => send("Speechmap.cancelProbeGUIDE", "cancel"));
        }

        public bool sendErrorCode(ErrorEnum error)
        {
            // The enum is converted to the server's error code before sending.
            return run("Speechmap.sendErrorCode", () => send("Speechmap.sendErrorCode", "sendErrorCode", ExceptionHelper.getErrorCodeFromEnum(error)));
        }
        #endregion

        #region [ Events ]
        public event EventHandler<ServerException> onServerException;
        /// <summary>
        /// Every raiser invokes its event on the worker thread that ran the request; with no
        /// subscribers nothing happens.
        /// </summary>
        void ServerException(ServerException e) { onServerException?.Invoke(this, e); }

        public event EventHandler<Gallavia.Exceptions.ApplicationException> onApplicationException;
        void ApplicationException(Gallavia.Exceptions.ApplicationException e) { onApplicationException?.Invoke(this, e); }

        public event EventHandler<UnknownException> onUnknownException;

        public event EventHandler<ISpeechmapConfigs> onSpeechmapConfigs;
        void AppConfigs(ISpeechmapConfigs configs) { onSpeechmapConfigs?.Invoke(this, configs); }

        public event EventHandler<bool> onSetClientData;
        void SetClientData(bool value) { onSetClientData?.Invoke(this, value); }

        public event EventHandler<Prescription> onGetClientData;
        void GetClientData(Prescription value) { onGetClientData?.Invoke(this, value); }

        public event EventHandler<Assessment> onGetMeasuredRECD;
        void GetMeasuredRECD(Assessment value) { onGetMeasuredRECD?.Invoke(this, value); }

        public event EventHandler<bool> onCalibrated;
        void Calibrated(bool value) { onCalibrated?.Invoke(this, value); }

        public event EventHandler<IEqualizedResults> onEqualized;
        void Equalized(IEqualizedResults value) { onEqualized?.Invoke(this, value); }

        public event EventHandler<IMeasurementResults> onCalculateTargets;
        void CalculateTargets(IMeasurementResults value) { onCalculateTargets?.Invoke(this, value); }

        public event EventHandler<bool> onCancelTest;
        void CancelTest(bool value) { onCancelTest?.Invoke(this, value); }

        public event EventHandler<IMeasurementProgress> onMeasurementProgress;
        void MeasurementProgress(IMeasurementProgress value) { onMeasurementProgress?.Invoke(this, value); }

        public event EventHandler<IMeasurementResults> onMeasurementResults;
        void MeasurementResults(IMeasurementResults value) { onMeasurementResults?.Invoke(this, value); }

        public event EventHandler<Image> onScreenCapture;
        /// <summary>
        /// Handlers receive the image while its source stream is still open.
        /// </summary>
        void ScreenCapture(Image value) { onScreenCapture?.Invoke(this, value); }

        public event EventHandler<bool> onBinauralSoundFieldAssist;
        void BinauralSoundFieldAssist(bool value) { onBinauralSoundFieldAssist?.Invoke(this, value); }
        #endregion
    }
}
