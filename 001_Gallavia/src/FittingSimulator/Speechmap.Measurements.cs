namespace Gallavia.FittingSimulator
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Text.RegularExpressions;
    using Gallavia;
    using Gallavia.Audiometry;
    using Gallavia.Common;
    using Gallavia.Exceptions;
    using Gallavia.Speechmap;

    public partial class Speechmap : Gallavia.Speechmap.ISpeechmap
    {

        #region Public Methods

        /// <summary>
        /// Requests the test data for the specified test, left or right side.
        /// </summary>
        public bool getTestResults(IMode mode, ISide side, ITestNumber testnumber)
        {
            // The work runs on a new thread, so true only means the request was started; the
            // results arrive later through the MeasurementResults event.
            Thread t = new Thread(() => getTest(mode, side, testnumber));
            t.Start();
            return true;
        }

        private void getTest(IMode mode, ISide side, ITestNumber testnumber)
        {
            // Create test data using random numbers...
            Random rnd = new Random();
            // Random.Next excludes its upper bound, so each point falls within value-5 to value+4,
            // for example 55 gives 50 to 59.
            int offsetThreshold = 5;
            int fromThreshold = 40;
            int toThreshold = 80;
            int fromTD = 40;
            int toTD = 50;
            int fromMPO = 30;
            int toMPO = 40;
            int fromREIG = 45;
            int toREIG = 55;
            int fromT = 40;
            int toT = 80;
            int fromSS = 40;
            int toSS = 80;

            // Get the frequency span based on the model..
            int length = 73;
            // The loops run from 0 to length inclusive, so a VF2 gets 74 points and every other
            // model gets 66.
            if (!_TargetModel.Equals(Equipment.VF2)) length = 65;

            List<string> DataList = null;

            ICurve ac = null;
            ICurve uclAC = null;
            ICurve mpoAC = null;
            ICurve reigAC = null;
            double? t = null;
            double? ss = null;

            ICurve bc = null;
            ICurve uclBC = null;
            ICurve mpoBC = null;
            ICurve reigBC = null;
            double? tBC = null;
            double? ssBC = null;

            int value = -1;

            // AC
            DataList = new List<string>();
            // The base level is drawn once per curve, which keeps all points of that curve within
            // a narrow band around it.
            value = rnd.Next(fromThreshold, toThreshold);
            for (int j = 0; j <= length; j++)
            {
                DataList.Add(rnd.Next(value - offsetThreshold, value + offsetThreshold).ToString(culture));
            }
            // Only this curve and the BC threshold are built as an Audiogram, while the other
            // curves are built as Octave12th.
            ac = Audiogram.fromLevelStrings(DataList);

            DataList = new List<string>();
            value = rnd.Next(fromTD, toTD);
            for (int k = 0; k <= length; k++)
            {
                DataList.Add(rnd.Next(value - offsetThreshold, value + offsetThreshold).ToString(culture));
            }
            uclAC = Octave12th.fromLevelStrings(DataList);

            DataList = new List<string>();
            value = rnd.Next(fromMPO, toMPO);
            for (int l = 0; l <= length; l++)
            {
                DataList.Add(rnd.Next(value - offsetThreshold, value + offsetThreshold).ToString(culture));
            }
            mpoAC = Octave12th.fromLevelStrings(DataList);

            DataList = new List<string>();
            value = rnd.Next(fromREIG, toREIG);
            for (int m = 0; m <= length; m++)
            {
                DataList.Add(rnd.Next(value - offsetThreshold, value + offsetThreshold).ToString(culture));
            }
            reigAC = Octave12th.fromLevelStrings(DataList);

            // These two values are single numbers, not curves, and they are also cleared for the
            // side that was not asked for.
            t = (double)rnd.Next(fromT, toT);

            // Tone screen
            ss = (double)rnd.Next(fromSS, toSS);

            // BC
            DataList = new List<string>();
            value = rnd.Next(fromThreshold, toThreshold);
            for (int n = 0; n <= length; n++)
            {
                DataList.Add(rnd.Next(value - offsetThreshold, value + offsetThreshold).ToString(culture));
            }
            bc = Audiogram.fromLevelStrings(DataList);

            DataList = new List<string>();
            value = rnd.Next(fromTD, toTD);
            for (int o = 0; o <= length; o++)
            {
                DataList.Add(rnd.Next(value - offsetThreshold, value + offsetThreshold).ToString(culture));
            }
            uclBC = Octave12th.fromLevelStrings(DataList);

            DataList = new List<string>();
            value = rnd.Next(fromMPO, toMPO);
            for (int p = 0; p <= length; p++)
            {
                DataList.Add(rnd.Next(value - offsetThreshold, value + offsetThreshold).ToString(culture));
            }
            mpoBC = Octave12th.fromLevelStrings(DataList);

            DataList = new List<string>();
            value = rnd.Next(fromREIG, toREIG);
            for (int q = 0; q <= length; q++)
            {
                DataList.Add(rnd.Next(value - offsetThreshold, value + offsetThreshold).ToString(culture));
            }
            reigBC = Octave12th.fromLevelStrings(DataList);

            tBC = (double)rnd.Next(fromT, toT);
            ssBC = (double)rnd.Next(fromSS, toSS);

            // Both sides are always generated, and then the side that was not requested is set to
            // null, left keeping only the AC set and right only the BC set. Any other side key
            // keeps both sets.
            if (side.key == "left")
            {
                bc = null;
                uclBC = null;
                mpoBC = null;
                reigBC = null;
                tBC = null;
                ssBC = null;
            }
            else if (side.key == "right")
            {
                ac = null;
                uclAC = null;
                mpoAC = null;
                reigAC = null;
                t = null;
                ss = null;
            }

            // Send test results...
            MeasurementResults(new MeasurementResults(ac, uclAC, mpoAC, reigAC, t, ss, bc, uclBC, mpoBC, reigBC, tBC, ssBC));
        }

        /// <summary>
        /// Requests the Test Calibration status for the specified Speechmap test and side.
        /// </summary>
        public bool isCalibrated(IMode mode, ISide side)
        {
            // This always reports true on a new thread, because the simulator has no calibration
            // state.
            Thread t = new Thread(() => calibrated(mode, side));
            t.Start();
            return true;
        }

        private void calibrated(IMode mode, ISide side)
        {
            bool isCalibrated = true;
            Calibrated(isCalibrated);
        }

        /// <summary>
        /// Requests the Test Equalization status for the specified Speechmap test and side.
        /// </summary>
        public bool isEqualized(IMode mode, ISide side)
        {
            Thread t = new Thread(() => equalized(mode, side));
            t.Start();
            return true;
        }

        private void equalized(IMode mode, ISide side)
        {

            EqualizedResults equalizedResults = new EqualizedResults(true, true, true);
            // VF1 models, matched by symbol name or label with case ignored, report the third
            // equalization flag as false, while every other model reports all three flags as true.
            if (_TargetModel.symbol.name.ToLower().Equals("vf1") || _TargetModel.label.ToLower().Equals("verifit")) equalizedResults = new EqualizedResults(true, true, false);

            Equalized(equalizedResults);
        }

        /// <summary>
        /// Requests the Target levels based on the optional stimulus, level and side parameters.
        /// </summary>
        public bool calculateTargets(IStimulus stimulus, ILevel level, ISide side)
        {
            Thread t = new Thread(() => calcTargets(stimulus, level, side));
            t.Start();
            return true;
        }

        private void calcTargets(IStimulus stimulus, ILevel level, ISide side)
        {

            // Every character except digits and dots is removed before parsing, so a key such as
            // "65dB" becomes 65. A key with no digits, or one with a decimal point, makes
            // int.Parse throw on this worker thread.
            string lev = System.Text.RegularExpressions.Regex.Replace(level.key, "[^0-9.]", "");
            int intLevel = int.Parse(lev);

            Random rdm = new Random();
            int offset = 10;
            List<string> dl = new List<string>();
            List<string> dlc = new List<string>();
            // The range 0 to 12 inclusive gives 13 target points per side, each drawn within
            // level-10 to level+9.
            for (int i = 0; i <= 12; i++)
            {
                dl.Add(rdm.Next(intLevel - offset, intLevel + offset).ToString(culture));
                dlc.Add(rdm.Next(intLevel - offset, intLevel + offset).ToString(culture));
            }

            // With no matching side key, both the left and the right targets are returned.
            MeasurementResults results = new MeasurementResults(Audiogram.fromLevelStrings(dl), null, null, null, null, null, Audiogram.fromLevelStrings(dlc), null, null, null, null, null);
            if (side.key == "left")
                results = new MeasurementResults(Audiogram.fromLevelStrings(dl), null, null, null, null, null, null, null, null, null, null, null);
            else if (side.key == "right")
                results = new MeasurementResults(null, null, null, null, null, null, Audiogram.fromLevelStrings(dlc), null, null, null, null, null);

            CalculateTargets(results);
        }

        /// <summary>
        /// Prepares the probe microphone equalizer for the required stimulus and level of the speech signal,
        /// then simulates the measurement.
        /// </summary>
        /// <param name="mode">The active Spechmap Test type.</param>
        /// <param name="side">The active SpechMap side.</param>
        /// <param name="testnumber">The active SpeechMap's test number.</param>
        /// <param name="stimulus">Defines the frequency profile for the test signal.</param>
        /// <param name="level">Defines the intensity SPL for the test signal.</param>
        /// <param name="duration">Defines the expected measurement time for the test.</param>
        /// <param name="muteHearingInstrument">Mutes the adapter's receiver if not null.</param>
        /// <param name="unmuteHearingInstrument">Unmutes the adapter's receiver if not null. Only called after equalization has completed.</param>
        public bool setMeasurementTest(IMode mode, ISide side, ITestNumber testnumber, IStimulus stimulus, ILevel level, double? duration, MuteHearingInstrument muteHearingInstrument = null, UnmuteHearingInstrument unmuteHearingInstrument = null)
        {

            // The binaural flag is read from the field when the thread is created, not when the
            // parameters are passed in.
            Thread t = new Thread(() => setTest(mode, side, testnumber, stimulus, level, duration, muteHearingInstrument, unmuteHearingInstrument, _binauralAssistedEQ));
            t.Start();
            return true;

        }

        private void setTest(IMode mode, ISide side, ITestNumber testnumber, IStimulus stimulus, ILevel level, double? duration, MuteHearingInstrument muteHearingInstrument = null, UnmuteHearingInstrument unmuteHearingInstrument = null, bool binauralAssistedEQ = false)
        {

            // The cancel flag is reset before equalization starts, so a cancel issued before this
            // call is lost.
            _Cancel_Measurement = false;

            // mute, equalize and unmute...
            if (muteHearingInstrument != null) muteHearingInstrument(new Equalizer());

            // Equalization blocks this thread for 2 to 4 seconds unless it is cancelled. Unmute
            // always runs after it, even when the measurement was cancelled.
            equalize(mode, side, binauralAssistedEQ);

            if (unmuteHearingInstrument != null) unmuteHearingInstrument(new Equalizer());

            // check for cancel...
            if (_Cancel_Measurement) return;

            // Get responses from the sim app...
            Thread t = new Thread(() => getMeasurementProgress(mode, side, testnumber));
            // Measurement polling runs on a separate thread, so this method returns as soon as
            // equalization finishes.
            t.Start();

        }

        /// <summary>
        /// Request to cancel a test in progress.
        /// </summary>
        public bool cancelTest()
        {
            Thread t = new Thread(() => cancel());
            t.Start();
            return true;
        }

        private void cancel()
        {
            bool isCancelled = true;
            // The flag is set before the event is raised, so the polling loops stop on their next
            // check.
            _Cancel_Measurement = true;
            CancelTest(isCancelled);
        }

        /// <summary>
        /// Cancels the Binaural Assisted EQ tool
        /// </summary>
        public bool cancelBinauralSoundFieldAssist()
        {
            Thread t = new Thread(() => cancelBinauralSoundFieldAssistTool());
            t.Start();
            return true;
        }

        private void cancelBinauralSoundFieldAssistTool()
        {
            bool isCancelled = true;
            // Only the equalization loop reads this flag, and nothing here resets it, so once it
            // is set every later equalization ends at once.
            _Cancel_BinauralSoundFieldAssist = isCancelled;
        }

        /// <summary>
        /// Cancels the current ProbeGUIDE measurement in progress
        /// </summary>
        public bool cancelProbeGUIDE()
        {
            Thread t = new Thread(() => cancelProbeguide());
            t.Start();
            return true;
        }

        private void cancelProbeguide()
        {
            bool isCancelled = true;
            // Nothing in this class reads this flag.
            _Cancel_ProbeGUIDE = isCancelled;
        }

        public bool sendErrorCode(ErrorEnum error)
        {
            Thread t = new Thread(() => sendError(error));
            t.Start();
            return true;
        }

        private void sendError(ErrorEnum error)
        {
            string method = "Speechmap.sendErrorCode";

            try
            {
                // These five codes are reported through the ServerException event, and every other
                // code, including UnknownException, is reported through the ApplicationException
                // event.
                if (error.Equals(Gallavia.Exceptions.ErrorEnum.ServerException) ||
                            error.Equals(Gallavia.Exceptions.ErrorEnum.ConnectionUnavailable) ||
                            error.Equals(Gallavia.Exceptions.ErrorEnum.IncompatibleVersion) ||
                            error.Equals(Gallavia.Exceptions.ErrorEnum.InvalidCommand) ||
                            error.Equals(Gallavia.Exceptions.ErrorEnum.InvalidParamters))
                {
                    // The exception is thrown and caught here only so that it reaches the matching
                    // event, and it never leaves this method.
                    throw new Gallavia.Exceptions.ServerException(error, method, "sendErrorCode", "message");
                }
                else
                {
                    throw new Gallavia.Exceptions.ApplicationException(error, method, "sendErrorCode", "message");
                }
            }
            catch (Gallavia.Exceptions.ApplicationException e)
            {
                ApplicationException(e);
            }
            catch (Gallavia.Exceptions.ServerException e)
            {
                ServerException(e);
            }
        }

        /// <summary>
        /// Returning true keeps the caller's loop running. Any pair other than measure/busy or
        /// equalize/busy, such as status/idle, returns false and ends the loop.
        /// </summary>
        private bool getStatus(ISide side, string command, string state, int percentageComplete)
        {

            bool value = false;
            string s = state;
            string c = command;

            // Measure state
            if (c == "measure" && s == "busy")
            {
                // A command received so be ready to return false to our loop...
                value = true;

                List<string> dl = null;
                ICurve ac = null;
                ICurve uclAC = null;
                ICurve mpoAC = null;
                ICurve bc = null;
                ICurve uclBC = null;
                ICurve mpoBC = null;
                int? pc = null;

                // Create measurement results...
                Random rnd = new Random();

                int offsetThreshold = 5;
                int fromThreshold = 40;
                // These ranges differ from the ones in getTest, so progress curves and final
                // results come from different distributions.
                int toThreshold = 60;
                int fromTD = 30;
                int toTD = 50;
                int fromMPO = 45;
                int toMPO = 65;

                // Get the frequency span based on the model..
                int length = 73;
                if (!_TargetModel.Equals(Equipment.VF2)) length = 65;

                // AC
                dl = new List<string>();
                int aThreshold = rnd.Next(fromThreshold, toThreshold);
                for (int aj = 0; aj <= length; aj++)
                {
                    dl.Add(rnd.Next(aThreshold - offsetThreshold, aThreshold + offsetThreshold).ToString(culture));
                }
                // Unlike getTest, the AC threshold here is built as an Octave12th, not as an
                // Audiogram.
                ac = Octave12th.fromLevelStrings(dl);

                dl = new List<string>();
                int td = rnd.Next(fromTD, toTD);
                for (int ak = 0; ak <= length; ak++)
                {
                    dl.Add(rnd.Next(td - offsetThreshold, td + offsetThreshold).ToString(culture));
                }
                uclAC = Octave12th.fromLevelStrings(dl);

                dl = new List<string>();
                int mpo = rnd.Next(fromMPO, toMPO);
                for (int al = 0; al <= length; al++)
                {
                    dl.Add(rnd.Next(mpo - offsetThreshold, mpo + offsetThreshold).ToString(culture));
                }
                mpoAC = Octave12th.fromLevelStrings(dl);

                // BC
                dl = new List<string>();
                int bThreshold = rnd.Next(fromThreshold, toThreshold);
                for (int bj = 0; bj <= length; bj++)
                {
                    dl.Add(rnd.Next(bThreshold - offsetThreshold, bThreshold + offsetThreshold).ToString(culture));
                }
                bc = Octave12th.fromLevelStrings(dl);

                dl = new List<string>();
                int bTD = rnd.Next(fromTD, toTD);
                for (int bk = 0; bk <= length; bk++)
                {
                    dl.Add(rnd.Next(bTD - offsetThreshold, bTD + offsetThreshold).ToString(culture));
                }
                uclBC = Octave12th.fromLevelStrings(dl);

                dl = new List<string>();
                int bMPO = rnd.Next(fromMPO, toMPO);
                for (int bl = 0; bl <= length; bl++)
                {
                    dl.Add(rnd.Next(bMPO - offsetThreshold, bMPO + offsetThreshold).ToString(culture));
                }
                mpoBC = Octave12th.fromLevelStrings(dl);

                // As in getTest, the side that was not requested is cleared, and a side key other
                // than left or right keeps both.
                if (side.key == "left")
                {
                    bc = null;
                    uclBC = null;
                    mpoBC = null;
                }
                else if (side.key == "right")
                {
                    ac = null;
                    uclAC = null;
                    mpoAC = null;
                }

                // Every loop pass raises this event with a new random curve, so the loop sends as
                // many events as it can run with no delay between them.
                pc = percentageComplete;
                MeasurementProgress(new MeasurementProgress(ac, uclAC, mpoAC, bc, uclBC, mpoBC, pc));
            }
            // Equalize state
            else if (c == "equalize" && s == "busy")
            {
                value = true;
            }

            return value;

        }

        /// <summary>
        /// The mode and the assisted flag are ignored, and only the side is passed on.
        /// </summary>
        private void equalize(IMode mode, ISide side, Boolean assisted)
        {
            getEqualizeProgress(side);
        }

        /// <summary>
        /// Polls the simulated status with the `equalize` command until the state is reported idle.
        /// The goal of this software simulation is to ensure we emulate the time taken to equalize.
        /// </summary>
        /// <param name="side"></param>
        private void getEqualizeProgress(ISide side)
        {
            Random rdm = new Random();
            // Next excludes its upper bound, so equalization lasts 2, 3 or 4 whole seconds.
            DateTime endTime = DateTime.Now.AddSeconds(rdm.Next(2, 5));

            string cmd = "equalize";
            string state = "busy";

            // Wait until `equalized` changes to false...
            while (_Cancel_Measurement == false && _Cancel_BinauralSoundFieldAssist == false && getStatus(side, cmd, state, 0))
            {

                // NOTE : Need to fake reporting  a state of idle from the HA SIM application ( using
                // the measure command as the state variable is reflected between both commands as a state).
                if (DateTime.Now >= endTime)
                {
                    // Changing the command to status makes getStatus return false on the next
                    // pass, which ends the loop.
                    cmd = "status";
                    state = "idle";
                }
            }
        }

        /// <summary>
        /// Polls the simulated status with the `measure` command until the state is reported idle.
        /// The goal of this software simulation is to ensure we emulate the time taken for
        /// generating a speech signal through speakers into a physical test box, recording the signals impact at tone locations,
        /// and sending back the results.
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="side"></param>
        /// <param name="testnumber"></param>
        private void getMeasurementProgress(IMode mode, ISide side, ITestNumber testnumber)
        {
            Random rnd = new Random();
            // The measurement lasts 7 to 14 whole seconds.
            int duration = rnd.Next(7, 15);

            DateTime startTime = DateTime.Now;
            DateTime endTime = DateTime.Now.AddSeconds(duration);
            double delta = (endTime - startTime).TotalSeconds;
            int delay = 0;

            string cmd = "measure";
            string state = "busy";

            // Wait until `measurementCompleted` changes to false...
            while (_Cancel_Measurement == false && getStatus(side, cmd, state, delay))
            {
                if (DateTime.Now >= endTime)
                {
                    cmd = "status";
                    state = "idle";
                }

                // This is the elapsed share of the duration as a percentage, for example 5 seconds
                // of 10 gives 50. It can go slightly above 100 on the last pass before the loop
                // ends.
                delay = Convert.ToInt32(((DateTime.Now - startTime).TotalSeconds * 100) / delta);
            }

            // Final results are sent only when the measurement was not cancelled.
            if (_Cancel_Measurement == false) getTest(mode, side, testnumber);

        }

        #endregion

    }
}
