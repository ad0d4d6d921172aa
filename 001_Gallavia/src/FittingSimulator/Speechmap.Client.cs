/*
 * Handles ISpeechmap requests for the simulator screen: each public entry point starts a new
 * thread for the work and returns true at once. The worker either stores a supplied prescription
 * or builds random test data, then passes the result to SetClientData, GetMeasuredRECD,
 * GetClientData or getScreen. Random values come from fixed ranges and from the option lists in
 * configs.modes, formatted with the shared culture field. _TargetModel sets how many levels each
 * curve gets, and _sides is passed on unchanged into the generated prescription.
 */
using Gallavia.Common;
using System;
using Gallavia.Speechmap;
using Newtonsoft.Json;
using Gallavia.Audiometry;
using System.Collections.Generic;
namespace Gallavia.FittingSimulator
{
    /// <summary>
    /// Screen container for Simulation of ISpeechmap API
    /// </summary>
    public partial class Speechmap : ISpeechmap
    {
        #region Task data


        /// <summary>
        /// Set client data and Get the data and change the screen.
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="prescription"></param>
        /// <returns></returns>
        public bool setClientData(IMode mode, Prescription prescription)
        {
            // The lambda captures mode and prescription and runs setClient on a new thread, so any
            // screen work happens off the caller's thread.
            System.Threading.Thread t = new System.Threading.Thread(() =>
                setClient(mode, prescription)
            );
            t.Start();
            // True is returned as soon as the thread has started. It says nothing about whether
            // setClient finished or succeeded, and an exception in the worker reaches the worker
            // thread, not this caller.
            return true;
        }
        /// <summary>
        /// Update the screen to show the client data.
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="prescription"></param>
        private void setClient(IMode mode, Prescription prescription)
        {
            // The flag is always true here, so every call through this path asks SetClientData for
            // an update.
            bool upd = true;
            // clientData is assigned before SetClientData runs, so that field already holds the
            // new prescription when the update starts.
            clientData = prescription;
            SetClientData(upd);
        }

        /// <summary>
        /// Get Measured RECD Data and Populate info into the screen .
        /// </summary>
        /// <param name="side"></param>
        /// <returns></returns>
        public bool getMeasuredRECD(ISide side)
        {
            // Same pattern as setClientData: getRECD runs on its own thread and true is returned
            // without waiting for it.
            System.Threading.Thread t = new System.Threading.Thread(() =>
                getRECD(side)
            );
            t.Start();
            return true;
        }

        /// <summary>
        /// Get and update the screen with a HA-1 style RECD, but modified for the simulator.
        /// </summary>
        /// <param name="side"></param>
        private void getRECD(ISide side)
        {
            // rnd.Next(min, max) excludes max, so each RECD level is an integer from 20 to 59.
            Random rnd = new Random();
            int min = 20;
            int max = 60;

            // The RECD type and earpiece are fixed, not taken from configs, so every simulated
            // measured RECD uses the same type and earpiece.
            IRECDType menu = new RECDType("ha1recd", "HA-1 RECD");
            IRECDEarpiece earpiece = new RECDEarpiece("foamtip", "Foamtip");

            List<string> levelsL = new List<string>();
            List<string> levelsR = new List<string>();
            // The loop runs for i = 0..12 and adds thirteen levels per ear. Both ears are always
            // filled, and the unwanted side is dropped further down.
            for (int i = 0; i <= 12; i++)
            {
                levelsL.Add(rnd.Next(min, max).ToString(culture));
                levelsR.Add(rnd.Next(min, max).ToString(culture));
            }
            List<Gallavia.Audiometry.IPoint> pointsL;
            List<Gallavia.Audiometry.IPoint> pointsR;

            // The type key chooses the frequency table the levels are paired with:
            // FREQUENCIES_WIDE for "wrecd", Audiogram.FREQUENCIES for any other key.
            if (menu.key == "wrecd")
            {
                pointsL = Gallavia.Audiometry.Point.toPoints(Gallavia.Audiometry.AudiogramWide.FREQUENCIES_WIDE, levelsL);
                pointsR = Gallavia.Audiometry.Point.toPoints(Gallavia.Audiometry.AudiogramWide.FREQUENCIES_WIDE, levelsR);
            }
            else
            {
                pointsL = Gallavia.Audiometry.Point.toPoints(Gallavia.Audiometry.Audiogram.FREQUENCIES, levelsL);
                pointsR = Gallavia.Audiometry.Point.toPoints(Gallavia.Audiometry.Audiogram.FREQUENCIES, levelsR);
            }

            RECD levelL = new RECD(menu, earpiece, pointsL);
            RECD levelR = new RECD(menu, earpiece, pointsR);


            // Only the RECD slot of each Audiometry is filled; the other six arguments are null.
            Gallavia.Speechmap.Audiometry AudiometryL = new Gallavia.Speechmap.Audiometry(null, null, null, levelL, null, null, null);
            Gallavia.Speechmap.Audiometry AudiometryR = new Gallavia.Speechmap.Audiometry(null, null, null, levelR, null, null, null);

            // "left" keeps only the left Audiometry and "right" keeps only the right one. Any
            // other side key leaves both in place, so the Assessment carries RECDs for both ears.
            if (side.key == "left")
                AudiometryR = null;
            else if (side.key == "right")
                AudiometryL = null;


            GetMeasuredRECD(new Assessment(null, AudiometryL, AudiometryR));
        }

        /// <summary>
        /// Get Client Data and Populate info into the screen .
        /// </summary>
        /// <returns></returns>
        public bool getClientData()
        {
            // getClient runs on a new thread and true is returned right away, before any client
            // data exists.
            System.Threading.Thread t = new System.Threading.Thread(() =>
                getClient()
            );
            t.Start();
            return true;
        }

        /// <summary>
        /// Create random test client data and popluate in variable .
        /// Pass the variable to the screen .
        /// </summary>
        public void getClient()
        {
            // Each call builds its own Random, and every value below is drawn from it in order, so
            // one call gives one self-consistent random client.
            Random rnd = new Random();
            int ageMonthsMin = 0;
            // Next excludes the upper bound, so the age is 0 to 1199 months.
            int ageMonthsMax = (12 * 100);

            // Selection is nested: first a mode index, then a target index inside that mode, then
            // transducer, language type and binaural indices inside that target. If any of these
            // lists is empty, Next(0, 0) returns 0 and the indexing that follows throws on the
            // worker thread.
            int randomTarget = rnd.Next(0, configs.modes.Count);

            int randomTargetType = rnd.Next(0, configs.modes[randomTarget].targets.Count);
            int randomTransducer = rnd.Next(0, configs.modes[randomTarget].targets[randomTargetType].transducers.Count);
            int randomLanguage = rnd.Next(0, configs.modes[randomTarget].targets[randomTargetType].languagetypes.Count);
            int randomBinaural = rnd.Next(0, configs.modes[randomTarget].targets[randomTargetType].binaural.Count);

            int randomRecdType = rnd.Next(0, configs.modes[randomTarget].recdtypes.Count);
            int randomRecdEarpiece = rnd.Next(0, configs.modes[randomTarget].recdearpieces.Count);

            int randomInstrument = rnd.Next(0, configs.modes[randomTarget].instruments.Count);
            int randomInstrumentVenting = rnd.Next(0, configs.modes[randomTarget].instruments[randomInstrument].ventings.Count);

            // The fitting instrument and its venting are drawn apart from the instrument chosen
            // above, so the two can differ.
            int randomInstrumentFittingL = rnd.Next(0, configs.modes[randomTarget].instruments.Count);
            int randomInstrumentVentingFittingL = rnd.Next(0, configs.modes[randomTarget].instruments[randomInstrumentFittingL].ventings.Count);

            int randomGainMin = 0;
            int randomGainMax = 25;
            // One gain from 0 to 24 is drawn once. Both fitting-gain curves below repeat it at
            // every frequency, so the gain curves are flat and identical.
            int randomGain = rnd.Next(randomGainMin, randomGainMax);

            int normalTresholdMin = 40;
            int normalTresholdMax = 80;

            int mildTresholdMin = 10;
            int mildTresholdMax = 30;

            int mildTresholdMin2k = 90;
            int mildTresholdMax2k = 120;

            int moderateTresholdMin = 40;
            int moderateTresholdMax = 80;

            int recdMin = 20;
            int recdMax = 40;

            Prescription prescription = null;

            List<string> levels = new List<string>();

            Gallavia.Speechmap.Assessment.Age age = Gallavia.Speechmap.Assessment.Age.Months(rnd.Next(ageMonthsMin, ageMonthsMax));

            ITransducer transducer = configs.modes[randomTarget].targets[randomTargetType].transducers[randomTransducer];
            ILanguageType language = configs.modes[randomTarget].targets[randomTargetType].languagetypes[randomLanguage];
            IBinaural binaural = configs.modes[randomTarget].targets[randomTargetType].binaural[randomBinaural];

            // The new Target keeps the key and title of the configured target, but each option
            // list holds only the one transducer, language type and binaural chosen above.
            ITarget target = new Target(configs.modes[randomTarget].targets[randomTargetType].key, configs.modes[randomTarget].targets[randomTargetType].title,
                                            new List<ITransducer> { transducer },
                                              new List<ILanguageType> { language },
                                              new List<IBinaural> { binaural });

            // Each curve loop runs from 0 to nFrequencies inclusive, so VF2 curves get 13 levels
            // and curves for any other model get 11.
            int nFrequencies = 12;

            if (!_TargetModel.Equals(Equipment.VF2))
                nFrequencies = 10;

            /* Create the unaided threshold levels L */

            levels = new List<string>();


            // Each curve draws one base value and then scatters every level around it from base-10
            // to base+9. For example, a base of 55 gives levels between 45 and 64.
            int aRandomMinL = rnd.Next(normalTresholdMin, normalTresholdMax);

            for (int i = 0; i <= nFrequencies; i++)
            {
                levels.Add(rnd.Next(aRandomMinL - 10, aRandomMinL + 10).ToString(culture));
            }

            Gallavia.Audiometry.ICurve level1L = Gallavia.Audiometry.Audiogram.fromLevelStrings(levels);

            /* Create the unaided threshold levels R */

            levels = new List<string>();
            int aRandomMinR = rnd.Next(mildTresholdMin, mildTresholdMax);

            for (int i = 0; i <= nFrequencies; i++)
            {
                levels.Add(rnd.Next(aRandomMinR - 10, aRandomMinR + 10).ToString(culture));
            }

            Gallavia.Audiometry.ICurve level1R = Gallavia.Audiometry.Audiogram.fromLevelStrings(levels);

            /* Create the unaided threshold levels L2K */

            levels = new List<string>();


            // The base here is 90 to 119, so this curve's levels fall between 80 and 128.
            int random2KL = rnd.Next(mildTresholdMin2k, mildTresholdMax2k);

            for (int i = 0; i <= nFrequencies; i++)
            {
                levels.Add(rnd.Next(random2KL - 10, random2KL + 10).ToString(culture));
            }

            Gallavia.Audiometry.ICurve level1L2K = Gallavia.Audiometry.Audiogram.fromLevelStrings(levels);

            /* Create the earcanal levels left/right */

            levels = new List<string>();
            // Both ear-canal curves draw their own base from 40 to 79. The variable is reused for
            // the right ear, so the two curves usually differ.
            int aRandomRecdMax = rnd.Next(moderateTresholdMin, moderateTresholdMax);

            for (int i = 0; i <= nFrequencies; i++)
            {
                levels.Add(rnd.Next(aRandomRecdMax - 10, aRandomRecdMax + 10).ToString(culture));
            }

            Gallavia.Audiometry.ICurve level1enearL = Gallavia.Audiometry.Audiogram.fromLevelStrings(levels);

            levels = new List<string>();
            aRandomRecdMax = rnd.Next(moderateTresholdMin, moderateTresholdMax);

            for (int i = 0; i <= nFrequencies; i++)
            {
                levels.Add(rnd.Next(aRandomRecdMax - 10, aRandomRecdMax + 10).ToString(culture));
            }

            Gallavia.Audiometry.ICurve level1enearR = Gallavia.Audiometry.Audiogram.fromLevelStrings(levels);


            /* Create the fitting gain */
            levels = new List<string>();
            for (int i = 0; i <= nFrequencies; i++)
            {
                levels.Add(randomGain.ToString(culture));
            }

            Gallavia.Audiometry.ICurve level1FitGain = Gallavia.Audiometry.Audiogram.fromLevelStrings(levels);

            // The RECD type and earpiece come from the chosen mode's lists. The same indices are
            // used again for the second audiometry, so both audiometries share this type and
            // earpiece.
            IRECDType menu = configs.modes[randomTarget].recdtypes[randomRecdType];
            IRECDEarpiece earpiece = configs.modes[randomTarget].recdearpieces[randomRecdEarpiece];

            // RECD bases are 20 to 39, so RECD levels fall between 10 and 48.
            int random = rnd.Next(recdMin, recdMax);
            levels = new List<string>();

            for (int i = 0; i <= nFrequencies; i++)
            {
                levels.Add(rnd.Next(random - 10, random + 10).ToString(culture));
            }

            List<Gallavia.Audiometry.IPoint> points = null;
            // As in getRECD, the type key chooses between the wide and the standard frequency
            // table for the RECD points.
            if (menu.key == "wrecd")
                points = Gallavia.Audiometry.Point.toPoints(Gallavia.Audiometry.AudiogramWide.FREQUENCIES_WIDE, levels);
            else
                points = Gallavia.Audiometry.Point.toPoints(Gallavia.Audiometry.Audiogram.FREQUENCIES, levels);


            IInstrument instrument1 = configs.modes[randomTarget].instruments[randomInstrument];
            IVenting venting1 = configs.modes[randomTarget].instruments[randomInstrument].ventings[randomInstrumentVenting];

            // The arguments follow the curves built above, in this order: left, right, left-2K,
            // RECD, fitting gain, ear-canal left, ear-canal right.
            Gallavia.Speechmap.Audiometry test1 = Gallavia.Speechmap.Assessment.Audiometry(level1L, level1R, level1L2K, new RECD(menu, earpiece, points), level1FitGain, level1enearL, level1enearR);

            /* Create the unaided threshold levels L */

            levels = new List<string>();

            // This second set of curves repeats the first with fresh random bases, so test2 has
            // the same structure as test1 but different levels. Only the gain is the same.
            int aRandomMin = rnd.Next(normalTresholdMin, normalTresholdMax);

            for (int i = 0; i <= nFrequencies; i++)
            {
                levels.Add(rnd.Next(aRandomMin - 10, aRandomMin + 10).ToString(culture));
            }

            Gallavia.Audiometry.ICurve levelL = Gallavia.Audiometry.Audiogram.fromLevelStrings(levels);

            /* Create the unaided threshold levels R */

            levels = new List<string>();

            int aRandomMinFitR = rnd.Next(mildTresholdMin, mildTresholdMax);

            for (int i = 0; i <= nFrequencies; i++)
            {
                levels.Add(rnd.Next(aRandomMinFitR - 10, aRandomMinFitR + 10).ToString(culture));
            }

            Gallavia.Audiometry.ICurve levelR = Gallavia.Audiometry.Audiogram.fromLevelStrings(levels);

            /* Create the unaided threshold levels L2K */

            levels = new List<string>();


            int random2KFitL = rnd.Next(mildTresholdMin2k, mildTresholdMax2k);

            for (int i = 0; i <= nFrequencies; i++)
            {
                levels.Add(rnd.Next(random2KFitL - 10, random2KFitL + 10).ToString(culture));
            }

            Gallavia.Audiometry.ICurve levelL2K = Gallavia.Audiometry.Audiogram.fromLevelStrings(levels);

            /* Create the earcanal levels left/right */

            levels = new List<string>();
            int aRandomRecdMaxFit = rnd.Next(moderateTresholdMin, moderateTresholdMax);

            for (int i = 0; i <= nFrequencies; i++)
            {
                levels.Add(rnd.Next(aRandomRecdMaxFit - 10, aRandomRecdMaxFit + 10).ToString(culture));
            }

            Gallavia.Audiometry.ICurve levelenearL = Gallavia.Audiometry.Audiogram.fromLevelStrings(levels);

            levels = new List<string>();
            // aRandomRecdMax is reused here for the right ear-canal curve of the second set, with
            // a new draw from 40 to 79.
            aRandomRecdMax = rnd.Next(moderateTresholdMin, moderateTresholdMax);

            for (int i = 0; i <= nFrequencies; i++)
            {
                levels.Add(rnd.Next(aRandomRecdMax - 10, aRandomRecdMax + 10).ToString(culture));
            }

            Gallavia.Audiometry.ICurve levelenearR = Gallavia.Audiometry.Audiogram.fromLevelStrings(levels);


            /* Create the fitting gain */

            levels = new List<string>();

            for (int i = 0; i <= nFrequencies; i++)
            {
                levels.Add(randomGain.ToString(culture));
            }


            Gallavia.Audiometry.ICurve levelFitGain = Gallavia.Audiometry.Audiogram.fromLevelStrings(levels);



            // menu2 and earpiece2 are looked up with the same indices as menu and earpiece, so
            // they are the same configured entries.
            IRECDType menu2 = configs.modes[randomTarget].recdtypes[randomRecdType];
            IRECDEarpiece earpiece2 = configs.modes[randomTarget].recdearpieces[randomRecdEarpiece];

            int aRandomRecdMax2 = rnd.Next(recdMin, recdMax);

            levels = new List<string>();

            for (int i = 0; i <= nFrequencies; i++)
            {
                levels.Add(rnd.Next(aRandomRecdMax2 - 10, aRandomRecdMax2 + 10).ToString(culture));
            }
            List<Gallavia.Audiometry.IPoint> points2 = null;
            if (menu2.key == "wrecd")
                points2 = Gallavia.Audiometry.Point.toPoints(Gallavia.Audiometry.AudiogramWide.FREQUENCIES_WIDE, levels);
            else
                points2 = Gallavia.Audiometry.Point.toPoints(Gallavia.Audiometry.Audiogram.FREQUENCIES, levels);

            // The fitting instrument and venting use the indices drawn separately at the start,
            // not the ones used for instrument1.
            IInstrument Fittinginstrument1 = configs.modes[randomTarget].instruments[randomInstrumentFittingL];
            IVenting fittingventing1 = configs.modes[randomTarget].instruments[randomInstrumentFittingL].ventings[randomInstrumentVentingFittingL];

            Gallavia.Speechmap.Audiometry test2 = Gallavia.Speechmap.Assessment.Audiometry(levelL, levelR, levelL2K, new RECD(menu2, earpiece2, points2), levelFitGain, levelenearL, levelenearR);


            // The Fitting takes the chosen transducer and binaural, the first instrument and
            // venting, and then the separately drawn fitting instrument and venting.
            Fitting testData = new Fitting(transducer, instrument1, venting1,
                                           Fittinginstrument1, fittingventing1, binaural);



            // test1 and test2 are passed in that order along with the random age.
            Assessment assessment = Prescription.Assessment(age, test1, test2);


            // _sides is passed through as it is, so the generated prescription covers whatever
            // sides the simulator holds and not a random choice.
            prescription = new Prescription(target, language, testData, assessment, _sides);


            /* Send prescription to Screen */
            GetClientData(prescription);
        }

        /// <summary>
        /// Get the Screen Capture .
        /// </summary>
        /// <returns></returns>
        public bool getScreenCapture(IMode mode, ISide side)
        {
            // getScreen runs on a new thread with the given mode and side, and true is returned
            // without waiting for the capture.
            System.Threading.Thread t = new System.Threading.Thread(() =>
                getScreen(mode, side)
            );
            t.Start();
            return true;
        }

        #endregion Task data
    }


}
