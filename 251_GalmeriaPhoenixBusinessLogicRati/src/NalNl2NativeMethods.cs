/*
 * Declares P/Invoke entry points into NAL-NL2.dll. The void Set* functions change settings the
 * library keeps between calls, and the int-returning calculations run against them. NalNl2Wrapper
 * therefore configures client and instrument settings before it calculates. It treats any nonzero
 * return as failure, except for test_ageMonths. Output arrays are allocated by the caller, with 19
 * elements, or 18 for crossovers.
 */
using System.Runtime.InteropServices;

namespace Galmeria.Phoenix.BusinessLogic.RationaleEngine.Native
{
  internal static class NalNl2NativeMethods
  {
    [DllImport("NAL-NL2.dll")]
    internal static extern int setBWC(int channels, double[] crossOver);

    [DllImport("NAL-NL2.dll")]
    internal static extern int CompressionThreshold_NL2(double[] CT, int bandWidth, int selection, int WBCT, int aidType, int direction, int microphonePosition, int[] calcCh);

    /// <summary>
    /// dateOfBirth is an integer of the form yyyymmdd, built by NalNl2Wrapper.ConvertDateOfBirth.
    /// SetAdultChild, GetREURindiv and test_ageMonths use the same encoding.
    /// </summary>
    [DllImport("NAL-NL2.dll")]
    internal static extern int GetRECDt_indiv_NL2(double[] recd, int measType, int dateOfBirth, int aidType, int tubing, int vent, int earpiece, int coupler, int fittingDepth);

    [DllImport("NAL-NL2.dll")]
    internal static extern void SetTonalLanguage(int tonal);

    [DllImport("NAL-NL2.dll")]
    internal static extern void SetAdultChild(int adultChild, int dateOfBirth);

    [DllImport("NAL-NL2.dll")]
    internal static extern void SetGender(int gender);

    [DllImport("NAL-NL2.dll")]
    internal static extern void SetExperience(int experience);

    [DllImport("NAL-NL2.dll")]
    internal static extern void SetCompSpeed(int compSpeed);

    [DllImport("NAL-NL2.dll")]
    internal static extern int RealEarInsertionGain_NL2(double[] mREIGMatrix, double[] AC, double[] BC, double level, int limiting, int channels, int direction, int microphonePos, double[] ACOtherSide, int noOfAids);

    [DllImport("NAL-NL2.dll")]
    internal static extern int getMPO_NL2(double[] vMPO, int type, double[] AC, double[] BC, int channels, int limiting);

    [DllImport("NAL-NL2.dll")]
    internal static extern int CrossOverFrequencies_NL2(double[] CFArray, int channels, double[] AC, double[] BC, int[] FreqInCh);

    [DllImport("NAL-NL2.dll")]
    internal static extern int SetRECDt_indiv_NL2(double[] recd);

    [DllImport("NAL-NL2.dll")]
    internal static extern int GetREURindiv(double[] REUR, int defValues, int dateOfBirth, int direction, int mic);

    /// <summary>
    /// Both arguments are yyyymmdd integers, and the wrapper returns the result as the age in
    /// months rather than as a status code.
    /// </summary>
    [DllImport("NAL-NL2.dll")]
    internal static extern int test_ageMonths(int currentDate, int dateOfBirth);
  }
}
