/*
 * Wraps the NAL-NL2 native library for the rationale engine, turning managed inputs into the
 * integer codes, yyyymmdd dates and fixed-size arrays the library takes. Configuration calls
 * change settings held inside the library, so they come before the calculations: SetClientData
 * sets age, language, gender and experience, and SetInstrumentData sets compression speed, the
 * channel split and the compression threshold. The calculations are insertion gain, MPO, RECD and
 * REUR values. Native status codes pass through CheckResult, which throws on any nonzero value.
 * The class takes no lock itself, and RationaleLocks.NalNl2Lock exists for serialising calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
// using Diwma.Definitions.Predefined;
using JetBrains.Annotations;

namespace Galmeria.Phoenix.BusinessLogic.RationaleEngine.Native
{
  internal static class NalNl2Wrapper
  {
    [UsedImplicitly(ImplicitUseKindFlags.Access)]
    private enum CompressionSpeed
    {
      Slow = 0,
      Fast = 1,
      Intermediate = 2
    }

    [UsedImplicitly(ImplicitUseKindFlags.Access)]
    private enum Experience
    {
      Experienced = 0,
      NewUser = 1
    }

    /// <summary>
    /// Nineteen third-octave points from 125 to 8000, the same count as the native output arrays. A
    /// new list is built on every access.
    /// </summary>
    public static IEnumerable<double> Nalnl2Frequencies => new List<double>
                                                           {
                                                             125,
                                                             160,
                                                             200,
                                                             250,
                                                             315,
                                                             400,
                                                             500,
                                                             630,
                                                             800,
                                                             1000,
                                                             1250,
                                                             1600,
                                                             2000,
                                                             2500,
                                                             3150,
                                                             4000,
                                                             5000,
                                                             6300,
                                                             8000
                                                           };

    public const int FreeField0 = 0;
    public const int FreeField45 = 1;
    public const int FreeField90 = 2;

    /// <summary>
    /// Fixed at 0 for the insertion-gain and compression-threshold calls made from this class.
    /// </summary>
    private const int Direction = 0;
    /// <summary>
    /// A year is taken as 365 days when an age in years is turned into a date, so 10 years steps
    /// back 3650 days.
    /// </summary>
    private const int NalDaysInYear = 365;

    public static (double[][] reig, double[] fittingFrequencies, double[][] speechSpectrumLevels) CalculateREIG(int ageInMonths, int noOfAids, [NotNull]double[] fastFc, [NotNull] RationaleConstantsSelection rationaleConstants, double[] acAudiogram, double[] acOtherSideAudiogram, [NotNull] double[] bcAudiogram, [NotNull]double[] reugdFrequenciesOfSpectrumValues)
    {
      // Builds 24 input levels from 30 to 145. With both end points included, the step is (145 -
      // 30) / 23 = 5.
      var rationaleInputLevels = DoubleArrayExtensions.LinSpace(30, 145, 24);

      var ig = new List<double[]>(24);
      var spa = new List<double[]>(24);

      foreach (var inputLevel in rationaleInputLevels)
      {
        // The channel count sent to the library is fastFc.Length, and (int) truncates each level
        // toward zero.
        var reig = RealEarInsertionGain(acAudiogram, bcAudiogram, (int)inputLevel, rationaleConstants.Limiting, fastFc.Length, Direction, rationaleConstants.MicrophonePosition, acOtherSideAudiogram, noOfAids);
        // Subtracts the matching reugd value from each gain. Zip stops at the shorter sequence, so
        // a reugd array shorter than 19 shortens the row.
        ig.Add(reig.Zip(reugdFrequenciesOfSpectrumValues, (rl, re) => rl - re).ToArray());
        // Shifts every band of the speech spectrum by inputLevel - SpeechLevel. For example, input
        // 70 with SpeechLevel 65 adds 5 to each band.
        spa.Add(rationaleConstants.SpeechSpectrum.ToSelectArray(s => s + inputLevel - rationaleConstants.SpeechLevel).ToArray());
      }

      // The frequencies returned come from the rationale constants, not from Nalnl2Frequencies.
      return (ig.ToArray(), rationaleConstants.RationaleFrequencies, spa.ToArray());
    }

    public static double[] GetMPO(double type, double[] ac, double[] bc, double channels, double limiting)
    {
      var v = new double[19];

      // Convert.ToInt32 rounds to the nearest integer with ties to even, so 2.5 becomes 2 and 3.5
      // becomes 4.
      var typeInt = Convert.ToInt32(type);
      var channelsInt = Convert.ToInt32(channels);
      var limitingInt = Convert.ToInt32(limiting);

      CheckResult(NalNl2NativeMethods.getMPO_NL2(v, typeInt, ac, bc, channelsInt, limitingInt));

      return v;
    }

    public static void SetClientData(int ageInMonths, LanguageType languageType, GenderId gender)
    {
      SetAdultChild(ageInMonths);
      SetTonalLanguage(languageType);
      SetGender(gender);
      // Experience is always sent as Experienced; this class never passes NewUser.
      SetExperience(Experience.Experienced);
    }

    public static void SetInstrumentData(bool hasChannelFreeCompressionConcept, double[] fastFc, int bandWidth, double[] acAudiogram, double[] bcAudiogram, RationaleConstantsSelection rationaleConstantsSelection)
    {
      SetCompSpeed((CompressionSpeed)rationaleConstantsSelection.CompSpeed);

      // With the channel-free concept, the library derives crossovers from the audiograms for
      // fastFc.Length channels. Otherwise the preset crossovers are used with one more channel
      // than crossovers, so 3 crossovers give 4 channels.
      if (hasChannelFreeCompressionConcept)
      {
        SetBwc(fastFc.Length, GetCrossOverFrequencies(fastFc.Length, acAudiogram, bcAudiogram));
      }
      else
      {
        var crossOverFrequencies = rationaleConstantsSelection.NalCrossoverFrequencies;
        SetBwc(crossOverFrequencies.Length + 1, crossOverFrequencies);
      }

      // Runs after compression speed and the band split have been set.
      CompressionThreshold(bandWidth, rationaleConstantsSelection.Selection, rationaleConstantsSelection.WideBandCompressionThreshold, rationaleConstantsSelection.AidType, Direction, rationaleConstantsSelection.MicrophonePosition);
    }

    private static double[] GetCrossOverFrequencies(int channels, double[] ac, double[] bc)
    {
      // Up to 18 crossovers separate at most 19 channels. freqInCh is passed to the call, but only
      // crossOver is returned.
      var crossOver = new double[18];
      var freqInCh = new int[19];

      CheckResult(NalNl2NativeMethods.CrossOverFrequencies_NL2(crossOver, channels, ac, bc, freqInCh));

      return crossOver;
    }

    private static DateTime NalYearsToDateOfBirth(double ageInYears)
    {
      var d = DateTime.UtcNow;
      // Counts back from today's UTC date, so the result depends on when it runs. 30 months is 2.5
      // years, which is 912.5 days back, and .Date drops the time of day.
      d = d.AddDays(-1 * ageInYears * NalDaysInYear);
      return d.Date;
    }

    private static double[] RealEarInsertionGain(double[] ac, double[] bc, int level, int limiting, int channels, int direction, int microphonePosition, double[] acOtherSide, int noOfAids)
    {
      var v = new double[19];
      CheckResult(NalNl2NativeMethods.RealEarInsertionGain_NL2(v, ac, bc, level, limiting, channels, direction, microphonePosition, acOtherSide, noOfAids));
      return v;
    }

    private static void SetAdultChild(int ageInMonths)
    {
      // Goes from months to fractional years and then to days at 365 per year, whereas
      // GetRecdPredicted and GetOeg step back in calendar months.
      var yodb = ConvertDateOfBirth(NalYearsToDateOfBirth(ageInMonths / 12.0));
      NalNl2NativeMethods.SetAdultChild(2, yodb);
    }

    private static void SetBwc(int channels, double[] crossover)
    {
      CheckResult(NalNl2NativeMethods.setBWC(channels, crossover));
    }

    private static void SetCompSpeed(CompressionSpeed compSpeed)
    {
      NalNl2NativeMethods.SetCompSpeed((int)compSpeed);
    }

    private static void SetExperience(Experience experience)
    {
      NalNl2NativeMethods.SetExperience((int)experience);
    }

    internal static void SetGender(GenderId gender)
    {
      NalNl2NativeMethods.SetGender((int)gender);
    }

    private static void SetTonalLanguage(LanguageType languageType)
    {
      NalNl2NativeMethods.SetTonalLanguage((int)languageType);
    }

    internal static double[] CompressionThreshold(int bandwidth, int selection, int widebandCompressionThreshold, int aidType, int direction, int mic)
    {
      var v = new double[19];
      var calcCh = Enumerable.Repeat(1, 19).ToArray();
      CheckResult(NalNl2NativeMethods.CompressionThreshold_NL2(v, bandwidth, selection, widebandCompressionThreshold, aidType, direction, mic, calcCh));
      return v;
    }

    internal static double[] GetRecdPredicted(int ageInMonths, int earpiece)
    {
      var yodb = ConvertDateOfBirth(NalMonthsToDateOfBirth(ageInMonths));
      var v = new double[19];
      CheckResult(NalNl2NativeMethods.GetRECDt_indiv_NL2(v, 0, yodb, 0, 5, 1, earpiece, 0, 0));
      return v;
    }

    internal static double[] GetHa2ToHa1(int ageInMonths)
    {
      var yodb = ConvertDateOfBirth(NalMonthsToDateOfBirth(ageInMonths));
      var v = new double[19];
      // The buffer is all zeros when handed to SetRECDt_indiv_NL2, and the same buffer then
      // receives the output of GetRECDt_indiv_NL2.
      CheckResult(NalNl2NativeMethods.SetRECDt_indiv_NL2(v));
      CheckResult(NalNl2NativeMethods.GetRECDt_indiv_NL2(v, 1, yodb, 0, 5, 1, 0, 1, 0));
      return v;
    }

    public static double[] GetOeg(int ageInMonths, int direction)
    {
      var reur = new double[19];
      const int defValues = 0;
      var dateOfBirth = ConvertDateOfBirth(NalMonthsToDateOfBirth(ageInMonths));
      const int mic = 0;
      CheckResult(NalNl2NativeMethods.GetREURindiv(reur, defValues, dateOfBirth, direction, mic));

      return reur;
    }

    public static int GetAgeInMonthsForDate(DateTime currentDate, DateTime dateOfBirth)
    {
      // Both dates are moved to UTC before encoding, so a local time near midnight can encode as
      // the neighbouring day.
      var con = ConvertDateOfBirth(currentDate.ToUniversalTime());
      var dob = ConvertDateOfBirth(dateOfBirth.ToUniversalTime());
      return NalNl2NativeMethods.test_ageMonths(con, dob);
    }

    private static void CheckResult(int result)
    {
      if (result != 0)
      {
        // The parameterless Win32Exception takes the last Win32 error code, not the nonzero result
        // it was given.
        throw new Win32Exception();
      }
    }

    private static int ConvertDateOfBirth(DateTime dateOfBirth)
    {
      // Packs the date as yyyymmdd digits, with two decimal places each for month and day; the
      // time of day is ignored.
      return (dateOfBirth.Year * 10000) + (dateOfBirth.Month * 100) + dateOfBirth.Day;
    }

    public static DateTime NalMonthsToDateOfBirth(int ageInMonths, DateTime? currentDateTime = null)
    {
      // A supplied date is converted to UTC first. Without one, the current UTC date is used.
      var currentDate = currentDateTime.HasValue ? currentDateTime.Value.ToUniversalTime() : DateTime.UtcNow;

      // Whole years and leftover months are subtracted separately, borrowing a year when the month
      // drops below 1. From month 1, 14 months gives years 1 and months 2, then month -1, which
      // becomes month 11 two years earlier.
      var years = ageInMonths / 12;
      var months = ageInMonths % 12;

      var dobYear = currentDate.Year - years;
      var dobMonth = currentDate.Month - months;
      if (dobMonth < 1)
      {
        dobYear -= 1;
        dobMonth += 12;
      }

      // Clamps the day to the target month's length, so day 31 in a 30-day month becomes 30, and
      // day 29 in a non-leap February becomes 28.
      var daysInMonth = DateTime.DaysInMonth(dobYear, dobMonth);
      var dobDay = currentDate.Day <= daysInMonth ? currentDate.Day : daysInMonth;

      return new DateTime(dobYear, dobMonth, dobDay);
    }
  }
}
